/*
 * Renders the admin page that lists the members of one tieba board and lets an administrator
 * grant, revoke, approve or unapprove their board-manager role. The whole HTML page is written
 * into the shared Result builder. A caller fills the public QueryString and Form fields, then
 * calls GenerateActivePage or GenerateStaticPage, and both of these run Load. Load caches server
 * URLs in application state and enforces an admin login through the session, a cookie and a
 * relogin request. It then carries out any requested _action and emits the current managers, a
 * search form, a sortable paged member grid and the action message. The paging and row methods
 * share their position through instance fields such as _selectPaging1 and the row index, so they
 * only work in the order Load calls them.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

using LordaTor.TieBa.BLL;
using Action = LordaTor.TieBa.BLL.Action;

namespace LordaTor.TieBa.Web.admin
{
	/// <summary>
	/// Result is cleared at the start of each Load, so rendering the same instance twice replaces
	/// the page rather than appending to it.
	/// </summary>
	public class listboardmanager:IDisposable
	{
		//变量
		public string QueryStringboardid;
		/// <summary>
		/// The _action value that selects the operation in Control3; null or an unknown value makes
		/// Control3 perform no operation.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// The user id and name sent with addboardmanager; the id must parse as an int, or
		/// int.Parse throws.
		/// </summary>
		public string QueryString_userid;
		public string QueryString_username;
		/// <summary>
		/// The board-manager record id used by delete, pass and unpass; for pass and unpass a null
		/// value makes Control3 fall back to the Formid array.
		/// </summary>
		public string QueryString_id;
		/// <summary>
		/// The raw sort order from the query string; IsOrderValid checks it against the column list
		/// before it reaches SQL.
		/// </summary>
		public string QueryStringselectpaging1order;
		/// <summary>
		/// The requested page number; a negative value asks BeginSelectPaging1 to pick a page at
		/// random.
		/// </summary>
		public string QueryStringselectpaging1pageno;
		public string QueryStringkeyword;
		/// <summary>
		/// Posted id values used by pass and unpass when no single _id is given.
		/// </summary>
		public string[] Formid;
		/// <summary>
		/// Posted keyword values; they are only used when QueryStringkeyword is null, and then they
		/// are joined with commas.
		/// </summary>
		public string[] Formkeyword;
		/// <summary>
		/// The search keyword resolved by Load; it drives the WHERE filter, the search-result
		/// crumb, the empty-list text and every generated link.
		/// </summary>
		private string _requestkeyword;

		//全局变量
		private string _physicalApplicationPath;
		/// <summary>
		/// The prefix put before listboardmanager.ashx by GetBaseUrl, so the self links built there
		/// stay inside the caller's directory.
		/// </summary>
		private string _directoryPath;
		/// <summary>
		/// Chooses how GetUrl builds sort and page links: query-string URLs when false, flattened
		/// file names when true.
		/// </summary>
		private bool _isStaticMode;
		/// <summary>
		/// The suffix appended to every static file name that GetUrl builds.
		/// </summary>
		private string _generateFileExtension;
		/// <summary>
		/// The self URL with every current parameter and a trailing _action, e.g.
		/// dir/listboardmanager.ashx?boardid=5&amp;_action; row links append =addboardmanager or
		/// =deleteboardmanager and their own arguments to it.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// The self URL from GetBaseUrl(null), ending in ? or &amp;; Control2 trims that ending and
		/// uses the result as the back URL after login.
		/// </summary>
		private string _Url;
		public StringBuilder Result = new StringBuilder(12608);//和PageContent.Length容量相同(相加超出额定长度会动态增加)
		/// <summary>
		/// A pooled connection named hailiuserserver, used for the member count and the page
		/// queries.
		/// </summary>
		private Connection _connectionhailiuserserver;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		private int _dataTable1Rows1RowIndex;
		/// <summary>
		/// The current page of members plus its paging numbers; BeginSelectPaging1 creates it, the
		/// row and pager methods read it, and SelectPaging1 disposes it at the end.
		/// </summary>
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		/// <summary>
		/// The row being rendered; the row and cell helpers all read this shared index instead of
		/// taking it as an argument.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		/// <summary>
		/// The chooseNIsBreak flags make each chain of ifs act like a first-match switch: once a
		/// branch prints, the later branches are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		private DataRow _dataRow1;
		private bool _choose3IsBreak;
		private DateTime _dateFormat7;
		private DateTime _dateFormat8;
		private DateTime _dateFormat9;
		private bool _choose4IsBreak;
		private DateTime _dateFormat10;
		private DateTime _dateFormat11;
		private DateTime _dateFormat12;
		private DataRow _dataRow2;
		/// <summary>
		/// The window of page links shown by the pager, at most ten numbers wide.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		/// <summary>
		/// The outcome of the action run by Control3; it decides whether _message appears inline or
		/// in a dialog script.
		/// </summary>
		private bool _actionResult;
		private string _message;

		/// <summary>
		/// Only stores the paths and takes the connection; no request data is read until Load, so
		/// the public fields can be set after construction.
		/// </summary>
		public listboardmanager(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_connectionhailiuserserver=ConnectionPool.GetConnection("hailiuserserver");
		}
		/// <summary>
		/// Runs the same release as Dispose when the caller never disposes the instance.
		/// </summary>
		~listboardmanager()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the table and the paging result if a render left them alive, for instance when
		/// a redirect or an exception ended it early. Normal rendering already disposes and nulls
		/// both, so the null checks make repeated calls harmless.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataTable1!=null)
			{
				_dataTable1.Dispose();
				_dataTable1=null;
			}
			if(_selectPaging1!=null)
			{
				_selectPaging1.Dispose();
				_selectPaging1=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Renders for a live request; GetUrl builds query-string links in this mode.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			//生成主动访问的页面
			this._isStaticMode=false;
			//执行过程
			this.Load();
			//返回结果
			return Result;
		}
		/// <summary>
		/// Renders for saving to disk. The extension must be set before Load because every sort and
		/// page link uses it. fileName is built after Load because GetUrl reads the keyword that
		/// Load resolves. With a null key the name holds every current parameter, e.g. boardid 5
		/// and page 2 with .htm give listboardmanagerboardid5selectpaging1pageno2.htm.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			//生成静态的页面
			this._isStaticMode=true;
			this._generateFileExtension=extension;
			//执行过程
			this.Load();
			//返回结果
			fileName=GetUrl(null,null);
			return Result;
		}
		/// <summary>
		/// Builds the whole page, and the order of steps matters. Control1 fills the application
		/// values that Control2 reads. _Url must exist before Control2 uses it as a back URL.
		/// Control3 must run before DataTable1 and SelectPaging1 so that the lists already show the
		/// result of an action.
		/// </summary>
		private void Load()
		{
			//_requestkeyword
			if(QueryStringkeyword!=null)
			{
				_requestkeyword=QueryStringkeyword;
			}
			else if(Formkeyword!=null)
			{
				_requestkeyword=string.Join(",",Formkeyword);
			}
			_Url=GetBaseUrl(null);
			__actionUrl=GetBaseUrl("_action")+"_action";
			StringBuilder _result=Result;
			// Result is reused across calls, so earlier output is cleared first.
			if(_result.Length>0)
			{
				_result.Remove(0,_result.Length);//清空
			}
			Control1(_result);
			_result.Append("\r\n");
			Control2(_result);
			_result.Append("\r\n");
			// A missing or blank boardid cannot be shown. Response.Redirect with a single argument
			// ends the response, so in that case the Trim below and the later int.Parse calls are
			// not reached.
			if(QueryStringboardid==null)
			{
				_result.Append("\r\n");
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				_result.Append("\r\n");
			}
			_result.Append("\r\n");
			if(QueryStringboardid.Trim()=="")
			{
				_result.Append("\r\n");
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				_result.Append("\r\n");
			}
			_result.Append("\r\n");
			Control3(_result);
			_result.Append("\r\n");
			_result.Append(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
<table id=""header"">
<tr><td>
吧主:
");
			// Lists the names of the board's current managers in the header cell.
			DataTable1(_result);
			// The search form posts back with only boardid in its action, so a new search starts
			// with the default order and page 1.
			_result.Append("\r\n</td></tr>\r\n<tr><td><form name=\"searchboardmember\" method=\"post\" action=\"?boardid=");
			_result.Append(QueryStringboardid);
			_result.Append("\"><input type=\"text\" name=\"keyword\" value=\"");
			_result.Append(HtmlEncode1());
			_result.Append("\" maxlength=\"10\"/><button type=\"submit\">搜索会员</button></form></td></tr>\r\n");
			// While a search is active, a crumb link back to the unfiltered member list is shown.
			if(!string.IsNullOrEmpty(_requestkeyword))
			{
				_result.Append("<tr><td><a href=\"?boardid=");
				_result.Append(QueryStringboardid);
				_result.Append("\" target=\"_self\">会员列表</a>>>搜索结果</td></tr>");
			}
			_result.Append("\r\n</table>\r\n\r\n");
			SelectPaging1(_result);
			_result.Append("\r\n\r\n<div id=\"message\">\r\n");
			// A successful action that returned a message prints it inline in the message div.
			if(_actionResult && !string.IsNullOrEmpty(_message))
			{
				_result.Append("\r\n提示:");
				_result.Append(_message);
				_result.Append("\r\n");
			}
			_result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			// A failed action instead emits a script after the closing html tag that calls
			// ShowMessageDialog with the message.
			if(!_actionResult && !string.IsNullOrEmpty(_message))
			{
				_result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				_result.Append(_message);
				_result.Append("\");</script>\r\n");
			}
			_result.Append("\r\n");
		}
		/// <summary>
		/// Builds the self URL for this handler with every current parameter except key. The result
		/// always ends in ? or &amp;, so a caller can append one more parameter. Example: boardid
		/// 5, keyword "a b" and key "keyword" give dir/listboardmanager.ashx?boardid=5&amp;. With
		/// no parameters at all the result is dir/listboardmanager.ashx?. The order and the keyword
		/// are URL-encoded; boardid and the page number are used as given.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"listboardmanager.ashx?";
			// isfirst decides whether each parameter gets no separator or a leading &.
			bool isfirst=true;
			if(key!="boardid" && !string.IsNullOrEmpty(QueryStringboardid))
			{
				isfirst=false;
				url+="boardid="+QueryStringboardid;
			}
			if(key!="selectpaging1order" && !string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				if(isfirst)
				{
					isfirst=false;
					url+="selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					url+="&selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if(key!="selectpaging1pageno" && !string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if(isfirst)
				{
					isfirst=false;
					url+="selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
				else
				{
					url+="&selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
			}
			if(key!="keyword" && !string.IsNullOrEmpty(_requestkeyword))
			{
				if(isfirst)
				{
					isfirst=false;
					url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			if(!isfirst)
			{
				url+="&";
			}
			return url;
		}
		/// <summary>
		/// Returns the link for the current view with one parameter replaced by value; a null key
		/// replaces none. Dynamic mode gives listboardmanager.ashx?... with &amp; separators and,
		/// unlike GetBaseUrl, no directory prefix. Static mode joins each name and value with no
		/// separators into a file name that ends in _generateFileExtension.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if(_isStaticMode)
			{
				// For example, boardid 5 with key selectpaging1order and value "Sex asc" gives
				// listboardmanagerboardid5selectpaging1orderSex+asc followed by the extension.
				string url="listboardmanager";
				if(key=="boardid")
				{
					url+="boardid"+value;
				}
				else
				{
					if(!string.IsNullOrEmpty(QueryStringboardid))
					{
						url+="boardid"+QueryStringboardid;
					}
				}
				if(key=="selectpaging1order")
				{
					url+="selectpaging1order"+HttpUtility.UrlEncode(value);
				}
				else
				{
					if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
					{
						url+="selectpaging1order"+HttpUtility.UrlEncode(QueryStringselectpaging1order);
					}
				}
				if(key=="selectpaging1pageno")
				{
					url+="selectpaging1pageno"+value;
				}
				else
				{
					if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
					{
						url+="selectpaging1pageno"+QueryStringselectpaging1pageno;
					}
				}
				if(key=="keyword")
				{
					url+="keyword"+HttpUtility.UrlEncode(value);
				}
				else
				{
					if(!string.IsNullOrEmpty(_requestkeyword))
					{
						url+="keyword"+HttpUtility.UrlEncode(_requestkeyword);
					}
				}
				url+=_generateFileExtension;
				return url;
			}
			else
			{
				// For example, boardid 5 and current page 3, with key selectpaging1pageno and
				// value 4, give listboardmanager.ashx?boardid=5&selectpaging1pageno=4.
				string url="listboardmanager.ashx?";
				bool isfirst=true;
				if(key=="boardid")
				{
					isfirst=false;
					url+="boardid="+value;
				}
				else
				{
					if(!string.IsNullOrEmpty(QueryStringboardid))
					{
						isfirst=false;
						url+="boardid="+QueryStringboardid;
					}
				}
				if(key=="selectpaging1order")
				{
					if(isfirst)
					{
						isfirst=false;
						url+="selectpaging1order="+HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&selectpaging1order="+HttpUtility.UrlEncode(value);
					}
				}
				else
				{
					if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
					{
						if(isfirst)
						{
							isfirst=false;
							url+="selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
						}
						else
						{
							url+="&selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
						}
					}
				}
				if(key=="selectpaging1pageno")
				{
					if(isfirst)
					{
						isfirst=false;
						url+="selectpaging1pageno="+value;
					}
					else
					{
						url+="&selectpaging1pageno="+value;
					}
				}
				else
				{
					if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
					{
						if(isfirst)
						{
							isfirst=false;
							url+="selectpaging1pageno="+QueryStringselectpaging1pageno;
						}
						else
						{
							url+="&selectpaging1pageno="+QueryStringselectpaging1pageno;
						}
					}
				}
				if(key=="keyword")
				{
					if(isfirst)
					{
						isfirst=false;
						url+="keyword="+HttpUtility.UrlEncode(value);
					}
					else
					{
						url+="&keyword="+HttpUtility.UrlEncode(value);
					}
				}
				else
				{
					if(!string.IsNullOrEmpty(_requestkeyword))
					{
						if(isfirst)
						{
							isfirst=false;
							url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
						}
						else
						{
							url+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
						}
					}
				}
				return url;
			}
		}
		/// <summary>
		/// Reads application.config and caches in application state the URLs of the admin, user and
		/// advertisement servers, plus the key and vector of the admin and user servers. The whole
		/// block is skipped once htiebaadminurl is set. That key is set last, so the config is read
		/// only while it is still unset.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("htiebaadminurl")==null)
			{
				string currentUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(currentUrl.IndexOf('?')>-1)
				{
					currentUrl=currentUrl.Substring(0,currentUrl.IndexOf('?'));
				}
				currentUrl=currentUrl.Substring(0,currentUrl.LastIndexOf('/')+1);
				XmlDocument xmlDocument=ConfigFile.Read(_physicalApplicationPath+@"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("adminserverurl")==null)
					{
						var val=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(val=="")
						{
							val=currentUrl+@"../";
						}
						else if(val[0]=='/')
						{
							// host holds everything after the scheme; cutting it at its first /
							// leaves only the host part.
							string host=currentUrl.Substring(currentUrl.IndexOf("://")+3);
							val=currentUrl.Substring(0,currentUrl.IndexOf("://")+3)  +host.Substring(0,host.IndexOf('/'))+val;
						}
						else if(val.IndexOf("://")<0)
						{
							val=currentUrl+@"../"+val;
						}
						HttpContext.Current.Application["adminserverurl"]=val;
						HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl has its own guard, so it is filled even when serverurl, key
					// and vector were already cached.
					HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					// The same resolution as for the admin server, applied to the userserver
					// element.
					if(CurrentContext.GetApplication("userserverurl")==null)
					{
						var val=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(val=="")
						{
							val=currentUrl+@"../";
						}
						else if(val[0]=='/')
						{
							string host=currentUrl.Substring(currentUrl.IndexOf("://")+3);
							val=currentUrl.Substring(0,currentUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+val;
						}
						else if(val.IndexOf("://")<0)
						{
							val=currentUrl+@"../"+val;
						}
						HttpContext.Current.Application["userserverurl"]=val;
						HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// For the advertisement server only the URL is cached.
				if(CurrentContext.GetApplication("advertisementserverurl")==null)
				{
					var val=xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(val=="")
					{
						val=currentUrl+@"../";
					}
					else if(val[0]=='/')
					{
						string host=currentUrl.Substring(currentUrl.IndexOf("://")+3);
						val=currentUrl.Substring(0,currentUrl.IndexOf("://")+3) +host.Substring(0,host.IndexOf('/'))+val;
					}
					else if(val.IndexOf("://")<0)
					{
						val=currentUrl+@"../"+val;
					}
					HttpContext.Current.Application["advertisementserverurl"]=val;
				}
				// htiebaurl points one level above the admin directory; a value that is already
				// set is kept.
				if(CurrentContext.GetApplication("htiebaurl")==null)
				{
					HttpContext.Current.Application["htiebaurl"]=currentUrl+@"../";
				}
				// This guard key is written only after everything above has succeeded, so if any
				// step throws, the whole block runs again on the next request.
				HttpContext.Current.Application["htiebaadminurl"]=currentUrl;
			}
		}
		/// <summary>
		/// Ensures an admin account id is in the session before any action runs. Without one, the
		/// adminserveraccount cookie is decrypted with the cached key and vector. Its content,
		/// re-encrypted together with the current time, is sent to the admin server's relogin
		/// endpoint. The first comma-separated field of a non-empty reply becomes the session
		/// account id. An empty reply, any exception, or no cookie at all sends the browser to the
		/// admin login page with the current URL as backurl.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						string adminserveraccount=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						string data=Security.AESEncrypt(adminserveraccount+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						string reloginResult=LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl")+@"login.ashx?_action=relogin&data="+data,10000,Encoding.UTF8);
						if(reloginResult!="")
						{
							// The account name is the first non-empty comma-separated field of the
							// decrypted cookie.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"]=adminserveraccount.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// A new cookie with the same name and application path but no value
							// replaces the stored one, so the old data is not sent again.
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							cookie.Path=HttpContext.Current.Request.ApplicationPath;
							cookie.Expires=System.DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// _Url ends with ? or &; trimming leaves a plain back URL such as
							// dir/listboardmanager.ashx?boardid=5, which is appended to
							// htiebaadminurl.
							string backUrl=_Url.TrimEnd('?').TrimEnd('&');
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
						}
					}
					catch
					{
						// Decrypt, request and parse failures take the same path as an empty
						// reply.
						HttpCookie cookie=new HttpCookie("adminserveraccount");
						cookie.Path=HttpContext.Current.Request.ApplicationPath;
						cookie.Expires=System.DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						string backUrl=_Url.TrimEnd('?').TrimEnd('&');
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
					}
				}
				else
				{
					// No session and no cookie: the browser goes straight to the login page.
					string backUrl=_Url.TrimEnd('?').TrimEnd('&');
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
				}
			}
		}
		/// <summary>
		/// Runs the operation named by _action through the BLL Action class, which fills _message
		/// by reference; the page rendered afterwards reflects the change. Ids come from int.Parse,
		/// so a missing or non-numeric id throws. Values other than the four listed are ignored.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if(QueryString_action!=null)
			{
				switch(QueryString_action)
				{
					//添加会员的吧主身份
					case "addboardmanager":
						// Granting needs the board id, user id and user name; the × links built in
						// DataRow1 and DataRow2 carry all three through __actionUrl.
						_actionResult=Action.AddBoardManager(ref _message,int.Parse(QueryStringboardid),int.Parse(QueryString_userid),QueryString_username);
						break;
					//删除会员的吧主身份
					case "deleteboardmanager":
						// _id here is the board-manager record id carried by the √ link, not the
						// user id.
						_actionResult=Action.DeleteBoardManager(ref _message,int.Parse(QueryString_id));
						break;
					//通过吧主身份的认证
					case "passboardmanager":
						// Pass and unpass take either a single _id or the posted id list converted
						// by Convert.ToInt.
						if(QueryString_id!=null)
						{
							_actionResult=Action.PassBoardManager(ref _message,int.Parse(QueryString_id));
						}
						else
						{
							_actionResult=Action.PassBoardManager(ref _message,Convert.ToInt(Formid));
						}
						break;
					//取消吧主身份的认证
					case "unpassboardmanager":
						if(QueryString_id!=null)
						{
							_actionResult=Action.UnPassBoardManager(ref _message,int.Parse(QueryString_id));
						}
						else
						{
							_actionResult=Action.UnPassBoardManager(ref _message,Convert.ToInt(Formid));
						}
						break;
				}
			}
		}
		/// <summary>
		/// Appends the user names from Utility.GetBoardManagerTop, each followed by two
		/// non-breaking spaces; a null or empty table prints nothing. The table is disposed here,
		/// so DataTable1Rows1Row1 can only run inside this loop.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order="";
			_dataTable1=Utility.GetBoardManagerTop(int.Parse(QueryStringboardid),true,0);//正取
			if(_dataTable1!=null && _dataTable1.Rows.Count>0)
			{
				result.Append("\r\n");
				_dataTable1Rows1RowIndex=0;//初始化索引
				while(_dataTable1.Rows.Count>_dataTable1Rows1RowIndex)
				{
					DataTable1Rows1Row1(result);
					_dataTable1Rows1RowIndex++;
				}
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
			result.Append("\r\n");
			result.Append(HttpUtility.HtmlEncode(_dataTable1.Rows[_dataTable1Rows1RowIndex]["UserName"].ToString()));
			result.Append("&nbsp;&nbsp;\r\n");
		}
		/// <summary>
		/// Returns the keyword HTML-encoded for the search box value; a null keyword yields an
		/// empty string.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder str=new StringBuilder();
			str.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(str.ToString());
		}
		/// <summary>
		/// Renders the member grid for the current page, or a tip when BeginSelectPaging1 returns
		/// false. Each sortable header has three exclusive cases. When the grid is sorted ascending
		/// on that column it shows ▲ and links to descending. When sorted descending it shows ▼ and
		/// links to the bare column name. Otherwise it links to ascending.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{
			if(BeginSelectPaging1())
			{
				result.Append("\r\n");
				result.Append(@"<div class=""datagrid"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th>");
				// _selectPaging1OrderColumnName is lowercase, so these tests use lowercase names
				// while the links keep the column spelling used in SQL.
				if(_selectPaging1OrderColumnName=="accountname" && _selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","AccountName desc"));
					result.Append(@""">本吧会员▲</a>");
				}
				if(_selectPaging1OrderColumnName=="accountname" && !_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","AccountName"));
					result.Append(@""">本吧会员▼</a>");
				}
				if(_selectPaging1OrderColumnName!="accountname")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","AccountName asc"));
					result.Append(@""">本吧会员</a>");
				}
				result.Append(@"</th>
<th width=""40"">");
				if(_selectPaging1OrderColumnName=="sex" && _selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Sex desc"));
					result.Append(@""">性别▲</a>");
				}
				if(_selectPaging1OrderColumnName=="sex" && !_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Sex"));
					result.Append(@""">性别▼</a>");
				}
				if(_selectPaging1OrderColumnName!="sex")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Sex asc"));
					result.Append(@""">性别</a>");
				}
				result.Append(@"</th>
<th width=""70"">");
				if(_selectPaging1OrderColumnName=="id" && _selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","ID desc"));
					result.Append(@""">注册时间▲</a>");
				}
				if(_selectPaging1OrderColumnName=="id" && !_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","ID"));
					result.Append(@""">注册时间▼</a>");
				}
				if(_selectPaging1OrderColumnName!="id")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","ID asc"));
					result.Append(@""">注册时间</a>");
				}
				result.Append(@"</th>
<th width=""70"">");
				if(_selectPaging1OrderColumnName=="lastlogindate" && _selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","LastLoginDate desc"));
					result.Append(@""">最后登录▲</a>");
				}
				if(_selectPaging1OrderColumnName=="lastlogindate" && !_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","LastLoginDate"));
					result.Append(@""">最后登录▼</a>");
				}
				if(_selectPaging1OrderColumnName!="lastlogindate")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","LastLoginDate asc"));
					result.Append(@""">最后登录</a>");
				}
				result.Append(@"</th>
<th width=""60"">");
				if(_selectPaging1OrderColumnName=="logincount" && _selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","LoginCount desc"));
					result.Append(@""">登录次数▲</a>");
				}
				if(_selectPaging1OrderColumnName=="logincount" && !_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","LoginCount"));
					result.Append(@""">登录次数▼</a>");
				}
				if(_selectPaging1OrderColumnName!="logincount")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","LoginCount asc"));
					result.Append(@""">登录次数</a>");
				}
				result.Append(@"</th>
<th>吧主</th>
</tr>
</thead>
<tbody>
");
				// Rows are taken two per pass so the second one gets the thread_alt style; with an
				// odd count the last pass renders only the plain row. E.g. 5 rows go as 0 and 1, 2
				// and 3, then 4.
				_selectPaging1Rows1RowIndex=0;//初始化索引
				while(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
				{
					result.Append("\r\n");
					SelectPaging1Rows1Row1(result);
					_selectPaging1Rows1RowIndex++;
					result.Append("\r\n");
					if(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
					{
						SelectPaging1Rows1Row2(result);
						_selectPaging1Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n</tbody>\r\n</table>\r\n");
				SelectPaging1PagingNo1(result);
				result.Append("\r\n</div>\r\n");
				result.Append("\r\n");
				// The page is disposed right after the pager, so nothing after this point may read
				// _selectPaging1.
				_selectPaging1.Dispose();
				_selectPaging1=null;
			}
			else
			{
				result.Append("\r\n<p class=\"tip\">\r\n");
				// Without a keyword the tip says the board has no members yet; with one, it names
				// the HTML-encoded keyword that found nothing.
				if(string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append("\r\n本吧暂时还没有会员\r\n");
				}
				result.Append("\r\n");
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append("\r\n没有找到“");
					result.Append(HtmlEncode2());
					result.Append("”相关的会员\r\n");
				}
				result.Append("\r\n</p>\r\n");
			}
		}
		/// <summary>
		/// Counts and loads one page of Account rows that match GetWhere. The order is taken from
		/// the query string and URL-decoded; if IsOrderValid rejects it, it is replaced by ID asc.
		/// The first clause sets the header's sort column and direction, e.g. "LastLoginDate
		/// desc,ID" gives lastlogindate and descending. The page size is fixed at 10, and pageNo
		/// defaults to 1. Returns false when SelectPaging yields null.
		/// </summary>
		private bool BeginSelectPaging1()
		{
			Connection connection=_connectionhailiuserserver;
			string table="Account";
			string columns="AccountName,Sex,ID,LastLoginDate,LoginCount,createdate";
			string where=GetWhere();
			_selectPaging1Order="ID asc";
			if(QueryStringselectpaging1order!=null)
			{
				_selectPaging1Order=QueryStringselectpaging1order.ToString();
				_selectPaging1Order=HttpUtility.UrlDecode(_selectPaging1Order);
			}
			if(!string.IsNullOrEmpty(_selectPaging1Order) && !IsOrderValid(_selectPaging1Order,columns))
			{
				_selectPaging1Order="ID asc";
			}
			if(!string.IsNullOrEmpty(_selectPaging1Order))
			{
				string[] orders=_selectPaging1Order.Split(new char[]{','})[0].Split(new char[]{' '});
				_selectPaging1OrderColumnName=orders[0].ToLower();
				// A bare column name counts as ascending; when a direction is given, only the
				// exact lowercase word asc sets IsAsc.
				_selectPaging1OrderIsAsc=(orders.Length==1 || orders[1]=="asc");
			}
			_selectPaging1Order=SqlString.FormatOrder(connection.Type,_selectPaging1Order);
			bool isDistinct=false;
			int pageSize=10;
			int pageNo=1;
			if(QueryStringselectpaging1pageno!=null)
			{
				// int.Parse throws on a non-numeric page number.
				pageNo=int.Parse(QueryStringselectpaging1pageno.ToString());
			}
			string selectCount=SqlString.SelectValue(connection.Type,table,"count(ID)",where,"","");
			int rowCount=connection.SelectInt(selectCount);
			// A negative page number picks a page through Random.Next. The page count is rounded
			// up, e.g. 23 rows at 10 per page give 2 pages plus 1 for the remainder, so 3. With
			// one page or none, page 1 is used.
			if(pageNo<0)
			{
				int pageCount=rowCount/pageSize;
				if(rowCount%pageSize>0)
				{
					pageCount+=1;
				}
				if(pageCount>1)
				{
					pageNo=Random.Next(1,pageCount+1);
				}
				else
				{
					pageNo=1;
				}
			}
			string keyColumnName="ID";
			string selectSql=SqlString.SelectPaging(connection.Type,table,columns,where,_selectPaging1Order,isDistinct,pageSize,pageNo,rowCount,keyColumnName);
			_selectPaging1=connection.SelectPaging(selectSql,rowCount,pageNo,pageSize);
			return (_selectPaging1!=null);
		}
		/// <summary>
		/// Accepts an ORDER BY text only if every comma-separated clause is a listed column name,
		/// compared ignoring case, optionally followed by asc or desc in any case. E.g. "Sex desc,
		/// ID" passes, while "Sex descending" and "Name" fail. A clause with more than two words
		/// fails, and so does an empty clause such as the one in "ID,".
		/// </summary>
		private static bool IsOrderValid(string order, string columns)
		{
			string[] columnNames=columns.Split(new char[]{','});
			foreach(string item in order.Split(new char[]{','}))
			{
				string[] parts=item.Trim().Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
				if(parts.Length<1 || parts.Length>2)
				{
					return false;
				}
				bool found=false;
				foreach(string columnName in columnNames)
				{
					if(string.Equals(columnName,parts[0],System.StringComparison.OrdinalIgnoreCase))
					{
						found=true;
						break;
					}
				}
				if(!found)
				{
					return false;
				}
				if(parts.Length==2 && !string.Equals(parts[1],"asc",System.StringComparison.OrdinalIgnoreCase) && !string.Equals(parts[1],"desc",System.StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Renders the first row of each pair: linked name, sex, registration time, last login,
		/// login count and the manager cell. Both date cells use the same first-match rule. A date
		/// on or after today shows hour:minute via GetHour(2) and GetMinute(2). A date on or after
		/// the start of the year shows month-day. Anything older shows year-month-day.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append(@"<tr>
<td class=""title""><a href=""../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@""" target=""_blank"">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
			result.Append("</a></td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString());
			result.Append("</td>\r\n<td>\r\n");
			_choose1IsBreak=false;
			result.Append("\r\n");
			if(!_choose1IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
				{
					_choose1IsBreak=true;
					_dateFormat1=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
					if(_dateFormat1!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat1.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat1.GetMinute(2));
					}
				}
			}
			result.Append("\r\n");
			if(!_choose1IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
				{
					_choose1IsBreak=true;
					_dateFormat2=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
					if(_dateFormat2!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat2.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat2.Value.Day.ToString());
					}
				}
			}
			result.Append("\r\n");
			if(!_choose1IsBreak)
			{
				_dateFormat3=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat3!=null)//Nullable DateTime 判断空值
				{
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>\r\n");
			_choose2IsBreak=false;
			result.Append("\r\n");
			if(!_choose2IsBreak)
			{
				// An empty LastLoginDate ends the chain with an empty cell, so the date
				// conversions below never see an empty value.
				if(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"].ToString()=="")
				{
					_choose2IsBreak=true;
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"])>=DateTime.GetToday())
				{
					_choose2IsBreak=true;
					_dateFormat4=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
					if(_dateFormat4!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat4.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat4.GetMinute(2));
					}
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"])>=DateTime.GetYearStartDate())
				{
					_choose2IsBreak=true;
					_dateFormat5=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
					if(_dateFormat5!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat5.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat5.Value.Day.ToString());
					}
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak)
			{
				_dateFormat6=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if(_dateFormat6!=null)//Nullable DateTime 判断空值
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
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LoginCount"].ToString());
			result.Append("</td>\r\n");
			// The manager cell needs the current row's ID, so it is rendered while
			// _selectPaging1Rows1RowIndex still points at this row.
			DataRow1(result);
			result.Append("\r\n</tr>\r\n");
		}
		/// <summary>
		/// Looks up this member's board-manager record for the current board, which costs one query
		/// per rendered row. No record gives a × cell linking to addboardmanager with the member's
		/// user id and URL-encoded name. An approved record gives a √ cell linking to
		/// deleteboardmanager with the record's own ID. An unapproved record shows 审核中 with no
		/// link.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1=Utility.GetBoardManager(int.Parse(QueryStringboardid),System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]));
			if(_dataRow1!=null)
			{
				result.Append("\r\n");
				if(Convert.ToBool(_dataRow1["IsPassed"]))
				{
					result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
					result.Append(__actionUrl);
					result.Append("=deleteboardmanager&_id=");
					result.Append(_dataRow1["ID"].ToString());
					result.Append("\">修改</a></td>");
				}
				result.Append("\r\n");
				if(!Convert.ToBool(_dataRow1["IsPassed"]))
				{
					result.Append("<td>审核中</td>");
				}
				result.Append("\r\n");
				result.Append("\r\n");
				_dataRow1=null;
			}
			else
			{
				// With __actionUrl dir/listboardmanager.ashx?boardid=5&_action, this link becomes
				// ...&_action=addboardmanager&_userid=12&_username= followed by the encoded name.
				result.Append("<td class=\"no\">×&nbsp;<a href=\"");
				result.Append(__actionUrl);
				result.Append("=addboardmanager&_userid=");
				result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
				result.Append("&_username=");
				result.Append(UrlEncode1());
				result.Append("\">修改</a></td>");
			}
		}
		/// <summary>
		/// URL-encodes the current row's AccountName for the _username link parameter.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder str=new StringBuilder();
			str.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString());
			return HttpUtility.UrlEncode(str.ToString());
		}
		/// <summary>
		/// The same cells and rules as SelectPaging1Rows1Row1, except that the row carries the
		/// thread_alt class; it uses its own chooseN and dateFormat fields and DataRow2.
		/// </summary>
		private void SelectPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append(@"<tr class=""thread_alt"">
<td class=""title""><a href=""../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@""" target=""_blank"">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
			result.Append("</a></td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString());
			result.Append("</td>\r\n<td>\r\n");
			_choose3IsBreak=false;
			result.Append("\r\n");
			if(!_choose3IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
				{
					_choose3IsBreak=true;
					_dateFormat7=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
					if(_dateFormat7!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat7.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat7.GetMinute(2));
					}
				}
			}
			result.Append("\r\n");
			if(!_choose3IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
				{
					_choose3IsBreak=true;
					_dateFormat8=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
					if(_dateFormat8!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat8.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat8.Value.Day.ToString());
					}
				}
			}
			result.Append("\r\n");
			if(!_choose3IsBreak)
			{
				_dateFormat9=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat9!=null)//Nullable DateTime 判断空值
				{
					result.Append(_dateFormat9.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat9.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat9.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>\r\n");
			_choose4IsBreak=false;
			result.Append("\r\n");
			if(!_choose4IsBreak)
			{
				// As in the first row, an empty last login date leaves the cell empty.
				if(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"].ToString()=="")
				{
					_choose4IsBreak=true;
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"])>=DateTime.GetToday())
				{
					_choose4IsBreak=true;
					_dateFormat10=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
					if(_dateFormat10!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat10.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat10.GetMinute(2));
					}
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak)
			{
				if(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"])>=DateTime.GetYearStartDate())
				{
					_choose4IsBreak=true;
					_dateFormat11=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
					if(_dateFormat11!=null)//Nullable DateTime 判断空值
					{
						result.Append(_dateFormat11.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat11.Value.Day.ToString());
					}
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak)
			{
				_dateFormat12=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
				if(_dateFormat12!=null)//Nullable DateTime 判断空值
				{
					result.Append(_dateFormat12.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat12.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat12.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LoginCount"].ToString());
			result.Append("</td>\r\n");
			DataRow2(result);
			result.Append("\r\n</tr>\r\n");
		}
		/// <summary>
		/// Identical to DataRow1 for the alternate row, using UrlEncode2 for the name.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2=Utility.GetBoardManager(int.Parse(QueryStringboardid),System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]));
			if(_dataRow2!=null)
			{
				result.Append("\r\n");
				if(Convert.ToBool(_dataRow2["IsPassed"]))
				{
					result.Append("<td class=\"yes\">√&nbsp;<a href=\"");
					result.Append(__actionUrl);
					result.Append("=deleteboardmanager&_id=");
					result.Append(_dataRow2["ID"].ToString());
					result.Append("\">修改</a></td>");
				}
				result.Append("\r\n");
				if(!Convert.ToBool(_dataRow2["IsPassed"]))
				{
					result.Append("<td>审核中</td>");
				}
				result.Append("\r\n");
				result.Append("\r\n");
				_dataRow2=null;
			}
			else
			{
				result.Append("<td class=\"no\">×&nbsp;<a href=\"");
				result.Append(__actionUrl);
				result.Append("=addboardmanager&_userid=");
				result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
				result.Append("&_username=");
				result.Append(UrlEncode2());
				result.Append("\">修改</a></td>");
			}
		}
		private string UrlEncode2()
		{
			StringBuilder str=new StringBuilder();
			str.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString());
			return HttpUtility.UrlEncode(str.ToString());
		}
		/// <summary>
		/// Fills the page-link window and renders the pager. With more than ten pages, a window of
		/// ten is kept around the current page: with 20 pages, page 8 gives 4 to 13, page 17 gives
		/// 11 to 20, and page 3 gives 1 to 10. With ten or fewer pages, all of them are shown.
		/// First/previous and next/last links appear only beyond ten pages, and they are left out
		/// on the first and last page respectively. A single page prints no pager.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result)
		{
			if(_selectPaging1.PageCount>10)
			{
				if(_selectPaging1.PageNo>5)
				{
					if(_selectPaging1.PageNo+5<_selectPaging1.PageCount)
					{
						_selectPaging1PagingNo1BeginNo=_selectPaging1.PageNo-4;
						_selectPaging1PagingNo1EndNo=_selectPaging1PagingNo1BeginNo+9;
					}
					else
					{
						_selectPaging1PagingNo1EndNo=_selectPaging1.PageCount;
						_selectPaging1PagingNo1BeginNo=_selectPaging1PagingNo1EndNo-9;
					}
				}
				else
				{
					_selectPaging1PagingNo1BeginNo=1;
					_selectPaging1PagingNo1EndNo=10;
				}
			}
			else
			{
				_selectPaging1PagingNo1BeginNo=1;
				_selectPaging1PagingNo1EndNo=_selectPaging1.PageCount;
			}
			if(_selectPaging1.PageCount>1)
			{
				result.Append("\r\n");
				result.Append(@"<div class=""pager"">
");
				if(_selectPaging1.PageNo!=1 && _selectPaging1.PageCount>10)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno","1"));
					result.Append(@""">首页</a><a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
					result.Append(@""">上一页</a>");
				}
				result.Append("\r\n");
				_selectPaging1PagingNo1PL1No=_selectPaging1PagingNo1BeginNo;
				// Links before the current page run from the window start; the current page is
				// shown as a span, and the links after it run up to the window end.
				while(_selectPaging1PagingNo1PL1No<_selectPaging1.PageNo)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PL1No.ToString()));
					result.Append(@""">");
					result.Append(_selectPaging1PagingNo1PL1No.ToString());
					result.Append("</a>");
					_selectPaging1PagingNo1PL1No++;
				}
				result.Append(@"<span class=""current"">");
				result.Append(_selectPaging1.PageNo.ToString());
				result.Append("</span>");
				_selectPaging1PagingNo1PR1No=_selectPaging1.PageNo+1;
				while(_selectPaging1PagingNo1PR1No<=_selectPaging1PagingNo1EndNo)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PR1No.ToString()));
					result.Append(@""">");
					result.Append(_selectPaging1PagingNo1PR1No.ToString());
					result.Append("</a>");
					_selectPaging1PagingNo1PR1No++;
				}
				result.Append("\r\n");
				if(_selectPaging1.PageCount!=_selectPaging1.PageNo && _selectPaging1.PageCount>10)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
					result.Append(@""">下一页</a><a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
					result.Append(@""">尾页</a>");
				}
				result.Append("\r\n</div>\r\n");
			}
		}
		/// <summary>
		/// Returns the keyword HTML-encoded for the no-result tip, in the same way as HtmlEncode1.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder str=new StringBuilder();
			str.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(str.ToString());
		}
		/// <summary>
		/// Builds the member filter. It keeps the ids returned by Utility.GetMemberUserIDs for the
		/// board and accounts with IsPassed true. For a keyword that is not blank after trimming,
		/// it adds an AccountName LIKE match on %keyword%. Values are formatted by FieldValue for
		/// the hailiuserserver connection type.
		/// </summary>
		private string GetWhere()
		{
			ConnectionType connectionType=ConnectionPool.GetConnectionType("hailiuserserver");
			string where=null;
			int[] members=Utility.GetMemberUserIDs(int.Parse(QueryStringboardid),true);//贴吧会员只取通过审核的
			where="ID in("+FieldValue.Ints(connectionType,members)+")";
			where+=" and IsPassed="+FieldValue.Bool(connectionType,true);//账号通过审核
			if(!string.IsNullOrEmpty(_requestkeyword))
			{
				string _keyword=_requestkeyword.Trim();
				// A keyword of only spaces adds no condition, but Load and SelectPaging1 still
				// treat it as an active search in the crumb and the tip.
				if(_keyword!="")
				{
					where+=" and AccountName like "+FieldValue.String(connectionType,"%"+FieldValue.Format(connectionType,_keyword)+"%");
				}
			}
			return where;
		}
	}
}
