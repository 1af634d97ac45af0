/*
 * Sends an account's photo as GIF bytes that the UserServer BLL returns for the `id` query value.
 * The page framework fills `QueryStringid` before calling `GenerateActivePage`.
 */
using System.Text;
using System.Web;

namespace LordaTor.UserServer.Web
{
    /// <summary>
    /// 账号头像 getaccountphoto.ashx?id=:输出账号的 gif 头像,没有时输出 images/photo.gif
    /// </summary>
    public class getaccountphoto
    {
        private string _physicalApplicationPath;
        public StringBuilder Result = new StringBuilder();
        public string QueryStringid;

        public getaccountphoto(string physicalApplicationPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
        }

        public StringBuilder GenerateActivePage()
        {
            int id;
            // A missing or non-numeric id leaves `id` at 0, and 0 is passed on.
            int.TryParse(QueryStringid, out id);
            HttpContext.Current.Response.ContentType = "image/gif";
            HttpContext.Current.Response.BinaryWrite(LordaTor.UserServer.BLL.Utility.GetAccountPhoto(_physicalApplicationPath, id));
            // `Result` stays empty, so the framework appends nothing after the image bytes.
            return Result;
        }
    }
}
