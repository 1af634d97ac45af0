/*
 * Renders the admin "basic settings" page of the forum site into one reusable StringBuilder, and
 * saves posted settings when asked to. A single Load pass runs the steps in a fixed order. It
 * first caches server URLs from application.config in Application state. It then restores or
 * enforces the admin login through a cookie and a call to the admin server, and redirects accounts
 * whose id is not 10001 to index.ashx. Next it applies an update if QueryString_action asks for
 * one, and only then reads the single Setting row to build the HTML form. The update's outcome
 * (_actionResult, _message) decides where the message appears: inline on success, or as a script
 * dialog on failure.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.Web.admin
{
	/// <summary>
	/// The caller fills QueryString_action and the Form* arrays before calling a Generate method,
	/// and disposes the instance afterwards so a half-used Setting row's table is released.
	/// </summary>
	public class setting: IDisposable
	{
		/// <summary>
		/// Only the exact value "updatesetting" makes Control3 save; null or any other value just
		/// renders the page.
		/// </summary>
		public string QueryString_action;

		///<summary>关于。</summary>
		public string[] Formabout;

		///<summary>每个贴吧文件空间几M:（第 0 项）。</summary>
		public string[] Formboarduploadsize;

		///<summary>关闭的原因。</summary>
		public string[] Formclosereason;

		///<summary>版权信息。</summary>
		public string[] Formcopyright;

		///<summary>首页描述。</summary>
		public string[] Formdescription;

		///<summary>允许申请吧主（第 0 项）。</summary>
		public string[] Formenableapplyboardmanager;

		///<summary>允许申请贴吧（第 0 项）。</summary>
		public string[] Formenablecreateboard;

		///<summary>备案号。</summary>
		public string[] Formicp;

		///<summary>关闭（第 0 项）。</summary>
		public string[] Formisopened;

		///<summary>首页关键字。</summary>
		public string[] Formkeywords;

		///<summary>上传的图片最大几K:（第 0 项）。</summary>
		public string[] Formmaxuploadimagefilesize;

		///<summary>上传的音频视频最大几K:（第 0 项）。</summary>
		public string[] Formmaxuploadmediafilesize;

		///<summary>上传的其它文件最大几K:（第 0 项）。</summary>
		public string[] Formmaxuploadotherfilesize;

		///<summary>站点名称。</summary>
		public string[] Formsitename;

		///<summary>首页标题。</summary>
		public string[] Formtitle;

		///<summary>统计代码。</summary>
		public string[] Formtrackingcodes;

		/// <summary>
		/// Prefix for locating application.config in Control1; it is also passed to UpdateSetting.
		/// </summary>
		private string _physicalApplicationPath;
		private bool _isStaticMode;
		/// <summary>
		/// The form's action attribute is this plus "=updatesetting", giving
		/// "setting.ashx?_action=updatesetting", which is what sets QueryString_action on the post
		/// back.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Trailing '?' and '&amp;' are trimmed before use, so "setting.ashx?" becomes the back URL
		/// "setting.ashx" for login, password and exit links.
		/// </summary>
		private string _Url;

		/// <summary>
		/// Pooled connection obtained in the constructor and used by BeginSelectRow1 to read the
		/// Setting table.
		/// </summary>
		private Connection _connectionhailitieba;
		/// <summary>
		/// Non-null only between BeginSelectRow1 and the end of SelectRow1; if rendering stops in
		/// between, Dispose releases its table.
		/// </summary>
		private DataRow _selectRow1;

		/// <summary>
		/// Set by Control3. true with a message shows it inside the #message div; false with a
		/// message shows it through ShowMessageDialog at the end of the page.
		/// </summary>
		private bool _actionResult;
		private string _message;

		/// <summary>
		/// The same instance is returned by both Generate methods and cleared at the start of each
		/// Load, so a second call overwrites the first call's HTML instead of appending to it.
		/// </summary>
		public StringBuilder Result = new StringBuilder(6725);


		public setting(string physicalApplicationPath)
		{
			_physicalApplicationPath = physicalApplicationPath;

			_connectionhailitieba = ConnectionPool.GetConnection("hailitieba");
		}

		/// <summary>
		/// The finalizer and Dispose() do the same work, because Dispose(bool) ignores its flag.
		/// </summary>
		~setting()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the table behind a row that SelectRow1 did not reach the end of; nulling the
		/// field makes a second call do nothing.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_selectRow1 != null)
			{
				_selectRow1.Table.Dispose();
				_selectRow1 = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns the shared Result builder itself, not a copy; the text stays valid only until
		/// the next Generate call on this instance.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;

			Load();

			return Result;
		}

		/// <summary>
		/// The file name is fixed: with extension ".html" the caller gets "setting.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;

			Load();

			fileName = "setting" + extension;

			return Result;
		}

		/// <summary>
		/// The order matters. Control1 must cache the server URLs, keys and vectors that Control2
		/// and Control4 read. Control2 must establish the session before the account id is cast at
		/// the check. Control3 must save before SelectRow1 reads, so the form shows the values just
		/// written.
		/// </summary>
		private void Load()
		{
			_Url = "setting.ashx?";
			__actionUrl = "setting.ashx?_action";

			StringBuilder Result = this.Result;

			// Clears output left by an earlier Generate call on the same instance.
			if (Result.Length > 0)
			{
				Result.Remove(0, Result.Length);
			}

			Control1(Result);
			Result.Append("\r\n");
			Control2(Result);
			Result.Append("\r\n");
			// By this point Control2 has either put an account id in the session or redirected to
			// login; every other id is sent away before any settings are saved.
			if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001)
			{
				HttpContext.Current.Response.Redirect("index.ashx");
			}
			Result.Append("\r\n");
			Control3(Result);
			Result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>示例贴吧 1.5</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"../js/upload.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
			Control4(Result);
			Result.Append("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listalltopic.ashx\" target=\"_self\">贴吧看点</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboard.ashx\" target=\"_self\">审核贴吧创建</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\" target=\"_self\">审核会员申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmanager.ashx\" target=\"_self\">审核吧主申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listboard.ashx\" target=\"_self\">权限设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			// Same id test as above, so the highlighted "基本设置" tab appears only for the account
			// allowed to reach this page.
			if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
			{
				Result.Append("\r\n<li class=\"focus\"><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			}
			Result.Append("\r\n</ul>\r\n</div>\r\n\r\n<div style=\"clear:both\"><br/></div>\r\n\r\n");
			// Emits nothing when the Setting table has no row, leaving only the navigation and
			// page shell.
			SelectRow1(Result);
			Result.Append("\r\n</body>\r\n</html>\r\n");
			// Failure messages go to a client dialog instead of the inline #message div;
			// ShowMessageDialog comes from the scripts linked in the head.
			if (!_actionResult && !string.IsNullOrEmpty(_message))
			{
				Result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				Result.Append(_message);
				Result.Append("\");</script>\r\n");
			}

		}

		private void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("htiebaadminurl") == null)
			{
				string clientUrl = HttpContext.Current.Request.Url.AbsoluteUri;
				// Drops the query string first so that LastIndexOf('/') finds the directory of the
				// page and not a slash inside a parameter.
				if (clientUrl.IndexOf('?') > -1) { clientUrl = clientUrl.Substring(0, clientUrl.IndexOf('?')); }
				clientUrl = clientUrl.Substring(0, clientUrl.LastIndexOf('/') + 1);

				XmlDocument configFile = ConfigFile.Read(_physicalApplicationPath + "application.config");

				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = clientUrl + "../";
						}
						else if (serverUrl[0] == '/')
						{
							// hostPart starts after "://", so its first '/' ends the host name;
							// with the example URL the host is "host".
							string hostPart = clientUrl.Substring(clientUrl.IndexOf("://") + 3);
							serverUrl = clientUrl.Substring(0, clientUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
						{
							serverUrl = clientUrl + "../" + serverUrl;
						}

						HttpContext.Current.Application["adminserverurl"] = serverUrl;
						// Key and vector are used by Control2 to decrypt the login cookie and
						// encrypt the relogin request; they are read only when adminserverurl
						// itself was missing.
						HttpContext.Current.Application["adminserverkey"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is refreshed whenever its own key is missing, even if the
					// server URL was already cached.
					HttpContext.Current.Application["adminservernextclienturl"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}

				// Same resolution rules as the admin server, stored under the user-server keys;
				// Control4 reads the URL for the user list link.
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverUrl = configFile.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = clientUrl + "../";
						}
						else if (serverUrl[0] == '/')
						{
							string hostPart = clientUrl.Substring(clientUrl.IndexOf("://") + 3);
							serverUrl = clientUrl.Substring(0, clientUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
						{
							serverUrl = clientUrl + "../" + serverUrl;
						}

						HttpContext.Current.Application["userserverurl"] = serverUrl;
						HttpContext.Current.Application["userserverkey"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}

				// Only a URL is cached for the advertisement server; Control4 builds its list link
				// from it.
				if (CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string serverUrl = configFile.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (serverUrl == "")
					{
						serverUrl = clientUrl + "../";
					}
					else if (serverUrl[0] == '/')
					{
						string hostPart = clientUrl.Substring(clientUrl.IndexOf("://") + 3);
						serverUrl = clientUrl.Substring(0, clientUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
					}
					else if (serverUrl.IndexOf("://") < 0)
					{
						serverUrl = clientUrl + "../" + serverUrl;
					}

					HttpContext.Current.Application["advertisementserverurl"] = serverUrl;
				}

				if (CurrentContext.GetApplication("htiebaurl") == null)
				{
					HttpContext.Current.Application["htiebaurl"] = clientUrl + "../";
				}

				HttpContext.Current.Application["htiebaadminurl"] = clientUrl;
			}
		}

		/// <summary>
		/// Acts only when the session has no admin account id. With a cookie it tries a silent
		/// relogin through the admin server. An empty reply or any exception replaces the cookie
		/// with an empty one and redirects to the admin login page. Without a cookie it redirects
		/// straight to login, carrying the back URL of this page.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string str = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted cookie text gets the current time appended before it is
						// encrypted again and sent as the data parameter.
						string data = Security.AESEncrypt(str + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);

						string id = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);

						// A non-empty reply is read as comma-separated text whose first field is
						// the account id: "123,x" gives 123. A non-numeric first field throws,
						// which lands in the catch below.
						if (id != "")
						{
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(id.Split(',')[0]);
							// The display name is the first non-empty comma field of the decrypted
							// cookie, not of the server reply.
							HttpContext.Current.Session["adminserveraccountname"] = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// Sends a value-less cookie of the same name, path and HttpOnly flag
							// so the browser's stored login data is replaced before the redirect.
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							cookie.Path = HttpContext.Current.Request.ApplicationPath;
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);

							// For _Url "setting.ashx?" this gives "setting.ashx"; prefixed with
							// htiebaadminurl and URL-encoded, it becomes the login page's backurl.
							string backUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
						}
					}
					catch
					{
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Path = HttpContext.Current.Request.ApplicationPath;
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);

						string backUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
					}
				}
				else
				{
					string backUrl = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
				}
			}
		}

		/// <summary>
		/// Runs the save only for "updatesetting". Free-text fields are joined with "," in case a
		/// name was posted more than once. Numeric and yes/no fields use only item 0; double.Parse
		/// throws on an empty or non-numeric value. The logo stream is the first uploaded file,
		/// which on this form is the one file input.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if (QueryString_action == "updatesetting")
			{
				_actionResult = LordaTor.TieBa.BLL.Action.UpdateSetting(ref _message, _physicalApplicationPath, Text.Join(Formabout, ","), double.Parse(Formboarduploadsize[0]), Text.Join(Formclosereason, ","), Text.Join(Formcopyright, ","), Text.Join(Formdescription, ","), Convert.ToBool(Formenableapplyboardmanager[0]), Convert.ToBool(Formenablecreateboard[0]), Text.Join(Formicp, ","), Convert.ToBool(Formisopened[0]), Text.Join(Formkeywords, ","), HttpContext.Current.Request.Files[0].InputStream, double.Parse(Formmaxuploadimagefilesize[0]), double.Parse(Formmaxuploadmediafilesize[0]), double.Parse(Formmaxuploadotherfilesize[0]), Text.Join(Formsitename, ","), Text.Join(Formtitle, ","), Text.Join(Formtrackingcodes, ","));
			}
		}

		/// <summary>
		/// Builds the top account bar. The admin-account link is added only for id 10001; the user
		/// and advertisement links open dialogs on the URLs cached by Control1. The password and
		/// exit links carry this page as backurl.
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
			result.Append(UrlEncode1());
			result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("login.ashx?_action=exit&backurl=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=\"http://www.vendor.example\" target=\"_blank\">示例软件</a>\r\n</div>");
		}

		private string UrlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			sb.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			return HttpUtility.UrlEncode(sb.ToString());
		}

		private string UrlEncode2()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			sb.Append(_Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			return HttpUtility.UrlEncode(sb.ToString());
		}

		/// <summary>
		/// Renders the form only if BeginSelectRow1 found a row. Text values pass through the
		/// HtmlEncode helpers so quotes and angle brackets cannot break the value attributes or
		/// textareas; numeric columns are written with ToString. Each yes/no setting is rendered by
		/// two complementary if blocks, so exactly one radio pair appears with the current value
		/// checked.
		/// </summary>
		private void SelectRow1(StringBuilder result)
		{
			if (BeginSelectRow1())
			{
				result.Append("\r\n<form name=\"setting\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
				result.Append(__actionUrl);
				result.Append("=updatesetting\" onsubmit=\"return CheckSetting();\" style=\"float:left\">\r\n<table>\r\n<tr><td>站点名称:</td><td><input name=\"sitename\" maxlength=\"30\" value=\"");
				result.Append(HtmlEncode1());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>首页标题(Title):</td><td><input name=\"title\" maxlength=\"100\" value=\"");
				result.Append(HtmlEncode2());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">首页关键字(Keywords):</td><td><textarea name=\"keywords\">");
				result.Append(HtmlEncode3());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">首页描述(Description):</td><td><textarea name=\"description\">");
				result.Append(HtmlEncode4());
				result.Append("</textarea></td></tr>\r\n<tr><td>Logo:</td><td><input type=\"file\" id=\"logo\" name=\"logo\" size=\"61\"/></td></tr>\r\n<tr><td>备案信息:</td><td><input name=\"icp\" maxlength=\"20\" value=\"");
				result.Append(HtmlEncode5());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">版权信息代码:</td><td><textarea name=\"copyright\">");
				result.Append(HtmlEncode6());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">统计代码:</td><td><textarea name=\"trackingcodes\">");
				result.Append(HtmlEncode7());
				result.Append("</textarea></td></tr>\r\n<tr>\r\n<td>允许创建贴吧:</td>\r\n<td>\r\n");
				// Both the checked and the unchecked variant carry the same ids, so the labels
				// stay tied to the right radio whichever block runs.
				if (Convert.ToBool(_selectRow1["EnableCreateBoard"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"enablecreateboard\" id=\"enablecreateboard1\" value=\"true\" checked/><label for=\"enablecreateboard1\">是</label>\r\n<input type=\"radio\" name=\"enablecreateboard\" id=\"enablecreateboard2\" value=\"false\"/><label for=\"enablecreateboard2\">否</label>\r\n");
				}
				result.Append("\r\n");
				if (!Convert.ToBool(_selectRow1["EnableCreateBoard"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"enablecreateboard\" id=\"enablecreateboard1\" value=\"true\"/><label for=\"enablecreateboard1\">是</label>\r\n<input type=\"radio\" name=\"enablecreateboard\" id=\"enablecreateboard2\" value=\"false\" checked/><label for=\"enablecreateboard2\">否</label>\r\n");
				}
				result.Append("\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>允许申请吧主:</td>\r\n<td>\r\n");
				if (Convert.ToBool(_selectRow1["EnableApplyBoardManager"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"enableapplyboardmanager\" id=\"enableapplyboardmanager1\" value=\"true\" checked/><label for=\"enableapplyboardmanager1\">是</label>\r\n<input type=\"radio\" name=\"enableapplyboardmanager\" id=\"enableapplyboardmanager2\" value=\"false\"/><label for=\"enableapplyboardmanager2\">否</label>\r\n");
				}
				result.Append("\r\n");
				if (!Convert.ToBool(_selectRow1["EnableApplyBoardManager"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"enableapplyboardmanager\" id=\"enableapplyboardmanager1\" value=\"true\"/><label for=\"enableapplyboardmanager1\">是</label>\r\n<input type=\"radio\" name=\"enableapplyboardmanager\" id=\"enableapplyboardmanager2\" value=\"false\" checked/><label for=\"enableapplyboardmanager2\">否</label>\r\n");
				}
				result.Append("\r\n</td>\r\n</tr>\r\n<tr><td>每个贴吧文件空间几M:</td><td><input name=\"boarduploadsize\" maxlength=\"10\" value=\"");
				result.Append(_selectRow1["BoardUploadSize"].ToString());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>上传的图片最大几K:</td><td><input name=\"maxuploadimagefilesize\" maxlength=\"10\" value=\"");
				result.Append(_selectRow1["MaxUploadImageFileSize"].ToString());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>上传的音频视频最大几K:</td><td><input name=\"maxuploadmediafilesize\" maxlength=\"10\" value=\"");
				result.Append(_selectRow1["MaxUploadMediaFileSize"].ToString());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>上传的其它文件最大几K:</td><td><input name=\"maxuploadotherfilesize\" maxlength=\"10\" value=\"");
				result.Append(_selectRow1["MaxUploadOtherFileSize"].ToString());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>关闭:</td>\r\n<td>\r\n");
				// The row is labelled "关闭" (closed), so the meaning is inverted. "是" posts false
				// and "否" posts true into isopened; when IsOpened is true the "否" radio is the
				// checked one.
				if (Convert.ToBool(_selectRow1["IsOpened"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened1\" value=\"false\"/><label for=\"isopened1\">是</label>\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened2\" value=\"true\" checked/><label for=\"isopened2\">否</label>\r\n");
				}
				result.Append("\r\n");
				if (!Convert.ToBool(_selectRow1["IsOpened"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened1\" value=\"false\" checked/><label for=\"isopened1\">是</label>\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened2\" value=\"true\"/><label for=\"isopened2\">否</label>\r\n");
				}
				result.Append("\r\n</td>\r\n</tr>\r\n<tr><td valign=\"top\">关闭的原因:</td><td><textarea name=\"closereason\">");
				result.Append(HtmlEncode8());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">关于:</td><td><textarea name=\"about\">");
				result.Append(HtmlEncode9());
				// The current time as a query value gives the logo image a different URL on each
				// render, so a newly uploaded logo is not served from the browser cache.
				result.Append("</textarea></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button></td></tr>\r\n</table>\r\n</form>\r\n<img src=\"../images/logo.gif?random=");
				result.Append(System.DateTime.Now.ToString());
				result.Append("\" style=\"float:left\"/>\r\n\r\n<div id=\"message\">\r\n");
				// Successful saves show their message inline here; failures are handled at the end
				// of Load.
				if (_actionResult && !string.IsNullOrEmpty(_message))
				{
					result.Append("\r\n提示:");
					result.Append(_message);
					result.Append("\r\n");
				}
				result.Append("\r\n</div>\r\n");

				// Releases the row's table once rendering is done, leaving Dispose nothing to do.
				_selectRow1.Table.Dispose();
				_selectRow1 = null;
			}
		}

		/// <summary>
		/// Reads one row from the Setting table with no filter or order, using ID as the key
		/// column. Only "description" is passed through SqlString.FormatKeyName for the connection
		/// type. It returns false when no row exists, and SelectRow1 then renders no form.
		/// </summary>
		private bool BeginSelectRow1()
		{
			Connection connection = _connectionhailitieba;
			string tableName = "Setting";
			string fieldList = "boarduploadsize,maxuploadimagefilesize,maxuploadmediafilesize,maxuploadotherfilesize,sitename,title,keywords," + SqlString.FormatKeyName(connection.Type, "description") + ",icp,copyright,trackingcodes,enablecreateboard,enableapplyboardmanager,isopened,closereason,about";
			string where = "";
			string order = "";
			string keyColumnName = "ID";
			string sqlText = SqlString.SelectRow(connection.Type, tableName, fieldList, where, order, keyColumnName);
			_selectRow1 = connection.SelectRow(sqlText);
			return _selectRow1 != null;
		}

		/// <summary>
		/// Each HtmlEncode helper reads one column by name and HTML-encodes it. The names differ in
		/// case from the select list, which DataRow lookup accepts when no two columns differ only
		/// by case.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["SiteName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode2()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["Title"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode3()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["Keywords"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode4()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["Description"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode5()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["ICP"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode6()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["Copyright"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode7()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["TrackingCodes"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		private string HtmlEncode8()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["CloseReason"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}

		/// <summary>
		/// Same as the helpers above, for the "about" textarea; a DBNull value becomes an empty
		/// string through ToString.
		/// </summary>
		private string HtmlEncode9()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["About"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
	}
}
