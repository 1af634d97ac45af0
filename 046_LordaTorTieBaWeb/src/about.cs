/*
 * Builds the site's "about us" XHTML page into a reusable StringBuilder, either for a live request
 * or as a static file. Load clears Result, then runs Control1, which checks through DataRow1
 * whether the site is open and, on a request that finds them missing, caches server URLs from
 * application.config in application state. DataRow2 then writes the page from the SiteName and
 * About setting values. GetSetting is called twice, once by each data-row method, and each method
 * drops its row reference when it is done.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.TieBa;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
	public class about
	{
		#region  Common

		/// <summary>
		/// Root path that is prefixed directly to application.config in Control1, so it must
		/// already end with a path separator.
		/// </summary>
		private string _physicalApplicationPath = null;

		private DataRow _dataRow1 = null;
		/// <summary>
		/// Non-null only while DataRow2 runs, which is the only time HtmlEncode1 to HtmlEncode3
		/// read SiteName from it.
		/// </summary>
		private DataRow _dataRow2 = null;

		private string _backUrl = "";

		/// <summary>
		/// Both Generate methods return this same instance, and Load empties it before writing, so
		/// text a caller got from an earlier call is overwritten.
		/// </summary>
		public StringBuilder Result = new StringBuilder(989);

		public about(string physicalApplicationPath)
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

			// With extension ".htm" the file name is "about.htm"; no request data affects it.
			fileName = "about" + extension;
			return Result;
		}

		private void Load()
		{
			StringBuilder result = Result;
			if(result.Length > 0)
				result.Remove(0, result.Length);
			// Control1 runs first, so a closed site stops the request before any page markup is
			// built.
			Control1(result);
			result.Append("\r\n");
			DataRow2(result);
		}

		#endregion

		#region  ControlsCreate

		private void Control1(StringBuilder result)
		{
result.Append("\r\n");
 			DataRow1(result); 
result.Append("\r\n");
 if(CurrentContext.GetApplication("htiebaurl")==null){string url=HttpContext.Current.Request.Url.AbsoluteUri;if(url.IndexOf('?')>-1)url=url.Substring(0,url.IndexOf('?'));url=url.Substring(0,url.LastIndexOf('/')+1);System.Xml.XmlDocument configDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");if(CurrentContext.GetApplication("adminservernextclienturl")==null){if(CurrentContext.GetApplication("adminserverurl")==null){string serverURL=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["adminserverurl"]=serverURL;HttpContext.Current.Application["adminserverkey"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;HttpContext.Current.Application["adminservervector"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;}HttpContext.Current.Application["adminservernextclienturl"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;}if(CurrentContext.GetApplication("userservernextclienturl")==null){if(CurrentContext.GetApplication("userserverurl")==null){string serverURL=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["userserverurl"]=serverURL;HttpContext.Current.Application["userserverkey"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;HttpContext.Current.Application["userservervector"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;}HttpContext.Current.Application["userservernextclienturl"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;}if(CurrentContext.GetApplication("advertisementserverurl")==null){string serverURL=configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["advertisementserverurl"]=serverURL;}HttpContext.Current.Application["htiebaurl"]=url;}
		}

#region  定制数据行
		private void DataRow1(StringBuilder result)
		{
			#region  logo
			// A null settings row skips the open check, and the page is built as if the site were
			// open.
			_dataRow1 = TieBa.BLL.Utility.GetSetting();
			if(_dataRow1!=null)
			{
result.Append("\r\n");
 // For a closed site the encoded CloseReason is appended and Response.End stops the request, so
 // nothing after that call runs.
 if(!Convert.ToBool(_dataRow1["IsOpened"])){
result.Append("\r\n<p>\r\n");
 result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));HttpContext.Current.Response.End(); 
result.Append("\r\n</p>\r\n");
 }
result.Append("\r\n");
_dataRow1=null;	}
			#endregion
		}
#endregion
#region  定制数据行
		private void DataRow2(StringBuilder result)
		{
			// If this second GetSetting call returns null, Result holds only the line breaks from
			// Control1 and no page.
			_dataRow2 = TieBa.BLL.Utility.GetSetting();
			if(_dataRow2!=null)
			{
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>关于我们_");
 // HtmlEncode1, 2 and 3 each return the HTML-encoded SiteName, so the title, keywords and
 // description all read 关于我们_ followed by the site name.
 result.Append(HtmlEncode1()); 
result.Append("</title>\r\n<meta name=\"keywords\" content=\"关于我们_");
 result.Append(HtmlEncode2()); 
result.Append("\"/>\r\n<meta name=\"description\" content=\"关于我们_");
 result.Append(HtmlEncode3()); 
result.Append("\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n</head>\r\n<body>\r\n<div id=\"header\">关于我们&nbsp;<a href=\"index.ashx\">返回</a></div>\r\n<div class=\"container\">\r\n");
 // About is encoded before \r\n becomes <br/>, so the inserted tags stay markup while any markup
 // typed into About is shown as text.
 result.Append(HttpUtility.HtmlEncode(_dataRow2["About"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;")); 
result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
_dataRow2=null;}		}
		private string HtmlEncode1()
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(_dataRow2["SiteName"].ToString());
			return HttpUtility.HtmlEncode(buffer.ToString());
		}
		
		private string HtmlEncode2()
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(_dataRow2["SiteName"].ToString());
			return HttpUtility.HtmlEncode(buffer.ToString());
		}
		
		private string HtmlEncode3()
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(_dataRow2["SiteName"].ToString());
			return HttpUtility.HtmlEncode(buffer.ToString());
		}
#endregion
		#endregion
			}
}
