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
        Excel = 5
    }
}
