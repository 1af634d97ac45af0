/*
 * Builds the admin page for reviewing pending board membership applications and returns it as HTML
 * in a StringBuilder. Load runs the steps in a fixed order. Control1 caches server URLs from
 * application.config in Application state, Control2 makes sure an admin session exists, and
 * Control3 runs any requested pass, unpass or delete action. After the page header, it renders a
 * ten-row paged table of unpassed BoardMember rows, and, when an id is given, that application's
 * content. The caller sets the public query-string fields before generating; they drive both the
 * SQL and every link built by GetBaseUrl and GetUrl.
 */
using LordaTor;
using LordaTor.DBUtility;
using System;
using System.Data;
using System.Text;
using System.Web;

namespace LordaTor.TieBa.Web.admin
{

	/// <summary>
	/// Holds DataTables and a paging result between rendering steps, so it is disposable and also
	/// has a finalizer that runs the same cleanup.
	/// </summary>
	public class checkboardmember: IDisposable
	{
		/// <summary>
		/// Raw query-string values copied in by the caller; null means the parameter was absent,
		/// and each numeric one is passed to int.Parse where it is used.
		/// </summary>
		public string QueryString_action;
		public string QueryStringboardid;
		public string QueryString_userid;
		public string QueryString_id;
		public string QueryStringselectpaging1order;
		public string QueryStringselectpaging1pageno;
		public string QueryStringid;
		/// <summary>
		/// Values of the checkboxes named "id" posted by the list form; bulk pass/unpass uses them
		/// when no _id is in the query.
		/// </summary>
		public string[] Formid;
		/// <summary>
		/// Reused across Load calls; Load empties it first, so calling Generate twice does not
		/// concatenate two pages.
		/// </summary>
		public StringBuilder Result = new StringBuilder(14762);
		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Base URLs built in Load. Each ends with a parameter name (or "?"/"&amp;" for _Url), so
		/// callers append "=" and a value.
		/// </summary>
		private string _idUrl;
		private string __actionUrl;
		private string _Url;
		private LordaTor.DBUtility.Connection _connectionhailitieba;
		/// <summary>
		/// Current page of pending rows. BeginSelectPaging1 sets it, and SelectPaging1 disposes it
		/// and nulls it once the table and pager are written.
		/// </summary>
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		/// <summary>
		/// Lower-cased first column of the sort order and its direction; the column headers use
		/// them to choose the arrow and the toggle link.
		/// </summary>
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		/// <summary>
		/// Index into the current page's rows, shared by both row renderers and advanced once per
		/// rendered row.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		private DataRow _dataRow1;
		/// <summary>
		/// Set once a date branch has printed, so the later branches in the same cell are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private LordaTor.DateTime _dateFormat1;
		private LordaTor.DateTime _dateFormat2;
		private LordaTor.DateTime _dateFormat3;
		/// <summary>
		/// Window of page numbers shown by the pager, plus the two loop counters for the links
		/// before and after the current page.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		private DataRow _dataRow2;
		private bool _choose2IsBreak;
		private LordaTor.DateTime _dateFormat4;
		private LordaTor.DateTime _dateFormat5;
		private LordaTor.DateTime _dateFormat6;
		private DataRow _selectRow1;
		/// <summary>
		/// Outcome of Control3's action; true shows _message inline, false with a message shows it
		/// in a script dialog.
		/// </summary>
		private bool _actionResult;
		private string _message;
		
		/// <summary>
		/// Only the two paths are stored here. The pooled "hailitieba" connection is taken now and
		/// used by both queries.
		/// </summary>
		public checkboardmember(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_connectionhailitieba = LordaTor.DBUtility.ConnectionPool.GetConnection("hailitieba");
		}
		
		/// <summary>
		/// Finalizer path: runs the same cleanup when Dispose was not called.
		/// </summary>
		~checkboardmember()
		{
			 this.Dispose(false);
		}
		
		/// <summary>
		/// Releases the paging result and any board or detail DataTable still held, which happens
		/// when rendering threw between loading and disposing a row. isDisposing is not consulted,
		/// so both paths clean up the same fields.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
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
		
		public void Dispose()
		{
			 this.Dispose(true);
			 // The finalizer would only repeat this cleanup, so it is suppressed.
			 GC.SuppressFinalize(this);
		}
		
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}
		
		/// <summary>
		/// Renders in static mode, so page links become file names. fileName is the same naming
		/// applied to the current parameters, e.g. boardid "7" and page "2" with extension ".html"
		/// give "checkboardmemberboardid7selectpaging1pageno2.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}
		
		/// <summary>
		/// Order matters here. Control1 fills the Application URLs and keys that Control2 reads.
		/// Control2 settles the session that later parts cast to int. Control3 runs the action
		/// before the list is queried, so the table already reflects it.
		/// </summary>
		private void Load()
		{
			// _Url keeps every current parameter. "_action" matches no key in GetBaseUrl, so
			// __actionUrl also keeps all of them, e.g. boardid=3 gives
			// "<dir>checkboardmember.ashx?boardid=3&_action". _idUrl drops the current id so the
			// row link replaces it.
			_Url = GetBaseUrl(null);
			__actionUrl = GetBaseUrl("_action") + "_action";
			_idUrl = GetBaseUrl("id") + "id";
			StringBuilder result = Result;
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>示例贴吧 1.5</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/base.js\"></script>\r\n</head>\r\n<body>\r\n");
			Control4(result);
			result.Append("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listalltopic.ashx\" target=\"_self\">贴吧看点</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboard.ashx\" target=\"_self\">审核贴吧创建</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"checkboardmember.ashx\" target=\"_self\">审核会员申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmanager.ashx\" target=\"_self\">审核吧主申请</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listboard.ashx\" target=\"_self\">权限设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			// Unboxes the session value set by Control2; the settings link appears only when it
			// equals 10001.
			if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001)
			{
				result.Append("\r\n<li><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n<li class=\"divide\">|</li>\r\n");
			}
			result.Append("\r\n</ul>\r\n</div>\r\n\r\n");
			SelectPaging1(result);
			result.Append("\r\n\r\n");
			// The application's message is shown only when an id was requested.
			if (QueryStringid != null)
			{
				result.Append("\r\n");
				SelectRow1(result);
				result.Append("\r\n");
			}
			result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// A successful action's message goes inside the message div; a failed one is shown
			// later as a dialog script after the closing html tag.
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
		/// Rebuilds this page's URL under _directoryPath with the current parameters in a fixed
		/// order (boardid, selectpaging1order, selectpaging1pageno, id), leaving out the one named
		/// by key. Only boardid and the order are URL-encoded; page number and id are appended as
		/// given.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = _directoryPath + "checkboardmember.ashx?";
			bool url_IsFirstQueryString = true;
			if (key != "boardid" && !string.IsNullOrEmpty(QueryStringboardid))
			{
				url_IsFirstQueryString = false;
				url = url +
				"boardid=" + HttpUtility.UrlEncode(QueryStringboardid);
			}
			if (key != "selectpaging1order" && !string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				if (url_IsFirstQueryString)
				{
					url_IsFirstQueryString = false;
					url = url +
					"selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					url = url +
					"&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if (key != "selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if (url_IsFirstQueryString)
				{
					url_IsFirstQueryString = false;
					url = url +
					"selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
				else
				{
					url = url +
					"&selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
			}
			if (key != "id" && !string.IsNullOrEmpty(QueryStringid))
			{
				if (url_IsFirstQueryString)
				{
					url_IsFirstQueryString = false;
					url = url +
					"id=" + QueryStringid;
				}
				else
				{
					url = url +
					"&id=" + QueryStringid;
				}
			}
			// A trailing "&" lets the caller append the next name directly, e.g. "…?boardid=3&" +
			// "id". With no parameters the URL ends in "?", which also accepts a name.
			if (!url_IsFirstQueryString)
			{
				url += "&";
			}
			return url;
		}
		
		/// <summary>
		/// Link target for changing one parameter (key to value) while keeping the others from the
		/// query. Static mode yields a file name of names and values run together plus
		/// _generateFileExtension. Dynamic mode yields a relative "checkboardmember.ashx?…" query,
		/// without _directoryPath. When key is null, the current parameters are rendered unchanged.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if (_isStaticMode)
			{
				string url = @"checkboardmember";
				if (key == "boardid")
				{
					url = url +
					"boardid" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringboardid))
				{
					url = url +
					"boardid" + QueryStringboardid;
				}
				if (key == "selectpaging1order")
				{
					url = url +
					"selectpaging1order" + HttpUtility.UrlEncode(value);
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					url = url +
					"selectpaging1order" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				if (key == "selectpaging1pageno")
				{
					url = url +
					"selectpaging1pageno" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					url = url +
					"selectpaging1pageno" + QueryStringselectpaging1pageno;
				}
				if (key == "id")
				{
					url = url +
					"id" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringid))
				{
					url = url +
					"id" + QueryStringid;
				}
				url += _generateFileExtension;
				return url;
			}
			else
			{
				string url = @"checkboardmember.ashx?";
				bool url_IsFirstQueryString = true;
				// In dynamic mode only the order value is URL-encoded; a supplied boardid, page
				// number or id is written as passed.
				if (key == "boardid")
				{
					url_IsFirstQueryString = false;
					url = url +
					"boardid=" + value;
				}
				else if (!string.IsNullOrEmpty(QueryStringboardid))
				{
					url_IsFirstQueryString = false;
					url = url +
					"boardid=" + HttpUtility.UrlEncode(QueryStringboardid);
				}
				if (key == "selectpaging1order")
				{
					if (url_IsFirstQueryString)
					{
						url_IsFirstQueryString = false;
						url = url +
						"selectpaging1order=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url = url +
						"&selectpaging1order=" + HttpUtility.UrlEncode(value);
					}
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					if (url_IsFirstQueryString)
					{
						url_IsFirstQueryString = false;
						url = url +
						"selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
					}
					else
					{
						url = url +
						"&selectpaging1order=" + HttpUtility.UrlEncode(QueryStringselectpaging1order);
					}
				}
				if (key == "selectpaging1pageno")
				{
					if (url_IsFirstQueryString)
					{
						url_IsFirstQueryString = false;
						url = url +
						"selectpaging1pageno=" + value;
					}
					else
					{
						url = url +
						"&selectpaging1pageno=" + value;
					}
				}
				else if (!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					if (url_IsFirstQueryString)
					{
						url_IsFirstQueryString = false;
						url = url +
						"selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
					else
					{
						url = url +
						"&selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
				}
				if (key == "id")
				{
					if (url_IsFirstQueryString)
					{
						url_IsFirstQueryString = false;
						url = url +
						"id=" + value;
					}
					else
					{
						url = url +
						"&id=" + value;
					}
				}
				else if (!string.IsNullOrEmpty(QueryStringid))
				{
					if (url_IsFirstQueryString)
					{
						url_IsFirstQueryString = false;
						url = url +
						"id=" + QueryStringid;
					}
					else
					{
						url = url +
						"&id=" + QueryStringid;
					}
				}
				return url;
			}
		}
		
		/// <summary>
		/// Runs the setup once per application: when htiebaadminurl is absent, it resolves the
		/// admin, user and advertisement server URLs and stores them in Application state.
		/// htiebaadminurl is written last and acts as the flag that the whole block has run.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaadminurl") == null)
			{
				string uri = HttpContext.Current.Request.Url.AbsoluteUri;
				if (uri.IndexOf('?') > -1)
				{
					uri = uri.Substring(0, uri.IndexOf('?'));
				}
				uri = uri.Substring(0, uri.LastIndexOf('/') + 1);
				System.Xml.XmlDocument xmlDocument = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
				if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = uri + "../";
						}
						else if (serverUrl[0] == '/')
						{
							string host = uri.Substring(uri.IndexOf("://") + 3);
							serverUrl = uri.Substring(0, uri.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
						{
							serverUrl = uri + "../" + serverUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = serverUrl;
						// Key and vector are read later by Control2 to decrypt and re-encrypt the
						// account cookie.
						HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is refreshed even when serverurl was already cached, because
					// the outer check tests only nextclienturl.
					HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverUrl = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = uri + "../";
						}
						else if (serverUrl[0] == '/')
						{
							string host = uri.Substring(uri.IndexOf("://") + 3);
							serverUrl = uri.Substring(0, uri.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
						{
							serverUrl = uri + "../" + serverUrl;
						}
						HttpContext.Current.Application["userserverurl"] = serverUrl;
						HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string serverUrl = xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (serverUrl == "")
					{
						serverUrl = uri + "../";
					}
					else if (serverUrl[0] == '/')
					{
						string host = uri.Substring(uri.IndexOf("://") + 3);
						serverUrl = uri.Substring(0, uri.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
					}
					else if (serverUrl.IndexOf("://") < 0)
					{
						serverUrl = uri + "../" + serverUrl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = serverUrl;
				}
				if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl") == null)
				{
					HttpContext.Current.Application["htiebaurl"] = uri + "../";
				}
				// The current directory becomes the admin base URL, which prefixes every backurl
				// sent to the login pages.
				HttpContext.Current.Application["htiebaadminurl"] = uri;
			}
		}
		
		/// <summary>
		/// Makes sure adminserveraccountid is in the session. With a cookie it tries a silent
		/// relogin against the admin server; otherwise, or if the relogin fails, it redirects to
		/// the admin login with a backurl pointing here.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// The cookie data is decrypted, then re-encrypted with the current time
						// appended, and the request is sent with 10000 and UTF-8 as the remaining
						// arguments.
						string data = Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						string encryptedData = Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
						string reloginResult = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + encryptedData, 10000, System.Text.Encoding.UTF8);
						// A non-empty reply is accepted. Its first comma field is parsed as the
						// account id, and the account name is the first comma field of the
						// decrypted cookie data.
						if (reloginResult != "")
						{
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"] = data.Split(new char[]
							{
								','
							}, StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// An empty reply replaces the stored cookie with an empty
							// "adminserveraccount" cookie under the application path, so the next
							// request has no data, then redirects to login.
							System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
							cookie.Path = HttpContext.Current.Request.ApplicationPath;
							cookie.Expires = System.DateTime.Now.AddDays(1d);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// Trims the trailing separator: "checkboardmember.ashx?" becomes
							// "checkboardmember.ashx", and "…?boardid=3&" becomes "…?boardid=3".
							string backUrl = _Url.TrimEnd(new char[]
							{
								'?'
							}).TrimEnd(new char[]
							{
								'&'
							});
							HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
						}
					}
					catch
					{
						// A failure in decryption, the HTTP call or the id parse is handled the
						// same as a rejected relogin.
						System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
						cookie.Path = HttpContext.Current.Request.ApplicationPath;
						cookie.Expires = System.DateTime.Now.AddDays(1d);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						string backUrl = _Url.TrimEnd(new char[]
						{
							'?'
						}).TrimEnd(new char[]
						{
							'&'
						});
						HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
					}
				}
				else
				{
					// Without a cookie, login is the only route; the backurl is built the same
					// way.
					string backUrl = _Url.TrimEnd(new char[]
					{
						'?'
					}).TrimEnd(new char[]
					{
						'&'
					});
					HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
				}
			}
		}
		
		/// <summary>
		/// Runs the action named by _action. Unknown names do nothing, which leaves _actionResult
		/// false and _message null, so Load prints no message.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if (QueryString_action != null)
			{
				switch(QueryString_action)
				{
					case "deleteboardmember":
					{
						// Delete needs both boardid and _userid; int.Parse throws when either is
						// missing or not numeric.
						_actionResult = LordaTor.TieBa.BLL.Action.DeleteBoardMember(ref _message, int.Parse(QueryStringboardid), int.Parse(QueryString_userid));
						break;
					}
					case "passboardmember":
					{
						// A per-row link passes one id in _id; the toolbar buttons post the
						// checked boxes, which arrive in Formid.
						if (QueryString_id != null)
						{
							_actionResult = LordaTor.TieBa.BLL.Action.PassBoardMember(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = LordaTor.TieBa.BLL.Action.PassBoardMember(ref _message, Convert.ToInt(Formid));
						}
						break;
					}
					case "unpassboardmember":
					{
						if (QueryString_id != null)
						{
							_actionResult = LordaTor.TieBa.BLL.Action.UnPassBoardMember(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = LordaTor.TieBa.BLL.Action.UnPassBoardMember(ref _message, Convert.ToInt(Formid));
						}
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Writes the account bar: the session account name, a link to the advertisement list, the
		/// admin-account link (only for account id 10001), the user list, change password and exit.
		/// The last two carry a backurl that returns to this page.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			result.Append("<div id=\"accountbar\">\r\n<b>");
			result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append("</b>|<a href=\"../index.ashx\" target=\"_blank\">贴吧首页</a>|<a href=\"#\" onclick=\"ShowUrlDialog('广告','");
			result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
			result.Append("admin/listadvertisement.ashx');\">广告</a>");
			if ((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001)
			{
				result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('管理员','");
				result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl"));
				result.Append("admin/listaccount.ashx');\">管理员</a>");
			}
			result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('用户','");
			result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl"));
			result.Append("admin/listaccount.ashx');\">用户</a>|<a href=\"");
			result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("updateaccountpassword.ashx?backurl=");
			result.Append(UrlEncode1());
			result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");
			result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("login.ashx?_action=exit&backurl=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=\"http://www.vendor.example\" target=\"_blank\">示例软件</a>\r\n</div>");
		}
		
		/// <summary>
		/// Absolute, URL-encoded address of this page with its current parameters, used as backurl;
		/// UrlEncode2 builds the same value for the exit link.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl"));
			sb.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
			return HttpUtility.UrlEncode(sb.ToString());
		}
		
		private string UrlEncode2()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaadminurl"));
			sb.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
			return HttpUtility.UrlEncode(sb.ToString());
		}
		
		/// <summary>
		/// Writes the list form. When BeginSelectPaging1 finds no page, a single tip paragraph is
		/// written instead.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{
			if (BeginSelectPaging1())
			{
				result.Append("\r\n<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"10\"></th>\r\n<th width=\"100\"><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/><a>查看</a></th>\r\n<th>");
				// Each sortable header toggles. When it is the current ascending column it links
				// to "desc"; when current descending it links to the bare column, which counts as
				// ascending; otherwise it links to "asc".
				if (_selectPaging1OrderColumnName == "boardid" && _selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order", "BoardID desc"));
					result.Append("\">想加入的贴吧▲</a>");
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
				// Renders two rows per pass, plain then alternate style, and the second only if a
				// row remains; 5 rows go Row1, Row2, Row1, Row2, Row1.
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
				// The buttons point the form at __actionUrl + "=passboardmember" or
				// "=unpassboardmember" before FormActionConfirm, so the checked "id" boxes post to
				// Control3.
				result.Append("\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=passboardmember';FormActionConfirm('审核(通过)');\">选中申请审核通过</button>\r\n<button type=\"button\" onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=unpassboardmember';FormActionConfirm('审核(不通过)');\">选中申请审核不通过</button>\r\n</div>\r\n</div>\r\n");
				result.Append("\r\n");
				// The page is released here, so the pager must be written before this point.
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
			else
			{
				result.Append("<p class=\"tip\">暂时没有待审核的会员申请</p>");
			}
		}
		
		/// <summary>
		/// Whitelist for the sort string. Each comma-separated part must be one or two words: a
		/// column among boardid, userid and id, and optionally asc or desc, any case. "UserID
		/// desc,ID" passes. "name asc", an empty string, "ID," and any three-word part all fail.
		/// </summary>
		private static bool IsSafeSelectPaging1Order(string order)
		{
			foreach (string part in order.Split(new char[]{','}, StringSplitOptions.None))
			{
				string[] words = part.Trim().Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words.Length > 2)
				{
					return false;
				}
				string column = words[0].ToLower();
				if (column != "boardid" && column != "userid" && column != "id")
				{
					return false;
				}
				if (words.Length == 2 && words[1].ToLower() != "asc" && words[1].ToLower() != "desc")
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Counts unpassed applications, fixes the sort order and page number, and loads one page
		/// of ten rows; it returns false when no page object comes back.
		/// </summary>
		private bool BeginSelectPaging1()
		{
			LordaTor.DBUtility.Connection connection = _connectionhailitieba;
			string tableName = "BoardMember";
			string fieldList = "BoardID,UserID,ID,username,createdate";
			string where = "IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, false);
			_selectPaging1Order = "ID asc";
			// The query value is URL-decoded again before validation; anything that fails the
			// whitelist falls back to "ID asc".
			if (QueryStringselectpaging1order != null)
			{
				_selectPaging1Order = QueryStringselectpaging1order.ToString();
				_selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
				if (!IsSafeSelectPaging1Order(_selectPaging1Order))
				{
					_selectPaging1Order = "ID asc";
				}
			}
			if (!string.IsNullOrEmpty(_selectPaging1Order))
			{
				// Only the first order term sets the header state, e.g. "UserID desc,ID" gives
				// column "userid", descending.
				string[] orders = _selectPaging1Order.Split(new char[]{','}, StringSplitOptions.None)[0].Split(new char[]{' '}, StringSplitOptions.None);
				_selectPaging1OrderColumnName = orders[0].ToLower();
				_selectPaging1OrderIsAsc = orders.Length == 1 || orders[1] == "asc";
			}
			// The order is formatted for the database type only after the column name has been
			// extracted from the plain form.
			_selectPaging1Order = LordaTor.DBUtility.SqlString.FormatOrder(connection.Type, _selectPaging1Order);
			bool distinct = false;
			int pageSize = 10;
			int pageNo = 1;
			// int.Parse throws on a non-numeric page number.
			if (QueryStringselectpaging1pageno != null)
			{
				pageNo = int.Parse(QueryStringselectpaging1pageno.ToString());
			}
			string countSql = LordaTor.DBUtility.SqlString.SelectValue(connection.Type, tableName, "count(ID)", where, "", "");
			int rowsCount = connection.SelectInt(countSql);
			// A negative page number selects a random page. With 23 rows, 23/10 is 2 plus one for
			// the remainder, so pageCount is 3 and Next gets bounds 1 and 4. With zero or ten rows
			// pageCount is at most 1, and page 1 is used.
			if (pageNo < 0)
			{
				int pageCount = rowsCount / pageSize;
				if (rowsCount % pageSize > 0)
				{
					pageCount++;
				}
				if (pageCount > 1)
				{
					pageNo = LordaTor.Random.Next(1, pageCount + 1);
				}
				else
				{
					pageNo = 1;
				}
			}
			string keyColumnName = "ID";
			// The precomputed row count and key column ID are passed so the paging SQL does not
			// count again.
			string pagingSql = LordaTor.DBUtility.SqlString.SelectPaging(connection.Type, tableName, fieldList, where, _selectPaging1Order, distinct, pageSize, pageNo, rowsCount, keyColumnName);
			_selectPaging1 = connection.SelectPaging(pagingSql, rowsCount, pageNo, pageSize);
			return _selectPaging1 != null;
		}
		
		/// <summary>
		/// One table row for the row at the shared index: a marker when its ID equals the requested
		/// id, a checkbox and a content link, the board name, the applicant link, the date, and the
		/// per-row pass/unpass links.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td>");
			// int.Parse throws when id is present but not numeric.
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
			result.Append("\">申请附言</a></td>\r\n<td>");
			DataRow1(result);
			result.Append("</td>\r\n<td><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
			result.Append("\"\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserName"].ToString()));
			result.Append("</a></td>\r\n<td>\r\n");
			_choose1IsBreak = false;
			result.Append("\r\n");
			// The three tests act as an if/else-if chain through _choose1IsBreak. A date from
			// today shows hour:minute from GetHour(2) and GetMinute(2); a date from this year
			// shows month-day without padding, e.g. 3-7; older dates add the year in front.
			if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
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
			if (!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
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
			if (!_choose1IsBreak)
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
			// Per-row links send _id with the action, so Control3 takes the single-id path.
			result.Append("\r\n</td>\r\n<td>\r\n<a href=\"#\" onclick=\"UrlActionConfirm('审核(通过)','");
			result.Append(__actionUrl);
			result.Append("=passboardmember&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
			result.Append(__actionUrl);
			result.Append("=unpassboardmember&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">不通过</a>\r\n</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Looks up the row's board. If found, it writes a link with the HTML-encoded name and
		/// frees the table at once; if not, the cell stays empty.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
			if (_dataRow1 != null)
			{
				result.Append("<a href=\"../listtopic.ashx?boardid=");
				result.Append(_dataRow1["ID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HtmlEncode1());
				result.Append("</a>");
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}
		
		/// <summary>
		/// Reads _dataRow1, so it must be called while DataRow1 still holds the row.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow1["BoardName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		
		/// <summary>
		/// Same output as SelectPaging1Rows1Row1 for the alternate-styled row, using its own date
		/// and board fields.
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
			result.Append("\">申请附言</a></td>\r\n<td>");
			DataRow2(result);
			result.Append("</td>\r\n<td><a href=\"../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
			result.Append("\"\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserName"].ToString()));
			result.Append("</a></td>\r\n<td>\r\n");
			_choose2IsBreak = false;
			result.Append("\r\n");
			// Same date rule as the plain row: hour:minute today, month-day this year,
			// year-month-day earlier.
			if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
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
			if (!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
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
			if (!_choose2IsBreak)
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
			result.Append("=passboardmember&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核(不通过)','");
			result.Append(__actionUrl);
			result.Append("=unpassboardmember&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("')\">不通过</a>\r\n</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Board lookup for the alternate row. It uses its own field so Dispose can free whichever
		/// table is left.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2 = LordaTor.TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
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
		
		private string HtmlEncode2()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_dataRow2["BoardName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		
		/// <summary>
		/// Chooses a window of at most ten page numbers around the current page. With 25 pages:
		/// page 12 shows 8–17, page 22 shows 16–25 (22+5 is not below 25), and page 3 shows 1–10.
		/// With ten or fewer pages, all are shown.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result)
		{
			if (_selectPaging1.PageCount > 10)
			{
				if (_selectPaging1.PageNo > 5)
				{
					if (_selectPaging1.PageNo + 5 < _selectPaging1.PageCount)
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
			// No pager is written for a single page.
			if (_selectPaging1.PageCount > 1)
			{
				result.Append("\r\n<div class=\"pager\">\r\n");
				// First/previous and next/last links appear only when there are more than ten
				// pages and the current page is not at that end.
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
				// Numbered links run from the window start up to the current page, which is shown
				// as an unlinked span; links then continue to the window end.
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
		
		/// <summary>
		/// Shows the requested application's content, HTML-encoded, and frees its table; nothing is
		/// written when the row is missing or already passed.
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
			LordaTor.DBUtility.Connection connection = _connectionhailitieba;
			string tableName = "BoardMember";
			string fieldList = "content";
			// Requires a numeric id (int.Parse) and matches only unpassed applications.
			string where = "ID=" + LordaTor.DBUtility.FieldValue.Int(connection.Type, int.Parse(QueryStringid)) + " and IsPassed=" + LordaTor.DBUtility.FieldValue.Bool(connection.Type, false);
			string order = "";
			string keyColumnName = "ID";
			string rowSql = LordaTor.DBUtility.SqlString.SelectRow(connection.Type, tableName, fieldList, where, order, keyColumnName);
			_selectRow1 = connection.SelectRow(rowSql);
			return _selectRow1 != null;
		}
		
		/// <summary>
		/// Reads _selectRow1, so it must run before SelectRow1 disposes and clears it.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_selectRow1["Content"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
	}
}
