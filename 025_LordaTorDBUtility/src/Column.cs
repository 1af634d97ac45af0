using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web;
using MySql.Data.MySqlClient;
namespace LordaTor.DBUtility
{
    /// <summary>
    /// 列的对象。
    /// </summary>
    public class Column
    {
        /// <summary>
        /// 列名称。
        /// </summary>
        public string Name;
        /// <summary>
        /// 列类型。
        /// </summary>
        public ColumnType Type;
        /// <summary>
        /// 是否允许为空。
        /// </summary>
        public bool EnableNull;
        /// <summary>
        /// 列是否是主键。
        /// </summary>
        public bool IsKey;
        /// <summary>
        /// 默认值。
        /// </summary>
        public string DefaultValue;
        /// <summary>
        /// 列的额外信息。
        /// </summary>
        public string Extra;
    }
}
