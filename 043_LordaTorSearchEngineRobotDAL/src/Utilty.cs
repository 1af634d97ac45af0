using LordaTor.DBUtility;

namespace LordaTor.SearchEngineRobot.DAL
{
	/// <summary>
	/// 数据库事务辅助类
	/// </summary>
	public class Utilty
	{
		/// <summary>
		/// 开始一个事务
		/// </summary>
		/// <param name="transactionID"></param>
		public static void BeginTransaction( int transactionID )
		{
			// The transaction is bound to whatever connection the pool gives for this ID, so DAL
			// objects made with the same ID share it.
			ConnectionPool.GetConnection( "hailisearchenginerobot" , transactionID ).BeginTransaction();
		}

		
		/// <summary>
		/// 回滚一个事务
		/// </summary>
		/// <param name="transactionID"></param>
		public static void RollbackTransaction( int transactionID )
		{
			// Rolls back the writes made through instances built with this transaction ID.
			ConnectionPool.GetConnection( "hailisearchenginerobot" , transactionID ).RollbackTransaction();
		}

		
		/// <summary>
		/// 提交一个事务
		/// </summary>
		/// <param name="transactionID"></param>
		public static void CommitTransaction( int transactionID )
		{
			// Commit must use the ID passed to BeginTransaction.
			ConnectionPool.GetConnection( "hailisearchenginerobot" , transactionID ).CommitTransaction();
		}
	}
}
