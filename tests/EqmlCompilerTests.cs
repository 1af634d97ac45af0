/*
 * Compiles EQML templates into C# and then DLLs, and runs the generated page classes by
 * reflection. NewCompiler writes a control (Head) and two pages (Index, List) into a fresh folder
 * and clears earlier eqmltest.* outputs from TestDb.Root. Run loads a DLL from there, fills the
 * page's public fields and calls GenerateActivePage. Expected HTML depends on the seeded rows of
 * the easydemo News table. The tests cover per-file, whole-tree, per-directory and in-memory
 * preview compiles, and how errors are reported.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using LordaTor.EQMLCompiler;
using Xunit;

namespace LordaTor.Tests
{
    /// <summary>
    /// EQML模板编译器：esp→cs→dll，运行生成的页面类（easydemo.News 的种子数据）
    /// </summary>
    [Collection("db")]
    public class EqmlCompilerTests
    {
        /// <summary>
        /// A control with a string title (default 默认) and an int level (default 1). It renders an
        /// h-level heading and a block that is output only on its first use.
        /// </summary>
        private const string Head = @"<eqml:controlattribute name=""title"" type=""string"">默认</eqml:controlattribute><eqml:controlattribute name=""level"" type=""int"">1</eqml:controlattribute><eqml:controlbody><h{$esc.level}>{$esc.title}</h{$esc.level}><eqml:once>[once]</eqml:once></eqml:controlbody>";

        /// <summary>
        /// Uses the control twice, then if/choose/for, a top-2 query with encoding, truncation,
        /// date and page-URL tags, a raw datatable expression and an inline C# block. {$qus.name},
        /// {$qui.id} and {$fos.q} read the page fields QueryStringname, QueryStringid and Formq.
        /// </summary>
        private const string Index = @"<eqml:control path=""controls/head.esc"" title=""{$qus.name}"" level=""2""></eqml:control><eqml:control path=""controls/head.esc""></eqml:control>
<eqml:if test=""{$qui.id} > 5""><p>big</p></eqml:if><eqml:choose><eqml:when test=""{$qus.name} == 'a'"">is a</eqml:when><eqml:otherwise>not a</eqml:otherwise></eqml:choose>
<eqml:for from=""1"" to=""3"">{$i};</eqml:for>
<eqml:selecttop from=""news"" where=""id <= 3"" top=""2"" order=""id desc"" connection=""easydemo""><eqml:rows><eqml:row><li>{$row.id}:<eqml:htmlencode>{$row.title}<b></eqml:htmlencode>|<eqml:subtext length=""2"" moretext=""'..'"">{$row.content}</eqml:subtext>|<eqml:dateformat date=""{$rot.createdate}"">{$yyyy}/{$mm}</eqml:dateformat>|<eqml:pageurl pagepath=""news/list.esp"" id=""{$row.id}""><a href=""{$url}"">more</a></eqml:pageurl></li></eqml:row></eqml:rows><eqml:nodata>none</eqml:nodata></eqml:selecttop>
<eqml:datatable data=""LordaTor.DBUtility.ConnectionPool.GetConnection('easydemo').SelectTop('select Title from News where ID = 1')""><eqml:rows><eqml:row>({$ros.Title})</eqml:row></eqml:rows></eqml:datatable><eqml:c#>result.Append({$fos.q});</eqml:c#>";

        /// <summary>
        /// Pages the News rows with id &lt;= 3, two per page. That gives 2 pages and 3 rows, and
        /// the next-page URL is shown.
        /// </summary>
        private const string List = @"<eqml:selectpaging from=""news"" where=""id <= 3"" pagesize=""2"" order=""id"" connection=""easydemo""><eqml:rows><eqml:row>[{$row.id}]</eqml:row></eqml:rows> {$pageno}/{$pagecount} {$rowscount} {$nextpageurl}</eqml:selectpaging>";

        private static CodeCompiler NewCompiler(int mode)
        {
            TestDb.Start();
            string folder = TestDb.NewFolder();
            // File.WriteAllText does not create folders, so news and controls must exist first.
            System.IO.Directory.CreateDirectory(folder + "news");
            System.IO.Directory.CreateDirectory(folder + "controls");
            File.WriteAllText(folder + "controls/head.esc", Head);
            File.WriteAllText(folder + "index.esp", Index);
            File.WriteAllText(folder + "news/list.esp", List);
            // Removing earlier eqmltest.* outputs keeps Run from loading a DLL left by a previous
            // compile.
            CodeCompiler.DeleteFiles(TestDb.Root, "eqmltest.");
            CodeCompiler cc = new CodeCompiler();
            cc.CompileMode = mode;
            cc.DllName = "eqmltest";
            cc.PhysicalTemplatePath = folder;
            cc.PhysicalBinPath = TestDb.Root;
            return cc;
        }

        private static string Run(string dll, string typeName, params string[] fields)
        {
            Type type = Assembly.LoadFrom(TestDb.Root + dll).GetType(typeName, true);
            ConstructorInfo constructor = type.GetConstructors()[0];
            // The first constructor is invoked with every argument null, one for each of its
            // parameters.
            object page = constructor.Invoke(new object[constructor.GetParameters().Length]);
            for (int i = 0; i < fields.Length; i += 2)
            {
                FieldInfo field = type.GetField(fields[i]);
                // Fields and values come in name/value pairs. A string field gets the value; any
                // other field gets it wrapped in a one-element string array.
                field.SetValue(page, field.FieldType == typeof(string) ? (object)fields[i + 1] : new string[] { fields[i + 1] });
            }
            return type.GetMethod("GenerateActivePage").Invoke(page, null).ToString();
        }

        [Fact]
        public void CompileFile_PageDllRendersRowsAndTags()
        {
            CodeCompiler cc = NewCompiler(CompileMode.MultiDllInASingleClassLib);
            CompileResult result = cc.CompileFile(true, "", "index.esp");

            // The compiler's full error text is the assertion message, so a failed compile shows
            // why.
            Assert.True(((CsToDllResult)result.CsToDll[0]).IsSucceed, ((CsToDllResult)result.CsToDll[0]).AllErrorMessage);
            Assert.True(File.Exists(((EspToCsResult)result.EspToCs[0]).AshxPath));
            string html = Run("eqmltest.index.dll", "eqmltest.index", "QueryStringname", "a", "QueryStringid", "7", "Formq", "q1");
            // 控件属性和默认值、once 只在第一次引用时输出
            Assert.StartsWith("<h2>a</h2>[once]<h1>默认</h1>", html);
            // id 7 > 5 gives "big", and name "a" takes the when branch.
            Assert.Contains("<p>big</p>is a", html);
            Assert.Contains("1;2;3;", html);
            // Top 2 by id descending gives rows 3 then 2. htmlencode escapes the literal <b>,
            // subtext keeps 2 characters plus "..", and pageurl maps news/list.esp to list.ashx
            // with the id.
            Assert.Contains("<li>3:第三条新闻&lt;b&gt;|新闻..|2026/01|<a href=\"news/list.ashx?id=3\">more</a></li><li>2:", html);
            Assert.DoesNotContain("<li>1:", html);
            // The datatable row comes before the C# block, which appends the Formq value last.
            Assert.EndsWith("(第一条新闻)q1", html);
            // Name "b" takes the otherwise branch. With id 1 the if test is false.
            Assert.Contains("not a", Run("eqmltest.index.dll", "eqmltest.index", "QueryStringname", "b", "QueryStringid", "1"));
            // in(...) 是括号内最后一个条件
            File.WriteAllText(cc.PhysicalTemplatePath + "where.esp", @"<eqml:selecttop from=""news"" where=""(title = 'x' or id in(1,2))"" top=""5"" order=""id"" connection=""easydemo""><eqml:rows><eqml:row>[{$row.id}]</eqml:row></eqml:rows></eqml:selecttop>");
            result = cc.CompileFile(false, "", "where.esp");
            Assert.True(((CsToDllResult)result.CsToDll[0]).IsSucceed, ((CsToDllResult)result.CsToDll[0]).AllErrorMessage);
            // Only ids 1 and 2 pass the bracketed condition.
            Assert.Equal("[1][2]", Run("eqmltest.where.dll", "eqmltest.where"));
            // 行号和 sum/avg 在算式中：行号加括号，int 列的 sum/avg 按数值转换
            File.WriteAllText(cc.PhysicalTemplatePath + "sum.esp", @"<eqml:selecttop from=""news"" where=""id <= 3"" top=""3"" order=""id"" connection=""easydemo""><eqml:rows><eqml:row><eqml:if test=""{$rowno} % 2 == 0"">[{$row.id}]</eqml:if></eqml:row></eqml:rows></eqml:selecttop><eqml:selectrow from=""news"" where=""id <= 3"" connection=""easydemo""><eqml:if test=""{$sum.star} == 12 && {$avg.star} == 4"">12/4</eqml:if></eqml:selectrow>");
            result = cc.CompileFile(false, "", "sum.esp");
            Assert.True(((CsToDllResult)result.CsToDll[0]).IsSucceed, ((CsToDllResult)result.CsToDll[0]).AllErrorMessage);
            // Of rows 1 to 3 only row 2 has an even row number. The star column of the three rows
            // sums to 12 and averages 4.
            Assert.Equal("[2]12/4", Run("eqmltest.sum.dll", "eqmltest.sum"));
        }

        [Fact]
        public void CompileAll_ModesOneAndTwoNameTheirDlls()
        {
            // Mode 1 builds one eqmltest.dll with classes named by template path. The first page
            // shows rows 1 and 2 and links to page 2.
            NewCompiler(1).CompileAll(false);
            Assert.Contains("[1][2] 1/2 3 list.ashx?pageno=2", Run("eqmltest.dll", "eqmltest.news.list"));

            // Mode 2 builds a single eqmltest.news.dll for the news folder. Asking for page 2
            // gives row 3.
            CompileResult result = NewCompiler(2).CompileDirectory(false, "news/", false);
            Assert.Single(result.CsToDll);
            Assert.Contains("[3] 2/2 3", Run("eqmltest.news.dll", "eqmltest.news.list", "QueryStringpageno", "2"));
        }

        [Fact]
        public void Preview_CompilesInMemoryAndRuns()
        {
            CodeCompiler cc = NewCompiler(3);
            cc.CurrentPath = "news/";
            // The page name passed here, not list.esp, decides the next-page URL, hence
            // previewpage.ashx below.
            CompilePageResult page = cc.EqmlToCSharpByPreview("previewpage", "LordaTor.BSDevelop.Web", "PreviewPage1", List);

            Assert.True(page.IsSucceed, page.AllErrorMessage);
            Assert.Equal("[1][2] 1/2 3 previewpage.ashx?pageno=2", cc.PreviewActivePage(page.Code.ToString(), "/", "/", "/", "/", "../", "/", "", "/").ToString());
            // The URL keys for list.esp come from its paging tag: just pageno.
            Assert.Equal(new string[] { "pageno" }, cc.GetPageUrlKeys("news/", "list.esp"));
        }

        [Fact]
        public void BrokenTemplate_GivesReportNotException()
        {
            CodeCompiler cc = NewCompiler(3);
            // Missing closing tag: fails at the template-to-C# step.
            File.WriteAllText(cc.PhysicalTemplatePath + "tag.esp", "<eqml:if test=\"1 == 1\"><p>x</p>");
            // Valid tags but ">>>" is not valid C#, so this fails only when the generated C# is
            // compiled.
            File.WriteAllText(cc.PhysicalTemplatePath + "cs.esp", "<eqml:if test=\"{$qui.id} >>> 1\">x</eqml:if>");

            CompileResult result = cc.CompileDirectory(true, "", false);
            // Errors are collected into the HTML report rather than thrown.
            string html = result.ToHtml().ToString();

            // 第一步：开闭标签不一致；第二步：生成的c#编译错误（带源代码行）
            Assert.Contains("tag.esp   编译失败", html);
            Assert.Contains("开标签与闭标签个数不一致", html);
            Assert.Contains("cs.cs   编译失败", html);
            Assert.Contains("int.Parse(this.QueryStringid) >>> 1", html);
            // CompileDll, unlike the directory compile, throws a plain Exception for bad source.
            Assert.Throws<Exception>(() => cc.CompileDll(TestDb.Root + "eqmltest.bad.dll", "class {"));
        }

        [Fact]
        public void BrokenTemplateInSharedDll_ErrorNamesTemplateAndLine()
        {
            // 模式2：news 目录的两个页面编译为一个dll，错误要指出是哪个模板和哪一行
            CodeCompiler cc = NewCompiler(2);
            // Sits next to news/list.esp, so mode 2 compiles both into one DLL.
            File.WriteAllText(cc.PhysicalTemplatePath + "news/cs.esp", "<eqml:if test=\"{$qui.id} >>> 1\">x</eqml:if>");

            CsToDllResult dll = (CsToDllResult)cc.CompileDirectory(false, "news/", false).CsToDll[0];

            // The summary message starts with the failing template's path, followed by its
            // position in brackets.
            Assert.StartsWith("news/cs.esp (", dll.ErrorMessage);
            Assert.Contains("int.Parse(this.QueryStringid) >>> 1", dll.AllErrorMessage);
        }
    }
}
