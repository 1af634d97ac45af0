/*
 * Produces a fixed script fragment that reloads the parent window at once and again two seconds
 * later. Both public methods refill the shared Result buffer through Load and return that same
 * builder, so a caller holding an earlier result sees it replaced.
 */
using System.Text;
using System.Collections.Generic;
using System.Web.SessionState;
using System.Web.Security;
using LordaTor;
using LordaTor.WebUtility;
namespace LordaTor.TieBa.Web.user 
{
    public class closedialog
     {
         public StringBuilder Result = new StringBuilder(93);
         
             public closedialog()
             {
			}
		/// <summary>
        /// 模板引擎中的控件解析方法
        /// </summary>
        /// <returns></returns>
        public StringBuilder GenerateActivePage()
        {
            Load();
            return Result;
        }
        /// <summary>
        /// 模板引擎中的控件解析方法
        /// </summary>
        /// <param name="fileName">页面名称,不包含路径,与原文件名相同</param>
        /// <param name="extension">页面扩展名</param>
        /// <returns></returns>
        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            Load();
            // An extension of ".html" yields "closedialog.html".
            fileName = "closedialog" + extension;
            return Result;
        }
        private void Load()
        {
        	StringBuilder sbStringResult = Result;
        	// Clearing first keeps repeated calls from appending the script twice.
        	if(sbStringResult.Length > 0)
        	{
        		sbStringResult.Remove(0, sbStringResult.Length);
        	}
// The setTimeout call reloads the parent a second time after 2000 ms.
sbStringResult.Append("<script>\r\nparent.location.reload();\r\nsetTimeout(\"parent.location.reload();\",2000) \r\n</script>");
        }
	}
	
}
