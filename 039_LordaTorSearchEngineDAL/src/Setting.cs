/*
 * Caches the settings row with ID 1 in static fields shared by every instance, loading it lazily
 * under one lock. The FilterKeywords and HotKeywords columns are split into line arrays and
 * one-column DataTables. Each getter calls Load, which queries the database only while the cached
 * row is null. Update writes a settings row and then discards the cached row, so the next getter
 * reloads every cached value.
 */
namespace LordaTor.SearchEngine.DAL
{
    using System;
	using System.Data;
    using LordaTor.DBUtility;

    /// <summary>
    /// Setting
    /// </summary>
    public class Setting
    {
		/// <summary>
		/// A null value means not loaded. Load decides whether to refresh all the static caches by
		/// this field alone.
		/// </summary>
		private static DataRow _data;
		private static string[] _filterKeywords;
		private static string[] _hotKeywords;
		private static DataTable _filterKeywordData;
		private static DataTable _hotKeywordData;
		private static readonly object _syncRoot = new object();
		/// <summary>
		/// Zero, the default left by the parameterless constructor, selects a connection without a
		/// transaction ID.
		/// </summary>
		private int _transactionID;
        private LordaTor.DBUtility.Connection _connection;
		
		#region 构造函数
		
		public Setting()
		{
		}
		
		public Setting(int transactionID)
		{
			_transactionID = transactionID;
		}
		
		#endregion 构造函数
		
		#region GetConnection
		
		/// <summary>
		/// Creates the connection on first use and keeps it for this instance; unlike the caches,
		/// it is not shared between instances.
		/// </summary>
		private Connection GetConnection()
		{
			if (_connection == null)
			{
				if (_transactionID == 0)
					_connection = ConnectionPool.GetConnection("hailisearchengine");
				else
					_connection = ConnectionPool.GetConnection("hailisearchengine", _transactionID);
			}
			return _connection;
		}
		
		#endregion GetConnection
		
		#region Load

		private void Load()
		{
			lock (_syncRoot)
			{
			if (_data == null)
			{
				Connection connection = GetConnection();
				
				string sqlString = SqlString.SelectRow(connection.Type,
					"Setting", "About,CloseReason,Copyright,Description,ICP,IsOpened,Keywords,Menu,SiteName,Title,TrackingCodes", "ID=" + FieldValue.Int(connection.Type, 1), "", "ID");
				_data = connection.SelectRow(sqlString);
				
				sqlString = SqlString.SelectValue(connection.Type,
					"Setting", "FilterKeywords", "ID=" + FieldValue.Int(connection.Type, 1), "", "ID");
				string keywords = connection.SelectString(sqlString);
				// Splits on CR LF and drops empty entries, so "a\r\n\r\nb" gives ["a", "b"]. Lines
				// separated by a bare LF stay together in one entry.
				_filterKeywords = keywords.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
				if (_filterKeywords != null)
				{
					// The same DataTable is cleared and refilled on reload, so a caller holding it
					// sees its rows replaced.
					if (_filterKeywordData == null)
					{
						_filterKeywordData = new DataTable("datatable");
						_filterKeywordData.Columns.Add("Title");
					}
					else
					{
						_filterKeywordData.Clear();
					}
					for (int i = 0; i < _filterKeywords.Length; i++)
						_filterKeywordData.Rows.Add(new object[]{_filterKeywords[i]});
				}

				sqlString = SqlString.SelectValue(connection.Type,
					"Setting", "HotKeywords", "ID=" + FieldValue.Int(connection.Type, 1), "", "ID");
				keywords = connection.SelectString(sqlString);
				_hotKeywords = keywords.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
				if (_hotKeywords != null)
				{
					if (_hotKeywordData == null)
					{
						_hotKeywordData = new DataTable("datatable");
						_hotKeywordData.Columns.Add("Title");
					}
					else
					{
						_hotKeywordData.Clear();
					}
					for (int i = 0; i < _hotKeywords.Length; i++)
						_hotKeywordData.Rows.Add(new object[]{_hotKeywords[i]});
				}
			}
			}
		}
		
		#endregion Load
		
		#region 修改

	    public int Update(int id, string about, string closeReason, string copyright, string description, string filterKeywords, string hotKeywords, string icp, bool isOpened, string keywords, string menu, string siteName, string title, string trackingCodes)
	    {
			Connection connection = GetConnection();

			#region SqlString
			
	        string sqlString = SqlString.Update(connection.Type,
				"Setting", new string[] { "About", "CloseReason", "Copyright", "Description", "FilterKeywords", "HotKeywords", "ICP", "IsOpened", "Keywords", "Menu", "SiteName", "Title", "TrackingCodes" },
				new string[] { FieldValue.String(connection.Type, about), FieldValue.String(connection.Type, closeReason), FieldValue.String(connection.Type, copyright), FieldValue.String(connection.Type, description), FieldValue.String(connection.Type, filterKeywords), FieldValue.String(connection.Type, hotKeywords), FieldValue.String(connection.Type, icp), FieldValue.Bool(connection.Type, isOpened), FieldValue.String(connection.Type, keywords), FieldValue.String(connection.Type, menu), FieldValue.String(connection.Type, siteName), FieldValue.String(connection.Type, title), FieldValue.String(connection.Type, trackingCodes) }, "ID=" + FieldValue.Int(connection.Type, id));

			#endregion SqlString
			
			int updatedRows = connection.Update(sqlString);
			// Discarding the cached row after the write makes the next Load re-read the settings
			// and rebuild both keyword arrays and tables.
			lock (_syncRoot)
			{
				if (_data != null)
				{
					_data.Table.Dispose();
					_data = null;
				}
			}
			return updatedRows;
	    }

		#endregion
		
		public DataTable GetFilterKeywordTop(int id)
		{
			Load();
			return _filterKeywordData;
		}
		
		public DataTable GetHotKeywordTop(int id)
		{
			Load();
			return _hotKeywordData;
		}
		
		public DataRow GetRow(int id)
		{
			// Load takes this same lock again inside; Monitor locks are reentrant, so the nested
			// lock does not block.
			lock (_syncRoot)
			{
				Load();
				return _data;
			}
		}

		public string[] GetFilterKeywords(int id)
		{
			Load();
			return _filterKeywords;
		}

		public string[] GetHotKeywords(int id)
		{
			Load();
			return _hotKeywords;
		}
    }
}
