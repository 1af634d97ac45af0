/*
 * Caches the whole Province table in a static DataTable on first use and shares it with every
 * instance. Load runs once under a double-checked lock with the connection of the first caller,
 * and GetRow and GetTop both call it before reading.
 */
using System;
using System.Data;

namespace LordaTor.Region.DAL
{
	public class Province
	{
		private static DataTable _data; 
		private static bool _isDataLoaded=false;
		private static readonly object _dataLock = new object();

		private int _transactionID;

		private LordaTor.DBUtility.Connection _connection=null;
		/// <summary>
		/// The connection is taken lazily from the pool and is bound to the transaction when
		/// _transactionID is non-zero.
		/// </summary>
		private LordaTor.DBUtility.Connection GetConnection()
		{
			if(_connection==null)
			{
				if(_transactionID==0){
					_connection=LordaTor.DBUtility.ConnectionPool.GetConnection("hailiregion");
				}else{
					_connection=LordaTor.DBUtility.ConnectionPool.GetConnection("hailiregion",_transactionID);
				}
			}
			return _connection;
		}

		public Province()
		{
		}

		public Province(int transactionID)
		{
			_transactionID=transactionID;
		}

		private void Load()
		{
			if(!_isDataLoaded)
			{
				lock(_dataLock)
				{
					if(!_isDataLoaded)
					{
						LordaTor.DBUtility.Connection conn=GetConnection();
						string sqlString= LordaTor.DBUtility.SqlString.SelectTop(conn.Type,"Province","*","","",false,0,"ID");
						_data=conn.SelectTop(sqlString);
						// The flag is set only after the query returns, so a failing query is
						// retried on the next call.
						_isDataLoaded=true;
					}
				}
			}
		}

		public DataRow GetRow(byte id)
		{          
			Load();
			if(_data!=null)
			{
				// id is used as a 1-based row position: id 1 reads Rows[0].
				return _data.Rows[id-1];
			}else{
				return null;
			}

		}

		public DataTable GetTop()
		{
			Load();
			// This returns the shared cached table itself, so a change made by one caller is seen
			// by every later caller.
			return _data;
		}

	}
}
