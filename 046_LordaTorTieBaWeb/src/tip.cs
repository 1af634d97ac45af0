/*
 * Renders a plain HTML notice page with the site name from the settings row in its title and the
 * HTML-encoded message in its body. Both Generate methods set the mode, then Load clears the
 * shared Result buffer and DataRow1 refills it. Set QueryStringmessage before generating, since
 * the body and the static file name both read it.
 */
using System.Data;
using System.Text;
using System.Web;
using System.Collections.Generic;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web
{
	public class tip{
		#region 属性定义
		#region ﾕｾ｢Query
		/// <summary>
		/// If this is null, the body is empty and the URL has no message part.
		/// </summary>
		public string QueryStringmessage;
		#endregion
		#endregion

		#region 字段定义
		#region ﾕｾ｢Other
		/// <summary>
		/// Callers get this same instance each time, so a later Generate call overwrites what an
		/// earlier caller holds.
		/// </summary>
		public StringBuilder Result=new StringBuilder(650);		/// <summary> 输出字符串流</summary>
		private bool _isStaticMode;								/// <summary> 生成静态页面开关</summary>
		private string _generateFileExtension;						   		/// <summary> 生成静态页面的文件扩展名</summary>
		private DataRow _dataRow1;
		#endregion
		#endregion
		#region 方法

		public tip(){}
		public StringBuilder GenerateActivePage(){
		    _isStaticMode=false;
			Load();	//生成输出流
			return Result;
		}
		public StringBuilder GenerateStaticPage(out string fileName,string extension){
			_isStaticMode=true;
		    _generateFileExtension=extension;
			Load();
			// With message "hi" and extension ".html", this gives "tipmessagehi.html".
			fileName=GetUrl(null,null);
			return Result;
		}
	    private void Load(){
            StringBuilder result=Result;
			// Without this clearing, a second call would add a second page after the first.
			if(result.Length>0){result.Remove(0,result.Length);}

			DataRow1(result);
		}
		private string GetUrl(string key, string value) {
			string url;
			// 如果是静态模式、使用伪静态
			if (_isStaticMode) {
				url = "tip";
				if (key== "message") {
					url += "message" + HttpUtility.UrlEncode(value) + "";
				} else if (!string.IsNullOrEmpty(QueryStringmessage)) {
					url += "message" + HttpUtility.UrlEncode(QueryStringmessage) + "";
				}
				url += this._generateFileExtension;
				return url;
			}

			// With message "hi" this gives "tip.ashx?message=hi", and with no message the URL ends
			// in a bare "?".
			url = "tip.ashx?";
			if (key== "message") {
				url += "message=" + HttpUtility.UrlEncode(value);
			} else if (!string.IsNullOrEmpty(QueryStringmessage)) {
				url += "message=" + HttpUtility.UrlEncode(QueryStringmessage);
			}
			return url;
		}
		#region 静态方法：
		private void DataRow1(StringBuilder result) {
			_dataRow1 = LordaTor.TieBa.BLL.Utility.GetSetting();
			// If no settings row comes back, nothing is appended and the caller gets an empty
			// result.
			if (_dataRow1 != null) {
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>提示_");
			result.Append(this.HtmlEncode1());
			result.Append(@"</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/simple.css""/>
</head>
<body>
<div id=""header"">提示&nbsp;<a href=""index.ashx"">返回</a></div>
<div class=""container"">
");
			result.Append(this.HtmlEncode2());
			result.Append(@"
</div>
</body>
</html>
");
			// HtmlEncode1 reads this row, so it works only between the assignment above and this
			// reset.
			_dataRow1 = null;
			}
		}
		private string HtmlEncode1() {
			StringBuilder s=new StringBuilder();

			s.Append(_dataRow1["SiteName"].ToString());
			return HttpUtility.HtmlEncode(s.ToString());
		}
		private string HtmlEncode2() {
			StringBuilder s=new StringBuilder();

			s.Append(this.QueryStringmessage);
			return HttpUtility.HtmlEncode(s.ToString());
		}
		#endregion
		#endregion
	}
}
