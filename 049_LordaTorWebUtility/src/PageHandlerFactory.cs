using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;

namespace LordaTor.WebUtility
{
    /// <summary>
    /// *.ashx 页面处理程序工厂：按请求路径找到页面类（appSettings 的 pagenamespace + 目录 + 文件名，不区分大小写，
    /// 多个命名空间用逗号分隔），按参数名传入构造函数参数，填写 QueryString*/Form* 字段，调用 GenerateActivePage() 并输出 Result。
    /// 没有页面类的 &lt;name&gt;verificationcode.ashx 输出验证码图片，并把验证码写入 Session[verificationcodeprefix + name]。
    /// </summary>
    public class PageHandlerFactory : IHttpHandlerFactory
    {
        /// <summary>
        /// Keys are lower-cased full type names. The cache holds every exported class with a public
        /// parameterless `GenerateActivePage`, not only the types requested so far.
        /// </summary>
        private static readonly Dictionary<string, Type> _pageTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Each dll path is tried at most once per app domain, so a dll replaced later under the
        /// same path is not loaded again here.
        /// </summary>
        private static readonly HashSet<string> _loadedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 返回请求路径对应的处理程序
        /// </summary>
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            // "~/admin/listaccount.ashx" → "admin/listaccount"
            string path = context.Request.AppRelativeCurrentExecutionFilePath.Substring(2);
            // Example: "admin/listaccount.ashx" becomes "admin/listaccount".
            path = path.Substring(0, path.Length - Path.GetExtension(path).Length);
            string className = LordaTor.Text.ToLetters(path.Replace('/', '.'));
            // Namespaces are tried in configured order, and the first one that matches wins. With
            // no setting, the single empty namespace makes the name start with a dot.
            foreach (string pageNamespace in (ConfigurationManager.AppSettings["pagenamespace"] ?? "").Split(','))
            {
                Type type = FindPageType(context, pageNamespace.Trim() + "." + className);
                if (type != null)
                {
                    return new PageHandler(type, path);
                }
            }
            // Example: "admin/loginverificationcode" gives "loginverificationcode". The session
            // key is the configured prefix plus this name in lower case.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (name.EndsWith("verificationcode", StringComparison.OrdinalIgnoreCase))
            {
                // This is reached only when no page class matched, so a real page class with this
                // name takes precedence.
                return new VerificationCodeHandler((ConfigurationManager.AppSettings["verificationcodeprefix"] ?? "") + name.ToLower());
            }
            if (ClientHandler.IsClientPage(name)) return new ClientHandler(name);
            throw new HttpException(404, "页面 " + path + ".ashx 不存在");
        }

        /// <summary>
        /// 处理程序用完后无需回收
        /// </summary>
        public void ReleaseHandler(IHttpHandler handler)
        {
        }

        /// <summary>
        /// 在已加载的程序集和 bin 目录的程序集中查找有 GenerateActivePage() 的类（不区分大小写）
        /// </summary>
        private static Type FindPageType(HttpContext context, string fullName)
        {
            lock (_pageTypes)
            {
                Type type;
                // A hit returns immediately. A miss triggers a full rescan on every such request,
                // including requests for names that do not exist.
                if (_pageTypes.TryGetValue(fullName.ToLower(), out type))
                {
                    return type;
                }
                // 第一次或找不到时，把尚未加载的 bin/*.dll（例如 CMS 运行时编译的模板）加载进来
                HashSet<string> loaded = new HashSet<string>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    loaded.Add(assembly.FullName);
                }
                string binPath = Path.Combine(HttpRuntime.AppDomainAppPath, "bin");
                if (System.IO.Directory.Exists(binPath))
                {
                    foreach (string file in System.IO.Directory.GetFiles(binPath, "*.dll"))
                    {
                        if (_loadedFiles.Add(file))
                        {
                            try
                            {
                                // `GetAssemblyName` throws `BadImageFormatException` for files
                                // that are not managed assemblies. Those are ignored, and other
                                // exceptions propagate.
                                if (!loaded.Contains(AssemblyName.GetAssemblyName(file).FullName))
                                {
                                    Assembly.LoadFrom(file);
                                }
                            }
                            catch (BadImageFormatException)
                            {
                            }
                        }
                    }
                }
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // `GetExportedTypes` is not supported on dynamic assemblies, so they are
                    // skipped.
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetExportedTypes();
                    }
                    catch (Exception)
                    {
                        // Assemblies whose types cannot be loaded are skipped instead of failing
                        // the request.
                        continue;
                    }
                    foreach (Type t in types)
                    {
                        // When two types differ only by case, the first one found keeps the key.
                        if (t.IsClass && !t.IsAbstract && t.FullName != null && t.GetMethod("GenerateActivePage", Type.EmptyTypes) != null && !_pageTypes.ContainsKey(t.FullName.ToLower()))
                        {
                            _pageTypes.Add(t.FullName.ToLower(), t);
                        }
                    }
                }
                // Still absent after the rescan means null, and the caller tries the next
                // namespace.
                _pageTypes.TryGetValue(fullName.ToLower(), out type);
                return type;
            }
        }

        /// <summary>
        /// 页面处理程序
        /// </summary>
        private class PageHandler : IHttpHandler, IRequiresSessionState
        {
            private readonly Type _type;
            /// <summary>
            /// The app-relative path without an extension, for example "admin/listaccount".
            /// </summary>
            private readonly string _path;

            public PageHandler(Type type, string path)
            {
                _type = type;
                _path = path;
            }

            public bool IsReusable
            {
                get { return false; }
            }

            public void ProcessRequest(HttpContext context)
            {
                object page = CreatePage(context);
                try
                {
                    foreach (FieldInfo field in _type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (field.Name.StartsWith("QueryString") && field.Name.Length > 11 && field.FieldType == typeof(string))
                        {
                            // For example, field `QueryStringid` receives `QueryString["id"]`. The
                            // length check skips a field named just "QueryString". A missing
                            // parameter sets null.
                            field.SetValue(page, context.Request.QueryString[field.Name.Substring(11)]);
                        }
                        else if (field.Name.StartsWith("Form") && field.Name.Length > 4 && field.FieldType == typeof(string[]))
                        {
                            // `Form*` fields must be `string[]` and receive every posted value, or
                            // null. Fields of other types are left as the constructor set them.
                            field.SetValue(page, context.Request.Form.GetValues(field.Name.Substring(4)));
                        }
                    }
                    // 用委托调用，页面的异常（包括 Response.End/Redirect 的 ThreadAbortException）原样抛出
                    Func<object> generateActivePage = (Func<object>)Delegate.CreateDelegate(typeof(Func<object>), page, _type.GetMethod("GenerateActivePage", Type.EmptyTypes));
                    object result;
                    try
                    {
                        result = generateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Response.End/Redirect：输出已生成的部分 Result（去掉首尾空白：模板的空行不接在页面自己 Write 的应答后面）
                        context.Response.Write(System.Convert.ToString(GetResult(page)).Trim());
                        return;
                    }
                    // A null return falls back to the page's `Result` member. Writing a null
                    // object outputs nothing.
                    context.Response.Write(result == null ? GetResult(page) : result.ToString());
                }
                finally
                {
                    IDisposable disposable = page as IDisposable;
                    if (disposable != null)
                    {
                        // Disposal runs in `finally`, so it happens even when construction of the
                        // output or the page itself throws.
                        disposable.Dispose();
                    }
                }
            }

            /// <summary>
            /// 按构造函数参数名传入路径：physicalApplicationPath、applicationPath（从页面目录到应用根目录的相对地址，如 admin/ 下为 "../"）、
            /// directoryPath（""）、physicalDirectoryPath、sitePath、physicalSitePath、virtualDirectoryPath、physicalVirtualDirectoryPath（同 CMS 生成的模板映射），
            /// 其他字符串参数取同名的 appSettings（没有时为 ""）
            /// </summary>
            private object CreatePage(HttpContext context)
            {
                // Only the first public constructor is used, and every one of its parameters is
                // supplied from the name rules below.
                ConstructorInfo constructor = _type.GetConstructors()[0];
                ParameterInfo[] parameters = constructor.GetParameters();
                object[] values = new object[parameters.Length];
                string physicalApplicationPath = Global.GetPhysicalApplicationPath();
                string applicationPath = "";
                // One "../" for each segment after the first. "login" gives "",
                // "admin/listaccount" gives "../", and "a/b/c" gives "../../".
                for (int i = _path.Split('/').Length; i > 1; i--)
                {
                    applicationPath += "../";
                }
                string siteID = context.Request.QueryString["siteid"];
                for (int i = 0; i < parameters.Length; i++)
                {
                    switch (parameters[i].Name)
                    {
                        case "physicalApplicationPath":
                            values[i] = physicalApplicationPath;
                            break;
                        case "applicationPath":
                            values[i] = applicationPath;
                            break;
                        case "directoryPath":
                            values[i] = "";
                            break;
                        case "physicalDirectoryPath":
                            // Example: the root plus "admin/listaccount" gives the physical
                            // "admin" directory with a trailing separator.
                            values[i] = Path.GetDirectoryName(physicalApplicationPath + _path) + Path.DirectorySeparatorChar;
                            break;
                        case "sitePath":
                            // A non-numeric `siteid` makes `int.Parse` throw, so the page is never
                            // constructed.
                            values[i] = siteID == null ? "/" : GetSiteUrl(int.Parse(siteID));
                            break;
                        case "physicalSitePath":
                            values[i] = siteID == null ? context.Request.PhysicalApplicationPath : "";
                            break;
                        case "virtualDirectoryPath":
                            // Always ends with one slash: "/" at the root, otherwise "/app/".
                            values[i] = context.Request.ApplicationPath == "/" ? "/" : context.Request.ApplicationPath + "/";
                            break;
                        case "physicalVirtualDirectoryPath":
                            values[i] = context.Request.PhysicalApplicationPath;
                            break;
                        default:
                            // Non-string parameters other than the named ones receive null.
                            values[i] = parameters[i].ParameterType == typeof(string) ? (ConfigurationManager.AppSettings[parameters[i].Name] ?? "") : null;
                            break;
                    }
                }
                return constructor.Invoke(values);
            }

            /// <summary>
            /// 站点地址：LordaTor.CMS.BLL.Utility.GetSiteUrl(siteID)（只有 CMS 有站点）
            /// </summary>
            private static string GetSiteUrl(int siteID)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // The type is looked up by name at run time in every loaded assembly. If none
                    // defines it, "/" is returned.
                    Type utility = assembly.GetType("LordaTor.CMS.BLL.Utility");
                    if (utility != null)
                    {
                        return (string)utility.GetMethod("GetSiteUrl", new Type[] { typeof(int) }).Invoke(null, new object[] { siteID });
                    }
                }
                return "/";
            }

            private object GetResult(object page)
            {
                // A public field named `Result` is preferred. Failing that, a public property of
                // that name is used, and null is returned when neither exists.
                FieldInfo field = _type.GetField("Result");
                if (field != null)
                {
                    return field.GetValue(page);
                }
                PropertyInfo property = _type.GetProperty("Result");
                return property == null ? null : property.GetValue(page, null);
            }
        }

        /// <summary>
        /// 验证码图片处理程序
        /// </summary>
        private class VerificationCodeHandler : IHttpHandler, IRequiresSessionState
        {
            private readonly string _sessionKey;

            public VerificationCodeHandler(string sessionKey)
            {
                _sessionKey = sessionKey;
            }

            public bool IsReusable
            {
                get { return false; }
            }

            public void ProcessRequest(HttpContext context)
            {
                // 页面的验证码输入框 maxlength 为 5
                string code = LordaTor.Random.NextCode(5);
                // Each image request overwrites the stored code, so only the most recently shown
                // image matches.
                context.Session[_sessionKey] = code;
                context.Response.ContentType = "image/gif";
                // No caching, so a reload always fetches a new image whose code matches the
                // session.
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                context.Response.BinaryWrite(LordaTor.DrawingUtility.Image.GenerateVerificationCode(code));
            }
        }
    }
}
