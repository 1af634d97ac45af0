<%@ WebHandler Language="C#" Class="BSDevelopSelectFile" %>

/// <summary>
/// 开发平台页面：应用程序根目录即模板根目录
/// </summary>
public class BSDevelopSelectFile : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public void ProcessRequest(System.Web.HttpContext context)
    {
        context.Response.Charset = "utf-8";
        new LordaTor.BSDevelop.Web.SelectFile("../", "../");
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
