/*
 * Builds the HTML of a login page into a reusable StringBuilder and, before writing it, handles
 * the "login", "relogin" or "exit" action named by the query string. A caller fills the public
 * query and form fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load, which
 * first copies settings from application.config into application state (Control1), then runs the
 * action (Control2), then appends the markup. Successful logins, relogin checks and logouts
 * usually redirect or end the response, so in those cases the page body is not meant to be seen.
 * The _message field carries error text from the login call into the page.
 */
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.UserServer.BLL;
using System;
using System.Text;
using System.Web;
using System.Xml;

namespace LordaTor.UserServer.Web
{
    using Action = LordaTor.UserServer.BLL.Action;
    using DateTime = System.DateTime;
	public class login
	{
		/// <summary>
		/// Chooses the branch in Control2: "login", "relogin" or "exit". Any other value, including
		/// null, only renders the form.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Return address. It is echoed in the header link and in the register and forgot-password
		/// links, carried in rebuilt URLs and used as a redirect target.
		/// </summary>
		public string QueryStringbackurl;
		/// <summary>
		/// Encrypted token read only by the relogin branch; it is also carried along in rebuilt
		/// URLs.
		/// </summary>
		public string QueryStringdata;
		/// <summary>
		/// A form field may arrive more than once, so the login branch joins all of its entries
		/// with commas into one string.
		/// </summary>
		public string[] Formaccountname;
		public string[] Formaccountpassword;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Self URL holding the current query values followed by "_action"; the form appends
		/// "=login" to it.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Filled by reference by Action.Login or Action.ReLogin; any non-empty text is written
		/// into the error div.
		/// </summary>
		private string _message;
		/// <summary>
		/// Shared output buffer. Load clears it on every call, so a reference returned earlier is
		/// overwritten by the next generation.
		/// </summary>
		public StringBuilder Result=new StringBuilder(1526);
		public login(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		public StringBuilder GenerateActivePage()
		{
			// Dynamic mode: links point to login.ashx with query strings.
			_isStaticMode=false;
			Load();
			return Result;
		}
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode=true;
			_generateFileExtension=extension;
			Load();
			// With no override key, a backurl of "a b", no data and extension ".htm" give
			// "loginbackurla+b.htm".
			fileName=GetUrl(null,null);
			return Result;
		}
		private void Load()
		{
			// Example: with _directoryPath "/u/", backurl "/x" and no data this yields
			// "/u/login.ashx?backurl=%2fx&_action".
			__actionUrl=GetBaseUrl("_action")+"_action";
			StringBuilder result=Result;
			// Clears the output of any earlier call before the new page is built.
			if(result.Length>0)
			result.Remove(0,result.Length);
			// Must run before Control2, because the login branch reads the account key, vector and
			// client URL that Control1 stores.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>用户通行证</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n</head>\r\n<body>\r\n<div id=\"header\">\r\n用户登录");
			// Only a relative URL or an http or https URL becomes the return link, and it is
			// attribute-encoded before it is written.
			if(QueryStringbackurl!=null&&IsWebUrl(QueryStringbackurl)){
				result.Append("&nbsp;<a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(QueryStringbackurl));
				result.Append("\">返回</a>");
			}
			result.Append("\r\n</div>\r\n<div class=\"container\">\r\n<form name=\"login\" method=\"post\" action=\"");
			result.Append(__actionUrl);
			result.Append("=login\">\r\n<table>\r\n<tr><td width=\"55\">账　号:</td><td><input type=\"text\" name=\"accountname\" maxlength=\"10\" class=\"textbox\"/></td></tr>\r\n<tr><td>密　码:</td><td><input type=\"password\" name=\"accountpassword\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">登录</button>&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"registeraccount.ashx?backurl=");
			result.Append(UrlEncode1());
			result.Append("\">注册</a>&nbsp;&nbsp;<a href=\"getaccountpassword.ashx?backurl=");
			result.Append(UrlEncode2());
			result.Append("\">忘记密码？</a></td></tr>\r\n<tr>\r\n<td></td>\r\n<td id=\"message\">\r\n");
			if(!string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<div class=\"error\">提示:");
				result.Append(_message);
				result.Append("</div>\r\n");
			}
			result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n</body>\r\n</html>");
		}
		/// <summary>
		/// Leaves out the parameter named by key so the caller can append it. A trailing "&amp;" is
		/// added only if at least one parameter was written; otherwise the result ends with "?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl;
			baseUrl=_directoryPath+"login.ashx?";
			bool first=true;
			if(key!="backurl"&&!string.IsNullOrEmpty(QueryStringbackurl)){first=false;baseUrl=baseUrl+"backurl="+HttpUtility.UrlEncode(QueryStringbackurl);}
			if(key!="data"&&!string.IsNullOrEmpty(QueryStringdata))
			{
				if(first){first=false;baseUrl=baseUrl+"data="+HttpUtility.UrlEncode(QueryStringdata);}
				else baseUrl=baseUrl+"&data="+HttpUtility.UrlEncode(QueryStringdata);
			}
			if(!first)baseUrl+="&";
			return baseUrl;
		}
		/// <summary>
		/// A non-null key replaces the stored value of that parameter. Static mode joins names and
		/// encoded values with no separators to form a file name, while dynamic mode builds a
		/// normal query string.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			if(_isStaticMode)
			{
				url="login";
				if(key=="backurl")url=url+"backurl"+HttpUtility.UrlEncode(value);
				else if(!string.IsNullOrEmpty(QueryStringbackurl))url=url+"backurl"+HttpUtility.UrlEncode(QueryStringbackurl);
				if(key=="data")url=url+"data"+HttpUtility.UrlEncode(value);
				else if(!string.IsNullOrEmpty(QueryStringdata))url=url+"data"+HttpUtility.UrlEncode(QueryStringdata);
				url+= _generateFileExtension;
				return url;
			}
			else
			{
				url="login.ashx?";
				bool first=true;
				if(key=="backurl"){first=false;url=url+"backurl="+HttpUtility.UrlEncode(value);}
				else if(!string.IsNullOrEmpty(QueryStringbackurl)){first=false;url=url+"backurl="+HttpUtility.UrlEncode(QueryStringbackurl);}
				if(key=="data")
				{
					if(first){first=false;url=url+"data="+HttpUtility.UrlEncode(value);}
					else url=url+"&data="+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringdata))
				{
					if(first)	{first=false;url=url+"data="+HttpUtility.UrlEncode(QueryStringdata);}
					else url=url+"&data="+HttpUtility.UrlEncode(QueryStringdata);
				}
				return url;
			}
		}
		private void Control1(StringBuilder result)
		{
			// The block stores this key itself, so later requests that find it skip reading the
			// config again.
			if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverfirstclienturl")==null)
			{
				string currUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(currUrl.IndexOf('?')>-1)currUrl=currUrl.Substring(0,currUrl.IndexOf('?'));
				currUrl=currUrl.Substring(0,currUrl.LastIndexOf('/')+1);
				XmlDocument applicationConfig=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
					{
						string adminServerUrl=applicationConfig.GetElementsByTagName("adminserver")[0].Attributes["serverurl"].Value;
						if(adminServerUrl=="")adminServerUrl=currUrl;
						else if(adminServerUrl[0]=='/')
						{
							string hostPart=currUrl.Substring(currUrl.IndexOf("://")+3);
							adminServerUrl=currUrl.Substring(0,currUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+adminServerUrl;
						}
						else if(adminServerUrl.IndexOf("://")<0)adminServerUrl=currUrl+adminServerUrl;
						HttpContext.Current.Application["adminserverurl"]=adminServerUrl;
						HttpContext.Current.Application["adminserverkey"]=applicationConfig.GetElementsByTagName("adminserver")[0].Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=applicationConfig.GetElementsByTagName("adminserver")[0].Attributes["vector"].Value;
					}
					// Read whenever this key is missing, even if the admin URL, key and vector
					// were already cached.
					HttpContext.Current.Application["adminservernextclienturl"]=applicationConfig.GetElementsByTagName("adminserver")[0].Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null)
				{
					HttpContext.Current.Application["userserverurl"]=currUrl;
					HttpContext.Current.Application["userserverkey"]=applicationConfig.GetElementsByTagName("userserver")[0].Attributes["key"].Value;
					HttpContext.Current.Application["userservervector"]=applicationConfig.GetElementsByTagName("userserver")[0].Attributes["vector"].Value;
				}
				HttpContext.Current.Application["userserverfirstclienturl"]=applicationConfig.GetElementsByTagName("userserver")[0].Attributes["firstclienturl"].Value;
				HttpContext.Current.Application["userserveraccountkey"]=applicationConfig.GetElementsByTagName("userserver")[0].Attributes["accountkey"].Value;
				HttpContext.Current.Application["userserveraccountvector"]=applicationConfig.GetElementsByTagName("userserver")[0].Attributes["accountvector"].Value;
				// bool.Parse accepts only "true" or "false" in any letter case and throws on any
				// other text.
				HttpContext.Current.Application["userserverischeckaccountregister"]=bool.Parse(applicationConfig.GetElementsByTagName("userserver")[0].Attributes["ischeckaccountregister"].Value);
				HttpContext.Current.Application["userserverischeckaccountupdate"]=bool.Parse(applicationConfig.GetElementsByTagName("userserver")[0].Attributes["ischeckaccountupdate"].Value);
				HttpContext.Current.Application["userserverenableuploadphoto"]=bool.Parse(applicationConfig.GetElementsByTagName("userserver")[0].Attributes["enableuploadphoto"].Value);
			}
		}
		private void Control2(StringBuilder result)
		{
			result.Append("\r\n");
			switch(QueryString_action)
			{
				case "login":
					// Repeated form entries become a single comma-joined name or password.
					string accountName=LordaTor.Text.Join(Formaccountname,",");
					string accountPassword=LordaTor.Text.Join(Formaccountpassword,",");
					// A fresh 10-character code is passed to Login and embedded in both the cookie
					// and the data token.
					string randCode=LordaTor.Random.NextCode(10);
					int accountId=0;
					if(Action.Login(ref _message,ref accountId,accountName,accountPassword,LordaTor.WebUtility.CurrentContext.GetApplicationString("userserveraccountkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("userserveraccountvector"),HttpContext.Current.Request.UserHostAddress,randCode))
					{
						HttpContext.Current.Session["userserveraccountid"]=accountId;
						HttpContext.Current.Session["userserveraccountname"]=accountName;
						// Drops any cookie of this name already queued in this response before the
						// new one is added.
						HttpContext.Current.Response.Cookies.Remove("userserveraccount");
						string[] hosts=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie accountCookie=new HttpCookie("userserveraccount");
						accountCookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hosts.Length>1)?"."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1]:"";
						accountCookie.Path="/";
						accountCookie.Expires=DateTime.Now.AddDays(30);
						accountCookie.HttpOnly=true;
						accountCookie["data"]=LordaTor.Security.AESEncrypt(accountName+","+randCode,LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"),true);
						HttpContext.Current.Response.Cookies.Add(accountCookie);
						// The token adds the current time, and the relogin branch accepts it only
						// within ten seconds either side of the clock.
						string data=LordaTor.Security.AESEncrypt(accountName+","+randCode+","+DateTime.Now.ToString(),LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"),true);
						// If a first client URL is configured, the login is passed to it with the
						// token and backurl. Otherwise the user is sent to a local backurl, or the
						// response ends.
						if(!string.IsNullOrEmpty(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverfirstclienturl"))){
							HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverfirstclienturl")+"userclient.ashx?_action=login&data="+data+"&backurl="+HttpUtility.UrlEncode(QueryStringbackurl));
						}else{
							if(!string.IsNullOrEmpty(QueryStringbackurl)&&LordaTor.WebUtility.CurrentContext.IsLocalUrl(QueryStringbackurl))HttpContext.Current.Response.Redirect(QueryStringbackurl);
							else HttpContext.Current.Response.End();
						}
					}
					break;
				case "relogin":
					string[] values=LordaTor.Security.AESDecrypt(QueryStringdata,LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector")).Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
					if(values==null||values.Length<3)HttpContext.Current.Response.End();
					string oldAccountName=values[0];
					string oldRandCode=values[1];
					// Parsed with the current culture, matching the DateTime.ToString call that
					// wrote the value.
					DateTime loginDateTime=DateTime.Parse(values[2]);
					// Ends the response if the time is more than ten seconds old or more than ten
					// seconds ahead.
					if(loginDateTime.CompareTo(DateTime.Now.AddSeconds(-10))<0||loginDateTime.CompareTo(DateTime.Now.AddSeconds(10))>0)HttpContext.Current.Response.End();
					int accountId2=0;
					if(Action.ReLogin(ref _message,ref accountId2,oldAccountName,oldRandCode))
					{
						// On success the only response body is the account id as plain text.
						HttpContext.Current.Response.Write(accountId2);
						HttpContext.Current.Response.End();
					}
					else
					{
						HttpContext.Current.Response.End();
					}
					break;
				case "exit":
					// Logout clears the session values and replaces the account cookie with one
					// that has no data. The cookie uses the same domain rule and expires in one
					// day.
					HttpContext.Current.Session["userserveraccountid"]=null;
					HttpContext.Current.Session["userserveraccountname"]=null;
					HttpContext.Current.Response.Cookies.Remove("userserveraccount");
					string[] hosts2=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
					HttpCookie accountCookie2=new HttpCookie("userserveraccount");
					accountCookie2.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hosts2.Length>1)?"."+hosts2[hosts2.Length-2]+"."+hosts2[hosts2.Length-1]:"";
					accountCookie2.Path="/";
					accountCookie2.Expires=DateTime.Now.AddDays(1);
					accountCookie2.HttpOnly=true;
					HttpContext.Current.Response.Cookies.Add(accountCookie2);
					// The same client-URL-first order as login: the exit is passed to the client
					// URL, then to a local backurl, else the response ends.
					if(!string.IsNullOrEmpty(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverfirstclienturl")))
					{
						HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverfirstclienturl")+"userclient.ashx?_action=exit&backurl="+HttpUtility.UrlEncode(QueryStringbackurl));
					}
					else if(!string.IsNullOrEmpty(QueryStringbackurl))
					{
						if(LordaTor.WebUtility.CurrentContext.IsLocalUrl(QueryStringbackurl))HttpContext.Current.Response.Redirect(QueryStringbackurl);
						else HttpContext.Current.Response.End();
					}
					break;
			}
		}
		/// <summary>
		/// Returns the URL-encoded backurl; a null backurl appends nothing and so encodes to an
		/// empty string.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder url=new StringBuilder();
			url.Append(QueryStringbackurl);
			return HttpUtility.UrlEncode(url.ToString());
		}
		private string UrlEncode2()
		{
			StringBuilder url=new StringBuilder();
			url.Append(QueryStringbackurl);
			return HttpUtility.UrlEncode(url.ToString());
		}
		/// <summary>
		/// Trims the value first. Relative URLs pass, and absolute ones pass only with an http or
		/// https scheme, so "javascript:x" returns false.
		/// </summary>
		private static bool IsWebUrl(string value)
		{
			Uri uri;
			if(!Uri.TryCreate(value.Trim(),UriKind.RelativeOrAbsolute,out uri))return false;
			return !uri.IsAbsoluteUri||uri.Scheme==Uri.UriSchemeHttp||uri.Scheme==Uri.UriSchemeHttps;
		}
	}
}
