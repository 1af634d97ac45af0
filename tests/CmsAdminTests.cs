/*
 * Drives the CMS back office's BLL operations against the database, calling them the way the admin
 * pages do, and checks the permission rules for super administrator 10001, site managers and
 * editors. The constructor starts the shared pool and writes a per-test application.config with
 * admin server account settings and upload limits into a fresh folder. Helpers create sites,
 * channels, articles and editors, then look up each new ID by its name or title, which NewName
 * makes unique so tests do not collide in the shared database. Every action reports through the
 * same _message slot, which is also passed as the assertion text, so failures show the action's
 * own explanation.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using CAction = LordaTor.CMS.BLL.Action;
using CUtility = LordaTor.CMS.BLL.Utility;
using AAction = LordaTor.CMSArticle.BLL.Action;
using AUtility = LordaTor.CMSArticle.BLL.Utility;
using QAction = LordaTor.CMSQuote.BLL.Action;
using QUtility = LordaTor.CMSQuote.BLL.Utility;
using FAction = LordaTor.FileServer.BLL.Action;
using FUtility = LordaTor.FileServer.BLL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// CMS 后台(017)：每项工作按页面调用 BLL 的方式在 MariaDB 上运行一次，再加超级管理员、站点管理员、编辑权限的规则
    /// </summary>
    [Collection("db")]
    public class CmsAdminTests
    {
        /// <summary>
        /// Passed as the site URL to AddSite and used to build the public URLs of local file
        /// servers.
        /// </summary>
        private const string AppUrl = "http://127.0.0.1:8080/cms/";
        /// <summary>
        /// Shared ref output for every action call. It is reset to null before calls that are
        /// expected to start from an empty message.
        /// </summary>
        private string _message;
        private readonly string _app;

        public CmsAdminTests()
        {
            // The same call the BSDevelop fixture uses to restore the shared pool, so these tests
            // run on it whichever class ran before.
            TestDb.Start();
            _app = TestDb.NewFolder();
            // Actions that take _app get this folder, with its adminserver account settings and
            // upload limits. The settings test later overwrites the upload values and connections
            // here.
            File.WriteAllText(_app + "application.config", "<configuration><connection name=\"hailicms\" maxpoolsize=\"20\" type=\"mysql\" string=\"x\"/>"
                + "<adminserver accountkey=\"adminserveraccountkey\" accountvector=\"adminserveraccountvector\"/>"
                + "<upload maximagefilesize=\"2048\" maxmediafilesize=\"10240\" maxotherfilesize=\"10240\" defaultmaximagewidth=\"800\" defaultmaximageheight=\"600\" defaultwatermarkmode=\"1\"/></configuration>");
        }

        private static string NewName(string prefix)
        {
            // Takes the first 8 hex digits of a hyphen-free GUID, so prefix "e" gives a
            // 9-character name such as "e" followed by 8 hex digits.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// addsite.ashx：新一级站点，返回 ID
        /// </summary>
        private int NewSite(string name)
        {
            Assert.True(CAction.AddSite(ref _message, AppUrl, 0, name, 1, "simplifiedchinese", "", "", "", "", "", "", "", "", "", "hailicms", 1, 2, 3, 4, 5, true, "", "", "", "", "", "", "", ""), _message);
            // The ID is looked up by name under parent 0, which only works because NewName keeps
            // site names unique.
            return new LordaTor.CMS.DAL.Site().GetIDByFullName(0, name);
        }

        /// <summary>
        /// addchannel.ashx：新频道(1 空，2 引用，3 文章)，返回 ID
        /// </summary>
        private int NewChannel(int siteID, int parentID, string name, byte type, bool isCheck)
        {
            Assert.True(CAction.AddChannel(ref _message, siteID, parentID, name, type, "", "", "", "", "", "", "", "", "", true, isCheck, false, "", "", "", "", "", "", "", "", "", ""), _message);
            // Lookup is by site, parent and name, so channel names must be unique under one
            // parent; isCheck decides whether new articles wait for approval.
            return new LordaTor.CMS.DAL.Channel().GetIDByFullName(siteID, parentID, name);
        }

        /// <summary>
        /// addarticle.ashx：新文章，返回 ID
        /// </summary>
        private int NewArticle(int siteID, int channelID, string title, bool isImage, int accountID)
        {
            Assert.True(AAction.AddArticle(ref _message, _app, siteID, channelID, title, "", isImage, false, false, "<p>" + title + "</p>", "", "", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), "", "", "", "", "", "", "", "", accountID, "编辑"), _message);
            // Finds the article by its title as the keyword. The two trailing true flags select
            // the list that articles in channels without approval land in. Single fails if the
            // keyword matches more than one title.
            return Ids(AUtility.GetArticlePaging(siteID, channelID, false, false, true, true, title, null, null, "", 20, 1)).Single();
        }

        private static int[] Ids(DataPaging paging)
        {
            // Turns a null paging into an empty array, so Assert.Empty and Single work when a
            // query finds nothing.
            return paging == null ? new int[0] : paging.Value.Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])).ToArray();
        }

        /// <summary>
        /// listeditor.ashx：新编辑(新账号建在管理员服务器上)，返回账号 ID
        /// </summary>
        private int NewEditor(int siteID)
        {
            string email = NewName("e") + "@example.com";
            Assert.True(CAction.AddEditor(ref _message, _app, siteID, "编辑", email), _message);
            // The account is created on the admin server, so its ID is read back from there by the
            // unique email.
            return new LordaTor.AdminServer.DAL.Account().GetID(email);
        }

        [Fact]
        public void OpenBackOffice_TreesAndWorkPrompt()
        {
            int siteID = NewSite(NewName("站"));
            int channelID = NewChannel(siteID, 0, "新闻", 3, false);
            // Written by account 10001 today, which the count at the end of this test depends on.
            NewArticle(siteID, channelID, "提示文章", false, 10001);

            // top.ashx / deploysitemenu.ashx：超级管理员看到全部站点；workpromptmenu.ashx：编辑只看到有查看权限的站点
            Assert.Contains(siteID, CUtility.GetManagerSiteTop(10001, 0).Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])));
            int editorID = NewEditor(siteID);
            // Before any permission is granted, the editor's site list is either null or lacks
            // this site.
            Assert.True(CUtility.GetEditorSiteTop(editorID, 0, 1) == null || CUtility.GetEditorSiteTop(editorID, 0, 1).Rows.Cast<DataRow>().All(r => System.Convert.ToInt32(r["ID"]) != siteID));
            // Permission level 1 is the view permission that makes the site appear in the editor's
            // tree.
            Assert.True(CAction.AddPermissions(ref _message, siteID, channelID, editorID, 1), _message);
            Assert.Contains(siteID, CUtility.GetEditorSiteTop(editorID, 0, 1).Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])));
            // prompt.ashx：今天的发稿量
            Assert.Equal(1, AUtility.GetCount(siteID, 10001, false, true, true, LordaTor.DateTime.GetToday(), LordaTor.DateTime.GetToday().AddDays(1)));
        }

        [Fact]
        public void Sites_AddEditOrderDelete_ManagersAndEditors()
        {
            string name = NewName("站");
            int first = NewSite(name);
            int second = NewSite(NewName("站"));
            // An empty site name is refused with that exact message.
            Assert.False(CAction.AddSite(ref _message, AppUrl, 0, "", 1, "simplifiedchinese", "", "", "", "", "", "", "", "", "", "hailicms", 1, 2, 3, 4, 5, true, "", "", "", "", "", "", "", ""));
            Assert.Equal("站点名称不能为空", _message);

            Assert.True(CAction.UpdateSite(ref _message, _app, first, 0, name + "改", 2, "simplifiedchinese", "", "ICP1", "", "", "", "", "", "", "", 1, 2, 3, 4, 5, true), _message);
            Assert.Equal(name + "改", CUtility.GetEditSite(first)["FullName"]);

            // 上移/下移交换相邻站点的顺序
            int[] order = CUtility.GetManagerSiteTop(10001, 0).Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])).ToArray();
            Assert.True(CAction.DecSiteTopNumber(ref _message, second), _message);
            int[] moved = CUtility.GetManagerSiteTop(10001, 0).Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])).ToArray();
            // DecSiteTopNumber moves the site one place earlier: index 5 becomes 4.
            Assert.True(Array.IndexOf(moved, second) == Array.IndexOf(order, second) - 1);

            // listmanager.ashx / listeditor.ashx：账号建在管理员服务器上，可重置密码
            string email = NewName("m") + "@example.com";
            Assert.True(CAction.AddManager(ref _message, _app, first, "经理", email), _message);
            int managerID = new LordaTor.AdminServer.DAL.Account().GetID(email);
            Assert.Equal(new[] { managerID }, CUtility.GetManagerAccountIDs(first));
            // The returned message carries the new password text.
            Assert.True(LordaTor.AdminServer.BLL.Action.ResetLoginPassword(ref _message, _app, managerID), _message);
            Assert.Contains("新密码", _message);
            int editorID = NewEditor(first);
            Assert.Equal(new[] { editorID }, CUtility.GetEditorAccountIDs(first));
            // The email already belongs to a manager of this site, so adding it as an editor is
            // refused.
            Assert.False(CAction.AddEditor(ref _message, _app, first, "经理", email));

            Assert.True(CAction.DeleteSite(ref _message, _app, second), _message);
            // After DeleteSite, GetSite returns null.
            Assert.Null(CUtility.GetSite(second));
        }

        [Fact]
        public void FileServers_AddEditDelete()
        {
            int siteID = NewSite(NewName("站"));
            // A local server whose URL lies under AppUrl, plus an attachment server with an empty
            // URL.
            Assert.True(FAction.AddServer(ref _message, siteID, "本地图片", 3, 3, "", "", "", "upload/photo/", 3, AppUrl + "upload/photo/"), _message);
            Assert.True(FAction.AddServer(ref _message, siteID, "附件", 5, 2, "", "", "", "files/", 3, ""), _message);
            // 独立 FTP 主机(模式 1)要填主机
            Assert.False(FAction.AddServer(ref _message, siteID, "FTP", 3, 1, "", "", "", "img/", 3, ""));
            Assert.Equal("FTP主机不能为空", _message);

            DataRow[] servers = FUtility.GetServerTop(siteID, 0).Rows.Cast<DataRow>().ToArray();
            // Servers are found by their display name, since AddServer does not return an ID.
            int id = System.Convert.ToInt32(servers.Single(r => (string)r["FullName"] == "本地图片")["ID"]);
            Assert.True(FAction.UpdateServer(ref _message, siteID, id, "本地图片改", 3, "", "", "", "upload/photo2/", 2, AppUrl + "upload/photo2/"), _message);
            Assert.Equal("upload/photo2/", FUtility.GetServer(siteID, id)["RootPath"]);
            Assert.True(FAction.DeleteServer(ref _message, siteID, id), _message);
            Assert.Null(FUtility.GetServer(siteID, id));

            // 本站页面里，另一主机上的服务器给出完整地址
            Assert.True(FAction.AddServer(ref _message, siteID, "图片主机", 3, 3, "", "", "", "photo/", 3, "http://img.example.com/photo/"), _message);
            int imageID = System.Convert.ToInt32(FUtility.GetServerTop(siteID, 0).Rows.Cast<DataRow>().Single(r => (string)r["FullName"] == "图片主机")["ID"]);
            int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // The current site, home path and WAP flag live in dictionaries keyed by managed
            // thread ID, standing in for the per-request site context that GetUrl reads.
            LordaTor.CMS.DAL.Site.CurrentSiteID[thread] = siteID;
            LordaTor.CMS.DAL.Site.CurrentHomePath[thread] = "";
            LordaTor.CMS.DAL.Site.CurrentIsWapPage[thread] = false;
            try
            {
                // A server on another host comes back as its full absolute URL.
                Assert.Equal("http://img.example.com/photo/", new LordaTor.FileServer.DAL.Server().GetUrl(siteID, imageID));
            }
            finally
            {
                // Removed in finally, so a reused test thread does not inherit this site context.
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(thread);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(thread);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(thread);
            }
        }

        [Fact]
        public void Channels_AddEachTypeEditOrderDelete()
        {
            int siteID = NewSite(NewName("站"));
            int article = NewChannel(siteID, 0, "新闻", 3, false);
            int quote = NewChannel(siteID, 0, "推荐", 2, false);
            int empty = NewChannel(siteID, 0, "关于", 1, false);
            int child = NewChannel(siteID, article, "国内", 3, false);
            // Each channel type gets its own default index template: article, quote or plain
            // channel.
            Assert.Equal("articlechannel.esp", CUtility.GetEditChannel(siteID, article)["IndexTemplatePath"]);
            Assert.Equal("quotechannel.esp", CUtility.GetEditChannel(siteID, quote)["IndexTemplatePath"]);
            Assert.Equal("channel.esp", CUtility.GetEditChannel(siteID, empty)["IndexTemplatePath"]);
            // A new channel's root path is built from its own ID, for example channel/57/ for ID
            // 57.
            Assert.Equal("channel/" + child + "/", CUtility.GetEditChannel(siteID, child)["RootPath"]);

            Assert.True(CAction.UpdateChannel(ref _message, _app, siteID, empty, 0, "关于我们", 1, "channel/" + empty + "/", "", "", "", "", "", "", "", "", true, false, false), _message);
            Assert.Equal("关于我们", CUtility.GetEditChannel(siteID, empty)["FullName"]);
            // An empty root path is refused with that message.
            Assert.False(CAction.UpdateChannel(ref _message, _app, siteID, empty, 0, "关于我们", 1, "", "", "", "", "", "", "", "", "", true, false, false));
            Assert.Equal("根路径不能为空", _message);

            Assert.True(CAction.DecChannelTopNumber(ref _message, siteID, empty), _message);
            // Created order was article, quote, empty; moving empty up one place gives article,
            // empty, quote.
            Assert.Equal(new[] { article, empty, quote }, CUtility.GetEditorChannelTop(10001, siteID, 0, 1).Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])));

            Assert.True(CAction.DeleteChannel(ref _message, _app, siteID, quote), _message);
            Assert.Null(CUtility.GetChannel(siteID, quote));
        }

        [Fact]
        public void Permissions_GrantRevoke_EditorSeesOnlyAllowedChannels()
        {
            int siteID = NewSite(NewName("站"));
            int news = NewChannel(siteID, 0, "新闻", 3, false);
            NewChannel(siteID, 0, "推荐", 2, false);
            int editorID = NewEditor(siteID);

            // Levels 1 and 2 are granted on the news channel only; the second channel gets
            // nothing.
            Assert.True(CAction.AddPermissions(ref _message, siteID, news, editorID, 1), _message);
            Assert.True(CAction.AddPermissions(ref _message, siteID, news, editorID, 2), _message);
            // The editor's channel tree holds just the granted channel.
            Assert.Equal(new[] { news }, CUtility.GetEditorChannelTop(editorID, siteID, 0, 1).Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])));
            Assert.True(CUtility.ExistsPermissions(siteID, news, editorID, 2));

            // Revoking level 2 leaves level 1 in place.
            Assert.True(CAction.DeletePermissions(ref _message, siteID, news, editorID, 2), _message);
            Assert.False(CUtility.ExistsPermissions(siteID, news, editorID, 2));
            Assert.True(CUtility.ExistsPermissions(siteID, news, editorID, 1));
        }

        [Fact]
        public void ArticlesAndQuotes_WriteListOrderMoveEliteRecycle()
        {
            int siteID = NewSite(NewName("站"));
            int news = NewChannel(siteID, 0, "新闻", 3, false);
            int other = NewChannel(siteID, 0, "国内", 3, false);
            int quotes = NewChannel(siteID, 0, "推荐", 2, false);
            // The first article is marked as an image article, the second is not.
            int first = NewArticle(siteID, news, "第一篇", true, 10001);
            int second = NewArticle(siteID, news, "第二篇", false, 10001);
            Assert.False(AAction.AddArticle(ref _message, _app, siteID, news, "", "", false, false, false, "x", "", "", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), "", "", "", "", "", "", "", "", 10001, "编辑"));
            Assert.Equal("标题不能为空", _message);
            Assert.True(QAction.AddQuote(ref _message, siteID, quotes, "引用一", "", false, true, true, "http://example.com/1", "http://example.com/1", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), "", "", "", "", "", 10001, "编辑"), _message);

            // listarticle.ashx：关键字、创建日期、图片类型筛选
            Assert.Equal(new[] { first }, Ids(AUtility.GetImageArticlePaging(siteID, news, false, false, true, true, "", null, null, "", 10, 1)));
            // A created-from date of tomorrow must match nothing.
            Assert.Empty(Ids(AUtility.GetArticlePaging(siteID, news, false, false, true, true, "", LordaTor.DateTime.GetToday().AddDays(1), null, "", 10, 1)));
            // The changed flags on this update are what put the second article into the media list
            // checked next.
            Assert.True(AAction.UpdateArticle(ref _message, _app, siteID, second, "第二篇改", "", false, true, false, "<p>改</p>", "", "", LordaTor.DateTime.GetNow(), "", "", "", "", "", "", "", "", 10001, "编辑"), _message);
            // 音视频、附件类型筛选
            Assert.Equal(new[] { second }, Ids(AUtility.GetMediaArticlePaging(siteID, news, false, false, true, true, "", null, null, "", 10, 1)));
            // The quote was added with both flags that place it in the media list and in the
            // other-files list.
            Assert.Single(Ids(QUtility.GetMediaQuotePaging(siteID, quotes, false, false, true, true, "", null, null, "", 10, 1)));
            Assert.Single(Ids(QUtility.GetOtherQuotePaging(siteID, quotes, false, false, true, true, "", null, null, "", 10, 1)));
            // 模板的数量统计：带关键字的音视频引用数取自引用表
            Assert.Equal(1, new LordaTor.CMSQuote.DAL.Quote().GetMediaCount(siteID, quotes, false, false, true, true, false, "引用", null, null));

            // 置顶排在前面
            Assert.True(AAction.SetArticleTopNumber(ref _message, siteID, first), _message);
            Assert.Equal(first, Ids(AUtility.GetArticlePaging(siteID, news, false, false, true, true, "", null, null, "", 10, 1))[0]);

            Assert.True(AAction.MoveArticle(ref _message, siteID, new[] { second }, other), _message);
            Assert.Equal(new[] { second }, Ids(AUtility.GetArticlePaging(siteID, other, false, false, true, true, "", null, null, "", 10, 1)));
            // listquote.ashx elite：文章复制为引用(每次请求的消息从空开始)
            _message = null;
            Assert.True(AAction.EliteArticle(ref _message, siteID, new[] { first }, siteID, quotes, 10001, "编辑"), _message);
            // Two quotes: the one added directly and the copy of the first article.
            Assert.Equal(2, Ids(QUtility.GetQuotePaging(siteID, quotes, false, false, true, true, "", 10, 1)).Length);
            // 引用复制到另一站点需审核的频道：按目标站点的频道设置进入待审核
            int toSiteID = NewSite(NewName("站"));
            int toQuotes = NewChannel(toSiteID, 0, "待审", 2, true);
            // Copies the newest quote into a channel that needs approval; it must show up in the
            // pending list, selected by all four flags false.
            Assert.True(QAction.EliteQuote(ref _message, siteID, Ids(QUtility.GetQuotePaging(siteID, quotes, false, false, true, true, "", 10, 1))[0], toSiteID, toQuotes, 10001, "编辑"), _message);
            Assert.Single(Ids(QUtility.GetQuotePaging(toSiteID, toQuotes, false, false, false, false, "", 10, 1)));
            // 文章复制到另一站点需要审核的引用频道：按目标频道的设置待审核
            int toArticleSiteID = NewSite(NewName("站"));
            int toArticleQuotes = NewChannel(toArticleSiteID, 0, "待审推荐", 2, true);
            _message = null;
            Assert.True(AAction.EliteArticle(ref _message, siteID, new[] { first }, toArticleSiteID, toArticleQuotes, 10001, "编辑"), _message);
            Assert.Single(Ids(QUtility.GetQuotePaging(toArticleSiteID, toArticleQuotes, false, false, false, false, "", 10, 1)));
            // 修改文章也改它在另一站点的引用
            Assert.True(AAction.UpdateArticle(ref _message, _app, siteID, first, "第一篇改", "", true, false, false, "<p>改</p>", "", "", LordaTor.DateTime.GetNow(), "", "", "", "", "", "", "", "", 10001, "编辑"), _message);
            // This overload lists every quote of the target site; its only row must carry the
            // updated title.
            Assert.Equal("第一篇改", QUtility.GetQuotePaging(toArticleSiteID, false, "", 10, 1).Value.Rows[0]["Title"]);

            // DeletedArticle moves the article to the recycle bin, so it disappears from the
            // channel list.
            Assert.True(AAction.DeletedArticle(ref _message, siteID, new[] { second }), _message);
            Assert.Empty(Ids(AUtility.GetArticlePaging(siteID, other, false, false, true, true, "", null, null, "", 10, 1)));
        }

        [Fact]
        public void Review_PassRefuseResubmit_RecycleRestorePurge()
        {
            int siteID = NewSite(NewName("站"));
            int news = NewChannel(siteID, 0, "新闻", 3, true);
            int first = NewArticle2(siteID, news, "待审一");
            int second = NewArticle2(siteID, news, "待审二");
            // checkarticle.ashx：待审核列表
            Assert.Equal(2, Ids(AUtility.GetArticlePaging(siteID, news, false, false, false, false, "", null, null, "", 10, 1)).Length);

            Assert.True(AAction.PassArticle(ref _message, siteID, first), _message);
            Assert.True(AAction.UnPassArticle(ref _message, siteID, second, "内容太短"), _message);
            // The refusal reason is stored on the article.
            Assert.Equal("内容太短", AUtility.GetEditArticle(siteID, second)["NoPassedReason"]);
            // listnopassedarticle.ashx：重新提交审核
            Assert.True(AAction.ReCheckArticle(ref _message, siteID, second), _message);
            // Only the resubmitted article is pending again; the first one stays passed.
            Assert.Equal(new[] { second }, Ids(AUtility.GetArticlePaging(siteID, news, false, false, false, false, "", null, null, "", 10, 1)));

            // listdeletedarticle.ashx：回收站还原与彻底删除
            Assert.True(AAction.DeletedArticle(ref _message, siteID, first), _message);
            // This overload with true lists the site's recycle bin.
            Assert.Equal(new[] { first }, Ids(AUtility.GetArticlePaging(siteID, true, "", null, null, "", 10, 1)));
            Assert.True(AAction.UnDeletedArticle(ref _message, siteID, first), _message);
            Assert.Empty(Ids(AUtility.GetArticlePaging(siteID, true, "", null, null, "", 10, 1)));
            Assert.True(AAction.DeletedArticle(ref _message, siteID, first), _message);
            // The article is recycled first, then purged, and afterwards cannot be read at all.
            Assert.True(AAction.DeleteArticle(ref _message, siteID, first), _message);
            Assert.Null(AUtility.GetEditArticle(siteID, first));
        }

        /// <summary>
        /// 需要审核的频道里新文章，返回 ID
        /// </summary>
        private int NewArticle2(int siteID, int channelID, string title)
        {
            Assert.True(AAction.AddArticle(ref _message, _app, siteID, channelID, title, "", false, false, false, "<p>x</p>", "", "", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), "", "", "", "", "", "", "", "", 10001, "编辑"), _message);
            // All four flags false select the pending list, where articles in approval channels
            // land.
            return Ids(AUtility.GetArticlePaging(siteID, channelID, false, false, false, false, title, null, null, "", 20, 1)).Single();
        }

        [Fact]
        public void Files_NewFolderUploadResizedImageDelete()
        {
            int siteID = NewSite(NewName("站"));
            // Type 3 folders live under site/<siteID>/upload/image/.
            Assert.True(FAction.AddDirectory(ref _message, _app, siteID, 3, "", "photos"), _message);
            Assert.True(Directory.Exists(_app + "site/" + siteID + "/upload/image/photos"));

            MemoryStream png = new MemoryStream();
            // A blank 1200 by 900 bitmap saved as PNG; its pixels are transparent black.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1200, 900))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            byte[] bytes = png.ToArray();
            // Limit 400 by 300 with mode 1: 1200 by 900 scales by one third to 400 by 300, and a
            // thumbnail is written under icon/.
            Assert.True(FAction.UploadFile(ref _message, _app, siteID, 3, "photos/", "big.png", true, false, new MemoryStream(bytes), 400, 300, 1), _message);
            string file = _app + "site/" + siteID + "/upload/image/photos/big.png";
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(file))
            {
                Assert.Equal(400, image.Width);
            }
            Assert.True(File.Exists(_app + "site/" + siteID + "/upload/image/photos/icon/big.png"));
            // 只限宽度(高度 0)时不放大
            Assert.True(FAction.UploadFile(ref _message, _app, siteID, 3, "photos/", "wide.png", true, false, new MemoryStream(bytes), 2000, 0, 1), _message);
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(_app + "site/" + siteID + "/upload/image/photos/wide.png"))
            {
                // Width limit 2000 with height 0: the 1200 pixel image is not enlarged.
                Assert.Equal(1200, image.Width);
            }
            // 右下角水印(模式 6)用网站的 app_data/watermark.gif
            Directory.CreateDirectory(_app + "app_data");
            // Copies the watermark image from the web project, relative to the test output folder.
            File.Copy(TestDb.Root + "../../017_LordaTorCMSWebadmin/web/app_data/watermark.gif", _app + "app_data/watermark.gif");
            Assert.True(FAction.UploadFile(ref _message, _app, siteID, 3, "photos/", "mark.png", true, false, new MemoryStream(bytes), 400, 300, 6), _message);
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(_app + "site/" + siteID + "/upload/image/photos/mark.png"))
            {
                // Pixel 380,280 lies in the bottom-right corner of the 400 by 300 result. Masking
                // off alpha checks that the colour is no longer the blank image's black.
                Assert.NotEqual(0, image.GetPixel(380, 280).ToArgb() & 0xFFFFFF);
            }
            // 已存在的文件不覆盖
            Assert.False(FAction.UploadFile(ref _message, _app, siteID, 3, "photos/", "big.png", true, false, new MemoryStream(bytes), 400, 300, 1));
            // 无扩展名的文件(原名或改名)照常上传
            Assert.True(FAction.UploadFile(ref _message, _app, siteID, 3, "photos/", "README", true, false, new MemoryStream(new byte[] { 1 }), 0, 0, 1), _message);
            Assert.True(File.Exists(_app + "site/" + siteID + "/upload/image/photos/README"));
            // The false flag takes the renamed upload path, which must also accept a name without
            // an extension.
            Assert.True(FAction.UploadFile(ref _message, _app, siteID, 3, "photos/", "notes", false, false, new MemoryStream(new byte[] { 1 }), 0, 0, 1), _message);

            // Deletes files by name within the given folder.
            Assert.True(FAction.DeleteFile(ref _message, _app, siteID, 3, "photos/", new[] { "big.png" }), _message);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void WorkStatistics_CountPublishedArticlesPerEditor()
        {
            int siteID = NewSite(NewName("站"));
            int news = NewChannel(siteID, 0, "新闻", 3, true);
            int editorID = NewEditor(siteID);
            // Written by 10001 into a channel that needs approval.
            int id = NewArticle2(siteID, news, "编辑稿");
            LordaTor.DateTime today = LordaTor.DateTime.GetToday();
            // listeditorworkstatistics.ashx：只算审核通过的稿件
            Assert.Equal(0, AUtility.GetCount(siteID, 10001, false, true, true, today, today.AddDays(1)));
            Assert.True(AAction.PassArticle(ref _message, siteID, id), _message);
            Assert.Equal(1, AUtility.GetCount(siteID, 10001, false, true, true, today, today.AddDays(1)));
            // Yesterday's range ends one second before today starts, so today's article falls
            // outside it.
            Assert.Equal(0, AUtility.GetCount(siteID, 10001, false, true, true, today.AddDays(-1), today.AddSeconds(-1)));
            // The editor wrote nothing, so their count stays 0.
            Assert.Equal(0, AUtility.GetCount(siteID, editorID, false, true, true, today, today.AddDays(1)));
        }

        [Fact]
        public void Settings_TestConnectionsAndSaveUploadLimits()
        {
            string good = "Server=127.0.0.1;Port=3316;Database=hailicms;Uid=lordator;Pwd=lordator;CharSet=utf8mb4;SslMode=Disabled";
            Assert.True(LordaTor.BSDevelop.BLL.Action.TestConnection(ref _message, _app, "mysql", good), _message);
            // On success the message is exactly this text, with nothing appended.
            Assert.Equal("连接成功", _message);
            LordaTor.BSDevelop.BLL.Action.TestConnection(ref _message, _app, "mysql", good.Replace("Pwd=lordator", "Pwd=wrong"));
            Assert.StartsWith("连接失败", _message);

            string bsDevelop = _app + "admin/BSDevelop/";
            Directory.CreateDirectory(bsDevelop);
            // UpdateSetting also writes develop.config, so one is created under admin/BSDevelop/
            // first.
            File.WriteAllText(bsDevelop + "develop.config", "<configuration><compile mode=\"1\"/><connection name=\"hailicms\" maxpoolsize=\"20\" type=\"mysql\" string=\"x\"/></configuration>");
            // Connection arrays run in parallel; the numbers after them are the upload size
            // limits, default image size and watermark mode.
            Assert.True(CAction.UpdateSetting(ref _message, bsDevelop, _app, new[] { "hailicms", "hailicmssite" }, new[] { 20, 10 }, new[] { "mysql", "mysql" }, new[] { good, good }, 4096, 10240, 10240, 640, 480, 1), _message);
            System.Xml.XmlDocument config = new System.Xml.XmlDocument();
            config.Load(_app + "application.config");
            Assert.Equal("4096", config.GetElementsByTagName("upload")[0].Attributes["maximagefilesize"].Value);
            // Both connections are written into application.config, and the new one also into
            // develop.config.
            Assert.Equal(2, config.GetElementsByTagName("connection").Count);
            Assert.Contains("hailicmssite", File.ReadAllText(bsDevelop + "develop.config"));
        }

        [Fact]
        public void Rules_SuperAdminSiteManagerAndEditorOperations()
        {
            int siteID = NewSite(NewName("站"));
            int news = NewChannel(siteID, 0, "新闻", 3, false);
            int editorID = NewEditor(siteID);
            // 超级管理员 10001 不是站点管理员，页面按 10001 放行
            Assert.False(CUtility.ExistsManager(siteID, 10001));
            // 编辑改为管理员：编辑身份和频道权限一并去掉
            Assert.True(CAction.AddPermissions(ref _message, siteID, news, editorID, 2), _message);
            string email = LordaTor.AdminServer.BLL.Utility.GetAccount(editorID)["Email"].ToString();
            // Promotes the existing editor to manager, found through the email on their admin
            // server account.
            Assert.True(CAction.AddManager(ref _message, _app, siteID, "编辑", email), _message);
            Assert.True(CUtility.ExistsManager(siteID, editorID));
            // The site now has no editors, so the ID list is null, and the granted level 2
            // permission is gone as well.
            Assert.Null(CUtility.GetEditorAccountIDs(siteID));
            Assert.False(CUtility.ExistsPermissions(siteID, news, editorID, 2));
            // 重复添加被拒绝
            Assert.False(CAction.AddManager(ref _message, _app, siteID, "编辑", email));
            Assert.Contains("不能重复添加", _message);
        }
    }
}
