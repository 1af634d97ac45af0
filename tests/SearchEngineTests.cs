/*
 * Integration tests that drive the search-engine and robot business layers against the live
 * databases opened by TestDb.Start. Infos are created through SAction.AddInfo with random keys in
 * their titles and links, so rows from other tests or earlier runs don't match, and are then read
 * back with SQL built by SqlString and FieldValue. Robot tests start a LocalSite on a free
 * loopback port and point an info source at it. They then run Collect, which starts a collection
 * and polls until it ends, and check which titles reached the Info table. The "db" collection runs
 * these tests one at a time alongside the other database tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LordaTor.DBUtility;
using Xunit;
using SAction = LordaTor.SearchEngine.BLL.Action;
using SUtility = LordaTor.SearchEngine.BLL.Utility;
using RAction = LordaTor.SearchEngineRobot.BLL.Action;
using RUtility = LordaTor.SearchEngineRobot.BLL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// 搜索引擎、采集机器人与导入：每个功能经 BLL/DAL 在 MariaDB 上运行一次（机器人只采集本机页面），
    /// 再加机器人的提取规则（分页占位符、字符集提示、有效天数、黑名单）
    /// </summary>
    [Collection("db")]
    public class SearchEngineTests
    {
        /// <summary>
        /// Receives the error text from the BLL calls through ref; asserts pass it as their failure
        /// message, so a failed call reports why it failed.
        /// </summary>
        private string _message;

        public SearchEngineTests()
        {
            // xUnit builds a new instance for each test, so culture and connection pool setup run
            // before every test in this class.
            TestDb.Start();
        }

        private static string NewKey()
        {
            // Ten hex characters from a new GUID, e.g. "3f2a9c01b7": short enough to embed in
            // titles, URLs and names while keeping them apart between tests.
            return Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static DataRow InfoRow(string where)
        {
            Connection connection = ConnectionPool.GetConnection("hailisearchengine");
            // Returns the first matching Info row by ID, or null when nothing matches; deletes,
            // blacklisting and filtering are checked through that null.
            return connection.SelectRow(SqlString.SelectRow(connection.Type, "Info", "ID,Title,TopNumber,CreateDate,IsPassed", where, "", "ID"));
        }

        private static DataRow InfoByLink(string linkUrl)
        {
            // The literal is built with FieldValue.String for the MySql connection type rather
            // than by pasting the raw link into the WHERE clause.
            return InfoRow("LinkUrl=" + FieldValue.String(ConnectionType.MySql, linkUrl));
        }

        private static DataRow InfoByTitle(string title)
        {
            return InfoRow("Title=" + FieldValue.String(ConnectionType.MySql, title));
        }

        private int AddInfo(string title, byte provinceID, short cityID)
        {
            // AddInfo only reports success, so each info gets a unique loopback link that is then
            // used to look up the new row and return its ID.
            string linkUrl = "http://127.0.0.1/info/" + NewKey() + ".html";
            Assert.True(SAction.AddInfo(ref _message, null, "测试", cityID, "内容" + title, LordaTor.DateTime.GetNow(), null, linkUrl, provinceID, title), _message);
            return (int)InfoByLink(linkUrl)["ID"];
        }

        private static bool Contains(DataPaging paging, string title)
        {
            // A null paging counts as no match, so a search with no hits gives false instead of
            // throwing.
            return paging != null && paging.Value.Rows.Cast<DataRow>().Any(r => r["Title"].ToString() == title);
        }

        private static void ReLoad()
        {
            // Reloads the Info cache, so searches see rows that were changed directly in the
            // database or through the DAL.
            new LordaTor.SearchEngine.DAL.Info().ReLoad();
        }

        [Fact]
        public void PublicSearchByKeywordProvinceAndCityWithPaging()
        {
            string keyword = NewKey();
            string guangzhou = "广州" + keyword, shenzhen = "深圳" + keyword;
            // Both titles contain the keyword, so one keyword search should return both; they
            // share province 3 but differ in city (3 and 4).
            AddInfo(guangzhou, 3, 3);
            AddInfo(shenzhen, 3, 4);
            // 未审核的信息不进搜索，也不让搜索与分页出错
            new LordaTor.SearchEngine.DAL.Info().UpdateIsPassed(AddInfo("待审" + keyword, 3, 3), false);
            ReLoad();
            Assert.False(Contains(SUtility.GetInfoPaging(keyword, 10, 1), "待审" + keyword));
            // Asking for page int.MaxValue by province must still return a paging object rather
            // than fail while an unpassed row is present.
            Assert.NotNull(SUtility.GetInfoPaging((byte)3, 10, int.MaxValue));

            Assert.True(Contains(SUtility.GetInfoPaging(keyword, 10, 1), guangzhou));
            Assert.True(Contains(SUtility.GetInfoPaging(keyword, 10, 1), shenzhen));
            // The cast picks the overload: byte filters by province, short by city. Shenzhen
            // (province 3, city 4) shows under province 3 but not under province 1 or city 3.
            Assert.True(Contains(SUtility.GetInfoPaging((byte)3, keyword, 10, 1), shenzhen));
            Assert.False(Contains(SUtility.GetInfoPaging((byte)1, keyword, 10, 1), shenzhen));
            Assert.True(Contains(SUtility.GetInfoPaging((short)3, keyword, 10, 1), guangzhou));
            Assert.False(Contains(SUtility.GetInfoPaging((short)3, keyword, 10, 1), shenzhen));
            // Page size 1, page 2: RowsCount is the total of two passed matches, since the pending
            // one is left out, while Value holds only the single row on that page.
            DataPaging second = SUtility.GetInfoPaging(keyword, 1, 2);
            Assert.Equal(2, second.RowsCount);
            Assert.Single(second.Value.Rows.Cast<DataRow>());
            Assert.Equal("广州", SUtility.GetCity(3)["Name"].ToString());
        }

        [Fact]
        public void AdminEditsPinsDeletesAndBlacklistsInfo()
        {
            string title = "信息" + NewKey();
            int id = AddInfo(title, 1, 1);
            // 缓存里只有已审核的信息时，内容重复的信息同样不能添加
            Connection db = ConnectionPool.GetConnection("hailisearchengine");
            // Marks every pending Info row as passed, so that after the reload the cache holds
            // only passed infos; the next call checks that duplicate content is still refused in
            // that state.
            db.Update(SqlString.Update(db.Type, "Info", new[] { "IsPassed" }, new[] { FieldValue.Bool(db.Type, true) }, "IsPassed=" + FieldValue.Bool(db.Type, false)));
            ReLoad();
            Assert.False(SAction.AddInfo(ref _message, null, "测试", 1, "内容" + title, LordaTor.DateTime.GetNow(), null, "http://127.0.0.1/info/" + NewKey() + ".html", 1, title));
            // A link containing angle brackets, with author and content null, is refused.
            Assert.False(SAction.AddInfo(ref _message, null, null, 1, null, LordaTor.DateTime.GetNow(), null, "含<非法>字符", 1, title));
            // 简介可不填；同一标题无简介的信息不能再添加
            string bare = "无简介" + NewKey();
            Assert.True(SAction.AddInfo(ref _message, null, "测试", 1, null, LordaTor.DateTime.GetNow(), null, "http://127.0.0.1/info/" + NewKey() + ".html", 1, bare), _message);
            Assert.False(SAction.AddInfo(ref _message, null, "测试", 1, null, LordaTor.DateTime.GetNow(), null, "http://127.0.0.1/info/" + NewKey() + ".html", 1, bare));

            string newTitle = "修改" + NewKey();
            // UpdateInfo replaces title and link but keeps the row's ID, which is confirmed by
            // finding the row again under its new title.
            Assert.True(SAction.UpdateInfo(ref _message, id, null, "测试", 1, "新内容", LordaTor.DateTime.GetNow(), null, "http://127.0.0.1/info/" + NewKey() + ".html", 1, newTitle), _message);
            Assert.Equal(id, (int)InfoByTitle(newTitle)["ID"]);
            // 添加时可用的本地路径，修改时同样可用
            Assert.True(SAction.UpdateInfo(ref _message, id, null, "测试", 1, "新内容", LordaTor.DateTime.GetNow(), null, "info/" + NewKey() + ".html", 1, newTitle), _message);

            // Pinning sets TopNumber to at most 2000000000, and cancelling restores int.MaxValue,
            // so unpinned rows carry the largest value.
            Assert.True(SAction.SetInfoTopNumber(ref _message, id), _message);
            Assert.True((int)InfoByTitle(newTitle)["TopNumber"] <= 2000000000);
            Assert.True(SAction.CancelInfoTopNumber(ref _message, id), _message);
            Assert.Equal(int.MaxValue, (int)InfoByTitle(newTitle)["TopNumber"]);

            // 信息审核：审核通过
            new LordaTor.SearchEngine.DAL.Info().UpdateIsPassed(id, false);
            Assert.True(SAction.PassInfo(ref _message, id), _message);
            Assert.True(LordaTor.Convert.ToBool(InfoByTitle(newTitle)["IsPassed"]));

            Assert.True(SAction.DeleteInfo(ref _message, id), _message);
            Assert.Null(InfoByTitle(newTitle));

            int listed = AddInfo("黑名单" + NewKey(), 1, 1);
            Connection connection = ConnectionPool.GetConnection("hailisearchengine");
            // The link is read before blacklisting because ToBlackList removes the Info row;
            // afterwards the link must exist in BlackList while no Info row has it.
            string linkUrl = connection.SelectString(SqlString.SelectValue(connection.Type, "Info", "LinkUrl", "ID=" + listed, "", "ID"));
            Assert.True(SAction.ToBlackList(ref _message, listed), _message);
            Assert.True(new LordaTor.SearchEngine.DAL.BlackList().Exist(linkUrl));
            Assert.Null(InfoByLink(linkUrl));
        }

        /// <summary>
        /// 本机 HTTP 服务：路径 → 页面字节
        /// </summary>
        private sealed class LocalSite : IDisposable
        {
            public readonly string Url;
            /// <summary>
            /// Keys are request paths such as "/abc/list1.html". Tests fill this before collection
            /// starts, and the server thread only reads it.
            /// </summary>
            public readonly Dictionary<string, byte[]> Pages = new Dictionary<string, byte[]>();
            private readonly HttpListener _listener = new HttpListener();
            private readonly Thread _server;

            public LocalSite()
            {
                // Binding port 0 lets the OS choose a free port; the port is read and the probe
                // released, so HttpListener can register a prefix with that exact port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // A background thread, so a server that is still blocked does not keep the test
                // process alive.
                _server = new Thread(Serve) { IsBackground = true };
                _server.Start();
            }

            private void Serve()
            {
                // GetContext blocks until a request arrives; once the listener is stopped the loop
                // condition turns false and the thread ends.
                while (_listener.IsListening)
                {
                    // Any exception, including the one from GetContext when the listener stops, is
                    // swallowed so the loop can re-check IsListening.
                    try
                    {
                        HttpListenerContext context = _listener.GetContext();
                        byte[] body;
                        // The lookup uses AbsolutePath, so query suffixes on a source link (such
                        // as "?gb2312") don't change which page is served; unknown paths get an
                        // empty 404 response.
                        if (!Pages.TryGetValue(context.Request.Url.AbsolutePath, out body))
                        {
                            context.Response.StatusCode = 404;
                            body = new byte[0];
                        }
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch
                    {
                    }
                }
            }

            public void Dispose()
            {
                // Mono 的 Close 不清 IsListening：先 Stop，服务线程才会退出，不留到进程结束时被中止
                _listener.Stop();
                _listener.Close();
                // Waits for the serving thread to leave its loop, so one test's server is gone
                // before the next test starts its own.
                _server.Join();
            }
        }

        private static void Collect()
        {
            string message = null;
            // The two zero arguments are passed as the robot API takes them; the loop then waits
            // on IsCollecting for up to 600 checks of 100 ms, about 60 seconds, and the final
            // assert fails the test if collection is still running.
            Assert.True(RAction.CollectInfos(ref message, 0, 0), message);
            for (int i = 0; i < 600 && RUtility.IsCollecting; i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(RUtility.IsCollecting);
        }

        private static int SourceID(string linkUrl)
        {
            Connection connection = ConnectionPool.GetConnection("hailisearchenginerobot");
            // Finds an info source in the robot database by its stored link; the source tests use
            // it to get the ID for updates and deletes.
            return connection.SelectInt(SqlString.SelectValue(connection.Type, "InfoSource", "ID", "LinkUrl=" + FieldValue.String(connection.Type, linkUrl), "", "ID"));
        }

        [Fact]
        public void InfoSourcesRobotImportAndFilter()
        {
            string key = NewKey();
            using (LocalSite site = new LocalSite())
            {
                string dir = "/" + key + "/";
                // The list page links to d1.html and ends with "pages:1", the text the page-count
                // pattern reads; the detail page carries the title in h1 and the content in div.c.
                site.Pages[dir + "list1.html"] = Encoding.UTF8.GetBytes("<html><head></head><body><a href=\"d1.html\">x</a> pages:1</body></html>");
                site.Pages[dir + "d1.html"] = Encoding.UTF8.GetBytes("<html><head></head><body><h1>采集" + key + "</h1><div class=\"c\">正文</div></body></html>");
                // The {$no1} placeholder stands for the list page number, so page 1 resolves to
                // list1.html.
                string linkUrl = "http://127.0.0.1/" + key + "/list{$no1}.html";
                // The regular expressions match the page layout above: a lookbehind for the div.c
                // text, detail links like d1.html, the number after "pages:", and the h1 text.
                Assert.True(RAction.AddInfoSource(ref _message, "来源" + key.Substring(0, 6), 0, "(?<=<div class=\"c\">)[^<]+", "", "", true, linkUrl, "d\\d+\\.html", 0, 1, "(?<=pages:)\\d+", 0, 5000, "(?<=<h1>)[^<]+", 0), _message);
                // Refused because the source name is empty.
                Assert.False(RAction.AddInfoSource(ref _message, "", 0, "c", "", "", true, linkUrl, "l", 0, 1, "p", 0, 5000, "t", 0));
                int sourceID = SourceID(linkUrl);
                Assert.True(RAction.UpdateInfoSource(ref _message, sourceID, "源" + key.Substring(0, 6), 0, "(?<=<div class=\"c\">)[^<]+", "", "", true, linkUrl, "d\\d+\\.html", 0, 1, "(?<=pages:)\\d+", 0, 5000, "(?<=<h1>)[^<]+", 0), _message);
                // 校验不收带端口的地址：本机测试站点的地址经 DAL 写入
                new LordaTor.SearchEngineRobot.DAL.InfoSource().Update(sourceID, site.Url + key + "/list{$no1}.html");

                Collect();
                // The collected info is stored under the detail link resolved against the site's
                // own address and port.
                Assert.NotNull(InfoByLink(site.Url + key + "/d1.html"));
                Assert.Contains("采集数据完毕", RUtility.Message.ToString());

                // Collected infos are deleted by source name; UpdateInfoSource renamed the source
                // to "源…", so that name is used here.
                Assert.True(SAction.DeleteInfo(ref _message, "源" + key.Substring(0, 6)), _message);
                Assert.Null(InfoByLink(site.Url + key + "/d1.html"));
                Assert.True(RAction.DeleteInfoSource(ref _message, sourceID), _message);
                Connection robot = ConnectionPool.GetConnection("hailisearchenginerobot");
                Assert.Null(robot.SelectObject(SqlString.SelectValue(robot.Type, "InfoSource", "ID", "ID=" + sourceID, "", "ID")));
            }

            string root = TestDb.NewFolder();
            string staging = TestDb.NewFolder();
            System.IO.Directory.CreateDirectory(staging + "database");
            System.IO.File.WriteAllText(staging + "database/searchengineimport.mdb", "");
            System.IO.Directory.CreateDirectory(root + "database");
            // ImportInfo reads the archive from root/database; it is built from a staging folder
            // that holds an empty searchengineimport.mdb.
            LordaTor.Zip.Command.A(root + "database/searchengineimport1.zip", new[] { staging + "database" }, new[] { true });
            Connection import = ConnectionPool.GetConnection("hailisearchengineimport");
            string importLink = "http://127.0.0.1/import/" + key + ".html";
            import.Insert(SqlString.Insert(import.Type, "Info", new[] { "Author", "CityID", "Content", "CreateDate", "ImageUrl", "LinkUrl", "ProvinceID", "Title" },
                new[] { FieldValue.String(import.Type, "导入"), "1", FieldValue.String(import.Type, "内容"), FieldValue.DateTime(import.Type, LordaTor.DateTime.GetNow()), "null", FieldValue.String(import.Type, importLink), "1", FieldValue.String(import.Type, "导入发票" + key) }));
            Assert.True(SAction.ImportInfo(ref _message, root), _message);
            Assert.NotNull(InfoByLink(importLink));
            // After a successful import the archive is expected to be gone from the database
            // folder.
            Assert.False(System.IO.File.Exists(root + "database/searchengineimport1.zip"));

            // FilterInfo is expected to remove the freshly imported row.
            Assert.True(SAction.FilterInfo(ref _message), _message);
            Assert.Null(InfoByLink(importLink));
        }

        [Fact]
        public void RobotRulesPagesCharsetValidityAndBlacklist()
        {
            string key = NewKey();
            // Paired with the last InfoSource argument, 7: d4 carries a date 30 days old and is
            // expected to be skipped, while today's dated pages are kept.
            string old = System.DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            using (LocalSite site = new LocalSite())
            {
                Encoding gb2312 = Encoding.GetEncoding("GB2312");
                string dir = "/" + key + "/";
                // list1 declares "pages:2", so the robot also fetches list2; together the two list
                // pages link to d1–d4.
                site.Pages[dir + "list1.html"] = gb2312.GetBytes("<html><head></head><body><a href=\"d1.html\"></a><a href=\"d2.html\"></a> pages:2</body></html>");
                site.Pages[dir + "list2.html"] = gb2312.GetBytes("<html><head></head><body><a href=\"d3.html\"></a><a href=\"d4.html\"></a></body></html>");
                string[] dates = { today, today, today, old };
                for (int i = 1; i <= 4; i++)
                {
                    site.Pages[dir + "d" + i + ".html"] = gb2312.GetBytes("<html><head></head><body><h1>中文" + i + key + "</h1><div class=\"c\">正文</div><span>" + dates[i - 1] + "</span></body></html>");
                }
                // d2 is blacklisted before collection and must not appear among the collected
                // infos.
                new LordaTor.SearchEngine.DAL.BlackList().Add(site.Url + key + "/d2.html");
                // The "?gb2312" suffix is a charset hint for the robot; LocalSite ignores query
                // strings when serving.
                string linkUrl = site.Url + key + "/list{$no1}.html?gb2312";
                // Added directly through the DAL because BLL validation does not accept addresses
                // with a port.
                new LordaTor.SearchEngineRobot.DAL.InfoSource().Add("规则" + key.Substring(0, 6), 0, "(?<=<div class=\"c\">)[^<]+", "\\d{4}-\\d{2}-\\d{2}", "", true, linkUrl, "d\\d+\\.html", 0, 10, "(?<=pages:)\\d+", 0, 5000, "(?<=<h1>)[^<]+", 7);

                Collect();
                RAction.DeleteInfoSource(ref _message, SourceID(linkUrl));
            }
            // Expected outcome: d1 and d3 kept, d2 dropped by the blacklist, d4 dropped as too
            // old.
            Assert.NotNull(InfoByTitle("中文1" + key));
            Assert.Null(InfoByTitle("中文2" + key));
            Assert.NotNull(InfoByTitle("中文3" + key));
            Assert.Null(InfoByTitle("中文4" + key));
        }

        [Fact]
        public void RobotTakesTitlesFromEachListPage()
        {
            string key = NewKey();
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            using (LocalSite site = new LocalSite())
            {
                string dir = "/" + key + "/";
                // No detail pages are served, so title, content and date can only come from the
                // list pages themselves.
                site.Pages[dir + "list1.html"] = Encoding.UTF8.GetBytes("<html><head></head><body><a href=\"d1.html\">甲" + key + "</a><b>正文</b><i>" + today + "</i> pages:2</body></html>");
                site.Pages[dir + "list2.html"] = Encoding.UTF8.GetBytes("<html><head></head><body><a href=\"d2.html\">乙" + key + "</a><b>正文</b><i>" + today + "</i></body></html>");
                string linkUrl = site.Url + key + "/list{$no1}.html";
                // The title pattern takes the anchor text after .html">, which is the link text on
                // each list page.
                new LordaTor.SearchEngineRobot.DAL.InfoSource().Add("列表" + key.Substring(0, 6), 0, "(?<=<b>)[^<]+", "(?<=<i>)[^<]+", "", true, linkUrl, "d\\d+\\.html", 0, 10, "(?<=pages:)\\d+", 0, 5000, "(?<=\\.html\">)[^<]+", 7);

                Collect();
                RAction.DeleteInfoSource(ref _message, SourceID(linkUrl));
            }
            Assert.NotNull(InfoByTitle("甲" + key));
            Assert.NotNull(InfoByTitle("乙" + key));
        }

        [Fact]
        public void RobotKeepsSecureLinks()
        {
            string key = NewKey();
            // The https link points at a host that is never served; the test only checks that the
            // stored link keeps the https scheme.
            string secureLink = "https://127.0.0.1/" + key + "/d1.html";
            using (LocalSite site = new LocalSite())
            {
                site.Pages["/" + key + "/list1.html"] = Encoding.UTF8.GetBytes("<html><head></head><body><a href=\"" + secureLink + "\">丙" + key + "</a><b>正文</b> pages:1</body></html>");
                string linkUrl = site.Url + key + "/list{$no1}.html";
                // The link pattern matches whole https URLs, so the absolute link is taken as it
                // appears in the page.
                new LordaTor.SearchEngineRobot.DAL.InfoSource().Add("安全" + key.Substring(0, 6), 0, "(?<=<b>)[^<]+", "", "", true, linkUrl, "https://[^\"]+", 0, 10, "(?<=pages:)\\d+", 0, 5000, "(?<=\\.html\">)[^<]+", 7);

                Collect();
                RAction.DeleteInfoSource(ref _message, SourceID(linkUrl));
            }
            Assert.NotNull(InfoByLink(secureLink));
        }

        [Fact]
        public void SettingsWithLogoAndFileManager()
        {
            string root = TestDb.NewFolder();
            MemoryStream logo = new MemoryStream();
            // A 400×120 image saved as PNG in memory serves as the uploaded logo.
            using (Bitmap bitmap = new Bitmap(400, 120))
            {
                bitmap.Save(logo, ImageFormat.Png);
            }
            // Rewinds the stream so UpdateSetting reads the image from the start instead of from
            // the end left by Save.
            logo.Position = 0;
            string hot = "热门" + NewKey();
            // Hot keywords are separated by CRLF; the first one is expected among the keywords
            // returned by GetHotKeywords(1).
            Assert.True(SAction.UpdateSetting(ref _message, root, "关于", "", "版权", "描述", "", hot + "\r\n其他", "ICP", true, "关键字", logo, "菜单", "搜索", "标题", ""), _message);
            Assert.True(System.IO.File.Exists(root + "images/logo.gif"));
            Assert.Equal("版权", SUtility.GetSetting()["Copyright"].ToString());
            Assert.Contains(hot, new LordaTor.SearchEngine.DAL.Setting().GetHotKeywords(1));
            // A whitespace-only value in that position is refused with the empty-site-name
            // message.
            Assert.False(SAction.UpdateSetting(ref _message, root, null, null, null, null, "", "", null, true, null, null, null, " ", "标题", null));
            Assert.Equal("站点名称不能为空", _message);

            string upload = root + "upload/";
            Assert.True(SAction.AddDirectory(ref _message, upload, "docs"), _message);
            Assert.True(System.IO.Directory.Exists(upload + "docs"));
            // Creating "icon" under upload is expected to fail.
            Assert.False(SAction.AddDirectory(ref _message, upload, "icon"));
            Assert.True(SAction.UploadFile(ref _message, upload, "a.txt", true, false, new MemoryStream(Encoding.UTF8.GetBytes("text"))), _message);
            Assert.Equal("text", System.IO.File.ReadAllText(upload + "a.txt"));
            // The list mixes a file name and a directory ending in "/", and both are deleted in
            // one call.
            Assert.True(SAction.DeleteFile(ref _message, upload, new[] { "a.txt", "docs/" }), _message);
            Assert.False(System.IO.File.Exists(upload + "a.txt"));
            Assert.False(System.IO.Directory.Exists(upload + "docs"));
        }

        [Fact]
        public void ClosedSiteKeepsItsReason()
        {
            string root = TestDb.NewFolder();
            try
            {
                Assert.True(SAction.UpdateSetting(ref _message, root, "", "系统维护中", "", "", "", "", "", false, "", null, "", "搜索", "搜索", ""), _message);
                DataRow setting = SUtility.GetSetting();
                Assert.False(Convert.ToBool(setting["IsOpened"]));
                Assert.Equal("系统维护中", setting["CloseReason"].ToString());
            }
            finally
            {
                // Reopens the site in finally, so tests that read the settings afterwards don't
                // see it closed.
                SAction.UpdateSetting(ref _message, root, "", "", "", "", "", "", "", true, "", null, "", "搜索", "搜索", "");
            }
        }
    }
}
