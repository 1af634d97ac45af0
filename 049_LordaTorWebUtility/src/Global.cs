/*
 * Base class for the application object. At start-up it starts the database connection pool with
 * the application root and its application.config. After each request it recycles the connections
 * the request's thread used. `GetPhysicalApplicationPath` is also used by other handlers to locate
 * application.config.
 */
using System;
using System.IO;
using System.Web;
using LordaTor.DBUtility;

namespace LordaTor.WebUtility
{
    /// <summary>
    /// Web 应用程序（Global.asax 继承此类）：启动时按 application.config 启动数据库连接池，每个请求结束时回收当前线程的连接。
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>
        /// 应用程序根目录的物理路径（以分隔符结尾）
        /// </summary>
        public static string GetPhysicalApplicationPath()
        {
            string root = HttpRuntime.AppDomainAppPath;
            // Example: "/srv/app" becomes "/srv/app/". Callers append file names such as
            // "application.config" directly to this value.
            return root.EndsWith("/") || root.EndsWith("\\") ? root : root + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 启动数据库连接池
        /// </summary>
        protected void Application_Start(object sender, EventArgs e)
        {
            string root = GetPhysicalApplicationPath();
            ConnectionPool.StartService(root, root + "application.config");
        }

        /// <summary>
        /// 回收当前线程的数据库连接
        /// </summary>
        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // This runs once per request, so connections taken on a pooled thread are released
            // before that thread serves another request.
            ConnectionPool.RecycleCurentThreadConnections();
        }
    }
}
