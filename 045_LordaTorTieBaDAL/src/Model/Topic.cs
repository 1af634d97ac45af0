using System;

namespace LordaTor.TieBa.DAL.Model 
{
	/// <summary>
	/// 话题数据结构
	/// </summary>
	internal class Topic
	{

		/// <summary>
		/// 话题ID
		/// </summary>
		public int ID;
		/// <summary>
		/// 标题
		/// </summary>
		public string Title;
		/// <summary>
		/// 小写标题(用于搜索)
		/// </summary>
		public string LowerTitle;
		/// <summary>
		/// 图片url
		/// </summary>
		public string ImageUrl;
		/// <summary>
		/// 用户ID
		/// </summary>
		public int UserID;
		/// <summary>
		/// 版块ID
		/// </summary>
		public int BoardID;
		/// <summary>
		/// 审核状态
		/// </summary>
		public bool IsPassed;
		/// <summary>
		/// 是否公开
		/// </summary>
		public bool IsOpened;
		/// <summary>
		/// 发表时间
		/// </summary> 
        public DateTime CreateDate;

        /// <summary>
        /// Plain field holder with no behaviour; every field keeps its type default until set, so
        /// ID and UserID start at zero and the strings start null.
        /// </summary>
        public Topic()
        {
        }
    }
}
