/*
 * Renders the server tree page for one site in the admin area. It first fills application-wide
 * server URLs from application.config and updates the site cookie. It then restores the admin
 * login from a cookie or redirects to the login page. Finally it writes either a bracketed list of
 * server rows for a getchildren request, or an XHTML page that builds a dTree menu. Callers set
 * the public QueryString fields, then call GenerateActivePage or GenerateStaticPage; both run Load
 * and return the shared Result builder. Load's steps must run in order, because each later step
 * reads application and session values that the earlier ones write.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.IO;
using System.Xml;
using System.Web;


using LordaTor;
using LordaTor.WebUtility;
using LordaTor.AdminServer.BLL;
using LordaTor.CMS.BLL;
using LordaTor.FileServer.BLL;

namespace LordaTor.CMS.Web.admin
{
	using DateTime = System.DateTime;
	using Convert = System.Convert;
	public class deployservermenu2 :IDisposable
	{
		/// <summary>
		/// Request values copied in by the caller, where null means the parameter was absent.
		/// QueryStringsiteid must hold an integer whenever DataRow1 runs, because it and DataTable1
		/// pass it to int.Parse, which throws on null or non-numeric text.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		/// <summary>
		/// QueryString_channelid is written to the site cookie after QueryStringchannelid, so its
		/// value wins when both are given. QueryString_action equal to "getchildren" makes DataRow1
		/// emit only the server list and end the response.
		/// </summary>
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryStringselectedid;

		/// <summary>
		/// _applicationPath is appended to the request's directory URL to form the default server
		/// and cms URLs in Control1. _directoryPath prefixes the handler name in GetBaseUrl.
		/// </summary>
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;

		/// <summary>
		/// Set by GenerateActivePage or GenerateStaticPage before Load runs, and read by GetUrl to
		/// choose between a file name and a query string.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;

		/// <summary>
		/// Base link computed at the start of Load and written into the page script as the dTree
		/// baseurl.
		/// </summary>
		private string _Url;
		/// <summary>
		/// The current row index lives in these fields, not in a local, so the per-row writers and
		/// HtmlEncode1/HtmlEncode2 can read the row that the loops in DataTable1 and DataTable2 are
		/// on.
		/// </summary>
		private DataRow _dataRow1;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		private Int32 _dataTable1Rows1RowIndex;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private Int32 _dataTable2Rows1RowIndex;

		/// <summary>
		/// Reused across calls to Generate*, and Load empties it before writing, so only one call's
		/// output is ever held at a time.
		/// </summary>
		public StringBuilder Result = new StringBuilder(2838);

		public deployservermenu2(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}

		~deployservermenu2()
		{
			Dispose(false);
		}

		/// <summary>
		/// The render methods free the site row's table and both lists on their normal path. These
		/// fields are therefore only still set when a step stopped early. For example, Response.End
		/// in the getchildren branch of DataRow1 runs before _dataRow1 is cleared.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataRow1 != null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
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

		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}

		/// <summary>
		/// fileName is built after Load with no key, so it carries every nonempty query value plus
		/// the extension. With baseFileName null, siteid "3" and extension ".html", the name is
		/// deployservermenu2siteid3.html.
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
				_generateBaseFileName = "deployservermenu2";
			}
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}

		private void Load()
		{
			// Built only from the query fields, so it is ready before any step below writes
			// output.
			_Url = GetBaseUrl(null);
			StringBuilder result = Result;
			if (result.Length > 0) result.Remove(0, result.Length);

			Control1(result);result.Append("\r\n");

			Control2(result);result.Append("\r\n");

			// Only account id 10001 gets past this point; any other id has a message appended and
			// the response ended. The int cast relies on the session value being present, which
			// Control2 ensures: it either stores an int or ends the response.
			if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001)
			{result.Append("\r\n没有权限\r\n");

			System.Web.HttpContext.Current.Response.End();result.Append("\r\n");
			}result.Append("\r\n");

			DataRow1(result);result.Append("\r\n");
		}

		/// <summary>
		/// Returns the handler path followed by the current siteid, channelid and selectedid,
		/// skipping the one named by key. For example, _directoryPath "admin/", siteid "3" and
		/// selectedid "7" give "admin/deployservermenu2.ashx?siteid=3&amp;selectedid=7&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseurl = _directoryPath + "deployservermenu2.ashx?";
			bool isFirst = true;

			if (key != "siteid" && QueryStringsiteid != null)
			{
				isFirst = false;
				baseurl += "siteid=" + QueryStringsiteid;
			}

			if (key != "channelid" && QueryStringchannelid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					baseurl += "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					baseurl += "&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}

			if (key != "selectedid" && QueryStringselectedid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					baseurl += "selectedid=" + System.Web.HttpUtility.UrlEncode(QueryStringselectedid);
				}
				else
				{
					baseurl += "&selectedid=" + System.Web.HttpUtility.UrlEncode(QueryStringselectedid);
				}
			}

			// The trailing "&" lets the script append "name=value" straight after a non-empty
			// query. With no parameters, the URL ends in "?" alone.
			if (!isFirst)
			{
				baseurl += "&";
			}
			return baseurl;
		}

		/// <summary>
		/// Builds a link to this page in which the parameter named by key takes value instead of
		/// its request value, or is dropped when value is null. A null key keeps every request
		/// value.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string url;

			if (_isStaticMode)
			{
				url = _generateBaseFileName;
				if (_hasBaseFileName)
				{
					if (key == null)
					{
						// An empty or directory-style base name becomes an index file, so "docs/"
						// with ".html" yields "docs/index.html".
						if (url == "" || url[url.Length - 1] == '/') url += "index";
						url += _generateFileExtension;
					}
					else if (value == null)
					{
						if (url == "" || url[url.Length - 1] == '/')  url += "index";
					}
					else if (url == "")
					{
						// When a key and value are given but the base name is empty, the link
						// points to the current directory.
						url = ".";
					}
					else if (url[url.Length - 1] != '/')
					{
						url += _generateFileExtension;
					}
				}
				else
				{
					// Without a base name, the file name is "deployservermenu2" followed by each
					// parameter name and value, with no separators. For example, key "selectedid"
					// with value "9" and siteid "3" gives "deployservermenu2siteid3selectedid9".
					// The extension is added only when key is null or a value is given.
					if (key == "siteid")
					{
						if (value != null) url += "siteid" + value;
					}
					else if (!string.IsNullOrEmpty(QueryStringsiteid))
					{
						url += "siteid" + QueryStringsiteid;
					}
					if (key == "channelid")
					{
						if (value != null) url += "channelid" + System.Web.HttpUtility.UrlEncode(value);
					}
					else if (!string.IsNullOrEmpty(QueryStringchannelid))
					{
						url += "channelid" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}
					if (key == "selectedid")
					{
						if (value != null) url += "selectedid" + System.Web.HttpUtility.UrlEncode(value);
					}
					else if (!string.IsNullOrEmpty(QueryStringselectedid))
					{
						url += "selectedid" + System.Web.HttpUtility.UrlEncode(QueryStringselectedid);
					}
					if (key == null || value != null) url += _generateFileExtension;
				}
				return url;
			}
			// Active mode returns only a query string. For example, siteid "3" with key
			// "selectedid" and value "9" gives "?siteid=3&selectedid=9", and key "siteid" with
			// value null drops siteid entirely.
			url = "?";
			bool isFirst = true;

			if (key == "siteid")
			{
				if (value != null)
				{
					isFirst = false;
					url += "siteid=" + value;
				}
			}
			else if (QueryStringsiteid != null)
			{
				isFirst = false;
				url += "siteid=" + QueryStringsiteid;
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
						url += "&channelid=" + System.Web.HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (QueryStringchannelid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					url += "&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}

			if (key == "selectedid")
			{
				if (value != null)
				{
					if (isFirst)
					{
						isFirst = false;
						url += "selectedid=" + System.Web.HttpUtility.UrlEncode(value);
					}
					else
					{
						url += "&selectedid=" + System.Web.HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (QueryStringselectedid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "selectedid=" + System.Web.HttpUtility.UrlEncode(QueryStringselectedid);
				}
				else
				{
					url += "&selectedid=" + System.Web.HttpUtility.UrlEncode(QueryStringselectedid);
				}
			}
			return url;
		}

		/// <summary>
		/// Runs its setup block only while the application value cmsadminurl is unset, and stores
		/// that value last. An exception partway through, such as a missing adminserver element,
		/// therefore leaves it unset, and the setup is retried on the next request.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string baseurl;

				baseurl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
				if (baseurl.IndexOf('?') > -1)
				{
					baseurl = baseurl.Substring(0, baseurl.IndexOf('?'));
				}
				baseurl = baseurl.Substring(0, baseurl.LastIndexOf('/') + 1);
				XmlDocument doc = IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");

				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						// serverurl may take one of four forms. Empty means the cms root; a
						// leading "/" means a path on the request's host; text without ":" means a
						// path relative to the cms root; anything else is used as an absolute URL.
						string serverurl = doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverurl == "")
						{
							serverurl = baseurl + _applicationPath;
						}
						else if (serverurl[0] == '/')
						{
							string host = baseurl.Substring(baseurl.IndexOf("://") + 3);
							serverurl = baseurl.Substring(0, baseurl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
						}
						else if (serverurl.IndexOf(":") < 0)
						{
							serverurl = baseurl + _applicationPath + serverurl;
						}
						System.Web.HttpContext.Current.Application["adminserverurl"] = serverurl;
						System.Web.HttpContext.Current.Application["adminserverkey"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["adminservervector"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is read whenever it is unset, even if serverurl, key and
					// vector were already cached by an earlier request.
					System.Web.HttpContext.Current.Application["adminservernextclienturl"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}

				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverurl = doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverurl == "")
						{
							serverurl = baseurl + _applicationPath;
						}
						else if (serverurl[0] == '/')
						{
							string host = baseurl.Substring(baseurl.IndexOf("://") + 3);
							serverurl = baseurl.Substring(0, baseurl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
						}
						else if (serverurl.IndexOf(":") < 0)
						{
							serverurl = baseurl + _applicationPath + serverurl;
						}
						System.Web.HttpContext.Current.Application["userserverurl"] = serverurl;
						System.Web.HttpContext.Current.Application["userserverkey"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["userservervector"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["userservernextclienturl"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}

				if (CurrentContext.GetApplication("cmsurl") == null)
				{
					System.Web.HttpContext.Current.Application["cmsurl"] = baseurl + _applicationPath;
				}
				System.Web.HttpContext.Current.Application["cmsadminurl"] = baseurl;
			}result.Append("\r\n");

			if (QueryStringsiteid != null)
			{
				// The cookie is rewritten only when the site id, or the channel stored under that
				// site id's key, differs from the request. This avoids sending a Set-Cookie header
				// on every request.
				if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") || (QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)) || (QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
				{
					HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
					if (cookie == null) cookie = new HttpCookie("site");
					// Scoped to the application path and kept for 100 days. The cookie holds the
					// last site id under "id" and each site's last channel under the site id.
					cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = DateTime.Now.AddDays(100);
					if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid) cookie["id"] = QueryStringsiteid;
					if (QueryStringchannelid != null) cookie[QueryStringsiteid] = QueryStringchannelid;
					if (QueryString_channelid != null) cookie[QueryStringsiteid] = QueryString_channelid;
					System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}

		/// <summary>
		/// Restores a missing admin session from the adminserveraccount cookie through the admin
		/// server's relogin call. On any failure, or when there is no cookie, it sends a script
		/// that moves the top frame to the login page, then ends the response.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string account = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted account text is re-encrypted with the current time
						// appended, using the same application key and vector read from
						// application.config in Control1.
						string data = Security.AESEncrypt(account + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);

						string reloginResult;
						// An empty reply means the relogin was refused. A successful reply is
						// expected to be "id,fullname".
						reloginResult = NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);
						if (reloginResult != "")
						{
							// Empty parts are removed before indexing. A reply with fewer than two
							// parts, or a non-integer first part, therefore throws and is handled
							// by the catch block.
							System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
							System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// Replaces the cookie with an empty one for the parent domain, then
							// redirects with a backurl to the cms admin index.html, so the user
							// returns there after logging in.
							System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hosts = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							// Sets the cookie on the last two host labels, e.g. "a.b.example.com"
							// gives ".example.com". The domain is left empty when the host has a
							// single label or is an IP address.
							cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1) ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
							cookie.Path = "/";
							cookie.Expires = DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
							System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							System.Web.HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Any exception from decryption, the HTTP request or parsing ends here,
						// with the same cookie replacement and redirect as an empty reply.
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hosts = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1) ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
						cookie.Path = "/";
						cookie.Expires = DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
						System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						System.Web.HttpContext.Current.Response.End();
					}
				}
				else
				{
					// No session and no cookie lead straight to the login redirect.
					System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					System.Web.HttpContext.Current.Response.End();
				}
			}
		}

		/// <summary>
		/// Writes nothing more when the site row is missing. For getchildren, it writes the server
		/// list in brackets and ends the response before the page markup. Otherwise it writes the
		/// frameset-doctype page whose script builds the tree.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
			if (_dataRow1 != null)
			{result.Append("\r\n");

			if (QueryString_action == "getchildren")
			{result.Append("\r\n[\r\n");

			DataTable1(result);result.Append("\r\n]\r\n");

			System.Web.HttpContext.Current.Response.End();result.Append("\r\n");
			}result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n<script>IsRely=false;</script>\r\n</head>\r\n<body>\r\n");

// DataTable2's output lands inside the body, before the tree container.
DataTable2(result);result.Append("\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\n");
			result.Append("baseurl = \"");
			result.Append(_Url);
			result.Append("\";\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"main\";\r\n");
			// A selectedid from the request takes priority. Only without one is the node
			// remembered in the site cookie under "server" plus the site id reopened.
			if (QueryStringselectedid == null && CurrentContext.GetCookie("site", "server" + QueryStringsiteid) != null)
			{
			result.Append("\r\nmenu.config.openedID=");
			result.Append(ScriptValue(CurrentContext.GetCookie("site", "server" + QueryStringsiteid)));
			result.Append(";\r\n");
			}
			result.Append("\r\n");
			if (QueryStringselectedid != null)
			{
			result.Append("\r\nmenu.config.selectedID=");
			result.Append(ScriptValue(QueryStringselectedid));
			result.Append(";\r\n");
			}
			result.Append("\r\nmenu.add(0,-1,\"");
			// The site name is HTML-encoded first, then escaped for the double-quoted script
			// string it sits in.
			result.Append(System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(_dataRow1["FullName"].ToString())));
			result.Append("\",false,\"addserver.ashx?siteid=");
			result.Append(QueryStringsiteid);
			// Freed here on the normal path, so Dispose finds nothing left to release.
			result.Append("\");\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>\r\n");_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}

		/// <summary>
		/// Integers are emitted as bare script numbers in invariant form, so "42" stays 42. Any
		/// other text becomes a quoted, escaped script string, so abc becomes "abc" with the quotes
		/// included.
		/// </summary>
		private static string ScriptValue(string value)
		{
			long number;
			if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number)) return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return System.Web.HttpUtility.JavaScriptStringEncode(value, true);
		}

		/// <summary>
		/// Writes one entry per server row for this account and site. Only the first row lacks a
		/// leading comma, which yields a valid list body between the brackets DataRow1 adds.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			_dataTable1 = LordaTor.FileServer.BLL.Utility.GetEditorServerTop((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid));
			if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
			{result.Append("\r\n");

			_dataTable1Rows1RowIndex = 0;
			while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
			{
				result.Append("\r\n");

				DataTable1Rows1Row1(result);
				_dataTable1Rows1RowIndex++;result.Append("\r\n");

				// After the first row, the index is 1 and count1 is Rows.Count. For 3 rows, the
				// loop writes rows 1 and 2 and leaves the index at 3, so the while loop ends after
				// one pass. A single row makes count1 1, and the loop body never runs.
				for (Int32 count1 = _dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1);(count1 > _dataTable1.Rows.Count) ? (_dataTable1Rows1RowIndex < _dataTable1.Rows.Count) : (_dataTable1Rows1RowIndex < count1);_dataTable1Rows1RowIndex++)
				{

				DataTable1Rows1Row2(result);
				}result.Append("\r\n");
			}result.Append("\r\n");
			}
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
		}

		/// <summary>
		/// Each entry is
		/// [id,'name',0,'updateserver.ashx?siteid=S&amp;id=id','server.gif','server.gif'], with the
		/// name HTML-encoded by HtmlEncode1.
		/// </summary>
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append("[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(",'");
			result.Append(HtmlEncode1());
			result.Append("',0,'updateserver.ashx?siteid=");
			result.Append(QueryStringsiteid);
			result.Append("&id=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("','server.gif','server.gif']");
		}
		private string HtmlEncode1()
		{
			StringBuilder sb=new StringBuilder();
			sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

		private void DataTable1Rows1Row2(StringBuilder result)
		{
			result.Append(",[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(",'");
			result.Append(HtmlEncode2());
			result.Append("',0,'updateserver.ashx?siteid=");
			result.Append(QueryStringsiteid);
			result.Append("&id=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("','server.gif','server.gif']");
		}
		private string HtmlEncode2()
		{
			StringBuilder sb=new StringBuilder();
			sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(sb.ToString());
		}

		/// <summary>
		/// Reads the account's sites with arguments 0 and 1 and uses them only to decide whether
		/// the collapse image is shown. The table is freed before returning.
		/// </summary>
		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order = "";
			_dataTable2 = LordaTor.CMS.BLL.Utility.GetEditorSiteTop((int)CurrentContext.GetSession("adminserveraccountid"), 0, 1);
			if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
			{result.Append("\r\n");

			_dataTable2Rows1RowIndex = 0;
			while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
			{
				DataTable2Rows1Row1(result);
				_dataTable2Rows1RowIndex++;

				// Same index handling as in DataTable1, so DataTable2Rows1Row1 is only called for
				// row 0.
				for (Int32 count1 = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);(count1 > _dataTable2.Rows.Count) ? (_dataTable2Rows1RowIndex < _dataTable2.Rows.Count) : (_dataTable2Rows1RowIndex < count1);_dataTable2Rows1RowIndex++)
				{

				DataTable2Rows1Row2(result);
				}
			}result.Append("\r\n");
			}
			if (_dataTable2 != null)
			{
				_dataTable2.Dispose();
				_dataTable2 = null;
			}
		}

		private void DataTable2Rows1Row1(StringBuilder result)
		{
			// Shows the image when the account has more than one site, or when its only site has a
			// ChildCount above zero.
			if (_dataTable2.Rows.Count > 1 || Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ChildCount"]) > 0)
			{result.Append("<img src=\"images/closemenu.gif\" class=\"rely\" onclick=\"Rely(this);return false;\"/>");
			}
		}

		private void DataTable2Rows1Row2(StringBuilder result)
		{

		}

	}
}
