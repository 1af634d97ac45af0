namespace LordaTor.DBUtility
{
    /// <summary>
    /// 数据库连接的类型。
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// MySql数据库。
        /// </summary>
        MySql = 1,
        /// <summary>
        /// Oracle数据库。
        /// </summary>
        Oracle = 2,
        /// <summary>
        /// SqlServer数据库。
        /// </summary>
        SqlServer = 3,
        /// <summary>
        /// Access数据库。
        /// </summary>
        Access = 4,
        /// <summary>
        /// Excel数据库
        /// </summary>
        Excel = 5,
        /// <summary>
        /// MySql数据库（同 MySql）。
        /// </summary>
        MySQL = 1,
        /// <summary>
        /// Oracle数据库（同 Oracle）。
        /// </summary>
        OracleOleDb = 2,
        /// <summary>
        /// SqlServer数据库（同 SqlServer）。
        /// </summary>
        SqlServer2000 = 3, SqlServer2005 = 3, SQLServer = 3, MSSQL = 3, SqlClient = 3, SQLCE = 3,
        /// <summary>
        /// Access数据库（同 Access）。
        /// </summary>
        MsAccess = 4, MSAccess = 4, OleDb = 4, OleDB = 4, AccessOleDb = 4, AccessOdbc = 4
    }
}
