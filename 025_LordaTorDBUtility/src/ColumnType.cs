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
        CObject=6,
        /// <summary>
        /// 字符串（同 CString）。
        /// </summary>
        String = 1,
        /// <summary>
        /// 整型（同 CInt）。
        /// </summary>
        Int = 2,
        /// <summary>
        /// 双精度浮点数（同 CDouble）。
        /// </summary>
        Double = 3,
        /// <summary>
        /// 日期时间型（同 CDateTime）。
        /// </summary>
        DateTime = 4,
        /// <summary>
        /// 布尔型（同 CBool）。
        /// </summary>
        Bool = 5
    }
}
