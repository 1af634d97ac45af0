/*
 * Builds an admin HTML page that lists the quotes of one site awaiting review, and first applies
 * any pass or unpass action the request asks for. The caller fills the public query-string and
 * form fields, then calls GenerateActivePage or GenerateStaticPage. Both call Load, which clears
 * the shared Result buffer, precomputes link prefixes and handles the list-tab cookie. Load then
 * runs Control1 (caches server URLs in application state and syncs the site cookie), Control2
 * (makes sure the session has an admin account) and DataRow1, which loads the site row, runs
 * Control3's action and writes the page. Rows are rendered alternately by two near-identical
 * methods that share one row-index cursor.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;
namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// One instance holds the state for one rendering pass; the private fields are written by Load
	/// and its helpers in call order and are read by the helpers that follow.
	/// </summary>
	public class checkquote:IDisposable
	{
		/// <summary>
		/// Starts with a capacity of 19774 characters. Load empties this same buffer before each
		/// pass, and both Generate methods return it, so a second call overwrites what an earlier
		/// caller is still holding.
		/// </summary>
		public StringBuilder Result=new StringBuilder(19774);
		/// <summary>
		/// The QueryString fields hold raw query-string values and are null when a parameter is
		/// absent. QueryString_tab stores the list-tab choice in a cookie, and
		/// QueryString_channelid only feeds the site cookie in Control1.
		/// </summary>
		public string QueryString_tab;
		public string QueryStringchannelid;
		/// <summary>
		/// Parsed with int.Parse in DataRow1, Control3 and GetData, so the page needs a numeric
		/// siteid.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryStringid;
		/// <summary>
		/// Passed as the reason to UnPassQuote and carried unchanged into every generated link.
		/// </summary>
		public string QueryStringpromptdata;
		public string QueryStringtype;
		public string QueryStringorder;
		/// <summary>
		/// GetData parses this value for the page to fetch; the links use _requestpageno instead.
		/// </summary>
		public string QueryStringpageno;
		/// <summary>
		/// Posted ids for a batch action; Control3 uses them only when QueryStringid is null.
		/// </summary>
		public string[] Formid=null;
		/// <summary>
		/// When present, this replaces QueryStringpageno in the links: the values are joined with
		/// commas and URL-encoded.
		/// </summary>
		public string[] Formpageno=null;
		/// <summary>
		/// The page number carried into links built by GetBaseUrl and GetUrl. It is set in Load
		/// from the form or the query.
		/// </summary>
		private string _requestpageno;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Set by the Generate methods and read by GetUrl to choose between file-name links and
		/// query-string links.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// These link prefixes end in a parameter name, so a caller appends "=value". _Url is
		/// built, but the code shown never reads it.
		/// </summary>
		private string _idUrl;
		private string __actionUrl;
		private string _typeUrl;
		private string _Url;
		private DataRow _dataRow1;
		/// <summary>
		/// Filled by DataPaging through GetData; the row helpers read the current row through
		/// _dataPagingRows1RowIndex.
		/// </summary>
		public DataPaging _dataPaging;
		private string _dataPagingOrder;
		/// <summary>
		/// A cursor shared by DataPaging and both row renderers, so each helper reads the row that
		/// is being written.
		/// </summary>
		private int _dataPagingRows1RowIndex;
		/// <summary>
		/// These flags make each date or selection branch fire at most once per row; each group is
		/// reset at the start of its row method.
		/// </summary>
		private bool _choose1IsBreak;
		private bool _choose2IsBreak;
		private LordaTor.DateTime _dateFormat1;
		private LordaTor.DateTime _dateFormat2;
		private LordaTor.DateTime _dateFormat3;
		private bool _choose3IsBreak;
		private bool _choose4IsBreak;
		private LordaTor.DateTime _dateFormat4;
		private LordaTor.DateTime _dateFormat5;
		private LordaTor.DateTime _dateFormat6;
		/// <summary>
		/// The first and last page numbers of the pager window, and the loop counters for the
		/// numbers to the left and right of the current page.
		/// </summary>
		private int _dataPagingPagingNo1BeginNo;
		private int _dataPagingPagingNo1EndNo;
		private int _dataPagingPagingNo1PL1No;
		private int _dataPagingPagingNo1PR1No;
		/// <summary>
		/// Taken from the site row's Mode column. 1 gives WEB and WAP links, 2 WEB only, 3 WAP
		/// only; any other value adds no visit column.
		/// </summary>
		private int _siteMode;
		/// <summary>
		/// Set by Control3. When it is true, the message is shown inline under the list; when it is
		/// false, any message is shown in a script dialog.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// directoryPath prefixes the checkquote.ashx links. physicalApplicationPath locates
		/// application.config, and applicationPath is appended to the current directory URL when
		/// Control1 resolves server URLs.
		/// </summary>
		public checkquote(string applicationPath,string physicalApplicationPath,string directoryPath)
		{
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		~checkquote()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the site row's table and the paging object if they are still held, then nulls
		/// them so a second call does nothing.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow1!=null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			if(_dataPaging!=null)
			{
				_dataPaging.Dispose();
				_dataPaging=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Renders with query-string links, for serving the page directly.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// Renders for a static file. Without a base name, the name is "checkquote" followed by
		/// every current parameter. With base "news/", extension ".html" and pageno 2, fileName
		/// comes out as "news/indexpageno2.html".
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
				_generateBaseFileName="checkquote";
			}
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		private void Load()
		{
			// Formpageno is checked second, so a posted page number wins over the query string;
			// for example ["2","3"] becomes "2%2c3".
			if(QueryStringpageno!=null)
				_requestpageno=QueryStringpageno;
			if(Formpageno!=null)
				_requestpageno=HttpUtility.UrlEncode(string.Join(",",Formpageno));
			// Each prefix keeps every current parameter except its own. With siteid=5, _typeUrl is
			// directoryPath+"checkquote.ashx?siteid=5&type", and the type links add "=1", "=2" or
			// "=3".
			_Url=GetBaseUrl(null);
			_typeUrl=GetBaseUrl("type")+"type";
			__actionUrl=GetBaseUrl("_action")+"_action";
			_idUrl=GetBaseUrl("id")+"id";
			// Clearing the buffer here lets one instance render more than once without output from
			// the earlier pass.
			StringBuilder result=Result;
			if(result.Length>0)
				result.Remove(0,result.Length);
			// Without _tab, a request with no channelid and a "listtab" cookie value of "1" is
			// sent to the article list instead. Response.Redirect with one argument ends the
			// response, so nothing below runs.
			if(QueryString_tab==null)
			{
				if(QueryStringchannelid==null&&CurrentContext.GetCookie("site","listtab")=="1")
					HttpContext.Current.Response.Redirect("checkarticle.ashx?siteid="+QueryStringsiteid);
			}
			else
			{
				// An explicit _tab is stored in the "site" cookie for 100 days, scoped to the
				// application path, and is then the one that later requests check.
				HttpCookie hc=HttpContext.Current.Request.Cookies["site"];
				if(hc==null)
					hc=new HttpCookie("site");
				hc.Path=HttpContext.Current.Request.ApplicationPath;
				hc.Expires=System.DateTime.Now.AddDays(100);
				hc["listtab"]=QueryString_tab;
				HttpContext.Current.Response.Cookies.Add(hc);
			}
			result.Append("\r\n");
			// Order matters: Control2 needs the server URLs and keys that Control1 caches, and
			// DataRow1 needs the session account id that Control2 sets.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			DataRow1(result);
			result.Append("\r\n");
		}
		/// <summary>
		/// Appends the current parameters in a fixed order and leaves out the one named by key.
		/// siteid and pageno are not URL-encoded; the others are. When any parameter is written, a
		/// trailing "&amp;" follows, so the result ends in "?" or "&amp;" and a parameter name can
		/// be appended directly.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"checkquote.ashx?";
			bool isFirst=true;
			if(key!="channelid"&&QueryStringchannelid!=null)
			{
				isFirst=false;
				url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
			}
			if(key!="siteid"&&QueryStringsiteid!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="siteid="+QueryStringsiteid;
				}
				else
				{
					url+="&siteid="+QueryStringsiteid;
				}
			}
			if(key!="id"&&QueryStringid!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="id="+HttpUtility.UrlEncode(QueryStringid);
				}
				else
				{
					url+="&id="+HttpUtility.UrlEncode(QueryStringid);
				}
			}
			if(key!="promptdata"&&QueryStringpromptdata!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="promptdata="+HttpUtility.UrlEncode(QueryStringpromptdata);
				}
				else
				{
					url+="&promptdata="+HttpUtility.UrlEncode(QueryStringpromptdata);
				}
			}
			if(key!="type"&&QueryStringtype!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="type="+HttpUtility.UrlEncode(QueryStringtype);
				}
				else
				{
					url+="&type="+HttpUtility.UrlEncode(QueryStringtype);
				}
			}
			if(key!="order"&&QueryStringorder!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="order="+HttpUtility.UrlEncode(QueryStringorder);
				}
				else
				{
					url+="&order="+HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			if(key!="pageno"&&_requestpageno!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="pageno="+_requestpageno;
				}
				else
				{
					url+="&pageno="+_requestpageno;
				}
			}
			// isFirst stays true only when nothing was appended; then the URL already ends in "?"
			// and needs no separator.
			if(!isFirst)
				url+="&";
			return url;
		}
		/// <summary>
		/// Returns a link in which key takes value, or is dropped when value is null, while the
		/// other current parameters keep their values. Static mode builds file names; otherwise the
		/// result is a relative query string.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			if(_isStaticMode)
			{
				url=_generateBaseFileName;
				// With a named base, pageno is the only parameter encoded into the name, and page
				// 1 gets no suffix. With base "list" and extension ".html", page 3 gives
				// "listpageno3.html" and page 1 gives "list.html". A base of "news/" on page 1
				// gives "news/", a directory link.
				if(_hasBaseFileName)
				{
					if(key=="pageno")
					{
						if(value!=null&&value!="1")
						{
							// A base that is empty or ends in '/' names a directory, so "index" is
							// inserted before the page suffix to form a file name.
							if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/')
								url+="index";
							url+="pageno"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringpageno)&&QueryStringpageno!="1")
					{
						if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/')
							url+="index";
						url+="pageno"+QueryStringpageno;
					}
					// A null key asks for the complete file name, with the extension. A key with a
					// null value yields a stem without the extension, and an empty name with a
					// value becomes "." so the link points at the current directory.
					if(key==null)
					{
						if(url==""||url[url.Length-1]=='/')
							url+="index";
						url+=_generateFileExtension;
					}
					else if(value==null)
					{
						if(url==""||url[url.Length-1]=='/')
							url+="index";
					}
					else if(url=="")
					{
						url=".";
					}
					else if(url[url.Length-1]!='/')
					{
						url+=_generateFileExtension;
					}
				}
				else
				{
					// Without a base name, the parameters are concatenated as name+value with no
					// separators. With siteid 5 and type 1, GetUrl("pageno","2") gives
					// "checkquotesiteid5type1pageno2" plus the extension.
					if(key=="channelid")
					{
						if(value!=null)
							url+="channelid"+HttpUtility.UrlEncode(value);
					}
					else if(!string.IsNullOrEmpty(QueryStringchannelid))
					{
						url+="channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
					}
					if(key=="siteid")
					{
						if(value!=null)
							url+="siteid"+value;
					}
					else if(!string.IsNullOrEmpty(QueryStringsiteid))
					{
						url+="siteid"+QueryStringsiteid;
					}
					if(key=="id")
					{
						if(value!=null)
							url+="id"+value;
					}
					else if(!string.IsNullOrEmpty(QueryStringid))
					{
						url+="id"+QueryStringid;
					}
					if(key=="promptdata")
					{
						if(value!=null)
							url+="promptdata"+HttpUtility.UrlEncode(value);
					}
					else if(!string.IsNullOrEmpty(QueryStringpromptdata))
					{
						url+="promptdata"+HttpUtility.UrlEncode(QueryStringpromptdata);
					}
					if(key=="type")
					{
						if(value!=null)
							url+="type"+HttpUtility.UrlEncode(value);
					}
					else if(!string.IsNullOrEmpty(QueryStringtype))
					{
						url+="type"+HttpUtility.UrlEncode(QueryStringtype);
					}
					if(key=="order")
					{
						if(value!=null)
							url+="order"+HttpUtility.UrlEncode(value);
					}
					else if(!string.IsNullOrEmpty(QueryStringorder))
					{
						url+="order"+HttpUtility.UrlEncode(QueryStringorder);
					}
					if(key=="pageno")
					{
						if(value!=null&&value!="1")
							url+="pageno"+value;
					}
					else if(!string.IsNullOrEmpty(_requestpageno)&&_requestpageno!="1")
					{
						url+="pageno"+_requestpageno;
					}
					// The extension is added for the full name or for a replacement value; a key
					// with a null value leaves just the stem.
					if(key==null||value!=null)
						url+=_generateFileExtension;
				}
				return url;
			}
			// Unlike GetBaseUrl, there is no trailing "&" here. With siteid 5,
			// GetUrl("pageno","3") gives "?siteid=5&pageno=3", and with no parameters at all the
			// result is "?".
			url="?";
			bool isFirst=true;
			if(key=="channelid")
			{
				if(value!=null)
				{
					isFirst=false;
					url+="channelid="+HttpUtility.UrlEncode(value);
				}
			}
			else if(QueryStringchannelid!=null)
			{
				isFirst=false;
				url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
			}
			if(key=="siteid")
			{
				if(value!=null)
				{
					if(isFirst)
					{
						isFirst=false;
						url+="siteid="+value;
					}
					else
					{
						url+="&siteid="+value;
					}
				}
			}
			else if(QueryStringsiteid!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="siteid="+QueryStringsiteid;
				}
				else
				{
					url+="&siteid="+QueryStringsiteid;
				}
			}
			if(key=="id")
			{
				if(value!=null)
				{
					if(isFirst)
					{
						isFirst=false;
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
				if(isFirst)
				{
					isFirst=false;
					url+="id="+QueryStringid;
				}
				else
				{
					url+="&id="+QueryStringid;
				}
			}
			if(key=="promptdata")
			{
				if(value!=null)
				{
					if(isFirst)
					{
						isFirst=false;
						url+="promptdata="+HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&promptdata="+HttpUtility.UrlEncode(value);
					}
				}
			}
			else if(QueryStringpromptdata!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="promptdata="+HttpUtility.UrlEncode(QueryStringpromptdata);
				}
				else
				{
					url+="&promptdata="+HttpUtility.UrlEncode(QueryStringpromptdata);
				}
			}
			if(key=="type")
			{
				if(value!=null)
				{
					if(isFirst)
					{
						isFirst=false;
						url+="type="+HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&type="+HttpUtility.UrlEncode(value);
					}
				}
			}
			else if(QueryStringtype!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="type="+HttpUtility.UrlEncode(QueryStringtype);
				}
				else
				{
					url+="&type="+HttpUtility.UrlEncode(QueryStringtype);
				}
			}
			if(key=="order")
			{
				if(value!=null)
				{
					if(isFirst)
					{
						isFirst=false;
						url+="order="+HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&order="+HttpUtility.UrlEncode(value);
					}
				}
			}
			else if(QueryStringorder!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="order="+HttpUtility.UrlEncode(QueryStringorder);
				}
				else
				{
					url+="&order="+HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			if(key=="pageno")
			{
				if(value!=null)
				{
					if(isFirst)
					{
						isFirst=false;
						url+="pageno="+value;
					}
					else
					{
						url+="&pageno="+value;
					}
				}
			}
			else if(_requestpageno!=null)
			{
				if(isFirst)
				{
					isFirst=false;
					url+="pageno="+_requestpageno;
				}
				else
				{
					url+="&pageno="+_requestpageno;
				}
			}
			return url;
		}
		private void Control1(StringBuilder result)
		{
			// Runs once per application. cmsadminurl is written last, so if anything above it
			// throws, the next request tries again.
			if(CurrentContext.GetApplication("cmsadminurl")==null)
			{
				string currentUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(currentUrl.IndexOf('?')>-1)
					currentUrl=currentUrl.Substring(0,currentUrl.IndexOf('?'));
				currentUrl=currentUrl.Substring(0,currentUrl.LastIndexOf('/')+1);
				// Read only when the cache is empty, and only the adminserver and userserver
				// elements are used. A missing element or attribute throws here.
				XmlDocument xd=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("adminserverurl")==null)
					{
						string serverUrl=xd.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl=="")
						{
							serverUrl=currentUrl+_applicationPath;
						}
						else if(serverUrl[0]=='/')
						{
							string host=currentUrl.Substring(currentUrl.IndexOf("://")+3);
							serverUrl=currentUrl.Substring(0,currentUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf(":")<0)
						{
							serverUrl=currentUrl+_applicationPath+serverUrl;
						}
						HttpContext.Current.Application["adminserverurl"]=serverUrl;
						// Control2 uses this key and vector pair to decrypt the account cookie and
						// to encrypt the relogin data.
						HttpContext.Current.Application["adminserverkey"]=xd.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=xd.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// Refreshed whenever nextclienturl is missing, even when the server URL is
					// already cached.
					HttpContext.Current.Application["adminservernextclienturl"]=xd.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("userserverurl")==null)
					{
						// The same resolution as for the admin server, applied to the userserver
						// element.
						string serverUrl=xd.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl=="")
						{
							serverUrl=currentUrl+_applicationPath;
						}
						else if(serverUrl[0]=='/')
						{
							string host=currentUrl.Substring(currentUrl.IndexOf("://")+3);
							serverUrl=currentUrl.Substring(0,currentUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf(":")<0)
						{
							serverUrl=currentUrl+_applicationPath+serverUrl;
						}
						HttpContext.Current.Application["userserverurl"]=serverUrl;
						HttpContext.Current.Application["userserverkey"]=xd.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=xd.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=xd.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("cmsurl")==null)
				{
					HttpContext.Current.Application["cmsurl"]=currentUrl+_applicationPath;
				}
				HttpContext.Current.Application["cmsadminurl"]=currentUrl;
			}
			result.Append("\r\n");
			// The "site" cookie keeps the current site under "id", plus one sub-key per site id
			// that holds the last channel. It is rewritten only when the request differs from the
			// stored values.
			if(QueryStringsiteid!=null)
			{
				if(QueryStringsiteid!=CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=CurrentContext.GetCookie("site",QueryStringsiteid)))
				{
					HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
					if(cookie==null)
						cookie=new HttpCookie("site");
					cookie.Path=HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=System.DateTime.Now.AddDays(100);
					if(CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
						cookie["id"]=QueryStringsiteid;
					if(QueryStringchannelid!=null)
						cookie[QueryStringsiteid]=QueryStringchannelid;
					// Written after channelid, so _channelid wins when both are present.
					if(QueryString_channelid!=null)
						cookie[QueryStringsiteid]=QueryString_channelid;
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
		/// <summary>
		/// Fills the session account id and full name on the first request of a session. Any path
		/// that cannot do this writes a script that sends the top window to the admin server's
		/// login page, then ends the response.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						// The cookie data is decrypted, a comma and the current time are appended,
						// and the result is re-encrypted for the admin server's relogin call. A
						// decryption failure lands in the catch block below.
						string data=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						string relogindata=LordaTor.Security.AESEncrypt(data+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						string reloginResult=null;
						// The reply is expected to be "id,fullname". An empty reply means relogin
						// was refused.
						reloginResult=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+relogindata,10000,Encoding.UTF8);
						if(reloginResult!="")
						{
							// int.Parse on the first field and indexing the second throw on a
							// malformed reply; the catch block then handles it like a refusal.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							// Sets the cookie on the parent domain so it replaces the shared login
							// cookie. For host "a.b.example.com" the domain is ".example.com"; an
							// IP address or a single-label host gets an empty domain.
							cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1)?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
							cookie.Path="/";
							cookie.Expires=System.DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
							// Response.End stops the request here, so DataRow1 never renders for a
							// logged-out user.
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie=new HttpCookie("adminserveraccount");
						cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1)?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
						cookie.Path="/";
						cookie.Expires=System.DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// With no session and no account cookie, the user goes straight to login.
					HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}
		private void DataRow1(StringBuilder result)
		{
			// Nothing beyond blank lines is written when the site lookup returns null.
			_dataRow1=Utility.GetSite(int.Parse(QueryStringsiteid));
			if(_dataRow1!=null)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				_siteMode=System.Convert.ToInt32(_dataRow1["Mode"]);
				result.Append("\r\n");
				// The action runs before the list is fetched, so the rows shown already reflect a
				// pass or unpass made in this request.
				Control3(result);
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>");
				result.Append(HtmlEncode1());
				result.Append("</h2></td>\r\n<td align=\"right\">\r\n<label>显示:</label><a href=\"checkarticle.ashx?_tab=1&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">文章</a>/<b>引用</b><!--/<a href=\"checkarticlecomment.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">评论</a>/<a href=\"checkboard.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">贴吧</a>/<a href=\"checktopic.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">主题</a>/<a href=\"checkreply.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">贴子</a>-->&nbsp;\r\n<label>类型:</label>");
				// The current type is shown in bold and the others as links built on _typeUrl. A
				// bare _typeUrl link clears the type filter. A type value other than empty, "1",
				// "2" or "3" renders none of these switches.
				if(QueryStringtype==null||QueryStringtype=="")
				{
					result.Append("<b>不限</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if(QueryStringtype=="1")
				{
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<b>图片</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if(QueryStringtype=="2")
				{
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<b>音视频</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if(QueryStringtype=="3")
				{
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<b>附件</b>");
				}
				result.Append("&nbsp;\r\n</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<div class=\"datagrid\">\r\n");
				DataPaging(result);
				result.Append("\r\n</div>\r\n\r\n<div id=\"message\">\r\n");
				// A successful action's message is shown inline, with line breaks turned into
				// <br/>.
				if(_actionResult&&!string.IsNullOrEmpty(_message))
				{
					result.Append("\r\n提示:");
					result.Append(_message.Replace("\r\n","<br/>"));
					result.Append("\r\n");
				}
				result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
				if(!_actionResult&&!string.IsNullOrEmpty(_message))
				{
					result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
					// Escapes the message for a JavaScript string literal. Backslashes are doubled
					// first so the escapes added after them are not doubled again, and "</"
					// becomes "<\/" so the text cannot close the script element.
					result.Append(_message.Replace("\\","\\\\").Replace("\"","\\\"").Replace("\r\n","<br/>").Replace("\r","\\r").Replace("\n","\\n").Replace("</","<\\/"));
					result.Append("\");</script>\r\n");
				}
				result.Append("\r\n");
				// Releases the site table as soon as the page is written; Dispose finds it null.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			// Only "passquote" and "unpassquote" do anything. With QueryStringid set, a single
			// quote is acted on; otherwise the posted Formid values are used.
			if(QueryString_action!=null)
			{
				switch(QueryString_action)
				{
					case "passquote":
						if(QueryStringid!=null)
						{
							// Account 10001 and site managers act on any quote. Other accounts
							// need the quote to pass Exists against their channels with permission
							// code 3; if it fails, no action runs and _actionResult stays false.
							if((int)CurrentContext.GetSession("adminserveraccountid")==10001||Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
								_actionResult=LordaTor.CMSQuote.BLL.Action.PassQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
							else if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),3),int.Parse(QueryStringid),false,false,false))
								_actionResult=LordaTor.CMSQuote.BLL.Action.PassQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
						}
						else
						{
							if((int)CurrentContext.GetSession("adminserveraccountid")==10001||Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
								_actionResult=LordaTor.CMSQuote.BLL.Action.PassQuote(ref _message,int.Parse(QueryStringsiteid),Convert.ToInt(Formid));
							else
							{
								// Non-managers have the posted ids filtered down to those in their
								// permitted channels before the batch pass.
								int[] IDs=LordaTor.CMSQuote.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),3),Convert.ToInt(Formid),false,false,false);
								_actionResult=LordaTor.CMSQuote.BLL.Action.PassQuote(ref _message,int.Parse(QueryStringsiteid),IDs);
							}
						}
						break;
					case "unpassquote":
						if(QueryStringid!=null)
						{
							// The same permission rules as passquote apply, and
							// QueryStringpromptdata travels along as the rejection reason.
							if((int)CurrentContext.GetSession("adminserveraccountid")==10001||Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
								_actionResult=LordaTor.CMSQuote.BLL.Action.UnPassQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid),QueryStringpromptdata);
							else if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),3),int.Parse(QueryStringid),false,false,false))
								_actionResult=LordaTor.CMSQuote.BLL.Action.UnPassQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid),QueryStringpromptdata);
						}
						else
						{
							if((int)CurrentContext.GetSession("adminserveraccountid")==10001||Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
								_actionResult=LordaTor.CMSQuote.BLL.Action.UnPassQuote(ref _message,int.Parse(QueryStringsiteid),Convert.ToInt(Formid),QueryStringpromptdata);
							else
							{
								int[] IDs=LordaTor.CMSQuote.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),3),Convert.ToInt(Formid),false,false,false);
								_actionResult=LordaTor.CMSQuote.BLL.Action.UnPassQuote(ref _message,int.Parse(QueryStringsiteid),IDs,QueryStringpromptdata);
							}
						}
						break;
				}
			}
		}
		/// <summary>
		/// The site's FullName, HTML-encoded for the page heading.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Fetches one page of up to 10 quotes. If there are rows, it writes the table, the total
		/// count, the pager and the batch toolbar; otherwise it writes the empty-list notice.
		/// </summary>
		private void DataPaging(StringBuilder result)
		{
			_dataPaging=GetData();
			_dataPagingOrder="";
			if(_dataPaging!=null&&_dataPaging.RowsCount>0)
			{
				result.Append("\r\n<form name=\"list\" method=\"post\" action=\"");
				result.Append(__actionUrl);
				result.Append("=deletetopic\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"20\"><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/></th>\r\n<th><a>标题</a></th>\r\n<th width=\"60\">创建时间</th>\r\n<th width=\"60\">发稿人</th>\r\n<th width=\"100\">所属频道</th>\r\n<th width=\"26\">状态</th>\r\n<th width=\"26\">通过</th>\r\n<th width=\"26\">退稿</th>\r\n");
				// The header adds a visit column for modes 1, 2 and 3, matching the cells the row
				// renderers write.
				if(_siteMode==1)
				{
					result.Append("\r\n<th width=\"45\">访问</th>\r\n");
				}
				result.Append("\r\n");
				if(_siteMode==2||_siteMode==3)
				{
					result.Append("\r\n<th width=\"26\">访问</th>\r\n");
				}
				result.Append("\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				_dataPagingRows1RowIndex=0;
				// Rows are written in pairs, plain then striped, with the index advanced after
				// each. For 3 rows this gives Row1(0), Row2(1), Row1(2); the inner check prevents
				// reading past the last row.
				while(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex)
				{
					result.Append("\r\n");
					DataPagingRows1Row1(result);
					_dataPagingRows1RowIndex++;
					result.Append("\r\n");
					if(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex)
					{
						DataPagingRows1Row2(result);
						_dataPagingRows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n<div class=\"footer\">\r\n\r\n共有<span class=\"red\">");
				// RowsCount is the total across all pages, not the count on this page.
				result.Append(_dataPaging.RowsCount.ToString());
				result.Append("</span>篇引用\r\n");
				DataPagingPagingNo1(result);
				// Each button points the form action at the chosen action before calling the
				// page's script helpers to confirm or to ask for a reason.
				result.Append("\r\n\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=passquote';FormActionConfirm('通过');\">通过</button><button type=\"button\" onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=unpassquote';FormActionPrompt('请填写退稿原因','');\">退稿</button>\r\n</div>\r\n\r\n</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				result.Append("\r\n<p class=\"tip\">\r\n没有待审核的引用\r\n</p>\r\n");
			}
			if(_dataPaging!=null)
				_dataPaging.Dispose();
		}
		/// <summary>
		/// Renders one plain row. A row whose ID equals QueryStringid is marked selected, and
		/// int.Parse of that id throws if it is not numeric.
		/// </summary>
		private void DataPagingRows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			_choose1IsBreak=false;
			result.Append("\r\n");
			if(!_choose1IsBreak&&QueryStringid!=null&&int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
			{
				_choose1IsBreak=true;
				result.Append("<tr class=\"selected\">");
			}
			result.Append("\r\n");
			if(!_choose1IsBreak)
			{
				result.Append("<tr>");
			}
			result.Append("\r\n");
			result.Append("\r\n<td><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("\"/></td>\r\n<td class=\"title\"><a href=\"updatequote.ashx?siteid=");
			result.Append(QueryStringsiteid);
			result.Append("&id=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(UrlEncode1());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode2());
			result.Append("</a></td>\r\n<td>\r\n");
			_choose2IsBreak=false;
			result.Append("\r\n");
			// CreateDate is shown as hour:minute if it falls on today, as month-day if it falls in
			// the current year (month 3, day 2 gives "3-2"), and as year-month-day otherwise. The
			// break flag stops the later branches once one has fired.
			if(!_choose2IsBreak&&Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday())
			{
				_choose2IsBreak=true;
				_dateFormat1=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat1!=null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak&&Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate())
			{
				_choose2IsBreak=true;
				_dateFormat2=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat2!=null)
				{
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak)
			{
				_dateFormat3=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat3!=null)
				{
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
			result.Append("</td>\r\n<td>");
			result.Append(HtmlEncode3());
			result.Append("</td>\r\n");
			// An empty NoPassedReason gives the yes-styled status cell; a non-empty one, which
			// marks a quote rejected earlier, gives the no-styled cell.
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString()=="")
			{
				result.Append("<td class=\"yes\">初审</td>");
			}
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString()!="")
			{
				result.Append("<td class=\"no\">复审</td>");
			}
			result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('通过','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			// The unpass prompt is prefilled with the quote's earlier rejection reason,
			// HTML-encoded.
			result.Append("&_action=passquote')\">通过</a></td>\r\n<td><a href=\"#\" onclick=\"UrlActionPrompt('请填写退稿原因','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=unpassquote','");
			result.Append(HtmlEncode4());
			result.Append("')\">退稿</a></td>\r\n");
			// The visit cells follow _siteMode, the same as the header columns.
			if(_siteMode==1)
			{
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a>/<a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==2)
			{
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==3)
			{
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n</tr>\r\n");
		}
		/// <summary>
		/// The backurl is this list with the row's id selected, URL-encoded so it travels as a
		/// single parameter of the edit link.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			return HttpUtility.UrlEncode(result.ToString());
		}
		private string HtmlEncode2()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Looks up the channel's full name once per row and HTML-encodes it.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder result=new StringBuilder();
			result.Append(Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
			return HttpUtility.HtmlEncode(result.ToString());
		}
		private string HtmlEncode4()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Mirrors DataPagingRows1Row1 with the "stripe" class and its own flags and date fields,
		/// so any change to one row layout has to be made in both.
		/// </summary>
		private void DataPagingRows1Row2(StringBuilder result)
		{
			result.Append("\r\n");
			_choose3IsBreak=false;
			result.Append("\r\n");
			if(!_choose3IsBreak&&QueryStringid!=null&&int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
			{
				_choose3IsBreak=true;
				result.Append("<tr class=\"stripe selected\">");
			}
			result.Append("\r\n");
			if(!_choose3IsBreak)
			{
				result.Append("<tr class=\"stripe\">");
			}
			result.Append("\r\n");
			result.Append("\r\n<td><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("\"/></td>\r\n<td class=\"title\"><a href=\"updatequote.ashx?siteid=");
			result.Append(QueryStringsiteid);
			result.Append("&id=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode5());
			result.Append("</a></td>\r\n<td>\r\n");
			_choose4IsBreak=false;
			result.Append("\r\n");
			if(!_choose4IsBreak&&Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday())
			{
				_choose4IsBreak=true;
				_dateFormat4=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat4!=null)
				{
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak&&Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate())
			{
				_choose4IsBreak=true;
				_dateFormat5=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat5!=null)
				{
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak)
			{
				_dateFormat6=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat6!=null)
				{
					result.Append(_dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
			result.Append("</td>\r\n<td>");
			result.Append(HtmlEncode6());
			result.Append("</td>\r\n");
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString()=="")
			{
				result.Append("<td class=\"yes\">初审</td>");
			}
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString()!="")
			{
				result.Append("<td class=\"no\">复审</td>");
			}
			result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('通过','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=passquote')\">通过</a></td>\r\n<td><a href=\"#\" onclick=\"UrlActionPrompt('请填写退稿原因','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=unpassquote','");
			result.Append(HtmlEncode7());
			result.Append("')\">退稿</a></td>\r\n");
			if(_siteMode==1)
			{
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a>/<a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==2)
			{
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==3)
			{
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n</tr>\r\n");
		}
		private string UrlEncode2()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			return HttpUtility.UrlEncode(result.ToString());
		}
		private string HtmlEncode5()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		private string HtmlEncode6()
		{
			StringBuilder result=new StringBuilder();
			result.Append(Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
			return HttpUtility.HtmlEncode(result.ToString());
		}
		private string HtmlEncode7()
		{
			StringBuilder result=new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Shows a window of up to 10 page numbers. With 20 pages: page 8 shows 4–13, page 17 shows
		/// 11–20 (the window is pinned to the end), and page 3 shows 1–10. With 10 pages or fewer,
		/// every page is shown.
		/// </summary>
		private void DataPagingPagingNo1(StringBuilder result)
		{
			if(_dataPaging.PageCount>10)
			{
				if(_dataPaging.PageNo>5)
				{
					if(_dataPaging.PageNo+5<_dataPaging.PageCount)
					{
						_dataPagingPagingNo1BeginNo=_dataPaging.PageNo-4;
						_dataPagingPagingNo1EndNo=_dataPagingPagingNo1BeginNo+9;
					}
					else
					{
						_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
						_dataPagingPagingNo1BeginNo=_dataPagingPagingNo1EndNo-9;
					}
				}
				else
				{
					_dataPagingPagingNo1BeginNo=1;
					_dataPagingPagingNo1EndNo=10;
				}
			}
			else
			{
				_dataPagingPagingNo1BeginNo=1;
				_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
			}
			// A single page gets no pager. First and previous links appear only with more than 10
			// pages and when not already on page 1; next and last links only with more than 10
			// pages and when not on the last page.
			if(_dataPaging.PageCount>1)
			{
				result.Append("\r\n<span class=\"pager\">\r\n");
				if(_dataPaging.PageNo!=1&&_dataPaging.PageCount>10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno","1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("pageno",_dataPaging.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				_dataPagingPagingNo1PL1No=_dataPagingPagingNo1BeginNo;
				// Numbers before the current page are links, the current page is a plain span, and
				// the numbers after it run up to the window's end.
				while(_dataPagingPagingNo1PL1No<_dataPaging.PageNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno",_dataPagingPagingNo1PL1No.ToString()));
					result.Append("\">");
					result.Append(_dataPagingPagingNo1PL1No.ToString());
					result.Append("</a>");
					_dataPagingPagingNo1PL1No++;
				}
				result.Append("<span class=\"current\">");
				result.Append(_dataPaging.PageNo.ToString());
				result.Append("</span>");
				_dataPagingPagingNo1PR1No=_dataPaging.PageNo+1;
				while(_dataPagingPagingNo1PR1No<=_dataPagingPagingNo1EndNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(_dataPagingPagingNo1PR1No.ToString());
					result.Append("</a>");
					_dataPagingPagingNo1PR1No++;
				}
				result.Append("\r\n");
				if(_dataPaging.PageCount!=_dataPaging.PageNo&&_dataPaging.PageCount>10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno",_dataPaging.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("pageno",_dataPaging.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n</span >\r\n");
			}
		}
		/// <summary>
		/// Account 10001 and site managers see quotes from every channel of the site. Other
		/// accounts are limited to channels where they hold permission code 3. The type value
		/// chooses the image, media or other query, and any other value chooses all quotes, 10 per
		/// page.
		/// </summary>
		private DataPaging GetData()
		{
			if((int)CurrentContext.GetSession("adminserveraccountid")==10001||Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid")))
			{
				if(QueryStringtype=="1")
					return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				else if(QueryStringtype=="2")
					return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				else if(QueryStringtype=="3")
					return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				else
					return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			else
			{
				// These are the channel ids this account may review on the site; they are passed
				// as the channel filter for every type.
				int[] xd=Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),3);
				if(QueryStringtype=="1")
					return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),xd,false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				else if(QueryStringtype=="2")
					return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),xd,false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				else if(QueryStringtype=="3")
					return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),xd,false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				else
					return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),xd,false,false,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
		}
	}
}
