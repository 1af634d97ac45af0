/*
 * Builds a site's file-server menu for the CMS admin. The output is either a full HTML tree page
 * or, when _action=getchildren, a bracketed list of server nodes. The caller fills the public
 * QueryString and Form fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load,
 * which merges the watermark mode, clears Result and runs Control1, Control2 and DataRow1 in that
 * order. Control1 caches server URLs in application state and syncs the "site" cookie; Control2
 * uses those cached values to restore the admin session or send the browser to login; DataRow1
 * renders from the site row and two tables.
 */
#region Using directives
using System;
using System.Xml;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using LordaTor.CMS;
using LordaTor.CMS.BLL;
using LordaTor.BSDevelop.BLL;
using LordaTor.BSDevelop.Web;
using LordaTor.CMSArticle.BLL;
using LordaTor.AdminServer.BLL;
using LordaTor.CMSQuote.BLL;
using LordaTor.FileServer.BLL;
#endregion

namespace LordaTor.CMS.Web.admin
{
	using DateTime = System.DateTime;
	using Convert = System.Convert;
	/// <summary>
	/// Holds per-request state in instance fields, so one instance serves one generation at a time;
	/// Dispose releases any tables still held when rendering did not reach its end.
	/// </summary>
	public class filecentermenu2 : IDisposable
	{
		#region QueryString

		/// <summary>
		/// Request values supplied by the caller; null means the parameter was absent. GetBaseUrl
		/// and GetUrl carry siteid, channelid, selectedid and the watermark mode into links;
		/// _channelid only affects the site cookie and _action only selects the output form.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryStringselectedid;
		public string QueryStringwatermarkmode;

		#endregion

		#region Form

		/// <summary>
		/// Posted watermarkmode values; when present Load joins them with commas and they replace
		/// the query-string value.
		/// </summary>
		public string[] Formwatermarkmode;

		#endregion

		#region private variable

		/// <summary>
		/// Effective watermark mode after Load merges query and form; links use this rather than
		/// QueryStringwatermarkmode.
		/// </summary>
		private string _requestwatermarkmode;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// True for GenerateStaticPage, where GetUrl builds a file name instead of a query string.
		/// </summary>
		private bool _isStaticMode;
		/// <summary>
		/// Whether the caller gave its own base file name; without one GetUrl appends each
		/// parameter name and value to "filecentermenu2".
		/// </summary>
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		private string _Url;
		private DataRow _dataRow1;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		/// <summary>
		/// Row cursor shared between DataTable1 and its row writers, which read the current row
		/// through it rather than through a parameter.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private int _dataTable2Rows1RowIndex;
		/// <summary>
		/// Watermark mode embedded in each server node link; set from application.config only when
		/// no mode was requested.
		/// </summary>
		private int _defaultWatermarkMode;

		#endregion

		/// <summary>
		/// Output buffer returned by both Generate methods; the same instance is reused and Load
		/// empties it before each run, so content from a previous run is lost.
		/// </summary>
		public StringBuilder Result = new StringBuilder(3087);

		/// <summary>
		/// The directory path prefixes the handler URL built by GetBaseUrl, and the physical path
		/// locates application.config.
		/// </summary>
		public filecentermenu2(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}

		~filecentermenu2()
		{
			Dispose(false);
		}

		/// <summary>
		/// Disposes whichever of the site row's table and the two tables are still held; each
		/// renderer nulls its own after use, so after a run that completes the HTML page nothing is
		/// left here.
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

		/// <summary>
		/// Renders with links as query strings relative to the current handler.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}

		/// <summary>
		/// fileName comes from GetUrl(null, null) after rendering, so it reflects the request
		/// fields. With no base name, siteid "5" and extension ".html" it is
		/// "filecentermenu2siteid5.html".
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
				_generateBaseFileName = "filecentermenu2";
			}
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);

			return Result;
		}

		/// <summary>
		/// The form value is applied after the query-string value so it wins; _Url must be computed
		/// after this merge because GetBaseUrl reads _requestwatermarkmode.
		/// </summary>
		private void Load()
		{
			if (QueryStringwatermarkmode != null)
			{
_requestwatermarkmode = QueryStringwatermarkmode;
			}
			if (Formwatermarkmode != null)
			{
_requestwatermarkmode = String.Join(",", Formwatermarkmode);
			}
			_Url = GetBaseUrl(null);
			StringBuilder result = Result;
			if (result.Length > 0)
				result.Remove(0, result.Length);
			// Control1 must run before Control2, because Control2 reads adminserverkey,
			// adminservervector, adminserverurl and cmsadminurl from application state, which
			// Control1 fills on first use.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			DataRow1(result);
		}

		/// <summary>
		/// Returns the handler URL with every known parameter except key, ending in "&amp;" when
		/// any was added so one more name=value pair can be appended. Example: siteid "5" and
		/// channelid "a b" with key null give directoryPath +
		/// "filecentermenu2.ashx?siteid=5&amp;channelid=a+b&amp;". siteid is appended without URL
		/// encoding, unlike the others.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string result = _directoryPath + "filecentermenu2.ashx?";
			bool isFirstParam = true;
			if (key != "siteid" && QueryStringsiteid != null)
			{
				isFirstParam = false;
				result += "siteid=" + QueryStringsiteid;
			}
			if (key != "channelid" && QueryStringchannelid != null)
			{
				if (isFirstParam)
				{
					isFirstParam = false;
					result += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					result += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if (key != "selectedid" && QueryStringselectedid != null)
			{
				if (isFirstParam)
				{
					isFirstParam = false;
					result += "selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
				}
				else
				{
					result += "&selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
				}
			}
			if (key != "watermarkmode" && _requestwatermarkmode != null)
			{
				if (isFirstParam)
				{
					isFirstParam = false;
					result += "watermarkmode=" + HttpUtility.UrlEncode(_requestwatermarkmode);
				}
				else
				{
					result += "&watermarkmode=" + HttpUtility.UrlEncode(_requestwatermarkmode);
				}
			}
			if (!isFirstParam)
			{
				result += "&";
			}

			return result;
		}

		/// <summary>
		/// Builds a link where parameter key takes value, or is dropped when value is null, and the
		/// others keep their request values. Active mode returns a query string starting with "?";
		/// static mode returns a file name.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string result;
			if (_isStaticMode)
			{
				result = _generateBaseFileName;
				if (_hasBaseFileName)
				{
					// With a caller base name the parameters are ignored: key null yields the base
					// plus extension, and a base that is empty or ends in "/" gets "index" first,
					// so "out/" becomes "out/index" plus extension.
					if (key == null)
					{
						if (result == "" || result[result.Length - 1] == '/')
							result += "index";
						result += _generateFileExtension;
					}
					else if (value == null)
					{
						if (result == "" || result[result.Length - 1] == '/')
							result += "index";
					}
					else if (result == "")
					{
						result = ".";
					}
					else if (result[result.Length - 1] != '/')
					{
						result += _generateFileExtension;
					}
				}
				else
				{
					// Without a base name, names and values are concatenated with no separators
					// and empty values are skipped, e.g. siteid 5 and channelid 3 give
					// "filecentermenu2siteid5channelid3".
					if (key == "siteid")
					{
						if (value != null)
						{
							result += "siteid" + value;
						}
					}
					else if (!String.IsNullOrEmpty(QueryStringsiteid))
					{
						result += "siteid" + QueryStringsiteid;
					}
					if (key == "channelid")
					{
						if (value != null)
						{
							result += "channelid" + HttpUtility.UrlEncode(value);
						}
					}
					else if (!String.IsNullOrEmpty(QueryStringchannelid))
					{
						result += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
					}
					if (key == "selectedid")
					{
						if (value != null)
						{
							result += "selectedid" + HttpUtility.UrlEncode(value);
						}
					}
					else if (!String.IsNullOrEmpty(QueryStringselectedid))
					{
						result += "selectedid" + HttpUtility.UrlEncode(QueryStringselectedid);
					}
					if (key == "watermarkmode")
					{
						if (value != null)
						{
							result += "watermarkmode" + HttpUtility.UrlEncode(value);
						}
					}
					else if (!String.IsNullOrEmpty(_requestwatermarkmode))
					{
						result += "watermarkmode" + HttpUtility.UrlEncode(_requestwatermarkmode);
					}
					// The extension is left off only when a key is given with a null value.
					if (key == null || value != null)
					{
						result += _generateFileExtension;
					}
				}
				return result;
			}
			// Same parameter order as GetBaseUrl but with no trailing "&"; if nothing is added the
			// result is just "?".
			result = "?";
			bool isFirstParam = true;
			if (key == "siteid")
			{
				if (value != null)
				{
					isFirstParam = false;
					result += "siteid=" + value;
				}
			}
			else if (QueryStringsiteid != null)
			{
				isFirstParam = false;
				result += "siteid=" + QueryStringsiteid;
			}
			if (key == "channelid")
			{
				if (value != null)
				{
					if (isFirstParam)
					{
						isFirstParam = false;
						result += "channelid=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						result += "&channelid=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (QueryStringchannelid != null)
			{
				if (isFirstParam)
				{
					isFirstParam = false;
					result += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					result += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if (key == "selectedid")
			{
				if (value != null)
				{
					if (isFirstParam)
					{
						isFirstParam = false;
						result += "selectedid=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						result += "&selectedid=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (QueryStringselectedid != null)
			{
				if (isFirstParam)
				{
					isFirstParam = false;
					result += "selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
				}
				else
				{
					result += "&selectedid=" + HttpUtility.UrlEncode(QueryStringselectedid);
				}
			}
			if (key == "watermarkmode")
			{
				if (value != null)
				{
					if (isFirstParam)
					{
						isFirstParam = false;
						result += "watermarkmode=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						result += "&watermarkmode=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (_requestwatermarkmode != null)
			{
				if (isFirstParam)
				{
					isFirstParam = false;
					result += "watermarkmode=" + HttpUtility.UrlEncode(_requestwatermarkmode);
				}
				else
				{
					result += "&watermarkmode=" + HttpUtility.UrlEncode(_requestwatermarkmode);
				}
			}
			return result;
		}

		private void Control1(StringBuilder result)
		{
			// Setup runs only while "cmsadminurl" is missing from application state; that key is
			// written last, so a run that fails partway is repeated on the next request.
			if (CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string applicationURL = HttpContext.Current.Request.Url.AbsoluteUri;
				if (applicationURL.IndexOf('?') > -1)
				{
					applicationURL = applicationURL.Substring(0, applicationURL.IndexOf('?'));
				}
				applicationURL = applicationURL.Substring(0, applicationURL.LastIndexOf('/') + 1);

				XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");

				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string url = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (url == "") {
							url = applicationURL + _applicationPath;
						} else if (url[0] == '/') {
							string hostPart = applicationURL.Substring(applicationURL.IndexOf("://")+3);
							url = applicationURL.Substring(0, applicationURL.IndexOf("://")+3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
						} else if (url.IndexOf(":") < 0) {
							url = applicationURL + _applicationPath + url;
						}
						HttpContext.Current.Application["adminserverurl"] = url;
						HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// The next-client URL is cached whenever it is missing, even if the server URL
					// was already present, so each value is checked separately.
					HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						// Same resolution as for the admin server, applied to the userserver
						// element.
						string url = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (url == "") {
							url = applicationURL + _applicationPath;
						} else if (url[0] == '/') {
							string hostPart = applicationURL.Substring(applicationURL.IndexOf("://")+3);
							url = applicationURL.Substring(0, applicationURL.IndexOf("://")+3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
						} else if (url.IndexOf(":") < 0) {
							url = applicationURL + _applicationPath + url;
						}
						HttpContext.Current.Application["userserverurl"] = url;
						HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("cmsurl") == null)
				{
					HttpContext.Current.Application["cmsurl"] = applicationURL + _applicationPath;
				}
				HttpContext.Current.Application["cmsadminurl"] = applicationURL;
			}
			result.Append("\r\n");
			// The "site" cookie remembers the last site id and, under a key equal to that id, the
			// last channel; it is rewritten only when the request differs from what the cookie
			// holds.
			if (QueryStringsiteid != null)
			{
				if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") || QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid) || QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid))
				{
					HttpCookie siteCookie = HttpContext.Current.Request.Cookies["site"];
					if (siteCookie == null)
					{
						siteCookie = new HttpCookie("site");
					}
					siteCookie.Path = HttpContext.Current.Request.ApplicationPath;
					siteCookie.Expires = DateTime.Now.AddDays(100);
					if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
					{
						siteCookie["id"] = QueryStringsiteid;
					}
					if (QueryStringchannelid != null)
					{
						siteCookie[QueryStringsiteid] = QueryStringchannelid;
					}
					if (QueryString_channelid != null)
					{
						// Written after channelid, so _channelid wins when both are given.
						siteCookie[QueryStringsiteid] = QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(siteCookie);
				}
			}
		}

		/// <summary>
		/// Ensures the session has an admin account. With no session id it tries to restore one
		/// from the "adminserveraccount" cookie; with no cookie it redirects the top window to the
		/// admin server's login page and ends the response.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted cookie data is re-encrypted with the current time appended
						// and sent to login.ashx with _action=relogin, using the key and vector
						// Control1 cached.
						string reloginData = LordaTor.Security.AESEncrypt(data + "," + DateTime.Now, CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string reloginResult = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?" + "_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
						if (reloginResult != "")
						{
							// A non-empty reply is read as "id,fullname"; a non-numeric id or a
							// reply with fewer than two fields throws into the catch below.
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new Char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new Char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// An empty reply and any failure in the try block take the same path:
							// the account cookie is replaced with a valueless one, then the
							// browser is sent to login with cmsadminurl plus "index.html" as the
							// return address.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] adminserverdomainlist = HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
							// For a DNS host with at least two labels the cookie domain is the
							// last two, so "cms.example.com" gives ".example.com"; IP hosts and
							// single-label hosts get an empty domain.
							adminserveraccountCookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && adminserverdomainlist.Length > 1 ? "." + adminserverdomainlist[adminserverdomainlist.Length-2] + "." + adminserverdomainlist[adminserverdomainlist.Length-1] : "";
							adminserveraccountCookie.Path = "/";
							adminserveraccountCookie.Expires = DateTime.Now.AddDays(1);
							adminserveraccountCookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
							HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] adminserverdomainlist = HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
						adminserveraccountCookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && adminserverdomainlist.Length > 1 ? "." + adminserverdomainlist[adminserverdomainlist.Length-2] + "." + adminserverdomainlist[adminserverdomainlist.Length-1] : "";
						adminserveraccountCookie.Path = "/";
						adminserveraccountCookie.Expires = DateTime.Now.AddDays(1);
						adminserveraccountCookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
						HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
						HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						HttpContext.Current.Response.End();
				}
			}
		}

		/// <summary>
		/// QueryStringsiteid must be a number, since int.Parse throws on null or other text.
		/// Nothing is added when no site row is found.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
			if (_dataRow1 != null)
			{
				result.Append("\r\n");
				// getchildren returns a bracketed list of server nodes instead of the page, then
				// ends the response, so the page markup below is not reached.
				if (QueryString_action == "getchildren")
				{
					result.Append("\r\n");
					result.Append("\r\n");
					// Only when no watermark mode was requested is the default read from the
					// upload element of application.config; otherwise the field keeps its existing
					// value, 0 on a new instance.
					if (_requestwatermarkmode == null)
					{
						XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
						_defaultWatermarkMode = int.Parse(configDocument.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);
					}
					result.Append("\r\n[\r\n");
					DataTable1(result);
					result.Append("\r\n]\r\n");
					HttpContext.Current.Response.End();
					result.Append("\r\n");
				}
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n<script>IsRely=false;</script>\r\n</head>\r\n<body>\r\n");
				DataTable2(result);
				result.Append("\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nbaseurl = \"");

result.Append(_Url);

				// openedID starts at 3 and is replaced by the id stored under "server" plus siteid
				// in the site cookie, but only when no selectedid was requested and that entry
				// parses as an integer.
				result.Append("\";\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"main\";\r\nmenu.config.openedID=3;\r\n");
				int openedServerId;
				if (QueryStringselectedid == null && int.TryParse(CurrentContext.GetCookie("site", "server" + QueryStringsiteid), out openedServerId))
				{
					result.Append("\r\nmenu.config.openedID=");
					result.Append(openedServerId);
					result.Append(";\r\n");
				}
				result.Append("\r\nmenu.add(0,-1,\"");
				// The site name goes into a double-quoted script string: HtmlEncode turns double
				// quotes into entities, and backslashes are doubled before CR and LF are escaped
				// so the backslashes added for them are not doubled again.
				result.Append(HttpUtility.HtmlEncode(_dataRow1["FullName"].ToString()).Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n"));
				result.Append("\",false);\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>\r\n");
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}

		/// <summary>
		/// Writes the servers for the session account and site as comma-separated nodes; the
		/// session id must be set, which Control2 ensures, or the cast throws.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			_dataTable1 = LordaTor.FileServer.BLL.Utility.GetEditorServerTop((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid));
			if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n");
				_dataTable1Rows1RowIndex = 0;
				while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
				{
					result.Append("\r\n");
					DataTable1Rows1Row1(result);
					_dataTable1Rows1RowIndex++;
					result.Append("\r\n");
					// The first row is written without a leading comma; this loop writes the rest
					// with one. Its bound is min(index + Rows.Count - 1, Rows.Count), which equals
					// Rows.Count here, so with 3 rows it writes rows 1 and 2 and the while loop
					// then ends.
					for (int _dataTable1RowsIndex = _dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1), count = _dataTable1RowsIndex <= _dataTable1.Rows.Count ? _dataTable1RowsIndex : _dataTable1.Rows.Count; _dataTable1Rows1RowIndex < count; _dataTable1Rows1RowIndex++)
					{
						DataTable1Rows1Row2(result);
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
		}

		/// <summary>
		/// Writes one node as
		/// [id,'name',0,'listfile.ashx?siteid=..&amp;serverid=id&amp;watermarkmode=mode','server.gif','server.gif'].
		/// </summary>
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append("[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(",'");
			result.Append(HtmlEncode1());
			result.Append("',0,'listfile.ashx?siteid=");

result.Append(QueryStringsiteid);

			result.Append("&serverid=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("&watermarkmode=");
			result.Append(_defaultWatermarkMode);
			result.Append("','server.gif','server.gif']");
		}

		/// <summary>
		/// Reads the current row's FullName and HTML-encodes it for the node label.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.HtmlEncode(
				result.ToString());
		}

		/// <summary>
		/// Same node as DataTable1Rows1Row1 but prefixed with a comma, for each row after the
		/// first.
		/// </summary>
		private void DataTable1Rows1Row2(StringBuilder result)
		{
			result.Append(",[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(",'");
			result.Append(HtmlEncode2());
			result.Append("',0,'listfile.ashx?siteid=");

result.Append(QueryStringsiteid);

			result.Append("&serverid=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("&watermarkmode=");
			result.Append(_defaultWatermarkMode);
			result.Append("','server.gif','server.gif']");
		}

		private string HtmlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.HtmlEncode(
				result.ToString());
		}

		/// <summary>
		/// Loads rows from GetEditorSiteTop for the session account and, through the same
		/// first-row-then-rest loop as DataTable1, writes at most one toggle image, because only
		/// the first row reaches DataTable2Rows1Row1.
		/// </summary>
		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order = "";
			_dataTable2 = LordaTor.CMS.BLL.Utility.GetEditorSiteTop((int)CurrentContext.GetSession("adminserveraccountid"), 0, 1);
			if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
			{
				result.Append("\r\n");
				_dataTable2Rows1RowIndex = 0;
				while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
				{
					DataTable2Rows1Row1(result);
					_dataTable2Rows1RowIndex++;
					for (int _dataTable2RowsIndex = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1), count = _dataTable2RowsIndex <= _dataTable2.Rows.Count ? _dataTable2RowsIndex : _dataTable2.Rows.Count; _dataTable2Rows1RowIndex < count; _dataTable2Rows1RowIndex++)
					{
						DataTable2Rows1Row2(result);
					}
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
			// The image appears when there are several rows or the first row's ChildCount is above
			// zero.
			if (_dataTable2.Rows.Count > 1 || Convert.ToInt32(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ChildCount"]) > 0)
			{
				result.Append("<img src=\"images/closemenu.gif\" class=\"rely\" onclick=\"Rely(this);return false;\"/>");
			}
		}

		/// <summary>
		/// Called for each row after the first and writes nothing.
		/// </summary>
		private void DataTable2Rows1Row2(StringBuilder result)
		{
		}
	}
}
