/*
 * Turns CMS database rows into static web and WAP files. Each Publish method impersonates the
 * Windows identity it is given, reads sites, channels and articles through the DAL classes,
 * renders each page with the matching Template renderer, and writes the text through VirtualIO to
 * the file server chosen for the site. Work runs from the outside in: site, then article pages per
 * channel, then channel index pages, then the site index. At each level the code checks the shared
 * PublishState entry for pause (2) and stop (3) and rewrites the PublishMessage text. The
 * renderers read the site ID, relative home path and WAP flag from Site's per-thread dictionaries,
 * so these are set before every render and removed on every exit. For publish types 1 and 2 the
 * IsPublished flags are updated under one transaction code drawn per call; the code commits it
 * after the pages it covers are written and always hands it to RollbackTransaction in finally.
 */
using System;
using System.Security.Principal;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.CMS.DAL;
using LordaTor.CMSArticle.DAL;
using LordaTor.CMSQuote.DAL;
using LordaTor.FileServer.BLL;
using LordaTor.FileServer.DAL;
using Utilty = LordaTor.CMS.DAL.Utilty;

namespace LordaTor.CMS.BLL
{
    /// <summary>
    /// Renders static pages for sites, channels and articles, for web and WAP output. One instance
    /// describes one publish run, and one of the Publish methods runs it on its own thread. The
    /// static dictionaries are shared by all runs and are the channel through which the user's
    /// pause and stop reach the worker.
    /// </summary>
    public class StaticPage
    {
        /// <summary>
        /// Shared by every instance. Any run sets it on entry and clears it on exit, so it only
        /// says whether the last run to touch it has finished, not whether any run is still active.
        /// </summary>
        public static bool IsPublishing = false;

        /// <summary>
        /// Run state keyed by Sign. A run adds 1 when it starts. While the value is 2 the worker
        /// waits at its next check, and 3 makes it stop. The worker removes the entry when it ends,
        /// so a Sign can only be reused after that.
        /// </summary>
        internal static Dictionary<string, int> PublishState = new Dictionary<string, int>();
        /// <summary>
        /// Progress text keyed by Sign, read by the user's progress view. Unlike PublishState, the
        /// entry is kept after the run ends so the final "finished", "stopped" or exception text
        /// can still be read.
        /// </summary>
        internal static Dictionary<string, string> PublishMessage = new Dictionary<string, string>();

        /// <summary>
        /// Passed unchanged to every VirtualIO built in this class, together with a site ID and a
        /// file server ID taken from the site row. Nothing here reads or checks it in any other
        /// way, so it must be set before a Publish method starts.
        /// </summary>
        public string PhysicalApplicationPath;
        /// <summary>
        /// Passed as-is as the first text argument of every Template GenerateStaticPage call, for
        /// article, channel and site pages alike. This class never parses it, trims it or joins it
        /// with other paths.
        /// </summary>
        public string ApplicationUrl;
        /// <summary>
        /// Key into PublishState and PublishMessage. Two concurrent runs with the same Sign
        /// collide: the second Add throws, and the exception is caught into the shared message.
        /// </summary>
        public string Sign;
        /// <summary>
        /// PublishSite passes it to Site.GetTop as the starting site. PublishChannel uses it as the
        /// only site for every query, render and transaction call. PublishAll never reads it and
        /// takes every site ID from the rows it gets back.
        /// </summary>
        public int SiteID;
        /// <summary>
        /// Read only by PublishChannel. There it is the root for Channel.GetTop and, for publish
        /// types 1 and 2, the scope of the IsPublished updates when IsPublishChildChannel is false.
        /// Inside the channel loop each row's own ID is used instead.
        /// </summary>
        public int ChannelID;
        /// <summary>
        /// Read only by PublishSite, which passes it straight to Site.GetTop together with SiteID.
        /// Everything after that query treats parent and child sites the same way, one row at a
        /// time.
        /// </summary>
        public bool IsPublishChildSite;
        /// <summary>
        /// Read only by PublishChannel. It widens the channel rows returned by Channel.GetTop. For
        /// publish types 1 and 2 it also switches the IsPublished update from the single ChannelID
        /// to the array returned by GetChildIDs.
        /// </summary>
        public bool IsPublishChildChannel;
        /// <summary>
        /// Gates the site index pages written at the end of each site in PublishAll and
        /// PublishSite. PublishChannel never reads it and never renders an index page, which is why
        /// its final summary has no index line.
        /// </summary>
        public bool IsPublishIndex;
        /// <summary>
        /// Gates channel index pages, which also need the row's IsOpened to be true. It is also one
        /// half of the condition for the channel line in the progress text, so that line appears
        /// even when only content pages are published.
        /// </summary>
        public bool IsPublishChannel;
        /// <summary>
        /// Gates both the article list reads and the article pages. When it is false,
        /// channelArticles stays null and BeginTransaction is never called, because the only Begin
        /// calls sit inside the branch this flag guards.
        /// </summary>
        public bool IsPublishContent;
        /// <summary>
        /// Selects the article query and whether IsPublished is updated. For 1 and 2 the articles
        /// are marked published inside a transaction. Any other value only reads the articles and
        /// marks nothing.
        /// </summary>
        public int PublishType;
        /// <summary>
        /// Shared by all runs. It supplies the base file name for index pages: 1 for web output, 2
        /// for WAP output.
        /// </summary>
        private static Server _server = new Server();

        /// <summary>
        /// Publishes every site returned by Site.GetTop. The parameter is typed object so the
        /// method fits a parameterized thread start. The caller must pass a WindowsIdentity, or the
        /// cast throws before any state is registered.
        /// </summary>
        public void PublishAll(object windowsIdentity)
        {
            // Set before the try block. The finally block therefore always clears it, including on
            // the early stop returns, which also clear it themselves.
            IsPublishing = true;
            // Stays 0 until the first site row is read. Finally only calls RollbackTransaction
            // when it is non-zero, so a run that fails during impersonation or the site query
            // never rolls back. After the loop ends it still holds the last site's ID.
            int siteID = 0;
            // Tags the database transaction of this run. The same code is used for every site's
            // Begin, Commit and Rollback in this call.
            int transactionID = Random.Next(1, int.MaxValue);

            // Everything from impersonation on sits inside this try. A failed cast, a missing Sign
            // entry or a database error is therefore caught and turned into progress text instead
            // of leaving the thread as an exception.
            try
            {
                //实现句柄转为标识
                WindowsIdentity.Impersonate(((WindowsIdentity)windowsIdentity).Token);
                // One string is reused for all progress texts of the run. Every update builds it
                // again from its first line, so no text from an earlier site or channel is carried
                // over into a later one.
                string message = null;

                // The per-thread context used below is static on the Site type, not on this
                // instance, so creating a new Site here neither sets nor clears it.
                Site site = new Site();
                // Null means no work. The run then skips registration and goes straight to the
                // "finished" message.
                DataTable dtRetSite = site.GetTop();

                if (dtRetSite != null)
                {
                    // Throws if this Sign is still registered from another run. The catch block
                    // then overwrites that run's message.
                    PublishState.Add(this.Sign, 1);
                    // Gives a progress reader a value to show between registration and the first
                    // article. The stop paths append their marker to whatever text is current when
                    // they run; a stop before any article would append to this starting text.
                    PublishMessage.Add(this.Sign, "开始发布");

                    // siteIndex is zero-based and also feeds the progress text. The first site shows
                    // as "0/N".
                    for (int siteIndex = 0; siteIndex < dtRetSite.Rows.Count; siteIndex++)
                    {
                        //退出完全线程完全关闭
                        #region
                        if (PublishState[this.Sign] == 3)
                        {
                            // The entry is removed here and again in finally. Dictionary.Remove on
                            // a missing key only returns false, so the second call is harmless.
                            PublishState.Remove(this.Sign);

                            // Appended rather than assigned, so the last progress line stays
                            // visible above the stop marker for whoever reads the message after
                            // the run.
                            PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                            // The stop path removes the thread context itself, and finally removes
                            // it again. Dictionary.Remove on a missing key returns false, so the
                            // second removal has no effect.
                            Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                            Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                            Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                            IsPublishing = false;
                            // A return inside try still runs finally. That rolls back the open
                            // transaction and clears the same thread entries again.
                            return;
                        }
                        #endregion

                        //暂停线程
                        #region
                        Thread.Sleep(1000);

                        // Pause loop: it spins while the state is 2 and re-checks each second.
                        // State 3 is included in the loop condition so that a stop pressed during
                        // a pause still exits.
                        while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                        {
                            //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                            //退出完全线程完全关闭
                            if (PublishState[this.Sign] == 3)
                            {
                                // The same exit as the check before the sleep. It is reached when
                                // the stop arrives during the one-second sleep or while the run is
                                // paused, so a paused run can be ended without being resumed
                                // first.
                                PublishState.Remove(this.Sign);

                                PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                IsPublishing = false;
                                return;
                            }
                            // Polling interval while paused. A resume, meaning any value other
                            // than 2 or 3, is noticed at most about one second later. A run paused
                            // for a minute makes roughly 60 passes here.
                            Thread.Sleep(1000);
                        }
                        #endregion

                        // From here on, an exception or a stop leaves siteID pointing at this
                        // site. The rollback in finally therefore targets this site's transaction,
                        // not an earlier site's that was already committed.
                        siteID = System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["ID"]);

                        // Site.CurrentSiteID, CurrentHomePath and CurrentIsWapPage are per-thread
                        // context keyed by managed thread ID. The template renderers must see the
                        // current site before any GenerateStaticPage call. Add would throw if the
                        // key were already present, which is why the key is checked first.
                        if (!Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                        {
                            // First use of this thread in the run. All three entries are added
                            // together, so the three dictionaries always hold the same key for
                            // this thread, and the else branch can safely assign all three.
                            Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                            // Default relative prefix to the site root. Each page kind resets it
                            // before rendering: two levels for article pages, a channel-specific
                            // depth for channel pages, and none for the site index.
                            Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "../../");
                            Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, false);
                        }
                        else
                        {
                            // Reached on the second and later sites of the run, because the first
                            // site's entries for this thread stay in place. Overwriting all three
                            // values puts the home path back to "../../" and the WAP flag back to
                            // false, whatever the previous site's last page set them to.
                            Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                            Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                        }
                        // Used only in the progress text, never in paths or queries.
                        string fullName = dtRetSite.Rows[siteIndex]["FullName"].ToString();
                        // Output mode: 1 writes both web and WAP pages, 2 writes web pages only, 3
                        // writes WAP pages only. Any other value writes nothing for this site.
                        int mode = System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["Mode"]);
                        // Passed unchanged to every renderer for this site. This class does not
                        // interpret it.
                        string naturalLanguage = dtRetSite.Rows[siteIndex]["NaturalLanguage"].ToString();
                        // Web and WAP output can go to different file servers, chosen per site by
                        // HtmlServerID and WapHtmlServerID. Paths below are relative to each
                        // server's site root.
                        VirtualIO htmlVirtualIO = new VirtualIO(this.PhysicalApplicationPath, siteID, System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["HtmlServerID"]));
                        // Both VirtualIO objects are built for every site whatever its Mode. A
                        // web-only or WAP-only site therefore still gets "channel/" checked and
                        // created on both servers below.
                        VirtualIO wapHtmlVirtualIO = new VirtualIO(this.PhysicalApplicationPath, siteID, System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["WapHtmlServerID"]));
                        // Makes sure "channel/" exists on both servers even when no channel is
                        // rendered.
                        if (!htmlVirtualIO.ExistsDirectory("channel/"))
                        {
                            // Created only after ExistsDirectory reports false, so an existing
                            // folder and its files are left as they are.
                            htmlVirtualIO.CreateDirectory("channel/");
                        }
                        if (!wapHtmlVirtualIO.ExistsDirectory("channel/"))
                        {
                            wapHtmlVirtualIO.CreateDirectory("channel/");
                        }
                        // One Channel object per site. It serves both the channel query and the
                        // later GetRootPath calls for this site's channels.
                        Channel channel = new Channel();
                        DataTable dtRetChannel = channel.GetTop(System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["ID"]));
                        // A null channel table skips content pages and channel pages. The site
                        // index pages and the commit for this site still run.
                        if (dtRetChannel != null)
                        {
                            Article article = new Article();
                            // Quote is only used for the IsPublished update under types 1 and 2.
                            // No quote pages are rendered in this method.
                            Quote quote = new Quote();
                            // Stays null when IsPublishContent is false. Every later read of it is
                            // guarded by IsPublishContent first, and && short-circuits, so the
                            // array is never indexed while null.
                            DataTable[] channelArticles = null;
                            // The article lists for all channels are read first, before
                            // IsPublished is changed below. Reading them after the update would
                            // select a different set of rows for types 1 and 2.
                            if (IsPublishContent)
                            {
                                // Indexed by channel row, so channelArticles[i] always belongs to
                                // dtRetChannel.Rows[i].
                                channelArticles = new DataTable[dtRetChannel.Rows.Count];
                                // The three branches use different GetTop overloads. Type 1 uses
                                // the five-argument call, type 2 adds false and any other type
                                // adds true. That last argument is the only difference in which
                                // articles are read.
                                if (this.PublishType == 1)
                                {
                                    for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                    {
                                        channelArticles[n] = article.GetTop(siteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true);
                                    }
                                    // The transaction opens after the reads. Only the IsPublished
                                    // updates and later work up to CommitTransaction run inside
                                    // it. Quotes and articles of the whole site are marked, not
                                    // only the channels that have pages.
                                    Utilty.BeginTransaction(siteID, transactionID);
                                    quote.UpdateIsPublishedBySiteID(siteID, true);
                                    article.UpdateIsPublishedBySiteID(siteID, true);
                                }
                                else if (this.PublishType == 2)
                                {
                                    for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                    {
                                        channelArticles[n] = article.GetTop(siteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true, false);
                                    }
                                    Utilty.BeginTransaction(siteID, transactionID);
                                    quote.UpdateIsPublishedBySiteID(siteID, true);
                                    article.UpdateIsPublishedBySiteID(siteID, true);
                                }
                                else
                                {
                                    // The read-only branch. It calls no BeginTransaction and makes
                                    // no IsPublished update, so publishing under these types
                                    // leaves every article's flag as it was.
                                    for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                    {
                                        channelArticles[n] = article.GetTop(siteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true, true);
                                    }
                                }
                            }

                            // The same stop check and pause wait as the site loop, repeated once
                            // per channel.
                            for (int channelIndex = 0; channelIndex < dtRetChannel.Rows.Count; channelIndex++)
                            {
                                //退出完全线程完全关闭
                                #region
                                if (PublishState[this.Sign] == 3)
                                {
                                    PublishState.Remove(this.Sign);

                                    PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                    Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                    Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                    Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                    IsPublishing = false;
                                    return;
                                }
                                #endregion

                                //暂停线程
                                #region
                                Thread.Sleep(1000);

                                while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                                {
                                    //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                                    //退出完全线程完全关闭
                                    if (PublishState[this.Sign] == 3)
                                    {
                                        PublishState.Remove(this.Sign);

                                        PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                        Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                        IsPublishing = false;
                                        return;
                                    }
                                    Thread.Sleep(1000);
                                }
                                #endregion

                                // The row's own ID, not the ChannelID field, which this method
                                // never reads.
                                int channelID = System.Convert.ToInt32(dtRetChannel.Rows[channelIndex]["ID"]);
                                string channelName = dtRetChannel.Rows[channelIndex]["FullName"].ToString();
                                // A null table for a channel means it has no article list. Its
                                // content pages are skipped, but its channel page can still be
                                // rendered.
                                if (IsPublishContent && channelArticles[channelIndex] != null)//控制发布内容页
                                {
                                    #region
                                    // Article pages are written two folders deep,
                                    // "Year/Month-Day/". Two "../" steps therefore reach the site
                                    // root.
                                    Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                                    // An empty article table runs no passes. The table is still
                                    // disposed after the loop, and the channel page step below
                                    // runs as usual.
                                    for (int n = 0; n < channelArticles[channelIndex].Rows.Count; n++)
                                    {
                                        // Rebuilt for every article, so the text always shows
                                        // site, channel and article position, all zero-based.
                                        message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                        // Always true at this point, because the article branch is
                                        // only entered when IsPublishContent is true. The content
                                        // line below is likewise always added here.
                                        if (IsPublishChannel || IsPublishContent)
                                        {
                                            message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                        }
                                        if (IsPublishContent)
                                        {
                                            message += "[" + channelName + " 频道] 的内容页发布进度:" + n + "/" + channelArticles[channelIndex].Rows.Count + " 当前正在发布的文章:" + channelArticles[channelIndex].Rows[n]["Title"].ToString() + "\r\n";
                                        }
                                        // Written before the pause wait, so a paused run shows the
                                        // article it will render next. Counters are zero-based:
                                        // the first of 12 articles reads "0/12" and the last reads
                                        // "11/12".
                                        PublishMessage[this.Sign] = message;

                                        //暂停线程
                                        #region
                                        while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                                        {
                                            //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                                            //退出完全线程完全关闭
                                            if (PublishState[this.Sign] == 3)
                                            {
                                                // Unlike the outer stop paths, this one leaves the
                                                // PublishState entry in place. The finally block
                                                // removes it.
                                                PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                IsPublishing = false;
                                                return;
                                            }
                                            // Unlike the site and channel checks, this inner wait
                                            // has no one-second sleep before it. With a state of 1
                                            // the loop is skipped at once, so articles render back
                                            // to back unless a pause is set.
                                            Thread.Sleep(1000);
                                        }
                                        #endregion

                                        // A non-empty Url makes the article a link to elsewhere,
                                        // so no page is generated for it.
                                        if (String.IsNullOrEmpty(channelArticles[channelIndex].Rows[n]["Url"].ToString()))//判断是否需要跳转
                                        {
                                            // The article ID feeds both the file name seed and the
                                            // renderer, and it is what keeps names from different
                                            // articles apart.
                                            int articleID = System.Convert.ToInt32(channelArticles[channelIndex].Rows[n]["ID"]);
                                            // This Convert is the program's own helper, not
                                            // System.Convert, as the explicit System.Convert used
                                            // elsewhere shows. Calling .Value assumes CreateDate
                                            // is set.
                                            System.DateTime createDate = Convert.ToDateTime(channelArticles[channelIndex].Rows[n]["CreateDate"]).Value;
                                            // For mode 1, both this web block and the WAP block
                                            // below run for each article, always web first. Mode 2
                                            // runs only this block.
                                            if (mode == 1 || mode == 2)
                                            {
                                                // Reset for every article. In mode 1 the previous
                                                // article's WAP render left the flag true, and the
                                                // web render must not see that.
                                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                                // Starts null and is filled by the renderer through
                                                // ref. Each page's name only exists after its
                                                // GenerateStaticPage call, which is why the
                                                // directory check and the write follow the render.
                                                string fileName = null;
                                                int numberOfPageCount = 0;
                                                // The name seed is "3_" + hour + minute + second +
                                                // "_" + article ID, with no zero-padding. For
                                                // example, 9:05:07 with ID 42 gives "3_957_42".
                                                // Different times can give the same digits (1:23:45
                                                // and 12:3:45 both give "12345"), so the article ID
                                                // is what keeps names distinct.
                                                string content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["ContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, 1).ToString();
                                                // The folder is "Year/Month-Day/", also without
                                                // padding. For example, month 3 and day 7 end in
                                                // "/3-7/".
                                                if (!htmlVirtualIO.ExistsDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/"))
                                                {
                                                    htmlVirtualIO.CreateDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/");
                                                }
                                                // Page 1 is rendered first. The renderer sets
                                                // fileName and numberOfPageCount through ref, and
                                                // they decide whether and how many further pages
                                                // follow.
                                                htmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                // Pages 2 to numberOfPageCount. The count is passed
                                                // by ref again and re-read on every pass, so the
                                                // renderer can change it. A count of 0 or 1 writes
                                                // only the first page.
                                                for (int k = 2; k <= numberOfPageCount; k++)
                                                {
                                                    // Later pages pass their page number k. The fileName
                                                    // left by the previous page goes back in by ref and
                                                    // is replaced with this page's name before the write
                                                    // below.
                                                    content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["ContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, k).ToString();
                                                    // Same date folder as page 1. The folder was created
                                                    // before page 1 was written, so the check is not
                                                    // repeated for later pages.
                                                    htmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                }
                                            }
                                            if (mode == 1 || mode == 3)
                                            {
                                                // The flag tells the renderer it is producing WAP
                                                // output. It must be set before each render because
                                                // the web and WAP branches share the same thread
                                                // context.
                                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                                // Fresh locals, so the WAP render does not start
                                                // from the web page's file name or page count.
                                                string fileName = null;
                                                int numberOfPageCount = 0;
                                                // The same name seed as the web page. Web and WAP
                                                // files are told apart by the server they are
                                                // written to, not by name.
                                                string content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["WapContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, 1).ToString();
                                                // Checked again on the WAP server, because the web
                                                // branch only created the date folder on the server
                                                // behind htmlVirtualIO.
                                                if (!wapHtmlVirtualIO.ExistsDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/"))
                                                {
                                                    wapHtmlVirtualIO.CreateDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/");
                                                }
                                                wapHtmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                // Uses the count the WAP render just returned. It is
                                                // a separate value from the web count for the same
                                                // article.
                                                for (int k = 2; k <= numberOfPageCount; k++)
                                                {
                                                    content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["WapContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, k).ToString();
                                                    wapHtmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                }
                                            }
                                        }
                                    }
                                    // Disposed as soon as its channel is done, to free rows of
                                    // large sites. channelArticles[channelIndex] is not used again.
                                    channelArticles[channelIndex].Dispose();
                                    #endregion
                                }

                                // Channel pages are only rendered for channels whose IsOpened is
                                // true. Their article pages are still published above.
                                if (IsPublishChannel && Convert.ToBool(dtRetChannel.Rows[channelIndex]["IsOpened"]))//控制发布频道页
                                {
                                    // RootPath from the row is where the files are written. The
                                    // home-path depth below comes from a separate GetRootPath
                                    // call, so the two values are read independently.
                                    string rootPath = dtRetChannel.Rows[channelIndex]["RootPath"].ToString();
                                    // Null rather than empty. String concatenation treats null as
                                    // empty, so the first += gives "../", and a depth of 0 leaves
                                    // homePath null for the renderer.
                                    string homePath = null;

                                    // The depth comes from the stored root path and sets how many
                                    // "../" steps reach the site root. For example,
                                    // "channel/news/" has 2 non-empty segments and gives "../../".
                                    // A root path with no segments leaves homePath null, not "".
                                    string thisPath = channel.GetRootPath(siteID, channelID);
                                    // RemoveEmptyEntries drops the empty pieces around slashes.
                                    // For example, "/channel/news/" splits into "channel" and
                                    // "news", so n is 2 and the loop below builds "../../".
                                    int n = thisPath.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length;
                                    for (int k = 0; k < n; k++)
                                    {
                                        homePath += "../";
                                    }
                                    // Set once before both the web and WAP renders of this
                                    // channel, so both see the same depth under their own server
                                    // roots.
                                    Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = homePath;

                                    if (mode == 1 || mode == 2)
                                    {
                                        // A non-empty Url on the channel row skips only the web
                                        // channel pages. WapUrl governs the WAP pages separately
                                        // below.
                                        if (String.IsNullOrEmpty(dtRetChannel.Rows[channelIndex]["Url"].ToString()))//判断是否需要跳转
                                        {
                                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                            string fileName = null;
                                            int numberOfPageCount = 0;
                                            // Channel pages use the server's base file name rather
                                            // than a name seed built from the article. The
                                            // renderer returns the actual name of each page
                                            // through fileName.
                                            string content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetChannel.Rows[channelIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, 1).ToString();
                                            // The folder is checked only after page 1 is rendered,
                                            // so a render that throws leaves no new folder behind.
                                            if (!htmlVirtualIO.ExistsDirectory(rootPath))
                                            {
                                                htmlVirtualIO.CreateDirectory(rootPath);
                                            }
                                            // No separator is added between the two parts, so
                                            // rootPath's own trailing slash is what separates the
                                            // folder from the file name.
                                            htmlVirtualIO.WriteString(rootPath + fileName, false, content);
                                            // Channel pages after the first one each cost a
                                            // one-second sleep and a stop check. There is no pause
                                            // check here: a state of 2 is only seen at the next
                                            // channel or article.
                                            for (int k = 2; k <= numberOfPageCount; k++)
                                            {
                                                #region
                                                // This stop exit leaves the PublishState entry for
                                                // finally to remove, like the article-level exit.
                                                if (PublishState[this.Sign] == 3)
                                                {
                                                    PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                    Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    IsPublishing = false;
                                                    return;
                                                }
                                                // The sleep is paid once per extra page. A channel
                                                // index with 5 pages waits about 4 seconds on top of
                                                // rendering. In mode 1 the wait doubles if the WAP
                                                // index also has 5 pages.
                                                Thread.Sleep(1000);
                                                #endregion

                                                // The base file name is fetched from the server
                                                // again for every page rather than kept from page 1.
                                                content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetChannel.Rows[channelIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, k).ToString();
                                                htmlVirtualIO.WriteString(rootPath + fileName, false, content);

                                                // The content line already shows 100% here, because
                                                // content pages for this channel are written before
                                                // its channel pages.
                                                message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                                if (IsPublishChannel || IsPublishContent)
                                                {
                                                    message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                                }
                                                if (IsPublishContent)
                                                {
                                                    message += "[" + channelName + " 频道] 的内容页发布进度:100%\r\n";
                                                }
                                                if (IsPublishChannel)
                                                {
                                                    if (mode == 1 || mode == 2)
                                                    {
                                                        message += "[" + channelName + " 频道] 的首页发布进度:" + k + "/" + numberOfPageCount + "\r\n";
                                                    }
                                                }
                                                // Progress for channel pages changes only from page
                                                // 2 on. A one-page channel index therefore leaves
                                                // the last article's text in PublishMessage until
                                                // the next update.
                                                PublishMessage[this.Sign] = message;
                                            }
                                        }
                                    }
                                    // Runs after the web branch for mode 1. rootPath was created
                                    // on the web server above, so it is checked again on the WAP
                                    // server.
                                    if (mode == 1 || mode == 3)
                                    {
                                        if (String.IsNullOrEmpty(dtRetChannel.Rows[channelIndex]["WapUrl"].ToString()))//判断是否需要跳转
                                        {
                                            // Set before the WAP render, because the web branch
                                            // above left the flag false.
                                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                            string fileName = null;
                                            int numberOfPageCount = 0;
                                            // GetBaseFileName is called with 2 here, the WAP base
                                            // name, where the web branch used 1.
                                            string content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetChannel.Rows[channelIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, 1).ToString();
                                            if (!wapHtmlVirtualIO.ExistsDirectory(rootPath))
                                            {
                                                wapHtmlVirtualIO.CreateDirectory(rootPath);
                                            }
                                            // Same rootPath as the web pages, but written on the
                                            // server behind wapHtmlVirtualIO.
                                            wapHtmlVirtualIO.WriteString(rootPath + fileName, false, content);
                                            for (int k = 2; k <= numberOfPageCount; k++)
                                            {
                                                #region
                                                if (PublishState[this.Sign] == 3)
                                                {
                                                    PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                    Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    IsPublishing = false;
                                                    return;
                                                }
                                                Thread.Sleep(1000);
                                                #endregion

                                                content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetChannel.Rows[channelIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, k).ToString();
                                                wapHtmlVirtualIO.WriteString(rootPath + fileName, false, content);

                                                // In this text the web channel page shows 100%,
                                                // because for mode 1 it was finished before the WAP
                                                // pages.
                                                message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                                if (IsPublishChannel || IsPublishContent)
                                                {
                                                    message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                                }
                                                if (IsPublishContent)
                                                {
                                                    message += "[" + channelName + " 频道] 的内容页发布进度:100%\r\n";
                                                }
                                                if (IsPublishChannel)
                                                {
                                                    if (mode == 1 || mode == 2)
                                                    {
                                                        message += "[" + channelName + " 频道] 的首页发布进度:100%\r\n";
                                                    }
                                                    if (mode == 1 || mode == 3)
                                                    {
                                                        message += "[" + channelName + " 频道] 的WAP首页发布进度:" + k + "/" + numberOfPageCount + "\r\n";
                                                    }
                                                }
                                                PublishMessage[this.Sign] = message;
                                            }
                                        }
                                    }
                                }
                            }
                            // Disposed per site, after all channels. The site index below does not
                            // need channel rows.
                            dtRetChannel.Dispose();
                        }

                        // Runs whether or not the site had channels, and after all channel work.
                        // Each site's index pages are therefore the last pages written for it
                        // before its commit.
                        if (IsPublishIndex)
                        {
                            // The site index is written at the server root, so links need no
                            // prefix.
                            Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "";
                            // Mode picks web, WAP or both for the index, as it does for articles
                            // and channels. In mode 1 the web index is written first.
                            if (mode == 1 || mode == 2)
                            {
                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                string fileName = null;
                                int numberOfPageCount = 0;
                                // Written without a directory check, because the target is the
                                // root of the site on the server.
                                string content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetSite.Rows[siteIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, 1).ToString();
                                // fileName alone is the path, so every index page lands at the
                                // root of the web server chosen by HtmlServerID.
                                htmlVirtualIO.WriteString(fileName, false, content);
                                // Index pages after the first one follow the same rule as channel
                                // pages: a one-second sleep and a stop check, but no pause check.
                                for (int n = 2; n <= numberOfPageCount; n++)
                                {
                                    //退出完全线程完全关闭
                                    #region
                                    if (PublishState[this.Sign] == 3)
                                    {
                                        // The same stop exit as in the channel page loops. The
                                        // PublishState entry is left for finally to remove.
                                        PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                        Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                        IsPublishing = false;
                                        return;
                                    }
                                    Thread.Sleep(1000);
                                    #endregion

                                    // Each later index page is rendered with page number n, the
                                    // same template path and a freshly fetched base name.
                                    content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetSite.Rows[siteIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, n).ToString();
                                    htmlVirtualIO.WriteString(fileName, false, content);

                                    // The channel line shows 100% because the channel loop for
                                    // this site has already ended. The page counter starts at 2,
                                    // as page 1 of the index updated no progress.
                                    message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                    if (IsPublishChannel || IsPublishContent)
                                    {
                                        message += "[" + fullName + " 站点] 的频道发布进度:100%\r\n";
                                    }
                                    // Always true here, because this block is inside the
                                    // IsPublishIndex branch.
                                    if (IsPublishIndex)
                                    {
                                        if (mode == 1 || mode == 2)
                                        {
                                            message += "[" + fullName + " 站点] 的首页发布进度:" + n + "/" + numberOfPageCount + "\r\n";
                                        }
                                    }
                                    PublishMessage[this.Sign] = message;
                                }
                            }

                            if (mode == 1 || mode == 3)
                            {
                                // The WAP flag stays true after the index renders. The next site
                                // overwrites it during its own context setup before any render.
                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                string fileName = null;
                                int numberOfPageCount = 0;
                                // For mode 1 this runs after the web index, which is why the WAP
                                // progress text below reports the web index as 100%.
                                string content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetSite.Rows[siteIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, 1).ToString();
                                // Written through wapHtmlVirtualIO, so the page lands at the root
                                // of the server chosen by WapHtmlServerID, under the name returned
                                // by the WAP render.
                                wapHtmlVirtualIO.WriteString(fileName, false, content);
                                for (int n = 2; n <= numberOfPageCount; n++)
                                {
                                    //退出完全线程完全关闭
                                    #region
                                    if (PublishState[this.Sign] == 3)
                                    {
                                        PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                        Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                        IsPublishing = false;
                                        return;
                                    }
                                    System.Threading.Thread.Sleep(1000);
                                    #endregion

                                    content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetSite.Rows[siteIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, n).ToString();
                                    wapHtmlVirtualIO.WriteString(fileName, false, content);

                                    message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                    if (IsPublishChannel || IsPublishContent)
                                    {
                                        message += "[" + fullName + " 站点] 的频道发布进度:100%\r\n";
                                    }
                                    if (IsPublishIndex)
                                    {
                                        if (mode == 1 || mode == 2)
                                        {
                                            message += "[" + fullName + " 站点] 的首页发布进度:100%\r\n";
                                        }
                                        if (mode == 1 || mode == 3)
                                        {
                                            message += "[" + fullName + " 站点] 的WAP首页发布进度:" + n + "/" + numberOfPageCount + "\r\n";
                                        }
                                    }
                                    PublishMessage[this.Sign] = message;
                                }
                            }
                        }

                        // Commits this site's IsPublished changes only after all of its pages are
                        // written. A failure before this point leaves them to the rollback in
                        // finally. For PublishType other than 1 or 2, no transaction was begun for
                        // this site.
                        Utilty.CommitTransaction(siteID, transactionID);
                    }
                    dtRetSite.Dispose();
                }
                // Also reached when there are no sites, because registration and the loop are
                // skipped together.
                message = "总发布进度:100%\r\n";
                // Each selected page kind is listed at 100% whatever was actually written. Kinds
                // whose flags were off are left out.
                if (IsPublishContent)
                    message += "内容页发布进度:100%\r\n";
                if (IsPublishChannel)
                    message += "频道页发布进度:100%\r\n";
                if (IsPublishIndex)
                    message += "首页发布进度:100%\r\n";
                message += "\r\n发布完毕\r\n----------------";
                // Replaces the whole text, so this summary is what PublishMessage holds once the
                // run ends normally.
                PublishMessage[this.Sign] = message;
            }
            catch (Exception ex)
            {
                // Only the message is shown, without the stack. This also writes the entry when
                // PublishMessage.Add was never reached.
                PublishMessage[this.Sign] = ex.Message + "\r\n----------------";
            }
            finally
            {
                // Runs on every exit: after a commit, after an exception and after a stop return.
                // For a stop or an exception this undoes the IsPublished changes of the site in
                // progress. Earlier sites stay committed.
                if (siteID != 0)
                    Utilty.RollbackTransaction(siteID, transactionID);

                // Frees the Sign for a later run. The message entry stays so the last text can be
                // read.
                PublishState.Remove(this.Sign);

                // Clears this thread's render context so a pooled thread does not carry the site
                // ID or home path into other work.
                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                // Cleared last, after the rollback call and the context removal.
                IsPublishing = false;
            }
        }

        /// <summary>
        /// Same flow as PublishAll, limited to the site given by SiteID, and to its child sites
        /// when IsPublishChildSite is set. Only the exception text in the catch block differs.
        /// </summary>
        public void PublishSite(object windowsIdentity)
        {
            IsPublishing = true;
            // Holds the ID of the site in progress. Finally calls RollbackTransaction for it only
            // when it is non-zero, so a failure before the first site row skips the rollback.
            int siteID = 0;
            // One code for the whole call. Each site's Begin, Commit and Rollback use it together
            // with that site's ID.
            int transactionID = Random.Next(1, int.MaxValue);

            try
            {
                //实现句柄转为标识
                WindowsIdentity.Impersonate(((WindowsIdentity)windowsIdentity).Token);
                string message = null;

                Site site = new Site();
                // The rows are ordered by the query. Progress counts "siteIndex/N" follow that order.
                DataTable dtRetSite = site.GetTop(this.SiteID, IsPublishChildSite);

                // With no rows, registration and the loop are skipped together, but the finished
                // text is still written at the end. The Remove in finally then finds no entry.
                if (dtRetSite != null)
                {
                    // Throws if this Sign is still registered, as in PublishAll.
                    PublishState.Add(this.Sign, 1);
                    PublishMessage.Add(this.Sign, "开始发布");

                    // siteIndex is zero-based, so the first of 3 sites shows "0/3". The counter
                    // only moves on after the site's channels, index pages and commit are done.
                    for (int siteIndex = 0; siteIndex < dtRetSite.Rows.Count; siteIndex++)
                    {
                        //退出完全线程完全关闭
                        #region
                        if (PublishState[this.Sign] == 3)
                        {
                            // A run already marked 3 exits here without the one-second sleep.
                            PublishState.Remove(this.Sign);

                            PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                            Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                            Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                            Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                            IsPublishing = false;
                            return;
                        }
                        #endregion

                        //暂停线程
                        #region
                        Thread.Sleep(1000);

                        // Pause and stop wait before each site, as in PublishAll.
                        while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                        {
                            //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                            //退出完全线程完全关闭
                            if (PublishState[this.Sign] == 3)
                            {
                                PublishState.Remove(this.Sign);

                                PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                IsPublishing = false;
                                return;
                            }
                            // A paused run sleeps here in one-second steps until the state leaves
                            // 2.
                            Thread.Sleep(1000);
                        }
                        #endregion

                        // From here on, a failure or stop rolls back this site in finally, not an
                        // earlier one.
                        siteID = System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["ID"]);

                        // Per-thread render context must be set before the first
                        // GenerateStaticPage call of each site.
                        if (!Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                        {
                            Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                            Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "../../");
                            Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, false);
                        }
                        else
                        {
                            // The second and later sites of this call take this branch, because
                            // the first site's entries for this thread stay in place until the run
                            // ends.
                            Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                            Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                        }
                        string fullName = dtRetSite.Rows[siteIndex]["FullName"].ToString();
                        int mode = System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["Mode"]);
                        string naturalLanguage = dtRetSite.Rows[siteIndex]["NaturalLanguage"].ToString();
                        // Server IDs come from each site row, so a child site can write to
                        // different file servers than its parent.
                        VirtualIO htmlVirtualIO = new VirtualIO(this.PhysicalApplicationPath, siteID, System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["HtmlServerID"]));
                        VirtualIO wapHtmlVirtualIO = new VirtualIO(this.PhysicalApplicationPath, siteID, System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["WapHtmlServerID"]));
                        // Created before the channel query, so even a site whose Channel.GetTop
                        // returns null gets the folder on both servers.
                        if (!htmlVirtualIO.ExistsDirectory("channel/"))
                        {
                            htmlVirtualIO.CreateDirectory("channel/");
                        }
                        if (!wapHtmlVirtualIO.ExistsDirectory("channel/"))
                        {
                            wapHtmlVirtualIO.CreateDirectory("channel/");
                        }
                        Channel channel = new Channel();
                        // Only the site ID is passed, so the channels selected do not depend on
                        // the ChannelID field or on IsPublishChildChannel.
                        DataTable dtRetChannel = channel.GetTop(System.Convert.ToInt32(dtRetSite.Rows[siteIndex]["ID"]));
                        if (dtRetChannel != null)
                        {
                            Article article = new Article();
                            Quote quote = new Quote();
                            DataTable[] channelArticles = null;
                            // The article lists are read before IsPublished is changed. Otherwise
                            // the updated flags would change what types 1 and 2 select.
                            if (IsPublishContent)
                            {
                                // One slot per channel row. A channel whose GetTop returns null
                                // keeps a null slot; it is skipped for content pages but not for
                                // its channel page.
                                channelArticles = new DataTable[dtRetChannel.Rows.Count];
                                if (this.PublishType == 1)
                                {
                                    for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                    {
                                        channelArticles[n] = article.GetTop(siteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true);
                                    }
                                    // The transaction covers only the per-site IsPublished updates
                                    // and lasts until the commit at the end of this site.
                                    Utilty.BeginTransaction(siteID, transactionID);
                                    quote.UpdateIsPublishedBySiteID(siteID, true);
                                    article.UpdateIsPublishedBySiteID(siteID, true);
                                }
                                else if (this.PublishType == 2)
                                {
                                    for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                    {
                                        channelArticles[n] = article.GetTop(siteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true, false);
                                    }
                                    Utilty.BeginTransaction(siteID, transactionID);
                                    quote.UpdateIsPublishedBySiteID(siteID, true);
                                    article.UpdateIsPublishedBySiteID(siteID, true);
                                }
                                else
                                {
                                    for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                    {
                                        // This branch makes no transaction and no IsPublished
                                        // update; only the reads run.
                                        channelArticles[n] = article.GetTop(siteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true, true);
                                    }
                                }
                            }

                            for (int channelIndex = 0; channelIndex < dtRetChannel.Rows.Count; channelIndex++)
                            {
                                //退出完全线程完全关闭
                                #region
                                if (PublishState[this.Sign] == 3)
                                {
                                    PublishState.Remove(this.Sign);

                                    PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                    Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                    Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                    Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                    IsPublishing = false;
                                    return;
                                }
                                #endregion

                                //暂停线程
                                #region
                                Thread.Sleep(1000);

                                while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                                {
                                    //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                                    //退出完全线程完全关闭
                                    if (PublishState[this.Sign] == 3)
                                    {
                                        PublishState.Remove(this.Sign);

                                        PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                        Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                        IsPublishing = false;
                                        return;
                                    }
                                    Thread.Sleep(1000);
                                }
                                #endregion

                                // Each row's own ID feeds the renderers. This method does not use
                                // the ChannelID field.
                                int channelID = System.Convert.ToInt32(dtRetChannel.Rows[channelIndex]["ID"]);
                                string channelName = dtRetChannel.Rows[channelIndex]["FullName"].ToString();
                                if (IsPublishContent && channelArticles[channelIndex] != null)//控制发布内容页
                                {
                                    #region
                                    // Article pages are two folders below the site root.
                                    Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                                    // The progress text is rebuilt from scratch for each article
                                    // below.
                                    for (int n = 0; n < channelArticles[channelIndex].Rows.Count; n++)
                                    {
                                        // The site line uses siteIndex, so it stays on one site
                                        // through that site's articles, channel pages and index
                                        // pages.
                                        message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                        if (IsPublishChannel || IsPublishContent)
                                        {
                                            message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                        }
                                        if (IsPublishContent)
                                        {
                                            message += "[" + channelName + " 频道] 的内容页发布进度:" + n + "/" + channelArticles[channelIndex].Rows.Count + " 当前正在发布的文章:" + channelArticles[channelIndex].Rows[n]["Title"].ToString() + "\r\n";
                                        }
                                        // Overwrites the previous article's text, so only the
                                        // current article shows, not a list of earlier ones.
                                        PublishMessage[this.Sign] = message;

                                        //暂停线程
                                        #region
                                        while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                                        {
                                            //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                                            //退出完全线程完全关闭
                                            if (PublishState[this.Sign] == 3)
                                            {
                                                // Nothing here deletes pages already written. A stop
                                                // only ends the loops, and the database side is left
                                                // to the rollback in finally.
                                                PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                IsPublishing = false;
                                                return;
                                            }
                                            Thread.Sleep(1000);
                                        }
                                        #endregion

                                        // Articles with a Url are links to elsewhere and get no
                                        // page.
                                        if (String.IsNullOrEmpty(channelArticles[channelIndex].Rows[n]["Url"].ToString()))//判断是否需要跳转
                                        {
                                            int articleID = System.Convert.ToInt32(channelArticles[channelIndex].Rows[n]["ID"]);
                                            // The helper's nullable result is unwrapped with
                                            // .Value. The date then drives both the folder and the
                                            // file name seed.
                                            System.DateTime createDate = Convert.ToDateTime(channelArticles[channelIndex].Rows[n]["CreateDate"]).Value;
                                            if (mode == 1 || mode == 2)
                                            {
                                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                                string fileName = null;
                                                int numberOfPageCount = 0;
                                                // The name seed is "3_" + unpadded h+m+s + "_" + ID.
                                                // For example, 14:30:05 with ID 8 gives "3_14305_8".
                                                string content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["ContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, 1).ToString();
                                                // Folder example: month 11 and day 5 give "11-5/"
                                                // below the year folder, and month 1 and day 15 give
                                                // "1-15/".
                                                if (!htmlVirtualIO.ExistsDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/"))
                                                {
                                                    htmlVirtualIO.CreateDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/");
                                                }
                                                htmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                for (int k = 2; k <= numberOfPageCount; k++)
                                                {
                                                    content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["ContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, k).ToString();
                                                    htmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                }
                                            }
                                            if (mode == 1 || mode == 3)
                                            {
                                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                                string fileName = null;
                                                int numberOfPageCount = 0;
                                                // Same name seed as the web page, but rendered with
                                                // WapContentTemplatePath.
                                                string content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["WapContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, 1).ToString();
                                                if (!wapHtmlVirtualIO.ExistsDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/"))
                                                {
                                                    wapHtmlVirtualIO.CreateDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/");
                                                }
                                                wapHtmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                for (int k = 2; k <= numberOfPageCount; k++)
                                                {
                                                    content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["WapContentTemplatePath"].ToString(), naturalLanguage, siteID, channelID, articleID, k).ToString();
                                                    wapHtmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                                }
                                            }
                                        }
                                    }
                                    // Frees this channel's article rows before moving on.
                                    channelArticles[channelIndex].Dispose();
                                    #endregion
                                }

                                // A false IsOpened skips both the web and the WAP channel pages.
                                // This channel's articles were already written above.
                                if (IsPublishChannel && Convert.ToBool(dtRetChannel.Rows[channelIndex]["IsOpened"]))//控制发布频道页
                                {
                                    string rootPath = dtRetChannel.Rows[channelIndex]["RootPath"].ToString();
                                    string homePath = null;

                                    // The home path has one "../" per non-empty segment of the
                                    // root path. For example, "channel/a/b/" gives "../../../".
                                    string thisPath = channel.GetRootPath(siteID, channelID);
                                    // For example, "channel/" gives one segment, so homePath
                                    // becomes "../" and the renderer's links go up one level to
                                    // reach the site root.
                                    int n = thisPath.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length;
                                    for (int k = 0; k < n; k++)
                                    {
                                        homePath += "../";
                                    }
                                    Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = homePath;

                                    if (mode == 1 || mode == 2)
                                    {
                                        if (String.IsNullOrEmpty(dtRetChannel.Rows[channelIndex]["Url"].ToString()))//判断是否需要跳转
                                        {
                                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                            string fileName = null;
                                            int numberOfPageCount = 0;
                                            string content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetChannel.Rows[channelIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, 1).ToString();
                                            if (!htmlVirtualIO.ExistsDirectory(rootPath))
                                            {
                                                htmlVirtualIO.CreateDirectory(rootPath);
                                            }
                                            htmlVirtualIO.WriteString(rootPath + fileName, false, content);
                                            // Channel pages from 2 onward wait one second each and
                                            // can be stopped, but not paused.
                                            for (int k = 2; k <= numberOfPageCount; k++)
                                            {
                                                #region
                                                // A stop here leaves this channel's remaining pages
                                                // unwritten. The pages written before it stay in
                                                // place.
                                                if (PublishState[this.Sign] == 3)
                                                {
                                                    PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                    Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    IsPublishing = false;
                                                    return;
                                                }
                                                Thread.Sleep(1000);
                                                #endregion

                                                content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetChannel.Rows[channelIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, k).ToString();
                                                htmlVirtualIO.WriteString(rootPath + fileName, false, content);

                                                message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                                if (IsPublishChannel || IsPublishContent)
                                                {
                                                    message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                                }
                                                if (IsPublishContent)
                                                {
                                                    message += "[" + channelName + " 频道] 的内容页发布进度:100%\r\n";
                                                }
                                                if (IsPublishChannel)
                                                {
                                                    if (mode == 1 || mode == 2)
                                                    {
                                                        message += "[" + channelName + " 频道] 的首页发布进度:" + k + "/" + numberOfPageCount + "\r\n";
                                                    }
                                                }
                                                PublishMessage[this.Sign] = message;
                                            }
                                        }
                                    }
                                    // Mode 3 skips the web branch above and reaches only this one.
                                    // Mode 2 never enters it.
                                    if (mode == 1 || mode == 3)
                                    {
                                        if (String.IsNullOrEmpty(dtRetChannel.Rows[channelIndex]["WapUrl"].ToString()))//判断是否需要跳转
                                        {
                                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                            string fileName = null;
                                            int numberOfPageCount = 0;
                                            string content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetChannel.Rows[channelIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, 1).ToString();
                                            if (!wapHtmlVirtualIO.ExistsDirectory(rootPath))
                                            {
                                                wapHtmlVirtualIO.CreateDirectory(rootPath);
                                            }
                                            wapHtmlVirtualIO.WriteString(rootPath + fileName, false, content);
                                            for (int k = 2; k <= numberOfPageCount; k++)
                                            {
                                                #region
                                                if (PublishState[this.Sign] == 3)
                                                {
                                                    PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                    Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                    IsPublishing = false;
                                                    return;
                                                }
                                                Thread.Sleep(1000);
                                                #endregion

                                                content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetChannel.Rows[channelIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, channelID, k).ToString();
                                                wapHtmlVirtualIO.WriteString(rootPath + fileName, false, content);

                                                message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                                if (IsPublishChannel || IsPublishContent)
                                                {
                                                    message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                                }
                                                if (IsPublishContent)
                                                {
                                                    message += "[" + channelName + " 频道] 的内容页发布进度:100%\r\n";
                                                }
                                                if (IsPublishChannel)
                                                {
                                                    if (mode == 1 || mode == 2)
                                                    {
                                                        message += "[" + channelName + " 频道] 的首页发布进度:100%\r\n";
                                                    }
                                                    if (mode == 1 || mode == 3)
                                                    {
                                                        message += "[" + channelName + " 频道] 的WAP首页发布进度:" + k + "/" + numberOfPageCount + "\r\n";
                                                    }
                                                }
                                                PublishMessage[this.Sign] = message;
                                            }
                                        }
                                    }
                                }
                            }
                            // Freed after this site's channel loop, before the site index is
                            // rendered.
                            dtRetChannel.Dispose();
                        }

                        // Index pages follow the channels of the same site and come before the
                        // commit. A failure while writing them still leaves this site to the
                        // rollback in finally.
                        if (IsPublishIndex)
                        {
                            // The site index sits at the server root.
                            Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "";
                            // In mode 1 the web index runs before the WAP index.
                            if (mode == 1 || mode == 2)
                            {
                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                string fileName = null;
                                int numberOfPageCount = 0;
                                string content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetSite.Rows[siteIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, 1).ToString();
                                htmlVirtualIO.WriteString(fileName, false, content);
                                // Extra index pages each cost a one-second sleep and a stop check.
                                for (int n = 2; n <= numberOfPageCount; n++)
                                {
                                    //退出完全线程完全关闭
                                    #region
                                    if (PublishState[this.Sign] == 3)
                                    {
                                        PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                        Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                        IsPublishing = false;
                                        return;
                                    }
                                    Thread.Sleep(1000);
                                    #endregion

                                    content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 1), dtRetSite.Rows[siteIndex]["IndexTemplatePath"].ToString(), naturalLanguage, siteID, n).ToString();
                                    htmlVirtualIO.WriteString(fileName, false, content);

                                    message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                    if (IsPublishChannel || IsPublishContent)
                                    {
                                        message += "[" + fullName + " 站点] 的频道发布进度:100%\r\n";
                                    }
                                    if (IsPublishIndex)
                                    {
                                        if (mode == 1 || mode == 2)
                                        {
                                            message += "[" + fullName + " 站点] 的首页发布进度:" + n + "/" + numberOfPageCount + "\r\n";
                                        }
                                    }
                                    PublishMessage[this.Sign] = message;
                                }
                            }

                            if (mode == 1 || mode == 3)
                            {
                                Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                string fileName = null;
                                int numberOfPageCount = 0;
                                // Takes WapIndexTemplatePath from the site row and base file name
                                // type 2 from the server.
                                string content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetSite.Rows[siteIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, 1).ToString();
                                wapHtmlVirtualIO.WriteString(fileName, false, content);
                                for (int n = 2; n <= numberOfPageCount; n++)
                                {
                                    //退出完全线程完全关闭
                                    #region
                                    if (PublishState[this.Sign] == 3)
                                    {
                                        PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                        Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                        IsPublishing = false;
                                        return;
                                    }
                                    System.Threading.Thread.Sleep(1000);
                                    #endregion

                                    content = Template.Site.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(siteID, 2), dtRetSite.Rows[siteIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, siteID, n).ToString();
                                    wapHtmlVirtualIO.WriteString(fileName, false, content);

                                    message = "网站群的发布进度:" + siteIndex + "/" + dtRetSite.Rows.Count + " 当前正在发布的站点:" + fullName + "\r\n";
                                    if (IsPublishChannel || IsPublishContent)
                                    {
                                        message += "[" + fullName + " 站点] 的频道发布进度:100%\r\n";
                                    }
                                    if (IsPublishIndex)
                                    {
                                        if (mode == 1 || mode == 2)
                                        {
                                            message += "[" + fullName + " 站点] 的首页发布进度:100%\r\n";
                                        }
                                        if (mode == 1 || mode == 3)
                                        {
                                            message += "[" + fullName + " 站点] 的WAP首页发布进度:" + n + "/" + numberOfPageCount + "\r\n";
                                        }
                                    }
                                    PublishMessage[this.Sign] = message;
                                }
                            }
                        }

                        // Commits the per-site updates once all pages of the site are written.
                        Utilty.CommitTransaction(siteID, transactionID);
                    }
                    dtRetSite.Dispose();
                }
                // The same summary as in PublishAll. It is written after the last site, and also
                // when Site.GetTop returned no table.
                message = "总发布进度:100%\r\n";
                if (IsPublishContent)
                    message += "内容页发布进度:100%\r\n";
                if (IsPublishChannel)
                    message += "频道页发布进度:100%\r\n";
                if (IsPublishIndex)
                    message += "首页发布进度:100%\r\n";
                message += "\r\n发布完毕\r\n----------------";
                PublishMessage[this.Sign] = message;
            }
            catch (Exception ex)
            {
                // Includes the stack trace, unlike the other two methods, which show only
                // ex.Message.
                PublishMessage[this.Sign] = ex.ToString() + "\r\n----------------";
            }
            finally
            {
                // Runs after the commit as well as on stops and exceptions. It undoes only work
                // that was not yet committed for the current site.
                if (siteID != 0)
                    Utilty.RollbackTransaction(siteID, transactionID);

                // Frees the Sign for a later run. On a stop path that already removed it, this
                // call returns false and changes nothing.
                PublishState.Remove(this.Sign);

                // The stop paths already removed these entries, so on those exits these calls find
                // nothing.
                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                IsPublishing = false;
            }
        }

        /// <summary>
        /// Publishes one channel of SiteID, plus its children when IsPublishChildChannel is set. It
        /// uses a single transaction for the whole call instead of one per site.
        /// </summary>
        public void PublishChannel(object windowsIdentity)
        {
            // Set before try, so it is set even when the identity cast inside try fails, and it is
            // cleared again in finally.
            IsPublishing = true;
            // siteID is not tracked here, because SiteID is fixed for the whole run.
            int transactionID = Random.Next(1, int.MaxValue);

            try
            {
                //实现句柄转为标识
                WindowsIdentity.Impersonate(((WindowsIdentity)windowsIdentity).Token);
                string message = null;

                Site site = new Site();
                // Null means the site was not found. Nothing is registered and the "finished" text
                // follows.
                DataRow drRetSite = site.GetSimpleRow(SiteID);
                // A missing site skips registration and all rendering. CommitTransaction sits
                // inside this branch, so in that case only the rollback in finally is called.
                if (drRetSite != null)
                {
                    // Throws if this Sign is still registered from another run.
                    PublishState.Add(this.Sign, 1);
                    PublishMessage.Add(this.Sign, "开始发布");

                    // Per-thread render context, set once because only one site is involved.
                    if (!Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        // The SiteID field is used directly, because this method publishes within
                        // one site only.
                        Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, SiteID);
                        Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "../../");
                        Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, false);
                    }
                    else
                    {
                        Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = SiteID;
                        Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                        Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                    }

                    // Used only in the channel progress line, since this method writes no
                    // site-level line.
                    string fullName = drRetSite["FullName"].ToString();
                    // Read once from the site row and applied to every channel in this run. Each
                    // channel gets web pages, WAP pages or both according to this one value.
                    int mode = System.Convert.ToInt32(drRetSite["Mode"]);
                    string naturalLanguage = drRetSite["NaturalLanguage"].ToString();

                    // Both VirtualIO objects use the SiteID field and the two server IDs of the
                    // single site row.
                    VirtualIO htmlVirtualIO = new VirtualIO(this.PhysicalApplicationPath, SiteID, System.Convert.ToInt32(drRetSite["HtmlServerID"]));
                    VirtualIO wapHtmlVirtualIO = new VirtualIO(this.PhysicalApplicationPath, SiteID, System.Convert.ToInt32(drRetSite["WapHtmlServerID"]));
                    if (!htmlVirtualIO.ExistsDirectory("channel/"))
                    {
                        htmlVirtualIO.CreateDirectory("channel/");
                    }
                    if (!wapHtmlVirtualIO.ExistsDirectory("channel/"))
                    {
                        wapHtmlVirtualIO.CreateDirectory("channel/");
                    }
                    Channel channel = new Channel();
                    // With IsPublishChildChannel the child channels are returned as well. channelArticles
                    // and the progress counts follow this row order.
                    DataTable dtRetChannel = channel.GetTop(SiteID, ChannelID, IsPublishChildChannel);
                    // Null channels skip all rendering. The commit below still runs, because it
                    // sits outside this check.
                    if (dtRetChannel != null)
                    {
                        // Article and Quote receive the transaction code here, unlike in the site
                        // methods, so their updates take part in this run's transaction.
                        Article article = new Article(transactionID);
                        Quote quote = new Quote(transactionID);
                        DataTable[] channelArticles = null;
                        if (IsPublishContent)
                        {
                            channelArticles = new DataTable[dtRetChannel.Rows.Count];
                            if (this.PublishType == 1)
                            {
                                for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                {
                                    // All article lists are read before the IsPublished update, so
                                    // the selection is not affected by it.
                                    channelArticles[n] = article.GetTop(SiteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true);
                                }
                                // Opened only after every article list has been read, so the
                                // IsPublished updates cannot change which articles are rendered.
                                Utilty.BeginTransaction(SiteID, transactionID);
                                // The updates follow the same scope as the rows: the child IDs
                                // from GetChildIDs with children, otherwise only ChannelID.
                                if (IsPublishChildChannel)
                                {
                                    // GetChildIDs is a separate query from the channel rows. The
                                    // scope of the update is whatever it returns, not the row IDs
                                    // in dtRetChannel.
                                    int[] channelIDArray = channel.GetChildIDs(SiteID, ChannelID);
                                    quote.UpdateIsPublishedByChannelID(SiteID, channelIDArray, true);
                                    article.UpdateIsPublishedByChannelID(SiteID, channelIDArray, true);
                                }
                                else
                                {
                                    // Without children, only the one channel's quotes and articles
                                    // are marked published.
                                    quote.UpdateIsPublishedByChannelID(SiteID, ChannelID, true);
                                    article.UpdateIsPublishedByChannelID(SiteID, ChannelID, true);
                                }
                            }
                            else if (this.PublishType == 2)
                            {
                                for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                {
                                    channelArticles[n] = article.GetTop(SiteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true, false);
                                }
                                Utilty.BeginTransaction(SiteID, transactionID);
                                if (IsPublishChildChannel)
                                {
                                    int[] channelIDArray = channel.GetChildIDs(SiteID, ChannelID);
                                    quote.UpdateIsPublishedByChannelID(SiteID, channelIDArray, true);
                                    article.UpdateIsPublishedByChannelID(SiteID, channelIDArray, true);
                                }
                                else
                                {
                                    quote.UpdateIsPublishedByChannelID(SiteID, ChannelID, true);
                                    article.UpdateIsPublishedByChannelID(SiteID, ChannelID, true);
                                }
                            }
                            else
                            {
                                for (int n = 0; n < dtRetChannel.Rows.Count; n++)
                                {
                                    // Other publish types read without marking, and no Begin is
                                    // called for them.
                                    channelArticles[n] = article.GetTop(SiteID, System.Convert.ToInt32(dtRetChannel.Rows[n]["ID"]), false, true, true, true);
                                }
                            }
                        }

                        // Progress here has no site level, because only one site is involved.
                        // Counts are zero-based.
                        for (int channelIndex = 0; channelIndex < dtRetChannel.Rows.Count; channelIndex++)
                        {
                            #region
                            // A stop that is already set ends the run before the one-second wait.
                            if (PublishState[this.Sign] == 3)
                            {
                                PublishState.Remove(this.Sign);
                                PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";
                                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                IsPublishing = false;
                                return;
                            }
                            #endregion
                            #region
                            // The sleep runs before every channel. A run over 10 channels
                            // therefore spends at least about 10 seconds sleeping, before any
                            // rendering time.
                            Thread.Sleep(1000);

                            // Pause loop. State 3 is part of the condition so a stop during a
                            // pause still exits.
                            while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                            {
                                //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                                //退出完全线程完全关闭
                                if (PublishState[this.Sign] == 3)
                                {
                                    PublishState.Remove(this.Sign);

                                    PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                    Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                    Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                    Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                    IsPublishing = false;
                                    return;
                                }
                                Thread.Sleep(1000);
                            }
                            #endregion

                            // For child channels this differs from the ChannelID field. The
                            // renderers and GetRootPath get the row's ID.
                            int channelID = System.Convert.ToInt32(dtRetChannel.Rows[channelIndex]["ID"]);
                            string channelName = dtRetChannel.Rows[channelIndex]["FullName"].ToString();
                            if (IsPublishContent && channelArticles[channelIndex] != null)//控制发布内容页
                            {
                                // Article pages are two folders below the site root.
                                Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                                // Counters are zero-based here too: the third of 7 articles reads
                                // "2/7".
                                for (int n = 0; n < channelArticles[channelIndex].Rows.Count; n++)
                                {
                                    // Starts empty, because this method has no site-group progress
                                    // line.
                                    message = "";
                                    // Always true here, because this loop only runs when
                                    // IsPublishContent is true.
                                    if (IsPublishChannel || IsPublishContent)
                                    {
                                        message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                    }
                                    if (IsPublishContent)
                                    {
                                        message += "[" + channelName + " 频道] 的内容页发布进度:" + n + "/" + channelArticles[channelIndex].Rows.Count + " 当前正在发布的文章:" + channelArticles[channelIndex].Rows[n]["Title"].ToString() + "\r\n";
                                    }
                                    PublishMessage[this.Sign] = message;

                                    //暂停线程
                                    while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                                    {
                                        //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                                        //退出完全线程完全关闭
                                        if (PublishState[this.Sign] == 3)
                                        {
                                            // This path leaves the PublishState entry in place.
                                            // The finally block removes it.
                                            PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                            Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                            Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                            Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                            IsPublishing = false;
                                            return;
                                        }

                                        // A pause wait for each article, with no sleep before it,
                                        // so an unpaused run does not slow down here.
                                        Thread.Sleep(1000);
                                    }

                                    // A non-empty Url makes the article a link, so no page is
                                    // generated.
                                    if (String.IsNullOrEmpty(channelArticles[channelIndex].Rows[n]["Url"].ToString()))//判断是否需要跳转
                                    {
                                        int articleID = System.Convert.ToInt32(channelArticles[channelIndex].Rows[n]["ID"]);
                                        System.DateTime createDate = Convert.ToDateTime(channelArticles[channelIndex].Rows[n]["CreateDate"]).Value;
                                        if (mode == 1 || mode == 2)
                                        {
                                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                            string fileName = null;
                                            int numberOfPageCount = 0;
                                            // The content template is the one bound to the
                                            // article's channel.
                                            string content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["ContentTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, articleID, 1).ToString();
                                            if (!htmlVirtualIO.ExistsDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/"))
                                            {
                                                htmlVirtualIO.CreateDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/");
                                            }
                                            htmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                            for (int k = 2; k <= numberOfPageCount; k++)
                                            {
                                                content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["ContentTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, articleID, k).ToString();
                                                htmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                            }
                                        }
                                        if (mode == 1 || mode == 3)
                                        {
                                            Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                            string fileName = null;
                                            int numberOfPageCount = 0;
                                            // WAP pages likewise take the channel's
                                            // WapContentTemplatePath.
                                            string content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["WapContentTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, articleID, 1).ToString();
                                            if (!wapHtmlVirtualIO.ExistsDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/"))
                                            {
                                                wapHtmlVirtualIO.CreateDirectory(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/");
                                            }
                                            wapHtmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                            for (int k = 2; k <= numberOfPageCount; k++)
                                            {
                                                content = Template.Article.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, "3_" + createDate.Hour.ToString() + createDate.Minute.ToString() + createDate.Second.ToString() + "_" + articleID.ToString(), dtRetChannel.Rows[channelIndex]["WapContentTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, articleID, k).ToString();
                                                wapHtmlVirtualIO.WriteString(createDate.Year.ToString() + "/" + createDate.Month.ToString() + "-" + createDate.Day.ToString() + "/" + fileName, false, content);
                                            }
                                        }
                                    }
                                }
                                // Frees this channel's article rows once its pages are written.
                                channelArticles[channelIndex].Dispose();
                            }
                            // Channel pages require IsOpened. Their articles were handled above
                            // regardless of it.
                            if (IsPublishChannel && Convert.ToBool(dtRetChannel.Rows[channelIndex]["IsOpened"]))//控制发布频道页
                            {
                                #region
                                // An extra pause point before the channel pages. It is reached
                                // without the one-second sleep, because content pages may have
                                // taken a long time.
                                while (PublishState[this.Sign] == 2 || PublishState[this.Sign] == 3)
                                {
                                    //加上这个判断可以避免暂停后在暂停时台继续点击停止发布导致的异常现象
                                    //退出完全线程完全关闭
                                    if (PublishState[this.Sign] == 3)
                                    {
                                        // This stop exit removes the Sign itself, and finally
                                        // removes it again.
                                        PublishState.Remove(this.Sign);

                                        PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";
                                        Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                        Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                        IsPublishing = false;
                                        return;
                                    }
                                    Thread.Sleep(1000);
                                }
                                #endregion

                                // Files for this channel go under rootPath on both servers.
                                string rootPath = dtRetChannel.Rows[channelIndex]["RootPath"].ToString();
                                string homePath = null;

                                // Called with the row's channelID, so each child channel gets the
                                // depth of its own path.
                                string thisPath = channel.GetRootPath(SiteID, channelID);
                                // For example, "channel/news/" has 2 segments and gives "../../".
                                // No segments leave homePath null.
                                int n = thisPath.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length;
                                for (int k = 0; k < n; k++)
                                {
                                    homePath += "../";
                                }
                                Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = homePath;

                                if (mode == 1 || mode == 2)
                                {
                                    if (String.IsNullOrEmpty(dtRetChannel.Rows[channelIndex]["Url"].ToString()))//判断是否需要跳转
                                    {
                                        Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                                        string fileName = null;
                                        int numberOfPageCount = 0;
                                        string content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(SiteID, 1), dtRetChannel.Rows[channelIndex]["IndexTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, 1).ToString();
                                        if (!htmlVirtualIO.ExistsDirectory(rootPath))
                                        {
                                            htmlVirtualIO.CreateDirectory(rootPath);
                                        }
                                        htmlVirtualIO.WriteString(rootPath + fileName, false, content);
                                        // Channel pages from 2 onward wait one second each and can
                                        // be stopped, but not paused.
                                        for (int k = 2; k <= numberOfPageCount; k++)
                                        {
                                            #region
                                            if (PublishState[this.Sign] == 3)
                                            {
                                                PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                IsPublishing = false;
                                                return;
                                            }
                                            Thread.Sleep(1000);
                                            #endregion

                                            content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(SiteID, 1), dtRetChannel.Rows[channelIndex]["IndexTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, k).ToString();
                                            htmlVirtualIO.WriteString(rootPath + fileName, false, content);

                                            // Starts empty on every page, because this method has
                                            // no site line.
                                            message = "";
                                            if (IsPublishChannel || IsPublishContent)
                                            {
                                                message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                            }
                                            if (IsPublishContent)
                                            {
                                                message += "[" + channelName + " 频道] 的内容页发布进度:100%\r\n";
                                            }
                                            if (IsPublishChannel)
                                            {
                                                if (mode == 1 || mode == 2)
                                                {
                                                    message += "[" + channelName + " 频道] 的首页发布进度:" + k + "/" + numberOfPageCount + "\r\n";
                                                }
                                            }
                                            PublishMessage[this.Sign] = message;
                                        }
                                    }
                                }
                                // For mode 1 this runs after the web pages. rootPath is checked
                                // separately on the WAP server.
                                if (mode == 1 || mode == 3)
                                {
                                    // WapUrl, not Url, decides whether the WAP channel pages are
                                    // skipped.
                                    if (String.IsNullOrEmpty(dtRetChannel.Rows[channelIndex]["WapUrl"].ToString()))//判断是否需要跳转
                                    {
                                        Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                                        string fileName = null;
                                        int numberOfPageCount = 0;
                                        string content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(SiteID, 2), dtRetChannel.Rows[channelIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, 1).ToString();
                                        if (!wapHtmlVirtualIO.ExistsDirectory(rootPath))
                                        {
                                            wapHtmlVirtualIO.CreateDirectory(rootPath);
                                        }
                                        wapHtmlVirtualIO.WriteString(rootPath + fileName, false, content);
                                        for (int k = 2; k <= numberOfPageCount; k++)
                                        {
                                            #region
                                            if (PublishState[this.Sign] == 3)
                                            {
                                                PublishMessage[this.Sign] += "\r\n已停止发布\r\n----------------";

                                                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                                                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                                                IsPublishing = false;
                                                return;
                                            }
                                            Thread.Sleep(1000);
                                            #endregion

                                            content = Template.Channel.GenerateStaticPage(ref fileName, ref numberOfPageCount, ApplicationUrl, _server.GetBaseFileName(SiteID, 2), dtRetChannel.Rows[channelIndex]["WapIndexTemplatePath"].ToString(), naturalLanguage, SiteID, channelID, k).ToString();
                                            wapHtmlVirtualIO.WriteString(rootPath + fileName, false, content);

                                            message = "";
                                            if (IsPublishChannel || IsPublishContent)
                                            {
                                                message += "[" + fullName + " 站点] 的频道发布进度:" + channelIndex + "/" + dtRetChannel.Rows.Count + " 当前正在发布的频道:" + channelName + "\r\n";
                                            }
                                            if (IsPublishContent)
                                            {
                                                message += "[" + channelName + " 频道] 的内容页发布进度:100%\r\n";
                                            }
                                            if (IsPublishChannel)
                                            {
                                                if (mode == 1 || mode == 2)
                                                {
                                                    message += "[" + channelName + " 频道] 的首页发布进度:100%\r\n";
                                                }
                                                if (mode == 1 || mode == 3)
                                                {
                                                    message += "[" + channelName + " 频道] 的WAP首页发布进度:" + k + "/" + numberOfPageCount + "\r\n";
                                                }
                                            }
                                            PublishMessage[this.Sign] = message;
                                        }
                                    }
                                }
                            }
                        }
                        // Disposed after all channels. Each article table was already disposed as
                        // soon as its channel finished.
                        dtRetChannel.Dispose();
                    }
                    // One commit for the whole run, after every channel is written. It is reached
                    // even when GetTop returned null.
                    Utilty.CommitTransaction(SiteID, transactionID);
                }
                // There is no index line, because this method never renders site index pages.
                message = "总发布进度:100%\r\n";
                // The lines depend only on the flags, not on how many pages were written.
                if (IsPublishContent)
                    message += "内容页发布进度:100%\r\n";
                if (IsPublishChannel)
                    message += "频道页发布进度:100%\r\n";
                message += "\r\n发布完毕\r\n----------------";
                PublishMessage[this.Sign] = message;
            }
            catch (Exception ex)
            {
                PublishMessage[this.Sign] = ex.Message + "\r\n----------------";
            }
            finally
            {
                // Undoes all of this call's IsPublished changes unless the commit above has
                // already run.
                Utilty.RollbackTransaction(SiteID, transactionID);

                PublishState.Remove(this.Sign);

                Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
                IsPublishing = false;
            }
        }
    }
}
