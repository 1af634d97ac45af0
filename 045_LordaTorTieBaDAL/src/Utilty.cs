/*
 * Begins, commits or rolls back the database transaction on the pooled connection that
 * ConnectionPool keeps under the same name and transaction ID used by DAL objects built with that
 * ID. BeginTransaction must come before those DAL calls, and commit or rollback after them.
 */
using LordaTor.DBUtility;

namespace LordaTor.TieBa.DAL
{
	// DAL 类。
	public class Utilty
	{
		#region Public methods
		
		public static void BeginTransaction(int transactionID)
		{
			Connection connection = ConnectionPool.GetConnection("hailitieba",
				transactionID);
			connection.BeginTransaction();
		}
		
		public static void RollbackTransaction(int transactionID)
		{
			Connection connection = ConnectionPool.GetConnection("hailitieba",
				transactionID);
			connection.RollbackTransaction();
		}
		
		public static void CommitTransaction(int transactionID)
		{
			Connection connection = ConnectionPool.GetConnection("hailitieba",
				transactionID);
			connection.CommitTransaction();
		}
		
		#endregion
	}
}
