#region using
using System.Data;
using LordaTor.AdvertisementServer.DAL;
#endregion

namespace LordaTor.AdvertisementServer.BLL
{
	/// <summary>
	/// Utility
	/// </summary>
	/// <version>1.0</version>
	public class Utility
	{
		#region GetAdvertisementValidTextTop
		/// <summary>
		/// 得到广告内容
		/// </summary>
		/// <param name="top">top</param>
		/// <returns>广告内容</returns>
		public static DataTable GetAdvertisementValidTextTop(int top)
		{
			// A plain pass-through that creates a new data-access Advertisement on every call and
			// shares no state.
			Advertisement _advertisement = new Advertisement();
			return _advertisement.GetValidTextTop(top);
		}

		/// <summary>
		/// 得到广告内容
		/// </summary>
		/// <param name="keyword">keyword</param>
		/// <param name="top">top</param>
		/// <returns>广告内容</returns>
		public static DataTable GetAdvertisementValidTextTop(string keyword, int top)
		{
			// Any filtering by keyword happens in the data layer, and this method adds no checks
			// of its own.
			Advertisement _advertisement = new Advertisement();
			return _advertisement.GetValidTextTop(keyword, top);
		}
		#endregion
		#region GetAdvertisementValidMediaTop
		/// <summary>
		/// 得到广告媒体
		/// </summary>
		/// <param name="top">top</param>
		/// <returns>广告媒体</returns>
		public static DataTable GetAdvertisementValidMediaTop(int top)
		{
			// A plain pass-through that creates a new data-access Advertisement on every call.
			Advertisement _advertisement = new Advertisement();
			return _advertisement.GetValidMediaTop(top);
		}

		/// <summary>
		/// 得到广告媒体
		/// </summary>
		/// <param name="keyword">keyword</param>
		/// <param name="top">top</param>
		/// <returns>广告媒体</returns>
		public static DataTable GetAdvertisementValidMediaTop(string keyword, int top)
		{
			// Any filtering by keyword happens in the data layer, and this method adds no checks
			// of its own.
			Advertisement _advertisement = new Advertisement();
			return _advertisement.GetValidMediaTop(keyword, top);
		}
		#endregion
	}
}
