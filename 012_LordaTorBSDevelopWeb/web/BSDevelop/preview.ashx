<%@ WebHandler Language="C#" Class="BSDevelopPreviewPage" %>

/// <summary>
/// 调试页面：编辑页面把本文件复制为模板所在目录的 previewpage.ashx
/// </summary>
public class BSDevelopPreviewPage : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public void ProcessRequest(System.Web.HttpContext context)
    {
        context.Response.Charset = "utf-8";
        //从所在目录回到应用程序根目录(即模板根目录)的相对路径
        string path = context.Request.AppRelativeCurrentExecutionFilePath;
        string applicationPath = "";
        for (int i = 2; i < path.Length; i++)
        {
            if (path[i] == '/')
            {
                applicationPath += "../";
            }
        }
        new LordaTor.BSDevelop.Web.PreviewPage(applicationPath, applicationPath);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
