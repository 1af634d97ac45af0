/*
 * Produces a fixed script that reloads the parent window at once and again after 2000
 * milliseconds. Both generate methods rebuild the shared Result builder through Load and return
 * that same instance.
 */
using System.Text;
using System.Web;

namespace LordaTor.AdvertisementServer.Web.admin
{
  /// <summary>
  /// 页面:closedialog
  /// </summary>
  public class closedialog
  {
    /// <summary>
    /// 获取生成的代码。
    /// </summary>
    public StringBuilder Result = new StringBuilder(93);

    public closedialog()
    {
    }

    /// <summary>
    /// 获取生成的代码。
    /// </summary>
    public StringBuilder GenerateActivePage()
    {
      this.Load();
      return Result;
    }

    /// <summary>
    /// 获取生成的代码。
    /// </summary>
    public StringBuilder GenerateStaticPage(out string fileName, string extension)
    {
      this.Load();
      fileName = "closedialog" + extension;
      return Result;
    }

    private void Load()
    {
      StringBuilder result = Result;
      // Clearing first stops repeated calls from stacking copies of the script in the reused
      // builder.
      if (result.Length > 0) { result.Remove(0, result.Length); }

      result.Append("<script>\r\nparent.location.reload();\r\nsetTimeout(\"parent.location.reload();\",2000) \r\n</script>");
    }
  }
}
