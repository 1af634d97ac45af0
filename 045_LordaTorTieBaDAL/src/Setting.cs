/*
 * Caches the Setting row with ID 1 in a static DataRow shared by all instances and serves the site
 * settings from it. GetRow and the size getters call Load, which queries the database only while
 * that cache is null. Update writes the given values to the row with the given ID and leaves the
 * cache null for the next read. Each instance opens its own connection on first use, bound to a
 * transaction when it is constructed with a non-zero ID.
 */
using System;
using System.Data;
using LordaTor.DBUtility;
using LordaTor.TieBa.DAL.Model;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.DAL
{
	// DAL 类。
	public class Setting
	{
		#region Fields

		/// <summary>
		/// Null until the first read and again after each Update; holds the columns listed in Load.
		/// </summary>
		private static DataRow _data;

		private int _transactionID;
		private Connection _connection;

		#endregion

		#region Constructors

		public Setting()
		{
		}

		public Setting(int transactionID)
		{
			_transactionID = transactionID;
		}

		#endregion

		#region Private methods

		private Connection GetConnection()
		{
			if (_connection == null)
			{
				if (_transactionID == 0)
				{
					_connection = ConnectionPool.GetConnection("hailitieba");
				}
				else
				{
					_connection = ConnectionPool.GetConnection("hailitieba",
						_transactionID);
				}
			}

			return _connection;
		}

        private void Load()
        {
            if (_data == null)
            {
                Connection connection = GetConnection();

				// Callers read these by column name; the size getters expect BoardUploadSize and
				// the three MaxUpload columns to come back as double.
				const string Columns = "About,BoardUploadSize,CloseReason,Copyright,Description,EnableApplyBoardManager,EnableCreateBoard,ICP,IsOpened,Keywords,MaxUploadImageFileSize,MaxUploadMediaFileSize,MaxUploadOtherFileSize,SiteName,Title,TrackingCodes";
                // Reads the row whose ID is 1.
                string sqlString = SqlString.SelectRow(connection.Type, "Setting", Columns, "ID" + "=" + FieldValue.Int(connection.Type, 1), "", "ID");
                _data = connection.SelectRow(sqlString);
            }
        }

		#endregion

		#region Public methods
		
        /// <summary>
        /// The cached row is dropped before and after the write, so the next read reloads the saved
        /// values from the database.
        /// </summary>
        public int Update(int id, string about, double boardUploadSize, string closeReason, string copyright, string description, bool enableApplyBoardManager, bool enableCreateBoard, string icp, bool isOpened, string keywords, double maxUploadImageFileSize, double maxUploadMediaFileSize, double maxUploadOtherFileSize, string siteName, string title, string trackingCodes)
        {
            if (_data != null)
            {
                // Disposes the row's table before the cached row is dropped.
                _data.Table.Dispose();
                _data = null;
            }

            Connection connection = GetConnection();
            string sqlString = SqlString.Update(connection.Type, "Setting", new string[] 
			{
                "About",
				"BoardUploadSize",
				"CloseReason",
				"Copyright",
				"Description",
				"EnableApplyBoardManager",
				"EnableCreateBoard",
				"ICP",
				"IsOpened",
				"Keywords",
				"MaxUploadImageFileSize",
				"MaxUploadMediaFileSize",
				"MaxUploadOtherFileSize",
				"SiteName",
				"Title",
				"TrackingCodes",
            }, new string[] 
			{
				FieldValue.String(connection.Type, about),
				FieldValue.Double(connection.Type, boardUploadSize),
				FieldValue.String(connection.Type, closeReason),
				FieldValue.String(connection.Type, copyright),
				FieldValue.String(connection.Type, description),
				FieldValue.Bool(connection.Type, enableApplyBoardManager),
				FieldValue.Bool(connection.Type, enableCreateBoard),
				FieldValue.String(connection.Type, icp),
				FieldValue.Bool(connection.Type, isOpened),
				FieldValue.String(connection.Type, keywords),
				FieldValue.Double(connection.Type, maxUploadImageFileSize),
				FieldValue.Double(connection.Type, maxUploadMediaFileSize),
				FieldValue.Double(connection.Type, maxUploadOtherFileSize),
				FieldValue.String(connection.Type, siteName),
				FieldValue.String(connection.Type, title),
				FieldValue.String(connection.Type, trackingCodes),
				}, "ID="+FieldValue.Int(connection.Type, id)
			);

            int result = connection.Update(sqlString);
            _data = null;
            return result;
        }

		/// <summary>
		/// Unboxes straight to Double, so the column must hold a double; a DBNull value would throw
		/// InvalidCastException.
		/// </summary>
		public double GetBoardUploadSize(int id)
		{
			return (Double)GetRow(id)["BoardUploadSize"];
		}
		
		public double GetMaxUploadImageFileSize(int id)
		{
			return (Double)GetRow(id)["MaxUploadImageFileSize"];
		}
		
		public double GetMaxUploadMediaFileSize(int id)
		{
			return (Double)GetRow(id)["MaxUploadMediaFileSize"];
		}
		
		public double GetMaxUploadOtherFileSize(int id)
		{
			return (Double)GetRow(id)["MaxUploadOtherFileSize"];
		}
		
		/// <summary>
		/// Returns the shared cached row itself, loading it first if the cache is null.
		/// </summary>
		public DataRow GetRow(int id)
		{
			Load();

			return _data;
		}
		
		#endregion
	}
}
