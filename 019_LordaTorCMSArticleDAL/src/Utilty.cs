/*
 * Begins, rolls back or commits a database transaction for one site, finding the pooled connection
 * by the site's connection name and the transaction ID. The same site and transaction ID must be
 * passed to each call so they all reach one connection. When the pool returns null, the call does
 * nothing.
 */
using LordaTor.DBUtility;
using LordaTor.CMS;

namespace LordaTor.CMSArticle.DAL
{
	public class Utilty
	{
		public static void BeginTransaction(int siteID, int transactionID)
		{
			Connection connection = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
			if (connection != null)
			{
				connection.BeginTransaction();
			}
		}

		public static void RollbackTransaction(int siteID, int transactionID)
		{
			Connection connection = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
			if (connection != null)
			{
				connection.RollbackTransaction();
			}
		}

		public static void CommitTransaction(int siteID, int transactionID)
		{
			Connection connection = ConnectionPool.GetConnection(_site.GetConnectionName(siteID), transactionID);
			if (connection != null)
			{
				connection.CommitTransaction();
			}
		}

		/// <summary>
		/// Shared by all three methods to turn a site ID into its connection name.
		/// </summary>
		private static CMS.DAL.Site _site = new CMS.DAL.Site();
    }
}
