namespace LordaTor.CMS.BLL
{
	/// <summary>
	/// 编辑人员频道权限操作编号(存于 Permissions{站点ID}.Operation;后台权限页使用 1 查看、2 编辑、3 审核、4 发布、5 撤稿、6 删除、7 评论管理、8 发布频道)
	/// </summary>
	public enum Operations : byte
	{
		/// <summary>管理频道(查看)</summary>
		ManageChannel = 1,
		/// <summary>添加信息(属于编辑)</summary>
		AddInfo = 2,
		/// <summary>编辑信息</summary>
		EditInfo = 2,
		/// <summary>审核信息</summary>
		CheckInfo = 3,
		/// <summary>发布信息</summary>
		PublishInfo = 4,
		/// <summary>删除信息</summary>
		DeleteInfo = 6,
		/// <summary>设置排序(后台无单独编号)</summary>
		SetTopNumber = 9,
		/// <summary>移动信息(后台无单独编号)</summary>
		Move = 10
	}
}

namespace LordaTor.CMS.Enum
{
	/// <summary>
	/// 频道类型(存于 Channel{站点ID}.Type)
	/// </summary>
	public enum ChannelType : byte
	{
		/// <summary>空频道</summary>
		Channel = 1,
		/// <summary>引用频道</summary>
		Quote = 2,
		/// <summary>文章频道</summary>
		Article = 3,
		/// <summary>单页频道</summary>
		Page = 4
	}
}
