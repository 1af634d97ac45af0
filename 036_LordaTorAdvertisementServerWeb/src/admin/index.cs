/*
 * Builds the admin frameset page for the advertisement server, first making sure shared server
 * addresses are known and the visitor is signed in. Load empties the shared Result buffer.
 * Control1 then loads the admin-server and user-server URLs, keys and vectors from
 * application.config into application state. Control2 uses those values to restore a session from
 * the encrypted account cookie, or else redirects to the admin server's login page. Only after
 * both steps does Load append the fixed XHTML frameset with its top and main frames.
 */
using System;
using System.Xml;
using System.Text;
using System.Web;

using LordaTor;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;

namespace LordaTor.AdvertisementServer.Web.admin
{
	using DateTime = System.DateTime;
	public class index
	{
		private string _physicalApplicationPath;
		private bool _isStaticMode;
		private string _Url;

		/// <summary>
		/// Output buffer returned by both Generate methods; the same instance is reused across
		/// calls, so Load empties it before writing.
		/// </summary>
		public StringBuilder Result = new StringBuilder(707);

		public index(string physicalApplicationPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
		}


		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}
		/// <summary>
		/// Renders the same markup as the active page and names the output file from the extension,
		/// so ".html" gives "index.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			Load();
			fileName = "index" + extension;
			return Result;
		}


		private void Load()
		{
			// Set before Control2, which trims the trailing "?" to get "index.ashx" as the page to
			// return to after login.
			_Url = "index.ashx?";
			StringBuilder sb = Result;
			if (sb.Length > 0)
				sb.Remove(0, sb.Length);
			Control1(sb);
			sb.Append("\r\n");
			// Must follow Control1, because it reads adminserverurl, the admin key and vector, and
			// advertisementserverurl from application state.
			Control2(sb);
			sb.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Frameset//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<title>蓝鲸广告系统 1.1</title>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
</head>
<frameset rows=""30,*"" frameborder=""no"" border=""0"" framespacing=""0"">
<frame src=""top.ashx"" name=""top"" scrolling=""No"" noresize=""noresize"" id=""top"" />
<frame src=""listadvertisement.ashx"" name=""main"" id=""main"" />
</frameset>
<noframes>
<body>
</body>
</noframes>
</html>");
		}


		private void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("advertisementurl") == null)
			{
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				if (url.IndexOf('?') > -1)
					url = url.Substring(0, url.IndexOf('?'));
				url = url.Substring(0, url.LastIndexOf('/') + 1);

				XmlDocument doc = ConfigFile.Read(_physicalApplicationPath + "application.config");
				// The next-client URL is read whenever it is missing, but the server URL, key and
				// vector are read only if the server URL is not already stored.
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverUrl = doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
							serverUrl = url + "../";
						else if (serverUrl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
							serverUrl = url + "../" + serverUrl;
						HttpContext.Current.Application["adminserverurl"] = serverUrl;
						HttpContext.Current.Application["adminserverkey"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Same resolution as for the admin server, but using the userserver element and
				// its own application keys.
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverUrl = doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverUrl == "")
							serverUrl = url + "../";
						else if (serverUrl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							serverUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverUrl;
						}
						else if (serverUrl.IndexOf("://") < 0)
							serverUrl = url + "../" + serverUrl;
						HttpContext.Current.Application["userserverurl"] = serverUrl;
						HttpContext.Current.Application["userserverkey"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Root of this application, one level above admin, used as the base of the login
				// return URL.
				HttpContext.Current.Application["advertisementserverurl"] = url + "../";
			}
		}

		private void Control2(StringBuilder result)
		{
			// Nothing happens when the session already holds an account id.
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// The cookie is decrypted, then re-encrypted with the current time
						// appended before it is sent to the admin server's relogin action.
						string account = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						string account_encrypt = Security.AESEncrypt(account + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string response = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + account_encrypt, 10000, Encoding.UTF8);
						// A non-empty reply is read as "id,name". Text before the first comma is
						// parsed as the account id and everything after it is the name, so
						// "12,Ann,B" gives 12 and "Ann,B".
						if (response != "")
						{
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(response.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"] = response.Substring(response.IndexOf(',') + 1);
						}
						else
						{
							// On an empty reply the cookie is replaced by one with no data that
							// expires in a day, and the visitor is sent to login.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie accountcookie = new HttpCookie("adminserveraccount");
							// For a DNS host with at least two labels the cookie domain is the
							// last two labels, so admin.example.com gives .example.com. IP
							// addresses and single-label hosts leave the domain empty.
							accountcookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1) ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
							accountcookie.Path = "/";
							accountcookie.Expires = DateTime.Now.AddDays(1);
							accountcookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(accountcookie);
							string url = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("advertisementserverurl") + "admin/" + url));
						}
					}
					catch
					{
						// Any exception from decryption, the request or parsing the reply clears
						// the cookie and redirects to login, the same way as an empty reply.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie accountcookie = new HttpCookie("adminserveraccount");
						accountcookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1) ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
						accountcookie.Path = "/";
						accountcookie.Expires = DateTime.Now.AddDays(1);
						accountcookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(accountcookie);
						string url = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("advertisementserverurl") + "admin/" + url));
					}
				}
				else
				{
					// With no account cookie at all, the visitor goes straight to login with this
					// page passed as backurl.
					string url = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("advertisementserverurl") + "admin/" + url));
				}
			}
		}
	}
}
