/*
 * Data access for a News table: each method builds one SQL string with the SqlString and
 * FieldValue helpers, formatted for the connection's Type, and runs it on the connection held by
 * the instance. The constructor picks that connection from a pool under the name "easydemo",
 * optionally bound to a transaction ID. Paging needs two queries, a row count first and then the
 * page query built from that count.
 */
using System;
using System.Data;
using LordaTor.DBUtility;
namespace LordaTor.EasyDemo.DAL
{
	public class News
	{
		private Connection _connection;
		public News()
		{
			_connection=ConnectionPool.GetConnection("easydemo");
		}
		public News(int transactionID)
		{
			// Every statement run by this instance then uses the connection the pool returns for
			// this transaction ID.
			_connection=ConnectionPool.GetConnection("easydemo",transactionID);
		}
		public int Add(string content,DateTime createDate,int hitCount,int star,string title)
		{
			string sql=SqlString.Insert(_connection.Type,"News",
				new string[]{"Content","CreateDate","HitCount","Star","Title"},
				new string[]{FieldValue.String(_connection.Type,content),FieldValue.DateTime(_connection.Type,createDate),FieldValue.Int(_connection.Type,hitCount),FieldValue.Int(_connection.Type,star),FieldValue.String(_connection.Type,title)}
			);
			return _connection.Insert(sql);
		}
        public int Update(int id, string content, int star, string title)
        {
            string sql = SqlString.Update(_connection.Type, "News",
                new string[] { "Content", "Title", "Star" },
                new string[] { FieldValue.String(_connection.Type, content), FieldValue.String(_connection.Type, title), FieldValue.Int(_connection.Type, star) },
                "ID=" + FieldValue.Int(_connection.Type, id)
            );
            return _connection.Update(sql);
        }
        /// <summary>
        /// 查看次数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int UpdateHitCount(int id)
        {
            string sql = SqlString.Update(_connection.Type, "News",
                new string[] { "HitCount" },
                new string[] { "HitCount+1" },
                "ID=" + FieldValue.Int(_connection.Type, id)
            );
            return _connection.Update(sql);
        }
		public int Delete(int[] ids)
		{
			// One statement removes every row whose ID appears in ids.
			string sql=SqlString.Delete(_connection.Type,"News","ID in("+FieldValue.Ints(_connection.Type,ids)+")");
			return _connection.Delete(sql);
		}
		public DataRow GetRow(int id)
		{
			string sql=SqlString.SelectRow(_connection.Type,"News","*","ID="+FieldValue.Int(_connection.Type,id),"","ID");
			return _connection.SelectRow(sql);
		}
		/// <summary>
		/// 获得新闻列表
		/// </summary>
		public DataTable GetTop(string order,int top)
		{
			// The empty where clause leaves the whole table in play, and the caller's order text
			// goes through FormatOrder.
			string sql=SqlString.SelectTop(_connection.Type,"News","*","",SqlString.FormatOrder(_connection.Type,order),false,top,"ID");
			return _connection.SelectTop(sql);
		}
		public DataPaging GetPaging(string order,int pageSize,int pageNo)
		{
			string sql=SqlString.SelectValue(_connection.Type,"News","count(ID)","","","ID");
			// The total is fed to both the page SQL and the result, so the page query can't be
			// built before this count.
			int recordCount=_connection.SelectInt(sql);
			sql=SqlString.SelectPaging(_connection.Type,"News","*","",SqlString.FormatOrder(_connection.Type,order),false,pageSize,pageNo,recordCount,"ID");
			return _connection.SelectPaging(sql,recordCount,pageNo,pageSize);
		}
	}
}
