/*
 * Serves one request of a browser-based template editor. The constructor resolves the web, editor,
 * template and bin folders, works out the current template folder and file from session, cookie or
 * request, and then either runs a posted "_action" command or renders an editing page. Action
 * answers each recognised command with a short script, array literal or message and then ends the
 * response, so Load is reached only for plain page requests. Names taken from the request are
 * checked with IsInTemplatePath, and the chosen folder is kept in session as Path and PhysicalPath
 * for later requests. Database connections used by the request are recycled in the constructor's
 * finally block.
 */
using System;
using System.Web;
using System.Text;
using System.Xml;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.BSDevelop.BLL;

namespace LordaTor.BSDevelop.Web
{
    /// <summary>
    /// Does all of its work in the constructor: creating an instance handles the current
    /// HttpContext request and writes the whole response, so it has no public members to call
    /// afterwards.
    /// </summary>
    public class Edit
    {
        /// <summary>
        /// Virtual application path with a trailing '/' (or empty); the value "../" switches on
        /// administrator mode throughout the class.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;
        /// <summary>
        /// Physical folder of the executing request, with a trailing backslash; develop.config and
        /// preview.ashx are read from here.
        /// </summary>
        private string _physicalBSDevelopPath;
        /// <summary>
        /// Virtual template root with a trailing '/' (or empty); Load prefixes it to _path for the
        /// BSDevelopPath hidden field.
        /// </summary>
        private string _templatePath;
        /// <summary>
        /// Physical template root; IsInTemplatePath treats it as the boundary that every
        /// request-supplied path must stay inside.
        /// </summary>
        private string _physicalTemplatePath;
        private string _physicalBinPath;
        /// <summary>
        /// Current folder relative to the template root, written with '/' separators and a trailing
        /// '/', or "" for the root itself, e.g. "news/".
        /// </summary>
        private string _path;
        /// <summary>
        /// Physical form of _path, built as _physicalTemplatePath plus _path with backslashes, so
        /// file names are appended to it directly.
        /// </summary>
        private string _physicalPath;
        /// <summary>
        /// File name without its extension once an existing file is opened; for example "list.esp"
        /// is stored as "list", with ".esp" in _extension.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Starts as "" rather than null because Load calls Replace on it, and the preview copy
        /// step can be skipped (for example under language/) while Load still renders a designer
        /// page.
        /// </summary>
        private string _previewPath = "";
        //客户端参数
        private string _content;
        /// <summary>
        /// Filled by the BLL calls through ref, then echoed to the client either as plain text or
        /// inside a script call.
        /// </summary>
        private string _message;
        /// <summary>
        /// Extension including its leading dot, such as ".esp"; it selects both the preview step
        /// and the page layout in Load.
        /// </summary>
        private string _extension;

        /// <summary>
        /// Parallel arrays describing control attributes, one entry per attribute at the same
        /// index; they come from the posted form or from Utility.GetControlData, and Load writes
        /// them back out as hidden inputs.
        /// </summary>
        private string[] _attributeName;
        private string[] _attributeType;
        private string[] _attributeTitle;
        private string[] _attributeDefaultValue;
        private string[] _attributeIsRequired;

        /// <summary>
        /// Heading shown on the page; it always starts with '/', followed by the relative folder
        /// and, when known, the file name, e.g. "/news/list.esp".
        /// </summary>
        private string _title;

        /// <summary>
        /// Runs the whole request: it resolves paths, checks permissions, restores the current
        /// folder, loads the file named in the request, dispatches commands, generates the preview
        /// handler and writes the page. Both arguments may be empty or lack a trailing slash;
        /// everything after the normalisation below relies on the trailing '/' because names are
        /// appended directly.
        /// </summary>
        public Edit(string applicationPath, string templatePath)
        {
            // The try/finally makes sure connection recycling runs even when Redirect or
            // Response.End stop the request by throwing ThreadAbortException part-way through.
            try
            {
                //调整传进来的路径
                if (applicationPath != "" && applicationPath[applicationPath.Length - 1] != '/')
                {
                    // For example "../templates" becomes "../templates/"; an empty string is left
                    // empty so it still maps to the current folder.
                    applicationPath = applicationPath + "/";
                }
                if (templatePath != "" && templatePath[templatePath.Length - 1] != '/')
                {
                    templatePath = templatePath + "/";
                }
                _applicationPath = applicationPath;
                // For a non-empty path the mapped result is used as is; for an empty path a
                // backslash is appended, so later concatenations such as _physicalApplicationPath
                // + "language\\" always find a separator.
                _physicalApplicationPath = applicationPath == "" ? HttpContext.Current.Request.MapPath(applicationPath) + "\\" : HttpContext.Current.Request.MapPath(applicationPath);
                // Mapping "." gives the folder of the executing request, which holds
                // develop.config, preview.ashx and the other editor files.
                _physicalBSDevelopPath = HttpContext.Current.Request.MapPath(".") + "\\";
                _templatePath = templatePath;
                _physicalTemplatePath = templatePath == "" ? HttpContext.Current.Request.MapPath(templatePath) + "\\" : HttpContext.Current.Request.MapPath(templatePath);
                // Unlike _physicalApplicationPath, this is taken from the real web application
                // root, so compiled output is aimed at the site's own bin folder whatever
                // applicationPath was passed.
                _physicalBinPath = HttpContext.Current.Request.PhysicalApplicationPath + "bin\\";
                //加载语言（全局）
                Language.Load(_physicalApplicationPath + "language\\");
                //开启数据库服务
                LordaTor.DBUtility.ConnectionPool.StartService(_physicalApplicationPath, _physicalBSDevelopPath + "develop.config");
                // The editor's own configuration is started before the application's; both come
                // from the folders resolved above, so these calls must stay after the path setup.
                LordaTor.DBUtility.ConnectionPool.StartService(_physicalApplicationPath, _physicalApplicationPath + "application.config");
                //检验用户权限
                if (applicationPath == "../")
                { //用户是否以Web管理员登录
                    // Only administrator mode ("../") demands the web administrator check; other
                    // hosts skip it and later get a menu reduced to the compile button.
                    Login.CheckPermision(_physicalBSDevelopPath);
                }
                //根据Session是否有目录，加载目录到 _path
                if (CurrentContext.GetSession(ref _path, "Path"))
                {
                    // The session keeps both the relative and the physical folder, so a folder
                    // restored from session is reused without being re-validated or rebuilt.
                    CurrentContext.GetSession(ref _physicalPath, "PhysicalPath");
                }
                else if (CurrentContext.GetCookie(ref _path, "BSDevelop", "path"))
                {
                    // Cookie values arrive URL-encoded, so the folder is decoded before it is
                    // mapped, e.g. "news%2Fdetail%2F" becomes "news/detail/".
                    _path = HttpUtility.UrlDecode(_path);
                    _physicalPath = _physicalTemplatePath + _path.Replace('/', '\\');
                    // A cookie folder that resolves outside the template root, such as "../../",
                    // falls back to the root instead of being used.
                    if (!IsInTemplatePath(_physicalPath))
                    {
                        _path = "";
                        _physicalPath = _physicalTemplatePath;
                    }
                    // Writing the result to session means later requests take the first branch and
                    // no longer read the cookie.
                    CurrentContext.WriteSession("Path", _path);
                    CurrentContext.WriteSession("PhysicalPath", _physicalPath);
                }
                else
                {
                    // With neither session nor cookie the editor starts at the template root, and
                    // that choice is stored in session as well.
                    _path = "";
                    _physicalPath = _physicalTemplatePath;
                    CurrentContext.WriteSession("Path", _path);
                    CurrentContext.WriteSession("PhysicalPath", _physicalPath);
                }
                // A BSDevelopExtension parameter marks a new file or a folder view: no file is
                // read, so _content stays null until the posted form supplies it.
                if (CurrentContext.GetRequest(ref _extension, "BSDevelopExtension"))
                { //添加文件
                    if (CurrentContext.GetRequest(ref _fileName, "BSDevelopName"))
                    {//添加指定文件名文件
                        // The new file's full name is validated before anything uses it; Redirect
                        // stops the request here, so _title is not set for a rejected name.
                        if (!IsInTemplatePath(_physicalPath + _fileName + _extension))
                        {
                            HttpContext.Current.Response.Redirect("index.ashx");
                        }
                        _title = '/' + _path + _fileName + _extension;
                    }
                    else
                    { //编辑目录
                        // With an extension but no name, the heading shows only the folder.
                        _title = '/' + _path;
                    }
                }
                else if (CurrentContext.GetRequest(ref _fileName, "BSDevelopName"))
                { //编辑文件
                    // BSDevelopName without an extension means an existing file: the name is
                    // decoded, validated, read, and then split into name and extension at its last
                    // dot.
                    _fileName = HttpContext.Current.Server.UrlDecode(_fileName);
                    //检查文件
                    if (!IsInTemplatePath(_physicalPath + _fileName) || !File.Exists(_physicalPath + _fileName))
                    {
                        HttpContext.Current.Response.Redirect("index.ashx");
                    }
                    _title = '/' + _path + _fileName;
                    _content = File.ReadString(_physicalPath + _fileName);
                    // The extension keeps its dot; for "detail.page.esc" the split happens at the
                    // last dot, giving ".esc" and "detail.page".
                    _extension = _fileName.Substring(_fileName.LastIndexOf("."));
                    _fileName = _fileName.Substring(0, _fileName.LastIndexOf("."));
                }
                //接收参数值
                Action();

                //生成预览ashx
                if (_extension == ".esp" || _extension == ".esc")
                {
                    //父目录有写权限的目录
                    if (!_path.StartsWith("bin/") && !_path.StartsWith("BSDevelop/") && !_path.StartsWith("language/"))
                    {
                        // Looks for the deepest folder of _path that also exists under the
                        // application root, so the handler lands as close to the template's own
                        // location as possible.
                        _previewPath = _path.Replace('/', '\\');
                        // Each pass removes one trailing folder. For "news\detail\": if it is
                        // missing, trimming gives "news\detail", the cut after the last backslash
                        // gives "news\", and if that is missing too the next pass yields "" (the
                        // application root), which ends the loop as long as the root exists.
                        while (!Directory.Exists(_physicalApplicationPath + _previewPath))
                        {
                            _previewPath = _previewPath.TrimEnd('\\');
                            if (_previewPath.IndexOf('\\') > -1)
                            {
                                _previewPath = _previewPath.Substring(0, _previewPath.LastIndexOf('\\') + 1);
                            }
                            else
                            {
                                _previewPath = "";
                            }
                        }
                        // The copy overwrites any earlier previewpage.ashx; Load passes the chosen
                        // folder to the page in the BSDevelopPreviewPath field with '/'
                        // separators.
                        File.Copy(_physicalBSDevelopPath + "preview.ashx", _physicalApplicationPath + _previewPath + "previewpage.ashx", true);
                    }
                }
                //载入客户端
                HttpContext.Current.Response.Write(Load());
            }
            finally
            {
                //回收当前Http请求对应的数据库连接
                LordaTor.DBUtility.ConnectionPool.RecycleCurentThreadConnections();
            }
        }

        /// <summary>
        /// Reads the posted form and runs the command named by "_action". Every command path ends
        /// with Response.End, so the caller's preview step and Load run only when no command was
        /// posted; without a command, the method only unpacks the attribute header of an .esc file.
        /// </summary>
        private void Action()
        {
            //检测Action指令
            string action = "";
            // Request[...] searches query string, form, cookies and server variables, so the
            // command may come from any of them.
            if (HttpContext.Current.Request["_action"] != null)
            {
                //接收参数值
                CurrentContext.GetForm(ref this._content, "BSDevelopContent");
                // The attribute arrays are posted as repeated fields with the same name, one value
                // per attribute; Load renders them back the same way.
                CurrentContext.GetForm(ref _attributeName, "BSDevelopAttributeName");
                CurrentContext.GetForm(ref _attributeType, "BSDevelopAttributeType");
                CurrentContext.GetForm(ref _attributeTitle, "BSDevelopAttributeTitle");
                CurrentContext.GetForm(ref _attributeDefaultValue, "BSDevelopAttributeDefaultValue");
                CurrentContext.GetForm(ref _attributeIsRequired, "BSDevelopAttributeIsRequired");
                // Receives compiler output or error detail from the compile and code-generation
                // calls.
                string outPath = null;
                //响应指令
                action = HttpContext.Current.Request["_action"].ToString();
                switch (action)
                {
                    case "save":
                        // Both branches send the same script; a success message gets a leading
                        // space and a failure does not, which is the only difference between them.
                        if (LordaTor.BSDevelop.BLL.Action.Save(ref _message, _physicalPath, _fileName + _extension, _attributeName, _attributeType, _attributeTitle, _attributeIsRequired, _attributeDefaultValue, _content))
                        {
                            CurrentContext.WriteResponse("<script>parent.SaveEnd(\" " + _message + "\");</script>");
                        }
                        else
                        {
                            CurrentContext.WriteResponse("<script>parent.SaveEnd(\"" + _message + "\");</script>");
                        }
                        break;
                    case "compileall":
                        // The timeout is counted in seconds, so compiling may run for up to an
                        // hour before ASP.NET aborts the request.
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        //响应指令
                        if (LordaTor.BSDevelop.BLL.Action.CompileAll(ref _message, ref outPath, _physicalBSDevelopPath, _physicalTemplatePath, _physicalBinPath, _applicationPath == "../"))
                        {
                            // On success the output is sent with a leading space before the
                            // application restarts, which mirrors the success marker used by save.
                            CurrentContext.WriteResponse(" " + outPath);
                            //编译后处理
                            CurrentContext.RestartApplication();
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "compiledirectory":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        bool isInc = false;
                        // isInc stays false when the request does not carry the flag, and it is
                        // passed as the directory compile's last argument.
                        CurrentContext.GetRequest(ref isInc, "isInc");
                        //响应指令
                        if (LordaTor.BSDevelop.BLL.Action.CompileDirectory(ref _message, ref outPath, _physicalBSDevelopPath, _physicalTemplatePath, _physicalBinPath, _applicationPath == "../", _path, isInc))
                        {
                            CurrentContext.WriteResponse(" " + outPath);
                            //编译后处理
                            CurrentContext.RestartApplication();
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "compilefile":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        //响应指令
                        if (LordaTor.BSDevelop.BLL.Action.CompileFile(ref _message, ref outPath, _physicalBSDevelopPath, _physicalTemplatePath, _physicalBinPath, _applicationPath == "../", _path, _fileName, _extension))
                        {
                            CurrentContext.WriteResponse(" " + outPath);
                            //编译后处理
                            CurrentContext.RestartApplication();
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "publish":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        //响应指令
                        if (LordaTor.BSDevelop.BLL.Action.Publish(ref _message, _physicalApplicationPath, _physicalBSDevelopPath, _physicalBinPath))
                        {
                            CurrentContext.WriteResponse(" " + _message);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        // Ends the response inside the case, ahead of the general Response.End
                        // after the switch.
                        HttpContext.Current.Response.End();
                        break;
                    case "getcode":
                        XmlDocument config = ConfigFile.Read(_physicalBSDevelopPath + "develop.config");
                        // The first dllname element's value attribute gives the root of the
                        // namespace; a missing element or attribute throws here.
                        string dllName = config.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;
                        string attributes = "";
                        CurrentContext.GetRequest(ref attributes, "BSDevelopAttributes");
                        string code = "";

                        // The folder becomes namespace parts, e.g. dllname "Site" and _path
                        // "news/" give "Site.news." before conversion; TrimEnd drops any trailing
                        // dots that are left, such as the one produced by the path's final slash.
                        string nameSpace = Text.ToLetters(dllName + "." + _path.Replace("/", ".")).TrimEnd('.');
                        string name = Text.ToLetters(_fileName);
                        // Converts the editor's markup to C#; the file name is passed both as the
                        // class name and the page name, and the attributes hidden field travels
                        // alongside the posted attribute arrays.
                        if (LordaTor.BSDevelop.BLL.Action.GetCode(ref _message, ref outPath, ref code, false, _physicalTemplatePath, _path, name, nameSpace, name, _extension, _attributeName, _attributeType, _attributeTitle, _attributeIsRequired, _attributeDefaultValue, _content, attributes))
                        {
                            // The code is HTML-encoded inside a textarea so the parent page can
                            // read it as text; GetCodeEnd receives 1 for success and 0 for
                            // failure.
                            code = "<html><body><textarea id=\"code\">" + HttpContext.Current.Server.HtmlEncode(code) + "</textarea></body></html><script>parent.GetCodeEnd(1,\"" + _message + "\");</script>";
                            CurrentContext.WriteResponse(code);
                        }
                        else
                        {
                            // On failure the error source and details are placed in the same
                            // textarea, so the parent page reads either case in one way.
                            code = "<html><body><textarea id=\"code\">" + HttpContext.Current.Server.HtmlEncode("<b>错误源：</b><br/>" + _message + "<br/><br/><b>详细：</b><br/>" + outPath) + "</textarea></body></html><script>parent.GetCodeEnd(0,\"eqml源代码转为c#源代码失败\");</script>";
                            CurrentContext.WriteResponse(code);
                        }
                        break;
                    case "getfields":
                        string script = "";
                        if (LordaTor.BSDevelop.BLL.Action.GetFields(ref _message, ref script))
                        {
                            CurrentContext.WriteResponse(script);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "getattributes":
                        string path = "";
                        // The attribute source is named by a path relative to the template root,
                        // URL-decoded when present; when it is absent the path stays "" and so
                        // points at the root itself.
                        if (CurrentContext.GetRequest(ref path, "path"))
                        {
                            path = HttpUtility.UrlDecode(path);
                        }
                        string[] titles = null;
                        string[] names = null;
                        string[] types = null;
                        string[] isrequireds = null;
                        string[] defaultvalues = null;
                        // A path outside the template folder ends the response with an empty body.
                        if (!IsInTemplatePath(_physicalTemplatePath + path.Replace("/", "\\")))
                        {
                            HttpContext.Current.Response.End();
                        }
                        if (LordaTor.BSDevelop.BLL.Action.GetControlAttributes(ref _message, ref isrequireds, ref types, ref names, ref defaultvalues, ref titles, _physicalTemplatePath + path.Replace("/", "\\")))
                        {
                            // Builds a JavaScript array of five-element arrays in the order name,
                            // title, type, isrequired, defaultvalue, e.g. two attributes give
                            // "[['a','A','text','1',''],['b','B','int','0','5']]". The other
                            // arrays are indexed by the length of types, so all five must have the
                            // same length.
                            string s = "[";
                            if (types != null)
                            {
                                for (int i = 0; i < types.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        s = s + "['" + names[i] + "','" + titles[i] + "','" + types[i] + "','" + isrequireds[i] + "','" + defaultvalues[i] + "']";
                                    }
                                    else
                                    {
                                        s = s + ",['" + names[i] + "','" + titles[i] + "','" + types[i] + "','" + isrequireds[i] + "','" + defaultvalues[i] + "']";
                                    }
                                }
                            }
                            // If types is null the result is "[]", an empty list rather than an
                            // error.
                            s = s + "]";
                            CurrentContext.WriteResponse(s);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        HttpContext.Current.Response.End();
                        break;
                    case "getpageurlkeys":
                        string[] pageUrlKeys = null;
                        string pageUrlPath = "";
                        string pageUrlFileName = "";
                        string pageUrlFolder = "";
                        if (CurrentContext.GetRequest(ref pageUrlFolder, "path"))
                        {
                            pageUrlFolder = HttpUtility.UrlDecode(pageUrlFolder);
                            // Splits at the last '/': "news/list.esp" gives folder "news/" and
                            // file "list.esp"; without a slash LastIndexOf returns -1, so the
                            // folder is "" and the whole value is the file name.
                            pageUrlPath = pageUrlFolder.Substring(0, pageUrlFolder.LastIndexOf('/') + 1);
                            pageUrlFileName = pageUrlFolder.Substring(pageUrlFolder.LastIndexOf('/') + 1);
                        }
                        // The whole decoded value is validated, not just the folder part; when
                        // "path" is missing it is "" and the template root itself passes the
                        // check.
                        if (!IsInTemplatePath(_physicalTemplatePath + pageUrlFolder.Replace("/", "\\")))
                        {
                            HttpContext.Current.Response.End();
                        }

                        if (LordaTor.BSDevelop.BLL.Action.GetPageUrlKeys(ref _message, ref pageUrlKeys, _physicalTemplatePath, pageUrlPath, pageUrlFileName))
                        {
                            // Writes the keys as a JavaScript array of quoted strings, e.g.
                            // "['id','page']", or "[]" when none are returned.
                            string s = "[";
                            if (pageUrlKeys != null)
                            {
                                for (int i = 0; i < pageUrlKeys.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        s = s + "'" + pageUrlKeys[i] + "'";
                                    }
                                    else
                                    {
                                        s = s + ",'" + pageUrlKeys[i] + "'";
                                    }
                                }
                            }
                            s = s + "]";
                            CurrentContext.WriteResponse(s);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        HttpContext.Current.Response.End();
                        break;

                }
                // Reached after every case, including an unknown command, so a posted command
                // never falls through to page rendering.
                HttpContext.Current.Response.End();
                return;
            }
            // Without a command, an .esc file whose text begins with the controlattribute element
            // is split into its attribute arrays and its remaining body; the arrays then reach
            // Load as hidden inputs, and only the body appears in the textarea.
            if (_extension == ".esc" && _content != null && _content.StartsWith("<eqml:controlattribute"))
            {
                _content = Utility.GetControlData(out _attributeIsRequired, out _attributeType, out _attributeName, out _attributeDefaultValue, out _attributeTitle, _content);
            }

        }
        /// <summary>
        /// Returns true when the path, once "." and ".." segments are resolved, lies inside the
        /// template root or is the root itself. The trailing backslash added to the base keeps a
        /// sibling like "tpl2\" from matching "tpl\". Example: root "D:\site\tpl\" with
        /// "D:\site\tpl\a\..\..\x.esp" resolves to "D:\site\x.esp", so the result is false. Any
        /// exception from path resolution, such as illegal characters, also gives false.
        /// </summary>
        private bool IsInTemplatePath(string physicalPath)
        {
            try
            {
                // Separators are switched to '/' for GetFullPath and back again, so both strings
                // are compared in the same backslash form.
                string basePath = System.IO.Path.GetFullPath(_physicalTemplatePath.Replace('\\', '/')).Replace('/', '\\');
                if (!basePath.EndsWith("\\"))
                {
                    basePath = basePath + "\\";
                }
                string fullPath = System.IO.Path.GetFullPath(physicalPath.Replace('\\', '/')).Replace('/', '\\');
                // The Equals branch covers a path naming the root without a trailing separator,
                // e.g. "D:\site\tpl" against base "D:\site\tpl\"; comparison ignores case.
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || (fullPath + "\\").Equals(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the full editing page. Extension and folder pick one of four layouts: .esp
        /// designer, .esc designer with attribute editing, a .cs view offering only the return
        /// button, and a plain text editor with save for everything else. The hidden fields send
        /// back the names the constructor and Action read on the next post.
        /// </summary>
        private StringBuilder Load()
        {
            XmlDocument config = ConfigFile.Read(_physicalBSDevelopPath + "develop.config");
            // The compile mode from develop.config is exposed to the page scripts as compileMode;
            // a missing element or a non-numeric mode makes this throw before any output is built.
            int compileMode = int.Parse(config.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
            StringBuilder sb = new StringBuilder();
            // The designer layouts test only bin/ and BSDevelop/; an .esp or .esc file in either
            // folder falls through to the plain editor at the end.
            if (!_path.StartsWith("bin/") && !_path.StartsWith("BSDevelop/") && _extension == ".esp")
            {
                sb.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                sb.Append("<html>");
                sb.Append("<head>");
                sb.Append("<title>示例B/S开发平台</title>");
                sb.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
                sb.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
                sb.Append("<script src=\"utility.js\"></script>");
                sb.Append("<script src=\"edit.js\"></script>");
                sb.Append("<script src=\"menu.js\"></script>");
                sb.Append("<script src=\"element.js\"></script>");
                sb.Append("<script src=\"inserttext.js\"></script>");
                sb.Append("<script>");
                sb.Append("var compileMode=" + compileMode + ";");
                sb.Append("var fields;");
                sb.Append("</script>");
                sb.Append("</head>");
                sb.Append("<body onload=\"CreateTool();\" onresize=\"ResetSize()\">");
                // Administrator mode gets the full menu, other hosts only the compile button; the
                // same test repeats in each layout.
                if (_applicationPath == "../")
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Publish();\">发布</button><button type=\"button\" onclick=\"Compile();\">编译</button><button type=\"button\" onclick=\"Set();\">设置</button><button type=\"button\" onclick=\"About();\">关于</button><button type=\"button\" onclick=\"Exit();\">退出</button></div>");
                }
                else
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Compile();\">编译</button></div>");
                }
                sb.Append("<div id=\"top\" class=\"top\">");
                // _title is inserted as it stands, while the textarea content and most hidden
                // values below go through HtmlEncode.
                sb.Append("<H1 id=\"title\">" + _title + "</H1>");
                sb.Append("</div>");
                sb.Append("<div id=\"main\">");
                sb.Append("<div id=\"tool\" style=\"display:block\"></div>");
                sb.Append("<pre id=\"editarea\">");
                sb.Append("<form id=\"client\" name=\"client\" method=\"post\" action=\"\">");
                sb.Append("<textarea name=\"BSDevelopContent\" wrap=\"off\" id=\"content\" class=\"editor\" onkeyup=\"TraceCursorPosition(this)\" onkeypress=\"TraceCursorPosition(this)\" onfocus=\"TraceCursorPosition(this)\" onselect=\"TraceCursorPosition(this)\" onmouseup=\"TraceCursorPosition(this)\">" + HttpContext.Current.Server.HtmlEncode(_content) + "</textarea>");
                sb.Append("<textarea id=\"code\" wrap=\"off\" readonly=\"readonly\"></textarea>");
                sb.Append("<br/>");
                sb.Append("<button id=\"controltool\" type=\"button\" onclick=\"Tool();\">隐藏工具箱</button> <button id=\"showdesign\" disabled=\"disabled\" type=\"button\" onclick=\"ShowDesign();\">eqml代码</button><button id=\"showcode\" type=\"button\" onclick=\"ShowCode();\">c#代码</button> <button id=\"preview\" type=\"button\" onclick=\"Preview();\">调试</button><button id=\"save\" type=\"button\" onclick=\"Save();\">保存</button><button id=\"cancel\" type=\"button\" onclick=\"Cancel();\">返回目录</button>");
                sb.Append("<br/>");
                // BSDevelopPath carries the virtual path and BSDevelopPath2 the path relative to
                // the template root, both for the page scripts.
                sb.Append("<input name=\"BSDevelopPath\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_templatePath + _path) + "\"/>");
                sb.Append("<input name=\"BSDevelopPath2\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_path) + "\"/>");
                sb.Append("<input name=\"BSDevelopPreviewPath\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_previewPath.Replace('\\', '/')) + "\"/>");
                sb.Append("<input name=\"BSDevelopName\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_fileName) + "\"/>");
                sb.Append("<input name=\"BSDevelopExtension\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_extension) + "\"/>");
                // Starts empty; the page scripts fill it before posting, and Action reads it only
                // for getcode.
                sb.Append("<input name=\"BSDevelopAttributes\" type=\"hidden\" value=\"\"/>");
                sb.Append("</form>");
                sb.Append("</pre>");
                sb.Append("</div>");
                sb.Append("<div id=\"bottom\">");
                sb.Append("<pre id=\"message\"></pre>");
                sb.Append("</div>");
                sb.Append("</body>");
                sb.Append("</html>");
            }
            else if (!_path.StartsWith("bin/") && !_path.StartsWith("BSDevelop/") && _extension == ".esc")
            {
                sb.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                sb.Append("<html>");
                sb.Append("<head>");
                sb.Append("<title>示例B/S开发平台</title>");
                sb.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
                sb.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
                sb.Append("<script src=\"utility.js\"></script>");
                sb.Append("<script src=\"edit.js\"></script>");
                sb.Append("<script src=\"menu.js\"></script>");
                sb.Append("<script src=\"element.js\"></script>");
                sb.Append("<script src=\"inserttext.js\"></script>");
                sb.Append("<script>");
                sb.Append("var compileMode=" + compileMode + ";");
                sb.Append("var fields;");
                sb.Append("</script>");
                sb.Append("</head>");
                sb.Append("<body onload=\"CreateTool();\" onresize=\"ResetSize()\">");
                if (_applicationPath == "../")
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Publish();\">发布</button><button type=\"button\" onclick=\"Compile();\">编译</button><button type=\"button\" onclick=\"Set();\">设置</button><button type=\"button\" onclick=\"About();\">关于</button><button type=\"button\" onclick=\"Exit();\">退出</button></div>");
                }
                else
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Compile();\">编译</button></div>");
                }
                sb.Append("<div id=\"top\" class=\"top\">");
                sb.Append("<H1 id=\"title\">" + _title + "</H1>");
                sb.Append("</div>");
                sb.Append("<div id=\"main\">");
                sb.Append("<div id=\"tool\" style=\"display:block\"></div>");
                sb.Append("<pre id=\"editarea\">");
                sb.Append("<form id=\"client\" name=\"client\" method=\"post\" action=\"\">");
                sb.Append("<textarea name=\"BSDevelopContent\" wrap=\"off\" id=\"content\" onkeyup=\"TraceCursorPosition(this)\" onkeypress=\"TraceCursorPosition(this)\" onfocus=\"TraceCursorPosition(this)\" onselect=\"TraceCursorPosition(this)\" onmouseup=\"TraceCursorPosition(this)\">" + HttpContext.Current.Server.HtmlEncode(_content) + "</textarea>");
                sb.Append("<textarea id=\"code\" wrap=\"off\" readonly=\"readonly\"></textarea>");
                sb.Append("<br/>");
                sb.Append("<button id=\"controltool\" type=\"button\" onclick=\"Tool();\">隐藏工具箱</button> <button id=\"showdesign\" disabled=\"disabled\" type=\"button\" onclick=\"ShowDesign();\">eqml代码</button><button id=\"showcode\" type=\"button\" onclick=\"ShowCode();\">c#代码</button> <button id=\"preview\" type=\"button\" onclick=\"Preview();\">调试</button><button type=\"button\" onclick=\"EditAttributes();\">编辑控件属性</button><button id=\"save\" type=\"button\" onclick=\"Save();\">保存</button><button id=\"cancel\" type=\"button\" onclick=\"Cancel();\">返回目录</button>");
                sb.Append("<br/>");
                sb.Append("<input name=\"BSDevelopPath\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_templatePath + _path) + "\"/>");
                sb.Append("<input name=\"BSDevelopPath2\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_path) + "\"/>");
                sb.Append("<input name=\"BSDevelopPreviewPath\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_previewPath.Replace('\\', '/')) + "\"/>");
                sb.Append("<input name=\"BSDevelopName\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_fileName) + "\"/>");
                sb.Append("<input name=\"BSDevelopExtension\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_extension) + "\"/>");
                sb.Append("<input name=\"BSDevelopAttributes\" type=\"hidden\" value=\"\"/>");
                // Writes one group of five hidden inputs per attribute, so the next post rebuilds
                // the parallel arrays in Action in the same order; the other four arrays must be
                // at least as long as _attributeName.
                if (_attributeName != null)
                {
                    for (int i = 0; i < _attributeName.Length; i++)
                    {
                        sb.Append("<input name=\"BSDevelopAttributeName\" type=\"hidden\" value=\"" + _attributeName[i] + "\"/>");
                        sb.Append("<input name=\"BSDevelopAttributeType\" type=\"hidden\" value=\"" + _attributeType[i] + "\"/>");
                        sb.Append("<input name=\"BSDevelopAttributeTitle\" type=\"hidden\" value=\"" + _attributeTitle[i] + "\"/>");
                        sb.Append("<input name=\"BSDevelopAttributeDefaultValue\" type=\"hidden\" value=\"" + _attributeDefaultValue[i] + "\"/>");
                        sb.Append("<input name=\"BSDevelopAttributeIsRequired\" type=\"hidden\" value=\"" + _attributeIsRequired[i] + "\"/>");
                    }
                }
                sb.Append("</form>");
                sb.Append("</pre>");
                sb.Append("</div>");
                sb.Append("<div id=\"bottom\">");
                sb.Append("<pre id=\"message\"></pre>");
                sb.Append("</div>");
                sb.Append("</body>");
                sb.Append("</html>");
            }
            else if (_extension == ".cs")
            {
                sb.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                sb.Append("<html>");
                sb.Append("<head>");
                sb.Append("<title>示例B/S开发平台</title>");
                sb.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
                sb.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
                sb.Append("<script src=\"utility.js\"></script>");
                sb.Append("<script src=\"edit.js\"></script>");
                sb.Append("<script>");
                sb.Append("var compileMode=" + compileMode + ";");
                sb.Append("var fields;");
                sb.Append("</script>");
                sb.Append("</head>");
                sb.Append("<body onload=\"ResetSize();\" onresize=\"ResetSize()\">");
                if (_applicationPath == "../")
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Publish();\">发布</button><button type=\"button\" onclick=\"Compile();\">编译</button><button type=\"button\" onclick=\"Set();\">设置</button><button type=\"button\" onclick=\"About();\">关于</button><button type=\"button\" onclick=\"Exit();\">退出</button></div>");
                }
                else
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Compile();\">编译</button></div>");
                }
                sb.Append("<div id=\"top\" class=\"top\">");
                sb.Append("<H1 id=\"title\">" + _title + "</H1>");
                sb.Append("</div>");
                sb.Append("<div id=\"main\">");
                // The .cs layout neither loads the toolbox scripts nor offers a save button, so
                // the file can be viewed and the user can only return to the folder list.
                sb.Append("<div id=\"tool\" style=\"display:hidden\"></div>");
                sb.Append("<pre id=\"editarea\">");
                sb.Append("<form name=\"client\" method=\"post\" action=\"\">");
                sb.Append("<textarea name=\"BSDevelopContent\" wrap=\"off\" id=\"content\">" + HttpContext.Current.Server.HtmlEncode(_content) + "</textarea>");
                sb.Append("<br/>");
                sb.Append("<button type=\"button\" onclick=\"Cancel();\">返回目录</button>");
                sb.Append("<br/>");
                sb.Append("<input name=\"BSDevelopPath\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_templatePath + _path) + "\"/>");
                sb.Append("<input name=\"BSDevelopName\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_fileName) + "\"/>");
                sb.Append("<input name=\"BSDevelopExtension\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_extension) + "\"/>");
                sb.Append("</form>");
                sb.Append("</pre>");
                sb.Append("</div>");
                sb.Append("<div id=\"bottom\">");
                sb.Append("<pre id=\"message\"></pre>");
                sb.Append("</div>");
                sb.Append("</body>");
                sb.Append("</html>");
            }
            else
            {
                sb.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                sb.Append("<html>");
                sb.Append("<head>");
                sb.Append("<title>示例B/S开发平台</title>");
                sb.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
                sb.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
                sb.Append("<script src=\"utility.js\"></script>");
                sb.Append("<script src=\"edit.js\"></script>");
                sb.Append("<script>");
                sb.Append("var compileMode=" + compileMode + ";");
                sb.Append("var fields;");
                sb.Append("</script>");
                sb.Append("</head>");
                sb.Append("<body onload=\"ResetSize();\" onresize=\"ResetSize()\">");
                if (_applicationPath == "../")
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Publish();\">发布</button><button type=\"button\" onclick=\"Compile();\">编译</button><button type=\"button\" onclick=\"Set();\">设置</button><button type=\"button\" onclick=\"About();\">关于</button><button type=\"button\" onclick=\"Exit();\">退出</button></div>");
                }
                else
                {
                    sb.Append("<div id=\"menu\"><button type=\"button\" onclick=\"Compile();\">编译</button></div>");
                }
                sb.Append("<div id=\"top\" class=\"top\">");
                sb.Append("<H1 id=\"title\">" + _title + "</H1>");
                sb.Append("</div>");
                sb.Append("<div id=\"main\">");
                // The fallback layout covers every other extension plus .esp and .esc files under
                // bin/ or BSDevelop/, with plain text editing and save.
                sb.Append("<div id=\"tool\" style=\"display:hidden\"></div>");
                sb.Append("<pre id=\"editarea\">");
                sb.Append("<form name=\"client\" method=\"post\" action=\"\">");
                sb.Append("<textarea name=\"BSDevelopContent\" wrap=\"off\" id=\"content\">" + HttpContext.Current.Server.HtmlEncode(_content) + "</textarea>");
                sb.Append("<br/>");
                sb.Append("<button type=\"button\" onclick=\"Save();\">保存</button><button type=\"button\" onclick=\"Cancel();\">返回目录</button>");
                sb.Append("<br/>");
                sb.Append("<input name=\"BSDevelopPath\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_templatePath + _path) + "\"/>");
                sb.Append("<input name=\"BSDevelopName\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_fileName) + "\"/>");
                sb.Append("<input name=\"BSDevelopExtension\" type=\"hidden\" value=\"" + HttpContext.Current.Server.HtmlEncode(_extension) + "\"/>");
                sb.Append("</form>");
                sb.Append("</pre>");
                sb.Append("</div>");
                sb.Append("<div id=\"bottom\">");
                sb.Append("<pre id=\"message\"></pre>");
                sb.Append("</div>");
                sb.Append("</body>");
                sb.Append("</html>");
            }
            // Returned as a StringBuilder; Response.Write on an object writes its ToString result.
            return sb;
        }
    }
}
