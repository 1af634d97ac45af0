/*
 * Produces a fixed script that reloads the parent window at once and again after two seconds;
 * applyboardmember redirects here to close its dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.Web
{
	public class closedialog
	{
        public StringBuilder Result = new StringBuilder(93);

        public closedialog()
        {
        }

        public StringBuilder GenerateActivePage()
        {
            this.Load();
            return this.Result;
        }

        public StringBuilder GenerateStaticPage(out String fileName, String extension)
        {
            this.Load();
            // For example, extension ".html" gives "closedialog.html".
            fileName = "closedialog" + extension;
            return this.Result;
        }

        private void Load()
        {
            StringBuilder result = this.Result;
            // The buffer is cleared so repeated calls do not stack the script.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            this.Control1(result);
        }

		private void Control1(StringBuilder result)
		{
			result.Append("<script>\r\nparent.location.reload();\r\nsetTimeout(\"parent.location.reload();\",2000) \r\n</script>");
		}
    }
}
