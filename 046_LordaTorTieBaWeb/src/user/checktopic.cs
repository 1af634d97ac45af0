/*
 * Renders a moderator page listing unapproved topics from the boards the signed-in user may
 * manage, and runs moderation actions on those topics. A caller fills the public query and form
 * fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load, which clears Result
 * and fills it in a fixed order: application URL setup, login and permission check, the requested
 * action, page head and account bar, the paged topic table with its pager, and, when a topic is
 * selected, one of its unapproved replies. The action's result and message decide where a notice
 * appears. Row, paging and choice fields are instance state shared by the render helpers and
 * released by Dispose.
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
using Action = LordaTor.TieBa.BLL.Action;

namespace LordaTor.TieBa.Web.user
{
	/// <summary>
	/// Load and its helpers read the public fields directly, so they must be set before either
	/// Generate method runs.
	/// </summary>
	public class checktopic : IDisposable
	{
		/// <summary>
		/// Selects the case in Control3. A null or unknown value performs no action and leaves
		/// _actionResult false.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Topic id for a single-topic action, parsed with int.Parse. For passtopic, unpasstopic
		/// and deletetopic, null means the batch ids in Formid are used instead.
		/// </summary>
		public string QueryString_id;
		/// <summary>
		/// Raw sort expression from the query. BeginSelectPaging1 URL-decodes it and checks it
		/// against the column whitelist; GetBaseUrl and GetUrl carry it into links.
		/// </summary>
		public string QueryStringselectpaging1order;
		/// <summary>
		/// Requested page number. BeginSelectPaging1 parses it, and a negative value there picks a
		/// random page.
		/// </summary>
		public string QueryStringselectpaging1pageno;
		/// <summary>
		/// Selected topic id. It marks the matching list row, adds the reply panel, and is carried
		/// in every generated link except the per-row id links.
		/// </summary>
		public string QueryStringid;
		/// <summary>
		/// Values of the checked "id" boxes posted by the list form, used by the batch forms of the
		/// pass, unpass and delete actions.
		/// </summary>
		public string[] Formid;
		
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Set by the Generate methods; GetUrl uses it to choose query-string links or flattened
		/// file names.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Link prefixes built once per Load by GetBaseUrl; the _idUrl and __actionUrl forms end
		/// with a parameter name, so callers append "=value".
		/// </summary>
		private string _idUrl;
		private string __actionUrl;
		private string _Url;
		private Connection _connectionhailitieba;
		private DataRow _dataRow1;
		/// <summary>
		/// Current result page; set by BeginSelectPaging1, read by the row and pager helpers, then
		/// disposed and cleared once the table is written.
		/// </summary>
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		/// <summary>
		/// Index of the row being rendered, shared by both row renderers and their title encoders,
		/// so it must be set before they are called.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		private DataRow _dataRow2;
		/// <summary>
		/// Each choose flag makes a chain of ifs behave like if/else-if: the first branch that
		/// matches sets it, and the later branches are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private DataRow _dataRow3;
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		/// <summary>
		/// Pager window bounds and loop counters, computed in SelectPaging1PagingNo1.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		private DataRow _selectRow1;
		private bool _choose3IsBreak;
		private bool _choose4IsBreak;
		private bool _choose5IsBreak;
		/// <summary>
		/// Filled by Control3. Success shows _message inside the message div; failure shows it in a
		/// script dialog.
		/// </summary>
		private bool _actionResult;
		private string _message;
		
		public StringBuilder Result = new StringBuilder (12058);
		
		public checktopic (string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			// Both BeginSelectPaging1 and BeginSelectRow1 query through this one connection.
			_connectionhailitieba = ConnectionPool.GetConnection ("hailitieba");
		}
		
		~checktopic ()
		{
			// Dispose(bool) does not check isDisposing, so the finalizer and the explicit call do
			// the same cleanup.
			Dispose (false);
		}
		
		/// <summary>
		/// Releases whatever DataPaging or row tables are still held, for example when rendering
		/// stopped partway. A full render has already disposed and nulled them, so these checks
		/// then do nothing.
		/// </summary>
		protected virtual void Dispose (bool isDisposing)
		{
			if (_selectPaging1 != null) {
				_selectPaging1.Dispose ();
				_selectPaging1 = null;
			}
			if (_dataRow2 != null) {
				_dataRow2.Table.Dispose ();
				_dataRow2 = null;
			}
			if (_dataRow3 != null) {
				_dataRow3.Table.Dispose ();
				_dataRow3 = null;
			}
			if (_selectRow1 != null) {
				_selectRow1.Table.Dispose ();
				_selectRow1 = null;
			}
		}
		
		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		public StringBuilder GenerateActivePage ()
		{
			// Links become checktopic.ashx query strings.
			_isStaticMode = false;
			Load ();
			return Result;
		}
		
		public StringBuilder GenerateStaticPage (out string fileName, string extension)
		{
			// Links and the output name are built as flat file names that end with the given
			// extension.
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load ();
			// No key is overridden, so the name reflects the current query fields. For example,
			// page "2" with extension ".htm" gives "checktopicselectpaging1pageno2.htm".
			fileName = GetUrl (null, null);
			return Result;
		}
		
		private void Load ()
		{
			// GetBaseUrl(null) keeps every current parameter. For example, page 3 and id 7 give
			// "checktopic.ashx?selectpaging1pageno=3&id=7&" after _directoryPath.
			_Url = GetBaseUrl (null);
			// "_action" is never one of the carried keys, so this is _Url plus "_action", and
			// appending "=passtopic" completes the action parameter.
			__actionUrl = GetBaseUrl ("_action") + "_action";
			// The current id is dropped here so a row link can supply its own id without a
			// duplicate.
			_idUrl = GetBaseUrl ("id") + "id";
			StringBuilder result = Result;
			// Result is reused between calls, so it is cleared to stop output from building up.
			if (result.Length > 0) {
				result.Remove (0, result.Length);
			}
			// The order matters. Control1 caches the server URLs used by Control2's redirects.
			// Control2 stores the manageable board ids read by Control3 and the list query.
			// Control3 runs before the list query, so a passed or deleted topic is already gone
			// from the table.
			Control1 (result);
			result.Append ("\r\n");
			Control2 (result);
			result.Append ("\r\n");
			Control3 (result);
result.Append ("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>控制面板");
			DataRow1 (result);
result.Append ("</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"../images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
			Control4 (result);
result.Append ("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\">审核会员申请</a></li>\r\n</ul>\r\n</div>\r\n\r\n");
			SelectPaging1 (result);
result.Append ("\r\n\r\n");
			// The reply panel appears only when a topic is selected.
			if (QueryStringid != null) {
				result.Append ("\r\n");
				SelectRow1 (result);
				result.Append ("\r\n");
			}
result.Append ("\r\n\r\n<div id=\"message\">\r\n");
			if (_actionResult && !string.IsNullOrEmpty (_message)) {
result.Append ("\r\n提示:");
				result.Append (_message);
result.Append ("\r\n");
			}
result.Append ("\r\n</div>\r\n</body>\r\n</html>\r\n");
			// A failure message is emitted as a script after the closing html tag, so the dialog
			// opens on load, whereas a success message stays inside the message div.
			if (!_actionResult && !string.IsNullOrEmpty (_message)) {
result.Append ("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append (_message);
result.Append ("\");</script>\r\n");
			}
		}
		
		/// <summary>
		/// Builds the page address with every current parameter except the one named by key, and
		/// ends it with "?" or "&amp;" so the caller can append "name=value". Only the order value
		/// is URL-encoded; page number and id are appended as they are. With no parameters the
		/// result ends at "checktopic.ashx?".
		/// </summary>
		private string GetBaseUrl (string key)
		{
			string result = _directoryPath + "checktopic.ashx?";
			bool isFirst = true;
			if (key != "selectpaging1order" && !string.IsNullOrEmpty (QueryStringselectpaging1order)) {
				isFirst = false;
				result += "selectpaging1order=" + HttpUtility.UrlEncode (QueryStringselectpaging1order);
			}
			if (key != "selectpaging1pageno" && !string.IsNullOrEmpty (QueryStringselectpaging1pageno)) {
				if (isFirst) {
					isFirst = false;
					result += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
				else {
					result += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
			}
			if (key != "id" && !string.IsNullOrEmpty (QueryStringid)) {
				if (isFirst) {
					isFirst = false;
					result += "id=" + QueryStringid;
				}
				else {
					result += "&id=" + QueryStringid;
				}
			}
			// Any parameter written means a separator is needed before the caller's own.
			if (!isFirst) {
				result += "&";
			}
			return result;
		}
		
		/// <summary>
		/// Returns a link where the parameter named key takes value and the other current
		/// parameters are kept, with no trailing separator. Active example: current page 3, key
		/// order, value "Title desc" gives
		/// "checktopic.ashx?selectpaging1order=Title+desc&amp;selectpaging1pageno=3". Static mode
		/// joins names and values with no separators and adds _generateFileExtension. Unlike
		/// GetBaseUrl, _directoryPath is not prefixed.
		/// </summary>
		private string GetUrl (string key, string value)
		{
			if (_isStaticMode) {
				string result = "checktopic";
				if (key == "selectpaging1order") {
					result += "selectpaging1order" + HttpUtility.UrlEncode (value);
				}
				else {
					if (!string.IsNullOrEmpty (QueryStringselectpaging1order)) {
						result += "selectpaging1order" + HttpUtility.UrlEncode (QueryStringselectpaging1order);
					}
				}
				if (key == "selectpaging1pageno") {
					result += "selectpaging1pageno" + value;
				}
				else {
					if (!string.IsNullOrEmpty (QueryStringselectpaging1pageno)) {
						result += "selectpaging1pageno" + QueryStringselectpaging1pageno;
					}
				}
				if (key == "id") {
					result += "id" + value;
				}
				else {
					if (!string.IsNullOrEmpty (QueryStringid)) {
						result += "id" + QueryStringid;
					}
				}
				result += _generateFileExtension;
				return result;
			}
			else {
				string result = "checktopic.ashx?";
				bool isFirst = true;
				if (key == "selectpaging1order") {
					isFirst = false;
					result += "selectpaging1order=" + HttpUtility.UrlEncode (value);
				}
				else {
					if (!string.IsNullOrEmpty (QueryStringselectpaging1order)) {
						isFirst = false;
						result += "selectpaging1order=" + HttpUtility.UrlEncode (QueryStringselectpaging1order);
					}
				}
				if (key == "selectpaging1pageno") {
					if (isFirst) {
						isFirst = false;
						result += "selectpaging1pageno=" + value;
					}
					else {
						result += "&selectpaging1pageno=" + value;
					}
				}
				else {
					if (!string.IsNullOrEmpty (QueryStringselectpaging1pageno)) {
						if (isFirst) {
							isFirst = false;
							result += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
						}
						else {
							result += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
						}
					}
				}
				if (key == "id") {
					if (isFirst) {
						isFirst = false;
						result += "id=" + value;
					}
					else {
						result += "&id=" + value;
					}
				}
				else {
					if (!string.IsNullOrEmpty (QueryStringid)) {
						if (isFirst) {
							isFirst = false;
							result += "id=" + QueryStringid;
						}
						else {
							result += "&id=" + QueryStringid;
						}
					}
				}
				return result;
			}
		}
		
		/// <summary>
		/// Runs in full only while "htiebaurl" is missing from application state, caching the
		/// server URLs and keys from application.config. "htiebaurl" is written last, so if an
		/// earlier step throws, the whole block is retried on the next request.
		/// </summary>
		private void Control1 (StringBuilder result)
		{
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

HttpContext.Current.Application ["htiebaurl"] = value + "../";
}
		}
		
		/// <summary>
		/// Ensures the session holds the account id. When it is missing, a "userserveraccount"
		/// cookie is decrypted with the user server's key and vector, re-encrypted with the current
		/// time appended, and sent to the user server's relogin action. A non-empty reply is parsed
		/// as the account id, and the name is the first comma field of the decrypted text. An empty
		/// reply, any exception or a missing cookie leads to the login page.
		/// </summary>
		private void Control2 (StringBuilder result)
		{
if (CurrentContext.GetSession ("userserveraccountid") == null) {
		if (CurrentContext.GetCookie ("userserveraccount", "data") != null) {
			XmlDocument document = ConfigFile.Read (_physicalApplicationPath + "application.config");
			string key = document.GetElementsByTagName ("userserver").Item (0).Attributes ["key"].Value;
			string vector = document.GetElementsByTagName ("userserver").Item (0).Attributes ["vector"].Value;
			try {
				string value = Security.AESDecrypt (CurrentContext.GetCookie ("userserveraccount", "data"), key, vector);
				string temp = Security.AESEncrypt (value + "," + System.DateTime.Now.ToString (), key, vector, true);
				string text = Http.Request (CurrentContext.GetApplicationString ("userserverurl") + "login.ashx?_action=relogin&data=" + temp, 10000, Encoding.UTF8);
				if (text != "") {
					HttpContext.Current.Session ["userserveraccountid"] = int.Parse (text);
					// Name is taken from the decrypted cookie text, not from the server reply.
					HttpContext.Current.Session ["userserveraccountname"] = value.Split (new char[] {',' }, StringSplitOptions.RemoveEmptyEntries) [0];
				}
				else {
					// Writes a valueless cookie of the same name so the stored login data is
					// replaced before going to the login page.
					HttpCookie cookie = new HttpCookie ("userserveraccount");
					cookie.Path = HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = System.DateTime.Now.AddDays (1);
					cookie.HttpOnly = true;
					HttpContext.Current.Response.Cookies.Add (cookie);
					// backurl points back to this page. Trimming removes the trailing "?" or "&"
					// of _Url, so "checktopic.ashx?id=7&" becomes "checktopic.ashx?id=7".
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
// A null result sends the user to the board index; otherwise the ids are kept in session for the
// action checks and the list filter.
int[] ids = Utility.GetEnableManageBoardIDs ((int)CurrentContext.GetSession ("userserveraccountid"));
if (ids != null) {
	HttpContext.Current.Session ["enablemanageboardids"] = ids;
}
else {
	HttpContext.Current.Response.Redirect ("../index.ashx");
}
		}
		
		/// <summary>
		/// Each single-topic action runs only when ExistEnableManageTopicID confirms the topic is
		/// in one of the session's boards; otherwise nothing runs and no message appears.
		/// QueryString_id goes through int.Parse, so for the first eight actions a missing or
		/// non-numeric id throws. The batch forms filter Formid through GetEnableManageTopicIDs, so
		/// ids outside the managed boards are dropped before the action.
		/// </summary>
		private void Control3 (StringBuilder result)
		{
result.Append ("\r\n");
switch (QueryString_action) {
case "elitetopic":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.EliteTopic (ref _message, int.Parse (QueryString_id));
	}
	break;
case "cancelelitetopic":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.CancelEliteTopic (ref _message, int.Parse (QueryString_id));
	}
	break;
case "settopicboardtopnumber":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.SetTopicBoardTopNumber (ref _message, int.Parse (QueryString_id));
	}
	break;
case "canceltopicboardtopnumber":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.CancelTopicBoardTopNumber (ref _message, int.Parse (QueryString_id));
	}
	break;
case "inctopicboardtopnumber":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.IncTopicBoardTopNumber (ref _message, int.Parse (QueryString_id));
	}
	break;
case "dectopicboardtopnumber":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.DecTopicBoardTopNumber (ref _message, int.Parse (QueryString_id));
	}
	break;
case "opentopic":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.OpenTopic (ref _message, int.Parse (QueryString_id));
	}
	break;
case "closetopic":
	if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
		_actionResult = Action.CloseTopic (ref _message, int.Parse (QueryString_id));
	}
	break;
case "passtopic":
	if (QueryString_id != null) {
		if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
			_actionResult = Action.PassTopic (ref _message, int.Parse (QueryString_id));
		}
	}
	else {
		_actionResult = Action.PassTopic (ref _message, Utility.GetEnableManageTopicIDs (Convert.ToInt (Formid), (int[])CurrentContext.GetSession ("enablemanageboardids")));
	}
	break;
case "unpasstopic":
	if (QueryString_id != null) {
		if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
			_actionResult = Action.UnPassTopic (ref _message, int.Parse (QueryString_id));
		}
	}
	else {
		_actionResult = Action.UnPassTopic (ref _message, Utility.GetEnableManageTopicIDs (Convert.ToInt (Formid), (int[])CurrentContext.GetSession ("enablemanageboardids")));
	}
	break;
case "deletetopic":
	if (QueryString_id != null) {
		if (Utility.ExistEnableManageTopicID (int.Parse (QueryString_id), (int[])CurrentContext.GetSession ("enablemanageboardids"))) {
			_actionResult = Action.DeleteTopic (ref _message, int.Parse (QueryString_id));
		}
	}
	else {
		_actionResult = Action.DeleteTopic (ref _message, Utility.GetEnableManageTopicIDs (Convert.ToInt (Formid), (int[])CurrentContext.GetSession ("enablemanageboardids")));
	}
	break;
}
		}
		
		/// <summary>
		/// Appends "_" and the HTML-encoded site name to the page title only when a settings row
		/// exists.
		/// </summary>
		private void DataRow1 (StringBuilder result)
		{
_dataRow1 = Utility.GetSetting ();
if (_dataRow1 != null) {
result.Append ("_");
	result.Append (HtmlEncode1 ());
_dataRow1 = null;
}
		}
		private string HtmlEncode1 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (_dataRow1 ["SiteName"].ToString ());
			return HttpUtility.HtmlEncode (temp.ToString ());
		}
		
		/// <summary>
		/// Account bar with links to the user server. The password and exit links carry a backurl
		/// to this page.
		/// </summary>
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
		/// Builds the absolute address of this page as htiebaurl + "user/" + trimmed _Url and
		/// URL-encodes it for use as a backurl value; UrlEncode2 builds the same string.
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
		/// Writes the sortable table, pager and batch toolbar, or a notice when no page came back.
		/// Each header has three exclusive cases. Sorted ascending on it links to "col desc".
		/// Sorted descending links to the bare column name, which BeginSelectPaging1 reads as
		/// ascending. Otherwise it links to "col asc". Clicking therefore toggles asc and desc.
		/// </summary>
		private void SelectPaging1 (StringBuilder result)
		{
if (BeginSelectPaging1 ()) {
result.Append ("\r\n<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"10\"></th>\r\n<th><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/>");
				if (_selectPaging1OrderColumnName == "title" && _selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "Title desc"));
result.Append ("\">主题名称▲</a>");
				}
				if (_selectPaging1OrderColumnName == "title" && !_selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "Title"));
result.Append ("\">主题名称▼</a>");
				}
				if (_selectPaging1OrderColumnName != "title") {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "Title asc"));
result.Append ("\">主题名称</a>");
				}
result.Append ("</th>\r\n<th width=\"100\">");
				if (_selectPaging1OrderColumnName == "boardid" && _selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "BoardID desc"));
result.Append ("\">所属贴吧▲</a>");
				}
				if (_selectPaging1OrderColumnName == "boardid" && !_selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "BoardID"));
result.Append ("\">所属贴吧▼</a>");
				}
				if (_selectPaging1OrderColumnName != "boardid") {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "BoardID asc"));
result.Append ("\">所属贴吧</a>");
				}
result.Append ("</th>\r\n<th width=\"100\">");
				if (_selectPaging1OrderColumnName == "author" && _selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "Author desc"));
result.Append ("\">作者▲</a>");
				}
				if (_selectPaging1OrderColumnName == "author" && !_selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "Author"));
result.Append ("\">作者▼</a>");
				}
				if (_selectPaging1OrderColumnName != "author") {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "Author asc"));
result.Append ("\">作者</a>");
				}
result.Append ("</th>\r\n<th width=\"70\">");
				if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "ID desc"));
result.Append ("\">发表时间▲</a>");
				}
				if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc) {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "ID"));
result.Append ("\">发表时间▼</a>");
				}
				if (_selectPaging1OrderColumnName != "id") {
result.Append ("<a href=\"");
					result.Append (GetUrl ("selectpaging1order", "ID asc"));
result.Append ("\">发表时间</a>");
				}
result.Append ("</th>\r\n<th width=\"100\">审核</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				// Each loop pass renders up to two rows, a plain one and an alternate-class one,
				// and the inner check handles an odd count. With 5 rows the passes render 0–1,
				// 2–3, then 4.
				_selectPaging1Rows1RowIndex = 0;
				while (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex) {
result.Append ("\r\n");
					SelectPaging1Rows1Row1 (result);
					_selectPaging1Rows1RowIndex ++;
result.Append ("\r\n");
					if (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex) {
						SelectPaging1Rows1Row2 (result);
						_selectPaging1Rows1RowIndex ++;
					}
result.Append ("\r\n");
				}
result.Append ("\r\n</tbody>\r\n</table>\r\n</form>\r\n");
				SelectPaging1PagingNo1 (result);
// The toolbar buttons point the list form at __actionUrl + "=passtopic" or "=unpasstopic"; the
// checked "id" boxes it posts arrive as Formid.
result.Append ("\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
			result.Append (__actionUrl);
result.Append ("=passtopic';FormActionConfirm('审核(通过)');\">选中主题审核通过</button>\r\n<button type=\"button\" onclick=\"document.list.action='");
			result.Append (__actionUrl);
result.Append ("=unpasstopic';FormActionConfirm('审核(不通过)');\">选中主题审核不通过</button>\r\n</div>\r\n</div>\r\n");
				result.Append ("\r\n");
				// Released here so Dispose has nothing left to free for the list.
				_selectPaging1.Dispose ();
				_selectPaging1 = null;
			}
			else {
result.Append ("<p class=\"tip\">暂时没有待审核的主题</p>");
			}
		}
		/// <summary>
		/// Allows a comma-separated order only when every part is title, boardid, author or id,
		/// optionally followed by asc or desc, all case-insensitive. "title DESC,id" passes. A
		/// trailing comma gives an empty part, which fails. Two spaces inside a part, as in "title
		/// desc", split into three words and fail.
		/// </summary>
		private static bool IsSelectPaging1OrderAllowed (string order)
		{
			foreach (string part in order.Split (new char[] {',' })) {
				string[] words = part.Trim ().Split (new char[] {' ' });
				string column = words [0].ToLower ();
				if (column != "title" && column != "boardid" && column != "author" && column != "id") {
					return false;
				}
				if (words.Length > 2 || (words.Length == 2 && words [1].ToLower () != "asc" && words [1].ToLower () != "desc")) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Selects one page of unapproved topics whose BoardID is in the session's managed boards,
		/// five per page, ordered by a whitelisted expression or "ID asc". A non-null result is
		/// kept in _selectPaging1.
		/// </summary>
		private bool BeginSelectPaging1 ()
		{
Connection connection = _connectionhailitieba;
string Table = ("Topic");
string Columns = ("Title,BoardID,Author,ID,userid,createdate");
string WhereClause = ("IsPassed=" + FieldValue.Bool (connection.Type, false) + " and " + " BoardID in(" + FieldValue.Ints (connection.Type, (int[])CurrentContext.GetSession ("enablemanageboardids")) + ")");
_selectPaging1Order = ("ID asc");
if (QueryStringselectpaging1order != null) {
_selectPaging1Order = QueryStringselectpaging1order;
_selectPaging1Order = HttpUtility.UrlDecode (_selectPaging1Order);
// An order that fails the whitelist falls back to "ID asc". An empty decoded order skips the check
// and stays empty, so no header shows an arrow.
if (!string.IsNullOrEmpty (_selectPaging1Order) && !IsSelectPaging1OrderAllowed (_selectPaging1Order)) {
_selectPaging1Order = ("ID asc");
}
}
if (!string.IsNullOrEmpty (_selectPaging1Order)) {
// Only the first order part sets the header arrows. Only a missing direction or exactly lowercase
// "asc" counts as ascending.
string[] temp = _selectPaging1Order.Split (new char[] {',' })[0].Split (new char[] {' ' });
_selectPaging1OrderColumnName = temp [0].ToLower ();
_selectPaging1OrderIsAsc = temp.Length == 1 || temp [1] == "asc";
}
_selectPaging1Order = SqlString.FormatOrder (connection.Type, _selectPaging1Order);
bool IsDistinct = (false);
int PageSize = (5);
int PageNo = (1);
if (QueryStringselectpaging1pageno != null) {
PageNo = int.Parse (QueryStringselectpaging1pageno);
}
string SelectCountString = SqlString.SelectValue (connection.Type, Table, "count(ID)", WhereClause, "", "");
int Rows = connection.SelectInt (SelectCountString);
// A negative page number picks a random page. For example, 12 rows give 12/5 = 2 plus 1 for the
// remainder, so 3 pages, and Random.Next gets bounds 1 and 4. With one page or none it is 1.
if (PageNo < 0) {
	int PageCount = Rows / PageSize;
	if (Rows % PageSize > 0) {
		PageCount ++;
	}
	if (PageCount > 1) {
		PageNo = Random.Next (1, PageCount + 1);
	}
	else {
		PageNo = 1;
	}
}
string RowIndexColumnName = "ID";
string SelectPagingString = SqlString.SelectPaging (connection.Type, Table, Columns, WhereClause, _selectPaging1Order, IsDistinct, PageSize, PageNo, Rows, RowIndexColumnName);
_selectPaging1 = connection.SelectPaging (SelectPagingString, Rows, PageNo, PageSize);
return _selectPaging1 != null;
		}
		/// <summary>
		/// Renders one list row at _selectPaging1Rows1RowIndex. Columns were selected as "userid"
		/// and "createdate", and DataRow name lookup is case-insensitive, so "UserID" and
		/// "CreateDate" find them.
		/// </summary>
		private void SelectPaging1Rows1Row1 (StringBuilder result)
		{
result.Append ("\r\n<tr>\r\n<td>");
// Marks the row whose ID equals the selected topic id.
if (QueryStringid != null && int.Parse (QueryStringid) == System.Convert.ToInt32 (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"])) {
	result.Append ("<font color=\"green\">▶</font>");
}
result.Append ("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("\"/><a href=\"");
			result.Append (_idUrl);
result.Append ("=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("\" target=\"_self\">");
			result.Append (HtmlEncode2 ());
result.Append ("</a></td>\r\n<td>");
			DataRow2 (result);
result.Append ("</td>\r\n<td><a href=\"../user.ashx?id=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["UserID"].ToString ());
result.Append ("\" target=\"_blank\">");
			result.Append (HttpUtility.HtmlEncode (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["Author"].ToString ()));
result.Append ("</a></td>\r\n<td>\r\n");
			_choose1IsBreak = false;
result.Append ("\r\n");
			// Creation time is shown in one of three formats. A time from today shows hour:minute.
			// A time from earlier this year shows month-day, so 7 March becomes "3-7" without zero
			// padding. Anything older shows year-month-day.
			if (!_choose1IsBreak && Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday ()) {
				_choose1IsBreak = true;
				_dateFormat1 = Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat1 != null) {
result.Append (_dateFormat1.GetHour (2));
result.Append (":");
result.Append (_dateFormat1.GetMinute (2));
}
			}
result.Append ("\r\n");
			if (!_choose1IsBreak && Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate ()) {
				_choose1IsBreak = true;
				_dateFormat2 = Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat2 != null) {
result.Append (_dateFormat2.Value.Month.ToString ());
result.Append ("-");
result.Append (_dateFormat2.Value.Day.ToString ());
}
			}
result.Append ("\r\n");
			if (!_choose1IsBreak) {
				_dateFormat3 = Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat3 != null) {
result.Append (_dateFormat3.Value.Year.ToString ());
result.Append ("-");
result.Append (_dateFormat3.Value.Month.ToString ());
result.Append ("-");
result.Append (_dateFormat3.Value.Day.ToString ());
}
			}
result.Append ("\r\n");
// The per-row links ask for confirmation, then load __actionUrl + "=passtopic&_id=" or
// "=unpasstopic&_id=" with the row's ID.
result.Append ("\r\n</td>\r\n<td>\r\n<a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
			result.Append (__actionUrl);
result.Append ("=passtopic&_id=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
			result.Append (__actionUrl);
result.Append ("=unpasstopic&_id=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("')\">不通过</a>\r\n</td>\r\n</tr>\r\n");
		}
		private string HtmlEncode2 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["Title"].ToString ());
			return HttpUtility.HtmlEncode (temp.ToString ());
		}
		/// <summary>
		/// Looks up each row's board separately and links to its topic list. The table is disposed
		/// at once, and no link appears when the board is missing.
		/// </summary>
		private void DataRow2 (StringBuilder result)
		{
_dataRow2 = Utility.GetBoard (System.Convert.ToInt32 (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["BoardID"]));
if (_dataRow2 != null) {
result.Append ("<a href=\"../listtopic.ashx?boardid=");
			result.Append (_dataRow2["ID"].ToString ());
result.Append ("\" target=\"_blank\">");
			result.Append (HtmlEncode3 ());
result.Append ("</a>");
_dataRow2.Table.Dispose ();
_dataRow2 = null;
}
		}
		private string HtmlEncode3 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (_dataRow2["BoardName"].ToString ());
			return HttpUtility.HtmlEncode (temp.ToString ());
		}
		/// <summary>
		/// Same output as SelectPaging1Rows1Row1 except for the alternate row class, using its own
		/// choose flag, date fields, title encoder and board lookup.
		/// </summary>
		private void SelectPaging1Rows1Row2 (StringBuilder result)
		{
result.Append ("\r\n<tr class=\"thread_alt\">\r\n<td>");
if (QueryStringid != null && int.Parse (QueryStringid) == System.Convert.ToInt32 (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"])) {
	result.Append ("<font color=\"green\">▶</font>");
}
result.Append ("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("\"/><a href=\"");
			result.Append (_idUrl);
result.Append ("=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("\" target=\"_self\">");
			result.Append (HtmlEncode4 ());
result.Append ("</a></td>\r\n<td>");
			DataRow3 (result);
result.Append ("</td>\r\n<td><a href=\"../user.ashx?id=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["UserID"].ToString ());
result.Append ("\" target=\"_blank\">");
			result.Append (HttpUtility.HtmlEncode (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["Author"].ToString ()));
result.Append ("</a></td>\r\n<td>\r\n");
			_choose2IsBreak = false;
result.Append ("\r\n");
			if (!_choose2IsBreak && Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday ()) {
				_choose2IsBreak = true;
				_dateFormat4 = Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat4 != null) {
result.Append (_dateFormat4.GetHour (2));
result.Append (":");
result.Append (_dateFormat4.GetMinute (2));
}
			}
result.Append ("\r\n");
			if (!_choose2IsBreak && Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate ()) {
				_choose2IsBreak = true;
				_dateFormat5 = Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat5 != null) {
result.Append (_dateFormat5.Value.Month.ToString ());
result.Append ("-");
result.Append (_dateFormat5.Value.Day.ToString ());
}
			}
result.Append ("\r\n");
			if (!_choose2IsBreak) {
				_dateFormat6 = Convert.ToDateTime (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["CreateDate"]);
				if (_dateFormat6 != null) {
result.Append (_dateFormat6.Value.Year.ToString ());
result.Append ("-");
result.Append (_dateFormat6.Value.Month.ToString ());
result.Append ("-");
result.Append (_dateFormat6.Value.Day.ToString ());
}
			}
result.Append ("\r\n");
result.Append ("\r\n</td>\r\n<td>\r\n<a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
			result.Append (__actionUrl);
result.Append ("=passtopic&_id=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
			result.Append (__actionUrl);
result.Append ("=unpasstopic&_id=");
			result.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["ID"].ToString ());
result.Append ("')\">不通过</a>\r\n</td>\r\n</tr>\r\n");
		}
		private string HtmlEncode4 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["Title"].ToString ());
			return HttpUtility.HtmlEncode (temp.ToString ());
		}
		private void DataRow3 (StringBuilder result)
		{
_dataRow3 = Utility.GetBoard (System.Convert.ToInt32 (_selectPaging1.Value.Rows [_selectPaging1Rows1RowIndex]["BoardID"]));
if (_dataRow3 != null) {
result.Append ("<a href=\"../listtopic.ashx?boardid=");
			result.Append (_dataRow3["ID"].ToString ());
result.Append ("\" target=\"_blank\">");
			result.Append (HtmlEncode5 ());
result.Append ("</a>");
_dataRow3.Table.Dispose ();
_dataRow3 = null;
}
		}
		private string HtmlEncode5 ()
		{
StringBuilder temp = new StringBuilder ();
temp.Append (_dataRow3["BoardName"].ToString ());
			return HttpUtility.HtmlEncode (temp.ToString ());
		}
		
		/// <summary>
		/// Picks a window of at most ten page numbers. With 10 pages or fewer it is 1..PageCount.
		/// Otherwise a page of 5 or lower gives 1..10. When PageNo+5 &lt; PageCount the window is
		/// PageNo-4..PageNo+5. Otherwise it is PageCount-9..PageCount. With 20 pages, page 8 gives
		/// 4..13 and page 17 gives 11..20.
		/// </summary>
		private void SelectPaging1PagingNo1 (StringBuilder result)
		{
if (_selectPaging1.PageCount > 10) {
	if (_selectPaging1.PageNo > 5) {
		if (_selectPaging1.PageNo + 5 < _selectPaging1.PageCount) {
			_selectPaging1PagingNo1BeginNo = _selectPaging1.PageNo - 4;
			_selectPaging1PagingNo1EndNo = _selectPaging1PagingNo1BeginNo + 9;
		}
		else {
			_selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
			_selectPaging1PagingNo1BeginNo = _selectPaging1PagingNo1EndNo - 9;
		}
	}
	else {
		_selectPaging1PagingNo1BeginNo = 1;
		_selectPaging1PagingNo1EndNo = 10;
	}
}
else {
	_selectPaging1PagingNo1BeginNo = 1;
	_selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
}
// The pager appears only with more than one page. The first/previous and next/last links appear
// only past 10 pages and when not already at that end.
if (_selectPaging1.PageCount > 1) {
result.Append ("\r\n<div class=\"pager\">\r\n");
	if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10) {
result.Append ("<a href=\"");
		result.Append (GetUrl ("selectpaging1pageno", "1"));
result.Append ("\">首页</a><a href=\"");
		result.Append (GetUrl ("selectpaging1pageno", _selectPaging1.PrevPageNo.ToString ()));
result.Append ("\">上一页</a>");
	}
	result.Append ("\r\n");
	_selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
	while (_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo) {
result.Append ("<a href=\"");
		result.Append (GetUrl ("selectpaging1pageno", _selectPaging1PagingNo1PL1No.ToString ()));
result.Append ("\">");
		result.Append (_selectPaging1PagingNo1PL1No.ToString ());
result.Append ("</a>");
		_selectPaging1PagingNo1PL1No ++;
	}
result.Append ("<span class=\"current\">");
		result.Append (_selectPaging1.PageNo.ToString ());
result.Append ("</span>");
	_selectPaging1PagingNo1PR1No = _selectPaging1.PageNo + 1;
	while (_selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo) {
result.Append ("<a href=\"");
		result.Append (GetUrl ("selectpaging1pageno", _selectPaging1PagingNo1PR1No.ToString ()));
result.Append ("\">");
		result.Append (_selectPaging1PagingNo1PR1No.ToString ());
result.Append ("</a>");
		_selectPaging1PagingNo1PR1No ++;
	}
	result.Append ("\r\n");
	if (_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10) {
result.Append ("<a href=\"");
		result.Append (GetUrl ("selectpaging1pageno", _selectPaging1.NextPageNo.ToString ()));
result.Append ("\">下一页</a><a href=\"");
		result.Append (GetUrl ("selectpaging1pageno", _selectPaging1.PageCount.ToString ()));
result.Append ("\">尾页</a>");
	}
result.Append ("\r\n</div>\r\n");
}
		}
		
		/// <summary>
		/// Shows one unapproved Reply row of the selected topic. Image, media and link values
		/// starting with "upload/" get "../" in front; other values are used as stored,
		/// attribute-encoded. Uploaded media get allowscriptaccess "always", external media
		/// "never". The row's table is disposed afterwards.
		/// </summary>
		private void SelectRow1 (StringBuilder result)
		{
if (BeginSelectRow1 ()) {
result.Append ("\r\n<div style=\"clear:both\"><hr/></div>\r\n<div class=\"replycontent\">\r\n");
	if (_selectRow1["ImageUrl"].ToString () != "") {
result.Append ("\r\n");
		_choose3IsBreak = false;
result.Append ("\r\n");
		if (!_choose3IsBreak && _selectRow1["ImageUrl"].ToString ().StartsWith ("upload/")) {
			_choose3IsBreak = true;
result.Append ("<img src=\"../");
			result.Append (HttpUtility.HtmlAttributeEncode (_selectRow1["ImageUrl"].ToString ()));
result.Append ("\"/>");
		}
result.Append ("\r\n");
		if (!_choose3IsBreak) {
result.Append ("<img src=\"");
			result.Append (HttpUtility.HtmlAttributeEncode (_selectRow1["ImageUrl"].ToString ()));
result.Append ("\"/>");
		}
result.Append ("\r\n");
result.Append ("\r\n<br/>\r\n");
	}
	result.Append ("\r\n");
	if (_selectRow1["MediaUrl"].ToString () != "") {
result.Append ("\r\n");
		_choose4IsBreak = false;
result.Append ("\r\n");
		if (!_choose4IsBreak && _selectRow1["MediaUrl"].ToString ().StartsWith ("upload/")) {
			_choose4IsBreak = true;
result.Append ("<embed src=\"../");
			result.Append (HttpUtility.HtmlAttributeEncode (_selectRow1["MediaUrl"].ToString ()));
result.Append ("\" autostart=\"false\" wmode=\"opaque\" allowfullscreen=\"true\" allowscriptaccess=\"always\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
		}
result.Append ("\r\n");
		if (!_choose4IsBreak) {
result.Append ("<embed src=\"");
			result.Append (HttpUtility.HtmlAttributeEncode (_selectRow1["MediaUrl"].ToString ()));
result.Append ("\" autostart=\"false\" wmode=\"opaque\" allowfullscreen=\"true\" allowscriptaccess=\"never\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
		}
result.Append ("\r\n");
result.Append ("\r\n<br/>\r\n");
	}
	result.Append ("\r\n");
	if (_selectRow1["LinkUrl"].ToString () != "") {
result.Append ("\r\n");
		_choose5IsBreak = false;
result.Append ("\r\n");
		if (!_choose5IsBreak && _selectRow1["LinkUrl"].ToString ().StartsWith ("upload/")) {
			_choose5IsBreak = true;
result.Append ("<a href=\"../");
			result.Append (HttpUtility.HtmlAttributeEncode (_selectRow1["LinkUrl"].ToString ()));
result.Append ("\" target=\"_blank\">");
			result.Append (HttpUtility.HtmlEncode (_selectRow1["LinkUrl"].ToString ()));
result.Append ("</a>");
		}
result.Append ("\r\n");
		if (!_choose5IsBreak) {
result.Append ("<a href=\"");
			result.Append (HttpUtility.HtmlAttributeEncode (_selectRow1["LinkUrl"].ToString ()));
result.Append ("\" target=\"_blank\">");
			result.Append (HttpUtility.HtmlEncode (_selectRow1["LinkUrl"].ToString ()));
result.Append ("</a>");
		}
result.Append ("\r\n");
result.Append ("\r\n<br/>\r\n");
	}
	result.Append ("\r\n");
	if (_selectRow1["Content"].ToString () != "") {
result.Append ("\r\n<div>");
		// Encodes first, then turns CRLF into <br/> and spaces into &nbsp;, so the inserted markup
		// is not escaped.
		result.Append (HttpUtility.HtmlEncode (_selectRow1 ["Content"].ToString ()).Replace ("\r\n", "<br/>").Replace (" ", "&nbsp;"));
result.Append ("</div>\r\n<br/>\r\n");
	}
result.Append ("\r\n</div>\r\n");
_selectRow1.Table.Dispose ();
_selectRow1 = null;
}
		}
		/// <summary>
		/// Selects the imageurl, mediaurl, linkurl and content of an unapproved reply whose topicid
		/// is the selected id. The id goes through int.Parse, so a non-numeric value throws. No
		/// order is given.
		/// </summary>
		private bool BeginSelectRow1 ()
		{
Connection connection = _connectionhailitieba;
string Table = ("Reply");
string Columns = ("imageurl,mediaurl,linkurl,content");
string WhereClause = ("topicid=" + FieldValue.Int (connection.Type, int.Parse (QueryStringid)) + " and " + "IsPassed=" + FieldValue.Bool (connection.Type, false));
string OrderClause = ("");
string RowIndexColumnName = ("ID");
string SelectRowString = SqlString.SelectRow (connection.Type, Table, Columns, WhereClause, OrderClause, RowIndexColumnName);
_selectRow1 = connection.SelectRow (SelectRowString);
return _selectRow1 != null;
		}
	}
}
