/*
 * Stores blacklisted link URLs in the BlackList table. Each method builds its SQL through
 * SqlString and FieldValue for the connection's database type, then runs it on the connection
 * taken at construction.
 */
namespace LordaTor.SearchEngine.DAL
{
    using System;
    using System.Collections.Generic;
    using LordaTor.DBUtility;

    /// <summary>
    /// BlackList
    /// </summary>
    public class BlackList
    {
        /// <summary>
        /// Obtained once in the constructor and reused by every method. When a transaction ID is
        /// given, it is passed to the two-argument ConnectionPool.GetConnection overload.
        /// </summary>
        LordaTor.DBUtility.Connection _connection;
		
		#region 构造函数
		
		public BlackList()
		{
			_connection = ConnectionPool.GetConnection("hailisearchengine");
		}
		
		public BlackList(int transactionID)
		{
			_connection = ConnectionPool.GetConnection("hailisearchengine", transactionID);
		}
		
		#endregion 构造函数
		
		#region 添加

	    /// <summary>
	    /// FieldValue.String formats the URL as a string literal for the connection's database type
	    /// before it enters the INSERT.
	    /// </summary>
	    public int Add(string linkUrl)
	    {
			
			#region SqlString
			
	        string sqlString = SqlString.Insert(_connection.Type,
				"BlackList", new string[] { "LinkUrl" },
				new string[] { FieldValue.String(_connection.Type, linkUrl) });

			#endregion SqlString
			
			return _connection.Insert(sqlString);
	    }

		#endregion
		
		#region 修改

	    public int Update(int id, string linkUrl)
	    {
			#region SqlString
			
	        string sqlString = SqlString.Update(_connection.Type,
				"BlackList", new string[] { "LinkUrl" },
				new string[] { FieldValue.String(_connection.Type, linkUrl) }, "ID=" + id);

			#endregion SqlString
			
			return _connection.Update(sqlString);
	    }

		#endregion
		
		#region 删除

	    public int Delete(int id)
	    {
	        string sqlString = SqlString.Delete(_connection.Type, "BlackList", "ID=" + id);
	        return _connection.Delete(sqlString);
	    }
		
		/// <summary>
		/// Each comma-separated part is trimmed and kept only if it parses as an int, then
		/// rewritten from the parsed value, so " 3, x,7" gives ID in(3,7). Null or all-invalid
		/// input returns 0 without a query.
		/// </summary>
		public int Delete(string ids)
	    {
			List<string> idList = new List<string>();
			if (ids != null)
			{
				foreach (string part in ids.Split(','))
				{
					int value;
					if (int.TryParse(part.Trim(), out value))
						idList.Add(value.ToString());
				}
			}
			if (idList.Count == 0)
				return 0;
	        string sqlString = SqlString.Delete(_connection.Type, "BlackList", "ID in(" + string.Join(",", idList) + ")");
	        return _connection.Delete(sqlString);
	    }

		#endregion
		
		#region 存在记录

	    /// <summary>
	    /// True when selecting the ID of a row whose LinkUrl equals the URL yields a non-null
	    /// object.
	    /// </summary>
	    public bool Exist(string linkUrl)
	    {
	        string sqlString = SqlString.SelectValue(_connection.Type, "BlackList", "ID",
				"LinkUrl=" + FieldValue.String(_connection.Type, linkUrl), "", "ID");
			if (_connection.SelectObject(sqlString) != null)
				return true;
			return false;
	    }

		#endregion
    }
}
