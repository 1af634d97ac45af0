/*
 * Builds preview copies of a site's home page, a channel page or an article page, in WAP and
 * regular form, and writes each one under a preview name through VirtualIO. On success the URL of
 * the written file comes back in message. Each method first checks that the site, channel or
 * article exists. It then stores the site ID, a relative home path and a WAP flag for the current
 * managed thread in three static dictionaries on the DAL Site class, renders and writes the page,
 * and removes those entries again. The methods without a code parameter render from stored
 * template paths through the Template classes, while those with code hand it to BSDevelop's
 * PreviewStaticPage and write its parser result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Threading;
using System.IO;

namespace LordaTor.CMS.BLL
{
    /// <summary>
    /// Action 
    /// </summary>
    public partial class Action
    {
        /// <summary>
        /// Renders the WAP home page from the site's stored WAP index template and writes it as
        /// previewindex.shtml at the root of the site's WAP HTML server. It returns false in two
        /// cases: an unknown site, where message gets a not-found text, and an exception, where
        /// message gets the full ex.ToString().
        /// </summary>
        public static bool PreviewWapIndex(ref string message, string physicalApplicationPath, string applicationUrl, int siteID)
        {
            try
            {
                LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                // The site must exist before any per-thread state is set, so the not-found branch
                // leaves the dictionaries untouched.
                if (dalSite.Exists(siteID))
                {
                    // Only CurrentSiteID is checked because this class adds and removes this
                    // thread's key in all three dictionaries together. A new key goes in through
                    // Add, and a leftover key is overwritten through the indexer.
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        // The home path is empty because the preview file sits at the server root,
                        // so links need no "../" prefix.
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "");
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, true);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                    }

                    string htmlName = null;
                    int pageCount = 0;
                    // Rendering starts only after the three entries are in place.
                    // GetNaturalLanguage supplies the language, and the final argument 1 selects
                    // the first page, as the article method's page loop shows. The htmlName and
                    // pageCount that come back by ref are not used, because the output name here
                    // is always previewindex.shtml.
                    string outString = LordaTor.CMS.Template.Site.GenerateStaticPage(ref htmlName, ref pageCount, applicationUrl, "index", dalSite.GetWapIndexTemplatePath(siteID), dalSite.GetNaturalLanguage(siteID), siteID, 1).ToString();
                    // The file server is chosen by GetWapHtmlServerID, whereas the non-WAP methods
                    // below use GetHtmlServerID.
                    LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));
                    io.WriteString("previewindex.shtml", false, outString);

                    // The entries are removed before the URL is built. The finally block removes
                    // them again, so they are also cleared after an exception.
                    LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                    // The WAP base URL plus the fixed file name gives the address of the file just
                    // written.
                    message = dalSite.GetWapUrl(siteID) + "previewindex.shtml";
                    return true;
                }
                else
                {
                    // Chinese text saying that no site with this SiteID exists.
                    message = "不存在SiteID=" + siteID + "的站点";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The whole exception text, stack trace included, goes into the one message this
                // overload has.
                message = ex.ToString();
                return false;
            }
            finally
            {
                // This runs on every exit, including after the explicit removal above, so the next
                // preview on the same managed thread takes the ContainsKey branch with no stale
                // site ID, home path or WAP flag.
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
        /// <summary>
        /// Renders a channel's WAP index template and writes it under "preview" plus the channel's
        /// root path, without its leading segment, on the site's WAP HTML server. The resulting URL
        /// is returned in message.
        /// </summary>
        public static bool PreviewWapChannel(ref string message, string physicalApplicationPath, string applicationUrl, int siteID, int channelID)
        {
            try
            {
                LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();
                if (dalChannel.Exists(siteID, channelID))
                {
                    string homePath = null;
                    string rootPath = dalChannel.GetRootPath(siteID, channelID);
                    // The home path climbs one level for each non-empty segment of the root path.
                    // For "/news/sports/" the split gives 2 parts, so homePath becomes "../../".
                    // With no segments the loop never runs and homePath stays null rather than
                    // empty.
                    int length = rootPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
                    for (int j = 0; j < length; j++)
                    {
                        homePath += "../";
                    }
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        // The computed depth is stored for this thread before rendering, so it is
                        // in place for the whole render call.
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, homePath);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, true);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = homePath;
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                    }

                    string htmlName = null;
                    int pageCount = 0;
                    LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                    // The tag is "index", the channel ID, an underscore and the value of
                    // Random.Next(1, Int32.MaxValue), for example "index7_123" for channel 7. The
                    // output file name comes back through htmlName and is used for the write and
                    // the URL.
                    string outString = LordaTor.CMS.Template.Channel.GenerateStaticPage(ref htmlName, ref pageCount, applicationUrl, "index" + channelID + "_" + Random.Next(1, Int32.MaxValue), dalChannel.GetWapIndexTemplatePath(siteID, channelID), dalSite.GetNaturalLanguage(siteID), siteID, channelID, 1).ToString();
                    // The root path is read again to build the preview folder. For
                    // "/news/sports/", IndexOf('/') is 0 and the folder is "preview/news/sports/",
                    // while "site/news/" keeps only "/news/" and gives "preview/news/". A root
                    // path with no '/' makes IndexOf return -1, Substring throws, and the catch
                    // returns false.
                    string path = dalChannel.GetRootPath(siteID, channelID);
                    path = "preview" + path.Substring(path.IndexOf('/'));
                    LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));
                    // The folder is created only when it is missing, and that has to happen before
                    // the write that needs it.
                    if (!io.ExistsDirectory(path))
                    {
                        io.CreateDirectory(path);
                    }
                    io.WriteString(path + htmlName, false, outString);

                    LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                    // The URL joins the WAP base URL, the relative preview folder and the
                    // generated name, so it matches where the file was written.
                    message = dalSite.GetWapUrl(siteID) + path + htmlName;
                    return true;
                }
                else
                {
                    // Chinese text saying that no channel with this ChannelID exists.
                    message = "不存在ChannelID=" + channelID + "的频道";
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
        /// <summary>
        /// Renders every page of an article through its channel's WAP content template into a dated
        /// preview folder on the WAP HTML server. The returned URL is that of the first page.
        /// </summary>
        public static bool PreviewWapArticle(ref string message, string physicalApplicationPath, string applicationUrl, int siteID, int id)
        {
            try
            {
                LordaTor.CMSArticle.DAL.Article dalArticle = new LordaTor.CMSArticle.DAL.Article();
                System.Data.DataRow articleData = dalArticle.GetSimpleRow(siteID, id);
                // A null row from GetSimpleRow counts as a missing article. Otherwise the row
                // supplies the ChannelID and CreateDate used below.
                if (articleData!=null)
                {
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        // "../../" matches the output depth, because the pages are written two
                        // folders down, into preview/{month}-{day}/.
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "../../");
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, true);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                    }

                    // The folder comes from the current time, not from the article. On 5 March it
                    // is "preview/3-5/", with no zero padding. The time is read once, so every
                    // page and the returned URL share one folder even if the work crosses
                    // midnight.
                    System.DateTime nowTime = System.DateTime.Now;
                    string htmlName = null;
                    string htmlNameTemplate = null;
                    int pageCount = 0;
                    // Convert.ToInt32 and Convert.ToDateTime throw on a DBNull column, and the
                    // catch turns that into a false return with the exception text.
                    int channelID = System.Convert.ToInt32(articleData["ChannelID"]);
                    // Although the type is nullable, Convert.ToDateTime always yields a value, so
                    // the .Value reads below cannot fail on null.
                    DateTime? createDate = Convert.ToDateTime(articleData["CreateDate"]);
                    LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                    LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();
                    string naturalLanguage = dalSite.GetNaturalLanguage(siteID);
                    string templatePath = dalChannel.GetWapContentTemplatePath(siteID, channelID);
                    // The tag is "3_", then hour, minute and second without padding, then the
                    // article ID, then Random.Next(1, Int32.MaxValue). An article with ID 42
                    // created at 14:05:09 gives "3_1459_42_" followed by that number, and 1:45:09
                    // gives the same "1459" digits.
                    string tagPrefix = "3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "_" + Random.Next(1, Int32.MaxValue);
                    // This first render asks for page 1 and fills htmlName and pageCount by ref.
                    // The pageCount it returns decides how many further pages the loop renders.
                    string outString = LordaTor.CMS.Template.Article.GenerateStaticPage(ref htmlName, ref pageCount, applicationUrl, tagPrefix, templatePath, naturalLanguage, siteID, channelID, id, 1).ToString();
                    LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));
                    if (!io.ExistsDirectory("preview/" + nowTime.Month + "-" + nowTime.Day + "/"))
                    {
                        io.CreateDirectory("preview/" + nowTime.Month + "-" + nowTime.Day + "/");
                    }
                    io.WriteString("preview/" + nowTime.Month + "-" + nowTime.Day + "/" + htmlName, false, outString);
                    // Pages 2 through pageCount reuse the same tag, template and language. Each
                    // call sets htmlNameTemplate to that page's file name and may change pageCount
                    // again, since it is passed by ref. When pageCount is 0 or 1 the loop body
                    // never runs.
                    for (int i = 2; i <= pageCount; i++)
                    {
                        outString = LordaTor.CMS.Template.Article.GenerateStaticPage(ref htmlNameTemplate, ref pageCount, applicationUrl, tagPrefix, templatePath, naturalLanguage, siteID, channelID, id, i).ToString();
                        io.WriteString("preview/" + nowTime.Month + "-" + nowTime.Day + "/" + htmlNameTemplate, false, outString);
                    }
                    LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                    // Only the first page's address is returned, even when more pages were
                    // written.
                    message = dalSite.GetWapUrl(siteID) + "preview/" + nowTime.Month + "-" + nowTime.Day + "/" + htmlName;
                    return true;
                }
                else
                {
                    // Chinese text saying that no article with this ID exists.
                    message = "不存在ID=" + id + "的文章";
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
        /// <summary>
        /// Parses the given template code as a regular home page through PreviewStaticPage and
        /// writes it as previewindextemplate.shtml at the root of the site's HTML server. Errors
        /// are reported in two parts, a short text in message and details in allMessage.
        /// </summary>
        public static bool PreviewIndex(ref string message, ref string allMessage, string physicalApplicationPath, string physicalBinPath, string applicationUrl,string code, int siteID)
        {
            try
            {
                LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                if (dalSite.Exists(siteID))
                {
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "");
                        // Unlike the WAP methods, the WAP flag is stored as false for this thread.
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, false);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                    }

                    StringBuilder parserResult = null;
                    // The parser gets the code, the application URL, the name "index" and the
                    // ".shtml" extension, and hands back the page through parserResult. When it
                    // returns false this method returns false too, and message and allMessage keep
                    // whatever that call put in them.
                    if (LordaTor.BSDevelop.BLL.Action.PreviewStaticPage(ref message, ref allMessage, ref parserResult, physicalBinPath, code, "", "", "", "", applicationUrl, "", "", "", "index", ".shtml"))
                    {
                        // The regular HTML server and, below, GetUrl take the place of the WAP
                        // server and GetWapUrl.
                        LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetHtmlServerID(siteID));
                        io.WriteString("previewindextemplate.shtml", false, parserResult.ToString());

                        LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                        message = dalSite.GetUrl(siteID) + "previewindextemplate.shtml";
                        return true;
                    }
                    return false;
                }
                else
                {
                    message = "不存在SiteID=" + siteID + "的站点";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The short exception text goes to message and the full one, with stack trace, to
                // allMessage.
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
            finally
            {
                // This clears the thread's entries on every exit, including the false return after
                // a failed parse, which has no explicit removal of its own.
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
        /// <summary>
        /// Parses the given template code as a channel page and writes it under "preview" plus the
        /// channel's root path on the site's regular HTML server, returning the URL of the file.
        /// </summary>
        public static bool PreviewChannel(ref string message, ref string allMessage, string physicalApplicationPath, string physicalBinPath, string applicationUrl, string code, int siteID, int channelID)
        {
            try
            {
                LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();
                if (dalChannel.Exists(siteID, channelID))
                {
                    string homePath = null;
                    string rootPath = dalChannel.GetRootPath(siteID, channelID);
                    // Same depth rule as in PreviewWapChannel: one "../" per root path segment,
                    // and null when there are none.
                    int length = rootPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
                    for (int j = 0; j < length; j++)
                    {
                        homePath += "../";
                    }
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, homePath);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, false);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = homePath;
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                    }

                    LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                    StringBuilder parserResult = null;

                    // The name is "index", the channel ID, "template_" and Random.Next(1,
                    // Int32.MaxValue). It is passed to the parser as the page name and, with
                    // ".shtml" added, becomes the file name, for example
                    // "index7template_99.shtml".
                    string previewTemplateName = "index" + channelID + "template_" + Random.Next(1, Int32.MaxValue);
                    
                    // homePath fills two argument positions here, where PreviewIndex passes empty
                    // strings, so the parser sees the channel's depth.
                    if (LordaTor.BSDevelop.BLL.Action.PreviewStaticPage(ref message, ref allMessage, ref parserResult, physicalBinPath, code, homePath, "", homePath, "", applicationUrl, "", "", "", previewTemplateName, ".shtml"))
                    {
                        string path = dalChannel.GetRootPath(siteID, channelID);
                        // Same folder rule as in PreviewWapChannel: "/news/sports/" becomes
                        // "preview/news/sports/", and a root path without '/' ends in the catch.
                        path = "preview" + path.Substring(path.IndexOf('/'));
                        LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetHtmlServerID(siteID));
                        if (!io.ExistsDirectory(path))
                        {
                            io.CreateDirectory(path);
                        }
                        // The folder from the root path, the preview name and ".shtml" together
                        // form the file path, which the returned URL mirrors.
                        io.WriteString(path + previewTemplateName + ".shtml", false, parserResult.ToString());

                        LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                        message = dalSite.GetUrl(siteID) + path + previewTemplateName + ".shtml";
                        return true;
                    }
                    return false;
                }
                else
                {
                    message = "不存在ChannelID=" + channelID + "的频道";
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
        /// <summary>
        /// Parses the given template code as an article page and writes one file into a dated
        /// preview folder on the site's regular HTML server, returning its URL. Unlike
        /// PreviewWapArticle, it renders no further pages.
        /// </summary>
        public static bool PreviewArticle(ref string message, ref string allMessage, string physicalApplicationPath, string physicalBinPath, string applicationUrl, string code, int siteID, int id)
        {
            try
            {
                LordaTor.CMSArticle.DAL.Article dalArticle = new LordaTor.CMSArticle.DAL.Article();
                System.Data.DataRow articleData = dalArticle.GetSimpleRow(siteID, id);
                if (articleData!=null)
                {
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "../../");
                        // The home path "../../" matches the two-level preview/{month}-{day}/
                        // folder the file goes into.
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, false);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = false;
                    }

                    // The current time is read once, so the directory check, the write and the
                    // returned URL all use the same month-day folder, for example "preview/3-5/"
                    // on 5 March.
                    System.DateTime nowTime = System.DateTime.Now;
                    StringBuilder parserResult = null;
                    // Converting a DBNull ChannelID or CreateDate throws, and the catch then
                    // reports the error and returns false.
                    int channelID = System.Convert.ToInt32(articleData["ChannelID"]);
                    //更新时间没用，因为可能修改以前发布的文章
                    DateTime? createDate = Convert.ToDateTime(articleData["CreateDate"]);

                    LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                    LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();

                    // The pattern matches the WAP article tag but begins "3template_". ID 42
                    // created at 14:05:09 gives "3template_1459_42_" plus the Random.Next value,
                    // and the same string with ".shtml" added becomes the file name.
                    string previewTemplateName = "3template_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "_" + Random.Next(1, Int32.MaxValue);
                    // The same relative prefix is passed to the parser in two positions, in step
                    // with the value stored for this thread.
                    string homePath = "../../";
                    if (LordaTor.BSDevelop.BLL.Action.PreviewStaticPage(ref message, ref allMessage, ref parserResult, physicalBinPath, code, homePath, "", homePath, "", applicationUrl, "", "", "", previewTemplateName, ".shtml"))
                    {
                        LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetHtmlServerID(siteID));
                        //判断是否存在该申请目录
                        if (!io.ExistsDirectory("preview/" + nowTime.Month + "-" + nowTime.Day + "/"))
                        {
                            io.CreateDirectory("preview/" + nowTime.Month + "-" + nowTime.Day + "/");
                        }
                        // A single file is written, using the name that was passed to the parser.
                        io.WriteString("preview/" + nowTime.Month + "-" + nowTime.Day + "/" + previewTemplateName + ".shtml", false, parserResult.ToString());

                        LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                        // The regular base URL, the dated folder and the file name together give
                        // the address of the written page.
                        message = dalSite.GetUrl(siteID) + "preview/" + nowTime.Month + "-" + nowTime.Day + "/" + previewTemplateName + ".shtml";
                        return true;
                    }
                    return false;
                }
                else
                {
                    message = "不存在ID=" + id + "的文章";
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
        /// <summary>
        /// Same flow as PreviewIndex, but the WAP flag is true and the WAP HTML server and
        /// GetWapUrl are used. Like PreviewIndex it writes previewindextemplate.shtml, whereas the
        /// other PreviewWapIndex overload renders the stored template into previewindex.shtml.
        /// </summary>
        public static bool PreviewWapIndex(ref string message, ref string allMessage, string physicalApplicationPath, string physicalBinPath, string applicationUrl, string code, int siteID)
        {
            try
            {
                LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                if (dalSite.Exists(siteID))
                {
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "");
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, true);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                    }

                    StringBuilder parserResult = null;
                    // The arguments are the same as in PreviewIndex, so only the thread's WAP flag
                    // set above changes this call's input.
                    if (LordaTor.BSDevelop.BLL.Action.PreviewStaticPage(ref message, ref allMessage, ref parserResult, physicalBinPath, code, "", "", "", "", applicationUrl, "", "", "", "index", ".shtml"))
                    {
                        // This writes to the WAP HTML server, so the file does not overwrite the
                        // one PreviewIndex writes on the regular server, assuming the two server
                        // IDs differ.
                        LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));
                        io.WriteString("previewindextemplate.shtml", false, parserResult.ToString());

                        LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                        message = dalSite.GetWapUrl(siteID) + "previewindextemplate.shtml";
                        return true;
                    }
                    return false;
                }
                else
                {
                    message = "不存在SiteID=" + siteID + "的站点";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // As in the other code-taking methods, the split goes short text to message and
                // full detail to allMessage, and the finally block clears the thread's entries.
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
    }
}
