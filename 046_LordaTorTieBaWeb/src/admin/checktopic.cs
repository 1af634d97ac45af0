/*
 * Renders the admin page that lists forum topics still waiting for approval, five per page, and
 * lets a logged-in administrator run topic actions named in the query string. The caller fills the
 * public QueryString and Form fields, then calls GenerateActivePage or GenerateStaticPage; both
 * run Load, which writes the whole HTML document into Result. Load first caches server URLs in
 * application state, then makes sure the session holds an admin account, then runs the requested
 * action. Only after that does it query and render the pending list, the pager and, when an id is
 * given, a pending reply of that topic. Query and row fields are shared by the rendering helpers
 * and released once each block is written, with Dispose as a fallback.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
namespace LordaTor.TieBa.Web.admin
{
	/// <summary>
	/// Disposable because it can hold a paging result and several DataRow tables between rendering
	/// steps.
	/// </summary>
	public class checktopic
		:IDisposable
	{
		/// <summary>
		/// Output buffer for the whole page, filled by Load and handed back by both Generate
		/// methods. The initial capacity only reserves space; it does not limit the page size.
		/// </summary>
		public StringBuilder Result=new StringBuilder(12396);
		/// <summary>
		/// Name of the action to run before rendering, matched in Control3; null means no action.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Topic id that the action applies to. When it is null, the pass, unpass and delete
		/// actions use the posted Formid values instead.
		/// </summary>
		public string QueryString_id;
		/// <summary>
		/// Requested sort order, such as "Title desc". It is validated in BeginSelectPaging1 and
		/// carried into every link that GetBaseUrl and GetUrl build.
		/// </summary>
		public string QueryStringselectpaging1order;
		/// <summary>
		/// Requested page number as text; a negative value makes BeginSelectPaging1 pick a random
		/// page.
		/// </summary>
		public string QueryStringselectpaging1pageno;
		/// <summary>
		/// Topic id whose row is marked in the list and whose pending reply is shown below it.
		/// </summary>
		public string QueryStringid;
		/// <summary>
		/// Values of the posted checkboxes named "id" from the list form, used for the bulk pass,
		/// unpass and delete actions.
		/// </summary>
		public string[] Formid;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode;
		private string _generateFileExtension;
		private string _idUrl;
		/// <summary>
		/// Link prefix ending in "_action", so a caller only appends "=name" to form an action URL.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Current page URL with its parameters, used as the back URL for the login and account
		/// links.
		/// </summary>
		private string _Url;
		private LordaTor.DBUtility.Connection _connectionhailitieba;
		/// <summary>
		/// Paging result for the current page of pending topics, set by BeginSelectPaging1 and
		/// disposed at the end of SelectPaging1.
		/// </summary>
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		/// <summary>
		/// Index of the row being rendered; the row and encoding helpers read it, so it must not
		/// move while a row is being written.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		private DataRow _dataRow1;
		/// <summary>
		/// Set once a date branch has written output, so the later branches of the same cell are
		/// skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private DataRow _dataRow2;
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		/// <summary>
		/// First and last page numbers of the pager window, computed in SelectPaging1PagingNo1.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		private DataRow _selectRow1;
		private bool _choose3IsBreak;
		private bool _choose4IsBreak;
		private bool _choose5IsBreak;
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// Only stores the paths and takes a connection from the pool named "hailitieba"; no page
		/// work happens until a Generate method is called.
		/// </summary>
		public checktopic(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
			_connectionhailitieba=LordaTor.DBUtility.ConnectionPool.GetConnection("hailitieba");
		}
		~checktopic()
		{
			Dispose(false);
		}
		/// <summary>
		/// Disposes whichever paging result and row tables are still held, for example when
		/// rendering stopped partway. Normal rendering has already nulled them, so a second call
		/// does nothing. The finalizer and the public Dispose both run this same cleanup.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_selectPaging1!=null)
			{
				_selectPaging1.Dispose();
				_selectPaging1=null;
			}
			if(_dataRow1!=null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			if(_dataRow2!=null)
			{
				_dataRow2.Table.Dispose();
				_dataRow2=null;
			}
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
		/// Renders for a live request; GetUrl then builds "checktopic.ashx?..." links.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// Renders for a static file. GetUrl turns links into file names, and fileName is the name
		/// for the current parameters with the given extension appended.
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
		/// The order of steps matters. The URL fields come first because Control2 uses _Url as its
		/// back URL. Control1 must run before Control2 because Control2 reads the key, vector and
		/// server URL that Control1 caches. Control3 runs before SelectPaging1 so the list already
		/// reflects the action just taken.
		/// </summary>
		private void Load()
		{
			_Url=GetBaseUrl(null);
			// GetBaseUrl("_action") matches no parameter name, so the order, page and id
			// parameters all stay in the action link.
			__actionUrl=GetBaseUrl("_action")+"_action";
			_idUrl=GetBaseUrl("id")+"id";
			StringBuilder result=this.Result;
			// Clears output from an earlier call, so one instance can render more than once.
			if(result.Length>0)
			{
				result.Remove(0,result.Length);
			}

Control1(result);
			result.Append(@"
");

Control2(result);
			result.Append(@"
");

Control3(result);
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>示例贴吧 1.5</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
");

Control4(result);
			result.Append(@"
<div class=""tab"">
<ul>
<li class=""first""></li>
<li><a href=""index.ashx"" target=""_self"">贴吧</a></li>
<li class=""divide"">|</li>
<li><a href=""listalltopic.ashx"" target=""_self"">贴吧看点</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboard.ashx"" target=""_self"">审核贴吧创建</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""checktopic.ashx"" target=""_self"">审核主题</a></li>
<li class=""divide"">|</li>
<li><a href=""checkreply.ashx"" target=""_self"">审核回复</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboardmember.ashx"" target=""_self"">审核会员申请</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboardmanager.ashx"" target=""_self"">审核吧主申请</a></li>
<li class=""divide"">|</li>
<li><a href=""listboard.ashx"" target=""_self"">权限设置</a></li>
<li class=""divide"">|</li>
");

			// Extra settings link for the account whose id is 10001. The cast assumes Control2 has
			// already stored an int in the session.
			if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
			{
				result.Append(@"
<li><a href=""setting.ashx"" target=""_self"">基本设置</a></li>
<li class=""divide"">|</li>
");
			}
			result.Append(@"
</ul>
</div>

");

SelectPaging1(result);
			result.Append(@"

");
			// The reply preview appears only when an id was requested.
			if(QueryStringid!=null)
			{
				result.Append(@"
");

SelectRow1(result);
				result.Append(@"
");
			}
			result.Append(@"

<div id=""message"">
");
			// A successful action shows its message inline inside the message div.
			if(_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append(@"
提示:");
				result.Append(_message);
				result.Append(@"
");
			}
			result.Append(@"
</div>
</body>
</html>
");
			// A failed action with a message is reported through a script dialog appended after
			// the closing html tag.
			if(!_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append(@"
<script>ShowMessageDialog(""提示"",""");
				result.Append(_message);
				result.Append(@""");</script>
");
			}
		}
		/// <summary>
		/// Builds "&lt;directory&gt;checktopic.ashx?" plus each non-empty current parameter except
		/// the one named by key, and ends with "&amp;" when anything was added so the caller can
		/// append its own "name=value". For example, with order "Title desc", page 2 and key "id",
		/// the result is
		/// "...checktopic.ashx?selectpaging1order=Title+desc&amp;selectpaging1pageno=2&amp;". With
		/// no parameters it stays "...checktopic.ashx?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"checktopic.ashx?";
			bool isFirstParameter=true;
			if(key!="selectpaging1order"&&!string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				isFirstParameter=false;
				url+="selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
			}
			if(key!="selectpaging1pageno"&&!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if(isFirstParameter)
				{
					isFirstParameter=false;
					url+="selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
				else
				{
					url+="&selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
			}
			if(key!="id"&&!string.IsNullOrEmpty(QueryStringid))
			{
				if(isFirstParameter)
				{
					isFirstParameter=false;
					url+="id="+QueryStringid;
				}
				else
				{
					url+="&id="+QueryStringid;
				}
			}
			if(!isFirstParameter)
			{
				url+="&";
			}
			return url;
		}
		/// <summary>
		/// Builds a link in which key gets value and the other current parameters keep their
		/// values.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			// In static mode, names and values are joined into one file name with no separators.
			// For example, page 3 with no other parameters gives "checktopicselectpaging1pageno3"
			// plus the extension.
			if(_isStaticMode)
			{
				url="checktopic";
				if(key=="selectpaging1order")
				{
					url+="selectpaging1order"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					url+="selectpaging1order"+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				if(key=="selectpaging1pageno")
				{
					url+="selectpaging1pageno"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					url+="selectpaging1pageno"+QueryStringselectpaging1pageno;
				}
				if(key=="id")
				{
					url+="id"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringid))
				{
					url+="id"+QueryStringid;
				}
				url+=_generateFileExtension;
				return url;
			}
			// In live mode the link is relative and has no directory prefix, unlike GetBaseUrl.
			// The sort order is URL-encoded, but the page and id values are appended as they are.
			url="checktopic.ashx?";
			bool isFirstParameter=true;
			if(key=="selectpaging1order")
			{
				isFirstParameter=false;
				url+="selectpaging1order="+HttpUtility.UrlEncode(value);
			}
			else if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				isFirstParameter=false;
				url+="selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
			}
			if(key=="selectpaging1pageno")
			{
				if(isFirstParameter)
				{
					isFirstParameter=false;
					url+="selectpaging1pageno="+value;
				}
				else
				{
					url+="&selectpaging1pageno="+value;
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if(isFirstParameter)
				{
					isFirstParameter=false;
					url+="selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
				else
				{
					url+="&selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
			}
			if(key=="id")
			{
				if(isFirstParameter)
				{
					isFirstParameter=false;
					url+="id="+value;
				}
				else
				{
					url+="&id="+value;
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringid))
			{
				if(isFirstParameter)
				{
					isFirstParameter=false;
					url+="id="+QueryStringid;
				}
				else
				{
					url+="&id="+QueryStringid;
				}
			}
			return url;
		}
		/// <summary>
		/// Runs only until "htiebaadminurl" is set in application state; that key is stored last,
		/// after the others.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("htiebaadminurl")==null)
			{
				string url=HttpContext.Current.Request.Url.AbsoluteUri;
				if(url.IndexOf('?')>-1)
				{
					url=url.Substring(0,url.IndexOf('?'));
				}
				url=url.Substring(0,url.LastIndexOf('/')+1);
				XmlDocument applicationXml=ConfigFile.Read(_physicalApplicationPath+"application.config");
				// The next-client URL is read again whenever it is missing, even if the server
				// URL, key and vector were already cached.
				if(CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("adminserverurl")==null)
					{
						string serverUrl=applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl=="")
						{
							serverUrl=url+@"../";
						}
						else if(serverUrl[0]=='/')
						{
							string host=url.Substring(url.IndexOf("://")+3);
							serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf("://")<0)
						{
							serverUrl=url+@"../"+serverUrl;
						}
						HttpContext.Current.Application["adminserverurl"]=serverUrl;
						HttpContext.Current.Application["adminserverkey"]=applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"]=applicationXml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("userserverurl")==null)
					{
						string serverUrl=applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl=="")
						{
							serverUrl=url+@"../";
						}
						else if(serverUrl[0]=='/')
						{
							string host=url.Substring(url.IndexOf("://")+3);
							serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf("://")<0)
						{
							serverUrl=url+@"../"+serverUrl;
						}
						HttpContext.Current.Application["userserverurl"]=serverUrl;
						HttpContext.Current.Application["userserverkey"]=applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=applicationXml.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("advertisementserverurl")==null)
				{
					string serverUrl=applicationXml.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(serverUrl=="")
					{
						serverUrl=url+@"../";
					}
					else if(serverUrl[0]=='/')
					{
						string host=url.Substring(url.IndexOf("://")+3);
						serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
					}
					else if(serverUrl.IndexOf("://")<0)
					{
						serverUrl=url+@"../"+serverUrl;
					}
					HttpContext.Current.Application["advertisementserverurl"]=serverUrl;
				}
				// The forum front-end URL is set to the parent of the admin directory.
				if(CurrentContext.GetApplication("htiebaurl")==null)
				{
					HttpContext.Current.Application["htiebaurl"]=url+@"../";
				}
				HttpContext.Current.Application["htiebaadminurl"]=url;
			}
		}
		/// <summary>
		/// Restores the admin login when the session has no account id. Any other path ends in a
		/// redirect to the login server, with this page as the back URL.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						// Decrypts the cookie, then sends the same data with the current time
						// appended, re-encrypted, to the login server's relogin action. The
						// request uses a 10 second timeout.
						string data=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						string send=Security.AESEncrypt(data+@","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						string response=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+@"login.ashx?_action=relogin&data="+send,10000,Encoding.UTF8);
						// A non-empty reply carries the account id as its first comma field. The
						// account name is the first non-empty comma field of the decrypted cookie.
						if(response!="")
						{
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(response.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"]=data.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// An empty reply replaces the "adminserveraccount" cookie with an
							// empty value under the application path and sends the user to login.
							HttpCookie removeCookie=new HttpCookie("adminserveraccount");
							removeCookie.Path=HttpContext.Current.Request.ApplicationPath;
							removeCookie.Expires=System.DateTime.Now.AddDays(1);
							removeCookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(removeCookie);
							// Strips the trailing "?" or "&" left by GetBaseUrl. For example,
							// "dir/checktopic.ashx?" becomes "dir/checktopic.ashx", and the admin
							// base URL is put in front of it.
							string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+@"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
						}
					}
					catch
					{
						HttpCookie removeCookie=new HttpCookie("adminserveraccount");
						removeCookie.Path=HttpContext.Current.Request.ApplicationPath;
						removeCookie.Expires=System.DateTime.Now.AddDays(1);
						removeCookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(removeCookie);
						string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+@"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
					}
				}
				else
				{
					string backUrl=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+@"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl")+backUrl));
				}
			}
		}
		/// <summary>
		/// Runs at most one business action. The action sets _actionResult and fills _message
		/// through the ref argument. An unknown action leaves both untouched, so nothing is
		/// reported.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append(@"
");
			if(QueryString_action!=null)
			{
				switch(QueryString_action)
				{
					case("recommendtopic"):
						_actionResult=LordaTor.TieBa.BLL.Action.RecommendTopic(ref _message,int.Parse(QueryString_id));
						break;
					case("cancelrecommendtopic"):
						_actionResult=LordaTor.TieBa.BLL.Action.CancelRecommendTopic(ref _message,int.Parse(QueryString_id));
						break;
					case("elitetopic"):
						_actionResult=LordaTor.TieBa.BLL.Action.EliteTopic(ref _message,int.Parse(QueryString_id));
						break;
					case("cancelelitetopic"):
						_actionResult=LordaTor.TieBa.BLL.Action.CancelEliteTopic(ref _message,int.Parse(QueryString_id));
						break;
					case("settopicboardtopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.SetTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("canceltopicboardtopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.CancelTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("inctopicboardtopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.IncTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("dectopicboardtopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.DecTopicBoardTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("settopictopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.SetTopicTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("canceltopictopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.CancelTopicTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("inctopictopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.IncTopicTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("dectopictopnumber"):
						_actionResult=LordaTor.TieBa.BLL.Action.DecTopicTopNumber(ref _message,int.Parse(QueryString_id));
						break;
					case("opentopic"):
						_actionResult=LordaTor.TieBa.BLL.Action.OpenTopic(ref _message,int.Parse(QueryString_id));
						break;
					case("closetopic"):
						_actionResult=LordaTor.TieBa.BLL.Action.CloseTopic(ref _message,int.Parse(QueryString_id));
						break;
					case("passtopic"):
						// A single-row link passes "_id". The toolbar buttons post the checked
						// ids, so the query id is absent and Formid is used.
						if(QueryString_id!=null)
						{
							_actionResult=LordaTor.TieBa.BLL.Action.PassTopic(ref _message,int.Parse(QueryString_id));
						}
						else
						{
							_actionResult=LordaTor.TieBa.BLL.Action.PassTopic(ref _message,Convert.ToInt(Formid));
						}
						break;
					case("unpasstopic"):
						if(QueryString_id!=null)
						{
							_actionResult=LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message,int.Parse(QueryString_id));
						}
						else
						{
							_actionResult=LordaTor.TieBa.BLL.Action.UnPassTopic(ref _message,Convert.ToInt(Formid));
						}
						break;
					case("deletetopic"):
						if(QueryString_id!=null)
						{
							_actionResult=LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message,int.Parse(QueryString_id));
						}
						else
						{
							_actionResult=LordaTor.TieBa.BLL.Action.DeleteTopic(ref _message,Convert.ToInt(Formid));
						}
						break;
					default:
						break;
				}
			}
		}
		/// <summary>
		/// Writes the account bar with the session account name and links to the advertisement,
		/// user and admin servers. Only account 10001 gets the administrator list link.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			result.Append(@"<div id=""accountbar"">
<b>");
			result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append(@"</b>|<a href=""../index.ashx"" target=""_blank"">贴吧首页</a>|<a href=""#"" onclick=""ShowUrlDialog('广告','");
			result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
			result.Append(@"admin/listadvertisement.ashx');"">广告</a>");
			if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
			{
				result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('管理员','");
				result.Append(CurrentContext.GetApplicationString("adminserverurl"));
				result.Append(@"admin/listaccount.ashx');"">管理员</a>");
			}
			result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('用户','");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append(@"admin/listaccount.ashx');"">用户</a>|<a href=""");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			// The password and exit links both carry this page's full URL as the back URL.
			result.Append(@"updateaccountpassword.ashx?backurl=");
			result.Append(UrlEncode1());
			result.Append(@""" target=""_top"">修改密码</a>|<a href=""");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append(@"login.ashx?_action=exit&backurl=");
			result.Append(UrlEncode2());
			result.Append(@""" target=""_top"">退出</a>
&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=""http://www.examplesoft.example"" target=""_blank"">示例软件</a>
</div>");
		}
		/// <summary>
		/// Returns the URL-encoded absolute URL of this page: the admin base URL followed by _Url
		/// without its trailing "?" or "&amp;". UrlEncode2 builds the same value.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder url=new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			url.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
			return HttpUtility.UrlEncode(url.ToString());
		}
		private string UrlEncode2()
		{
			StringBuilder url=new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			url.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
			return HttpUtility.UrlEncode(url.ToString());
		}
		/// <summary>
		/// Renders the pending-topic grid, or a short tip when BeginSelectPaging1 gets no paging
		/// result.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{
			if(BeginSelectPaging1())
			{
				result.Append(@"
<div class=""datagrid"">
<form name=""list"" method=""post"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""10""></th>
<th><input type=""checkbox"" onclick=""SelectAll(this,'id')""/>");
				// Each column header links in a cycle. Ascending links to desc, descending links
				// to the bare column name (which parses as ascending), and an unsorted column
				// links to asc. Only one of the three conditions is true for a column, so one link
				// is written.
				if(_selectPaging1OrderColumnName=="title"&&_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Title desc"));
					result.Append(@""">主题名称▲</a>");
				}
				if(_selectPaging1OrderColumnName=="title"&&!_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Title"));
					result.Append(@""">主题名称▼</a>");
				}
				if(_selectPaging1OrderColumnName!="title")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Title asc"));
					result.Append(@""">主题名称</a>");
				}
				result.Append(@"</th>
<th width=""100"">");
				if(_selectPaging1OrderColumnName=="boardid"&&_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","BoardID desc"));
					result.Append(@""">所属贴吧▲</a>");
				}
				if(_selectPaging1OrderColumnName=="boardid"&&!_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","BoardID"));
					result.Append(@""">所属贴吧▼</a>");
				}
				if(_selectPaging1OrderColumnName!="boardid")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","BoardID asc"));
					result.Append(@""">所属贴吧</a>");
				}
				result.Append(@"</th>
<th width=""100"">");
				if(_selectPaging1OrderColumnName=="author"&&_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Author desc"));
					result.Append(@""">作者▲</a>");
				}
				if(_selectPaging1OrderColumnName=="author"&&!_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Author"));
					result.Append(@""">作者▼</a>");
				}
				if(_selectPaging1OrderColumnName!="author")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","Author asc"));
					result.Append(@""">作者</a>");
				}
				result.Append(@"</th>
<th width=""70"">");
				if(_selectPaging1OrderColumnName=="id"&&_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","ID desc"));
					result.Append(@""">发表时间▲</a>");
				}
				if(_selectPaging1OrderColumnName=="id"&&!_selectPaging1OrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","ID"));
					result.Append(@""">发表时间▼</a>");
				}
				if(_selectPaging1OrderColumnName!="id")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1order","ID asc"));
					result.Append(@""">发表时间</a>");
				}
				result.Append(@"</th>
<th width=""100"">审核</th>
</tr>
</thead>
<tbody>
");
				// Each pass writes up to two rows: the plain style, then the "thread_alt" style if
				// another row exists. This alternates the row shading. The index is advanced after
				// each row helper because the helpers read it.
				_selectPaging1Rows1RowIndex=0;
				while(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
				{
					result.Append(@"
");

SelectPaging1Rows1Row1(result);
					_selectPaging1Rows1RowIndex++;
					result.Append(@"
");
					if(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
					{

SelectPaging1Rows1Row2(result);
						_selectPaging1Rows1RowIndex++;
					}
					result.Append(@"
");
				}
				result.Append(@"
</tbody>
</table>
</form>
");

// The pager needs _selectPaging1, so it must run before the paging result is disposed just below.
SelectPaging1PagingNo1(result);
				result.Append(@"
<div class=""toolbar"">
<button type=""button"" onclick=""document.list.action='");
				// The toolbar buttons set the form action to "<prefix>_action=passtopic" or
				// unpasstopic, so the checked ids are posted with no "_id" in the query.
				result.Append(__actionUrl);
				result.Append(@"=passtopic';FormActionConfirm('审核(通过)');"">选中主题审核通过</button>
<button type=""button"" onclick=""document.list.action='");
				result.Append(__actionUrl);
				result.Append(@"=unpasstopic';FormActionConfirm('审核(不通过)');"">选中主题审核不通过</button>
</div>
</div>
");
				result.Append(@"
");
				_selectPaging1.Dispose();
				_selectPaging1=null;
			}
			else
			{
				result.Append(@"<p class=""tip"">暂时没有待审核的主题</p>");
			}
		}
		/// <summary>
		/// Loads one page of topics whose IsPassed is false. The order is checked against a fixed
		/// set of columns before it reaches the SQL builder.
		/// </summary>
		private bool BeginSelectPaging1()
		{
			LordaTor.DBUtility.Connection con=_connectionhailitieba;
			string from="Topic";
			string columns="Title,BoardID,Author,ID,userid,createdate";
			string where="IsPassed="+LordaTor.DBUtility.FieldValue.Bool(con.Type,false);
			_selectPaging1Order="ID asc";
			if(QueryStringselectpaging1order!=null)
			{
				_selectPaging1Order=QueryStringselectpaging1order.ToString();
				_selectPaging1Order=HttpUtility.UrlDecode(_selectPaging1Order);
			}
			if(!string.IsNullOrEmpty(_selectPaging1Order))
			{
				// Only the part before the first comma is split on spaces. For example, "Author
				// desc" gives column "author" with ascending false, and "title" alone counts as
				// ascending.
				string[] temp=_selectPaging1Order.Split(new char[]{','},StringSplitOptions.None)[0].Split(new char[]{' '},StringSplitOptions.None);
				_selectPaging1OrderColumnName=temp[0].ToLower();
				_selectPaging1OrderIsAsc=temp.Length==1||temp[1]=="asc";
				// Falls back to "ID asc" for more than one sort key, more than two words, a column
				// outside title, boardid, author and id, or a direction other than lowercase "asc"
				// or "desc". For example, "Title ASC" falls back.
				if(_selectPaging1Order.IndexOf(',')>-1||temp.Length>2||Array.IndexOf(new string[]{"title","boardid","author","id"},_selectPaging1OrderColumnName)<0||(temp.Length==2&&temp[1]!="asc"&&temp[1]!="desc"))
				{
					_selectPaging1Order="ID asc";
					_selectPaging1OrderColumnName="id";
					_selectPaging1OrderIsAsc=true;
				}
			}
			_selectPaging1Order=LordaTor.DBUtility.SqlString.FormatOrder(con.Type,_selectPaging1Order);
			bool distinct=false;
			// Five topics per page.
			int pageSize=5;
			int pageNo=1;
			if(QueryStringselectpaging1pageno!=null)
			{
				pageNo=int.Parse(QueryStringselectpaging1pageno.ToString());
			}
			string getRecordCountFromAndWhere=LordaTor.DBUtility.SqlString.SelectValue(con.Type,from,@"count(ID)",where,"","");
			int recordCount=con.SelectInt(getRecordCountFromAndWhere);
			// A negative page number picks a random page. For example, 12 records give 12/5 = 2
			// with remainder 2, so pageCount is 3, and a random page is drawn with bounds 1 and 4.
			// One page or none gives page 1.
			if(pageNo<0)
			{
				int pageCount=recordCount/pageSize;
				if(recordCount%pageSize>0)
				{
					pageCount++;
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
			// The total count is passed to the paging query so it can place the requested page,
			// with ID as the key column.
			string getPagingFromAndWhere=LordaTor.DBUtility.SqlString.SelectPaging(con.Type,from,columns,where,_selectPaging1Order,distinct,pageSize,pageNo,recordCount,keyColumnName);
			_selectPaging1=con.SelectPaging(getPagingFromAndWhere,recordCount,pageNo,pageSize);
			return _selectPaging1!=null;
		}
		/// <summary>
		/// Writes one plain-style row for the current index. It contains the marker, a checkbox and
		/// a title link, the board, the author, a creation time and the single-row pass and unpass
		/// links.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			result.Append(@"
<tr>
<td>");
			// A green arrow marks the row whose ID equals the requested id.
			if(QueryStringid!=null&&int.Parse(QueryStringid)==System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
			{
				result.Append(@"<font color=""green"">▶</font>");
			}
			result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@"""/><a href=""");
			result.Append(_idUrl);
			result.Append(@"=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@""" target=""_self"">");
			result.Append(HtmlEncode1());
			result.Append(@"</a></td>
<td>");

DataRow1(result);
			result.Append(@"</td>
<td><a href=""../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
			result.Append(@""" target=""_blank"">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
			result.Append(@"</a></td>
<td>
");
			// The three date branches act like a switch, and the first match wins. A topic created
			// today shows hour:minute. One created earlier this year shows month-day, such as
			// "3-5". Anything older shows year-month-day.
			_choose1IsBreak=false;
			result.Append(@"
");
			if(!_choose1IsBreak&&Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
			{
				_choose1IsBreak=true;
				_dateFormat1=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat1!=null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append(@"
");
			if(!_choose1IsBreak&&Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
			{
				_choose1IsBreak=true;
				_dateFormat2=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat2!=null)
				{
					result.Append(_dateFormat2.Value.Month);
					result.Append("-");
					result.Append(_dateFormat2.Value.Day);
				}
			}
			result.Append(@"
");
			if(!_choose1IsBreak)
			{
				_dateFormat3=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat3!=null)
				{
					result.Append(_dateFormat3.Value.Year);
					result.Append("-");
					result.Append(_dateFormat3.Value.Month);
					result.Append("-");
					result.Append(_dateFormat3.Value.Day);
				}
			}
			result.Append(@"
");
			result.Append(@"
</td>
<td>
<a href=""#"" onclick=""UrlActionConfirm('审核(通过)','");
			result.Append(__actionUrl);
			result.Append(@"=passtopic&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@"')"">通过</a> / <a href=""#"" onclick=""UrlActionConfirm('审核(不通过)','");
			result.Append(__actionUrl);
			result.Append(@"=unpasstopic&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@"')"">不通过</a>
</td>
</tr>
");
		}
		/// <summary>
		/// Encodes the title of the current row, so it must be called before the row index moves
		/// on.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		/// <summary>
		/// Looks up the topic's board and writes a link to its topic list. If there is no board,
		/// the cell stays empty.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1=LordaTor.TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
			if(_dataRow1!=null)
			{
				result.Append(@"<a href=""../listtopic.ashx?boardid=");
				result.Append(_dataRow1["ID"].ToString());
				result.Append(@""" target=""_blank"">");
				result.Append(HtmlEncode2());
				result.Append(@"</a>");
				// The board name is read by HtmlEncode2 from _dataRow1, so the table is released
				// only after it has been written.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		private string HtmlEncode2()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_dataRow1["BoardName"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		/// <summary>
		/// Same output as SelectPaging1Rows1Row1 apart from the "thread_alt" row class. It keeps
		/// its own flag and date fields.
		/// </summary>
		private void SelectPaging1Rows1Row2(StringBuilder result)
		{
			result.Append(@"
<tr class=""thread_alt"">
<td>");
			if(QueryStringid!=null&&int.Parse(QueryStringid)==System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
			{
				result.Append(@"<font color=""green"">▶</font>");
			}
			result.Append(@"</td>
<td class=""title""><input type=""checkbox"" name=""id"" value=""");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@"""/><a href=""");
			result.Append(_idUrl);
			result.Append(@"=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@""" target=""_self"">");
			result.Append(HtmlEncode3());
			result.Append(@"</a></td>
<td>");

DataRow2(result);
			result.Append(@"</td>
<td><a href=""../user.ashx?id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["UserID"].ToString());
			result.Append(@""" target=""_blank"">");
			result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString()));
			result.Append(@"</a></td>
<td>
");
			_choose2IsBreak=false;
			result.Append(@"
");
			if(!_choose2IsBreak&&Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday())
			{
				_choose2IsBreak=true;
				_dateFormat4=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat4!=null)
				{
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			result.Append(@"
");
			if(!_choose2IsBreak&&Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate())
			{
				_choose2IsBreak=true;
				_dateFormat5=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat5!=null)
				{
					result.Append(_dateFormat5.Value.Month);
					result.Append("-");
					result.Append(_dateFormat5.Value.Day);
				}
			}
			result.Append(@"
");
			if(!_choose2IsBreak)
			{
				_dateFormat6=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat6!=null)
				{
					result.Append(_dateFormat6.Value.Year);
					result.Append("-");
					result.Append(_dateFormat6.Value.Month);
					result.Append("-");
					result.Append(_dateFormat6.Value.Day);
				}
			}
			result.Append(@"
");
			result.Append(@"
</td>
<td>
<a href=""#"" onclick=""UrlActionConfirm('审核(通过)','");
			result.Append(__actionUrl);
			result.Append(@"=passtopic&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@"')"">通过</a> / <a href=""#"" onclick=""UrlActionConfirm('审核(不通过)','");
			result.Append(__actionUrl);
			result.Append(@"=unpasstopic&_id=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append(@"')"">不通过</a>
</td>
</tr>
");
		}
		/// <summary>
		/// Encodes the title of the current row for the alternate row.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		/// <summary>
		/// Board lookup for the alternate row. HtmlEncode4 reads _dataRow2 before the table is
		/// released.
		/// </summary>
		private void DataRow2(StringBuilder result)
		{
			_dataRow2=LordaTor.TieBa.BLL.Utility.GetBoard(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["BoardID"]));
			if(_dataRow2!=null)
			{
				result.Append(@"<a href=""../listtopic.ashx?boardid=");
				result.Append(_dataRow2["ID"].ToString());
				result.Append(@""" target=""_blank"">");
				result.Append(HtmlEncode4());
				result.Append(@"</a>");
				_dataRow2.Table.Dispose();
				_dataRow2=null;
			}
		}
		private string HtmlEncode4()
		{
			StringBuilder url=new StringBuilder();
			url.Append(_dataRow2["BoardName"].ToString());
			return HttpUtility.HtmlEncode(url.ToString());
		}
		/// <summary>
		/// Chooses a window of at most ten page numbers. With ten pages or fewer, all pages are
		/// shown. With more pages: pages 1 to 10 while PageNo is at most 5, PageNo-4 to PageNo+5 in
		/// the middle, and the last ten near the end. For example, with 20 pages, page 8 shows 4 to
		/// 13, and page 17 shows 11 to 20 because 17+5 is not less than 20.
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
			// With a single page the pager is omitted.
			if(_selectPaging1.PageCount>1)
			{
				result.Append(@"
<div class=""pager"">
");
				// First and previous links appear only with more than ten pages and when not on
				// page 1. Next and last follow the same rule for the final page.
				if(_selectPaging1.PageNo!=1&&_selectPaging1.PageCount>10)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno","1"));
					result.Append(@""">首页</a><a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
					result.Append(@""">上一页</a>");
				}
				result.Append(@"
");
				_selectPaging1PagingNo1PL1No=_selectPaging1PagingNo1BeginNo;
				while(_selectPaging1PagingNo1PL1No<_selectPaging1.PageNo)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PL1No.ToString()));
					result.Append(@""">");
					result.Append(_selectPaging1PagingNo1PL1No.ToString());
					result.Append(@"</a>");
					_selectPaging1PagingNo1PL1No++;
				}
				result.Append(@"<span class=""current"">");
				result.Append(_selectPaging1.PageNo.ToString());
				result.Append(@"</span>");
				_selectPaging1PagingNo1PR1No=_selectPaging1.PageNo+1;
				while(_selectPaging1PagingNo1PR1No<=_selectPaging1PagingNo1EndNo)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PR1No.ToString()));
					result.Append(@""">");
					result.Append(_selectPaging1PagingNo1PR1No.ToString());
					result.Append(@"</a>");
					_selectPaging1PagingNo1PR1No++;
				}
				result.Append(@"
");
				if(_selectPaging1.PageCount!=_selectPaging1.PageNo&&_selectPaging1.PageCount>10)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
					result.Append(@""">下一页</a><a href=""");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
					result.Append(@""">尾页</a>");
				}
				result.Append(@"
</div>
");
			}
		}
		/// <summary>
		/// Shows the image, media, link and text of a pending reply of the requested topic, each
		/// only when its field is non-empty. The row table is released at the end.
		/// </summary>
		private void SelectRow1(StringBuilder result)
		{
			if(BeginSelectRow1())
			{
				result.Append(@"
<div style=""clear:both""><hr/></div>
<div class=""replycontent"">
");
				if(_selectRow1["ImageUrl"].ToString()!=@"")
				{
					result.Append(@"
");
					_choose3IsBreak=false;
					result.Append(@"
");
					// Paths starting with "upload/" are stored relative to the site root, so "../"
					// is put in front of them from this admin directory. Any other value is used
					// as it is.
					if(!_choose3IsBreak&&_selectRow1["ImageUrl"].ToString().StartsWith(@"upload/"))
					{
						_choose3IsBreak=true;
						result.Append(@"<img src=""../");
						result.Append(UrlAttribute(_selectRow1["ImageUrl"].ToString()));
						result.Append(@"""/>");
					}
					result.Append(@"
");
					if(!_choose3IsBreak)
					{
						result.Append(@"<img src=""");
						result.Append(UrlAttribute(_selectRow1["ImageUrl"].ToString()));
						result.Append(@"""/>");
					}
					result.Append(@"
");
					result.Append(@"
<br/>
");
				}
				result.Append(@"
");
				if(_selectRow1["MediaUrl"].ToString()!=@"")
				{
					result.Append(@"
");
					_choose4IsBreak=false;
					result.Append(@"
");
					// Uploaded media gets allowscriptaccess "always", while other media gets
					// "never".
					if(!_choose4IsBreak&&_selectRow1["MediaUrl"].ToString().StartsWith(@"upload/"))
					{
						_choose4IsBreak=true;
						result.Append(@"<embed src=""../");
						result.Append(UrlAttribute(_selectRow1["MediaUrl"].ToString()));
						result.Append(@""" autostart=""false"" wmode=""opaque"" allowfullscreen=""true"" allowscriptaccess=""always"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>");
					}
					result.Append(@"
");
					if(!_choose4IsBreak)
					{
						result.Append(@"<embed src=""");
						result.Append(UrlAttribute(_selectRow1["MediaUrl"].ToString()));
						result.Append(@""" autostart=""false"" wmode=""opaque"" allowfullscreen=""true"" allowscriptaccess=""never"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>");
					}
					result.Append(@"
");
					result.Append(@"
<br/>
");
				}
				result.Append(@"
");
				if(_selectRow1["LinkUrl"].ToString()!=@"")
				{
					result.Append(@"
");
					_choose5IsBreak=false;
					result.Append(@"
");
					if(!_choose5IsBreak&&_selectRow1["LinkUrl"].ToString().StartsWith(@"upload/"))
					{
						_choose5IsBreak=true;
						result.Append(@"<a href=""../");
						result.Append(UrlAttribute(_selectRow1["LinkUrl"].ToString()));
						result.Append(@""" target=""_blank"">");
						result.Append(HttpUtility.HtmlEncode(_selectRow1["LinkUrl"].ToString()));
						result.Append(@"</a>");
					}
					result.Append(@"
");
					if(!_choose5IsBreak)
					{
						result.Append(@"<a href=""");
						result.Append(UrlAttribute(_selectRow1["LinkUrl"].ToString()));
						result.Append(@""" target=""_blank"">");
						result.Append(HttpUtility.HtmlEncode(_selectRow1["LinkUrl"].ToString()));
						result.Append(@"</a>");
					}
					result.Append(@"
");
					result.Append(@"
<br/>
");
				}
				result.Append(@"
");
				if(_selectRow1["Content"].ToString()!=@"")
				{
					result.Append(@"
<div>");
					// The text is HTML-encoded first, and only then are CRLF pairs turned into
					// line breaks and spaces into non-breaking spaces, so the inserted markup is
					// not escaped.
					result.Append(HttpUtility.HtmlEncode(_selectRow1["Content"].ToString()).Replace("\r\n","<br/>").Replace(" ","&nbsp;"));
					result.Append(@"</div>
<br/>
");
				}
				result.Append(@"
</div>
");
				_selectRow1.Table.Dispose();
				_selectRow1=null;
			}
		}
		/// <summary>
		/// Returns "#" when the URL has a scheme other than http, https or ftp before any "/", "?"
		/// or "#". For example, "mailto:x" gives "#", while "upload/a.png" and "a/b:c" count as
		/// relative. Every other URL is returned attribute-encoded.
		/// </summary>
		private static string UrlAttribute(string url)
		{
			int colon=url.IndexOf(':');
			int separator=url.IndexOfAny(new char[]{'/','?','#'});
			if(colon>-1&&(separator<0||colon<separator))
			{
				string scheme=url.Substring(0,colon).Trim().ToLowerInvariant();
				if(scheme!=Uri.UriSchemeHttp&&scheme!=Uri.UriSchemeHttps&&scheme!=Uri.UriSchemeFtp)
				{
					return "#";
				}
			}
			return HttpUtility.HtmlAttributeEncode(url);
		}
		/// <summary>
		/// Loads a Reply row for the requested topic whose IsPassed is false. An empty order means
		/// no particular row is preferred when several match.
		/// </summary>
		private bool BeginSelectRow1()
		{
			LordaTor.DBUtility.Connection con=_connectionhailitieba;
			string from="Reply";
			string columns="imageurl,mediaurl,linkurl,content";
			string where="topicid="+LordaTor.DBUtility.FieldValue.Int(con.Type,int.Parse(QueryStringid))+" and IsPassed="+LordaTor.DBUtility.FieldValue.Bool(con.Type,false);
			string order="",keyColumnName="ID";
			string getRowFromAndWhere=LordaTor.DBUtility.SqlString.SelectRow(con.Type,from,columns,where,order,keyColumnName);
			_selectRow1=con.SelectRow(getRowFromAndWhere);
			return _selectRow1!=null;
		}
	}
}
