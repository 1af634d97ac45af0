/*
 * Exercises the BSDevelop platform's BLL actions end to end, against a throwaway template tree and
 * the local easydemo database. The class fixture swaps the shared connection pool for one built
 * only from easydemo, and puts the shared pool back through TestDb.Start once the class is done.
 * Each test instance gets its own root folder holding BSDevelop/develop.config and a bin folder
 * with copies of the referenced assemblies. The tests then call the static Action methods for file
 * management, control saving, code generation, preview, compilation, publishing, settings and
 * connection checks, asserting on files on disk and on the returned messages.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using LordaTor.DBUtility;
using Xunit;
using BSAction = LordaTor.BSDevelop.BLL.Action;
using BSUtility = LordaTor.BSDevelop.BLL.Utility;
using DALUtility = LordaTor.BSDevelop.DAL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// BSDevelop 开发平台：每个功能经 BLL 在临时模板树上运行一次
    /// </summary>
    [Collection("db")]
    public class BSDevelopTests : IClassFixture<BSDevelopTests.BSDevelopPool>
    {
        /// <summary>
        /// Written into both config files below; the connection tests build failing variants of it
        /// by replacing the password or the port.
        /// </summary>
        public const string EasyDemo = "Server=127.0.0.1;Port=3316;Database=easydemo;Uid=lordator;Pwd=lordator;CharSet=utf8mb4;SslMode=Disabled";

        /// <summary>
        /// 开发平台的连接池只有 develop.config 的连接(编译要求全部能打开)，测试完恢复共用连接池
        /// </summary>
        public class BSDevelopPool : IDisposable
        {
            /// <summary>
            /// Used with plain string concatenation (_root + "application.config"), so the folder
            /// from TestDb.NewFolder is expected to end with a separator.
            /// </summary>
            private readonly string _root = TestDb.NewFolder();

            public BSDevelopPool()
            {
                // This application.config lists only easydemo, so the pool started from it holds
                // none of the shared test connections.
                System.IO.File.WriteAllText(_root + "application.config", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><configuration><connection name=\"easydemo\" maxpoolsize=\"10\" type=\"mysql\" string=\"" + EasyDemo + "\"/></configuration>");
                Start();
            }

            /// <summary>
            /// Stops whatever pool is running before starting one from this fixture's folder and
            /// config. Tests that run Publish call this again afterwards to bring the pool back.
            /// </summary>
            public void Start()
            {
                ConnectionPool.StopService();
                ConnectionPool.StartService(_root, _root + "application.config");
            }

            /// <summary>
            /// The order matters: this fixture's pool is stopped first, then TestDb.Start brings
            /// back the shared pool that the other test classes use.
            /// </summary>
            public void Dispose()
            {
                ConnectionPool.StopService();
                TestDb.Start();
            }
        }

        private readonly BSDevelopPool _pool;

        private readonly string _root;
        private readonly string _bsdevelop;
        private readonly string _bin;

        /// <summary>
        /// 临时应用程序(即模板根目录)：BSDevelop/develop.config，bin 中放入生成代码引用的程序集
        /// </summary>
        public BSDevelopTests(BSDevelopPool pool)
        {
            // xUnit builds a new instance for every test, so each test gets a fresh root folder.
            // The fixture is kept so publishing tests can restart its pool.
            _pool = pool;
            // Pins the thread culture before any BLL call, so culture-sensitive text produced
            // during a test does not depend on the machine's settings.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            _root = TestDb.NewFolder();
            // The template root is _root itself. BSDevelop/ and bin/ sit under it, so the tests
            // can check where generated sources, reports and DLLs end up.
            _bsdevelop = _root + "BSDevelop/";
            _bin = _root + "bin/";
            System.IO.Directory.CreateDirectory(_bsdevelop);
            System.IO.Directory.CreateDirectory(_bin);
            // Compile mode 1 with dllname myproject is what later assertions rely on:
            // bin/myproject.dll and the namespace myproject.news.
            System.IO.File.WriteAllText(_bsdevelop + "develop.config", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><configuration><connection name=\"easydemo\" maxpoolsize=\"10\" type=\"mysql\" string=\"" + EasyDemo + "\"/><compile mode=\"1\"/><dllname value=\"myproject\"/><password value=\"\"/><currentpath value=\"\"/></configuration>");
            // Only the five listed assemblies are copied out of the test output folder; generated
            // and compiled page code references them from bin.
            foreach (string file in System.IO.Directory.GetFiles(TestDb.Root, "*.dll"))
            {
                string name = Path.GetFileName(file);
                if (name == "LordaTor.dll" || name == "LordaTor.DBUtility.dll" || name == "LordaTor.IOUtility.dll" || name == "LordaTor.WebUtility.dll" || name == "MySql.Data.dll")
                {
                    System.IO.File.Copy(file, _bin + name);
                }
            }
            // Clears the cached config so the develop.config just written here is read, not one
            // cached from an earlier test's folder.
            LordaTor.IOUtility.ConfigFile.ClearCache();
        }

        /// <summary>
        /// Takes a path relative to _root, creates any missing parent folders, and writes the
        /// content as UTF-8.
        /// </summary>
        private void Write(string path, string content)
        {
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(_root + path));
            System.IO.File.WriteAllText(_root + path, content, Encoding.UTF8);
        }

        /// <summary>
        /// Page body that selects the top 3 News rows ordered by ID and renders each Title in a
        /// paragraph. Code generation, compile, preview and publish tests all use it.
        /// </summary>
        private const string NewsPage = "<eqml:selecttop from=\"News\" order=\"ID\" top=\"3\"><eqml:rows><eqml:row><p>{$row.Title}</p></eqml:row></eqml:rows></eqml:selecttop>";

        [Fact]
        public void FileManagerAddsRenamesCopiesZipsAndDeletes()
        {
            string message = "";
            string letters = "";
            Assert.True(BSAction.AddDirectory(ref message, _root, "news"));
            // A second AddDirectory with the same name is expected to fail.
            Assert.False(BSAction.AddDirectory(ref message, _root, "news"));
            Assert.True(BSAction.AddFile(ref message, _root + "news/", "list.esp"));
            Assert.True(BSAction.Upload(ref message, _root + "news/", "a.txt", new MemoryStream(Encoding.UTF8.GetBytes("abc"))));
            //页面改名时生成的 .ashx/.cs 随之改名
            Write("news/list.ashx", "x");
            Write("news/list.cs", "x");
            // letters receives the new base name without its extension, so renaming list.esp to
            // index.esp yields "index".
            Assert.True(BSAction.Rename(ref message, ref letters, _root + "news/", "list.esp", "index.esp"));
            Assert.Equal("index", letters);
            Assert.True(System.IO.File.Exists(_root + "news/index.ashx") && System.IO.File.Exists(_root + "news/index.cs") && !System.IO.File.Exists(_root + "news/list.cs"));
            //复制不带生成的 .ashx/.cs，剪切移走
            Assert.True(BSAction.AddDirectory(ref message, _root, "copy"));
            // Sources are given with '\' separators, as the page sends them. In copy mode (false)
            // the generated index.cs is expected to be left behind.
            Assert.True(BSAction.Paste(ref message, _root + "copy/", false, new string[] { _root + "news\\index.esp", _root + "news\\index.cs" }));
            Assert.True(System.IO.File.Exists(_root + "copy/index.esp") && !System.IO.File.Exists(_root + "copy/index.cs"));
            // true means cut: afterwards the source file must be gone from news/.
            Assert.True(BSAction.Paste(ref message, _root + "copy/", true, new string[] { _root + "news\\a.txt" }));
            Assert.True(System.IO.File.Exists(_root + "copy/a.txt") && !System.IO.File.Exists(_root + "news/a.txt"));
            //压缩再解压到另一个目录（空目录也还原）
            Assert.True(BSAction.AddDirectory(ref message, _root + "copy/", "empty"));
            // Zip takes paths relative to _root; a trailing slash marks a directory.
            Assert.True(BSAction.Zip(ref message, _root, new string[] { "copy/" }, "copy.zip"), message);
            Assert.True(BSAction.AddDirectory(ref message, _root, "unzip"));
            // UnZip extracts inside the folder it is given, so the archive is moved into unzip/
            // first and the results are expected under unzip/copy/.
            System.IO.File.Move(_root + "copy.zip", _root + "unzip/copy.zip");
            Assert.True(BSAction.UnZip(ref message, _root + "unzip/", "copy.zip"), message);
            Assert.True(System.IO.File.Exists(_root + "unzip/copy/a.txt") && System.IO.Directory.Exists(_root + "unzip/copy/empty"));
            // Deletes both folders in one call, with paths relative to _root.
            Assert.True(BSAction.Delete(ref message, _root, new string[] { "copy/", "unzip/" }));
            Assert.False(System.IO.Directory.Exists(_root + "copy"));
        }

        [Fact]
        public void FileManagerPastesFromTheTemplateRoot()
        {
            //模板根目录的物理路径是 MapPath 的结果 (Mono 下以 '/' 分隔)，进入的子目录才以 '\' 相接
            string message = "";
            // A file at the root and a nested folder tree, so both a single file and a recursive
            // folder paste come from the root.
            Write("root.esp", "x");
            Write("rootdir/a.esp", "x");
            //目录中的子目录: Mono 列出的文件以 '/' 相接
            Write("rootdir/sub/b.esp", "x");
            Assert.True(BSAction.AddDirectory(ref message, _root, "copy"));
            // Destination and folder source end in '\' while _root uses '/', the mixed form the
            // page produces. The nested sub/b.esp must be copied too.
            Assert.True(BSAction.Paste(ref message, _root + "copy\\", false, new string[] { _root + "root.esp", _root + "rootdir\\" }), message);
            Assert.True(System.IO.File.Exists(_root + "copy/root.esp") && System.IO.File.Exists(_root + "copy/rootdir/a.esp"));
            Assert.True(System.IO.File.Exists(_root + "copy/rootdir/sub/b.esp"));
        }

        [Fact]
        public void FileManagerRefusesPathsOutsideTheFolder()
        {
            string message = "";
            // A name that climbs out with "../" must be refused.
            Assert.False(BSAction.AddFile(ref message, _root + "BSDevelop/", "../../x.esp"));
            //页面传来的目录以 \ 结尾
            Assert.True(BSAction.AddFile(ref message, _root + "BSDevelop\\", "x.esp"), message);
            // The same climb written with '\' separators is refused as well.
            Assert.False(BSAction.AddFile(ref message, _root + "BSDevelop\\", "..\\..\\y.esp"));
            Assert.False(BSAction.Delete(ref message, _root + "BSDevelop/", new string[] { "../bin/" }));
            // The refused Delete must have left bin in place.
            Assert.True(System.IO.Directory.Exists(_bin));
        }

        [Fact]
        public void SaveControlWritesTypedAttributesThatReadBack()
        {
            string message = "";
            // The arrays run in parallel, one entry per attribute: names, types, titles, required
            // flags, default values. The last argument is the control body.
            Assert.True(BSAction.Save(ref message, _root, "box.esc", new string[] { "title", "count" }, new string[] { "string", "int" }, new string[] { "标题", "条数" }, new string[] { "true", "false" }, new string[] { "无", "5" }, "<b>{$esc.title}</b>"));
            string[] isRequired = null, type = null, name = null, defaultValue = null, title = null;
            // Reads the attributes back from the saved file.
            Assert.True(BSAction.GetControlAttributes(ref message, ref isRequired, ref type, ref name, ref defaultValue, ref title, _root + "box.esc"));
            Assert.Equal(new string[] { "title", "count" }, name);
            Assert.Equal(new string[] { "string", "int" }, type);
            // Only the second default is checked; the typed int attribute must read back as "5".
            Assert.Equal(new string[] { "5" }, new string[] { defaultValue[1] });
            // Parses the raw file text directly: the body comes back apart from the attribute
            // definitions, and the required flags come back as strings.
            string body = BSUtility.GetControlData(out isRequired, out type, out name, out defaultValue, out title, System.IO.File.ReadAllText(_root + "box.esc"));
            Assert.Equal("<b>{$esc.title}</b>", body);
            Assert.Equal("true", isRequired[0]);
        }

        [Fact]
        public void GetCodeFieldsAndPageUrlKeys()
        {
            string message = "", allMessage = "", code = "";
            // false means a normal page rather than a preview. Directory "news/" and namespace
            // myproject.news must show up in the generated class.
            Assert.True(BSAction.GetCode(ref message, ref allMessage, ref code, false, _root, "news/", "list", "myproject.news", "list", ".esp", null, null, null, null, null, NewsPage, ""), message + allMessage);
            Assert.Contains("namespace myproject.news", code);
            Assert.Contains("class list", code);
            string data = "";
            // data is a script literal listing each pooled connection with its tables and columns;
            // the Title column of News is typed CString.
            Assert.True(BSAction.GetFields(ref message, ref data));
            Assert.Contains("['easydemo',[", data);
            Assert.Contains("['Title','CString']", data);
            // 基表已删的视图读不出列：略去该连接，脚本仍完整
            Connection easydemo = ConnectionPool.GetConnection("easydemo");
            // Builds a view whose base table is then dropped, so reading the view's columns fails.
            easydemo.ExecuteNonQuery("create table if not exists brokenbase(ID int); create or replace view brokenview as select ID from brokenbase; drop table brokenbase");
            BSAction.GetFields(ref message, ref data);
            // The view is dropped before the assertion, so a failing assert does not leave it
            // behind for later tests.
            easydemo.ExecuteNonQuery("drop view brokenview");
            // easydemo is the only connection in this pool, so skipping it leaves an empty list.
            Assert.Equal("[]", data);
            // {$qus.id} reads query string key id; GetPageUrlKeys should report it.
            Write("news/show.esp", "<p>{$qus.id}</p>");
            string[] keys = null;
            Assert.True(BSAction.GetPageUrlKeys(ref message, ref keys, _root, "news/", "show.esp"), message);
            Assert.Contains("id", keys);
        }

        [Fact]
        public void PreviewRunsTheEditedTemplateOnMariaDB()
        {
            string message = "", allMessage = "", code = "";
            // Generates preview code with the fixed namespace and class that PreviewActivePage
            // compiles against the assemblies in _bin.
            Assert.True(BSAction.GetCode(ref message, ref allMessage, ref code, true, _root, "", "previewpage", "LordaTor.BSDevelop.Web", "PreviewPage1", ".esp", null, null, null, null, null, NewsPage, ""), message + allMessage);
            StringBuilder html = null;
            Assert.True(BSAction.PreviewActivePage(ref message, ref allMessage, ref html, _bin, code, "/", _root, "/", _root, "", _root, "", _root), allMessage);
            // Expects the News table to already hold a row with this title among the first three
            // by ID.
            Assert.Contains("<p>第一条新闻</p>", html.ToString());
        }

        [Fact]
        public void CompileAllDirectoryAndFileWriteDllAndReport()
        {
            Write("news/list.esp", NewsPage);
            string message = "", report = "";
            // CompileAll writes the DLL, writes list.cs and list.ashx next to the page, and
            // returns the report's file name, found under compileresult/.
            Assert.True(BSAction.CompileAll(ref message, ref report, _bsdevelop, _root, _bin, true), message);
            Assert.True(System.IO.File.Exists(_bin + "myproject.dll"));
            Assert.True(System.IO.File.Exists(_root + "news/list.cs") && System.IO.File.Exists(_root + "news/list.ashx"));
            Assert.Contains("第二步", System.IO.File.ReadAllText(_bsdevelop + "compileresult/" + report));
            // Compiling just the news/ folder and then the single page must also succeed, and the
            // single-file report must name list.esp.
            Assert.True(BSAction.CompileDirectory(ref message, ref report, _bsdevelop, _root, _bin, true, "news/", false), message);
            Assert.True(BSAction.CompileFile(ref message, ref report, _bsdevelop, _root, _bin, true, "news/", "list", ".esp"), message);
            Assert.Contains("list.esp", System.IO.File.ReadAllText(_bsdevelop + "compileresult/" + report));
        }

        [Fact]
        public void CompileReportShowsATemplateError()
        {
            // The execute block holds a C# syntax error.
            Write("bad.esp", "<eqml:execute>int x = ;</eqml:execute>");
            string message = "", report = "";
            // CompileFile still returns true; the failure appears in the report instead.
            Assert.True(BSAction.CompileFile(ref message, ref report, _bsdevelop, _root, _bin, true, "", "bad", ".esp"), message);
            Assert.Contains("编译失败", System.IO.File.ReadAllText(_bsdevelop + "compileresult/" + report));
        }

        [Fact]
        public void PublishWritesSetupAndCodeZips()
        {
            Write("news/list.esp", NewsPage);
            string message = "", report = "";
            Assert.True(BSAction.CompileAll(ref message, ref report, _bsdevelop, _root, _bin, true), message);
            // Publish stops the connection pool, so finally restarts it even if the assert fails;
            // otherwise later tests in this class would run without a pool.
            try
            {
                Assert.True(BSAction.Publish(ref message, _root, _bsdevelop, _bin), message);
            }
            finally
            {
                //发布时停用了连接池
                _pool.Start();
            }
            // setup.zip holds compiled output (the .ashx) but not the .esp template source.
            using (var setup = new ICSharpCode.SharpZipLib.Zip.ZipFile(_root + "setup.zip"))
            {
                Assert.NotNull(setup.GetEntry("news/list.ashx"));
                Assert.Null(setup.GetEntry("news/list.esp"));
            }
            // code.zip holds the sources and a .csproj under a folder named by dllname.
            using (var code = new ICSharpCode.SharpZipLib.Zip.ZipFile(_root + "code.zip"))
            {
                Assert.NotNull(code.GetEntry("myproject/news/list.cs"));
                Assert.NotNull(code.GetEntry("myproject/myproject.csproj"));
            }
            //模式2：有文件的目录各成一个项目，项目名带上级目录，bin 中的程序集放在项目的 bin\Release 下
            Write("news/sub/item.cs", "class Item {}");
            // Switches to compile mode 2 by plain text replacement, then clears the config cache
            // so Publish reads the new mode.
            System.IO.File.WriteAllText(_bsdevelop + "develop.config", System.IO.File.ReadAllText(_bsdevelop + "develop.config").Replace("mode=\"1\"", "mode=\"2\""));
            LordaTor.IOUtility.ConfigFile.ClearCache();
            try
            {
                Assert.True(BSAction.Publish(ref message, _root, _bsdevelop, _bin), message);
            }
            finally
            {
                _pool.Start();
            }
            using (var code = new ICSharpCode.SharpZipLib.Zip.ZipFile(_root + "code.zip"))
            {
                Assert.NotNull(code.GetEntry("myproject.news.sub/myproject.news.sub.csproj"));
                Assert.NotNull(code.GetEntry("myproject.news/bin/Release/LordaTor.dll"));
            }
        }

        [Fact]
        public void SettingChangesModeNamespaceAndPassword()
        {
            Write("news/list.esp", NewsPage);
            string message = "";
            // Using LordaTor.DBUtility as the dll name is expected to be refused.
            Assert.False(BSAction.UpdateSetting(ref message, _root, _bsdevelop, _root, _bin, 1, "LordaTor.DBUtility", "", new string[] { "easydemo" }, new int[] { 10 }, new string[] { "mysql" }, new string[] { EasyDemo }));
            // Mode 3 with dll name "demo" and a password; the arrays hold one entry per
            // connection.
            Assert.True(BSAction.UpdateSetting(ref message, _root, _bsdevelop, _root, _bin, 3, "demo", "secret", new string[] { "easydemo" }, new int[] { 10 }, new string[] { "mysql" }, new string[] { EasyDemo }), message);
            XmlDocument config = new XmlDocument();
            config.Load(_bsdevelop + "develop.config");
            Assert.Equal("3", config.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
            Assert.Equal("demo", config.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value);
            // The password is stored encrypted, so the test compares against AESEncrypt of the
            // same text.
            Assert.Equal(LordaTor.Security.AESEncrypt("secret", "<AES_KEY>", "<AES_IV>", false), config.GetElementsByTagName("password").Item(0).Attributes["value"].Value);
            //改了编译模式和命名空间后重新编译：一个页面一个 dll
            Assert.True(System.IO.File.Exists(_bin + "demo.news.list.dll"));
        }

        [Fact]
        public void SettingWritesConnectionsAndTestsThem()
        {
            // Empties this test's own application.config, so only the connections written by
            // UpdateSetting appear when it is read back.
            System.IO.File.WriteAllText(_root + "application.config", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><configuration></configuration>");
            string message = "";
            Assert.True(BSAction.UpdateSetting(ref message, _root, _bsdevelop, _root, _bin, 1, "myproject", "", new string[] { "easydemo", "other" }, new int[] { 10, 5 }, new string[] { "mysql", "mysql" }, new string[] { EasyDemo, EasyDemo }), message);
            string[] names = null, types = null, strings = null;
            int[] sizes = null;
            // Reads the file back with the pool's own parser; the names must keep their written
            // order.
            ConnectionPool.ReadConnectionConfigFile(_root + "application.config", ref names, ref sizes, ref types, ref strings);
            Assert.Equal(new string[] { "easydemo", "other" }, names);
            Assert.True(BSAction.TestConnection(ref message, _root, "mysql", EasyDemo));
            Assert.StartsWith("连接成功", message);
            BSAction.TestConnection(ref message, _root, "mysql", EasyDemo.Replace("Pwd=lordator", "Pwd=wrong"));
            Assert.StartsWith("连接失败", message);
            // An empty database type is refused outright.
            Assert.False(BSAction.TestConnection(ref message, _root, "", EasyDemo));
        }

        /// <summary>
        /// 在另一个应用程序域中测试 Oracle 连接(此处没有 libclntsh)
        /// </summary>
        public class OracleTest : MarshalByRefObject
        {
            public string Run(string root)
            {
                string message = "";
                // The data source cannot be reached there, so only the failure message comes back.
                BSAction.TestConnection(ref message, root, "oracle", "Data Source=orcl;User ID=a;Password=b");
                return message;
            }
        }

        [Fact]
        public void OracleTestLeavesNoPoolManagerThatEndsTheProcess()
        {
            // 卸载应用程序域(即应用重启)时，Oracle 连接池管理器的终结器抛出异常会结束整个进程
            AppDomain domain = AppDomain.CreateDomain("oracle", null, AppDomain.CurrentDomain.SetupInformation);
            OracleTest test = (OracleTest)domain.CreateInstanceAndUnwrap(typeof(OracleTest).Assembly.FullName, typeof(OracleTest).FullName);
            Assert.StartsWith("连接失败", test.Run(_root));
            // The real check is that unloading returns without the process ending.
            AppDomain.Unload(domain);
        }

        [Fact]
        public void ConnectionChecksOfTheDAL()
        {
            string message = "";
            // Port 1 in the next call makes the connection fail.
            Assert.True(DALUtility.TryConnection(ref message, _root, "mysql", EasyDemo));
            Assert.False(DALUtility.TryConnection(ref message, _root, "mysql", EasyDemo.Replace("Port=3316", "Port=1")));
            // Tries every connection in the current pool, which here is the fixture's
            // easydemo-only pool.
            Assert.True(DALUtility.TryConnectionAll(ref message), message);
        }

        [Fact]
        public void EasyDemoNewsDAL()
        {
            var news = new LordaTor.EasyDemo.DAL.News();
            // Add returns the number of affected rows, so 1.
            Assert.Equal(1, news.Add("内容", new LordaTor.DateTime(new System.DateTime(2026, 2, 1)), 0, 2, "测试新闻"));
            // The newest row by ID is taken to be the one just added; the "db" collection keeps
            // other database tests from inserting in parallel.
            int id = (int)news.GetTop("ID desc", 1).Rows[0]["ID"];
            Assert.Equal("测试新闻", news.GetRow(id)["Title"].ToString());
            Assert.Equal(1, news.UpdateHitCount(id));
            LordaTor.DataPaging paging = news.GetPaging("ID desc", 2, 1);
            // Expects two rows on this page, so the table must already hold at least two news
            // items.
            Assert.Equal(2, paging.Value.Rows.Count);
            Assert.Equal(1, news.Delete(new int[] { id }));
        }
    }
}
