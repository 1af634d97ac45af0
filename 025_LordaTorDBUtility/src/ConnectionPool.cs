/*
 * Keeps a process-wide pool of database connections, grouped by a lower-cased connection name and
 * read from XML configuration files. StartService loads each file's connection entries into a
 * shared sorted table. Each entry gets a fixed-size slot array sized by its maxpoolsize. The
 * GetConnection overloads hand out slots to the calling thread, or to a transaction ID, and count
 * nested requests. RecycleConnection and the thread-recycling methods undo those counts and free
 * the slots. The path dictionary is the lock object for all structural changes, and its non-empty
 * state marks the service as started; StopService and ReStartService dispose and rebuild
 * everything.
 */
#region Imports

using System;
using System.IO;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Data.OleDb;

#endregion

namespace LordaTor.DBUtility
{
    /// <summary>
    /// 数据库连接池类
    /// 注意：
    /// 使用事件时必须保证在事务未结束、且确保事件绑定所在线程结束前停用服务，否则会发生数据库连接池资源泄漏，可以重新启动服务恢复;
    /// 使用事务时必须保证在事务未结束、且确保事务所在线程结束前停用服务，否则会导致数据库资源泄漏，可以重新启动服务恢复;
    /// </summary>
    public class ConnectionPool
    {
        #region 私有变量

        /// <summary>
        /// 物理文件物理路径字典
        /// </summary>
        private static Dictionary<string, string> _physicalConfigFilePaths = new Dictionary<string, string>();

        /// <summary>
        /// 数据连接数据列表（key=名称，value=配置）
        /// </summary>
        private static SortedList<string, ConnectionData> _connectionDatas = new SortedList<string, ConnectionData>();

        #endregion

        #region config文件操作

        #region 读config文件

        /// <summary>
        /// 读取xml配置文件中连接配置数据
        /// </summary>
        /// <param name="physicalPath">物理路径名称</param>
        /// <param name="connectionNames">连接名称列表</param>
        /// <param name="connectionMaxPoolSizes">连接池最大尺寸列表</param>
        /// <param name="connectionTypes">连接类型列表</param>
        /// <param name="connectionStrings">连接字符串列表</param>
        public static void ReadConnectionConfigFile(string physicalPath, ref string[] connectionNames, ref int[] connectionMaxPoolSizes, ref string[] connectionTypes, ref string[] connectionStrings)
        {
            // Loads the whole file into an XmlDocument and copies four attributes of every
            // connection element, in document order, into parallel arrays, so index i of each
            // array describes the same element.
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(physicalPath);
                // With no resolver, the parser does not fetch external DTDs or entities named in
                // the file.
                reader.XmlResolver = null;
                XmlDocument document = new XmlDocument();
                document.Load(reader);
                // Names are lower-cased on read, and lookups lower-case the name asked for.
                // maxpoolsize must be an integer, or int.Parse throws. A missing attribute throws
                // a NullReferenceException.
                int length = document.GetElementsByTagName("connection").Count;
                // When the file has no connection element, the ref arrays are not replaced and
                // keep whatever the caller passed in, which StartService relies on by passing
                // nulls.
                if (length > 0)
                {
                    connectionNames = new string[length];
                    connectionMaxPoolSizes = new int[length];
                    connectionTypes = new string[length];
                    connectionStrings = new string[length];
                    for (int i = 0; i < length; i++)
                    {
                        connectionNames[i] = document.GetElementsByTagName("connection").Item(i).Attributes["name"].Value.ToLower();
                        connectionMaxPoolSizes[i] = int.Parse(document.GetElementsByTagName("connection").Item(i).Attributes["maxpoolsize"].Value.ToLower());
                        connectionTypes[i] = document.GetElementsByTagName("connection").Item(i).Attributes["type"].Value;
                        connectionStrings[i] = document.GetElementsByTagName("connection").Item(i).Attributes["string"].Value;
                    }
                }
            }
            finally
            {
                // The finally block releases the file handle even when loading or int.Parse
                // throws, and the exception still reaches the caller.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        #endregion

        #region 写config文件

        /// <summary>
        /// 写入xml配置文件中连接配置数据
        /// </summary>
        /// <param name="physicalPath">物理路径名称</param>
        /// <param name="connectionNames">连接名称列表</param>
        /// <param name="connectionMaxPoolSizes">连接池最大尺寸列表</param>
        /// <param name="connectionTypes">连接类型列表</param>
        /// <param name="connectionStrings">连接字符串列表</param>
        public static void WriteConnectionConfigFile(string physicalPath, string[] connectionNames, int[] connectionMaxPoolSizes, string[] connectionTypes, string[] connectionStrings)
        {
            // Builds one self-closing connection element per array index. The four arrays are
            // indexed in parallel, so the other arrays must be at least as long as
            // connectionNames.
            StringBuilder content = new StringBuilder();
            if (connectionNames != null)
            {
                for (int i = 0; i < connectionNames.Length; i++)
                {
                    content.Append("<connection name=\"");
                    // Escaping turns characters such as quotes, ampersands and angle brackets into
                    // entities, so a connection string cannot break the attribute it is written
                    // into.
                    content.Append(SecurityElement.Escape(connectionNames[i]));
                    content.Append("\" maxpoolsize=\"");
                    content.Append(connectionMaxPoolSizes[i].ToString());
                    content.Append("\" type=\"");
                    content.Append(SecurityElement.Escape(connectionTypes[i]));
                    content.Append("\" string=\"");
                    content.Append(SecurityElement.Escape(connectionStrings[i]));
                    content.Append("\"/>");
                }
            }
            // For an existing file, every old connection element is removed and the new set is
            // written back, while all other children of the first configuration element are kept.
            if (File.Exists(physicalPath))
            {
                XmlTextReader reader = null;
                try
                {
                    reader = new XmlTextReader(physicalPath);
                    reader.XmlResolver = null;
                    XmlDocument document = new XmlDocument();
                    document.Load(reader);
                    // The reader is closed before Save, so the file is no longer held open when it
                    // is rewritten; closing it again in the finally block does no harm.
                    reader.Close();
                    int length = document.GetElementsByTagName("connection").Count;
                    if (length > 0)
                    {
                        // Placement follows the old layout: if the first child of configuration
                        // was a connection, the new entries go first; otherwise they are appended
                        // after the remaining children.
                        if (document.GetElementsByTagName("configuration").Item(0).ChildNodes[0].Name == "connection")
                        {
                            for (int i = 0; i < length; i++)
                            {
                                // GetElementsByTagName returns a live list, so removing Item(0)
                                // length times removes every element once. Each one must be a
                                // direct child of the first configuration element, or RemoveChild
                                // throws.
                                document.GetElementsByTagName("configuration").Item(0).RemoveChild(document.GetElementsByTagName("connection").Item(0));
                            }
                            document.GetElementsByTagName("configuration").Item(0).InnerXml = content.ToString() + document.GetElementsByTagName("configuration").Item(0).InnerXml;
                        }
                        else
                        {
                            for (int i = 0; i < length; i++)
                            {
                                document.GetElementsByTagName("configuration").Item(0).RemoveChild(document.GetElementsByTagName("connection").Item(0));
                            }
                            document.GetElementsByTagName("configuration").Item(0).InnerXml = document.GetElementsByTagName("configuration").Item(0).InnerXml + content.ToString();
                        }
                    }
                    else
                    {
                        // With no earlier connection element, the new entries are put before the
                        // existing children.
                        document.GetElementsByTagName("configuration").Item(0).InnerXml = content.ToString() + document.GetElementsByTagName("configuration").Item(0).InnerXml;
                    }
                    document.Save(physicalPath);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            else //如果配置文件不存在，则创建该文件
            {
                // A missing file is created with an XML declaration and a configuration root
                // wrapped around the entries. A null name array yields an empty configuration
                // element.
                content.Insert(0, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><configuration>");
                content.Append("</configuration>");
                XmlDocument document = new XmlDocument();
                document.InnerXml = content.ToString();
                document.Save(physicalPath);
            }
        }

        #endregion

        #endregion

        #region 启动/停止/重新启动服务
        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="physicalApplicationPath">physicalApplicationPath</param>
        /// <param name="physicalConfigFilePath">physicalConfigFilePath</param>
        public static void StartService(string physicalApplicationPath, string physicalConfigFilePath)
        {
            // The check outside the lock skips locking for a path that is already registered. The
            // second check inside the lock stops two threads from loading the same file twice.
            if (!_physicalConfigFilePaths.ContainsKey(physicalConfigFilePath))
            {
                lock (_physicalConfigFilePaths)
                {
                    if (!_physicalConfigFilePaths.ContainsKey(physicalConfigFilePath))
                    {
                        // If the same path was registered earlier in lower case, only the key is
                        // replaced by this spelling. The file is not read again, and its
                        // connections stay as they are.
                        string lowercasePhysicalConfigFilePath = physicalConfigFilePath.ToLower();
                        if (_physicalConfigFilePaths.ContainsKey(lowercasePhysicalConfigFilePath))
                        {
                            _physicalConfigFilePaths.Add(physicalConfigFilePath, physicalApplicationPath);
                            _physicalConfigFilePaths.Remove(lowercasePhysicalConfigFilePath);
                        }
                        else
                        {
                            // The existence check runs before any parsing, so a wrong path fails
                            // with a message that names the path.
                            if (!File.Exists(physicalConfigFilePath))
                            {
                                throw new Exception(physicalConfigFilePath + " 文件不存在");
                            }
                            string[] connectionNames = null;
                            int[] connectionMaxPoolSizes = null;
                            string[] connectionTypes = null;
                            string[] connectionStrings = null;
                            ReadConnectionConfigFile(physicalConfigFilePath, ref connectionNames, ref connectionMaxPoolSizes, ref connectionTypes, ref connectionStrings);
                            // connectionNames is still null when the file has no connection
                            // element, and then only the path is registered.
                            if (connectionNames != null)
                            {
                                for (int n = 0; n < connectionNames.Length; n++)
                                {
                                    // Connection names are shared across all files. A name already
                                    // present, from this file or an earlier one, is skipped, so
                                    // its first definition wins.
                                    if (!_connectionDatas.ContainsKey(connectionNames[n]))
                                    {
                                        ConnectionData data = new ConnectionData();
                                        data.Type = Connection.ParseConnectionType(connectionTypes[n]);
                                        // Only Access and Excel strings get the placeholder
                                        // replaced. For example, "Data
                                        // Source={$physicalapplicationpath}db.mdb" with path
                                        // "C:\app\" becomes "Data Source=C:\app\db.mdb".
                                        if (data.Type == ConnectionType.Access || data.Type == ConnectionType.Excel)
                                        {
                                            data.String = connectionStrings[n].Replace("{$physicalapplicationpath}", physicalApplicationPath);
                                        }
                                        else
                                        {
                                            data.String = connectionStrings[n];
                                        }
                                        // The array length is the hard pool limit, and its slots
                                        // start empty. A maxpoolsize of 0 makes every
                                        // GetConnection for this name throw "pool full", and a
                                        // negative one makes this allocation throw.
                                        data.Connections = new Connection[connectionMaxPoolSizes[n]];
                                        _connectionDatas.Add(connectionNames[n], data);
                                    }
                                }
                            }
                            // The path is registered only after all its entries are loaded, so an
                            // exception while reading leaves the path unregistered and a later
                            // call retries it.
                            _physicalConfigFilePaths.Add(physicalConfigFilePath, physicalApplicationPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 停用服务
        /// </summary>
        public static void StopService()
        {
            // Once the path dictionary is empty, GetConnectionNames returns null. Lookups after
            // the clear see an empty table.
            lock (_physicalConfigFilePaths)
            {
                if (_physicalConfigFilePaths.Count > 0)
                {
                    _physicalConfigFilePaths.Clear();
                    if (_connectionDatas.Count > 0)
                    {
                        // The two-second pause happens while the lock is held, so any
                        // GetConnection that needs to claim or create a slot blocks until the
                        // disposal has finished.
                        Thread.Sleep(2000);
                        for (int i = 0; i < _connectionDatas.Count; i++)
                        {
                            ConnectionData connectionData = _connectionDatas.Values[i];
                            for (int n = connectionData.Connections.Length, j = 0; j < n; j++)
                            {
                                // Slots are only ever filled at the first empty index, under the
                                // lock, and are never set back to null except by the Clear below.
                                // Filled slots therefore form a prefix, and the first null ends
                                // the scan.
                                if (connectionData.Connections[j] == null)
                                {
                                    break;
                                }
                                connectionData.Connections[j].Dispose();
                            }
                        }
                        // Clearing the table drops every name, so the next StartService rebuilds
                        // all pools from the files.
                        _connectionDatas.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 重新启动服务
        /// </summary>
        public static void ReStartService()
        {
            lock (_physicalConfigFilePaths)
            {
                if (_physicalConfigFilePaths.Count > 0)
                {
                    // Keys and Values of a Dictionary enumerate in the same order, so index i of
                    // the two copies still pairs a config path with its application path.
                    string[] physicalApplicationPaths = new string[_physicalConfigFilePaths.Count];
                    string[] physicalConfigFilePaths = new string[_physicalConfigFilePaths.Count];
                    _physicalConfigFilePaths.Values.CopyTo(physicalApplicationPaths, 0);
                    _physicalConfigFilePaths.Keys.CopyTo(physicalConfigFilePaths, 0);
                    _physicalConfigFilePaths.Clear();
                    if (_connectionDatas.Count > 0)
                    {
                        // Disposal repeats StopService's steps, including the two-second pause
                        // with the lock held.
                        Thread.Sleep(2000);
                        for (int i = 0; i < _connectionDatas.Count; i++)
                        {
                            ConnectionData connectionData = _connectionDatas.Values[i];
                            for (int n = connectionData.Connections.Length, j = 0; j < n; j++)
                            {
                                if (connectionData.Connections[j] == null)
                                {
                                    break;
                                }
                                connectionData.Connections[j].Dispose();
                            }
                        }
                        _connectionDatas.Clear();
                    }
                    // StartService takes the same lock again. Monitor locks are reentrant for the
                    // owning thread, so this call does not deadlock, and every file is read again
                    // from disk.
                    for (int i = 0; i < physicalConfigFilePaths.Length; i++)
                    {
                        StartService(physicalApplicationPaths[i], physicalConfigFilePaths[i]);
                    }
                }
            }
        }

        #endregion

        #region 获得数据库连接信息
        /// <summary>
        /// 获得数据库连接名称列表
        /// </summary>
        /// <returns>数据库连接名称列表</returns>
        public static string[] GetConnectionNames()
        {
            // The empty lock block makes a caller wait while another thread holds the lock, for
            // example during StartService, before the count is checked again.
            if (_physicalConfigFilePaths.Count == 0)
            {
                lock (_physicalConfigFilePaths)
                {
                }
            }
            // The names come out in the SortedList's key order and are the lower-cased forms
            // stored at load time.
            if (_physicalConfigFilePaths.Count > 0)
            {
                string[] nameArray = new string[_connectionDatas.Count];
                _connectionDatas.Keys.CopyTo(nameArray, 0);
                return nameArray;
            }
            return null;
        }

        /// <summary>
        /// 获取连接类型
        /// </summary>
        /// <param name="name">连接名称</param>
        /// <returns>连接类型</returns>
        public static ConnectionType GetConnectionType(string name)
        {
            // Lower-casing the name makes the lookup case-insensitive, to match the lower-cased
            // keys; a null name throws a NullReferenceException here.
            name = name.ToLower();
            if (_physicalConfigFilePaths.Count == 0)
            {
                lock (_physicalConfigFilePaths)
                {
                }
            }
            // Reads the type parsed at load time and does not open any connection.
            if (_connectionDatas.ContainsKey(name))
            {
                return _connectionDatas[name].Type;
            }
            throw new Exception("数据库连接池中不存在名称为 " + name + " 的连接配置");
        }
        #endregion

        #region 获取连接
        /// <summary>
        /// 获取联接
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>数据连接</returns>
        public static Connection GetConnection(string name)
        {
            // Lower-casing matches the lower-cased keys. An unknown name throws below rather than
            // returning null.
            name = name.ToLower();
            if (_physicalConfigFilePaths.Count == 0)
            {
                lock (_physicalConfigFilePaths)
                {
                }
            }
            if (!_connectionDatas.ContainsKey(name))
            {
                throw new Exception("数据库连接池中不存在名称为 " + name + " 的连接配置");
            }
            ConnectionData connectionData = _connectionDatas[name];
            // This first scan takes no lock. If the calling thread already holds a connection
            // outside any transaction, the same connection is returned again with its open count
            // raised, so nested calls share it. Each call must be matched by one
            // RecycleConnection.
            for (int i = 0; i < connectionData.Connections.Length; i++)
            {
                if (connectionData.Connections[i] == null)
                {
                    break;
                }
                if (connectionData.Connections[i].ThreadID == Thread.CurrentThread.ManagedThreadId
                    && connectionData.Connections[i].TransactionID == 0)
                {
                    connectionData.Connections[i].ThreadOpenCount++;
                    return connectionData.Connections[i];
                }
            }
            // Claiming or creating a slot happens under the lock, so two threads cannot take the
            // same free slot.
            lock (_physicalConfigFilePaths)
            {
                for (int i = 0; i < connectionData.Connections.Length; i++)
                {
                    if (connectionData.Connections[i] == null)
                    {
                        // The first empty slot gets a new connection, bound to the calling thread
                        // with an open count of one.
                        connectionData.Connections[i] = new Connection(connectionData.Type, connectionData.String);
                        connectionData.Connections[i].ThreadID = Thread.CurrentThread.ManagedThreadId;
                        connectionData.Connections[i].ThreadOpenCount++;
                        return connectionData.Connections[i];
                    }
                    else if (!connectionData.Connections[i].IsBusy)
                    {
                        // A slot already filled but not busy is reused: it is marked busy and
                        // bound to the calling thread.
                        connectionData.Connections[i].IsBusy = true;
                        connectionData.Connections[i].ThreadID = Thread.CurrentThread.ManagedThreadId;
                        connectionData.Connections[i].ThreadOpenCount++;
                        return connectionData.Connections[i];
                    }
                }
            }
            // All slots are filled and busy. The method throws at once instead of waiting; for
            // example, with maxpoolsize 2 and two busy connections, a third thread fails here.
            throw new Exception("数据库连接池已满");
        }

        /// <summary>
        /// 获取用于执行事务的数据连接
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="transactionID">事务ID</param>
        /// <returns>数据连接</returns>
        public static Connection GetConnection(string name, int transactionID)
        {
            // transactionID is matched against TransactionID, and the other methods treat 0 there
            // as meaning no transaction.
            name = name.ToLower();
            if (_physicalConfigFilePaths.Count == 0)
            {
                lock (_physicalConfigFilePaths)
                {
                }
            }
            if (!_connectionDatas.ContainsKey(name))
            {
                throw new Exception("数据库连接池中不存在名称为 " + name + " 的连接配置");
            }
            ConnectionData connectionData = _connectionDatas[name];
            // Any connection already bound to this transaction is returned, whichever thread holds
            // it, so every thread in the transaction uses one connection, and its open count is
            // raised.
            for (int i = 0; i < connectionData.Connections.Length; i++)
            {
                if (connectionData.Connections[i] == null)
                {
                    break;
                }
                if (connectionData.Connections[i].TransactionID == transactionID)
                {
                    connectionData.Connections[i].ThreadOpenCount++;
                    return connectionData.Connections[i];
                }
            }
            for (int i = 0; i < connectionData.Connections.Length; i++)
            {
                if (connectionData.Connections[i] == null)
                {
                    break;
                }
                // Otherwise a connection the current thread already holds is reused only when it
                // is bound to the requested transaction.
                if (connectionData.Connections[i].ThreadID == Thread.CurrentThread.ManagedThreadId
                    && connectionData.Connections[i].TransactionID == transactionID)
                {
                    connectionData.Connections[i].ThreadOpenCount++;
                    return connectionData.Connections[i];
                }
            }
            // As in the other overload, a new or idle slot is claimed under the lock, but it is
            // also bound to the transaction ID.
            lock (_physicalConfigFilePaths)
            {
                for (int i = 0; i < connectionData.Connections.Length; i++)
                {
                    if (connectionData.Connections[i] == null)
                    {
                        connectionData.Connections[i] = new Connection(connectionData.Type, connectionData.String);
                        // Binding the transaction ID keeps RecycleConnection and the
                        // thread-recycling methods from closing or freeing this connection.
                        connectionData.Connections[i].TransactionID = transactionID;
                        connectionData.Connections[i].ThreadID = Thread.CurrentThread.ManagedThreadId;
                        connectionData.Connections[i].ThreadOpenCount++;
                        return connectionData.Connections[i];
                    }
                    else if (!connectionData.Connections[i].IsBusy)
                    {
                        connectionData.Connections[i].IsBusy = true;
                        connectionData.Connections[i].TransactionID = transactionID;
                        connectionData.Connections[i].ThreadID = Thread.CurrentThread.ManagedThreadId;
                        connectionData.Connections[i].ThreadOpenCount++;
                        return connectionData.Connections[i];
                    }
                }
            }
            // No free slot is left, so the request fails at once.
            throw new Exception("数据库连接池已满");
        }
        #endregion

        #region 回收连接
        /// <summary>
        /// 回收数据库连接资源
        /// </summary>
        /// <param name="connection">数据库连接</param>
        public static void RecycleConnection(Connection connection)
        {
            // A null argument is ignored, so callers may recycle in a finally block even when
            // GetConnection threw.
            if (connection == null)
            {
                return;
            }
            // Each recycle undoes one GetConnection. For example, two nested gets leave the count
            // at 2, the first recycle leaves 1 and changes nothing else, and the second reaches 0
            // and frees the connection.
            if (connection.ThreadOpenCount > 0)
            {
                connection.ThreadOpenCount--;
            }
            // At zero the thread binding is dropped, so a later GetConnection from any thread can
            // pick the connection.
            if (connection.ThreadOpenCount <= 0)
            {
                connection.ThreadID = 0;
                connection.ThreadOpenCount = 0;
                // A connection bound to a transaction is neither closed nor freed here; it stays
                // busy and keeps its TransactionID.
                if (connection.TransactionID == 0)
                {
                    connection.Close();
                    connection.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// 回收循环线程数据库连接资源
        /// </summary>
        /// <param name="threadID">线程ID</param>
        public static void RecycleThreadConnections(int threadID)
        {
            // Unlike RecycleConnection, this ignores the open counts: every non-transaction
            // connection bound to the given thread is closed and freed in one pass. It does this
            // without taking the lock.
            if (_connectionDatas.Count > 0)
            {
                for (int i = 0; i < _connectionDatas.Count; i++)
                {
                    ConnectionData connectionData = _connectionDatas.Values[i];
                    if (connectionData.Connections != null)
                    {
                        for (int n = connectionData.Connections.Length, j = 0; j < n; j++)
                        {
                            if (connectionData.Connections[j] == null)
                            {
                                break;
                            }
                            // Connections bound to a transaction are skipped even when the thread
                            // matches, so a transaction keeps its connection.
                            if (connectionData.Connections[j].ThreadID == threadID
                                && connectionData.Connections[j].TransactionID == 0)
                            {
                                connectionData.Connections[j].Close();
                                connectionData.Connections[j].ThreadID = 0;
                                connectionData.Connections[j].ThreadOpenCount = 0;
                                connectionData.Connections[j].IsBusy = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 回收当前线程数据库连接资源
        /// </summary>
        public static void RecycleCurentThreadConnections()
        {
            if (_connectionDatas.Count > 0)
            {
                // Works like RecycleThreadConnections, using the calling thread's managed ID.
                int threadID = Thread.CurrentThread.ManagedThreadId;
                for (int i = 0; i < _connectionDatas.Count; i++)
                {
                    ConnectionData connectionData = _connectionDatas.Values[i];
                    if (connectionData.Connections != null)
                    {
                        for (int n = connectionData.Connections.Length, j = 0; j < n; j++)
                        {
                            if (connectionData.Connections[j] == null)
                            {
                                break;
                            }
                            if (connectionData.Connections[j].ThreadID == threadID
                                && connectionData.Connections[j].TransactionID == 0)
                            {
                                connectionData.Connections[j].Close();
                                connectionData.Connections[j].ThreadID = 0;
                                connectionData.Connections[j].ThreadOpenCount = 0;
                                connectionData.Connections[j].IsBusy = false;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 关闭连接
        /// <summary>
        /// 关闭数据库连接资源
        /// </summary>
        /// <param name="name">连接名称</param>
        public static void CloseConnections(string name)
        {
            // An unknown name does nothing rather than throwing. ThreadID, the open counts and
            // IsBusy are left as they are, so a busy connection stays claimed after being closed.
            name = name.ToLower();
            lock (_physicalConfigFilePaths)
            {
                if (_connectionDatas.ContainsKey(name))
                {
                    ConnectionData connectionData = _connectionDatas[name];
                    // Every connection of the given name is closed, and the slots stay in the
                    // pool for reuse.
                    for (int n = connectionData.Connections.Length, j = 0; j < n; j++)
                    {
                        if (connectionData.Connections[j] == null)
                        {
                            break;
                        }
                        connectionData.Connections[j].Close();
                    }
                }
            }
        }
        #endregion
    }
}
