/*
 * Serves the admin recycle-bin site tree. Every request refreshes cached server URLs in
 * application state and stores the chosen site and channel in a cookie. It then makes sure an
 * admin account id is in session, silently re-logging in from a cookie or redirecting the browser
 * to the login page. The `getchildren` and `getlocation` actions answer with bracketed data from
 * business-layer tables and end the response. Any other request gets an XHTML frameset page that
 * builds a client-side tree. `Load` runs these steps in a fixed order into the shared `Result`
 * buffer, so the session check always precedes the data queries that read the account id.
 */
using System;
using System.Xml;
using System.Data;
using System.Web;
using System.Text;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
	using DateTime = System.DateTime;
	/// <summary>
	/// Page generator for one request, with query-string values supplied through public fields
	/// before a Generate method is called.
	/// </summary>
	public class deletedcentermenu : IDisposable
	{
		// 表示查询构造函数。
		public deletedcentermenu(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			// Application and directory paths are kept as given and concatenated directly, so they
			// are expected to end with a slash.
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;

		/// <summary>
		/// Set by the Generate methods and read by `GetUrl`, which chooses a file-name or
		/// query-string form of the link.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;

		// 表示url构造。
		private string _Url;


		// 表示SearchDataSet构造
		private DataTable _dataTable1;
		private string _dataTable1Order;
		/// <summary>
		/// Row cursor shared between `DataTable1` and its row writers, which read the row at this
		/// index instead of taking a parameter.
		/// </summary>
		private int _dataTable1Rows1RowIndex = 0;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		/// <summary>
		/// Row cursor shared between `DataTable2` and its row writers in the same way.
		/// </summary>
		private int _dataTable2Rows1RowIndex = 0;


		// 表示模板参数。
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryString_parentid;
		public string QueryString_id;



		/// <summary>
		/// Reused across calls; `Load` empties it first, so output never accumulates between
		/// generations.
		/// </summary>
		public StringBuilder Result = new StringBuilder(2194); // Buffer to build string


		// 支持释放内存。
		~deletedcentermenu()
		{
			// Finalizer path releases the data tables too; they are usually already null because
			// each query method disposes its table after use.
			Dispose(false);
		}
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
			if (_dataTable2 != null)
			{
				_dataTable2.Dispose();
				_dataTable2 = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dynamic rendering: links come out as query strings, and the filled buffer itself is
		/// returned, not a copy.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}
		/// <summary>
		/// Static rendering: a null `baseFileName` falls back to `deletedcentermenu`, followed by
		/// encoded query values. The output file name is the page's own URL with no parameter
		/// changed.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
		{
			_isStaticMode = true;
			if (baseFileName != null)
			{
				_hasBaseFileName = true;
				_generateBaseFileName = baseFileName;
			}
			else
			{
				_hasBaseFileName = false;
				_generateBaseFileName = @"deletedcentermenu";
			}
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}


		/// <summary>
		/// Order matters: `Control1` fills application state and the cookie, and `Control2` needs
		/// the server key and URL cached by `Control1`.
		/// </summary>
		private void Load()
		{
			_Url = GetBaseUrl(null);
			StringBuilder result = Result;
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}

			Control1(result);

			result.Append("\r\n");
			Control2(result);

			result.Append("\r\n");

			if((QueryString_action) == (@"getchildren"))
			{
				result.Append("\r\n[\r\n");

				DataTable1(result);

				result.Append("\r\n]\r\n");
				// `Response.End` stops the request here, so a `getchildren` call never reaches the
				// `getlocation` check or the HTML page below.
				HttpContext.Current.Response.End();

				result.Append("\r\n");
			}
			result.Append("\r\n");

			if((QueryString_action) == (@"getlocation"))
			{
				result.Append("\r\n[\r\n");

				DataTable2(result);

				result.Append("\r\n]\r\n");
				HttpContext.Current.Response.End();

				result.Append("\r\n");
			}
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"main\";\r\n");
			int openedSiteId;
			// The last opened site id comes from the `site` cookie; a missing or non-integer value
			// omits `openedID` entirely.
			if (int.TryParse(LordaTor.WebUtility.CurrentContext.GetCookie("site", "id"), out openedSiteId))
			{
				result.Append("\r\nmenu.config.openedID=");
				result.Append(openedSiteId);
				result.Append(";\r\n");
			}

			// Seeds the tree with root node 0 under parent -1, then asks the client tree for the
			// children of that root.
			result.Append("\r\nmenu.add(0,-1,\"回收站\",false);\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>");
		}


		/// <summary>
		/// Builds this handler's URL with current parameters, skipping the one named by `key`,
		/// ready for another to be appended. With siteid 3 and channelid 7 and key null, the result
		/// is `&lt;dir&gt;deletedcentermenu.ashx?siteid=3&amp;channelid=7&amp;`. With neither value
		/// set, it ends at `?`.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl = _directoryPath + "deletedcentermenu.ashx?";
			bool isFirst = true;

			// 生成siteid参数。
			if (key != "siteid" && QueryStringsiteid != null)
			{
				isFirst = false;
				baseUrl += "siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
			}
			// 生成channelid参数。
			if (key != "channelid" && QueryStringchannelid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					baseUrl += "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					baseUrl += "&" + "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}

			if (!isFirst)
			{
				baseUrl += "&";
			}
			return baseUrl;
		}
		/// <summary>
		/// Returns a link to this page with `key` set to `value`, or removed when `value` is null;
		/// a null key keeps all current parameters.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if (_isStaticMode)
			{
				// With a base file name, parameters are ignored and only the name is adjusted. For
				// example, `pages/` becomes `pages/index` plus the extension.
				string url = _generateBaseFileName;
				if (_hasBaseFileName)
				{
					if (key == null)
					{
						if (url == "" || url[url.Length - 1] == '/')
							url += "index";
						url += _generateFileExtension;
					}
					else
					{
						if (value == null)
						{//删除
							if (url == "" || url[url.Length - 1] == '/')
								url += "index";
						}
						else
						{//增加
							// Adding a parameter to an empty base yields `.`, and a name not
							// ending in `/` gets the extension appended.
							if (url == "")
								url = ".";
							else if (url[url.Length - 1] != '/')
								url += _generateFileExtension;
						}
					}
					return url;
				}
				else
				{
					//生成Url链接
					if (key == "siteid")
					{
						if (value != null)
							url += "siteid" + System.Web.HttpUtility.UrlEncode(value);
					}
					else
					{
						if (!string.IsNullOrEmpty(QueryStringsiteid))
							url += "siteid" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
					}
					if (key == "channelid")
					{
						if (value != null)
							url += "channelid" + System.Web.HttpUtility.UrlEncode(value);
					}
					else
					{
						if (!string.IsNullOrEmpty(QueryStringchannelid))
							url += "channelid" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}
					// The extension is left off only when a parameter is being removed.
					if (key == null || value != null)
					{
						url += _generateFileExtension;
					}
					return url;
				}
			}
			else
			{
				// Dynamic links are relative query strings. With siteid 3, channelid 7 and key
				// null the result is `?siteid=3&channelid=7`. Setting key `siteid` to null gives
				// `?channelid=7`.
				string url = "?";
				bool isFirst = true;
				//编辑参数
				if (key == "siteid")
				{
					if (value != null)
					{
						isFirst = false;
						url += "siteid=" + System.Web.HttpUtility.UrlEncode(value);
					}
				}
				else
				{
					if (QueryStringsiteid != null)
					{
						isFirst = false;
						url += "siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
					}
				}
				if (key == "channelid")
				{
					if (value != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "channelid=" + System.Web.HttpUtility.UrlEncode(value);
						}
						else
						{
							url += "&" + "channelid=" + System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}
				else
				{
					if (QueryStringchannelid != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
						}
						else
						{
							url += "&" + "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
						}
					}
				}
				return url;
			}
		}


		// 表示Control方法。
		private void Control1(StringBuilder result)
		{

			//设置应用程序集合
			if (CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string masterUrl = HttpContext.Current.Request.Url.AbsoluteUri;
				if (masterUrl.IndexOf('?') > -1)
				{
					masterUrl = masterUrl.Substring(0, masterUrl.IndexOf('?'));
				}
				masterUrl = masterUrl.Substring(0, masterUrl.LastIndexOf('/') + 1);

				// `application.config` must contain `adminserver` and `userserver` elements with
				// these attributes, or the indexing below throws.
				XmlDocument configXml = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = configXml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = masterUrl + _applicationPath;
						}
						else if (serverUrl[0] == '/')
						{
							string hostUrl = masterUrl.Substring(masterUrl.IndexOf("://") + 3);
							// `hostUrl` always contains a `/`, because `masterUrl` was cut to end
							// with one.
							serverUrl = masterUrl.Substring(0, masterUrl.IndexOf("://") + 3) + hostUrl.Substring(0, hostUrl.IndexOf('/')) + serverUrl;//此时serverUrl以"/"为第一个字符。
						}
						else if (serverUrl.IndexOf(":") < 0)
						{
							serverUrl = masterUrl + _applicationPath + serverUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = serverUrl;
						HttpContext.Current.Application["adminserverkey"] = configXml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configXml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// The next-client URL is refreshed whenever it is missing, even if the server
					// URL, key and vector were already cached.
					HttpContext.Current.Application["adminservernextclienturl"] = configXml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}

				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverUrl = configXml.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = masterUrl + _applicationPath;
						}
						else if (serverUrl[0] == '/')
						{
							string hostUrl = masterUrl.Substring(masterUrl.IndexOf("://") + 3);
							serverUrl = masterUrl.Substring(0, masterUrl.IndexOf("://") + 3) + hostUrl.Substring(0, hostUrl.IndexOf('/')) + serverUrl;//此时serverUrl以"/"为第一个字符。
						}
						else if (serverUrl.IndexOf(":") < 0)
						{
							serverUrl = masterUrl + _applicationPath + serverUrl;
						}
						HttpContext.Current.Application["userserverurl"] = serverUrl;
						HttpContext.Current.Application["userserverkey"] = configXml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configXml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = configXml.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}

				if (CurrentContext.GetApplication("cmsurl") == null)
				{
					HttpContext.Current.Application["cmsurl"] = masterUrl + _applicationPath;
				}

				HttpContext.Current.Application["cmsadminurl"] = masterUrl;
			}
			result.Append("\r\n");
			// The `site` cookie is rewritten only when the query site or channel differs from what
			// it already holds.
			if (QueryStringsiteid != null)
			{
				// The cookie stores the selected site under `id`, and each site's channel under a
				// key equal to that site id.
				if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") || (QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid) || QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
				{
					HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
					if (cookie == null)
					{
						cookie = new HttpCookie("site");
					}

					// Set the application path.
					cookie.Path = HttpContext.Current.Request.ApplicationPath;

					// Calculate the expiration date.
					cookie.Expires = DateTime.Now.AddDays(100.0);

					// Set the properties.
					if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
					{
						cookie["id"] = QueryStringsiteid;
					}
					if (QueryStringchannelid != null)
					{
						cookie[QueryStringsiteid] = QueryStringchannelid;
					}
					// When both `channelid` and `_channelid` are present, `_channelid` is written
					// last and wins.
					if (QueryString_channelid != null)
					{
						cookie[QueryStringsiteid] = QueryString_channelid;
					}

					//Add the cookie.
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
		/// <summary>
		/// Makes sure the session holds an admin account id; otherwise it either restores one from
		/// the account cookie or ends the response with a redirect.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// The cookie data is decrypted, then re-encrypted with the current time
						// appended using the same key and vector, and sent to the admin server's
						// `relogin` action.
						string accountData = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						string reloginData = LordaTor.Security.AESEncrypt(accountData + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string reloginResult = string.Empty;
						reloginResult = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
						// A non-empty reply is read as `id,fullname`. The first field must parse
						// as an int, or the catch below handles it as a failed login.
						if (reloginResult != string.Empty)
						{
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// Failed relogin replaces the account cookie with an empty HttpOnly
							// one for the parent domain, then sends script that moves the top
							// window to the login page. The backurl points at this admin's
							// `index.html`.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							// When the host is not an IP address and has at least two
							// labels, the domain is the last two labels. For example,
							// "cms.example.com" gives ".example.com". Otherwise the domain is
							// empty.
							cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1 ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
							cookie.Path = "/";
							cookie.Expires = DateTime.Now.AddDays(1.0);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Any exception during decrypt, request or parse is handled like an empty
						// reply: the cookie is cleared and the browser is redirected to login.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1 ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
						cookie.Path = "/";
						cookie.Expires = DateTime.Now.AddDays(1.0);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// Without a session or account cookie, the browser goes straight to login.
					HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}
		/// <summary>
		/// Lists sites under `_parentid` for the session's account; the session id must already be
		/// set by `Control2`, and a missing or non-numeric parent id makes `int.Parse` throw.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			_dataTable1 = LordaTor.CMS.BLL.Utility.GetManagerSiteTop((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryString_parentid));
			if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n");
				// The first row is written without a leading comma and every later row with one.
				// `maxIndex` is the index plus count minus one, capped at the count, so the inner
				// loop takes all remaining rows and the outer loop runs once. With 3 rows, row 0
				// uses `Row1`, then rows 1 and 2 use `Row2`, giving `[..],[..],[..]`.
				_dataTable1Rows1RowIndex = 0;
				while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
				{
					result.Append("\r\n");
					DataTable1Rows1Row1(result);
					_dataTable1Rows1RowIndex++;
					result.Append("\r\n");
					int maxIndex = _dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1);
					if (maxIndex > _dataTable1.Rows.Count)
						maxIndex = _dataTable1.Rows.Count;
					while (_dataTable1Rows1RowIndex < maxIndex)
					{
						DataTable1Rows1Row2(result);
						_dataTable1Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}

			// The table is released right after rendering, so `Dispose` usually finds nothing
			// left.
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
		}
		/// <summary>
		/// Each entry is a script array: id, quoted name, child count, link to this site's
		/// deleted-article list, and two icon names.
		/// </summary>
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append(@"[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
			result.Append(@",'");
			// FullName is HTML-encoded and JavaScript-escaped before going inside the single
			// quotes.
			result.Append(HtmlEncode1());
			result.Append(@"',");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"]);
			result.Append(@",'listdeletedarticle.ashx?siteid=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
			result.Append(@"','site.gif','site.gif']");
		}

		private string HtmlEncode1()
		{
			System.Text.StringBuilder htmlString = new System.Text.StringBuilder();
			htmlString.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"]);
			return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(htmlString.ToString()));
		}
		private void DataTable1Rows1Row2(StringBuilder result)
		{
			result.Append(@",[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
			result.Append(@",'");
			result.Append(HtmlEncode2());
			result.Append(@"',");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"]);
			result.Append(@",'listdeletedarticle.ashx?siteid=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"]);
			result.Append(@"','site.gif','site.gif']");
		}

		private string HtmlEncode2()
		{
			System.Text.StringBuilder htmlString = new System.Text.StringBuilder();
			htmlString.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"]);
			return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(htmlString.ToString()));
		}
		/// <summary>
		/// Emits the ancestor path of site `_id` as comma-separated ids, e.g. `1,4,9`, using the
		/// same first-row and remaining-rows split as `DataTable1`. A missing or non-numeric `_id`
		/// makes `int.Parse` throw.
		/// </summary>
		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order = "";
			_dataTable2 = LordaTor.CMS.BLL.Utility.GetSitePath(int.Parse(QueryString_id));
			if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
			{
				result.Append("\r\n");
				_dataTable2Rows1RowIndex = 0;
				while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
				{
					result.Append("\r\n");
					DataTable2Rows1Row1(result);
					_dataTable2Rows1RowIndex++;
					result.Append("\r\n");
					int maxIndex = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);
					if (maxIndex > _dataTable2.Rows.Count)
						maxIndex = _dataTable2.Rows.Count;
					while (_dataTable2Rows1RowIndex < maxIndex)
					{
						DataTable2Rows1Row2(result);
						_dataTable2Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}

			if (_dataTable2 != null)
			{
				_dataTable2.Dispose();
				_dataTable2 = null;
			}
		}
		private void DataTable2Rows1Row1(StringBuilder result)
		{
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]);
		}
		private void DataTable2Rows1Row2(StringBuilder result)
		{
			result.Append(@",");
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"]);
		}
	} // Class
} // Namespace
