/*
 * Renders the admin page that redeploys advertisement HTML, and runs that redeploy when the
 * request asks for it. Load clears Result, fills application settings from application.config,
 * restores or demands the admin session, and then runs the action before writing any markup, so
 * the page shows the message from this request. The action is chosen by the public
 * QueryString_action field, which the class only reads. The form on the page posts back with
 * _action=updateadvertisementhtml, the value Match3 checks. The outcome is kept in _actionResult
 * and _message for the markup to read.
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
using LordaTor.AdvertisementServer.BLL;

namespace LordaTor.AdvertisementServer.Web.admin
{
	using DateTime = System.DateTime;
	public class updatehtml
	{		
		/// <summary>
		/// Must be assigned before a Generate call. Match3 compares it exactly, case-sensitive,
		/// with 'updateadvertisementhtml'.
		/// </summary>
		public string QueryString_action;
		private string _physicalApplicationPath;
		private bool _isStaticMode;
		private string _Url;
		/// <summary>
		/// Stays false, and _message stays null, until Match3 runs the action. With no action, the
		/// message div stays empty and no dialog script is written.
		/// </summary>
		private bool _actionResult;
		private string _message;
		public StringBuilder Result=new StringBuilder(1335);
		public updatehtml(string physicalApplicationPath)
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
			fileName="updatehtml"+extension;
			return Result;
		}		
		private void Load()
		{
			// Match2 builds the login back URL from this value by trimming the trailing '?', which
			// gives 'updatehtml.ashx'.
			_Url="updatehtml.ashx?";
			StringBuilder result=Result;
			if(result.Length>0)result.Remove(0,result.Length);
			Match1(result);
			result.Append("\r\n");
			// The session check comes after Match1 because it needs the stored admin key, vector
			// and URLs. It comes before Match3 so that a missing session redirects before the
			// redeploy is attempted; Response.Redirect ends the response by default.
			Match2(result);
			result.Append("\r\n");
			Match3(result);
			#region output
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>更新网站</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
<table id=""header"">
<tr>
<td></td>
</tr>
</table>
<div class=""tab"">
<ul>
<li class=""first""></li>
<li><a href=""listadvertisement.ashx"" target=""_self"">广告</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""updatehtml.ashx"" target=""_self"">重新部署广告</a></li>
</ul>
</div>

<br/>
<br/>
<form method=""post"" action=""?_action=updateadvertisementhtml"">
<button type=""submit"">重新部署广告</button>
</form>

<div id=""message"">");
			result.Append(_message);
			result.Append(@"</div>
</body>
</html>
");
			// The dialog script is added only when the action reported failure and left a message.
			// A success message appears only in the div.
			if(!_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append(@"
<script>ShowMessageDialog(""提示"",""");
			result.Append(_message);
			result.Append(@""");</script>
");
			}
			#endregion
		}	
		/// <summary>
		/// The settings loader, guarded by a null 'advertisementurl' application value, reads
		/// application.config and stores server URLs, keys, vectors and next-client URLs. Each
		/// serverurl is resolved relative to the request's directory.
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
					// Stored whenever this block runs, even when the server URL was already set.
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
				HttpContext.Current.Application["advertisementserverurl"]=url+"../";
			}
		}
		/// <summary>
		/// Restores the session from the cookie. The decrypted value is re-encrypted with a comma
		/// and the current time appended, then sent to login.ashx?_action=relogin. A non-empty
		/// reply fills the session. An empty reply or any exception replaces the cookie and
		/// redirects to the admin login.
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
							// Only the text before the first comma is parsed as the id. The name
							// is everything after that comma, so a name that contains commas is
							// kept whole.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reply.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"]=reply.Substring(reply.IndexOf(',') + 1);
						}
						else
						{
							{
								HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
								string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
								HttpCookie cookie=new HttpCookie("adminserveraccount");
								// For 'a.b.example' the cookie domain is '.b.example'; IP hosts
								// get an empty domain.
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
					string redirectUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("advertisementserverurl")+"admin/"+redirectUrl));
				}
			}
		}
		/// <summary>
		/// Writes a blank line and acts only on the exact action value. Any other value leaves
		/// _actionResult and _message untouched.
		/// </summary>
		private void Match3(StringBuilder result)
		{
			result.Append("\r\n");
			if(QueryString_action=="updateadvertisementhtml")
			{
				// The script timeout is raised to 36000 seconds before the redeploy so that a long
				// run is not cut off. The call fills _message through ref and returns the success
				// flag.
				HttpContext.Current.Server.ScriptTimeout=36000;
				_actionResult=LordaTor.AdvertisementServer.BLL.Action.UpdateAdvertisementHtml(ref _message,_physicalApplicationPath);	
			}
		}
	}
}
