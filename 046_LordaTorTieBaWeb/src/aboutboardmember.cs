/*
 * Renders a dialog listing what joining a given board grants, based on that board's permission
 * flags. The caller sets QueryStringboardid and then calls GenerateActivePage or
 * GenerateStaticPage. Load clears Result and runs the site-open check and URL caching in Control1.
 * DataRow2 then loads the board row, writes one bullet for each right that members have and
 * ordinary users lack, and adds two bullets that always appear. In static mode GetUrl builds the
 * output file name from the board id, and the board row's table is disposed after rendering or by
 * Dispose if it is still held.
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
	public class aboutboardmember : IDisposable
	{
		#region 外部接收参数
		/// <summary>
		/// Must hold an integer string before either Generate call, because DataRow2 passes it to
		/// int.Parse, which throws on null or non-numeric text.
		/// </summary>
		public string QueryStringboardid;
		#endregion
		#region 程序构造器
		public aboutboardmember(string physicalApplicationPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
		}
		#endregion
		#region 析构函数
		~aboutboardmember()
		{
			Dispose(false);
		}
		#endregion
		#region 释放资源
		/// <summary>
		/// isDisposing is not checked, so a finalizer call and an explicit Dispose both dispose the
		/// table of any board row still held. After a normal render DataRow2 has already done this
		/// and cleared the field, leaving nothing to release here.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow2 != null)
			{
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}

		}
		#endregion
		#region IDisposable 成员
		public void Dispose()
		{
			Dispose(true);
			// Once resources are released here, the finalizer no longer needs to run.
			GC.SuppressFinalize(this);
		}
		#endregion
		#region  Common

		private string _physicalApplicationPath = null;
		/// <summary>
		/// Set by each Generate method before Load; GetUrl reads it to choose between a file name
		/// and a handler link.
		/// </summary>
		private bool _isStaticMode = false;
		private string _generateFileExtension = null;

		private DataRow _dataRow1 = null;
		private DataRow _dataRow2 = null;

		private string _backUrl = "";

		public StringBuilder Result = new StringBuilder(1239);

		/// <summary>
		/// 执行动态页面。
		/// </summary>
		/// <returns></returns>
		public StringBuilder GenerateActivePage()
		{
			// Reset so that an earlier static build on the same instance does not make GetUrl
			// return file names.
			_isStaticMode = false;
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
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();

			// Called with no key, so the name comes from QueryStringboardid and the stored
			// extension.
			fileName = GetUrl(null, null);
			return Result;
		}

		private void Load()
		{
			StringBuilder result = Result;
			if(result.Length > 0)
				result.Remove(0, result.Length);
			Control1(result);
			result.Append("\r\n");
			DataRow2(result);
		}

		/// <summary>
		/// A key of boardid puts value in place of the current board id. Any other key, null
		/// included, falls back to QueryStringboardid, and an empty id adds no parameter. For id
		/// 12, static mode with .htm gives aboutboardmemberboardid12.htm and dynamic mode gives
		/// aboutboardmember.ashx?boardid=12. With no id these become aboutboardmember.htm and
		/// aboutboardmember.ashx?.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string url;
			if (this._isStaticMode == true)
			{

			url = "aboutboardmember";
			if(key == "boardid")
				url += "boardid" + value;
			else if(!string.IsNullOrEmpty(QueryStringboardid))
				url += "boardid" + QueryStringboardid;
			url += _generateFileExtension;
			return url;

			}
			url = "aboutboardmember.ashx?";
			if(key == "boardid")
				url += "boardid=" + value;
			else if(!string.IsNullOrEmpty(QueryStringboardid))
				url += "boardid=" + QueryStringboardid;
			return url;

		}
		#endregion

		#region  ControlsCreate

		private void Control1(StringBuilder result)
		{
result.Append("\r\n");
 			DataRow1(result); 
result.Append("\r\n");
 // application.config is read only by a request that finds htiebaurl absent from application
 // state; once htiebaurl is stored, later requests skip this whole block.
 if(CurrentContext.GetApplication("htiebaurl")==null){string url=HttpContext.Current.Request.Url.AbsoluteUri;if(url.IndexOf('?')>-1)url=url.Substring(0,url.IndexOf('?'));url=url.Substring(0,url.LastIndexOf('/')+1);System.Xml.XmlDocument configDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");if(CurrentContext.GetApplication("adminservernextclienturl")==null){if(CurrentContext.GetApplication("adminserverurl")==null){string serverURL=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["adminserverurl"]=serverURL;HttpContext.Current.Application["adminserverkey"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;HttpContext.Current.Application["adminservervector"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;}HttpContext.Current.Application["adminservernextclienturl"]=configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;}if(CurrentContext.GetApplication("userservernextclienturl")==null){if(CurrentContext.GetApplication("userserverurl")==null){string serverURL=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["userserverurl"]=serverURL;HttpContext.Current.Application["userserverkey"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;HttpContext.Current.Application["userservervector"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;}HttpContext.Current.Application["userservernextclienturl"]=configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;}if(CurrentContext.GetApplication("advertisementserverurl")==null){string serverURL=configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;if(serverURL==""){serverURL=url;}else if(serverURL[0]=='/'){string host=url.Substring(url.IndexOf("://")+3);serverURL=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverURL;}else if(serverURL.IndexOf("://")<0){serverURL=url+serverURL;}HttpContext.Current.Application["advertisementserverurl"]=serverURL;}HttpContext.Current.Application["htiebaurl"]=url;}
		}

#region  定制数据行
		private void DataRow1(StringBuilder result)
		{
			#region  logo
			_dataRow1 = TieBa.BLL.Utility.GetSetting();
			if(_dataRow1!=null)
			{
result.Append("\r\n");
 // A closed site ends here through Response.End, before QueryStringboardid is parsed, so it never
 // needs a valid board id.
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
			// A null board row means nothing is written after Control1's line breaks: no markup
			// and no dialog.
			_dataRow2 = TieBa.BLL.Utility.GetBoard(int.Parse(QueryStringboardid));
			if(_dataRow2!=null)
			{
result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n</head>\r\n<body>\r\n<div class=\"about\">\r\n");
 // Each bullet pairs a member flag with the matching user flag and appears only when members have
 // the right and ordinary users do not, for example EnableMemberViewTopic true with
 // EnableUserViewTopic false. A right that is open to everyone is not listed as a membership
 // benefit.
 if( Convert.ToBool(_dataRow2["EnableMemberViewTopic"]) && !Convert.ToBool(_dataRow2["EnableUserViewTopic"]) ){
result.Append("\r\n· 能看到本吧的主题列表!<br/>\r\n");
 }
result.Append("\r\n");
 if( Convert.ToBool(_dataRow2["EnableMemberViewReply"]) && !Convert.ToBool(_dataRow2["EnableUserViewReply"]) ){
result.Append("\r\n· 能浏览本吧的帖子!<br/>\r\n");
 }
result.Append("\r\n");
 if( Convert.ToBool(_dataRow2["EnableMemberAddTopic"]) && !Convert.ToBool(_dataRow2["EnableUserAddTopic"]) ){
result.Append("\r\n· 能在本吧发表新贴!<br/>\r\n");
 }
result.Append("\r\n");
 if( Convert.ToBool(_dataRow2["EnableMemberAddReply"]) && !Convert.ToBool(_dataRow2["EnableUserAddReply"]) ){
result.Append("\r\n· 能在本吧回复!<br/>\r\n");
 }
result.Append("\r\n");
 if( Convert.ToBool(_dataRow2["EnableMemberUploadFile"]) && !Convert.ToBool(_dataRow2["EnableUserUploadFile"]) ){
result.Append("\r\n· 能在本吧上传文件!<br/>\r\n");
 }
// These two benefits are written whatever the board's flags are.
result.Append("\r\n· 享受本吧发贴免验证码的优待,让发贴更简单、更顺畅!<br/>\r\n· 拥有申请本吧吧主的资格,我的贴吧我做主!<br/>\r\n</div>\r\n<div class=\"dialogbottom\">\r\n<button type=\"button\" onclick=\"parent.EasyMask.close();return false;\"> 确 定 </button>\r\n</div>\r\n</body>\r\n</html>\r\n");
// Disposing the table and clearing the field right after use leaves Dispose nothing to do on this
// path.
_dataRow2.Table.Dispose();
_dataRow2=null;}		}
#endregion
		#endregion
			}
}
