/*
 * Runs FTP operations against one server through FtpWebRequest: listing, existence checks,
 * creating and removing directories, file size, rename, upload from a file, stream or string,
 * download and delete. Each operation builds a new request from the base URI and credentials set
 * by the constructor, so an instance keeps no connection state between calls. ReadTop and
 * ReadPaging normalize their filters, then walk the tree with recursive detailed listings. They
 * parse each listing line's date, time, size and name into rows of a clone of the shared static
 * schema. Unordered queries stop or window the rows as they scan; ordered ones collect every match
 * first and pass the table to DataTableTool.
 */
using LordaTor;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;

namespace LordaTor.NetUtility
{
    /// <summary>
    /// One instance serves one server and one set of credentials. Every method takes a path
    /// relative to the server root and appends it unchanged to the base URI. Shared state is
    /// limited to the static schema table, which queries clone and never change.
    /// </summary>
    public class Ftp
    {
        /// <summary>
        /// 表结构
        /// </summary>
        private static DataTable _info;

        /// <summary>
        /// 初始化
        /// </summary>
        static Ftp()
        {
            // This shared schema is only ever cloned and never filled. Length is typed as Int64,
            // so it holds any file size.
            _info = new DataTable("datatable");

            // Columns are added first and typed afterwards. Extension, Name, Path and PhysicalPath
            // are not retyped, so they keep DataColumn's default string type. Rows built for
            // directories never set Extension or Length, so those cells stay DBNull in directory
            // rows.
            _info.Columns.Add("CreationTime");
            _info.Columns.Add("Extension");
            _info.Columns.Add("IsFile");
            _info.Columns.Add("LastAccessTime");
            _info.Columns.Add("LastWriteTime");
            _info.Columns.Add("Length");
            _info.Columns.Add("Name");
            _info.Columns.Add("Path");
            _info.Columns.Add("PhysicalPath");

            // Type.GetType with these full names resolves to the core types. DateTime and Boolean
            // typing lets the ordered queries sort LastWriteTime and IsFile by value rather than
            // as text.
            _info.Columns["CreationTime"].DataType   = Type.GetType("System.DateTime");
            _info.Columns["IsFile"].DataType         = Type.GetType("System.Boolean");
            _info.Columns["LastWriteTime"].DataType  = Type.GetType("System.DateTime");
            _info.Columns["LastAccessTime"].DataType = Type.GetType("System.DateTime");
            _info.Columns["Length"].DataType         = Type.GetType("System.Int64");
        }

        #region 构造函数

        /// <summary>
        /// The constructor sets these fields and nothing changes them afterwards. Every request
        /// builds a new NetworkCredential from the user name and password, so a different account
        /// needs a new instance.
        /// </summary>
        private string _ftpUserName;
        private string _ftpPassword;
        private string _ftpURI;

        /// <summary>
        /// FTP 构造函数
        /// </summary>
        /// <param name="ftpHost">服务器IP</param>
        /// <param name="ftpUserName">用户名</param>
        /// <param name="ftpPassword">密码</param>
        public Ftp(string ftpHost, string ftpUserName, string ftpPassword)
        {
            _ftpUserName = ftpUserName;
            _ftpPassword = ftpPassword;
            _ftpURI      = "ftp://" + ftpHost + "/";
        }

        #endregion

        /// <summary>
        /// 获取目录下所有文件和文件夹列表
        /// </summary>
        /// <param name="ftpPath">FTP目录</param>
        /// <returns></returns>
        public string[] ListDirectory(string ftpPath, bool isGetDirectoryInfo, bool isGetFileInfo)
        {
            // Returns bare entry names from one directory, in one of two modes. When both flags
            // are true, it asks for a names-only listing and returns every line as it comes.
            // Otherwise it asks for a detailed listing and keeps directories or files by whether a
            // line contains '<'. ExistsDirectory and ExistsFile call this with exactly one flag
            // set.
            WebResponse response       = null;
            StreamReader streamReader  = null;
            try
            {
                List<string> listString = new List<string>();
                FtpWebRequest request   = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpPath));
                request.Credentials     = new NetworkCredential(_ftpUserName, _ftpPassword);
                if (isGetDirectoryInfo && isGetFileInfo)
                {
                    // A names-only listing carries no type column, so directories and files cannot
                    // be told apart here. Every returned line is added as it stands.
                    request.Method = WebRequestMethods.Ftp.ListDirectory;
                    response=request.GetResponse();
                    streamReader = new StreamReader(response.GetResponseStream());
                    string file = streamReader.ReadLine();
                    while (file != null)
                    {
                        listString.Add(file);
                        file = streamReader.ReadLine();
                    }
                }
                else
                {
                    // Detailed listing lines hold a date, a time with an AM or PM suffix, then
                    // either "<DIR>" or a size, then the name. Every line read in this branch must
                    // contain AM or PM, or indexing piece 1 of the split throws.
                    request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                    response=request.GetResponse();
                    streamReader = new StreamReader(response.GetResponseStream());
                    string file = streamReader.ReadLine();
                    string value = null;
                    // Only a true isGetDirectoryInfo selects directories. Any other call that
                    // reaches this else, including one with both flags false, returns files only.
                    if (isGetDirectoryInfo)
                    {
                        while (file != null)
                        {
                            if (file.IndexOf('<') > -1)
                            {
                                // Splitting at the first AM or PM, piece 1 is the text after the time.
                                // Skipping past its first space drops the size or "<DIR>" column
                                // and leaves the name.
                                value = file.Split(new string[]{"AM","PM"},2,StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                                value = value.Substring(value.IndexOf(' ')).Trim();
                                listString.Add(value);
                            }
                            file = streamReader.ReadLine();
                        }
                    }
                    else
                    {
                        while (file != null)
                        {
                            // A line with no '<' is counted as a file. Its size column is dropped
                            // by the same split-and-skip steps used for directories, which leave
                            // only the name.
                            if (file.IndexOf('<') == -1)
                            {
                                value = file.Split(new string[] { "AM", "PM" }, 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                                value = value.Substring(value.IndexOf(' ')).Trim();
                                listString.Add(value);
                            }
                            file = streamReader.ReadLine();
                        }
                    }
                }
                // An empty listing yields an empty array, never null. Any network or parse failure
                // propagates to the caller after the finally block has released the reader and the
                // response.
                return listString.ToArray();
            }
            finally
            {
                // The reader is disposed before the response is closed. Both are null-checked
                // because a failure in Create or GetResponse leaves one or both unassigned.
                if (streamReader != null)
                {
                    streamReader.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// 获取目录下所有文件和文件夹列表
        /// </summary>
        /// <param name="ftpPath">FTP目录</param>
        /// <returns></returns>
        public void ListDirectory(string ftpPath, List<string> directorys,List<string> files)
        {
            // Sorts one detailed listing into the caller's two lists: lines containing '<' go to
            // directorys and all other lines go to files. The lists are appended to and never
            // cleared, so entries already in them remain. RemoveDirectory relies on this to find
            // what it must delete before removing a directory.
            WebResponse response = null;
            StreamReader streamReader = null;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpPath));
                request.Credentials = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                response = request.GetResponse();
                streamReader = new StreamReader(response.GetResponseStream());
                string file = streamReader.ReadLine();
                string value = null;
                while (file != null)
                {
                    // The name is extracted before the line is classified, so every listing line
                    // must contain AM or PM. A line without either makes piece 1 missing and
                    // throws before anything is added for it.
                    value = file.Split(new string[] { "AM", "PM" }, 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                    value = value.Substring(value.IndexOf(' ')).Trim();
                    // '<' marks the "<DIR>" column, so a line containing it goes to directorys and
                    // every other line goes to files.
                    if (file.IndexOf('<') > -1)
                    {
                        directorys.Add(value);
                    }
                    else
                    {
                        files.Add(value);
                    }
                    file = streamReader.ReadLine();
                }
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// 判断FTP目录是否存在
        /// </summary>
        /// <param name="ftpPath"></param>
        public bool ExistsDirectory(string ftpPath)
        {
            // Trailing slashes are stripped so "a/b/" and "a/b" resolve the same way. A path made
            // only of slashes becomes empty and is then treated as the root.
            ftpPath = ftpPath.TrimEnd('/');
            // Any exception, such as a missing parent directory, a refused login or an unparsable
            // listing line, is caught and reported as false.
            try
            {
                // The root always exists, so the server is not asked.
                if (ftpPath == "")
                {
                    return true;
                }
                // A single segment is looked up among the directories of the root listing. The
                // comparison lowercases both sides, so "Docs" matches "docs".
                if (ftpPath.IndexOf('/') == -1)
                {
                    string folderName = ftpPath.ToLower();
                    foreach (string folder in ListDirectory("", true, false))
                    {
                        if (folder.ToLower() == folderName)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    // The name after the last slash is the folder to find, and everything up to
                    // and including that slash is the parent to list. For "a/b/c", folderName is
                    // "c" and path is "a/b/".
                    string folderName = ftpPath.Substring(ftpPath.LastIndexOf('/') + 1).ToLower();
                    string path       = null;
                    if (ftpPath.IndexOf('/') > -1)
                    {
                        path = ftpPath.Substring(0, ftpPath.LastIndexOf('/') + 1);
                    }
                    // Lists the parent's directories only and compares names case-insensitively.
                    // The first match returns true.
                    foreach (string folder in ListDirectory(path, true,false))
                    {
                        if (folder.ToLower() == folderName)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            catch { return false; }
        }
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="ftpPath"></param>
        public bool ExistsFile(string ftpPath)
        {
            // Unlike ExistsDirectory, trailing slashes are not stripped. An empty path returns
            // true without asking the server, and any exception returns false.
            try
            {
                if (ftpPath == "")
                {
                    return true;
                }
                if (ftpPath.IndexOf('/') == -1)
                {
                    string fileName = ftpPath.ToLower();
                    // Lists files only in the root. Lowercased names are compared, so "Readme.TXT"
                    // matches "readme.txt".
                    foreach (string folder in ListDirectory("", false, true))
                    {
                        if (folder.ToLower() == fileName)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    // For "docs/a.txt", the file name to find is "a.txt" and the listed parent is
                    // "docs/".
                    string fileName = ftpPath.Substring(ftpPath.LastIndexOf('/') + 1).ToLower();
                    string path = null;
                    if (ftpPath.IndexOf('/') > -1)
                    {
                        path = ftpPath.Substring(0, ftpPath.LastIndexOf('/') + 1);
                    }
                    foreach (string folder in ListDirectory(path, false, true))
                    {
                        if (folder.ToLower() == fileName)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            catch { return false; }
        }
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="ftpPath"></param>
        public void MakeDirectory(string ftpPath)
        {
            // Creates each missing level of the path in turn, from the top level down. A single
            // make-directory request creates one level, so a deep path needs one request for each
            // level that does not exist yet.
            WebResponse response = null;
            Stream stream        = null;
            try
            {
                // Empty pieces are dropped, so "/a//b/" and "a/b" both yield ["a", "b"]. A path
                // with no segments creates nothing.
                string[] path = ftpPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                ftpPath       = null;
                for (int i = 0; i < path.Length; i++)
                {
                    // The prefix grows by one segment at a time. For "a/b/c", the checks run on
                    // "a/", then "a/b/", then "a/b/c/".
                    ftpPath += path[i] + '/';
                    // Each check performs its own listing of the parent. Because ExistsDirectory
                    // swallows errors and returns false, a failing check leads to a creation
                    // attempt for that level.
                    if (!ExistsDirectory(ftpPath))
                    {
                        FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpPath));
                        request.Method        = WebRequestMethods.Ftp.MakeDirectory;
                        request.UseBinary     = true;
                        request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                        // A refused creation throws here. Levels created earlier in the loop stay
                        // on the server.
                        response              = request.GetResponse();
                        stream                = response.GetResponseStream();
                        //确保是连续创建，不然会出错
                        stream.Close();
                        response.Close();
                        // The variables are nulled after closing, so the finally block will not
                        // close these objects a second time. After a successful pass the finally
                        // block finds nothing to release.
                        stream                = null;
                        response              = null;
                    }
                }
            }
            finally
            {
                // The stream or response is non-null here only when an exception was thrown
                // between obtaining it and closing it inside the loop.
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="ftpFilePath"></param>
        /// <returns></returns>
        public long GetFileSize(string ftpFilePath)
        {
            // Sends a file-size request and takes the size from the response's ContentLength. No
            // body is read; the stream is opened only to be disposed with the response.
            WebResponse response = null;
            Stream stream        = null;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpFilePath));
                request.Method        = WebRequestMethods.Ftp.GetFileSize;
                request.UseBinary     = true;
                request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                response              = request.GetResponse();
                stream                = response.GetResponseStream();
                // The returned value is evaluated before the finally block runs, so closing the
                // response afterwards does not affect it.
                return response.ContentLength;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// 修改文件名
        /// </summary>
        /// <param name="ftpFilePath">ftp文件名</param>
        /// <param name="newFileName">新文件名</param>
        public void Rename(string ftpFilePath, string newFileName)
        {
            // Renames the file at ftpFilePath to newFileName. The new name is passed to RenameTo
            // unchanged and is not prefixed with the base URI or the source directory. A server
            // error throws after the finally block has released what was obtained.
            WebResponse response = null;
            Stream stream        = null;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpFilePath));
                request.Method        = WebRequestMethods.Ftp.Rename;
                request.RenameTo      = newFileName;
                request.UseBinary     = true;
                request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                response              = request.GetResponse();
                stream                = response.GetResponseStream();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="currentFtpPath"></param>
        /// <param name="newName"></param>
        public void Move(string currentFtpPath, string newName)
        {
            // Sends exactly the same rename request, with newName as the unchanged rename target.
            Rename(currentFtpPath, newName);
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="ftpFilePath"></param>
        /// <param name="append"></param>
        /// <param name="physicalFilePath"></param>
        public void UploadFile(string ftpFilePath, bool append, string physicalFilePath)
        {
            // Copies a local file to the server, appending or overwriting according to the append
            // flag. The local file's size is declared up front, and the bytes are then copied in
            // 2048-byte chunks through the request stream.
            FileStream fileStream = null;
            Stream requestStream  = null;
            try
            {
                byte[] buff           = new byte[2048];
                int length            = 0;
                // Reading fileInfo.Length on a missing local file throws FileNotFoundException.
                // That happens before the upload stream is opened, so a missing source sends no
                // data.
                FileInfo fileInfo     = new FileInfo(physicalFilePath);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpFilePath));
                request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                // With KeepAlive false, the connection is not kept for reuse after this request
                // finishes.
                request.KeepAlive     = false;
                // An append request adds the bytes to the end of the remote file. An upload
                // request sends the file in place of any existing file at that path.
                if (append)
                {
                    request.Method= WebRequestMethods.Ftp.AppendFile;
                }
                else
                {
                    request.Method= WebRequestMethods.Ftp.UploadFile;
                }
                request.UseBinary       = true;
                request.ContentLength   = fileInfo.Length;
                // The upload stream is opened before the local file, so a local read error can
                // occur while the data connection is already open. The finally block disposes both
                // objects in that case.
                requestStream           = request.GetRequestStream();
                fileStream              = fileInfo.OpenRead();
                //缓存2KB大小写入
                length                  = fileStream.Read(buff, 0, 2048);
                // Read returns 0 only at the end of the file. Only the bytes actually read are
                // written, so a short final chunk of, say, 500 bytes is sent as 500 and not 2048.
                while (length > 0)
                {
                    requestStream.Write(buff, 0, length);
                    length = fileStream.Read(buff, 0, 2048);
                }
            }
            finally
            {
                // The remote transfer ends when the request stream is disposed. The stream is
                // disposed before the local file, and each dispose is guarded because either
                // object may never have been opened.
                if (requestStream != null)
                {
                    requestStream.Dispose();
                }
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// 输出流
        /// </summary>
        /// <param name="ftpFilePath"></param>
        /// <param name="append"></param>
        /// <param name="stream"></param>
        public void Write(string ftpFilePath, bool append, Stream stream)
        {
            // Sends the content of a caller's stream, appending or overwriting like UploadFile.
            // The method never disposes the source stream, so the caller keeps ownership of it.
            Stream requestStream = null;
            try
            {
                byte[] buff           = new byte[2048];
                int length            = 0;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpFilePath));
                request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.KeepAlive     = false;
                if (append)
                {
                    request.Method = WebRequestMethods.Ftp.AppendFile;
                }
                else
                {
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                }
                request.UseBinary     = true;
                // The whole stream length is declared even though reading starts from position 0.
                // A stream that cannot seek has no length to declare and is read from where it
                // stands, so it must already be at its start.
                request.ContentLength = stream.CanSeek ? stream.Length : 0;
                requestStream         = request.GetRequestStream();
                // The rewind happens after the upload stream is opened, so the length declared
                // above and the bytes read both cover the stream from its start.
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                //缓存2KB大小写入
                length = stream.Read(buff, 0, 2048);
                // The loop stops when Read returns 0. A stream that keeps returning data would
                // keep the upload going.
                while (length > 0)
                {
                    requestStream.Write(buff, 0, length);
                    length = stream.Read(buff, 0, 2048);
                }
            }
            finally
            {
                // Only the request stream is disposed here. Disposing it ends the upload, while
                // the source stream is left open for the caller.
                if (requestStream != null)
                {
                    requestStream.Dispose();
                }
            }
        }

        /// <summary>
        /// 输出字符串
        /// </summary>
        /// <param name="ftpFilePath"></param>
        /// <param name="value"></param>
        public void WriteString(string ftpFilePath, bool append, string value)
        {
            // Uploads a string in one write. It is encoded with Encoding.Default, whose code page
            // depends on the runtime and platform, so the same text can yield different bytes on
            // different hosts. A null value makes GetBytes throw before any request is made.
            Stream requestStream = null;
            try
            {
                byte[] buff = System.Text.Encoding.Default.GetBytes(value);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpFilePath));
                request.Credentials = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.KeepAlive = false;
                if (append)
                {
                    request.Method = WebRequestMethods.Ftp.AppendFile;
                }
                else
                {
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                }
                request.UseBinary = true;
                // The declared length is the byte count, not the character count, so characters
                // that encode to several bytes are counted by their encoded size. An empty string
                // declares 0 and writes nothing.
                request.ContentLength = buff.Length;
                requestStream = request.GetRequestStream();
                //一次性写入
                requestStream.Write(buff, 0, buff.Length);
            }
            finally
            {
                if (requestStream != null)
                {
                    requestStream.Dispose();
                }
            }
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="ftpFilePath"></param>
        /// <param name="physicalFilePath"></param>
        public void DownloadFile(string ftpFilePath, string physicalFilePath)
        {
            // Downloads a remote file to a local path in 2048-byte chunks. Objects are acquired in
            // the order local file, request, response, stream, and the finally block releases
            // whichever of them exist.
            FileStream fileStream = null;
            WebResponse response  = null;
            Stream stream         = null;
            try
            {
                // FileMode.Create makes a new local file or truncates an existing one before the
                // server is asked. A failed request therefore leaves an empty file at
                // physicalFilePath.
                fileStream            = new FileStream(physicalFilePath, FileMode.Create);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpFilePath));
                request.Method        = WebRequestMethods.Ftp.DownloadFile;
                request.UseBinary     = true;
                request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                response              = request.GetResponse();
                stream                = response.GetResponseStream();
                // Read returns the number of bytes actually received, which can be fewer than 2048
                // even before the end. Only that count is written each time, and a return of 0
                // ends the copy.
                int buffSize  = 2048;
                int read      = 0;
                byte[] buff   = new byte[buffSize];
                read          = stream.Read(buff, 0, buffSize);
                while (read > 0)
                {
                    fileStream.Write(buff, 0, read);
                    read      = stream.Read(buff, 0, buffSize);
                }
            }
            finally
            {
                // The network stream is disposed first, then the local file, so the file is
                // flushed and closed before the response is closed.
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="ftpFilePath"></param>
        public void DeleteFile(string ftpFilePath)
        {
            // Deletes one remote file. A missing file or a refused request throws after the
            // finally block has released any response that was obtained.
            WebResponse response      = null;
            Stream stream             = null;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpFilePath));
                request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.KeepAlive     = false;
                request.Method        = WebRequestMethods.Ftp.DeleteFile;
                response              = request.GetResponse();
                stream                = response.GetResponseStream();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="ftpPath"></param>
        public void RemoveDirectory(string ftpPath)
        {
            // Deletes a directory tree depth first: subdirectories, then files, then the directory
            // itself, so each directory is already empty when its removal is requested. ftpPath
            // must end with '/', because child names are appended to it directly. For example,
            // "a/" with child "b" recurses into "a/b/".
            List<string> directorys = new List<string>();
            List<string> files      = new List<string>();
            // One detailed listing supplies both lists, sorted by whether each line contains '<'.
            // Every listing line must therefore contain AM or PM, as ListDirectory requires.
            ListDirectory(ftpPath,directorys,files);
            for (int i = 0; i < directorys.Count; i++)
            {
                // Each child path gets a trailing slash, which keeps the precondition above for
                // the nested call.
                RemoveDirectory(ftpPath+directorys[i]+'/');
            }
            for (int i = 0; i < files.Count; i++)
            {
                // Files are joined to ftpPath without an extra slash, for example "a/" and "x.txt"
                // become "a/x.txt".
                DeleteFile(ftpPath + files[i]);
            }
            WebResponse response      = null;
            Stream stream             = null;
            try
            {
                // The removal request is sent only after every child has been removed. A failure
                // at any level throws and stops the walk, and whatever was already deleted stays
                // deleted.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpPath));
                request.Credentials   = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.KeepAlive     = false;
                request.Method        = WebRequestMethods.Ftp.RemoveDirectory;
                response              = request.GetResponse();
                stream                = response.GetResponseStream();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="ftpRootPath"></param>
        /// <param name="isGetDirectoryInfo"></param>
        /// <param name="isGetFileInfo"></param>
        /// <returns></returns>
        public DataTable ReadTop(
            string ftpRootPath,string path,bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            string order, int top)
        {
            // Filters are normalized before dispatch: each is trimmed, a blank filter becomes null
            // (meaning no filter), and the rest is lowercased. The workers compare these against
            // lowercased entry names, so matching ignores case.
            if (name != null)
            {
                name = name.Trim();
                if (name == "")
                {
                    name = null;
                }
                else
                {
                    name = name.ToLower();
                }
            }
            if (content != null)
            {
                content = content.Trim();
                if (content == "")
                {
                    content = null;
                }
                else
                {
                    content = content.ToLower();
                }
            }
            if (extension != null)
            {
                extension = extension.Trim();
                if (extension == "")
                {
                    extension = null;
                }
                else
                {
                    // The extension list is wrapped in commas so each item has a comma on both
                    // sides. For example, ".txt,.jpg" becomes ",.txt,.jpg,".
                    extension = "," + extension.ToLower() + ",";
                }
            }
            // With no order, rows are collected in listing order and the scan can stop as soon as
            // top rows exist. Any order string instead collects every match first and then picks
            // the top rows.
            if (String.IsNullOrEmpty(order))
            {
                return ReadTopNoOrder(
                    ftpRootPath,path, isReadChild,
                    isGetDirectoryInfo,isGetFileInfo,
                    name, content, extension,
                    minCreationTime,maxCreationTime,
                    minLastWriteTime,maxLastWriteTime,
                    minLastAccessTime,maxLastAccessTime,
                    minLength, maxLength,
                    top);
            }
            // The ordered path has to read the entire tree, even when top is small, before the top
            // rows can be chosen.
            return ReadTopOrder(
                ftpRootPath, path, isReadChild,
                isGetDirectoryInfo, isGetFileInfo,
                name, content, extension,
                minCreationTime, maxCreationTime,
                minLastWriteTime, maxLastWriteTime,
                minLastAccessTime, maxLastAccessTime,
                minLength, maxLength,
                order, top);
        }

        #region 无排序

        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="ftpRootPath"></param>
        /// <param name="isGetDirectoryInfo"></param>
        /// <param name="isGetFileInfo"></param>
        /// <returns></returns>
        private DataTable ReadTopNoOrder(
            string ftpRootPath,string path, bool isReadChild, 
            bool isGetDirectoryInfo,bool isGetFileInfo,
            string name,string content,string extension,
            DateTime minCreationTime, DateTime maxCreationTime, 
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            int top)
        {
            // The clone copies the schema but no rows. The worker fills it in place and may stop
            // early once it holds top rows.
            DataTable data = _info.Clone();
            ReadTopNoOrder2(data,
                ftpRootPath,path, isReadChild,
                isGetDirectoryInfo, isGetFileInfo,
                name, content, extension,
                minCreationTime, maxCreationTime,
                minLastWriteTime, maxLastWriteTime,
                minLastAccessTime, maxLastAccessTime,
                minLength, maxLength,
                top);
            // No match returns null rather than an empty table, so callers must check for null
            // before reading rows.
            if (data.Rows.Count > 0)
            {
                return data;
            }
            else
            {
                data.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="ftpRootPath"></param>
        /// <param name="isGetDirectoryInfo"></param>
        /// <param name="isGetFileInfo"></param>
        /// <returns></returns>
        public void ReadTopNoOrder2(DataTable data,
            string ftpRootPath, string path, bool isReadChild, 
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension, 
            DateTime minCreationTime, DateTime maxCreationTime, 
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            int top)
        {
            // Stops before listing anything when an earlier branch of the recursion already
            // reached top. A top of 0 or less never matches a row count here, so it means no
            // limit. The data table must carry the schema of a clone of _info, because rows are
            // filled by those column names.
            if (data.Rows.Count == top &&  top>0)
            {
                return;
            }
            WebResponse response      = null;
            StreamReader streamReader = null;
            try
            {
                List<string> files       = new List<string>();
                List<string> directorys  = new List<string>();
                List<string> allPaths    = new List<string>();
                // The listed directory is ftpRootPath plus path. Rows keep path separately, so
                // their Path column is relative to ftpRootPath.
                FtpWebRequest request    = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpRootPath + path));
                request.Credentials      = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.Method           = WebRequestMethods.Ftp.ListDirectoryDetails;
                response                 = request.GetResponse();
                streamReader             = new StreamReader(response.GetResponseStream());
                string file              = streamReader.ReadLine();
                // The entire listing is read and split into directory lines and file lines before
                // any row is built. Nothing that follows depends on the network stream.
                while (file != null)
                {
                    if (file.IndexOf('<') > -1)
                    {
                        directorys.Add(file);
                        string directoryName = file.Split(new string[] { "AM", "PM" }, 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                        // allPaths records the name of every subdirectory, whatever the name or
                        // time filters. Recursion below therefore visits every directory, even
                        // ones whose own rows were filtered out.
                        allPaths.Add(directoryName.Substring(directoryName.IndexOf(' ')).Trim());
                    }
                    else
                    {
                        files.Add(file);
                    }
                    file = streamReader.ReadLine();
                }
                string[] arr = null;
                string[] arrTime = null;
                string entryName = null;
                string entryExtension = null;
                long length       = 0;
                System.DateTime time;
                DataRow row;
                // Directories come first in the result, then files of this level, then the
                // contents of subdirectories, depth first.
                if (isGetDirectoryInfo)
                {
                    for (int i = 0; i < directorys.Count; i++)
                    {
                        // When the line holds no "AM" before a "PM", the time is PM, so the PM
                        // branch parses the line again. Each split stops at the time's marker, so
                        // after either branch arr[1] is the text after the time, such as
                        // "<DIR>  name" or "1234 name", even when the name holds AM or PM.
                        arr  = directorys[i].Split(new string[] { "AM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            // The date fields come as month, day and two-digit year, then hour and
                            // minute. 2000 is added to the year, so "15" becomes 2015. Taking the
                            // AM hour modulo 12 maps 12 AM to 0 and keeps 9 AM as 9. Date and time
                            // must be split by at least two spaces: with a single space, year and
                            // hour stay in one token and int.Parse throws.
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr = directorys[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            // For PM the hour becomes hour % 12 + 12, so 12 PM gives 12 and 2 PM
                            // gives 14. Seconds are always 0 because the listing carries only
                            // minutes.
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1] = arr[1].Trim();
                        // arr[1] begins with "<DIR>". Skipping to its first space drops that
                        // column, so the trimmed rest is the name, spaces inside it included.
                        entryName  = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        // default(DateTime) means the bound is unset. An entry is skipped when its
                        // write time is earlier than a set minimum or later than a set maximum,
                        // and both bounds are inclusive.
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        // The lowercased directory name is checked against the lowercased name
                        // filter. A null filter accepts every directory.
                        if (name == null || Text.Contains(entryName.ToLower(), name))
                        {
                            row = data.NewRow();

                            row["IsFile"] = false;
                            row["LastWriteTime"] = time;
                            row["Name"] = entryName;
                            // Directory paths end with '/', the same form the recursion uses, so a
                            // Path value can be passed back as the path argument.
                            row["Path"] = path + entryName + '/';
                            row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName + '/';

                            data.Rows.Add(row);
                            // For a positive top, returning here also skips the files and
                            // subdirectories not yet visited. Callers up the recursion see the
                            // count and stop too.
                            if (data.Rows.Count == top)
                            {
                                return;
                            }
                        }
                    }
                }
                // File lines are parsed like directory lines, except that the text before the
                // first space in arr[1] is the byte size.
                if (isGetFileInfo)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        arr = files[i].Split(new string[] { "AM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time    = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr = files[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime =arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1] = arr[1].Trim();
                        entryName       = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        // The extension runs from the last dot and is lowercased. "a.tar.gz" gives
                        // ".gz", "Photo.JPG" gives ".jpg" and "README" gives "".
                        entryExtension  = entryName.LastIndexOf('.') > -1 ? entryName.Substring(entryName.LastIndexOf('.')).ToLower() : "";
                        // For a file, the text before the first space is the size in bytes. It is
                        // parsed as a long, like the Int64 "Length" column.
                        length      = long.Parse(arr[1].Substring(0, arr[1].IndexOf(' ')));
                        // minLength is always applied, so 0 accepts every size. maxLength applies
                        // only when it is positive. For example, minLength 100 with maxLength 0
                        // keeps every file of 100 bytes or more.
                        if (length < minLength)
                        {
                            continue;
                        }
                        if (maxLength>0 && length > maxLength)
                        {
                            continue;
                        }
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        if (name != null)
                        {
                            if (!Text.Contains(entryName.ToLower(), name))
                            {
                                continue;
                            }
                        }
                        if (extension != null)
                        {
                            // The extension filter arrives wrapped in commas by the public entry
                            // point. The file's lowercased extension, wrapped in commas too, is then
                            // looked up as a whole item of that comma-delimited list.
                            if (!Text.Contains(extension, "," + entryExtension.ToLower() + ","))
                            {
                                continue;
                            }
                        }
                        if (content != null)
                        {
                            string fileContent = "";
                            if (!Text.Contains(fileContent, content))
                            {
                                continue;
                            }
                        }
                        // Only file rows get Extension and Length. The creation and access time
                        // columns stay empty, because a listing line holds only one time.
                        row = data.NewRow();

                        row["Extension"]    = entryExtension;
                        row["IsFile"]       = true;
                        row["LastWriteTime"]= time;
                        row["Length"]       = length;
                        row["Name"]         = entryName;
                        row["Path"]         = path + entryName;
                        row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName;

                        data.Rows.Add(row);
                        if (data.Rows.Count == top)
                        {
                            return;
                        }
                    }
                }
                // Each subdirectory is searched with the same filters and the same shared table,
                // and its path gains the subdirectory name and '/'.
                if (isReadChild && allPaths.Count > 0)
                {
                    for (int i = 0; i < allPaths.Count; i++)
                    {
                        // Checked before each child, so once a child branch fills the table to
                        // top, the remaining siblings are not listed.
                        if ((data.Rows.Count == top) && top != 0)
                        {
                            return;
                        }
                        ReadTopNoOrder2(
                            data,
                            ftpRootPath, path + allPaths[i] + '/',
                            isReadChild, isGetDirectoryInfo, isGetFileInfo,
                            name, content, extension,
                            minCreationTime, maxCreationTime,
                            minLastWriteTime, maxLastWriteTime,
                            minLastAccessTime, maxLastAccessTime,
                            minLength, maxLength, top);
                    }
                }
            }
            finally
            {
                // Child listings run inside the try, so this level's response stays open until
                // every nested call returns. Resources stay open at every level of the current
                // recursion depth.
                if (streamReader != null)
                {
                    streamReader.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        #endregion

        #region 有排序2

        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="ftpRootPath"></param>
        /// <param name="isGetDirectoryInfo"></param>
        /// <param name="isGetFileInfo"></param>
        /// <returns></returns>
        private DataTable ReadTopOrder(
            string ftpRootPath, string path, bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            string order, int top)
        {
            // The whole tree is gathered first. That way the ordering applies to every match, not
            // just to the first rows found.
            DataTable data = _info.Clone();
            ReadTopOrder2(data,
                ftpRootPath, path, isReadChild,
                isGetDirectoryInfo, isGetFileInfo,
                name, content, extension,
                minCreationTime, maxCreationTime,
                minLastWriteTime, maxLastWriteTime,
                minLastAccessTime, maxLastAccessTime,
                minLength, maxLength);
            if (data.Rows.Count > 0)
            {
                // The full table, the order string and top go to DataTableTool.SelectTop, and its
                // result is returned. The collected table is disposed once the selection exists.
                DataTable data2 = DataTableTool.SelectTop(data,null,order,top);
                data.Dispose();
                return data2;
            }
            else
            {
                data.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="ftpRootPath"></param>
        /// <param name="isGetDirectoryInfo"></param>
        /// <param name="isGetFileInfo"></param>
        /// <returns></returns>
        private void ReadTopOrder2(DataTable data,
            string ftpRootPath, string path, bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength)
        {
            // Parses and filters exactly like ReadTopNoOrder2 but never stops early, because the
            // caller must see every match before ordering.
            WebResponse response      = null;
            StreamReader streamReader = null;
            try
            {
                List<string> files = new List<string>();
                List<string> directorys = new List<string>();
                List<string> allPaths = new List<string>();
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpRootPath + path));
                request.Credentials = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                response = request.GetResponse();
                streamReader = new StreamReader(response.GetResponseStream());
                string file = streamReader.ReadLine();
                while (file != null)
                {
                    if (file.IndexOf('<') > -1)
                    {
                        directorys.Add(file);
                        string directoryName = file.Split(new string[] { "AM", "PM" }, 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                        allPaths.Add(directoryName.Substring(directoryName.IndexOf(' ')).Trim());
                    }
                    else
                    {
                        files.Add(file);
                    }
                    file = streamReader.ReadLine();
                }
                string[] arr     = null;
                string[] arrTime = null;
                string entryName = null;
                string entryExtension = null;
                System.DateTime time;
                long length = 0;
                DataRow row;
                if (isGetDirectoryInfo)
                {
                    for (int i = 0; i < directorys.Count; i++)
                    {
                        arr = directorys[i].Split(new string[] { "AM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time    = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr     = directorys[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time    = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1] = arr[1].Trim();
                        entryName  = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        if (name == null || Text.Contains(entryName.ToLower(), name))
                        {
                            row = data.NewRow();

                            row["IsFile"] = false;
                            row["LastWriteTime"] = time;
                            row["Name"] = entryName;
                            row["Path"] = path + entryName + '/';
                            row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName + '/';

                            // Every matching directory is added. No row count is checked here.
                            data.Rows.Add(row);
                        }
                    }
                }
                if (isGetFileInfo)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        arr = files[i].Split(new string[] { "AM"}, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time   =new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr = files[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time   = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1] = arr[1].Trim();
                        entryName       = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        entryExtension  = entryName.LastIndexOf('.') > -1 ? entryName.Substring(entryName.LastIndexOf('.')).ToLower() : "";
                        length      = long.Parse(arr[1].Substring(0, arr[1].IndexOf(' ')));
                        if (length < minLength)
                        {
                            continue;
                        }
                        if (maxLength > 0 && length > maxLength)
                        {
                            continue;
                        }
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        if (name != null)
                        {
                            if (!Text.Contains(entryName.ToLower(), name))
                            {
                                continue;
                            }
                        }
                        if (extension != null)
                        {
                            if (!Text.Contains(extension, "," + entryExtension.ToLower() + ","))
                            {
                                continue;
                            }
                        }
                        if (content != null)
                        {
                            string fileContent = "";
                            if (!Text.Contains(fileContent, content))
                            {
                                continue;
                            }
                        }
                        row = data.NewRow();

                        row["Extension"]    = entryExtension;
                        row["IsFile"]       = true;
                        row["LastWriteTime"]= time;
                        row["Length"]       = length;
                        row["Name"]         = entryName;
                        row["Path"]         = path + entryName;
                        row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName;

                        data.Rows.Add(row);
                    }
                }
                if (isReadChild && allPaths.Count > 0)
                {
                    for (int i = 0; i < allPaths.Count; i++)
                    {
                        // The recursion continues into every subdirectory with no limit. The time
                        // spent grows with the size of the whole tree below path.
                        ReadTopOrder2(
                            data,
                            ftpRootPath, path + allPaths[i] + '/',
                            isReadChild, isGetDirectoryInfo, isGetFileInfo,
                            name, content, extension,
                            minCreationTime, maxCreationTime,
                            minLastWriteTime, maxLastWriteTime,
                            minLastAccessTime, maxLastAccessTime,
                            minLength, maxLength);
                    }
                }
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns one page of matches. Filters are normalized as in ReadTop: trimmed, blank to
        /// null, lowercased, and the extension list wrapped in commas.
        /// </summary>
        public DataPaging ReadPaging(
            string ftpRootPath, string path, bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            string order,int pageSize, int pageNo)
        {
            if (name != null)
            {
                name = name.Trim();
                if (name == "")
                {
                    name = null;
                }
                else
                {
                    name = name.ToLower();
                }
            }
            if (content != null)
            {
                content = content.Trim();
                if (content == "")
                {
                    content = null;
                }
                else
                {
                    content = content.ToLower();
                }
            }
            if (extension != null)
            {
                extension = extension.Trim();
                if (extension == "")
                {
                    extension = null;
                }
                else
                {
                    extension = "," + extension.ToLower() + ",";
                }
            }
            // The unordered path is taken only when no order is given and pageNo is not negative.
            // A negative pageNo goes to the ordered path even without an order string.
            if (String.IsNullOrEmpty(order)&&pageNo>=0)
            {
                return ReadPagingNoOrder(
                    ftpRootPath, path, isReadChild,
                    isGetDirectoryInfo, isGetFileInfo,
                    name, content, extension,
                    minCreationTime, maxCreationTime,
                    minLastWriteTime, maxLastWriteTime,
                    minLastAccessTime, maxLastAccessTime,
                    minLength, maxLength,
                    pageSize, pageNo);
            }
            return ReadPagingOrder(
                ftpRootPath, path, isReadChild,
                isGetDirectoryInfo, isGetFileInfo,
                name, content, extension,
                minCreationTime, maxCreationTime,
                minLastWriteTime, maxLastWriteTime,
                minLastAccessTime, maxLastAccessTime,
                minLength, maxLength,
                order, pageSize, pageNo);
        }

        #region 无排序

        private DataPaging ReadPagingNoOrder(
            string ftpRootPath, string path, bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            int pageSize, int pageNo)
        {
            // Windows the matches into one page while scanning, counting every match so the page
            // count can be derived afterwards.
            DataPaging data = new DataPaging();
            data.Value      = _info.Clone();
            data.PageNo     = pageNo;
            // A pageSize of 0 is replaced by 10 before it is stored or used in the window
            // arithmetic.
            if (pageSize == 0)
            {
                pageSize = 10;
            }
            data.PageSize   = pageSize;
            // The window holds 1-based match positions. pageNo 3 with pageSize 10 gives begin 21
            // and end 30, so only the 21st to 30th matches become rows.
            int begin       = (pageNo - 1) * pageSize+1;
            int end         = pageNo * pageSize;
            ReadPagingNoOrder2(      
                data,
                ftpRootPath, path, isReadChild,
                isGetDirectoryInfo, isGetFileInfo,
                name, content, extension,
                minCreationTime, maxCreationTime,
                minLastWriteTime, maxLastWriteTime,
                minLastAccessTime, maxLastAccessTime,
                minLength, maxLength,
                begin, end);
            // A search with no matches at all returns null, not an empty page.
            if (data.RowsCount==0)
            {
                data.Dispose();
                return null;
            }
            // The page count is rounded up. 25 matches at 10 per page give 25 / 10 = 2, and the
            // remainder of 5 adds one, for 3 pages.
            data.PageCount          = data.RowsCount / pageSize;
            if (data.RowsCount % pageSize > 0)
            {
                data.PageCount++;
            }
            // A page past the end is retried as the last page, which runs the whole tree scan
            // again. With 25 matches, pageSize 10 and pageNo 5, the second call asks for page 3.
            if (pageNo > data.PageCount)
            {
                data.Dispose();
                return ReadPagingNoOrder(ftpRootPath, path, isReadChild,isGetDirectoryInfo, isGetFileInfo,name, content, extension,minCreationTime,maxCreationTime,minLastWriteTime,maxLastWriteTime,minLastAccessTime,maxLastAccessTime,minLength,maxLength,pageSize,data.PageCount);
            }
            // A PrevPageNo or NextPageNo of 0 marks that there is no such page. On a single page
            // both are 0.
            if (pageNo == 1)
            {
                data.PrevPageNo = 0;
            }
            else
            {
                data.PrevPageNo = pageNo - 1;
            }
            if (pageNo == data.PageCount)
            {
                data.NextPageNo = 0;
            }
            else
            {
                data.NextPageNo = pageNo + 1;
            }
            return data;
        }


        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="ftpRootPath"></param>
        /// <param name="isGetDirectoryInfo"></param>
        /// <param name="isGetFileInfo"></param>
        /// <returns></returns>
        private void ReadPagingNoOrder2(
            DataPaging       data,
            string ftpRootPath, string path, bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            int begin, int end)
        {
            // Parses and filters like ReadTopNoOrder2, but counts every match in data.RowsCount
            // and builds rows only for counts from begin to end. The scan never stops early, so
            // the total count covers the whole tree.
            WebResponse response      = null;
            StreamReader streamReader = null;
            try
            {
                List<string> files            = new List<string>();
                List<string> directorys       = new List<string>();
                List<string> allPaths         = new List<string>();
                FtpWebRequest request         = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpRootPath + path));
                request.Credentials           = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.Method                = WebRequestMethods.Ftp.ListDirectoryDetails;
                response                      = request.GetResponse();
                streamReader                  = new StreamReader(response.GetResponseStream());
                string file                   = streamReader.ReadLine();
                while (file != null)
                {
                    if (file.IndexOf('<') > -1)
                    {
                        directorys.Add(file);
                        string directoryName = file.Split(new string[] { "AM", "PM" }, 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                        allPaths.Add(directoryName.Substring(directoryName.IndexOf(' ')).Trim());
                    }
                    else
                    {
                        files.Add(file);
                    }
                    file = streamReader.ReadLine();
                }
                string[] arr = null;
                string[] arrTime = null;
                string entryName = null;
                string entryExtension = null;
                long length = 0;
                System.DateTime time;
                DataRow row;
                if (isGetDirectoryInfo)
                {
                    for (int i = 0; i < directorys.Count; i++)
                    {
                        arr = directorys[i].Split(new string[] { "AM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr = directorys[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1] = arr[1].Trim();
                        entryName = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        if (name == null || Text.Contains(entryName.ToLower(), name))
                        {
                            // The count rises before the window test, so matches outside the page
                            // still count toward the total used for the page count.
                            data.RowsCount++;
                            if (data.RowsCount < begin || data.RowsCount > end)
                            {
                                continue;
                            }
                            row = data.Value.NewRow();

                            row["IsFile"] = false;
                            row["LastWriteTime"] = time;
                            row["Name"] = entryName;
                            row["Path"] = path + entryName + '/';
                            row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName + '/';

                            data.Value.Rows.Add(row);
                        }
                    }
                }
                if (isGetFileInfo)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        arr = files[i].Split(new string[] { "AM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr = files[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1] = arr[1].Trim();
                        entryName       = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        entryExtension  = entryName.LastIndexOf('.') > -1 ? entryName.Substring(entryName.LastIndexOf('.')).ToLower() : "";
                        length      = long.Parse(arr[1].Substring(0, arr[1].IndexOf(' ')));
                        if (length < minLength)
                        {
                            continue;
                        }
                        if (maxLength > 0 && length > maxLength)
                        {
                            continue;
                        }
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        if (name != null)
                        {
                            if (!Text.Contains(entryName.ToLower(), name))
                            {
                                continue;
                            }
                        }
                        if (extension != null)
                        {
                            if (!Text.Contains(extension, "," + entryExtension.ToLower() + ","))
                            {
                                continue;
                            }
                        }
                        if (content != null)
                        {
                            string fileContent = "";
                            if (!Text.Contains(fileContent, content))
                            {
                                continue;
                            }
                        }
                        // File matches share one running count with directory matches and with
                        // deeper levels. Positions follow listing order: directories, then files,
                        // then subdirectories.
                        data.RowsCount++;
                        if (data.RowsCount < begin || data.RowsCount > end)
                        {
                            continue;
                        }
                        row = data.Value.NewRow();

                        row["Extension"] = entryExtension;
                        row["IsFile"] = true;
                        row["LastWriteTime"] = time;
                        row["Length"] = length;
                        row["Name"] = entryName;
                        row["Path"] = path + entryName;
                        row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName;

                        data.Value.Rows.Add(row);
                    }
                }
                if (isReadChild && allPaths.Count > 0)
                {
                    for (int i = 0; i < allPaths.Count; i++)
                    {
                        // The same DataPaging object is passed down, so the count and page rows
                        // carry over across the whole recursion.
                        ReadPagingNoOrder2(
                            data,
                            ftpRootPath, path + allPaths[i] + '/',
                            isReadChild, isGetDirectoryInfo, isGetFileInfo,
                            name, content, extension,
                            minCreationTime, maxCreationTime,
                            minLastWriteTime, maxLastWriteTime,
                            minLastAccessTime, maxLastAccessTime,
                            minLength, maxLength,
                            begin, end);
                    }
                }
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        #endregion
        
        #region 有排序

        /// <summary>
        /// Collects every match into a full table, then lets DataTableTool.SelectPaging apply
        /// order, pageSize and pageNo. Whatever it returns is passed back unchanged, and there is
        /// no null check for an empty result here.
        /// </summary>
        private DataPaging ReadPagingOrder(
            string ftpRootPath, string path, bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength,
            string order, int pageSize, int pageNo)
        {
            DataTable data = _info.Clone();
            ReadPagingOrder2(      
                data,
                ftpRootPath, path, isReadChild,
                isGetDirectoryInfo, isGetFileInfo,
                name, content, extension,
                minCreationTime, maxCreationTime,
                minLastWriteTime, maxLastWriteTime,
                minLastAccessTime, maxLastAccessTime,
                minLength, maxLength);
            // The paging result is built from the full table before that table is disposed, so the
            // returned object must not depend on it.
            DataPaging paging= DataTableTool.SelectPaging(data,null,order, pageSize, pageNo);
            data.Dispose();
            return paging;
        }


        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="ftpRootPath"></param>
        /// <param name="isGetDirectoryInfo"></param>
        /// <param name="isGetFileInfo"></param>
        /// <returns></returns>
        private void ReadPagingOrder2(
            DataTable data,
            string ftpRootPath, string path, bool isReadChild,
            bool isGetDirectoryInfo, bool isGetFileInfo,
            string name, string content, string extension,
            DateTime minCreationTime, DateTime maxCreationTime,
            DateTime minLastWriteTime, DateTime maxLastWriteTime,
            DateTime minLastAccessTime, DateTime maxLastAccessTime,
            int minLength, int maxLength)
        {
            // Fills the caller's table with every match in the tree, parsed and filtered like
            // ReadTopNoOrder2, without windowing or early stop. Paging is left to the caller.
            WebResponse response      = null;
            StreamReader streamReader = null;
            try
            {
                List<string> files = new List<string>();
                List<string> directorys = new List<string>();
                List<string> allPaths = new List<string>();
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(_ftpURI + ftpRootPath + path));
                request.Credentials = new NetworkCredential(_ftpUserName, _ftpPassword);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                response = request.GetResponse();
                streamReader = new StreamReader(response.GetResponseStream());
                string file = streamReader.ReadLine();
                while (file != null)
                {
                    if (file.IndexOf('<') > -1)
                    {
                        directorys.Add(file);
                        string directoryName = file.Split(new string[] { "AM", "PM" }, 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                        allPaths.Add(directoryName.Substring(directoryName.IndexOf(' ')).Trim());
                    }
                    else
                    {
                        files.Add(file);
                    }
                    file = streamReader.ReadLine();
                }
                string[] arr = null;
                string[] arrTime = null;
                string entryName = null;
                string entryExtension = null;
                long length = 0;
                System.DateTime time;
                DataRow row;
                if (isGetDirectoryInfo)
                {
                    for (int i = 0; i < directorys.Count; i++)
                    {
                        arr = directorys[i].Split(new string[] { "AM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time =new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr = directorys[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1] = arr[1].Trim();
                        entryName = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        if (name == null || Text.Contains(entryName.ToLower(), name))
                        {
                            row = data.NewRow();

                            row["IsFile"] = false;
                            row["LastWriteTime"] = time;
                            row["Name"] = entryName;
                            row["Path"] = path + entryName + '/';
                            row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName + '/';

                            data.Rows.Add(row);
                        }
                    }
                }
                if (isGetFileInfo)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        arr = files[i].Split(new string[] { "AM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2 && arr[0].IndexOf("PM") == -1)
                        {
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12, int.Parse(arrTime[4]), 0);
                        }
                        else
                        {
                            arr = files[i].Split(new string[] { "PM" }, 2, StringSplitOptions.RemoveEmptyEntries);
                            arrTime = arr[0].Split(new string[] { "-", "  ", ":" }, StringSplitOptions.RemoveEmptyEntries);
                            time = new System.DateTime(2000 + int.Parse(arrTime[2]), int.Parse(arrTime[0]), int.Parse(arrTime[1]), int.Parse(arrTime[3]) % 12 + 12, int.Parse(arrTime[4]), 0);
                        }
                        arr[1]      = arr[1].Trim();
                        entryName       = arr[1].Substring(arr[1].IndexOf(' ')).Trim();
                        entryExtension  = entryName.LastIndexOf('.') > -1 ? entryName.Substring(entryName.LastIndexOf('.')).ToLower() : "";
                        length      = long.Parse(arr[1].Substring(0, arr[1].IndexOf(' ')));
                        if (length < minLength)
                        {
                            continue;
                        }
                        if (maxLength > 0 && length > maxLength)
                        {
                            continue;
                        }
                        if (minLastWriteTime != default(DateTime) || maxLastWriteTime != default(DateTime))
                        {
                            DateTime queryTime = new DateTime(time);
                            if ((minLastWriteTime != default(DateTime) && queryTime < minLastWriteTime) || (maxLastWriteTime != default(DateTime) && queryTime > maxLastWriteTime))
                            {
                                continue;
                            }
                        }
                        if (name != null)
                        {
                            if (!Text.Contains(entryName.ToLower(), name))
                            {
                                continue;
                            }
                        }
                        if (extension != null)
                        {
                            if (!Text.Contains(extension, "," + entryExtension.ToLower() + ","))
                            {
                                continue;
                            }
                        }
                        if (content != null)
                        {
                            string fileContent = "";
                            if (!Text.Contains(fileContent, content))
                            {
                                continue;
                            }
                        }
                        row = data.NewRow();

                        row["Extension"]    = entryExtension;
                        row["IsFile"]       = true;
                        row["LastWriteTime"]= time;
                        row["Length"]       = length;
                        row["Name"]         = entryName;
                        row["Path"]         = path + entryName;
                        row["PhysicalPath"] = _ftpURI + ftpRootPath + path + entryName;

                        data.Rows.Add(row);
                    }
                }
                if (isReadChild && allPaths.Count > 0)
                {
                    for (int i = 0; i < allPaths.Count; i++)
                    {
                        // Every subdirectory is read into the same table, so the whole tree under
                        // path is held in memory before paging.
                        ReadPagingOrder2(
                            data,
                            ftpRootPath, path + allPaths[i] + '/',
                            isReadChild, isGetDirectoryInfo, isGetFileInfo,
                            name, content, extension,
                            minCreationTime, maxCreationTime,
                            minLastWriteTime, maxLastWriteTime,
                            minLastAccessTime, maxLastAccessTime,
                            minLength, maxLength);
                    }
                }
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        #endregion
    }
}
