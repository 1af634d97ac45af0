/*
 * Starts, rolls back and commits a transaction on the pooled connection found under the same
 * connection name and transaction ID that Account uses when it is constructed with that ID. Call
 * BeginTransaction first, run Account methods through an instance made with that ID, then end with
 * CommitTransaction or RollbackTransaction.
 */
using LordaTor.DBUtility;

namespace LordaTor.UserServer.DAL
{
    /// <summary>
    /// 公共类
    /// </summary>
    public class Utilty
    {
        /// <summary>
        /// 开启事务
        /// </summary>
        /// <param name="transactionID">事务标识号</param>
        public static void BeginTransaction(int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection("hailiuserserver", transactionID);
            conn.BeginTransaction();
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        /// <param name="transactionID">事务标识</param>
        public static void RollbackTransaction(int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection("hailiuserserver", transactionID);
            conn.RollbackTransaction();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        /// <param name="transactionID">事务标识号</param>
        public static void CommitTransaction(int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection("hailiuserserver", transactionID);
            conn.CommitTransaction();
        }
    }
}
