/*
 * Exercises the shared library against a live database and against small loopback TCP servers.
 * xUnit builds a new instance for each test, so the constructor starts the test database, takes a
 * pooled connection and recreates the foundationtest table every time, and Dispose drops it again;
 * auto-increment IDs therefore start at 1 in each test. The database tests build SQL only through
 * SqlString and FieldValue and check what the server stores or returns. The other tests cover AES,
 * Validator, Text paging, the ConfigFile and Language caches, directory listing, and the Http and
 * Ftp clients. The "db" collection keeps these tests from running in parallel with others in that
 * collection, which the shared table needs.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using Xunit;

namespace LordaTor.Tests
{
    /// <summary>
    /// 共用库的规则：MySql 的 SqlString/FieldValue 与分页（MariaDB 上的真实行）、AES、Validator、Text、ConfigFile 缓存、Http 超时之后的请求
    /// </summary>
    [Collection("db")]
    public class FoundationTests : IDisposable
    {
        /// <summary>
        /// Short alias so the many SqlString and FieldValue calls below read compactly.
        /// </summary>
        private const ConnectionType My = ConnectionType.MySql;
        private readonly Connection _connection;

        public FoundationTests()
        {
            TestDb.Start();
            _connection = ConnectionPool.GetConnection("hailiuserserver");
            // Dropping before creating makes the table empty and resets auto_increment, which the
            // paging test relies on when it expects IDs 1 to 95.
            _connection.ExecuteNonQuery("drop table if exists foundationtest");
            _connection.CreateTable("create table foundationtest(ID int auto_increment primary key, Name varchar(50), CreateDate datetime, IsOpened tinyint(1))");
        }

        public void Dispose()
        {
            _connection.ExecuteNonQuery("drop table if exists foundationtest");
        }

        [Fact]
        public void FieldValue_literals_go_into_MariaDB_and_come_back_unchanged()
        {
            // The single quote and the backslash both need escaping inside a MySQL string literal,
            // so a round trip shows that FieldValue.String escapes both.
            string name = "O'Brien\\x";
            LordaTor.DateTime date = new LordaTor.DateTime(2026, 12, 13, 10, 5, 6);
            _connection.Insert(SqlString.Insert(My, "foundationtest", new string[] { "Name", "CreateDate", "IsOpened" },
                new string[] { FieldValue.String(My, name), FieldValue.DateTime(My, date), FieldValue.Bool(My, true) }));
            // Null inputs must become SQL null, not the text "null"; the count of 1 below finds
            // this row by "is null" on both columns and IsOpened=0.
            _connection.Insert(SqlString.Insert(My, "foundationtest", new string[] { "Name", "CreateDate", "IsOpened" },
                new string[] { FieldValue.String(My, null), FieldValue.DateTime(My, (LordaTor.DateTime)null), FieldValue.Bool(My, false) }));

            // The lookup also goes through FieldValue.String, so the escaped literal must match
            // the stored value exactly for a row to come back.
            DataRow row = _connection.SelectRow(SqlString.SelectRow(My, "foundationtest", "Name,CreateDate,IsOpened", "Name=" + FieldValue.String(My, name), "", "ID"));
            Assert.Equal(name, row["Name"]);
            Assert.Equal(date.Value, LordaTor.Convert.ToDateTime(row["CreateDate"]).Value);
            Assert.True(LordaTor.Convert.ToBool(row["IsOpened"]));
            Assert.Equal(1, _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "Name is null and CreateDate is null and IsOpened=0", "", "")));
            // LIKE：'、\、% 和 _ 按字面匹配
            Assert.Equal(1, _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "Name like " + FieldValue.String(My, "%" + FieldValue.Format(My, "'Br") + "%"), "", "")));
            // In C# "n\\x" is n, a backslash and x, the tail of the stored name, so the backslash
            // must match literally.
            Assert.Equal(1, _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "Name like " + FieldValue.String(My, "%" + FieldValue.Format(My, "n\\x") + "%"), "", "")));
            // Unescaped, "%_%" would match any name of at least one character and count the first
            // row; escaped, it needs a real underscore, which no stored name has, so the count is
            // 0.
            Assert.Equal(0, _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "Name like " + FieldValue.String(My, "%" + FieldValue.Format(My, "_") + "%"), "", "")));
            // 不给列名时按表的列顺序插入全部值
            _connection.Insert(SqlString.Insert(My, "foundationtest", null, new string[] { "null", FieldValue.String(My, "all"), "null", "0" }));
            Assert.Equal(1, _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "Name='all'", "", "")));
            // Oracle 的日期文本合 to_date 的格式，与线程的区域设置无关
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            // The expected text is a fixed pattern that to_date parses, so an en-US culture must
            // not change the date's digits or separators.
            Assert.Equal("to_date('2026-12-13 10:05:06','yyyy-mm-dd hh24:mi:ss')", FieldValue.DateTime(ConnectionType.Oracle, date));
            // The same literal is expected from the overload that takes the plain Value.
            Assert.Equal("to_date('2026-12-13 10:05:06','yyyy-mm-dd hh24:mi:ss')", FieldValue.DateTime(ConnectionType.Oracle, date.Value));
            // 浮点数的文本以点为小数点，与线程的区域设置无关（de-DE 的小数点是逗号）
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // Under de-DE the culture's decimal separator is a comma, so culture-sensitive
            // formatting would give "1,5".
            Assert.Equal("1.5", FieldValue.Double(My, 1.5));
            // With commas as decimal separators the joined list would read "1,5,2" and split into
            // three values; "1.5,2" keeps two.
            Assert.Equal("1.5,2", FieldValue.Doubles(My, new double[] { 1.5, 2 }));
            // 空数组与 null 一样得到关键字 null，IN 列表不会是空的 in()
            Assert.Equal(0, _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "ID in(" + FieldValue.Ints(My, new int[0]) + ")", "", "")));
            TestDb.Start();
        }

        [Fact]
        public void ConnectionPool_finds_a_connection_by_the_name_written_with_capitals_in_its_config()
        {
            string folder = TestDb.NewFolder();
            // The connection name in the config is written with capitals, and the lookups below
            // use that same spelling.
            System.IO.File.WriteAllText(folder + "application.config", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><configuration><connection name=\"FoundationCase\" maxpoolsize=\"2\" type=\"mysql\" string=\"Server=127.0.0.1;Port=3316;Database=hailiuserserver;Uid=lordator;Pwd=lordator;SslMode=Disabled\"/></configuration>");
            ConnectionPool.StartService(folder, folder + "application.config");
            Assert.Equal(ConnectionType.MySql, ConnectionPool.GetConnectionType("FoundationCase"));
            Connection connection = ConnectionPool.GetConnection("FoundationCase");
            Assert.Equal(1, connection.SelectInt("select 1"));
            // Returns the connection to the pool so the limit of 2 set in the config is not used
            // up.
            ConnectionPool.RecycleConnection(connection);
        }

        [Fact]
        public void Transaction_ends_with_Close_and_the_next_one_starts_anew()
        {
            // The final count of 0 covers both rows: "a" is not kept after Close, and "b" is
            // undone by the rollback of the second transaction.
            _connection.BeginTransaction();
            _connection.Insert(SqlString.Insert(My, "foundationtest", new string[] { "Name" }, new string[] { FieldValue.String(My, "a") }));
            // Close ends the first transaction without a commit, and the next BeginTransaction
            // must start a new one rather than fail or reuse the old one.
            _connection.Close();
            _connection.BeginTransaction();
            _connection.Insert(SqlString.Insert(My, "foundationtest", new string[] { "Name" }, new string[] { FieldValue.String(My, "b") }));
            _connection.RollbackTransaction();
            Assert.Equal(0, _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "", "", "")));
        }

        [Fact]
        public void SelectPaging_returns_each_page_of_real_rows()
        {
            for (int i = 1; i <= 95; i++)
            {
                _connection.Insert(SqlString.Insert(My, "foundationtest", new string[] { "Name" }, new string[] { FieldValue.String(My, "n" + i) }));
            }
            // The test reads the count from the server and passes it to SelectPaging instead of
            // assuming 95.
            int rowsCount = _connection.SelectInt(SqlString.SelectValue(My, "foundationtest", "count(ID)", "", "", ""));
            // 第 1、2 页，前后半段的分界（5、6），最后一页（10，只有 5 行），页码 0 和越界都取最后一页
            int[][] cases = { new[] { 1, 95, 10 }, new[] { 2, 85, 10 }, new[] { 5, 55, 10 }, new[] { 6, 45, 10 }, new[] { 9, 15, 10 }, new[] { 10, 5, 5 }, new[] { 0, 5, 5 }, new[] { 99, 5, 5 } };
            foreach (int[] c in cases)
            {
                string sql = SqlString.SelectPaging(My, "foundationtest", "ID,Name", "", "ID desc", false, 10, c[0], rowsCount, "ID");
                DataPaging paging = _connection.SelectPaging(sql, rowsCount, c[0], 10);
                // 95 rows at 10 a page gives 10 pages, the last one partly filled.
                Assert.Equal(10, paging.PageCount);
                Assert.Equal(c[2], paging.Value.Rows.Count);
                Assert.Equal(c[1], (int)paging.Value.Rows[0]["ID"]);
                // The last row's ID is first ID minus count plus 1: for page 1 that is 95 - 10 + 1
                // = 86, for page 10 it is 5 - 5 + 1 = 1.
                Assert.Equal(c[1] - c[2] + 1, (int)paging.Value.Rows[c[2] - 1]["ID"]);
            }
            // A query with no rows gives null rather than an empty page.
            Assert.Null(_connection.SelectPaging(SqlString.SelectPaging(My, "foundationtest", "ID", "ID<0", "ID desc", false, 10, 1, 0, "ID"), 0, 1, 10));
            // 排序里逗号后带空格、无方向的关键字列名
            string order = SqlString.FormatOrder(My, "ID desc, Name");
            // Because ID is unique, the added Name order does not change the result, and page 2
            // still starts at 85.
            Assert.Equal(85, (int)_connection.SelectPaging(SqlString.SelectPaging(My, "foundationtest", "ID,Name", "", order, false, 10, 2, rowsCount, "ID"), rowsCount, 2, 10).Value.Rows[0]["ID"]);
            // SQL Server 不给键列名时只按排序分页
            Assert.Equal("select * from (select top 10 * from (select top 20 id,name from foundationtest order by name) temp order by name desc) temp order by name",
                SqlString.SelectPaging(ConnectionType.SqlServer, "foundationtest", "ID,Name", "", "Name", false, 10, 2, rowsCount, null));
        }

        [Fact]
        public void AES_round_trip_and_one_way_hash()
        {
            // With the last argument true the value is encrypted so it can be decrypted with the
            // same key and vector.
            string encrypted = LordaTor.Security.AESEncrypt("账户,密码,2026", "key", "vector", true);
            Assert.Equal("账户,密码,2026", LordaTor.Security.AESDecrypt(encrypted, "key", "vector"));
            // Changing only the key must change the ciphertext.
            Assert.NotEqual(encrypted, LordaTor.Security.AESEncrypt("账户,密码,2026", "key2", "vector", true));
            // With the last argument false the result is a one-way value; the two checks below
            // require it to contain no spaces and to be the same on every call for the same input.
            string hash = LordaTor.Security.AESEncrypt("password", "key", "vector", false);
            Assert.DoesNotContain(" ", hash);
            Assert.Equal(hash, LordaTor.Security.AESEncrypt("password", "key", "vector", false));
        }

        [Fact]
        public void Validator_accepts_and_rejects()
        {
            // Chinese characters, letters, digits and underscores are accepted; a space or null is
            // rejected.
            Assert.True(Validator.IsValidAccountName("张三_abc1"));
            Assert.False(Validator.IsValidAccountName("a b"));
            Assert.False(Validator.IsValidAccountName(null));
            Assert.True(Validator.IsValidAccountPassword("abc_123"));
            Assert.False(Validator.IsValidAccountPassword("abc 123"));
            // Five digits pass and four fail, so four digits are too short.
            Assert.True(Validator.IsQQ("12345"));
            Assert.False(Validator.IsQQ("1234"));
            Assert.True(Validator.IsUrl("http://www.example.com/userserver/login.ashx?a=1"));
            // A javascript: scheme is rejected even though it parses as a URI.
            Assert.False(Validator.IsUrl("javascript:alert(1)"));
            Assert.True(Validator.IsEmail("a.b@example.com"));
            // A domain without a dot is rejected.
            Assert.False(Validator.IsEmail("a@b"));
        }

        [Fact]
        public void Text_Join_Contains_and_Paging()
        {
            Assert.Null(Text.Join(null, ","));
            Assert.Equal("a,b", Text.Join(new string[] { "a", "b" }, ","));
            Assert.False(Text.Contains(null, "a"));
            Assert.True(Text.Contains("abc", "bc"));

            // Splitting on the page-break marker gives three pages; page 2 is "two", with 1 before
            // it and 3 after it.
            StringPaging paging = Text.Paging("one<eqml:pagebreak></eqml:pagebreak>two<eqml:pagebreak></eqml:pagebreak>three", "<eqml:pagebreak></eqml:pagebreak>", 2);
            Assert.Equal("two", paging.Value);
            Assert.Equal(3, paging.PageCount);
            Assert.Equal(1, paging.PrevPageNo);
            Assert.Equal(3, paging.NextPageNo);

            string html = "<p>aaaaaa</p>\r\n<p>bbbbbb</p>\r\n<p>cccccc</p>\r\n";
            // Each paragraph plus its line break is 15 characters, more than the size of 10, so
            // each paragraph lands on its own page, three in all.
            paging = Text.Paging(html, 10, 2);
            Assert.Equal(3, paging.PageCount);
            Assert.Contains("<p>bbbbbb</p>", paging.Value);
            Assert.DoesNotContain("aaaaaa", paging.Value);
            // 自闭合的 <br/> 没有结束标记，不算开始标记，照样分页
            paging = Text.Paging("<p>aaa<br/>aaa</p>\r\n<p>bbbbbb</p>\r\n<p>cccccc</p>\r\n", 10, 2);
            Assert.Equal(3, paging.PageCount);
            Assert.Contains("<p>bbbbbb</p>", paging.Value);
            // A size larger than the text leaves one page holding the whole text.
            Assert.Equal(html, Text.Paging(html, 1000, 1).Value);
            // Plain text comes back whole even though it is longer than the size of 2 and page 5
            // is past its end.
            Assert.Equal("plain", Text.Paging("plain", 2, 5).Value);
            Assert.Null(Text.Paging(null, 10, 1));
        }

        [Fact]
        public void ConfigFile_is_cached_until_ClearCache()
        {
            string path = TestDb.NewFolder() + "application.config";
            System.IO.File.WriteAllText(path, "<configuration><userserver serverurl=\"a\"/></configuration>");
            // The first read parses the file and caches the document under its path.
            Assert.Equal("a", ConfigFile.Read(path).DocumentElement.FirstChild.Attributes["serverurl"].Value);
            System.IO.File.WriteAllText(path, "<configuration><userserver serverurl=\"b\"/></configuration>");
            // The file now says "b", but Read returns the cached document, so "a" is still seen.
            Assert.Equal("a", ConfigFile.Read(path).DocumentElement.FirstChild.Attributes["serverurl"].Value);
            ConfigFile.ClearCache();
            // ClearCache empties the cache, so this read parses the file again and sees "b".
            Assert.Equal("b", ConfigFile.Read(path).DocumentElement.FirstChild.Attributes["serverurl"].Value);
        }

        [Fact]
        public void Language_is_loaded_again_after_ClearCache()
        {
            string folder = TestDb.NewFolder();
            System.IO.File.WriteAllText(folder + "language.config", "<configuration><language name=\"chinese\"><item name=\"Save\" value=\"保存\"/></language></configuration>");
            // The first Load reads "保存" from the file and keeps it.
            Language.Load(folder);
            Assert.Equal("保存", Language.GetValue("english", "chinese", "Save"));
            System.IO.File.WriteAllText(folder + "language.config", "<configuration><language name=\"chinese\"><item name=\"Save\" value=\"存盘\"/></language></configuration>");
            // Without ClearCache the second Load would not pick up the changed file.
            Language.ClearCache();
            Language.Load(folder);
            Assert.Equal("存盘", Language.GetValue("english", "chinese", "Save"));
        }

        [Fact]
        public void Directory_ReadTop_keeps_files_of_the_listed_extensions_only()
        {
            string folder = TestDb.NewFolder();
            // Only "a.esp" has the extension ".esp"; "b.es" has only part of it and README has
            // none, so one row is expected.
            foreach (string name in new[] { "a.esp", "README", "b.es" }) System.IO.File.WriteAllText(folder + name, "x");
            System.Data.DataTable files = LordaTor.IOUtility.Directory.ReadTop(folder, "", false, false, true, null, null, ".esp", null, null, null, null, null, null, 0, 0, null, 0);
            Assert.Equal(1, files.Rows.Count);
        }

        [Fact]
        public void Directory_ReadTop_lists_a_file_over_2_GB_with_its_length()
        {
            string folder = TestDb.NewFolder();
            try
            {
                // 稀疏文件：3 GB 的长度，不占磁盘
                using (FileStream stream = new FileStream(folder + "big.bin", FileMode.Create)) stream.SetLength(3L * 1024 * 1024 * 1024);
                System.Data.DataTable files = LordaTor.IOUtility.Directory.ReadTop(folder, "", false, false, true, null, null, null, null, null, null, null, null, null, 0, 0, null, 0);
                Assert.Equal(3L * 1024 * 1024 * 1024, (long)files.Rows[0]["length"]);
            }
            finally
            {
                // Deletes the folder even when an assert fails, so the large file does not stay on
                // disk.
                System.IO.Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Http_Request_goes_out_after_two_timeouts()
        {
            // 本机的小服务：前两个连接不应答（请求超时），之后的应答 "ok"
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            System.Collections.Generic.List<TcpClient> silent = new System.Collections.Generic.List<TcpClient>();
            System.Threading.Thread server = new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        // The first two clients are kept open without being read or answered, so
                        // those requests get no response and time out.
                        if (silent.Count < 2)
                        {
                            silent.Add(client);
                            continue;
                        }
                        NetworkStream stream = client.GetStream();
                        // One read takes in the request, which is enough here before answering.
                        stream.Read(new byte[4096], 0, 4096);
                        // Content-Length 2 matches the body "ok", and Connection: close keeps the
                        // client from reusing this connection.
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                        stream.Write(answer, 0, answer.Length);
                        client.Close();
                    }
                }
                catch (Exception)
                {
                    // listener.Stop()
                }
            });
            server.IsBackground = true;
            server.Start();
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    // A 1000 ms limit against a silent connection must end in a WebException with
                    // Timeout status rather than hang.
                    WebException ex = Assert.Throws<WebException>(() => NetUtility.Http.Request(url, 1000, Encoding.ASCII));
                    Assert.Equal(WebExceptionStatus.Timeout, ex.Status);
                }
                // After two timeouts the client must still be able to send a third request and
                // read the answer.
                Assert.Equal("ok", NetUtility.Http.Request(url, 5000, Encoding.ASCII));
            }
            finally
            {
                // Stopping the listener makes AcceptTcpClient throw, which ends the server loop
                // through its catch block.
                listener.Stop();
                // Closes the two connections that were held open unanswered.
                silent.ForEach(client => client.Close());
            }
        }

        [Fact]
        public void Ftp_Write_sends_a_stream_that_cannot_seek()
        {
            // 本机的小 FTP 服务：应答登录与被动模式，收下 STOR 的数据
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            TcpListener dataListener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            dataListener.Start();
            int dataPort = ((IPEndPoint)dataListener.LocalEndpoint).Port;
            MemoryStream received = new MemoryStream();
            System.Threading.Thread server = new System.Threading.Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        writer.WriteLine("220 ready");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string verb = line.Split(' ')[0].ToUpper();
                            if (verb == "USER") writer.WriteLine("331 password");
                            else if (verb == "PASS") writer.WriteLine("230 logged in");
                            else if (verb == "PWD") writer.WriteLine("257 \"/\"");
                            else if (verb == "PASV") writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + dataPort / 256 + "," + dataPort % 256 + ")");
                            else if (verb == "STOR")
                            {
                                writer.WriteLine("150 opening");
                                // Copies the whole data connection into received until the client
                                // closes it, then confirms the transfer on the control connection.
                                using (TcpClient data = dataListener.AcceptTcpClient()) data.GetStream().CopyTo(received);
                                writer.WriteLine("226 done");
                            }
                            else if (verb == "QUIT")
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            else writer.WriteLine("200 ok");
                        }
                    }
                }
                catch (Exception)
                {
                    // listener.Stop()
                }
            });
            server.IsBackground = true;
            server.Start();
            try
            {
                // 解压流不能定位，没有长度
                MemoryStream packed = new MemoryStream();
                // leaveOpen is true so that disposing the compressor, which writes the last
                // compressed data, does not close packed.
                using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionMode.Compress, true))
                {
                    zip.Write(Encoding.ASCII.GetBytes("hello"), 0, 5);
                }
                // Rewinds packed so the decompressor reads from the start.
                packed.Position = 0;
                using (System.IO.Compression.GZipStream unzip = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionMode.Decompress))
                {
                    // The decompressing stream cannot seek and has no length, so Write must send
                    // it by reading it through to the end.
                    new NetUtility.Ftp("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, "user", "password").Write("a.txt", false, unzip);
                }
                // Waiting for the server thread, which ends after QUIT, ensures received is
                // complete before it is read.
                Assert.True(server.Join(5000));
                Assert.Equal("hello", Encoding.ASCII.GetString(received.ToArray()));
            }
            finally
            {
                // Stopping both listeners also ends the server thread if it is still waiting on an
                // accept.
                listener.Stop();
                dataListener.Stop();
            }
        }
    }
}
