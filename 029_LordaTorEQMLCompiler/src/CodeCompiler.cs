/*
 * Turns EQML template pages (.esp) into C# page classes, compiles those classes into assemblies,
 * and compiles a single class in memory to preview it. For each page, Reset builds fresh element
 * and tag handler instances and clears the shared collections. A TagProcessor then walks the page,
 * and the handlers record on this object which request parameters, paths, connections, fields and
 * members the page uses; GenerateClass reads that state to emit the class. CompileAll,
 * CompileDirectory and CompileFile collect pages, convert each one to source (optionally writing
 * .cs and .ashx files beside the template), and then group the sources into dll units by
 * CompileMode. Because all of this state lives on the instance and is reset per page, one instance
 * can convert only one page at a time.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;
using LordaTor.DBUtility;

namespace LordaTor.EQMLCompiler
{
    /// <summary>
    /// 编译模式：1 全部页面编译为一个dll，2 每个目录一个dll，3 每个页面一个dll。
    /// </summary>
    public class CompileMode
    {
        /// <summary>
        /// 每个页面一个dll（bin\&lt;命名空间&gt;.&lt;类名&gt;.dll）。
        /// </summary>
        public const int MultiDllInASingleClassLib = 3;
    }

    /// <summary>
    /// EQML模板编译器：把esp文件编译为c#页面类（cs、ashx），再编译为dll，并提供预览。
    /// </summary>
    public class CodeCompiler
    {
        #region 公共属性
        /// <summary>
        /// 编译模式，见 CompileMode。
        /// </summary>
        public int CompileMode = 1;
        /// <summary>
        /// 默认根命名空间，也是dll名称前缀。
        /// </summary>
        public string DllName = "";
        public string PhysicalBSDevelopPath;
        /// <summary>
        /// PhysicalPath concatenates this value directly with relative paths such as
        /// "news/list.esp", so it must already end with a directory separator.
        /// </summary>
        public string PhysicalTemplatePath;
        /// <summary>
        /// Output dlls are named by plain concatenation (PhysicalBinPath + unit + ".dll"), so this
        /// value needs a trailing separator. Every loadable dll found here is also referenced when
        /// compiling.
        /// </summary>
        public string PhysicalBinPath;
        /// <summary>
        /// 被编译页面所在目录（相对模板根目录，例如 news/）。
        /// </summary>
        public string CurrentPath = "";
        /// <summary>
        /// 正在编辑的控件(.esc)内容，供 &lt;eqml:control path="*"&gt; 使用。
        /// </summary>
        public string PreviewContent;
        #endregion

        #region 编译一个页面时的状态（元素和标签编译器使用）
        /// <summary>
        /// Filled by Reset and stored lower-case. It is an empty array when listing the connection
        /// names throws.
        /// </summary>
        internal string[] ConnectionNames;
        /// <summary>
        /// Each name becomes a private _connection&lt;name&gt; field and a
        /// ConnectionPool.GetConnection call in the generated constructor, in list order.
        /// </summary>
        internal List<string> UsedConnections = new List<string>();
        /// <summary>
        /// Merged into the request names in GenerateClass, so each of these names gets QueryString,
        /// Form and _request fields in the page class and is carried in generated URLs.
        /// </summary>
        internal List<string> RequestParameterNames = new List<string>();
        /// <summary>
        /// Added to the names that GetBaseUrl and GetUrl carry from the current request into new
        /// URLs and static file names.
        /// </summary>
        internal List<string> UrlParameterNames = new List<string>();
        internal List<string> UsedIds = new List<string>();
        internal List<string> QuerySIDs = new List<string>();
        /// <summary>
        /// When non-empty, the generated class implements IDisposable, and this text runs inside
        /// Dispose(bool) only when disposing is true.
        /// </summary>
        internal StringBuilder DisposeCode = new StringBuilder();
        internal StringBuilder ExpandBuffer = new StringBuilder();
        internal StringBuilder ConditionBuffer = new StringBuilder();
        internal StringBuilder _stringCompiler = new StringBuilder();
        /// <summary>
        /// Each flag set during compilation adds a private field and a constructor parameter;
        /// GenerateClass reads them in this same order.
        /// </summary>
        internal bool _IsUsedSitePath, _IsUsedPhysicalSitePath, _IsUsedVirtualDirectoryPath, _IsUsedPhysicalVirtualDirectoryPath, _IsUsedApplicationPath, _IsUsedPhysicalApplicationPath, _IsUsedDirectoryPath, _IsUsedPhysicalDirectoryPath;
        internal bool _IsUsedIsStatic;
        /// <summary>
        /// Used as the initial capacity of the generated Result builder. Reset starts it at the
        /// template length.
        /// </summary>
        internal int EstimatedLength;
        /// <summary>
        /// These six lists record parameter names read as strings or as parsed ints; GenerateClass
        /// merges them case-insensitively, so the two variants of one name share a single field.
        /// </summary>
        internal List<string> _UsedQueryStringStringList = new List<string>();
        internal List<string> _UsedQueryStringParseIntList = new List<string>();
        internal List<string> _UsedFormStringList = new List<string>();
        internal List<string> _UsedFormStringParseIntList = new List<string>();
        internal List<string> _UsedRequestStringList = new List<string>();
        internal List<string> _UsedRequestStringParseIntList = new List<string>();
        /// <summary>
        /// Each name gets a _&lt;name&gt;Url field that is assigned at the start of Load. An empty
        /// name produces the field _Url, which holds the page's own full URL.
        /// </summary>
        internal List<string> _UsedUrlList = new List<string>();
        internal List<string> _UsedControlPaths = new List<string>();
        /// <summary>
        /// Recreated in every Reset. It is the same instance that sits in the element, string and
        /// arithmetic handler chains.
        /// </summary>
        internal ReadTop ReadTop;

        /// <summary>
        /// Rebuilt in every Reset, so handlers that keep counters start again for each page.
        /// </summary>
        private CompileElementHandler _elementHandlers;
        private CompileTagEventHander _stringHandlers, _arithmeticHandlers, _dateTimeHandlers, _logicalHandlers, _allHandlers;
        /// <summary>
        /// Collects field declarations from the top-level processor and from every CompileInner
        /// call; they are written into the class after the generated fields.
        /// </summary>
        private StringBuilder _fieldDeclarations = new StringBuilder();
        /// <summary>
        /// Collects processor output text, which is written at the end of the class body after
        /// GetUrl.
        /// </summary>
        private StringBuilder _extraText = new StringBuilder();
        /// <summary>
        /// Caches connections by exact name. Reset does not clear it, so a connection is reused by
        /// every page this instance compiles.
        /// </summary>
        private Dictionary<string, Connection> _connections = new Dictionary<string, Connection>();
        #endregion

        #region 处理器使用的方法
        /// <summary>
        /// 从页面目录到控件目录的相对路径（两者都相对模板根目录，以/结尾），相同时为空。
        /// </summary>
        internal static string GetRelativePath(string currentPath, string controlPath)
        {
            // Both paths are split on either slash, and empty segments are dropped, so leading,
            // trailing and doubled slashes make no difference.
            string[] from = (currentPath ?? "").Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            string[] to = (controlPath ?? "").Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            int same = 0;
            // Counts the leading segments the two paths share, ignoring case. Example:
            // "news/sports/" and "News/controls/" share one segment.
            while (same < from.Length && same < to.Length && string.Compare(from[same], to[same], true) == 0)
            {
                same++;
            }
            StringBuilder result = new StringBuilder();
            for (int i = same; i < from.Length; i++)
            {
                // One "../" is emitted for each page segment after the shared part. Continuing the
                // example, "sports" gives "../", and then "controls/" is appended, for
                // "../controls/".
                result.Append("../");
            }
            for (int i = same; i < to.Length; i++)
            {
                result.Append(to[i] + "/");
            }
            return result.ToString();
        }

        /// <summary>
        /// 表名或列名是否须用 SqlString.FormatKeyName 转义（用 SqlString 的关键字表，不分大小写）。
        /// </summary>
        internal static bool IsKeyName(string name)
        {
            // Null is treated as an empty name, and the name is lower-cased before the keyword
            // lookup.
            return SqlString.IsKeyName((name ?? "").ToLower());
        }

        /// <summary>
        /// 把列加入查询字段列表的c#代码（初值为 ""），已有的列不重复加入。
        /// </summary>
        internal static string AddSelectColumn(string fieldListCode, string column)
        {
            // Builds the generated text for one column. Keyword columns become a runtime
            // FormatKeyName call that uses a variable named connection, which the generated code
            // must have in scope; other columns become a plain string literal.
            string item = IsKeyName(column) ? "LordaTor.DBUtility.SqlString.FormatKeyName(connection.Type, \"" + column + "\")" : "\"" + column + "\"";
            // An empty list, or the literal empty-string code, is replaced by the single column.
            if (string.IsNullOrEmpty(fieldListCode) || fieldListCode == "\"\"")
            {
                return item;
            }
            // Skips duplicates by searching case-insensitively for the column as a whole literal
            // or as a ",col" literal. Example: with "id" + ",title" already present, adding
            // "TITLE" matches ",title" and leaves the list unchanged.
            if (fieldListCode.IndexOf("\"" + column + "\"", StringComparison.OrdinalIgnoreCase) >= 0 || fieldListCode.IndexOf("\"," + column + "\"", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return fieldListCode;
            }
            // Plain columns are appended as a literal with a leading comma, giving code such as
            // "id" + ",title". Keyword columns are appended as a "," literal followed by the
            // FormatKeyName call.
            return fieldListCode + (IsKeyName(column) ? " + \",\" + " + item : " + \"," + column + "\"");
        }

        /// <summary>
        /// 文本转为c#字符串常量代码。
        /// </summary>
        internal static string ToStringLiteral(string value)
        {
            // Null becomes the C# keyword null, not an empty string literal.
            if (value == null)
            {
                return "null";
            }
            // Backslashes are doubled first; if quotes were escaped first, their new backslashes
            // would be doubled as well. Tabs and other control characters are left as they are.
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        }

        /// <summary>
        /// 编译时读取表结构用的连接。
        /// </summary>
        internal Connection GetConnection(string connectionName)
        {
            Connection connection;
            // A name is cached only after ConnectionPool returns. If that call throws, nothing is
            // stored and the exception reaches the caller.
            if (!_connections.TryGetValue(connectionName, out connection))
            {
                connection = ConnectionPool.GetConnection(connectionName);
                _connections.Add(connectionName, connection);
            }
            return connection;
        }

        /// <summary>
        /// 列信息，列不存在时为 null。
        /// </summary>
        internal Column FindColumn(string connectionName, string from, string column)
        {
            try
            {
                // Any exception is turned into null, including a failure to open the connection.
                // Callers therefore treat a failed lookup the same way as a missing column.
                return GetConnection(connectionName).ShowColumn(from, column);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 列信息，列不存在时抛出含条件原文的异常。
        /// </summary>
        internal Column GetColumn(string input, string connectionName, string from, string field)
        {
            Column column = FindColumn(connectionName, from, field);
            if (column == null)
            {
                // The message quotes the original condition text, so the template author can find
                // the failing clause.
                throw new Exception("条件 \"" + input + "\" 中的列 " + field + " 在表 " + from + " 中不存在");
            }
            return column;
        }

        /// <summary>
        /// 属性表达式转为c#字符串表达式。
        /// </summary>
        internal string ToStringExpression(string eqml, InCompileElement scope)
        {
            // All four expression methods run the same TagExpander path and differ only in which
            // handler chain interprets the tags. The string chain ends with PageTag.
            return Expand(eqml, scope, _stringHandlers).ToString();
        }

        /// <summary>
        /// 属性表达式转为c#数值表达式。
        /// </summary>
        internal string ToArithmeticExpression(string eqml, InCompileElement scope)
        {
            return Expand(eqml, scope, _arithmeticHandlers).ToString();
        }

        /// <summary>
        /// 属性表达式转为c#日期表达式。
        /// </summary>
        internal string ToDateTimeExpression(string eqml, InCompileElement scope)
        {
            return Expand(eqml, scope, _dateTimeHandlers).ToString();
        }

        /// <summary>
        /// 属性表达式转为c#逻辑（通用）表达式：依次由逻辑、算术、日期、字符串标签编译器解释。
        /// </summary>
        internal StringBuilder ToExpression(string eqml, InCompileElement scope)
        {
            // Copies the result into a new builder, so the caller can append to it.
            return new StringBuilder(Expand(eqml, scope, _allHandlers).ToString());
        }

        /// <summary>
        /// 编译内部eqml，返回语句；其字段和方法加入页面类。
        /// </summary>
        internal StringBuilder CompileInner(string innerEqml, InCompileElement parent)
        {
            // Nested content is compiled with the same handler chains as the page itself.
            TagProcessor processor = NewProcessor(parent, innerEqml);
            processor.CompileMatchedTags();
            // Fields and output text from the nested content go to the page-level buffers, so
            // members of nested elements end up in the same generated class. Only the statements
            // are returned.
            _fieldDeclarations.Append(processor.FieldDeclarations);
            _extraText.Append(processor.OutputText);
            return new StringBuilder(processor.CodeBody.ToString());
        }

        /// <summary>
        /// c#代码中的标签替换为表达式。
        /// </summary>
        internal StringBuilder CompileCSharpCode(string code, InCompileElement parent)
        {
            TagReplacer replacer = new TagReplacer();
            replacer.Compiler = this;
            replacer.Element = parent;
            replacer.SourceText = code;
            // Tags embedded in raw C# are interpreted by the combined chain, which lets them yield
            // logical, numeric, date or string expressions.
            replacer.TagCompiling += _allHandlers;
            // The trailing CRLF makes the next generated statement start on a new line.
            return new StringBuilder(replacer.ExpandTags().ToString() + "\r\n");
        }

        internal StringBuilder CompileCondition(string where, InCompileElement element)
        {
            // Condition parsing is delegated to ConditionBuilder. It gets this compiler so it can
            // reach the column lookup and expression helpers.
            return ConditionBuilder.BuildCondition(this, where, element);
        }

        private StringBuilder Expand(string eqml, InCompileElement scope, CompileTagEventHander handlers)
        {
            TagExpander expander = new TagExpander();
            expander.Compiler = this;
            expander.Element = scope;
            expander.SourceText = eqml;
            // Subscribing a multicast delegate adds its whole invocation list, so the handlers run
            // in the order the chain was built.
            expander.TagCompiling += handlers;
            return expander.ExpandTags();
        }

        private TagProcessor NewProcessor(InCompileElement parent, string content)
        {
            TagProcessor processor = new TagProcessor();
            processor.Compiler = this;
            processor.ParentElement = parent;
            // Only tags with the "eqml:" prefix are treated as elements. Element tags go to
            // _elementHandlers, and inline tags go to the string chain only.
            processor.TagName = "eqml:";
            processor.Content = content;
            processor.ElementCompiling += _elementHandlers;
            processor.TagCompiling += _stringHandlers;
            return processor;
        }

        /// <summary>
        /// 每个页面用新的处理器实例（它们各自保存编号）和空的状态。
        /// </summary>
        private void Reset(string content)
        {
            string[] names = null;
            try
            {
                // If the connection names cannot be listed, the failure is ignored and the list
                // stays empty, so templates that need no database still compile.
                names = ConnectionPool.GetConnectionNames();
            }
            catch (Exception)
            {
            }
            ConnectionNames = names ?? new string[0];
            for (int i = 0; i < ConnectionNames.Length; i++)
            {
                // Names are stored lower-case.
                ConnectionNames[i] = ConnectionNames[i].ToLower();
            }
            // Clears every per-page collection and flag, so values from the previous page do not
            // leak into the next generated class.
            UsedConnections.Clear(); RequestParameterNames.Clear(); UrlParameterNames.Clear(); UsedIds.Clear(); QuerySIDs.Clear();
            DisposeCode.Length = 0; _fieldDeclarations.Length = 0; _extraText.Length = 0;
            _IsUsedSitePath = _IsUsedPhysicalSitePath = _IsUsedVirtualDirectoryPath = _IsUsedPhysicalVirtualDirectoryPath = _IsUsedApplicationPath = _IsUsedPhysicalApplicationPath = _IsUsedDirectoryPath = _IsUsedPhysicalDirectoryPath = _IsUsedIsStatic = false;
            EstimatedLength = content == null ? 0 : content.Length;
            _UsedQueryStringStringList.Clear(); _UsedQueryStringParseIntList.Clear();
            _UsedFormStringList.Clear(); _UsedFormStringParseIntList.Clear();
            _UsedRequestStringList.Clear(); _UsedRequestStringParseIntList.Clear();
            _UsedUrlList.Clear(); _UsedControlPaths.Clear();

            // Objects that serve both an element handler and tag handlers are kept in locals, so
            // that both roles share one instance. Objects that only compile elements are created
            // inline.
            Asc asc = new Asc(); Catch catchElement = new Catch(); DataPaging dataPaging = new DataPaging();
            DataTable dataTable = new DataTable(); DateFormat dateFormat = new DateFormat(); Default defaultElement = new Default();
            Desc desc = new Desc(); For forElement = new For(); PR pr = new PR(); PageTag pageTag = new PageTag();
            PageUrl pageUrl = new PageUrl(); PagingLoopCompiler pl = new PagingLoopCompiler(); ReadFile readFile = new ReadFile();
            ReadPaging readPaging = new ReadPaging(); Row row = new Row(); SelectPaging selectPaging = new SelectPaging();
            SelectTop selectTop = new SelectTop(); StringPaging stringPaging = new StringPaging(); Control control = new Control();
            ReadTop = new ReadTop();

            // The order of the += calls sets the order in which element handlers are invoked.
            _elementHandlers = asc.Compile;
            _elementHandlers += catchElement.Compile; _elementHandlers += new ControlBody().Compile; _elementHandlers += dataPaging.Compile;
            _elementHandlers += new DataRow().Compile; _elementHandlers += dataTable.Compile; _elementHandlers += dateFormat.Compile;
            _elementHandlers += defaultElement.Compile; _elementHandlers += desc.Compile; _elementHandlers += new Execute().Compile;
            _elementHandlers += forElement.Compile; _elementHandlers += new HtmlDecode().Compile; _elementHandlers += new HtmlEncode().Compile;
            _elementHandlers += new HtmlToText().Compile; _elementHandlers += new If().Compile; _elementHandlers += new Language().Compile;
            _elementHandlers += new NoData().Compile; _elementHandlers += new Once().Compile; _elementHandlers += new Order().Compile;
            _elementHandlers += new OtherWise().Compile; _elementHandlers += new Out().Compile; _elementHandlers += pr.Compile;
            _elementHandlers += pageUrl.Compile; _elementHandlers += pl.Compile; _elementHandlers += new PagingNo().Compile;
            _elementHandlers += readFile.Compile; _elementHandlers += readPaging.Compile; _elementHandlers += ReadTop.Compile;
            _elementHandlers += row.Compile; _elementHandlers += new Rows().Compile; _elementHandlers += new SelectRow().Compile;
            _elementHandlers += new StringElement().Compile; _elementHandlers += stringPaging.Compile; _elementHandlers += new Subtext().Compile;
            _elementHandlers += new Try().Compile; _elementHandlers += new UrlDecode().Compile; _elementHandlers += new UrlEncode().Compile;
            _elementHandlers += new When().Compile; _elementHandlers += new ControlAttribute().Compile; _elementHandlers += selectPaging.Compile;
            _elementHandlers += new Choose().Compile; _elementHandlers += new Member().Compile; _elementHandlers += selectTop.Compile;
            _elementHandlers += control.Compile; _elementHandlers += new CSharp().Compile;

            // 元素自己的标签编译器在前，页面级的 PageTag 最后
            _stringHandlers = asc.String; _stringHandlers += catchElement.String; _stringHandlers += dataPaging.String;
            _stringHandlers += dataTable.String; _stringHandlers += dateFormat.String; _stringHandlers += defaultElement.String;
            _stringHandlers += desc.String; _stringHandlers += forElement.String; _stringHandlers += pr.String;
            _stringHandlers += pageUrl.String; _stringHandlers += pl.String; _stringHandlers += readFile.String;
            _stringHandlers += readPaging.String; _stringHandlers += ReadTop.String; _stringHandlers += row.String;
            _stringHandlers += selectPaging.String; _stringHandlers += selectTop.String; _stringHandlers += stringPaging.String;
            _stringHandlers += control.String; _stringHandlers += pageTag.String;

            // The Value method of the control handler is added to the arithmetic, date and logical
            // chains.
            _arithmeticHandlers = dataPaging.Arithmetic; _arithmeticHandlers += dataTable.Arithmetic; _arithmeticHandlers += dateFormat.Arithmetic;
            _arithmeticHandlers += forElement.Arithmetic; _arithmeticHandlers += pr.Arithmetic; _arithmeticHandlers += pl.Arithmetic;
            _arithmeticHandlers += readPaging.Arithmetic; _arithmeticHandlers += ReadTop.Arithmetic; _arithmeticHandlers += row.Arithmetic;
            _arithmeticHandlers += selectPaging.Arithmetic; _arithmeticHandlers += selectTop.Arithmetic; _arithmeticHandlers += stringPaging.Arithmetic;
            _arithmeticHandlers += control.Value; _arithmeticHandlers += pageTag.Arithmetic;

            _dateTimeHandlers = row.DateTime;
            _dateTimeHandlers += control.Value; _dateTimeHandlers += pageTag.DateTime;

            _logicalHandlers = row.Logical;
            _logicalHandlers += control.Value; _logicalHandlers += pageTag.Logical;

            // Delegate.Combine concatenates the invocation lists in the order logical, arithmetic,
            // date, string. Handlers that appear in several chains, such as control.Value (three
            // times) and the PageTag methods, therefore appear more than once in _allHandlers.
            _allHandlers = (CompileTagEventHander)Delegate.Combine(_logicalHandlers, _arithmeticHandlers, _dateTimeHandlers, _stringHandlers);
        }
        #endregion

        #region esp→cs
        /// <summary>
        /// eqml源代码转为c#页面类源代码。
        /// </summary>
        public CompilePageResult EqmlToCSharp(string baseFileName, string nameSpace, string className, string content)
        {
            // Errors are returned in the result instead of thrown. IsSucceed is set only after the
            // class has been generated.
            CompilePageResult result = new CompilePageResult();
            try
            {
                // Must run before NewProcessor, because NewProcessor subscribes the handler chains
                // that Reset creates.
                Reset(content);
                TagProcessor processor = NewProcessor(null, content);
                processor.CompileMatchedTags();
                // The top-level fields and text are appended after anything that nested
                // CompileInner calls added during CompileMatchedTags.
                _fieldDeclarations.Append(processor.FieldDeclarations);
                _extraText.Append(processor.OutputText);
                result.Code.Append(GenerateClass(baseFileName, nameSpace, className, processor.CodeBody));
                result.IsSucceed = true;
            }
            catch (Exception ex)
            {
                // ErrorMessage holds only the exception message; AllErrorMessage holds the full
                // exception text, including the stack trace.
                result.ErrorMessage = ex.Message;
                result.AllErrorMessage = ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// 预览用的eqml转c#，与 EqmlToCSharp 相同。
        /// </summary>
        public CompilePageResult EqmlToCSharpByPreview(string baseFileName, string nameSpace, string className, string content)
        {
            return EqmlToCSharp(baseFileName, nameSpace, className, content);
        }

        /// <summary>
        /// Merges the lists into lower-case names without duplicates, in first-seen order. Example:
        /// ["Id","name"] and ["id"] give ["id","name"].
        /// </summary>
        private static List<string> Union(params List<string>[] lists)
        {
            List<string> result = new List<string>();
            foreach (List<string> list in lists)
            {
                foreach (string item in list)
                {
                    if (!result.Contains(item.ToLower()))
                    {
                        result.Add(item.ToLower());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 按收集到的字段、路径、连接和方法组装页面类。
        /// </summary>
        private StringBuilder GenerateClass(string baseFileName, string nameSpace, string className, StringBuilder body)
        {
            // Every request name is also added to the query-string and form names, so the merged
            // _request field in Load always has both source fields.
            List<string> requestNames = Union(_UsedRequestStringList, _UsedRequestStringParseIntList, RequestParameterNames);
            List<string> queryStringNames = Union(_UsedQueryStringStringList, _UsedQueryStringParseIntList, requestNames);
            List<string> formNames = Union(_UsedFormStringList, _UsedFormStringParseIntList, requestNames);
            // Only query-string and request names, plus UrlParameterNames, are carried in URLs;
            // names read only from the form are not.
            List<string> urlNames = Union(_UsedQueryStringStringList, _UsedRequestStringList, UrlParameterNames);
            // These are parallel arrays: index i pairs a path name with its usage flag.
            string[] pathNames = new string[] { "sitePath", "physicalSitePath", "virtualDirectoryPath", "physicalVirtualDirectoryPath", "applicationPath", "physicalApplicationPath", "directoryPath", "physicalDirectoryPath" };
            bool[] pathUsed = new bool[] { _IsUsedSitePath, _IsUsedPhysicalSitePath, _IsUsedVirtualDirectoryPath, _IsUsedPhysicalVirtualDirectoryPath, _IsUsedApplicationPath, _IsUsedPhysicalApplicationPath, _IsUsedDirectoryPath, _IsUsedPhysicalDirectoryPath };
            bool isDisposable = DisposeCode.Length > 0;

            StringBuilder code = new StringBuilder();
            code.Append("namespace " + nameSpace + "\r\n{\r\n");
            // IDisposable is declared only when some element produced dispose code.
            code.Append("    public class " + className + (isDisposable ? " : System.IDisposable" : "") + "\r\n    {\r\n");
            code.Append("        public System.Text.StringBuilder Result = new System.Text.StringBuilder(" + EstimatedLength + ");\r\n");
            foreach (string name in queryStringNames)
            {
                // These public fields are filled from outside the class, for example by
                // CreatePreviewPage through reflection, before a Generate method is called.
                code.Append("        public string QueryString" + name + ";\r\n");
            }
            foreach (string name in formNames)
            {
                // Form fields are arrays because a form key can carry several values; Load joins
                // them.
                code.Append("        public string[] Form" + name + ";\r\n");
            }
            foreach (string name in requestNames)
            {
                code.Append("        private string _request" + name + ";\r\n");
            }
            for (int i = 0; i < pathNames.Length; i++)
            {
                if (pathUsed[i])
                {
                    code.Append("        private string _" + pathNames[i] + ";\r\n");
                }
            }
            // The static-mode fields are always emitted, because GetUrl refers to them whether or
            // not the page uses them.
            code.Append("        private bool _isStaticMode;\r\n");
            code.Append("        private string _generateBaseFileName;\r\n");
            code.Append("        private bool _hasBaseFileName;\r\n");
            code.Append("        private string _generateFileExtension;\r\n");
            foreach (string name in _UsedUrlList)
            {
                code.Append("        private string _" + name + "Url;\r\n");
            }
            foreach (string name in UsedConnections)
            {
                code.Append("        private LordaTor.DBUtility.Connection _connection" + name + ";\r\n");
            }
            code.Append(_fieldDeclarations);
            code.Append("\r\n");

            // 构造函数：路径参数按固定顺序 site, physicalSite, virtualDirectory, physicalVirtualDirectory, application, physicalApplication, directory, physicalDirectory
            StringBuilder parameters = new StringBuilder();
            // The parameter list is known only after scanning the flags, so a placeholder is
            // written first and replaced afterwards. Example: if only sitePath and directoryPath
            // are used, the constructor becomes (string sitePath, string directoryPath).
            code.Append("        public " + className + "({--parameters--})\r\n        {\r\n");
            for (int i = 0; i < pathNames.Length; i++)
            {
                if (pathUsed[i])
                {
                    parameters.Append((parameters.Length > 0 ? ", " : "") + "string " + pathNames[i]);
                    code.Append("            this._" + pathNames[i] + " = " + pathNames[i] + ";\r\n");
                }
            }
            code.Replace("{--parameters--}", parameters.ToString());
            foreach (string name in UsedConnections)
            {
                // Each connection the page uses is obtained once, in the constructor.
                code.Append("            this._connection" + name + " = LordaTor.DBUtility.ConnectionPool.GetConnection(\"" + name + "\");\r\n");
            }
            code.Append("        }\r\n\r\n");

            if (isDisposable)
            {
                // The finalizer calls Dispose(false), which skips the dispose code; that code runs
                // only through an explicit Dispose call.
                code.Append("        ~" + className + "()\r\n        {\r\n            this.Dispose(false);\r\n        }\r\n\r\n");
                code.Append("        public void Dispose()\r\n        {\r\n            this.Dispose(true);\r\n            System.GC.SuppressFinalize(this);\r\n        }\r\n\r\n");
                code.Append("        protected virtual void Dispose(bool disposing)\r\n        {\r\n            if (disposing)\r\n            {\r\n");
                code.Append(DisposeCode);
                code.Append("            }\r\n        }\r\n\r\n");
            }

            code.Append("        public System.Text.StringBuilder GenerateActivePage()\r\n        {\r\n");
            code.Append("            this._isStaticMode = false;\r\n            this.Load();\r\n            return this.Result;\r\n        }\r\n\r\n");
            code.Append("        public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)\r\n        {\r\n");
            code.Append("            this._isStaticMode = true;\r\n");
            code.Append("            this._hasBaseFileName = baseFileName != null;\r\n");
            // When baseFileName is null, the base file name given at compile time is used instead,
            // and _hasBaseFileName stays false. This selects the parameter-encoding branch of
            // GetUrl.
            code.Append("            this._generateBaseFileName = baseFileName == null ? " + ToStringLiteral(baseFileName) + " : baseFileName;\r\n");
            code.Append("            this._generateFileExtension = extension;\r\n            this.Load();\r\n");
            // The static file name is the page's own URL in static mode, which is GetUrl with no
            // key.
            code.Append("            fileName = this.GetUrl(null, null);\r\n            return this.Result;\r\n        }\r\n\r\n");

            // Load：先合并请求参数（表单优先），再生成地址，最后执行页面主体
            code.Append("        private void Load()\r\n        {\r\n");
            foreach (string name in requestNames)
            {
                // A non-null form value takes precedence over the query string; multiple form
                // values are joined with commas.
                code.Append("            this._request" + name + " = this.Form" + name + " != null ? LordaTor.Text.Join(this.Form" + name + ", \",\") : this.QueryString" + name + ";\r\n");
            }
            foreach (string name in _UsedUrlList)
            {
                // An empty name stores the page's full URL. Any other name stores the base URL
                // without that key, followed by the bare name. Example: with cat=3 in the request,
                // name "pageno" gives "list.ashx?cat=3&pageno".
                code.Append(name == "" ? "            this._Url = this.GetUrl(null, null);\r\n" : "            this._" + name + "Url = this.GetBaseUrl(\"" + name + "\") + \"" + name + "\";\r\n");
            }
            code.Append("            System.Text.StringBuilder result = this.Result;\r\n");
            // Clears Result, so calling a Generate method again does not add to the previous
            // output.
            code.Append("            if (result.Length > 0)\r\n            {\r\n                result.Remove(0, result.Length);\r\n            }\r\n");
            code.Append(body);
            code.Append("        }\r\n\r\n");

            // GetBaseUrl/GetUrl：带上页面用到的地址参数，替换 key 的值
            code.Append("        private string GetBaseUrl(string key)\r\n        {\r\n");
            // The base URL starts as "<baseFileName>.ashx?". Each non-empty parameter other than
            // key is then appended as name=encoded value&. Example: base "list", cat "3", key
            // "pageno" gives "list.ashx?cat=3&".
            code.Append("            string url = " + ToStringLiteral(baseFileName + ".ashx?") + ";\r\n");
            foreach (string name in urlNames)
            {
                // A request name reads the merged _request field; any other name reads its
                // QueryString field.
                string value = requestNames.Contains(name) ? "this._request" + name : "this.QueryString" + name;
                code.Append("            if (key != \"" + name + "\" && !string.IsNullOrEmpty(" + value + "))\r\n            {\r\n");
                code.Append("                url += \"" + name + "=\" + System.Web.HttpUtility.UrlEncode(" + value + ") + \"&\";\r\n            }\r\n");
            }
            code.Append("            return url;\r\n        }\r\n\r\n");
            code.Append("        private string GetUrl(string key, string value)\r\n        {\r\n");
            code.Append("            if (this._isStaticMode)\r\n            {\r\n");
            code.Append("                string fileName = this._generateBaseFileName;\r\n");
            // 给定文件名（如 CMS 发布时的 ""、"news/"）时文件名里只加页码，空的或以“/”结尾的加 index：第 1 页 index.shtml，第 3 页 indexpageno3.shtml
            code.Append("                if (this._hasBaseFileName)\r\n                {\r\n");
            // The page number is the value passed in when key is pageno. Otherwise it is the
            // current pageno if the page uses one, and null if it does not.
            code.Append("                    string pageNo = key == \"pageno\" ? value : " + (urlNames.Contains("pageno") ? (requestNames.Contains("pageno") ? "this._requestpageno" : "this.QueryStringpageno") : "null") + ";\r\n");
            code.Append("                    if (!string.IsNullOrEmpty(pageNo) && pageNo != \"1\")\r\n                    {\r\n");
            code.Append("                        fileName += (fileName == \"\" || fileName.EndsWith(\"/\") ? \"index\" : \"\") + \"pageno\" + pageNo;\r\n                    }\r\n");
            // Only the page's own file name (key or value null) gets "index" added to an empty
            // base name or one ending in "/". Example: base "news/" on page 1 gives "news/index"
            // plus the extension.
            code.Append("                    if (key == null || value == null)\r\n                    {\r\n");
            code.Append("                        fileName += fileName == \"\" || fileName.EndsWith(\"/\") ? \"index\" : \"\";\r\n                    }\r\n");
            // A link to another page with an empty base name returns ".". Example: base "", key
            // "pageno", value "1" skips the page number and returns ".".
            code.Append("                    else if (fileName == \"\")\r\n                    {\r\n                        return \".\";\r\n                    }\r\n");
            // No extension is added when a key is given without a value, or when the name ends in
            // "/". Example: base "news/", key "pageno", value "3" gives "news/indexpageno3" plus
            // the extension.
            code.Append("                    return key != null && value == null || fileName.EndsWith(\"/\") ? fileName : fileName + this._generateFileExtension;\r\n                }\r\n");
            // Without a base name, each parameter name and its encoded value are appended directly
            // to the class-name base. Example: base "list", cat "3", GetUrl("pageno","2") gives
            // "listcat3pageno2" plus the extension.
            foreach (string name in urlNames)
            {
                string value = requestNames.Contains(name) ? "this._request" + name : "this.QueryString" + name;
                code.Append("                if (key != \"" + name + "\" && !string.IsNullOrEmpty(" + value + "))\r\n                {\r\n");
                code.Append("                    fileName += \"" + name + "\" + System.Web.HttpUtility.UrlEncode(" + value + ");\r\n                }\r\n");
            }
            code.Append("                if (key != null && value != null)\r\n                {\r\n                    fileName += key + System.Web.HttpUtility.UrlEncode(value);\r\n                }\r\n");
            code.Append("                return fileName + this._generateFileExtension;\r\n            }\r\n");
            code.Append("            string url = this.GetBaseUrl(key);\r\n");
            // With no value, the key is left out and the trailing "?" or "&" is trimmed, so the
            // page's own URL has no empty query.
            code.Append("            if (value == null)\r\n            {\r\n                return url.TrimEnd('?', '&');\r\n            }\r\n");
            // Otherwise the key and its encoded value are appended. Example: "list.ashx?cat=3&"
            // becomes "list.ashx?cat=3&pageno=2".
            code.Append("            return url + key + \"=\" + System.Web.HttpUtility.UrlEncode(value);\r\n        }\r\n\r\n");

            code.Append(_extraText);
            code.Append("    }\r\n}\r\n");
            return code;
        }
        #endregion

        #region 预览
        /// <summary>
        /// 在内存中编译页面代码，生成动态页面。
        /// </summary>
        public StringBuilder PreviewActivePage(string code, string sitePath, string physicalSitePath, string virtualDirectoryPath, string physicalVirtualDirectoryPath, string applicationPath, string physicalApplicationPath, string directoryPath, string physicalDirectoryPath)
        {
            // The order of the paths must match the lower-case name table in CreatePreviewPage,
            // which selects the constructor arguments by position.
            object page = CreatePreviewPage(code, new string[] { sitePath, physicalSitePath, virtualDirectoryPath, physicalVirtualDirectoryPath, applicationPath, physicalApplicationPath, directoryPath, physicalDirectoryPath });
            try
            {
                // The finally block disposes a disposable page even when generating the page
                // throws.
                return (StringBuilder)Invoke(page, "GenerateActivePage", null);
            }
            finally
            {
                if (page is IDisposable)
                {
                    ((IDisposable)page).Dispose();
                }
            }
        }

        /// <summary>
        /// 在内存中编译页面代码，生成静态页面。
        /// </summary>
        public StringBuilder PreviewStaticPage(string code, string sitePath, string physicalSitePath, string virtualDirectoryPath, string physicalVirtualDirectoryPath, string applicationPath, string physicalApplicationPath, string directoryPath, string physicalDirectoryPath, string baseFileName, string extension)
        {
            object page = CreatePreviewPage(code, new string[] { sitePath, physicalSitePath, virtualDirectoryPath, physicalVirtualDirectoryPath, applicationPath, physicalApplicationPath, directoryPath, physicalDirectoryPath });
            try
            {
                // The out fileName slot is passed as null, and the file name it receives is not
                // read.
                return (StringBuilder)Invoke(page, "GenerateStaticPage", new object[] { null, baseFileName, extension });
            }
            finally
            {
                if (page is IDisposable)
                {
                    ((IDisposable)page).Dispose();
                }
            }
        }

        private static object Invoke(object page, string method, object[] arguments)
        {
            try
            {
                // The method is looked up by name among the public methods.
                // TargetInvocationException is unwrapped so the caller sees the exception the page
                // threw.
                return page.GetType().GetMethod(method).Invoke(page, arguments);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// 编译并创建页面对象：构造参数按名称取路径，请求中的 QueryString/Form 值填入同名字段。
        /// </summary>
        private object CreatePreviewPage(string code, string[] paths)
        {
            // A null output path compiles in memory. Compile errors are thrown with the first
            // error and the full list, but without template names because no templates are passed.
            CompilerResults results = Compile(null, new string[] { code });
            if (results.Errors.HasErrors)
            {
                string message, allMessage;
                GetErrors(results, new string[] { code }, null, out message, out allMessage);
                throw new Exception(message + "\r\n" + allMessage);
            }
            Type type = null;
            // The first public class is taken as the page class.
            foreach (Type item in results.CompiledAssembly.GetTypes())
            {
                if (item.IsPublic && item.IsClass)
                {
                    type = item;
                    break;
                }
            }
            string[] pathNames = new string[] { "sitepath", "physicalsitepath", "virtualdirectorypath", "physicalvirtualdirectorypath", "applicationpath", "physicalapplicationpath", "directorypath", "physicaldirectorypath" };
            // The first constructor is used. GenerateClass emits exactly one.
            ConstructorInfo constructor = type.GetConstructors()[0];
            ParameterInfo[] parameters = constructor.GetParameters();
            object[] arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // Each parameter name is lower-cased and looked up in the name table. Example:
                // "directoryPath" becomes "directorypath", index 6, so paths[6] is passed.
                arguments[i] = paths[Array.IndexOf(pathNames, parameters[i].Name.ToLower())];
            }
            object page = constructor.Invoke(arguments);
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            // Outside a web request, the QueryString and Form fields stay null.
            if (context != null)
            {
                foreach (FieldInfo field in type.GetFields())
                {
                    if (field.Name.StartsWith("QueryString"))
                    {
                        // Substring(11) removes the "QueryString" prefix, leaving the lower-case
                        // parameter name used as the collection key.
                        field.SetValue(page, context.Request.QueryString[field.Name.Substring(11)]);
                    }
                    else if (field.Name.StartsWith("Form"))
                    {
                        // Substring(4) removes "Form". GetValues returns every value for that key,
                        // which matches the string[] field type.
                        field.SetValue(page, context.Request.Form.GetValues(field.Name.Substring(4)));
                    }
                }
            }
            return page;
        }
        #endregion

        #region cs→dll
        /// <summary>
        /// 编译c#源代码，引用框架程序集和 bin 目录中的dll；outputPath 为 null 时在内存中生成。
        /// </summary>
        private CompilerResults Compile(string outputPath, string[] sources)
        {
            CompilerParameters parameters = new CompilerParameters();
            // With no output path, the assembly is generated in memory only, which is how previews
            // compile.
            parameters.GenerateInMemory = outputPath == null;
            if (outputPath != null)
            {
                parameters.OutputAssembly = outputPath;
            }
            parameters.ReferencedAssemblies.AddRange(new string[] { "System.dll", "System.Data.dll", "System.Xml.dll", "System.Web.dll", "System.Drawing.dll", "System.Configuration.dll" });
            if (!string.IsNullOrEmpty(PhysicalBinPath) && System.IO.Directory.Exists(PhysicalBinPath))
            {
                foreach (string file in System.IO.Directory.GetFiles(PhysicalBinPath, "*.dll"))
                {
                    // The dll being built is not referenced, so an older copy of the same output
                    // is not passed to the compiler.
                    if (outputPath != null && System.IO.Path.GetFileName(file).ToLower() == System.IO.Path.GetFileName(outputPath).ToLower())
                    {
                        continue;
                    }
                    try
                    {
                        // GetAssemblyName throws for files that are not .NET assemblies; those
                        // files are skipped instead of breaking the compile.
                        AssemblyName.GetAssemblyName(file);
                        parameters.ReferencedAssemblies.Add(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                // The provider is disposed after compiling; the returned results stay valid.
                return provider.CompileAssemblyFromSource(parameters, sources);
            }
        }

        /// <summary>
        /// 错误源（第一个错误）和详细（全部错误及所在行）。警告不算错误。
        /// 第 i 段源代码编译时的文件名是 *.i.cs：由它找到错误所在的源代码和模板（templates 为 null 时不写模板）。
        /// </summary>
        private static void GetErrors(CompilerResults results, string[] sources, string[] templates, out string message, out string allMessage)
        {
            message = null;
            StringBuilder all = new StringBuilder();
            foreach (CompilerError error in results.Errors)
            {
                // Warnings are skipped, so message stays null when there are only warnings.
                if (error.IsWarning)
                {
                    continue;
                }
                int index;
                // Reads the source index from the file name. Example: "abc.2.cs" without its
                // extension is "abc.2", whose extension ".2" gives index 2. If parsing fails, the
                // index is -1, and neither the template nor the source line can be added.
                if (!int.TryParse(System.IO.Path.GetExtension(System.IO.Path.GetFileNameWithoutExtension(error.FileName ?? "")).TrimStart('.'), out index))
                {
                    index = -1;
                }
                // Produces "template (line,column) CSxxxx: text"; the template prefix is present
                // only when templates are given and the index is known.
                string text = (index >= 0 && templates != null ? templates[index] + " " : "") + "(" + error.Line + "," + error.Column + ") " + error.ErrorNumber + ": " + error.ErrorText;
                if (message == null)
                {
                    message = text;
                }
                all.Append(text + "\r\n");
                string[] lines = index >= 0 ? sources[index].Split('\n') : new string[0];
                if (error.Line > 0 && error.Line <= lines.Length)
                {
                    all.Append("    " + lines[error.Line - 1].Trim() + "\r\n");
                }
            }
            allMessage = all.ToString();
        }

        private CsToDllResult CompileToDll(string codePath, string dllPath, string[] sources, string[] templates)
        {
            CsToDllResult result = new CsToDllResult();
            // CodePath is kept for display only; in CompileToDll it may hold several paths joined
            // together.
            result.CodePath = codePath;
            result.DllPath = dllPath;
            try
            {
                CompilerResults results = Compile(dllPath, sources);
                result.IsSucceed = !results.Errors.HasErrors;
                if (!result.IsSucceed)
                {
                    GetErrors(results, sources, templates, out result.ErrorMessage, out result.AllErrorMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Compile itself, such as file-system errors, are recorded in the
                // result instead of propagating.
                result.ErrorMessage = ex.Message;
                result.AllErrorMessage = ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// 把一段c#代码编译为指定的dll，失败时抛出异常。
        /// </summary>
        public string CompileDll(string dllPath, string code)
        {
            // The dll path also serves as the code path, and no templates are passed, so errors
            // show only positions and source lines.
            CsToDllResult result = CompileToDll(dllPath, dllPath, new string[] { code }, null);
            if (!result.IsSucceed)
            {
                throw new Exception(result.ErrorMessage + "\r\n" + result.AllErrorMessage);
            }
            return "编译成功：" + dllPath;
        }

        /// <summary>
        /// 删除目录中以 prefix 开头的文件（不区分大小写）。
        /// </summary>
        public static void DeleteFiles(string physicalDirectoryPath, string prefix)
        {
            // A missing directory deletes nothing; a null prefix throws because prefix.ToLower is
            // called.
            if (!System.IO.Directory.Exists(physicalDirectoryPath))
            {
                return;
            }
            foreach (string file in System.IO.Directory.GetFiles(physicalDirectoryPath))
            {
                // Matching ignores case for both the file name and the prefix.
                if (System.IO.Path.GetFileName(file).ToLower().StartsWith(prefix.ToLower()))
                {
                    System.IO.File.Delete(file);
                }
            }
        }

        /// <summary>
        /// 命名空间整理：以数字开头的段前加下划线。
        /// </summary>
        public static string TransFormSpace(string space)
        {
            // Prefixes segments that start with a digit. Example: "Site.2news" becomes
            // "Site._2news"; empty segments are left as they are.
            string[] parts = space.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0 && char.IsDigit(parts[i][0]))
                {
                    parts[i] = "_" + parts[i];
                }
            }
            return string.Join(".", parts);
        }
        #endregion

        #region 编译全部/目录/文件
        /// <summary>
        /// 一个esp页面：相对目录、文件名和生成的代码。
        /// </summary>
        private class EspPage
        {
            /// <summary>
            /// Relative directory with a trailing "/", or "" for the template root.
            /// </summary>
            public string Path;
            public string FileName;
            public string NameSpacePath;
            public string ClassName;
            /// <summary>
            /// Set only when source files were written; until then the template path stands in for
            /// it in dll results.
            /// </summary>
            public string CsPath;
            /// <summary>
            /// Null until conversion succeeds; pages with null Code are left out of dll
            /// compilation.
            /// </summary>
            public string Code;
        }

        public CompileResult CompileAll(bool isGenerateSourceFile)
        {
            // Starts at the template root and includes every subdirectory.
            return CompileDirectory(isGenerateSourceFile, "", true);
        }

        public CompileResult CompileDirectory(bool isGenerateSourceFile, string path, bool isIncludeChildDirectory)
        {
            List<EspPage> pages = new List<EspPage>();
            FindPages(pages, path ?? "", isIncludeChildDirectory);
            return Compile(isGenerateSourceFile, pages);
        }

        public CompileResult CompileFile(bool isGenerateSourceFile, string basePath, string fileName)
        {
            List<EspPage> pages = new List<EspPage>();
            pages.Add(NewPage(basePath ?? "", fileName));
            return Compile(isGenerateSourceFile, pages);
        }

        private string PhysicalPath(string path)
        {
            return PhysicalTemplatePath + path.Replace('/', System.IO.Path.DirectorySeparatorChar);
        }

        private void FindPages(List<EspPage> pages, string path, bool isIncludeChildDirectory)
        {
            string physicalPath = PhysicalPath(path);
            // Files and subdirectories are sorted, so pages are collected in the same order every
            // time. A missing directory makes GetFiles throw.
            string[] files = System.IO.Directory.GetFiles(physicalPath, "*.esp");
            Array.Sort(files);
            foreach (string file in files)
            {
                pages.Add(NewPage(path, System.IO.Path.GetFileName(file)));
            }
            if (isIncludeChildDirectory)
            {
                string[] directories = System.IO.Directory.GetDirectories(physicalPath);
                Array.Sort(directories);
                foreach (string directory in directories)
                {
                    // Child paths are built as parent + name + "/", keeping the trailing-slash
                    // form that PhysicalPath and NewPage expect.
                    FindPages(pages, path + System.IO.Path.GetFileName(directory) + "/", true);
                }
            }
        }

        private EspPage NewPage(string path, string fileName)
        {
            // Adds the trailing slash when it is missing, so that "news" and "news/" give the same
            // page.
            if (path.Length > 0 && !path.EndsWith("/"))
            {
                path += "/";
            }
            EspPage page = new EspPage();
            page.Path = path;
            page.FileName = fileName;
            // Slashes in the path become dots after DllName; the result goes through
            // Text.ToLetters, and trailing dots are trimmed, so the root path yields no empty last
            // segment.
            page.NameSpacePath = Text.ToLetters(DllName + "." + path.Replace("/", ".")).TrimEnd('.');
            // The class name is the file name without its last extension; a file name with no dot
            // makes Substring throw.
            page.ClassName = Text.ToLetters(fileName.Substring(0, fileName.LastIndexOf('.')));
            return page;
        }

        /// <summary>
        /// 第一步 esp→cs（写出 cs 和 ashx），第二步 cs→dll（按编译模式分组）。
        /// </summary>
        private CompileResult Compile(bool isGenerateSourceFile, List<EspPage> pages)
        {
            CompileResult result = new CompileResult();
            List<string> units = new List<string>();
            // First step: every selected page is converted, and each distinct unit name is
            // collected, so each dll is built once.
            foreach (EspPage page in pages)
            {
                EspToCsResult ecr = ConvertPage(isGenerateSourceFile, page);
                result.EspToCs.Add(ecr);
                string unit = UnitName(page);
                if (!units.Contains(unit))
                {
                    units.Add(unit);
                }
            }

            // 模式1和2的dll包含同一组的全部页面，未选中的页面也要转换
            List<EspPage> all = new List<EspPage>();
            if (CompileMode == 1 || CompileMode == 2)
            {
                // Modes 1 and 2 scan the whole template tree. Selected pages reuse their converted
                // code; unselected pages are converted again, without writing files, only if they
                // share a unit with a selected page.
                FindPages(all, "", true);
                foreach (EspPage page in all)
                {
                    EspPage done = pages.Find(p => p.Path == page.Path && p.FileName == page.FileName);
                    if (done != null)
                    {
                        page.Code = done.Code;
                        page.CsPath = done.CsPath;
                    }
                    else if (units.Contains(UnitName(page)))
                    {
                        // These conversions are not added to result.EspToCs; they only supply code
                        // for the shared dll.
                        ConvertPage(false, page);
                    }
                }
            }
            else
            {
                // Any other mode compiles just the selected pages, one unit per page.
                all = pages;
            }

            foreach (string unit in units)
            {
                List<string> sources = new List<string>();
                List<string> codePaths = new List<string>();
                List<string> templates = new List<string>();
                foreach (EspPage page in all)
                {
                    // Pages whose conversion failed have null Code and are left out of their unit.
                    if (UnitName(page) == unit && page.Code != null)
                    {
                        sources.Add(page.Code);
                        // When no .cs file was written, the template path is shown instead.
                        codePaths.Add(page.CsPath ?? PhysicalPath(page.Path + page.FileName));
                        templates.Add(page.Path + page.FileName);
                    }
                }
                if (sources.Count > 0)
                {
                    // The code paths are joined with "<br/>" for display, and the dll is written
                    // to the bin directory under the unit name.
                    result.CsToDll.Add(CompileToDll(string.Join("<br/>", codePaths.ToArray()), PhysicalBinPath + unit + ".dll", sources.ToArray(), templates.ToArray()));
                }
            }
            return result;
        }

        private string UnitName(EspPage page)
        {
            // Mode 1 puts every page into one dll named from DllName. Mode 2 uses one dll per
            // namespace, that is per directory. Otherwise there is one dll per class, for example
            // "Site.news.list" giving Site.news.list.dll.
            if (CompileMode == 1)
            {
                return Text.ToLetters(DllName);
            }
            if (CompileMode == 2)
            {
                return page.NameSpacePath;
            }
            return page.NameSpacePath + "." + page.ClassName;
        }

        private EspToCsResult ConvertPage(bool isGenerateSourceFile, EspPage page)
        {
            EspToCsResult result = new EspToCsResult();
            string physicalDirectoryPath = PhysicalPath(page.Path);
            result.EspPath = physicalDirectoryPath + page.FileName;
            try
            {
                // CurrentPath is set to the page's directory before conversion and keeps that
                // value afterwards.
                CurrentPath = page.Path;
                string content = System.IO.File.ReadAllText(result.EspPath, Encoding.UTF8);
                // The class name also serves as the base file name of generated URLs, and the
                // namespace is passed through TransFormSpace so that no segment starts with a
                // digit.
                CompilePageResult cpr = EqmlToCSharp(page.ClassName, TransFormSpace(page.NameSpacePath), page.ClassName, content);
                result.IsSucceed = cpr.IsSucceed;
                result.ErrorMessage = cpr.ErrorMessage;
                result.AllErrorMessage = cpr.AllErrorMessage;
                if (cpr.IsSucceed)
                {
                    // Code is set only on success, so failed pages stay null and are left out of
                    // their dll.
                    page.Code = cpr.Code.ToString();
                    if (isGenerateSourceFile)
                    {
                        result.CsPath = physicalDirectoryPath + page.ClassName + ".cs";
                        result.AshxPath = physicalDirectoryPath + page.ClassName + ".ashx";
                        System.IO.File.WriteAllText(result.CsPath, page.Code, Encoding.UTF8);
                        // The .ashx points at the same namespace-qualified class, with the
                        // namespace fixed by TransFormSpace as it is in the code.
                        System.IO.File.WriteAllText(result.AshxPath, "<%@ WebHandler Language=\"C#\" Class=\"" + TransFormSpace(page.NameSpacePath) + "." + page.ClassName + "\" %>", Encoding.UTF8);
                        page.CsPath = result.CsPath;
                    }
                }
            }
            catch (Exception ex)
            {
                // Read and write failures, such as a missing template, are recorded for this page,
                // and the remaining pages are still converted.
                result.IsSucceed = false;
                result.ErrorMessage = ex.Message;
                result.AllErrorMessage = ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// 目标页面用到的地址参数名（QueryString、Form 和请求参数）。
        /// </summary>
        public string[] GetPageUrlKeys(string basePath, string fileName)
        {
            // The page is compiled with throwaway names only to fill the usage lists; CurrentPath
            // stays changed afterwards.
            CurrentPath = basePath ?? "";
            string content = System.IO.File.ReadAllText(PhysicalPath(CurrentPath + fileName), Encoding.UTF8);
            CompilePageResult result = EqmlToCSharp("page", "page", "page", content);
            if (!result.IsSucceed)
            {
                throw new Exception(result.ErrorMessage);
            }
            List<string> requestNames = Union(_UsedRequestStringList, _UsedRequestStringParseIntList, RequestParameterNames);
            // Unlike the URL names in GenerateClass, this list includes names read only from the
            // form. Names are lower-case and without duplicates.
            return Union(_UsedQueryStringStringList, _UsedFormStringList, requestNames).ToArray();
        }
        #endregion
    }
}
