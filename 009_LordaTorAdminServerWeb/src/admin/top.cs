namespace LordaTor.AdminServer.Web.admin
{
	/// <summary>
	/// admin/top.ashx(框架页 index.ashx 引用的地址)由 AccountBarPage 生成
	/// </summary>
	public class top : AccountBarPage
	{
		public top(string physicalApplicationPath) : base(physicalApplicationPath)
		{
		}
	}
}
