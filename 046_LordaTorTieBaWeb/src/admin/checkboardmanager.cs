/*
 * Builds an admin page that lists board-manager applications not yet passed, lets an administrator
 * pass or reject them one by one or in bulk, and shows one application's text when an id is given.
 * A caller fills the public query-string and form fields, then calls GenerateActivePage or
 * GenerateStaticPage. Both run Load, which clears the shared Result builder and writes, in a fixed
 * order: cached application settings, the login check, the requested action, the header and tab
 * bar, the paged list, the optional detail and the message. The render helpers share row state
 * through private fields such as the loaded page and the current row index, so they only work in
 * the order Load calls them. Each database table is disposed once its section is written, and
 * Dispose releases whatever is still held.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web.admin
{
	/// <summary>
	/// 页面：checkboardmanager
	/// </summary>
	public class checkboardmanager : IDisposable
	{
		#region 公开变量
		/// <summary>
		/// 查询字符串：_action
		/// </summary>
		public string QueryString_action;

		/// <summary>
		/// 查询字符串：boardid
		/// </summary>
		public string QueryStringboardid;

		/// <summary>
		/// 查询字符串：_userid
		/// </summary>
		public string QueryString_userid;

		/// <summary>
		/// 查询字符串：_username
		/// </summary>
		public string QueryString_username;

		/// <summary>
		/// 查询字符串：_id
		/// </summary>
		public string QueryString_id;

		/// <summary>
		/// 查询字符串：selectpaging1order
		/// </summary>
		public string QueryStringselectpaging1order;

		/// <summary>
		/// 查询字符串：selectpaging1pageno
		/// </summary>
		public string QueryStringselectpaging1pageno;

		/// <summary>
		/// 查询字符串：id
		/// </summary>
		public string QueryStringid;

		/// <summary>
		/// 表单：id
		/// </summary>
		public string[] Formid;
		#endregion
		#region 私有变量
		private string _physicalApplicationPath;

		private string _directoryPath;

		/// <summary>
		/// Picks the link form in GetUrl: true gives flat static file names, false gives
		/// checkboardmanager.ashx query strings.
		/// </summary>
		private bool _isStaticMode;

		private string _generateFileExtension;

		/// <summary>
		/// Base URL without the current id, ending in "id"; row renderers append "=" and the row's
		/// ID to build the detail link.
		/// </summary>
		private string _idUrl;

		/// <summary>
		/// Base URL ending in "_action"; links and toolbar buttons append "=passboardmanager" or
		/// "=unpassboardmanager", and row links also append "&amp;_id=" and the ID.
		/// </summary>
		private string __actionUrl;

		/// <summary>
		/// Base URL carrying every current parameter and ending in '?' or '&amp;'; it is trimmed
		/// before use as the back URL for login, password change and exit.
		/// </summary>
		private string _Url;

		/// <summary>
		/// Pooled connection taken in the constructor; both queries on this page run through it.
		/// </summary>
		private Connection _connectionhailitieba;

		/// <summary>
		/// Page of unpassed applications set by BeginSelectPaging1; SelectPaging1 disposes it and
		/// sets it to null once the list is written.
		/// </summary>
		private DataPaging _selectPaging1;

		private string _selectPaging1Order;

		/// <summary>
		/// Lower-cased sort column ("boardid", "userid" or "id") used to choose which header shows
		/// an arrow and where its link leads.
		/// </summary>
		private string _selectPaging1OrderColumnName;

		private bool _selectPaging1OrderIsAsc;

		/// <summary>
		/// Index of the row being rendered; SelectPaging1 moves it forward and the row renderers
		/// read the row at this index.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;

		private DataRow _dataRow1;

		/// <summary>
		/// Lets the three date branches act as one choice: the first branch that writes a date sets
		/// it, so later branches are skipped.
		/// </summary>
		private bool _choose1IsBreak;

		private DateTime _dateFormat1;

		private DateTime _dateFormat2;

		private DateTime _dateFormat3;

		private DataRow _dataRow2;

		private bool _choose2IsBreak;

		private DateTime _dateFormat4;

		private DateTime _dateFormat5;

		private DateTime _dateFormat6;

		/// <summary>
		/// Begin and end of the window of numbered page links, worked out at the start of
		/// SelectPaging1PagingNo1.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;

		private int _selectPaging1PagingNo1EndNo;

		private int _selectPaging1PagingNo1PL1No;

		private int _selectPaging1PagingNo1PR1No;

		private DataRow _selectRow1;

		/// <summary>
		/// Result of the BLL action run in Control3; together with _message it decides whether the
		/// message is shown in the message div or as a dialog script.
		/// </summary>
		private bool _actionResult;

		private string _message;
		#endregion

		#region
		/// <summary>
		/// 创建一个新的实例，用于生成页面：checkboardmanager。
		/// </summary>
		public checkboardmanager(
			string physicalApplicationPath,
			string directoryPath
			)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			// The pool name selects the connection; every query on this page uses the one
			// connection taken here.
			_connectionhailitieba = ConnectionPool.GetConnection("hailitieba");
		}

		/// <summary>
		/// 释放资源。
		/// </summary>
		~checkboardmanager()
		{
			// The finalizer runs the same cleanup when Dispose was never called.
			Dispose(false);
		}

		/// <summary>
		/// 释放所有资源。
		/// </summary>
		/// <param name="isDisposing">是否应释放托管对象资源</param>
		protected virtual void Dispose(Boolean isDisposing)
		{
			// Each held object is disposed and its field set to null, so a second Dispose call
			// skips it; row fields are released by disposing the row's Table.
			if (_selectPaging1 != null)
			{
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
			if (_dataRow1 != null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			if (_dataRow2 != null)
			{
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
			if (_selectRow1 != null)
			{
				_selectRow1.Table.Dispose();
				_selectRow1 = null;
			}
		}

		/// <summary>
		/// 释放所有资源。
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Once cleanup has run, the finalizer is suppressed so it does not run again.
			GC.SuppressFinalize(this);
		}
		#endregion

		#region
		/// <summary>
		/// 生成动态页面：checkboardmanager。
		/// </summary>
		public StringBuilder Result = new StringBuilder(14789);

		/// <summary>
		/// 生成动态页面：checkboardmanager。
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			// Dynamic mode makes GetUrl build checkboardmanager.ashx links with query strings.
			_isStaticMode = false;
			Load();
			return Result;
		}

		/// <summary>
		/// 生成静态页面：checkboardmanager。
		/// </summary>
		/// <param name="fileName">文件名</param>
		/// <param name="extension">扩展名</param>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			// Static mode makes GetUrl build flat file names; the extension is added at their end.
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();
			// The file name is built from the current parameters with no override, e.g. boardid
			// "3" and id "7" with extension ".html" give "checkboardmanagerboardid3id7.html".
			fileName = GetUrl(null, null);
			return Result;
		}

		private void Load()
		{
			// The base URLs are built first because Control2 uses _Url for its login redirect and
			// the row renderers use the others.
			_Url = GetBaseUrl(null);
			__actionUrl = GetBaseUrl("_action") + "_action";
			_idUrl = GetBaseUrl("id") + "id";
			StringBuilder result = Result;
			// Result is a field reused across calls, so earlier output is cleared before writing.
			if (result.Length > 0) result.Remove(0, result.Length);
			
			// Control1 must run before Control2 because Control2 reads the server URL, key and
			// vector that Control1 stores; Control3 runs the action before the list query, so the
			// list already reflects a pass or reject.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>示例贴吧 1.5</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/base.js\"></script>\r\n</head>\r\n<body>\r\n");
			
			Control4(result);
			result.Append("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listalltopic.ashx\" target=\"_self\">贴吧看点</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboard.ashx\" target=\"_self\">审核贴吧创建</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\" target=\"_self\">审核会员申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"checkboardmanager.ashx\" target=\"_self\">审核吧主申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listboard.ashx\" target=\"_self\">权限设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			// The cast relies on Control2 having set the session account id or sent a redirect;
			// the settings tab is written only for account id 10001.
			if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
			{
			    result.Append("\r\n<li><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			}
			result.Append("\r\n</ul>\r\n</div>\r\n\r\n");
			
			SelectPaging1(result);
			result.Append("\r\n\r\n");
			// The application text is rendered only when the id query value is present.
			if (QueryStringid != null)
			{
			    result.Append("\r\n");
			    SelectRow1(result);
			    result.Append("\r\n");
			}
			result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// A message after a successful action goes inside the message div; after a failed
			// action it goes into a ShowMessageDialog script after the closing html tag.
			if (_actionResult && !string.IsNullOrEmpty(_message))
			{
			    result.Append("\r\n提示:");
			    result.Append(_message);
			    result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			if (!_actionResult && !string.IsNullOrEmpty(_message))
			{
			    result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
			    result.Append(_message);
			    result.Append("\");</script>\r\n");
			}
		}

		/// <summary>
		/// Builds an absolute-path URL with every non-empty current parameter except key, ending in
		/// '&amp;' when any was added or in '?' when none was. For example, boardid "3" and page
		/// "2" with key "selectpaging1pageno" give directoryPath +
		/// "checkboardmanager.ashx?boardid=3&amp;", and the caller then appends the key name. A key
		/// that matches no parameter, such as "_action", leaves all of them in.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = _directoryPath + "checkboardmanager.ashx?";
			bool separator = true;
			if (key != "boardid" && !string.IsNullOrEmpty(QueryStringboardid))
			{
				separator = false;
				// Only boardid has apostrophes replaced with %27 after URL-encoding; page number
				// and id are appended as given.
				url += "boardid=" + HttpUtility.UrlEncode(QueryStringboardid).Replace("'", "%27");
			}
			if (key != "selectpaging1order" && !string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				if (separator)
				{
					separator = false;
					url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if (key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if (separator)
				{
					separator = false;
					url += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
				else
				{
					url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
			}
			if (key != "id" && !string.IsNullOrEmpty(QueryStringid))
			{
				if (separator)
				{
					separator = false;
					url += "id=" + QueryStringid;
				}
				else
				{
					url += "&id=" + QueryStringid;
				}
			}
			// The trailing '&' lets callers append "name=value" without checking whether a
			// parameter came first.
			if (!separator)
			{
				url += "&";
			}
			return url;
		}

		/// <summary>
		/// Returns a link where key takes value and every other non-empty current parameter is
		/// kept; with a null key the current parameters come through unchanged.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if (_isStaticMode)
			{
				// Static names join each name and value with no separators, in the fixed order
				// boardid, order, page number, id, then the extension.
				string url = "checkboardmanager";
				if (key == "boardid")
				{
					url += "boardid" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringboardid))
				{
					url += "boardid" + QueryStringboardid;
				}
				if (key == "selectpaging1order")
				{
					url += "selectpaging1order" + HttpUtility.UrlEncode(value);
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					url += "selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				if (key == "selectpaging1pageno")
				{
					url += "selectpaging1pageno" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					url += "selectpaging1pageno" + QueryStringselectpaging1pageno;
				}
				if (key == "id")
				{
					url += "id" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringid))
				{
					url += "id" + QueryStringid;
				}
				url += _generateFileExtension;
				return url;
			}
			else
			{
				// Dynamic links are relative to this page and carry no directory prefix, unlike
				// GetBaseUrl. For example, with order "ID asc" set and nothing else,
				// GetUrl("selectpaging1pageno", "3") gives
				// "checkboardmanager.ashx?selectpaging1order=ID+asc&selectpaging1pageno=3",
				// because UrlEncode turns the space into '+'.
				string url = "checkboardmanager.ashx?";
				bool separator = true;
				if (key == "boardid")
				{
					separator = false;
					// An override value for boardid is appended without encoding, while the
					// current boardid is encoded.
					url += "boardid=" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringboardid))
				{
					separator = false;
					url += "boardid=" + HttpUtility.UrlEncode(QueryStringboardid).Replace("'", "%27");
				}
				if (key == "selectpaging1order")
				{
					if (separator)
					{
						separator = false;
						url += "selectpaging1order=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url += "&selectpaging1order=" + HttpUtility.UrlEncode(value);
					}
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					if (separator)
					{
						separator = false;
						url += "selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
					}
					else
					{
						url += "&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
					}
				}
				if (key == "selectpaging1pageno")
				{
					if (separator)
					{
						separator = false;
						url += "selectpaging1pageno=" + value;
					}
					else
					{
						url += "&selectpaging1pageno=" + value;
					}
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					if (separator)
					{
						separator = false;
						url += "selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
					else
					{
						url += "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
				}
				if (key == "id")
				{
					if (separator)
					{
						separator = false;
						url += "id=" + value;
					}
					else
					{
						url += "&id=" + value;
					}
				}
				else if (!string.IsNullOrEmpty(QueryStringid))
				{
					if (separator)
					{
						separator = false;
						url += "id=" + QueryStringid;
					}
					else
					{
						url += "&id=" + QueryStringid;
					}
				}
				return url;
			}
		}

		#region checkboardmanager - 非HTML内容 - Control1
		/// <summary>
		/// Resolves and caches server URLs, keys and vectors in application state. htiebaadminurl
		/// is stored last, so until it exists every request reads the config again; once it exists
		/// the whole method is skipped.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("htiebaadminurl") == null)
			{
				
				#region 得到站点根目录路径
				// The admin path is the request URL cut at '?' and then after its last '/', e.g.
				// ".../a/admin/page.ashx?x=1" becomes ".../a/admin/".
				String adminPath = HttpContext.Current.Request.Url.AbsoluteUri;
				if (adminPath.IndexOf('?') > -1)
				{
					adminPath = adminPath.Substring(0, adminPath.IndexOf('?'));
				}
				adminPath = adminPath.Substring(0, adminPath.LastIndexOf('/') + 1);
				#endregion
				#region 加载配置
				XmlDocument config = ConfigFile.Read(_physicalApplicationPath + "application.config");
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						// serverurl is resolved the same way for each server: empty means the
						// parent of the admin folder; a leading '/' means scheme and host of this
						// request plus that path; no "://" means relative to the parent folder;
						// anything else is used as given.
						string serverUrl = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = adminPath + "../";
						}
						else if (serverUrl[0] == '/')
						{
							// host is the text after "://", and the part before its first '/' is
							// the host name kept for the root-relative case.
							string host = adminPath.Substring(adminPath.IndexOf("://") + 3);
							serverUrl = adminPath.Substring(0, adminPath.IndexOf("://") + 3) + host.Substring(0, host.IndexOf("/")) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") == -1)
						{
							serverUrl = adminPath + "../" + serverUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = serverUrl;
						// Key and vector are stored for the AES calls in Control2.
						HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is stored whenever it is missing, even when the server URL,
					// key and vector were already cached.
					HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						// Same resolution as for the admin server, applied to the userserver
						// element.
						string serverUrl = config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = adminPath + "../";
						}
						else if (serverUrl[0] == '/')
						{
							string host = adminPath.Substring(adminPath.IndexOf("://") + 3);
							serverUrl = adminPath.Substring(0, adminPath.IndexOf("://") + 3) + host.Substring(0, host.IndexOf("/")) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") == -1)
						{
							serverUrl = adminPath + "../" + serverUrl;
						}
						HttpContext.Current.Application["userserverurl"] = serverUrl;
						HttpContext.Current.Application["userserverkey"] = config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					// The advertisement server only needs a URL; Control4 uses it for the
					// advertisement dialog link.
					string serverUrl = config.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (serverUrl == "")
					{
						serverUrl = adminPath + "../";
					}
					else if (serverUrl[0] == '/')
					{
						string host = adminPath.Substring(adminPath.IndexOf("://") + 3);
						serverUrl = adminPath.Substring(0, adminPath.IndexOf("://") + 3) + host.Substring(0, host.IndexOf("/")) + serverUrl;
					}
					else if (serverUrl.IndexOf("://") == -1)
					{
						serverUrl = adminPath + "../" + serverUrl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = serverUrl;
				}
				if (CurrentContext.GetApplication("htiebaurl") == null)
				{
				    // The site root defaults to the parent of the admin folder unless it is
				    // already set.
				    HttpContext.Current.Application["htiebaurl"] = adminPath + "../";
				}
				HttpContext.Current.Application["htiebaadminurl"] = adminPath;
				#endregion
			}
		}
		#endregion
		
		#region checkboardmanager - 非HTML内容 - Control2
		/// <summary>
		/// Runs only when the session has no account id. With a cookie, it decrypts the cookie
		/// data, re-encrypts it with the current time appended, and asks the admin server's
		/// login.ashx to re-login. A non-empty reply restores the session; an empty reply or any
		/// exception clears the cookie and redirects to login. Without a cookie it redirects
		/// straight to login.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string data = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						string queryString = Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string ret = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + queryString, 10000, Encoding.UTF8);
						if (ret != "")
						{
							// The account id is the first comma field of the server's reply; the
							// account name is the first non-empty comma field of the decrypted
							// cookie data.
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(ret.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"] = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// A cookie with the same name and path and no value replaces the
							// stored login data before the redirect.
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							cookie.Path = HttpContext.Current.Request.ApplicationPath;
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
						    // The back URL is _Url without its trailing '?' or '&', prefixed with
						    // the cached admin URL, so login returns to this page with the same
						    // parameters.
						    string __backUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
						    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + __backUrl));
						}
					}
					catch
					{
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Path = HttpContext.Current.Request.ApplicationPath;
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
					    string __backUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
					    HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + __backUrl));
					}
				}
				else
				{
					string __backUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + __backUrl));
				}
			}
		}
		#endregion

		#region checkboardmanager - 非HTML内容 - Control3
		/// <summary>
		/// Runs the action named by _action and stores its outcome in _actionResult and _message;
		/// an unknown action or no action leaves both untouched. int.Parse throws when a needed id
		/// is missing or not numeric.
		/// </summary>
		private void Control3(StringBuilder result)
		{
		    result.Append("\r\n");

			if (QueryString_action != null)
			{
				switch (QueryString_action)
				{
					case "addboardmanager":
					    // Adding needs boardid, _userid and _username, all taken from the query
					    // string.
					    _actionResult = BLL.Action.AddBoardManager(ref _message, 
							int.Parse(QueryStringboardid),
							int.Parse(QueryString_userid),
							QueryString_username
						);
						break;
					case "deleteboardmanager":
					    _actionResult = BLL.Action.DeleteBoardManager(ref _message, 
							int.Parse(QueryString_id)
						);
						break;
					case "passboardmanager":
						// A row link sends one application as _id; the toolbar form posts the
						// checked boxes as id, which reach this code as Formid.
						if (QueryString_id != null)
						{
						    _actionResult = BLL.Action.PassBoardManager(ref _message, 
								int.Parse(QueryString_id)
							);
						}
						else
						{
						    _actionResult = BLL.Action.PassBoardManager(ref _message, 
								Convert.ToInt(Formid)
							);
						}
						break;
					case "unpassboardmanager":
						if (QueryString_id != null)
						{
						    _actionResult = BLL.Action.UnPassBoardManager(ref _message, 
								int.Parse(QueryString_id)
							);
						}
						else
						{
						    _actionResult = BLL.Action.UnPassBoardManager(ref _message, 
								Convert.ToInt(Formid)
							);
						}
						break;
				}
			}
		}
		#endregion
		#region checkboardmanager - 非HTML内容 - Control4
		/// <summary>
		/// Writes the account bar: the session account name, then links to the site home,
		/// advertisement, user and account dialogs, password change and exit. The administrators
		/// link appears only for account id 10001, the same check as the settings tab.
		/// </summary>
		private void Control4(StringBuilder result)
		{
		    result.Append("<div id=\"accountbar\">\r\n<b>");

		    result.Append(CurrentContext.GetSessionString("adminserveraccountname"));

		    result.Append("</b>|<a href=\"../index.ashx\" target=\"_blank\">贴吧首页</a>|<a href=\"#\" onclick=\"ShowUrlDialog('广告','");

		    result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));

		    result.Append("admin/listadvertisement.ashx');\">广告</a>");
		    if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
		    {
		        result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('管理员','");

		        result.Append(CurrentContext.GetApplicationString("adminserverurl"));

		        result.Append("admin/listaccount.ashx');\">管理员</a>");
		    }
		    result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('用户','");

		    result.Append(CurrentContext.GetApplicationString("userserverurl"));

		    result.Append("admin/listaccount.ashx');\">用户</a>|<a href=\"");

		    result.Append(CurrentContext.GetApplicationString("adminserverurl"));

		    result.Append("updateaccountpassword.ashx?backurl=");

		    // The password page gets this page's full URL, encoded, as its back URL, so it can
		    // return here afterwards.
		    result.Append(UrlEncode1());

		    result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");

		    result.Append(CurrentContext.GetApplicationString("adminserverurl"));

		    result.Append("login.ashx?_action=exit&backurl=");

		    result.Append(UrlEncode2());

		    result.Append("\" target=\"_top\">退出</a>\r\n");
		    result.Append("&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011");
		    result.Append("</label><a href=\"http://www.vendor.example\" target=\"_blank\">");
		    result.Append("示例软件");
		    result.Append("</a>\r\n</div>");
		}

		/// <summary>
		/// Joins the cached admin URL with _Url trimmed of a trailing '?' or '&amp;' and
		/// URL-encodes the result.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder url = new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			url.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			return HttpUtility.UrlEncode(url.ToString());
		}

		/// <summary>
		/// Builds the same encoded back URL as UrlEncode1, here for the exit link.
		/// </summary>
		private string UrlEncode2()
		{
			StringBuilder url = new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			url.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			return HttpUtility.UrlEncode(url.ToString());
		}
		#endregion

		#region checkboardmanager - HTML内容 - SelectPaging1
		/// <summary>
		/// Writes the list when the page query returns a result, and otherwise a tip saying there
		/// are no pending applications.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{
			if (BeginSelectPaging1())
			{
			    result.Append("\r\n<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"10\"></th>\r\n<th width=\"100\"><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/><a>查看</a></th>\r\n<th>");
			    // Each sortable header has three states. Sorted ascending: shows ▲ and links to
			    // descending. Sorted descending: shows ▼ and links to the bare column name, which
			    // parses as ascending. Not sorted: links to ascending.
			    if (_selectPaging1OrderColumnName == "boardid" && _selectPaging1OrderIsAsc)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "BoardID desc"));
			        result.Append("\">贴吧名称▲</a>");
			    }
			    if (_selectPaging1OrderColumnName == "boardid" && !_selectPaging1OrderIsAsc)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "BoardID"));
			        result.Append("\">贴吧名称▼</a>");
			    }
			    if (_selectPaging1OrderColumnName != "boardid")
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "BoardID asc"));
			        result.Append("\">贴吧名称</a>");
			    }
			    result.Append("</th>\r\n<th width=\"160\">");
			    if (_selectPaging1OrderColumnName == "userid" && _selectPaging1OrderIsAsc)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "UserID desc"));
			        result.Append("\">申请者▲</a>");
			    }
			    if (_selectPaging1OrderColumnName == "userid" && !_selectPaging1OrderIsAsc)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "UserID"));
			        result.Append("\">申请者▼</a>");
			    }
			    if (_selectPaging1OrderColumnName != "userid")
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "UserID asc"));
			        result.Append("\">申请者</a>");
			    }
			    result.Append("</th>\r\n<th width=\"70\">");
			    if (_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "ID desc"));
			        result.Append("\">申请时间▲</a>");
			    }
			    if (_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "ID"));
			        result.Append("\">申请时间▼</a>");
			    }
			    if (_selectPaging1OrderColumnName != "id")
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1order", "ID asc"));
			        result.Append("\">申请时间</a>");
			    }
			    result.Append("</th>\r\n<th width=\"100\">审核</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
    
    			// Each pass writes up to two rows, a plain row and then a "thread_alt" row, so
    			// rows alternate in style. With 5 rows the passes cover indexes 0–1, 2–3 and 4.
    			_selectPaging1Rows1RowIndex = 0;
			    while (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
			    {
			        result.Append("\r\n");
    
			        SelectPaging1Rows1Row1(result);
				_selectPaging1Rows1RowIndex++;
			        result.Append("\r\n");
			        if (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
			        {
			            SelectPaging1Rows1Row2(result);
				_selectPaging1Rows1RowIndex++;
			        }
			        result.Append("\r\n");
			    }
			    result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n");
			    SelectPaging1PagingNo1(result);
			    // The toolbar buttons point the list form at __actionUrl with the chosen action,
			    // so the checked id boxes are posted to Control3.
			    result.Append("\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
			    result.Append(__actionUrl);
			    result.Append("=passboardmanager';FormActionConfirm('审核(通过)');\">选中申请审核通过</button>\r\n<button type=\"button\" onclick=\"document.list.action='");
			    result.Append(__actionUrl);
			    result.Append("=unpassboardmanager';FormActionConfirm('审核(不通过)');\">选中申请审核不通过</button>\r\n</div>\r\n</div>\r\n");
			    
			    result.Append("\r\n");
			    // The page is released here, once its rows and pager are written.
			    _selectPaging1.Dispose();
			    _selectPaging1 = null;
			}
			else
			{
				result.Append("<p class=\"tip\">暂时没有待审核的吧主申请</p>");
			}
		}

		/// <summary>
		/// Queries one page of BoardManager rows with IsPassed false. It counts the matching rows
		/// first, because that count feeds both the paging SQL and the page-count sum for a
		/// negative page number. Returns whether the paging call gave a result.
		/// </summary>
		private bool BeginSelectPaging1()
		{
			Connection connection = _connectionhailitieba;
			string selectTable = "BoardManager";
			string selectColumn = "BoardID,UserID,ID,username,createdate";
			string selectWhere = ("IsPassed=" + FieldValue.Bool(connection.Type, false));
			_selectPaging1Order = "ID asc";
			if (QueryStringselectpaging1order != null)
			{
				_selectPaging1Order = QueryStringselectpaging1order;
				// The order value is URL-decoded and must match one of BoardID, UserID or ID,
				// optionally followed by one space and asc or desc, ignoring case; anything else
				// becomes "ID asc".
				_selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
				if (_selectPaging1Order == null || !Regex.IsMatch(_selectPaging1Order, "^(BoardID|UserID|ID)( (asc|desc))?$", RegexOptions.IgnoreCase))
				{
					_selectPaging1Order = "ID asc";
				}
			}
			if (!string.IsNullOrEmpty(_selectPaging1Order))
			{
				// The column name is the first word of the first comma part; the order counts as
				// ascending when there is no second word or the second word is "asc".
				string[] orders = _selectPaging1Order.Split(new char[] { ',' }, StringSplitOptions.None)[0].Split(new char[] { ' ' }, StringSplitOptions.None);
				_selectPaging1OrderColumnName = orders[0].ToLower();
				_selectPaging1OrderIsAsc = (orders.Length == 1 || orders[1] == "asc");
			}
			_selectPaging1Order = SqlString.FormatOrder(connection.Type, _selectPaging1Order);
			bool selectPaging1Distinct = false;
			int selectPaging1PageSize = 10;
			int selectPaging1PageNo = 1;
			if (QueryStringselectpaging1pageno != null)
			{
				// int.Parse throws when the page number in the query is not numeric.
				selectPaging1PageNo = int.Parse(QueryStringselectpaging1pageno);
			}
			string selectCountSqlText = SqlString.SelectValue(connection.Type, selectTable, "count(ID)", selectWhere, "", "");
			int selectRowsCount = connection.SelectInt(selectCountSqlText);
			// A negative page number asks for a random page. For example, 23 rows at 10 per page
			// give 2 full pages plus 1, so 3 pages, and Random.Next(1, 4) picks 1, 2 or 3; with 1
			// page or none it uses page 1.
			if (selectPaging1PageNo < 0)
			{
				int pageCount = selectRowsCount / selectPaging1PageSize;
				if (selectRowsCount % selectPaging1PageSize > 0)
				{
					pageCount = pageCount + 1;
				}
				if (pageCount > 1)
				{
					selectPaging1PageNo = Random.Next(1, pageCount + 1);
				}
				else
				{
					selectPaging1PageNo = 1;
				}
			}
			string selectDataField;
			selectDataField = "ID";
			string selectSqlText = SqlString.SelectPaging(
				connection.Type,
				selectTable,
				selectColumn,
				selectWhere,
				_selectPaging1Order,
				selectPaging1Distinct,
				selectPaging1PageSize,
				selectPaging1PageNo,
				selectRowsCount,
				selectDataField
			);
			_selectPaging1 = connection.SelectPaging(
				selectSqlText,
				selectRowsCount,
				selectPaging1PageNo,
				selectPaging1PageSize
			);
			return _selectPaging1 != null;
		}

		/// <summary>
		/// Writes one plain table row: a marker when the row's ID equals the id query value, a
		/// checkbox and detail link, the board name, the applicant, the creation time and
		/// pass/reject links.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			
			result.Append("\r\n<tr>\r\n<td>");
			if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
			{
			    result.Append("<font color=\"green\">▶</font>");
			}
			result.Append("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\"/><a href=\"");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\">申请感言</a></td>\r\n<td>");
			DataRow1(result);
			result.Append("</td>\r\n");
			result.Append("<td><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
			result.Append("\"\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserName"].ToString()));
			result.Append("</a></td>\r\n");
			result.Append("<td>\r\n");
			_choose1IsBreak = false;
			result.Append("\r\n");
			// Creation time is shown as hour:minute when it falls today, as month-day when it
			// falls this year, and as year-month-day otherwise; e.g. month 3, day 5 of this year
			// prints "3-5".
			if (! _choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
			{
			    _choose1IsBreak = true;
			    _dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
			    if (_dateFormat1 != null)
			    {
			        result.Append(_dateFormat1.GetHour(2));
			        result.Append(":");
			        result.Append(_dateFormat1.GetMinute(2));
			    }
			}
			result.Append("\r\n");
			if (! _choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
			{
			    _choose1IsBreak = true;
			    _dateFormat2 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
			    if (_dateFormat2 != null)
			    {
			        result.Append(_dateFormat2.Value.Month.ToString());
			        result.Append("-");
			        result.Append(_dateFormat2.Value.Day.ToString());
			    }
			}
			result.Append("\r\n");
			if (! _choose1IsBreak)
			{
			    _dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
			    if (_dateFormat3 != null)
			    {
			        result.Append(_dateFormat3.Value.Year.ToString());
			        result.Append("-");
			        result.Append(_dateFormat3.Value.Month.ToString());
			        result.Append("-");
			        result.Append(_dateFormat3.Value.Day.ToString());
			    }
			}
			result.Append("\r\n");
			// Each link asks UrlActionConfirm to confirm, then goes to __actionUrl with the action
			// and this row's ID as _id.
			result.Append("\r\n</td>\r\n<td>\r\n<a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
			result.Append(__actionUrl);
			result.Append("=passboardmanager&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
			result.Append(__actionUrl);
			result.Append("=unpassboardmanager&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">不通过</a>\r\n</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Looks up the row's board with Utility.GetBoard; when no row comes back, the cell is left
		/// empty.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
			if (_dataRow1 != null)
			{
				result.Append("<a href=\"../listtopic.ashx?boardid=");
				result.Append(_dataRow1["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HtmlEncode1());
			    result.Append("</a>");
				// HtmlEncode1 reads _dataRow1, so the table is disposed only after the name has
				// been written.
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}
        
		/// <summary>
		/// Returns the board name of _dataRow1, HTML-encoded.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder url = new StringBuilder();
			url.Append(_dataRow1["BoardName"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		
		/// <summary>
		/// Same output as SelectPaging1Rows1Row1, but the row has the "thread_alt" class and uses
		/// the *2 fields for its board row and date choice.
		/// </summary>
		private void SelectPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n<tr class=\"thread_alt\">\r\n<td>");
			if (QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
			{
			    result.Append("<font color=\"green\">▶</font>");
			}
			result.Append("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\"/><a href=\"");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\">申请感言</a></td>\r\n<td>");
			DataRow2(result);
			result.Append("</td>\r\n");
			result.Append("<td><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
			result.Append("\"\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserName"].ToString()));
			result.Append("</a></td>\r\n");
			result.Append("<td>\r\n");
			_choose2IsBreak = false;
			result.Append("\r\n");
			if (! _choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
			{
			    _choose2IsBreak = true;
			    _dateFormat4 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
			    if (_dateFormat4 != null)
			    {
			        result.Append(_dateFormat4.GetHour(2));
			        result.Append(":");
			        result.Append(_dateFormat4.GetMinute(2));
			    }
			}
			result.Append("\r\n");
			if (! _choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
			{
			    _choose2IsBreak = true;
			    _dateFormat5 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
			    if (_dateFormat5 != null)
			    {
			        result.Append(_dateFormat5.Value.Month.ToString());
			        result.Append("-");
			        result.Append(_dateFormat5.Value.Day.ToString());
			    }
			}
			result.Append("\r\n");
			if (! _choose2IsBreak)
			{
			    _dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
			    if (_dateFormat6 != null)
			    {
			        result.Append(_dateFormat6.Value.Year.ToString());
			        result.Append("-");
			        result.Append(_dateFormat6.Value.Month.ToString());
			        result.Append("-");
			        result.Append(_dateFormat6.Value.Day.ToString());
			    }
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>\r\n<a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
			result.Append(__actionUrl);
			result.Append("=passboardmanager&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
			result.Append(__actionUrl);
			result.Append("=unpassboardmanager&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">不通过</a>\r\n</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Same board lookup as DataRow1, kept in _dataRow2 for the alternate row.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2 = Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
			if (_dataRow2 != null)
			{
				result.Append("<a href=\"../listtopic.ashx?boardid=");
				result.Append(_dataRow2["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HtmlEncode2());
			    result.Append("</a>");
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
		}
        
		/// <summary>
		/// Returns the board name of _dataRow2, HTML-encoded.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder url = new StringBuilder();
			url.Append(_dataRow2["BoardName"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		
		/// <summary>
		/// Works out a window of at most 10 page numbers around the current page, then writes the
		/// pager.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result)
		{
			
			if (_selectPaging1.PageCount > 10)
			{
			    // For example, 20 pages with page 8 give links 4–13, page 17 gives 11–20 because
			    // 22 is not below 20, and page 3 gives 1–10.
			    if(_selectPaging1.PageNo > 5)
			    {
			        if(_selectPaging1.PageNo + 5 < _selectPaging1.PageCount)
			        {
			            _selectPaging1PagingNo1BeginNo = _selectPaging1.PageNo - 4;
			            _selectPaging1PagingNo1EndNo = _selectPaging1PagingNo1BeginNo + 9;
			        }
			        else
			        {
			            _selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
			            _selectPaging1PagingNo1BeginNo = _selectPaging1PagingNo1EndNo - 9;
			        }
			    }
			    else
			    {
			        _selectPaging1PagingNo1BeginNo = 1;
			        _selectPaging1PagingNo1EndNo = 10;
			    }
			}
			else
			{
			    _selectPaging1PagingNo1BeginNo = 1;
			    _selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
			}

			// The pager is written only when there is more than one page, and the first/previous
			// and next/last links only when there are more than 10 pages and the current page is
			// not already at that end.
			if (_selectPaging1.PageCount > 1)
			{
			    result.Append("\r\n<div class=\"pager\">\r\n");
			    if (_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1pageno", "1"));
			        result.Append("\">首页</a><a href=\"");
			        result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PrevPageNo.ToString()));
			        result.Append("\">上一页</a>");
			    }
			    result.Append("\r\n");
			    _selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
			    while (_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PL1No.ToString()));
			        result.Append("\">");
			        result.Append(_selectPaging1PagingNo1PL1No.ToString());
			        result.Append("</a>");
    
			        _selectPaging1PagingNo1PL1No++;
			    }
			    result.Append("<span class=\"current\">");
			    result.Append(_selectPaging1.PageNo.ToString());
			    result.Append("</span>");
			    _selectPaging1PagingNo1PR1No = _selectPaging1.PageNo + 1;
			    while (_selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1pageno", _selectPaging1PagingNo1PR1No.ToString()));
			        result.Append("\">");
			        result.Append(_selectPaging1PagingNo1PR1No.ToString());
			        result.Append("</a>");
    
			        _selectPaging1PagingNo1PR1No++;
			    }
			    result.Append("\r\n");
			    if (_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10)
			    {
			        result.Append("<a href=\"");
			        result.Append(GetUrl("selectpaging1pageno", _selectPaging1.NextPageNo.ToString()));
			        result.Append("\">下一页</a><a href=\"");
			        result.Append(GetUrl("selectpaging1pageno", _selectPaging1.PageCount.ToString()));
			        result.Append("\">尾页</a>");
			    }
			    result.Append("\r\n</div>\r\n");
			}
		}
		#endregion
		
		#region checkboardmanager - HTML内容 - SelectRow1
		/// <summary>
		/// Shows the stored application text below the list; nothing is written when no matching
		/// row comes back.
		/// </summary>
		private void SelectRow1(StringBuilder result)
		{
			if (BeginSelectRow1())
			{
				result.Append("\r\n<div style=\"clear:both\"><hr/></div>\r\n<div class=\"replycontent\">\r\n<cc>");
				result.Append(HtmlEncode3());
				result.Append("</cc>\r\n</div>\r\n");
				_selectRow1.Table.Dispose();
				_selectRow1 = null;
			}
		}

		private bool BeginSelectRow1()
		{
			Connection connection = _connectionhailitieba;
			string selectTable = "BoardManager";
			string selectColumn = "content";
			// The row must have the requested ID and still be unpassed, so an id for a passed or
			// missing application shows no text.
			string selectWhere = ("ID=" + FieldValue.Int(connection.Type, int.Parse(QueryStringid)) + " and IsPassed=" + FieldValue.Bool(connection.Type, false));
			string selectOrder = "";
			string selectDataField = "ID";
			string selectSqlText = SqlString.SelectRow(
				connection.Type,
				selectTable,
				selectColumn,
				selectWhere,
				selectOrder,
				selectDataField
			);
			_selectRow1 = connection.SelectRow(selectSqlText);
			return _selectRow1 != null;
		}

		/// <summary>
		/// Returns the Content column of _selectRow1, HTML-encoded, so the text shows as plain text
		/// rather than markup.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder url = new StringBuilder();
			url.Append(_selectRow1["Content"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		#endregion
		#endregion
	}
}
