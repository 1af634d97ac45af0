/*
 * Begins, rolls back or commits the transaction on the pooled connection for the same key and
 * transactionID that Account's transaction constructor uses. Begin must come before the Account
 * calls, and commit or rollback after them.
 */
using System.Data.SqlClient;
using LordaTor.DBUtility;

namespace LordaTor.AdminServer.DAL
{
    public class Utilty
	{
        public static void BeginTransaction(int transactionID)
        {
			Connection connection = ConnectionPool.GetConnection("hailiadminserver", transactionID);
            connection.BeginTransaction();
        }

        public static void RollbackTransaction(int transactionID)
        {
			Connection connection = ConnectionPool.GetConnection("hailiadminserver", transactionID);
            connection.RollbackTransaction();
        }

        public static void CommitTransaction(int transactionID)
        {
			Connection connection = ConnectionPool.GetConnection("hailiadminserver", transactionID);
            connection.CommitTransaction();
        }
	}
}
