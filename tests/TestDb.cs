/*
 * Shared setup for the database tests: it fixes the culture to zh-CN, starts the connection pool
 * from application.config beside the test assembly, and makes unique temporary folders.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using LordaTor.DBUtility;
using Xunit;

namespace LordaTor.Tests
{
    /// <summary>
    /// 测试共用：zh-CN 区域设置，连接池指向 .ci/run 或 ./start 启动的 MariaDB
    /// </summary>
    public static class TestDb
    {
        /// <summary>
        /// Directory of the test assembly with a trailing slash.
        /// </summary>
        public static readonly string Root = Path.GetDirectoryName(new Uri(typeof(TestDb).Assembly.CodeBase).LocalPath) + "/";

        public static void Start()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            ConnectionPool.StartService(Root, Root + "application.config");
        }

        /// <summary>
        /// 测试用的临时目录
        /// </summary>
        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "lordator-test-" + Guid.NewGuid().ToString("N")) + "/";
            System.IO.Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Test classes in the "db" collection run one at a time.
    /// </summary>
    [CollectionDefinition("db", DisableParallelization = true)]
    public class DbCollection { }
}
