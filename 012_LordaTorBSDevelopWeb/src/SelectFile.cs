/*
 * Serves a file picker that stays inside one template folder. The constructor maps the paths and
 * starts the connection pool services. It then restores the current folder from the session, else
 * from a cookie, else uses the template root. It reads the extension and exclusion filters from
 * the request or the session. Action handles navigation requests: it moves up a level or into a
 * subfolder, writes the GetData listing and ends the response. With no action, Load wraps the same
 * listing in a full page.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using LordaTor.IOUtility;
using LordaTor.WebUtility;

namespace LordaTor.BSDevelop.Web
{
    using DateTime = System.DateTime;
    using FileInfo = System.IO.FileInfo;

    /// <summary>
    /// 选择文件对话框类
    /// </summary>
    public class SelectFile
    {
        string _physicalApplicationPath;
        string _physicalBSDevelopPath;
        string _templatePath;
        string _physicalTemplatePath;
        /// <summary>
        /// _path is relative to the template folder, uses '/' separators and ends in '/', or is
        /// empty at the root. _physicalPath is the same folder on disk with '\' separators, so each
        /// change must update both, in the session too.
        /// </summary>
        string _path;
        string _physicalPath;
        /// <summary>
        /// _extension is compared with lowercased FileInfo.Extension values, which include the dot,
        /// so it matches only when given as, say, ".htm". _except is a lowercased relative file
        /// path to leave out of the listing.
        /// </summary>
        string _extension;
        string _except;
        public SelectFile(string applicationPath, string templatePath)
        {
            try
            {
                // A trailing '/' lets file and folder names be appended directly later on.
                if (applicationPath != "" && applicationPath[applicationPath.Length - 1] != '/')
                {
                    applicationPath += "/";
                }
                if (templatePath != "" && templatePath[templatePath.Length - 1] != '/')
                {
                    templatePath += "/";
                }
                // For the empty path a backslash is appended so that later joins such as
                // "language\\" form a subpath.
                _physicalApplicationPath = applicationPath == "" ? System.Web.HttpContext.Current.Request.MapPath(applicationPath) + "\\" : System.Web.HttpContext.Current.Request.MapPath(applicationPath);
                _physicalBSDevelopPath = System.Web.HttpContext.Current.Request.MapPath(".") + "\\";
                _templatePath = templatePath;
                _physicalTemplatePath = templatePath == "" ? System.Web.HttpContext.Current.Request.MapPath(templatePath) + "\\" : System.Web.HttpContext.Current.Request.MapPath(templatePath);
                Language.Load(_physicalApplicationPath + "language\\");
                // Connections taken from the pool during the request are released in the finally
                // block, which also runs when Response.End aborts the thread.
                DBUtility.ConnectionPool.StartService(_physicalApplicationPath, _physicalBSDevelopPath + "develop.config");
                DBUtility.ConnectionPool.StartService(_physicalApplicationPath, _physicalApplicationPath + "application.config");
                //若指向自身应用程序，要判断权限
                if (applicationPath == "../")
                {
                    Login.CheckPermision(_physicalBSDevelopPath);
                }

                //取出路径相关数据
                if (CurrentContext.GetSession(ref _path, "Path2"))
                {
                    CurrentContext.GetSession(ref _physicalPath, "PhysicalPath2");
                }
                else if (CurrentContext.GetCookie(ref _path, "BSDevelop2", "path"))
                {                    
                    _path = HttpUtility.UrlDecode(_path);
                    // The cookie path is decoded and mapped to disk by swapping separators. It is
                    // only accepted after the existence and IsInTemplate test below.
                    _physicalPath = _physicalTemplatePath + _path.Replace('/', '\\');
                    CurrentContext.WriteSession("Path2", _path);
                    CurrentContext.WriteSession("PhysicalPath2", _physicalPath);
                }
                else
                {
                    _path = "";
                    _physicalPath = _physicalTemplatePath;
                    CurrentContext.WriteSession("Path2", _path);
                    CurrentContext.WriteSession("PhysicalPath2", _physicalPath);
                }
                // Any restored folder that is gone or lies outside the template resets the picker
                // to the root.
                if (!LordaTor.IOUtility.Directory.Exists(_physicalPath) || !IsInTemplate(_physicalPath))
                {
                    _path = "";
                    _physicalPath = _physicalTemplatePath;
                    CurrentContext.WriteSession("Path2", _path);
                    CurrentContext.WriteSession("PhysicalPath2", _physicalPath);
                }

                //取出其它数据
                if (CurrentContext.GetRequest(ref _extension, "extension"))
                {
                    CurrentContext.WriteSession("extension", _extension);
                }
                else
                {
                    CurrentContext.GetSession(ref _extension, "extension");
                }
                if (CurrentContext.GetRequest(ref _except, "except"))
                {
                    _except = HttpUtility.UrlDecode(_except).ToLower();
                    CurrentContext.WriteSession("except", _except);
                }
                else
                {
                    CurrentContext.GetSession(ref _except, "except");
                }
                //执行
                Action();
                // This runs only when no _action was posted, because Action ends the response
                // otherwise.
                CurrentContext.WriteResponse(Load());
            }
            finally
            {
                //回收数据库连接
                LordaTor.DBUtility.ConnectionPool.RecycleCurentThreadConnections();
            }
        }
        //执行
        void Action()
        {
            string action = "";
            if (System.Web.HttpContext.Current.Request["_action"] != null)
            {
                // Any _action value, even one not known here, ends the response after this block
                // without writing the page.
                action = System.Web.HttpContext.Current.Request["_action"].ToString();
                if (action == "toparent")
                {
                    if (_path != "")
                    {
                        // Moving up trims the last segment, e.g. "a/b/" becomes "a/b" and then
                        // "a/", while "a/" becomes "".
                        _path = _path.TrimEnd('/');
                        if (_path.Contains("/"))
                        {
                            _path = _path.Substring(0, _path.LastIndexOf('/') + 1);
                        }
                        else
                        {
                            _path = "";
                        }
                        // This cuts the physical path after its second-to-last backslash, e.g.
                        // "C:\tpl\a\b\" becomes "C:\tpl\a\". At the root nothing changes.
                        _physicalPath = _physicalPath.Substring(0, _physicalPath.TrimEnd('\\').LastIndexOf('\\') + 1);
                        // The cookie lasts 30 days and is scoped to the application path, so the
                        // folder survives a new session.
                        CurrentContext.WriteCookie("BSDevelop2", new String[] { "path" }, new String[] { HttpUtility.UrlEncode(_path) }
                            , DateTime.Now.AddDays(30), System.Web.HttpContext.Current.Request.ApplicationPath);
                        CurrentContext.WriteSession("Path2", _path);
                        CurrentContext.WriteSession("PhysicalPath2", _physicalPath);
                    }
                    CurrentContext.WriteResponse(GetData());                    
                }
                else if (action == "open")
                {
                    string fileName = System.Web.HttpContext.Current.Request["Name"].ToString();
                    // Slashes are trimmed so that Name joins as a single segment after the current
                    // path.
                    fileName = System.Web.HttpContext.Current.Server.UrlDecode(fileName).Trim('/');
                    // An unknown name, or one leading out of the template, leaves the folder
                    // unchanged, and the current listing is returned again.
                    if (LordaTor.IOUtility.Directory.Exists(_physicalPath + fileName + "\\") && IsInTemplate(_physicalPath + fileName + "\\"))
                    {
                        //打开子目录
                        _path += fileName + "/";
                        _physicalPath += fileName + "\\";
                        CurrentContext.WriteCookie("BSDevelop2", new String[] { "path" }, new String[] { HttpUtility.UrlEncode(_path) }
                            , DateTime.Now.AddDays(30), System.Web.HttpContext.Current.Request.ApplicationPath);
                        CurrentContext.WriteSession("Path2", _path);
                        CurrentContext.WriteSession("PhysicalPath2", _physicalPath);
                    }
                    CurrentContext.WriteResponse(GetData());
                }
                // The listing has already been written, so ending here stops the constructor from
                // also writing the HTML page.
                System.Web.HttpContext.Current.Response.End();
            }
        }
        //判断路径是否位于模板目录内
        bool IsInTemplate(string physicalPath)
        {
            try
            {
                // Both paths pass through GetFullPath to resolve ".." and get a single trailing
                // backslash. Without that slash, "C:\tpl2\" would pass as inside "C:\tpl".
                string basePath = System.IO.Path.GetFullPath(_physicalTemplatePath.Replace('\\', '/')).Replace('/', '\\').TrimEnd('\\') + "\\";
                string fullPath = System.IO.Path.GetFullPath(physicalPath.Replace('\\', '/')).Replace('/', '\\').TrimEnd('\\') + "\\";
                if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    return false;
                // The part after the template prefix is also scanned for literal ".." segments. A
                // path shorter than the prefix throws in Substring and ends up returning false.
                foreach (string part in physicalPath.Substring(_physicalTemplatePath.Length).Split('/', '\\'))
                {
                    if (part == "..")
                        return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        //创建并输出
        StringBuilder Load()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            builder.Append("<html>");
            builder.Append("<head>");
            builder.Append("<title>Norvex B/S开发平台</title>");
            builder.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
            builder.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
            builder.Append("<script src=\"utility.js\"></script>");
            builder.Append("<script src=\"selectfile.js\"></script>");
            builder.Append("<script>");
            // The listing array is embedded as the script variable ui, which CreateUI reads on
            // load.
            builder.Append("var ui=" + GetData() + ";");
            builder.Append("</script>");
            builder.Append("</head>");
            builder.Append("<body onload=\"CreateUI();\">");
            builder.Append("</body>");
            builder.Append("</html>");            
            return builder;
        }
        //取出展示数据
        StringBuilder GetData()
        {
            StringBuilder builder = new StringBuilder();
            DirectoryInfo dir = new DirectoryInfo(_physicalPath);
            DirectoryInfo[] dirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles();
            // The output is [relative path, template path plus relative path, 1 if a parent exists
            // or 0 at the root, [folder names], [file names]]. Each string is escaped for a
            // single-quoted script literal.
            builder.Append("[");
            builder.Append("'" + HttpUtility.JavaScriptStringEncode(_path) + "'");
            builder.Append(",'" + HttpUtility.JavaScriptStringEncode(_templatePath + _path) + "'");
            if (_path != "")
            {
                builder.Append(",1");
            }
            else
            {
                builder.Append(",0");
            }
            builder.Append(",[");

            // pos counts the entries already written, so a comma precedes every entry except the
            // first.
            int pos = 0;
            for (int i = 0; i < dirs.Length; i++)
            {
                // Folders named "bin" or "BSDevelop" are hidden, with a case-sensitive comparison.
                if (dirs[i].Name != "bin" && dirs[i].Name != "BSDevelop")
                {
                    if (pos != 0)
                        builder.Append(",");
                    pos++;
                    builder.Append("'" + HttpUtility.JavaScriptStringEncode(dirs[i].Name) + "'");
                }
            }

            builder.Append("]");
            builder.Append(",[");

            // With no extension every file is listed. The extension filter applies only when one
            // is set, and the exclusion only together with it.
            if (string.IsNullOrEmpty(_extension))
            {
                for (int i = 0; i < files.Length; i++)
                {
                    if (i != 0)
                        builder.Append(",");
                    builder.Append("'" + HttpUtility.JavaScriptStringEncode(files[i].Name) + "'");
                }
            }
            else if (string.IsNullOrEmpty(_except))
            {
                pos = 0;
                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].Extension.ToLower() == _extension)
                    {
                        if (pos != 0)
                            builder.Append(",");
                        pos++;
                        builder.Append("'" + HttpUtility.JavaScriptStringEncode(files[i].Name) + "'");
                    }
                }
            }
            else
            {
                pos = 0;
                for (int i = 0; i < files.Length; i++)
                {
                    // Here the lowercased relative path is matched, e.g. _path "pages/" and file
                    // "Index.htm" give "pages/index.htm", which is skipped when _except is exactly
                    // that.
                    if (files[i].Extension.ToLower() == _extension && _path.ToLower() + files[i].Name.ToLower() != _except)
                    {
                        if (pos != 0)
                            builder.Append(",");
                        pos++;
                        builder.Append("'" + HttpUtility.JavaScriptStringEncode(files[i].Name) + "'");
                    }
                }
            }

            builder.Append("]");
            builder.Append("]");
            return builder; 
        }
    }
}
