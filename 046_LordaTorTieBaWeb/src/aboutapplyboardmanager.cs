/*
 * Builds a fixed dialog page telling visitors that only members of a board can apply to manage it.
 * The page has one button, which closes the parent window's EasyMask dialog. Load clears Result,
 * runs Control1 and then appends the static markup. Control1 performs the site-open check and the
 * one-time server URL caching, so a closed site stops at its close reason.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.TieBa;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
	public class aboutapplyboardmanager
	{
		#region  Common

		private string _physicalApplicationPath = null;

		private DataRow _dataRow1 = null;

		private string _backUrl = "";

		/// <summary>
		/// Reused across calls: Load removes the old content before writing, and both Generate
		/// methods return this same StringBuilder.
		/// </summary>
		public StringBuilder Result = new StringBuilder(528);

		public aboutapplyboardmanager(string physicalApplicationPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
		}

		/// <summary>
		/// 执行动态页面。
		/// </summary>
		/// <returns></returns>
		public StringBuilder GenerateActivePage()
		{
			Load();
			return Result;
		}

		/// <summary>
		/// 执行静态页面。
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			Load();

			// The static file name is fixed, for example aboutapplyboardmanager.htm for ".htm".
			fileName = "aboutapplyboardmanager" + extension;
			return Result;
		}

		private void Load()
		{
			StringBuilder result = Result;
			if(result.Length > 0)
				result.Remove(0, result.Length);
			Control1(result);
			// This markup has no data fields, so once Control1 lets the request through, every
			// request gets the same text.
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n</head>\r\n<body>\r\n<div class=\"about\">\r\n只有本吧会员才可申请吧主哦~~<br/>\r\n加入会员,立刻申请吧主!\r\n</div>\r\n<div class=\"dialogbottom\">\r\n<button type=\"button\" onclick=\"parent.EasyMask.close();return false;\"> 确 定 </button>\r\n</div>\r\n</body>\r\n</html>");
		}

		#endregion

		#region  ControlsCreate

		private void Control1(StringBuilder result)
		{
result.Append("\r\n");
 			DataRow1(result); 
result.Append("\r\n");
 // Runs only while htiebaurl is missing from application state. The request URL, cut after its
 // last slash, is the base against which each serverurl from application.config is resolved.
 // Values already cached are not read again. htiebaurl is stored last, so an exception partway
 // through leads to another attempt on the next request.
 if(CurrentContext.GetApplication("htiebaurl")==null){string url=HttpContext.Current.Request.Url.AbsoluteUri;if(url.IndexOf('?')>-1)url=url.Substring(0,url.IndexOf('?'));url=url.Substring(0,url.LastIndexOf('/')+1);System.Xml.XmlDocument configDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");if(CurrentContext.GetApplication("adminservernextclienturl")==null){if(CurrentContext.GetApplication("adminserverurl")==null){string serverURL=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["adminserverurl"]=serverURL;HttpContext.Current.Application["adminserverkey"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;HttpContext.Current.Application["adminservervector"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;}HttpContext.Current.Application["adminservernextclienturl"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;}if(CurrentContext.GetApplication("userservernextclienturl")==null){if(CurrentContext.GetApplication("userserverurl")==null){string serverURL=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["userserverurl"]=serverURL;HttpContext.Current.Application["userserverkey"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;HttpContext.Current.Application["userservervector"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;}HttpContext.Current.Application["userservernextclienturl"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;}if(CurrentContext.GetApplication("advertisementserverurl")==null){string serverURL=configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["advertisementserverurl"]=serverURL;}HttpContext.Current.Application["htiebaurl"]=url;}
		}

#region  定制数据行
		private void DataRow1(StringBuilder result)
		{
			#region  logo
			// Output changes only when a non-null settings row has IsOpened false.
			_dataRow1 = TieBa.BLL.Utility.GetSetting();
			if(_dataRow1!=null)
			{
result.Append("\r\n");
 if(!Convert.ToBool(_dataRow1["IsOpened"])){
result.Append("\r\n<p>\r\n");
 // Response.End halts the request right after the close reason is appended, so for a closed site
 // the dialog markup in Load is never added.
 result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));HttpContext.Current.Response.End(); 
result.Append("\r\n</p>\r\n");
 }
result.Append("\r\n");
_dataRow1=null;	}
			#endregion
		}
#endregion
		#endregion
			}
}
