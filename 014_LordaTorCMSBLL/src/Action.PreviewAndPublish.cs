/*
 * Builds WAP preview pages for a channel or an article and writes them to a preview folder on the
 * site's WAP HTML server. It also publishes one article's static pages to the PC and/or WAP HTML
 * servers, and starts or steers publishing runs for all sites, one site or one channel on
 * background threads. Before rendering, the preview and article methods put the site ID, relative
 * home path and WAP flag for the calling thread into static dictionaries on the Site DAL class,
 * keyed by managed thread ID, and their finally blocks take them out again. The Publish overloads
 * refuse to start while StaticPage.IsPublishing is set. Pause, Continue and Stop write a state
 * code for a sign into StaticPage.PublishState, and EndPublish clears IsPublishing so a new run
 * can start. Errors raised inside the try blocks come back as a false return with text in the ref
 * message, not as exceptions.
 */
using System;
using System.Data;
using System.Text;
using System.Threading;
using System.IO;
using System.Xml.Xsl;

using LordaTor.CMS.DAL;
using LordaTor.CMSArticle.DAL;


namespace LordaTor.CMS.BLL
{
    ///<summary>
    /// 主框架BLL
    ///</summary>
    public partial class Action
	{
        ///<summary>
        /// 预览移动频道
        ///</summary>
        ///<param name="message">消息</param>
        ///<param name="allMessage">详细消息</param>
        ///<param name="physicalApplicationPath">物理路径</param>
        ///<param name="physicalBinPath">bin物理路径</param>
        ///<param name="applicationUrl">完整站点url</param>
        ///<param name="code">验证码</param>
        ///<param name="siteID">站点ID</param>
		///<param name="channelID">频道ID</param>
		public static bool PreviewWapChannel(ref string message, ref string allMessage, string physicalApplicationPath, string physicalBinPath, string applicationUrl, string code, int siteID, int channelID)
		{
            // Any exception below is caught: message gets the short text and allMessage the full
            // exception text. The finally block clears the thread's entries on every exit path.
            try
            {
                //检索相应 频道
                LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();
                // If the channel is missing, nothing is rendered or written, and message explains
                // the failure.
                if (dalChannel.Exists(siteID, channelID))
                {
                    string homePath = null;
                    // The channel root path decides how deep the preview page sits, so homePath
                    // must climb the same number of levels to reach the site root.
                    string strRootPath = dalChannel.GetRootPath(siteID, channelID);
                    //获取首页路径
                    for (int i = 0, j = strRootPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length; i < j; i++)
                    {
                        // Adds one "../" per non-empty segment, so a root path "wap/news/" gives
                        // "../../". A root path with no segments leaves homePath null.
                        homePath += "../";
                    }

                    // Add would fail on a key that already exists, so an entry left for this
                    // thread is overwritten instead of added again. All three dictionaries are
                    // keyed by the managed thread ID, which keeps one thread's site, home path and
                    // WAP flag apart from those of other threads.
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, homePath);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, true);
                    }
                    else
                    {
                        // Same values as the Add branch, written over whatever an earlier call on
                        // this thread left behind.
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = homePath;
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                    }

                    //检索移动版站点
                    LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();
                    //生成HTML
                    StringBuilder html = null;

                    // The random suffix from 1 to int.MaxValue keeps repeated previews of the same
                    // channel from overwriting each other's files, for example
                    // "index12template_<n>" for channel 12.
                    string previewTemplateName = "index" + channelID + "template_" + Random.Next(1, int.MaxValue);
                    // The same homePath is passed for both path arguments, and ".shtml" as the
                    // extension. On success html holds the rendered page. On failure this method
                    // returns false and keeps the message and allMessage set by PreviewStaticPage.
                    if (LordaTor.BSDevelop.BLL.Action.PreviewStaticPage(ref message, ref allMessage, ref html, physicalBinPath, code, homePath, "", homePath, "", applicationUrl, "", "", "", previewTemplateName, ".shtml"))
                    {
                        //在站点目录下创建预览目录
                        string dirPath = dalChannel.GetRootPath(siteID, channelID);
                        // Swaps the first path segment for "preview": "wap/news/" becomes
                        // "preview/news/". The root path must contain a '/', because IndexOf then
                        // returns -1 and Substring(-1) throws; the catch turns that into a false
                        // return.
                        dirPath = "preview" + dirPath.Substring(dirPath.IndexOf('/'));

                        // The files go to the site's WAP HTML server, not the PC one, which
                        // matches the WAP flag set above.
                        LordaTor.FileServer.BLL.VirtualIO fileMgrSource = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));
                        if (!fileMgrSource.ExistsDirectory(dirPath))
                        {
                            fileMgrSource.CreateDirectory(dirPath);
                        }

                        // The file name is dirPath with the template name and ".shtml" appended,
                        // so dirPath is expected to end with '/'.
                        fileMgrSource.WriteString(dirPath + previewTemplateName + ".shtml", false, html.ToString());

                        // The thread's entries are removed before the result is built. The finally
                        // block removes them again whether or not this line runs.
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                        // On success, message holds the preview page's full URL on the WAP site
                        // rather than a status text.
                        message = dalSite.GetWapUrl(siteID) + dirPath + previewTemplateName + ".shtml";
                        return true;
                    }

                    // Reached only when PreviewStaticPage failed. Its own message and allMessage
                    // are passed back unchanged.
                    return false;
                }
                else
                {
                    // allMessage is left as the caller passed it in this case.
                    message = "不存在ChannelID=" + channelID + "的频道";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // message gets only the exception text for display, while allMessage gets the
                // type, message and stack trace.
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
            finally
            {
                // Runs after every return and every caught exception, so no thread-keyed entry
                // outlives the call even when an earlier step threw.
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
            
		}

        ///<summary>
        /// 预览移动文章
        ///</summary>
        ///<param name="message">消息</param>
        ///<param name="allMessage">详细消息</param>
        ///<param name="physicalApplicationPath">物理路径</param>
        ///<param name="physicalBinPath">bin物理路径</param>
        ///<param name="applicationUrl">完整站点url</param>
        ///<param name="code">验证码</param>
        ///<param name="siteID">站点ID</param>
        ///<param name="id">文章ID</param>
        public static bool PreviewWapArticle(ref string message, ref string allMessage, string physicalApplicationPath, string physicalBinPath, string applicationUrl, string code, int siteID, int id)
        {
            // Same flow as the channel preview, except that the page always lands two folders
            // deep, under preview/{Month}-{Day}/.
            try
            {
                //检索相应 文章
                LordaTor.CMSArticle.DAL.Article dalArticle = new LordaTor.CMSArticle.DAL.Article();
                // A null row means no article with this ID exists for the site, and nothing is
                // rendered.
                DataRow dataRowArticle = dalArticle.GetSimpleRow(siteID, id);

                if (dataRowArticle != null)
                {
                    // The home path is fixed at "../../" because the preview file sits two levels
                    // below the site root, in "preview/" and then the date folder.
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(Thread.CurrentThread.ManagedThreadId, "../../");
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(Thread.CurrentThread.ManagedThreadId, true);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId] = "../../";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;
                    }

                    //获取生成时间
                    System.DateTime publishDatetime = System.DateTime.Now;

                    //生成HTML
                    StringBuilder html = null;

                    //获取频道ID
                    int channelID = System.Convert.ToInt32(dataRowArticle["ChannelID"]);

                    //获取文章（当前）时间
                    DateTime? articleDate = Convert.ToDateTime(dataRowArticle["CreateDate"]);

                    //新文件名（不包含后缀名）
                    string previewTemplateName = "3template_" + articleDate.Value.Hour + articleDate.Value.Minute + articleDate.Value.Second + "_" + id + "_" + Random.Next(1, int.MaxValue);

                    //检索当前站点
                    LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();

                    //检索当前频道
                    LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();

                    // Renders with the fixed "../../" home path. If this fails, the method returns
                    // false with PreviewStaticPage's own messages.
                    if (LordaTor.BSDevelop.BLL.Action.PreviewStaticPage(ref message, ref allMessage, ref html, physicalBinPath, code, "../../", "", "../../", "", applicationUrl, "", "", "", previewTemplateName, ".shtml"))
                    {
                        //静态化
                        LordaTor.FileServer.BLL.VirtualIO fileMgr = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));

                        //在站点目录下,创建预览日期文件夹
                        if (!fileMgr.ExistsDirectory("preview/" + publishDatetime.Month + "-" + publishDatetime.Day + "/"))
                        {
                            // The folder name uses today's month and day without zero padding, so
                            // month 3 day 7 gives "preview/3-7/". Previews from the same day share
                            // one folder.
                            fileMgr.CreateDirectory("preview/" + publishDatetime.Month + "-" + publishDatetime.Day + "/");
                        }
                        //创建文章预览文件
                        fileMgr.WriteString("preview/" + publishDatetime.Month + "-" + publishDatetime.Day + "/" + previewTemplateName + ".shtml", false, html.ToString());


                        LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);

                        // The returned URL repeats the folder and file name used for the write, so
                        // message points at the file just created.
                        message = dalSite.GetWapUrl(siteID) + "preview/" + publishDatetime.Month + "-" + publishDatetime.Day + "/" + previewTemplateName + ".shtml";
                        return true;
                    }
                    // Reached only when rendering failed. The messages from PreviewStaticPage stay
                    // as they are.
                    return false;
                }
                else
                {
                    // allMessage is not changed on this path.
                    message = "不存在ID=" + id + "的文章";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Handles errors the same way as the channel preview: short text in message, full
                // text in allMessage.
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
            finally
            {
                // Clears this thread's entries on every path, including the early returns.
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }

        ///<summary>
        ///发布
        ///</summary>
        ///<param name="message">消息</param>
        ///<param name="physicalApplicationPath">物理路径</param>
        ///<param name="applicationUrl">完整站点url</param>
        ///<param name="sign">验证码</param>
        ///<param name="publishType">发布类型：1完全发布/2增量发布</param>
        ///<param name="isPublishIndex">是否发布首页</param>
        ///<param name="isPublishChannel">是否发布频道静态页</param>
        ///<param name="isPublishContent">是否发布文章静态页</param>
        public static bool Publish(ref string message, string physicalApplicationPath, string applicationUrl, string sign, int publishType, bool isPublishIndex, bool isPublishChannel, bool isPublishContent)
        {
            // The run only starts if no other run is in progress. While one is, this returns false
            // at once and starts nothing.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,不允许交叉发布,请稍后再试";
                return false;
            }
            else
            {
                // Every setting for the run goes on this object before the thread starts. The
                // worker reads them from the object, not from these parameters.
                StaticPage staticPage = new StaticPage();
                staticPage.PhysicalApplicationPath = physicalApplicationPath;
                staticPage.ApplicationUrl = applicationUrl;
                staticPage.Sign = sign;
                staticPage.PublishType = publishType;
                staticPage.IsPublishIndex = isPublishIndex;
                staticPage.IsPublishChannel = isPublishChannel;
                staticPage.IsPublishContent = isPublishContent;
                // The caller's Windows identity is taken here on the request thread and passed to
                // the worker as its start argument.
                System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();

                // PublishAll runs on its own thread. This method does not wait for it.
                Thread thread = new Thread(new ParameterizedThreadStart(staticPage.PublishAll));
                thread.Start(wi);

                // true only means the background run was started. Progress and results are tracked
                // elsewhere, by sign, in StaticPage's shared state.
                message = "开始发布";
                return true;
            }
        }
        ///<summary>
        ///发布
        ///</summary>
        ///<param name="message">消息</param>
        ///<param name="physicalApplicationPath">物理路径</param>
        ///<param name="applicationUrl">完整站点url</param>
        ///<param name="sign">验证码</param>
        ///<param name="publishType">发布类型：1完全发布/2增量发布</param>
        ///<param name="siteID">站点ID</param>
        ///<param name="isPublishChildSite">是否发布子站点</param>
        ///<param name="isPublishIndex">是否发布首页</param>
        ///<param name="isPublishChannel">是否发布频道静态页</param>
        ///<param name="isPublishContent">是否发布文章静态页</param>
        public static bool Publish(ref string message, string physicalApplicationPath, string applicationUrl, string sign, int publishType, int siteID, bool isPublishChildSite, bool isPublishIndex, bool isPublishChannel, bool isPublishContent)
        {
            // Same guard as the all-sites overload: only one publishing run may be active at a
            // time.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,不允许交叉发布,请稍后再试";
                return false;
            }
            else
            {
                StaticPage staticPage = new StaticPage();
                staticPage.PhysicalApplicationPath = physicalApplicationPath;
                staticPage.ApplicationUrl = applicationUrl;
                staticPage.Sign = sign;
                staticPage.PublishType = publishType;
                // Compared with the all-sites overload, this one adds the site and whether child
                // sites are included, and runs PublishSite.
                staticPage.SiteID = siteID;
                staticPage.IsPublishChildSite = isPublishChildSite;
                staticPage.IsPublishIndex = isPublishIndex;
                staticPage.IsPublishChannel = isPublishChannel;
                staticPage.IsPublishContent = isPublishContent;
                System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();

                // PublishSite runs on a new thread with the caller's identity. The call returns
                // before any page is written.
                Thread thread = new Thread(new ParameterizedThreadStart(staticPage.PublishSite));
                thread.Start(wi);

                message = "开始发布";
                return true;
            }
        }
        ///<summary>
        ///发布
        ///</summary>
        ///<param name="message">消息</param>
        ///<param name="physicalApplicationPath">物理路径</param>
        ///<param name="applicationUrl">完整站点url</param>
        ///<param name="sign">验证码</param>
        ///<param name="publishType">发布类型：1完全发布/2增量发布</param>
        ///<param name="siteID">站点ID</param>
        ///<param name="channelID">频道ID</param>
        ///<param name="isPublishChildChannel">是否发布子频道</param>
        ///<param name="isPublishChannel">是否发布频道静态页</param>
        ///<param name="isPublishContent">是否发布文章静态页</param>
        public static bool Publish(ref string message,string physicalApplicationPath, string applicationUrl, string sign, int publishType, int siteID, int channelID, bool isPublishChildChannel, bool isPublishChannel, bool isPublishContent)
        {
            // Same guard as the other overloads. A run already in progress blocks a channel run as
            // well.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,不允许交叉发布,请稍后再试";
                return false;
            }
            else
            {
                StaticPage staticPage = new StaticPage();
                staticPage.PhysicalApplicationPath = physicalApplicationPath;
                staticPage.ApplicationUrl = applicationUrl;
                staticPage.Sign = sign;
                staticPage.PublishType = publishType;
                staticPage.SiteID = siteID;
                // Sets the channel and whether child channels are included. It sets no index flag,
                // since PublishChannel is the target.
                staticPage.ChannelID = channelID;
                staticPage.IsPublishChildChannel = isPublishChildChannel;
                staticPage.IsPublishChannel = isPublishChannel;
                staticPage.IsPublishContent = isPublishContent;
                System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();

                // Starts the channel run in the background and returns straight away.
                Thread thread = new Thread(new ParameterizedThreadStart(staticPage.PublishChannel));
                thread.Start(wi);

                message = "开始发布";
                return true;
            }
        }

        /// <summary>
        /// 暂停发布
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="sign">验证码</param>
        /// <returns></returns>
        public static bool PausePublish(ref string message, string sign)
        {
            // An unknown sign is ignored, yet the method still reports success.
            if (StaticPage.PublishState.ContainsKey(sign))
            {
                // Writes the pause code 2 into the sign's entry. Continue writes 1 and Stop writes
                // 3.
                StaticPage.PublishState[sign] = 2;
            }

            message = "操作成功";
            return true;
        }
        /// <summary>
        /// 继续发布
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="sign">验证码</param>
        /// <returns></returns>
        public static bool ContinuePublish(ref string message, string sign)
        {
            // As with pause, an unknown sign changes nothing and still returns true.
            if (StaticPage.PublishState.ContainsKey(sign))
            {
                StaticPage.PublishState[sign] = 1;
            }

            message = "操作成功";
            return true;
        }
        /// <summary>
        /// 停止发布
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="sign">验证码</param>
        /// <returns></returns>
        public static bool StopPublish(ref string message, string sign)
        {
            // Writes the stop code 3 for this sign. The running worker is not waited for.
            if (StaticPage.PublishState.ContainsKey(sign))
            {
                StaticPage.PublishState[sign] = 3;
            }

            message = "操作成功";
            return true;
        }
        /// <summary>
        /// 关闭发布
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="sign">验证码</param>
        /// <returns></returns>
        public static bool EndPublish(ref string message, string sign)
        {
            // Drops the stored messages for this sign, if there are any.
            if (StaticPage.PublishMessage.ContainsKey(sign))
            {
                StaticPage.PublishMessage.Remove(sign);
            }
            // Cleared no matter what sign was given, so any later Publish call or PublishArticle
            // call can go ahead after this.
            StaticPage.IsPublishing = false;

            message = "操作成功";
            return true;
        }

		///<summary>
		/// 发布某个文章
		///</summary>
        ///<param name="message"></param>
        ///<param name="physicalApplicationPath">物理路径</param>
        ///<param name="applicationUrl">完整站点url</param>
        ///<param name="siteID"></param>
		///<param name="id"></param>
        public static bool PublishArticle(ref string message, string physicalApplicationPath, string applicationUrl, int siteID, int id)
        {
            //中介模式，防止和发布冲突
            if (StaticPage.IsPublishing)
            {
                // Single-article publishing is also blocked during a full run, so the two never
                // write the same files at once.
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            //更改状态为：已发布
            LordaTor.CMSArticle.DAL.Article dalArticle = new LordaTor.CMSArticle.DAL.Article();
            // The article is marked as published before its row is read and outside the try block.
            // This flag therefore stays set even if page generation below fails, and an exception
            // here escapes to the caller.
            dalArticle.UpdateIsPublished(siteID, id, true);
            //检索相应 文章
            DataRow dataRowArticle = dalArticle.GetSimpleRow(siteID, id);

            // From here on, exceptions become a false return with the full exception text in
            // message.
            try
            {
                // Pages are built only when the article exists and its Url field is empty.
                // Otherwise nothing is written, yet the method still reports success.
                if (dataRowArticle != null && string.IsNullOrEmpty(dataRowArticle["Url"].ToString()))
                {
                    // The home path is "../../" because the static pages sit under
                    // {Year}/{Month}-{Day}/, two levels below the site root. The WAP flag starts
                    // as false for the PC pass.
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

                    //生成文章静态页
                    int articleCounts = 0;

                    //生成的文章静态化文件名（生成后为模板返回的含后缀名的文件名）
                    string ArticleNewName = "3_" + ((System.DateTime)dataRowArticle["CreateDate"]).Hour  + ((System.DateTime)dataRowArticle["CreateDate"]).Minute + ((System.DateTime)dataRowArticle["CreateDate"]).Second + "_" + id;

                    //生成的文章静态化内容体
                    string outputArticleString = null;

                    //获取频道ID
                    int channelID = System.Convert.ToInt32(dataRowArticle["ChannelID"]);

                    //获取文章（当前）时间
                    System.DateTime articleDate = (System.DateTime)dataRowArticle["CreateDate"];

                    //检索当前站点
                    LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site();

                    //检索当前频道
                    LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel();

                    //获取当前站点语系
                    string naturalLanguage = dalSite.GetNaturalLanguage(siteID);

                    //获取文章存储服务器
                    LordaTor.FileServer.BLL.VirtualIO fileMgrHtmlServer = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetHtmlServerID(siteID));
                    // The two file managers point at the site's PC HTML server and WAP HTML
                    // server, one for each pass below.
                    LordaTor.FileServer.BLL.VirtualIO fileMgrWapHtmlServer = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, dalSite.GetWapHtmlServerID(siteID));

                    //获取PC发布模式
                    int mode = dalSite.GetMode(siteID);

                    //发布PC
                    if (mode == 1 || mode == 2)
                    {
                        //获取对应模板文件的路径
                        string templatePath = dalChannel.GetContentTemplatePath(siteID, channelID);

                        //生成HTML
                        outputArticleString = LordaTor.CMS.Template.Article.GenerateStaticPage(ref ArticleNewName, ref articleCounts, applicationUrl, "3_" + articleDate.Hour + articleDate.Minute + articleDate.Second + "_" + id, templatePath, naturalLanguage, siteID, channelID, id,1).ToString();

                        //在站点目录下,创建发布时间年文件夹与月份文件夹
                        if (!fileMgrHtmlServer.ExistsDirectory(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/"))
                        {
                            fileMgrHtmlServer.CreateDirectory(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/");
                        }

                        //创建文章主静态页
                        fileMgrHtmlServer.WriteString(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/" + ArticleNewName, false, outputArticleString);

                        //创建分页静态页
                        for (int i = 2; i <= articleCounts; i++)
                        {
                            //获取替换后变量后的内容,*此方法在频道中也有使用
                            outputArticleString = LordaTor.CMS.Template.Article.GenerateStaticPage(ref ArticleNewName, ref articleCounts, applicationUrl, "3_" + articleDate.Hour + articleDate.Minute + articleDate.Second + "_" + id, templatePath, naturalLanguage, siteID, channelID, id, i).ToString();
                            //输出文章分页静态页
                            fileMgrHtmlServer.WriteString(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/" + ArticleNewName, false, outputArticleString);

                        }
                    }

                    //发布Wap
                    if (mode == 1 || mode == 3)
                    {
                        //重置文章页面数量
                        articleCounts = 0;
                        //置文章栏目类型为Wap
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId] = true;


                        //获取对应模板文件的路径
                        string templatePath = dalChannel.GetWapContentTemplatePath(siteID, channelID);

                        //生成HTML
                        outputArticleString = LordaTor.CMS.Template.Article.GenerateStaticPage(ref ArticleNewName, ref articleCounts, applicationUrl, "3_" + articleDate.Hour + articleDate.Minute + articleDate.Second + "_" + id, templatePath, naturalLanguage, siteID, channelID, id,1).ToString();

                        //在站点目录下,创建发布时间年文件夹与月份文件夹
                        if (!fileMgrWapHtmlServer.ExistsDirectory(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/"))
                        {
                            // The WAP pages use the same year and month-day folder layout as the
                            // PC pages, built from the article's CreateDate rather than from
                            // today.
                            fileMgrWapHtmlServer.CreateDirectory(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/");
                        }

                        //创建文章主静态页
                        fileMgrWapHtmlServer.WriteString(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/" + ArticleNewName, false, outputArticleString);

                        //创建分页静态页
                        for (int i = 2; i <= articleCounts; i++)
                        {
                            //获取替换后变量后的内容,*此方法在频道中也有使用
                            outputArticleString = LordaTor.CMS.Template.Article.GenerateStaticPage(ref ArticleNewName, ref articleCounts, applicationUrl, "3_" + articleDate.Hour + articleDate.Minute + articleDate.Second + "_" + id, templatePath, naturalLanguage, siteID, channelID, id,i).ToString();
                            //输出文章分页静态页
                            fileMgrWapHtmlServer.WriteString(articleDate.Year + "/" + articleDate.Month + "-" + articleDate.Day + "/" + ArticleNewName, false, outputArticleString);

                        }
                    }


                }

                // Also reached when the row is null or has a Url, so "发布成功" does not prove that
                // any file was written. The same holds for a mode other than 1, 2 or 3.
                message = "发布成功";
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the preview methods, message here gets the full exception text, because
                // there is no separate allMessage.
                message = ex.ToString();
                return false;
            }
            finally
            {
                // Removes the entries that the PC/WAP passes relied on, including the WAP flag
                // switched to true mid-method.
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
    }
}
