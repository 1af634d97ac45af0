/*
 * Serves every request to a web page that browses and edits a folder tree under a template root.
 * The constructor resolves the physical folders, starts connection pools and restores the current
 * folder and view mode from session, cookie or a default. It removes leftover previewpage.ashx
 * files, then runs Action; only a request without an _action field reaches Load, which renders the
 * full page. Action sends most file operations to BLL.Action and answers with the JavaScript array
 * that GetData builds for the current folder. GetData also fills the four parallel .esp arrays
 * that ExistAshxFileName, ExistCsFileName and GetClassName read, so those helpers only work after
 * GetData has run on the same instance. Session keys Path, PhysicalPath, view, PhysicalCopyPath
 * and PhysicalCutPath carry the state from one request to the next.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Text;
using System.IO;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.BSDevelop.BLL;

namespace LordaTor.BSDevelop.Web
{
    using DateTime = System.DateTime;
    using FileInfo = System.IO.FileInfo;

    /// <summary>
    /// All work happens in the constructor, so a new instance handles exactly one request, and
    /// every field below lives only for that request.
    /// </summary>
    public class Index
    {
        /// <summary>
        /// Application path with a trailing slash added. The value "../" turns on the permission
        /// check and is passed as a flag to both compile actions.
        /// </summary>
        private string _applicationPath;
        /// <summary>
        /// Physical folder of the application path. It is used for the language folder,
        /// application.config, previewpage.ashx cleanup and publishing.
        /// </summary>
        private string _physicalApplicationPath;
        /// <summary>
        /// Physical folder of the requested page, ending in a backslash; develop.config is read
        /// from here.
        /// </summary>
        private string _physicalBSDevelopPath;
        /// <summary>
        /// URL prefix of the browsable tree. GetData joins it with _path so the client gets a URL
        /// for the current folder.
        /// </summary>
        private string _templatePath;
        /// <summary>
        /// Physical root of the browsable tree. IsInTemplatePath keeps every current folder and
        /// every copy or cut selection inside it.
        /// </summary>
        private string _physicalTemplatePath;
        /// <summary>
        /// The bin folder of the hosting ASP.NET application, built from PhysicalApplicationPath
        /// rather than from the application path argument.
        /// </summary>
        private string _physicalBinPath;
        /// <summary>
        /// Current folder relative to the template root, with forward slashes. It is empty at the
        /// root and otherwise ends in "/", e.g. "pages/admin/".
        /// </summary>
        private string _path;
        /// <summary>
        /// Always _physicalTemplatePath plus _path with backslashes, e.g. "C:\tpl\" and
        /// "pages/admin/" give "C:\tpl\pages\admin\". Every change to _path rebuilds it.
        /// </summary>
        private string _physicalPath;
        /// <summary>
        /// View mode as the string "1", "2" or "3". Only "2" makes GetData add dates and sizes to
        /// each row.
        /// </summary>
        private string _view;
        /// <summary>
        /// Filled by reference by every BLL.Action call and copied into the response, on success as
        /// well as on failure.
        /// </summary>
        private string _message;

        /// <summary>
        /// These four arrays are indexed together, one slot per .esp file in the current folder.
        /// GetData fills them, and they stay null while the folder has no .esp file.
        /// </summary>
        private string[] _espFileName;
        private string[] _espClassName;
        private string[] _ashxFileName;
        private string[] _csFileName;

        /// <summary>
        /// Handles the whole request: it sets up paths and state, runs any requested action, and
        /// otherwise writes the page.
        /// </summary>
        public Index(string applicationPath, string templatePath)
        {
            // The finally block recycles the thread's pooled connections even when Action ends the
            // response. In ASP.NET, Response.End ends the request by throwing
            // ThreadAbortException, so this happens on almost every action request.
            try
            {
                // A trailing slash lets later code append relative folders straight away, e.g.
                // templatePath + _path. An empty argument stays empty and so points at the current
                // request folder.
                if (applicationPath != "" && applicationPath[applicationPath.Length - 1] != '/')
                {
                    applicationPath += "/";
                }
                if (templatePath != "" && templatePath[templatePath.Length - 1] != '/')
                {
                    templatePath += "/";
                }
                _applicationPath = applicationPath;
                // Only the mapped empty path gets a backslash appended. The code relies on the
                // mapped form of a slash-terminated path already ending in one, because file names
                // are concatenated directly onto it.
                _physicalApplicationPath = applicationPath == "" ? HttpContext.Current.Request.MapPath(applicationPath) + "\\" : HttpContext.Current.Request.MapPath(applicationPath);
                _physicalBSDevelopPath = HttpContext.Current.Request.MapPath(".") + "\\";
                _templatePath = templatePath;
                _physicalTemplatePath = templatePath == "" ? HttpContext.Current.Request.MapPath(templatePath) + "\\" : HttpContext.Current.Request.MapPath(templatePath);
                _physicalBinPath = HttpContext.Current.Request.PhysicalApplicationPath + "bin\\";

                // Language resources are loaded before any action runs, so messages produced by
                // BLL calls can use them.
                Language.Load(_physicalApplicationPath + "language\\");

                // Pools are started for both the tool's own develop.config and the application's
                // application.config, each against the application folder.
                ConnectionPool.StartService(_physicalApplicationPath, _physicalBSDevelopPath + "develop.config");
                ConnectionPool.StartService(_physicalApplicationPath, _physicalApplicationPath + "application.config");

                // The permission check runs only when the page sits one level below the
                // application, i.e. applicationPath is "../".
                if (applicationPath == "../")
                {
                    Login.CheckPermision(_physicalBSDevelopPath);
                }

                // The current folder is restored in this order: session, then the BSDevelop
                // cookie, then the template root. Both fallbacks write the result back into
                // session, so the next request takes the first branch.
                if (CurrentContext.GetSession(ref _path, "Path"))
                {
                    CurrentContext.GetSession(ref _physicalPath, "PhysicalPath");
                }
                else if (CurrentContext.GetCookie(ref _path, "BSDevelop", "path"))
                {
                    _path = HttpUtility.UrlDecode(_path);
                    // The cookie stores only the URL-encoded relative path. The physical path is
                    // rebuilt from the template root, so the cookie never supplies an absolute
                    // folder.
                    _physicalPath = _physicalTemplatePath + _path.Replace('/', '\\');
                    CurrentContext.WriteSession("Path", _path);
                    CurrentContext.WriteSession("PhysicalPath", _physicalPath);
                }
                else
                {
                    _path = "";
                    _physicalPath = _physicalTemplatePath;
                    CurrentContext.WriteSession("Path", _path);
                    CurrentContext.WriteSession("PhysicalPath", _physicalPath);
                }
                // This check runs whatever the source was. A folder that escapes the template root
                // (e.g. "../../x/") or no longer exists resets the state to the root, both in
                // fields and in session.
                if (!IsInTemplatePath(_physicalPath) || !IOUtility.Directory.Exists(_physicalPath))
                {
                    _path = "";
                    _physicalPath = _physicalTemplatePath;
                    CurrentContext.WriteSession("Path", _path);
                    CurrentContext.WriteSession("PhysicalPath", _physicalPath);
                }

                // View mode follows the same order. A cookie value is accepted only if it is
                // exactly "1", "2" or "3"; anything else falls back to "1".
                if (!CurrentContext.GetSession(ref _view, "view"))
                {
                    if (CurrentContext.GetCookie(ref _view, "BSDevelopView", "view") && (_view == "1" || _view == "2" || _view == "3"))
                    {
                        CurrentContext.WriteSession("view", _view);
                    }
                    else
                    {
                        _view = "1";
                        CurrentContext.WriteSession("view", 1);
                    }
                }

                // Walks from the current folder up to the application root, deleting
                // previewpage.ashx at each level. For _path "a/b/" it checks "a\b\", then "a\",
                // then "" (the root itself), and then stops. The paths are relative to
                // _physicalApplicationPath, not to the template root.
                string path = _path.Replace('/', '\\');
                while (true)
                {
                    if (IOUtility.File.Exists(_physicalApplicationPath + path + "previewpage.ashx"))
                    {
                        IOUtility.File.Delete(_physicalApplicationPath + path + "previewpage.ashx");
                    }
                    if (path == "")
                    {
                        break;
                    }
                    // The trailing backslash is trimmed first so that LastIndexOf finds the
                    // separator before the last folder name instead of the final one.
                    path = path.TrimEnd('\\');
                    if (path.IndexOf('\\') > -1)
                    {
                        path = path.Substring(0 , path.LastIndexOf('\\')+1);
                    }
                    else
                    {
                        path="";
                    }
                }

                // When the request has an _action field, Action writes its own reply and ends the
                // response, so Load only runs for plain page requests.
                Action();
                CurrentContext.WriteResponse(Load());
            }
            finally
            {
                ConnectionPool.RecycleCurentThreadConnections();
            }
        }

        /// <summary>
        /// Dispatches on the _action request field. Each branch writes a reply, and after the
        /// switch the response is always ended. Unknown action names write nothing but still end
        /// the response.
        /// </summary>
        private void Action()
        {
            string action = "";
            if (HttpContext.Current.Request["_action"] != null)
            {
                action = HttpContext.Current.Request["_action"].ToString();
                switch (action)
                {
                    // Moves up one level, e.g. "a/b/" becomes "a/" and "a/" becomes "". At the
                    // root nothing changes, and the current listing is still sent.
                    case "toparent":
                        if (!string.IsNullOrEmpty(_path))
                        {
                            _path = _path.TrimEnd('/');
                            if (_path.Contains("/"))
                            {
                                _path = _path.Substring(0, _path.LastIndexOf('/') + 1);
                            }
                            else
                            {
                                _path = "";
                            }
                            _physicalPath = _physicalTemplatePath + _path.Replace('/', '\\');
                            // The cookie keeps the folder for 30 days and is scoped to the
                            // application path, so a new session reopens the same folder.
                            CurrentContext.WriteCookie("BSDevelop", new string[] { "path" }, new string[] { HttpUtility.UrlEncode(_path) }, DateTime.Now.AddDays(30), HttpContext.Current.Request.ApplicationPath);
                            CurrentContext.WriteSession("Path", _path);
                            CurrentContext.WriteSession("PhysicalPath", _physicalPath);
                        }
                        CurrentContext.WriteResponse(GetData());
                        break;
                    case "open":
                        // The Name value is decoded and stripped of slashes at both ends. The
                        // folder is entered only if it stays inside the template root and exists;
                        // otherwise the state is unchanged and the current folder is listed again.
                        string path = HttpContext.Current.Request["Name"].ToString();
                        path = HttpContext.Current.Server.UrlDecode(path).Trim('/');
                        if (IsInTemplatePath(_physicalPath + path + "\\") && IOUtility.Directory.Exists(_physicalPath + path + "\\"))
                        {
                            _path = _path + path + "/";
                            _physicalPath = _physicalPath + path + "\\";
                            CurrentContext.WriteCookie("BSDevelop", new string[] { "path" }, new string[] { HttpUtility.UrlEncode(_path) }, DateTime.Now.AddDays(30), HttpContext.Current.Request.ApplicationPath);
                            CurrentContext.WriteSession("Path", _path);
                            CurrentContext.WriteSession("PhysicalPath", _physicalPath);
                        }
                        CurrentContext.WriteResponse(GetData());
                        break;
                    case "delete":
                        // Long-running actions raise the script timeout to 3600 seconds.
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        string[] deleteArray = null;
                        string physicalDeletePath = null;
                        // The delete field is a URL-encoded, pipe-separated list of names relative
                        // to the current folder, and empty entries are dropped. If the field is
                        // missing, a null array goes to BLL.Action.Delete.
                        if (CurrentContext.GetRequest(ref physicalDeletePath, "delete"))
                        {
                            physicalDeletePath = HttpUtility.UrlDecode(physicalDeletePath);
                            deleteArray = physicalDeletePath.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        if (BLL.Action.Delete(ref _message, _physicalPath, deleteArray))
                        {
                            // On success the reply is a two-element array literal of message and
                            // fresh listing; on failure it is the bare message.
                            CurrentContext.WriteResponse("['" + _message + "'," + GetData() + "]");
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "copy":
                        string[] copyArray = null;
                        string physicalCopyPath = null;
                        if (CurrentContext.GetRequest(ref physicalCopyPath, "copy"))
                        {
                            physicalCopyPath = HttpUtility.UrlDecode(physicalCopyPath);
                            copyArray = physicalCopyPath.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        // One name outside the template root rejects the whole selection, and the
                        // reply then matches an empty selection.
                        if (copyArray != null && !AllInTemplatePath(copyArray))
                        {
                            copyArray = null;
                        }
                        if (copyArray == null)
                        {
                            CurrentContext.WriteResponse("请选择要复制的文件或文件夹");
                            break;
                        }
                        // Joins the names into absolute paths separated by "|", e.g. "C:\t\a\"
                        // with ["x","y/z"] gives "C:\t\a\x|C:\t\a\y\z". These are the values that
                        // paste later splits again.
                        for (int i = 0; i < copyArray.Length; i++)
                        {
                            if (i == 0)
                            {
                                physicalCopyPath = _physicalPath + copyArray[0].Replace("/", "\\");
                            }
                            else
                            {
                                physicalCopyPath += "|" + _physicalPath + copyArray[i].Replace("/", "\\");
                            }
                        }
                        // Copy and cut are mutually exclusive: storing one removes the other, and
                        // GetData reports which one is pending.
                        CurrentContext.WriteSession("PhysicalCopyPath", physicalCopyPath);
                        CurrentContext.RemoveSession("PhysicalCutPath");
                        // Successful replies begin with a space while failure replies are the bare
                        // message; the same pattern runs through the other branches.
                        CurrentContext.WriteResponse(" 复制成功");
                        break;
                    case "cut":
                        string[] cutArray = null;
                        string physicalCutPath = null;
                        if (CurrentContext.GetRequest(ref physicalCutPath, "cut"))
                        {
                            physicalCutPath = HttpUtility.UrlDecode(physicalCutPath);
                            cutArray = physicalCutPath.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        if (cutArray != null && !AllInTemplatePath(cutArray))
                        {
                            cutArray = null;
                        }
                        if (cutArray == null)
                        {
                            CurrentContext.WriteResponse("请选择要剪切的文件或文件夹");
                            break;
                        }
                        for (int i = 0; i < cutArray.Length; i++)
                        {
                            if (i == 0)
                            {
                                physicalCutPath = _physicalPath + cutArray[0].Replace("/", "\\");
                            }
                            else
                            {
                                physicalCutPath += "|" + _physicalPath + cutArray[i].Replace("/", "\\");
                            }
                        }
                        // Stores the cut selection in the same joined absolute form as copy and
                        // clears any pending copy.
                        CurrentContext.WriteSession("PhysicalCutPath", physicalCutPath);
                        CurrentContext.RemoveSession("PhysicalCopyPath");
                        CurrentContext.WriteResponse(" 切剪成功");
                        break;
                    case "paste":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        string[] pasteArray = null;
                        bool cut = false;
                        string temp = null;
                        // A pending copy wins over a pending cut. The cut list is removed from
                        // session before Paste runs, so it is used once even if pasting fails,
                        // while a copy list stays and can be pasted again.
                        if (CurrentContext.GetSession(ref temp, "PhysicalCopyPath"))
                        {
                            temp = HttpUtility.UrlDecode(temp);
                            pasteArray = temp.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else if (CurrentContext.GetSession(ref temp ,"PhysicalCutPath"))
                        {
                            cut = true;
                            temp = HttpUtility.UrlDecode(temp);
                            pasteArray = temp.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                            CurrentContext.RemoveSession("PhysicalCutPath");
                        }
                        // When neither list is in session, Paste receives a null array and cut
                        // stays false.
                        if (BLL.Action.Paste(ref _message, _physicalPath, cut, pasteArray))
                        {
                            CurrentContext.WriteResponse("['" + _message + "'," + GetData() + "]");
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    // Both cancel actions just drop their session key; the next GetData then
                    // reports clipboard state 0 if the other key is also absent.
                    case "cancelcut":
                        CurrentContext.RemoveSession("PhysicalCutPath");
                        CurrentContext.WriteResponse(" 已取消剪切");
                        break;
                    case "cancelcopy":
                        CurrentContext.RemoveSession("PhysicalCopyPath");
                        CurrentContext.WriteResponse(" 已取消复制");
                        break;
                    case "adddirectory":
                        // The name is decoded only when present; an empty or missing name goes to
                        // BLL.Action.AddDirectory unchanged.
                        string directory = CurrentContext.GetRequest("Name");
                        if (!string.IsNullOrEmpty(directory))
                        {
                            directory = HttpContext.Current.Server.UrlDecode(directory);
                        }
                        if (BLL.Action.AddDirectory(ref _message, _physicalPath, directory))
                        {
                            CurrentContext.WriteResponse(" " + _message);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "addfile":
                        string file = CurrentContext.GetRequest("Name");
                        if (!string.IsNullOrEmpty(file))
                        {
                            file = HttpContext.Current.Server.UrlDecode(file);
                        }
                        if (BLL.Action.AddFile(ref _message, _physicalPath, file))
                        {
                            CurrentContext.WriteResponse(" " + _message);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "rename":
                        // Both names are decoded only when they were sent; a missing one stays
                        // null.
                        string oldName = null;
                        if (CurrentContext.GetRequest(ref oldName, "OldName"))
                        {
                            oldName = HttpContext.Current.Server.UrlDecode(oldName);
                        }
                        string name = null;
                        if (CurrentContext.GetRequest(ref name, "Name"))
                        {
                            name = HttpContext.Current.Server.UrlDecode(name);
                        }
                        string newNameLetters = "";
                        // Rename may return a second value in newNameLetters. When it is
                        // non-empty, the reply becomes a two-element array of message and that
                        // value.
                        if (BLL.Action.Rename(ref _message,ref newNameLetters, _physicalPath, oldName, name))
                        {
                            if (string.IsNullOrEmpty(newNameLetters))
                            {
                                CurrentContext.WriteResponse(" " + _message);
                            }
                            else
                            {
                                CurrentContext.WriteResponse("['" + _message + "','" + newNameLetters + "']");
                            }
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "zip":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        string[] zipArray = null;
                        string physicalZipPath = null;
                        if (CurrentContext.GetRequest(ref physicalZipPath, "zip"))
                        {
                            physicalZipPath = HttpUtility.UrlDecode(physicalZipPath);
                            zipArray = physicalZipPath.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        // The Name field is the archive file name in the current folder. zipArray
                        // holds the selected names, split the same way as for delete.
                        string zip = "";
                        if (CurrentContext.GetRequest(ref zip, "Name"))
                        {
                            zip = HttpContext.Current.Server.UrlDecode(zip);
                        }
                        if (BLL.Action.Zip(ref _message, _physicalPath, zipArray, zip))
                        {
                            // In view 2 the reply adds the archive size in bytes, read from the
                            // file just written, because that view shows sizes.
                            if (_view == "2")
                            {
                                FileInfo fileInfo = new FileInfo(_physicalPath + zip);
                                CurrentContext.WriteResponse("['" + _message + "'," + fileInfo.Length.ToString() + "]");
                            }
                            else
                            {
                                CurrentContext.WriteResponse(" " + _message);
                            }
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "unzip":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        string zipFileName = null;
                        if (CurrentContext.GetRequest(ref zipFileName, "Name"))
                        {
                            zipFileName = HttpContext.Current.Server.UrlDecode(zipFileName);
                        }
                        // Unpacking can add many entries, so success returns the full refreshed
                        // listing.
                        if (BLL.Action.UnZip(ref _message, _physicalPath, zipFileName))
                        {
                            CurrentContext.WriteResponse("['" + _message + "'," + GetData() + "]");
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "upload":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        string uploadFileName = null;
                        // Only the first posted file is handled. Its name is cut after the last
                        // backslash, so a client path like "C:\docs\a.txt" becomes "a.txt".
                        if (!string.IsNullOrEmpty(HttpContext.Current.Request.Files[0].FileName))
                        {
                            string filePath = HttpUtility.UrlDecode(HttpContext.Current.Request.Files[0].FileName);
                            uploadFileName = filePath.Substring(filePath.LastIndexOf("\\") + 1);
                        }
                        if (BLL.Action.Upload(ref _message, _physicalPath, uploadFileName, HttpContext.Current.Request.Files[0].InputStream))
                        {
                            string data = "";
                            FileInfo fileInfo = new FileInfo(_physicalPath + uploadFileName);
                            // Date and time come from the file's creation time and are not
                            // zero-padded, e.g. 9:05 becomes "9:5". This matches the format
                            // GetData uses for rows.
                            string lastWriteTime = fileInfo.CreationTime.Year.ToString() + "-" + fileInfo.CreationTime.Month.ToString() + "-" + fileInfo.CreationTime.Day.ToString();
                            string time = fileInfo.CreationTime.Hour.ToString() + ":" + fileInfo.CreationTime.Minute.ToString();
                            data = "['" + HttpUtility.JavaScriptStringEncode(fileInfo.Name) + "','" + lastWriteTime + "','" + time + "'," + fileInfo.Length + "]";
                            // The reply is a script that runs in the frame receiving the upload
                            // and calls UploadEnd on its parent window, with the message and
                            // either the new row or null.
                            CurrentContext.WriteResponse("<script>parent.UploadEnd(\"" + _message + "\"," + data + ");</script>");
                        }
                        else
                        {
                            CurrentContext.WriteResponse("<script>parent.UploadEnd(\"" + _message + "\",null);</script>");
                        }
                        break;
                    case "view":
                        // Any value other than "1", "2" or "3" becomes "1". The choice is kept in
                        // a 30-day cookie and in session, and the listing is rebuilt in the new
                        // layout.
                        _view = HttpContext.Current.Request["View"].ToString();
                        if (_view != "1" && _view != "2" && _view != "3")
                        {
                            _view = "1";
                        }
                        CurrentContext.WriteCookie("BSDevelopView", new string[] { "view" }, new string[] { _view }, DateTime.Now.AddDays(30), HttpContext.Current.Request.ApplicationPath);
                        CurrentContext.WriteSession("view", _view);
                        CurrentContext.WriteResponse(GetData());
                        break;
                    case "compileall":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        string compileResultFileName = null;
                        // The last argument tells CompileAll whether the page sits under "../". On
                        // success the reply is the listing and the result file name joined by
                        // "|-|", and then the application is restarted through CurrentContext.
                        if (BLL.Action.CompileAll(ref _message,ref compileResultFileName, _physicalBSDevelopPath, _physicalTemplatePath, _physicalBinPath, _applicationPath == "../"))
                        {
                            CurrentContext.WriteResponse(" " + GetData() + "|-|" + compileResultFileName);
                            CurrentContext.RestartApplication();
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "compiledirectory":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        string directoryCompileResultFileName = null;
                        bool isInc = false;
                        // isInc stays false when the request does not carry it.
                        CurrentContext.GetRequest(ref isInc ,"isInc");
                        // Unlike CompileAll, this passes the current relative folder so that only
                        // that part of the tree is compiled.
                        if (BLL.Action.CompileDirectory(ref _message,ref directoryCompileResultFileName, _physicalBSDevelopPath, _physicalTemplatePath, _physicalBinPath, _applicationPath == "../", _path, isInc))
                        {
                            CurrentContext.WriteResponse(" " + GetData() + "|-|" + directoryCompileResultFileName);
                            CurrentContext.RestartApplication();
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        break;
                    case "publish":
                        HttpContext.Current.Server.ScriptTimeout = 3600;
                        if (BLL.Action.Publish(ref _message, _physicalApplicationPath, _physicalBSDevelopPath, _physicalBinPath))
                        {
                            CurrentContext.WriteResponse(" " + GetData() + "|-|" + _message);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        // Publish ends the response inside its own branch, so the call after the
                        // switch is not reached for it.
                        HttpContext.Current.Response.End();
                        break;
                }
                // Ends every action request. Because Response.End throws, control jumps to the
                // constructor's finally and skips WriteResponse(Load()).
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Builds the full HTML page. The listing and compile mode are embedded as script
        /// variables, and the page body is built on the client by CreateUI.
        /// </summary>
        private StringBuilder Load()
        {
            XmlDocument config = IOUtility.ConfigFile.Read(_physicalBSDevelopPath + "develop.config");
            // Reads the mode attribute of the first compile element in develop.config. It is
            // written into the script without quotes, so it must be a valid JavaScript value.
            string compileMode = config.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value;
            StringBuilder html = new StringBuilder();
            html.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            html.Append("<html>");
            html.Append("<head>");
            html.Append("<title>示例B/S开发平台</title>");
            html.Append("<link rel=\"shortcut icon\" href=\"logo.ico\"/>");
            html.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"develop.css\"/>");
            html.Append("<script src=\"utility.js\"></script>");
            html.Append("<script src=\"index.js\"></script>");
            html.Append("<script>");
            html.Append("var compileMode=" + compileMode + ";");
            html.Append("var ui=" + GetData() + ";");
            html.Append("</script>");
            html.Append("</head>");
            html.Append("<body onload=\"CreateUI();\" onresize=\"ResetSize()\">");
            html.Append("</body>");
            html.Append("</html>");
            return html;
        }

        /// <summary>
        /// Builds a JavaScript array literal: relative path, folder URL, a not-root flag, clipboard
        /// state, four fixed placeholders, the folder rows, the file rows and the view. As a side
        /// effect it fills the .esp arrays used by the helpers below.
        /// </summary>
        private StringBuilder GetData()
        {
            // The application config file is regenerated on every listing, including after each
            // action that returns data.
            Utility.GenerateApplicationConfigFile(_physicalBSDevelopPath, _physicalApplicationPath);

            StringBuilder ui = new StringBuilder();
            DirectoryInfo directoryInfo = new DirectoryInfo(_physicalPath);
            DirectoryInfo[] directoryArray = directoryInfo.GetDirectories();
            FileInfo[] fileArray = directoryInfo.GetFiles();
            string path = "";
            string path2 = "";
            ui.Append("[");
            // Names and paths go through JavaScriptStringEncode because they sit inside
            // single-quoted script strings.
            ui.Append("'" + HttpUtility.JavaScriptStringEncode(_path) + "'");
            ui.Append(",'" + HttpUtility.JavaScriptStringEncode(_templatePath + _path) + "'");
            // The third element is 1 below the root and 0 at the root.
            if (_path != "")
            {
                ui.Append(",1");
            }
            else
            {
                ui.Append(",0");
            }
            // Clipboard state: 1 when a cut is pending, 2 when a copy is pending, 0 otherwise. Cut
            // is checked first, though the actions never keep both at once.
            if (CurrentContext.GetSession(ref path, "PhysicalCutPath"))
            {
                ui.Append(",1");
            }
            else if (CurrentContext.GetSession(ref path2, "PhysicalCopyPath"))
            {
                ui.Append(",2");
            }
            else
            {
                ui.Append(",0");
            }
            ui.Append(",0,0,0,''");
            // The first pass counts .esp files so the four arrays can be allocated at their exact
            // size. The extension test is case-sensitive, so ".ESP" is not counted.
            if (fileArray.Length > 0)
            {
                int i = 0;
                for (int j = 0; j < fileArray.Length; j++)
                {
                    if (fileArray[j].Extension == ".esp")
                    {
                        i++;
                    }
                }
                if (i > 0)
                {
                    _espFileName = new string[i];
                    _espClassName = new string[i];
                    _ashxFileName = new string[i];
                    _csFileName = new string[i];
                    i = 0;
                    for (int j = 0; j < fileArray.Length; j++)
                    {
                        if (fileArray[j].Extension == ".esp")
                        {
                            _espFileName[i] = fileArray[j].Name;
                            // The class name is Text.ToLetters applied to the name without its
                            // four-character ".esp" suffix. The companion .ashx and .cs names are
                            // that class name in lower case.
                            _espClassName[i] = Text.ToLetters(fileArray[j].Name.Remove(fileArray[j].Name.Length - 4));
                            _ashxFileName[i] = _espClassName[i].ToLower() + ".ashx";
                            _csFileName[i] = _espClassName[i].ToLower() + ".cs";
                            i++;
                        }
                    }
                }
            }
            // There are three row layouts: the template root, the "bin/" folder and any other
            // folder. Each one has a view 1/3 and a view 2 variant.
            if (_path == "")
            {
                if (_view == "1" || _view == "3")
                {
                    ui.Append(",[");
                    for (int i = 0; i < directoryArray.Length; i++)
                    {
                        // The BSDevelop folder is never listed at the root, and bin gets the flags
                        // ",1,0,0" instead of ",1,1,1".
                        if (directoryArray[i].Name == "BSDevelop")
                        {
                            continue;
                        }
                        // Rows can be skipped, so a separator is added only when the last appended
                        // character is not the opening bracket.
                        if (ui[ui.Length - 1] != '[')
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(directoryArray[i].Name) + "'");
                        if (directoryArray[i].Name == "bin")
                        {
                            ui.Append(",1,0,0");
                        }
                        else
                        {
                            ui.Append(",1,1,1");
                        }
                        ui.Append("]");
                    }
                    ui.Append("]");
                    ui.Append(",[");
                    string className = "";
                    bool hasClass = false;
                    for (int i = 0; i < fileArray.Length; i++)
                    {
                        className = "";
                        hasClass = false;
                        // Generated .ashx and .cs files that belong to an .esp file in this folder
                        // are hidden, and so is previewpage.ashx.
                        if (fileArray[i].Extension == ".ashx")
                        {
                            if (ExistAshxFileName(fileArray[i].Name))
                            {
                                continue;
                            }
                        }
                        else if (fileArray[i].Extension == ".cs")
                        {
                            if (ExistCsFileName(fileArray[i].Name))
                            {
                                continue;
                            }
                        }
                        else if (fileArray[i].Extension == ".esp")
                        {
                            // An .esp file counts as having a class only when both its .ashx and
                            // .cs companions exist. Such a row then carries flag 1 and the class
                            // name.
                            className = GetClassName(fileArray[i].Name);
                            if (IOUtility.File.Exists(_physicalPath + className + ".ashx") && IOUtility.File.Exists(_physicalPath + className + ".cs"))
                            {
                                hasClass = true;
                            }
                        }
                        if (ui[ui.Length - 1] != '[')
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(fileArray[i].Name) + "'");
                        if (hasClass)
                        {
                            ui.Append(",1,1,1,1,'" + className + "'");
                        }
                        else
                        {
                            // In view 1/3, a row without a class has one value fewer than a row
                            // with a class. In view 2 rows always include the class name slot,
                            // possibly as ''.
                            ui.Append(",1,1,1,0");
                        }
                        ui.Append("]");
                    }
                    ui.Append("]");
                }
                else if (_view == "2")
                {
                    string lastWriteTime = "";
                    string time = "";
                    ui.Append(",[");
                    for (int i = 0; i < directoryArray.Length; i++)
                    {
                        if (directoryArray[i].Name == "BSDevelop")
                        {
                            continue;
                        }
                        // Dates are year-month-day and times hour:minute, without zero padding,
                        // e.g. "9:5" for 9:05.
                        lastWriteTime = directoryArray[i].LastWriteTime.Year.ToString() + "-" + directoryArray[i].LastWriteTime.Month.ToString() + "-" + directoryArray[i].LastWriteTime.Day.ToString();
                        time = directoryArray[i].LastWriteTime.Hour.ToString() + ":" + directoryArray[i].LastWriteTime.Minute.ToString();
                        if (ui[ui.Length - 1] != '[')
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(directoryArray[i].Name) + "'");
                        if (directoryArray[i].Name == "bin")
                        {
                            ui.Append(",1,0,0");
                        }
                        else
                        {
                            ui.Append(",1,1,1");
                        }
                        // Only at the root do folder rows in view 2 end with an extra trailing 0
                        // after the time.
                        ui.Append(",'" + lastWriteTime + "','" + time + "',0");
                        ui.Append("]");
                    }
                    ui.Append("]");
                    ui.Append(",[");
                    string className = "";
                    bool hasClass = false;
                    for (int i = 0; i < fileArray.Length; i++)
                    {
                        className = "";
                        hasClass = false;
                        if (fileArray[i].Extension == ".ashx")
                        {
                            if (ExistAshxFileName(fileArray[i].Name))
                            {
                                continue;
                            }
                        }
                        else if (fileArray[i].Extension == ".cs")
                        {
                            if (ExistCsFileName(fileArray[i].Name))
                            {
                                continue;
                            }
                        }
                        else if (fileArray[i].Extension == ".esp")
                        {
                            className = GetClassName(fileArray[i].Name);
                            if (IOUtility.File.Exists(_physicalPath + className + ".ashx") && IOUtility.File.Exists(_physicalPath + className + ".cs"))
                            {
                                hasClass = true;
                            }
                        }
                        lastWriteTime = fileArray[i].LastWriteTime.Year.ToString() + "-" + fileArray[i].LastWriteTime.Month.ToString() + "-" + fileArray[i].LastWriteTime.Day.ToString();
                        time = fileArray[i].LastWriteTime.Hour.ToString() + ":" + fileArray[i].LastWriteTime.Minute.ToString();
                        if (ui[ui.Length - 1] != '[')
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(fileArray[i].Name) + "'");
                        if (hasClass)
                        {
                            ui.Append(",1,1,1,1,'" + className + "'");
                        }
                        else
                        {
                            ui.Append(",1,1,1,0,''");
                        }
                        ui.Append(",'" + lastWriteTime + "','" + time + "'," + fileArray[i].Length + "");
                        ui.Append("]");
                    }
                    ui.Append("]");
                }
            }
            else if (_path == "bin/")
            {
                // In bin nothing is hidden, so separators can follow the loop index.
                if (_view == "1" || _view == "3")
                {
                    ui.Append(",[");
                    for (int i = 0; i < directoryArray.Length; i++)
                    {
                        if (i != 0)
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(directoryArray[i].Name) + "'");
                        ui.Append(",1,1,1");
                        ui.Append("]");
                    }
                    ui.Append("]");
                    ui.Append(",[");
                    string fileLower;
                    for (int i = 0; i < fileArray.Length; i++)
                    {
                        if (i != 0)
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(fileArray[i].Name) + "'");
                        fileLower = fileArray[i].Name.ToLower();
                        // The name is lower-cased before this check, so it ignores case. The fixed
                        // list of platform assemblies gets all-zero flags, any other .dll gets
                        // ",0,1,0,0", and any other file ",1,1,1,0".
                        if (fileLower == "lordator.dll" ||
                            fileLower == "lordator.dbutility.dll" ||
                            fileLower == "mysql.data.dll" ||
                            fileLower == "lordator.ioutility.dll" ||
                            fileLower == "lordator.webutility.dll" ||
                            fileLower == "lordator.zip.dll" ||
                            fileLower == "lordator.eqmlcompiler.dll" ||
                            fileLower == "lordator.bsdevelop.web.dll" ||
                            fileLower == "lordator.bsdevelop.bll.dll" ||
                            fileLower == "lordator.bsdevelop.dal.dll")
                        {
                            ui.Append(",0,0,0,0");
                        }
                        else if (fileLower.EndsWith(".dll"))
                        {
                            ui.Append(",0,1,0,0");
                        }
                        else
                        {
                            ui.Append(",1,1,1,0");
                        }
                        ui.Append("]");
                    }
                    ui.Append("]");
                }
                else if (_view == "2")
                {
                    string lastWriteTime = "";
                    string time = "";
                    ui.Append(",[");
                    for (int i = 0; i < directoryArray.Length; i++)
                    {
                        lastWriteTime = directoryArray[i].LastWriteTime.Year.ToString() + "-" + directoryArray[i].LastWriteTime.Month.ToString() + "-" + directoryArray[i].LastWriteTime.Day.ToString();
                        time = directoryArray[i].LastWriteTime.Hour.ToString() + ":" + directoryArray[i].LastWriteTime.Minute.ToString();
                        if (i != 0)
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(directoryArray[i].Name) + "'");
                        ui.Append(",1,1,1");
                        ui.Append(",'" + lastWriteTime + "','" + time + "'");
                        ui.Append("]");
                    }
                    ui.Append("]");
                    ui.Append(",[");
                    string fileLower;
                    for (int i = 0; i < fileArray.Length; i++)
                    {
                        lastWriteTime = fileArray[i].LastWriteTime.Year.ToString() + "-" + fileArray[i].LastWriteTime.Month.ToString() + "-" + fileArray[i].LastWriteTime.Day.ToString();
                        time = fileArray[i].LastWriteTime.Hour.ToString() + ":" + fileArray[i].LastWriteTime.Minute.ToString();
                        if (i != 0)
                        {
                            ui.Append(",");
                        }
                        ui.Append("[");
                        ui.Append("'" + HttpUtility.JavaScriptStringEncode(fileArray[i].Name) + "'");
                        fileLower = fileArray[i].Name.ToLower();
                        if (fileLower == "lordator.dll" ||
                            fileLower == "lordator.dbutility.dll" ||
                            fileLower == "mysql.data.dll" ||
                            fileLower == "lordator.ioutility.dll" ||
                            fileLower == "lordator.webutility.dll" ||
                            fileLower == "lordator.zip.dll" ||
                            fileLower == "lordator.eqmlcompiler.dll" ||
                            fileLower == "lordator.bsdevelop.web.dll" ||
                            fileLower == "lordator.bsdevelop.bll.dll" ||
                            fileLower == "lordator.bsdevelop.dal.dll")
                        {
                            ui.Append(",0,0,0,0,''");
                        }
                        else if (fileLower.EndsWith(".dll"))
                        {
                            ui.Append(",0,1,0,0,''");
                        }
                        else
                        {
                            ui.Append(",1,1,1,0,''");
                        }
                        ui.Append(",'" + lastWriteTime + "','" + time + "'," + fileArray[i].Length + "");
                        ui.Append("]");
                    }
                    ui.Append("]");
                }
            }
            else if (_view == "1" || _view == "3")
            {
                ui.Append(",[");
                for (int i = 0; i < directoryArray.Length; i++)
                {
                    if (i != 0)
                    {
                        ui.Append(",");
                    }
                    ui.Append("[");
                    ui.Append("'" + HttpUtility.JavaScriptStringEncode(directoryArray[i].Name) + "'");
                    ui.Append(",1,1,1");
                    ui.Append("]");
                }
                ui.Append("]");
                ui.Append(",[");
                string className = "";
                bool hasClass = false;
                for (int i = 0; i < fileArray.Length; i++)
                {
                    className = "";
                    hasClass = false;
                    if (fileArray[i].Extension == ".ashx")
                    {
                        if (ExistAshxFileName(fileArray[i].Name))
                        {
                            continue;
                        }
                    }
                    else if (fileArray[i].Extension == ".cs")
                    {
                        if (ExistCsFileName(fileArray[i].Name))
                        {
                            continue;
                        }
                    }
                    else if (fileArray[i].Extension == ".esp")
                    {
                        className = GetClassName(fileArray[i].Name);
                        if (IOUtility.File.Exists(_physicalPath + className + ".ashx") && IOUtility.File.Exists(_physicalPath + className + ".cs"))
                        {
                            hasClass = true;
                        }
                    }
                    if (ui[ui.Length - 1] != '[')
                    {
                        ui.Append(",");
                    }
                    ui.Append("[");
                    ui.Append("'" + HttpUtility.JavaScriptStringEncode(fileArray[i].Name) + "'");
                    if (hasClass)
                    {
                        ui.Append(",1,1,1,1,'" + className + "'");
                    }
                    else
                    {
                        ui.Append(",1,1,1,0");
                    }
                    ui.Append("]");
                }
                ui.Append("]");
            }
            else if (_view == "2")
            {
                string lastWriteTime = "";
                string time = "";
                ui.Append(",[");
                for (int i = 0; i < directoryArray.Length; i++)
                {
                    if (i != 0)
                    {
                        ui.Append(",");
                    }
                    lastWriteTime = directoryArray[i].LastWriteTime.Year.ToString() + "-" + directoryArray[i].LastWriteTime.Month.ToString() + "-" + directoryArray[i].LastWriteTime.Day.ToString();
                    time = directoryArray[i].LastWriteTime.Hour.ToString() + ":" + directoryArray[i].LastWriteTime.Minute.ToString();
                    ui.Append("[");
                    ui.Append("'" + HttpUtility.JavaScriptStringEncode(directoryArray[i].Name) + "'");
                    ui.Append(",1,1,1");
                    ui.Append(",'" + lastWriteTime + "','" + time + "'");
                    ui.Append("]");
                }
                ui.Append("]");
                ui.Append(",[");
                string className = "";
                bool hasClass = false;
                for (int i = 0; i < fileArray.Length; i++)
                {
                    className = "";
                    hasClass = false;
                    if (fileArray[i].Extension == ".ashx")
                    {
                        if (ExistAshxFileName(fileArray[i].Name))
                        {
                            continue;
                        }
                    }
                    else if (fileArray[i].Extension == ".cs")
                    {
                        if (ExistCsFileName(fileArray[i].Name))
                        {
                            continue;
                        }
                    }
                    else if (fileArray[i].Extension == ".esp")
                    {
                        className = GetClassName(fileArray[i].Name);
                        if (IOUtility.File.Exists(_physicalPath + className + ".ashx") && IOUtility.File.Exists(_physicalPath + className + ".cs"))
                        {
                            hasClass = true;
                        }
                    }
                    lastWriteTime = fileArray[i].LastWriteTime.Year.ToString() + "-" + fileArray[i].LastWriteTime.Month.ToString() + "-" + fileArray[i].LastWriteTime.Day.ToString();
                    time = fileArray[i].LastWriteTime.Hour.ToString() + ":" + fileArray[i].LastWriteTime.Minute.ToString();
                    if (ui[ui.Length - 1] != '[')
                    {
                        ui.Append(",");
                    }
                    ui.Append("[");
                    ui.Append("'" + HttpUtility.JavaScriptStringEncode(fileArray[i].Name) + "'");
                    if (hasClass)
                    {
                        ui.Append(",1,1,1,1,'" + className + "'");
                    }
                    else
                    {
                        ui.Append(",1,1,1,0,''");
                    }
                    ui.Append(",'" + lastWriteTime + "','" + time + "'," + fileArray[i].Length + "");
                    ui.Append("]");
                }
                ui.Append("]");
            }
            // The view is appended unquoted as the final element, e.g. ",2]".
            ui.Append("," + _view + "");
            ui.Append("]");
            return ui;
        }

        /// <summary>
        /// Returns true for files to hide: previewpage.ashx (exact case) and any .ashx whose
        /// lower-cased name matches a companion name built by GetData. While the arrays are null,
        /// only previewpage.ashx matches.
        /// </summary>
        private bool ExistAshxFileName(string fileName)
        {
            if (fileName == "previewpage.ashx")
            {
                return true;
            }
            if (_ashxFileName != null)
            {
                fileName = fileName.ToLower();
                for (int i = 0; i < _ashxFileName.Length; i++)
                {
                    if (_ashxFileName[i] == fileName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the path resolves inside the template root. GetFullPath resolves "." and "..",
        /// so "C:\tpl\..\x\" becomes "C:\x\" and fails.
        /// </summary>
        private bool IsInTemplatePath(string physicalPath)
        {
            try
            {
                // Slashes are unified before GetFullPath and turned back into backslashes
                // afterwards, so both paths compare in one form.
                string basePath = Path.GetFullPath(_physicalTemplatePath.Replace('\\', '/')).Replace('/', '\\');
                if (!basePath.EndsWith("\\"))
                {
                    basePath += "\\";
                }
                string fullPath = Path.GetFullPath(physicalPath.Replace('\\', '/')).Replace('/', '\\');
                // Both paths end in a backslash before the prefix test, so a sibling such as
                // "C:\tpl2\" does not match the base "C:\tpl\".
                if (!fullPath.EndsWith("\\"))
                {
                    fullPath += "\\";
                }
                // The comparison ignores case.
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any exception from GetFullPath, such as one for invalid characters, counts as
                // outside the tree.
                return false;
            }
        }

        /// <summary>
        /// Checks every selected name against the current folder and stops at the first one
        /// outside. An empty array returns true.
        /// </summary>
        private bool AllInTemplatePath(string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (!IsInTemplatePath(_physicalPath + names[i].Replace("/", "\\")))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same lookup as ExistAshxFileName for .cs companions, without a fixed exception. It
        /// returns false while the arrays are null.
        /// </summary>
        private bool ExistCsFileName(string fileName)
        {
            if (_csFileName != null)
            {
                fileName = fileName.ToLower();
                for (int i = 0; i < _csFileName.Length; i++)
                {
                    if (_csFileName[i] == fileName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds an .esp name by an exact, case-sensitive match and returns its class name, or
        /// null. It is only called for ".esp" files, which GetData has already counted, so the
        /// arrays exist by then.
        /// </summary>
        private string GetClassName(string fileName)
        {
            for (int i = 0; i < _espFileName.Length; i++)
            {
                if (_espFileName[i] == fileName)
                {
                    return _espClassName[i];
                }
            }
            return null;
        }
    }
}
