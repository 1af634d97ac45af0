using System;

namespace LordaTor.FileServer.DAL.Model
{
    /// <summary>
    /// Plain record for one node. BaseFileName and FileName are derived from Url when loaded, not
    /// stored.
    /// </summary>
    public class Server
    {
        public int ID;//编号
        public string FullName;//名称
        public byte Type;//节点类型
        public byte Mode;//存储方式
        public string FtpHost;//Ftp主机IP
        public string FtpUserName;//Ftp用户名
        public string FtpPassword;//Ftp密码
        public string RootPath;//站点目录
        public byte SaveFormat;//编码方式
        /// <summary>
        /// Lower-cased when cached.
        /// </summary>
        public string Url;//访问地址
        public string BaseFileName;//基础文件名称
        public string FileName;//文件名
    }
}
