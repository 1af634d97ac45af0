using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using LordaTor;
using LordaTor.BSDevelop.DAL;
using LordaTor.DBUtility;
using LordaTor.EQMLCompiler;

namespace LordaTor.BSDevelop.BLL
{
    /// <summary>
    /// All members are static, so every caller in the process shares the one busy flag below.
    /// </summary>
    public class Action
    {
        /// <summary>
        /// Set while a compile runs and cleared in the compile methods' finally blocks; CompileAll,
        /// CompileDirectory, CompileFile and Publish refuse to start while it is true. It is a
        /// plain static bool with no locking.
        /// </summary>
        private static bool _isCompileing = false;

        /// <summary>
        /// Decides whether physicalBasePath + name resolves to a location at or below
        /// physicalBasePath. Both sides are made absolute, stripped of trailing separators and then
        /// given exactly one, so a sibling such as C:\site2\ cannot match a base of C:\site\.
        /// Example with base C:\site\: the name img/a.png becomes C:\site\img\a.png\, which starts
        /// with C:\site\ and is accepted; ../x.txt becomes C:\x.txt\ and is rejected. An empty name
        /// resolves to the base itself and is accepted.
        /// </summary>
        private static bool IsInsideBase(string physicalBasePath, string name)
        {
            try
            {
                // An empty base falls back to the current directory. The comparison below ignores
                // case, matching file systems that are case-insensitive.
                string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(physicalBasePath) ? "." : physicalBasePath.Replace('\\', '/')).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
                // The name is appended to the raw base string, not to the normalised basePath.
                // This is the same way callers build the path they actually use.
                string fullPath = System.IO.Path.GetFullPath((physicalBasePath + name).Replace('\\', '/')).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
                return fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // Any failure while resolving, such as illegal path characters, counts as outside
                // the base.
                return false;
            }
        }

        #region 设置

        /// <summary>
        /// Checks that a type and a connection string are both given, then lets
        /// DAL.Utility.TryConnection try the connection. Any exception it throws becomes the
        /// returned message. On success the message is whatever TryConnection wrote into it.
        /// </summary>
        public static bool TestConnection(ref string message, string physicalApplicationPath, string connectionType, string connectionString)
        {
            try
            {
                if (string.IsNullOrEmpty(connectionType))
                {
                    throw new Exception("请先选择数据库连接配置的数据库类型");
                }
                if (string.IsNullOrEmpty(connectionString))
                {
                    throw new Exception("数据库连接配置的连接字符串不能为空");
                }

                LordaTor.BSDevelop.DAL.Utility.TryConnection(ref message, physicalApplicationPath, connectionType, connectionString);
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves compile mode, DLL name, optional password and the connection list, then recompiles
        /// everything when mode or DLL name changed. The connection arrays are read as parallel
        /// arrays indexed together with connectionNames. A null array throws and is reported
        /// through the message like any other error.
        /// </summary>
        public static bool UpdateSetting(ref string message, string physicalApplicationPath, string physicalBSDevelopPath, string physicalTemplatePath, string physicalBinPath, int compileMode, string dllName, string password, string[] connectionNames, int[] connectionMaxPoolSizes, string[] connectionTypes, string[] connectionStrings)
        {
            XmlTextReader xtr = null;
            try
            {
                if (string.IsNullOrEmpty(dllName))
                {
                    message = "默认命名空间不能为空";
                    return false;
                }
                // The comparison uses the trimmed, lower-cased name, so " LordaTor.Zip " is
                // rejected too. The stored value is still the untrimmed dllName.
                string dllNameToLower = dllName.Trim().ToLower();
                if (dllNameToLower == "lordator" || dllNameToLower == "lordator.dbutility" || dllNameToLower == "mysql.data" || dllNameToLower == "lordator.ioutility" || dllNameToLower == "lordator.netutility" || dllNameToLower == "lordator.webutility" || dllNameToLower == "lordator.zip" || dllNameToLower == "lordator.easydemo.bll" || dllNameToLower == "lordator.easydemo.dal")
                {
                    message = "默认命名空间不能用系统关键字 " + dllName;
                    return false;
                }

                // Any mode outside 1..3 is silently replaced by 1 rather than rejected. Publish
                // treats 1, 2 and everything else as its three branches.
                if (compileMode < 1 || compileMode > 3)
                {
                    compileMode = 1;
                }
                // Setting XmlResolver to null stops the reader from resolving external resources
                // referenced by the file.
                xtr = new XmlTextReader(physicalBSDevelopPath + "develop.config");
                xtr.XmlResolver = null;
                XmlDocument xd = new XmlDocument();
                xd.Load(xtr);
                // The reader is closed before Save writes back to the same file, because a reader
                // opened on a path keeps that file open. The finally block closes it again for the
                // paths that throw before this line.
                xtr.Close();
                // The old mode and DLL name are captured before being overwritten. The recompile
                // check at the end compares against them, and the old name selects which compiled
                // outputs get deleted.
                int itemcompileMode = int.Parse(xd.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
                string itemDllName = xd.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;
                xd.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value = compileMode.ToString();
                xd.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value = dllName;
                // An empty password leaves the stored one unchanged; a non-empty one is stored
                // only in its Security.AESEncrypt form.
                if (!string.IsNullOrEmpty(password))
                {
                    xd.GetElementsByTagName("password").Item(0).Attributes["value"].Value = Security.AESEncrypt(password, "<AES_KEY>", "<AES_IV>", false);
                }
                xd.Save(physicalBSDevelopPath + "develop.config");

                bool isUpdateConnectionConfigs = false;
                string[] itemConnectionNames = null;
                int[] itemConnectionMaxPoolSizes = null;
                string[] itemConnectionTypes = null;
                string[] itemConnectionStrings = null;
                // Re-reads the connection section of the file just saved so the submitted list can
                // be compared with what is stored.
                ConnectionPool.ReadConnectionConfigFile(physicalBSDevelopPath + "develop.config", ref itemConnectionNames, ref itemConnectionMaxPoolSizes, ref itemConnectionTypes, ref itemConnectionStrings);
                // Only a change forces a rewrite: a different count, or any index whose name, pool
                // size, type or string differs. For example, two stored entries and three
                // submitted ones go straight to the else branch and rewrite.
                if (connectionNames.Length == itemConnectionNames.Length)
                {
                    for (int index = 0; index < connectionNames.Length; index++)
                    {
                        if (connectionNames[index] != itemConnectionNames[index] || connectionMaxPoolSizes[index] != itemConnectionMaxPoolSizes[index] || connectionTypes[index] != itemConnectionTypes[index] || connectionStrings[index] != itemConnectionStrings[index])
                        {
                            isUpdateConnectionConfigs = true;
                            break;
                        }
                    }
                }
                else
                {
                    isUpdateConnectionConfigs = true;
                }

                if (isUpdateConnectionConfigs == true)
                {
                    // The same list is written to both develop.config and application.config. The
                    // cache is then cleared and the pool restarted so open connections pick up the
                    // new settings.
                    ConnectionPool.WriteConnectionConfigFile(physicalBSDevelopPath + "develop.config", connectionNames, connectionMaxPoolSizes, connectionTypes, connectionStrings);
                    ConnectionPool.WriteConnectionConfigFile(physicalApplicationPath + "application.config", connectionNames, connectionMaxPoolSizes, connectionTypes, connectionStrings);
                    LordaTor.IOUtility.ConfigFile.ClearCache();
                    ConnectionPool.ReStartService();
                }
                else
                {
                    // The cache is cleared even when connections are unchanged, because
                    // develop.config was rewritten above with a new mode, DLL name or password.
                    LordaTor.IOUtility.ConfigFile.ClearCache();
                }

                // The name comparison is case-sensitive, so changing only the letter case of the
                // DLL name also triggers a full recompile.
                if (compileMode != itemcompileMode || dllName != itemDllName)
                {
                    // Removes the bin entries whose names start with the old DLL name in lower
                    // case plus a dot, before compiling under the new name.
                    CodeCompiler.DeleteFiles(physicalApplicationPath + @"bin\", itemDllName.ToLower() + ".");
                    try
                    {
                        CodeCompiler cc = new CodeCompiler();
                        cc.CompileMode = compileMode;
                        cc.DllName = dllName;
                        cc.PhysicalBSDevelopPath = physicalBSDevelopPath;
                        cc.PhysicalTemplatePath = physicalTemplatePath;
                        cc.PhysicalBinPath = physicalBinPath;
                        // Compiles everything with source generation on. The settings are already
                        // saved at this point, so a failure here is reported with a distinct
                        // message but does not roll the settings back.
                        cc.CompileAll(true);

                        message = "保存成功";
                        return true;
                    }
                    catch
                    {
                        message = "保存成功,但重新编译失败";
                        return false;
                    }
                }
                else
                {
                    // The temp folder is created first so that the following Delete always has a
                    // folder to remove. The net effect is that the folder and anything left in it
                    // are gone.
                    LordaTor.IOUtility.Directory.Create(physicalBSDevelopPath + @"temp\");
                    LordaTor.IOUtility.Directory.Delete(physicalBSDevelopPath + @"temp\");

                    message = "保存成功";
                    return true;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            finally
            {
                if (xtr != null)
                {
                    xtr.Close();
                }
            }
        }

        #endregion

        #region 文件管理

        /// <summary>
        /// Creates a new directory below the base. Creation happens only when the name is
        /// non-empty, resolves inside the base and does not already exist.
        /// </summary>
        public static bool AddDirectory(ref string message, string physicalBasePath, string directoryName)
        {
            try
            {
                if (string.IsNullOrEmpty(directoryName))
                {
                    message = "目录名称不能放空";
                    return false;
                }

                if (!IsInsideBase(physicalBasePath, directoryName))
                {
                    message = "路径 " + directoryName + " 不在当前目录内";
                    return false;
                }

                if (LordaTor.IOUtility.Directory.Exists(physicalBasePath + directoryName))
                {
                    message = "目录 " + directoryName + " 已存在";
                    return false;
                }

                LordaTor.IOUtility.Directory.Create(physicalBasePath + directoryName);

                message = "新建目录成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Creates an empty file below the base. The creation is skipped with a message when the
        /// name is empty, resolves outside the base or already names a file; existing files are
        /// never overwritten.
        /// </summary>
        public static bool AddFile(ref string message, string physicalBasePath, string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    message = "文件名称不能为空";
                    return false;
                }

                if (!IsInsideBase(physicalBasePath, fileName))
                {
                    message = "路径 " + fileName + " 不在当前目录内";
                    return false;
                }

                if (LordaTor.IOUtility.File.Exists(physicalBasePath + fileName))
                {
                    message = "文件 " + fileName + " 已存在";
                    return false;
                }

                LordaTor.IOUtility.File.WriteString(physicalBasePath + fileName, false, "");

                message = "新建文件成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes an uploaded stream to a new file below the base; existing files are never
        /// replaced. The Length check throws for streams that cannot seek, and that exception is
        /// returned as the message.
        /// </summary>
        public static bool Upload(ref string message, string physicalBasePath, string fileName, Stream stream)
        {
            try
            {
                if (stream == null || stream.Length == 0)
                {
                    message = "请先选择要上传的文件";
                    return false;
                }

                if (!IsInsideBase(physicalBasePath, fileName))
                {
                    message = "路径 " + fileName + " 不在当前目录内";
                    return false;
                }

                string physicalPath = physicalBasePath + fileName;

                if (LordaTor.IOUtility.File.Exists(physicalPath))
                {
                    message = "文件 " + fileName + " 已存在";
                    return false;
                }

                LordaTor.IOUtility.File.Write(physicalPath, false, stream);

                message = "上传成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes a page or control file below the base, replacing any existing content. There is
        /// no existence check here.
        /// </summary>
        public static bool Save(ref string message, string physicalBasePath, string fileName, string[] attributeName, string[] attributeType, string[] attributeTitle, string[] attributeIsRequired, string[] attributeDefaultValue, string content)
        {
            try
            {
                if (!IsInsideBase(physicalBasePath, fileName))
                {
                    message = "路径 " + fileName + " 不在当前目录内";
                    return false;
                }
                // A non-null attributeName marks the file as a control. Each index of the five
                // parallel arrays becomes one eqml:controlattribute element, and the body follows
                // inside eqml:controlbody. GetControlAttributes and GetCode rely on exactly this
                // layout. Values are concatenated without escaping.
                if (attributeName != null)
                {
                    string attributes = "";
                    for (int index = 0; index < attributeName.Length; index++)
                    {
                        attributes += "<eqml:controlattribute name=\"" + attributeName[index] + "\" type=\"" + attributeType[index] + "\" title=\"" + attributeTitle[index] + "\" isrequired=\"" + attributeIsRequired[index] + "\">" + attributeDefaultValue[index] + "</eqml:controlattribute>";
                    }
                    LordaTor.IOUtility.File.WriteString(physicalBasePath + fileName, false, attributes + "<eqml:controlbody>" + content + "</eqml:controlbody>");
                }
                else
                {
                    LordaTor.IOUtility.File.WriteString(physicalBasePath + fileName, false, content);
                }

                message = "保存成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Renames a file or directory below the base. The target name is checked for collisions,
        /// but a case-only rename of the same entry is allowed. newNameLetters is written only when
        /// an .esp page is renamed, and otherwise keeps the caller's value.
        /// </summary>
        public static bool Rename(ref string message, ref string newNameLetters, string physicalBasePath, string oldName, string newName)
        {
            try
            {
                if (string.IsNullOrEmpty(oldName))
                {
                    message = "要重命名的名称不能为空";
                    return false;
                }

                if (string.IsNullOrEmpty(newName))
                {
                    message = "新的名称不能为空";
                    return false;
                }

                if (!IsInsideBase(physicalBasePath, oldName))
                {
                    message = "路径 " + oldName + " 不在当前目录内";
                    return false;
                }

                if (!IsInsideBase(physicalBasePath, newName))
                {
                    message = "路径 " + newName + " 不在当前目录内";
                    return false;
                }

                // A trailing slash on oldName marks a directory; newName is given without one.
                if (oldName.EndsWith("/"))
                {
                    // Example: oldName Img/ and newName img give img/ on both sides, so the
                    // existing directory is the same one and the rename proceeds.
                    if (LordaTor.IOUtility.Directory.Exists(physicalBasePath + newName) && oldName.ToLower() != newName.ToLower() + "/" )
                    {
                        message = "目录 " + newName + " 已存在";
                        return false;
                    }

                    try
                    {
                        LordaTor.IOUtility.Directory.Move(physicalBasePath + oldName, physicalBasePath + newName, false);
                        message = "重命名成功";
                        return true;
                    }
                    catch (IOException ioEx)
                    {
                        message = ioEx.Message;
                        return false;
                    }
                }
                else
                {
                    // For files the names are compared directly in lower case, so a.txt to A.txt
                    // is allowed even though the target already exists.
                    if (LordaTor.IOUtility.File.Exists(physicalBasePath + newName) && oldName.ToLower() != newName.ToLower())
                    {
                        message = "文件 " + newName + " 已存在";
                        return false;
                    }

                    try
                    {
                        string oldNameLetters;
                        // An .esp page has companion .ashx and .cs files named from Text.ToLetters
                        // of its base name. The Remove call drops the last four characters of both
                        // names, so newName is expected to end in .esp as well.
                        if (oldName.EndsWith(".esp"))
                        {
                            oldNameLetters = Text.ToLetters(oldName.Remove(oldName.Length - 4));
                            newNameLetters = Text.ToLetters(newName.Remove(newName.Length - 4));
                            // Each companion is moved only if it exists, and before the page
                            // itself. The returned newNameLetters gives the caller the companions'
                            // new base name.
                            if (LordaTor.IOUtility.File.Exists(physicalBasePath + oldNameLetters + ".ashx"))
                            {
                                LordaTor.IOUtility.File.Move(physicalBasePath + oldNameLetters + ".ashx", physicalBasePath + newNameLetters + ".ashx", true);
                            }
                            if (LordaTor.IOUtility.File.Exists(physicalBasePath + oldNameLetters + ".cs"))
                            {
                                LordaTor.IOUtility.File.Move(physicalBasePath + oldNameLetters + ".cs", physicalBasePath + newNameLetters + ".cs", true);
                            }
                            LordaTor.IOUtility.File.Move(physicalBasePath + oldName, physicalBasePath + newName, true);
                        }
                        else
                        {
                            LordaTor.IOUtility.File.Move(physicalBasePath + oldName, physicalBasePath + newName, true);
                        }

                        message = "重命名成功";
                        return true;
                    }
                    catch (IOException ioEx)
                    {
                        message = ioEx.Message;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes several files or directories below the base. Every name is validated first, so a
        /// single bad name stops the call before anything is deleted.
        /// </summary>
        public static bool Delete(ref string message, string physicalBasePath, string[] names)
        {
            try
            {
                if (names == null)
                {
                    message = "请先选择要删除的文件或目录";
                    return false;
                }

                for (int index = 0; index < names.Length; index++)
                {
                    if (!IsInsideBase(physicalBasePath, names[index]))
                    {
                        message = "路径 " + names[index] + " 不在当前目录内";
                        return false;
                    }
                }

                for (int index = 0; index < names.Length; index++)
                {
                    string path = physicalBasePath + names[index];
                    // A trailing '/' marks a directory. Entries that do not exist are skipped
                    // silently rather than reported.
                    if (names[index][names[index].Length - 1] == '/')
                    {
                        if (LordaTor.IOUtility.Directory.Exists(path))
                        {
                            LordaTor.IOUtility.Directory.Delete(path);
                        }
                    }
                    else
                    {
                        if (LordaTor.IOUtility.File.Exists(path))
                        {
                            LordaTor.IOUtility.File.Delete(path);
                        }
                    }
                }

                message = "删除成功";
                return true;
            }
            catch (IOException ioEx)
            {
                message = ioEx.Message;
                return false;
            }
        }

        /// <summary>
        /// Moves or copies the given absolute paths into the base directory. A trailing backslash
        /// marks a directory. A name collision is resolved by prefixing copy_ plus a timestamp, and
        /// the prefix is computed once so every renamed item in one call shares it.
        /// </summary>
        public static bool Paste(ref string message, string physicalBasePath, bool isMove, string[] physicalPaths)
        {
            try
            {
                if (physicalPaths == null)
                {
                    message = "请先剪切/复制文件或目录";
                    return false;
                }

                DateTime now = new DateTime(System.DateTime.Now);
                // The prefix joins the year, month, day, hour, minute, second and millisecond
                // parts, so a file a.txt that collides becomes copy_<those digits>_a.txt.
                string copyPrefix = "copy_" + now.GetYear(4) + now.GetMonth(2) + now.GetDay(2) + now.GetHour(2) + now.GetMinute(2) + now.GetSecond(2) + now.GetMillisecond(3) + "_";
                for (int index = 0; index < physicalPaths.Length; index++)
                {
                    string physicalPath = physicalPaths[index];
                    if (physicalPath[physicalPath.Length - 1] == '\\')
                    {
                        if (LordaTor.IOUtility.Directory.Exists(physicalPath))
                        {
                            // The directory name is the part after the last separator once
                            // trailing backslashes are trimmed. It is then placed under the base.
                            string newPhysicalPath = physicalBasePath + physicalPath.Substring(physicalPath.TrimEnd('\\').LastIndexOfAny(new char[] { '\\', '/' }) + 1) + "\\";
                            if (LordaTor.IOUtility.Directory.Exists(newPhysicalPath))
                            {
                                newPhysicalPath = physicalBasePath + copyPrefix + physicalPath.Substring(physicalPath.TrimEnd('\\').LastIndexOfAny(new char[] { '\\', '/' }) + 1) + "\\";
                            }
                            if (isMove)
                            {
                                LordaTor.IOUtility.Directory.Move(physicalPath, newPhysicalPath, true);
                            }
                            else
                            {
                                LordaTor.IOUtility.Directory.Copy(physicalPath, newPhysicalPath, true);
                            }
                        }
                    }
                    else
                    {
                        if (System.IO.File.Exists(physicalPath))
                        {
                            // The file name is taken after the last '\' or '/'. Example:
                            // C:\src\a.txt pasted into C:\site\ targets C:\site\a.txt.
                            string newPhysicalPath = physicalBasePath + physicalPath.Substring(physicalPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                            if (isMove)
                            {
                                // A move into the folder the file already lives in is skipped
                                // entirely.
                                if (newPhysicalPath.ToLower() != physicalPath.ToLower())
                                {
                                    // When moved, .ashx and .cs files are deleted from the source
                                    // instead of being carried over; when copied they are skipped.
                                    // Rename treats these extensions as companions generated for
                                    // .esp pages.
                                    if (physicalPath.ToLower().EndsWith(".ashx") || physicalPath.ToLower().EndsWith(".cs"))
                                    {
                                        LordaTor.IOUtility.File.Delete(physicalPath);
                                    }
                                    else
                                    {
                                        if (LordaTor.IOUtility.File.Exists(newPhysicalPath))
                                        {
                                            newPhysicalPath = physicalBasePath + copyPrefix + physicalPath.Substring(physicalPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                                        }
                                        LordaTor.IOUtility.File.Move(physicalPath, newPhysicalPath, true);
                                    }
                                }
                            }
                            else
                            {
                                if (!physicalPath.ToLower().EndsWith(".ashx") && !physicalPath.ToLower().EndsWith(".cs"))
                                {
                                    if (LordaTor.IOUtility.File.Exists(newPhysicalPath))
                                    {
                                        newPhysicalPath = physicalBasePath + copyPrefix + physicalPath.Substring(physicalPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                                    }
                                    LordaTor.IOUtility.File.Copy(physicalPath, newPhysicalPath, true);
                                }
                            }
                        }
                    }
                }

                message = "粘贴成功";
                return true;
            }
            catch (IOException ioEx)
            {
                message = ioEx.Message;
                return false;
            }
        }

        #endregion

        #region 压缩

        /// <summary>
        /// Builds a new archive below the base from the selected names. The archive name and every
        /// entry are validated, and an existing archive file is never replaced. The caller's names
        /// array is rewritten in place to absolute backslash paths.
        /// </summary>
        public static bool Zip(ref string message, string physicalBasePath, string[] names, string zipFileName)
        {
            try
            {
                if (names == null)
                {
                    message = "请先选择要压缩的文件或目录";
                    return false;
                }

                if (string.IsNullOrEmpty(zipFileName))
                {
                    message = "压缩文件名称不能为空";
                    return false;
                }

                if (!IsInsideBase(physicalBasePath, zipFileName))
                {
                    message = "路径 " + zipFileName + " 不在当前目录内";
                    return false;
                }

                for (int index = 0; index < names.Length; index++)
                {
                    if (!IsInsideBase(physicalBasePath, names[index]))
                    {
                        message = "路径 " + names[index] + " 不在当前目录内";
                        return false;
                    }
                }

                bool[] isIncludeDirectorys = null;
                if (!LordaTor.IOUtility.File.Exists(physicalBasePath + zipFileName))
                {
                    isIncludeDirectorys = new bool[names.Length];
                    try
                    {
                        for (int index = 0; index < names.Length; index++)
                        {
                            // A trailing '/' flags the entry as a directory. The flag is recorded
                            // before the name is rewritten, because the rewrite turns '/' into
                            // '\'.
                            if (names[index][names[index].Length - 1] == '/')
                            {
                                isIncludeDirectorys[index] = true;
                            }
                            // Example: base C:\site\ and entry img/ become C:\site\img\, with its
                            // directory flag set to true.
                            names[index] = physicalBasePath + names[index].Replace("/", "\\");
                        }
                        // The archive path, the absolute names and the parallel flags go to
                        // Command.A together.
                        LordaTor.Zip.Command.A(physicalBasePath + zipFileName, names, isIncludeDirectorys);
                    }
                    catch (IOException ioEx)
                    {
                        message = ioEx.Message;
                        return false;
                    }
                }
                else
                {
                    message = "文件 " + zipFileName + " 已存在";
                    return false;
                }

                message = "压缩成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Checks that the archive name is present and inside the base, then passes the archive
        /// path and the base path to Command.X.
        /// </summary>
        public static bool UnZip(ref string message, string physicalBasePath, string zipFileName)
        {
            try
            {
                if (string.IsNullOrEmpty(zipFileName))
                {
                    message = "请先选择要解压缩的文件";
                    return false;
                }

                if (!IsInsideBase(physicalBasePath, zipFileName))
                {
                    message = "路径 " + zipFileName + " 不在当前目录内";
                    return false;
                }

                LordaTor.Zip.Command.X(physicalBasePath + zipFileName, physicalBasePath);

                message = "解压缩成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }


        #endregion

        #region 发布

        /// <summary>
        /// Produces setup.zip with the whole application tree and code.zip with the mode-specific
        /// source layout, both in the application folder. Publishing is refused while a compile is
        /// running. Any failure deletes setup.zip so a partial archive is not left behind.
        /// </summary>
        public static bool Publish(ref string message, string physicalApplicationPath, string physicalBSDevelopPath, string physicalBinPath)
        {
            try
            {
                if (_isCompileing)
                {
                    message = "编译引擎正在编译源文件，不能发布程序，请稍后再试";
                    return false;
                }

                // The configuration is read from the BSDevelop folder under the application path
                // rather than from a separately passed develop path. ConfigFile.Read is the cached
                // reader that UpdateSetting clears.
                XmlDocument xd = LordaTor.IOUtility.ConfigFile.Read(physicalApplicationPath + @"BSDevelop\" + "develop.config");
                int compileMode = int.Parse(xd.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
                string dllName = xd.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;

                // The connection pool is stopped before archiving, and nothing in this method
                // restarts it.
                ConnectionPool.StopService();
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(System.IO.File.Create(physicalApplicationPath + @"setup.zip")))
                {
                    // 9 is the strongest SharpZipLib compression level.
                    zipOutputStream.SetLevel(9);
                    Utility.ZipDirectory(physicalApplicationPath, "", zipOutputStream);
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }

                // Mode 1 collects the archived source files into a list, then adds a generated
                // project file for them at <dllName>\<dllName>.csproj inside code.zip.
                if (compileMode == 1)
                {
                    using (ZipOutputStream zipOutputStream = new ZipOutputStream(System.IO.File.Create(physicalApplicationPath + @"code.zip")))
                    {
                        zipOutputStream.SetLevel(9);

                        ArrayList files = new ArrayList();
                        Utility.ZipDirectory1(dllName, physicalApplicationPath, "", zipOutputStream, files);

                        Utility.ZipFile(Utility.CreateCsproj(physicalBSDevelopPath, physicalBinPath, dllName, files), dllName + @"\" + dllName + ".csproj", zipOutputStream);

                        zipOutputStream.Finish();
                        zipOutputStream.Close();
                    }
                }
                else if (compileMode == 2)
                {
                    using (ZipOutputStream zipOutputStream = new ZipOutputStream(System.IO.File.Create(physicalApplicationPath + @"code.zip")))
                    {
                        zipOutputStream.SetLevel(9);
                        Utility.ZipDirectory2(dllName, physicalApplicationPath, physicalBSDevelopPath, physicalBinPath, physicalApplicationPath, "", zipOutputStream);
                        zipOutputStream.Finish();
                        zipOutputStream.Close();
                    }
                }
                else
                {
                    using (ZipOutputStream zipOutputStream = new ZipOutputStream(System.IO.File.Create(physicalApplicationPath + @"code.zip")))
                    {
                        zipOutputStream.SetLevel(9);
                        Utility.ZipDirectory3(dllName, physicalBSDevelopPath, physicalBinPath, physicalApplicationPath, "", zipOutputStream);
                        zipOutputStream.Finish();
                        zipOutputStream.Close();
                    }
                }

                message = "发布成功";
                return true;
            }
            catch (Exception ex)
            {
                if (LordaTor.IOUtility.File.Exists(physicalApplicationPath + @"setup.zip"))
                {
                    LordaTor.IOUtility.File.Delete(physicalApplicationPath + @"setup.zip");
                }
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region 编译

        /// <summary>
        /// Compiles every source and saves the compiler's report as a timestamped .html file under
        /// compileresult. The report's file name is returned in compileResultFileName so the caller
        /// can open it. The busy flag is set only after the connection check and the config read,
        /// and the finally block always clears it.
        /// </summary>
        public static bool CompileAll(ref string message, ref string compileResultFileName, string physicalBSDevelopPath, string physicalTemplatePath, string physicalBinPath, bool isGenerateSourceFile)
        {
            if (_isCompileing)
            {
                message = "编译引擎忙，请稍后再试";
                return false;
            }

            try
            {
                // Every configured connection must answer before compiling; otherwise the method
                // returns false with the message TryConnectionAll wrote.
                if (!LordaTor.BSDevelop.DAL.Utility.TryConnectionAll(ref message))
                {
                    return false;
                }

                XmlDocument xd = LordaTor.IOUtility.ConfigFile.Read(physicalBSDevelopPath + "develop.config");
                int compileMode = int.Parse(xd.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
                string dllName = xd.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;

                // From here until the finally block, other compiles and Publish are turned away.
                _isCompileing = true;
                if (!LordaTor.IOUtility.Directory.Exists(physicalBSDevelopPath + "compileresult\\"))
                {
                    LordaTor.IOUtility.Directory.Create(physicalBSDevelopPath + "compileresult\\");
                }
                DateTime now = new DateTime(System.DateTime.Now);
                // The report name joins the same date and time parts as Paste's prefix plus .html,
                // so successive runs produce distinct report files.
                compileResultFileName = now.GetYear(4) + now.GetMonth(2) + now.GetDay(2) + now.GetHour(2) + now.GetMinute(2) + now.GetSecond(2) + now.GetMillisecond(3) + ".html";
                CodeCompiler cc = new CodeCompiler();
                cc.CompileMode = compileMode;
                cc.DllName = dllName;
                cc.PhysicalBSDevelopPath = physicalBSDevelopPath;
                cc.PhysicalTemplatePath = physicalTemplatePath;
                cc.PhysicalBinPath = physicalBinPath;
                cc.CompileAll(isGenerateSourceFile).Save(physicalBSDevelopPath + "compileresult\\" + compileResultFileName);

                message = "编译完成";
                return true;
            }
            catch (Exception ex)
            {
                // The full exception text, with its stack trace, is returned instead of just the
                // message so that compiler failures can be diagnosed.
                message = ex.ToString();
                return false;
            }
            finally
            {
                _isCompileing = false;
            }
        }

        /// <summary>
        /// Works like CompileAll but compiles only the sources under path, including subfolders
        /// when isIncludeChildDirectory is true. It shares the same busy flag, connection check and
        /// report file.
        /// </summary>
        public static bool CompileDirectory(ref string message, ref string compileResultFileName, string physicalBSDevelopPath, string physicalTemplatePath, string physicalBinPath, bool isGenerateSourceFile, string path, bool isIncludeChildDirectory)
        {
            if (_isCompileing)
            {
                message = "编译引擎忙，请稍后再试";
                return false;
            }

            try
            {
                if (!LordaTor.BSDevelop.DAL.Utility.TryConnectionAll(ref message))
                {
                    return false;
                }

                XmlDocument xd = LordaTor.IOUtility.ConfigFile.Read(physicalBSDevelopPath + "develop.config");
                int compileMode = int.Parse(xd.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
                string dllName = xd.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;

                _isCompileing = true;
                if (!LordaTor.IOUtility.Directory.Exists(physicalBSDevelopPath + "compileresult\\"))
                {
                    LordaTor.IOUtility.Directory.Create(physicalBSDevelopPath + "compileresult\\");
                }
                DateTime now = new DateTime(System.DateTime.Now);
                compileResultFileName = now.GetYear(4) + now.GetMonth(2) + now.GetDay(2) + now.GetHour(2) + now.GetMinute(2) + now.GetSecond(2) + now.GetMillisecond(3) + ".html";
                CodeCompiler cc = new CodeCompiler();
                cc.CompileMode = compileMode;
                cc.DllName = dllName;
                cc.PhysicalBSDevelopPath = physicalBSDevelopPath;
                cc.PhysicalTemplatePath = physicalTemplatePath;
                cc.PhysicalBinPath = physicalBinPath;
                cc.CompileDirectory(isGenerateSourceFile, path, isIncludeChildDirectory).Save(physicalBSDevelopPath + "compileresult\\" + compileResultFileName);

                message = "编译完成";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
            finally
            {
                _isCompileing = false;
            }
        }

        /// <summary>
        /// Works like CompileAll for a single source. The compiler receives fileName and extension
        /// joined, for example index plus .esp as index.esp, relative to basePath.
        /// </summary>
        public static bool CompileFile(ref string message, ref string compileResultFileName, string physicalBSDevelopPath, string physicalTemplatePath, string physicalBinPath, bool isGenerateSourceFile, string basePath, string fileName, string extension)
        {
            if (_isCompileing)
            {
                message = "编译引擎忙，请稍后再试";
                return false;
            }
            try
            {
                if (!LordaTor.BSDevelop.DAL.Utility.TryConnectionAll(ref message))
                {
                    return false;
                }

                XmlDocument xd = LordaTor.IOUtility.ConfigFile.Read(physicalBSDevelopPath + "develop.config");
                int compileMode = int.Parse(xd.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);
                string dllName = xd.GetElementsByTagName("dllname").Item(0).Attributes["value"].Value;

                _isCompileing = true;
                if (!LordaTor.IOUtility.Directory.Exists(physicalBSDevelopPath + "compileresult\\"))
                {
                    LordaTor.IOUtility.Directory.Create(physicalBSDevelopPath + "compileresult\\");
                }
                DateTime now = new DateTime(System.DateTime.Now);
                compileResultFileName = now.GetYear(4) + now.GetMonth(2) + now.GetDay(2) + now.GetHour(2) + now.GetMinute(2) + now.GetSecond(2) + now.GetMillisecond(3) + ".html";
                CodeCompiler cc = new CodeCompiler();
                cc.CompileMode = compileMode;
                cc.DllName = dllName;
                cc.PhysicalBSDevelopPath = physicalBSDevelopPath;
                cc.PhysicalTemplatePath = physicalTemplatePath;
                cc.PhysicalBinPath = physicalBinPath;
                cc.CompileFile(isGenerateSourceFile, basePath, fileName + extension).Save(physicalBSDevelopPath + "compileresult\\" + compileResultFileName);

                message = "编译完成";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
            finally
            {
                _isCompileing = false;
            }
        }

        #endregion

        #region 预览

        /// <summary>
        /// Renders EQML code as an active page using the given site, virtual directory, application
        /// and directory paths and their physical counterparts. Only the bin path is set on the
        /// compiler. On failure message holds the short text and allMessage the full exception
        /// text.
        /// </summary>
        public static bool PreviewActivePage(ref string message, ref string allMessage, ref StringBuilder result, string physicalBinPath, string code, 
            string activePageSitePath, 
            string activePagePhysicalSitePath, 
            string activePageVirtualDirectoryPath, 
            string activePagePhysicalVirtualDirectoryPath, 
            string activePageApplicationPath, 
            string activePagePhysicalApplicationPath, 
            string activePageDirectoryPath, 
            string activePagePhysicalDirectoryPath)
        {
            try
            {
                CodeCompiler cc = new CodeCompiler();
                cc.PhysicalBinPath = physicalBinPath;
                result = cc.PreviewActivePage(code, activePageSitePath, activePagePhysicalSitePath, activePageVirtualDirectoryPath, activePagePhysicalVirtualDirectoryPath, activePageApplicationPath, activePagePhysicalApplicationPath, activePageDirectoryPath, activePagePhysicalDirectoryPath);
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// The static-page counterpart of PreviewActivePage. It also passes the base file name and
        /// extension the static output would use.
        /// </summary>
        public static bool PreviewStaticPage(ref string message, ref string allMessage, ref StringBuilder result, string physicalBinPath, string code,
            string staticPageSitePath, 
            string staticPagePhysicalSitePath, 
            string staticPageVirtualDirectoryPath, 
            string staticPagePhysicalVirtualDirectoryPath, 
            string staticPageApplicationPath, 
            string staticPagePhysicalApplicationPath, 
            string staticPageDirectoryPath, 
            string staticPagePhysicalDirectoryPath,
            string baseFileName,
            string extension)
        {
            try
            {
                CodeCompiler cc = new CodeCompiler();
                cc.PhysicalBinPath = physicalBinPath;
                result = cc.PreviewStaticPage(code, staticPageSitePath, staticPagePhysicalSitePath, staticPageVirtualDirectoryPath, staticPagePhysicalVirtualDirectoryPath, staticPageApplicationPath, staticPagePhysicalApplicationPath, staticPageDirectoryPath, staticPagePhysicalDirectoryPath, baseFileName, extension);
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
        }

        #endregion

        #region 获取

        /// <summary>
        /// Converts EQML to C# and returns it in code; code is set to empty on every failure.
        /// isPreview selects the preview variant of the conversion. An .esp page is converted
        /// directly, while any other extension is treated as a control and wrapped in a synthetic
        /// page.
        /// </summary>
        public static bool GetCode(ref string message, ref string allMessage, ref string code, bool isPreview, string physicalTemplatePath, string path, string baseFileName, string space, string className, string extension, string[] attributeName, string[] attributeType, string[] attributeTitle, string[] attributeIsRequired, string[] attributeDefaultValue, string content, string attributes)
        {
            try
            {
                if (!LordaTor.BSDevelop.DAL.Utility.TryConnectionAll(ref message))
                {
                    return false;
                }

                CodeCompiler cc = new CodeCompiler();
                cc.PhysicalTemplatePath = physicalTemplatePath;
                cc.CurrentPath = path;
                if (extension == ".esp")
                {
                    CompilePageResult result = null;
                    if (isPreview)
                    {
                        result = cc.EqmlToCSharpByPreview(baseFileName, space, className, content);
                    }
                    else
                    {
                        result = cc.EqmlToCSharp(baseFileName, space, className, content);
                    }

                    if (result.IsSucceed)
                    {
                        code = result.Code.ToString();
                        message = "eqml源代码转为c#源代码成功";
                        return true;
                    }
                    else
                    {
                        code = "";
                        message = result.ErrorMessage;
                        allMessage = result.AllErrorMessage;
                        return false;
                    }
                }
                else
                {
                    // The control body is rebuilt in the same attribute-plus-controlbody layout
                    // that Save writes, so the conversion sees the control as it would appear on
                    // disk.
                    if (attributeName != null)
                    {
                        string controlAttributeContent = "";
                        for (int index = 0; index < attributeName.Length; index++)
                        {
                            controlAttributeContent += "<eqml:controlattribute name=\"" + attributeName[index] + "\" type=\"" + attributeType[index] + "\" title=\"" + attributeTitle[index] + "\" isrequired=\"" + attributeIsRequired[index] + "\">" + attributeDefaultValue[index] + "</eqml:controlattribute>";
                        }

                        content = controlAttributeContent + "<eqml:controlbody>" + content + "</eqml:controlbody>";
                    }

                    // The control content is handed over through PreviewContent. The converted
                    // page is just one eqml:control element whose path is *, and attributes is raw
                    // markup inserted into that tag.
                    cc.PreviewContent = content;
                    CompilePageResult result = null;
                    if (isPreview)
                    {
                        result = cc.EqmlToCSharpByPreview(baseFileName, space, className, @"<eqml:control path=""*"" " + attributes + "></eqml:control>");
                    }
                    else
                    {
                        result = cc.EqmlToCSharp(baseFileName, space, className, @"<eqml:control path=""*"" " + attributes + "></eqml:control>");
                    }

                    if (result.IsSucceed)
                    {
                        code = result.Code.ToString();
                        message = "eqml源代码转为c#源代码成功";
                        return true;
                    }
                    else
                    {
                        code = "";
                        message = result.ErrorMessage;
                        allMessage = result.AllErrorMessage;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                code = "";
                message = ex.Message;
                allMessage = ex.ToString();
                return false;
            }
        }

        public static bool GetPageUrlKeys(ref string message, ref string[] attributeNames, string physicalTemplatePath, string basePath, string fileName)
        {
            try
            {
                CodeCompiler cc = new CodeCompiler();
                cc.PhysicalTemplatePath = physicalTemplatePath;
                attributeNames = cc.GetPageUrlKeys(basePath, fileName);
                return true;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Passes through the structure text from DAL.Utility.GetStructure, turning exceptions into
        /// the message.
        /// </summary>
        public static bool GetFields(ref string message, ref string data)
        {
            try
            {
                data = LordaTor.BSDevelop.DAL.Utility.GetStructure();
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region 读取

        /// <summary>
        /// Reads back the attribute definitions written by Save. When the file does not start with
        /// an attribute element, the arrays are left untouched and the method still returns true.
        /// </summary>
        public static bool GetControlAttributes(ref string message, ref string[] attributeIsRequired, ref string[] attributeType, ref string[] attributeName, ref string[] attributeDefaultValue, ref string[] attributeTitle, string physicalPath)
        {
            try
            {
                string content = LordaTor.IOUtility.File.ReadString(physicalPath);
                if (content.StartsWith("<eqml:controlattribute"))
                {
                    // The body tags are removed so that, after splitting on the closing attribute
                    // tag, the body text is simply the final piece.
                    content = content.Replace("<eqml:controlbody>", "").Replace("</eqml:controlbody>", "");
                    string[] tempAttributes = content.Split(new string[] { "</eqml:controlattribute>" }, StringSplitOptions.None);
                    // The last split piece is the body, so the count is pieces minus one. Example:
                    // two attributes followed by a body split into three pieces and produce arrays
                    // of length two.
                    attributeType = new string[tempAttributes.Length - 1];
                    attributeIsRequired = new string[tempAttributes.Length - 1];
                    attributeName = new string[tempAttributes.Length - 1];
                    attributeDefaultValue = new string[tempAttributes.Length - 1];
                    attributeTitle = new string[tempAttributes.Length - 1];
                    for (int index = 0; index < tempAttributes.Length - 1; index++)
                    {
                        // Splitting removed the closing tag, so it is appended again before
                        // InCompileElement parses the piece with the eqml: prefix. The element's
                        // inner EQML becomes the default value.
                        InCompileElement inCompileElement = new InCompileElement(tempAttributes[index] + "</eqml:controlattribute>", "eqml:");
                        attributeIsRequired[index] = inCompileElement.GetAttribute("isrequired");
                        attributeType[index] = inCompileElement.GetAttribute("type");
                        attributeName[index] = inCompileElement.GetAttribute("name");
                        attributeDefaultValue[index] = inCompileElement.InnerEQML;
                        attributeTitle[index] = inCompileElement.GetAttribute("title");
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion
    }
}
