/*
 * Builds the user control-panel page as HTML in one StringBuilder. Control1 first stores server
 * URLs from application.config in application state if they are not there yet. Control2 then makes
 * sure the session holds a user account id: it restores the id from an encrypted cookie through a
 * relogin request to the user server, or redirects to that server's login page. The rest of the
 * page follows: the head, the account bar, the tab strip and a table of the boards the user
 * manages. Load fixes the order of these steps. Control1 must come before Control2 and Control4,
 * which read the URLs it stores, and Control2 must come before DataTable1, which reads the session
 * account id.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Web;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web.user
{
	/// <summary>
	/// 控制面板首页:列出当前用户管理的贴吧,每个贴吧可打开主题、会员、文件管理
	/// </summary>
	public class index : IDisposable
	{
		private string _physicalApplicationPath;
		private string _directoryPath;
		private string _Url;
		private DataRow _dataRow1;
		private DataTable _dataTable1;
		/// <summary>
		/// Row cursor shared by DataTable1 and DataRow2; DataRow2 reads the row at this index
		/// rather than taking it as a parameter.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		private DataRow _dataRow2;
		/// <summary>
		/// The same builder is returned by every GenerateActivePage call and cleared at the start
		/// of Load, so a caller must use the text before generating again.
		/// </summary>
		public StringBuilder Result = new StringBuilder(8192);

		public index (string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}

		~index ()
		{
			Dispose (false);
		}

		/// <summary>
		/// Frees the board table only when rendering stopped before DataTable1 released it, for
		/// example when the table had no rows.
		/// </summary>
		protected virtual void Dispose (bool isDisposing)
		{
			if (_dataTable1 != null) {
				_dataTable1.Dispose ();
				_dataTable1 = null;
			}
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		public StringBuilder GenerateActivePage ()
		{
			Load ();
			return Result;
		}

		private void Load ()
		{
			// Page URL with a trailing '?'; back URLs trim the '?' and any '&' before use, so with
			// an empty directory path this becomes "index.ashx".
			_Url = _directoryPath + "index.ashx?";
			StringBuilder result = Result;
			if (result.Length > 0) {
				result.Remove (0, result.Length);
			}
			Control1 (result);
			result.Append ("\r\n");
			Control2 (result);
result.Append ("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>控制面板");
			DataRow1 (result);
result.Append ("</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"../images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
			Control4 (result);
result.Append ("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li class=\"focus\"><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\">审核会员申请</a></li>\r\n</ul>\r\n</div>\r\n\r\n");
			DataTable1 (result);
result.Append ("\r\n</body>\r\n</html>\r\n");
		}

		private void Control1 (StringBuilder result)
		{
// "htiebaurl" is written last, so its presence marks that the block ran to the end; if an earlier
// step throws, the next request runs the whole block again.
if (CurrentContext.GetApplication ("htiebaurl") == null) {
string value = HttpContext.Current.Request.Url.AbsoluteUri;
if (value.IndexOf ('?') > -1) {
	value = value.Substring (0, value.IndexOf ('?'));
}
value = value.Substring (0, value.LastIndexOf ('/') + 1);

XmlDocument document = ConfigFile.Read (_physicalApplicationPath + "application.config");

// AdminServer
if (CurrentContext.GetApplication ("adminservernextclienturl") == null) {
	if (CurrentContext.GetApplication ("adminserverurl") == null) {
		string temp = document.GetElementsByTagName ("adminserver").Item (0).Attributes ["serverurl"].Value;
		if (temp == "") {
			temp = value + "../";
		}
		else if (temp [0] == '/') {
			string host = value.Substring (value.IndexOf ("://") + 3);
			temp = value.Substring (0, value.IndexOf ("://") + 3) + host.Substring (0, host.IndexOf ('/')) + temp;
		}
		else if (temp.IndexOf ("://") < 0) {
			temp = value + "../" + temp;
		}
		
		HttpContext.Current.Application ["adminserverurl"] = temp;
		HttpContext.Current.Application ["adminserverkey"] = document.GetElementsByTagName ("adminserver").Item (0).Attributes ["key"].Value;
		HttpContext.Current.Application ["adminservervector"] = document.GetElementsByTagName ("adminserver").Item (0).Attributes ["vector"].Value;
	}
	
	HttpContext.Current.Application ["adminservernextclienturl"] = document.GetElementsByTagName ("adminserver").Item (0).Attributes ["nextclienturl"].Value;
}

// UserServer
if (CurrentContext.GetApplication ("userservernextclienturl") == null) {
	if (CurrentContext.GetApplication ("userserverurl") == null) {
		string temp = document.GetElementsByTagName ("userserver").Item (0).Attributes ["serverurl"].Value;
		if (temp == "") {
			temp = value + "../";
		}
		else if (temp [0] == '/') {
			string host = value.Substring (value.IndexOf ("://") + 3);
			temp = value.Substring (0, value.IndexOf ("://") + 3) + host.Substring (0, host.IndexOf ('/')) + temp;
		}
		else if (temp.IndexOf ("://") < 0) {
			temp = value + "../" + temp;
		}
		
		HttpContext.Current.Application ["userserverurl"] = temp;
		HttpContext.Current.Application ["userserverkey"] = document.GetElementsByTagName ("userserver").Item (0).Attributes ["key"].Value;
		HttpContext.Current.Application ["userservervector"] = document.GetElementsByTagName ("userserver").Item (0).Attributes ["vector"].Value;
	}
	
	HttpContext.Current.Application ["userservernextclienturl"] = document.GetElementsByTagName ("userserver").Item (0).Attributes ["nextclienturl"].Value;
}

// AdvertisementServer
if (CurrentContext.GetApplication ("advertisementserverurl") == null) {
	string temp = document.GetElementsByTagName ("advertisementserver").Item (0).Attributes ["serverurl"].Value;
	if (temp == "") {
		temp = value + "../";
	}
	else if (temp [0] == '/') {
		string host = value.Substring (value.IndexOf ("://") + 3);
		temp = value.Substring (0, value.IndexOf ("://") + 3) + host.Substring (0, host.IndexOf ('/')) + temp;
	}
	else if (temp.IndexOf ("://") < 0) {
		temp = value + "../" + temp;
	}
	
	HttpContext.Current.Application ["advertisementserverurl"] = temp;
}

// Root URL of this site, the parent of the user directory; back URLs are built from it.
HttpContext.Current.Application ["htiebaurl"] = value + "../";
}
		}
		
		private void Control2 (StringBuilder result)
		{
// The login state is restored only when the session has no account id yet. Without a cookie the
// request goes straight to the login page.
if (CurrentContext.GetSession ("userserveraccountid") == null) {
		if (CurrentContext.GetCookie ("userserveraccount", "data") != null) {
			XmlDocument document = ConfigFile.Read (_physicalApplicationPath + "application.config");
			// Key and vector come straight from the config file here, not from the values Control1
			// cached.
			string key = document.GetElementsByTagName ("userserver").Item (0).Attributes ["key"].Value;
			string vector = document.GetElementsByTagName ("userserver").Item (0).Attributes ["vector"].Value;
			try {
				string value = Security.AESDecrypt (CurrentContext.GetCookie ("userserveraccount", "data"), key, vector);
				// The decrypted cookie text is re-encrypted with the current time appended and
				// sent as the relogin data.
				string temp = Security.AESEncrypt (value + "," + System.DateTime.Now.ToString (), key, vector, true);
				string text = Http.Request (CurrentContext.GetApplicationString ("userserverurl") + "login.ashx?_action=relogin&data=" + temp, 10000, Encoding.UTF8);
				if (text != "") {
					// A non-empty reply must be an integer account id; the account name is the
					// first comma-separated field of the decrypted cookie.
					HttpContext.Current.Session ["userserveraccountid"] = int.Parse (text);
					HttpContext.Current.Session ["userserveraccountname"] = value.Split (new char[] {',' }, StringSplitOptions.RemoveEmptyEntries) [0];
				}
				else {
					// Overwrites the cookie with an empty one of the same name and path, then
					// sends the user to login with this page as the back URL.
					HttpCookie cookie = new HttpCookie ("userserveraccount");
					cookie.Path = HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = System.DateTime.Now.AddDays (1);
					cookie.HttpOnly = true;
					HttpContext.Current.Response.Cookies.Add (cookie);
					string temp2 = _Url.TrimEnd (new char[] {'?' }).TrimEnd (new char[] {'&' });
					HttpContext.Current.Response.Redirect (CurrentContext.GetApplicationString ("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode (CurrentContext.GetApplicationString ("htiebaurl") + "user/" + temp2));
				}
			}
			catch {
				HttpCookie cookie = new HttpCookie ("userserveraccount");
				cookie.Path = HttpContext.Current.Request.ApplicationPath;
				cookie.Expires = System.DateTime.Now.AddDays (1);
				cookie.HttpOnly = true;
				HttpContext.Current.Response.Cookies.Add (cookie);
				string temp2 = _Url.TrimEnd (new char[] {'?' }).TrimEnd (new char[] {'&' });
				HttpContext.Current.Response.Redirect (CurrentContext.GetApplicationString ("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode (CurrentContext.GetApplicationString ("htiebaurl") + "user/" + temp2));
			}
		}
		else {
			string temp = _Url.TrimEnd (new char[] {'?' }).TrimEnd (new char[] {'&' });
			HttpContext.Current.Response.Redirect (CurrentContext.GetApplicationString ("userserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode (CurrentContext.GetApplicationString ("htiebaurl") + "user/" + temp));
		}
	}
result.Append ("\r\n");
// The list of boards the account may manage is kept in the session under "enablemanageboardids"; a
// null list sends the user to the site home page.
int[] ids = Utility.GetEnableManageBoardIDs ((int)CurrentContext.GetSession ("userserveraccountid"));
if (ids != null) {
	HttpContext.Current.Session ["enablemanageboardids"] = ids;
}
else {
	HttpContext.Current.Response.Redirect ("../index.ashx");
}
		}
		

		private void DataRow1 (StringBuilder result)
		{
// Appends "_" and the HTML-encoded site name to the title; nothing is written when there is no
// setting row. The row is cleared afterwards.
_dataRow1 = Utility.GetSetting ();
if (_dataRow1 != null) {
result.Append ("_");
	result.Append (HtmlEncode1 ());
_dataRow1 = null;
}
		}
		/// <summary>
		/// Reads _dataRow1, so it may only be called while DataRow1 holds the row.
		/// </summary>
		private string HtmlEncode1 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (_dataRow1 ["SiteName"].ToString ());
			return HttpUtility.HtmlEncode (temp.ToString ());
		}
		
		private void Control4 (StringBuilder result)
		{
result.Append ("<div id=\"accountbar\">\r\n<a href=\"");
			result.Append (CurrentContext.GetApplicationString ("userserverurl"));
result.Append ("updateaccount.ashx?backurl=\" target=\"_top\"><b>");
			result.Append (CurrentContext.GetSessionString ("userserveraccountname"));
result.Append ("</b></a>|<a href=\"../index.ashx\" target=\"_blank\">贴吧首页</a>|<a href=\"");
			result.Append (CurrentContext.GetApplicationString ("userserverurl"));
result.Append ("updateaccountpassword.ashx?backurl=");
			result.Append (UrlEncode1 ());
result.Append ("\" target=\"_top\">修改密码</a>|<a href=\"");
			result.Append (CurrentContext.GetApplicationString ("userserverurl"));
result.Append ("login.ashx?_action=exit&backurl=");
			result.Append (UrlEncode2 ());
result.Append ("\" target=\"_top\">退出</a>\r\n</div>");
		}
		/// <summary>
		/// Back URL for the password link: the site root, "user/" and the trimmed page URL,
		/// URL-encoded so it fits in one query parameter.
		/// </summary>
		private string UrlEncode1 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (CurrentContext.GetApplicationString ("htiebaurl"));
temp.Append ("user/");
temp.Append (_Url.TrimEnd (new char[] {'?' }).TrimEnd (new char[] {'&' }));
			return HttpUtility.UrlEncode (temp.ToString ());
		}
		private string UrlEncode2 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (CurrentContext.GetApplicationString ("htiebaurl"));
temp.Append ("user/");
temp.Append (_Url.TrimEnd (new char[] {'?' }).TrimEnd (new char[] {'&' }));
			return HttpUtility.UrlEncode (temp.ToString ());
		}

		/// <summary>
		/// 当前用户已批准管理的贴吧
		/// </summary>
		private void DataTable1 (StringBuilder result)
		{
			// Rows of this table carry only BoardID; each board's details are fetched row by row
			// in DataRow2.
			_dataTable1 = Utility.GetBoardManagerTop ((int)CurrentContext.GetSession ("userserveraccountid"), true);
			if (_dataTable1 != null && _dataTable1.Rows.Count > 0) {
result.Append ("\r\n<div class=\"datagrid\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th>贴吧名称</th>\r\n<th width=\"60\">主题数</th>\r\n<th width=\"60\">贴子数</th>\r\n<th width=\"160\">管理</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				_dataTable1Rows1RowIndex = 0;
				while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex) {
					DataRow2 (result);
					_dataTable1Rows1RowIndex++;
				}
result.Append ("\r\n</tbody>\r\n</table>\r\n</div>\r\n");
				_dataTable1.Dispose ();
				_dataTable1 = null;
			}
			else {
result.Append ("<p class=\"tip\">您还没有管理的贴吧</p>");
			}
		}

		private void DataRow2 (StringBuilder result)
		{
			// Loads the board for the current row; a board that is not found writes no table row.
			// The board's own table is disposed once its row is written.
			_dataRow2 = Utility.GetBoard (System.Convert.ToInt32 (_dataTable1.Rows [_dataTable1Rows1RowIndex] ["BoardID"]));
			if (_dataRow2 != null) {
				string id = _dataRow2 ["ID"].ToString ();
				string name = HttpUtility.HtmlEncode (_dataRow2 ["BoardName"].ToString ());
result.Append ("\r\n<tr>\r\n<td class=\"title\"><a href=\"../listtopic.ashx?boardid=");
				result.Append (id);
result.Append ("\" target=\"_blank\">");
				result.Append (name);
result.Append ("</a></td>\r\n<td>");
				result.Append (_dataRow2 ["TopicCount"].ToString ());
result.Append ("</td>\r\n<td>");
				result.Append (_dataRow2 ["ReplyCount"].ToString ());
result.Append ("</td>\r\n<td><a href=\"#\" onclick=\"ListTopic(");
				result.Append (id);
result.Append (",'");
				// The name sits in a quoted JavaScript string inside an onclick attribute, so it
				// is JavaScript-escaped first and HTML-encoded second.
				result.Append (HttpUtility.HtmlEncode (HttpUtility.JavaScriptStringEncode (_dataRow2 ["BoardName"].ToString ())));
result.Append ("');return false;\">主题</a> | <a href=\"#\" onclick=\"ListBoardMember(");
				result.Append (id);
result.Append (");return false;\">会员</a> | <a href=\"#\" onclick=\"ListBoardFile(");
				result.Append (id);
result.Append (");return false;\">文件</a></td>\r\n</tr>\r\n");
				_dataRow2.Table.Dispose ();
				_dataRow2 = null;
			}
		}
	}
}
