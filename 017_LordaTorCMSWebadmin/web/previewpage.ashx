<%@ WebHandler Language="C#" Class="CMSBSDevelopPreviewPage" %>

/// <summary>
/// 模板预览页面：模板编辑页面把本文件复制为所在目录的 previewpage.ashx，按站点首页、频道或文章预览（LordaTor.CMSBSDevelop.Web）
/// </summary>
public class CMSBSDevelopPreviewPage : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public void ProcessRequest(System.Web.HttpContext context)
    {
        //从所在目录回到应用程序根目录的相对路径
        string path = context.Request.AppRelativeCurrentExecutionFilePath;
        string applicationPath = "";
        for (int i = 2; i < path.Length; i++)
        {
            if (path[i] == '/')
            {
                applicationPath += "../";
            }
        }
        new LordaTor.CMSBSDevelop.Web.PreviewPage(applicationPath, applicationPath + "app_data/template/");
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
