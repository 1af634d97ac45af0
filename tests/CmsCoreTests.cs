/*
 * Runs the CMS business layer against the test database and checks the results. Each test builds a
 * fresh site with NewSite, adds channels, articles and quotes through the Action classes, then
 * checks the outcome in one of several ways: through Utility queries and DAL lookups, through
 * files written under _app, or through HTML rendered by ActivePageHandler or by template page
 * classes compiled at runtime. _message is passed by ref into every Action call and holds that
 * call's error or result text, which the asserts print on failure. ArticleFile and Previewed
 * rebuild the paths that publishing and previewing write to. The "db" collection keeps these tests
 * from running in parallel with each other.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LordaTor.CMS.BLL;
using System.Web;
using Xunit;
using CAction = LordaTor.CMS.BLL.Action;
using CUtility = LordaTor.CMS.BLL.Utility;
using AAction = LordaTor.CMSArticle.BLL.Action;
using AUtility = LordaTor.CMSArticle.BLL.Utility;
using QAction = LordaTor.CMSQuote.BLL.Action;
using QUtility = LordaTor.CMSQuote.BLL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// CMS 核心：站点、频道、文章、引用经 BLL 在 MariaDB 上运行一次，静态发布与撤销、动态页分发，再加它们依赖的规则
    /// </summary>
    [Collection("db")]
    public class CmsCoreTests
    {
        /// <summary>
        /// Base URL handed to every call that needs the application address. Previewed strips
        /// exactly this prefix to map a returned URL onto _app, so the two must stay in step.
        /// </summary>
        private const string AppUrl = "http://127.0.0.1:8080/cms/";
        /// <summary>
        /// Shared ref argument of every Action call; it only holds the last call's text, so each
        /// check must read it before the next call.
        /// </summary>
        private string _message;
        /// <summary>
        /// Folder used as the application root for every call in this instance, so each test writes
        /// published and previewed files into its own tree.
        /// </summary>
        private readonly string _app;

        public CmsCoreTests()
        {
            // Each xUnit test gets a new instance, so this runs before every test and gives each
            // one a new _app.
            TestDb.Start();
            _app = TestDb.NewFolder();
        }

        /// <summary>
        /// 新站点(网页+WAP，网页服务器根目录 site/ID/；第一个顶级站点的根目录是应用程序根目录，不用它)，返回 ID
        /// </summary>
        private int NewSite()
        {
            // Ten hex characters of a Guid make the full name unique. The lookup below by parent 0
            // and name depends on that, and AddSite refuses a name that already exists.
            string name = "站" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Parent 0 makes this a top-level site; a false return fails the test with _message as
            // the reason.
            Assert.True(CAction.AddSite(ref _message, AppUrl, 0, name, 1, "zh-CN", null, "", null, null, null, null, null, null, null, "hailicms", 1, 2, 3, 4, 5, true, "", "", "", "", "", "", "", ""), _message);
            int id = new LordaTor.CMS.DAL.Site().GetIDByFullName(0, name);
            // Reads the site's file-server row (id, 1). If its RootPath is empty, it adds another
            // site and returns that one instead, so the returned ID always has a non-empty root
            // path. The rejected site stays in the database.
            return new LordaTor.FileServer.DAL.Server().GetModel(id, 1).RootPath == "" ? NewSite() : id;
        }

        private int NewChannel(int siteID, string name, byte type)
        {
            // Parent 0 makes this a top-level channel. The type byte decides which index template
            // the channel gets by default, as the first test shows for types 3 and 2.
            Assert.True(CAction.AddChannel(ref _message, siteID, 0, name, type, null, null, null, null, null, null, null, null, null, true, false, false, "", "", "", "", "", "", "", "", "", ""), _message);
            // Looked up by site, parent and name, so names must be unique among a site's top-level
            // channels within one test.
            return new LordaTor.CMS.DAL.Channel().GetIDByFullName(siteID, 0, name);
        }

        private int NewArticle(int siteID, int channelID, string title, string content)
        {
            // AddArticle returns only success, not the new ID; create and update time are both
            // now.
            Assert.True(AAction.AddArticle(ref _message, _app, siteID, channelID, title, null, false, false, false, content, "", "", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), null, null, null, null, null, null, null, null, 1, "编辑"), _message);
            // Finds the new article's ID by matching its title on page 1 of the channel list, 20
            // rows per page. Single throws if the title is missing or repeated there. This works
            // even after 200 earlier articles, because unpinned articles list newest first.
            return AUtility.GetArticlePaging(siteID, channelID, false, false, true, true, "", 20, 1).Value.Rows.Cast<DataRow>().Where(r => (string)r["Title"] == title).Select(r => System.Convert.ToInt32(r["ID"])).Single();
        }

        [Fact]
        public void SiteChannelArticleQuote_AddAndList()
        {
            int siteID = NewSite();
            int articleChannel = NewChannel(siteID, "新闻", 3);
            int quoteChannel = NewChannel(siteID, "链接", 2);
            // By default a type 3 channel binds articlechannel.esp as its index template and a
            // type 2 channel binds quotechannel.esp.
            Assert.Equal("articlechannel.esp", CUtility.GetEditChannel(siteID, articleChannel)["IndexTemplatePath"]);
            Assert.Equal("quotechannel.esp", CUtility.GetEditChannel(siteID, quoteChannel)["IndexTemplatePath"]);

            NewArticle(siteID, articleChannel, "第一篇", "正文一");
            NewArticle(siteID, articleChannel, "第二篇", "正文二");
            // A quote carries a web URL and a WAP URL instead of body content.
            Assert.True(QAction.AddQuote(ref _message, siteID, quoteChannel, "引用一", null, false, false, false, "http://example.com/a", "http://example.com/wap/a", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), null, null, null, null, null, 1, "编辑"), _message);

            // Neither article has been published, so this flag combination also lists unpublished
            // articles.
            Assert.Equal(2, AUtility.GetArticlePaging(siteID, articleChannel, false, false, true, true, "", 20, 1).Value.Rows.Count);
            Assert.Equal("引用一", QUtility.GetQuotePaging(siteID, quoteChannel, false, false, true, true, "", 20, 1).Value.Rows[0]["Title"]);
            // 同名站点再加一次，代码检查出错
            Assert.False(CAction.AddSite(ref _message, AppUrl, 0, CUtility.GetSite(siteID)["FullName"].ToString(), 1, "zh-CN", null, "", null, null, null, null, null, null, null, "hailicms", 1, 2, 3, 4, 5, true, "", "", "", "", "", "", "", ""));
            Assert.Contains("已存在", _message);
        }

        [Fact]
        public void QuotePaging_ReadChildChannel_MediaAndOtherTakeTheChildChannels()
        {
            int siteID = NewSite();
            int parentID = NewChannel(siteID, "链接", 2);
            // The child channel has the same type as the parent; the quote below goes only into
            // the child.
            Assert.True(CAction.AddChannel(ref _message, siteID, parentID, "子链接", 2, null, null, null, null, null, null, null, null, null, true, false, false, "", "", "", "", "", "", "", "", "", ""), _message);
            int childID = new LordaTor.CMS.DAL.Channel().GetIDByFullName(siteID, parentID, "子链接");
            // The parent channel holds no quote of its own, so any count of 1 read at the parent
            // can only come from the child channel.
            Assert.True(QAction.AddQuote(ref _message, siteID, childID, "子引用", null, false, true, true, "http://example.com/c", "http://example.com/wap/c", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), null, null, null, null, null, 1, "编辑"), _message);
            // 父频道读取子频道：音视频、附件列表(有无发布状态、有无关键字)都列出子频道里的引用
            foreach (string keyword in new[] { "", "子" })
            {
                // Each method is called in both overloads, the second with an extra bool argument.
                // Both keywords must give one row: the empty one and one contained in "子引用".
                Assert.Equal(1, QUtility.GetMediaQuotePaging(siteID, parentID, true, false, true, true, keyword, null, null, "", 20, 1).Value.Rows.Count);
                Assert.Equal(1, QUtility.GetMediaQuotePaging(siteID, parentID, true, false, true, true, false, keyword, null, null, "", 20, 1).Value.Rows.Count);
                Assert.Equal(1, QUtility.GetOtherQuotePaging(siteID, parentID, true, false, true, true, keyword, null, null, "", 20, 1).Value.Rows.Count);
                Assert.Equal(1, QUtility.GetOtherQuotePaging(siteID, parentID, true, false, true, true, false, keyword, null, null, "", 20, 1).Value.Rows.Count);
            }
        }

        [Fact]
        public void ChannelAndSiteTree_EveryMode()
        {
            int siteID = NewSite();
            int a = NewChannel(siteID, "甲", 3);
            int b = NewChannel(siteID, "乙", 3);
            // Adds a type 3 channel under the given parent and returns its ID, looked up by site,
            // parent and name.
            Func<int, string, int> child = (parentID, name) =>
            {
                Assert.True(CAction.AddChannel(ref _message, siteID, parentID, name, 3, null, null, null, null, null, null, null, null, null, true, false, false, "", "", "", "", "", "", "", "", "", ""), _message);
                return new LordaTor.CMS.DAL.Channel().GetIDByFullName(siteID, parentID, name);
            };
            int a1 = child(a, "甲一");
            int b1 = child(b, "乙一");
            // Turns rows into an ID array in row order, so the asserts check order as well as
            // membership.
            Func<DataTable, int[]> ids = table => table.Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])).ToArray();
            // 1 全部展开，2 只展开 id 所在的顶层分支，4 顶层频道的平级
            Assert.Equal(new[] { a, a1, b, b1 }, ids(LordaTor.CMS.Data.GetChannelTree(1, siteID, 0, a1)));
            // The optional extra argument set to true gives the same list here.
            Assert.Equal(new[] { a, a1, b, b1 }, ids(LordaTor.CMS.Data.GetChannelTree(1, siteID, 0, a1, true)));
            // Mode 2 keeps b but leaves out its child b1, since the selected a1 lies under a.
            Assert.Equal(new[] { a, a1, b }, ids(LordaTor.CMS.Data.GetChannelTree(2, siteID, 0, a1)));
            // Mode 4 lists only the top-level channels, a and b, with no children.
            Assert.Equal(new[] { a, b }, ids(LordaTor.CMS.Data.GetChannelTree(4, siteID, 0, a)));

            // 3 展开到选中的站点，选中的站点也在树里
            string name1 = "站" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // site1 is nested under siteID and site2 under site1, giving a three-level chain.
            Assert.True(CAction.AddSite(ref _message, AppUrl, siteID, name1, 1, "zh-CN", null, "", null, null, null, null, null, null, null, "hailicms", 1, 2, 3, 4, 5, true, "", "", "", "", "", "", "", ""), _message);
            int site1 = new LordaTor.CMS.DAL.Site().GetIDByFullName(siteID, name1);
            string name2 = "站" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Assert.True(CAction.AddSite(ref _message, AppUrl, site1, name2, 1, "zh-CN", null, "", null, null, null, null, null, null, null, "hailicms", 1, 2, 3, 4, 5, true, "", "", "", "", "", "", "", ""), _message);
            int site2 = new LordaTor.CMS.DAL.Site().GetIDByFullName(site1, name2);
            // With site2 selected and siteID as root, the tree holds the whole path down to site2.
            Assert.Equal(new[] { siteID, site1, site2 }, ids(LordaTor.CMS.Data.GetSiteTree(3, siteID, site2)));
        }

        /// <summary>
        /// 文章静态页的文件名：年/月-日/3_时分秒_ID.shtml(不补零)，第二页起加 pageno页号
        /// </summary>
        private string ArticleFile(int siteID, int id, string server, int pageNo)
        {
            // CreateDate is read back from the database, so the name matches what publishing
            // wrote.
            System.DateTime d = (System.DateTime)new LordaTor.CMSArticle.DAL.Article().GetSimpleRow(siteID, id)["CreateDate"];
            // Hour, minute and second are joined as strings without padding. For example, ID 17
            // created at 9:05:07 ends in 3_957_17.shtml, and its page 2 ends in
            // 3_957_17pageno2.shtml. server is "" for web pages or "wap/" for the WAP copy.
            return _app + "site/" + siteID + "/" + server + d.Year + "/" + d.Month + "-" + d.Day + "/3_" + d.Hour + d.Minute + d.Second + "_" + id + (pageNo > 1 ? "pageno" + pageNo : "") + ".shtml";
        }

        [Fact]
        public void PublishArticle_WritesPagedFiles_UnPublishRemovesThem()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            // One page-break tag splits the content into exactly two pages.
            int id = NewArticle(siteID, channelID, "分页文章", "第一页内容{$lordator_page_break_tag}第二页内容");

            // A single publish call writes both the web and the WAP copies.
            Assert.True(CAction.PublishArticle(ref _message, _app, AppUrl, siteID, id), _message);
            Assert.Contains("第一页内容", File.ReadAllText(ArticleFile(siteID, id, "", 1)));
            Assert.Contains("第二页内容", File.ReadAllText(ArticleFile(siteID, id, "", 2)));
            // No third file exists because the content has only one break.
            Assert.False(File.Exists(ArticleFile(siteID, id, "", 3)));
            Assert.Contains("第二页内容", File.ReadAllText(ArticleFile(siteID, id, "wap/", 2)));

            // UnPublishArticle must delete every page file of both copies that was written above.
            Assert.True(CAction.UnPublishArticle(ref _message, _app, siteID, id), _message);
            Assert.False(File.Exists(ArticleFile(siteID, id, "", 1)));
            Assert.False(File.Exists(ArticleFile(siteID, id, "", 2)));
            Assert.False(File.Exists(ArticleFile(siteID, id, "wap/", 2)));
        }

        [Fact]
        public void PublishedArticle_PrevAndNextFollowTheChannelListOrder()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            int pinned = NewArticle(siteID, channelID, "置顶文章", "一");
            int second = NewArticle(siteID, channelID, "第二篇", "二");
            int third = NewArticle(siteID, channelID, "第三篇", "三");
            // Pins the first, oldest article to the top.
            Assert.True(AAction.SetArticleTopNumber(ref _message, siteID, pinned), _message);
            foreach (int id in new[] { pinned, second, third })
            {
                // Each article is published one at a time; the prev and next lookups are checked
                // against the channel order below.
                Assert.True(CAction.PublishArticle(ref _message, _app, AppUrl, siteID, id), _message);
            }
            // 频道列表：置顶在前，其余新的在前
            Assert.Equal(new[] { pinned, third, second }, AUtility.GetArticlePaging(siteID, channelID, false, false, true, true, "", 20, 1).Value.Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])));
            // Previous means the neighbour one place earlier in that list, and next the one after
            // it. Checked: second then third, third then pinned, pinned then third, third then
            // second.
            Assert.Equal(third, System.Convert.ToInt32(LordaTor.CMS.Data.GetPrevArticle(siteID, second)["ID"]));
            Assert.Equal(pinned, System.Convert.ToInt32(LordaTor.CMS.Data.GetPrevArticle(siteID, third)["ID"]));
            Assert.Equal(third, System.Convert.ToInt32(LordaTor.CMS.Data.GetNextArticle(siteID, pinned)["ID"]));
            Assert.Equal(second, System.Convert.ToInt32(LordaTor.CMS.Data.GetNextArticle(siteID, third)["ID"]));
        }

        [Fact]
        public void PublishSite_WritesIndexChannelAndArticlePages()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            int id = NewArticle(siteID, channelID, "站点文章", "内容");
            int emptyChannelID = NewChannel(siteID, "栏目", 1);
            // Unique key under which this publish run's progress text is read back.
            string sign = Guid.NewGuid().ToString("N");

            // Publish returns before the work is done, so the loop polls every 500 ms, up to 120
            // times, until the message ends with the dashed line.
            Assert.True(CAction.Publish(ref _message, _app, AppUrl, sign, 1, siteID, false, true, true, true), _message);
            string message = null;
            for (int i = 0; i < 120 && (message == null || !message.EndsWith("----------------")); i++)
            {
                System.Threading.Thread.Sleep(500);
                message = CUtility.GetPublishMessage(sign);
            }
            // If polling ran out, message may still be null or unfinished, and the assert prints
            // whatever was read.
            Assert.True(message != null && message.Contains("发布完毕"), message);
            // The site index lists the channel name, the channel page lists the article title, and
            // the article page holds its content.
            Assert.Contains("新闻", File.ReadAllText(_app + "site/" + siteID + "/index.shtml"));
            Assert.Contains("站点文章", File.ReadAllText(_app + "site/" + siteID + "/channel/" + channelID + "/index.shtml"));
            // Computed now, while the article row certainly exists, because ArticleFile reads
            // CreateDate from it and the channel is deleted below.
            string articleFile = ArticleFile(siteID, id, "", 1);
            Assert.Contains("内容", File.ReadAllText(articleFile));
            Assert.True(File.Exists(_app + "site/" + siteID + "/wap/index.shtml"));
            // 空频道按默认绑定的 channel.esp/wapchannel.esp 发布
            Assert.Contains("没有子频道", File.ReadAllText(_app + "site/" + siteID + "/channel/" + emptyChannelID + "/index.shtml"));
            Assert.Contains("没有子频道", File.ReadAllText(_app + "site/" + siteID + "/wap/channel/" + emptyChannelID + "/index.shtml"));

            // 关闭频道撤销它发布的频道页
            Assert.True(CAction.UpdateChannel(ref _message, _app, siteID, emptyChannelID, 0, "栏目", 1, "channel/" + emptyChannelID + "/", "", "", "", "", "", "", "", "", false, false, false), _message);
            // Only the web channel page is checked after closing the channel.
            Assert.False(File.Exists(_app + "site/" + siteID + "/channel/" + emptyChannelID + "/index.shtml"));

            // 删除频道先撤销它发布的频道页和文章页
            Assert.True(CAction.DeleteChannel(ref _message, _app, siteID, channelID), _message);
            Assert.False(File.Exists(_app + "site/" + siteID + "/channel/" + channelID + "/index.shtml"));
            // The article's static page goes together with its channel.
            Assert.False(File.Exists(articleFile));
        }

        [Fact]
        public void ActivePage_DispatchesToTheSiteOrChannelSearchTemplate()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            // 公开页只列出已发布的文章
            Assert.True(CAction.PublishArticle(ref _message, _app, AppUrl, siteID, new[] { NewArticle(siteID, channelID, "可搜索的标题", "内容"), NewArticle(siteID, channelID, "另一篇", "内容") }), _message);

            StringWriter page = new StringWriter();
            // The request file name selects the page class; siteid and keyword come from the query
            // string. The response writes into page.
            HttpContext.Current = new HttpContext(new HttpRequest("searcharticle.ashx", "http://127.0.0.1/cms/searcharticle.ashx", "siteid=" + siteID + "&keyword=可搜索"), new HttpResponse(page));
            new LordaTor.CMS.BLL.ActivePageHandler().ProcessRequest(HttpContext.Current);
            Assert.Contains("可搜索的标题", page.ToString());
            // "另一篇" does not contain the keyword, so it must be filtered out.
            Assert.DoesNotContain("另一篇", page.ToString());

            // 频道的搜索页(频道绑定 searchchannelarticle.esp)
            page = new StringWriter();
            // Same dispatch, but with a channel ID; the keyword now matches only the other
            // article.
            HttpContext.Current = new HttpContext(new HttpRequest("searchchannelarticle.ashx", "http://127.0.0.1/cms/searchchannelarticle.ashx", "siteid=" + siteID + "&channelid=" + channelID + "&keyword=另一"), new HttpResponse(page));
            new LordaTor.CMS.BLL.ActivePageHandler().ProcessRequest(HttpContext.Current);
            Assert.Contains("另一篇", page.ToString());
            Assert.DoesNotContain("可搜索的标题", page.ToString());
            // HttpContext.Current is static, so it is cleared to keep later code from seeing this
            // fake request.
            HttpContext.Current = null;
        }

        [Fact]
        public void SearchPage_JumpForm_OpensPageNOfTheSameSearch()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            // 201 published articles, enough for the multi-page search result that the pager
            // needs.
            int[] ids = Enumerable.Range(0, 201).Select(i => NewArticle(siteID, channelID, "跳页" + i, "内容")).ToArray();
            Assert.True(CAction.PublishArticle(ref _message, _app, AppUrl, siteID, ids), _message);

            // 页面类 searcharticle(经动态页分发)和模板开发环境编译的 searcharticle.esp，11 页
            StringWriter page = new StringWriter();
            HttpContext.Current = new HttpContext(new HttpRequest("searcharticle.ashx", "http://127.0.0.1/cms/searcharticle.ashx", "siteid=" + siteID + "&keyword=跳页"), new HttpResponse(page));
            new LordaTor.CMS.BLL.ActivePageHandler().ProcessRequest(HttpContext.Current);
            // Cleared right after rendering, before the template is compiled.
            HttpContext.Current = null;
            Type type = CompileAsTheIde("searcharticle");
            ConstructorInfo constructor = type.GetConstructors()[0];
            // Every constructor parameter gets AppUrl.
            object compiled = constructor.Invoke(constructor.GetParameters().Select(p => AppUrl).ToArray());
            // The type is only known at runtime, so the query-string fields are set through
            // reflection.
            type.GetField("QueryStringsiteid").SetValue(compiled, siteID.ToString());
            type.GetField("QueryStringkeyword").SetValue(compiled, "跳页");
            // The dispatched page and the IDE-compiled page must both pass the same jump-form
            // check.
            foreach (string html in new[] { page.ToString(), type.GetMethod("GenerateActivePage").Invoke(compiled, null).ToString() })
            {
                // 跳页填 5：表单的地址接上 onsubmit 加的文字和页码，是同一搜索第5页链接的地址
                Match form = Regex.Match(html, "action=\"([^\"]*)\" method=\"post\" onsubmit=\"[^\"]*\\.action\\+='([^']*)'\\+document\\.getElementById\\('pageno'\\)\\.pageno\\.value;\\}else\\{return false;\\}\"");
                Assert.True(form.Success, html);
                // action + appended text + "5" must equal the href of an existing page-5 link, so
                // typing 5 opens the same URL as clicking 5.
                Assert.Contains("<a href=\"" + form.Groups[1].Value + form.Groups[2].Value + "5\">5</a>", html);
            }
        }

        [Fact]
        public void ChannelPage_JumpForm_OpensPageNOfTheChannel_LiveAndPublished()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            int[] ids = Enumerable.Range(0, 201).Select(i => NewArticle(siteID, channelID, "跳页" + i, "内容")).ToArray();
            Assert.True(CAction.PublishArticle(ref _message, _app, AppUrl, siteID, ids), _message);

            // 动态频道页 articlechannel.ashx(页面类经动态页分发，和模板开发环境编译的 articlechannel.esp)：表单的地址接上 '&pageno=' 和页码
            StringWriter page = new StringWriter();
            // The dynamic channel page is reached by file name, with siteid and channelid in the
            // query.
            HttpContext.Current = new HttpContext(new HttpRequest("articlechannel.ashx", "http://127.0.0.1/cms/articlechannel.ashx", "siteid=" + siteID + "&channelid=" + channelID), new HttpResponse(page));
            new LordaTor.CMS.BLL.ActivePageHandler().ProcessRequest(HttpContext.Current);
            HttpContext.Current = null;
            Type type = CompileAsTheIde("articlechannel");
            ConstructorInfo constructor = type.GetConstructors()[0];
            object compiled = constructor.Invoke(constructor.GetParameters().Select(p => AppUrl).ToArray());
            type.GetField("QueryStringsiteid").SetValue(compiled, siteID.ToString());
            type.GetField("QueryStringchannelid").SetValue(compiled, channelID.ToString());
            foreach (string html in new[] { page.ToString(), type.GetMethod("GenerateActivePage").Invoke(compiled, null).ToString() })
            {
                Match form = Regex.Match(html, "action=\"([^\"]*)\" method=\"post\" onsubmit=\"[^\"]*\\.action\\+='([^']*)'\\+document\\.getElementById\\('pageno'\\)\\.pageno\\.value;\\}else\\{return false;\\}\"");
                Assert.True(form.Success, html);
                Assert.Contains("<a href=\"" + form.Groups[1].Value + form.Groups[2].Value + "5\">5</a>", html);
            }

            // 发布的频道页：表单的地址接上 'pageno'、页码和 '.shtml'，是第5页的文件
            LordaTor.CMSTemplate.Web.articlechannel published = new LordaTor.CMSTemplate.Web.articlechannel("../../", AppUrl);
            published.QueryStringsiteid = siteID.ToString();
            published.QueryStringchannelid = channelID.ToString();
            // Static generation starts from page 1.
            published.QueryStringpageno = "1";
            // The compiled class gets "../../" for its sitePath parameter and AppUrl for the rest,
            // matching the directly built page.
            compiled = constructor.Invoke(constructor.GetParameters().Select(p => p.Name == "sitePath" ? "../../" : AppUrl).ToArray());
            type.GetField("QueryStringsiteid").SetValue(compiled, siteID.ToString());
            type.GetField("QueryStringchannelid").SetValue(compiled, channelID.ToString());
            type.GetField("QueryStringpageno").SetValue(compiled, "1");
            string fileName;
            // Both pages render with "channel/ID/" as the base name and ".shtml" as the extension;
            // the returned file name is not used.
            foreach (string html in new[] { published.GenerateStaticPage(out fileName, "channel/" + channelID + "/", ".shtml").ToString(), type.GetMethod("GenerateStaticPage").Invoke(compiled, new object[] { null, "channel/" + channelID + "/", ".shtml" }).ToString() })
            {
                // In a static page, onsubmit appends 'pageno', then the number, then '.shtml' to
                // the action, so only group 1 is captured.
                Match form = Regex.Match(html, "action=\"([^\"]*)\" method=\"post\" onsubmit=\"[^\"]*\\.action\\+='pageno'\\+[^\"]*\\.action\\+='\\.shtml';\\}else\\{return false;\\}\"");
                Assert.True(form.Success, html);
                // The action followed by "pageno5.shtml" must match the href of the page-5 link.
                Assert.Contains("<a href=\"" + form.Groups[1].Value + "pageno5.shtml\">5</a>", html);
            }
        }

        [Fact]
        public void GenerateTemplateMapDll_CompilesTheDefaultTemplates()
        {
            // 默认模板(app_data/template/*.esp)、每个模板的 DLL(bin/LordaTor.CMSTemplate.Web.模板.dll)和转发到它们的 LordaTor.CMSTemplate.Web.dll
            string web = TestDb.Root + "../../017_LordaTorCMSWebadmin/web/";
            System.IO.Directory.CreateDirectory(_app + "app_data/template/");
            System.IO.Directory.CreateDirectory(_app + "bin/");
            foreach (string file in System.IO.Directory.GetFiles(web + "app_data/template/", "*.esp"))
            {
                File.Copy(file, _app + "app_data/template/" + Path.GetFileName(file));
            }
            // Takes the first folder named templates found anywhere under the template project's
            // bin; indexing [0] throws if there is none.
            string templates = System.IO.Directory.GetDirectories(TestDb.Root + "../../002_LordaTorCMSTemplateWeb/bin/", "templates", SearchOption.AllDirectories)[0];
            foreach (string file in System.IO.Directory.GetFiles(TestDb.Root, "*.dll").Concat(System.IO.Directory.GetFiles(templates, "*.dll")))
            {
                // Skips xunit files and any LordaTor.CMS.Template.* file, and takes
                // LordaTor.CMSTemplate.Web* files only from the templates folder. So the
                // LordaTor.CMS.Template.dll read below can only come from GenerateTemplateMapDll.
                if (!Path.GetFileName(file).StartsWith("LordaTor.CMS.Template.") && !Path.GetFileName(file).StartsWith("xunit") && (file.StartsWith(templates) || !Path.GetFileName(file).StartsWith("LordaTor.CMSTemplate.Web")))
                {
                    // Overwrite is on because both sources may hold a file with the same name.
                    File.Copy(file, _app + "bin/" + Path.GetFileName(file), true);
                }
            }

            Assert.True(CAction.GenerateTemplateMapDll(ref _message, _app, _app + "app_data/template/", _app + "bin/"), _message);
            // The DLL is loaded from bytes in the reflection-only context, so the file stays
            // unlocked and none of its code runs; it must contain the Site type.
            Type site = Assembly.ReflectionOnlyLoad(File.ReadAllBytes(_app + "bin/LordaTor.CMS.Template.dll")).GetType("LordaTor.CMS.Template.Site");
            Assert.NotNull(site);

            // 在模板开发环境里新建并编译一个模板，再重新生成模板映射
            File.Copy(_app + "app_data/template/index.esp", _app + "app_data/template/mypage.esp");
            LordaTor.EQMLCompiler.CodeCompiler compiler = new LordaTor.EQMLCompiler.CodeCompiler();
            compiler.CompileMode = LordaTor.EQMLCompiler.CompileMode.MultiDllInASingleClassLib;
            compiler.DllName = "LordaTor.CMSTemplate.Web";
            compiler.PhysicalTemplatePath = _app + "app_data/template/";
            compiler.PhysicalBinPath = _app + "bin/";
            // Compiles only mypage.esp in the same mode the IDE helper uses. The map must then
            // regenerate successfully with the extra template in place.
            Assert.True(((LordaTor.EQMLCompiler.CsToDllResult)compiler.CompileFile(false, "", "mypage.esp").CsToDll[0]).IsSucceed);
            Assert.True(CAction.GenerateTemplateMapDll(ref _message, _app, _app + "app_data/template/", _app + "bin/"), _message);
        }

        /// <summary>
        /// 模板开发环境的编译：模式3，每个模板一个 bin/LordaTor.CMSTemplate.Web.模板.dll；返回默认模板的页面类
        /// </summary>
        private Type CompileAsTheIde(string template)
        {
            System.IO.Directory.CreateDirectory(_app + "bin/");
            // Copies the test's DLLs into bin, leaving out xunit and any LordaTor.CMS.Template.*
            // file.
            foreach (string file in System.IO.Directory.GetFiles(TestDb.Root, "*.dll").Where(f => !Path.GetFileName(f).StartsWith("xunit") && !Path.GetFileName(f).StartsWith("LordaTor.CMS.Template.")))
            {
                File.Copy(file, _app + "bin/" + Path.GetFileName(file), true);
            }
            LordaTor.EQMLCompiler.CodeCompiler compiler = new LordaTor.EQMLCompiler.CodeCompiler();
            compiler.CompileMode = LordaTor.EQMLCompiler.CompileMode.MultiDllInASingleClassLib;
            compiler.DllName = "LordaTor.CMSTemplate.Web";
            // Compiles from the web admin project's template folder, not from _app, so it always
            // builds the default templates.
            compiler.PhysicalTemplatePath = TestDb.Root + "../../017_LordaTorCMSWebadmin/web/app_data/template/";
            compiler.PhysicalBinPath = _app + "bin/";
            LordaTor.EQMLCompiler.CsToDllResult dll = (LordaTor.EQMLCompiler.CsToDllResult)compiler.CompileFile(false, "", template + ".esp").CsToDll[0];
            Assert.True(dll.IsSucceed, dll.AllErrorMessage);
            // Loading from bytes leaves the DLL file unlocked. GetType with true throws if the
            // class is missing.
            return Assembly.Load(File.ReadAllBytes(_app + "bin/LordaTor.CMSTemplate.Web." + template + ".dll")).GetType("LordaTor.CMSTemplate.Web." + template, true);
        }

        [Fact]
        public void DefaultArticleTemplate_CompiledAsTheIdeDoes_PagesALongArticle()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            int id = NewArticle(siteID, channelID, "长文章", "第一页{$lordator_page_break_tag}第二页{$lordator_page_break_tag}第三页");

            // 发布文章第2页时模板映射给的参数
            Type type = CompileAsTheIde("article");
            ConstructorInfo constructor = type.GetConstructors()[0];
            // sitePath gets "../../" and every other parameter gets AppUrl.
            object page = constructor.Invoke(constructor.GetParameters().Select(p => p.Name == "sitePath" ? "../../" : AppUrl).ToArray());
            foreach (string[] field in new[] { new[] { "siteid", siteID.ToString() }, new[] { "channelid", channelID.ToString() }, new[] { "id", id.ToString() }, new[] { "pageno", "2" } })
            {
                // ?. skips any query field this page class does not declare.
                type.GetField("QueryString" + field[0])?.SetValue(page, field[1]);
            }
            // The array is kept so the out file name written by GenerateStaticPage can be read
            // back from arguments[0].
            object[] arguments = new object[] { null, "2026/1-1/3_1_" + id, ".shtml" };
            string html = type.GetMethod("GenerateStaticPage").Invoke(page, arguments).ToString();
            // Page 2 appends "pageno2" to the base name before the extension.
            Assert.Equal("2026/1-1/3_1_" + id + "pageno2.shtml", arguments[0]);
            Assert.Contains("第二页", html);
            Assert.DoesNotContain("第三页", html);
            // The pager links page 1 with no suffix, shows the current page 2 as plain text, and
            // links page 3 with pageno3.
            Assert.Contains("<a href=\"2026/1-1/3_1_" + id + ".shtml\">1</a>&nbsp;2&nbsp;<a href=\"2026/1-1/3_1_" + id + "pageno3.shtml\">3</a>", html);
            // Two page-break tags give three pages.
            Assert.Equal(3, ((LordaTor.StringPaging)type.GetField("_stringPaging1").GetValue(page)).PageCount);
        }

        [Fact]
        public void Permissions_GrantAndRevokeCascade()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            // Next(100000) gives 0 to 99999, so the ID falls in 200000 to 299999. It is not yet an
            // editor of this site, so the first grant fails with "不存在".
            int accountID = 200000 + new System.Random().Next(100000);
            Assert.False(CAction.AddPermissions(ref _message, siteID, channelID, accountID, (byte)Operations.EditInfo));
            Assert.Contains("不存在", _message);
            // Registers the account as an editor directly through the DAL, which lets the grants
            // below succeed.
            new LordaTor.CMS.DAL.Editor().Add(siteID, accountID);

            // 发布 ⇒ 查看 + 编辑
            Assert.True(CAction.AddPermissions(ref _message, siteID, channelID, accountID, (byte)Operations.PublishInfo), _message);
            Assert.True(CUtility.ExistsPermissions(siteID, channelID, accountID, (byte)Operations.ManageChannel));
            Assert.True(CUtility.ExistsPermissions(siteID, channelID, accountID, (byte)Operations.EditInfo));
            // For PublishInfo, the account's channel list holds exactly this one channel.
            Assert.Equal(new[] { channelID }, CUtility.GetPermissionsChannelIDs(accountID, siteID, (byte)Operations.PublishInfo));
            // 撤销编辑 ⇒ 撤销发布；撤销查看 ⇒ 全部撤销
            Assert.True(CAction.DeletePermissions(ref _message, siteID, channelID, accountID, (byte)Operations.EditInfo), _message);
            Assert.False(CUtility.ExistsPermissions(siteID, channelID, accountID, (byte)Operations.PublishInfo));
            // DeleteInfo is granted only to show that revoking ManageChannel removes it as well.
            Assert.True(CAction.AddPermissions(ref _message, siteID, channelID, accountID, (byte)Operations.DeleteInfo), _message);
            Assert.True(CAction.DeletePermissions(ref _message, siteID, channelID, accountID, (byte)Operations.ManageChannel), _message);
            Assert.False(CUtility.ExistsPermissions(siteID, channelID, accountID, (byte)Operations.DeleteInfo));
        }

        [Fact]
        public void Managers_AddOnTheAdminServer_NoTwiceNoSuperAdmin()
        {
            int siteID = NewSite();
            // AddManager gets _app as its root, and this minimal config with an adminserver
            // element is written there first.
            File.WriteAllText(_app + "application.config", "<configuration><adminserver accountkey=\"k\" accountvector=\"v\" /></configuration>");
            // A unique e-mail, so the account is new on every run.
            string email = "m" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            Assert.True(CAction.AddManager(ref _message, _app, siteID, "站长", email), _message);
            // The manager's account ID is looked up by e-mail on the admin server.
            int accountID = new LordaTor.AdminServer.DAL.Account().GetID(email);
            Assert.True(CUtility.ExistsManager(siteID, accountID));
            Assert.False(CAction.AddManager(ref _message, _app, siteID, "站长", email));
            Assert.Contains("不能重复添加", _message);
            // The editor uses a different e-mail, with an "e" prefix, and must show up among the
            // site's editor IDs.
            Assert.True(CAction.AddEditor(ref _message, _app, siteID, "编辑", "e" + email), _message);
            Assert.Contains(new LordaTor.AdminServer.DAL.Account().GetID("e" + email), CUtility.GetEditorAccountIDs(siteID));
        }

        [Fact]
        public void SplitFamilies_KeptMembers()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "链接", 2);
            // The single quote that the paging call below must still return.
            Assert.True(QAction.AddQuote(ref _message, siteID, channelID, "引用", null, true, false, false, "http://example.com/", "http://example.com/wap/", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), null, null, null, null, null, 1, "编辑"), _message);
            // Quote.10 的 CheckOrder：不认识的排序(含注入)换成默认排序，而不是抛出异常
            Assert.Equal(1, new LordaTor.CMSQuote.DAL.Quote().GetPaging(siteID, new[] { channelID }, false, true, true, "ID; drop table Site", 20, 1).Value.Rows.Count);
            // Article.28 的 _site/_server 已初始化：图片文章列表可用
            int articleChannel = NewChannel(siteID, "图片", 3);
            Assert.True(AAction.AddArticle(ref _message, _app, siteID, articleChannel, "图片文章", null, true, false, false, "内容", "", "", LordaTor.DateTime.GetNow(), LordaTor.DateTime.GetNow(), null, null, null, null, null, null, null, null, 1, "编辑"), _message);
            // The first row of the image article list must be the article just added.
            Assert.Equal("图片文章", new LordaTor.CMSArticle.DAL.Article().GetImagePaging(siteID, false, null, 20, 1).Value.Rows[0]["Title"]);
        }

        /// <summary>
        /// 预览页写到站点(或WAP)网页服务器上，message 返回它的网址
        /// </summary>
        private string Previewed(int siteID, string url)
        {
            // Preview URLs must lie under site/ID/ of AppUrl.
            Assert.StartsWith(AppUrl + "site/" + siteID + "/", url);
            // Maps the URL to its file by replacing AppUrl with _app.
            return File.ReadAllText(_app + url.Substring(AppUrl.Length));
        }

        [Fact]
        public void Preview_IndexChannelArticle_WebAndWap()
        {
            int siteID = NewSite();
            int channelID = NewChannel(siteID, "新闻", 3);
            int id = NewArticle(siteID, channelID, "预览文章", "预览内容");

            // Each preview returns its URL in _message, which is read at once before the next
            // preview overwrites it.
            Assert.True(CAction.PreviewIndex(ref _message, _app, AppUrl, siteID), _message);
            Assert.Contains("新闻", Previewed(siteID, _message));
            Assert.True(CAction.PreviewWapIndex(ref _message, _app, AppUrl, siteID), _message);
            Assert.Contains("新闻", Previewed(siteID, _message));
            Assert.True(CAction.PreviewChannel(ref _message, _app, AppUrl, siteID, channelID), _message);
            Assert.Contains("新闻", Previewed(siteID, _message));
            Assert.True(CAction.PreviewWapChannel(ref _message, _app, AppUrl, siteID, channelID), _message);
            Assert.Contains("新闻", Previewed(siteID, _message));
            Assert.True(CAction.PreviewArticle(ref _message, _app, AppUrl, siteID, id), _message);
            Assert.Contains("预览内容", Previewed(siteID, _message));
            Assert.True(CAction.PreviewWapArticle(ref _message, _app, AppUrl, siteID, id), _message);
            Assert.Contains("预览内容", Previewed(siteID, _message));
        }
    }
}
