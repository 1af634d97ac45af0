/*
 * Serves an admin navigation tree for statistics in one of two forms: a full HTML page that builds
 * a script tree, or, for the "getchildren" and "getlocation" actions, bracketed lists of site rows
 * or site IDs. The caller sets the public query-string fields, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load, which rebuilds the shared Result buffer. Load first runs
 * Control1, which caches server URLs from application.config in application state and syncs the
 * "site" cookie. It then runs Control2, which makes sure the session holds an admin account id,
 * either by re-logging in from a cookie or by redirecting to login and ending the response. Only
 * after that does it query data, and each action branch ends the response once its list is
 * appended.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using LordaTor.CMS.BLL;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    /// <summary>
    /// Builds the output of one request into Result, and holds two DataTables only while a list is
    /// being written, disposing each right after use.
    /// </summary>
    public class workstatisticscentermenu: IDisposable
    {
        /// <summary>
        /// Raw query-string values that the caller assigns before generating; a null means the
        /// parameter was absent, and GetBaseUrl and GetUrl treat null as "leave it out".
        /// </summary>
        public string QueryStringsiteid; 
        public string QueryStringchannelid; 
        public string QueryString_channelid; 
        public string QueryString_action; 
        public string QueryString_parentid; 
        public string QueryString_id;
        
        /// <summary>
        /// Constructor inputs: _applicationPath is appended to the admin directory URL in Control1,
        /// _physicalApplicationPath locates application.config, and _directoryPath prefixes
        /// GetBaseUrl.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;
        
        /// <summary>
        /// Static-generation settings set by GenerateStaticPage and read only by GetUrl;
        /// GenerateActivePage clears _isStaticMode so GetUrl builds query strings instead.
        /// </summary>
        private bool _isStaticMode = false;
        private bool _hasBaseFileName = false;
        private string _generateBaseFileName;
        private string _generateFileExtension;

		string _Url;

        /// <summary>
        /// Reused across calls; Load empties it first so a second generation does not append to the
        /// previous output.
        /// </summary>
        public StringBuilder Result = new StringBuilder(2205);	
        private DataTable _dataTable1;
        private string _dataTable1Order;
        /// <summary>
        /// Shared cursor between the DataTable1 loop and the row writers, which read the current
        /// row through it instead of taking a parameter.
        /// </summary>
        private int _dataTable1Rows1RowIndex;
        private DataTable _dataTable2;
        private string _dataTable2Order;
        private int _dataTable2Rows1RowIndex;
        
        

        public workstatisticscentermenu(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
        	_directoryPath = directoryPath;
        }
        
        ~workstatisticscentermenu()
        {
            Dispose(false);
        }
        /// <summary>
        /// Releases whichever data table is still held; normally DataTable1 and DataTable2 have
        /// already disposed and nulled their own.
        /// </summary>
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
        
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
			Load();
            return Result;
        }
        
        /// <summary>
        /// A null baseFileName switches GetUrl to the form that builds the name from parameter
        /// values; fileName is GetUrl(null, null), for example
        /// "workstatisticscentermenusiteid3.html" with siteid "3", no channelid and extension
        /// ".html".
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            if(baseFileName != null)
            {
            	_hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            else
            {
            	_hasBaseFileName = false;
                _generateBaseFileName = "workstatisticscentermenu";
            }
            _generateFileExtension = extension;
            Load();
            fileName = GetUrl(null, null);
            return Result;
        }
        
        private void Load()
        {
			_Url = GetBaseUrl(null);

			// Cleared in place rather than replaced, so the public Result reference the caller
			// holds keeps pointing at the current output.
			StringBuilder result = Result;
			if (result.Length > 0)
				result.Remove(0, result.Length);
				
			// Control1
Control1(result);
result.Append(@"
");

			// Control2
Control2(result);
result.Append(@"
");

			// Child-list request: DataTable1 emits the child sites of QueryString_parentid for the
			// signed-in account, wrapped in brackets, instead of the page.
			if (QueryString_action == "getchildren")
			{
				result.Append(@"
[
");

			// DataTable1
DataTable1(result);
result.Append(@"
]
");

				// HttpResponse.End stops further processing, so in this branch the HTML page below
				// is never appended.
				HttpContext.Current.Response.End();
				result.Append(@"
");
			}
result.Append(@"
");

			// Location request: DataTable2 emits the IDs from Utility.GetSitePath for
			// QueryString_id as a bracketed list.
			if (QueryString_action == "getlocation")
			{
				result.Append(@"
[
");

			// DataTable2
DataTable2(result);
result.Append(@"
]
");

				HttpContext.Current.Response.End();
				result.Append(@"
");
			}
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Frameset//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<link rel=""stylesheet"" href=""css/tree.css""/>
<script src=""js/utility.js""></script>
<script src=""js/tree.js""></script>
</head>
<body>
<div id=""dtree"" class=""dtree"">
<script type=""text/javascript"">
menu = new dTree(""menu"",""dtree"",""goods"");
menu.config.target=""main"";
");

			// Pre-opens the tree at the site last stored in the "site" cookie; a missing or
			// non-integer value simply omits the openedID setting.
			string openedSiteId = CurrentContext.GetCookie("site", "id");
			int openedId;
			if (openedSiteId != null && int.TryParse(openedSiteId, out openedId))
			{
				result.Append(@"
menu.config.openedID=");

			result.Append(openedId);
			result.Append(@";
");

			}
			result.Append(@"
menu.add(0,-1,""统计"",false);
menu.show();
menu.getChildren(0);
</script>
</div>
</body>
</html>");

        }
        
        /// <summary>
        /// Self-link with the current siteid and channelid, leaving out the one named by key and
        /// ending with "&amp;" when any parameter was added; siteid "3" and channelid "7" with key
        /// null give directoryPath + "workstatisticscentermenu.ashx?siteid=3&amp;channelid=7&amp;",
        /// and no parameters give "...ashx?".
        /// </summary>
        private string GetBaseUrl(string key)
        {
        	string url = _directoryPath + "workstatisticscentermenu.ashx?";
			bool question = true;
			if (key != "siteid" && QueryStringsiteid != null)
			{
				question = false;
				url += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
			}
			if (key != "channelid" && QueryStringchannelid != null)
			{
				if (question)
				{
					question = false;
					url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if (!question)
			{
				url += "&";
			}
			return url;
        }
        
        /// <summary>
        /// Produces either a static file name or a query string for the current parameters, with
        /// key replaced by value; a null value drops that parameter.
        /// </summary>
        private string GetUrl(string key, string value)
        {
			string url;
			if (_isStaticMode)
			{
				url = _generateBaseFileName;
				// With an explicit base name, the parameters never appear in the name; a trailing
				// "/" or an empty base gets "index", and the extension is added only for a full
				// name (key null) or a non-directory base when a value is given.
				if (_hasBaseFileName)
				{
					if (key == null)
					{
						if (url == "" || url[url.Length - 1] == '/')
						{
							url += "index";
						}
						url += _generateFileExtension;
					}
					else if (value == null)
					{
						if (url == "" || url[url.Length - 1] == '/')
						{
							url += "index";
						}
					}
					else if (url == "")
					{
						// An empty base with a key and value becomes "." so the link still points
						// at the current directory.
						url = ".";
					}
					else if (url[url.Length - 1] != '/')
					{
						url += _generateFileExtension;
					}
				}
				else
				{
					// Without a base name, parameter names and encoded values are concatenated
					// with no separators, for example "workstatisticscentermenu" + "siteid3" +
					// "channelid7".
					if (key == "siteid")
					{
						if (value != null)
						{
							url += "siteid" + HttpUtility.UrlEncode(value);
						}
					}
					else if (!String.IsNullOrEmpty(QueryStringsiteid))
					{
						url += "siteid" + HttpUtility.UrlEncode(QueryStringsiteid);
					}
					if (key == "channelid")
					{
						if (value != null)
						{
							url += "channelid" + HttpUtility.UrlEncode(value);
						}
					}
					else if (!String.IsNullOrEmpty(QueryStringchannelid))
					{
						url += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
					}
					// A key with a null value yields a prefix with no extension.
					if (key == null || value != null)
					{
						url += _generateFileExtension;
					}
				}
				return url;
			}

			// Dynamic mode returns only the query part: siteid "3" and key "channelid" with value
			// "9" give "?siteid=3&channelid=9", and no parameters give "?".
			string parm = "?";
			bool question = true;
			if (key == "siteid")
			{
				if (value != null)
				{
					question = false;
					parm += "siteid=" + HttpUtility.UrlEncode(value);
				}
			}
			else if (QueryStringsiteid != null)
			{
				question = false;
				parm += "siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
			}
			if (key == "channelid")
			{
				if (value != null)
				{
					if (question)
					{
						question = false;
						parm += "channelid=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						parm += "&channelid=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (QueryStringchannelid != null)
			{
				if (question)
				{
					question = false;
					parm += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					parm += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			return parm;
        }
        
        /// <summary>
        /// Runs application-wide setup once, then updates the "site" cookie; "cmsadminurl" is
        /// written last and serves as the done-marker, so if any step throws, setup is retried on
        /// the next request.
        /// </summary>
        private void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				if (url.IndexOf('?') > -1)
				{
					url = url.Substring(0, url.IndexOf('?'));
				}
				url = url.Substring(0, url.LastIndexOf('/') + 1);
				string file = _physicalApplicationPath + "application.config";
				XmlDocument config = ConfigFile.Read(file);
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = url + _applicationPath;
						}
						else if (serverUrl[0] == '/')
						{
							string hostPart = url.Substring(url.IndexOf("://") + 3);
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf(":") < 0)
						{
							serverUrl = url + _applicationPath + serverUrl;
						}
						// The key and vector stored here are what Control2 uses for AES on the
						// account cookie.
						HttpContext.Current.Application["adminserverurl"] = serverUrl;
						HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is read even when serverurl was already cached, since only its
					// own absence gates this block.
					HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Same resolution as the admin server, stored under the "userserver" keys.
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverUrl = config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
						{
							serverUrl = url + _applicationPath;
						}
						else if (serverUrl[0] == '/')
						{
							string hostPart = url.Substring(url.IndexOf("://") + 3);
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf(":") < 0)
						{
							serverUrl = url + _applicationPath + serverUrl;
						}
						HttpContext.Current.Application["userserverurl"] = serverUrl;
						HttpContext.Current.Application["userserverkey"] = config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("cmsurl") == null)
				{
					HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
				}
				HttpContext.Current.Application["cmsadminurl"] = url;
			}
			result.Append(@"
");

			if (QueryStringsiteid != null)
			{
				// The cookie is rewritten only when the requested site differs from the stored id,
				// or a given channel differs from the channel stored under that site's id.
				if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") || QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid) || QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid))
				{
					HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
					if (cookie == null)
					{
						cookie = new HttpCookie("site");
					}
					// The cookie holds "id" for the current site plus one sub-key per site id
					// holding that site's channel, scoped to the application path for 100 days.
					cookie.Path = HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = DateTime.Now.AddDays(100);
					if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
					{
						cookie["id"] = QueryStringsiteid;
					}
					if (QueryStringchannelid != null)
					{
						cookie[QueryStringsiteid] = QueryStringchannelid;
					}
					// Assigned after channelid, so _channelid wins when both are present.
					if (QueryString_channelid != null)
					{
						cookie[QueryStringsiteid] = QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}

		/// <summary>
		/// Guarantees "adminserveraccountid" is in session before DataTable1 casts it; every path
		/// that cannot set it writes a redirect script and ends the response.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// The cookie payload is decrypted, stamped with the current time and
						// re-encrypted, then sent to the admin server's relogin action.
						string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						string reloginData = LordaTor.Security.AESEncrypt(data + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string reloginResult = NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + @"login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
						if (reloginResult != "")
						{
							// The reply is read as "id,fullname" with empty pieces dropped, for
							// example "12,Admin" sets the id 12 and the name "Admin".
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							// Replaces the account cookie with an empty one scoped to the last two
							// host labels, so "cms.example.org" gives ".example.org"; an IP host
							// or a single label gets an empty domain.
							string[] serverDomain = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookieAdminServerAccount = new HttpCookie("adminserveraccount");
							cookieAdminServerAccount.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && serverDomain.Length > 1) ? "." + serverDomain[serverDomain.Length - 2] + "." + serverDomain[serverDomain.Length - 1] : "";
							cookieAdminServerAccount.Path = @"/";
							cookieAdminServerAccount.Expires = DateTime.Now.AddDays(1);
							cookieAdminServerAccount.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookieAdminServerAccount);
							// Redirects the top frame to the admin login with backurl set to the
							// admin index page, so that login returns here.
							HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Any exception in the relogin attempt, whether from decryption, the
						// request or parsing, gets the same cookie reset and redirect as an empty
						// reply.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] serverDomain = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookieAdminServerAccount = new HttpCookie("adminserveraccount");
						cookieAdminServerAccount.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && serverDomain.Length > 1) ? "." + serverDomain[serverDomain.Length - 2] + "." + serverDomain[serverDomain.Length - 1] : "";
						cookieAdminServerAccount.Path = @"/";
						cookieAdminServerAccount.Expires = DateTime.Now.AddDays(1);
						cookieAdminServerAccount.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookieAdminServerAccount);
						HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// No session and no account cookie: go straight to login.
					HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}

		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			// QueryString_parentid must be an integer string, or int.Parse throws before any row
			// is written.
			_dataTable1 = Utility.GetManagerSiteTop((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryString_parentid));
			if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
			{
				result.Append(@"
");

				_dataTable1Rows1RowIndex = 0;
				while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
				{
					result.Append(@"
");

						// DataTable1Rows1Row1
DataTable1Rows1Row1(result);
					_dataTable1Rows1RowIndex++;
					result.Append(@"
");

					// forEnd reaches the row count, so the inner loop writes every remaining row
					// and the while loop finishes in one pass; with 3 rows, row 0 is written
					// without a leading comma and rows 1 and 2 each get ",".
					int forEnd = _dataTable1Rows1RowIndex + (_dataTable1.Rows.Count - 1);
					if (forEnd > _dataTable1.Rows.Count)
						forEnd = _dataTable1.Rows.Count;
					for (; _dataTable1Rows1RowIndex < forEnd; _dataTable1Rows1RowIndex++)
					{
							// DataTable1Rows1Row2
DataTable1Rows1Row2(result);
					}
					result.Append(@"
");

				}
				result.Append(@"
");

			}
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
		}

		/// <summary>
		/// Writes one tree node as
		/// [ID,'name',ChildCount,'listeditorworkstatistics.ashx?siteid=ID','site.gif','site.gif'].
		/// </summary>
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append("[");
			
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			
			result.Append(",'");
			
			// FullName is HTML-encoded and script-escaped before being placed between the single quotes.
			result.Append(HtmlEncode1());
			result.Append("',");
			
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
			result.Append(",'listeditorworkstatistics.ashx?siteid=");
			
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("','site.gif','site.gif']");
		}

		/// <summary>
		/// HTML encoding runs first and JavaScript escaping last, so no quote left in the name can
		/// close the single-quoted literal.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder comparisonExpressionResult = new StringBuilder();
			comparisonExpressionResult.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(comparisonExpressionResult.ToString()));
		}

		/// <summary>
		/// Same node format as DataTable1Rows1Row1 with a leading comma, used for every row after
		/// the first.
		/// </summary>
		private void DataTable1Rows1Row2(StringBuilder result)
		{
			result.Append(",[");
			
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			
			result.Append(",'");
			
			result.Append(HtmlEncode2());
			result.Append("',");
			
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
			result.Append(",'listeditorworkstatistics.ashx?siteid=");
			
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append("','site.gif','site.gif']");
		}

		private string HtmlEncode2()
		{
			StringBuilder comparisonExpressionResult = new StringBuilder();
			comparisonExpressionResult.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(comparisonExpressionResult.ToString()));
		}

		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order = "";
			// QueryString_id must parse as an integer; the resulting rows are written as bare IDs,
			// for example "1,4,9".
			_dataTable2 = Utility.GetSitePath(int.Parse(QueryString_id));
			if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
			{
				result.Append(@"
");

				_dataTable2Rows1RowIndex = 0;
				while (_dataTable2.Rows.Count > _dataTable2Rows1RowIndex)
				{
					result.Append(@"
");

						// DataTable2Rows1Row1
DataTable2Rows1Row1(result);
					_dataTable2Rows1RowIndex++;
					result.Append(@"
");

					// The same single-pass split as in DataTable1: the first ID is written without
					// a comma, the rest with one.
					int forEnd = _dataTable2Rows1RowIndex + (_dataTable2.Rows.Count - 1);
					if (forEnd > _dataTable2.Rows.Count)
						forEnd = _dataTable2.Rows.Count;
					for (; _dataTable2Rows1RowIndex < forEnd; _dataTable2Rows1RowIndex++)
					{
							// DataTable2Rows1Row2
DataTable2Rows1Row2(result);
					}
					result.Append(@"
");

				}
				result.Append(@"
");

			}
			if (_dataTable2 != null)
			{
				_dataTable2.Dispose();
				_dataTable2 = null;
			}
		}

		/// <summary>
		/// Writes only the ID column of the current path row.
		/// </summary>
		private void DataTable2Rows1Row1(StringBuilder result)
		{
			
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		}

		private void DataTable2Rows1Row2(StringBuilder result)
		{
			result.Append(",");
			
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		}
    }
}
