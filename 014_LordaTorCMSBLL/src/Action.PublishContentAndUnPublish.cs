/*
 * Publishes and withdraws site content as static .shtml pages. PublishArticle marks articles
 * published and renders each one's web and/or WAP pages through the template engine into a
 * date-based folder on the site's two file servers. It passes site context to that rendering
 * through per-thread tables on the DAL Site class. PublishQuote only sets the database flag for
 * quotes. UnPublish walks every row returned by dalSite.GetTop, clears published flags, and
 * deletes article pages, channel folders and index pages, rebuilding article file names from ID
 * and creation time the same way PublishArticle builds them. Each method refuses to run while
 * StaticPage.IsPublishing is set and reports through the ref message plus a bool result.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.XPath;
using System.Data;
using System.Data.SqlTypes;

namespace LordaTor.CMS.BLL
{
    public partial class Action
    {
        #region PublishArticle
        /// <summary>
        /// Renders static pages for the given article ids of one site. A null ids returns true
        /// without touching message. The busy check sits before the try, so on that early return
        /// the finally cleanup below does not run.
        /// </summary>
        public static bool PublishArticle(ref string message, string physicalApplicationPath, string applicationUrl, int siteID, int[] ids)
        {
            int articleID = 0, channelID = 0, articlePageCount = 0;
            string fileContent = null, fileName = null, templatePath = null;
            DateTime? createDate;
            DataRow dr = null;
            LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
            LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();
            LordaTor.CMSArticle.DAL.Article dalArticle = new LordaTor.CMSArticle.DAL.Article();
            // While another publish is running, the caller gets false and a busy message, and
            // nothing is changed.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    return true;
                }
                // Site context is keyed by managed thread id, so requests on different threads
                // keep separate values. Add is used only when this thread has no entry yet;
                // otherwise the existing values are overwritten.
                if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                    LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "../../");
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, false);
                }
                else
                {
                    LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                    LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                }
                
                // All ids are flagged as published before any page is generated, and nothing here
                // clears the flag again if generation throws later. Ids skipped below for a
                // missing row or a Url still go through this update.
                dalArticle.UpdateIsPublished(siteID, ids, true);
                // Mode 1 renders both web and WAP pages, 2 renders web only and 3 renders WAP
                // only. Any other value leaves every article flagged but without files.
                int modeValue = dalSite.GetMode(siteID);
                string naturalLanguageValue = dalSite.GetNaturalLanguage(siteID);
                LordaTor.FileServer.BLL.VirtualIO htmlVirtualIO = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetHtmlServerID(siteID));
                LordaTor.FileServer.BLL.VirtualIO wapHtmlVirtualIO = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));
                for (int i = 0; i < ids.Length; i++)
                {
                    articleID = ids[i];
                    dr = dalArticle.GetSimpleRow(siteID, articleID);
                    // Articles whose row is missing or whose Url is non-empty get no static page
                    // and are skipped.
                    if (dr == null || !string.IsNullOrEmpty(dr["Url"].ToString()))
                    {
                        continue;
                    }
                    channelID = System.Convert.ToInt32(dr["ChannelID"]);
                    createDate = Convert.ToDateTime(dr["CreateDate"]);
                    if (modeValue == 1 || modeValue == 2)
                    {
                        // The count is reset so that GenerateStaticPage sets it from this
                        // template's output. If it stays at 0 or 1, the loop for extra pages does
                        // not run.
                        articlePageCount = 0;
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                        templatePath = dalChannel.GetContentTemplatePath(siteID, channelID);
                        // The base name is "3_" plus hour, minute and second joined without
                        // padding, then "_" and the id. For example, 9:05:03 and id 42 give
                        // "3_953_42". UnPublish rebuilds the same name to find the files. fileName
                        // comes back through ref and is used as the output file name.
                        fileContent = LordaTor.CMS.Template.Article.GenerateStaticPage(ref fileName, ref articlePageCount, applicationUrl, "3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID, templatePath, naturalLanguageValue, siteID, channelID, articleID, 1).ToString();
                        // The folder is year, then month-day without zero padding. Month 5 and day
                        // 7 give "5-7/" under the year folder. It is created on demand before the
                        // first write.
                        if (!htmlVirtualIO.ExistsDirectory(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/"))
                        {
                            htmlVirtualIO.CreateDirectory(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/");
                        }
                        htmlVirtualIO.WriteString(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + fileName, false, fileContent);
                        // Pages 2 to articlePageCount are rendered one by one, each overwriting
                        // fileName. The bound is read again on every pass, and since it is passed
                        // by ref, a later call can change it.
                        for (int j = 2; j <= articlePageCount; j++)
                        {
                            fileContent = LordaTor.CMS.Template.Article.GenerateStaticPage(ref fileName, ref articlePageCount, applicationUrl, "3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID, templatePath, naturalLanguageValue, siteID, channelID, articleID, j).ToString();
                            htmlVirtualIO.WriteString(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + fileName, false, fileContent);
                        }
                    }
                    if (modeValue == 1 || modeValue == 3)
                    {
                        articlePageCount = 0;
                        // The thread's WAP flag is switched to true before the WAP template is
                        // rendered; the web branch above sets it back to false for each article.
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                        templatePath = dalChannel.GetWapContentTemplatePath(siteID, channelID);
                        fileContent = LordaTor.CMS.Template.Article.GenerateStaticPage(ref fileName, ref articlePageCount, applicationUrl, "3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID, templatePath, naturalLanguageValue, siteID, channelID, articleID, 1).ToString();
                        if (!wapHtmlVirtualIO.ExistsDirectory(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/"))
                        {
                            wapHtmlVirtualIO.CreateDirectory(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/");
                        }
                        wapHtmlVirtualIO.WriteString(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + fileName, false, fileContent);
                        for (int j = 2; j <= articlePageCount; j++)
                        {
                            fileContent = LordaTor.CMS.Template.Article.GenerateStaticPage(ref fileName, ref articlePageCount, applicationUrl, "3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID, templatePath, naturalLanguageValue, siteID, channelID, articleID, j).ToString();
                            wapHtmlVirtualIO.WriteString(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/" + fileName, false, fileContent);
                        }
                    }
                }
                message = "发布成功";
                return true;
            }
            catch(Exception ex)
            {
                // The full exception text, including the stack trace, is returned here, while the
                // other methods return only ex.Message.
                message = ex.ToString();
                return false;
            }
            finally
            {
                // The finally removes this thread's three entries whether the call succeeded or
                // failed. Entries that existed before the call are dropped too, not restored.
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
        #endregion

        #region PublishQuote
        /// <summary>
        /// Only sets the published flag for a single quote; no files are written for quotes.
        /// </summary>
        public static bool PublishQuote(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                LordaTor.CMSQuote.DAL.Quote dalQuote = new LordaTor.CMSQuote.DAL.Quote();
                dalQuote.UpdateIsPublished(siteID, id, true);
                message = "发布成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Array form of the quote publish. A null ids returns true and leaves message as it was.
        /// </summary>
        public static bool PublishQuote(ref string message, int siteID, int[] ids)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    return true;
                }
                LordaTor.CMSQuote.DAL.Quote dalQuote = new LordaTor.CMSQuote.DAL.Quote();
                dalQuote.UpdateIsPublished(siteID, ids, true);
                message = "发布成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        #endregion

        #region UnPublish
        /// <summary>
        /// Withdraws published output for every site, not just one. The three flags choose whether
        /// index pages, channel folders and article pages are deleted. Database flags are cleared
        /// only for content.
        /// </summary>
        public static bool UnPublish(ref string message, string physicalApplicationPath, bool isUnPublishIndex, bool isUnPublishChannel, bool isUnPublishContent)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                // A null table skips all work and still reports success.
                DataTable siteDt = dalSite.GetTop();
                if (siteDt != null)
                {
                    int siteID = 0, channelID = 0, articleID = 0, articlePageCount = 0;
                    DateTime? createDate = null;
                    DataTable channelDt = null;
                    DataTable articleDt = null;
                    LordaTor.FileServer.BLL.VirtualIO htmlVirtualIO = null;
                    LordaTor.FileServer.BLL.VirtualIO wapHtmlVirtualIO = null;
                    LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();
                    LordaTor.CMSArticle.DAL.Article dalArticle = new LordaTor.CMSArticle.DAL.Article();
                    LordaTor.CMSQuote.DAL.Quote dalQuote = new LordaTor.CMSQuote.DAL.Quote();
                    for (int i = 0; i < siteDt.Rows.Count; i++)
                    {
                        siteID = System.Convert.ToInt32(siteDt.Rows[i]["ID"]);
                        // Each site's web and WAP server IDs come from its own row, not from
                        // separate lookups as in PublishArticle.
                        htmlVirtualIO = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, System.Convert.ToInt32(siteDt.Rows[i]["HtmlServerID"]));
                        wapHtmlVirtualIO = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, System.Convert.ToInt32(siteDt.Rows[i]["WapHtmlServerID"]));
                        // Channel withdrawal is switched off for this site only when neither
                        // server has a channel folder; later sites start from the requested flag.
                        bool isUnPublishSiteChannel = isUnPublishChannel;
                        if (!htmlVirtualIO.ExistsDirectory("channel/") && !wapHtmlVirtualIO.ExistsDirectory("channel/"))
                        {
                            isUnPublishSiteChannel = false;
                        }
                        if (isUnPublishContent)
                        {
                            // Quote flags for the site are cleared whenever content is withdrawn,
                            // even when the article table below comes back null.
                            dalQuote.UpdateIsPublishedBySiteID(siteID, false);
                            articleDt = dalArticle.GetTop(siteID, false, true, true);
                            if (articleDt != null)
                            {
                                // Article flags are cleared only when the article table is
                                // non-null. If it is null, the site's article flags keep their
                                // values.
                                dalArticle.UpdateIsPublishedBySiteID(siteID, false);
                                for (int j = 0; j < articleDt.Rows.Count; j++)
                                {
                                    articleID = System.Convert.ToInt32(articleDt.Rows[j]["ID"]);
                                    createDate = Convert.ToDateTime(articleDt.Rows[j]["CreateDate"]);                                    
                                    // The path matches PublishArticle's layout. For example, an
                                    // article created at 9:05:03 with id 42 maps to
                                    // "3_953_42.shtml" inside its year and month-day folder.
                                    if (htmlVirtualIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + ".shtml"))
                                    {
                                        htmlVirtualIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + ".shtml");
                                        // Extra pages are named with "pageno" and a number
                                        // starting at 2, for example "3_953_42pageno2.shtml".
                                        // Deletion stops at the first missing number, so pages
                                        // after a gap are left in place. These pages are removed
                                        // only if page 1 existed.
                                        for (articlePageCount = 2; htmlVirtualIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + "pageno" + articlePageCount + ".shtml"); articlePageCount++)
                                        {
                                            htmlVirtualIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + "pageno" + articlePageCount + ".shtml");
                                        }
                                    }                                    
                                    // The WAP server is checked on its own, so an article present
                                    // on only one server is still removed there.
                                    if (wapHtmlVirtualIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + ".shtml"))
                                    {
                                        wapHtmlVirtualIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + ".shtml");
                                        for (articlePageCount = 2; wapHtmlVirtualIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + "pageno" + articlePageCount + ".shtml"); articlePageCount++)
                                        {
                                            wapHtmlVirtualIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + articleID + "pageno" + articlePageCount + ".shtml");
                                        }
                                    }
                                }
                                // The article table is disposed only when it was loaded. The
                                // channel table below is handled the same way.
                                articleDt.Dispose();
                            }
                        }
                        // Channel rows are read even when channel withdrawal is off for this site.
                        // In that case the loop only reads IDs and deletes nothing.
                        channelDt = dalChannel.GetTop(System.Convert.ToInt32(siteDt.Rows[i]["ID"]));
                        if (channelDt != null)
                        {
                            for (int j = 0; j < channelDt.Rows.Count; j++)
                            {
                                channelID = System.Convert.ToInt32(channelDt.Rows[j]["ID"]);
                                if (isUnPublishSiteChannel)
                                {
                                    // Each channel's whole folder is removed on each server that
                                    // has it.
                                    if (htmlVirtualIO.ExistsDirectory("channel/" + channelID + "/"))
                                    {
                                        htmlVirtualIO.DeleteDirectory("channel/" + channelID + "/");
                                    }
                                    if (wapHtmlVirtualIO.ExistsDirectory("channel/" + channelID + "/"))
                                    {
                                        wapHtmlVirtualIO.DeleteDirectory("channel/" + channelID + "/");
                                    }
                                }
                            }
                            channelDt.Dispose();
                        }
                        // Index withdrawal does not depend on the channel-folder check above, and
                        // runs for every site in the table.
                        if (isUnPublishIndex)
                        {
                            if (htmlVirtualIO.ExistsFile("index.shtml"))
                            {
                                htmlVirtualIO.DeleteFile("index.shtml");
                                // Page 1 is index.shtml itself; the next pages are numbered from 2,
                                // and deletion stops at the first missing number.
                                for (articlePageCount = 2; htmlVirtualIO.ExistsFile("indexpageno" + articlePageCount + ".shtml"); articlePageCount++)
                                {
                                    htmlVirtualIO.DeleteFile("indexpageno" + articlePageCount + ".shtml");
                                }
                            }
                            if (wapHtmlVirtualIO.ExistsFile("index.shtml"))
                            {
                                wapHtmlVirtualIO.DeleteFile("index.shtml");
                                for (articlePageCount = 2; wapHtmlVirtualIO.ExistsFile("indexpageno" + articlePageCount + ".shtml"); articlePageCount++)
                                {
                                    wapHtmlVirtualIO.DeleteFile("indexpageno" + articlePageCount + ".shtml");
                                }
                            }
                        }
                    }
                }
                // Success is reported only after all sites are processed. An exception part way
                // through leaves earlier sites already withdrawn and returns its message instead.
                message = "撤稿成功";
                return true;
            }
            catch(Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        #endregion
    }
}
