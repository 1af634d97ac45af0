/*
 * Gives one file and directory API over a storage server that is either a local folder or an FTP
 * folder. The constructor reads the server through DAL.Server, picks the backend and creates its
 * root if missing. It then sets either _physicalBasePath or _ftp with _ftpRootPath. Every later
 * method checks its relative path first, then sends the call to whichever backend was set.
 */
using LordaTor.FileServer.Enum;

namespace LordaTor.FileServer.BLL
{
    public class VirtualIO
    {
        /// <summary>
        /// RelativeSiteRoot servers borrow storage from server 1 of the same site and nest their
        /// RootPath under its root.
        /// </summary>
        public VirtualIO(string physicalApplicationPath,int siteID,int serverID)
        {
            DAL.Model.Server server=_server.GetModel(siteID,serverID);

            if(server.Mode==(byte)ServerMode.Ftp)
            {
                _ftp=new LordaTor.NetUtility.Ftp(server.FtpHost,server.FtpUserName,server.FtpPassword);
                _ftpRootPath=server.RootPath;

                if(!_ftp.ExistsDirectory(_ftpRootPath))
                {
                    _ftp.MakeDirectory(_ftpRootPath);
                }
            }
            else if(server.Mode==(byte)ServerMode.RelativeSiteRoot)
            {
                DAL.Model.Server defaultStorageServer=_server.GetModel(siteID,1);

                if(defaultStorageServer.Mode==(byte)ServerMode.Ftp)
                {
                    _ftp=new LordaTor.NetUtility.Ftp(defaultStorageServer.FtpHost,defaultStorageServer.FtpUserName,defaultStorageServer.FtpPassword);
                    // Roots are joined as plain strings, so a default root "files/" and a server
                    // root "img/" give "files/img/". The first root must end with "/".
                    _ftpRootPath=defaultStorageServer.RootPath+server.RootPath;

                    if(!_ftp.ExistsDirectory(_ftpRootPath))
                    {
                        _ftp.MakeDirectory(_ftpRootPath);
                    }
                }
                else
                {
                    // Local roots are joined under the application path with "/" turned into "\":
                    // "files/" plus "img/" becomes "<app>files\img\".
                    _physicalBasePath=physicalApplicationPath+defaultStorageServer.RootPath.Replace("/","\\")+server.RootPath.Replace("/","\\");

                    if(!LordaTor.IOUtility.Directory.Exists(_physicalBasePath))
                    {
                        LordaTor.IOUtility.Directory.Create(_physicalBasePath);
                    }
                }
            }
            else if(server.Mode==(byte)ServerMode.RelativeApplication)
            {
                _physicalBasePath=physicalApplicationPath+server.RootPath.Replace("/","\\");

                if(!LordaTor.IOUtility.Directory.Exists(_physicalBasePath))
                {
                    LordaTor.IOUtility.Directory.Create(_physicalBasePath);
                }
            }
        }

        public void CreateDirectory(string path)
        {
            CheckPath(path);

            // A non-null _physicalBasePath means local storage. This test is what every method
            // here uses to choose the backend.
            if(_physicalBasePath!=null)
            {
                LordaTor.IOUtility.Directory.Create(_physicalBasePath+path.Replace('/','\\'));
            }
            else
            {
                _ftp.MakeDirectory(_ftpRootPath+path);
            }
        }

        public void DeleteDirectory(string path)
        {
            CheckPath(path);

            if(_physicalBasePath!=null)
            {
                LordaTor.IOUtility.Directory.Delete(_physicalBasePath+path.Replace('/','\\'));
            }
            else
            {
                _ftp.RemoveDirectory(_ftpRootPath+path);
            }
        }

        public bool ExistsDirectory(string path)
        {
            CheckPath(path);

            if(_physicalBasePath!=null)
            {
                return LordaTor.IOUtility.Directory.Exists(_physicalBasePath+path.Replace('/','\\'));
            }
            else
            {
                return _ftp.ExistsDirectory(_ftpRootPath+path);
            }
        }

        public void DeleteFile(string path)
        {
            CheckPath(path);

            if(_physicalBasePath!=null)
            {
                LordaTor.IOUtility.File.Delete(_physicalBasePath+path.Replace('/','\\'));
            }
            else
            {
                _ftp.DeleteFile(_ftpRootPath+path);
            }
        }

        public bool ExistsFile(string path)
        {
            CheckPath(path);

            if(_physicalBasePath!=null)
            {
                return LordaTor.IOUtility.File.Exists(_physicalBasePath+path.Replace('/','\\'));
            }
            else
            {
                return _ftp.ExistsFile(_ftpRootPath+path);
            }
        }
        
        public void Write(string path,bool append,System.IO.Stream stream)
        {
            CheckPath(path);

            if(_physicalBasePath!=null)
            {
                LordaTor.IOUtility.File.Write(_physicalBasePath+path.Replace('/','\\'),append,stream);
            }
            else
            {
                _ftp.Write(_ftpRootPath+path,append,stream);
            }
        }

        public void WriteString(string path,bool append,string value)
        {
            CheckPath(path);

            if(_physicalBasePath!=null)
            {
                LordaTor.IOUtility.File.WriteString(_physicalBasePath+path.Replace('/','\\'),append,value);
            }
            else
            {
                _ftp.WriteString(_ftpRootPath+path,append,value);
            }
        }

        /// <summary>
        /// Rejects any path that has a ".." segment, after trailing spaces are trimmed, split on
        /// either slash. "a/../b" and "a\.. /b" throw, while "a/..x/b" passes.
        /// </summary>
        private static void CheckPath(string path)
        {
            foreach(string segment in path.Split('/','\\'))
            {
                if(segment.TrimEnd(' ')=="..")
                {
                    throw new System.ArgumentException("路径无效: "+path);
                }
            }
        }

        /// <summary>
        /// Shared by all instances and used only to read server models in the constructor.
        /// </summary>
        private static DAL.Server _server=new DAL.Server();

        /// <summary>
        /// Set only for local modes. Local paths use "\" separators, while FTP paths are joined
        /// with "/" as given.
        /// </summary>
        private string _physicalBasePath;//当为本地文件路径访问时

        private LordaTor.NetUtility.Ftp _ftp;//当为FTP访问时
        private string _ftpRootPath;
    }
}
