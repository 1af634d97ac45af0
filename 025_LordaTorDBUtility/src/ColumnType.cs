namespace LordaTor.DBUtility
{
    /// <summary>
    /// 列的类型。
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// 字符串。
        /// </summary>
        CString = 1,
        /// <summary>
        /// 整型。
        /// </summary>
        CInt = 2,
        /// <summary>
        /// 双精度浮点数。
        /// </summary>
        CDouble = 3,
        /// <summary>
        /// 日期时间型。
        /// </summary>
        CDateTime = 4,
        /// <summary>
        /// 布尔型。
        /// </summary>
        CBool = 5,
        /// <summary>
        /// 对象
        /// </summary>
        CObject=6
    }
}
