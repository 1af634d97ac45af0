namespace LordaTor.FileServer.DAL
{
	/// <summary>
	/// 站点网址服务器类型(存于 FileServer{站点ID}.Type;3 图片、4 媒体、5 其它)
	/// </summary>
	public enum SiteTypes
	{
		/// <summary>网页服务器</summary>
		Url = 1,
		/// <summary>WAP网页服务器</summary>
		WapUrl = 2
	}
}

namespace LordaTor.FileServer.Enum
{
	/// <summary>
	/// 文件服务器模式(存于 FileServer{站点ID}.Mode)
	/// </summary>
	public enum ServerMode
	{
		/// <summary>FTP服务器</summary>
		Ftp = 1,
		/// <summary>相对站点默认服务器</summary>
		RelativeSiteRoot = 2,
		/// <summary>相对应用程序目录</summary>
		RelativeApplication = 3
	}
}
