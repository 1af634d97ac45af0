/*
 * Builds the admin area's top account bar as HTML in one reused StringBuilder. Load first clears
 * the buffer and caches the site URL and config values in application state. It then checks the
 * login, which can redirect to the login page before any markup is written. Last, it appends the
 * bar: the session account id, plus change-password and logout links whose backurl points to the
 * admin index. Both public entry points set the mode and call Load, so Result holds only the
 * latest page.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using LordaTor.WebUtility;
using LordaTor.AdminServer.BLL;
using LordaTor.IOUtility;

namespace LordaTor.AdminServer.Web.admin
{
	public class AccountBarPage
	{
		/// <summary>
		/// Used as a folder prefix that is joined directly to "application.config", so it must end
		/// with a path separator.
		/// </summary>
		private string _physicalApplicationPath;
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		/// <summary>
		/// Base name for static output, defaulting to "top"; for example, a null base name and
		/// extension ".htm" give the file name "top.htm".
		/// </summary>
		private string _generateBaseFileName;
		/// <summary>
		/// Relative page address that each login redirect uses as the tail of its backurl; Load
		/// sets it before any check runs.
		/// </summary>
		private string _Url = null;

		/// <summary>
		/// Both generate methods return this same buffer, so content a caller holds is overwritten
		/// by the next generate call.
		/// </summary>
		public StringBuilder Result = new StringBuilder(922);
		public AccountBarPage(string physicalApplicationPath)
		{
			this._physicalApplicationPath = physicalApplicationPath;
		}
		public StringBuilder GenerateActivePage()
		{
			this._isStaticMode = false;
			this.Load();
			return this.Result;
		}
		public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
		{
			this._isStaticMode = true;
			if (baseFileName != null)
			{
				this._hasBaseFileName = true;
				this._generateBaseFileName = baseFileName;
			}
			else
			{
				this._hasBaseFileName = false;
				this._generateBaseFileName = "top";
			}
			this.Load();
			// The file name is only a suggestion for the caller; this class writes no file.
			fileName = this._generateBaseFileName + extension;
			return this.Result;
		}
		private void Load()
		{
			// CheckLogin trims the trailing "?" from this value, so the backurl ends in
			// "admin/top.ashx".
			_Url = "top.ashx?";
			StringBuilder RESULT = this.Result;
			// Clearing first keeps a previous page's markup out of this one.
			if (RESULT.Length > 0)
			{
				RESULT.Remove(0, RESULT.Length);
			}
			// #Control Start UTF-8 21 [Comment]
			this.Addadminserverurl(RESULT);
			// #Control End
			RESULT.Append("\r\n");
			// #Control Start UTF-8 52 [Comment]
			this.CheckLogin(RESULT);
			// #Control End
			RESULT.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title></title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n</head>\r\n<body>\r\n<div id=\"accountbar2\">\r\n<b>"
				);
			// Reached only after CheckLogin has left a session account id in place.
			RESULT.Append(CurrentContext.GetSessionString("adminserveraccountid"));
			RESULT.Append("</b>|<a href=\"../updateloginpassword.ashx?backurl=");
			RESULT.Append(this.UrlEncode1());
			RESULT.Append("\" target=\"_top\">修改密码</a>|<a href=\"../login.ashx?_action=exit&backurl=");
			RESULT.Append(this.UrlEncode2());
			RESULT.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011<a href=\"http://www.vendor.example\" target=\"_blank\">示例软件</a>\r\n</div>\r\n</body>\r\n</html>");
		}
		// #Control Start UTF-8 4C [Comment]
		private void Addadminserverurl(StringBuilder result)
		{
			// Because this is keyed on firstclienturl, the config file is read until that value is
			// stored; adminserverurl, key and vector are filled inside only when still missing.
			if (CurrentContext.GetApplication("adminserverfirstclienturl") == null)
			{
				XmlDocument XmlDocument = ConfigFile.Read(this._physicalApplicationPath + "application.config");
				// Site URL, key and vector are set once from the first request to arrive; the
				// stored base URL keeps only that request's path, not its host.
				if (CurrentContext.GetApplication("adminserverurl") == null)
				{
					#region 获取url地址
					string serviceUrl = HttpContext.Current.Request.Url.AbsolutePath;
					if (serviceUrl.IndexOf('?') > -1)
					{
						serviceUrl = serviceUrl.Substring(0, serviceUrl.IndexOf('?')); // /Web/SysMng/index.aspx
					}
					// /Web/SysMng/index.aspx --> /Web/SysMng/
					serviceUrl = serviceUrl.Substring(0, serviceUrl.LastIndexOf('/') + 1);
					// For example, a request path "/app/admin/top.ashx" is cut to "/app/admin/",
					// and "/app/admin/../" is stored; appending "admin/index.ashx" later resolves
					// back into the admin folder.
					HttpContext.Current.Application["adminserverurl"] = serviceUrl + "../";
					// Key and vector come from the first adminserver element's attributes and are
					// what CheckLogin uses to decrypt the account cookie.
					HttpContext.Current.Application["adminserverkey"] = XmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["adminservervector"] = XmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					#endregion
				}
				HttpContext.Current.Application["adminserverfirstclienturl"] = XmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["firstclienturl"].Value;
			}
		}
		// #Control End
		// #Control Start UTF-8 6D [Comment]
		private void CheckLogin(StringBuilder result)
		{
			// With no session account, the account cookie is the only way back in; without that
			// cookie the user goes straight to login.
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				string[] hosts;
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					string message = null;
					// Decrypts the cookie with the cached key and vector and splits on commas,
					// dropping empty pieces; for example, "5,,pw" still yields the two fields "5"
					// and "pw".
					string[] cookieArray = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector")).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					// A cookie that decrypts to fewer than two fields is replaced by an empty
					// cookie, and the user is sent to login.
					if (cookieArray == null || cookieArray.Length < 2)
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						// Scopes the replacement cookie to the last two host labels, e.g.
						// admin.example.com gives ".example.com"; when the host is an IP address
						// or a single label, the domain is left empty.
						cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
						cookie.Path = "/";
						// The replacement cookie lasts one day from the server's local time.
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						string qs = this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
						// Response.Redirect ends the response here, so no page markup follows; the
						// backurl is URL-encoded, for example "/app/admin/../admin/top.ashx".
						HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + qs));
					}
					else
					{
						int ID;
						string password, FullName;
						// The first field must parse as an int account id and the second is the
						// password; ReLogin checks them and, on success, fills FullName.
						ID = int.Parse(cookieArray[0]);
						password = cookieArray[1];
						FullName = null;
						if (LordaTor.AdminServer.BLL.Action.ReLogin(ref message, ref FullName, ID, password))
						{
							// Storing the id in session lets later requests skip the cookie path.
							HttpContext.Current.Session["adminserveraccountid"] = ID;
							HttpContext.Current.Session["adminserveraccountfullname"] = FullName;
						}
						else
						{
							// A failed re-login clears the cookie the same way as a malformed one.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							hosts = HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
							cookie.Path = "/";
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							string qs = this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
							HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + qs));
						}
					}
				}
				else
				{
					string qs = this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
					HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + qs));
				}
			}
			// This runs after any session restore, and every account id other than 10001 is
			// redirected to login; the cast expects the session value to be an int.
			if ((int)CurrentContext.GetSession("adminserveraccountid")!= 10001)
			{
				string qs = this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
				HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + qs));
			}
		}
		// #Control End
		// #Control Start UTF-8 205 [Comment]
		private string UrlEncode1()
		{
			StringBuilder T = new StringBuilder();
			T.Append(CurrentContext.GetApplicationString("adminserverurl"));
			T.Append("admin/index.ashx");
			// The encoded index address becomes the change-password link's backurl; UrlEncode2
			// builds the same string for the logout link.
			return HttpUtility.UrlEncode(T.ToString());
		}
		// #Control End
		// #Control Start UTF-8 5E [Comment]
		private string UrlEncode2()
		{
			StringBuilder T = new StringBuilder();
			T.Append(CurrentContext.GetApplicationString("adminserverurl"));
			T.Append("admin/index.ashx");
			return HttpUtility.UrlEncode(T.ToString());
		}
		// #Control End
	}
}
