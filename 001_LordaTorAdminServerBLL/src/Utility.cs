/*
 * Static pass-through for account lookups. Each method builds a fresh DAL.Account and returns its
 * result unchanged, so calls share no state and can come in any order. The paging overloads differ
 * only in which filters they forward (an id list, an opened flag, a keyword, or combinations of
 * these), and order, pageSize and pageNo always come last.
 */
using System.Data;

namespace LordaTor.AdminServer.BLL
{
	public class Utility
	{
		/// <summary>
		/// Construction does nothing, and every member is static and callable without an instance.
		/// </summary>
		public Utility()
		{
		}

		#region 账户相关

		/// <summary>
		/// Returns whatever row DAL.Account.GetRow yields for the id, leaving any handling of a
		/// missing row to that call.
		/// </summary>
		public static DataRow GetAccount(int id)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetRow(id);
		}
		public static DataPaging GetAccountPaging(string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(order,pageSize,pageNo);
		}
		public static DataPaging GetAccountPaging(string keyword,string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(keyword,order,pageSize,pageNo);
		}
		public static DataPaging GetAccountPaging(bool isOpened,string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(isOpened,order,pageSize,pageNo);
		}
		public static DataPaging GetAccountPaging(bool isOpened,string keyword,string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(isOpened,keyword,order,pageSize,pageNo);
		}
		/// <summary>
		/// The id array is forwarded as given, and nothing here checks it for null or emptiness.
		/// </summary>
		public static DataPaging GetAccountPaging(int[] ids,string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(ids,order,pageSize,pageNo);
		}
		public static DataPaging GetAccountPaging(int[] ids,string keyword,string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(ids,keyword,order,pageSize,pageNo);
		}
		public static DataPaging GetAccountPaging(int[] ids,bool isOpened,string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(ids,isOpened,order,pageSize,pageNo);
		}
		public static DataPaging GetAccountPaging(int[] ids,bool isOpened,string keyword,string order,int pageSize,int pageNo)
		{
			DAL.Account dal = new DAL.Account();
			return dal.GetPaging(ids,isOpened,keyword,order,pageSize,pageNo);
		}

		#endregion 账户相关
    }
}
