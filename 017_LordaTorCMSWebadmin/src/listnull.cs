/*
 * Builds the HTML for a channel admin page into a reusable StringBuilder, either for a live
 * request or as the content and file name of a static page. Callers fill the public query-string
 * and form fields, then call GenerateActivePage or GenerateStaticPage. Both run Load, which clears
 * the buffer and caches server URLs in application state. It then keeps a "site" cookie in step
 * with the query, makes sure an admin account id is in session (by re-login or a login redirect),
 * and renders the page. Any requested _action runs before the page body is written, so its message
 * lands in the same output.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using Utility=LordaTor.CMS.BLL.Utility;
using Action=LordaTor.CMS.BLL.Action;
using WebUtility=LordaTor.WebUtility;
using NetUtility=LordaTor.NetUtility;
using Security=LordaTor.Security;
using Convert=LordaTor.Convert;
using IOUtility=LordaTor.IOUtility;

namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// Implements IDisposable only to release the DataTables behind the three cached rows. Each
	/// render step disposes its own row when it finishes, so Dispose only has work to do when
	/// rendering stops between a lookup and its cleanup, for example after Response.End or a failed
	/// Int32.Parse.
	/// </summary>
	public class listnull : System.IDisposable
	{
		/// <summary>
		/// Raw query-string values, where null means the parameter was absent. siteid, channelid
		/// and id are passed to Int32.Parse in several places, so a present but non-numeric value
		/// throws there.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		/// <summary>
		/// Read only by the cookie sync in Control1. When both channel values are set, this one is
		/// written to the cookie last and so wins.
		/// </summary>
		public string QueryString_channelid;
		/// <summary>
		/// Selects the branch in Control3. Null or an unknown name runs no action.
		/// </summary>
		public string QueryString_action;
		public string QueryStringid;
		/// <summary>
		/// Posted selection, turned into an int array by Convert.ToInt for movefrom, elitefrom and
		/// deletedarticle.
		/// </summary>
		public string[] Formid;
		/// <summary>
		/// Appended to the current directory to build absolute server URLs in Control1.
		/// </summary>
		private string _applicationPath = "";
		/// <summary>
		/// Folder holding application.config, also passed to the publish and unpublish actions.
		/// </summary>
		private string _physicalApplicationPath;
		/// <summary>
		/// Prefix placed before "listnull.ashx?" in GetBaseUrl.
		/// </summary>
		private string _directoryPath;
		/// <summary>
		/// Static-mode state set by GenerateStaticPage and read only by GetUrl.
		/// </summary>
		private bool _isStaticMode = false;
		private bool _hasBaseFileName = false;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Ends in "_action", so appending "=move" gives a complete query pair.
		/// </summary>
		private string __actionUrl;
		private string _Url;
		private DataRow _dataRow1 = null;
		private DataRow _dataRow2 = null;
		private DataRow _dataRow3 = null;
		/// <summary>
		/// Taken from the site row's Mode column. DataRow3 uses it to choose which preview and
		/// visit links to write.
		/// </summary>
		private int _siteMode;
		private bool _enablePublishChannel = false;
		/// <summary>
		/// Decides where _message appears. On success it is shown inline in the message div; on
		/// failure it is shown in a dialog script after the closing html tag.
		/// </summary>
		private bool _actionResult = false;
		private string _message = "";
		/// <summary>
		/// The same instance is returned by every generate call and cleared by Load, so a caller
		/// must copy the content before generating again.
		/// </summary>
		public StringBuilder Result = new StringBuilder(4842);
		public listnull(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			this._applicationPath = applicationPath;
			this._physicalApplicationPath = physicalApplicationPath;
			this._directoryPath = directoryPath;
		}
		~listnull()
		{
			Dispose(false);
		}
		/// <summary>
		/// The flag is ignored. Any row still held has its table disposed and the field nulled, so
		/// a second call finds nulls and does nothing.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow1 != null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			if(_dataRow2 != null)
			{
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
			if(_dataRow3 != null)
			{
				_dataRow3.Table.Dispose();
				_dataRow3 = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Live mode: GetUrl builds query strings rather than file names.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}
		/// <summary>
		/// 静态化页面
		/// </summary>
		/// <param name="fileName">输出文件的相对文件名</param>
		/// <param name="baseFileName">生成的基础文件名</param>
		/// <param name="extension">扩展名</param>
		/// <returns>生成文件内容</returns>
		public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
		{
			// The static flag must be set before Load so the later GetUrl call returns a file
			// name.
			_isStaticMode = true;
			if(baseFileName != null)
			{
				_hasBaseFileName = true;
				_generateBaseFileName = baseFileName;
			}else
			{
				_hasBaseFileName = false;
				// Without a caller-supplied base, GetUrl builds the name by appending each query
				// parameter name and value to "listnull".
				_generateBaseFileName = "listnull";
			}
			_generateFileExtension = extension;
			Load();
			// Worked example: with base "pages/" and extension ".html", this yields
			// "pages/index.html". With no base, siteid "3", channelid "7" and id null, it yields
			// "listnullsiteid3channelid7.html".
			fileName = GetUrl(null, null);
			return Result;
		}
		private void Load()
		{
			_Url = GetBaseUrl(null);
			// Example: directory "admin/", siteid "3", channelid "7" gives
			// "admin/listnull.ashx?siteid=3&channelid=7&_action".
			__actionUrl = GetBaseUrl("_action") + "_action";
			StringBuilder result = Result;
			// Clears output left over from a previous generate call on this instance.
			if(result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// The order matters. Control2 reads the server key, vector and URLs that Control1
			// caches. DataRow1 unboxes the session account id that Control2 guarantees or ends the
			// response without.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			DataRow1(result);
		}
		/// <summary>
		/// Returns "listnull.ashx?" followed by the current siteid, channelid and id, leaving out
		/// the one named by key. It adds a trailing "&amp;" when anything was added, so the caller
		/// can append "name=value". Only id is URL-encoded here. Example: key "_action", siteid
		/// "3", id "a b" gives "listnull.ashx?siteid=3&amp;id=a+b&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = _directoryPath + "listnull.ashx?";
			bool urlEnd = true;
			if(key != "siteid" && QueryStringsiteid != null)
			{
				urlEnd = false;
				url += "siteid=" + QueryStringsiteid;
			}
			if(key != "channelid" && QueryStringchannelid != null)
			{
				if(urlEnd == true)
				{
					urlEnd = false;
					url += "channelid=" + QueryStringchannelid;
				}else
				{
					url += "&channelid=" + QueryStringchannelid;
				}
			}
			if(key != "id" && QueryStringid != null)
			{
				if(urlEnd == true)
				{
					urlEnd = false;
					url += "id=" + HttpUtility.UrlEncode(QueryStringid);
				}else
				{
					url += "&id=" + HttpUtility.UrlEncode(QueryStringid);
				}
			}
			// When no parameter was added, the URL ends in "?" alone, and an appended "name=value"
			// is still well formed.
			if(urlEnd == false)
			{
				url += "&";
			}
			return url;
		}
		/// <summary>
		/// Builds a link to this page with one parameter replaced. key null keeps all current
		/// values; a key with a null value drops that parameter. In static mode the result is a
		/// file name; otherwise it is a query string starting with "?".
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string result;
			if(_isStaticMode == true)
			{
				result = _generateBaseFileName;
				// With a caller-supplied base name, query values are never part of the name. Only
				// the index suffix and the extension vary with key and value.
				if(_hasBaseFileName == true)
				{
					if(key == null)
					{
						// A name that is empty or ends in "/" is treated as a folder and gets
						// "index". Example: "news/" becomes "news/index" plus the extension.
						if(result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
						result += _generateFileExtension;
					}else if(value == null)
					{
						if(result == "" || result[result.Length - 1] == '/')
						{
							result += "index";
						}
					}else
					{
						// A key with a value gives "." for an empty base. A base ending in "/" is
						// left unchanged; any other base gets the extension. The value itself is
						// not used.
						if(result == "")
						{
							result = ".";
						}else if(result[result.Length - 1] != '/')
						{
							result += _generateFileExtension;
						}
					}
				}else
				{
					// Parameter names and values are joined with no separators. Example: key "id",
					// value "5", siteid "3" gives "listnullsiteid3id5" plus the extension.
					if(key == "siteid")
					{
						if(value != null)
						{
							result += "siteid" + value;
						}
					}else
					{
						// Static names skip empty strings here, while the dynamic branch below
						// still writes "siteid=" for an empty value.
						if(!string.IsNullOrEmpty(QueryStringsiteid))
						{
							result += "siteid" + QueryStringsiteid;
						}
					}
					if(key == "channelid")
					{
						if(value != null)
						{
							result += "channelid" + value;
						}
					}else
					{
						if(!string.IsNullOrEmpty(QueryStringchannelid))
						{
							result += "channelid" + QueryStringchannelid;
						}
					}
					if(key == "id")
					{
						if(value != null)
						{
							result += "id" + value;
						}
					}else
					{
						if(!string.IsNullOrEmpty(QueryStringid))
						{
							result += "id" + QueryStringid;
						}
					}
					// The extension is left off only when a key is given with a null value.
					if(key == null || value != null)
					{
						result += _generateFileExtension;
					}
				}
				return result;
			}
			// Unlike GetBaseUrl, values are not encoded and no trailing "&" is added. Example: key
			// "id", value "9", siteid "3", channelid null gives "?siteid=3&id=9". Key "siteid"
			// with a null value and nothing else set gives "?".
			result = "?";
			// Stays true until the first pair is written, which picks "name=" over "&name=".
			bool resultEnd = true;
			if(key == "siteid")
			{
				if(value != null)
				{
					resultEnd = false;
					result += "siteid=" + value;
				}
			}else
			{
				if(QueryStringsiteid != null)
				{
					resultEnd = false;
					result += "siteid=" + QueryStringsiteid;
				}
			}
			if(key == "channelid")
			{
				if(value != null)
				{
					if(resultEnd == true)
					{
						resultEnd = false;
						result += "channelid=" + value;
					}else
					{
						result += "&channelid=" + value;
					}
				}
			}else
			{
				if(QueryStringchannelid != null)
				{
					if(resultEnd == true)
					{
						resultEnd = false;
						result += "channelid=" + QueryStringchannelid;
					}else
					{
						result += "&channelid=" + QueryStringchannelid;
					}
				}
			}
			if(key == "id")
			{
				if(value != null)
				{
					if(resultEnd == true)
					{
						resultEnd = false;
						result += "id=" + value;
					}else
					{
						result += "&id=" + value;
					}
				}
			}else
			{
				if(QueryStringid != null)
				{
					if(resultEnd == true)
					{
						resultEnd = false;
						result += "id=" + QueryStringid;
					}else
					{
						result += "&id=" + QueryStringid;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The setup block runs until Application "cmsadminurl" is set. It caches admin-server,
		/// user-server and CMS URLs read from application.config. After that, the "site" cookie is
		/// updated to remember the current site and its channel.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string currentDirectory = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
				if(currentDirectory.IndexOf('?') > -1)
				{
					currentDirectory = currentDirectory.Substring(0, currentDirectory.IndexOf('?'));
				}
				currentDirectory = currentDirectory.Substring(0, currentDirectory.LastIndexOf('/') + 1);
				// The config file is read only while the setup block runs, not on every request.
				XmlDocument document = IOUtility.ConfigFile.Read(this._physicalApplicationPath + "application.config");
				if(WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
					{
						// serverurl takes four forms. Empty means currentDirectory plus
						// _applicationPath. A leading "/" is host-relative. A value with no ":" is
						// appended to currentDirectory plus _applicationPath. Anything containing
						// ":" is used unchanged as an absolute URL.
						string adminServerUrl = document.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminServerUrl == "")
						{
							adminServerUrl = currentDirectory + _applicationPath;
						}else if(adminServerUrl[0] == '/')
						{
							string hostPath = currentDirectory.Substring(currentDirectory.IndexOf("://") + 3);
							adminServerUrl = currentDirectory.Substring(0, currentDirectory.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + adminServerUrl;
						}else if(adminServerUrl.IndexOf(":") < 0)
						{
							adminServerUrl = currentDirectory + _applicationPath + adminServerUrl;
						}
						System.Web.HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
						// Key and vector are the AES parameters that Control2 uses to decrypt and
						// re-encrypt the login cookie.
						System.Web.HttpContext.Current.Application["adminserverkey"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["adminservervector"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// Filled whenever it is missing, even when the server URL was cached earlier.
					System.Web.HttpContext.Current.Application["adminservernextclienturl"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if(WebUtility.CurrentContext.GetApplication("userserverurl") == null)
					{
						// Follows the same four serverurl rules as the admin server.
						string userServerUrl = document.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userServerUrl == "")
						{
							userServerUrl = currentDirectory + _applicationPath;
						}else if(userServerUrl[0] == '/')
						{
							string hostPath = currentDirectory.Substring(currentDirectory.IndexOf("://") + 3);
							userServerUrl = currentDirectory.Substring(0, currentDirectory.IndexOf("://") + 3) + hostPath.Substring(0, hostPath.IndexOf('/')) + userServerUrl;
						}else if(userServerUrl.IndexOf(":") < 0)
						{
							userServerUrl = currentDirectory + _applicationPath + userServerUrl;
						}
						System.Web.HttpContext.Current.Application["userserverurl"] = userServerUrl;
						System.Web.HttpContext.Current.Application["userserverkey"] = document.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["userservervector"] = document.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["userservernextclienturl"] = document.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(WebUtility.CurrentContext.GetApplication("cmsurl") == null)
				{
					System.Web.HttpContext.Current.Application["cmsurl"] = currentDirectory + _applicationPath;
				}
				// Written last and guarded by the outer check, so a repeat of this block only
				// fills entries that are still missing. Each inner entry has its own null check.
				System.Web.HttpContext.Current.Application["cmsadminurl"] = currentDirectory;
			}
			result.Append("\r\n");
			if(QueryStringsiteid != null)
			{
				// The "site" cookie holds "id" for the last site, plus one entry per site id
				// holding that site's last channel. It is rewritten only when one of these
				// differs. The && checks bind tighter than the ||.
				if(QueryStringsiteid != WebUtility.CurrentContext.GetCookie("site", "id") || QueryStringchannelid != null && QueryStringchannelid != WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid) || QueryString_channelid != null && QueryString_channelid != WebUtility.CurrentContext.GetCookie("site", QueryStringsiteid))
				{
					// Starting from the request's cookie keeps the channel entries already stored
					// for other sites.
					HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
					if(cookie == null)
					{
						cookie = new HttpCookie("site");
					}
					cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
					// The cookie is scoped to the application path and kept for 100 days.
					cookie.Expires = System.DateTime.Now.AddDays(100);
					if(WebUtility.CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
					{
						cookie["id"] = QueryStringsiteid;
					}
					if(QueryStringchannelid != null)
					{
						cookie[QueryStringsiteid] = QueryStringchannelid;
					}
					if(QueryString_channelid != null)
					{
						cookie[QueryStringsiteid] = QueryString_channelid;
					}
					System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
		/// <summary>
		/// Makes sure session "adminserveraccountid" exists. If it is missing and an
		/// "adminserveraccount" cookie exists, the cookie data is re-encrypted with a timestamp and
		/// sent to the admin server's relogin action. Otherwise a script redirects the top window
		/// to the admin login, with a backurl of this admin's index.html. Response.End stops the
		/// request, so the rest of Load never runs after a redirect.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if(WebUtility.CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// Uses the key and vector that Control1 cached in application state.
						string postData = Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount", "data"), WebUtility.CurrentContext.GetApplicationString("adminserverkey"), WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						postData = Security.AESEncrypt(postData + "," + System.DateTime.Now.ToString(), WebUtility.CurrentContext.GetApplicationString("adminserverkey"), WebUtility.CurrentContext.GetApplicationString("adminservervector"), true);
						string serverResult;
						// The reply is expected to be "accountid,fullname". An empty reply means
						// the relogin was refused.
						serverResult = NetUtility.Http.Request(WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + postData, 10000, System.Text.Encoding.UTF8);
						if(serverResult != "")
						{
							// Example: "42,Admin" stores 42 and "Admin". A non-numeric id or a
							// missing second entry throws here and lands in the catch below, which
							// treats it the same as a refusal.
							System.Web.HttpContext.Current.Session["adminserveraccountid"] = Int32.Parse(serverResult.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0]);
							System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = serverResult.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[1];
						}else
						{
							// Removing from Response.Cookies only drops a pending outgoing cookie.
							// The replacement added next, with an empty value and a parent-domain
							// scope, is what overwrites the browser copy.
							System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							//服务器域名存在"."，将导致无法删除Cookie，所以需要这样处理
							string[] serverHostArray = System.Web.HttpContext.Current.Request.Url.Host.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							// The domain is a dot plus the last two host labels, so
							// "admin.example.com" gives ".example.com". It falls back to empty
							// when the host is an IP address or has a single label.
							cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && serverHostArray.Length > 1) ? "." + serverHostArray[serverHostArray.Length - 2] + "." + serverHostArray[serverHostArray.Length - 1] : "";
							cookie.Path = "/";
							//有效期1天，单位为天
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
							System.Web.HttpContext.Current.Response.Write("<script>top.location='" + WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							System.Web.HttpContext.Current.Response.End();
						}
					}catch
					{
						// Any failure in the try block, such as decryption, the HTTP request or
						// parsing the reply, clears the cookie and redirects to login, just like
						// an empty reply.
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						//服务器域名存在"."，将导致无法删除Cookie，所以需要这样处理
						string[] serverHostArray = System.Web.HttpContext.Current.Request.Url.Host.Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && serverHostArray.Length > 1) ? "." + serverHostArray[serverHostArray.Length - 2] + "." + serverHostArray[serverHostArray.Length - 1] : "";
						cookie.Path = "/";
						//有效期1天，单位为天
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
						System.Web.HttpContext.Current.Response.Write("<script>top.location='" + WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						System.Web.HttpContext.Current.Response.End();
					}
				}else
				{
					// With neither a session nor a cookie, the user goes straight to the login
					// redirect.
					System.Web.HttpContext.Current.Response.Write("<script>top.location='" + WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					System.Web.HttpContext.Current.Response.End();
				}
			}
		}
		/// <summary>
		/// Renders the whole page for the site in siteid. A missing siteid makes Int32.Parse throw.
		/// An unknown site renders nothing past the earlier blank lines.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = Utility.GetSite(Int32.Parse(QueryStringsiteid));
			if(_dataRow1 != null)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				_siteMode = System.Convert.ToInt32(_dataRow1["Mode"]);
				// Publishing is enabled for account 10001 or a site manager. Otherwise it needs
				// the channel permission checked with 8, and when no channelid is given it stays
				// disabled.
				if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
				{
					_enablePublishChannel = true;
				}else if(QueryStringchannelid != null)
				{
					_enablePublishChannel = Utility.ExistsPermissions(Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringchannelid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), 8);
				}
				result.Append("\r\n");
				// Actions run before any page markup is written, so _actionResult and _message are
				// ready when the message area is rendered at the end.
				Control3(result);
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>");
				// The heading shows the site full name with no channel, otherwise the channel full
				// name.
				if(QueryStringchannelid == null)
				{
					result.Append(HtmlEncode1());
				}
				if(QueryStringchannelid != null)
				{
					DataRow2(result);
				}
				result.Append("</h2></td>\r\n<td align=\"right\">\r\n</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<div class=\"datagrid\">\r\n\r\n<p class=\"tip\">\r\n空的频道\r\n<br/>\r\n\r\n");
				// DataRow3 parses channelid without a null check, so this page needs channelid to
				// reach its lower half.
				DataRow3(result);
				result.Append("\r\n\r\n</p>\r\n\r\n<div class=\"toolbar\">\r\n<div class=\"left\">\r\n");
				// The move buttons appear only while a move selection made by the movefrom action
				// is held in session. The elite buttons below follow the same pattern.
				if(WebUtility.CurrentContext.GetSession("movefromtype") != null)
				{
					result.Append("<button type=\"button\" disabled=\"disabled\" onclick=\"window.location='");
					result.Append(__actionUrl);
					result.Append("=move';\">移动到本频道</button><button type=\"button\" onclick=\"window.location='");
					result.Append(__actionUrl);
					result.Append("=cancelmove';\">取消移动选择</button>");
				}
				result.Append("\r\n");
				if(WebUtility.CurrentContext.GetSession("elitefromtype") != null)
				{
					result.Append("<button type=\"button\" disabled=\"disabled\" onclick=\"window.location='");
					result.Append(__actionUrl);
					result.Append("=elite';\">引用到本频道</button><button type=\"button\" onclick=\"window.location='");
					result.Append(__actionUrl);
					result.Append("=cancelelite';\">取消引用选择</button>");
				}
				result.Append("\r\n</div>\r\n");
				if(_enablePublishChannel == true)
				{
					// The form posts to publish.ashx with sign set to the account id, "_", and the
					// URL-encoded current time, for example "42_" followed by the encoded
					// timestamp.
					result.Append("\r\n<div class=\"right\">\r\n<form name=\"publish\" method=\"post\" action=\"publish.ashx?sign=");
					result.Append(WebUtility.CurrentContext.GetSessionString("adminserveraccountid"));
					result.Append("_");
					result.Append(UrlEncode1());
					result.Append("&siteid=");
					result.Append(QueryStringsiteid);
					if(QueryStringchannelid != null)
					{
						result.Append("&channelid=");
						result.Append(QueryStringchannelid);
					}
					result.Append("\" target=\"_blank\">\r\n<input type=\"checkbox\" id=\"ispublishchannel\" name=\"ispublishchannel\" value=\"true\" checked=\"checked\"/><label for=\"ispublishchannel\">频道首页</label><input type=\"checkbox\" id=\"ispublishcontent\" name=\"ispublishcontent\" value=\"true\" checked=\"checked\"/><label for=\"ispublishcontent\">内容页</label>");
					// The child-channel option needs account 10001 or site manager, even when
					// publishing was allowed through a channel permission.
					if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
					{
						result.Append("<input type=\"checkbox\" id=\"ispublishchildchannel\" name=\"ispublishchildchannel\" value=\"true\"/><label for=\"ispublishchildchannel\">发布子频道</label>");
					}
					result.Append("<label>&nbsp;</label><select name=\"publishtype\"><option value=\"1\" selected=\"selected\">全部</option><option value=\"2\">草稿</option><option value=\"3\">已发</option></select><button type=\"button\" onclick=\"FormActionConfirm('发布','publish');\">发布</button>\r\n</form>\r\n</div>\r\n");
				}
				result.Append("\r\n</div>\r\n\r\n</div>\r\n\r\n<div id=\"message\">\r\n");
				// A successful action's message is shown inline, with CRLF turned into <br/>.
				if(_actionResult == true && !string.IsNullOrEmpty(_message))
				{
					result.Append("\r\n提示:");
					result.Append(_message.Replace("\r\n", "<br/>"));
					result.Append("\r\n");
				}
				result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
				// A failed action with a message gets a dialog script after the html end tag. A
				// refused permission check leaves _message empty, so nothing is shown.
				if(_actionResult == false && !string.IsNullOrEmpty(_message))
				{
					result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
					result.Append(_message.Replace("\r\n", "<br/>"));
					result.Append("\");</script>\r\n");
				}
				result.Append("\r\n");
				// Frees the site row's table at once so Dispose has nothing left to do for it.
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}
		/// <summary>
		/// Runs the action named by _action. For article actions, account 10001 or a site manager
		/// acts directly. Everyone else acts only on articles in channels returned by
		/// GetPermissionsChannelIDs with the code shown: 2 for top-number changes and move, 4 for
		/// publish, 5 for unpublish, 6 for delete. When that check fails, _actionResult stays false
		/// and _message stays empty.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if(QueryString_action != null)
			{
				switch(QueryString_action)
				{
					case "setarticletopnumber":
					{
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = CMSArticle.BLL.Action.SetArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}else
						{
							if(CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 2), Int32.Parse(QueryStringid), false, true, true))
							{
								_actionResult = CMSArticle.BLL.Action.SetArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
							}
						}
					}
					break;
					case "cancelarticletopnumber":
					{
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = CMSArticle.BLL.Action.CancelArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}else
						{
							if(CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 2), Int32.Parse(QueryStringid), false, true, true))
							{
								_actionResult = CMSArticle.BLL.Action.CancelArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
							}
						}
					}
					break;
					case "incarticletopnumber":
					{
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = CMSArticle.BLL.Action.IncArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}else
						{
							if(CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 2), Int32.Parse(QueryStringid), false, true, true))
							{
								_actionResult = CMSArticle.BLL.Action.IncArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
							}
						}
					}
					break;
					case "decarticletopnumber":
					{
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = CMSArticle.BLL.Action.DecArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}else
						{
							if(CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 2), Int32.Parse(QueryStringid), false, true, true))
							{
								_actionResult = CMSArticle.BLL.Action.DecArticleTopNumber(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
							}
						}
					}
					break;
					case "publisharticle":
					{
						string siteDirectory = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, System.Web.HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
						siteDirectory = siteDirectory.Substring(0, siteDirectory.LastIndexOf("/") + 1);
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = BLL.Action.PublishArticle(ref _message, _physicalApplicationPath, siteDirectory, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}else
						{
							if(CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 4), Int32.Parse(QueryStringid), false, true, true))
							{
								_actionResult = BLL.Action.PublishArticle(ref _message, _physicalApplicationPath, siteDirectory, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
							}
						}
					}
					break;
					case "unpublisharticle":
					{
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = BLL.Action.UnPublishArticle(ref _message, _physicalApplicationPath, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}else
						{
							if(CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 5), Int32.Parse(QueryStringid), false, true, true))
							{
								_actionResult = BLL.Action.UnPublishArticle(ref _message, _physicalApplicationPath, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
							}
						}
					}
					break;
					// Stores the posted ids as the pending move source and clears any pending
					// elite selection, so at most one of the two is held at a time.
					case "movefrom":
					{
						// A null from Convert.ToInt is reported as nothing selected, and nothing
						// is stored.
						if(Convert.ToInt(Formid) == null)
						{
							_message = "请先选择要移动的文章";
							_actionResult = false;
						}else
						{
							System.Web.HttpContext.Current.Session["movefromsiteid"] = Int32.Parse(QueryStringsiteid);
							System.Web.HttpContext.Current.Session["movefromtype"] = 3;
							System.Web.HttpContext.Current.Session["movefromids"] = Convert.ToInt(Formid);
							System.Web.HttpContext.Current.Session["elitefromsiteid"] = null;
							System.Web.HttpContext.Current.Session["elitefromtype"] = null;
							System.Web.HttpContext.Current.Session["elitefromids"] = null;
							_message = "移动选择成功";
							_actionResult = true;
						}
					}
					break;
					case "cancelmove":
					{
						System.Web.HttpContext.Current.Session["movefromsiteid"] = null;
						System.Web.HttpContext.Current.Session["movefromtype"] = null;
						System.Web.HttpContext.Current.Session["movefromids"] = null;
						_message = "取消移动选择成功";
						_actionResult = true;
					}
					break;
					case "move":
					{
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							// Moves the article ids stored by movefrom into the current channelid.
							// The session entries are cleared afterwards whether or not the move
							// succeeded.
							_actionResult = CMSArticle.BLL.Action.MoveArticle(ref _message, Int32.Parse(QueryStringsiteid), (int[])WebUtility.CurrentContext.GetSession("movefromids"), Int32.Parse(QueryStringchannelid));
						}else
						{
							// Narrows the stored ids to those the account may act on before moving
							// them.
							int[] article_Ids = CMSArticle.BLL.Utility.GetIDs(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 2), (int[])WebUtility.CurrentContext.GetSession("movefromids"), false, true, true);
							_actionResult = CMSArticle.BLL.Action.MoveArticle(ref _message, Int32.Parse(QueryStringsiteid), article_Ids, Int32.Parse(QueryStringchannelid));
						}
						System.Web.HttpContext.Current.Session["movefromsiteid"] = null;
						System.Web.HttpContext.Current.Session["movefromtype"] = null;
						System.Web.HttpContext.Current.Session["movefromids"] = null;
					}
					break;
					// Mirror of movefrom. It stores the elite selection and clears the pending
					// move selection.
					case "elitefrom":
					{
						if(Convert.ToInt(Formid) == null)
						{
							_message = "请先选择要引用的文章";
							_actionResult = false;
						}else
						{
							System.Web.HttpContext.Current.Session["elitefromsiteid"] = Int32.Parse(QueryStringsiteid);
							System.Web.HttpContext.Current.Session["elitefromtype"] = 3;
							System.Web.HttpContext.Current.Session["elitefromids"] = Convert.ToInt(Formid);
							System.Web.HttpContext.Current.Session["movefromsiteid"] = null;
							System.Web.HttpContext.Current.Session["movefromtype"] = null;
							System.Web.HttpContext.Current.Session["movefromids"] = null;
							_message = "引用选择成功";
							_actionResult = true;
						}
					}
					break;
					case "cancelelite":
					{
						System.Web.HttpContext.Current.Session["elitefromsiteid"] = null;
						System.Web.HttpContext.Current.Session["elitefromtype"] = null;
						System.Web.HttpContext.Current.Session["elitefromids"] = null;
						_message = "取消引用选择成功";
						_actionResult = true;
					}
					break;
					case "deletedarticle":
					{
						if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
						{
							// Unpublishing comes first, and deletion happens only if it succeeded.
							// The delete call then overwrites the unpublish message.
							_actionResult = BLL.Action.UnPublishArticle(ref _message, _physicalApplicationPath, Int32.Parse(QueryStringsiteid), Convert.ToInt(Formid));
							if(_actionResult)
							{
								_actionResult = CMSArticle.BLL.Action.DeletedArticle(ref _message, Int32.Parse(QueryStringsiteid), Convert.ToInt(Formid));
							}
						}else
						{
							int[] article_Ids = CMSArticle.BLL.Utility.GetIDs(Int32.Parse(QueryStringsiteid), Utility.GetPermissionsChannelIDs((int)WebUtility.CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 6), Convert.ToInt(Formid), false, true, true);
							_actionResult = BLL.Action.UnPublishArticle(ref _message, _physicalApplicationPath, Int32.Parse(QueryStringsiteid), article_Ids);
							if(_actionResult)
							{
								_actionResult = CMSArticle.BLL.Action.DeletedArticle(ref _message, Int32.Parse(QueryStringsiteid), article_Ids);
							}
						}
					}
					break;
				}
			}
		}
		/// <summary>
		/// Returns the site row's FullName, HTML-encoded for the heading.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Loads the channel row for the heading. When the channel is missing, nothing is appended
		/// and the heading stays empty.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2 = Utility.GetSimpleChannel(Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringchannelid));
			if(_dataRow2 != null)
			{
				result.Append(HtmlEncode2());
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
		}
		private string HtmlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataRow2["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Writes the preview and visit links for the channel according to _siteMode: 1 gives WEB
		/// and WAP, 2 gives WEB only, 3 gives WAP only. Any other mode writes only blank lines. Url
		/// and WapUrl are inserted as stored in the row.
		/// </summary>
		private void DataRow3(StringBuilder result)
		{
			_dataRow3 = Utility.GetChannel(Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringchannelid));
			if(_dataRow3 != null)
			{
				result.Append("\r\n");
				if(_siteMode == 1)
				{
					result.Append("\r\n预览频道首页:<a href=\"preview.ashx?type=2&iswap=false&siteid=");
					result.Append(QueryStringsiteid);
					result.Append("&channelid=");
					result.Append(QueryStringchannelid);
					result.Append("\" target=\"_blank\">WEB</a>/<a href=\"preview.ashx?type=2&iswap=true&siteid=");
					result.Append(QueryStringsiteid);
					result.Append("&channelid=");
					result.Append(QueryStringchannelid);
					result.Append("\" target=\"_blank\">WAP</a>\r\n访问频道首页:<a href=\"");
					result.Append(_dataRow3["Url"].ToString());
					result.Append("\" target=\"_blank\">WEB</a>/<a href=\"");
					result.Append(_dataRow3["WapUrl"].ToString());
					result.Append("\" target=\"_blank\">WAP</a>\r\n");
				}
				result.Append("\r\n");
				if(_siteMode == 2)
				{
					result.Append("\r\n预览频道首页:<a href=\"preview.ashx?type=2&iswap=false&siteid=");
					result.Append(QueryStringsiteid);
					result.Append("&channelid=");
					result.Append(QueryStringchannelid);
					result.Append("\" target=\"_blank\">WEB</a>\r\n访问频道首页:<a href=\"");
					result.Append(_dataRow3["Url"].ToString());
					result.Append("\" target=\"_blank\">WEB</a>\r\n");
				}
				result.Append("\r\n");
				if(_siteMode == 3)
				{
					result.Append("\r\n预览频道首页:<a href=\"preview.ashx?type=2&iswap=true&siteid=");
					result.Append(QueryStringsiteid);
					result.Append("&channelid=");
					result.Append(QueryStringchannelid);
					result.Append("\" target=\"_blank\">WAP</a>\r\n访问频道首页:<a href=\"");
					result.Append(_dataRow3["WapUrl"].ToString());
					result.Append("\" target=\"_blank\">WAP</a>\r\n");
				}
				result.Append("\r\n");
				_dataRow3.Table.Dispose();
				_dataRow3 = null;
			}
		}
		/// <summary>
		/// Formats the current time with the server's culture and URL-encodes it, for use after the
		/// account id in the publish sign.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(System.DateTime.Now.ToString());
			return System.Web.HttpUtility.UrlEncode(result.ToString());
		}
	}
}
