<%@ WebHandler Language="C#" Class="BSDevelopEdit" %>

/// <summary>
/// 开发平台页面：应用程序根目录即模板根目录
/// </summary>
public class BSDevelopEdit : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public void ProcessRequest(System.Web.HttpContext context)
    {
        context.Response.Charset = "utf-8";
        new LordaTor.BSDevelop.Web.Edit("../", "../");
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
