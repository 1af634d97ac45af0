/*
 * Keeps file-server records per site in memory and writes each change through to the database. A
 * site ID above zero uses its own table, named FileServer plus the ID, on that CMS site's
 * connection. Zero and negative IDs use a table named FileServer on a connection picked by a fixed
 * name. Every public method first calls Load, which fills two static maps for the site once and
 * creates the table when the select fails because the table is missing. Add and Delete write to
 * the database, then copy the site's maps under _dataLock and swap the copies in through Publish.
 * GetUrl can turn stored addresses into paths relative to the page the calling thread is building,
 * using per-thread state held by the CMS Site DAL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using LordaTor.DBUtility;
using LordaTor.FileServer.Enum;

namespace LordaTor.FileServer.DAL
{
    public class Server
    {
        /// <summary>
        /// Guards the first load of a site's cache and every later write (Add, Delete,
        /// DeleteBySiteID). Writes publish new map copies, so readers never see a map change.
        /// </summary>
        static object _dataLock = new object();

        /// <summary>
        /// Schema for the rows that GetRow, both GetTop overloads and the editor lists hand out;
        /// the static constructor replaces this instance with one holding the ten columns.
        /// BaseFileName and FileName have no column.
        /// </summary>
        static DataTable _dataStruct = new DataTable("datatable");
        /// <summary>
        /// Per site, the server models sorted by ID; methods that scan or take the first N servers
        /// walk its Values in this order.
        /// </summary>
        static volatile Dictionary<int, SortedList<int, LordaTor.FileServer.DAL.Model.Server>> _data = new Dictionary<int, SortedList<int, LordaTor.FileServer.DAL.Model.Server>>();
        /// <summary>
        /// Per site, the same model objects keyed by ID for direct lookups; a site counts as loaded
        /// once its key is here. Both maps are replaced whole by Publish and marked volatile, so
        /// each read picks up the latest published dictionary.
        /// </summary>
        static volatile Dictionary<int, Dictionary<int, LordaTor.FileServer.DAL.Model.Server>> _dataIndex = new Dictionary<int, Dictionary<int, LordaTor.FileServer.DAL.Model.Server>>();

        /// <summary>
        /// Zero means connections are requested by name alone; any other value, set through the
        /// second constructor, is passed to the pool together with the name.
        /// </summary>
        int _transactionID;

        static Server()
        {
            _dataStruct = new DataTable("datatable");
            _dataStruct.Columns.Add("ID");//编号
            _dataStruct.Columns.Add("FullName");//名称
            _dataStruct.Columns.Add("Type");//节点类型
            _dataStruct.Columns.Add("Mode");//存储方式
            _dataStruct.Columns.Add("FtpHost");//Ftp主机IP
            _dataStruct.Columns.Add("FtpUserName");//Ftp用户名
            _dataStruct.Columns.Add("FtpPassword");//Ftp密码
            _dataStruct.Columns.Add("RootPath");//站点目录
            _dataStruct.Columns.Add("SaveFormat");//编码方式
            _dataStruct.Columns.Add("Url");//访问地址
            // A column added by name alone has type string; only these three get numeric types, so
            // SaveFormat values end up stored as strings in the rows handed out.
            _dataStruct.Columns["ID"].DataType = System.Type.GetType("System.Int32");
            _dataStruct.Columns["Type"].DataType = System.Type.GetType("System.Byte");
            _dataStruct.Columns["Mode"].DataType = System.Type.GetType("System.Byte");
        }

        //移动页面
        private static string TransFormPath(string homePath, string fromPath, string toPath)
        {
            // Returns homePath, then one "../" for each source segment after the prefix the two
            // addresses share, then the target's remaining segments, each followed by "/".
            // Identical addresses need no climbing, so homePath comes back unchanged.
            if (fromPath == toPath)
            {
                return homePath;

            }
            //如果不在同一个站点，返回绝对地址
            string absolutePath = toPath;
            fromPath = fromPath.Substring(fromPath.IndexOf("//") + 2);
            toPath = toPath.Substring(toPath.IndexOf("//") + 2);
            // Compares the host part up to and including the first '/'. A different host returns
            // the full target address, not a relative path.
            if (fromPath.Substring(0, fromPath.IndexOf('/') + 1) != toPath.Substring(0, toPath.IndexOf('/') + 1))
            {
                return absolutePath;
            }

            string result = homePath;

            string[] fromPaths = fromPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            string[] toPaths = toPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            int diff = toPaths.Length;
            // diff ends as the number of leading segments both addresses share: it stops at the
            // first mismatch or where fromPaths runs out, and stays at toPaths.Length when every
            // target segment matches.
            for (int i = 0; i < toPaths.Length; i++)
            {
                if (fromPaths.Length - 1 < i)
                {
                    diff = i;
                    break;
                }
                else if (toPaths[i] != fromPaths[i])
                {
                    diff = i;
                    break;
                }
            }
            // Example: homePath "../", from "a.com/x/y/" and to "a.com/x/z/" split into
            // [a.com,x,y] and [a.com,x,z], so diff is 2, dst is 1 and the result is "../../z/". A
            // shorter target such as "a.com/x/" gives diff 2 and just "../../".
            int dst = fromPaths.Length - diff;
            for (int i = 1; i <= dst; i++)
            {
                result += "../";
            }

            for (int i = diff; i < toPaths.Length; i++)
            {
                result += toPaths[i] + "/";
            }

            return result;
        }

        public Server()
        {
        }

        /// <summary>
        /// Utilty begins, commits and rolls back transactions by the same site ID and transaction
        /// ID that this instance passes to the pool.
        /// </summary>
        public Server(int transactionID)
        {
            _transactionID = transactionID;
        }

        /// <summary>
        /// Site IDs above zero are CMS sites whose connection name comes from the CMS Site DAL;
        /// zero and below go to the fixed names in GetSpecialSiteConnection.
        /// </summary>
        private Connection GetConnection(int siteID)
        {
            if (siteID > 0)
            {
                return GetCmsSiteConnection(siteID);
            }
            else
            {
                return GetSpecialSiteConnection(siteID);
            }
        }

        private Connection GetCmsSiteConnection(int siteID)
        {
            LordaTor.CMS.DAL.Site siteDAL = new LordaTor.CMS.DAL.Site();
            // With no transaction the pool is asked by name only; otherwise the ID goes along,
            // matching the pair Utilty uses for the same site.
            if (_transactionID == 0)
            {
                return ConnectionPool.GetConnection(siteDAL.GetConnectionName(siteID));
            }
            else
            {
                return ConnectionPool.GetConnection(siteDAL.GetConnectionName(siteID), _transactionID);
            }
        }

        private Connection GetSpecialSiteConnection(int siteID)
        {
            // IDs -1, -2 and -3 each map to their own name; 0 and any other value below zero fall
            // back to this default.
            string connectionName = "hailifileserver";
            if (siteID == -1)
            {
                connectionName = "hailiadminserver";
            }
            else if (siteID == -2)
            {
                connectionName = "hailiuserserver";
            }
            else if (siteID == -3)
            {
                connectionName = "hailitieba";
            }
            if (_transactionID == 0)
            {
                return ConnectionPool.GetConnection(connectionName);
            }
            else
            {
                return ConnectionPool.GetConnection(connectionName, _transactionID);
            }
        }

        /// <summary>
        /// Load calls this only for site IDs above zero, before touching any connection.
        /// </summary>
        private bool ExistsSite(int siteID)
        {
            LordaTor.CMS.DAL.Site siteDAL = new LordaTor.CMS.DAL.Site();
            return siteDAL.Exists(siteID);
        }

        // 调用方须持有 _dataLock；null 表示移除该站点
        private static void Publish(int siteID, SortedList<int, LordaTor.FileServer.DAL.Model.Server> siteData, Dictionary<int, LordaTor.FileServer.DAL.Model.Server> siteIndex)
        {
            // Only the outer dictionaries are copied; the per-site maps inside are shared between
            // the old and new copies, apart from the one entry set or removed here.
            Dictionary<int, SortedList<int, LordaTor.FileServer.DAL.Model.Server>> data = new Dictionary<int, SortedList<int, LordaTor.FileServer.DAL.Model.Server>>(_data);
            Dictionary<int, Dictionary<int, LordaTor.FileServer.DAL.Model.Server>> dataIndex = new Dictionary<int, Dictionary<int, LordaTor.FileServer.DAL.Model.Server>>(_dataIndex);
            // Only siteIndex is tested, so a removal must pass null for it; DeleteBySiteID passes
            // null for both.
            if (siteIndex == null)
            {
                data.Remove(siteID);
                dataIndex.Remove(siteID);
            }
            else
            {
                data[siteID] = siteData;
                dataIndex[siteID] = siteIndex;
            }
            // _dataIndex is assigned last because Load tests it to decide whether a site is
            // loaded; by the time a site appears there, _data already holds its list.
            _data = data;
            _dataIndex = dataIndex;
        }

        /// <summary>
        /// The first ContainsKey check skips the lock once a site is loaded. The second check,
        /// under the lock, keeps a thread that was waiting from loading the same site again. A CMS
        /// site ID the Site DAL does not know returns without publishing, so the caller's next
        /// _dataIndex[siteID] throws KeyNotFoundException.
        /// </summary>
        private void Load(int siteID)
        {
            if (!_dataIndex.ContainsKey(siteID))
            {
                lock (_dataLock)
                {
                    if (!_dataIndex.ContainsKey(siteID))
                    {
                        if (siteID > 0 && !ExistsSite(siteID))
                        {
                            return;
                        }
                        Connection connection = GetConnection(siteID);
                        // Selects all columns of the site's table, ordered by ID ascending; the
                        // same table-name rule recurs in every write method below.
                        string selectString = SqlString.SelectTop(connection.Type, siteID >= 1 ? "FileServer" + siteID : "FileServer", "*", null, "ID asc", false, 0, "ID");
                        try
                        {
                            DataTable dataTable = connection.SelectTop(selectString);
                            LordaTor.FileServer.DAL.Model.Server model = null;
                            // The maps are filled first and registered after every row is read, so
                            // another thread never sees them half filled. If the select throws, the
                            // catch block adds them instead, or rethrows.
                            SortedList<int, LordaTor.FileServer.DAL.Model.Server> servers = new SortedList<int, LordaTor.FileServer.DAL.Model.Server>();
                            Dictionary<int, LordaTor.FileServer.DAL.Model.Server> serverIndex = new Dictionary<int, LordaTor.FileServer.DAL.Model.Server>();
                            // A null table still leads to empty maps being published, so the site
                            // counts as loaded with no servers.
                            if (dataTable != null)
                            {
                                for (int i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    model = new LordaTor.FileServer.DAL.Model.Server();
                                    // The Convert calls throw on a NULL ID, Type, Mode or
                                    // SaveFormat, which sends the whole load to the catch block;
                                    // NULL text columns read as empty strings through ToString.
                                    model.ID = System.Convert.ToInt32(dataTable.Rows[i]["ID"]);
                                    model.FullName = dataTable.Rows[i]["FullName"].ToString();
                                    model.Type = System.Convert.ToByte(dataTable.Rows[i]["Type"]);
                                    model.Mode = System.Convert.ToByte(dataTable.Rows[i]["Mode"]);
                                    model.FtpHost = dataTable.Rows[i]["FtpHost"].ToString();
                                    model.FtpUserName = dataTable.Rows[i]["FtpUserName"].ToString();
                                    model.FtpPassword = dataTable.Rows[i]["FtpPassword"].ToString();
                                    model.RootPath = dataTable.Rows[i]["RootPath"].ToString();
                                    model.SaveFormat = System.Convert.ToByte(dataTable.Rows[i]["SaveFormat"]);
                                    model.Url = dataTable.Rows[i]["Url"].ToString();

                                    if (!string.IsNullOrEmpty(model.Url))
                                    {
                                        model.Url = model.Url.ToLower();
                                        if (model.Url.StartsWith("http://localhost/") || model.Url.StartsWith("http://localhost:"))
                                        {
                                            model.BaseFileName = "index";
                                            model.FileName = "index.shtml";
                                        }
                                        else
                                        {
                                            model.BaseFileName = "";
                                            model.FileName = "";
                                        }
                                    }
                                    else
                                    {
                                        model.BaseFileName = "";
                                        model.FileName = "";
                                    }

                                    // Both Add calls throw on a repeated ID, which, like a failed
                                    // conversion, ends in the catch block.
                                    servers.Add(model.ID, model);//编号-LordaTor.FileServer.DAL.Model.Server
                                    serverIndex.Add(model.ID, model);//编号-LordaTor.FileServer.DAL.Model.Server
                                }
                                dataTable.Dispose();
                            }
                            Publish(siteID, servers, serverIndex);
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the try block comes here, not only a missing table.
                            // The table counts as missing when the connection returns no list at
                            // all, or when a non-empty list has no case-insensitive match for its
                            // name; an empty list or a match rethrows the original exception.
                            bool createTable = false;
                            string[] tablesAndViews = connection.ShowTablesAndViews();
                            if (tablesAndViews == null)
                            {
                                createTable = true;
                            }
                            else if (siteID >= 1)
                            {
                                // createTable is set only on reaching the last entry without a
                                // match. Example: for site 5 and the list [Users, FileServer5],
                                // entry 1 lowers to "fileserver5", matches and breaks, so the
                                // exception is rethrown.
                                for (int i = 0; i < tablesAndViews.Length; i++)
                                {
                                    if (tablesAndViews[i].ToLower() == "fileserver" + siteID)
                                    {
                                        break;
                                    }
                                    else if (i == tablesAndViews.Length - 1)
                                    {
                                        createTable = true;
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < tablesAndViews.Length; i++)
                                {
                                    if (tablesAndViews[i].ToLower() == "fileserver")
                                    {
                                        break;
                                    }
                                    else if (i == tablesAndViews.Length - 1)
                                    {
                                        createTable = true;
                                    }
                                }
                            }
                            if (createTable)
                            {
                                // The DDL differs per ConnectionType. For a type not handled here
                                // no table is created, yet empty maps are still published below.
                                if (connection.Type == ConnectionType.Access)
                                {
                                    StringBuilder sqlCreate = new StringBuilder();
                                    sqlCreate.Append("CREATE TABLE " + (siteID >= 1 ? "FileServer" + siteID : "FileServer") + "(");
                                    sqlCreate.Append("ID integer not null,");
                                    sqlCreate.Append("FullName nvarchar(50) not null,");
                                    sqlCreate.Append("Type byte not null,");
                                    sqlCreate.Append("Mode byte not null,");
                                    sqlCreate.Append("FtpHost varchar(50) null,");
                                    sqlCreate.Append("FtpUserName varchar(30) null,");
                                    sqlCreate.Append("FtpPassword varchar(30) null,");
                                    sqlCreate.Append("RootPath varchar(50) null,");
                                    sqlCreate.Append("SaveFormat byte not null,");
                                    sqlCreate.Append("Url varchar(255) null,");
                                    sqlCreate.Append("PRIMARY KEY(ID)");
                                    sqlCreate.Append(")");
                                    connection.CreateTable(sqlCreate.ToString());
                                }
                                else if (connection.Type == ConnectionType.SqlServer)
                                {
                                    StringBuilder sqlCreate = new StringBuilder();
                                    sqlCreate.Append("CREATE TABLE " + (siteID >= 1 ? "FileServer" + siteID : "FileServer") + "(");
                                    sqlCreate.Append("ID int primary key,");
                                    sqlCreate.Append("FullName nvarchar(50) not null,");
                                    sqlCreate.Append("Type tinyint not null,");
                                    sqlCreate.Append("Mode tinyint not null,");
                                    sqlCreate.Append("FtpHost varchar(50) null,");
                                    sqlCreate.Append("FtpUserName varchar(30) null,");
                                    sqlCreate.Append("FtpPassword varchar(30) null,");
                                    sqlCreate.Append("RootPath varchar(50) null,");
                                    sqlCreate.Append("SaveFormat tinyint not null,");
                                    sqlCreate.Append("Url varchar(255) null");
                                    sqlCreate.Append(")");
                                    connection.CreateTable(sqlCreate.ToString());
                                }
                                else if (connection.Type == ConnectionType.MySql)
                                {
                                    StringBuilder sqlCreate = new StringBuilder();
                                    sqlCreate.Append("CREATE TABLE " + (siteID >= 1 ? "FileServer" + siteID : "FileServer") + "(");
                                    sqlCreate.Append("ID int(11) not null,");
                                    sqlCreate.Append("FullName varchar(50) not null,");
                                    sqlCreate.Append("Type tinyint not null,");
                                    sqlCreate.Append("Mode tinyint not null,");
                                    sqlCreate.Append("FtpHost varchar(50) default null,");
                                    sqlCreate.Append("FtpUserName varchar(30) default null,");
                                    sqlCreate.Append("FtpPassword varchar(30) default null,");
                                    sqlCreate.Append("RootPath varchar(50) default null,");
                                    sqlCreate.Append("SaveFormat tinyint default null,");
                                    sqlCreate.Append("Url varchar(255) default null,");
                                    sqlCreate.Append("PRIMARY KEY(ID)");
                                    sqlCreate.Append(")");
                                    connection.CreateTable(sqlCreate.ToString());
                                }
                                else if (connection.Type == ConnectionType.Oracle)
                                {
                                    StringBuilder sqlCreate = new StringBuilder();
                                    sqlCreate.Append("CREATE TABLE " + (siteID >= 1 ? "FileServer" + siteID : "FileServer") + "(");
                                    sqlCreate.Append("ID number(10,0) primary key,");
                                    sqlCreate.Append("FullName nvarchar2(50) not null,");
                                    sqlCreate.Append("Type number(1,0) not null,");
                                    sqlCreate.Append("Mode number(1,0) not null,");
                                    sqlCreate.Append("FtpHost varchar2(50) default null,");
                                    sqlCreate.Append("FtpUserName varchar2(30) default null,");
                                    sqlCreate.Append("FtpPassword varchar2(30) default null,");
                                    sqlCreate.Append("RootPath varchar2(50) default null,");
                                    sqlCreate.Append("SaveFormat number(1,0) default null,");
                                    sqlCreate.Append("Url varchar2(255) default null");
                                    sqlCreate.Append(")");
                                    connection.CreateTable(sqlCreate.ToString());
                                }
                                // Publishing empty maps marks the site as loaded, so later calls
                                // don't repeat the select.
                                Publish(siteID, new SortedList<int, LordaTor.FileServer.DAL.Model.Server>(), new Dictionary<int, LordaTor.FileServer.DAL.Model.Server>());
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }
                }
            }
        }

        //添加一条记录
        public void Add(int siteID, string fullName, byte type, byte mode, string ftpHost, string ftpUserName, string ftpPassword, string rootPath, byte saveFormat, string serverUrl)
        {
            // Load must run first so _dataIndex[siteID] exists; for a CMS site the Site DAL
            // doesn't know, the lookup below throws KeyNotFoundException.
            Load(siteID);
            // Picks the smallest positive ID not in the cache: with cached IDs 1, 2 and 4 the new
            // record gets 3. The choice relies on the cache matching the table.
            int id = 1;
            while (_dataIndex[siteID].ContainsKey(id))
            {
                id++;
            }
            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;
            string tableName = siteID >= 1 ? "FileServer" + siteID : "FileServer";

            // Values are formatted by FieldValue for the connection type and paired with columns
            // by position, so both arrays must keep the same order.
            string[] columns = new string[] { "ID", "FullName", "Type", "Mode", "FtpHost", "FtpUserName", "FtpPassword", "RootPath", "SaveFormat", "Url" };
            string[] fieldValues = new string[] {  FieldValue.Int(connection.Type,id),
                FieldValue.String(connection.Type,fullName),
                FieldValue.Int(connection.Type,type),
                FieldValue.Int(connection.Type,mode),
                FieldValue.String(connection.Type,ftpHost),
                FieldValue.String(connection.Type,ftpUserName),
                FieldValue.String(connection.Type,ftpPassword),
                FieldValue.String(connection.Type,rootPath),
                FieldValue.Int(connection.Type,saveFormat),
                FieldValue.String(connection.Type,serverUrl)};
            string insertString = SqlString.Insert(connectionType, tableName, columns, fieldValues);
            // The row is inserted before the cache changes; if Insert throws, the cache keeps its
            // earlier state.
            connection.Insert(insertString);
            LordaTor.FileServer.DAL.Model.Server model = new LordaTor.FileServer.DAL.Model.Server();
            model.ID = id;
            model.FullName = fullName;
            model.Type = type;
            model.Mode = mode;
            model.FtpHost = ftpHost;
            model.FtpUserName = ftpUserName;
            model.FtpPassword = ftpPassword;
            model.RootPath = rootPath;
            model.SaveFormat = saveFormat;
            // The cache gets the URL lower-cased, while the database row keeps serverUrl as
            // passed.
            model.Url = serverUrl;
            if (!string.IsNullOrEmpty(model.Url))
            {
                model.Url = model.Url.ToLower();
                if (model.Url.StartsWith("http://localhost/") || model.Url.StartsWith("http://localhost:"))
                {
                    model.BaseFileName = "index";
                    model.FileName = "index.shtml";
                }
                else
                {
                    model.BaseFileName = "";
                    model.FileName = "";
                }
            }
            else
            {
                model.BaseFileName = "";
                model.FileName = "";
            }

            lock (_dataLock)
            {
                // Adds the entry to copies made under the lock and publishes them, so threads
                // still reading the old maps never see the new entry appear mid-scan.
                Dictionary<int, LordaTor.FileServer.DAL.Model.Server> siteIndex = new Dictionary<int, LordaTor.FileServer.DAL.Model.Server>(_dataIndex[siteID]);
                SortedList<int, LordaTor.FileServer.DAL.Model.Server> siteData = new SortedList<int, LordaTor.FileServer.DAL.Model.Server>(_data[siteID]);
                siteIndex.Add(model.ID, model);
                siteData.Add(model.ID, model);
                Publish(siteID, siteData, siteIndex);
            }
        }

        //更新一条记录
        public int Update(int siteID, int id, string fullName, byte mode, string ftpHost, string ftpUserName, string ftpPassword, string rootPath, byte saveFormat, string serverUrl)
        {
            // Type is not among the updated columns, so a server's type stays as it was added.
            Load(siteID);
            Connection connection = GetConnection(siteID);
            ConnectionType connectionType = connection.Type;
            string tableName = siteID >= 1 ? "FileServer" + siteID : "FileServer";

            string[] columns = new string[] { "FullName", "Mode", "FtpHost", "FtpUserName", "FtpPassword", "RootPath", "SaveFormat", "Url" };
            string[] fieldValues = new string[] { 
                FieldValue.String(connection.Type,fullName),
                FieldValue.Int(connection.Type,mode),
                FieldValue.String(connection.Type,ftpHost),
                FieldValue.String(connection.Type,ftpUserName),
                FieldValue.String(connection.Type,ftpPassword),
                FieldValue.String(connection.Type,rootPath),
                FieldValue.Int(connection.Type,saveFormat),
                FieldValue.String(connection.Type,serverUrl)};
            // Targets only the row with this ID; the method returns whatever connection.Update
            // reports.
            string updateString = SqlString.Update(connectionType, tableName, columns, fieldValues, "ID=" + FieldValue.Int(connection.Type,id));
            int result = connection.Update(updateString);
            // Unlike Add and Delete, the cached model is changed in place without Publish, so
            // readers holding the model see the fields change one by one. An ID absent from the
            // cache leaves only the database changed.
            if (_dataIndex[siteID].ContainsKey(id))
            {
                LordaTor.FileServer.DAL.Model.Server model = _dataIndex[siteID][id];
                model.FullName = fullName;
                model.Mode = mode;
                model.FtpHost = ftpHost;
                model.FtpUserName = ftpUserName;
                model.FtpPassword = ftpPassword;
                model.RootPath = rootPath;
                model.SaveFormat = saveFormat;
                model.Url = serverUrl;
                if (!string.IsNullOrEmpty(model.Url))
                {
                    model.Url = model.Url.ToLower();
                    if (model.Url.StartsWith("http://localhost/") || model.Url.StartsWith("http://localhost:"))
                    {
                        model.BaseFileName = "index";
                        model.FileName = "index.shtml";
                    }
                    else
                    {
                        model.BaseFileName = "";
                        model.FileName = "";
                    }
                }
                else
                {
                    model.BaseFileName = "";
                    model.FileName = "";
                }
            }
            return result;
        }

        //删除一条记录
        public int Delete(int siteID, int id)
        {
            Load(siteID);
            Connection connection = GetConnection(siteID);
            string deleteString = SqlString.Delete(connection.Type, siteID >= 1 ? "FileServer" + siteID : "FileServer", "ID=" + FieldValue.Int(connection.Type, id));
            // The database delete runs first; the cache entry is then removed, if present, through
            // copies published under the lock.
            int result = connection.Delete(deleteString);
            lock (_dataLock)
            {
                if (_dataIndex[siteID].ContainsKey(id))
                {
                    Dictionary<int, LordaTor.FileServer.DAL.Model.Server> siteIndex = new Dictionary<int, LordaTor.FileServer.DAL.Model.Server>(_dataIndex[siteID]);
                    SortedList<int, LordaTor.FileServer.DAL.Model.Server> siteData = new SortedList<int, LordaTor.FileServer.DAL.Model.Server>(_data[siteID]);
                    siteIndex.Remove(id);
                    siteData.Remove(id);
                    Publish(siteID, siteData, siteIndex);
                }
            }
            return result;
        }

        //根据站点编号删除
        public void DeleteBySiteID(int siteID)
        {
            Load(siteID);
            Connection connection = GetConnection(siteID);
            // Drops the site's whole table; for site IDs of zero and below it is the table named
            // FileServer on that ID's connection.
            string dropTableString = SqlString.DropTable(connection.Type, siteID >= 1 ? "FileServer" + siteID : "FileServer");
            connection.DropTable(dropTableString);
            lock (_dataLock)
            {
                // Removing the site from both maps makes a later Load read it afresh, going
                // through the create path if the table is gone.
                Publish(siteID, null, null);
            }
        }

        //是否存在记录
        public bool Exists(int siteID)
        {
            Load(siteID);
            // Reads only the cache: true when the site has at least one server.
            return _data[siteID].Count > 0;
        }

        //是否存在记录
        public bool Exists(int siteID, string fullName)
        {
            Load(siteID);
            // Linear scan in ID order with a case-sensitive match on FullName.
            for (int i = 0; i < _data[siteID].Count; i++)
            {
                if (_data[siteID].Values[i].FullName == fullName)
                {
                    return true;
                }
            }
            return false;
        }

        //根据标题获取编号
        public int GetID(int siteID, string fullName)
        {
            Load(siteID);
            // Returns the first match in ID order, so with duplicate names the lowest ID wins; no
            // match throws a plain Exception.
            for (int i = 0; i < _data[siteID].Count; i++)
            {
                if (_data[siteID].Values[i].FullName == fullName)
                {
                    return _data[siteID].Values[i].ID;
                }
            }
            throw new Exception("不存在 标题为 " + fullName + " 的记录");
        }

        //根据编号获取标题
        public string GetFullName(int siteID, int id)
        {
            Load(siteID);
            // An ID not in the cache throws KeyNotFoundException; the same holds for each
            // single-field getter and GetModel below.
            return _dataIndex[siteID][id].FullName;
        }

        //根据编号获取类型
        public byte GetType(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].Type;
        }

        //根据编号获取存储方式
        public byte GetMode(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].Mode;
        }

        //根据编号获取URL
        public string GetUrl(int siteID, int id)
        {
            // CMS sites may get an address relative to the page being built; other sites always
            // get the stored form.
            if (siteID > 0)
            {
                return GetCmsSiteUrl(siteID, id);
            }
            else
            {
                return GetSpecialSiteUrl(siteID, id);
            }
        }

        //根据编号获取URL
        private string GetCmsSiteUrl(int siteID, int id)
        {
            Load(siteID);
            LordaTor.FileServer.DAL.Model.Server model = _dataIndex[siteID][id];
            // In RelativeSiteRoot mode the address is server 1's Url plus this server's RootPath,
            // so server ID 1 must exist for the site; other modes use the server's own Url.
            if (model.Mode == (byte)ServerMode.RelativeSiteRoot)
            {
                // Site.CurrentSiteID, CurrentIsWapPage and CurrentHomePath are keyed by managed
                // thread ID; an entry for this thread means a page is being built and the address
                // is made relative to it. The current site's maps are read here without calling
                // Load, so that site must already be cached.
                if (LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(System.Threading.Thread.CurrentThread.ManagedThreadId))
                {

                    //WAP页面
                    if (LordaTor.CMS.DAL.Site.CurrentIsWapPage[System.Threading.Thread.CurrentThread.ManagedThreadId])
                    {
                        // A WAP page takes the current site's server 2 Url as its location, so
                        // that site needs a server with ID 2.
                        return TransFormPath(LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId], _dataIndex[LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId]][2].Url, _dataIndex[siteID][1].Url + model.RootPath);
                    }

                    //PC页面
                    if (siteID == LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId])
                    {
                        //相同站点的不处理
                        return LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId] + model.RootPath;
                    }
                    else
                    {

                        //移动相对路径
                        return TransFormPath(LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId], _dataIndex[LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId]][1].Url, _dataIndex[siteID][1].Url + model.RootPath);
                    }
                }
                else
                {
                    // With no page being built, the absolute address is returned.
                    return _dataIndex[siteID][1].Url + model.RootPath;
                }
            }
            else
            {

                // Same relative rewriting for the server's own Url, with no same-site shortcut.
                if (LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(System.Threading.Thread.CurrentThread.ManagedThreadId))
                {
                    //WAP页面
                    if (LordaTor.CMS.DAL.Site.CurrentIsWapPage[System.Threading.Thread.CurrentThread.ManagedThreadId])
                    {
                        return TransFormPath(LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId], _dataIndex[LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId]][2].Url, model.Url);
                    }

                    //PC页面
                    //移动相对路径
                    return TransFormPath(LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId], _dataIndex[LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId]][1].Url, model.Url);
                }
                else
                {
                    return model.Url;
                }
            }
        }

        //根据编号获取URL
        private string GetSpecialSiteUrl(int siteID, int id)
        {
            // Ignores per-thread page state, so special sites only ever get the stored absolute
            // form, built by the same RelativeSiteRoot rule.
            Load(siteID);
            LordaTor.FileServer.DAL.Model.Server model = _dataIndex[siteID][id];
            if (model.Mode == (byte)ServerMode.RelativeSiteRoot)
            {
                return _dataIndex[siteID][1].Url + model.RootPath;
            }
            else
            {
                return model.Url;
            }
        }

        //根据编号获取FtpHost
        public string GetFtpHost(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].FtpHost;
        }

        //根据编号获取FtpUserName
        public string GetFtpUserName(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].FtpUserName;
        }

        //根据编号获取FtpPassword
        public string GetFtpPassword(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].FtpPassword;
        }

        //根据编号获取RootPath
        public string GetRootPath(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].RootPath;
        }

        //根据编号获取SaveFormat
        public byte GetSaveFormat(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].SaveFormat;
        }

        //根据编号获取BaseFileName
        public string GetBaseFileName(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].BaseFileName;
        }

        //根据编号获取FileName
        public string GetFileName(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id].FileName;
        }

        //根据编号获得一个对象实体
        public LordaTor.FileServer.DAL.Model.Server GetModel(int siteID, int id)
        {
            Load(siteID);
            return _dataIndex[siteID][id];
        }

        //根据编号获得一个DataRow
        public DataRow GetRow(int siteID, int id)
        {
            // Returns a detached row made from _dataStruct and not added to any table, or null for
            // an ID not in the cache.
            Load(siteID);
            if (_dataIndex[siteID].ContainsKey(id))
            {
                LordaTor.FileServer.DAL.Model.Server model = _dataIndex[siteID][id];
                DataRow dataRow = _dataStruct.NewRow();
                dataRow["ID"] = model.ID;
                dataRow["FullName"] = model.FullName;
                dataRow["Type"] = model.Type;
                dataRow["Mode"] = model.Mode;
                dataRow["FtpHost"] = model.FtpHost;
                dataRow["FtpUserName"] = model.FtpUserName;
                dataRow["FtpPassword"] = model.FtpPassword;
                dataRow["RootPath"] = model.RootPath;
                dataRow["SaveFormat"] = model.SaveFormat;
                dataRow["Url"] = model.Url;
                return dataRow;
            }
            return null;
        }

        //获取前若干条记录
        public DataTable GetTop(int siteID, int top)
        {
            Load(siteID);
            int count = _data[siteID].Count;
            if (count > 0)
            {
                LordaTor.FileServer.DAL.Model.Server model = null;
                DataRow dataRow = null;
                DataTable dataTable = _dataStruct.Clone();
                // Zero, a negative value or a number above the count means all servers: with five
                // servers, top 3 yields the three lowest IDs and top 0 yields all five.
                if (top <= 0 || top > count)
                {
                    top = count;
                }
                for (int i = 0; i < top; i++)
                {
                    model = _data[siteID].Values[i];
                    dataRow = dataTable.NewRow();
                    dataRow["ID"] = model.ID;
                    dataRow["FullName"] = model.FullName;
                    dataRow["Type"] = model.Type;
                    dataRow["Mode"] = model.Mode;
                    dataRow["FtpHost"] = model.FtpHost;
                    dataRow["FtpUserName"] = model.FtpUserName;
                    dataRow["FtpPassword"] = model.FtpPassword;
                    dataRow["RootPath"] = model.RootPath;
                    dataRow["SaveFormat"] = model.SaveFormat;
                    dataRow["Url"] = model.Url;
                    dataTable.Rows.Add(dataRow);
                }
                return dataTable;
            }
            // A site with no servers gives null, not an empty table.
            return null;
        }

        //根据类型获取前若干条记录
        public DataTable GetTop(int siteID, int type, int top)
        {
            Load(siteID);
            int count = _data[siteID].Count;
            if (count > 0)
            {
                LordaTor.FileServer.DAL.Model.Server model = null;
                DataRow dataRow = null;
                DataTable dataTable = _dataStruct.Clone();
                for (int i = 0; i < count; i++)
                {
                    if (_data[siteID].Values[i].Type == type)
                    {
                        model = _data[siteID].Values[i];
                        dataRow = dataTable.NewRow();
                        dataRow["ID"] = model.ID;
                        dataRow["FullName"] = model.FullName;
                        dataRow["Type"] = model.Type;
                        dataRow["Mode"] = model.Mode;
                        dataRow["FtpHost"] = model.FtpHost;
                        dataRow["FtpUserName"] = model.FtpUserName;
                        dataRow["FtpPassword"] = model.FtpPassword;
                        dataRow["RootPath"] = model.RootPath;
                        dataRow["SaveFormat"] = model.SaveFormat;
                        dataRow["Url"] = model.Url;
                        dataTable.Rows.Add(dataRow);
                        // Stops once top rows are collected; the row count is at least 1 here, so
                        // a top of zero or below never matches and every server of the type is
                        // returned.
                        if (dataTable.Rows.Count == top)
                        {
                            return dataTable;
                        }
                    }
                }
                // No server of the type also yields null.
                if (dataTable.Rows.Count == 0)
                {
                    dataTable = null;
                }
                return dataTable;
            }
            return null;
        }

        //获取具有可信任权限的文件服务器
        public DataTable GetEditorTop(int accountID, int siteID)
        {
            // Both branches fill only ID, FullName and Type in each row; the other columns stay
            // empty.
            if (siteID > 0)
            {
                return GetCmsSiteEditorTop(accountID, siteID);
            }
            else
            {
                return GetSpecialSiteEditorTop(accountID, siteID);
            }
        }

        private DataTable GetCmsSiteEditorTop(int accountID, int siteID)
        {
            Load(siteID);
            int count = _data[siteID].Count;
            if (count > 0)
            {
                LordaTor.CMS.DAL.Manager managerDAL = new LordaTor.CMS.DAL.Manager();
                LordaTor.CMS.DAL.Permissions permissionsDAL = new LordaTor.CMS.DAL.Permissions();
                LordaTor.FileServer.DAL.Model.Server model = null;
                // Account 10001, an account the Manager DAL lists for the site, or one the
                // Permissions DAL reports for this site with value 1 gets every server. Anyone
                // else gets null, as does a site with no servers.
                if (accountID == 10001 || managerDAL.Exists(siteID, accountID) || permissionsDAL.Exists(siteID, accountID, 1))
                {
                    DataRow dataRow = null;
                    DataTable dataTable = _dataStruct.Clone();
                    for (int i = 0; i < count; i++)
                    {
                        model = _data[siteID].Values[i];
                        dataRow = dataTable.NewRow();
                        dataRow["ID"] = model.ID;
                        dataRow["FullName"] = model.FullName;
                        dataRow["Type"] = model.Type;
                        dataTable.Rows.Add(dataRow);
                    }
                    return dataTable;
                }
                return null;
            }
            return null;
        }

        private DataTable GetSpecialSiteEditorTop(int accountID, int siteID)
        {
            Load(siteID);
            int count = _data[siteID].Count;
            if (count > 0)
            {
                LordaTor.FileServer.DAL.Model.Server model = null;
                // Special sites skip the Manager and Permissions checks: only account 10001 gets
                // the list.
                if (accountID == 10001)
                {
                    DataRow dataRow = null;
                    DataTable dataTable = _dataStruct.Clone();
                    for (int i = 0; i < count; i++)
                    {
                        model = _data[siteID].Values[i];
                        dataRow = dataTable.NewRow();
                        dataRow["ID"] = model.ID;
                        dataRow["FullName"] = model.FullName;
                        dataRow["Type"] = model.Type;
                        dataTable.Rows.Add(dataRow);
                    }
                    return dataTable;
                }
                return null;
            }
            return null;
        }
    }
}
