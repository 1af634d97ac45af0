/*
 * Begins, rolls back or commits a transaction on the connection that ConnectionPool returns for
 * one fixed name and the caller's transaction ID.
 */
using LordaTor.DBUtility;

namespace LordaTor.AdvertisementServer.DAL
{
    public class Utilty
    {
        public static void BeginTransaction(int transactionID)
        {
            // Commit or rollback must later pass this same ID to look up the same pooled entry.
            ConnectionPool.GetConnection("hailiadvertisementserver", transactionID).BeginTransaction();
        }

        public static void RollbackTransaction(int transactionID)
        {
            ConnectionPool.GetConnection("hailiadvertisementserver", transactionID).RollbackTransaction();
        }

        public static void CommitTransaction(int transactionID)
        {
            ConnectionPool.GetConnection("hailiadvertisementserver", transactionID).CommitTransaction();
        }
    }
}
