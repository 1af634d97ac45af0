/*
 * Begins, rolls back or commits a transaction on the pooled connection found by a site's
 * connection name and a transaction ID. Each call looks the connection up again, so the three
 * calls act on one transaction only when given the same siteID and transactionID. If the pool
 * returns null, the call does nothing.
 */
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;

namespace LordaTor.CMSQuote.DAL
{
	public class Utilty
	{
		/// <summary>
		/// A shared helper that maps a site ID to the connection name the pool is keyed on.
		/// </summary>
		private static Site _site = new Site();

		/// <summary>
		/// 启动事务
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="transactionID">事务ID</param>
		public static void BeginTransaction(int siteID, int transactionID)
		{
			Connection conn = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
			if (conn != null)
				conn.BeginTransaction();
		}

		/// <summary>
		/// 回滚事务
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="transactionID">事务ID</param>
		public static void RollbackTransaction(int siteID, int transactionID)
		{
			Connection conn = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
			if (conn != null)
				conn.RollbackTransaction();
		}

		/// <summary>
		/// 提交事务
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="transactionID">事务ID</param>
		public static void CommitTransaction(int siteID, int transactionID)
		{
			Connection conn = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
			if (conn != null)
				conn.CommitTransaction();
		}
	}
}
