/*
 * Begins, rolls back or commits a transaction on the pooled connection requested with a
 * transaction ID, either under a fixed connection name or under the connection name of a given
 * site. Each call does nothing when the pool returns null. The per-site overloads request the same
 * name and ID pair that Editor and Manager use when constructed with that transaction ID. So a
 * caller begins here, runs those classes' methods, then commits or rolls back here.
 */
using LordaTor.DBUtility;

namespace LordaTor.CMS.DAL
{
    public class Utilty
    {
        /// <summary>
        /// Resolves a site ID to its connection name for the per-site overloads.
        /// </summary>
        private static Site _site = new Site();

        /// <summary>
        /// 开始事务
        /// </summary>
        public static void BeginTransaction(int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection("hailicms", transactionID);
            if (conn != null)
            {
                conn.BeginTransaction();
            }
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public static void RollbackTransaction(int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection("hailicms", transactionID);
            if (conn != null)
            {
                conn.RollbackTransaction();
                // Only this fixed-name rollback calls Site.ReLoad afterwards; the per-site
                // rollback below does not.
                Site.ReLoad();
            }
        }

        /// <summary>
        /// 结束事务
        /// </summary>
        public static void CommitTransaction(int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection("hailicms", transactionID);
            if (conn != null)
            {
                conn.CommitTransaction();
            }
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        public static void BeginTransaction(int siteID, int transactionID)
        {
            // Uses the same site-to-name lookup as Editor and Manager, so the transaction is begun
            // on the name and ID their statements request.
            Connection conn = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
            if (conn != null)
            {
                conn.BeginTransaction();
            }
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public static void RollbackTransaction(int siteID, int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
            if (conn != null)
            {
                conn.RollbackTransaction();
            }
        }

        /// <summary>
        /// 结束事务
        /// </summary>
        public static void CommitTransaction(int siteID, int transactionID)
        {
            Connection conn = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
            if (conn != null)
            {
                conn.CommitTransaction();
            }
        }
    }
}
