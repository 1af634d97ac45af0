/*
 * Builds the administrator-account list page as HTML in a StringBuilder, with a keyword search
 * box, sortable column headers, page-number links, a create or edit form, and per-row links to
 * open, close, reset the password of, or delete an account. A caller first fills the public
 * QueryString* and Form* fields from the request, then calls GenerateActivePage or
 * GenerateStaticPage. Both run Load, which merges query and form values, builds the base URLs,
 * then calls Control1 (application settings from application.config), Control2 (session or cookie
 * login, redirecting to the login page), Control3 (runs the requested _action through BLL.Action),
 * and finally appends the markup. GetUrl returns either a query string or, in static mode, a file
 * name, so the same link-building code serves both modes. The paging object and the edited row are
 * kept in fields and released by Dispose.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Data;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.AdminServer.BLL;
//校验登录的cookie格式为：账号,加密的账号
//_url:listaccount.ashx?id=1&keyword=全文搜索&pageno=1&order=createdate asc
//_idUrl:listaccount.ashx?id=1&keyword=全文搜索&pageno=1&order=createdate asc&
//_actionUrl:listaccount.ashx?id=1&keyword=全文搜索&pageno=1&order=createdate asc&_action=?
namespace LordaTor.AdminServer.Web.admin
{
	/// <summary>
	/// Holds all per-render state in fields: the order and paging values, branch flags, loop
	/// counters and action outcome. Result is cleared at each Load, so an instance renders one page
	/// at a time.
	/// </summary>
	public class listaccount:IDisposable
	{
		/// <summary>
		/// Every rendering method appends to this buffer. Both Generate methods return this same
		/// instance, and Load empties it first.
		/// </summary>
		public StringBuilder Result=new StringBuilder(18573);
		//请求的键
		public String QueryString_action;
		/// <summary>
		/// When set, the page highlights the matching row and shows the edit form for that account.
		/// It is read with int.Parse in several places, so a non-numeric value throws
		/// FormatException.
		/// </summary>
		public String QueryStringid;
		public String QueryStringorder;
		/// <summary>
		/// GetData treats "true" and "false" as an opened or closed filter; any other value, or
		/// null, lists all accounts.
		/// </summary>
		public String QueryStringisopened;
		/// <summary>
		/// GetData parses this with Int32.Parse when it is non-null; null means page 1.
		/// </summary>
		public String QueryStringpageno;
		//搜索
		public String QueryStringkeyword;
		//新增
		public String[] Formfullname;
		public String[] Formemail;
		//编辑
		public String[] Formkeyword;
		public String[] Formpageno;
		//参数
		private string _requestkeyword;
		private string _requestpageno;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Chooses whether GetUrl returns static file names (true) or "?"-prefixed query strings
		/// (false).
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Base URL without _action that ends in "_action", so appending "=updateaccount" gives a
		/// full link, as DataRow1 does.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Base URL without id that ends in "id". For example, with an empty directory path and
		/// order "Email asc" it is "listaccount.ashx?order=Email+asc&amp;id", and the rows append
		/// "=" plus the account ID.
		/// </summary>
		private string _idUrl;
		/// <summary>
		/// Base URL with every current parameter. Used as the search form action and as the backurl
		/// for the login redirect.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Set by DataPaging from GetData and released there after rendering, and again in Dispose.
		/// </summary>
		public DataPaging _dataPaging;
		/// <summary>
		/// Raw order text. Only its first comma-separated term drives the header arrows.
		/// </summary>
		private string _dataPagingOrder;
		private string _dataPagingOrderColumnName;
		private bool _dataPagingOrderIsAsc;
		/// <summary>
		/// Row index shared by the loop in DataPaging and both row renderers. Each renderer reads
		/// the row at this index, and the loop advances it.
		/// </summary>
		private int _dataPagingRows1RowIndex;
		/// <summary>
		/// Each _choose flag emulates a choose block: the first branch that matches sets it, so the
		/// later branches are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private bool _choose2IsBreak;
		/// <summary>
		/// The _dateFormat fields hold the converted date for each display branch, three per date
		/// column per row style.
		/// </summary>
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose3IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		private bool _choose4IsBreak;
		private bool _choose5IsBreak;
		private DateTime _dateFormat7;
		private DateTime _dateFormat8;
		private DateTime _dateFormat9;
		private bool _choose6IsBreak;
		private DateTime _dateFormat10;
		private DateTime _dateFormat11;
		private DateTime _dateFormat12;
		/// <summary>
		/// Bounds of the window of page numbers shown by DataPagingPagingNo1; both are inclusive.
		/// </summary>
		private int _dataPagingPagingNo1BeginNo;
		private int _dataPagingPagingNo1EndNo;
		/// <summary>
		/// Loop counters for the page links to the left (PL1) and right (PR1) of the current page.
		/// </summary>
		private int _dataPagingPagingNo1PL1No;
		private int _dataPagingPagingNo1PR1No;
		/// <summary>
		/// Edited account row from DataRow1. Dispose frees its table if rendering stopped before
		/// DataRow1 cleared it.
		/// </summary>
		private DataRow _dataRow1;
		/// <summary>
		/// Outcome of the action run by Control3. A true value shows _message inline; a false value
		/// with a message shows it in a dialog script.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// physicalApplicationPath prefixes application.config and is passed to the add and reset
		/// BLL calls; directoryPath prefixes listaccount.ashx in GetBaseUrl.
		/// </summary>
		public listaccount(string physicalApplicationPath,string directoryPath){
			//参数赋值
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		/// <summary>
		/// The finalizer path frees the same objects as an explicit Dispose.
		/// </summary>
		~listaccount(){
			Dispose(false);
		}
		/// <summary>
		/// Frees the paging object and the table behind the edited row, then nulls each field so a
		/// repeated call finds nothing to free.
		/// </summary>
		protected virtual void Dispose(bool isDisposing){
			//释放DataPaging
			if(_dataPaging!=null){
				_dataPaging.Dispose();
				_dataPaging=null;
			}
			if(_dataRow1!=null){
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		public void Dispose(){
			Dispose(true);
			// Resources are already freed, so the finalizer is no longer needed.
			GC.SuppressFinalize(this);
		}
		//使用内置方法生成活动页
		public StringBuilder GenerateActivePage(){
			// Active mode makes GetUrl return "?"-prefixed query strings, so links point back at
			// the handler.
			_isStaticMode=false;
			Load();
			return Result;
		}
		//生成静态文件
		public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension){
			//初始化文件名
			_isStaticMode=true;
			// With an explicit base name, GetUrl adds only the page number to file names; without
			// one, it adds every parameter after "listaccount".
			if(baseFileName!=null){
				//设置了文件名
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}
			else{
				//默认是listaccount
				_hasBaseFileName=false;
				_generateBaseFileName="listaccount";
			}
			// Appended only when GetUrl builds a whole name, meaning its key is null or its value
			// is non-null.
			_generateFileExtension=extension;
			Load();
			// Must follow Load, which sets _requestkeyword and _requestpageno. For example, with
			// no base name, id "5", page "2" and extension ".html", the result is
			// "listaccountid5pageno2.html".
			fileName=GetUrl(null,null);
			return Result;
		}
		/// <summary>
		/// Order matters. Request values are merged first because GetBaseUrl reads them. The URLs
		/// are built before Control2 because its login redirect uses _Url. Control3 runs before the
		/// markup, so the list and message reflect the action just taken.
		/// </summary>
		private void Load() {
			//取得数据
			if(QueryStringkeyword!=null){
				// Query value first; a posted value below overrides it.
				_requestkeyword=QueryStringkeyword;
			}
			if(Formkeyword!=null){
				_requestkeyword=string.Join(",",Formkeyword);
			}
			if(QueryStringpageno!=null){
				_requestpageno=QueryStringpageno;
			}
			if(Formpageno!=null){
				_requestpageno=string.Join(",",Formpageno);
			}
			//基准URL
			_Url=GetBaseUrl(null);
			//根据已有参数循环生成处理过的URL，用于js url的解析拼接
			_idUrl=GetBaseUrl("id")+"id";
			__actionUrl=GetBaseUrl("_action")+"_action";
			StringBuilder result=Result;
			// Clears output from any earlier Load on this instance.
			if(result.Length>0){
				result.Remove(0,result.Length);
			}
			// Control1 must run before Control2, which reads adminserverurl, the key and the
			// vector from application state.
			Control1(result);//程序
			//换行
			result.Append("\r\n");
			//判断登录，验证管理员账号
			Control2(result);//程序
			//换行
			result.Append("\r\n");
			//根据参数运行对应动作，获得执行结果后向下执行
			Control3(result);//程序
			result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>管理员账号</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script src=""js/utility.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
<table width=""100%"">
<tr>
<td align=""left"">
<h2>
");if (string.IsNullOrEmpty(_requestkeyword)) {
// Without a keyword the heading is plain text. With one, it becomes a link back to the unfiltered
// list followed by the search-result label.
result.Append(@"账号管理");
}
result.Append(@"
");if(!string.IsNullOrEmpty(_requestkeyword)){
result.Append(@"<a href=""listaccount.ashx"" target=""_self"">账号管理</a>&gt;&gt;搜索结果");
}
result.Append(@"
</h2>
</td>
<td align=""right""></td>
</tr>
</table>
<hr/>
<div class=""datagrid"">
");DataPaging(result);
// DataPaging has written either the search box, table and pager, or the empty-list notice.
result.Append(@"
</div>

<hr/>

");if(QueryStringid==null){
// Without an id, the blank create form is shown, posting to addaccount with pageno=0.
result.Append(@"
<form name=""account"" method=""post"" action=""?_action=addaccount&pageno=0"" onsubmit=""return CheckAccount();"">
<table>
<tr><td width=""50"">姓名:</td><td><input type=""text"" name=""fullname"" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td>邮箱:</td><td><input type=""text"" name=""email"" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");}
result.Append(@"

");if(QueryStringid!=null){
// With an id, DataRow1 writes the edit form, or the create form if no account has that ID.
result.Append(@"
");DataRow1(result);
result.Append(@"
");}
result.Append(@"

<div id=""message"">
");if(_actionResult&&!string.IsNullOrEmpty(_message)) {
// Success messages go into the message div; failures are written after the document as a
// ShowMessageDialog script.
result.Append(@"
提示:");result.Append(_message);
result.Append(@"
");}
result.Append(@"
</div>
</body>
</html>
");if(!_actionResult&&!string.IsNullOrEmpty(_message)) {
// A failed action with a message opens a dialog instead of the inline text.
result.Append(@"
<script>ShowMessageDialog(""提示"",""");result.Append(_message);
result.Append(@""");</script>
");}
result.Append(@"
");
		}
		//获得不包含指定键名的URL，用于拼接列表控制分页、排序等
		private string GetBaseUrl(string key){
			string url=_directoryPath+"listaccount.ashx?";
			// True until the first parameter is written, deciding whether an "&" must come before
			// the next one.
			bool fisrst=true;
			if(key!="id"&&QueryStringid!=null){
				fisrst=false;
				url+="id="+QueryStringid;
			}
			if(key!="order"&&QueryStringorder!=null){
				if(fisrst){
					fisrst=false;
					url+="order="+HttpUtility.UrlEncode(QueryStringorder);
				}
				else{
					url+="&"+"order="+HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			if(key!="isopened"&&QueryStringisopened!=null){
				if(fisrst){
					fisrst=false;
					url+="isopened="+HttpUtility.UrlEncode(QueryStringisopened);
				}
				else{
					url+="&"+"isopened="+HttpUtility.UrlEncode(QueryStringisopened);
				}
			}
			// Uses the merged keyword, so a keyword that was only posted still carries into links.
			if(key!="keyword"&&_requestkeyword!=null){
				if(fisrst){
					fisrst=false;
					url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
				}
				else{
					url+="&"+"keyword="+HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			if(key!="pageno"&&_requestpageno!=null){
				if(fisrst){
					fisrst=false;
					url+="pageno="+_requestpageno;
				}
				else{
					url+="&"+"pageno="+_requestpageno;
				}
			}
			// A trailing "&" is added only after at least one parameter; otherwise the URL ends in
			// "?".
			if(!fisrst){
				url+="&";
			}
			return url;
		}
		//若指定了key和value参数，则返回对应键名的url；若key和value为空，则返回静态页的文件名
		private string GetUrl(string key,string value){
			if(_isStaticMode){
				//静态文件名
				string fileName=_generateBaseFileName;
				// With a caller-given base name, only the page number is carried, taken from
				// QueryStringpageno rather than the merged _requestpageno.
				if(_hasBaseFileName){
					//手动指定文件名
					//处理分页参数
					if(key=="pageno"){
						// Page "1" is never added, so the first page shares the unpaged file name.
						if(value!=null&&value!="1"){
							fileName+="pageno"+value;
						}
					}
					else{
						if(!string.IsNullOrEmpty(QueryStringpageno)&&QueryStringpageno!="1"){
							fileName+="pageno"+QueryStringpageno;
						}
					}
				}
				else{
					//使用Request
					if(key=="id"){
						if(value!=null){
							fileName+="id"+value;
						}
					}
					else{
						if(!string.IsNullOrEmpty(QueryStringid)){
							fileName+="id"+QueryStringid;
						}
					}
					if(key=="order"){
						if(value!=null){
							fileName+="order"+HttpUtility.UrlEncode(value);
						}
					}
					else{
						if(!string.IsNullOrEmpty(QueryStringorder)){
							fileName+="order"+HttpUtility.UrlEncode(QueryStringorder);
						}
					}
					if(key=="isopened"){
						if(value!=null){
							fileName+="isopened"+HttpUtility.UrlEncode(value);
						}
					}
					else{
						if(!string.IsNullOrEmpty(QueryStringisopened)){
							fileName+="isopened"+HttpUtility.UrlEncode(QueryStringisopened);
						}
					}
					if(key=="keyword"){
						if(value!=null){
							fileName+="keyword"+HttpUtility.UrlEncode(value);
						}
					}
					else{
						if(!string.IsNullOrEmpty(_requestkeyword)){
							fileName+="keyword"+HttpUtility.UrlEncode(_requestkeyword);
						}
					}
					//处理分页参数
					if(key=="pageno"){
						if(value!=null&&value!="1"){
							fileName+="pageno"+value;
						}
					}
					else{
						if(!string.IsNullOrEmpty(_requestpageno)&&_requestpageno!="1"){
							fileName+="pageno"+_requestpageno;
						}
					}
				}
				//获取文件名
				if(key==null||value!=null){
					fileName+=_generateFileExtension;
				}
				return fileName;
			}
			// Same parameter order as in static mode. For example, with order "ID asc" and page
			// "3", GetUrl("pageno","4") gives "?order=ID+asc&pageno=4".
			string url="?";
			bool fisrst=true;
			if(key=="id"){
				//使用此key
				if(value!=null){
					fisrst=false;
					url+="id="+value;
				}
			}
			else{
				//使用原key
				if(QueryStringid!=null){
					fisrst=false;
					url+="id="+QueryStringid;
				}
			}
			if(key=="order"){
				//使用此key
				if(value!=null){
					if(fisrst){
						fisrst=false;
						url+="order="+HttpUtility.UrlEncode(value);
					}
					else{
						url+="&"+"order="+HttpUtility.UrlEncode(value);
					}
				}
			}
			else{
				//使用原key
				if(QueryStringorder!=null){
					if(fisrst){
						fisrst=false;
						url+="order="+HttpUtility.UrlEncode(QueryStringorder);
					}
					else{
						url+="&"+"order="+HttpUtility.UrlEncode(QueryStringorder);
					}
				}
			}
			if(key=="isopened"){
				//使用此key
				if(value!=null){
					if(fisrst){
						fisrst=false;
						url+="isopened="+HttpUtility.UrlEncode(value);
					}
					else{
						url+="&"+"isopened="+HttpUtility.UrlEncode(value);
					}
				}
			}
			else{
				//使用原key
				if(QueryStringisopened!=null){
					if(fisrst){
						fisrst=false;
						url+="isopened="+HttpUtility.UrlEncode(QueryStringisopened);
					}
					else{
						url+="&"+"isopened="+HttpUtility.UrlEncode(QueryStringisopened);
					}
				}
			}
			if(key=="keyword"){
				//使用此key
				if(value!=null){
					if(fisrst){
						fisrst=false;
						url+="keyword="+HttpUtility.UrlEncode(value);
					}
					else{
						url+="&"+"keyword="+HttpUtility.UrlEncode(value);
					}
				}
			}
			else{
				//使用原key
				if(_requestkeyword!=null){
					if(fisrst){
						fisrst=false;
						url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
					}
					else{
						url+="&"+"keyword="+HttpUtility.UrlEncode(_requestkeyword);
					}
				}
			}
			if(key=="pageno"){
				//使用此key
				if(value!=null){
					if(fisrst){
						fisrst=false;
						url+="pageno="+value;
					}
					else{
						url+="&"+"pageno="+value;
					}
				}
			}
			else{
				//使用原key
				if(_requestpageno!=null){
					if(fisrst){
						fisrst=false;
						url+="pageno="+_requestpageno;
					}
					else{
						url+="&"+"pageno="+_requestpageno;
					}
				}
			}
			return url;
		}
		/// <summary>
		/// Runs once per application: the adminserverfirstclienturl guard skips it after the first
		/// request stores that value. It reads the adminserver element of application.config, and
		/// if that element or one of its attributes is missing, the attribute reads throw
		/// NullReferenceException.
		/// </summary>
		private void Control1(StringBuilder result) {
						//初始化应用程序
			if(CurrentContext.GetApplication("adminserverfirstclienturl")==null){
				//初始化应用程序
				System.Xml.XmlDocument application=ConfigFile.Read(_physicalApplicationPath+"application.config");
				// The URL, key and vector are stored only if adminserverurl is absent, while
				// firstclienturl is stored whenever it is absent. For a request path
				// "/site/admin/listaccount.ashx", the stored URL is "/site/admin/../".
				if(CurrentContext.GetApplication("adminserverurl")==null){
					//生成程序根目录绝对URL
					string applicationUrl=System.Web.HttpContext.Current.Request.Url.AbsolutePath;
					//取得URL参数字符串前的部分(以?结束)
					if(applicationUrl.IndexOf('?')>-1){
						applicationUrl=applicationUrl.Substring(0,applicationUrl.IndexOf('?'));
					}
					//取得最后一个/号前的部分(以/结束)
					applicationUrl=applicationUrl.Substring(0,applicationUrl.LastIndexOf('/')+1);
					//获得上级目录绝对URL
					System.Web.HttpContext.Current.Application["adminserverurl"]=applicationUrl+@"../";
					System.Web.HttpContext.Current.Application["adminserverkey"]=application.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
					System.Web.HttpContext.Current.Application["adminservervector"]=application.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
				}
				System.Web.HttpContext.Current.Application["adminserverfirstclienturl"]=application.GetElementsByTagName("adminserver").Item(0).Attributes["firstclienturl"].Value;
			}
		}
		/// <summary>
		/// Ensures a logged-in session. Without the session account ID, it decrypts the "data"
		/// value of the adminserveraccount cookie using the application key and vector, splits it
		/// on commas into an account ID and a temporary operation password, and revalidates them
		/// with BLL.Action.ReLogin. Any failure leads to the login page, with the current URL as
		/// backurl.
		/// </summary>
		private void Control2(StringBuilder result) {
						//初始化变量，这个不能放在外面
			string reloginMessage=null;
			string[] cookieData=null;
			HttpCookie defaultHttpCookie;
			string cookieDomain;
			string accountFullName=null;
			int accountID;
			string temporaryOperationPassword;
			HttpCookie defaultHttpCookie1;
			string cookieDomain1;
			// Only a missing session takes the cookie path; an existing session goes straight to
			// the account check below.
			if(CurrentContext.GetSession("adminserveraccountid")==null){
				//没有取得session，说明还没有登录
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null){
					//在cookies中取到数据
					//取出数据然后解密
					cookieData=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector")).Split(new Char[]{','},StringSplitOptions.RemoveEmptyEntries);
					//判断cookie数据的解密信息是否通过
					if(cookieData==null||cookieData.Length < 2){
						//解密未通过，清除原cookie
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						//生成domain
						cookieDomain=System.Web.HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries).Length > 1?""+'.'+System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries)[System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries).Length-2]+'.'+System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries)[System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries).Length-1]:"";
						//在响应中定义Cookie对象
						defaultHttpCookie=new HttpCookie("adminserveraccount");
						// cookieDomain, computed just above, is "." plus the last two host labels
						// for a DNS host with at least two labels, e.g. "admin.example.com" gives
						// ".example.com". For an IP address or a single-label host it is "".
						defaultHttpCookie.Domain=cookieDomain;
						defaultHttpCookie.Path="/";
						// An empty cookie with the same name, path and domain replaces the
						// browser's copy. Response.Redirect(string) then ends the response, so the
						// parse of cookieData below is not reached on this path.
						defaultHttpCookie.Expires=System.DateTime.Now.AddDays(1);
						//统一设置
						defaultHttpCookie.HttpOnly=true;
						//设置
						System.Web.HttpContext.Current.Response.Cookies.Add(defaultHttpCookie);
						//跳转到验证
						System.Web.HttpContext.Current.Response.Redirect(@"../login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl")+@"admin/"+_Url.TrimEnd(new Char[]{'?'}).TrimEnd(new Char[]{'&'})));
					}
					//开始验证
					accountFullName=null;
					//将字符串转为整型
					accountID=Int32.Parse(cookieData[0]);
					//取得temporaryOperationPassword
					temporaryOperationPassword=cookieData[1];
					//解密通过，重新登录验证
					if(BLL.Action.ReLogin(ref reloginMessage,ref accountFullName,accountID,temporaryOperationPassword)){
						// Storing the ID and name in the session lets later requests skip the
						// cookie decryption.
						System.Web.HttpContext.Current.Session["adminserveraccountid"]=accountID;
						System.Web.HttpContext.Current.Session["adminserveraccountfullname"]=accountFullName;
					}
					else{
						//重新登录失败向登录页跳转
						//重新登录失败，清除原cookie
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						//生成domain
						cookieDomain1=System.Web.HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries).Length > 1?""+'.'+System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries)[System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries).Length-2]+'.'+System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries)[System.Web.HttpContext.Current.Request.Url.Host.Split(new Char[]{'.'},StringSplitOptions.RemoveEmptyEntries).Length-1]:"";
						//在响应中定义Cookie对象
						defaultHttpCookie1=new HttpCookie("adminserveraccount");
						// Same domain rule and empty replacement cookie as the invalid-cookie
						// branch above.
						defaultHttpCookie1.Domain=cookieDomain1;
						defaultHttpCookie1.Path="/";
						defaultHttpCookie1.Expires=System.DateTime.Now.AddDays(1);
						//统一设置
						defaultHttpCookie1.HttpOnly=true;
						//设置
						System.Web.HttpContext.Current.Response.Cookies.Add(defaultHttpCookie1);
						//跳转到验证
						System.Web.HttpContext.Current.Response.Redirect(@"../login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl")+@"admin/"+_Url.TrimEnd(new Char[]{'?'}).TrimEnd(new Char[]{'&'})));
					}
				}
				else{
					//没有取得cookies，说明没有登录，向登录页跳转
					System.Web.HttpContext.Current.Response.Redirect(@"../login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl")+@"admin/"+_Url.TrimEnd(new Char[]{'?'}).TrimEnd(new Char[]{'&'})));
				}
			}
			// Even with a valid session, only account ID 10001 stays on this page; any other ID is
			// sent to the login page. The session value is cast to int, so it must hold an int.
			if((int)CurrentContext.GetSession("adminserveraccountid")!=10001)
			{
				System.Web.HttpContext.Current.Response.Redirect(@"../login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("adminserverurl")+@"admin/"+_Url.TrimEnd(new Char[]{'?'}).TrimEnd(new Char[]{'&'})));
			}
		}
		/// <summary>
		/// Runs the requested action before the page is drawn. Open, close, reset-password and
		/// delete run only when the token query value equals the session token
		/// "listaccountactiontoken", which the row links embed. On a mismatch or an unknown action,
		/// _actionResult stays false and nothing is shown.
		/// </summary>
		private void Control3(StringBuilder result) {
			result.Append(@"
");if(QueryString_action!=null){
				//判断动作
				switch(QueryString_action) {
					case "addaccount":
						// The fullname and email form arrays must both be posted, since
						// String.Join rejects null arrays.
						_actionResult=BLL.Action.AddAccount(ref _message,_physicalApplicationPath,String.Join(",",Formfullname),String.Join(",",Formemail));
						break;
					case "updateaccount":
						// The edit form posts to __actionUrl, which keeps id in the URL, so
						// QueryStringid names the account being updated.
						_actionResult=BLL.Action.UpdateAccount(ref _message,Int32.Parse(QueryStringid),String.Join(",",Formfullname),String.Join(",",Formemail));
						break;
					case "openaccount":
						// The same session token is written into every open, close, reset and
						// delete link by the row renderers.
						if(HttpContext.Current.Request.QueryString["token"]==CurrentContext.GetSessionToken("listaccountactiontoken")){
							_actionResult=BLL.Action.OpenAccount(ref _message,Int32.Parse(QueryStringid));
						}
						break;
					case "closeaccount":
						if(HttpContext.Current.Request.QueryString["token"]==CurrentContext.GetSessionToken("listaccountactiontoken")){
							_actionResult=BLL.Action.CloseAccount(ref _message,Int32.Parse(QueryStringid));
						}
						break;
					case "resetloginpassword":
						if(HttpContext.Current.Request.QueryString["token"]==CurrentContext.GetSessionToken("listaccountactiontoken")){
							_actionResult=BLL.Action.ResetLoginPassword(ref _message,_physicalApplicationPath,Int32.Parse(QueryStringid));
						}
						break;
					case "deleteaccount":
						if(HttpContext.Current.Request.QueryString["token"]==CurrentContext.GetSessionToken("listaccountactiontoken")){
							_actionResult=BLL.Action.DeleteAccount(ref _message,Int32.Parse(QueryStringid));
						}
						break;
				}
			}
		}
		/// <summary>
		/// Loads the current page of accounts, works out the active sort column and direction, then
		/// writes either the search box, sortable table and pager, or a notice, which also includes
		/// the search box when a keyword was given. The paging object is disposed at the end.
		/// </summary>
		private void DataPaging(StringBuilder result) {
			//处理查询对象
			_dataPaging=GetData();
			//取得排序参数
			_dataPagingOrder="CreateDate asc";
			// Defaults to "CreateDate asc". A supplied order is URL-decoded before parsing.
			if(QueryStringorder!=null){
				_dataPagingOrder=QueryStringorder;
				_dataPagingOrder=HttpUtility.UrlDecode(_dataPagingOrder);
			}
			if(!string.IsNullOrEmpty(_dataPagingOrder)){
				// Only the first term counts. For example, "Email desc,ID asc" gives column
				// "email" and descending. A bare "Email" counts as ascending, while "ASC" in
				// capitals counts as descending because the comparison is case-sensitive.
				string[] order=_dataPagingOrder.Split(new Char[]{','},StringSplitOptions.None)[0].Split(new Char[]{' '},StringSplitOptions.None);
				_dataPagingOrderColumnName=order[0].ToLower();
				_dataPagingOrderIsAsc=order.Length==1 || order[1]=="asc";
			}
			// The table appears only when the query returned rows; otherwise the else branch
			// writes the empty-state notice.
			if(_dataPaging!=null&&_dataPaging.RowsCount>0){
				result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");result.Append(HttpUtility.HtmlAttributeEncode(_Url));
result.Append(@""">
<table>
<tr>
<td><input type=""text"" name=""keyword"" value=""");result.Append(HtmlEncode1());
result.Append(@""" size=""15"" maxlength=""30""/><button type=""submit"">搜索</button></td>
</tr>
</table>
</form>
</div>

<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""60"">");if(_dataPagingOrderColumnName=="id"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","ID desc"));
result.Append(@""">账号▲</a>");}
if(_dataPagingOrderColumnName=="id"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","ID"));
result.Append(@""">账号▼</a>");}
if(_dataPagingOrderColumnName!="id"){
result.Append(@"<a href=""");result.Append(GetUrl("order","ID asc"));
result.Append(@""">账号</a>");}
result.Append(@"</th>
<th width=""60"">");if(_dataPagingOrderColumnName=="fullname"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","FullName desc"));
result.Append(@""">姓名▲</a>");}
if(_dataPagingOrderColumnName=="fullname"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","FullName"));
result.Append(@""">姓名▼</a>");}
if(_dataPagingOrderColumnName!="fullname"){
result.Append(@"<a href=""");result.Append(GetUrl("order","FullName asc"));
result.Append(@""">姓名</a>");}
result.Append(@"</th>
<th>");if(_dataPagingOrderColumnName=="email"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","Email desc"));
result.Append(@""">邮箱▲</a>");}
if(_dataPagingOrderColumnName=="email"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","Email"));
result.Append(@""">邮箱▼</a>");}
if(_dataPagingOrderColumnName!="email"){
result.Append(@"<a href=""");result.Append(GetUrl("order","Email asc"));
result.Append(@""">邮箱</a>");}
result.Append(@"</th>
<th width=""60"">");if(_dataPagingOrderColumnName=="createdate"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","CreateDate desc"));
result.Append(@""">创建时间▲</a>");}
if(_dataPagingOrderColumnName=="createdate"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","CreateDate"));
result.Append(@""">创建时间▼</a>");}
if(_dataPagingOrderColumnName!="createdate"){
result.Append(@"<a href=""");result.Append(GetUrl("order","CreateDate asc"));
result.Append(@""">创建时间</a>");}
result.Append(@"</th>
<th width=""60"">");if(_dataPagingOrderColumnName=="logincount"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","LoginCount desc"));
result.Append(@""">登录次数▲</a>");}
if(_dataPagingOrderColumnName=="logincount"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","LoginCount"));
result.Append(@""">登录次数▼</a>");}
if(_dataPagingOrderColumnName!="logincount"){
result.Append(@"<a href=""");result.Append(GetUrl("order","LoginCount asc"));
result.Append(@""">登录次数</a>");}
result.Append(@"</th>
<th width=""60"">");if(_dataPagingOrderColumnName=="lastlogindate"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","LastLoginDate desc"));
result.Append(@""">最后登录▲</a>");}
if(_dataPagingOrderColumnName=="lastlogindate"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","LastLoginDate"));
result.Append(@""">最后登录▼</a>");}
if(_dataPagingOrderColumnName!="lastlogindate"){
result.Append(@"<a href=""");result.Append(GetUrl("order","LastLoginDate asc"));
result.Append(@""">最后登录</a>");}
result.Append(@"</th>
<th width=""100"">");if(_dataPagingOrderColumnName=="lastloginip"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","LastLoginIP desc"));
result.Append(@""">最后登录IP▲</a>");}
if(_dataPagingOrderColumnName=="lastloginip"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","LastLoginIP"));
result.Append(@""">最后登录IP▼</a>");}
if(_dataPagingOrderColumnName!="lastloginip"){
result.Append(@"<a href=""");result.Append(GetUrl("order","LastLoginIP asc"));
result.Append(@""">最后登录IP</a>");}
result.Append(@"</th>
<th width=""40"">");if(_dataPagingOrderColumnName=="isopened"&&_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","IsOpened desc"));
result.Append(@""">开通▲</a>");}
if(_dataPagingOrderColumnName=="isopened"&&!_dataPagingOrderIsAsc){
result.Append(@"<a href=""");result.Append(GetUrl("order","IsOpened"));
result.Append(@""">开通▼</a>");}
if(_dataPagingOrderColumnName!="isopened"){
result.Append(@"<a href=""");result.Append(GetUrl("order","IsOpened asc"));
result.Append(@""">开通</a>");}
result.Append(@"</th>
<th width=""60"">重置密码</th>
<th width=""50"">删除</th>
</tr>
</thead>
<tbody>
");_dataPagingRows1RowIndex=0;
while(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex){
result.Append(@"
");DataPagingRows1Row1(result);
_dataPagingRows1RowIndex++;
result.Append(@"
");if(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex){
DataPagingRows1Row2(result);
_dataPagingRows1RowIndex++;
}
result.Append(@"
");}
result.Append(@"
</tbody>
</table>

");DataPagingPagingNo1(result);
result.Append(@"

");
result.Append(@"
");
			}
			else{
				//还没有数据
				result.Append(@"
");if(!string.IsNullOrEmpty(_requestkeyword)){
result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");result.Append(HttpUtility.HtmlAttributeEncode(_Url));
result.Append(@""">
<table>
<tr>
<td>
<input type=""text"" name=""keyword"" value=""");result.Append(HtmlEncode2());
result.Append(@""" size=""15"" maxlength=""30""/><button type=""submit"">搜索</button>
</td>
</tr>
</table>
</form>
</div>
");}
result.Append(@"
<p class=""tip"">
");if(string.IsNullOrEmpty(_requestkeyword)) {
result.Append(@"暂时还没有管理员账号");
}
result.Append(@"
");if(!string.IsNullOrEmpty(_requestkeyword)) {
result.Append(@"没有找到“");result.Append(HtmlEncode3());
result.Append(@"”相关的管理员账号");
}
result.Append(@"
</p>
");
			}
			//释放资源
			if(_dataPaging!=null){
				// The page's rows have all been written, so the paging object is released here.
				_dataPaging.Dispose();
			}
		}
		/// <summary>
		/// Returns the keyword HTML-encoded for the search box value; a null keyword gives ""
		/// because appending null adds nothing.
		/// </summary>
		private string HtmlEncode1() {
			StringBuilder htmlBuilder=new StringBuilder();
			htmlBuilder.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(htmlBuilder.ToString());
		}
		/// <summary>
		/// Writes the plain (odd) row at _dataPagingRows1RowIndex. The row gets class "selected"
		/// when its ID equals the requested id.
		/// </summary>
		private void DataPagingRows1Row1(StringBuilder result) {
			result.Append(@"
");_choose1IsBreak=false;
			result.Append(@"
");if(!_choose1IsBreak){
				if(QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])) {
					_choose1IsBreak=true;
					result.Append("<tr class=\"selected\">");}
			}
			result.Append(@"
");if(!_choose1IsBreak){
				result.Append("<tr>");
			}
			result.Append(@"
");
			result.Append(@"
<td class=""title""><a href=""");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@""">");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"</a></td>
<td>");result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
result.Append(@"</td>
<td>");result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
result.Append(@"</td>
<td>
");_choose2IsBreak=false;
			result.Append(@"
");if(!_choose2IsBreak){
				// Dates from today show hour and minute, dates earlier this year show month-day,
				// and older dates show year-month-day. Month, day and year come from ToString, so
				// they are not zero-padded.
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetToday()){
					_choose2IsBreak=true;
					_dateFormat1=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat1!=null){
						result.Append(_dateFormat1.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat1.GetMinute(2));
					}
				}
			}
			result.Append(@"
");if(!_choose2IsBreak){
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()){
					_choose2IsBreak=true;
					_dateFormat2=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat2!=null){
						result.Append(_dateFormat2.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat2.Value.Day.ToString());
					}
				}
			}
			result.Append(@"
");if(!_choose2IsBreak){
				_dateFormat3=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat3!=null){
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append(@"
");
			result.Append(@"
</td>
<td>");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LoginCount"].ToString());
result.Append(@"</td>
<td>
");_choose3IsBreak=false;
			result.Append(@"
");if(!_choose3IsBreak){
				// LastLoginDate follows the same three-way rule as CreateDate.
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=DateTime.GetToday()){
					_choose3IsBreak=true;
					_dateFormat4=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
					if(_dateFormat4!=null){
						result.Append(_dateFormat4.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat4.GetMinute(2));
					}
				}
			}
			result.Append(@"
");if(!_choose3IsBreak){
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=DateTime.GetYearStartDate()){
					_choose3IsBreak=true;
					_dateFormat5=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
					if(_dateFormat5!=null){
						result.Append(_dateFormat5.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat5.Value.Day.ToString());
					}
				}
			}
			result.Append(@"
");if(!_choose3IsBreak){
				_dateFormat6=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat6!=null){
					result.Append(_dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}
			result.Append(@"
");
			result.Append(@"
&nbsp;
</td>
<td>");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginIP"].ToString());
result.Append(@"&nbsp;</td>
");if(Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
result.Append(@"<td class=""yes"">√");if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
result.Append(@"&nbsp;<a href=""");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=closeaccount&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@""">修改</a>");}
result.Append("</td>");}
result.Append(@"
");if(!Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
result.Append(@"<td class=""no"">×&nbsp;<a href=""");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=openaccount&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@""">修改</a></td>");}
result.Append(@"
<td><a href=""#"" onclick=""UrlActionConfirm('重置密码','");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=resetloginpassword&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@"')"">重置密码</a></td>
<td>");if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
result.Append(@"<a href=""#"" onclick=""UrlActionConfirm('删除','");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=deleteaccount&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@"')"">删除</a>");}
result.Append(@"</td>
</tr>
");
		}
		/// <summary>
		/// Same as DataPagingRows1Row1 but with the "stripe" class, and its own choose flags and
		/// date fields.
		/// </summary>
		private void DataPagingRows1Row2(StringBuilder result) {
			result.Append(@"
");_choose4IsBreak=false;
			result.Append(@"
");if(!_choose4IsBreak){
				if(QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])) {
					_choose4IsBreak=true;
					result.Append("<tr class=\"stripe selected\">");}
			}
			result.Append(@"
");if(!_choose4IsBreak){
				result.Append("<tr class=\"stripe\">");
			}
			result.Append(@"
");
			result.Append(@"
<td class=""title""><a href=""");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@""">");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"</a></td>
<td>");result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
result.Append(@"</td>
<td>");result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
result.Append(@"</td>
<td>
");_choose5IsBreak=false;
			result.Append(@"
");if(!_choose5IsBreak){
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetToday()){
					_choose5IsBreak=true;
					_dateFormat7=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat7!=null){
						result.Append(_dateFormat7.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat7.GetMinute(2));
					}
				}
			}
			result.Append(@"
");if(!_choose5IsBreak){
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()){
					_choose5IsBreak=true;
					_dateFormat8=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat8!=null){
						result.Append(_dateFormat8.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat8.Value.Day.ToString());
					}
				}
			}
			result.Append(@"
");if(!_choose5IsBreak){
				_dateFormat9=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat9!=null){
					result.Append(_dateFormat9.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat9.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat9.Value.Day.ToString());
				}
			}
			result.Append(@"
");
			result.Append(@"
</td>
<td>");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LoginCount"].ToString());
result.Append(@"</td>
<td>
");_choose6IsBreak=false;
			result.Append(@"
");if(!_choose6IsBreak){
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=DateTime.GetToday()){
					_choose6IsBreak=true;
					_dateFormat10=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
					if(_dateFormat10!=null){
						result.Append(_dateFormat10.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat10.GetMinute(2));
					}
				}
			}
			result.Append(@"
");if(!_choose6IsBreak){
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=DateTime.GetYearStartDate()){
					_choose6IsBreak=true;
					_dateFormat11=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
					if(_dateFormat11!=null){
						result.Append(_dateFormat11.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat11.Value.Day.ToString());
					}
				}
			}
			result.Append(@"
");if(!_choose6IsBreak){
				_dateFormat12=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat12!=null){
					result.Append(_dateFormat12.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat12.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat12.Value.Day.ToString());
				}
			}
			result.Append(@"
");
			result.Append(@"
&nbsp;
</td>
<td>");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginIP"].ToString());
result.Append(@"&nbsp;</td>
");if(Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
result.Append(@"<td class=""yes"">√");if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
result.Append(@"&nbsp;<a href=""");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=closeaccount&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@""">修改</a>");}
result.Append("</td>");}
result.Append(@"
");if(!Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
result.Append(@"<td class=""no"">×&nbsp;<a href=""");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=openaccount&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@""">修改</a></td>");}
result.Append(@"
<td><a href=""#"" onclick=""UrlActionConfirm('重置密码','");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=resetloginpassword&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@"')"">重置密码</a></td>
<td>");if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
result.Append(@"<a href=""#"" onclick=""UrlActionConfirm('删除','");result.Append(_idUrl);
result.Append("=");result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=deleteaccount&token=");result.Append(CurrentContext.GetSessionToken("listaccountactiontoken"));result.Append(@"')"">删除</a>");}
result.Append(@"</td>
</tr>
");
		}
		/// <summary>
		/// Picks a window of at most ten page numbers. With 20 pages: page 8 gives 3 to 12, page 18
		/// gives 11 to 20 because 18+4 is not below 20, and page 6 or lower gives 1 to 10. With ten
		/// or fewer pages, all pages are shown.
		/// </summary>
		private void DataPagingPagingNo1(StringBuilder result) {
			//处理从第几页开始显示，显示几条
			if(_dataPaging.PageCount>10){
				//满足显示要求,对指定页进行处理
				if(_dataPaging.PageNo>6){
					if(_dataPaging.PageNo+4<_dataPaging.PageCount){
						_dataPagingPagingNo1BeginNo=_dataPaging.PageNo-5;
						_dataPagingPagingNo1EndNo=_dataPagingPagingNo1BeginNo+9;
					}
					else{
						_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
						_dataPagingPagingNo1BeginNo=_dataPagingPagingNo1EndNo-9;
					}
				}
				else{
					_dataPagingPagingNo1BeginNo=1;
					_dataPagingPagingNo1EndNo=10;
				}
			}
			else{
				//不满足显示要求
				_dataPagingPagingNo1BeginNo=1;
				_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
			}
			//验证，大于1时才补足分页
			if(_dataPaging.PageCount>1){
				result.Append(@"
<div class=""pager"">
");if(_dataPaging.PageNo!=1 && _dataPaging.PageCount>10){
// The first-page and previous-page links appear only beyond ten pages and when not already on page
// 1.
result.Append(@"<a href=""");result.Append(GetUrl("pageno","1"));
result.Append(@""">首页</a><a href=""");result.Append(GetUrl("pageno",_dataPaging.PrevPageNo.ToString()));
result.Append(@""">上一页</a>");}
result.Append(@"
");_dataPagingPagingNo1PL1No=_dataPagingPagingNo1BeginNo;
// Links from the start of the window up to the page before the current one; the current page is
// then shown as a span without a link.
while(_dataPagingPagingNo1PL1No<_dataPaging.PageNo){
result.Append(@"<a href=""");result.Append(GetUrl("pageno",_dataPagingPagingNo1PL1No.ToString()));
result.Append(@""">");result.Append(_dataPagingPagingNo1PL1No.ToString());
result.Append(@"</a>");_dataPagingPagingNo1PL1No++;}
result.Append(@"<span class=""current"">");result.Append(_dataPaging.PageNo.ToString());
result.Append(@"</span>");_dataPagingPagingNo1PR1No=_dataPaging.PageNo+1;
// Links from the page after the current one through the end of the window.
while(_dataPagingPagingNo1PR1No<=_dataPagingPagingNo1EndNo){
result.Append(@"<a href=""");result.Append(GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString()));
result.Append(@""">");result.Append(_dataPagingPagingNo1PR1No.ToString());
result.Append(@"</a>");_dataPagingPagingNo1PR1No++;}
result.Append(@"
");if(_dataPaging.PageCount!=_dataPaging.PageNo && _dataPaging.PageCount>10){
// The next-page and last-page links appear only beyond ten pages and when not already on the last
// page.
result.Append(@"<a href=""");result.Append(GetUrl("pageno",_dataPaging.NextPageNo.ToString()));
result.Append(@""">下一页</a><a href=""");result.Append(GetUrl("pageno",_dataPaging.PageCount.ToString()));
result.Append(@""">尾页</a>");}
result.Append(@"
</div>
");
			}
		}
		/// <summary>
		/// Same encoding as HtmlEncode1, for the search box in the empty-result view.
		/// </summary>
		private string HtmlEncode2() {
			StringBuilder htmlBuilder=new StringBuilder();
			htmlBuilder.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(htmlBuilder.ToString());
		}
		/// <summary>
		/// Same encoding, for the keyword shown in the no-results message.
		/// </summary>
		private string HtmlEncode3() {
			StringBuilder htmlBuilder=new StringBuilder();
			htmlBuilder.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(htmlBuilder.ToString());
		}
		/// <summary>
		/// Looks up the account named by QueryStringid. If it is found, writes an edit form filled
		/// with its attribute-encoded name and email, posting to updateaccount, then frees the
		/// row's table at once. If it is not found, writes the create form instead.
		/// </summary>
		private void DataRow1(StringBuilder result) {
			_dataRow1=Utility.GetAccount(int.Parse(QueryStringid));
			if(_dataRow1!=null) {
				result.Append(@"
<form name=""account"" method=""post"" action=""");result.Append(__actionUrl);
result.Append(@"=updateaccount"" onsubmit=""return CheckAccount();"">
<table>
<tr><td width=""50"">姓名:</td><td><input type=""text"" name=""fullname"" value=""");result.Append(HttpUtility.HtmlAttributeEncode(_dataRow1["FullName"].ToString()));
result.Append(@""" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td>邮箱:</td><td><input type=""text"" name=""email"" value=""");result.Append(HttpUtility.HtmlAttributeEncode(_dataRow1["Email"].ToString()));
result.Append(@""" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">保存修改</button>&nbsp;<a href=""?pageno=0"" target=""_self"">新建账号</a></td></tr>
</table>
</form>
");
result.Append(@"
");_dataRow1.Table.Dispose();
_dataRow1=null;
			}else {
				result.Append(@"
<form name=""account"" method=""post"" action=""?_action=addaccount&pageno=0"" onsubmit=""return CheckAccount();"">
<table>
<tr><td width=""50"">姓名:</td><td><input type=""text"" name=""fullname"" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td>Email:</td><td><input type=""text"" name=""email"" maxlength=""50"" class=""textbox""/></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");
			}
		}
		/// <summary>
		/// Fetches ten accounts per page for the merged keyword and the raw order text. Passing
		/// isopened "true" or "false" adds the opened filter, any other value uses the unfiltered
		/// overload, and a missing pageno means page 1.
		/// </summary>
		private DataPaging GetData() {
			if(QueryStringisopened=="true"){
				return Utility.GetAccountPaging(true,_requestkeyword,QueryStringorder,10,(QueryStringpageno==null?1:Int32.Parse(QueryStringpageno)));
			}
			else if(QueryStringisopened=="false"){
				return Utility.GetAccountPaging(false,_requestkeyword,QueryStringorder,10,(QueryStringpageno==null?1:Int32.Parse(QueryStringpageno)));
			}
			else {
				return Utility.GetAccountPaging(_requestkeyword,QueryStringorder,10,(QueryStringpageno==null?1:Int32.Parse(QueryStringpageno)));
			}
		}
	}
}
