/*
 * Builds SQL text for the InfoSource table with the SqlString and FieldValue helpers and runs it
 * on a pooled connection. Each value is formatted for the connection's database type. The
 * constructor fetches the connection once, either on its own or tied to a transaction id, and
 * every method reuses it. To put several calls in one transaction, construct with the same id that
 * Utilty's Begin, Commit and Rollback methods take for the same connection name.
 */
using System;
using System.Data;
using LordaTor.DBUtility;

namespace LordaTor.SearchEngineRobot.DAL
{

	/// <summary>
	/// 表InfoSource的数据访问对象
	/// </summary>
	public class InfoSource
	{
		/// <summary>
		/// Shared by every method: its Type picks the SQL dialect for both the statement builders
		/// and the value formatting, and the statements run through it.
		/// </summary>
		private Connection _connection;


		/// <summary>
		/// 初始化类的新实例
		/// </summary>
		public InfoSource()
		{
			// Fetched by name only, so the calls made through this instance are not tied to a
			// transaction id.
			_connection = ConnectionPool.GetConnection( "hailisearchenginerobot" );
		}

		
		/// <summary>
		/// 初始化类的新实例
		/// </summary>
		/// <param name="transactionID"></param>
		public InfoSource( int transactionID )
		{
			// Passing the transaction id lets these statements join the transaction that Utilty
			// starts with the same id.
			_connection = ConnectionPool.GetConnection( "hailisearchenginerobot" , transactionID );
		}

		
		/// <summary>
		/// 添加
		/// </summary>
		/// <param name="author"></param>
		/// <param name="cityID"></param>
		/// <param name="contentRegex"></param>
		/// <param name="createDateRegex"></param>
		/// <param name="imageUrlRegex"></param>
		/// <param name="isOpened"></param>
		/// <param name="linkUrl"></param>
		/// <param name="linkUrlRegex"></param>
		/// <param name="maxSearchPageCount"></param>
		/// <param name="minSearchPageCount"></param>
		/// <param name="pageCountRegex"></param>
		/// <param name="provinceID"></param>
		/// <param name="timeout"></param>
		/// <param name="titleRegex"></param>
		/// <param name="validityDays"></param>
		/// <returns>添加的数目（1或0）</returns>
		public int Add( string author , short cityID , string contentRegex , string createDateRegex , string imageUrlRegex , bool isOpened , string linkUrl , string linkUrlRegex , int maxSearchPageCount , int minSearchPageCount , string pageCountRegex , byte provinceID , int timeout , string titleRegex , int validityDays )
		{
			// The two arrays are parallel: the nth column name goes with the nth formatted value.
			// A new column must be added at the same position in both arrays, or values land in
			// the wrong columns.
			string sql = SqlString.Insert( _connection.Type , "InfoSource" , new string[] { "Author" , "CityID" , "ContentRegex" , "CreateDateRegex" , "ImageUrlRegex" , "IsOpened" , "LinkUrl" , "LinkUrlRegex" , "MaxSearchPageCount" , "MinSearchPageCount" , "PageCountRegex" , "ProvinceID" , "Timeout" , "TitleRegex" , "ValidityDays" } , new string[] { FieldValue.String( _connection.Type , author ) , FieldValue.Int( _connection.Type , cityID ) , FieldValue.String( _connection.Type , contentRegex ) , FieldValue.String( _connection.Type , createDateRegex ) , FieldValue.String( _connection.Type , imageUrlRegex ) , FieldValue.Bool( _connection.Type , isOpened ) , FieldValue.String( _connection.Type , linkUrl ) , FieldValue.String( _connection.Type , linkUrlRegex ) , FieldValue.Int( _connection.Type , maxSearchPageCount ) , FieldValue.Int( _connection.Type , minSearchPageCount ) , FieldValue.String( _connection.Type , pageCountRegex ) , FieldValue.Int( _connection.Type , provinceID ) , FieldValue.Int( _connection.Type , timeout ) , FieldValue.String( _connection.Type , titleRegex ) , FieldValue.Int( _connection.Type , validityDays ) } );
			// Returns the count reported by the connection's Insert, which the doc comment gives
			// as 1 or 0.
			return _connection.Insert( sql );
		}

		
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="id"></param>
		/// <param name="author"></param>
		/// <param name="cityID"></param>
		/// <param name="contentRegex"></param>
		/// <param name="createDateRegex"></param>
		/// <param name="imageUrlRegex"></param>
		/// <param name="isOpened"></param>
		/// <param name="linkUrl"></param>
		/// <param name="linkUrlRegex"></param>
		/// <param name="maxSearchPageCount"></param>
		/// <param name="minSearchPageCount"></param>
		/// <param name="pageCountRegex"></param>
		/// <param name="provinceID"></param>
		/// <param name="timeout"></param>
		/// <param name="titleRegex"></param>
		/// <param name="validityDays"></param>
		/// <returns>更新的数目（1或0）</returns>
		public int Update( int id , string author , short cityID , string contentRegex , string createDateRegex , string imageUrlRegex , bool isOpened , string linkUrl , string linkUrlRegex , int maxSearchPageCount , int minSearchPageCount , string pageCountRegex , byte provinceID , int timeout , string titleRegex , int validityDays )
		{
			// Sets the same columns in the same order as Add, but the ID column is not among them.
			// The condition limits the change to the row with that ID, so an unknown id changes
			// nothing.
			string sql = SqlString.Update( _connection.Type , "InfoSource" , new string[] { "Author" , "CityID" , "ContentRegex" , "CreateDateRegex" , "ImageUrlRegex" , "IsOpened" , "LinkUrl" , "LinkUrlRegex" , "MaxSearchPageCount" , "MinSearchPageCount" , "PageCountRegex" , "ProvinceID" , "Timeout" , "TitleRegex" , "ValidityDays" } , new string[] { FieldValue.String( _connection.Type , author ) , FieldValue.Int( _connection.Type , cityID ) , FieldValue.String( _connection.Type , contentRegex ) , FieldValue.String( _connection.Type , createDateRegex ) , FieldValue.String( _connection.Type , imageUrlRegex ) , FieldValue.Bool( _connection.Type , isOpened ) , FieldValue.String( _connection.Type , linkUrl ) , FieldValue.String( _connection.Type , linkUrlRegex ) , FieldValue.Int( _connection.Type , maxSearchPageCount ) , FieldValue.Int( _connection.Type , minSearchPageCount ) , FieldValue.String( _connection.Type , pageCountRegex ) , FieldValue.Int( _connection.Type , provinceID ) , FieldValue.Int( _connection.Type , timeout ) , FieldValue.String( _connection.Type , titleRegex ) , FieldValue.Int( _connection.Type , validityDays ) } , "ID=" + FieldValue.Int( _connection.Type , id ) );
			return _connection.Update( sql );
		}

		/// <summary>
		/// Changes only LinkUrl for that ID and leaves every other column as it was.
		/// </summary>
		public int Update( int id , string linkUrl )
		{
			string sql = SqlString.Update( _connection.Type , "InfoSource" , new string[] { "LinkUrl" } , new string[] { FieldValue.String( _connection.Type , linkUrl ) } , "ID=" + FieldValue.Int( _connection.Type , id ) );
			return _connection.Update( sql );
		}


		/// <summary>
		/// 删除
		/// </summary>
		/// <returns>删除的数目（1或0）</returns>
		public int Delete( int id )
		{
			// Only the row whose ID equals id can match, so the count is 1 or 0.
			string sql = SqlString.Delete( _connection.Type , "InfoSource" , "ID=" + FieldValue.Int( _connection.Type , id ) );
			return _connection.Delete( sql );
		}


		/// <summary>
		/// 删除
		/// </summary>
		/// <returns>删除的数目</returns>
		public int Delete( int[] ids )
		{
			// The formatted ids go inside one "ID in(...)" condition, so a single statement
			// removes every matching row and returns how many were removed.
			string sql = SqlString.Delete( _connection.Type , "InfoSource" , "ID in(" + FieldValue.Ints( _connection.Type , ids ) + ")" );
			return _connection.Delete( sql );
		}


		/// <summary>
		/// 获取已经打开的采集信息
		/// </summary>
		/// <returns>已经打开的采集信息</returns>
		public DataTable GetOpenedTop( int minCityID , int minProvinceID )
		{
			// Selects opened rows at or after a (province, city) position, ordered by province and
			// then city, so a caller can resume a scan from there. Example with minProvinceID=3
			// and minCityID=40: rows (3,40), (3,41) and (4,1) match, while (3,39) and (2,99) do
			// not.
			string sql = SqlString.SelectTop( _connection.Type , "InfoSource" , "*" , "IsOpened=" + FieldValue.Bool( _connection.Type , true ) + " and (ProvinceID>" + FieldValue.Int( _connection.Type , minProvinceID ) + " or (ProvinceID=" + FieldValue.Int( _connection.Type , minProvinceID ) + " and CityID>=" + FieldValue.Int( _connection.Type , minCityID ) + "))" , "ProvinceID asc,CityID asc" , false , 0 , "ID" );
			return _connection.SelectTop( sql );
		}

		public string GetAuthor( int id )
		{
			// Reads the single Author value for the row with this ID and returns it as a string.
			string sql = SqlString.SelectValue( _connection.Type , "InfoSource" , "Author" , "ID=" + FieldValue.Int( _connection.Type , id ) , "" , "ID" );
			return _connection.SelectString( sql );
		}

		public bool Exist( string linkUrl )
		{
			// Looks up an ID by exact LinkUrl. Only the presence of a value matters, not the ID
			// itself.
			string sql = SqlString.SelectValue( _connection.Type , "InfoSource" , "ID" , "LinkUrl=" + FieldValue.String( _connection.Type , linkUrl ) , "" , "ID" );
			// Any non-null result counts as a match.
			if( _connection.SelectString( sql ) != null )
				return true;
			return false;
		}

		public bool Exist( string author, short cityID )
		{
			// A match needs both the author and the city to equal the given values, so one author
			// may appear once per city.
			string sql = SqlString.SelectValue( _connection.Type , "InfoSource" , "ID" , "Author=" + FieldValue.String( _connection.Type , author ) + " and CityID=" + FieldValue.Int( _connection.Type , cityID ) , "" , "ID" );
			if( _connection.SelectString( sql ) != null )
				return true;
			return false;
		}

	}
}
