/*
 * Builds the header bar of the admin area as an XHTML string in Result, after it has made sure the
 * application-wide server settings and the admin session exist. Load first clears Result. Match1
 * then fills application state from application.config, and Match2 uses the stored admin key and
 * vector either to restore the session from an encrypted cookie or to redirect to the admin
 * server's login page. The markup written afterwards reads the session account name and id and the
 * stored server URLs, so both steps must run before it.
 */
using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;

namespace LordaTor.AdvertisementServer.Web.admin
{
	using DateTime = System.DateTime;
	public class top
	{		
		private string _physicalApplicationPath;
		private bool _isStaticMode;
		private string _Url;
		/// <summary>
		/// Reused output buffer returned by both Generate methods; Load empties it on every call,
		/// so a second call replaces the text instead of appending to it.
		/// </summary>
		public StringBuilder Result=new StringBuilder(1281);
		public top(string physicalApplicationPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
		}
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode=true;
			Load();
			fileName="top"+extension;
			return Result;
		}		
		private void Load()
		{
			// _Url must be set before Match2, which trims the trailing '?' or '&' to build the
			// login back URL, so 'top.ashx?' becomes 'top.ashx'.
			_Url="top.ashx?";
			StringBuilder result=Result;
			if(result.Length>0)result.Remove(0,result.Length);
			// Match1 must run before Match2 because the relogin request and the redirect read
			// adminserverkey, adminservervector, adminserverurl and advertisementserverurl from
			// application state.
			Match1(result);
			result.Append("\r\n");
			Match2(result);
			#region output
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title></title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
</head>
<body>
<div id=""accountbar2"">
<b>");
			result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append(@"</b>|<a href=""../listadvertisement.ashx"" target=""_blank"">预览广告</a>");
			// Unboxes as int, so the session value must be an int; Match2 stores it that way. Only
			// account id 10001 gets the administrators link.
			if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
			{
			result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('管理员','");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("admin/listaccount.ashx');\">管理员</a>");
			}
			result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('用户','");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("admin/listaccount.ashx');\">用户</a>|<a href=\"");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("updateaccountpassword.ashx?backurl=");
			// The password and exit links both pass the encoded admin index URL as backurl, so the
			// admin server can return there afterwards.
			result.Append(UrlEncode1());
			result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("login.ashx?_action=exit&backurl=");
			result.Append(UrlEncode2());
			result.Append(@""" target=""_top"">退出</a>
&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011<a href=""http://www.vendor.example"" target=""_blank"">示例软件</a>
</div>
</body>
</html>");
			#endregion
		}	
		/// <summary>
		/// Loads settings only while the application value 'advertisementurl' is null. The admin
		/// block and the user block each skip their work if their next-client URL is already
		/// stored. Within each block, the server URL, key and vector are read only if the server
		/// URL is also missing. A missing element or attribute makes Item(0) or Attributes[...]
		/// yield null, and the following access then throws.
		/// </summary>
		private void Match1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("advertisementurl")==null)
			{
				string url=HttpContext.Current.Request.Url.AbsoluteUri;
				if(url.IndexOf('?')>-1)
				{
					url=url.Substring(0,url.IndexOf('?'));
				}
				url=url.Substring(0,url.LastIndexOf('/')+1);
				XmlDocument xmlDocument;
				xmlDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("adminserverurl")==null)
					{
						string serverUrl;
						serverUrl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl=="")
						{
							serverUrl=url+"../";
						}
						else if(serverUrl[0]=='/')
						{
							string hostPart=url.Substring(url.IndexOf("://")+3);						
							serverUrl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf("://")<0)
						{
							serverUrl=url+"../"+serverUrl;
						}
						HttpContext.Current.Application["adminserverurl"]=serverUrl;
						HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("userserverurl")==null)
					{
						string serverUrl;
						serverUrl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl=="")
						{
							serverUrl=url+"../";
						}
						else if(serverUrl[0]=='/')
						{
							string hostPart=url.Substring(url.IndexOf("://")+3);						
							serverUrl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf("://")<0)
						{
							serverUrl=url+"../"+serverUrl;
						}
						HttpContext.Current.Application["userserverurl"]=serverUrl;
						HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// The site's base URL is the parent of the admin directory; the back URLs append
				// 'admin/' to it.
				HttpContext.Current.Application["advertisementserverurl"]=url+"../";
			}
		}
		/// <summary>
		/// Acts only when the session holds no admin account id. If a cookie value exists, it is
		/// decrypted with the admin key and vector, re-encrypted with a comma and the current time
		/// appended, and sent to login.ashx?_action=relogin. Any other outcome clears the cookie
		/// and redirects to login with this page as backurl.
		/// </summary>
		private void Match2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					string data;
					string relogin;
					string reply;
					try
					{
						data=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						relogin=Security.AESEncrypt(data+","+DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						reply=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+relogin,10000,Encoding.UTF8);
						if(reply!="")
						{
							// The reply is read as 'id,name': '10001,root' stores the int 10001
							// and the name 'root'. A non-numeric id throws into the catch below.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reply.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"]=reply.Substring(reply.IndexOf(',') + 1);
						}
						else
						{
							{
								HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
								string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
								HttpCookie cookie=new HttpCookie("adminserveraccount");
								cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
								cookie.Path="/";
								cookie.Expires=DateTime.Now.AddDays(1);
								cookie.HttpOnly=true;
								HttpContext.Current.Response.Cookies.Add(cookie);
								string redirectUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
								HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("advertisementserverurl")+"admin/"+redirectUrl));
							}
						}
					}
					catch
					{
						{
							// Decryption, request and parse failures get the same cookie reset and
							// redirect as an empty reply.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
							cookie.Path="/";
							cookie.Expires=DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							string redirectUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("advertisementserverurl")+"admin/"+redirectUrl));
						}
					}
				}
				else
				{
					// With no cookie at all, the user is sent straight to the admin login with
					// this page's full URL as backurl.
					string redirectUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("advertisementserverurl")+"admin/"+redirectUrl));
				}
			}
		}
		/// <summary>
		/// UrlEncode1 and UrlEncode2 build the same URL-encoded address of the admin index page
		/// under advertisementserverurl.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder url=new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
			url.Append("admin/index.ashx");
			return HttpUtility.UrlEncode(url.ToString());
		}
		private string UrlEncode2()
		{
			StringBuilder url=new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
			url.Append("admin/index.ashx");
			return HttpUtility.UrlEncode(url.ToString());
		}
	}
}
