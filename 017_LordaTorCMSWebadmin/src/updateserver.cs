/*
 * Renders an admin page that edits one file server record of a site as a full HTML document in a
 * StringBuilder, and carries out add, update or delete actions named in the query string. The
 * caller fills the public query and form fields, then calls GenerateActivePage or
 * GenerateStaticPage. Both run Load, which clears the buffer and calls, in order: Control1
 * (application URL settings and the site cookie), Control2 (rebuilding the admin session or
 * redirecting to login), an account check, Control3 (the action) and DataRow1 (the form). The
 * loaded row is held in _dataRow1 only while the form is written, and is released there or in
 * Dispose. GetBaseUrl and GetUrl rebuild links from the current query values.
 */
namespace LordaTor.CMS.Web.admin
{
	using System;
	using System.Text;
	using System.IO;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.SessionState;
	using System.Xml;
	using LordaTor;
	using LordaTor.WebUtility;
	using LordaTor.IOUtility;
	using LordaTor.NetUtility;
	using LordaTor.DBUtility;
	using LordaTor.FileServer.BLL;
	using DateTime = System.DateTime;
	using Convert = System.Convert;

	public class updateserver
		: IDisposable
	{

		/// <summary>
		/// Raw query values, where null means the parameter was absent. Control3 and DataRow1 pass
		/// siteid and id to int.Parse, so a missing or non-numeric value throws there.
		/// </summary>
		public System.String QueryStringsiteid;
		public System.String QueryStringid;
		public System.String QueryStringchannelid;
		/// <summary>
		/// Like channelid, this is written into the site cookie by Control1; when both are present
		/// it is written second, so its value is the one kept.
		/// </summary>
		public System.String QueryString_channelid;
		/// <summary>
		/// Chooses the branch in Control3 and which frame-reload script Load emits after a
		/// successful action.
		/// </summary>
		public System.String QueryString_action;
		/// <summary>
		/// Posted form values, one array entry per value. Control3 reads only entry 0 of mode, type
		/// and saveformat, and joins the other arrays with commas.
		/// </summary>
		public System.String[] Formmode;
		public System.String[] Formfullname;
		public System.String[] Formtype;
		public System.String[] Formftphost;
		public System.String[] Formftpusername;
		public System.String[] Formftppassword;
		public System.String[] Formrootpath;
		public System.String[] Formsaveformat;
		public System.String[] Formurl;

		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;

		private bool _isStaticMode;

		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;

		/// <summary>
		/// Base URL built without any _action parameter and ending in "_action", so the form
		/// appends "=updateserver" and the delete link appends "=deleteserver".
		/// </summary>
		private string __actionUrl;
		private string _Url;
		/// <summary>
		/// Row of the server being edited. DataRow1 sets it and disposes its table at the end;
		/// Dispose covers the case where DataRow1 did not finish.
		/// </summary>
		private DataRow _dataRow1;

		/// <summary>
		/// Outcome of the BLL call in Control3. The message is filled through a ref parameter and
		/// shown by Load either as inline text or in a dialog.
		/// </summary>
		private bool _actionResult;
		private string _message;

		/// <summary>
		/// Output buffer shared by both Generate methods. Load empties it before writing, so a
		/// previously returned reference sees its contents replaced on the next run.
		/// </summary>
		public StringBuilder Result = new StringBuilder(6955);
		public updateserver(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			this._applicationPath=applicationPath;
			this._physicalApplicationPath=physicalApplicationPath; 
			this._directoryPath=directoryPath;
		}

		/// <summary>
		/// Finalizer path; it ends up in the same cleanup as Dispose().
		/// </summary>
		~updateserver()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// isDisposing is not checked, so both paths dispose the row's DataTable. Setting the field
		/// to null makes repeated calls do nothing.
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
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clears static mode so that GetUrl produces query strings such as "?siteid=3&amp;id=7".
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			this.Load();
			return this.Result;
		}

		/// <summary>
		/// Sets up static mode before Load, then derives the output file name with GetUrl(null,
		/// null). With a null base name, siteid "3", id "7", no channelid and extension ".html",
		/// the name is "updateserver" + "siteid3" + "id7" + ".html", which gives
		/// "updateserversiteid3id7.html". A base name of "docs/" instead gives "docs/index.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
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
		    	_generateBaseFileName="updateserver";
		    }
		    _generateFileExtension=extension;
		    this.Load();
		    fileName=this.GetUrl(null, null);
			return this.Result;
		}

		private void Load()
		{
		    // Both URLs are built from the query fields before any output. __actionUrl is later
		    // used inside the form and the delete link.
		    this._Url=this.GetBaseUrl(null);
		    this.__actionUrl=this.GetBaseUrl("_action")+"_action";
		    StringBuilder result=this.Result;
		    if(result.Length>0)result.Remove(0, result.Length);
			// Remembers the selected server per site as the value "server{siteid}" in the site
			// cookie for 100 days. A successful delete removes that value further down.
			if(QueryStringsiteid!=null && QueryStringid!=null)
			{
				HttpCookie site=HttpContext.Current.Request.Cookies["site"];
				if(site==null)
				{
					site=new HttpCookie("site");
				}
				site.Path=HttpContext.Current.Request.ApplicationPath;
				site.Expires=DateTime.Now.AddDays(100d);
				site["server"+QueryStringsiteid]=QueryStringid;
				HttpContext.Current.Response.Cookies.Add(site);
			}
		
			// Control1 must run before Control2, because Control2 reads adminserverkey,
			// adminservervector, adminserverurl and cmsadminurl from application state, which
			// Control1 fills on first use.
			result.Append("\r\n");
			this.Control1(result);
			result.Append("\r\n");
			this.Control2(result);
			result.Append("\r\n");
			// Control2 has either set the session account id or ended the response. Any account id
			// other than 10001 gets the notice text appended, and Response.End stops the request
			// before any action runs.
			if((int)CurrentContext.GetSession("adminserveraccountid")!=10001)
			{ 
				result.Append("\r\n没有权限\r\n");HttpContext.Current.Response.End();
				result.Append("\r\n");
			}
			result.Append("\r\n");
			// The action runs before DataRow1 reads the row, so after an update the form shows the
			// saved values, and after a delete GetServer is called for the removed id.
			this.Control3(result);result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/deploy.js\"></script>\r\n</head>\r\n<body>\r\n");
			this.DataRow1(result);result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// Success path, which needs a true result and a non-empty message. An update reloads
			// the menu2 frame with the server selected. A delete drops the server value from the
			// cookie and reloads menu2 for the site alone.
			if(_actionResult && _message!=null && _message!="")
			{ 
				result.Append("\r\n");if(QueryString_action=="updateserver"){ result.Append("<script>window.parent.frames[\"menu2\"].location=\"deployservermenu2.ashx?siteid=");result.Append(QueryStringsiteid);result.Append("&selectedid=");result.Append(QueryStringid);result.Append("\";</script>");}
				result.Append("\r\n");if(QueryString_action=="deleteserver"){ result.Append("\r\n");if(QueryStringsiteid!=null && QueryStringid!=null)
				{
					HttpCookie site=HttpContext.Current.Request.Cookies["site"];
					if(site==null)
					{
						site=new HttpCookie("site");
					}
					site.Path=HttpContext.Current.Request.ApplicationPath;
					site.Expires=DateTime.Now.AddDays(100d);
					site.Values.Remove("server"+QueryStringsiteid);
					HttpContext.Current.Response.Cookies.Add(site);
				} result.Append("\r\n<script>window.parent.frames[\"menu2\"].location=\"deployservermenu2.ashx?siteid=");result.Append(QueryStringsiteid);result.Append("\";</script>\r\n");
				}
		 // CRLF in the message becomes <br/>. A failed action with a message shows it through
		 // ShowMessageDialog instead of inline. ChangeServerMode is called with the form's mode
		 // select after the markup, so it sees the rendered form.
		 result.Append("\r\n提示:");result.Append(this._message.Replace("\r\n", "<br/>"));result.Append("\r\n");}result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n<script>ChangeServerMode(document.server.mode);</script>\r\n");if(!_actionResult && _message!=null && _message!=""){ result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");result.Append(_message.Replace("\r\n", "<br/>"));result.Append("\");</script>\r\n");}
		}

		/// <summary>
		/// Builds "updateserver.ashx?" plus each present parameter except the one named by key,
		/// with a trailing '&amp;' when any were added. With siteid "3", id "7" and key "_action",
		/// this gives "updateserver.ashx?siteid=3&amp;id=7&amp;", and Load then appends "_action".
		/// Only channelid is URL-encoded.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl=_directoryPath+"updateserver.ashx?";
			bool isFirst=true;
			if(key!="siteid" && QueryStringsiteid!=null)
			{
				isFirst=false;
				baseUrl=baseUrl+"siteid="+QueryStringsiteid;
			}
			if(key!="id" && QueryStringid!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					baseUrl=baseUrl+"id="+QueryStringid;
				}
				else
				{
					baseUrl=baseUrl+"&id="+QueryStringid;
				}
			}
			if(key!="channelid" && QueryStringchannelid!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					baseUrl=baseUrl+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					baseUrl=baseUrl+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if(!isFirst)baseUrl+="&";
			return baseUrl;
		}

		/// <summary>
		/// key names the parameter to replace with value; a null value drops it, and a null key
		/// keeps the current values. Dynamic mode returns a query string: with siteid "3" and id
		/// "7", GetUrl("id", "9") returns "?siteid=3&amp;id=9", and no parameters at all returns
		/// "?".
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if(_isStaticMode)
			{
				string url=_generateBaseFileName;
				// When a base name was given, the query values are ignored. A null key yields the
				// full file name, adding "index" to an empty name or one ending in '/'. A key with
				// a null value yields the name without extension. A key with a value yields "."
				// for an empty name, or adds the extension unless the name ends in '/'.
				if(_hasBaseFileName)
				{
					if(key==null)
					{
						if(url==""||url[url.Length-1]=='/')
						{
							url+="index";
						}
						url+=_generateFileExtension;
					}
					else if(value==null)
					{
						if(url==""||url[url.Length-1]=='/')
						{
							url+="index";
						}
					}
					else
					{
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
				else
				{
					// Without a base name, the name and value of each parameter are concatenated
					// with no separators. The extension is added only when key is null or a value
					// was supplied, so dropping a parameter returns a name with no extension.
					if(key=="siteid")
					{
						if(value!=null)
						{
							url+="siteid"+value;
						}
					}
					else
					{
						if(QueryStringsiteid!="" && QueryStringsiteid!=null)url+="siteid"+QueryStringsiteid;
					}
		
					if(key=="id")
					{
						if(value!=null)
						{
							url+="id"+value;
						}
					}
					else
					{
						if(QueryStringid!="" && QueryStringid!=null)url+="id"+QueryStringid;
					}
		
					if(key=="channelid")
					{
						if(value!=null)
						{
							url+="channelid"+HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(QueryStringchannelid!="" && QueryStringchannelid!=null)url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
					}
		
					if(key==null || value!=null)
					{
						url+=_generateFileExtension;
					}
				}
				return url;
			}
			else
			{
				// Same parameter order as GetBaseUrl: siteid, id, channelid. The leading "?" is
				// always present, even when nothing follows it.
				string url="?";
				bool isFirst=true;
				if(key=="siteid")
				{
					if(value!=null)
					{
						isFirst=false;
						url=url+"siteid="+value;
					}
				}
				else
				{
					if(QueryStringsiteid!=null)
					{
						isFirst=false;
						url=url+"siteid="+QueryStringsiteid;
					}
				}
		
				if(key=="id")
				{
					if(value!=null)
					{
						if(isFirst)
						{
							isFirst=false;
							url=url+"id="+value;
						}
						else
						{
							url=url+"&id="+value;
						}
					}
				}
				else
				{
					if(QueryStringid!=null)
					{
						if(isFirst)
						{
							isFirst=false;
							url=url+"id="+QueryStringid;
						}
						else
						{
							url=url+"&id="+QueryStringid;
						}
					}
				}
		
				if(key=="channelid")
				{
					if(value!=null)
					{
						if(isFirst)
						{
							isFirst=false;
							url=url+"channelid="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url=url+"&channelid="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else
				{
					if(QueryStringchannelid!=null)
					{
						if(isFirst)
						{
							isFirst=false;
							url=url+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
						}
						else
						{
							url=url+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
						}
					}
				}
				return url;
			}
		}

		/// <summary>
		/// The settings block runs once per application because it is gated on cmsadminurl, which
		/// it writes last; an exception partway through leaves it to run again on the next request.
		/// Each server's next-client URL is cached separately from its server URL, key and vector.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("cmsadminurl")==null)
			{
								string url=HttpContext.Current.Request.Url.AbsoluteUri;
								if(url.IndexOf('?')>-1)url=url.Substring(0,url.IndexOf('?'));
								url=url.Substring(0,url.LastIndexOf('/')+1);
								XmlDocument xmlDocument=ConfigFile.Read(this._physicalApplicationPath+"application.config");
								if(CurrentContext.GetApplication("adminservernextclienturl")==null)
								{
									if(CurrentContext.GetApplication("adminserverurl")==null)
									{
												string adminServerUrl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
												if(adminServerUrl=="")adminServerUrl=url+this._applicationPath;else if(adminServerUrl[0]=='/'){ string hostPart=url.Substring(url.IndexOf("://")+3);adminServerUrl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+adminServerUrl;} else if(adminServerUrl.IndexOf(":")<0){adminServerUrl=url+this._applicationPath+adminServerUrl;}
												HttpContext.Current.Application["adminserverurl"]=adminServerUrl;
												HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
												HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
									}
									HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
								}
								if(CurrentContext.GetApplication("userservernextclienturl")==null)
								{
									if(CurrentContext.GetApplication("userserverurl")==null)
									{
												string userServerUrl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
												// Same resolution rules as the admin server URL,
												// applied to the userserver element of
												// application.config.
												if(userServerUrl=="")userServerUrl=url+this._applicationPath;else if(userServerUrl[0]=='/'){ string hostPart=url.Substring(url.IndexOf("://")+3);userServerUrl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+userServerUrl;} else if(userServerUrl.IndexOf(":")<0){userServerUrl=url+this._applicationPath+userServerUrl;}
												HttpContext.Current.Application["userserverurl"]=userServerUrl;
												HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
												HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
									}
									HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
								}
								if(CurrentContext.GetApplication("cmsurl")==null)
								{
									HttpContext.Current.Application["cmsurl"]=url+this._applicationPath;
								}
						HttpContext.Current.Application["cmsadminurl"]=url;
			}
			result.Append("\r\n");
			// The site cookie stores the current site under "id" and the last channel of each site
			// under the site id. It is rewritten only when the query differs from what the cookie
			// holds, and then kept for 100 days.
			if(QueryStringsiteid!=null)
			{
				if(QueryStringsiteid!=CurrentContext.GetCookie("site", "id") || (QueryStringchannelid!=null && QueryStringchannelid!=CurrentContext.GetCookie("site", QueryStringsiteid)) || (this.QueryString_channelid!=null && this.QueryString_channelid!=CurrentContext.GetCookie("site", QueryStringsiteid)))
				{
					HttpCookie site=HttpContext.Current.Request.Cookies["site"];
					if(site==null)
					{
						site=new HttpCookie("site");
					}
					site.Path=HttpContext.Current.Request.ApplicationPath;
					site.Expires=DateTime.Now.AddDays(100d);
					if(CurrentContext.GetCookie("site", "id")!=QueryStringsiteid)
					{
						site["id"]=QueryStringsiteid;
					}
					if(QueryStringchannelid!=null)
					{
						site[QueryStringsiteid]=QueryStringchannelid;
					}
					if(this.QueryString_channelid!=null)
					{
						site[QueryStringsiteid]=this.QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(site);
				}
			}
		}

		/// <summary>
		/// Runs only when the session has no admin account id. If the account cookie exists, its
		/// data is decrypted with the application key and vector, the current time is appended, and
		/// the result is re-encrypted and sent to the admin server's relogin endpoint with a 10000
		/// ms timeout. With no cookie, the page redirects straight to login.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount", "data")!=null)
				{
					try
					{
						string accountData=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						string data=LordaTor.Security.AESEncrypt(accountData+","+DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string relogin=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+data, 10000, Encoding.UTF8);
						if(relogin!="")
						{
							// The reply is split on commas with empty parts dropped. Part 0 must
							// parse as an int and part 1 is the full name; a reply like "12,Admin"
							// stores 12 and "Admin". A non-numeric id or a missing second part
							// throws, and the catch handles it the same way as an empty reply.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(relogin.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=relogin.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// An empty reply replaces the account cookie with an empty one, then
							// sends a script that moves the top window to login with cmsadminurl +
							// "index.html" as the return URL, and ends the response.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] fullDomainParts=HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie adminserveraccount=new HttpCookie("adminserveraccount");
							// For a DNS host with at least two labels, the cookie domain is the
							// last two labels with a leading dot, so "a.b.c" gives ".b.c".
							// Otherwise the domain is empty.
							adminserveraccount.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && fullDomainParts.Length>1?"."+fullDomainParts[fullDomainParts.Length-2]+"."+fullDomainParts[fullDomainParts.Length-1]:"");
							adminserveraccount.Path="/";
							adminserveraccount.Expires=DateTime.Now.AddDays(1d);
							adminserveraccount.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(adminserveraccount);
							HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");HttpContext.Current.Response.End();
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] fullDomainParts=HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie adminserveraccount=new HttpCookie("adminserveraccount");
						adminserveraccount.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && fullDomainParts.Length>1?"."+fullDomainParts[fullDomainParts.Length-2]+"."+fullDomainParts[fullDomainParts.Length-1]:"");
						adminserveraccount.Path="/";
						adminserveraccount.Expires=DateTime.Now.AddDays(1d);
						adminserveraccount.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(adminserveraccount);
						HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");HttpContext.Current.Response.End();
					}
				}
				else
				{
					HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");HttpContext.Current.Response.End();
				}
			}
		}

		/// <summary>
		/// An unknown or absent _action leaves _actionResult false and _message unchanged, so Load
		/// shows no action output.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if(this.QueryString_action!=null)
			{
				switch(QueryString_action)
				{
					case("addserver"):
						// Mode 1 passes the FTP host, user and password along with the URL. Mode 2
						// blanks the FTP fields and the URL. Any other mode blanks only the FTP
						// fields. int.Parse on a missing or non-numeric mode throws.
						if(int.Parse(Formmode[0])==1)
						{
							this._actionResult=LordaTor.FileServer.BLL.Action.AddServer(ref _message, int.Parse(QueryStringsiteid), Text.Join(Formfullname, ","), (byte)int.Parse(Formtype[0]), (byte)int.Parse(Formmode[0]), Text.Join(Formftphost, ","), Text.Join(Formftpusername, ","), Text.Join(Formftppassword, ","), Text.Join(Formrootpath, ","), (byte)int.Parse(Formsaveformat[0]), Text.Join(Formurl, ","));
						}
						else if(int.Parse(Formmode[0])==2)
						{
							this._actionResult=LordaTor.FileServer.BLL.Action.AddServer(ref _message, int.Parse(QueryStringsiteid), Text.Join(Formfullname, ","), (byte)int.Parse(Formtype[0]), (byte)int.Parse(Formmode[0]), "", "", "", Text.Join(Formrootpath, ","), (byte)int.Parse(Formsaveformat[0]), "");
						}
						else
						{
							this._actionResult=LordaTor.FileServer.BLL.Action.AddServer(ref _message, int.Parse(QueryStringsiteid), Text.Join(Formfullname, ","), (byte)int.Parse(Formtype[0]), (byte)int.Parse(Formmode[0]), "", "", "", Text.Join(Formrootpath, ","), (byte)int.Parse(Formsaveformat[0]), Text.Join(Formurl, ","));
						}
						break;
					case("updateserver"):
						// Update follows the same mode rules but passes no type. Saveformat
						// becomes 5 when Text.Join returns null for the posted values, and
						// otherwise the first posted value.
						if(int.Parse(Formmode[0])==1)
						{
							this._actionResult=LordaTor.FileServer.BLL.Action.UpdateServer(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid), Text.Join(Formfullname, ","), (byte)int.Parse(Formmode[0]), Text.Join(Formftphost, ","), Text.Join(Formftpusername, ","), Text.Join(Formftppassword, ","), Text.Join(Formrootpath, ","), Text.Join(Formsaveformat, ",")==null?(byte)5:(byte)int.Parse(Formsaveformat[0]), Text.Join(Formurl, ","));
						}
						else if(int.Parse(Formmode[0])==2)
						{
							this._actionResult=LordaTor.FileServer.BLL.Action.UpdateServer(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid), Text.Join(Formfullname, ","), (byte)int.Parse(Formmode[0]), "", "", "", Text.Join(Formrootpath, ","), Text.Join(Formsaveformat, ",")==null?(byte)5:(byte)int.Parse(Formsaveformat[0]), "");
						}
						else
						{
							this._actionResult=LordaTor.FileServer.BLL.Action.UpdateServer(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid), Text.Join(Formfullname, ","), (byte)int.Parse(Formmode[0]), "", "", "", Text.Join(Formrootpath, ","), Text.Join(Formsaveformat, ",")==null?(byte)5:(byte)int.Parse(Formsaveformat[0]), Text.Join(Formurl, ","));
						}
						break;
					case("deleteserver"):
						// Delete runs only when the query token equals the session token that
						// DataRow1 puts into the delete link. On a mismatch nothing is called and
						// the result stays false.
						if(HttpContext.Current.Request.QueryString["token"]==CurrentContext.GetSessionToken("updateserveractiontoken"))
						{
							this._actionResult=LordaTor.FileServer.BLL.Action.DeleteServer(ref this._message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
						}
						break;
				}
			}
		}

		/// <summary>
		/// A null row from GetServer writes no form, leaving only the page frame and any message.
		/// Otherwise the form posts back to this page with _action=updateserver and is checked by
		/// CheckServer on submit.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			this._dataRow1=LordaTor.FileServer.BLL.Utility.GetServer(int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
			if(_dataRow1!=null)
			{ 
				result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>编辑文件服务器</h2></td>\r\n<td align=\"right\"></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"server\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
				result.Append(this.__actionUrl);
				result.Append("=updateserver\" onsubmit=\"return CheckServer();\" style=\"float:left\">\r\n<table>\r\n<tr><td>文件服务器名称:</td><td><input name=\"fullname\" maxlength=\"50\" value=\"");
				result.Append(this.HtmlEncode1());
				result.Append("\" ");
				// Servers with ID 1 to 5 get a read-only name here and no delete link further
				// down; every other ID gets both an editable name and the link.
				if(Convert.ToInt32(_dataRow1["ID"])==1 || Convert.ToInt32(_dataRow1["ID"])==2 || Convert.ToInt32(_dataRow1["ID"])==3 || Convert.ToInt32(_dataRow1["ID"])==4 || Convert.ToInt32(_dataRow1["ID"])==5)
				{
					result.Append("readonly=\"readonly\"");
				}
				// The type select is rendered disabled and exists only to show the stored type.
				result.Append(" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>文件服务器类型:</td>\r\n<td>\r\n<select name=\"type\" disabled=\"disabled\">\r\n<option value=\"1\"");
				if(Convert.ToInt32(_dataRow1["Type"])==1)
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">网页</option>\r\n<option value=\"2\"");
				if(Convert.ToInt32(_dataRow1["Type"])==2)
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">WAP网页</option>\r\n<option value=\"3\"");
				if(Convert.ToInt32(_dataRow1["Type"])==3)
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">图片</option>\r\n<option value=\"4\"");
				if(Convert.ToInt32(_dataRow1["Type"])==4)
				{
					result.Append(" selected=\"selected\"");
				}
				result.Append(">音视频</option>\r\n<option value=\"5\"");
				if(Convert.ToInt32(_dataRow1["Type"])==5)
				{
					result.Append(" selected=\"selected\"");
				}
				// Mode choices depend on the stored type: types 1 and 2 offer modes 1 and 3, while
				// types 3 to 5 also offer mode 2. These match the three mode branches in Control3.
				result.Append(">其它文件</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td>文件服务器模式:</td>\r\n<td>\r\n<select name=\"mode\" onchange=\"ChangeServerMode(this)\">\r\n");if(Convert.ToInt32(_dataRow1["Type"])==1 || Convert.ToInt32(_dataRow1["Type"])==2){ result.Append("\r\n<option value=\"1\"");if(Convert.ToInt32(_dataRow1["Mode"])==1){ result.Append(" selected=\"selected\"");}result.Append(">基于独立的FTP主机</option>\r\n<option value=\"3\"");if(Convert.ToInt32(_dataRow1["Mode"])==3){ result.Append(" selected=\"selected\"");}result.Append(">基于当前运行站点的位置</option>\r\n");}result.Append("\r\n");if(Convert.ToInt32(_dataRow1["Type"])==3 || Convert.ToInt32(_dataRow1["Type"])==4 || Convert.ToInt32(_dataRow1["Type"])==5){ result.Append("\r\n<option value=\"1\"");if(Convert.ToInt32(_dataRow1["Mode"])==1){ result.Append(" selected=\"selected\"");}result.Append(">基于独立的FTP主机</option>\r\n<option value=\"2\"");if(Convert.ToInt32(_dataRow1["Mode"])==2){ result.Append(" selected=\"selected\"");}result.Append(">基于所属站点的发布位置</option>\r\n<option value=\"3\"");if(Convert.ToInt32(_dataRow1["Mode"])==3){ result.Append(" selected=\"selected\"");}result.Append(">基于当前运行站点的位置</option>\r\n");}result.Append("\r\n</select>\r\n</td>\r\n</tr>\r\n<tr id=\"ftphost\"><td>FTP主机:</td><td><input name=\"ftphost\" maxlength=\"50\" value=\"");
				result.Append(this.HtmlEncode2());result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr id=\"ftpusername\"><td>FTP账号:</td><td><input name=\"ftpusername\" maxlength=\"30\" value=\"");
				result.Append(this.HtmlEncode3());result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr id=\"ftppassword\"><td>FTP密码:</td><td><input name=\"ftppassword\" maxlength=\"30\" value=\"");
				result.Append(this.HtmlEncode4());result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr id=\"rootpath\"><td>根路径:</td><td><input name=\"rootpath\" maxlength=\"50\" value=\"");
				// The storage-format select is disabled for types 1 and 2 and editable for types 3
				// to 5. All eight options are listed in either case, and the stored SaveFormat is
				// marked selected.
				result.Append(this.HtmlEncode5());result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr>\r\n<td>文件存储方式:</td>\r\n<td>\r\n");if(Convert.ToInt32(_dataRow1["Type"])==1 || Convert.ToInt32(_dataRow1["Type"])==2){ result.Append("\r\n<select name=\"saveformat\" disabled=\"disabled\">\r\n");}result.Append("\r\n");if(Convert.ToInt32(_dataRow1["Type"])==3 || Convert.ToInt32(_dataRow1["Type"])==4 || Convert.ToInt32(_dataRow1["Type"])==5){ result.Append("\r\n<select name=\"saveformat\">\r\n");}result.Append("\r\n<option value=\"1\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==1){ result.Append(" selected=\"selected\"");}result.Append(">手动建目录</option>\r\n<option value=\"2\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==2){ result.Append(" selected=\"selected\"");}result.Append(">年/</option>\r\n<option value=\"3\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==3){ result.Append(" selected=\"selected\"");}result.Append(">年/月/</option>\r\n<option value=\"4\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==4){ result.Append(" selected=\"selected\"");}result.Append(">年-月/</option>\r\n<option value=\"5\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==5){ result.Append(" selected=\"selected\"");}result.Append(">年/月/日/</option>\r\n<option value=\"6\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==6){ result.Append(" selected=\"selected\"");}result.Append(">年/月-日/</option>\r\n<option value=\"7\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==7){ result.Append(" selected=\"selected\"");}result.Append(">年-月/日/</option>\r\n<option value=\"8\"");if(Convert.ToInt32(_dataRow1["SaveFormat"])==8){ result.Append(" selected=\"selected\"");}result.Append(">年-月-日/</option>\r\n</select>\r\n</td>\r\n</tr>\r\n<tr id=\"url\"><td>根路径对应的网址:</td><td><input name=\"url\" maxlength=\"255\" value=\"");
				result.Append(HttpUtility.HtmlEncode(_dataRow1["Url"].ToString()));result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button>&nbsp;&nbsp;<a href=\"addserver.ashx?siteid=");
				result.Append(QueryStringsiteid);
				// The delete link carries the current session token, which Control3 compares with
				// the token query value before deleting. UrlActionConfirm receives the label and
				// the target URL.
				result.Append("\" target=\"_self\">新建文件服务器</a>");if(Convert.ToInt32(_dataRow1["ID"])!=1 && Convert.ToInt32(_dataRow1["ID"])!=2 && Convert.ToInt32(_dataRow1["ID"])!=3 && Convert.ToInt32(_dataRow1["ID"])!=4 && Convert.ToInt32(_dataRow1["ID"])!=5){ result.Append("&nbsp;&nbsp;<a href=\"#\" onclick=\"UrlActionConfirm('删除','");
				result.Append(this.__actionUrl);
				result.Append("=deleteserver&token=");
				result.Append(CurrentContext.GetSessionToken("updateserveractiontoken"));
				result.Append("')\">删除</a>");}result.Append("</td></tr>\r\n</table>\r\n</form>\r\n");
				// The row is released as soon as the form is written, so Dispose later finds
				// nothing to free.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		/// <summary>
		/// Reads FullName from _dataRow1 as text and HTML-encodes it for an attribute value. This
		/// helper and the four after it must run only while DataRow1 holds the row, since _dataRow1
		/// is null before and after.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder stringBuilder=new StringBuilder();
			stringBuilder.Append(_dataRow1["FullName"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		/// <summary>
		/// Encodes FtpHost for the ftphost input.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder stringBuilder=new StringBuilder();
			stringBuilder.Append(_dataRow1["FtpHost"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		private string HtmlEncode3()
		{
			StringBuilder stringBuilder=new StringBuilder();
			stringBuilder.Append(_dataRow1["FtpUserName"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		/// <summary>
		/// Encodes FtpPassword, which is written into the value of the ftppassword input.
		/// </summary>
		private string HtmlEncode4()
		{
			StringBuilder stringBuilder=new StringBuilder();
			stringBuilder.Append(_dataRow1["FtpPassword"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}
		/// <summary>
		/// Encodes RootPath for the rootpath input. A DBNull column gives an empty string through
		/// ToString.
		/// </summary>
		private string HtmlEncode5()
		{
			StringBuilder stringBuilder=new StringBuilder();
			stringBuilder.Append(_dataRow1["RootPath"].ToString());
			return HttpUtility.HtmlEncode(stringBuilder.ToString());
		}

	}
}
