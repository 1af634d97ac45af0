/*
 * Renders the admin page that lists boards still awaiting approval and lets an administrator pass
 * or reject them, one at a time or by checked rows. GenerateActivePage drives Load, which runs
 * four steps in a fixed order before any listing HTML is written: Control1 caches server URLs and
 * keys from application.config in Application state, Control2 restores or demands the admin login
 * session, Control3 applies any pass or unpass action, and Control4 writes the account bar.
 * SelectPaging1 then queries one page of unpassed boards and writes the table, pager and toolbar.
 * The outcome message is placed in the page body when the action succeeded and in a dialog script
 * when it failed.
 */
using System;
using System.Data;
using System.Text;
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
	/// 页面：checkboard(审核用户申请创建的贴吧)
	/// </summary>
	public class checkboard : IDisposable
	{
		#region 公开变量
		/// <summary>
		/// 查询字符串：_action
		/// </summary>
		public string QueryString_action;

		/// <summary>
		/// 查询字符串：_id
		/// </summary>
		public string QueryString_id;

		/// <summary>
		/// 查询字符串：selectpaging1pageno
		/// </summary>
		public string QueryStringselectpaging1pageno;

		/// <summary>
		/// 表单：id
		/// </summary>
		public string[] Formid;
		#endregion
		#region 私有变量
		/// <summary>
		/// Base folder for reading application.config in Control1.
		/// </summary>
		private string _physicalApplicationPath;

		/// <summary>
		/// Prefix for every link this page builds back to itself in GetBaseUrl.
		/// </summary>
		private string _directoryPath;

		/// <summary>
		/// Self URL ending in "_action", so callers append "=passboard" or "=unpassboard" to form a
		/// complete query pair.
		/// </summary>
		private string __actionUrl;

		/// <summary>
		/// Self URL without extra keys; it ends in '?' or '&amp;', so those endings are trimmed
		/// before it is used as a login back URL.
		/// </summary>
		private string _Url;

		/// <summary>
		/// Taken from the pool once, in the constructor, and used for both the count and the page
		/// query.
		/// </summary>
		private Connection _connectionhailitieba;

		/// <summary>
		/// Current page of rows; it is null until BeginSelectPaging1 succeeds and again after
		/// SelectPaging1 or Dispose releases it.
		/// </summary>
		private DataPaging _selectPaging1;

		/// <summary>
		/// Row cursor shared between the loop in SelectPaging1 and SelectPaging1Rows1Row1, which
		/// reads the row at this index.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;

		/// <summary>
		/// First and last page numbers in the pager window, both set by SelectPaging1PagingNo1
		/// before any page link is written.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;

		private int _selectPaging1PagingNo1EndNo;

		/// <summary>
		/// Loop counters for the page links before and after the current page.
		/// </summary>
		private int _selectPaging1PagingNo1PL1No;

		private int _selectPaging1PagingNo1PR1No;

		/// <summary>
		/// Result of the last pass or unpass call; false when no action ran, which keeps the
		/// message from being shown.
		/// </summary>
		private bool _actionResult;

		/// <summary>
		/// Message filled by the BLL action through its ref parameter.
		/// </summary>
		private string _message;
		#endregion

		#region
		/// <summary>
		/// 创建一个新的实例，用于生成页面：checkboard。
		/// </summary>
		public checkboard(
			string physicalApplicationPath,
			string directoryPath
			)
		{
			// Only stores the paths and takes a connection; all request work waits until
			// GenerateActivePage.
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_connectionhailitieba = ConnectionPool.GetConnection("hailitieba");
		}

		/// <summary>
		/// 释放资源。
		/// </summary>
		~checkboard()
		{
			// The finalizer path passes false, but Dispose(bool) ignores the flag and releases the
			// paging result either way.
			Dispose(false);
		}

		/// <summary>
		/// 释放所有资源。
		/// </summary>
		/// <param name="isDisposing">是否应释放托管对象资源</param>
		protected virtual void Dispose(Boolean isDisposing)
		{
			// Needed only when rendering stopped before SelectPaging1 released the page itself.
			if (_selectPaging1 != null)
			{
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
		}

		/// <summary>
		/// 释放所有资源。
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region
		/// <summary>
		/// 生成动态页面：checkboard。
		/// </summary>
		public StringBuilder Result = new StringBuilder(8192);

		/// <summary>
		/// 生成动态页面：checkboard。
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			// Result is the same builder on every call, and Load clears it first, so calling again
			// rebuilds the page rather than appending to it.
			Load();
			return Result;
		}

		private void Load()
		{
			// Both URLs are built before Control2, which uses _Url as the login back URL.
			_Url = GetBaseUrl(null);
			__actionUrl = GetBaseUrl("_action") + "_action";
			StringBuilder result = Result;
			// Clears output left over from an earlier GenerateActivePage call on this instance.
			if (result.Length > 0) result.Remove(0, result.Length);

			// The order matters: Control2 reads the server URL and keys that Control1 caches,
			// Control3 runs only once the session check has passed, and the listing is queried
			// after the action so changed boards drop out of it.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>示例贴吧 1.5</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");

			Control4(result);
			result.Append("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listalltopic.ashx\" target=\"_self\">贴吧看点</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"checkboard.ashx\" target=\"_self\">审核贴吧创建</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\" target=\"_self\">审核会员申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmanager.ashx\" target=\"_self\">审核吧主申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listboard.ashx\" target=\"_self\">权限设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			// The cast assumes Control2 has set the session account id; the settings link is added
			// only when that id equals 10001.
			if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
			{
			    result.Append("\r\n<li><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			}
			result.Append("\r\n</ul>\r\n</div>\r\n\r\n");

			SelectPaging1(result);
			result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// A successful action's message goes inline in the message div; a failed action's
			// message is written after the closing html tag as a dialog call instead.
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
		/// Carries the current page number forward in every self link except the pager's own links,
		/// which pass that key so they can set a new number. For example, with page 3 and key
		/// "_action", the result is "&lt;dir&gt;checkboard.ashx?selectpaging1pageno=3&amp;", which
		/// always ends in '?' or '&amp;' so a key can follow.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = _directoryPath + "checkboard.ashx?";
			if (key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				url += "selectpaging1pageno=" + QueryStringselectpaging1pageno + "&";
			}
			return url;
		}

		/// <summary>
		/// For example, GetUrl("selectpaging1pageno", "4") drops the current page number and gives
		/// "&lt;dir&gt;checkboard.ashx?selectpaging1pageno=4".
		/// </summary>
		private string GetUrl(string key, string value)
		{
			return GetBaseUrl(key) + key + "=" + value;
		}
		#endregion

		#region checkboard - 非HTML内容 - Control1
		/// <summary>
		/// Runs the configuration load only while "htiebaadminurl" is absent from Application
		/// state; that key is set last, so later requests skip the whole block.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("htiebaadminurl") == null)
			{
				
				#region 得到站点根目录路径
				String adminPath = HttpContext.Current.Request.Url.AbsoluteUri;
				if (adminPath.IndexOf('?') > -1)
				{
					adminPath = adminPath.Substring(0, adminPath.IndexOf('?'));
				}
				adminPath = adminPath.Substring(0, adminPath.LastIndexOf('/') + 1);
				#endregion
				#region 加载配置
				XmlDocument config = ConfigFile.Read(_physicalApplicationPath + "application.config");
				// The "nextclienturl" key guards the whole admin server group, and the inner check
				// on the URL key avoids resolving the URL and reading the key and vector again if
				// they are already present.
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = adminPath + "../";
						}
						else if (serverUrl[0] == '/')
						{
							// Takes the text after "://" so that the host is everything up to the
							// next '/'.
							string host = adminPath.Substring(adminPath.IndexOf("://") + 3);
							serverUrl = adminPath.Substring(0, adminPath.IndexOf("://") + 3) + host.Substring(0, host.IndexOf("/")) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") == -1)
						{
							serverUrl = adminPath + "../" + serverUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = serverUrl;
						HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						// The user server is resolved with the same rules as the admin server.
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
					// The advertisement server uses the same URL rules but stores no key or
					// vector.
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
				    HttpContext.Current.Application["htiebaurl"] = adminPath + "../";
				}
				// Written last, so the early check in this method treats the configuration as
				// loaded only after every other key has been stored.
				HttpContext.Current.Application["htiebaadminurl"] = adminPath;
				#endregion
			}
		}
		#endregion
		
		#region checkboard - 非HTML内容 - Control2
		/// <summary>
		/// Does nothing when the session already has an account id. Otherwise it tries a silent
		/// re-login from the "adminserveraccount" cookie, and when there is no cookie, the server
		/// returns an empty reply, or any step throws, it sends the browser to the admin server's
		/// login page with this page as the back URL.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// The cookie holds AES text under the admin server key and vector; the
						// decrypted text is comma separated, and its first non-empty field becomes
						// the session account name.
						string data = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted data is re-encrypted with the current time appended before
						// it is sent to the admin server's relogin action.
						string queryString = Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						// Waits for the reply with a timeout of 10000, using UTF-8; the first
						// comma-separated field of a non-empty reply is parsed as the account id.
						string ret = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + queryString, 10000, Encoding.UTF8);
						if (ret != "")
						{
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(ret.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"] = data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// Adds a new cookie with the same name and no values, which takes the
							// place of the stored account data on the client before the redirect.
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							cookie.Path = HttpContext.Current.Request.ApplicationPath;
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
						    // Trims a trailing '?' and then a trailing '&', so
						    // "checkboard.ashx?selectpaging1pageno=2&" becomes
						    // "checkboard.ashx?selectpaging1pageno=2".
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

		#region checkboard - 非HTML内容 - Control3
		/// <summary>
		/// A single id in the query string comes from a row link; without one, the ids come from
		/// the checked "id" boxes of the posted list form. int.Parse throws on a non-numeric id,
		/// and any action name other than the two cases is ignored.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			if (QueryString_action != null)
			{
				switch (QueryString_action)
				{
					case "passboard":
						if (QueryString_id != null)
						{
							_actionResult = BLL.Action.PassBoard(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = BLL.Action.PassBoard(ref _message, Convert.ToInt(Formid));
						}
						break;
					case "unpassboard":
						if (QueryString_id != null)
						{
							_actionResult = BLL.Action.UnPassBoard(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = BLL.Action.UnPassBoard(ref _message, Convert.ToInt(Formid));
						}
						break;
				}
			}
		}
		#endregion
		#region checkboard - 非HTML内容 - Control4
		/// <summary>
		/// Builds the account bar with the session account name and links into the admin, user and
		/// advertisement servers; the administrator link is added only for account id 10001.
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

		    // The back URL lets the password page and the exit action return the browser to this
		    // page, including its current page number.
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
		/// UrlEncode1 and UrlEncode2 build the same value: the admin folder URL joined to the
		/// trimmed self URL, then URL-encoded.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder url = new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			url.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			return HttpUtility.UrlEncode(url.ToString());
		}

		private string UrlEncode2()
		{
			StringBuilder url = new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			url.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			return HttpUtility.UrlEncode(url.ToString());
		}
		#endregion

		#region checkboard - HTML内容 - SelectPaging1
		/// <summary>
		/// Writes the table, pager and toolbar only when BeginSelectPaging1 has a page to show, and
		/// releases the page right after use; otherwise it writes a notice that no boards are
		/// waiting.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{
			if (BeginSelectPaging1())
			{
				result.Append("\r\n<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"30\"><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/></th>\r\n<th>贴吧名称</th>\r\n<th width=\"160\">申请者</th>\r\n<th width=\"140\">申请时间</th>\r\n<th width=\"100\">审核</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				_selectPaging1Rows1RowIndex = 0;
				while (_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
				{
					SelectPaging1Rows1Row1(result);
					_selectPaging1Rows1RowIndex++;
				}
				result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n");
				SelectPaging1PagingNo1(result);
				// The toolbar buttons set the form action to the self URL with the chosen action,
				// so the checked ids are posted to Control3 as Formid.
				result.Append("\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=passboard';FormActionConfirm('审核(通过)');\">选中贴吧审核通过</button>\r\n<button type=\"button\" onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=unpassboard';FormActionConfirm('审核(不通过)');\">选中贴吧审核不通过</button>\r\n</div>\r\n</div>\r\n");
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
			else
			{
				result.Append("<p class=\"tip\">暂时没有待审核的贴吧</p>");
			}
		}

		/// <summary>
		/// 未审核的贴吧,按申请先后,每页10个
		/// </summary>
		private bool BeginSelectPaging1()
		{
			Connection connection = _connectionhailitieba;
			// Selects boards whose IsPassed is false, formatted for the connection's database
			// type.
			string selectWhere = "IsPassed=" + FieldValue.Bool(connection.Type, false);
			int pageSize = 10;
			// Page 1 is the default; int.Parse throws if the query value is not a number.
			int pageNo = QueryStringselectpaging1pageno == null ? 1 : int.Parse(QueryStringselectpaging1pageno);
			// The count comes first because a zero count returns false before the paging query,
			// and the count is also needed to build it.
			int rowsCount = connection.SelectInt(SqlString.SelectValue(connection.Type, "Board", "count(ID)", selectWhere, "", ""));
			if (rowsCount == 0)
			{
				return false;
			}
			// Sorted by ID ascending, so the earliest applications come first, 10 rows per page.
			string selectSqlText = SqlString.SelectPaging(connection.Type, "Board", "ID,BoardName,Author,UserID,CreateDate", selectWhere, SqlString.FormatOrder(connection.Type, "ID asc"), false, pageSize, pageNo, rowsCount, "ID");
			_selectPaging1 = connection.SelectPaging(selectSqlText, rowsCount, pageNo, pageSize);
			return _selectPaging1 != null;
		}

		/// <summary>
		/// The board name and applicant name are HTML-encoded; ID, UserID and the date are written
		/// as converted.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			DataRow row = _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex];
			result.Append("\r\n<tr>\r\n<td><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(row["ID"].ToString());
			result.Append("\"/></td>\r\n<td class=\"title\">");
			result.Append(HttpUtility.HtmlEncode(row["BoardName"].ToString()));
			result.Append("</td>\r\n<td><a href=\"../user.ashx?id=");
			result.Append(row["UserID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(row["Author"].ToString()));
			result.Append("</a></td>\r\n<td>");
			result.Append(Convert.ToDateTime(row["CreateDate"]).ToString());
			// Each row's pass and reject links call the same actions as the toolbar but carry the
			// id in "_id" instead of the form.
			result.Append("</td>\r\n<td>\r\n<a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
			result.Append(__actionUrl);
			result.Append("=passboard&_id=");
			result.Append(row["ID"].ToString());
			result.Append("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
			result.Append(__actionUrl);
			result.Append("=unpassboard&_id=");
			result.Append(row["ID"].ToString());
			result.Append("')\">不通过</a>\r\n</td>\r\n</tr>\r\n");
		}

		/// <summary>
		/// Chooses a window of at most ten page numbers around the current page. With 20 pages,
		/// page 8 gives 4–13, page 17 gives 11–20 because 17+5 is not below 20, and page 3 gives
		/// 1–10. With 7 pages the window is 1–7.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result)
		{
			
			if (_selectPaging1.PageCount > 10)
			{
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

			// A single page gets no pager at all.
			if (_selectPaging1.PageCount > 1)
			{
			    result.Append("\r\n<div class=\"pager\">\r\n");
			    // The first and previous links appear only when there are more than ten pages and
			    // the current page is not page 1.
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
			    // Writes links for the window pages before the current page, then the current page
			    // as plain text, then links up to the window end.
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
			    // The next and last links appear only when there are more than ten pages and the
			    // current page is not the last.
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
	}
}
