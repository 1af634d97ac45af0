/*
 * Static business-layer entry points that check input for file-server records and for directory
 * and file operations, then hand the real work to Server, VirtualIO and Utility. The public
 * methods report their outcome through a Boolean return plus a ref message, and exceptions raised
 * inside their try blocks become the message text instead of reaching the caller. AddServer and
 * UpdateServer validate fields according to the server mode, then run the name-uniqueness check
 * and the write together inside one shared static lock. The directory, upload and delete methods
 * first reject paths that contain parent-directory segments. DeleteFile also relies on an "icon/"
 * subfolder, which is why AddDirectory refuses that name.
 */
using System;
using System.IO;

using LordaTor.FileServer.DAL;
using LordaTor.FileServer.Enum;

namespace LordaTor.FileServer.BLL
{
    /// <summary>
    /// BLL层的功能
    /// </summary>
    public class Action
    {
        /// <summary>
        /// Shared by AddServer and UpdateServer so that a name check and the write that follows it
        /// cannot interleave with another add or update. Because the lock is a static object, it
        /// only serializes callers inside this process; other processes or other writers of the
        /// same table are not covered.
        /// </summary>
        private static Object _addFileServerLock = new Object();

        /// <summary>
        /// 判断路径中是否含有指向上级目录的部分
        /// </summary>
        private static Boolean HasParentSegment(String value)
        {
            // Null or empty input counts as having no parent segment, so an omitted path passes
            // this check.
            if (String.IsNullOrEmpty(value))
            {
                return false;
            }
            // Splitting on both '/' and '\' also catches backslash forms such as "a\..\b". A
            // segment is flagged only if it contains ".." and is nothing but dots and spaces once
            // trimmed. For example "..", "..." and " .. " are flagged, while "a..b" (the trim
            // leaves 4 characters) and "." (no "..") are not.
            foreach (String segment in value.Split('/', '\\'))
            {
                if (segment.IndexOf("..", StringComparison.Ordinal) >= 0 && segment.Trim(' ', '.').Length == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #region FileServer表

        #region AddServer(添加文件服务器)
        /// <summary>
        /// 添加文件服务器,如果添加成功则返回创建成功,失败则返回具体的错误信息.
        /// </summary>
        /// <param name="message">失败原因</param>
        /// <param name="siteID">站点编号</param>
        /// <param name="fullName">文件服务器名称</param>
        /// <param name="type">文件夹类型,0是主文件夹,1是临时文件夹</param>
        /// <param name="mode">模式,0是内部文件服务器,1是FTP文件服务器,2是网址文件服务器</param>
        /// <param name="ftpHost">FTP主机</param>
        /// <param name="ftpUserName">FTP登录名</param>
        /// <param name="ftpPassword">FTP登录密码</param>
        /// <param name="rootPath">根目录</param>
        /// <param name="saveFormat">上传服务器中的图像文件可保存成的文件格式,0是保存为Jpeg格式,1是保存为gif格式,2是保存为bmp格式,3是保存原始的格式,4是保存为png格式</param>
        /// <param name="url">根目录对应的网址</param>
        /// <returns>布尔值</returns>
        public static Boolean AddServer(ref String message, Int32 siteID, String fullName, Byte type, Byte mode, String ftpHost, String ftpUserName, String ftpPassword, String rootPath, Byte saveFormat, String url)
        {
            // Every validation step and DAL call sits inside this try, so any failure ends up as
            // false with text in message.
            try
            {
                // Checks run in a fixed order: name, then the fields that belong to the chosen
                // mode. The first failing rule sets message and returns, so only one error is
                // reported per call.
                if (fullName == null)
                {
                    message = "文件服务器名称不能为空";
                    return false;
                }
                // The trimmed value is what gets length-checked and stored. For example, "  Main
                // " is saved as "Main", and a 52-character input whose outer 2 characters are
                // spaces passes the 50-character limit.
                fullName = fullName.Trim();
                if (fullName == "")
                {
                    message = "文件服务器名称不能为空";
                    return false;
                }
                if (fullName.Length > 50)
                {
                    message = "文件服务器名称不能超过50个字符";
                    return false;
                }
                // Ftp mode requires host, account, password and url. RelativeSiteRoot checks only
                // the optional rootPath. Any other mode byte, including 0, is treated as internal
                // and requires url.
                if (mode == (Byte)ServerMode.Ftp) //FTP模式
                {
                    if (ftpHost == null)
                    {
                        message = "FTP主机不能为空";
                        return false;
                    }
                    ftpHost = ftpHost.Trim();
                    if (ftpHost == "")
                    {
                        message = "FTP主机不能为空";
                        return false;
                    }
                    if (ftpHost.Length > 50)
                    {
                        message = "FTP主机不能超过50个字符";
                        return false;
                    }
                    if (ftpUserName == null)
                    {
                        message = "FTP账号不能为空";
                        return false;
                    }
                    ftpUserName = ftpUserName.Trim();
                    if (ftpUserName == "")
                    {
                        message = "FTP账号不能为空";
                        return false;
                    }
                    if (ftpUserName.Length > 30)
                    {
                        message = "FTP账号不能超过30个字符";
                        return false;
                    }
                    if (ftpPassword == null)
                    {
                        message = "FTP密码不能为空";
                        return false;
                    }
                    // The password is trimmed like the other fields, so leading and trailing
                    // spaces are removed before it is stored.
                    ftpPassword = ftpPassword.Trim();
                    if (ftpPassword == "")
                    {
                        message = "FTP密码不能为空";
                        return false;
                    }
                    if (ftpPassword.Length > 30)
                    {
                        message = "FTP密码不能超过30个字符";
                        return false;
                    }
                    // rootPath is optional: null stays null and blank becomes "". A non-empty
                    // value must be relative and end with '/'. For example, "upload/img/" is
                    // accepted, while "/upload/" (leading slash) and "upload" (no trailing slash)
                    // are rejected.
                    if (rootPath != null)
                    {
                        rootPath = rootPath.Trim();
                        if (rootPath != "")
                        {
                            if (rootPath.Length > 50)
                            {
                                message = "根路径不能超过50个字符";
                                return false;
                            }
                            if (rootPath[0] == '/')
                            {
                                message = "根路径格式不对,不能以 / 符号开头";
                                return false;
                            }
                            if (rootPath[rootPath.Length - 1] != '/')
                            {
                                message = "根路径格式不对,必需以 / 符号结尾";
                                return false;
                            }
                        }
                    }
                    // In FTP mode the url for the root path is required and may be at most 255
                    // characters after trimming.
                    if (url == null)
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    url = url.Trim();
                    if (url == "")
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    if (url.Length > 255)
                    {
                        message = "根路径对应的网址不能超过255个字符";
                        return false;
                    }
                }
                else if (mode == (Byte)ServerMode.RelativeSiteRoot) //网址模式
                {
                    // In this mode url is not checked at all and is passed to Add exactly as
                    // given, possibly null.
                    if (rootPath != null)
                    {
                        rootPath = rootPath.Trim();
                        if (rootPath != "")
                        {
                            if (rootPath.Length > 50)
                            {
                                message = "根路径不能超过50个字符";
                                return false;
                            }
                            if (rootPath[0] == '/')
                            {
                                message = "根路径格式不对,不能以 / 符号开头";
                                return false;
                            }
                            if (rootPath[rootPath.Length - 1] != '/')
                            {
                                message = "根路径格式不对,必需以 / 符号结尾";
                                return false;
                            }
                        }
                    }
                }
                else //mode等于0或其它,内部文件服务器模式
                {
                    // The internal mode applies the same rootPath rules as the other two modes.
                    if (rootPath != null)
                    {
                        rootPath = rootPath.Trim();
                        if (rootPath != "")
                        {
                            if (rootPath.Length > 50)
                            {
                                message = "根路径不能超过50个字符";
                                return false;
                            }
                            if (rootPath[0] == '/')
                            {
                                message = "根路径格式不对,不能以 / 符号开头";
                                return false;
                            }
                            if (rootPath[rootPath.Length - 1] != '/')
                            {
                                message = "根路径格式不对,必需以 / 符号结尾";
                                return false;
                            }
                        }
                    }
                    // The internal mode also requires url, with the same 255-character limit as
                    // FTP mode.
                    if (url == null)
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    url = url.Trim();
                    if (url == "")
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    if (url.Length > 255)
                    {
                        message = "根路径对应的网址不能超过255个字符";
                        return false;
                    }
                }
                Server server = new Server();
                // Exists and Add share one critical section, so two concurrent AddServer calls in
                // this process with the same name cannot both pass the check. UpdateServer takes
                // this same lock.
                lock (_addFileServerLock)
                {
                    // The existence check is made with siteID together with the trimmed name.
                    if (server.Exists(siteID, fullName))
                    {
                        message = "文件服务器名称 " + fullName + " 已存在";
                        return false;
                    }
                    // The FTP fields are passed in every mode; outside Ftp mode they are neither
                    // trimmed nor validated.
                    server.Add(siteID, fullName, type, mode, ftpHost, ftpUserName, ftpPassword, rootPath, saveFormat, url);
                }
                // message is set to success only after Add has returned without throwing.
                message = "创建成功";
                return true;
            }
            catch (Exception e)
            {
                // The lock statement releases the lock when an exception leaves its block, so a
                // DAL failure does not leave later adds or updates blocked.
                message = e.Message;
                return false;
            }
        }
        #endregion

        #region UpdateServer(修改文件服务器)
        /// <summary>
        /// 修改文件服务器,如果修改成功则返回保存成功,失败则返回具体的错误信息.
        /// </summary>
        /// <param name="message">失败原因</param>
        /// <param name="siteID">站点编号</param>
        /// <param name="id">文件服务器编号</param>
        /// <param name="fullName">文件服务器名称</param>
        /// <param name="mode">模式,0是内部文件服务器,1是FTP文件服务器,2是网址文件服务器</param>
        /// <param name="ftpHost">FTP主机</param>
        /// <param name="ftpUserName">FTP登录名</param>
        /// <param name="ftpPassword">FTP登录密码</param>
        /// <param name="rootPath">根目录</param>
        /// <param name="saveFormat">上传服务器中的图像文件可保存成的文件格式,0是保存为Jpeg格式,1是保存为gif格式,2是保存为bmp格式,3是保存原始的格式,4是保存为png格式</param>
        /// <param name="url">根目录对应的网址</param>
        /// <returns>布尔值</returns>
        public static Boolean UpdateServer(ref String message, Int32 siteID, Int32 id, String fullName, Byte mode, String ftpHost, String ftpUserName, String ftpPassword, String rootPath, Byte saveFormat, String url)
        {
            try
            {
                // Validation matches AddServer field for field, with the same limits and mode
                // branches. There is no type parameter here.
                if (fullName == null)
                {
                    message = "文件服务器名称不能为空";
                    return false;
                }
                fullName = fullName.Trim();
                if (fullName == "")
                {
                    message = "文件服务器名称不能为空";
                    return false;
                }
                if (fullName.Length > 50)
                {
                    message = "文件服务器名称不能超过50个字符";
                    return false;
                }
                if (mode == (Byte)ServerMode.Ftp) //FTP模式
                {
                    if (ftpHost == null)
                    {
                        message = "FTP主机不能为空";
                        return false;
                    }
                    ftpHost = ftpHost.Trim();
                    if (ftpHost == "")
                    {
                        message = "FTP主机不能为空";
                        return false;
                    }
                    if (ftpHost.Length > 50)
                    {
                        message = "FTP主机不能超过50个字符";
                        return false;
                    }
                    if (ftpUserName == null)
                    {
                        message = "FTP账号不能为空";
                        return false;
                    }
                    ftpUserName = ftpUserName.Trim();
                    if (ftpUserName == "")
                    {
                        message = "FTP账号不能为空";
                        return false;
                    }
                    if (ftpUserName.Length > 30)
                    {
                        message = "FTP账号不能超过30个字符";
                        return false;
                    }
                    if (ftpPassword == null)
                    {
                        message = "FTP密码不能为空";
                        return false;
                    }
                    ftpPassword = ftpPassword.Trim();
                    if (ftpPassword == "")
                    {
                        message = "FTP密码不能为空";
                        return false;
                    }
                    if (ftpPassword.Length > 30)
                    {
                        message = "FTP密码不能超过30个字符";
                        return false;
                    }
                    if (rootPath != null)
                    {
                        rootPath = rootPath.Trim();
                        if (rootPath != "")
                        {
                            if (rootPath.Length > 50)
                            {
                                message = "根路径不能超过50个字符";
                                return false;
                            }
                            if (rootPath[0] == '/')
                            {
                                message = "根路径格式不对,不能以 / 符号开头";
                                return false;
                            }
                            if (rootPath[rootPath.Length - 1] != '/')
                            {
                                message = "根路径格式不对,必需以 / 符号结尾";
                                return false;
                            }
                        }
                    }
                    if (url == null)
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    url = url.Trim();
                    if (url == "")
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    if (url.Length > 255)
                    {
                        message = "根路径对应的网址不能超过255个字符";
                        return false;
                    }

                }
                else if (mode == (Byte)ServerMode.RelativeSiteRoot) //网址模式
                {
                    if (rootPath != null)
                    {
                        rootPath = rootPath.Trim();
                        if (rootPath != "")
                        {
                            if (rootPath.Length > 50)
                            {
                                message = "根路径不能超过50个字符";
                                return false;
                            }
                            if (rootPath[0] == '/')
                            {
                                message = "根路径格式不对,不能以 / 符号开头";
                                return false;
                            }
                            if (rootPath[rootPath.Length - 1] != '/')
                            {
                                message = "根路径格式不对,必需以 / 符号结尾";
                                return false;
                            }
                        }
                    }
                }
                else //mode等于0或其它,内部文件服务器模式
                {
                    if (rootPath != null)
                    {
                        rootPath = rootPath.Trim();
                        if (rootPath != "")
                        {
                            if (rootPath.Length > 50)
                            {
                                message = "根路径不能超过50个字符";
                                return false;
                            }
                            if (rootPath[0] == '/')
                            {
                                message = "根路径格式不对,不能以 / 符号开头";
                                return false;
                            }
                            if (rootPath[rootPath.Length - 1] != '/')
                            {
                                message = "根路径格式不对,必需以 / 符号结尾";
                                return false;
                            }
                        }
                    }
                    if (url == null)
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    url = url.Trim();
                    if (url == "")
                    {
                        message = "根路径对应的网址不能为空";
                        return false;
                    }
                    if (url.Length > 255)
                    {
                        message = "根路径对应的网址不能超过255个字符";
                        return false;
                    }
                }
                // Reusing AddServer's lock means a rename and an add of the same name cannot both
                // pass their checks at once.
                Server server = new Server();
                lock (_addFileServerLock)
                {
                    //文件服务器名称没有改名,则不必检查名存不存在
                    //如果改了名,再检查新名称是否已存在
                    if (fullName != server.GetFullName(siteID, id))
                    {
                        // The current name is read inside the lock and compared with the ordinal,
                        // case-sensitive != operator. Changing only the letter case, such as
                        // "main" to "Main", therefore still runs the Exists check. Keeping the
                        // same name skips it, so the record never collides with itself.
                        if (server.Exists(siteID, fullName))
                        {
                            message = "文件服务器名称 " + fullName + " 已存在";
                            return false;
                        }
                    }
                    // As in AddServer, the FTP fields go to Update untrimmed when the mode is not
                    // Ftp.
                    server.Update(siteID, id, fullName, mode, ftpHost, ftpUserName, ftpPassword, rootPath, saveFormat, url);
                }
                message = "保存成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }
        #endregion

        #region DeleteServer(删除文件服务器)
        /// <summary>
        /// 删除文件服务器
        /// </summary>
        /// <param name="message">失败原因</param>
        /// <param name="siteID">站点编号</param>
        /// <param name="id">文件服务器编号</param>
        /// <returns>布尔值</returns>
        public static Boolean DeleteServer(ref String message, Int32 siteID, Int32 id)
        {
            try
            {
                // siteID and id are not validated here; whatever Delete throws is caught below and
                // returned as false with its message.
                Server server = new Server();
                server.Delete(siteID, id);
                message = "删除成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }
        #endregion

        #endregion

        #region 目录

        #region AddDirectory(添加目录)
        /// <summary>
        /// 添加目录
        /// </summary>
        /// <param name="message">失败原因</param>
        /// <param name="physicalApplicationPath">物理应用程序根路径</param>
        /// <param name="siteID">站点编号</param>
        /// <param name="serverID">文件服务器编号</param>
        /// <param name="path">文件夹路径</param>
        /// <param name="directoryName">目录名称</param>
        /// <returns>布尔值</returns>
        public static Boolean AddDirectory(ref String message, String physicalApplicationPath, Int32 siteID, Int32 serverID, String path, String directoryName)
        {
            try
            {
                if (directoryName == null)
                {
                    message = "目录名称不能为空";
                    return true;
                }
                // The trimmed name is the one used for the reserved-word check, the existence
                // check and the created path.
                directoryName = directoryName.Trim();
                if (directoryName == "")
                {
                    message = "目录名称不能为空";
                    return true;
                }

                //icon是系统关键字,不能使用
                if (directoryName.ToLower() == "icon")
                {
                    // The comparison lowercases the name first, so "Icon" and "ICON" are rejected
                    // too. The reservation matters because DeleteFile treats path + "icon/" as the
                    // thumbnail folder for image files.
                    message = "icon是系统关键字,不能使用";
                    return false;
                }

                // Both parts are checked because they are joined into one path below. A ".." in
                // either part would otherwise climb out of the current folder.
                if (HasParentSegment(path) || HasParentSegment(directoryName))
                {
                    message = "路径格式不对";
                    return false;
                }

                // VirtualIO is built from the application path, site and server, and resolves the
                // relative paths passed to it.
                VirtualIO virtualIO = new VirtualIO(physicalApplicationPath, siteID, serverID);
                // No separator is inserted between the parts, so path is expected to end with '/'.
                // For example, "Public/" + "docs" gives "Public/docs".
                if (virtualIO.ExistsDirectory(path + directoryName))
                {
                    // An existing directory is reported through message while the method still
                    // returns true.
                    message = "目录 " + directoryName + " 已存在";
                    return true;
                }
                virtualIO.CreateDirectory(path + directoryName);
                message = "新建目录成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }
        #endregion

        #endregion

        #region 文件

        #region UploadFile(上传文件)
        /// <summary>
        /// 上传文件 
        /// </summary>
        /// <param name="message">失败原因</param>
        /// <param name="physicalApplicationPath">物理应用程序根路径</param>
        /// <param name="siteID">站点编号</param>
        /// <param name="serverID">文件服务器编号</param>
        /// <param name="path">当前路径,如 Public/ </param>
        /// <param name="fileName">文件名,如 D:/aa.bmp </param>
        /// <param name="isKeepOriginalName">是否保留原始文件名</param>
        /// <param name="enableRewrite">如果文件名相同是否覆盖已存在的文件.</param>
        /// <param name="stream">文件流</param>
        /// <param name="maxImageWidth">上传图片的最大宽度</param>
        /// <param name="maxImageHeight">上传图片的最大高度</param>
        /// <param name="watermarkMode">文件水印方式,0是即使上传图片大小没有超过规定的尺寸即会有水印,1是上传图片大小没有超过规定的尺寸则没水印,2是不加文件水印</param>
        /// <returns>布尔值</returns>
        public static Boolean UploadFile(ref String message, String physicalApplicationPath, Int32 siteID, Int32 serverID, String path, String fileName, Boolean isKeepOriginalName, Boolean enableRewrite, Stream stream, Int32 maxImageWidth, Int32 maxImageHeight, Int32 watermarkMode)
        {
            // This check runs before the try, so the finally block never calls Dispose on a null
            // stream. A stream rejected here for being empty is left undisposed.
            if (stream == null || stream.Length == 0)
            {
                message = "请先选择要上传的文件";
                return false;
            }
            try
            {
                // The folder path is checked for parent segments before any data is handed on for
                // storage.
                if (HasParentSegment(path))
                {
                    message = "路径格式不对";
                    return false;
                }
                // The resize limits and watermarkMode are passed straight through to Utility
                // without any checks here.
                Utility.UploadFile(physicalApplicationPath, siteID, serverID, path, fileName, isKeepOriginalName, enableRewrite, stream, maxImageWidth, maxImageHeight, watermarkMode);
                message = "上传成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            finally
            {
                // Once past the null/empty check, the stream is disposed on every outcome,
                // including the path rejection and caught exceptions. Callers must not use it
                // afterwards.
                stream.Dispose();
            }
        }


        /// <summary>
        /// 上传文件 
        /// </summary>
        /// <param name="message">失败原因</param>
        /// <param name="physicalApplicationPath">物理应用程序根路径</param>
        /// <param name="siteID">站点编号</param>
        /// <param name="serverID">文件服务器编号</param>
        /// <param name="path">当前路径,如 Public/ </param>
        /// <param name="fileName">文件名,如 D:/aa.bmp </param>
        /// <param name="isKeepOriginalName">是否保留原始文件名</param>
        /// <param name="enableRewrite">如果文件名相同是否覆盖已存在的文件.</param>
        /// <param name="stream">文件流</param>
        /// <returns>布尔值</returns>
        public static Boolean UploadFile(ref String message, String physicalApplicationPath, Int32 siteID, Int32 serverID, String path, String fileName, Boolean isKeepOriginalName, Boolean enableRewrite, Stream stream)
        {
            // This check is the same as in the other overload and, sitting before the try, also
            // keeps the finally from disposing null.
            if (stream == null || stream.Length == 0)
            {
                message = "请先选择要上传的文件";
                return false;
            }
            try
            {
                // message takes the text returned by Utility rather than a fixed success string.
                message = Utility.UploadFile(physicalApplicationPath, siteID, serverID, fileName, isKeepOriginalName, enableRewrite, stream);
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
            finally
            {
                // The stream is disposed on both success and failure, so the caller gives up
                // ownership by calling this overload.
                stream.Dispose();
            }
        }
        #endregion

        #region DeleteFile(删除文件)
        /// <summary>
        /// 删除文件或目录.
        /// </summary>
        /// <param name="message">失败原因</param>
        /// <param name="physicalApplicationPath">物理应用程序根路径</param>
        /// <param name="siteID">站点编号</param>
        /// <param name="serverID">文件服务器编号</param>
        /// <param name="path">当前路径,如 Public/ </param>
        /// <param name="names">一组文件名及目录</param>
        /// <returns>布尔值</returns>
        public static Boolean DeleteFile(ref String message, String physicalApplicationPath, Int32 siteID, Int32 serverID, String path, String[] names)
        {
            try
            {
                // A null array is rejected, but an empty array passes and deletes nothing.
                if (names == null)
                {
                    message = "请先选择要删除的文件或目录";
                    return false;
                }
                // Every name is validated before anything is deleted, so one bad entry aborts the
                // whole batch with nothing removed.
                if (HasParentSegment(path))
                {
                    message = "路径格式不对";
                    return false;
                }
                for (Int32 i = 0; i < names.Length; i++)
                {
                    if (HasParentSegment(names[i]))
                    {
                        message = "路径格式不对";
                        return false;
                    }
                }
                VirtualIO virtualIO = new VirtualIO(physicalApplicationPath, siteID, serverID);
                // If path is not an existing directory, the loop is skipped and the method returns
                // true without deleting anything.
                if (virtualIO.ExistsDirectory(path))
                {
                    for (Int32 i = 0; i < names.Length; i++)
                    {
                        //目录
                        if (names[i][names[i].Length - 1] == '/')
                        {
                            // A trailing '/' marks a directory entry: with path "Public/", "old/"
                            // deletes "Public/old/". An empty string in names makes the index -1;
                            // that throws and is caught below.
                            virtualIO.DeleteDirectory(path + names[i]);
                        }
                        //文件
                        else
                        {
                            // Lowercasing makes the extension test case-insensitive, so "Logo.PNG"
                            // matches ".png".
                            String lowerFileName = names[i].ToLower();
                            //图片文件
                            if (lowerFileName.EndsWith(".gif") || lowerFileName.EndsWith(".jpg") || lowerFileName.EndsWith(".jpeg")
                                 || lowerFileName.EndsWith(".bmp") || lowerFileName.EndsWith(".png"))
                            {
                                //删除该图片对应的图标
                                if (virtualIO.ExistsFile(path + "icon/" + names[i]))
                                {
                                    // The thumbnail uses the same file name inside the "icon/"
                                    // subfolder. For example, path "Public/" with "Logo.PNG"
                                    // removes "Public/icon/Logo.PNG" first, and only then
                                    // "Public/Logo.PNG". The ExistsFile check means images without
                                    // a thumbnail are still deleted normally.
                                    virtualIO.DeleteFile(path + "icon/" + names[i]);
                                }
                            }
                            // Deletions are not grouped into one transaction. If one throws, the
                            // earlier entries stay deleted and the method returns false with the
                            // exception text.
                            virtualIO.DeleteFile(path + names[i]);
                        }

                    }
                    // The success message is set only after every name in the array has been
                    // processed.
                    message = "删除成功";
                }
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }
        #endregion
        #endregion
    }
}
