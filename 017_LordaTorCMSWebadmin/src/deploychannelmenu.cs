/*
 * Builds an admin page that shows a site tree for channel deployment, collecting all output in the
 * shared Result buffer. The caller fills the public query-string fields and then calls
 * GenerateActivePage or GenerateStaticPage. Both of these run Load, which first caches server URLs
 * from application.config and syncs the "site" cookie (Control1). Load then restores the admin
 * login from an encrypted cookie or redirects to login (Control2), and ends the response when the
 * session account id is not 10001. With _action "getchildren" or "getlocation" it writes a
 * bracketed list from DataTable1 or DataTable2 and ends the response; otherwise it writes an HTML
 * page that builds a dTree menu with root node 0.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Security.Cryptography;
using System.Resources;
using System.Runtime.ConstrainedExecution;
using System.IO;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.CMS;
using LordaTor.CMS.BLL;

namespace LordaTor.CMS.Web.admin
{
	using DateTime = System.DateTime;
	/// <summary>
	/// All render state, including the output buffer and the current row indexes, lives in instance
	/// fields, so one instance renders one page at a time.
	/// </summary>
	public class deploychannelmenu : System.IDisposable
	{
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;

		/// <summary>
		/// Reused output buffer: Load clears it at the start, and both Generate methods return this
		/// same instance.
		/// </summary>
		public StringBuilder Result=new StringBuilder(2350);
		/// <summary>
		/// Raw query-string values that the caller assigns before generating; null means the
		/// parameter is absent, which GetUrl's static branch without a base name treats the same as
		/// an empty string.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryString_parentid;
		public string QueryString_id;

		/// <summary>
		/// Static-mode settings that GenerateStaticPage sets and GetUrl reads to build file names
		/// instead of query strings.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		private string _Url;

		private DataTable _dataTable1;
		private string _dataTable1Order;
		/// <summary>
		/// Current row of _dataTable1; DataTable1 sets and advances it, and the row writers and
		/// HtmlEncode methods read it.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private int _dataTable2Rows1RowIndex;

		public deploychannelmenu(string applicationPath,string physicalApplicationPath,string directoryPath)
		{
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		/// <summary>
		/// The finalizer path also releases any table left over if rendering stopped before
		/// DataTable1 or DataTable2 disposed it.
		/// </summary>
		~deploychannelmenu()
		{
			Dispose(false);
		}
		/// <summary>
		/// Both flag values do the same work; each table is disposed and set to null, so a second
		/// call finds null and does nothing.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataTable1!=null)
			{
				_dataTable1.Dispose();
				_dataTable1=null;
			}
			if (_dataTable2!=null)
			{
				_dataTable2.Dispose();
				_dataTable2=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// A null baseFileName makes GetUrl name the file from "deploychannelmenu" plus the
		/// siteid/channelid values, e.g. siteid "3", no channelid and extension ".html" give
		/// fileName "deploychannelmenusiteid3.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension)
		{
			_isStaticMode=true;
			if (baseFileName!=null)
			{
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}
			else
			{
				_hasBaseFileName=false;
				_generateBaseFileName="deploychannelmenu";
			}
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}

		private void Load()
		{
			_Url=GetBaseUrl(null);
			StringBuilder result=Result;
			// Clearing lets a reused instance start from empty output.
			if (result.Length>0) result.Remove(0,result.Length);

			Control1(result);
			result.Append(@"
");
			Control2(result);
			result.Append(@"
");
			// Control2 has either left an account id in the session or ended the response; any
			// other account than 10001 gets the refusal text and the response is ended.
			if ((int)CurrentContext.GetSession("adminserveraccountid")!=10001)
			{
				result.Append(@"
没有权限
");
				HttpContext.Current.Response.End();
				result.Append(@"
");
			}
			result.Append(@"
");
			// With _action=getchildren the output is only a bracketed list of site nodes under
			// parentid, e.g.
			// "[[4,'News',2,'deploychannelmenu2.ashx?siteid=4','site.gif','site.gif']]", and the
			// response ends before the HTML page.
			if (QueryString_action=="getchildren")
			{
				result.Append(@"
[
");
				DataTable1(result);
				result.Append(@"
]
");
				HttpContext.Current.Response.End();
				result.Append(@"
");
			}
			result.Append(@"
");
			// With _action=getlocation the output is the bracketed ID list from GetSitePath for
			// id, e.g. "[1,4,9]".
			if (QueryString_action=="getlocation")
			{
				result.Append(@"
[
");
				DataTable2(result);
				result.Append(@"
]
");
				HttpContext.Current.Response.End();
				result.Append(@"
");
			}
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Frameset//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<link rel=""stylesheet"" href=""css/tree.css""/>
<script src=""js/utility.js""></script>
<script src=""js/tree.js""></script>
</head>
<body>
<div id=""dtree"" class=""dtree"">
<script type=""text/javascript"">
menu = new dTree(""menu"",""dtree"",""goods"");
menu.config.target=""menu2"";
");
			// The last opened site id from the "site" cookie becomes the tree's openedID; a
			// missing or non-numeric value leaves it unset.
			int openedID;
			if (int.TryParse(CurrentContext.GetCookie("site","id"),out openedID))
			{
				result.Append(@"
menu.config.openedID=");
				result.Append(openedID);
				result.Append(@";
");
			}
			result.Append(@"
menu.add(0,-1,""频道部署"",false);
menu.show();
menu.getChildren(0);
</script>
</div>
</body>
</html>");
		}
		/// <summary>
		/// Builds the handler URL with the current siteid and channelid, leaving out the one named
		/// by key, and ends with "&amp;" when any was added so one more parameter can follow.
		/// Example: siteid "3", channelid "7", key null gives
		/// directoryPath+"deploychannelmenu.ashx?siteid=3&amp;channelid=7&amp;"; with both null it
		/// ends in "?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"deploychannelmenu.ashx?";
			bool firstParameter=true;
			if (key!="siteid")
				if ((QueryStringsiteid!=null))
				{
					firstParameter=false;
					url+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
				}
			if (key!="channelid")
				if ((QueryStringchannelid!=null))
				{
					if (firstParameter)
					{
						firstParameter=false;
						url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					else
					{
						url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
			if (!firstParameter) url+="&";
			return url;
		}
		/// <summary>
		/// Returns a link to this page with one parameter replaced: key names it and value is its
		/// new value, null meaning drop it. The dynamic branch gives a relative query string, e.g.
		/// siteid "3", channelid "7", key "channelid", value "9" give "?siteid=3&amp;channelid=9";
		/// with no parameters it is just "?".
		/// </summary>
		private string GetUrl(string key,string value)
		{
			if (_isStaticMode)
			{
				string url=_generateBaseFileName;
				// With an explicit base name the query values are not put into the name; a base
				// that is empty or ends in '/' counts as a directory and gets "index", e.g.
				// "docs/" with ".html" gives "docs/index.html".
				if (_hasBaseFileName)
				{
					if (key==null)
					{
						if (url==""||url[url.Length-1]=='/') url+="index";
						url+=_generateFileExtension;
					}
					else
					{
						if (value==null)
						{
							if (url==""||url[url.Length-1]=='/') url+="index";
						}
						else
						{
							// When a value is given, "." stands for an empty base and a directory
							// base is left without an extension.
							if (url=="")
							{
								url=".";
							}
							else if (url[url.Length-1]!='/')
							{
								url+=_generateFileExtension;
							}
						}
					}
				}
				else
				{
					// Without a base name the parameters are appended with no separators, e.g.
					// "deploychannelmenu"+"siteid3"+"channelid7"; empty values are skipped here,
					// while the dynamic branch keeps them.
					if (key=="siteid")
					{
						if (value!=null) url+="siteid"+HttpUtility.UrlEncode(value);
					}
					else
					{
						if (!String.IsNullOrEmpty(QueryStringsiteid)) url+="siteid"+HttpUtility.UrlEncode(QueryStringsiteid);
					}
					if (key=="channelid")
					{
						if (value!=null) url+="channelid"+HttpUtility.UrlEncode(value);
					}
					else
					{
						if (!String.IsNullOrEmpty(QueryStringchannelid)) url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					// The extension is left off only when a key is being dropped (value null).
					if (key==null||value!=null) url+=_generateFileExtension;
				}
				return url;
			}
			else
			{
				string url="?";
				bool firstParameter=true;
				if (key=="siteid")
				{
					if (value!=null)
					{
						firstParameter=false;
						url+="siteid="+HttpUtility.UrlEncode(value);
					}
				}
				else
				{
					if (QueryStringsiteid!=null)
					{
						firstParameter=false;
						url+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
					}
				}
				if (key=="channelid")
				{
					if (value!=null)
					{
						if (firstParameter)
						{
							firstParameter=false;
							url+="channelid="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url+="&channelid="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else
				{
					if (QueryStringchannelid!=null)
					{
						if (firstParameter)
						{
							firstParameter=false;
							url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
						}
						else
						{
							url+="&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
						}
					}
				}
				return url;
			}
		}
		private void Control1(StringBuilder result)
		{
			// cmsadminurl is stored last, so this block runs again on later requests until every
			// setting has been stored.
			if (CurrentContext.GetApplication("cmsadminurl")==null)
			{
				string cmsadminurl=HttpContext.Current.Request.Url.AbsoluteUri;
				if (cmsadminurl.IndexOf('?')>-1) cmsadminurl=cmsadminurl.Substring(0,cmsadminurl.IndexOf('?'));
				cmsadminurl=cmsadminurl.Substring(0,cmsadminurl.LastIndexOf('/')+1);

				XmlDocument xmlDocumentConfig;
				xmlDocumentConfig=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if (CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if (CurrentContext.GetApplication("adminserverurl")==null)
					{
						string adminserverurl=xmlDocumentConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (adminserverurl=="")
						{
							adminserverurl=cmsadminurl+_applicationPath;
						}
						else
						{
							if (adminserverurl[0]=='/')
							{
								string cmsadminhost=cmsadminurl.Substring(cmsadminurl.IndexOf("://")+3);
								adminserverurl=cmsadminurl.Substring(0,cmsadminurl.IndexOf("://")+3)+cmsadminhost.Substring(0,cmsadminhost.IndexOf('/'))+adminserverurl;
							}
							else if (adminserverurl.IndexOf(":")<0)
							{
								adminserverurl=cmsadminurl+_applicationPath+adminserverurl;
							}
						}
						HttpContext.Current.Application["adminserverurl"]=adminserverurl;
						HttpContext.Current.Application["adminserverkey"]=xmlDocumentConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=xmlDocumentConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is stored whenever its own entry is missing, even when
					// serverurl was already cached.
					HttpContext.Current.Application["adminservernextclienturl"]=xmlDocumentConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if (CurrentContext.GetApplication("userserverurl")==null)
					{
						// The same resolution rules as for adminserver, applied to the userserver
						// element.
						string userserverurl=xmlDocumentConfig.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (userserverurl=="")
						{
							userserverurl=cmsadminurl+_applicationPath;
						}
						else
						{
							if (userserverurl[0]=='/')
							{
								string cmsadminhost=cmsadminurl.Substring(cmsadminurl.IndexOf("://")+3);
								userserverurl=cmsadminurl.Substring(0,cmsadminurl.IndexOf("://")+3)+cmsadminhost.Substring(0,cmsadminhost.IndexOf('/'))+userserverurl;
							}
							else if (userserverurl.IndexOf(":")<0)
							{
								userserverurl=cmsadminurl+_applicationPath+userserverurl;
							}
						}
						HttpContext.Current.Application["userserverurl"]=userserverurl;
						HttpContext.Current.Application["userserverkey"]=xmlDocumentConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=xmlDocumentConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=xmlDocumentConfig.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("cmsurl")==null)
				{
					HttpContext.Current.Application["cmsurl"]=cmsadminurl+_applicationPath;
				}
				HttpContext.Current.Application["cmsadminurl"]=cmsadminurl;
			}
			result.Append(@"
");
			if (QueryStringsiteid!=null)
			{
				// The cookie is rewritten only when the site id, or a given channelid/_channelid,
				// differs from what it already holds.
				if (!(QueryStringsiteid==CurrentContext.GetCookie("site","id")&&(QueryStringchannelid==null||QueryStringchannelid==CurrentContext.GetCookie("site",QueryStringsiteid))&&(QueryString_channelid==null||QueryString_channelid==CurrentContext.GetCookie("site",QueryStringsiteid))))
				{
					HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
					if (cookie==null) cookie=new HttpCookie("site");
					cookie.Path=HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=System.DateTime.Now.AddDays(100);

					// The cookie keeps "id" as the current site and one subkey per site id holding
					// that site's last channel; _channelid is written after channelid, so it wins
					// when both are present.
					if (CurrentContext.GetCookie("site","id")!=QueryStringsiteid) cookie["id"]=QueryStringsiteid;
					if (QueryStringchannelid!=null) cookie[QueryStringsiteid]=QueryStringchannelid;
					if (QueryString_channelid!=null) cookie[QueryStringsiteid]=QueryString_channelid;
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
		/// <summary>
		/// Restores the admin session from the "adminserveraccount" cookie when the session has no
		/// account id; each failure path writes a script redirect to the admin server's login page,
		/// with this directory's index.html as backurl, and ends the response.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if (CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						string data=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted cookie data is encrypted again with the current time
						// appended before it is sent to relogin.
						string encryptedData=Security.AESEncrypt(data+","+DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						string accountData;
						accountData=NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+encryptedData,10000,Encoding.UTF8);
						// A non-empty reply is read as "id,fullname", e.g. "25,Editor" stores 25
						// and "Editor" in the session.
						if (accountData!="")
						{
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(accountData.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=accountData.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostStrings=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie serveraccountCookie=new HttpCookie("adminserveraccount");
							// A host such as "cms.example.com" gives the domain ".example.com". A
							// single-label host, or an IP address, gives ""
							// so the cookie stays host-only. The new empty cookie replaces the
							// stored login data.
							serveraccountCookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostStrings.Length>1?"."+hostStrings[hostStrings.Length-2]+"."+hostStrings[hostStrings.Length-1]:"");
							serveraccountCookie.Path="/";
							serveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
							serveraccountCookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(serveraccountCookie);
							HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Any exception from decrypting, the request or parsing is handled like an
						// empty reply: the login cookie is replaced and the browser is sent to
						// login.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostStrings=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie serveraccountCookie=new HttpCookie("adminserveraccount");
						serveraccountCookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostStrings.Length>1?"."+hostStrings[hostStrings.Length-2]+"."+hostStrings[hostStrings.Length-1]:"");
						serveraccountCookie.Path="/";
						serveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
						serveraccountCookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(serveraccountCookie);
						HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// With no stored login at all, the redirect happens without touching cookies.
					HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}

		/// <summary>
		/// Writes the sites below parentid for the session account as comma-separated node arrays.
		/// The outer loop writes the first row without a comma; the inner bound, index+(Count-1)
		/// capped at Count, then equals Count, so the rest follow with commas and the outer loop
		/// runs once. With 3 rows: row 0 via Row1, rows 1 and 2 via Row2, giving "[..],[..],[..]".
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order="";
			// parentid must be an integer string; int.Parse throws otherwise.
			_dataTable1=Utility.GetManagerSiteTop((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryString_parentid));
			if (_dataTable1!=null&&_dataTable1.Rows.Count>0)
			{
				result.Append(@"
");
				_dataTable1Rows1RowIndex=0;
				while (_dataTable1Rows1RowIndex<_dataTable1.Rows.Count)
				{
					result.Append(@"
");
					DataTable1Rows1Row1(result);
					_dataTable1Rows1RowIndex++;
					result.Append(@"
");
					int _dataTable1Rows1RowIndex_;
					_dataTable1Rows1RowIndex_=_dataTable1Rows1RowIndex+(_dataTable1.Rows.Count-1);
					if (_dataTable1Rows1RowIndex_>_dataTable1.Rows.Count) _dataTable1Rows1RowIndex_=_dataTable1.Rows.Count;
					while (_dataTable1Rows1RowIndex<_dataTable1Rows1RowIndex_)
					{
						DataTable1Rows1Row2(result);
						_dataTable1Rows1RowIndex++;
					}
					result.Append(@"
");
				}
				result.Append(@"
");
			}
			// The table is released as soon as its rows are written; Dispose only covers the case
			// where this point is not reached.
			if (_dataTable1!=null)
			{
				_dataTable1.Dispose();
				_dataTable1=null;
			}
		}
		/// <summary>
		/// Node format:
		/// [ID,'name',ChildCount,'deploychannelmenu2.ashx?siteid=ID','site.gif','site.gif']; Row2
		/// writes the same with a leading comma.
		/// </summary>
		private void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append(@"[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(@",'");
			result.Append(HtmlEncode1());
			result.Append(@"',");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
			result.Append(@",'deploychannelmenu2.ashx?siteid=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(@"','site.gif','site.gif']");
		}
		/// <summary>
		/// FullName is HTML-encoded and then JavaScript-string-encoded, so it can sit inside the
		/// single-quoted literal and still be shown as plain text.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder temp=new StringBuilder();
			temp.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(temp.ToString()));
		}
		private void DataTable1Rows1Row2(StringBuilder result)
		{
			result.Append(@",[");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(@",'");
			result.Append(HtmlEncode2());
			result.Append(@"',");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ChildCount"].ToString());
			result.Append(@",'deploychannelmenu2.ashx?siteid=");
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
			result.Append(@"','site.gif','site.gif']");
		}
		/// <summary>
		/// The same encoding as HtmlEncode1, used for the rows after the first.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder temp=new StringBuilder();
			temp.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["FullName"].ToString());
			return HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(temp.ToString()));
		}
		/// <summary>
		/// The same single-pass loop as DataTable1, writing only the ID column of GetSitePath(id):
		/// IDs 1, 4 and 9 give "1,4,9".
		/// </summary>
		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order="";
			// id must parse as an integer.
			_dataTable2=Utility.GetSitePath(int.Parse(QueryString_id));
			if (_dataTable2!=null&&_dataTable2.Rows.Count>0)
			{
				result.Append(@"
");
				_dataTable2Rows1RowIndex=0;
				while (_dataTable2Rows1RowIndex<_dataTable2.Rows.Count)
				{
					result.Append(@"
");
					DataTable2Rows1Row1(result);
					_dataTable2Rows1RowIndex++;
					result.Append(@"
");
					int _dataTable2Rows1RowIndex_;
					_dataTable2Rows1RowIndex_=_dataTable2Rows1RowIndex+(_dataTable2.Rows.Count-1);
					if (_dataTable2Rows1RowIndex_>_dataTable2.Rows.Count) _dataTable2Rows1RowIndex_=_dataTable2.Rows.Count;
					while (_dataTable2Rows1RowIndex<_dataTable2Rows1RowIndex_)
					{
						DataTable2Rows1Row2(result);
						_dataTable2Rows1RowIndex++;
					}
					result.Append(@"
");
				}
				result.Append(@"
");
			}
			if (_dataTable2!=null)
			{
				_dataTable2.Dispose();
				_dataTable2=null;
			}
		}
		private void DataTable2Rows1Row1(StringBuilder result)
		{
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		}
		private void DataTable2Rows1Row2(StringBuilder result)
		{
			result.Append(@",");
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
		}
	}
}
