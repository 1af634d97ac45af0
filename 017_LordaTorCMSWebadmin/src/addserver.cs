/*
 * Builds the admin page for creating a file server for one site, and carries out the add, update
 * and delete actions posted back to it. Load runs the steps in a fixed order. Control1 caches
 * configuration URLs in application state and remembers the site and channel in a cookie. Control2
 * restores the admin session through a relogin call or ends the response. Only account 10001
 * passes the access check. Control3 performs any requested action, and DataRow1 renders the form
 * and any result message. All output goes into the shared Result builder, and Control3 leaves its
 * outcome in _actionResult and _message for the later rendering steps to read.
 */
using System;
using System.Xml;
using System.Text;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using LordaTor;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
	using DateTime = System.DateTime;
	/// <summary>
	/// Load reads the public query and form fields, so they must hold the request's values before
	/// either Generate method is called.
	/// </summary>
	public class addserver : IDisposable
	{
		/// <summary>
		/// A null value means the parameter was absent, and URL building then leaves it out.
		/// </summary>
		public string QueryStringsiteid,QueryStringchannelid,QueryString_channelid,QueryString_action,QueryStringid;
		/// <summary>
		/// Each array holds every value posted under one form field. Control3 parses element 0 for
		/// numeric fields and joins text fields with commas.
		/// </summary>
		public string[] Formmode,Formfullname,Formtype,Formftphost,Formftpusername,Formftppassword,Formrootpath,Formsaveformat,Formurl;
		/// <summary>
		/// The builder is reused across calls, and Load clears it before writing.
		/// </summary>
		public StringBuilder Result=new StringBuilder(3378);
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Static mode makes GetUrl produce file names instead of query strings.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		private string __actionUrl;
		private string _Url;
		private System.Data.DataRow _dataRow1;
		/// <summary>
		/// Control3 sets the action outcome. Load shows a failure message as a dialog, and DataRow1
		/// shows a success message inside the message div.
		/// </summary>
		private bool _actionResult;
		private string _message;

		public addserver(string applicationPath,string physicalApplicationPath,string directoryPath)
		{
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		~addserver()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the site row's table if DataRow1 did not already do so. isDisposing is not
		/// consulted.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow1!=null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// With a null baseFileName the name starts with "addserver" and the current siteid,
		/// channelid and id are joined onto it.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension)
		{
			_isStaticMode=true;
			if(baseFileName!=null)
			{
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}
			else
			{
				_hasBaseFileName=false;
				_generateBaseFileName="addserver";
			}
			_generateFileExtension=extension;
			Load();
			// GetUrl with no key gives the file name for the current query values.
			fileName=GetUrl(null,null);
			return Result;
		}
		private void Load()
		{
			// "_action" matches none of the three keys GetBaseUrl filters, so __actionUrl is the
			// full base URL plus "_action". With directory "admin/" and siteid 5 it is
			// "admin/addserver.ashx?siteid=5&_action", and DataRow1 appends "=addserver".
			_Url=GetBaseUrl(null);
			__actionUrl=GetBaseUrl("_action")+"_action";
		if(Result.Length>0)
		{
			Result.Remove(0,Result.Length);
		}
		Control1(Result);
		Result.Append("\r\n");
		Control2(Result);
		Result.Append("\r\n");
		// Control2 has either stored adminserveraccountid or ended the response by this point.
		// Response.End stops every account other than 10001 before any action runs or HTML is
		// built.
		if((int)CurrentContext.GetSession("adminserveraccountid")!=10001)
		{
		Result.Append("\r\n没有权限\r\n");
		HttpContext.Current.Response.End();
		Result.Append("\r\n");
		}
		Result.Append("\r\n");
		Control3(Result);
		Result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/deploy.js\"></script>\r\n</head>\r\n<body>\r\n");
		DataRow1(Result);
		Result.Append("\r\n</body>\r\n</html>\r\n");
		// Only a failed action that set a message produces the dialog script after the closing
		// html tag.
		if(!_actionResult&&!string.IsNullOrEmpty(_message))
		{
		Result.Append("\r\n");
		Result.Append("<script>ShowMessageDialog(\"提示\",\"");
		Result.Append(_message.Replace("\r\n","<br/>"));
		Result.Append("\");</script>");
		Result.Append("\r\n");
		}
		}
		/// <summary>
		/// Leaves out the parameter named by key, and ends in '&amp;' when any parameter was added.
		/// With siteid 5 and id 7 it returns "addserver.ashx?siteid=5&amp;id=7&amp;", and with no
		/// parameters "addserver.ashx?". siteid is appended as given, while channelid and id are
		/// URL-encoded.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"addserver.ashx?";
			bool isfirst=true;
			if(key!="siteid"&&QueryStringsiteid!=null)
			{
				isfirst=false;
				url+="siteid="+QueryStringsiteid;
			}
			if(key!="channelid"&&QueryStringchannelid!=null)
			{
				if(isfirst)
				{
					isfirst=false;
					url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if(key!="id"&&QueryStringid!=null)
			{
				if(isfirst)
				{
					isfirst=false;
					url+="id="+HttpUtility.UrlEncode(QueryStringid);
				}
				else
				{
					url+="&id="+HttpUtility.UrlEncode(QueryStringid);
				}
			}
			if(!isfirst)
			{
				url+="&";
			}
			return url;
		}
		/// <summary>
		/// In dynamic mode this returns a query string starting with '?', in which key takes value,
		/// a null value drops that key, and no '&amp;' trails. Static names with no base file name
		/// join the parameters without separators, so siteid 5 and id 7 with ".html" give
		/// "addserversiteid5id7.html".
		/// </summary>
		private string GetUrl(string key,string value)
		{
			if(_isStaticMode)
			{
				string url=_generateBaseFileName;
				if(_hasBaseFileName)
				{
					if(key==null)
					{
						// An empty base, or one ending in '/', names a folder, so "index" is added
						// before the extension.
						if(url==""||url[url.Length-1]=='/')
						{
							url+="index";
						}
						url+=_generateFileExtension;
					}
					else
					{
						if(value==null)
						{
							if(url==""||url[url.Length-1]=='/')
							{
								url+="index";
							}
						}
						else
						{
							// With a value and an empty base the result is ".". A base ending in
							// '/' is returned unchanged.
							if(url=="")
							{
								url=".";
							}
							else if(url[url.Length-1]!='/')
							{
								url+=_generateFileExtension;
							}
						}
					}
				}
				else
				{
					if(key=="siteid")
					{
						if(value!=null)
						{
							url+="siteid"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringsiteid))
					{
						url+="siteid"+QueryStringsiteid;
					}
					if(key=="channelid")
					{
						if(value!=null)
						{
							url+="channelid"+HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringchannelid))
					{
						url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					if(key=="id")
					{
						if(value!=null)
						{
							url+="id"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringid))
					{
						url+="id"+QueryStringid;
					}
					// A key given with a null value leaves the name without an extension.
					if(key==null||value!=null)
					{
						url+=_generateFileExtension;
					}
				}
				return url;
			}
			else
			{
				string url="?";
				bool isfirst=true;
				if(key=="siteid")
				{
					if(value!=null)
					{
						isfirst=false;
						url+="siteid="+value;
					}
				}
				else if(QueryStringsiteid!=null)
				{
					isfirst=false;
					url+="siteid="+QueryStringsiteid;
				}
				if(key=="channelid")
				{
					if(value!=null)
					{
						if(isfirst)
						{
							isfirst=false;
							url+="channelid="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url+="&channelid="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringchannelid!=null)
				{
					if(isfirst)
					{
						isfirst=false;
						url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					else
					{
						url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
				if(key=="id")
				{
					if(value!=null)
					{
						if(isfirst)
						{
							isfirst=false;
							url+="id="+value;
						}
						else
						{
							url+="&id="+value;
						}
					}
				}
				else if(QueryStringid!=null)
				{
					if(isfirst)
					{
						isfirst=false;
						url+="id="+QueryStringid;
					}
					else
					{
						url+="&id="+QueryStringid;
					}
				}
				return url;
			}
		}
		/// <summary>
		/// Fills application-wide URLs from application.config on the first request, then records
		/// the chosen site and channel in the "site" cookie.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			// cmsadminurl is stored last, so every other value is in place before later requests
			// skip this block.
			if(CurrentContext.GetApplication("cmsadminurl")==null)
			{
				string hostUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(hostUrl.IndexOf('?')>-1)
				{
					hostUrl=hostUrl.Substring(0,hostUrl.IndexOf('?'));
				}
				hostUrl=hostUrl.Substring(0,hostUrl.LastIndexOf('/')+1);
				XmlDocument doc=IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("adminserverurl")==null)
					{
						string adminserverurl=doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminserverurl=="")
						{
							adminserverurl=hostUrl+_applicationPath;
						}
						else if(adminserverurl[0]=='/')
						{
							string host=hostUrl.Substring(hostUrl.IndexOf("://")+3);
							adminserverurl=hostUrl.Substring(0,hostUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+adminserverurl;
						}
						else if(adminserverurl.IndexOf(":")<0)
						{
							adminserverurl=hostUrl+_applicationPath+adminserverurl;
						}
						HttpContext.Current.Application["adminserverurl"]=adminserverurl;
						HttpContext.Current.Application["adminserverkey"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is read whenever it is missing, even when the server URL, key
					// and vector are already cached.
					HttpContext.Current.Application["adminservernextclienturl"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("userserverurl")==null)
					{
						string userserverurl=doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userserverurl=="")
						{
							userserverurl=hostUrl+_applicationPath;
						}
						else if(userserverurl[0]=='/')
						{
							string host=hostUrl.Substring(hostUrl.IndexOf("://")+3);
							userserverurl=hostUrl.Substring(0,hostUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+userserverurl;
						}
						else if(userserverurl.IndexOf(":")<0)
						{
							userserverurl=hostUrl+_applicationPath+userserverurl;
						}
						HttpContext.Current.Application["userserverurl"]=userserverurl;
						HttpContext.Current.Application["userserverkey"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("cmsurl")==null)
				{
					HttpContext.Current.Application["cmsurl"]=hostUrl+_applicationPath;
				}
				HttpContext.Current.Application["cmsadminurl"]=hostUrl;
			}
		Result.Append("\r\n");
		// The cookie keeps the last site under "id", and the last channel of each site under a key
		// equal to that site id.
		if(QueryStringsiteid!=null)
		{
			// The cookie is rewritten only when the query differs from the stored values. It then
			// lasts 100 days and is scoped to the application path.
			if(QueryStringsiteid!=CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=CurrentContext.GetCookie("site",QueryStringsiteid)))
			{
				HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
				if(cookie==null)
				{
					cookie=new HttpCookie("site");
				}
				cookie.Path=HttpContext.Current.Request.ApplicationPath;
				cookie.Expires=DateTime.Now.AddDays(100);
				if(CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
				{
					cookie["id"]=QueryStringsiteid;
				}
				if(QueryStringchannelid!=null)
				{
					cookie[QueryStringsiteid]=QueryStringchannelid;
				}
				if(QueryString_channelid!=null)
				{
					// This runs after the channelid line, so _channelid wins when both are given.
					cookie[QueryStringsiteid]=QueryString_channelid;
				}
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
		}
		}
		/// <summary>
		/// Does nothing when the session already holds an account id. Otherwise the account is
		/// restored from the login cookie, or the top window is sent to the admin server's login
		/// page.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						string accountData=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted data is re-encrypted with the current time appended, so
						// each relogin request carries a fresh value.
						string newData=Security.AESEncrypt(accountData+","+DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						// The admin server has 10 seconds to reply. A reply of "id,fullname"
						// restores the session.
						string responseData=NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+newData,10000,System.Text.Encoding.UTF8);
						if(responseData!="")
						{
							// A reply with no comma-separated second field makes the indexing
							// throw, which is handled by the catch below.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(responseData.Split(new char[]{','},System.StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=responseData.Split(new char[]{','},System.StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] domains=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							// A host such as "cms.example.com" gives the domain ".example.com". An
							// IP address or a single-label host gives "", which keeps the cookie
							// host-only. The empty cookie replaces the stored login data.
							cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&domains.Length>1?"."+domains[domains.Length-2]+"."+domains[domains.Length-1]:"";
							cookie.Path="/";
							cookie.Expires=DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// The script redirects the whole frameset to login, with the admin
							// index page as the return address.
							HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Any failure in decryption, the request or parsing clears the login
						// cookie and redirects, the same as an empty reply.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] domains=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie=new HttpCookie("adminserveraccount");
						cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&domains.Length>1?"."+domains[domains.Length-2]+"."+domains[domains.Length-1]:"";
						cookie.Path="/";
						cookie.Expires=DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}
		/// <summary>
		/// Runs only when _action is present. Form mode 1 passes the FTP host, user and password.
		/// Mode 2 blanks those fields and the URL. Any other mode blanks the FTP fields but keeps
		/// the URL.
		/// </summary>
		private void Control3(StringBuilder result)
		{
		Result.Append("\r\n");
		if(QueryString_action!=null)
		{
			switch(QueryString_action)
			{
			case "addserver":
				// A missing or non-numeric mode, siteid, type or saveformat makes int.Parse throw
				// here.
				if(int.Parse(Formmode[0])==1)
				{
					_actionResult=FileServer.BLL.Action.AddServer(ref _message,int.Parse(QueryStringsiteid),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formtype[0]),(byte)int.Parse(Formmode[0]),LordaTor.Text.Join(Formftphost,","),LordaTor.Text.Join(Formftpusername,","),LordaTor.Text.Join(Formftppassword,","),LordaTor.Text.Join(Formrootpath,","),(byte)int.Parse(Formsaveformat[0]),LordaTor.Text.Join(Formurl,","));
				}
				else if(int.Parse(Formmode[0])==2)
				{
					_actionResult=FileServer.BLL.Action.AddServer(ref _message,int.Parse(QueryStringsiteid),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formtype[0]),(byte)int.Parse(Formmode[0]),"","","",LordaTor.Text.Join(Formrootpath,","),(byte)int.Parse(Formsaveformat[0]),"");
				}
				else
				{
					_actionResult=FileServer.BLL.Action.AddServer(ref _message,int.Parse(QueryStringsiteid),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formtype[0]),(byte)int.Parse(Formmode[0]),"","","",LordaTor.Text.Join(Formrootpath,","),(byte)int.Parse(Formsaveformat[0]),LordaTor.Text.Join(Formurl,","));
				}
				break;
			case "updateserver":
				if(int.Parse(Formmode[0])==1)
				{
					// Update passes no type. When joining saveformat yields null, 5 is passed
					// instead of parsing it.
					_actionResult=FileServer.BLL.Action.UpdateServer(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formmode[0]),LordaTor.Text.Join(Formftphost,","),LordaTor.Text.Join(Formftpusername,","),LordaTor.Text.Join(Formftppassword,","),LordaTor.Text.Join(Formrootpath,","),LordaTor.Text.Join(Formsaveformat,",")==null?(byte)5:(byte)int.Parse(Formsaveformat[0]),LordaTor.Text.Join(Formurl,","));
				}
				else if(int.Parse(Formmode[0])==2)
				{
					_actionResult=FileServer.BLL.Action.UpdateServer(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formmode[0]),"","","",LordaTor.Text.Join(Formrootpath,","),LordaTor.Text.Join(Formsaveformat,",")==null?(byte)5:(byte)int.Parse(Formsaveformat[0]),"");
				}
				else
				{
					_actionResult=FileServer.BLL.Action.UpdateServer(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid),LordaTor.Text.Join(Formfullname,","),(byte)int.Parse(Formmode[0]),"","","",LordaTor.Text.Join(Formrootpath,","),LordaTor.Text.Join(Formsaveformat,",")==null?(byte)5:(byte)int.Parse(Formsaveformat[0]),LordaTor.Text.Join(Formurl,","));
				}
				break;
			case "deleteserver":
				// Delete runs only when the query's token equals the session token. Otherwise
				// _actionResult stays false and no message is set.
				if(HttpContext.Current.Request.QueryString["token"]==CurrentContext.GetSessionToken("updateserveractiontoken"))
				_actionResult=FileServer.BLL.Action.DeleteServer(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
				break;
			}
		}
		}
		/// <summary>
		/// Renders the form only when the site in siteid exists. For an unknown site the body is
		/// left empty.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
		_dataRow1=CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
		if(_dataRow1!=null)
		{
		Result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>新建文件服务器</h2></td>\r\n<td align=\"right\"></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"server\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
		Result.Append(__actionUrl);
		Result.Append("=addserver");
		Result.Append("\" onsubmit=\"return CheckServer();\" style=\"float:left\">\r\n<table>\r\n<tr><td>文件服务器名称:</td><td><input name=\"fullname\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>文件服务器类型:</td>\r\n<td>\r\n<select name=\"type\">\r\n<!--<option value=\"1\" selected=\"selected\">网页</option>\r\n<option value=\"2\">WAP网页</option>-->\r\n<option value=\"3\">图片</option>\r\n<option value=\"4\">音视频</option>\r\n<option value=\"5\">其它文件</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>文件服务器模式:</td>\r\n<td>\r\n<select name=\"mode\" onchange=\"ChangeServerMode(this)\">\r\n<option value=\"1\">基于独立的FTP主机</option>\r\n<option value=\"2\">基于所属站点的发布位置</option>\r\n<option value=\"3\">基于当前运行站点的位置</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr id=\"ftphost\"><td>FTP主机:</td><td><input name=\"ftphost\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr id=\"ftpusername\"><td>FTP账号:</td><td><input name=\"ftpusername\" maxlength=\"30\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr id=\"ftppassword\"><td>FTP密码:</td><td><input name=\"ftppassword\" maxlength=\"30\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr id=\"rootpath\"><td>根路径:</td><td><input name=\"rootpath\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>文件存储方式:</td>\r\n<td>\r\n<select name=\"saveformat\">\r\n<option value=\"1\" selected=\"selected\">手动建目录</option>\r\n<option value=\"2\">年/</option>\r\n<option value=\"3\">年/月/</option>\r\n<option value=\"4\">年-月/</option>\r\n<option value=\"5\">年/月/日/</option>\r\n<option value=\"6\">年/月-日/</option>\r\n<option value=\"7\">年-月/日/</option>\r\n<option value=\"8\">年-月-日/</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr id=\"url\"><td>根路径对应的网址:</td><td><input name=\"url\" maxlength=\"255\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">创建</button>&nbsp;</td></tr>\r\n</table>\r\n</form>\r\n<div id=\"message\">\r\n");
		// On success after an add, the menu2 frame is reloaded so the new server appears in the
		// list.
		if(_actionResult&&!string.IsNullOrEmpty(_message))
		{
		Result.Append("\r\n");
		if(QueryString_action=="addserver")
		{
		Result.Append("<script>window.parent.frames[\"menu2\"].location=\"deployservermenu2.ashx?siteid=");
		Result.Append(QueryStringsiteid);
		Result.Append("&selectedid=0\";</script>");
		}
		Result.Append("\r\n");
		Result.Append("提示:");
		Result.Append(_message.Replace("\r\n","<br/>"));
		Result.Append("\r\n");
		}
		Result.Append("\r\n</div>\r\n");
		// Releases the table as soon as the form is written, and Dispose then skips it.
		_dataRow1.Table.Dispose();
		_dataRow1=null;
		}
		}
	}
}
