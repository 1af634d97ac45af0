/*
 * Begins, rolls back or commits a transaction on the pooled hailisearchengineimport connection
 * found by an ID. The caller keeps one ID across begin, the Info(transactionID) work, and commit
 * or rollback, because each call fetches the connection anew by that ID.
 */
using LordaTor.DBUtility;

namespace LordaTor.SearchEngineImport.DAL
{
    /// <summary>
    /// 通用类
    /// </summary>
    public class Utilty
    {
        /// <summary>
        /// 开始事器处理
        /// </summary>
        /// <param name="transactionID">线程标识</param>
        public static void BeginTransaction(int transactionID)
        {
            ConnectionPool.GetConnection("hailisearchengineimport", transactionID).BeginTransaction();
        }

        /// <summary>
        /// 回滚事器处理
        /// </summary>
        /// <param name="transactionID">线程标识</param>
        public static void RollbackTransaction(int transactionID)
        {
            // Nothing is held between calls, so the ID here must be the one that was given to
            // BeginTransaction.
            ConnectionPool.GetConnection("hailisearchengineimport", transactionID).RollbackTransaction();
        }

        /// <summary>
        /// 提交事器处理
        /// </summary>
        /// <param name="transactionID">线程标识</param>
        public static void CommitTransaction(int transactionID)
        {
            ConnectionPool.GetConnection("hailisearchengineimport", transactionID).CommitTransaction();
        }
    }
}
