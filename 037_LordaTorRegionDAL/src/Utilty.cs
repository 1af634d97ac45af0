/*
 * Starts, rolls back or commits the transaction on the pooled connection that the given
 * transaction ID selects.
 */
namespace LordaTor.Region.DAL
{
	public class Utilty
	{
		/// <summary>
		/// Pass the same non-zero ID to the City or Province constructors so their queries run on
		/// this transaction's connection.
		/// </summary>
		public static void BeginTransaction(int transactionID)
		{
			LordaTor.DBUtility.Connection conn=LordaTor.DBUtility.ConnectionPool.GetConnection("hailiregion",transactionID);
			conn.BeginTransaction();
		}

		public static void RollbackTransaction(int transactionID)
		{
			LordaTor.DBUtility.Connection conn=LordaTor.DBUtility.ConnectionPool.GetConnection("hailiregion",transactionID);
			conn.RollbackTransaction();
		}

		public static void CommitTransaction(int transactionID)
		{
			LordaTor.DBUtility.Connection conn=LordaTor.DBUtility.ConnectionPool.GetConnection("hailiregion",transactionID);
			conn.CommitTransaction();
		}

		public Utilty()
		{
		}
	}
}
