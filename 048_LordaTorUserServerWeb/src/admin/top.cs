namespace LordaTor.UserServer.Web.admin
{
    /// <summary>
    /// admin/top.ashx(框架页 index.ashx 引用的地址)由 TopPage 生成
    /// </summary>
    public class top : TopPage
    {
        public top(string physicalApplicationPath) : base(physicalApplicationPath)
        {
        }
    }
}
