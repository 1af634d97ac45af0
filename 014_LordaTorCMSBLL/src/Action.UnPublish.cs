/*
 * Takes a CMS site or channel offline by clearing the published flags on articles and quotes and
 * deleting the static pages already generated for them. Each site has two output servers, an html
 * one and a wap one, and each is reached through its own VirtualIO. Both UnPublish overloads first
 * refuse to run while StaticPage.IsPublishing is set, and within their try they update the
 * database before deleting files. They delete article pages, then channel directories, and the
 * site overload also deletes index pages. Callers get the outcome as the bool result and the ref
 * message, because every exception is caught and turned into message text.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using LordaTor.IOUtility;
using LordaTor.FileServer.BLL;
using LordaTor.EQMLCompiler;
using LordaTor.BSDevelop.BLL;
using LordaTor.CMS.DAL;
using LordaTor.CMS.Template;

namespace LordaTor.CMS.BLL
{
    /// <summary>
    /// Action 操作类
    /// </summary>
    public partial class Action
    {
        #region Method

        #region 撤稿

        /// <summary>
        /// Works site by site over the rows from siteDAL.GetTop(siteID, isUnPublishChildSite). The
        /// three isUnPublish flags act independently, so a caller can, for example, delete only
        /// index pages. The method returns true with the success message even when siteTable is
        /// null and nothing was touched.
        /// </summary>
        public static bool UnPublish(ref string message, string physicalApplicationPath, int siteID, bool isUnPublishChildSite, bool isUnPublishIndex, bool isUnPublishChannel, bool isUnPublishContent)
        {
            // This is only a check of the flag at entry. When it is set, nothing is read or
            // changed and the method returns false.
            if (LordaTor.CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            try
            {
                LordaTor.CMS.DAL.Site siteDAL = new LordaTor.CMS.DAL.Site();
                // A null table skips all the work below but still falls through to the success
                // result.
                DataTable siteTable = siteDAL.GetTop(siteID, isUnPublishChildSite);
                if (siteTable != null)
                {
                    // These locals are reused across every site, article and channel in the loops
                    // below. pageNo in particular is reset to 2 before each numbered-page scan.
                    int channelID = 0;
                    int contentID = 0;
                    int pageNo = 0;
                    DateTime? createDateTime = null;
                    DataTable channelTable = null;
                    DataTable contentTable = null;
                    VirtualIO htmlWrite = null;
                    VirtualIO wapHtmlWrite = null;
                    LordaTor.CMS.DAL.Channel channelDAL = new LordaTor.CMS.DAL.Channel();
                    LordaTor.CMSArticle.DAL.Article articleDAL = new LordaTor.CMSArticle.DAL.Article();
                    LordaTor.CMSQuote.DAL.Quote quoteDAL = new LordaTor.CMSQuote.DAL.Quote();

                    for (int i = 0; i < siteTable.Rows.Count; i++)
                    {
                        // The siteID parameter is overwritten with each row's ID, so all later
                        // calls in this iteration act on that row's site, not on the site the
                        // caller passed.
                        siteID = System.Convert.ToInt32(siteTable.Rows[i]["ID"]);

                        // The same relative paths are tried against both servers, built from the
                        // row's HtmlServerID and WapHtmlServerID columns. A page missing on one
                        // server does not stop deletion on the other.
                        htmlWrite = new VirtualIO(physicalApplicationPath, siteID, System.Convert.ToInt32(siteTable.Rows[i]["HtmlServerID"]));
                        wapHtmlWrite = new VirtualIO(physicalApplicationPath, siteID, System.Convert.ToInt32(siteTable.Rows[i]["WapHtmlServerID"]));

                        // When neither server has a channel folder, channel deletion is switched
                        // off for this site only.
                        bool isUnPublishSiteChannel = isUnPublishChannel;
                        if (!htmlWrite.ExistsDirectory("channel/") && !wapHtmlWrite.ExistsDirectory("channel/"))
                        {
                            isUnPublishSiteChannel = false;
                        }

                        if (isUnPublishContent)
                        {
                            // Quote flags are cleared for the whole site before the article query
                            // and do not depend on whether any articles come back.
                            quoteDAL.UpdateIsPublishedBySiteID(siteID, false);
                            // Only the ID and CreateDate columns of the returned rows are used, to
                            // rebuild each article's page path.
                            contentTable = articleDAL.GetTop(siteID, false, true, true);
                            if (contentTable != null)
                            {
                                // Article flags are cleared only when the query returned a table,
                                // and before any of its files are deleted.
                                articleDAL.UpdateIsPublishedBySiteID(siteID, false);

                                for (int k = 0; k < contentTable.Rows.Count; k++)
                                {
                                    contentID = System.Convert.ToInt32(contentTable.Rows[k]["ID"]);
                                    createDateTime = Convert.ToDateTime(contentTable.Rows[k]["CreateDate"]);

                                    // The path is year/month-day/3_ + hour, minute and second run
                                    // together + _ID.shtml, with no zero padding. For ID 42
                                    // created on day 7 of month 3 at 09:05:04, it ends in
                                    // 3-7/3_954_42.shtml.
                                    if (htmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml"))
                                    {
                                        htmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml");
                                        // Extra pages are named with "pageno" plus a number after
                                        // the ID, starting at 2. The scan stops at the first
                                        // missing number and runs only when the first page existed
                                        // on this server.
                                        pageNo = 2;
                                        while (htmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml"))
                                        {
                                            htmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml");
                                            pageNo++;
                                        }
                                    }
                                    // The wap server is checked on its own with the identical
                                    // path, so each server can hold a different set of pages.
                                    if (wapHtmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml"))
                                    {
                                        wapHtmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml");
                                        pageNo = 2;
                                        while (wapHtmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml"))
                                        {
                                            wapHtmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml");
                                            pageNo++;
                                        }
                                    }
                                }

                                // Disposed only inside the null check, after all its rows have
                                // been processed.
                                contentTable.Dispose();
                            }
                        }

                        // The site ID is read again from the row, which is the same value already
                        // held in siteID. The channels are fetched and looped over even when
                        // isUnPublishSiteChannel is false, in which case the loop does nothing.
                        channelTable = channelDAL.GetTop(System.Convert.ToInt32(siteTable.Rows[i]["ID"]));
                        if (channelTable != null)
                        {
                            for (int j = 0; j < channelTable.Rows.Count; j++)
                            {
                                channelID = System.Convert.ToInt32(channelTable.Rows[j]["ID"]);
                                if (isUnPublishSiteChannel)
                                {                                    
                                    // Each channel's whole directory is removed at once, including
                                    // every page generated inside it.
                                    if (htmlWrite.ExistsDirectory("channel/" + channelID + "/"))
                                    {
                                        htmlWrite.DeleteDirectory("channel/" + channelID + "/");
                                    }
                                    if (wapHtmlWrite.ExistsDirectory("channel/" + channelID + "/"))
                                    {
                                        wapHtmlWrite.DeleteDirectory("channel/" + channelID + "/");
                                    }
                                }
                            }
                            
                            channelTable.Dispose();
                        }

                        // The index pages continue as "indexpageno2", "indexpageno3" and so on.
                        // They are only looked for when index.shtml itself existed on that server.
                        if (isUnPublishIndex)
                        {
                            // Only the site's root index.shtml and its numbered continuations are
                            // handled here. Channel index pages go with their channel directory
                            // above.
                            if (htmlWrite.ExistsFile("index.shtml"))
                            {
                                htmlWrite.DeleteFile("index.shtml");
                                pageNo = 2;
                                while (htmlWrite.ExistsFile("indexpageno" + pageNo + ".shtml"))
                                {
                                    htmlWrite.DeleteFile("indexpageno" + pageNo + ".shtml");
                                    pageNo++;
                                }
                            }

                            if (wapHtmlWrite.ExistsFile("index.shtml"))
                            {
                                wapHtmlWrite.DeleteFile("index.shtml");
                                pageNo = 2;
                                while (wapHtmlWrite.ExistsFile("indexpageno" + pageNo + ".shtml"))
                                {
                                    wapHtmlWrite.DeleteFile("indexpageno" + pageNo + ".shtml");
                                    pageNo++;
                                }
                            }
                        }
                    }
                }

                // Reached whenever no exception was thrown, even if no file existed to delete.
                message = "撤稿成功";
                return true;
            }
            catch (Exception ex)
            {
                // Puts the exception Source followed by its full ToString text, including the
                // stack trace, into the message. The channel overload reports only ex.Message.
                message = ex.Source + ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Works on one site and one channel, cid, optionally together with the IDs from
        /// GetChildIDs. Article pages and channel directories are removed, but index pages are not.
        /// If the site does not exist, nothing is done and the success result is still returned.
        /// </summary>
        public static bool UnPublish(ref string message, string physicalApplicationPath, int siteID, int cid, bool isUnPublishChildChannel, bool isUnPublishChannel, bool isUnPublishContent)
        {
            if (LordaTor.CMS.BLL.StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            try
            {
                LordaTor.CMS.DAL.Site siteDAL = new LordaTor.CMS.DAL.Site();
                if (siteDAL.Exists(siteID))
                {
                    int channelID = 0;
                    int contentID = 0;
                    int pageNo = 0;
                    DateTime? createDateTime = null;
                    DataTable channelTable = null;
                    DataTable contentTable = null;
                    VirtualIO htmlWrite = null;
                    VirtualIO wapHtmlWrite = null;
                    LordaTor.CMS.DAL.Channel channelDAL = new LordaTor.CMS.DAL.Channel();
                    LordaTor.CMSArticle.DAL.Article articleDAL = new LordaTor.CMSArticle.DAL.Article();
                    LordaTor.CMSQuote.DAL.Quote quoteDAL = new LordaTor.CMSQuote.DAL.Quote();

                    // Unlike the site overload, the server IDs come from separate DAL lookups for
                    // this single site rather than from table columns.
                    htmlWrite = new VirtualIO(physicalApplicationPath, siteID, siteDAL.GetHtmlServerID(siteID));
                    wapHtmlWrite = new VirtualIO(physicalApplicationPath, siteID, siteDAL.GetWapHtmlServerID(siteID));

                    // Here the isUnPublishChannel parameter itself is switched off when neither
                    // server has a channel folder. From then on it governs only the directory
                    // deletion further down.
                    if (!htmlWrite.ExistsDirectory("channel/") && !wapHtmlWrite.ExistsDirectory("channel/"))
                    {
                        isUnPublishChannel = false;
                    }

                    if (isUnPublishContent)
                    {
                        if (isUnPublishChildChannel)
                        {
                            // One ID list drives the quote update, the article query and the
                            // article update, so the three always cover the same channels.
                            int[] cids = channelDAL.GetChildIDs(siteID, cid);

                            quoteDAL.UpdateIsPublishedByChannelID(siteID, cids, false);
                            contentTable = articleDAL.GetTop(siteID, cids, false, true, true);
                            if (contentTable != null)
                            {
                                articleDAL.UpdateIsPublishedByChannelID(siteID, cids, false);
                            }
                        }
                        else
                        {
                            // The single-channel path uses the update overloads that take one ID.
                            // The article query still needs an array, so cid is wrapped in a
                            // one-element array.
                            quoteDAL.UpdateIsPublishedByChannelID(siteID, cid, false);
                            contentTable = articleDAL.GetTop(siteID, new int[] { cid }, false, true, true);
                            if (contentTable != null)
                            {
                                articleDAL.UpdateIsPublishedByChannelID(siteID, cid, false);
                            }
                        }

                        // Both branches above leave their rows in contentTable, and this single
                        // loop deletes pages for either case. It uses the same path rules and
                        // page-number scan as the site overload.
                        if (contentTable != null)
                        {
                            for (int k = 0; k < contentTable.Rows.Count; k++)
                            {
                                contentID = System.Convert.ToInt32(contentTable.Rows[k]["ID"]);
                                createDateTime = Convert.ToDateTime(contentTable.Rows[k]["CreateDate"]);

                                if (htmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml"))
                                {
                                    htmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml");
                                    pageNo = 2;
                                    while (htmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml"))
                                    {
                                        htmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml");
                                        pageNo++;
                                    }
                                }
                                if (wapHtmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml"))
                                {
                                    wapHtmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + ".shtml");
                                    pageNo = 2;
                                    while (wapHtmlWrite.ExistsFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml"))
                                    {
                                        wapHtmlWrite.DeleteFile(createDateTime.Value.Year + "/" + createDateTime.Value.Month + "-" + createDateTime.Value.Day + "/3_" + createDateTime.Value.Hour + createDateTime.Value.Minute + createDateTime.Value.Second + "_" + contentID + "pageno" + pageNo + ".shtml");
                                        pageNo++;
                                    }
                                }
                            }

                            contentTable.Dispose();
                        }
                    }

                    // The third argument decides whether the channels returned include the child
                    // channels, matching the choice made for the content above.
                    channelTable = channelDAL.GetTop(siteID, cid, isUnPublishChildChannel);
                    if (channelTable != null)
                    {
                        for (int i = 0; i < channelTable.Rows.Count; i++)
                        {
                            channelID = System.Convert.ToInt32(channelTable.Rows[i]["ID"]);
                            if (isUnPublishChannel)
                            {                                
                                // Each channel's directory is removed from both servers, each
                                // server checked separately.
                                if (htmlWrite.ExistsDirectory("channel/" + channelID + "/"))
                                {
                                    htmlWrite.DeleteDirectory("channel/" + channelID + "/");
                                }
                                if (wapHtmlWrite.ExistsDirectory("channel/" + channelID + "/"))
                                {
                                    wapHtmlWrite.DeleteDirectory("channel/" + channelID + "/");
                                }
                            }
                        }
                        channelTable.Dispose();
                    }
                }

                message = "撤稿成功";
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is returned here, without the source or stack trace.
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #endregion
    }
}
