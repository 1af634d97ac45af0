/*
 * Begins, commits or rolls back a database transaction for one site. The connection is chosen by
 * the same site-ID rule the Server DAL uses, and the same site and transaction IDs should go to
 * Server's transaction constructor so that both ask the pool for the same name and transaction ID.
 */
using LordaTor.DBUtility;

namespace LordaTor.FileServer.DAL
{
    public class Utilty
    {
        private static Connection GetConnection(int siteID, int transactionID)
        {
            if (siteID > 0)
            {
                return GetCmsSiteConnection(siteID, transactionID);
            }
            else
            {
                return GetSpecialSiteConnection(siteID, transactionID);
            }
        }

        private static Connection GetCmsSiteConnection(int siteID, int transactionID)
        {
            LordaTor.CMS.DAL.Site siteDAL = new LordaTor.CMS.DAL.Site();
            // Unlike the Server DAL, the transaction ID is passed to the pool even when it is 0.
            return ConnectionPool.GetConnection(siteDAL.GetConnectionName(siteID), transactionID);
        }

        private static Connection GetSpecialSiteConnection(int siteID, int transactionID)
        {
            string connectionName = "hailifileserver";
            if (siteID == -1)
            {
                connectionName = "hailiadminserver";
            }
            else if (siteID == -2)
            {
                connectionName = "hailiuserserver";
            }
            else if (siteID == -3)
            {
                connectionName = "hailitieba";
            }
            return ConnectionPool.GetConnection(connectionName, transactionID);
        }

        public static void BeginTransaction(int siteID, int transactionID)
        {
            Connection connection = GetConnection(siteID, transactionID);
            // A null connection from the pool is skipped, so the call then does nothing; the same
            // check guards commit and rollback.
            if (connection != null)
            {
                connection.BeginTransaction();
            }
        }

        public static void RollbackTransaction(int siteID, int transactionID)
        {
            Connection connection = GetConnection(siteID, transactionID);
            if (connection != null)
            {
                connection.RollbackTransaction();
            }
        }

        public static void CommitTransaction(int siteID, int transactionID)
        {
            Connection connection = GetConnection(siteID, transactionID);
            if (connection != null)
            {
                connection.CommitTransaction();
            }
        }
    }
}
