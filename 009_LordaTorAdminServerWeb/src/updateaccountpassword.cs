/*
 * Builds the HTML page where a logged-in admin changes their password, and handles that page's own
 * form post. The caller fills the public query and form fields, then calls GenerateActivePage or
 * GenerateStaticPage, which both run Load. Load runs three steps in a fixed order before writing
 * the markup. Control1 caches config values in application state. Control2 uses the cached key and
 * vector to restore or demand a login. Control3 reads the signed-in account id from session when
 * it processes the post. Control3 sets _actionResult and _message, and these two fields decide
 * which parts of the page are rendered.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Xml;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.AdminServer.BLL;

namespace LordaTor.AdminServer.Web
{
    using DateTime = System.DateTime;
	public class updateaccountpassword
	{
		/// <summary>
		/// Set by the caller before generating; only the value "updateaccountpassword" makes
		/// Control3 process the posted form.
		/// </summary>
		public string QueryString_action;
		public string QueryStringbackurl;
		/// <summary>
		/// Raw posted values; Control3 passes each array through Text.Join with a comma before
		/// using it.
		/// </summary>
		public string[] Formverificationcode;
		public string[] Formoldaccountpassword;
		public string[] Formnewaccountpassword;
		public string[] Formnewaccountpassword2;

		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode;
		private string _generateFileExtension;
		private string __actionUrl;
		private string _Url;

		private bool _actionResult;
		private string _message;

		/// <summary>
		/// Reused across calls; Load empties it first, so a second generate call returns a fresh
		/// page, not appended text.
		/// </summary>
		public StringBuilder Result = new StringBuilder(2013);

		public updateaccountpassword(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}

		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();

			return Result;
		}

		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();
			// Called with no key, so the name keeps only the current backurl, if there is one,
			// plus the chosen extension.
			fileName = GetUrl(null, null);

			return Result;
		}

		private void Load()
		{
			_Url = GetBaseUrl(null);
			// GetBaseUrl ends in '?' or '&', so the form action becomes, for example,
			// "/admin/updateaccountpassword.ashx?backurl=list.ashx&_action=updateaccountpassword".
			__actionUrl = GetBaseUrl("_action") + "_action";

			StringBuilder result = Result;

			if (result.Length > 0) result.Remove(0, result.Length);

			// Control1 must run before Control2, which decrypts with the key and vector Control1
			// caches. Control2 must run before Control3, which casts the session account id to
			// int.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>管理员通行证</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n</head>\r\n<body>\r\n<div id=\"header\">\r\n管理员密码修改");
 if (QueryStringbackurl != null) {  
			result.Append("&nbsp;<a href=\"");
			result.Append(GetBackHref(QueryStringbackurl));
			result.Append("\">返回</a>");
 } 
			result.Append("\r\n</div>\r\n<div class=\"container\">\r\n<form name=\"updateaccountpassword\" method=\"post\" action=\"");
			result.Append(__actionUrl);
			result.Append("=updateaccountpassword\">\r\n<table>\r\n");
 // Once the update succeeds, the input rows are dropped and only the message cell is rendered.
 if (_actionResult == false) {  
			result.Append("\r\n<tr><td width=\"80\">账　号:</td><td>");
			result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append("</td></tr>\r\n<tr><td>当前密码:</td><td><input type=\"password\" name=\"oldaccountpassword\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>新密码:</td><td><input type=\"password\" name=\"newaccountpassword\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>确认新密码:</td><td><input type=\"password\" name=\"newaccountpassword2\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>验证码:</td><td><input type=\"text\" name=\"verificationcode\" size=\"10\" maxlength=\"5\"/><img src=\"updateaccountpasswordverificationcode.ashx\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button></td></tr>\r\n");
 } 
			result.Append("\r\n<tr>\r\n<td></td>\r\n<td id=\"message\">\r\n");
 // A success message is written as plain text, while a failure message gets the error div below.
 if (_actionResult != false && !string.IsNullOrEmpty(_message)) {  
			result.Append("\r\n提示:");
			result.Append(_message);
			result.Append("\r\n");
 } 
			result.Append("\r\n");
 if (_actionResult == false && !string.IsNullOrEmpty(_message)) {  
			result.Append("\r\n<div class=\"error\">提示:");
			result.Append(_message);
			result.Append("</div>\r\n");
 } 
			result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n</body>\r\n</html>");
		}

		private static string GetBackHref(string url)
		{
			// A colon that appears before any '/', '?' or '#' marks a scheme. Only absolute http
			// or https URLs pass; for example, "mailto:x" yields "#". A colon after '?', as in
			// "p.ashx?t=1:2", is treated as relative and only encoded.
			int colon = url.IndexOf(':');
			int delimiter = url.IndexOfAny(new char[] {'/', '?', '#'});
			if (colon > -1 && (delimiter == -1 || colon < delimiter))
			{
				Uri uri;
				if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
					return "#";
			}
			return HttpUtility.HtmlAttributeEncode(url);
		}

		private string GetBaseUrl(string key)
		{
			// The result always ends with '?' or '&', so callers can append "name=value" directly.
			// When the key is "backurl", the existing backurl is left out so it is not added
			// twice.
			string url = _directoryPath + "updateaccountpassword.ashx?";

			if (key != "backurl" && !string.IsNullOrEmpty(QueryStringbackurl))
				url = url + "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl) + "&";
			return url;
		}

		private string GetUrl(string key, string value)
		{
			// Static mode builds a file name rather than a query string. The backurl value is
			// appended after the literal "backurl" with no '=' between them.
			if (_isStaticMode)
			{
				string url = "updateaccountpassword";

				if (key == "backurl")
					url = url +"backurl" + HttpUtility.UrlEncode(value);
				else if (!string.IsNullOrEmpty(QueryStringbackurl))
					url = url + "backurl" + HttpUtility.UrlEncode(QueryStringbackurl);
                url = url + _generateFileExtension;
				return url;
			}

			string path = "updateaccountpassword.ashx?";

			if (key == "backurl")
				path = path + "backurl=" + HttpUtility.UrlEncode(value);
			else if (!string.IsNullOrEmpty(QueryStringbackurl))
				path = path + "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
			return path;
		}

		private void Control1(StringBuilder result)
		{
			// Application state is filled only once per application, on the first request that
			// finds "adminserverfirstclienturl" missing.
			if(CurrentContext.GetApplication("adminserverfirstclienturl") == null)
			{
				XmlDocument xmlDoc = ConfigFile.Read(_physicalApplicationPath + "application.config");

				if(CurrentContext.GetApplication("adminserverurl") == null)
				{
					// Keeps the request path up to its last '/', so
					// "/admin/updateaccountpassword.ashx" becomes "/admin/".
					string url = HttpContext.Current.Request.Url.AbsolutePath;
                    if (url.IndexOf('?') > -1) url = url.Substring(0, url.IndexOf('?'));
                    url = url.Substring(0, url.LastIndexOf('/') + 1);

					HttpContext.Current.Application["adminserverurl"] = url;
					HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
				}

				HttpContext.Current.Application["adminserverfirstclienturl"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["firstclienturl"].Value;
				HttpContext.Current.Application["adminserveraccountkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["accountkey"].Value;
				HttpContext.Current.Application["adminserveraccountvector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["accountvector"].Value;
			}
		}

		private void Control2(StringBuilder result)
		{
			// Runs only when the session has no account id, and tries to restore one from the
			// "adminserveraccount" cookie.
			if(CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if(CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					string message = null;
					int accountID = 0;

					// The cookie holds AES-encrypted text. After splitting on commas, the first
					// part is the account name and the second is the login code passed to ReLogin.
					string[] data = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector")).Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);

					if(data == null || data.Length < 2)
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] host = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						// For a DNS host with two or more labels, the cookie domain is set to the
						// last two labels, so host "a.b.c" gives ".b.c". It must match the domain
						// the login cookie was set for, so that this value replaces it.
						cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && host.Length > 1 ? "." + host[host.Length - 2] + "." + host[host.Length - 1] : "";
						cookie.Path = "/";
						cookie.Expires = DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						// _Url ends in '?' or '&', and both are trimmed so the login page gets a
						// clean return address. That address is prefixed with the cached
						// application path.
						string url = _Url.TrimEnd(new char[] {'?'}).TrimEnd(new char[] {'&'});
						HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + url));
					}

					string accountName = data[0];
					string loginCode = data[1];

					// On success, both session keys are filled, so later requests skip the cookie
					// check.
					if(LordaTor.AdminServer.BLL.Action.ReLogin(ref message, ref accountID, accountName, loginCode))
					{
						HttpContext.Current.Session["adminserveraccountid"] = accountID;
						HttpContext.Current.Session["adminserveraccountname"] = accountName;
					}
					else
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] host = HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && host.Length > 1 ? "." + host[host.Length - 2] + "." + host[host.Length - 1] : "";
						cookie.Path = "/";
						cookie.Expires = DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						string url = _Url.TrimEnd(new char[] {'?'}).TrimEnd(new char[] {'&'});
						HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + url));
					}
				}
				else
				{
					// With neither a session nor a cookie, the user is sent straight to the login
					// page.
					string url = _Url.TrimEnd(new char[] {'?'}).TrimEnd(new char[] {'&'});
					HttpContext.Current.Response.Redirect("login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl") + url));
				}
			}
		}

		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
 if(QueryString_action == "updateaccountpassword") {  
			// Each check sets only _message and leaves _actionResult false, so the form is shown
			// again with the error.
			if(string.IsNullOrEmpty(Text.Join(Formverificationcode, ","))) {  
			_message = "验证码不能为空"; 
 } else if(CurrentContext.GetSessionString("adminserverupdateaccountpasswordverificationcode") != Text.Join(Formverificationcode, ",")) {  
			_message = "验证码错误"; 
 } else {  
			// The account key and vector cached by Control1 are passed along with the three
			// password fields. The returned flag becomes _actionResult.
			_actionResult = LordaTor.AdminServer.BLL.Action.UpdateAccountPassword(ref _message, (int)CurrentContext.GetSession("adminserveraccountid"), Text.Join(Formoldaccountpassword, ","), Text.Join(Formnewaccountpassword, ","), Text.Join(Formnewaccountpassword2, ","), CurrentContext.GetApplicationString("adminserveraccountkey"), CurrentContext.GetApplicationString("adminserveraccountvector")); 
 }
			// Cleared after every attempt, whatever the outcome, so a verification code can be
			// used for only one submission.
			HttpContext.Current.Session["adminserverupdateaccountpasswordverificationcode"] = null; 
 } 
		}
	}
}
