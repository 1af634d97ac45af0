/*
 * Renders the admin content-center channel tree for one site, and answers two tree requests with
 * bare arrays. Load runs three steps in a fixed order. Control1 caches server URLs, keys and
 * vectors in application state and syncs the "site" cookie. Control2 makes sure the session holds
 * an admin account id, redirecting to the admin login otherwise, and it needs Control1's cached
 * key, vector and URLs. DataRow1 loads the site and writes either a child-channel array, a channel
 * path, or the full tree page into the shared Result builder. The public query-string fields must
 * be set before either Generate method is called.
 */
namespace LordaTor.CMS.Web.admin
{
	using System;
	using System.Data;
	using System.Text;
	using System.Xml;
	using System.Web;
	using System.Web.SessionState;

	using LordaTor.IOUtility;
	using LordaTor.NetUtility;
	using LordaTor.CMS.BLL;
	using DateTime = System.DateTime;
	using Convert = System.Convert;

	/// <summary>
	/// Each render reuses the row and table fields and the per-loop row indexes, so a row writer
	/// always reads the row its loop currently points at.
	/// </summary>
	public class contentcentermenu2 : IDisposable
	{
		/// <summary>
		/// The same builder is returned by every Generate call, and Load clears it first, so a
		/// caller holding it sees it overwritten on the next render.
		/// </summary>
		public StringBuilder Result = new StringBuilder(4126);
		/// <summary>
		/// The query-string fields use null for a missing parameter. DataRow1 parses
		/// QueryStringsiteid with int.Parse, so a missing or non-numeric value throws there.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryString_parentid;
		public string QueryString_id;

		/// <summary>
		/// _applicationPath is appended to the request's directory URL, _physicalApplicationPath
		/// locates application.config, and _directoryPath prefixes the handler URL built by
		/// GetBaseUrl.
		/// </summary>
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;

		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;

		/// <summary>
		/// Set by Load from GetBaseUrl(null) and written into the page as the tree's baseurl.
		/// </summary>
		private string _Url;

		private DataRow _dataRow1;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		private int _dataTable1Rows1RowIndex;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private int _dataTable2Rows1RowIndex;
		private DataTable _dataTable3;
		private string _dataTable3Order;
		private int _dataTable3Rows1RowIndex;
		private bool _choose1IsBreak;


		public contentcentermenu2(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		/// <summary>
		/// The finalizer releases whatever tables a render left assigned, for example when
		/// Response.End stops the request before the local disposal runs.
		/// </summary>
		~contentcentermenu2()
		{
			Dispose(false);
		}
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow1!=null)
			{
				// The row came from a table returned by Utility.GetSite, so its owning table is
				// disposed.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			if(_dataTable1!=null)
			{
				_dataTable1.Dispose();
				_dataTable1=null;
			}
			if(_dataTable2!=null)
			{
				_dataTable2.Dispose();
				_dataTable2=null;
			}
			if(_dataTable3!=null)
			{
				_dataTable3.Dispose();
				_dataTable3=null;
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
		/// With a null baseFileName, the name starts from "contentcentermenu2" and the query values
		/// are folded into it. Example: siteid "3", channelid "7", extension ".html" gives fileName
		/// "contentcentermenu2siteid3channelid7.html".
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
				_generateBaseFileName="contentcentermenu2";
			}
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}

		/// <summary>
		/// Control2 must run after Control1, because it reads the key, vector and URLs that
		/// Control1 caches.
		/// </summary>
		private void Load()
		{
			_Url=GetBaseUrl(null);
			StringBuilder result=Result;
			if(result.Length>0)
			result.Remove(0,result.Length);
			//Control1
			Control1(result);
			//out
			result.Append("\r\n");
			//Control2
			Control2(result);
			//out
			result.Append("\r\n");
			//DataRow1
			DataRow1(result);
			//out
			result.Append("\r\n");
		}
		/// <summary>
		/// Builds the handler URL with every known parameter except key, and ends with "?" or
		/// "&amp;" so a caller can append "name=value" directly. hasQueryString stays true until
		/// something is appended. Example: siteid "3", channelid "a b", key null gives
		/// "...contentcentermenu2.ashx?siteid=3&amp;channelid=a+b&amp;". siteid is appended
		/// unencoded, while channelid is URL-encoded.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"contentcentermenu2.ashx?";
			bool hasQueryString=true;
			if(key!="siteid"&&QueryStringsiteid!=null)
			{
				hasQueryString=false;
				url+="siteid="+QueryStringsiteid;
			}
			if(key!="channelid"&&QueryStringchannelid!=null)
			{
				if(hasQueryString)
				{
					hasQueryString=false;
					url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if(!hasQueryString)
			url+="&";
			return url;
		}
		/// <summary>
		/// Returns a link that keeps the current parameters but replaces key with value; a null
		/// value drops key. In active mode, siteid "3", channelid "7", key "channelid", value "9"
		/// gives "?siteid=3&amp;channelid=9", and with no parameters it returns "?".
		/// </summary>
		private string GetUrl(string key,string value)
		{
			if(_isStaticMode)
			{
				string url=_generateBaseFileName;
				if(_hasBaseFileName)
				{
					// A null key asks for the full file name, so "index" is added when the base is
					// empty or ends in '/', then the extension.
					if(key==null)
					{
						if(url==""||url[url.Length-1]=='/')url+="index";
						url+=_generateFileExtension;
					}
					else if(value==null)
					{
						// A key with a null value yields the name without extension.
						if(url==""||url[url.Length-1]=='/')url+="index";
					}
					else
					{
						// An empty base becomes "."; a base not ending in '/' gets the extension.
						if(url=="")url=".";
						else if(url[url.Length-1]!='/')url+=_generateFileExtension;
					}
				}
				else
				{
					// Without a caller-supplied base name, parameters are appended to the file
					// name as name followed by value, with no '=' or separator.
					if(key=="siteid")
					{
						if(value!=null)
						url+="siteid"+value;
					}
					else if(!string.IsNullOrEmpty(QueryStringsiteid))
					{
						url+="siteid"+QueryStringsiteid;
					}
					if(key=="channelid")
					{
						if(value!=null)
						url+="channelid"+HttpUtility.UrlEncode(value);
					}
					else if(!string.IsNullOrEmpty(QueryStringchannelid))
					{
						url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					// A key with a null value returns an unfinished prefix without the extension.
					if(key==null||value!=null)
					url+=_generateFileExtension;
				}
				return url;
			}
			else
			{
				string url="?";
				bool hasQueryString=true;
				if(key=="siteid")
				{
					if(value!=null)
					{
						hasQueryString=false;
						url+="siteid="+value;
					}
				}
				else if(QueryStringsiteid!=null)
				{
					hasQueryString=false;
					url+="siteid="+QueryStringsiteid;
				}
				if(key=="channelid")
				{
					if(value!=null)
					{
						if(hasQueryString)
						{
							hasQueryString=false;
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
					if(hasQueryString)
					{
						hasQueryString=false;
						url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					else
					{
						url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
				return url;
			}
		}
		/// <summary>
		/// The setup block is guarded by "cmsadminurl", which is stored last, so setup runs again
		/// on every request until one request completes all of it.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl")==null)
			{
				string requestUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(requestUrl.IndexOf('?')>-1)
				requestUrl=requestUrl.Substring(0,requestUrl.IndexOf('?'));
				requestUrl=requestUrl.Substring(0,requestUrl.LastIndexOf('/')+1);
				// The file must contain adminserver and userserver elements with serverurl, key,
				// vector and nextclienturl attributes; otherwise the Item(0) or attribute lookup
				// throws.
				XmlDocument config=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
					{
						string url=config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(url=="")
						{
							url=requestUrl+_applicationPath;
						}
						else if(url[0]=='/')
						{
							// hostPart is everything after "://", and the text before its first
							// '/' is the host, port included.
							string hostPart=requestUrl.Substring(requestUrl.IndexOf("://")+3);
							url=requestUrl.Substring(0,requestUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+url;
						}
						else if(url.IndexOf(":")<0)
						{
							url=requestUrl+_applicationPath+url;
						}
						HttpContext.Current.Application["adminserverurl"]=url;
						// The key and vector are read by Control2 to decrypt and re-encrypt the
						// account cookie.
						HttpContext.Current.Application["adminserverkey"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is cached even when adminserverurl was already present.
					HttpContext.Current.Application["adminservernextclienturl"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null)
					{
						// The user-server URL is resolved by the same rules as the admin-server
						// URL.
						string url=config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(url=="")
						{
							url=requestUrl+_applicationPath;
						}
						else if(url[0]=='/')
						{
							string hostPart=requestUrl.Substring(requestUrl.IndexOf("://")+3);
							url=requestUrl.Substring(0,requestUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+url;
						}
						else if(url.IndexOf(":")<0)
						{
							url=requestUrl+_applicationPath+url;
						}
						HttpContext.Current.Application["userserverurl"]=url;
						HttpContext.Current.Application["userserverkey"]=config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl")==null)
				{
					HttpContext.Current.Application["cmsurl"]=requestUrl+_applicationPath;
				}
				// Control2 builds the login back-URL from this value plus "index.html".
				HttpContext.Current.Application["cmsadminurl"]=requestUrl;
			}
			

			result.Append("\r\n");
			// The "site" cookie keeps the current site under "id" and, under each site id, the
			// last channel opened there; DataRow1 reads the latter back as the tree's opened node.
			// It is rewritten only when one of those values changes.
			if(QueryStringsiteid!=null)
			{
				if(QueryStringsiteid!=LordaTor.WebUtility.CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)))
				{
					HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
					if(cookie==null)cookie=new HttpCookie("site");
					cookie.Path=HttpContext.Current.Request.ApplicationPath;
					// Each rewrite pushes the expiry 100 days ahead.
					cookie.Expires=DateTime.Now.AddDays(100);
					if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid)cookie["id"]=QueryStringsiteid;
					if(QueryStringchannelid!=null)cookie[QueryStringsiteid]=QueryStringchannelid;
					// When both channel parameters are given, _channelid is written last and wins.
					if(QueryString_channelid!=null)cookie[QueryStringsiteid]=QueryString_channelid;
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
		/// <summary>
		/// Restores the admin account from the "adminserveraccount" cookie when the session lacks
		/// it. The cookie is decrypted, re-encrypted with the current time appended, and sent to
		/// the admin server's relogin handler with a 10-second timeout. A reply of "id,fullname"
		/// fills the session. An empty reply, any exception, or a missing cookie clears the cookie
		/// and sends the whole window to the login page.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						string accountData=LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						string data=LordaTor.Security.AESEncrypt(accountData+","+DateTime.Now.ToString(),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
						string reloginResult=Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+data,10000,System.Text.Encoding.UTF8);
						if(reloginResult!="")
						{
							// The reply must be at least "id,name" with a numeric id, for example
							// "25,Editor"; a shorter reply or non-numeric id throws and falls into
							// the catch path.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// An empty cookie with the same name, domain and path replaces the one
							// the browser holds.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hosts=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							// For a DNS host, the domain is the last two labels, so "cms.site.org"
							// gives ".site.org". Single-label hosts and IP addresses get an empty
							// domain.
							cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hosts.Length>1)?"."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1]:"";
							cookie.Path="/";
							cookie.Expires=DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							//Response
							HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
							// Ends the request here, so DataRow1 never runs for an account that
							// could not be restored.
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hosts=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie=new HttpCookie("adminserveraccount");
						cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hosts.Length>1)?"."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1]:"";
						cookie.Path="/";
						cookie.Expires=DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						//Response1
						HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					//Response2
					HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					// No account cookie at all means there is nothing to restore, so the browser
					// goes straight to the login page.
					HttpContext.Current.Response.End();
				}
			}
		}
		/// <summary>
		/// Writes nothing when Utility.GetSite returns null. The two _action values build a bare
		/// array and end the request. Any other value renders the frameset page with the dTree
		/// script.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			// The returned row is held in a field so Dispose can release its table if the request
			// stops early.
			_dataRow1=Utility.GetSite(int.Parse(QueryStringsiteid));
			if(_dataRow1!=null)
			{
				result.Append("\r\n");
				//action3
				if(QueryString_action=="getchildren")
				{
					//out2
					result.Append("\r\n[\r\n");
					//DataTable1
					DataTable1(result);
					//out3
					result.Append("\r\n]\r\n");
					//Response
					HttpContext.Current.Response.End();
					result.Append("\r\n");
				}
				//out4
				result.Append("\r\n");
				//action
				if(QueryString_action=="getlocation")
				{
					//out5
					result.Append("\r\n[\r\n");
					//DataTable2
					DataTable2(result);
					//out
					result.Append("\r\n]\r\n");
					//Response1
					HttpContext.Current.Response.End();
					result.Append("\r\n");
				}
				//out8
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n<script>IsRely=false;</script>\r\n</head>\r\n<body>\r\n");
				//DataTable3
				DataTable3(result);
				//out1
				result.Append("\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nbaseurl = \"");
				//write
				result.Append(HttpUtility.JavaScriptStringEncode(_Url));
				//out2
				result.Append("\";\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"main\";\r\n");
				//ifNotNull
				string openedID=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid);
				int openedChannelID;
				if(openedID!=null&&int.TryParse(openedID,out openedChannelID))
				{
					//out3
					result.Append("\r\nmenu.config.openedID=");
					//write1
					result.Append(openedChannelID);
					//out4
					result.Append(";\r\n");
				}
				//out5
				result.Append("\r\n");
				//choose1IsBreakSet
				_choose1IsBreak=false;
				//out9
				result.Append("\r\n");
				//choose1IsBreakIf
				if(!_choose1IsBreak)
				{
					//choose1If
					if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001||Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"))||Utility.ExistsPermissions(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),1))
					{
						//choose1IsBreakCheck
						_choose1IsBreak=true;
						//out6
						result.Append("\r\nmenu.add(0,-1,\"");
						//write2
						result.Append(HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(_dataRow1["FullName"].ToString())));
						//out7
						result.Append("\",false,\"listarticle.ashx?siteid=");
						//write3
						result.Append(HttpUtility.JavaScriptStringEncode(QueryStringsiteid));
						//out8
						result.Append("&_channelid=0\");\r\n");
					}
				}
				//out10
				result.Append("\r\n");
				//choose1IsBreakIf1
				if(!_choose1IsBreak)
				{
					//out11
					result.Append("\r\nmenu.add(0,-1,\"");
					//write4
					result.Append(HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(_dataRow1["FullName"].ToString())));
					//out12
					result.Append("\",false);\r\n");
				}
				//out15
				result.Append("\r\n");
				//out13
				result.Append("\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>\r\n");
				//dispose
				_dataRow1.Table.Dispose();
				// Cleared so Dispose does not release the same table again.
				_dataRow1=null;
			}
		}
		/// <summary>
		/// Writes the children of channel _parentid visible to the session account as
		/// comma-separated entries of the form [id,'name',childCount,'url','icon','icon']. The
		/// first row goes through Row1 without a leading comma and the rest through Row2 with one.
		/// QueryString_parentid is parsed with int.Parse, so it must be numeric.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order="";
			_dataTable1=Utility.GetEditorChannelTop((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),int.Parse(QueryString_parentid),1);
			if(_dataTable1!=null&&_dataTable1.Rows.Count>0)
			{
				//out
				result.Append("\r\n");
				//DataTable1Rows1include
				_dataTable1Rows1RowIndex=0;
				while(_dataTable1.Rows.Count>_dataTable1Rows1RowIndex)
				{
					//out1
					result.Append("\r\n");
					//DataTable1Rows1Row1
					DataTable1Rows1Row1(result);
					//out2
					result.Append("\r\n");
					_dataTable1Rows1RowIndex++;
					//DataTable1Rows1Rows2forSetCount
					int maxCount=_dataTable1Rows1RowIndex+(_dataTable1.Rows.Count-1);
					if(maxCount>_dataTable1.Rows.Count)maxCount=_dataTable1.Rows.Count;
					while(_dataTable1Rows1RowIndex<maxCount)
					{
						//DataTable1Rows1Row2
						DataTable1Rows1Row2(result);
						_dataTable1Rows1RowIndex++;
					}
					//out3
					result.Append("\r\n");
				}
				//out4
				result.Append("\r\n");
			}
			if(_dataTable1!=null)
			{
				_dataTable1.Dispose();
				_dataTable1=null;
			}
		}
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			//write
			result.Append("[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(",'");
			result.Append(HtmlEncode1());
			result.Append("',");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
			result.Append(",");
			// Channel type picks the list page and icon: 1 null, 2 quote, 3 article. Any other
			// type leaves the entry ending in a comma after childCount.
			if(Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["type"])==1)
			{
				result.Append("'listnull.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
				result.Append("','null.gif','null.gif'");
			}
			if(Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["type"])==2)
			{
				result.Append("'listquote.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
				result.Append("','quote.gif','quote.gif'");
			}
			if(Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["type"])==3)
			{
				result.Append("'listarticle.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
				result.Append("','article.gif','article.gif'");
			}
			result.Append("]");
		}
		/// <summary>
		/// Returns the current row's FullName HTML-encoded, read through _dataTable1Rows1RowIndex.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder sb=new StringBuilder();
			sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		/// <summary>
		/// Same entry format as DataTable1Rows1Row1, prefixed with a comma to separate it from the
		/// previous entry.
		/// </summary>
		private void DataTable1Rows1Row2(StringBuilder result)
		{
			//write
			result.Append(",[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(",'");
			result.Append(HtmlEncode2());
			result.Append("',");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
			result.Append(",");
			if(Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["type"])==1)
			{
				result.Append("'listnull.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
				result.Append("','null.gif','null.gif'");
			}
			if(Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["type"])==2)
			{
				result.Append("'listquote.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
				result.Append("','quote.gif','quote.gif'");
			}
			if(Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["type"])==3)
			{
				result.Append("'listarticle.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
				result.Append("','article.gif','article.gif'");
			}
			result.Append("]");
		}
		private string HtmlEncode2()
		{
			StringBuilder sb=new StringBuilder();
			sb.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.HtmlEncode(sb.ToString());
		}
		/// <summary>
		/// Writes the ID of each row from Utility.GetChannelPath for channel _id, comma-separated
		/// in table order, e.g. "1,4,9". QueryString_id is parsed with int.Parse.
		/// </summary>
		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order="";
			_dataTable2=Utility.GetChannelPath(int.Parse(QueryStringsiteid),int.Parse(QueryString_id));
			if(_dataTable2!=null&&_dataTable2.Rows.Count>0)
			{
				//out
				result.Append("\r\n");
				//DataTable2Rows1include
				_dataTable2Rows1RowIndex=0;
				while(_dataTable2.Rows.Count>_dataTable2Rows1RowIndex)
				{
					//out1
					result.Append("\r\n");
					//DataTable2Rows1Row1
					DataTable2Rows1Row1(result);
					//out2
					result.Append("\r\n");
					_dataTable2Rows1RowIndex++;
					//DataTable2Rows1Rows2forSetCount
					int maxCount=_dataTable2Rows1RowIndex+(_dataTable2.Rows.Count-1);
					if(maxCount>_dataTable2.Rows.Count)maxCount=_dataTable2.Rows.Count;
					while(_dataTable2Rows1RowIndex<maxCount)
					{
						//DataTable2Rows1Row2
						DataTable2Rows1Row2(result);
						_dataTable2Rows1RowIndex++;
					}
					//out3
					result.Append("\r\n");
				}
				//out4
				result.Append("\r\n");
			}
			if(_dataTable2!=null)
			{
				_dataTable2.Dispose();
				_dataTable2=null;
			}
		}
		private void DataTable2Rows1Row1(StringBuilder result)
		{
			//write
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		}
		private void DataTable2Rows1Row2(StringBuilder result)
		{
			//write
			result.Append(",");
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		}
		/// <summary>
		/// Reads the sites visible to the session account. Because DataTable3Rows1Row2 writes
		/// nothing, only the first row can add output, so at most one expand image appears.
		/// </summary>
		private void DataTable3(StringBuilder result)
		{
			_dataTable3Order="";
			_dataTable3=Utility.GetEditorSiteTop((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),0,1);
			if(_dataTable3!=null&&_dataTable3.Rows.Count>0)
			{
				//out
				result.Append("\r\n");
				//DataTable3Rows1include
				_dataTable3Rows1RowIndex=0;
				while(_dataTable3.Rows.Count>_dataTable3Rows1RowIndex)
				{
					//DataTable3Rows1Row1
					DataTable3Rows1Row1(result);
					_dataTable3Rows1RowIndex++;
					//DataTable3Rows1Rows2forSetCount
					int maxCount=_dataTable3Rows1RowIndex+(_dataTable3.Rows.Count-1);
					if(maxCount>_dataTable3.Rows.Count)maxCount=_dataTable3.Rows.Count;
					while(_dataTable3Rows1RowIndex<maxCount)
					{
						//DataTable3Rows1Row2
						DataTable3Rows1Row2(result);
						_dataTable3Rows1RowIndex++;
					}
				}
				//out1
				result.Append("\r\n");
			}
			if(_dataTable3!=null)
			{
				_dataTable3.Dispose();
				_dataTable3=null;
			}
		}
		private void DataTable3Rows1Row1(StringBuilder result)
		{
			//ifNot
			if(_dataTable3.Rows.Count>1||Convert.ToInt32(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ChildCount"])>0)
			{
				//out
				result.Append("<img src=\"images/closemenu.gif\" class=\"rely\" onclick=\"Rely(this);return false;\"/>");
			}
		}
		/// <summary>
		/// Rows after the first add nothing to the page.
		/// </summary>
		private void DataTable3Rows1Row2(StringBuilder result)
		{
		}
	}
}
