/*
 * Builds a fixed script that reloads the parent window at once and again after two seconds,
 * returned directly or with a static file name.
 */
using System.Text;
namespace LordaTor.TieBa.Web.admin
{
	public class closedialog
	{
		public StringBuilder Result=new StringBuilder(93);

		public closedialog()
		{
		}
		public StringBuilder GenerateActivePage()
		{
			Load();
			return Result;
		}
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			Load();
			fileName="closedialog" + extension;
			return Result;
		}
		private void Load()
		{
			StringBuilder _sb=Result;
			if (_sb.Length > 0)
			{
				// Clears the shared buffer so repeated calls return one copy of the script rather
				// than appending it again.
				_sb.Remove(0,_sb.Length);
			} 
_sb.Append("<script>\r\nparent.location.reload();\r\nsetTimeout(\"parent.location.reload();\",2000) \r\n</script>");
		}
	}
}
