/*
 * Reads all columns of the Info table through a pooled connection named hailisearchengineimport,
 * fetched either plainly or keyed by a transaction ID.
 */
using System;
using System.Data;
using LordaTor.DBUtility;

namespace LordaTor.SearchEngineImport.DAL
{
	/// <summary>
	/// 信息模块的数据库操作类
	/// </summary>
	public class Info
	{
        /// <summary>
        /// 用于读取数据库连接信息
        /// </summary>
        private Connection _connection;

        public Info()
        {
            this._connection = ConnectionPool.GetConnection("hailisearchengineimport");            
        }

        /// <summary>
        /// 构造添加、修改、删除、修改使用的数据库连接
        /// </summary>
        /// <param name="transactionID">进行数据库操作的线程编号</param>
        public Info(int transactionID)
        {
            // Uses the same pool name and ID lookup as the transaction methods in Utilty.
            this._connection = ConnectionPool.GetConnection("hailisearchengineimport", transactionID);
        }

        /// <summary>
        /// 获取信息模块前N项
        /// </summary>
        /// <returns>信息模块前N项</returns>
        public DataTable GetTop()
        {
            // The query text is built for the connection's Type, then run on that same connection.
            string strQuery = SqlString.SelectTop(this._connection.Type, "Info", "*", "", "", false, 0, "");
            return this._connection.SelectTop(strQuery);
        }
	}
}
