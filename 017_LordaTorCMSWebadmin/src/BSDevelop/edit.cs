/*
 * Builds the admin edit page's responses for an ASP.NET handler. `GenerateActivePage` or
 * `GenerateStaticPage` sets the mode and calls `Load`. `Load` first caches the server URLs in
 * application state (`Control1`) and restores the login session from a cookie (`Control2`). It
 * then requires account id 10001 and dispatches on `QueryString_action` to write a site tree, a
 * channel tree, a site's natural language, an article id, or to generate the template-map DLL.
 * Every path ends the response. The caller sets the public query-string fields before generating;
 * a field is null when that parameter is absent.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.BSDevelop.BLL;
using LordaTor.BSDevelop.Web;
using LordaTor.CMS.BLL;
using LordaTor.CMS.Web;

namespace LordaTor.CMS.Web.admin.BSDevelop
{
	using DateTime = System.DateTime;
	public class edit: IDisposable
	{
		/// <summary>
		/// Output buffer, reused across calls; `Load` empties it before writing.
		/// </summary>
		public StringBuilder Result = new StringBuilder(2060);
		public string QueryString_action;
		public string QueryStringisshowroot;
		public string QueryStringisshowcurrent;
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		string _applicationPath;
		string _physicalApplicationPath;
		string _directoryPath;
		bool _isStaticMode = false;
		bool _hasBaseFileName;
		string _generateBaseFileName;
		string _generateFileExtension;
		string _Url;
		/// <summary>
		/// The `_control3*` and `_control4*` ids steer the tree builders: rows whose ID equals the
		/// site/channel id are skipped along with their subtrees, and rows matching the parent id
		/// are marked selected.
		/// </summary>
		int _control3SiteID;
		int _control3ParentSiteID;
		/// <summary>
		/// Rows fetched by `DataRow1` and `DataRow2`; they are kept in fields so `Dispose` can
		/// release their tables if an exception leaves them set.
		/// </summary>
		DataRow _dataRow1;
		int _control4SiteID;
		int _control4ChannelID;
		int _control4ParentChannelID;
		DataRow _dataRow2;

		public edit(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}

		~edit()
		{
			Dispose(false);
		}

		/// <summary>
		/// Both the finalizer and `Dispose()` run the same cleanup, because `isDisposing` is not
		/// consulted; each row's owning `DataTable` is disposed and the field nulled so a second
		/// call does nothing.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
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
		/// When `baseFileName` is null, names are built from "edit" plus the query values;
		/// otherwise from the given base. `fileName` is computed after `Load`, from the same query
		/// fields, via `GetUrl(null, null)`.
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
				_generateBaseFileName = "edit";
			}
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}

		void Load()
		{
			// `_Url` keeps the handler URL with all current parameters, ready for another
			// parameter to be appended.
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
			// `Control2` has either put the account id in session or ended the response, so the
			// cast sees a value here; only account 10001 gets past this check.
			if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001)
			{
		result.Append(@"
没有权限
");
				// `Response.End` stops the request by throwing `ThreadAbortException`, so
				// statements after it in the same block do not run.
				HttpContext.Current.Response.End();
		result.Append("\r\n");
			}
			result.Append("\r\n");
			if (QueryString_action == "getsitetree")
			{
		result.Append("\r\n");
				// With both ids at 0, only a row whose ID is 0 would be skipped or preselected in
				// the site tree.
				_control3ParentSiteID = 0;
				_control3SiteID = 0;
				Control3(result);
		result.Append("\r\n");
				HttpContext.Current.Response.End();
		result.Append("\r\n");
			}
			result.Append("\r\n");
			if (QueryString_action == "getnaturallanguage")
			{
		result.Append("\r\n");
				DataRow1(result);
		result.Append("\r\n");
				HttpContext.Current.Response.End();
		result.Append("\r\n");
			}
			result.Append("\r\n");
			if (QueryString_action == "getchanneltree")
			{
		result.Append("\r\n");
				_control4ChannelID = 0;
				_control4ParentChannelID = 0;
				// `int.Parse` throws when siteid is missing or not numeric; -1 and values of 0 or
				// below change what `Control4` writes.
				_control4SiteID = int.Parse(QueryStringsiteid);
				Control4(result);
		result.Append("\r\n");
				HttpContext.Current.Response.End();
		result.Append("\r\n");
			}
			result.Append("\r\n");
			if (QueryString_action == "getother")
			{
		result.Append("\r\n");
				DataRow2(result);
		result.Append("\r\n");
				HttpContext.Current.Response.End();
		result.Append("\r\n");
			}
			result.Append("\r\n");
			if (QueryString_action == "generatetemplatemapdll")
			{
		result.Append("\r\n");
				// Template generation may run long, so the script timeout is raised to 3600
				// seconds.
				HttpContext.Current.Server.ScriptTimeout = 3600;
				string errMsg = null;
				if (LordaTor.CMS.BLL.Action.GenerateTemplateMapDll(ref errMsg, _physicalApplicationPath, _physicalApplicationPath + "app_data\\template\\", _physicalApplicationPath + "bin\\"))
				{
					CurrentContext.WriteResponse(" " + errMsg);
					// On success the message is written with a leading space and the application
					// restarts, so the newly generated DLL is picked up.
					CurrentContext.RestartApplication();
				}
				else
				{
					CurrentContext.WriteResponse(errMsg);
				}
				HttpContext.Current.Response.End();
		result.Append("\r\n");
			}
			result.Append("\r\n");
			// Reached only when no action matched; it constructs `Edit` with paths relative to
			// this directory, then ends the response.
			Edit edit = new Edit("../../", "../../app_data/template/");
			HttpContext.Current.Response.End();
		}

		/// <summary>
		/// `key` names a parameter to leave out. Example: `_directoryPath` "/a/", isshowroot "1",
		/// siteid "5", key null gives "/a/edit.ashx?isshowroot=1&amp;siteid=5&amp;". The trailing
		/// "&amp;" is added only when something was appended, so a caller can append "name=value"
		/// directly.
		/// </summary>
		string GetBaseUrl(string key)
		{
			string result = _directoryPath + "edit.ashx?";
			bool isFirst = true;
			if (key != "isshowroot" && QueryStringisshowroot != null)
			{
				isFirst = false;
				result += "isshowroot=" + QueryStringisshowroot;
			}
			if (key != "isshowcurrent" && QueryStringisshowcurrent != null)
			{
				if (isFirst)
				{
					isFirst = false;
					result += "isshowcurrent=" + QueryStringisshowcurrent;
				}
				else
				{
					result += "&isshowcurrent=" + QueryStringisshowcurrent;
				}
			}
			if (key != "siteid" && QueryStringsiteid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					result += "siteid=" + QueryStringsiteid;
				}
				else
				{
					result += "&siteid=" + QueryStringsiteid;
				}
			}
			if (key != "channelid" && QueryStringchannelid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					result += "channelid=" + QueryStringchannelid;
				}
				else
				{
					result += "&channelid=" + QueryStringchannelid;
				}
			}
			if (!isFirst)
			{
				result += "&";
			}
			return result;
		}

		/// <summary>
		/// In static mode `key`/`value` override one parameter and a null `value` drops it. Without
		/// a base name, names and values are concatenated with no separators: "edit", isshowroot
		/// "1", siteid "5", extension ".html" give "editisshowroot1siteid5.html". In dynamic mode
		/// the result is a query string, e.g. "?isshowroot=1&amp;siteid=5"; with key "siteid" and
		/// value null it becomes "?isshowroot=1".
		/// </summary>
		string GetUrl(string key, string value)
		{
			string result;
			if (_isStaticMode)
			{
				result = _generateBaseFileName;
				if (_hasBaseFileName)
				{
					if (key == null)
					{
						// A base ending in '/' names a directory, so "pages/" becomes
						// "pages/index.html"; an empty base gives "index.html".
						if (result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
						result += _generateFileExtension;
					}
					else if (value == null)
					{
						if (result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
					}
					else
					{
						// A key with a value on a named base gives only the bare page name: "."
						// for an empty base, the base plus extension otherwise, and a base ending
						// in '/' is left as it is.
						if (result == "")
						{
							result = ".";
						}
						else if (result[result.Length - 1] != '/')
						{
							result += _generateFileExtension;
						}
					}
				}
				else
				{
					if (key == "isshowroot")
					{
						if (value != null)
						{
							result += "isshowroot" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringisshowroot))
					{
						result += "isshowroot" + QueryStringisshowroot ;
					}
					if (key == "isshowcurrent")
					{
						if (value != null)
						{
							result += "isshowcurrent" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringisshowcurrent))
					{
						result += "isshowcurrent" + QueryStringisshowcurrent ;
					}
					if (key == "siteid")
					{
						if (value != null)
						{
							result += "siteid" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringsiteid))
					{
						result += "siteid" + QueryStringsiteid ;
					}
					if (key == "channelid")
					{
						if (value != null)
						{
							result += "channelid" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringchannelid))
					{
						result += "channelid" + QueryStringchannelid ;
					}
					// The extension is left off only when a key is given with a null value,
					// leaving a prefix for further parts.
					if (key == null || value != null)
					{
						result += _generateFileExtension;
					}
				}
				return result;
			}

			result = "?";
			bool isFirst = true;
			if (key == "isshowroot")
			{
				if(value != null)
				{
					isFirst = false;
					result += "isshowroot=" + value;
				}
			}
			else if (QueryStringisshowroot != null)
			{
				isFirst = false;
				result += "isshowroot=" + QueryStringisshowroot ;
			}
			if (key == "isshowcurrent")
			{
				if (value != null)
				{
					if (isFirst)
					{
						isFirst = false;
						result += "isshowcurrent=" + value;
					}
					else
					{
						result += "&isshowcurrent=" + value;
					}
				}
			}
			else if (QueryStringisshowcurrent != null)
			{
				if (isFirst)
				{
					isFirst = false;
					result += "isshowcurrent=" + QueryStringisshowcurrent ;
				}
				else
				{
					result += "&isshowcurrent=" + QueryStringisshowcurrent ;
				}
			}
			if (key == "siteid")
			{
				if (value != null)
				{
					if (isFirst)
					{
						isFirst = false;
						result += "siteid=" + value;
					}
					else
					{
						result += "&siteid=" + value;
					}
				}
			}
			else if (QueryStringsiteid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					result += "siteid=" + QueryStringsiteid ;
				}
				else
				{
					result += "&siteid=" + QueryStringsiteid ;
				}
			}
			if (key == "channelid")
			{
				if (value != null)
				{
					if (isFirst)
					{
						isFirst = false;
						result += "channelid=" + value;
					}
					else
					{
						result += "&channelid=" + value;
					}
				}
			}
			else if (QueryStringchannelid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					result += "channelid=" + QueryStringchannelid ;
				}
				else
				{
					result += "&channelid=" + QueryStringchannelid ;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs its body only while "cmsadminurl" is absent from application state. That key is
		/// written last, so it marks the setup as complete, and each inner block is skipped when
		/// its own key already exists.
		/// </summary>
		void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				if (url.IndexOf('?') > -1)
				{
					url = url.Substring(0, url.IndexOf('?'));
				}
				url = url.Substring(0, url.LastIndexOf('/') + 1);
				System.Xml.XmlDocument xmlDocument = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverURL = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverURL == "")
						{
							serverURL = url + _applicationPath;
						}
						else if (serverURL[0] == '/')
						{
							string hostPart = url.Substring(url.IndexOf("://") + 3);
							serverURL = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverURL;
						}
						else if (serverURL.IndexOf(":") < 0)
						{
							serverURL = url + _applicationPath + serverURL;
						}
						HttpContext.Current.Application["adminserverurl"] = serverURL;
						// The key and vector stored here are what `Control2` passes to
						// `AESDecrypt`/`AESEncrypt` for the account cookie.
						HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						// Same resolution as for the admin server, applied to the `userserver`
						// element.
						string serverURL = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverURL == "")
						{
							serverURL = url + _applicationPath;
						}
						else if (serverURL[0] == '/')
						{
							string hostPart = url.Substring(url.IndexOf("://") + 3);
							serverURL = url.Substring(0, url.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverURL;
						}
						else if (serverURL.IndexOf(":") < 0)
						{
							serverURL = url + _applicationPath + serverURL;
						}
						HttpContext.Current.Application["userserverurl"] = serverURL;
						HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("cmsurl") == null)
				{
					HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
				}
				// Set last so the setup runs again on the next request if any earlier step throws.
				HttpContext.Current.Application["cmsadminurl"] = url + "../";
			}
		}

		/// <summary>
		/// Runs only when the session has no account id. A cookie is decrypted, the current time is
		/// appended and re-encrypted, and the result is sent as a relogin request to the admin
		/// server with a 10-second timeout. A reply of the form "id,fullname" fills the session.
		/// </summary>
		void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						string reloginData = Security.AESEncrypt(accountData + "," + DateTime.Now, CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string reloginResult;
						reloginResult = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
						// An empty reply means the relogin was refused: the cookie is replaced
						// with an empty one and the top frame is sent to the login page with a
						// backurl of the admin index.
						if (reloginResult != "")
						{
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string hostName = HttpContext.Current.Request.Url.Host;
							string[] names = hostName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie loginCookie = new HttpCookie("adminserveraccount");
							// Use a host-only cookie when the host is an IP address or has fewer
							// than two labels. Otherwise use the last two labels, so
							// "cms.example.com" becomes ".example.com".
							loginCookie.Domain = HttpContext.Current.Request.Url.HostNameType != UriHostNameType.Dns || names.Length < 2
								? "" : "." + names[names.Length - 2] + "." + names[names.Length - 1];
							loginCookie.Path = "/";
							loginCookie.Expires = DateTime.Now.AddDays(1);
							loginCookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(loginCookie);
							HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string hostName = HttpContext.Current.Request.Url.Host;
						string[] names = hostName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie loginCookie = new HttpCookie("adminserveraccount");
						loginCookie.Domain = HttpContext.Current.Request.Url.HostNameType != UriHostNameType.Dns || names.Length < 2
							? "" : "." + names[names.Length - 2] + "." + names[names.Length - 1];
						loginCookie.Path = "/";
						loginCookie.Expires = DateTime.Now.AddDays(1);
						loginCookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(loginCookie);
						HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// Without a cookie the browser goes straight to the login page.
					HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}

		/// <summary>
		/// Writes `&lt;option&gt;` elements: an optional root entry (value 0), an optional
		/// preselected current-site entry (value -1), then the site tree.
		/// </summary>
		void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if (LordaTor.Convert.ToBool(QueryStringisshowroot))
			{
		result.Append(@"
<option value=""0"">----------------------------根</option>
");
			}
			result.Append("\r\n");
			if (LordaTor.Convert.ToBool(QueryStringisshowcurrent))
			{
		result.Append(@"
<option value=""-1"" selected=""selected"">&nbsp;---------------------------当前站点</option>
");
			}
			result.Append(@"
");
			result.Append(GetSiteTree(new StringBuilder(), 0, "&nbsp;"));
			result.Append("\r\n");
		}

		/// <summary>
		/// Depth-first listing: each row is written, then its children are fetched with its ID as
		/// parent and padded with two more `&amp;nbsp;`. For example, top level gets one
		/// `&amp;nbsp;` and a grandchild gets five. Recursion stops when the lookup returns null or
		/// no rows.
		/// </summary>
		StringBuilder GetSiteTree(StringBuilder result, int siteID, string leftPadding)
		{
			DataTable dataTable = LordaTor.CMS.BLL.Utility.GetManagerSiteTop((int)CurrentContext.GetSession("adminserveraccountid"), siteID);
			if (dataTable != null)
			{
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					if (System.Convert.ToInt32(dataTable.Rows[i]["ID"]) != _control3SiteID)
					{
						if (System.Convert.ToInt32(dataTable.Rows[i]["ID"]) == _control3ParentSiteID)
						{
							result.Append("<option value=\"" + dataTable.Rows[i]["ID"].ToString() + "\" selected=\"selected\">" + leftPadding + HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString()) + "</option>");
						}
						else
						{
							result.Append("<option value=\"" + dataTable.Rows[i]["ID"].ToString() + "\">" + leftPadding + HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString()) + "</option>");
						}
						GetSiteTree(result, System.Convert.ToInt32(dataTable.Rows[i]["ID"]), leftPadding + "&nbsp;&nbsp;");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the site's `NaturalLanguage` value, or nothing when no row is found, then
		/// releases the table at once.
		/// </summary>
		void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.CMS.BLL.Utility.GetSimpleSite(int.Parse(QueryStringsiteid));
			if (_dataRow1 != null)
			{
				result.Append(_dataRow1["NaturalLanguage"].ToString());
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}

		void Control4(StringBuilder result)
		{
			result.Append("\r\n");
			if (LordaTor.Convert.ToBool(QueryStringisshowroot))
			{
		result.Append(@"
<option value=""0"">----------------------------根</option>
");
			}
			result.Append("\r\n");
			// The current-channel entry appears only for siteid -1, and the tree only for a
			// positive siteid, so 0 yields just the optional root entry.
			if (_control4SiteID == -1 && LordaTor.Convert.ToBool(QueryStringisshowcurrent))
			{
		result.Append(@"
<option value=""-1"" selected=""selected"">&nbsp;---------------------------当前频道</option>
");
			}
			result.Append("\r\n");
			if (_control4SiteID > 0)
			{
		result.Append("\r\n");
				result.Append(GetChannelTree(new StringBuilder(), _control4SiteID, 0, "&nbsp;"));
		result.Append("\r\n");
			}
		}

		/// <summary>
		/// Same depth-first scheme as `GetSiteTree`, scoped to one site. The constant `(byte)1` is
		/// passed to every channel lookup.
		/// </summary>
		StringBuilder GetChannelTree(StringBuilder result, int siteID, int channelID, string leftPadding)
		{
			DataTable dataTable = LordaTor.CMS.BLL.Utility.GetEditorChannelTop((int)CurrentContext.GetSession("adminserveraccountid"), siteID, channelID, (byte)1);
			if (dataTable != null)
			{
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					if (System.Convert.ToInt32(dataTable.Rows[i]["ID"]) != _control4ChannelID)
					{
						if (System.Convert.ToInt32(dataTable.Rows[i]["ID"]) == _control4ParentChannelID)
						{
							result.Append("<option value=\"" + dataTable.Rows[i]["ID"].ToString() + "\" selected=\"selected\">" + leftPadding + HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString()) + "</option>");
						}
						else
						{
							result.Append("<option value=\"" + dataTable.Rows[i]["ID"].ToString() + "\">" + leftPadding + HttpUtility.HtmlEncode(dataTable.Rows[i]["FullName"].ToString()) + "</option>");
						}
						GetChannelTree(result, siteID, System.Convert.ToInt32(dataTable.Rows[i]["ID"]), leftPadding + "&nbsp;&nbsp;");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the ID of the article found by site and channel, or nothing; both ids are parsed
		/// with `int.Parse` and throw when absent.
		/// </summary>
		void DataRow2(StringBuilder result)
		{
			_dataRow2 = Data.GetArticle(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), null);
			if (_dataRow2 != null)
			{
				result.Append(_dataRow2["ID"].ToString());
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
		}
	}
}
