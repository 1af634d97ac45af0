/*
 * Public-field record of a search keyword, its row count, index range and busy flag.
 */
using LordaTor.DBUtility;

namespace LordaTor.AdvertisementServer.DAL.Model
{
	/// <summary>
	/// SearchKeyword 
	/// </summary>
	public class SearchKeyword
	{
	    #region Model

		public string Keyword;
		public int RowsCount;
        public int EndIndex;
        /// <summary>
        /// New instances start busy, with BeginIndex 1 and EndIndex 0.
        /// </summary>
        public bool IsBusy = true;
        public int BeginIndex = 1;

		#endregion Model
	}
}
