/*
 * Static helpers that drive a transaction by its ID through the shared connection pool under the
 * fixed name "hailisearchengine". Each method fetches the connection again from the name and ID
 * rather than keeping it.
 */
namespace LordaTor.SearchEngine.DAL
{
    public class Utilty
    {
        public static void BeginTransaction(int transactionID)
        {
            LordaTor.DBUtility.ConnectionPool.GetConnection("hailisearchengine", transactionID).BeginTransaction();
        }

        public static void RollbackTransaction(int transactionID)
        {
            LordaTor.DBUtility.ConnectionPool.GetConnection("hailisearchengine", transactionID).RollbackTransaction();
        }

        public static void CommitTransaction(int transactionID)
        {
            LordaTor.DBUtility.ConnectionPool.GetConnection("hailisearchengine", transactionID).CommitTransaction();
        }

        /// <summary>
        /// Issues no commit or rollback; it only hands the fetched connection to RecycleConnection.
        /// </summary>
        public static void RecycleTransaction(int transactionID)
        {
            LordaTor.DBUtility.ConnectionPool.RecycleConnection(LordaTor.DBUtility.ConnectionPool.GetConnection("hailisearchengine", transactionID));
        }
    }
}
