/*
 * Builds the HTML for the page where a user recovers an account password, either for a live
 * request or as a static file. The caller fills the public query and form fields, then calls
 * GenerateActivePage or GenerateStaticPage; both run Load, which clears Result and calls Control1,
 * Control2 and the markup steps in that order. Control1 loads shared settings from
 * application.config into application state the first time it runs. Control2 checks the submitted
 * verification code against the session and passes the account name and protect code to the
 * business layer. It leaves _actionResult and _message for Load, which uses them to choose between
 * the input form and a message.
 */
using LordaTor;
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
	public class getaccountpassword
	{
		/// <summary>
		/// Only the value "getaccountpassword" makes Control2 process a submission.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Return address passed through every generated link and the static file name.
		/// </summary>
		public string QueryStringbackurl;
		/// <summary>
		/// Posted values arrive as arrays and are joined with "," before use.
		/// </summary>
		public string[] Formverificationcode;
		public string[] Formaccountname;
		public string[] Formprotectcode;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Holds everything up to "_action". Load appends "=getaccountpassword" in the form's
		/// action attribute.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Set by Control2 only after the verification code matches. It hides the input form and
		/// shows _message as a plain notice instead of an error.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// Reused across calls. Load empties it before writing, so a page never carries text from
		/// an earlier run.
		/// </summary>
		public StringBuilder Result=new StringBuilder(1736);
		public getaccountpassword(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// fileName is worked out after Load, so it reflects the backurl that was in effect while
		/// the page was built.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode=true;
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		private void Load()
		{
			// With _directoryPath "/u/" and backurl "a b", this gives
			// "/u/getaccountpassword.ashx?backurl=a+b&_action".
			__actionUrl=GetBaseUrl("_action")+"_action";
			StringBuilder result=Result;
			if(result.Length>0)
			result.Remove(0,result.Length);
			// Control1 and Control2 must run before the markup. Control2 sets the result and
			// message that the branches below read.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>用户通行证</title>\r\n<meta name=\"keywords\" content=\"\"/>\r\n<meta name=\"description\" content=\"\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/simple.css\"/>\r\n</head>\r\n<body>\r\n<div id=\"header\">\r\n找回账号密码&nbsp;<a href=\"login.ashx?backurl=");
			result.Append(UrlEncode1());
			result.Append("\">返回</a>\r\n</div>\r\n<div class=\"container\">\r\n<form name=\"getaccountpassword\" method=\"post\" action=\"");
			result.Append(__actionUrl);
			result.Append("=getaccountpassword\">\r\n<table>\r\n");
			// The form appears on first load and after a failed attempt, but not after a
			// successful one.
			if(!_actionResult)
			{
				result.Append("\r\n<tr><td width=\"80\">账　号:</td><td><input name=\"accountname\" maxlength=\"10\" class=\"textbox\"/></td></tr>\r\n<tr><td>密码保护码:</td><td><input type=\"password\" name=\"protectcode\" maxlength=\"14\" class=\"textbox\"/></td></tr>\r\n<tr><td>验证码:</td><td><input type=\"text\" name=\"verificationcode\" size=\"10\" maxlength=\"5\"/><img src=\"getaccountpasswordverificationcode.ashx\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">下一步</button></td></tr>\r\n");
			}
			result.Append("\r\n<tr>\r\n<td></td>\r\n<td id=\"message\">\r\n");
			if(_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n提示:");
				result.Append(_message);
				result.Append("\r\n");
			}
			result.Append("\r\n");
			if(!_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<div class=\"error\">提示:");
				result.Append(_message);
				result.Append("</div>\r\n");
			}
			result.Append("\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n</body>\r\n</html>");
		}
		private string GetBaseUrl(string key)
		{
			string baseUrl;
			baseUrl=_directoryPath+"getaccountpassword.ashx?";
			// Leaves backurl out when backurl itself is the key, so it does not appear twice. The
			// trailing "&" lets a further parameter follow.
			if(key!="backurl"&&!string.IsNullOrEmpty(QueryStringbackurl))baseUrl=baseUrl+"backurl="+HttpUtility.UrlEncode(QueryStringbackurl)+"&";
			return baseUrl;
		}
		private string GetUrl(string key,string value)
		{
			string url;
			if(_isStaticMode)
			{
				// Static names have no query string. The key and the encoded value are joined
				// straight into the name: with no backurl and extension ".html", the result is
				// "getaccountpassword.html".
				url="getaccountpassword";
				if(key=="backurl")url=url+"backurl"+HttpUtility.UrlEncode(value);
				else if(!string.IsNullOrEmpty(QueryStringbackurl))url=url+"backurl"+HttpUtility.UrlEncode(QueryStringbackurl);
				url+= _generateFileExtension;
				return url;
			}
			else
			{
				url="getaccountpassword.ashx?";
				if(key=="backurl")url=url+"backurl="+HttpUtility.UrlEncode(value);
				else if(!string.IsNullOrEmpty(QueryStringbackurl))url=url+"backurl="+HttpUtility.UrlEncode(QueryStringbackurl);
				return url;
			}
		}
		private void Control1(StringBuilder result)
		{
			// Setup runs only while "userserverfirstclienturl" is unset. Once it is stored below,
			// later requests skip the file read.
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
				// bool.Parse throws unless the attribute holds "true" or "false", in any letter
				// case.
				HttpContext.Current.Application["userserverischeckaccountregister"]=bool.Parse(applicationConfig.GetElementsByTagName("userserver")[0].Attributes["ischeckaccountregister"].Value);
				HttpContext.Current.Application["userserverischeckaccountupdate"]=bool.Parse(applicationConfig.GetElementsByTagName("userserver")[0].Attributes["ischeckaccountupdate"].Value);
				HttpContext.Current.Application["userserverenableuploadphoto"]=bool.Parse(applicationConfig.GetElementsByTagName("userserver")[0].Attributes["enableuploadphoto"].Value);
			}
		}
		private void Control2(StringBuilder result)
		{
			result.Append("\r\n");
			if(QueryString_action=="getaccountpassword")
			{
				// An empty code is rejected before the session is read. Because the session value
				// is cleared after every attempt, each image code can be checked only once.
				if(string.IsNullOrEmpty(LordaTor.Text.Join(Formverificationcode,",")))_message="验证码不能为空";
				else if(LordaTor.WebUtility.CurrentContext.GetSessionString("userservergetaccountpasswordverificationcode")!=LordaTor.Text.Join(Formverificationcode,","))_message="验证码错误";
				else
				{
					// Action.GetAccountPassword fills _message through the ref parameter, whatever
					// result it returns.
					_actionResult=Action.GetAccountPassword(ref _message,LordaTor.Text.Join(Formaccountname,","),LordaTor.Text.Join(Formprotectcode,","),LordaTor.WebUtility.CurrentContext.GetApplicationString("userserveraccountkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("userserveraccountvector"));
				}
				HttpContext.Current.Session["userservergetaccountpasswordverificationcode"]=null;
			}
		}
		private string UrlEncode1()
		{
			// Encodes the raw backurl for the return link to login.ashx.
			StringBuilder url=new StringBuilder();
			url.Append(QueryStringbackurl);
			return HttpUtility.UrlEncode(url.ToString());
		}
	}
}
