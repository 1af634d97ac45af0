/*
 * Builds a fixed script fragment that reloads the parent window immediately and again after two
 * seconds; both generate methods refill the shared Result buffer, and the static variant also
 * names the file.
 */
using System.Collections.Generic;
using System.Text;


using System.Web;
using System.Web.SessionState;
namespace LordaTor.SearchEngine.Web.admin
{
    public class closedialog
    {
        /// <summary>
        /// Callers receive this same instance, so a later generate call rewrites text they already
        /// hold.
        /// </summary>
        public StringBuilder Result = new StringBuilder(93);

        public closedialog() { }

        public StringBuilder GenerateActivePage()
        {
            Load();
            return Result;
        }

        public StringBuilder GenerateStaticPage(out string fileName, string extension)
        {
            Load();
            fileName = "closedialog" + extension;
            return Result;
        }

        private void Load()
        {
            StringBuilder result = Result;
            // Emptying first keeps repeated calls from appending a second copy of the script.
            if (result.Length > 0) { result.Remove(0, result.Length); }

            result.Append(@"<script>
parent.location.reload();
setTimeout(""parent.location.reload();"",2000) 
</script>");
        }
    }
}
