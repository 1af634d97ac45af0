/*
 * Wraps a single database connection for MySQL, Oracle, SQL Server or OLE DB behind one API that
 * takes raw SQL strings. Access and Excel both use the OLE DB path. The ConnectionType fixed at
 * construction decides, in every public method, which of four parallel sets of provider objects is
 * used. Connections, commands, data adapters and transactions are created lazily by the private
 * Get* helpers, cached in fields and reused, so the connection stays open between calls until
 * Close or Dispose. Most query helpers go through ExecuteNonQuery, ExecuteScalar or
 * ExecuteDataTable, which attach the active transaction, while the schema helpers read provider
 * catalogs and map type names onto ColumnType.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.OracleClient;
using MySql.Data.MySqlClient;

namespace LordaTor.DBUtility
{
    /// <summary>
    /// 数据库连接
    /// </summary>
    public class Connection : IDisposable
    {
        /// <summary>
        /// 数据库类型
        /// </summary>
        public readonly ConnectionType Type;
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public readonly string ConnectionString;
        /// <summary>
        /// 是否打开状态
        /// </summary>
        internal bool IsBusy = true;
        /// <summary>
        /// 事务编码
        /// </summary>
        internal int TransactionID;
        /// <summary>
        /// 线程编码
        /// </summary>
        internal int ThreadID;
        /// <summary>
        /// 线程打开计数（可重复Open和Close）
        /// </summary>
        internal int ThreadOpenCount;

        /// <summary>
        /// Only the connection field for the family chosen by Type is ever assigned, because every
        /// method that fills these fields branches on Type first. Excel fills the OleDb field, and
        /// at most one of the four is non-null at any time.
        /// </summary>
        private MySqlConnection _mySqlConnection;
        private OracleConnection _oracleConnection;
        private SqlConnection _sqlServerConnection;
        private OleDbConnection _accessConnection;

        /// <summary>
        /// One cached command per provider, reused by every query. Before each use the caller
        /// overwrites its Connection, Transaction and CommandText, so no state from an earlier
        /// statement decides how the next one runs, apart from the properties this class never
        /// sets.
        /// </summary>
        private MySqlCommand _mySqlCommand;
        private OracleCommand _oracleCommand;
        private SqlCommand _sqlServerCommand;
        private OleDbCommand _accessCommand;

        /// <summary>
        /// Adapters hold no connection of their own; they borrow the cached command as
        /// SelectCommand for each Fill. Like the other groups, only the one matching Type is ever
        /// created.
        /// </summary>
        private MySqlDataAdapter _mySqlDataAdapter;
        private OracleDataAdapter _oracleDataAdapter;
        private SqlDataAdapter _sqlServerDataAdapter;
        private OleDbDataAdapter _accessDataAdapter;

        /// <summary>
        /// Non-null only between BeginTransaction and the next CommitTransaction,
        /// RollbackTransaction or Close. The Execute methods copy this field onto the command each
        /// time, so a null value means the statement runs outside any transaction.
        /// </summary>
        private MySqlTransaction _mySqlTransaction;
        private OracleTransaction _oracleTransaction;
        private SqlTransaction _sqlServerTransaction;
        private OleDbTransaction _accessTransaction;

        /// <summary>
        /// 解析数据库类型
        /// </summary>
        public static ConnectionType ParseConnectionType(string type)
        {
            // ToLower makes the match case-insensitive, so "SqlServer", "SQLSERVER" and
            // "sqlserver" all resolve to SqlServer. A null type throws NullReferenceException
            // here, before any comparison.
            string type2 = type.ToLower();
            if (type2 == "mysql")
            {
                return ConnectionType.MySql;
            }
            else if (type2 == "oracle")
            {
                return ConnectionType.Oracle;
            }
            else if (type2 == "sqlserver")
            {
                return ConnectionType.SqlServer;
            }
            else if (type2 == "access")
            {
                return ConnectionType.Access;
            }
            else if (type2 == "excel")
            {
                // Excel gets its own enum value, but every later branch in this class tests only
                // MySql, Oracle and SqlServer, so an Excel connection follows the OLE DB branches.
                return ConnectionType.Excel;
            }
            // Reached only when none of the five names matched. The message carries the caller's
            // original spelling, not the lowercased copy.
            throw new System.Exception("不支持类型名称为 " + type + " 的数据库");
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public Connection(string type, string connectionString)
        {
            // Nothing is opened here; the provider connection is created on the first Open,
            // BeginTransaction or query. An unrecognised name throws from ParseConnectionType, so
            // no instance is built with an unparsed type string.
            this.Type = ParseConnectionType(type);
            this.ConnectionString = connectionString;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public Connection(ConnectionType type, string connectionString)
        {
            // The enum value is taken as given without checks. Any value other than MySql, Oracle
            // or SqlServer, including Excel, later follows the OLE DB branches.
            this.Type = type;
            this.ConnectionString = connectionString;
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        ~Connection()
        {
            // Runs only when Dispose() was never called, because Dispose suppresses finalization.
            // It walks the same four groups of cached objects as an explicit Dispose.
            Dispose(false);
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Each group uses an else-if chain. That is enough because only the family chosen by
            // Type is ever created, so at most one field per group is non-null. Every disposed
            // field is set to null, so a second Dispose call finds nothing left and does nothing.
            if (_mySqlConnection != null)
            {
                _mySqlConnection.Dispose();
                _mySqlConnection = null;
            }
            else if (_oracleConnection != null)
            {
                _oracleConnection.Dispose();
                _oracleConnection = null;
            }
            else if (_sqlServerConnection != null)
            {
                _sqlServerConnection.Dispose();
                _sqlServerConnection = null;
            }
            else if (_accessConnection != null)
            {
                _accessConnection.Dispose();
                _accessConnection = null;
            }

            // Commands are disposed after their connection. No command is used again, because
            // every command field is nulled and a later Get*Command call would build a new one.
            if (_mySqlCommand != null)
            {
                _mySqlCommand.Dispose();
                _mySqlCommand = null;
            }
            else if (_oracleCommand != null)
            {
                _oracleCommand.Dispose();
                _oracleCommand = null;
            }
            else if (_sqlServerCommand != null)
            {
                _sqlServerCommand.Dispose();
                _sqlServerCommand = null;
            }
            else if (_accessCommand != null)
            {
                _accessCommand.Dispose();
                _accessCommand = null;
            }

            // Adapters hold references to the cached command through SelectCommand. Disposing them
            // here, after the command field has already been cleared, leaves no cached ADO.NET
            // object behind.
            if (_mySqlDataAdapter != null)
            {
                _mySqlDataAdapter.Dispose();
                _mySqlDataAdapter = null;
            }
            else if (_oracleDataAdapter != null)
            {
                _oracleDataAdapter.Dispose();
                _oracleDataAdapter = null;
            }
            else if (_sqlServerDataAdapter != null)
            {
                _sqlServerDataAdapter.Dispose();
                _sqlServerDataAdapter = null;
            }
            else if (_accessDataAdapter != null)
            {
                _accessDataAdapter.Dispose();
                _accessDataAdapter = null;
            }

            // A transaction that was begun but neither committed nor rolled back is disposed here
            // without a Commit call from this class.
            if (_mySqlTransaction != null)
            {
                _mySqlTransaction.Dispose();
                _mySqlTransaction = null;
            }
            else if (_oracleTransaction != null)
            {
                _oracleTransaction.Dispose();
                _oracleTransaction = null;
            }
            else if (_sqlServerTransaction != null)
            {
                _sqlServerTransaction.Dispose();
                _sqlServerTransaction = null;
            }
            else if (_accessTransaction != null)
            {
                _accessTransaction.Dispose();
                _accessTransaction = null;
            }
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases every cached object, and SuppressFinalize then stops the
            // finalizer from running a second pass over already-nulled fields.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the cached OLE DB connection, opening it if needed. It is created and opened on
        /// first use, opened again when Closed, and closed then reopened when Broken. Any other
        /// state is returned unchanged. If Open throws on first use, the field is already assigned,
        /// so the next call takes the Closed branch and retries Open on the same object.
        /// </summary>
        private OleDbConnection GetAccessConnection()
        {
            if (_accessConnection == null)
            {
                // Parsing the string first: Mono's OleDbConnection constructor throws "OleDb is not
                // implemented." and the finalizer of that unreachable half-made object throws again,
                // which ends the process; the builder throws the same without a finalizer.
                new OleDbConnectionStringBuilder(this.ConnectionString);
                _accessConnection = new OleDbConnection();
                _accessConnection.ConnectionString = this.ConnectionString;
                _accessConnection.Open();
            }
            else if (_accessConnection.State == ConnectionState.Closed)
            {
                // Reached after Close() or after an Open that failed earlier. Open reuses the
                // connection string that was assigned on creation.
                _accessConnection.Open();
            }
            else if (_accessConnection.State == ConnectionState.Broken)
            {
                // A Broken connection must be closed before it can be opened again, hence Close
                // followed by Open on the same object.
                _accessConnection.Close();
                _accessConnection.Open();
            }
            return _accessConnection;
        }
        /// <summary>
        /// Same lifecycle as the OLE DB getter: lazy creation, reopen when Closed, close and reopen
        /// when Broken. Callers rely on receiving an open connection, because BeginTransaction and
        /// ExecuteNonQuery both need one.
        /// </summary>
        private SqlConnection GetSqlServerConnection()
        {
            if (_sqlServerConnection == null)
            {
                _sqlServerConnection = new SqlConnection();
                _sqlServerConnection.ConnectionString = this.ConnectionString;
                _sqlServerConnection.Open();
            }
            else if (_sqlServerConnection.State == ConnectionState.Closed)
            {
                _sqlServerConnection.Open();
            }
            else if (_sqlServerConnection.State == ConnectionState.Broken)
            {
                _sqlServerConnection.Close();
                _sqlServerConnection.Open();
            }
            return _sqlServerConnection;
        }
        /// <summary>
        /// Same lifecycle again, but the builder rewrites the string. As a result,
        /// _oracleConnection.ConnectionString holds the builder's output with Pooling turned off,
        /// not the text kept in this.ConnectionString, and every later reopen of this object uses
        /// that rewritten form.
        /// </summary>
        private OracleConnection GetOracleConnection()
        {
            if (_oracleConnection == null)
            {
                // Without the provider's pooling: once Mono's pool manager holds a pool (even from
                // a failed Open), its finalizer throws when the application unloads, which ends the
                // process.
                OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(this.ConnectionString);
                builder.Pooling = false;
                _oracleConnection = new OracleConnection();
                _oracleConnection.ConnectionString = builder.ConnectionString;
                _oracleConnection.Open();
            }
            else if (_oracleConnection.State == ConnectionState.Closed)
            {
                _oracleConnection.Open();
            }
            else if (_oracleConnection.State == ConnectionState.Broken)
            {
                _oracleConnection.Close();
                _oracleConnection.Open();
            }
            return _oracleConnection;
        }
        /// <summary>
        /// Unlike the other getters, a Broken MySQL connection is disposed and replaced by a new
        /// object, not closed and reopened. Close follows the same replace-instead-of-close
        /// pattern, leaving a fresh, unopened connection that the Closed branch here opens on the
        /// next call.
        /// </summary>
        private MySqlConnection GetMySqlConnection()
        {
            if (_mySqlConnection == null)
            {
                _mySqlConnection = new MySqlConnection();
                _mySqlConnection.ConnectionString = this.ConnectionString;
                _mySqlConnection.Open();
            }
            else if (_mySqlConnection.State == ConnectionState.Closed)
            {
                _mySqlConnection.Open();
            }
            else if (_mySqlConnection.State == ConnectionState.Broken)
            {
                // The replacement object inherits nothing from the broken one. The cached command
                // still points at the old object until the next GetMySqlCommand call reassigns its
                // Connection.
                _mySqlConnection.Dispose();
                _mySqlConnection = new MySqlConnection();
                _mySqlConnection.ConnectionString = this.ConnectionString;
                _mySqlConnection.Open();
            }
            return _mySqlConnection;
        }
        /// <summary>
        /// The command is created once, but its Connection is reassigned on every call. That
        /// reassignment runs the connection getter, so any caller that obtains a command through
        /// here also gets the connection opened or reopened first. The three other command getters
        /// follow the same pattern.
        /// </summary>
        private OleDbCommand GetAccessCommand()
        {
            if (_accessCommand == null)
            {
                _accessCommand = new OleDbCommand();
            }
            _accessCommand.Connection = GetAccessConnection();
            return _accessCommand;
        }
        private SqlCommand GetSqlServerCommand()
        {
            if (_sqlServerCommand == null)
            {
                _sqlServerCommand = new SqlCommand();
            }
            _sqlServerCommand.Connection = GetSqlServerConnection();
            return _sqlServerCommand;
        }
        private OracleCommand GetOracleCommand()
        {
            if (_oracleCommand == null)
            {
                _oracleCommand = new OracleCommand();
            }
            _oracleCommand.Connection = GetOracleConnection();
            return _oracleCommand;
        }
        private MySqlCommand GetMySqlCommand()
        {
            if (_mySqlCommand == null)
            {
                _mySqlCommand = new MySqlCommand();
            }
            // Reassigning matters most for MySQL: after Close, or after a Broken state, the
            // connection field holds a new object, and the cached command must be pointed at it
            // before it can run.
            _mySqlCommand.Connection = GetMySqlConnection();
            return _mySqlCommand;
        }
        /// <summary>
        /// Adapters are created once and never given a connection directly; callers set
        /// SelectCommand before each Fill. MissingSchemaAction is reset to Add on every call, so
        /// the AddWithKey that ShowPrimaryKey sets does not carry over into a later
        /// ExecuteDataTable or ExecuteDataSet.
        /// </summary>
        private OleDbDataAdapter GetAccessDataAdapter()
        {
            if (_accessDataAdapter == null)
            {
                _accessDataAdapter = new OleDbDataAdapter();
            }
            // With Add, Fill creates any missing columns in the empty target DataTable or DataSet
            // from the result's schema, without loading key information.
            _accessDataAdapter.MissingSchemaAction = MissingSchemaAction.Add;
            return _accessDataAdapter;
        }
        private SqlDataAdapter GetSqlServerDataAdapter()
        {
            if (_sqlServerDataAdapter == null)
            {
                _sqlServerDataAdapter = new SqlDataAdapter();
            }
            _sqlServerDataAdapter.MissingSchemaAction = MissingSchemaAction.Add;
            return _sqlServerDataAdapter;
        }
        private OracleDataAdapter GetOracleDataAdapter()
        {
            if (_oracleDataAdapter == null)
            {
                _oracleDataAdapter = new OracleDataAdapter();
            }
            _oracleDataAdapter.MissingSchemaAction = MissingSchemaAction.Add;
            return _oracleDataAdapter;
        }
        private MySqlDataAdapter GetMySqlDataAdapter()
        {
            if (_mySqlDataAdapter == null)
            {
                _mySqlDataAdapter = new MySqlDataAdapter();
            }
            _mySqlDataAdapter.MissingSchemaAction = MissingSchemaAction.Add;
            return _mySqlDataAdapter;
        }

        /// <summary>
        /// 打开连接
        /// </summary>
        public void Open()
        {
            // Opening only asks the matching getter for its connection and discards the result.
            // Calling Open on an already open connection changes nothing, and a Broken one is
            // restored. Access and Excel both go to the else branch.
            if (this.Type == ConnectionType.MySql)
            {
                GetMySqlConnection();
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                GetOracleConnection();
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                GetSqlServerConnection();
            }
            else
            {
                GetAccessConnection();
            }
        }
        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            // The connection to close is found by null checks, not by Type. Calling Close before
            // anything was opened only clears the transaction fields below.
            if (_mySqlConnection != null)
            {
                if (_mySqlConnection.State != ConnectionState.Closed)
                {
                    // The MySQL connection is disposed and replaced by a new, unopened object with
                    // the same string instead of being closed. The next getter call sees State
                    // Closed and opens it.
                    _mySqlConnection.Dispose();
                    _mySqlConnection = new MySqlConnection();
                    _mySqlConnection.ConnectionString = this.ConnectionString;
                }
            }
            else if (_oracleConnection != null)
            {
                // Oracle, SQL Server and OLE DB connections are closed but kept, so the getter's
                // Closed branch reopens the same object later.
                if (_oracleConnection.State != ConnectionState.Closed)
                {
                    _oracleConnection.Close();
                }
            }
            else if (_sqlServerConnection != null)
            {
                if (_sqlServerConnection.State != ConnectionState.Closed)
                {
                    _sqlServerConnection.Close();
                }
            }
            else if (_accessConnection != null)
            {
                if (_accessConnection.State != ConnectionState.Closed)
                {
                    _accessConnection.Close();
                }
            }
            // A transaction ends with its connection, so a later BeginTransaction starts a new one.
            _mySqlTransaction = null;
            _oracleTransaction = null;
            _sqlServerTransaction = null;
            _accessTransaction = null;
        }
        /// <summary>
        /// 开始事务
        /// </summary>
        public void BeginTransaction()
        {
            // Idempotent per connection: a second call while a transaction is held returns without
            // starting a nested one, so the work of both callers shares a single transaction. The
            // getter opens the connection first when needed, because providers begin transactions
            // only on open connections.
            if (this.Type == ConnectionType.MySql)
            {
                if (_mySqlTransaction == null)
                {
                    // The transaction is stored here and picked up by every later Execute call,
                    // which assigns it to the shared command.
                    _mySqlTransaction = GetMySqlConnection().BeginTransaction();
                }
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                if (_oracleTransaction == null)
                {
                    _oracleTransaction = GetOracleConnection().BeginTransaction();
                }
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                if (_sqlServerTransaction == null)
                {
                    _sqlServerTransaction = GetSqlServerConnection().BeginTransaction();
                }
            }
            else
            {
                if (_accessTransaction == null)
                {
                    _accessTransaction = GetAccessConnection().BeginTransaction();
                }
            }
        }
        /// <summary>
        /// 提交事务
        /// </summary>
        public void CommitTransaction()
        {
            // Commits only when a transaction is held; without BeginTransaction the call does
            // nothing but reset TransactionID. The finally block disposes and clears the
            // transaction even when Commit throws, so the next BeginTransaction starts a fresh
            // one. The exception still reaches the caller.
            if (this.Type == ConnectionType.MySql)
            {
                if (_mySqlTransaction != null)
                {
                    try
                    {
                        _mySqlTransaction.Commit();
                    }
                    finally
                    {
                        _mySqlTransaction.Dispose();
                        _mySqlTransaction = null;
                    }
                }
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                if (_oracleTransaction != null)
                {
                    try
                    {
                        _oracleTransaction.Commit();
                    }
                    finally
                    {
                        _oracleTransaction.Dispose();
                        _oracleTransaction = null;
                    }
                }
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                if (_sqlServerTransaction != null)
                {
                    try
                    {
                        _sqlServerTransaction.Commit();
                    }
                    finally
                    {
                        _sqlServerTransaction.Dispose();
                        _sqlServerTransaction = null;
                    }
                }
            }
            else
            {
                if (_accessTransaction != null)
                {
                    try
                    {
                        _accessTransaction.Commit();
                    }
                    finally
                    {
                        _accessTransaction.Dispose();
                        _accessTransaction = null;
                    }
                }
            }
            // Reached only when no Commit threw, and runs whether or not a transaction was held.
            TransactionID = 0;
        }
        /// <summary>
        /// 回滚事务
        /// </summary>
        public void RollbackTransaction()
        {
            // Rolls back, disposes and forgets the held transaction. Without one, the call only
            // resets TransactionID. After it returns, later statements run outside any transaction
            // until BeginTransaction is called again.
            if (this.Type == ConnectionType.MySql)
            {
                if (_mySqlTransaction != null)
                {
                    _mySqlTransaction.Rollback();
                    _mySqlTransaction.Dispose();
                    _mySqlTransaction = null;
                }
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                if (_oracleTransaction != null)
                {
                    _oracleTransaction.Rollback();
                    _oracleTransaction.Dispose();
                    _oracleTransaction = null;
                }
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                if (_sqlServerTransaction != null)
                {
                    _sqlServerTransaction.Rollback();
                    _sqlServerTransaction.Dispose();
                    _sqlServerTransaction = null;
                }
            }
            else
            {
                if (_accessTransaction != null)
                {
                    _accessTransaction.Rollback();
                    _accessTransaction.Dispose();
                    _accessTransaction = null;
                }
            }
            TransactionID = 0;
        }

        /// <summary>
        /// 执行SQL语句返回受影响行数
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            // Every call reuses the single cached command. The getter reattaches an open
            // connection, then the transaction field, possibly null, is assigned, so the statement
            // joins a transaction exactly when one was begun. The sql runs as given, with no
            // parameters, and the provider's affected-row count is returned.
            if (this.Type == ConnectionType.MySql)
            {
                MySqlCommand mySqlCommand = GetMySqlCommand();
                mySqlCommand.Transaction = _mySqlTransaction;
                mySqlCommand.CommandText = sql;
                return mySqlCommand.ExecuteNonQuery();
            }
            if (this.Type == ConnectionType.Oracle)
            {
                OracleCommand oracleCommand = GetOracleCommand();
                oracleCommand.Transaction = _oracleTransaction;
                oracleCommand.CommandText = sql;
                return oracleCommand.ExecuteNonQuery();
            }
            if (this.Type == ConnectionType.SqlServer)
            {
                SqlCommand sqlServerCommand = GetSqlServerCommand();
                sqlServerCommand.Transaction = _sqlServerTransaction;
                sqlServerCommand.CommandText = sql;
                return sqlServerCommand.ExecuteNonQuery();
            }
            else
            {
                // Access and Excel both land here.
                OleDbCommand accessCommand = GetAccessCommand();
                accessCommand.Transaction = _accessTransaction;
                accessCommand.CommandText = sql;
                return accessCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 执行SQL语句返回第一行第一列数据
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            // Same command setup as ExecuteNonQuery. ADO.NET returns null when the query yields no
            // rows and DBNull.Value when the first cell is SQL NULL; the typed Select helpers
            // below tell those two cases apart.
            if (this.Type == ConnectionType.MySql)
            {
                MySqlCommand mySqlCommand = GetMySqlCommand();
                mySqlCommand.Transaction = _mySqlTransaction;
                mySqlCommand.CommandText = sql;
                return mySqlCommand.ExecuteScalar();
            }
            if (this.Type == ConnectionType.Oracle)
            {
                OracleCommand oracleCommand = GetOracleCommand();
                oracleCommand.Transaction = _oracleTransaction;
                oracleCommand.CommandText = sql;
                return oracleCommand.ExecuteScalar();
            }
            if (this.Type == ConnectionType.SqlServer)
            {
                SqlCommand sqlServerCommand = GetSqlServerCommand();
                sqlServerCommand.Transaction = _sqlServerTransaction;
                sqlServerCommand.CommandText = sql;
                return sqlServerCommand.ExecuteScalar();
            }
            else
            {
                OleDbCommand accessCommand = GetAccessCommand();
                accessCommand.Transaction = _accessTransaction;
                accessCommand.CommandText = sql;
                return accessCommand.ExecuteScalar();
            }
        }
        /// <summary>
        /// 执行SQL语句返回DataTable
        /// </summary>
        public DataTable ExecuteDataTable(string sql)
        {
            // Uses both the cached command and the cached adapter. The command receives the text
            // and transaction, the adapter takes that command as SelectCommand, and Fill loads the
            // rows into a new table named "datatable". Because the connection is already open,
            // Fill leaves it open afterwards. The table is new on each call and belongs to the
            // caller.
            if (this.Type == ConnectionType.MySql)
            {
                MySqlCommand mySqlCommand = GetMySqlCommand();
                mySqlCommand.Transaction = _mySqlTransaction;
                mySqlCommand.CommandText = sql;
                MySqlDataAdapter mySqlDataAdapter = GetMySqlDataAdapter();
                mySqlDataAdapter.SelectCommand = mySqlCommand;
                DataTable mySqlDataTable = new DataTable("datatable");
                mySqlDataAdapter.Fill(mySqlDataTable);
                return mySqlDataTable;
            }
            if (this.Type == ConnectionType.Oracle)
            {
                OracleCommand oracleCommand = GetOracleCommand();
                oracleCommand.Transaction = _oracleTransaction;
                oracleCommand.CommandText = sql;
                OracleDataAdapter oracleDataAdapter = GetOracleDataAdapter();
                oracleDataAdapter.SelectCommand = oracleCommand;
                DataTable oracleDataTable = new DataTable("datatable");
                oracleDataAdapter.Fill(oracleDataTable);
                return oracleDataTable;
            }
            if (this.Type == ConnectionType.SqlServer)
            {
                SqlCommand sqlServerCommand = GetSqlServerCommand();
                sqlServerCommand.Transaction = _sqlServerTransaction;
                sqlServerCommand.CommandText = sql;
                SqlDataAdapter sqlServerDataAdapter = GetSqlServerDataAdapter();
                sqlServerDataAdapter.SelectCommand = sqlServerCommand;
                DataTable sqlServerDataTable = new DataTable("datatable");
                sqlServerDataAdapter.Fill(sqlServerDataTable);
                return sqlServerDataTable;
            }
            else
            {
                // Access and Excel share this branch; the getters return the same cached OLE DB
                // command and adapter as every other OLE DB query.
                OleDbCommand accessCommand = GetAccessCommand();
                accessCommand.Transaction = _accessTransaction;
                accessCommand.CommandText = sql;
                OleDbDataAdapter accessDataAdapter = GetAccessDataAdapter();
                accessDataAdapter.SelectCommand = accessCommand;
                DataTable accessDataTable = new DataTable("datatable");
                accessDataAdapter.Fill(accessDataTable);
                return accessDataTable;
            }
        }
        /// <summary>
        /// 执行SQL语句返回DataSet
        /// </summary>
        public DataSet ExecuteDataSet(string sql)
        {
            // Like ExecuteDataTable, except that Fill adds one table per result set to a new
            // DataSet named "dataset". A batch whose statements return several result sets
            // therefore gets one table for each.
            if (this.Type == ConnectionType.MySql)
            {
                MySqlCommand mySqlCommand = GetMySqlCommand();
                mySqlCommand.Transaction = _mySqlTransaction;
                mySqlCommand.CommandText = sql;
                MySqlDataAdapter mySqlDataAdapter = GetMySqlDataAdapter();
                mySqlDataAdapter.SelectCommand = mySqlCommand;
                DataSet mySqlDataSet = new DataSet("dataset");
                mySqlDataAdapter.Fill(mySqlDataSet);
                return mySqlDataSet;
            }
            if (this.Type == ConnectionType.Oracle)
            {
                OracleCommand oracleCommand = GetOracleCommand();
                oracleCommand.Transaction = _oracleTransaction;
                oracleCommand.CommandText = sql;
                OracleDataAdapter oracleDataAdapter = GetOracleDataAdapter();
                oracleDataAdapter.SelectCommand = oracleCommand;
                DataSet oracleDataSet = new DataSet("dataset");
                oracleDataAdapter.Fill(oracleDataSet);
                return oracleDataSet;
            }
            if (this.Type == ConnectionType.SqlServer)
            {
                SqlCommand sqlServerCommand = GetSqlServerCommand();
                sqlServerCommand.Transaction = _sqlServerTransaction;
                sqlServerCommand.CommandText = sql;
                SqlDataAdapter sqlServerDataAdapter = GetSqlServerDataAdapter();
                sqlServerDataAdapter.SelectCommand = sqlServerCommand;
                DataSet sqlServerDataSet = new DataSet("dataset");
                sqlServerDataAdapter.Fill(sqlServerDataSet);
                return sqlServerDataSet;
            }
            else
            {
                OleDbCommand accessCommand = GetAccessCommand();
                accessCommand.Transaction = _accessTransaction;
                accessCommand.CommandText = sql;
                OleDbDataAdapter accessDataAdapter = GetAccessDataAdapter();
                accessDataAdapter.SelectCommand = accessCommand;
                DataSet accessDataSet = new DataSet("dataset");
                accessDataAdapter.Fill(accessDataSet);
                return accessDataSet;
            }
        }

        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTable(string sql)
        {
            // This method and the six below pass sql unchanged to ExecuteNonQuery and drop its row
            // count. They run inside the current transaction if one is open, and nothing checks
            // that the statement does what the method name says.
            ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 删除表
        /// </summary>
        public void DropTable(string sql)
        {
            ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 添加字段
        /// </summary>
        public void AddColumn(string sql)
        {
            ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 更改字段
        /// </summary>
        public void AlterColumn(string sql)
        {
            ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 删除字段
        /// </summary>
        public void DropColumn(string sql)
        {
            ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 创建索引
        /// </summary>
        public void CreateIndex(string sql)
        {
            ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 删除索引
        /// </summary>
        public void DropIndex(string sql)
        {
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 查询所有表和视图名称
        /// </summary>
        public string[] ShowTablesAndViews()
        {
            // Stays null when the catalog query returns no rows, because SelectTop turns an empty
            // result into null. ShowColumn, ShowColumns and ShowPrimaryKey check for null before
            // scanning.
            string[] tablesAndViews = null;
            if (this.Type == ConnectionType.MySql)
            {
                // SHOW TABLES lists base tables and views together. Its single column is read by
                // index because the column's name includes the database name.
                DataTable tempTable = SelectTop("show tables");
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    tablesAndViews = new string[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        tablesAndViews[i] = tempTable.Rows[i][0].ToString();
                    }
                }
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                // UNION ALL of the current user's tables and views, so objects owned by other
                // schemas are not listed.
                DataTable tempTable = SelectTop("select table_name from user_tables union all select view_name from user_views");
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    tablesAndViews = new string[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        tablesAndViews[i] = tempTable.Rows[i][0].ToString();
                    }
                }
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                // INFORMATION_SCHEMA.TABLES covers both base tables and views of the current
                // database, across schemas. Only the bare name is kept, so the same table name in
                // two schemas gives two equal entries.
                DataTable tempTable = SelectTop("SELECT Table_Name FROM INFORMATION_SCHEMA.TABLES");
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    tablesAndViews = new string[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        tablesAndViews[i] = tempTable.Rows[i][0].ToString();
                    }
                }
            }
            else
            {
                OleDbConnection accessConnection = GetAccessConnection();
                // An array of four nulls leaves all four Tables restrictions (catalog, schema,
                // table name, table type) open, so every entry the provider reports is returned.
                DataTable tempTable = accessConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[4]);
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    tablesAndViews = new string[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        // The OLE DB schema table has several columns, so the name is read by the
                        // column name TABLE_NAME rather than by position.
                        tablesAndViews[i] = tempTable.Rows[i]["TABLE_NAME"].ToString();
                    }
                }
            }
            return tablesAndViews;
        }
        /// <summary>
        /// 查询字段详细信息
        /// </summary>
        /// <param name="tableName">表或视图名称</param>
        /// <param name="columnName">字段名称</param>
        public Column ShowColumn(string tableName, string columnName)
        {
            // Lowercased once so every branch compares column names case-insensitively; "UserName"
            // matches a stored "username", for example. A null columnName throws here. The lowered
            // value is also the one shown in the not-found message.
            columnName = columnName.ToLower();
            Column column = null;
            if (this.Type == ConnectionType.MySql)
            {
                // SHOW COLUMNS returns one row per column with Field and Type values. The rows are
                // scanned until the first case-insensitive name match, and the loop stops there.
                DataTable tempTable = SelectTop("show columns from " + SqlString.FormatKeyName(this.Type, tableName));
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        if (tempTable.Rows[i]["field"].ToString().ToLower() == columnName)
                        {
                            column = new Column();
                            column.Name = tempTable.Rows[i]["field"].ToString();
                            // The type is mapped by an ordered chain of keyword tests, each asking
                            // Text.Contains about the lowered type, and the first true result
                            // wins. Where that is a substring match, "varchar(50)" hits "char" and
                            // becomes CString, "int(11)" reaches "int" and becomes CInt, and
                            // "datetime" reaches "date" and becomes CDateTime. A type matching no
                            // keyword becomes CObject.
                            string columnType = tempTable.Rows[i]["type"].ToString().ToLower();
                            if (Text.Contains(columnType, "char"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "text"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "blob"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "short"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "int"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "real"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "single"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "float"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "double"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "numeric"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "decimal"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "money"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "currency"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "date"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "time"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "bool"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else if (Text.Contains(columnType, "bit"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else
                            {
                                column.Type = ColumnType.CObject;
                            }
                            break;
                        }
                    }
                }
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                // The table name is embedded as a literal with single quotes doubled, so O'Brien
                // becomes 'O''Brien', and null becomes an empty string. The match on table_name is
                // exact and limited to the current user's columns, so the name must use the case
                // the data dictionary stores. Only the column-name comparison below ignores case.
                DataTable tempTable = SelectTop("select COLUMN_NAME,DATA_TYPE,DATA_PRECISION,DATA_SCALE,NULLABLE from user_tab_columns where table_name ='" + (tableName ?? "").Replace("'", "''") + "'");
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        if (tempTable.Rows[i]["COLUMN_NAME"].ToString().ToLower() == columnName)
                        {
                            column = new Column();
                            column.Name = tempTable.Rows[i]["COLUMN_NAME"].ToString();
                            // Oracle DATA_TYPE values are bare type names. With the same keyword
                            // matching, "varchar2" hits "char"; "long raw" hits "long" before
                            // "raw" is tested, giving CString; "timestamp(6)" passes every earlier
                            // test and reaches "time", giving CDateTime.
                            string columnType = tempTable.Rows[i]["DATA_TYPE"].ToString().ToLower();
                            if (Text.Contains(columnType, "char"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "long"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "clob"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "raw"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "short"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "int"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "real"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "single"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "float"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "double"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "numeric"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "decimal"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "money"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "currency"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "date"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "time"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "bool"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else if (Text.Contains(columnType, "bit"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else
                            {
                                column.Type = ColumnType.CObject;
                            }
                            break;
                        }
                    }
                }
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                // GetSchema("Columns") takes restrictions in the order catalog, owner, table,
                // column. Only the table is restricted, so tables with the same name in different
                // schemas all contribute rows, and the first name match found is used.
                SqlConnection sqlServerConnection = GetSqlServerConnection();
                DataTable tempTable = sqlServerConnection.GetSchema("Columns", new string[] { null, null, tableName, null });
                // The schema table comes back even when it has no rows. A missing table therefore
                // just leaves column null, and the check after the branches decides which error to
                // throw.
                if (tempTable != null)
                {
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        if (tempTable.Rows[i]["COLUMN_NAME"].ToString().ToLower() == columnName)
                        {
                            column = new Column();
                            column.Name = tempTable.Rows[i]["COLUMN_NAME"].ToString();
                            // DATA_TYPE here is the SQL Server type name. Under the same matching,
                            // "nvarchar" hits "char", "bigint" reaches "int", and "datetime2"
                            // reaches "date".
                            string columnType = tempTable.Rows[i]["DATA_TYPE"].ToString().ToLower();
                            if (Text.Contains(columnType, "char"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "text"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "short"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "int"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "real"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "single"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "float"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "double"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "numeric"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "decimal"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "money"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "currency"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "date"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "time"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "bool"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else if (Text.Contains(columnType, "bit"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else
                            {
                                column.Type = ColumnType.CObject;
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                OleDbConnection accessConnection = GetAccessConnection();
                // OLE DB Columns restrictions follow the order catalog, schema, table, column;
                // only the table is given, and the column is matched in the loop.
                DataTable tempTable = accessConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[4] { null, null, tableName, null });
                if (tempTable != null)
                {
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        if (tempTable.Rows[i]["COLUMN_NAME"].ToString().ToLower() == columnName)
                        {
                            column = new Column();
                            column.Name = tempTable.Rows[i]["COLUMN_NAME"].ToString();
                            // The provider reports DATA_TYPE as a numeric OLE DB type code, so it
                            // is cast to OleDbType and the enum name is lowercased before the
                            // keyword tests. OleDbType.VarWChar gives "varwchar" and
                            // OleDbType.Integer gives "integer". A code that the enum does not
                            // define prints as its number and falls through to CObject.
                            string columnType = ((OleDbType)System.Convert.ToInt32(tempTable.Rows[i]["DATA_TYPE"])).ToString().ToLower();
                            if (Text.Contains(columnType, "char"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "text"))
                            {
                                column.Type = ColumnType.CString;
                            }
                            else if (Text.Contains(columnType, "short"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "int"))
                            {
                                column.Type = ColumnType.CInt;
                            }
                            else if (Text.Contains(columnType, "real"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "single"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "float"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "double"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "numeric"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "decimal"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "money"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "currency"))
                            {
                                column.Type = ColumnType.CDouble;
                            }
                            else if (Text.Contains(columnType, "date"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "time"))
                            {
                                column.Type = ColumnType.CDateTime;
                            }
                            else if (Text.Contains(columnType, "bool"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else if (Text.Contains(columnType, "bit"))
                            {
                                column.Type = ColumnType.CBool;
                            }
                            else
                            {
                                column.Type = ColumnType.CObject;
                            }
                            break;
                        }
                    }
                }
            }
            // Nothing matched in any branch, so the method works out which message to throw by
            // checking whether the table or view exists, comparing names case-insensitively
            // against ShowTablesAndViews. A missing table throws the first message and an existing
            // table the second, so this method never returns null.
            if (column == null)
            {
                string[] tablesAndViews = ShowTablesAndViews();
                bool tableOrView = false;
                if (tablesAndViews != null)
                {
                    string tableName2 = tableName.ToLower();
                    for (int i = 0; i < tablesAndViews.Length; i++)
                    {
                        if (tablesAndViews[i].ToLower() == tableName2)
                        {
                            tableOrView = true;
                            break;
                        }
                    }
                }
                if (!tableOrView)
                {
                    throw new System.Exception("数据库中不存在 " + tableName + " 表或视图");
                }
                throw new System.Exception("数据库的 " + tableName + " 表中不存在 " + columnName + " 字段");
            }
            return column;
        }
        /// <summary>
        /// 查询所有字段详细信息
        /// </summary>
        /// <param name="tableName">表或视图名称</param>
        public Column[] ShowColumns(string tableName)
        {
            // Uses the same per-provider queries and type mapping as ShowColumn, but turns every
            // row into a Column, in catalog order, instead of stopping at one name. The result
            // stays null when the MySQL or Oracle query returns no rows, because SelectTop gives
            // null for an empty result.
            Column[] columns = null;
            if (this.Type == ConnectionType.MySql)
            {
                DataTable tempTable = SelectTop("show columns from " + SqlString.FormatKeyName(this.Type, tableName));
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    columns = new Column[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        columns[i] = new Column();
                        columns[i].Name = tempTable.Rows[i]["field"].ToString();
                        string columnType = tempTable.Rows[i]["type"].ToString().ToLower();
                        if (Text.Contains(columnType, "char"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "text"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "blob"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "short"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "int"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "real"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "single"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "float"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "double"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "numeric"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "decimal"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "money"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "currency"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "date"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "time"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "bool"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else if (Text.Contains(columnType, "bit"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else
                        {
                            columns[i].Type = ColumnType.CObject;
                        }
                    }
                }
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                DataTable tempTable = SelectTop("select COLUMN_NAME,DATA_TYPE,DATA_PRECISION,DATA_SCALE,NULLABLE from user_tab_columns where table_name ='" + (tableName ?? "").Replace("'", "''") + "'");
                if (tempTable != null && tempTable.Rows.Count > 0)
                {
                    columns = new Column[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        columns[i] = new Column();
                        columns[i].Name = tempTable.Rows[i]["COLUMN_NAME"].ToString();
                        string columnType = tempTable.Rows[i]["DATA_TYPE"].ToString().ToLower();
                        if (Text.Contains(columnType, "char"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "long"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "clob"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "raw"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "short"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "int"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "real"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "single"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "float"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "double"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "numeric"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "decimal"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "money"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "currency"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "date"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "time"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "bool"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else if (Text.Contains(columnType, "bit"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else
                        {
                            columns[i].Type = ColumnType.CObject;
                        }
                    }
                }
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                SqlConnection sqlServerConnection = GetSqlServerConnection();
                DataTable tempTable = sqlServerConnection.GetSchema("Columns", new string[] { null, null, tableName, null });
                if (tempTable != null)
                {
                    // For SQL Server, as for Access below, the array is created even when the
                    // schema table has no rows. An unknown table therefore yields an empty array,
                    // and the existence check after the branches does not run.
                    columns = new Column[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        columns[i] = new Column();
                        columns[i].Name = tempTable.Rows[i]["COLUMN_NAME"].ToString();
                        string columnType = tempTable.Rows[i]["DATA_TYPE"].ToString().ToLower();
                        if (Text.Contains(columnType, "char"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "text"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "short"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "int"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "real"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "single"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "float"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "double"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "numeric"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "decimal"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "money"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "currency"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "date"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "time"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "bool"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else if (Text.Contains(columnType, "bit"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else
                        {
                            columns[i].Type = ColumnType.CObject;
                        }
                    }
                }
            }
            else
            {
                OleDbConnection accessConnection = GetAccessConnection();
                DataTable tempTable = accessConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[4] { null, null, tableName, null });
                if (tempTable != null)
                {
                    columns = new Column[tempTable.Rows.Count];
                    for (int i = 0; i < tempTable.Rows.Count; i++)
                    {
                        columns[i] = new Column();
                        columns[i].Name = tempTable.Rows[i]["COLUMN_NAME"].ToString();
                        // Same code-to-enum-name conversion as in ShowColumn, so an Access or
                        // Excel column's keyword test runs against names such as "varwchar" or
                        // "integer".
                        string columnType = ((OleDbType)System.Convert.ToInt32(tempTable.Rows[i]["DATA_TYPE"])).ToString().ToLower();
                        if (Text.Contains(columnType, "char"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "text"))
                        {
                            columns[i].Type = ColumnType.CString;
                        }
                        else if (Text.Contains(columnType, "short"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "int"))
                        {
                            columns[i].Type = ColumnType.CInt;
                        }
                        else if (Text.Contains(columnType, "real"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "single"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "float"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "double"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "numeric"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "decimal"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "money"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "currency"))
                        {
                            columns[i].Type = ColumnType.CDouble;
                        }
                        else if (Text.Contains(columnType, "date"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "time"))
                        {
                            columns[i].Type = ColumnType.CDateTime;
                        }
                        else if (Text.Contains(columnType, "bool"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else if (Text.Contains(columnType, "bit"))
                        {
                            columns[i].Type = ColumnType.CBool;
                        }
                        else
                        {
                            columns[i].Type = ColumnType.CObject;
                        }
                    }
                }
            }
            // Columns can be null here only after the MySQL or Oracle branch. A table missing from
            // ShowTablesAndViews throws; a table that exists but whose column query returned
            // nothing makes the method return null.
            if (columns == null)
            {
                string[] tablesAndViews = ShowTablesAndViews();
                bool tableOrView = false;
                if (tablesAndViews != null)
                {
                    string tableName2 = tableName.ToLower();
                    for (int i = 0; i < tablesAndViews.Length; i++)
                    {
                        if (tablesAndViews[i].ToLower() == tableName2)
                        {
                            tableOrView = true;
                            break;
                        }
                    }
                }
                if (!tableOrView)
                {
                    throw new System.Exception("数据库中不存在 " + tableName + " 表或视图");
                }
            }
            return columns;
        }

        /// <summary>
        /// 查询表或视图的主键名称
        /// </summary>
        public string ShowPrimaryKey(string tableName)
        {
            // Existence is checked first, case-insensitively, so an unknown table throws the same
            // not-found message as ShowColumn instead of a provider error from the probe query
            // below.
            string[] tablesAndViews = ShowTablesAndViews();
            bool tableOrView = false;
            if (tablesAndViews != null)
            {
                string tableName2 = tableName.ToLower();
                for (int i = 0; i < tablesAndViews.Length; i++)
                {
                    if (tablesAndViews[i].ToLower() == tableName2)
                    {
                        tableOrView = true;
                        break;
                    }
                }
            }
            if (!tableOrView)
            {
                throw new System.Exception("数据库中不存在 " + tableName + " 表或视图");
            }

            if (this.Type == ConnectionType.MySql)
            {
                // The probe fetches at most one row. Fill with MissingSchemaAction.AddWithKey asks
                // the provider for key metadata and sets tempTable.PrimaryKey from it. The adapter
                // keeps AddWithKey until the next Get*DataAdapter call resets it to Add.
                DataTable tempTable = new DataTable();
                MySqlCommand mySqlCommand = GetMySqlCommand();
                MySqlDataAdapter mySqlDataAdapter = GetMySqlDataAdapter();
                mySqlDataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // The table name is passed through SqlString.FormatKeyName for this Type before
                // being concatenated, and LIMIT 1 caps the probe at one row.
                mySqlCommand.CommandText = "select * from " + SqlString.FormatKeyName(this.Type, tableName) + " limit 1";
                mySqlDataAdapter.SelectCommand = mySqlCommand;
                mySqlDataAdapter.Fill(tempTable);
                // One key column gives its name. A composite key gives the names joined by commas
                // in PrimaryKey order; for columns OrderId and LineNo the result is
                // "OrderId,LineNo". A table with no key gives null.
                if (tempTable.PrimaryKey.Length == 1)
                {
                    return tempTable.PrimaryKey[0].ColumnName;
                }
                else if (tempTable.PrimaryKey.Length > 1)
                {
                    string primaryKey = "";
                    for (int i = 0; i < tempTable.PrimaryKey.Length; i++)
                    {
                        if (i == 0)
                        {
                            primaryKey = tempTable.PrimaryKey[0].ColumnName;
                        }
                        else
                        {
                            primaryKey = primaryKey + "," + tempTable.PrimaryKey[i].ColumnName;
                        }
                    }
                    return primaryKey;
                }
                return null;
            }
            else if (this.Type == ConnectionType.Oracle)
            {
                DataTable tempTable = new DataTable();
                OracleCommand oracleCommand = GetOracleCommand();
                OracleDataAdapter oracleDataAdapter = GetOracleDataAdapter();
                oracleDataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // ROWNUM<2 keeps the Oracle probe to a single row.
                oracleCommand.CommandText = "select * from " + SqlString.FormatKeyName(this.Type, tableName) + " where rownum<2";
                oracleDataAdapter.SelectCommand = oracleCommand;
                oracleDataAdapter.Fill(tempTable);
                if (tempTable.PrimaryKey.Length == 1)
                {
                    return tempTable.PrimaryKey[0].ColumnName;
                }
                else if (tempTable.PrimaryKey.Length > 1)
                {
                    string primaryKey = "";
                    for (int i = 0; i < tempTable.PrimaryKey.Length; i++)
                    {
                        if (i == 0)
                        {
                            primaryKey = tempTable.PrimaryKey[0].ColumnName;
                        }
                        else
                        {
                            primaryKey = primaryKey + "," + tempTable.PrimaryKey[i].ColumnName;
                        }
                    }
                    return primaryKey;
                }
                return null;
            }
            else if (this.Type == ConnectionType.SqlServer)
            {
                DataTable tempTable = new DataTable();
                SqlCommand sqlServerCommand = GetSqlServerCommand();
                SqlDataAdapter sqlServerDataAdapter = GetSqlServerDataAdapter();
                sqlServerDataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // SQL Server, like the OLE DB branch below, caps the probe with TOP 1.
                sqlServerCommand.CommandText = "select top 1 * from " + SqlString.FormatKeyName(this.Type, tableName);
                sqlServerDataAdapter.SelectCommand = sqlServerCommand;
                sqlServerDataAdapter.Fill(tempTable);
                if (tempTable.PrimaryKey.Length == 1)
                {
                    return tempTable.PrimaryKey[0].ColumnName;
                }
                else if (tempTable.PrimaryKey.Length > 1)
                {
                    string primaryKey = "";
                    for (int i = 0; i < tempTable.PrimaryKey.Length; i++)
                    {
                        if (i == 0)
                        {
                            primaryKey = tempTable.PrimaryKey[0].ColumnName;
                        }
                        else
                        {
                            primaryKey = primaryKey + "," + tempTable.PrimaryKey[i].ColumnName;
                        }
                    }
                    return primaryKey;
                }
                return null;
            }
            else
            {
                // Excel shares this branch with Access, so its probe also uses TOP 1 on the name
                // returned by FormatKeyName.
                DataTable tempTable = new DataTable();
                OleDbCommand accessCommand = GetAccessCommand();
                OleDbDataAdapter accessDataAdapter = GetAccessDataAdapter();
                accessDataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                accessCommand.CommandText = "select top 1 * from " + SqlString.FormatKeyName(this.Type, tableName);
                accessDataAdapter.SelectCommand = accessCommand;
                accessDataAdapter.Fill(tempTable);
                if (tempTable.PrimaryKey.Length == 1)
                {
                    return tempTable.PrimaryKey[0].ColumnName;
                }
                else if (tempTable.PrimaryKey.Length > 1)
                {
                    string primaryKey = "";
                    for (int i = 0; i < tempTable.PrimaryKey.Length; i++)
                    {
                        if (i == 0)
                        {
                            primaryKey = tempTable.PrimaryKey[0].ColumnName;
                        }
                        else
                        {
                            primaryKey = primaryKey + "," + tempTable.PrimaryKey[i].ColumnName;
                        }
                    }
                    return primaryKey;
                }
                return null;
            }
        }

        /// <summary>
        /// 执行SQL语句返回受影响行数
        /// </summary>
        public int Insert(string sql)
        {
            // Insert, Update, Truncate and Delete all forward sql unchanged to ExecuteNonQuery and
            // return its affected-row count. None of them checks what kind of statement it
            // receives.
            return ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 执行SQL语句返回受影响行数
        /// </summary>
        public int Update(string sql)
        {
            return ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 执行SQL语句返回受影响行数
        /// </summary>
        public int Truncate(string sql)
        {
            return ExecuteNonQuery(sql);
        }
        /// <summary>
        /// 执行SQL语句返回受影响行数
        /// </summary>
        public int Delete(string sql)
        {
            return ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 执行SQL语句返回对象
        /// </summary>
        public object SelectObject(string sql)
        {
            // Returns ExecuteScalar's raw result: null for no rows, DBNull.Value for a NULL first
            // cell, otherwise the provider's value.
            return ExecuteScalar(sql);
        }
        /// <summary>
        /// 执行SQL语句返回String类型数据
        /// </summary>
        public string SelectString(string sql)
        {
            // Only a missing row (null) throws. A NULL cell comes back as DBNull.Value, whose
            // ToString is the empty string, so the method returns "" in that case.
            object scalar = this.ExecuteScalar(sql);
            if (scalar != null)
            {
                return scalar.ToString();
            }
            throw new System.Exception("没有符合条件的数据,结果为null,null无法转换为string类型数据");
        }
        /// <summary>
        /// 执行SQL语句返回Int类型数据
        /// </summary>
        public int SelectInt(string sql)
        {
            object scalar = this.ExecuteScalar(sql);
            if (scalar != null)
            {
                // Convert.ToInt32 accepts numeric and numeric-string values: a long 42 becomes 42
                // and a decimal 3.6 is rounded to 4. DBNull.Value from a NULL cell throws
                // InvalidCastException, and a value outside the Int32 range throws
                // OverflowException.
                return System.Convert.ToInt32(scalar);
            }
            throw new System.Exception("没有符合条件的数据,结果为null,null无法转换为int类型数据");
        }
        /// <summary>
        /// 执行SQL语句返回Double类型数据
        /// </summary>
        public double SelectDouble(string sql)
        {
            object scalar = this.ExecuteScalar(sql);
            if (scalar != null)
            {
                return System.Convert.ToDouble(scalar);
            }
            throw new System.Exception("没有符合条件的数据,结果为null,null无法转换为double类型数据");
        }
        /// <summary>
        /// 执行SQL语句返回DateTime类型数据
        /// </summary>
        public DateTime SelectDateTime(string sql)
        {
            // Null means no row and throws. A present value, including DBNull, goes to
            // LordaTor.Convert.ToDateTime.
            object scalar = this.ExecuteScalar(sql);
            if (scalar != null)
            {
                return LordaTor.Convert.ToDateTime(scalar);
            }
            throw new System.Exception("没有符合条件的数据,结果为null,null无法转换为HaiLi.DateTime类型数据");
        }
        /// <summary>
        /// 执行SQL语句返回Bool类型数据
        /// </summary>
        public bool SelectBool(string sql)
        {
            // Null means no row and throws. A present value, including DBNull, goes to
            // LordaTor.Convert.ToBool.
            object scalar = this.ExecuteScalar(sql);
            if (scalar != null)
            {
                return LordaTor.Convert.ToBool(scalar);
            }
            throw new System.Exception("没有符合条件的数据,结果为null,null无法转换为bool类型数据");
        }

        /// <summary>
        /// 执行SQL语句返回DataRow
        /// </summary>
        public DataRow SelectRow(string sql)
        {
            // Returns the first row of the result, or null. When the sql contains no '(' any first
            // row is returned as is. Otherwise the row is returned only if at least one cell has
            // non-empty text, since aggregates such as "select max(id) from t" yield one row even
            // for an empty table; its DBNull cell reads as "" and the method returns null.
            DataTable table = ExecuteDataTable(sql);
            if (table != null)
            {
                if (table.Rows.Count > 0)
                {
                    if (sql.IndexOf('(') < 0)
                    {
                        return table.Rows[0];
                    }
                    // A row whose cells are all NULL or empty strings counts as no data here, so a
                    // real row of empty strings also gives null whenever the sql contains '('.
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        if (table.Rows[0][i].ToString() != "")
                        {
                            return table.Rows[0];
                        }
                    }
                    // The returned DataRow stays attached to its table, so the table is disposed
                    // only on the paths that return null.
                    table.Dispose();
                    return null;
                }
                table.Dispose();
            }
            return null;
        }
        /// <summary>
        /// 执行SQL语句返回DataTable
        /// </summary>
        public DataTable SelectTop(string sql)
        {
            // Runs sql through ExecuteDataTable without adding any row limit. The filled table is
            // returned when it has rows; an empty one is disposed and null is returned, which the
            // catalog lookups in this class rely on.
            DataTable table = ExecuteDataTable(sql);
            if (table != null)
            {
                if (table.Rows.Count > 0)
                {
                    return table;
                }
                table.Dispose();
            }
            return null;
        }
        /// <summary>执行SQL语句返回数据分页实例</summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="rowsCount">总行数</param>
        /// <param name="pageNo">当前页数</param>
        /// <param name="pageSize">每页大小</param>
        public DataPaging SelectPaging(string sql, int rowsCount, int pageNo, int pageSize)
        {
            // Returns null without querying when rowsCount is zero or negative, or when sql is
            // null or empty. rowsCount is the caller's total and is not counted here.
            if (rowsCount <= 0 || string.IsNullOrEmpty(sql))
            {
                return null;
            }
            // A page size of zero defaults to 10.
            if (pageSize == 0)
            {
                pageSize = 10;
            }
            DataPaging dataPaging = new DataPaging();
            // Value holds whatever sql returns, or null when it returns no rows. The paging fields
            // below are computed from the arguments alone and do not restrict those rows.
            dataPaging.Value = this.SelectTop(sql);
            dataPaging.RowsCount = rowsCount;
            dataPaging.PageSize = pageSize;
            // PageCount is the ceiling of rowsCount / pageSize. For 23 rows at 10 per page, 23 /
            // 10 = 2 with remainder 3, so PageCount becomes 3; 20 rows give exactly 2.
            dataPaging.PageCount = dataPaging.RowsCount / pageSize;
            if (dataPaging.RowsCount % pageSize > 0)
            {
                dataPaging.PageCount++;
            }
            // Out-of-range page numbers, whether zero, negative or past the end, snap to the last
            // page, so pageNo 5 with 3 pages becomes 3 and pageNo 0 also becomes 3.
            if (pageNo <= 0 || pageNo > dataPaging.PageCount)
            {
                pageNo = dataPaging.PageCount;
            }
            dataPaging.PageNo = pageNo;
            // 0 marks a missing previous or next page. With 3 pages, page 1 gets Prev 0 and Next
            // 2, and page 3 gets Prev 2 and Next 0; with a single page both are 0.
            if (pageNo == 1)
            {
                dataPaging.PrevPageNo = 0;
            }
            else
            {
                dataPaging.PrevPageNo = pageNo - 1;
            }
            if (pageNo == dataPaging.PageCount)
            {
                dataPaging.NextPageNo = 0;
            }
            else
            {
                dataPaging.NextPageNo = pageNo + 1;
            }
            return dataPaging;
        }
    }
}
