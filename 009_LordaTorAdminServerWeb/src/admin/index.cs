/*
 * Builds the admin frameset page, with a top frame and an account-list frame, into one shared
 * StringBuilder. Before any markup is written, Load makes sure the application settings are loaded
 * and the caller is logged in. Both public methods go through Load. Load clears Result, runs
 * Control1 to fill application state from application.config and the request path, then runs
 * Control2, which restores a session from the account cookie or redirects to the login page.
 * Control2 reads the key, vector and URL that Control1 stores, so that order must be kept.
 */
using System;
using System.Text;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.AdminServer.BLL;

namespace LordaTor.AdminServer.Web.admin
{
	public class index
	{
		/// <summary>
		/// Used as a bare prefix for "application.config", so it must already end with a path
		/// separator.
		/// </summary>
		string _physicalApplicationPath;
		bool _isStaticMode;
		bool _hasBaseFileName;
		string _generateBaseFileName;
		string _Url;

		/// <summary>
		/// Both Generate methods return this same builder. Each Load clears and refills it, so a
		/// caller that keeps the reference sees the next page's text.
		/// </summary>
		public StringBuilder Result = new StringBuilder(720);

		public index(string physicalApplicationPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
		}

		/// <summary>
		/// 生成主动页面
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}

		/// <summary>
		/// 生成静态页面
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
				_generateBaseFileName = "index";
			}
			Load();
			// Example: a null baseFileName with extension ".html" gives "index.html", and a
			// baseFileName of "home" gives "home.html".
			fileName = _generateBaseFileName + extension;
			return Result;
		}

		void Load()
		{
			// _Url is this page's address relative to admin/. Every login redirect in Control2
			// builds its backurl from it.
			_Url = "index.ashx?";
			StringBuilder result = Result;
			// Clearing first keeps output from an earlier call on the same instance out of the new
			// page.
			if (result.Length > 0)
				result.Remove(0, result.Length);
			// Control1 must run first, because Control2 reads adminserverkey, adminservervector
			// and adminserverurl from application state that Control1 fills.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Frameset//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<title>示例管理员系统 1.2</title>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
</head>
<frameset rows=""30,*"" frameborder=""no"" border=""0"" framespacing=""0"">
<frame src=""top.ashx"" name=""top"" scrolling=""No"" noresize=""noresize"" id=""topFrame"" />
<frame src=""listaccount.ashx"" name=""main"" id=""mainFrame"" />
</frameset>
<noframes>
<body>
</body>
</noframes>
</html>");
		}

		private void Control1(StringBuilder result)
		{
			// Setup runs only while adminserverfirstclienturl is missing, so application.config is
			// read once per application rather than once per request.
			if (CurrentContext.GetApplication("adminserverfirstclienturl") == null)
			{
				System.Xml.XmlDocument xmldoc = ConfigFile.Read(_physicalApplicationPath + "application.config");
				if (CurrentContext.GetApplication("adminserverurl") == null)
				{
					string uri = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
					if (uri.IndexOf('?') > -1)
					{
						uri = uri.Substring(0, uri.IndexOf('?'));
					}
					// Keeps the path up to and including the last slash, then appends "../". For
					// /x/admin/index.ashx this stores /x/admin/../.
					uri = uri.Substring(0, uri.LastIndexOf('/') + 1);
					System.Web.HttpContext.Current.Application["adminserverurl"] = uri + "../";
					System.Web.HttpContext.Current.Application["adminserverkey"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					System.Web.HttpContext.Current.Application["adminservervector"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
				}
				System.Web.HttpContext.Current.Application["adminserverfirstclienturl"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["firstclienturl"].Value;
			}
		}

		void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				// With no session, the account cookie is used to restore one. With neither a
				// session nor a cookie, the user goes straight to login.
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					string errormsg = null;

                    // The cookie text goes to Security.AESDecrypt with the key and vector that
                    // Control1 stored. The result is split on commas, and empty parts are dropped.
                    string adminserveraccount = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
					string[] adminserveraccounts = adminserveraccount.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (adminserveraccounts == null || adminserveraccounts.Length < 2)
					{
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");

						string[] hosts = System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
						System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
						// For a DNS host a.b.c the domain is .b.c. For an IP address or a
						// one-label host it is empty.
						cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
						cookie.Path = "/";
						cookie.Expires = System.DateTime.Now.AddDays(1.0);
						cookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(cookie);

						string Url2;
						// With _Url set to index.ashx?, both trims give index.ashx, so backurl is
						// adminserverurl + admin/index.ashx, URL-encoded.
						Url2 = _Url.TrimEnd(new Char[] { '?' });
						Url2 = Url2.TrimEnd(new Char[] { '&' });

						System.Web.HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + Url2));
					}

					string adminserveraccountfullname = null;
					// The decoded value is read as id,password. For 5,abc the id is 5, and abc is
					// passed to ReLogin.
					int adminserveraccountid = int.Parse(adminserveraccounts[0]);
					string temporaryoperationpassword = adminserveraccounts[1];
					if (LordaTor.AdminServer.BLL.Action.ReLogin(ref errormsg, ref adminserveraccountfullname, adminserveraccountid, temporaryoperationpassword))
					{
						// A successful ReLogin puts the id and full name in the session, so later
						// requests skip the cookie path.
						System.Web.HttpContext.Current.Session["adminserveraccountid"] = adminserveraccountid;
						System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = adminserveraccountfullname;
					}
					else
					{
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");

						string[] hosts = System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
						System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
						cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1 ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
						cookie.Path = "/";
						cookie.Expires = System.DateTime.Now.AddDays(1.0);
						cookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(cookie);

						string Url2;
						Url2 = _Url.TrimEnd(new Char[] { '?' });
						Url2 = Url2.TrimEnd(new Char[] { '&' });

						System.Web.HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + Url2));
					}
				}
				else
				{
					string Url2;
					Url2 = _Url.TrimEnd(new Char[] { '?' });
					Url2 = Url2.TrimEnd(new Char[] { '&' });

					System.Web.HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + Url2));
				}
			}
			// This check runs after a session has been found or restored. Any account id other
			// than 10001 is sent to login.
			if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001)
			{
				string Url2;
				Url2 = _Url.TrimEnd(new Char[] { '?' });
				Url2 = Url2.TrimEnd(new Char[] { '&' });

				System.Web.HttpContext.Current.Response.Redirect("../login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + "admin/" + Url2));
			}
		}
	}
}
