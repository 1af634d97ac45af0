/*
 * Renders the HTML page a board manager uses to list, filter, page and moderate the topics of one
 * board. A caller sets the public query-string and form fields, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load, which resolves the keyword and type, builds the base and
 * action URLs and writes the whole page into Result. Before any markup, Control1 fills
 * application-wide server URLs, ensures the session holds an account and its manageable board IDs,
 * and checks the board and the user's manager record. Control4 then runs any requested action, so
 * the listing rendered afterwards already reflects it. The row and paging helpers read the shared
 * _dataPaging1 and _dataPaging1Rows1RowIndex fields that DataPaging1 sets before calling them.
 */
using System.Text;
using LordaTor.WebUtility;
namespace LordaTor.TieBa.Web.user
{
	public class listtopic : System.IDisposable
	{
		/// <summary>
		/// Raw query-string inputs that the caller assigns before generating a page; null means the
		/// parameter was absent, and Load, GetBaseUrl and GetUrl distinguish null from empty.
		/// </summary>
		public string QueryStringboardid;
		public string QueryString_action;
		public string QueryString_id;
		public string QueryStringtype;
		public string QueryStringpageno;
		public string QueryStringkeyword;
		/// <summary>
		/// Posted form values; keyword and type arrive as arrays and are joined with commas by Load
		/// only when the matching query-string value is null, while Formid carries the checked
		/// topic IDs for batch actions.
		/// </summary>
		public string[] Formid;
		public string[] Formkeyword;
		public string[] Formtype;
		/// <summary>
		/// Effective keyword and type: the query-string value when present, otherwise the
		/// comma-joined form values, otherwise null; GetData, GetBaseUrl, GetUrl and the
		/// empty-result message all read these rather than the raw inputs.
		/// </summary>
		private string _requestkeyword;
		private string _requesttype;
		/// <summary>
		/// Physical root used to locate application.config in Control2 and Control3.
		/// </summary>
		private string _physicalApplicationPath;
		/// <summary>
		/// Prefix placed before listtopic.ashx in URLs built by GetBaseUrl, but not in those built
		/// by GetUrl.
		/// </summary>
		private string _directoryPath;
		/// <summary>
		/// Chooses the URL format of GetUrl: true writes file-style names for static output, false
		/// writes listtopic.ashx query strings.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Base URL ending in "token=&lt;session token&gt;&amp;_action", so appending
		/// "=closetopic&amp;_id=7" yields a complete action link that Control4 will accept.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Current page URL with every known parameter and a trailing separator; Control3 trims it
		/// and uses it as the return address after login.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Board row and manager row loaded by DataRow1 and DataRow2; each is released as soon as
		/// its check has run.
		/// </summary>
		private System.Data.DataRow _dataRow1;
		private System.Data.DataRow _dataRow2;
		/// <summary>
		/// Paging result for the current request; set by DataPaging1, read by the row, encode and
		/// pager helpers, and disposed when the listing is written.
		/// </summary>
		private DataPaging _dataPaging1;
		private string _dataPaging1Order;
		/// <summary>
		/// Index of the row being rendered, shared by both row helpers and HtmlEncode2 to
		/// HtmlEncode5, which all read the row at this index.
		/// </summary>
		private int _dataPaging1Rows1RowIndex;
		/// <summary>
		/// Per-cell flag that is reset before each date cell and set by the first date branch that
		/// writes, so the later branches of that cell are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		private bool _choose3IsBreak;
		private DateTime _dateFormat7;
		private DateTime _dateFormat8;
		private DateTime _dateFormat9;
		private bool _choose4IsBreak;
		private DateTime _dateFormat10;
		private DateTime _dateFormat11;
		private DateTime _dateFormat12;
		private System.Data.DataRow _dataRow3;
		/// <summary>
		/// Bounds of the numbered page window, and the loop counters for links to the left and
		/// right of the current page.
		/// </summary>
		private int _dataPaging1PagingNo1BeginNo;
		private int _dataPaging1PagingNo1EndNo;
		private int _dataPaging1PagingNo1PL1No;
		private int _dataPaging1PagingNo1PR1No;
		/// <summary>
		/// Output buffer handed back to the caller; it is reused across calls and cleared at the
		/// start of each Load.
		/// </summary>
		public StringBuilder Result=new StringBuilder(19827);
		/// <summary>
		/// Outcome of the action run by Control4: with a message, success shows it inline in the
		/// message div and failure shows it in a script dialog.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// Stores the paths only; nothing is read or rendered until a Generate method runs.
		/// </summary>
		public listtopic(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		/// <summary>
		/// Finalizer path that releases any data still held if Dispose was never called.
		/// </summary>
		~listtopic()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the tables behind any rows and the paging object still held; the helpers
		/// normally release these themselves, so something remains only when rendering stopped
		/// partway. Both the finalizer and Dispose take the same path, since the flag is not
		/// consulted.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow1!=null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			if(_dataPaging1!=null)
			{
				_dataPaging1.Dispose();
				_dataPaging1=null;
			}
			if(_dataRow3!=null)
			{
				_dataRow3.Table.Dispose();
				_dataRow3=null;
			}
		}
		/// <summary>
		/// Releases held data and suppresses the finalizer, because nothing is left for it to do.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Renders the page for a live request; in this mode GetUrl builds listtopic.ashx links for
		/// the pager.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// Renders the page and returns a file name for saving it. The name must be computed after
		/// Load, because GetUrl reads the keyword and type that Load resolves. With boardid 5,
		/// pageno 2 and extension ".html", the name is "listtopicboardid5pageno2.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode=true;
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		/// <summary>
		/// Builds the whole page in a fixed order: inputs are resolved, then URLs are built, then
		/// access checks run, then any action runs, then the markup and listing are written.
		/// </summary>
		private void Load()
		{
			// The query string wins over posted form values, so a keyword carried in a pager link
			// overrides nothing the form posted on the same request.
			if(QueryStringkeyword!=null)
			{
				_requestkeyword=QueryStringkeyword;
			}
			else if(Formkeyword!=null)
			{
				// Multiple posted values are joined, e.g. {"a","b"} becomes "a,b".
				_requestkeyword=string.Join(",",(string[])Formkeyword);
			}
			if(QueryStringtype!=null)
			{
				_requesttype=QueryStringtype;
			}
			else if(Formtype!=null)
			{
				_requesttype=string.Join(",",(string[])Formtype);
			}
			// With boardid 5 and keyword "x" this gives directory +
			// "listtopic.ashx?boardid=5&keyword=x&"; Control3 needs it, so it must be set before
			// Control1 runs.
			_Url=GetBaseUrl(null);
			// No parameter is named "_action", so every current parameter is kept, e.g.
			// "...listtopic.ashx?boardid=5&token=T&_action". The session token is embedded here
			// and checked again by Control4.
			__actionUrl=GetBaseUrl("_action")+"token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("userlisttopicactiontoken")+"&_action";
			StringBuilder result=Result;
			// Clearing keeps a second Generate call from appending to the previous page.
			if(result.Length>0)result.Remove(0,result.Length);
            // Access checks run first so that a redirect happens before any markup is produced.
            Control1(result);result.Append("\r\n");
            // Control4 runs before the listing so that toggled flags appear in the rows rendered
            // below. The type list marks the option that matches QueryStringtype, the keyword box
            // is HTML-encoded, and a link back to the unfiltered list appears only while a keyword
            // is active.
            Control4(result);result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n<style>\r\nbody{padding-left:0px;padding-right:0px;}\r\n</style>\r\n</head>\r\n<body>\r\n<table id=\"header\">\r\n<tr>\r\n<td>\r\n<form name=\"searchtopic\" method=\"post\" action=\"?boardid=");result.Append(QueryStringboardid);result.Append("\">\r\n<select name=\"type\" onchange=\"Go('?boardid=");result.Append(QueryStringboardid);result.Append("&type='+this.value)\">\r\n<option value=\"\">全部主题</option>\r\n");if(QueryStringtype=="1"){result.Append("<option value=\"1\" selected>精品主题</option>");}result.Append("\r\n");if(QueryStringtype!="1"){result.Append("<option value=\"1\">精品主题</option>");}result.Append("\r\n");if(QueryStringtype=="2"){result.Append("<option value=\"2\" selected>链接主题</option>");}result.Append("\r\n");if(QueryStringtype!="2"){result.Append("<option value=\"2\">链接主题</option>");}result.Append("\r\n");if(QueryStringtype=="3"){result.Append("<option value=\"3\" selected>图片主题</option>");}result.Append("\r\n");if(QueryStringtype!="3"){result.Append("<option value=\"3\">图片主题</option>");}result.Append("\r\n");if(QueryStringtype=="4"){result.Append("<option value=\"4\" selected>音频视频主题</option>");}result.Append("\r\n");if(QueryStringtype!="4"){result.Append("<option value=\"4\">音频视频主题</option>");}result.Append("\r\n</select>\r\n<input type=\"text\" name=\"keyword\" value=\"");result.Append(HtmlEncode1());result.Append("\" maxlength=\"40\"/><button type=\"submit\">搜索主题</button>\r\n</form>\r\n</td>\r\n</tr>\r\n");if(!string.IsNullOrEmpty(_requestkeyword)){result.Append("<tr><td><a href=\"?boardid=");result.Append(QueryStringboardid);result.Append("&type=");result.Append(System.Web.HttpUtility.UrlEncode(_requesttype));result.Append("\" target=\"_self\">主题列表</a>&gt;&gt;搜索结果</td></tr>");}result.Append("\r\n</table>\r\n\r\n");DataPaging1(result);result.Append("\r\n\r\n<div id=\"message\">\r\n");if(_actionResult&&!string.IsNullOrEmpty(_message)){result.Append("\r\n提示:");result.Append(_message);result.Append("\r\n");}result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");if(!_actionResult&&!string.IsNullOrEmpty(_message)){result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");result.Append(_message);result.Append("\");</script>\r\n");}result.Append("\r\n");
		}
		/// <summary>
		/// Builds directory + "listtopic.ashx?" followed by boardid, pageno, keyword and type in
		/// that fixed order, skipping empty values and the parameter named by key. Keyword and type
		/// are URL-encoded. A trailing "&amp;" is added when any parameter was written, so callers
		/// can append more. Example: boardid 5, keyword "a b", key "pageno" gives
		/// "...listtopic.ashx?boardid=5&amp;keyword=a+b&amp;". With no parameters, the result ends
		/// in "?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"listtopic.ashx?";
			// Tracks whether a parameter has been written yet, so later ones are prefixed with "&"
			// and the first one is not.
			bool noParameter=true;
			if(key!="boardid"&&!string.IsNullOrEmpty(QueryStringboardid))
			{
				noParameter=false;
				url+="boardid="+QueryStringboardid;
			}
			if(key!="pageno"&&!string.IsNullOrEmpty(QueryStringpageno))
			{
				if(noParameter)
				{
					noParameter=false;
					url+="pageno="+QueryStringpageno;
				}
				else
				{
					url+="&pageno="+QueryStringpageno;
				}
			}
			if(key!="keyword"&&!string.IsNullOrEmpty(_requestkeyword))
			{
				if(noParameter)
				{
					noParameter=false;
					url+="keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url+="&keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			if(key!="type"&&!string.IsNullOrEmpty(_requesttype))
			{
				if(noParameter)
				{
					noParameter=false;
					url+="type="+System.Web.HttpUtility.UrlEncode(_requesttype);
				}
				else
				{
					url+="&type="+System.Web.HttpUtility.UrlEncode(_requesttype);
				}
			}
			// Callers rely on this trailing separator to append their own parameter directly.
			if(!noParameter)url+="&";
			return url;
		}
		/// <summary>
		/// Rebuilds the current URL with the parameter named by key replaced by value, which is
		/// used as given even when null or empty. The other parameters come from the current
		/// request when they are non-empty, always in the order boardid, pageno, keyword, type.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			if(_isStaticMode)
			{
				// Static form concatenates names and values with no separators and adds the
				// extension, e.g. key "pageno", value "3", boardid 5 gives
				// "listtopicboardid5pageno3" + extension.
				string url="listtopic";
				if(key=="boardid")
				{
					url+="boardid"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringboardid))
				{
					url+="boardid"+QueryStringboardid;
				}
				if(key=="pageno")
				{
					url+="pageno"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringpageno))
				{
					url+="pageno"+QueryStringpageno;
				}
				if(key=="keyword")
				{
					url+="keyword"+System.Web.HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(_requestkeyword))
				{
					url+="keyword"+System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
				if(key=="type")
				{
					url+="type"+System.Web.HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(_requesttype))
				{
					url+="type"+System.Web.HttpUtility.UrlEncode(_requesttype);
				}
				url+=_generateFileExtension;
				return url;
			}
			else
			{
				// Dynamic form is relative and has no directory prefix or trailing "&", e.g.
				// "listtopic.ashx?boardid=5&pageno=3&type=1".
				string url="listtopic.ashx?";
				bool noParameter=true;
				if(key=="boardid")
				{
					noParameter=false;
					url+="boardid="+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringboardid))
				{
					noParameter=false;
					url+="boardid="+QueryStringboardid;
				}
				if(key=="pageno")
				{
					if(noParameter)
					{
						noParameter=false;
						url+="pageno="+value;
					}
					else
					{
						url+="&pageno="+value;
					}
				}
				else if(!string.IsNullOrEmpty(QueryStringpageno))
				{
					if(noParameter)
					{
						noParameter=false;
						url+="pageno="+QueryStringpageno;
					}
					else
					{
						url+="&pageno="+QueryStringpageno;
					}
				}
				if(key=="keyword")
				{
					if(noParameter)
					{
						noParameter=false;
						url+="keyword="+System.Web.HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&keyword="+System.Web.HttpUtility.UrlEncode(value);
					}
				}
				else if(!string.IsNullOrEmpty(_requestkeyword))
				{
					if(noParameter)
					{
						noParameter=false;
						url+="keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
					}
					else
					{
						url+="&keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
					}
				}
				if(key=="type")
				{
					if(noParameter)
					{
						noParameter=false;
						url+="type="+System.Web.HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&type="+System.Web.HttpUtility.UrlEncode(value);
					}
				}
				else if(!string.IsNullOrEmpty(_requesttype))
				{
					if(noParameter)
					{
						noParameter=false;
						url+="type="+System.Web.HttpUtility.UrlEncode(_requesttype);
					}
					else
					{
						url+="&type="+System.Web.HttpUtility.UrlEncode(_requesttype);
					}
				}
				return url;
			}
		}
		/// <summary>
		/// Order matters: Control2 supplies the server URLs that Control3 reads, and Control3
		/// stores the session account ID that DataRow2 reads.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			Control2(result);result.Append("\r\n");
			Control3(result);result.Append("\r\n");
			// Response.Redirect with a single argument ends the request, so the Trim on the next
			// line is never reached with a null boardid.
			if(QueryStringboardid==null){result.Append("\r\n");System.Web.HttpContext.Current.Response.Redirect("../closedialog.ashx");result.Append("\r\n");}result.Append("\r\n");
			if(QueryStringboardid.Trim()==""){result.Append("\r\n");System.Web.HttpContext.Current.Response.Redirect("../closedialog.ashx");result.Append("\r\n");}result.Append("\r\n\r\n");
			// A non-numeric boardid makes int.Parse inside DataRow1 throw.
			DataRow1(result);
		}
		/// <summary>
		/// Resolves server URLs from application.config once per application and caches them in
		/// application state. The "htiebaurl" entry is written last and acts as the done marker for
		/// the whole block.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl")==null)
			{
				string rootUrl=System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
				if(rootUrl.IndexOf('?')>-1)
				{
					rootUrl=rootUrl.Substring(0,rootUrl.IndexOf('?'));
				}
				rootUrl=rootUrl.Substring(0,rootUrl.LastIndexOf('/')+1);
				System.Xml.XmlDocument data=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
				// The next-client URL is the outer guard; the server URL, key and vector are read
				// only when the server URL is not cached yet.
				if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
					{
					// Resolution rules: an empty value means the parent of the root; a value
					// starting with "/" is host-relative; a value with no "://" is relative to the
					// parent; anything else is kept as an absolute URL.
					string url=data.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
					if(url=="")
					{
						url=rootUrl+"../";
					}
					else if(url[0]=='/')
					{
						string host=rootUrl.Substring(rootUrl.IndexOf("://")+3);
						url=rootUrl.Substring(0,rootUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+url;
					}
					else if(url.IndexOf("://")<0)
					{
						url=rootUrl+"../"+url;
					}
					System.Web.HttpContext.Current.Application["adminserverurl"]=url;
					System.Web.HttpContext.Current.Application["adminserverkey"]=data.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					System.Web.HttpContext.Current.Application["adminservervector"]=data.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["adminservernextclienturl"]=data.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null)
					{
					// Same resolution rules as the admin server, applied to the userserver
					// element; Control3 later reads the cached userserverurl.
					string url=data.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
					if(url=="")
					{
						url=rootUrl+"../";
					}
					else if(url[0]=='/')
					{
						string host=rootUrl.Substring(rootUrl.IndexOf("://")+3);
						url=rootUrl.Substring(0,rootUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+url;
					}
					else if(url.IndexOf("://")<0)
					{
						url=rootUrl+"../"+url;
					}
					System.Web.HttpContext.Current.Application["userserverurl"]=url;
					System.Web.HttpContext.Current.Application["userserverkey"]=data.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
					System.Web.HttpContext.Current.Application["userservervector"]=data.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["userservernextclienturl"]=data.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Only the URL is cached for the advertisement server; no key or vector is read.
				if(LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl")==null)
				{
					string url=data.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(url=="")
					{
						url=rootUrl+"../";
					}
					else if(url[0]=='/')
					{
						string host=rootUrl.Substring(rootUrl.IndexOf("://")+3);
						url=rootUrl.Substring(0,rootUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+url;
					}
					else if(url.IndexOf("://")<0)
					{
						url=rootUrl+"../"+url;
					}
					System.Web.HttpContext.Current.Application["advertisementserverurl"]=url;
				}
				System.Web.HttpContext.Current.Application["htiebaurl"]=rootUrl+"../";
			}
		}
		/// <summary>
		/// Ensures the session holds an account ID and then loads the boards that account may
		/// manage. Without a session ID, a stored account cookie is decrypted and replayed to the
		/// user server's relogin endpoint. A missing cookie, an empty reply or any failure sends
		/// the browser to the login page, with this page as the return address.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			if(LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid")==null)
			{
				if(LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount","data")!=null)
				{
					System.Xml.XmlDocument data=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
					string key=data.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
					string vector=data.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					try
					{
						// The cookie is decrypted with the userserver key and vector, and the
						// current time is appended before re-encrypting for the relogin request.
						string originalContent=Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount","data"),key,vector);
						string content=Security.AESEncrypt(originalContent+","+System.DateTime.Now.ToString(),key,vector,true);
						// The request uses a 10000 timeout and UTF-8; a non-empty reply is taken
						// as the numeric account ID.
						string responseText=LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")+"login.ashx?_action=relogin&data="+content,10000,System.Text.Encoding.UTF8);
						if(responseText!="")
						{
							System.Web.HttpContext.Current.Session["userserveraccountid"]=int.Parse(responseText);
							// The account name is the first comma-separated field of the decrypted
							// cookie, e.g. "alice,xyz" gives "alice".
							System.Web.HttpContext.Current.Session["userserveraccountname"]=originalContent.Split(",".ToCharArray(),System.StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// A new cookie with the same name and path is added to the response in
							// place of the one that failed.
							System.Web.HttpCookie cookie=new System.Web.HttpCookie("userserveraccount");
							cookie.Path=System.Web.HttpContext.Current.Request.ApplicationPath;
							cookie.Expires=System.DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
							// Trailing "?" and "&" are removed from _Url, e.g.
							// "...listtopic.ashx?boardid=5&" becomes
							// "...listtopic.ashx?boardid=5", before it is URL-encoded as backurl.
							string originalURL=_Url.TrimEnd("?".ToCharArray()).TrimEnd("&".ToCharArray());
							System.Web.HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl")+"user/"+originalURL));
						}
					}
					catch
					{
						System.Web.HttpCookie cookie=new System.Web.HttpCookie("userserveraccount");
						cookie.Path=System.Web.HttpContext.Current.Request.ApplicationPath;
						cookie.Expires=System.DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
						string originalURL=_Url.TrimEnd("?".ToCharArray()).TrimEnd("&".ToCharArray());
						System.Web.HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl")+"user/"+originalURL));
					}
				}
				else
				{
					string originalURL=_Url.TrimEnd("?".ToCharArray()).TrimEnd("&".ToCharArray());
                    System.Web.HttpContext.Current.Response.Redirect(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl")+"user/"+originalURL));
				}
			}result.Append("\r\n");
			// The unboxing cast requires the session ID to be set by this point. The board list is
			// stored for Control4, and a null list sends the user to the index page.
			int[] enableManageBoardIDs=LordaTor.TieBa.BLL.Utility.GetEnableManageBoardIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
			if(enableManageBoardIDs!=null)
			{
				System.Web.HttpContext.Current.Session["enablemanageboardids"]=enableManageBoardIDs;
			}
			else
			{
				System.Web.HttpContext.Current.Response.Redirect("../index.ashx");
			}
		}
		/// <summary>
		/// Loads the board named by the query string and sends the user to the close-dialog page if
		/// the board is missing, not passed or not opened. DataRow2 runs while _dataRow1 is still
		/// held, because it reads the board's ID from that row.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1=LordaTor.TieBa.BLL.Utility.GetBoard(int.Parse(QueryStringboardid));
			if(_dataRow1!=null)
			{result.Append("\r\n");result.Append("\r\n");
				if(!Convert.ToBool(_dataRow1["IsPassed"]) || !Convert.ToBool(_dataRow1["IsOpened"])){result.Append("\r\n");System.Web.HttpContext.Current.Response.Redirect("../closedialog.ashx");result.Append("\r\n");}result.Append("\r\n");
				DataRow2(result);result.Append("\r\n");
				// The board table is released once the checks are done; DataRow3 loads the board
				// again for the footer.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			else{result.Append("\r\n");System.Web.HttpContext.Current.Response.Redirect("../closedialog.ashx");result.Append("\r\n");}
		}
		/// <summary>
		/// The current account must have a manager record for this board, and that record must be
		/// passed; otherwise the user goes to the close-dialog page.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2=LordaTor.TieBa.BLL.Utility.GetBoardManager(System.Convert.ToInt32(_dataRow1["ID"]),(int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
			if(_dataRow2!=null)
			{result.Append("\r\n");result.Append("\r\n");
				if(!Convert.ToBool(_dataRow2["IsPassed"])){System.Web.HttpContext.Current.Response.Redirect("../closedialog.ashx");}result.Append("\r\n");
				_dataRow2=null;
			}
			else{result.Append("\r\n");System.Web.HttpContext.Current.Response.Redirect("../closedialog.ashx");result.Append("\r\n");}
		}
		/// <summary>
		/// Runs at most one moderation action, selected by _action, and only when the request's
		/// token matches the session token that __actionUrl embeds. The outcome goes into
		/// _actionResult and _message for Load to display.
		/// </summary>
		private void Control4(StringBuilder result)
		{result.Append("\r\n");
			if(QueryString_action!=null&&System.Web.HttpContext.Current.Request.QueryString["token"]==LordaTor.WebUtility.CurrentContext.GetSessionToken("userlisttopicactiontoken"))
			{
				switch(QueryString_action)
				{
					case "elitetopic":
					// Each single-topic action first checks that the topic belongs to one of the
					// session's manageable boards; if it does not, nothing runs and _actionResult
					// stays false. int.Parse throws if _id is absent or not numeric.
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.EliteTopic(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "cancelelitetopic":
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.CancelEliteTopic(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "settopicboardtopnumber":
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.SetTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "canceltopicboardtopnumber":
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.CancelTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "inctopicboardtopnumber":
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.IncTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "dectopicboardtopnumber":
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.DecTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "opentopic":
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.OpenTopic(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "closetopic":
					if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
					{
						_actionResult=LordaTor.TieBa.BLL.Action.CloseTopic(ref _message,int.Parse(QueryString_id));
					}
					break;
					case "passtopic":
					// Pass, unpass and delete also accept a batch: with no _id, the posted Formid
					// values are converted and filtered down to manageable topics before the
					// action runs.
					if(QueryString_id!=null)
					{
						if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
						{
							_actionResult=LordaTor.TieBa.BLL.Action.PassTopic(ref _message,int.Parse(QueryString_id));
						}
					}
					else
					{
                        _actionResult = LordaTor.TieBa.BLL.Action.PassTopic(ref _message, LordaTor.TieBa.BLL.Utility.GetEnableManageTopicIDs(Convert.ToInt(Formid), (int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")));
					}
					break;
					case "unpasstopic":
					if(QueryString_id!=null)
					{
						if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
						{
							_actionResult=LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message,int.Parse(QueryString_id));
						}
					}
					else
					{
                        _actionResult = LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message, LordaTor.TieBa.BLL.Utility.GetEnableManageTopicIDs(Convert.ToInt(Formid), (int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")));
					}
					break;
					case "deletetopic":
					if(QueryString_id!=null)
					{
						if(LordaTor.TieBa.BLL.Utility.ExistEnableManageTopicID(int.Parse(QueryString_id),(int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")))
						{
							_actionResult=LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message,int.Parse(QueryString_id));
						}
					}
					else
					{
                        // The list form posts its checked "id" boxes to the deletetopic action
                        // with no _id, so that form reaches this batch branch.
                        _actionResult = LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message, LordaTor.TieBa.BLL.Utility.GetEnableManageTopicIDs(Convert.ToInt(Formid), (int[])LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids")));
					}
					break;
				}
			}
		}
		/// <summary>
		/// Encodes the keyword for the search box's value attribute; a null keyword appends
		/// nothing, so the result is an empty string.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder __resultStringBuilder=new StringBuilder();
			__resultStringBuilder.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(__resultStringBuilder.ToString());
		}
		/// <summary>
		/// Writes the topic table for the current page, or a "nothing found" notice built from the
		/// keyword and type when there are no rows. The paging object is disposed at the end either
		/// way.
		/// </summary>
		private void DataPaging1(StringBuilder result)
		{
			_dataPaging1=GetData();
_dataPaging1Order="BoardOrderNumber asc,ID desc";
			if(_dataPaging1!=null && _dataPaging1.RowsCount>0)
			{
				result.Append("\r\n<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\" action=\"");result.Append(__actionUrl);result.Append("=deletetopic\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"40\">点击</th>\r\n<th width=\"40\">回复</th>\r\n<th><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/><a>主题</a></th>\r\n<th width=\"70\">作者</th>\r\n<th width=\"60\">发表时间</th>\r\n<th width=\"60\">最后回复</th>\r\n<th width=\"40\">开放</th>\r\n<th width=\"50\">本吧置顶</th>\r\n<th width=\"90\">调节置顶顺序</th>\r\n<th width=\"40\">精品</th>\r\n<th width=\"25\">删除</th>\r\n<th width=\"25\">访问</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				// Each pass renders up to two rows with alternating styles, advancing the shared
				// index itself. With 5 rows: 0 and 1 in the first pass, 2 and 3 in the second, and
				// 4 alone in the third, after which the loop ends.
				for(_dataPaging1Rows1RowIndex=0;_dataPaging1Rows1RowIndex<_dataPaging1.Value.Rows.Count;)
				{result.Append("\r\n");
					DataPaging1Rows1Row1(result);
					_dataPaging1Rows1RowIndex++;
					result.Append("\r\n");
					if(_dataPaging1.Value.Rows.Count>_dataPaging1Rows1RowIndex)
					{
						DataPaging1Rows1Row2(result);
						_dataPaging1Rows1RowIndex++;
					}
				result.Append("\r\n");}
				// The footer shows the total topic count, the board's reply count from DataRow3
				// and the pager. The button points the list form at the delete action and asks for
				// confirmation.
				result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n<div class=\"footer\">\r\n共有主题数<span class=\"red\">");result.Append(_dataPaging1.RowsCount.ToString());result.Append("</span>个,\r\n");DataRow3(result);result.Append("\r\n");DataPaging1PagingNo1(result);result.Append("\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");result.Append(__actionUrl);result.Append("=deletetopic';FormActionConfirm('删除');\">删除选中的主题</button>\r\n</div>\r\n</div>\r\n</div>\r\n");
result.Append("\r\n");
			}
			else
			{result.Append("\r\n<p class=\"tip\">\r\n");if(string.IsNullOrEmpty(_requestkeyword)){result.Append("本吧暂时还没有");}if(!string.IsNullOrEmpty(_requestkeyword)){result.Append("在本吧中,没有找到“");result.Append(HtmlEncode6());result.Append("”相关的");}if(QueryStringtype=="1"){result.Append("精品");}if(QueryStringtype=="2"){result.Append("链接");}if(QueryStringtype=="3"){result.Append("图片");}if(QueryStringtype=="4"){result.Append("音频视频");}result.Append("主题\r\n</p>\r\n");
			}
			// Releasing here means the object-level Dispose finds nothing left unless rendering
			// failed before this point.
			if(_dataPaging1!=null)
			{
				_dataPaging1.Dispose();
				_dataPaging1=null;
			}
		}
		/// <summary>
		/// Renders one topic row from the row at the shared index: counts, a checkbox and title,
		/// author, dates and the moderation links built from __actionUrl. An author with UserID 0
		/// is plain text, while a positive UserID becomes a profile link.
		/// </summary>
		private void DataPaging1Rows1Row1(StringBuilder result)
		{
			// The three date branches are tested in order, and the flag lets only the first match
			// write: a date from today shows hour and minute, a date from this year shows
			// month-day (e.g. 3-7), and an older date shows year-month-day.
			result.Append("\r\n<tr>\r\n<td>");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"].ToString());result.Append("</td>\r\n<td>");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());result.Append("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\"/><a href=\"#\" target=\"_self\" onclick=\"ListReply(");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append(",'");result.Append(HtmlEncode2());result.Append("');return false;\">");result.Append(HtmlEncode3());result.Append("</a></td>\r\n<td>\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])==0){result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));}result.Append("\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])>0){result.Append("<a href=\"../user.ashx?id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());result.Append("\" target=\"_blank\">");result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));result.Append("</a>");}result.Append("\r\n</td>\r\n<td>\r\n");_choose1IsBreak=false;result.Append("\r\n");if(!_choose1IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday()){_choose1IsBreak=true;
_dateFormat1=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
if(_dateFormat1!=null){
result.Append(_dateFormat1.GetHour(2));result.Append(":");result.Append(_dateFormat1.GetMinute(2));}}result.Append("\r\n");if(!_choose1IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()){_choose1IsBreak=true;
_dateFormat2=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
if(_dateFormat2!=null){
result.Append(_dateFormat2.Value.Month.ToString());result.Append("-");result.Append(_dateFormat2.Value.Day.ToString());}}result.Append("\r\n");if(!_choose1IsBreak){
_dateFormat3=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);if(_dateFormat3!=null){
// The last-reply cell uses the same three-way date rule with its own flag and fields.
result.Append(_dateFormat3.Value.Year.ToString());result.Append("-");result.Append(_dateFormat3.Value.Month.ToString());result.Append("-");result.Append(_dateFormat3.Value.Day.ToString());}}result.Append("\r\n");result.Append("\r\n</td>\r\n<td>\r\n");_choose2IsBreak=false;result.Append("\r\n");if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetToday()){_choose2IsBreak=true;
_dateFormat4=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
if(_dateFormat4!=null){
result.Append(_dateFormat4.GetHour(2));result.Append(":");result.Append(_dateFormat4.GetMinute(2));}}result.Append("\r\n");if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetYearStartDate()){_choose2IsBreak=true;
_dateFormat5=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
if(_dateFormat5!=null){
result.Append(_dateFormat5.Value.Month.ToString());result.Append("-");result.Append(_dateFormat5.Value.Day.ToString());}}result.Append("\r\n");if(!_choose2IsBreak){
_dateFormat6=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);if(_dateFormat6!=null){
// A top number of 2000000000 or less counts as pinned and shows its number with move-up and
// move-down links; int.MaxValue counts as unpinned and offers the pin link. Values in between
// write neither pair of cells.
result.Append(_dateFormat6.Value.Year.ToString());result.Append("-");result.Append(_dateFormat6.Value.Month.ToString());result.Append("-");result.Append(_dateFormat6.Value.Day.ToString());}}result.Append("\r\n");result.Append("\r\n</td>\r\n");if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"])){result.Append("<td class=\"yes\">√&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=closetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n");if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"])){result.Append("<td class=\"no\">×&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=opentopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])<=2000000000){result.Append("\r\n<td class=\"yes\">√&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=canceltopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>\r\n<td>");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"].ToString());result.Append("&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=dectopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">上移</a>/<a href=\"");result.Append(__actionUrl);result.Append("=inctopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">下移</a></td>\r\n");}result.Append("\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])==int.MaxValue){result.Append("\r\n<td class=\"no\">×&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=settopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>\r\n<td></td>\r\n");}result.Append("\r\n");if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"])){result.Append("<td class=\"yes\">√&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=cancelelitetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n");if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"])){result.Append("<td class=\"no\">×&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=elitetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");result.Append(__actionUrl);result.Append("=deletetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("')\">删除</a></td>\r\n<td><a href=\"../listreply.ashx?topicid=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\" target=\"_blank\">网站</a></td>\r\n</tr>\r\n");
		}
		/// <summary>
		/// The title is passed as a quoted script argument inside an onclick attribute. It is
		/// script-escaped first and then HTML-encoded, because the browser decodes the attribute
		/// before running the script. For example, O'Neil becomes O\'Neil and then O\&amp;#39;Neil.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder __resultStringBuilder=new StringBuilder();
            __resultStringBuilder.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(__resultStringBuilder.ToString()));
		}
		/// <summary>
		/// HTML-encodes the title for the visible link text.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder __resultStringBuilder=new StringBuilder();
            __resultStringBuilder.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(__resultStringBuilder.ToString());
		}
		/// <summary>
		/// Same layout and rules as DataPaging1Rows1Row1, but with the alternate row class and its
		/// own choice flags and date fields.
		/// </summary>
		private void DataPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n<tr class=\"thread_alt\">\r\n<td>");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"].ToString());result.Append("</td>\r\n<td>");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());result.Append("</td>\r\n<td class=\"title\"><input type=\"checkbox\" name=\"id\" value=\"");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\"/><a href=\"#\" target=\"_self\" onclick=\"ListReply(");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append(",'");result.Append(HtmlEncode4());result.Append("');return false;\">");result.Append(HtmlEncode5());result.Append("</a></td>\r\n<td>\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])==0){result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));}result.Append("\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])>0){result.Append("<a href=\"../user.ashx?id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());result.Append("\" target=\"_blank\">");result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));result.Append("</a>");}result.Append("\r\n</td>\r\n<td>\r\n");_choose3IsBreak=false;result.Append("\r\n");if(!_choose3IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday()){_choose3IsBreak=true;
_dateFormat7=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
if(_dateFormat7!=null){
result.Append(_dateFormat7.GetHour(2));result.Append(":");result.Append(_dateFormat7.GetMinute(2));}}result.Append("\r\n");if(!_choose3IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()){_choose3IsBreak=true;
_dateFormat8=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);
if(_dateFormat8!=null){
result.Append(_dateFormat8.Value.Month.ToString());result.Append("-");result.Append(_dateFormat8.Value.Day.ToString());}}result.Append("\r\n");if(!_choose3IsBreak){
_dateFormat9=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["CreateDate"]);if(_dateFormat9!=null){
result.Append(_dateFormat9.Value.Year.ToString());result.Append("-");result.Append(_dateFormat9.Value.Month.ToString());result.Append("-");result.Append(_dateFormat9.Value.Day.ToString());}}result.Append("\r\n");result.Append("\r\n</td>\r\n<td>\r\n");_choose4IsBreak=false;result.Append("\r\n");if(!_choose4IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetToday()){_choose4IsBreak=true;
_dateFormat10=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
if(_dateFormat10!=null){
result.Append(_dateFormat10.GetHour(2));result.Append(":");result.Append(_dateFormat10.GetMinute(2));}}result.Append("\r\n");if(!_choose4IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetYearStartDate()){_choose4IsBreak=true;
_dateFormat11=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
if(_dateFormat11!=null){
result.Append(_dateFormat11.Value.Month.ToString());result.Append("-");result.Append(_dateFormat11.Value.Day.ToString());}}result.Append("\r\n");if(!_choose4IsBreak){
_dateFormat12=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);if(_dateFormat12!=null){
result.Append(_dateFormat12.Value.Year.ToString());result.Append("-");result.Append(_dateFormat12.Value.Month.ToString());result.Append("-");result.Append(_dateFormat12.Value.Day.ToString());}}result.Append("\r\n");result.Append("\r\n</td>\r\n");if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"])){result.Append("<td class=\"yes\">√&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=closetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n");if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsOpened"])){result.Append("<td class=\"no\">×&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=opentopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])<=2000000000){result.Append("\r\n<td class=\"yes\">√&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=canceltopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>\r\n<td>");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"].ToString());result.Append("&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=dectopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">上移</a>/<a href=\"");result.Append(__actionUrl);result.Append("=inctopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">下移</a></td>\r\n");}result.Append("\r\n");if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardTopNumber"])==int.MaxValue){result.Append("\r\n<td class=\"no\">×&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=settopicboardtopnumber&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>\r\n<td></td>\r\n");}result.Append("\r\n");if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"])){result.Append("<td class=\"yes\">√&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=cancelelitetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n");if(!Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"])){result.Append("<td class=\"no\">×&nbsp;<a href=\"");result.Append(__actionUrl);result.Append("=elitetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\">修改</a></td>");}result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");result.Append(__actionUrl);result.Append("=deletetopic&_id=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("')\">删除</a></td>\r\n<td><a href=\"../listreply.ashx?topicid=");result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());result.Append("\" target=\"_blank\">网站</a></td>\r\n</tr>\r\n");
		}
		/// <summary>
		/// Same double encoding as HtmlEncode2, for the alternate row's onclick argument.
		/// </summary>
		private string HtmlEncode4()
		{
			StringBuilder __resultStringBuilder=new StringBuilder();
            __resultStringBuilder.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(__resultStringBuilder.ToString()));
		}
		/// <summary>
		/// Same as HtmlEncode3, for the alternate row's link text.
		/// </summary>
		private string HtmlEncode5()
		{
			StringBuilder __resultStringBuilder=new StringBuilder();
            __resultStringBuilder.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(__resultStringBuilder.ToString());
		}
		/// <summary>
		/// Reloads the board to print its reply count; if the board is missing, nothing is written.
		/// </summary>
		private void DataRow3(StringBuilder result)
		{
			_dataRow3=LordaTor.TieBa.BLL.Utility.GetBoard(int.Parse(QueryStringboardid));
			if(_dataRow3!=null)
			{
				result.Append("贴子数<span class=\"red\">");result.Append(_dataRow3["ReplyCount"].ToString());result.Append("</span>篇");
				_dataRow3.Table.Dispose();
				_dataRow3=null;
			}
		}
		/// <summary>
		/// Chooses a window of at most ten page numbers around the current page. With 30 pages:
		/// page 12 shows 8 to 17, page 27 shows 21 to 30 (since 27+5 is not below 30), and page 3
		/// shows 1 to 10. With 10 pages or fewer, all pages are shown.
		/// </summary>
		private void DataPaging1PagingNo1(StringBuilder result)
		{
			if(_dataPaging1.PageCount>10)
			{
				if(_dataPaging1.PageNo>5)
				{
					if(_dataPaging1.PageNo+5<_dataPaging1.PageCount)
					{
						_dataPaging1PagingNo1BeginNo=_dataPaging1.PageNo-4;
						_dataPaging1PagingNo1EndNo=_dataPaging1PagingNo1BeginNo+9;
					}
					else
					{
						_dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
						_dataPaging1PagingNo1BeginNo=_dataPaging1PagingNo1EndNo-9;
					}
				}
				else
				{
					_dataPaging1PagingNo1BeginNo=1;
					_dataPaging1PagingNo1EndNo=10;
				}
			}
			else
			{
				_dataPaging1PagingNo1BeginNo=1;
				_dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
			}
			// A single page gets no pager. First/previous and next/last links appear only when
			// there are more than ten pages and the current page is not at that end.
			if(_dataPaging1.PageCount>1)
			{
				result.Append("\r\n<div class=\"pager\">\r\n");if(_dataPaging1.PageNo!=1 && _dataPaging1.PageCount>10){result.Append("<a href=\"");result.Append(GetUrl("pageno","1"));result.Append("\">首页</a><a href=\"");result.Append(GetUrl("pageno",_dataPaging1.PrevPageNo.ToString()));result.Append("\">上一页</a>");}result.Append("\r\n");
				// Links for pages before the current one, each built by GetUrl with pageno
				// replaced, so the other filters are kept.
				for(_dataPaging1PagingNo1PL1No=_dataPaging1PagingNo1BeginNo;_dataPaging1PagingNo1PL1No<_dataPaging1.PageNo;_dataPaging1PagingNo1PL1No++)
				{
					result.Append("<a href=\"");result.Append(GetUrl("pageno",_dataPaging1PagingNo1PL1No.ToString()));result.Append("\">");result.Append(_dataPaging1PagingNo1PL1No.ToString());result.Append("</a>");
				}
				result.Append("<span class=\"current\">");result.Append(_dataPaging1.PageNo.ToString());result.Append("</span>");
				// Links for pages after the current one, up to the window's end.
				for(_dataPaging1PagingNo1PR1No=_dataPaging1.PageNo+1;_dataPaging1PagingNo1PR1No<=_dataPaging1PagingNo1EndNo;_dataPaging1PagingNo1PR1No++)
				{
					result.Append("<a href=\"");result.Append(GetUrl("pageno",_dataPaging1PagingNo1PR1No.ToString()));result.Append("\">");result.Append(_dataPaging1PagingNo1PR1No.ToString());result.Append("</a>");
				}result.Append("\r\n");if(_dataPaging1.PageCount!=_dataPaging1.PageNo && _dataPaging1.PageCount>10){result.Append("<a href=\"");result.Append(GetUrl("pageno",_dataPaging1.NextPageNo.ToString()));result.Append("\">下一页</a><a href=\"");result.Append(GetUrl("pageno",_dataPaging1.PageCount.ToString()));result.Append("\">尾页</a>");}result.Append("\r\n</div>\r\n");
			}
		}
		/// <summary>
		/// Encodes the keyword for the "not found" notice; a null keyword yields an empty string.
		/// </summary>
		private string HtmlEncode6()
		{
			StringBuilder __resultStringBuilder=new StringBuilder();
			__resultStringBuilder.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(__resultStringBuilder.ToString());
		}
		/// <summary>
		/// Picks the query by the resolved type: "1" to "4" select the elite, link, image and media
		/// queries, and any other value, including null, lists all topics. Every query uses a page
		/// size of 10, the trimmed keyword and page 1 when pageno is absent.
		/// </summary>
		private DataPaging GetData()
		{
			if(_requesttype=="1")
			{
				return LordaTor.TieBa.BLL.Utility.GetEliteTopicPaging(int.Parse(QueryStringboardid),true,_requestkeyword==null ? null : _requestkeyword.Trim(),10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			else if(_requesttype=="2")
			{
				return LordaTor.TieBa.BLL.Utility.GetLinkTopicPaging(int.Parse(QueryStringboardid),true,_requestkeyword==null ? null : _requestkeyword.Trim(),10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			else if(_requesttype=="3")
			{
				return LordaTor.TieBa.BLL.Utility.GetImageTopicPaging(int.Parse(QueryStringboardid),true,_requestkeyword==null ? null : _requestkeyword.Trim(),10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			else if(_requesttype=="4")
			{
				return LordaTor.TieBa.BLL.Utility.GetMediaTopicPaging(int.Parse(QueryStringboardid),true,_requestkeyword==null ? null : _requestkeyword.Trim(),10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			return LordaTor.TieBa.BLL.Utility.GetTopicPaging(int.Parse(QueryStringboardid),true,_requestkeyword==null ? null : _requestkeyword.Trim(),10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
		}
	}
}
