/*
 * Caches the whole City table in static fields on first use and serves lookups by city and by
 * province from memory. Load fills the cache once under a double-checked lock, using the
 * connection of whichever instance calls first. After that, every instance shares the same tables
 * and arrays. Each public method calls Load before reading, and both kinds of id are used as
 * 1-based positions.
 */
using System;
using System.Data;

namespace LordaTor.Region.DAL
{
	public class City
	{
		private static DataTable _data;
		private static DataTable[] _citys;
		private static short[][] _cityIDs;

		private static bool _isDataLoaded=false;
		private static readonly object _dataLock = new object();

		private int _transactionID;
		private LordaTor.DBUtility.Connection _connection=null;
		/// <summary>
		/// The connection is fetched lazily and kept per instance. A non-zero transaction ID asks
		/// the pool for the connection bound to that transaction.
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

		public City()
		{
		}

		public City(int transactionID)
		{
			_transactionID=transactionID;
		}

		private void Load()
		{
			if(!_isDataLoaded)
			{
				lock(_dataLock)
				{
					// The second check inside the lock keeps two threads that both saw false from
					// loading the data twice.
					if(!_isDataLoaded)
					{
						LordaTor.DBUtility.Connection conn=GetConnection();
						string sqlString= LordaTor.DBUtility.SqlString.SelectTop(conn.Type,"City","*","","",false,0,"ID");
						_data=conn.SelectTop(sqlString);

						// The count of 30 provinces is fixed; ProvinceID must fall in
						// 1..30; every row of the table is read.
						_cityIDs=new short[30][];
						// The first pass only counts rows per province, so each ID array can be
						// sized exactly; for example, rows with ProvinceID 3, 3, 5 give
						// cityCount[2]=2 and cityCount[4]=1.
						byte []cityCount=new byte[30];
						for(short i=0;i<_data.Rows.Count;i++)
						{
							cityCount[byte.Parse(_data.Rows[i]["ProvinceID"].ToString())-1]++;
						}
						_citys=new DataTable[30];
						for(byte i=0;i<30;i++)
						{
							_citys[i]=new DataTable("List");
							_citys[i].Columns.Add("ID");
							_citys[i].Columns.Add("Name");
							_cityIDs[i]=new short[cityCount[i]];
							// The count is reset so the second pass can reuse it as the next free
							// slot in that province's array.
							cityCount[i]=0;
						}

						byte provinceID;
						for(short i=0;i<_data.Rows.Count;i++)
						{
							provinceID=byte.Parse(_data.Rows[i]["ProvinceID"].ToString());
							// Rows are placed in table order, so a province's ID array and its
							// list table hold the same cities at the same positions.
							_cityIDs[provinceID-1][cityCount[provinceID-1]]=short.Parse(_data.Rows[i]["ID"].ToString());
							DataRow row=_citys[provinceID-1].NewRow();
							row["ID"]=_data.Rows[i]["ID"];
							row["Name"]=_data.Rows[i]["Name"];
							_citys[provinceID-1].Rows.Add(row);
							cityCount[provinceID-1]++;
						}

						// The flag is set last, so an exception during loading leaves it false and
						// the next call loads again.
						_isDataLoaded=true;
					}
				}
			}
		}

		public short[] GetIDs(byte provinceID)
		{          
			Load();
			return _cityIDs[provinceID-1];

		}

		public byte GetProvinceID(short id)
		{          
			Load();
			// Row position id-1 is read as the city with that ID, so id 1 reads Rows[0].
			return System.Convert.ToByte(_data.Rows[id-1]["ProvinceID"]);
		}

		public DataRow GetRow(short id)
		{          
			Load();
			if(_data!=null)
			{
				return _data.Rows[id-1];
			}else{
				return null;
			}

		}

		public DataTable GetTop(byte provinceID)
		{
			Load();
			if(_citys!=null)
			{
				return _citys[provinceID-1];
			}else{
				return null;
			}
		}
	}
}
