/*
 * Builds an admin settings page as HTML in a reusable StringBuilder, either for a live request or
 * as a static file whose name comes from the query values. Load runs a fixed sequence: Control1
 * caches server URLs from application.config in Application state, Control2 restores the login
 * through a remote admin server or redirects to it, an access check follows, then Control3 applies
 * a posted update. After that the account bar, tab menu and a form filled from the single Setting
 * row are written. The caller sets the public QueryString and Form fields before calling a
 * Generate method. The database row lives in _selectRow1 only while the form is written, and is
 * released there or in Dispose.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor.DBUtility;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.SearchEngineRobot.BLL;
using LordaTor.SearchEngine.BLL;
namespace LordaTor.SearchEngine.Web.admin
{
	using DateTime = System.DateTime;
	/// <summary>
	/// Each instance holds the state of one page build: the URLs computed at the start of Load, the
	/// fetched row, and the outcome of the update action.
	/// </summary>
	public class setting:IDisposable
	{
		/// <summary>
		/// Shared by both Generate methods; Load empties it first, so a later Generate call on the
		/// same instance overwrites text a caller still holds.
		/// </summary>
		public StringBuilder Result=new StringBuilder(6134);
		/// <summary>
		/// Query values set by the caller. GetBaseUrl and GetUrl skip a null or empty cityid or
		/// provinceid, but the tab menu only tests for null, so an empty cityid still picks the
		/// cityid branch.
		/// </summary>
		public string QueryString_action;
		public string QueryStringcityid;
		public string QueryStringprovinceid;
		/// <summary>
		/// Posted values per field; Control3 joins each array with commas, but for isopened it
		/// reads only the first element.
		/// </summary>
		public string[] Formabout;
		public string[] Formclosereason;
		public string[] Formcopyright;
		public string[] Formdescription;
		public string[] Formfilterkeywords;
		public string[] Formhotkeywords;
		public string[] Formicp;
		public string[] Formisopened;
		public string[] Formkeywords;
		public string[] Formmenu;
		public string[] Formsitename;
		public string[] Formtitle;
		public string[] Formtrackingcodes;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode;
		private string _generateFileExtension;
		private string __actionUrl;
		private string _Url;
		/// <summary>
		/// Taken from the pool by name in the constructor and used only by BeginSelectRow1.
		/// </summary>
		private Connection _connectionhailisearchengine;
		/// <summary>
		/// Makes the three tab-menu blocks in Load behave as a first-match choice: cityid wins over
		/// provinceid, which wins over the plain links.
		/// </summary>
		private bool _choose1IsBreak;
		private System.Data.DataRow _selectRow1;
		/// <summary>
		/// Filled by UpdateSetting in Control3. Together with _message it decides where the message
		/// appears: inline when the update succeeded, as a script dialog when it failed.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// directoryPath becomes the prefix of the URLs from GetBaseUrl, and
		/// physicalApplicationPath locates application.config and is passed on to UpdateSetting.
		/// </summary>
		public setting(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
			_connectionhailisearchengine=ConnectionPool.GetConnection("hailisearchengine");
		}
		~setting()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the row's DataTable only if SelectRow1 did not already do so, for example when
		/// an exception is thrown after the row was fetched.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_selectRow1!=null)
			{
				_selectRow1.Table.Dispose();
				_selectRow1=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Clears static mode so GetUrl would return setting.ashx query URLs rather than file
		/// names.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// fileName is computed after Load from the current query values, e.g. cityid "12", no
		/// provinceid and extension ".htm" gives "settingcityid12.htm".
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
			// Both URLs must exist before Control2, which uses _Url as the login back URL, and
			// before SelectRow1 writes the form action.
			_Url=GetBaseUrl(null);
			// Keeps both ids and appends "_action", to which the form adds "=updatesetting"; with
			// directoryPath "/admin/" and cityid "5" the action becomes
			// "/admin/setting.ashx?cityid=5&_action=updatesetting".
			__actionUrl=GetBaseUrl("_action")+"_action";
			StringBuilder result=Result;
			if(result.Length>0)
			{
				result.Remove(0,result.Length);
			}
			// Control1 has to come first because Control2 reads adminserverurl, adminserverkey and
			// adminservervector from the Application entries it fills.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			// A session account id of 10001 passes; any other account needs an id value in the
			// adminlogin cookie, otherwise it is sent to index.ashx.
			if((int)CurrentContext.GetSession("adminserveraccountid")!=10001&&CurrentContext.GetCookie("adminlogin","id")==null)
			{
				HttpContext.Current.Response.Redirect("index.ashx");
			}
			result.Append("\r\n");
			// The update runs before the form is built, so SelectRow1 reads the values just saved.
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>示例搜索引擎 1.0</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"../js/upload.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
			Control4(result);
			result.Append("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n");
			_choose1IsBreak=false;
			result.Append("\r\n");
			if(!_choose1IsBreak&&QueryStringcityid!=null)
			{
				_choose1IsBreak=true;
				result.Append("\r\n<li><a href=\"index.ashx?cityid=");
				result.Append(HttpUtility.UrlEncode(QueryStringcityid));
				result.Append("\" target=\"_self\">信息管理</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkinfo.ashx?cityid=");
				result.Append(HttpUtility.UrlEncode(QueryStringcityid));
				result.Append("\" target=\"_self\">信息审核</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listinfosource.ashx?cityid=");
				result.Append(HttpUtility.UrlEncode(QueryStringcityid));
				result.Append("\" target=\"_self\">数据来源</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"collectinfos.ashx?cityid=");
				result.Append(HttpUtility.UrlEncode(QueryStringcityid));
				result.Append("\" target=\"_self\">采集数据</a></li>\r\n");
				// Only account 10001 gets the settings tab, in each of the three menu branches.
				if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					result.Append("\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"setting.ashx?cityid=");
					result.Append(HttpUtility.UrlEncode(QueryStringcityid));
					result.Append("\" target=\"_self\">基本设置</a></li>\r\n");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			if(!_choose1IsBreak&&QueryStringprovinceid!=null)
			{
				_choose1IsBreak=true;
				result.Append("\r\n<li><a href=\"index.ashx?provinceid=");
				result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
				result.Append("\" target=\"_self\">信息管理</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkinfo.ashx?provinceid=");
				result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
				result.Append("\" target=\"_self\">信息审核</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listinfosource.ashx?provinceid=");
				result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
				result.Append("\" target=\"_self\">数据来源</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"collectinfos.ashx?provinceid=");
				result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
				result.Append("\" target=\"_self\">采集数据</a></li>\r\n");
				if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					result.Append("\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"setting.ashx?provinceid=");
					result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
					result.Append("\" target=\"_self\">基本设置</a></li>\r\n");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			if(!_choose1IsBreak)
			{
				result.Append("\r\n<li><a href=\"index.ashx\" target=\"_self\">信息管理</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkinfo.ashx\" target=\"_self\">信息审核</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listinfosource.ashx\" target=\"_self\">数据来源</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"collectinfos.ashx\" target=\"_self\">采集数据</a></li>\r\n");
				if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					result.Append("\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			result.Append("\r\n</ul>\r\n</div>\r\n\r\n<div style=\"clear:both\"><br/></div>\r\n\r\n");
			SelectRow1(result);
			result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// A success message is written inside the message div; a failure message goes into a
			// ShowMessageDialog script after the closing html tag.
			if(_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n提示:");
				result.Append(_message);
				result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			if(!_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append(_message);
				result.Append("\");</script>\r\n");
			}
		}
		/// <summary>
		/// Returns setting.ashx under directoryPath carrying every id except the one named by key,
		/// ending in "&amp;" whenever an id was added, so the caller can append one more parameter.
		/// E.g. key null, cityid "5", provinceid "3" gives
		/// "dirsetting.ashx?cityid=5&amp;provinceid=3&amp;"; with no ids it gives
		/// "dirsetting.ashx?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl=_directoryPath+"setting.ashx?";
			bool is1stParameter=true;
			if(key!="cityid")
			{
				if(!string.IsNullOrEmpty(QueryStringcityid))
				{
					is1stParameter=false;
					baseUrl+="cityid="+HttpUtility.UrlEncode(QueryStringcityid);
				}
			}
			if(key!="provinceid")
			{
				if(!string.IsNullOrEmpty(QueryStringprovinceid))
				{
					if(is1stParameter)
					{
						is1stParameter=false;
						baseUrl+="provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
					}
					else
					{
						baseUrl+="&provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
					}
				}
			}
			if(!is1stParameter)
			{
				baseUrl+="&";
			}
			return baseUrl;
		}
		/// <summary>
		/// A key of cityid or provinceid puts the given value in place of the matching query value.
		/// Static mode joins names and values with no separators and adds the extension; otherwise
		/// it builds "setting.ashx?" with parameters, left with a bare trailing "?" when there are
		/// none. No directoryPath is added in either mode.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			if(_isStaticMode)
			{
				string url="setting";
				if(key=="cityid")
				{
					url+="cityid"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringcityid))
				{
					url+="cityid"+HttpUtility.UrlEncode(QueryStringcityid);
				}
				if(key=="provinceid")
				{
					url+="provinceid"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringprovinceid))
				{
					url+="provinceid"+HttpUtility.UrlEncode(QueryStringprovinceid);
				}
				url+=_generateFileExtension;
				return url;
			}
			else
			{
				string url="setting.ashx?";
				bool is1stParameter=true;
				if(key=="cityid")
				{
					is1stParameter=false;
					url+="cityid="+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringcityid))
				{
					is1stParameter=false;
					url+="cityid="+HttpUtility.UrlEncode(QueryStringcityid);
				}
				if(key=="provinceid")
				{
					if(is1stParameter)
					{
						is1stParameter=false;
						url+="provinceid="+HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&provinceid="+HttpUtility.UrlEncode(value);
					}
				}
				else if(!string.IsNullOrEmpty(QueryStringprovinceid))
				{
					if(is1stParameter)
					{
						is1stParameter=false;
						url+="provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
					}
					else
					{
						url+="&provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
					}
				}
				return url;
			}
		}
		/// <summary>
		/// Runs whenever the Application entry htiebaadminurl is null. Each inner block fills its
		/// entries only while they are missing, but searchengineadminurl is rewritten on every run.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("htiebaadminurl")==null)
			{
				string adminUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(adminUrl.IndexOf('?')>-1)
				{
					adminUrl=adminUrl.Substring(0,adminUrl.IndexOf('?'));
				}
				adminUrl=adminUrl.Substring(0,adminUrl.LastIndexOf('/')+1);
				XmlDocument applicationConfig=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("adminserverurl")==null)
					{
						string value=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(value=="")
						{
							value=adminUrl+"../";
						}
						else if(value[0]=='/')
						{
							// The host is the text after "://" up to the next slash, so a port in
							// the request URL is kept.
							string host=adminUrl.Substring(adminUrl.IndexOf("://")+3);
							value=adminUrl.Substring(0,adminUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+value;
						}
						else if(value.IndexOf("://")<0)
						{
							value=adminUrl+"../"+value;
						}
						HttpContext.Current.Application["adminserverurl"]=value;
						HttpContext.Current.Application["adminserverkey"]=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// Read whenever nextclienturl is missing, even if the server URL, key and
					// vector were cached earlier.
					HttpContext.Current.Application["adminservernextclienturl"]=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("userserverurl")==null)
					{
						// Same resolution rules as for the admin server, applied to the userserver
						// element.
						string value=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(value=="")
						{
							value=adminUrl+"../";
						}
						else if(value[0]=='/')
						{
							string host=adminUrl.Substring(adminUrl.IndexOf("://")+3);
							value=adminUrl.Substring(0,adminUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+value;
						}
						else if(value.IndexOf("://")<0)
						{
							value=adminUrl+"../"+value;
						}
						HttpContext.Current.Application["userserverurl"]=value;
						HttpContext.Current.Application["userserverkey"]=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("advertisementserverurl")==null)
				{
					// Same resolution rules again, for the advertisementserver element; no key or
					// vector is stored for it.
					string value=applicationConfig.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(value=="")
					{
						value=adminUrl+"../";
					}
					else if(value[0]=='/')
					{
						string host=adminUrl.Substring(adminUrl.IndexOf("://")+3);
						value=adminUrl.Substring(0,adminUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+value;
					}
					else if(value.IndexOf("://")<0)
					{
						value=adminUrl+"../"+value;
					}
					HttpContext.Current.Application["advertisementserverurl"]=value;
				}
				if(CurrentContext.GetApplication("searchengineurl")==null)
				{
					// The search engine root is taken to be the parent of the admin folder.
					HttpContext.Current.Application["searchengineurl"]=adminUrl+"../";
				}
				HttpContext.Current.Application["searchengineadminurl"]=adminUrl;
			}
		}
		/// <summary>
		/// Acts only when the session has no account id. A stored cookie is decrypted, the current
		/// time is appended, and it is re-encrypted and sent as relogin data. The reply is parsed
		/// as "id,name": "42,ops" gives id 42 and name "ops". An empty reply or any exception
		/// replaces the cookie and redirects to the login page; with no cookie at all it redirects
		/// straight away.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						string data=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),
							CurrentContext.GetApplicationString("adminserverkey"),
							CurrentContext.GetApplicationString("adminservervector"));
						string sendData=Security.AESEncrypt(data+","+DateTime.Now.ToString(),
							CurrentContext.GetApplicationString("adminserverkey"),
							CurrentContext.GetApplicationString("adminservervector"),true);
						string reply;
						reply=Http.Request(CurrentContext.GetApplicationString("adminserverurl")
							+"login.ashx?_action=relogin&data="+sendData,10000,Encoding.UTF8);
						if(reply!="")
						{
							// The id is the text before the first comma and the name is everything
							// after it, so a name may itself contain commas.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reply.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"]=reply.Substring(reply.IndexOf(',') + 1);
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							// For a DNS host with at least two labels the cookie domain is the
							// last two labels, e.g. "admin.search.example.com" gives
							// ".example.com". An IP address or single-label host gets an empty
							// domain.
							string[] hostLabels
								=HttpContext.Current.Request.Url.Host.Split(new char[] {'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns
								&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
							cookie.Path="/";
							cookie.Expires=DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// The back URL is searchengineadminurl followed by _Url with its
							// trailing "?" and "&" removed, URL-encoded as one query value.
							string baseUrl=_Url.TrimEnd(new char[] {'?'});
							baseUrl=baseUrl.TrimEnd(new char[] {'&'});
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")
								+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+baseUrl));
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostLabels
							=HttpContext.Current.Request.Url.Host.Split(new char[] {'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie=new HttpCookie("adminserveraccount");
						cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns
							&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
						cookie.Path="/";
						cookie.Expires=DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						string baseUrl=_Url.TrimEnd(new char[] {'?'});
						baseUrl=baseUrl.TrimEnd(new char[] {'&'});
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")
							+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+baseUrl));
					}
				}
				else
				{
					string baseUrl=_Url.TrimEnd(new char[] {'?'});
					baseUrl=baseUrl.TrimEnd(new char[] {'&'});
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")
						+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+baseUrl));
				}
			}
		}
		/// <summary>
		/// Acts only when _action is "updatesetting". Each field array is joined with commas, the
		/// first isopened value becomes a bool, and the first uploaded file's stream is passed
		/// along. UpdateSetting returns the success flag and writes _message through ref.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if(QueryString_action=="updatesetting")
			{
				_actionResult=LordaTor.SearchEngine.BLL.Action.UpdateSetting(ref _message,_physicalApplicationPath,Text.Join(Formabout,","),
					Text.Join(Formclosereason,","),Text.Join(Formcopyright,","),Text.Join(Formdescription,","),
					Text.Join(Formfilterkeywords,","),Text.Join(Formhotkeywords,","),Text.Join(Formicp,","),
					Convert.ToBool(Formisopened[0]),Text.Join(Formkeywords,","),
					HttpContext.Current.Request.Files[0].InputStream,Text.Join(Formmenu,","),Text.Join(Formsitename,","),
					Text.Join(Formtitle,","),Text.Join(Formtrackingcodes,","));
			}
		}
		/// <summary>
		/// Writes the account name and the dialog links. The administrators link appears only for
		/// account 10001. The password and exit links carry the current page as an encoded back
		/// URL.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			result.Append("<div id=\"accountbar\">\r\n<b>");
			result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append("</b>|<a href=\"../s.ashx\" target=\"_blank\">网站首页</a>|<a href=\"#\" onclick=\"ShowUrlDialog('广告','");
			result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
			result.Append("admin/listadvertisement.ashx');\">广告</a>");
			if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
			{
				result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('管理员','");
				result.Append(CurrentContext.GetApplicationString("adminserverurl"));
				result.Append("admin/listaccount.ashx');\">管理员</a>");
			}
			result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('用户','");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("admin/listaccount.ashx');\">用户</a>|<a href=\"");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("updateaccountpassword.ashx?backurl=");
			result.Append(UrlEncode1());
			result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("login.ashx?_action=exit&backurl=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=\"http://www.vendor-software.example\" target=\"_blank\">示例软件</a>\r\n</div>");
		}
		/// <summary>
		/// Builds the same back URL as Control2: searchengineadminurl plus _Url without trailing
		/// "?" or "&amp;", URL-encoded.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder urlBuilder=new StringBuilder();
			urlBuilder.Append(CurrentContext.GetApplicationString("searchengineadminurl"));
			urlBuilder.Append(_Url.TrimEnd(new char[] {'?'}).TrimEnd(new char[] {'&'}));
			return HttpUtility.UrlEncode(urlBuilder.ToString());
		}
		/// <summary>
		/// Produces exactly the same value as UrlEncode1; it is used for the exit link.
		/// </summary>
		private string UrlEncode2()
		{
			StringBuilder urlBuilder=new StringBuilder();
			urlBuilder.Append(CurrentContext.GetApplicationString("searchengineadminurl"));
			urlBuilder.Append(_Url.TrimEnd(new char[] {'?'}).TrimEnd(new char[] {'&'}));
			return HttpUtility.UrlEncode(urlBuilder.ToString());
		}
		/// <summary>
		/// Writes the form only when a Setting row was found; otherwise the page has just the menu
		/// and the message area. The row's table is released once the form is written.
		/// </summary>
		private void SelectRow1(StringBuilder result)
		{
			if(BeginSelectRow1())
			{
				result.Append("\r\n<form name=\"setting\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
				result.Append(__actionUrl);
				// multipart/form-data is needed for the logo file input, which Control3 reads from
				// Request.Files.
				result.Append("=updatesetting\" onsubmit=\"return CheckSetting();\" style=\"float:left\">\r\n<table>\r\n<tr><td>站点名称:</td><td><input name=\"sitename\" maxlength=\"30\" value=\"");
				result.Append(HtmlEncode1());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>首页标题(Title):</td><td><input name=\"title\" maxlength=\"100\" value=\"");
				result.Append(HtmlEncode2());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">首页关键字(Keywords):</td><td><textarea name=\"keywords\">");
				result.Append(HtmlEncode3());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">首页描述(Description):</td><td><textarea name=\"description\">");
				result.Append(HtmlEncode4());
				result.Append("</textarea></td></tr>\r\n<tr><td>Logo:</td><td><input type=\"file\" id=\"logo\" name=\"logo\" size=\"61\"/></td></tr>\r\n<tr><td valign=\"top\">菜单代码:</td><td><textarea name=\"menu\">");
				result.Append(HtmlEncode5());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">热门搜索的关键字:</td><td><textarea name=\"hotkeywords\">");
				result.Append(HtmlEncode6());
				result.Append("</textarea></td></tr>\r\n<tr><td>备案信息:</td><td><input name=\"icp\" maxlength=\"20\" value=\"");
				result.Append(HtmlEncode7());
				result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">版权信息代码:</td><td><textarea name=\"copyright\">");
				result.Append(HtmlEncode8());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">统计代码:</td><td><textarea name=\"trackingcodes\">");
				result.Append(HtmlEncode9());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">要过滤的关键字:</td><td><textarea name=\"filterkeywords\">");
				result.Append(HtmlEncode10());
				result.Append("</textarea></td></tr>\r\n<tr>\r\n<td>关闭:</td>\r\n<td>\r\n");
				// Exactly one of the two blocks runs, so one radio button is checked: IsOpened
				// true checks the option whose value is "true", false checks the one whose value
				// is "false".
				if(Convert.ToBool(_selectRow1["IsOpened"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened1\" value=\"false\"/><label for=\"isopened1\">是</label>\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened2\" value=\"true\" checked/><label for=\"isopened2\">否</label>\r\n");
				}
				result.Append("\r\n");
				if(!Convert.ToBool(_selectRow1["IsOpened"]))
				{
					result.Append("\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened1\" value=\"false\" checked/><label for=\"isopened1\">是</label>\r\n<input type=\"radio\" name=\"isopened\" id=\"isopened2\" value=\"true\"/><label for=\"isopened2\">否</label>\r\n");
				}
				result.Append("\r\n</td>\r\n</tr>\r\n<tr><td valign=\"top\">关闭的原因:</td><td><textarea name=\"closereason\">");
				result.Append(HtmlEncode11());
				result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">关于:</td><td><textarea name=\"about\">");
				result.Append(HtmlEncode12());
				// Appending the current time gives the logo a different URL each second, so a
				// browser fetches it again after a new upload.
				result.Append("</textarea></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button></td></tr>\r\n</table>\r\n</form>\r\n<img src=\"../images/logo.gif?random=");
				result.Append(DateTime.Now.ToString());
				result.Append("\" style=\"float:left\"/>\r\n");
				_selectRow1.Table.Dispose();
				_selectRow1=null;
			}
		}
		/// <summary>
		/// Asks for the first Setting row, with no filter and no order and ID as the key column.
		/// The description column name is formatted for the connection type. Returns false when no
		/// row exists.
		/// </summary>
		private bool BeginSelectRow1()
		{
			Connection connection=_connectionhailisearchengine;
			string tblname="Setting";
			string fields="sitename,title,keywords,"+SqlString.FormatKeyName(connection.Type,"description")
				+",menu,hotkeywords,icp,copyright,trackingcodes,filterkeywords,isopened,closereason,about";
			string where="";
			string order="";
			string keyColumnName="ID";
			string sql=SqlString.SelectRow(connection.Type,tblname,fields,where,order,keyColumnName);
			_selectRow1=connection.SelectRow(sql);
			return _selectRow1!=null;
		}
		/// <summary>
		/// Each HtmlEncode method reads one column of _selectRow1 and HTML-encodes its text for an
		/// attribute or textarea; a DBNull value turns into an empty string.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["SiteName"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode2()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["Title"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode3()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["Keywords"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode4()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["Description"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode5()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["Menu"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode6()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["HotKeywords"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode7()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["ICP"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode8()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["Copyright"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode9()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["TrackingCodes"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode10()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["FilterKeywords"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		private string HtmlEncode11()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["CloseReason"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
		/// <summary>
		/// Like the others, this needs _selectRow1 to be set, so it is called only from within
		/// SelectRow1 before the row is released.
		/// </summary>
		private string HtmlEncode12()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append(_selectRow1["About"].ToString());
			return HttpUtility.HtmlEncode(builder.ToString());
		}
	}
}
