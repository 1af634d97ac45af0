/*
 * Renders the admin HTML page that lists one site's articles in the recycle bin, and can restore
 * or permanently delete them. The caller fills the public QueryString and Form fields, then calls
 * GenerateActivePage or GenerateStaticPage, and both run Load. Load clears the shared Result
 * buffer. It caches server URLs in Application state, makes sure the session is authenticated,
 * checks that the account may manage the site, and then loads the site row. With that row it runs
 * any requested action and writes the paged list. The action runs before the list is queried, so
 * the rendered rows and the message already reflect a restore or delete.
 */
using System;
using System.Text;

using System.Web;

using System.Xml;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// Implements IDisposable so the site row's table and the paging object can be released. Result
	/// is one buffer that each Load clears, so every generate call returns the same StringBuilder
	/// instance with new content.
	/// </summary>
	public class listdeletedarticle:IDisposable
	{
		#region QueryStringField
			/// <summary>
			/// When set, Load stores it in the "site" cookie under "listtab". When null, no
			/// channelid is given and the cookie already holds "2", Load redirects to the quote
			/// list instead.
			/// </summary>
			public string QueryString_tab;// //tab 1,2
			/// <summary>
			/// Carried into every self-link by GetBaseUrl and GetUrl, and compared with the
			/// per-site channel stored in the "site" cookie by Control1_Action.
			/// </summary>
			public string QueryStringchannelid;// //表单传值
			/// <summary>
			/// Parsed with int.Parse by the permission check, GetData, the actions and the channel
			/// lookups, so a page request needs it present and numeric or those calls throw.
			/// </summary>
			public string QueryStringsiteid;// //表单传值
			/// <summary>
			/// Read only by Control1_Action. It is written to the cookie after
			/// QueryStringchannelid, so when both are set its value is the one kept.
			/// </summary>
			public string QueryString_channelid;// //表单传值
			/// <summary>
			/// Only "undeletedarticle" and "deletearticle" do anything in Control3_Action; any
			/// other value falls through the switch with no effect.
			/// </summary>
			public string QueryString_action;// //执行操作
			/// <summary>
			/// A single article id. When set, the action uses it instead of Formid, and the row
			/// with that ID gets the "selected" class.
			/// </summary>
			public string QueryStringid;// //表单传值
			/// <summary>
			/// "1", "2" and "3" pick the image, media and other queries in GetData. Any other value
			/// lists all articles, but the header only prints type links for null, empty, "1", "2"
			/// or "3".
			/// </summary>
			public string QueryStringtype;// //类型
			/// <summary>
			/// Passed unchanged to the paging query and repeated in the generated links.
			/// </summary>
			public string QueryStringorder;// //排序方式
			/// <summary>
			/// GetData parses it as the page to fetch and uses page 1 when it is null.
			/// </summary>
			public string QueryStringpageno;// 
			/// <summary>
			/// Posted ids used by both actions when QueryStringid is null.
			/// </summary>
			public string[] Formid;// //多项操作
			/// <summary>
			/// If present, Load joins it with commas into _requestpageno, overriding
			/// QueryStringpageno because it is assigned second.
			/// </summary>
			public string[] Formpageno;// 
		#endregion
		#region ClassField
			/// <summary>
			/// Used only when building links. GetData reads QueryStringpageno, so a posted page
			/// number changes the links but not which page is fetched.
			/// </summary>
			private string _requestpageno=null;// //表单传值页码备份
		#endregion
		#region System.Action.ClassField
			/// <summary>
			/// Appended to the request's directory URI in Control1_Action to form the default
			/// server and cms URLs.
			/// </summary>
			private string _applicationPath=null;
			private string _physicalApplicationPath=null;
			/// <summary>
			/// Prefix that GetBaseUrl puts before "listdeletedarticle.ashx?".
			/// </summary>
			private string _directoryPath=null;
			/// <summary>
			/// Selects the file-name branch of GetUrl instead of the query-string branch.
			/// </summary>
			private bool _isStaticMode=false;
			/// <summary>
			/// True only when GenerateStaticPage received a base name; GetUrl then encodes only the
			/// page number into the name.
			/// </summary>
			private bool _hasBaseFileName=false;
			private string _generateBaseFileName=null;
			private string _generateFileExtension=null;
			/// <summary>
			/// Set by Load to a self-link ending in "id", "_action", "type" or the bare base, so
			/// the HTML appends "=" and a value directly.
			/// </summary>
			private string _idUrl;
			private string __actionUrl;
			private string _typeUrl;
			private string _Url;
		#endregion
		#region TemplateField
		#region DataRow1Field
			/// <summary>
			/// The site row from GetSite. DataRow1_Action disposes its table after rendering, and
			/// Dispose covers the case where rendering stopped early.
			/// </summary>
			private System.Data.DataRow _dataRow1=null;
		#endregion
		#region DataPaging1Field
			/// <summary>
			/// Created by GetData. DataPaging1_Action disposes it after writing the list but leaves
			/// the reference in the field.
			/// </summary>
			public DataPaging _dataPaging=null;
			private string _dataPagingOrder=null;
		#endregion
		#region DataPagingRows1Row1Field
			/// <summary>
			/// Index of the row being rendered. The row methods and their encode helpers all read
			/// the current row through it.
			/// </summary>
			private int _dataPagingRows1RowIndex=0;
			#region Choose1Field
				/// <summary>
				/// Makes the Choose1 branches act like if/else: the first one that matches sets it,
				/// and later branches test it.
				/// </summary>
				private bool _choose1IsBreak=false;
				#region Choose2Field
					private bool _choose2IsBreak=false;
					#region DateFormat1Field
						/// <summary>
						/// Holds CreateDate for the "created today" branch.
						/// </summary>
						private LordaTor.DateTime _dateFormat1;
					#endregion
					#region DateFormat2Field
						private LordaTor.DateTime _dateFormat2;
					#endregion
					#region DateFormat3Field
						private LordaTor.DateTime _dateFormat3;
					#endregion
				#endregion
			#endregion
		#endregion
		#region DataPagingRows1Row2Field
			#region Choose3Field
				private bool _choose3IsBreak=false;
				#region Choose4Field
					private bool _choose4IsBreak=false;
					#region DateFormat4Field
						private LordaTor.DateTime _dateFormat4;
					#endregion
					#region DateFormat5Field
						private LordaTor.DateTime _dateFormat5;
					#endregion
					#region DateFormat6Field
						private LordaTor.DateTime _dateFormat6;
					#endregion
				#endregion
			#endregion
		#endregion
		#region DataPagingPagingNo1Field
			/// <summary>
			/// Window of page numbers shown by the pager; DataPaging1PagingNo1_Action sets it.
			/// </summary>
			private int _dataPagingPagingNo1BeginNo=0;
			private int _dataPagingPagingNo1EndNo=0;
			private int _dataPagingPagingNo1PL1No=0;
			private int _dataPagingPagingNo1PR1No=0;
		#endregion
		#endregion
		#region Control3Field
			#region ActionField
				/// <summary>
				/// The site row's Mode. With 1 the list shows WEB and WAP preview links, with 2 WEB
				/// only, with 3 WAP only, and with any other value no preview column.
				/// </summary>
				private int _siteMode;
				/// <summary>
				/// After a successful action with a message, the message is shown in the message
				/// div. After a failed action with a message, it is shown through a
				/// ShowMessageDialog script instead.
				/// </summary>
				private bool _actionResult=false;
				private string _message=null;
			#endregion
		#endregion
		/// <summary>
		/// Output buffer shared by every render method, which append to it in order; Load empties
		/// it first.
		/// </summary>
		public StringBuilder Result=new StringBuilder(18441);
		#region MethodIndex
			//Construct
			public listdeletedarticle(string applicationPath,string physicalApplicationPath,string directoryPath){
				// Stores the paths used later for building URLs and reading application.config;
				// nothing is rendered until a generate method is called.
				this._applicationPath=applicationPath;
				this._physicalApplicationPath=physicalApplicationPath;
				this._directoryPath=directoryPath;
			}
			/// <summary>
			/// Finalizer path; releases the same resources as Dispose.
			/// </summary>
			~listdeletedarticle(){
				this.Dispose(false);
			}
			/// <summary>
			/// Releases the site row's DataTable and the paging object if they are still held, then
			/// clears the fields so a second call does nothing.
			/// </summary>
			protected virtual void Dispose(bool isDisposing){
				if(this._dataRow1!=null){
					this._dataRow1.Table.Dispose();
					this._dataRow1=null;
				}
				if(this._dataPaging!=null){
					this._dataPaging.Dispose();
					this._dataPaging=null;
				}
			}
			public void Dispose(){
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
			//Default
			public StringBuilder GenerateActivePage(){
				// Dynamic mode makes GetUrl return "?name=value" query strings for the pager
				// links.
				this._isStaticMode=false;
				Load();
				return this.Result;
			}
			//Custom
			public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension){
				// Static mode makes the pager links and the returned fileName file names rather
				// than query strings.
				this._isStaticMode=true;
				if(baseFileName!=null){
					this._hasBaseFileName=true;
					this._generateBaseFileName=baseFileName;
				}else{
					this._hasBaseFileName=false;
					// Without a base name, GetUrl concatenates every set parameter name and value
					// after this default.
					this._generateBaseFileName="listdeletedarticle";
				}
				this._generateFileExtension=extension;
				Load();
				// GetUrl(null,null) names the page itself. With no base name, siteid 5 and
				// extension ".html", it gives "listdeletedarticlesiteid5.html".
				fileName=this.GetUrl(null,null);
				return this.Result;
			}
			//Load
			private void Load(){
				//获取表单传值
					if(this.QueryStringpageno!=null){
						// Keeps the requested page so the self-links can repeat it.
						this._requestpageno=this.QueryStringpageno;
					}
					if(this.Formpageno!=null){
						this._requestpageno=String.Join(",",this.Formpageno);
					}
				// Must run after _requestpageno is set because GetBaseUrl reads it. Example with
				// directory "admin/", siteid 5 and type 1: _typeUrl becomes
				// "admin/listdeletedarticle.ashx?siteid=5&type".
				this._Url=GetBaseUrl(null);
				this._typeUrl=GetBaseUrl("type")+"type";
				this.__actionUrl=GetBaseUrl("_action")+"_action";
				this._idUrl=GetBaseUrl("id")+"id";
				StringBuilder result=this.Result;
				// Clears output left over from an earlier call on the same instance.
				if(result.Length>0){
					result.Remove(0,result.Length);
				}
				#region CookieList
						// Saves the chosen tab in the "site" cookie for 100 days, scoped to the
						// application path.
						if(this.QueryString_tab!=null){
							HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
							if(cookie==null){
								cookie=new HttpCookie("site");
							}
							cookie.Path=HttpContext.Current.Request.ApplicationPath;
							cookie.Expires=System.DateTime.Now.AddDays(100);
							cookie["listtab"]=this.QueryString_tab;
							HttpContext.Current.Response.Cookies.Add(cookie);
						}else {
							// Response.Redirect with only a URL ends the response, so the rest of
							// Load does not run.
							if(this.QueryStringchannelid==null&&CurrentContext.GetCookie("site","listtab")=="2"){
								HttpContext.Current.Response.Redirect("listdeletedquote.ashx?siteid="+this.QueryStringsiteid);
							}
						}
				#endregion
				result.Append(@"
"	);
				// Runs before Control2_Action because Control2 reads adminserverurl,
				// adminserverkey and adminservervector from Application state, which Control1
				// fills on first use.
				Control1_Action(result);
				result.Append(@"
"	);
				// Either leaves adminserveraccountid in the session or ends the response, so the
				// int cast in the permission check below has a value to cast.
				Control2_Action(result);
				result.Append(@"
"	);
				// Account id 10001 skips the ExistsManager check. Any other account must be a
				// manager of the requested site, or the response ends here.
				if((int)CurrentContext.GetSession("adminserveraccountid")!=10001&& !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(this.QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid"))){
					result.Append(@"
没有权限
"	);
					// Response.End stops the request, so the appends after it and the list
					// rendering never run.
					HttpContext.Current.Response.End();
					result.Append(@"
"	);
				}
				result.Append(@"
"	);
				DataRow1_Action(result);
				result.Append(@"
"	);
			}
			//DataRow
			#region DataRow.1
				private void DataRow1_Action(StringBuilder result){
					// If no site row comes back, nothing more is appended and the page body stays
					// empty.
					this._dataRow1=LordaTor.CMS.BLL.Utility.GetSite(int.Parse(this.QueryStringsiteid));
					#region Head1 //HTML
						if(this._dataRow1 !=null){
							result.Append(@"
"	);
							result.Append(@"
"	);
							this._siteMode=System.Convert.ToInt32(this._dataRow1["Mode"]);
							result.Append(@"
"	);
							// Runs the requested action before DataPaging1_Action queries the
							// list, so restored or deleted articles already drop out of the rows.
							Control3_Action(result);
									result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""js/utility.js""></script>
</head>
<body>
<table width=""100%"">
<tr>
<td align=""left""><h2>"	);
									// The site's FullName, HTML-encoded, becomes the page heading.
									result.Append(HtmlEncode1());
									result.Append(		@"</h2></td>
<td align=""right"">
<label>显示:</label><b>文章</b>/<a href=""listdeletedquote.ashx?_tab=2&siteid="	);
									result.Append(this.QueryStringsiteid);
									result.Append(		@""" target=""_self"">引用</a>&nbsp;
<label>类型:</label>"	);
									// Each of the four type blocks prints the current type in bold
									// and links to the others. The "unlimited" link is _typeUrl
									// with nothing after it.
									if(this.QueryStringtype==null||this.QueryStringtype==""){
									result.Append(@"<b>不限</b>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=1"" target=""_self"">图片</a>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=2"" target=""_self"">音视频</a>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=3"" target=""_self"">附件</a>"	);
									}
									if(this.QueryStringtype=="1"){
									result.Append(	@"<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@""" target=""_self"">不限</a>/<b>图片</b>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=2"" target=""_self"">音视频</a>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=3"" target=""_self"">附件</a>"	);
									}
									if(this.QueryStringtype=="2"){
									result.Append(	@"<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@""" target=""_self"">不限</a>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=1"" target=""_self"">图片</a>/<b>音视频</b>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=3"" target=""_self"">附件</a>"	);
									}
									if(this.QueryStringtype=="3"){
									result.Append(	@"<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@""" target=""_self"">不限</a>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=1"" target=""_self"">图片</a>/<a href="""	);
									result.Append(this._typeUrl);
									result.Append(	@"=2"" target=""_self"">音视频</a>/<b>附件</b>"	);
									}
									result.Append(		@"&nbsp;
</td>
</tr>
</table>
<hr/>

<div class=""datagrid"">
"	);
									//DataPaging1
									DataPaging1_Action(result);
									result.Append(@"
</div>

<div id=""message"">
"	);
									if(this._actionResult&&!string.IsNullOrEmpty(this._message)){
									result.Append(	@"
提示:"	);
									// CRLF pairs in the action message become <br/> so multi-line
									// messages keep their breaks.
									result.Append(this._message.Replace("\r\n","<br/>"));
									result.Append(	@"
"	);
									}
									result.Append(		@"
</div>
</body>
</html>
"	);
									// A failed action with a message is shown through a script
									// call, placed after the closing html tag.
									if(!this._actionResult&&!string.IsNullOrEmpty(this._message)){
									result.Append(	@"
<script>ShowMessageDialog(""提示"","""	);
									result.Append(this._message.Replace("\r\n","<br/>"));
									result.Append(	@""");</script>
"	);
									}
									result.Append(@"
"	);
							// Releases the site row as soon as the page is written; Dispose finds
							// the field null afterwards.
							this._dataRow1.Table.Dispose();
							this._dataRow1=null;
						}
					#endregion
				}
				/// <summary>
				/// HTML-encodes the current site row's FullName for the heading.
				/// </summary>
				private string HtmlEncode1(){
					StringBuilder stringBuilder=new StringBuilder();
					stringBuilder.Append(this._dataRow1["FullName"].ToString());
					return HttpUtility.HtmlEncode(stringBuilder.ToString());
				}
			#endregion
		/// <summary>
		/// Builds a link back to this handler that repeats every set parameter except key. It ends
		/// with "&amp;" when anything was added, or with "?" otherwise, so the caller can append a
		/// name. Example with siteid 5, id 9 and key "id":
		/// "dir/listdeletedarticle.ashx?siteid=5&amp;". The siteid value is not URL-encoded; the
		/// others are.
		/// </summary>
		private string GetBaseUrl(string key){
			string url=this._directoryPath+"listdeletedarticle.ashx?";
			// Tracks whether a parameter has been written, to choose between "name=" and "&name=".
			bool isFirst=true;
			if(key!="channelid"&&this.QueryStringchannelid!=null){
				isFirst=false;
				url=url+"channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);
			}
			if(key!="siteid"&&this.QueryStringsiteid!=null){
				if(!isFirst){
					url=url+"&siteid="+this.QueryStringsiteid;
				}else {
					isFirst=false;
					url=url+"siteid="+this.QueryStringsiteid;
				}
			}
			if(key!="id"&&this.QueryStringid!=null){
				if(!isFirst){
					url=url+"&id="+HttpUtility.UrlEncode(this.QueryStringid);
				}else {
					isFirst=false;
					url=url+"id="+HttpUtility.UrlEncode(this.QueryStringid);
				}
			}
			if(key!="type"&&this.QueryStringtype!=null){
				if(!isFirst){
					url=url+"&type="+HttpUtility.UrlEncode(this.QueryStringtype);
				}else {
					isFirst=false;
					url=url+"type="+HttpUtility.UrlEncode(this.QueryStringtype);
				}
			}
			if(key!="order"&&this.QueryStringorder!=null){
				if(!isFirst){
					url=url+"&order="+HttpUtility.UrlEncode(this.QueryStringorder);
				}else {
					isFirst=false;
					url=url+"order="+HttpUtility.UrlEncode(this.QueryStringorder);
				}
			}
			// Repeats the page number, so switching type or running an action keeps the current
			// page in the link.
			if(key!="pageno"&&this._requestpageno!=null){
				if(!isFirst){
					url=url+"&pageno="+HttpUtility.UrlEncode(this._requestpageno);
				}else {
					isFirst=false;
					url=url+"pageno="+HttpUtility.UrlEncode(this._requestpageno);
				}
			}
			if(!isFirst){
				url+="&";
			}
			return url;
		}
		/// <summary>
		/// Returns the link for key set to value, keeping all other parameters. In static mode it
		/// builds a file name; otherwise it builds a "?a=b&amp;c=d" string relative to the current
		/// page. A key with a null value is dropped from the result.
		/// </summary>
		private string GetUrl(string key,string value){
			if(this._isStaticMode){
				string url=this._generateBaseFileName;
				// Only the page number goes into the name. Example with base "news/", key
				// "pageno", value "3" and ".html": "news/" ends in '/', so "index" is added,
				// giving "news/indexpageno3.html". Value "1" leaves "news/" with no extension.
				if(this._hasBaseFileName){
					if(key=="pageno"){
						if(value!=null&&value!="1"){
							if(this._generateBaseFileName==""||this._generateBaseFileName[this._generateBaseFileName.Length-1]=='/'){url+="index";}url+="pageno"+value;
						}
					}else {
						// Any key other than pageno carries the current QueryStringpageno,
						// skipping page 1.
						if(!string.IsNullOrEmpty(this.QueryStringpageno)&&this.QueryStringpageno!="1"){if(this._generateBaseFileName==""||this._generateBaseFileName[this._generateBaseFileName.Length-1]=='/'){url+="index";}url+="pageno"+this.QueryStringpageno;}
					}
					// With no key the result names the page itself, so it always gets the
					// extension, after "index" when the name is empty or a folder.
					if(key==null){if(url==""||url[url.Length-1]=='/'){url+="index";}url+=this._generateFileExtension;
					}else {
						if(value==null){if(url==""||url[url.Length-1]=='/'){url+="index";}
						}else {
							// An empty name with a value becomes ".", pointing at the current
							// folder.
							if(url==""){url=".";
							}else {
								if(url[url.Length-1]!='/'){url+=this._generateFileExtension;}
							}
						}
					}
				}else {
					// Without a base name, each set parameter is written as name followed by value
					// with no separators, and page 1 is left out so the first page keeps the
					// shorter name.
					if(key=="channelid"){
						if(value!=null){url+="channelid"+HttpUtility.UrlEncode(value);}
					}else {
						if(!string.IsNullOrEmpty(this.QueryStringchannelid)){url+="channelid"+HttpUtility.UrlEncode(this.QueryStringchannelid);}
					}
					if(key=="siteid"){
						if(value!=null){url+="siteid"+value;}
					}else {
						if(!string.IsNullOrEmpty(this.QueryStringsiteid)){url+="siteid"+this.QueryStringsiteid;}
					}
					if(key=="id"){
						if(value!=null){url+="id"+value;}
					}else {
						if(!string.IsNullOrEmpty(this.QueryStringid)){url+="id"+this.QueryStringid;}
					}
					if(key=="type"){
						if(value!=null){url+="type"+HttpUtility.UrlEncode(value);}
					}else {
						if(!string.IsNullOrEmpty(this.QueryStringtype)){url+="type"+HttpUtility.UrlEncode(this.QueryStringtype);}
					}
					if(key=="order"){
						if(value!=null){url+="order"+HttpUtility.UrlEncode(value);}
					}else {
						if(!string.IsNullOrEmpty(this.QueryStringorder)){url+="order"+HttpUtility.UrlEncode(this.QueryStringorder);}
					}
					if(key=="pageno"){
						if(value!=null&&value!="1"){url+="pageno"+value;}
					}else {
						if(!string.IsNullOrEmpty(this._requestpageno)&&this._requestpageno!="1"){url+="pageno"+this._requestpageno;}
					}
					// Extension is added when naming the page itself or when a value was given.
					if(key==null||value!=null){url+=this._generateFileExtension;}
				}
				return url;
			}
			{
				string url="?";
				bool isFirst=true;
				if(key=="channelid"){
					if(value!=null){isFirst=false;url=url+"channelid="+HttpUtility.UrlEncode(value);}
				}else {
					if(this.QueryStringchannelid!=null){isFirst=false;url=url+"channelid="+HttpUtility.UrlEncode(this.QueryStringchannelid);}
				}
				if(key=="siteid"){
					if(value!=null){
						if(!isFirst){url=url+"&siteid="+value;
						}else {isFirst=false;url=url+"siteid="+value;}
					}
				}else {
					if(this.QueryStringsiteid!=null){
						if(!isFirst){url=url+"&siteid="+this.QueryStringsiteid;
						}else {isFirst=false;url=url+"siteid="+this.QueryStringsiteid;}
					}
				}
				if(key=="id"){
					if(value!=null){
						if(!isFirst){url=url+"&id="+value;
						}else {isFirst=false;url=url+"id="+value;}
					}
				}else {
					if(this.QueryStringid!=null){
						if(!isFirst){url=url+"&id="+HttpUtility.UrlEncode(this.QueryStringid);
						}else {isFirst=false;url=url+"id="+HttpUtility.UrlEncode(this.QueryStringid);}
					}
				}
				if(key=="type"){
					if(value!=null){
						if(!isFirst){url=url+"&type="+HttpUtility.UrlEncode(value);
						}else {isFirst=false;url=url+"type="+HttpUtility.UrlEncode(value);}
					}
				}else {
					if(this.QueryStringtype!=null){
						if(!isFirst){url=url+"&type="+HttpUtility.UrlEncode(this.QueryStringtype);
						}else {isFirst=false;url=url+"type="+HttpUtility.UrlEncode(this.QueryStringtype);}
					}
				}
				if(key=="order"){
					if(value!=null){
						if(!isFirst){url=url+"&order="+HttpUtility.UrlEncode(value);
						}else {isFirst=false;url=url+"order="+HttpUtility.UrlEncode(value);}
					}
				}else {
					if(this.QueryStringorder!=null){
						if(!isFirst){url=url+"&order="+HttpUtility.UrlEncode(this.QueryStringorder);
						}else {isFirst=false;url=url+"order="+HttpUtility.UrlEncode(this.QueryStringorder);}
					}
				}
				if(key=="pageno"){
					if(value!=null){
						if(!isFirst){url=url+"&pageno="+value;
						}else {isFirst=false;url=url+"pageno="+value;}
					}
				}else {
					if(this._requestpageno!=null){
						if(!isFirst){url=url+"&pageno="+this._requestpageno;
						}else {isFirst=false;url=url+"pageno="+this._requestpageno;}
					}
				}
				return url;
			}
		}
			//Control
			private void Control1_Action(StringBuilder result){
				#region Application //位置
					// Computes the server URLs only on the first request in the application;
					// cmsadminurl is written last and serves as the flag.
					if(CurrentContext.GetApplication("cmsadminurl")==null){
						string uri=HttpContext.Current.Request.Url.AbsoluteUri;
						if(uri.IndexOf('?')>-1){
							uri=uri.Substring(0,uri.IndexOf('?'));
						}
						uri=uri.Substring(0,uri.LastIndexOf('/')+1);
						// application.config must contain adminserver and userserver elements with
						// serverurl, key, vector and nextclienturl attributes; a missing element
						// makes Item(0) null and the attribute access throws.
						XmlDocument doc=ConfigFile.Read(this._physicalApplicationPath+"application.config");
						if(CurrentContext.GetApplication("adminservernextclienturl")==null){
							if(CurrentContext.GetApplication("adminserverurl")==null){
								string url=doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
								if(url==""){
									url=uri+this._applicationPath;
								}else if(url[0]=='/' ){
									string str=uri.Substring(uri.IndexOf("://")+3);
									url=uri.Substring(0,uri.IndexOf("://")+3)+str.Substring(0,str.IndexOf('/'))+url;
								}else if(url.IndexOf(":")<0){
									url=uri+this._applicationPath+url;
								}
								HttpContext.Current.Application["adminserverurl"]=url;
								// Key and vector are cached for the AES calls in Control2_Action.
								HttpContext.Current.Application["adminserverkey"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
								HttpContext.Current.Application["adminservervector"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
							}
							// Stored even when serverurl was already cached, but only if
							// nextclienturl itself is missing.
							HttpContext.Current.Application["adminservernextclienturl"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
						}
						if(CurrentContext.GetApplication("userservernextclienturl")==null){
							if(CurrentContext.GetApplication("userserverurl")==null){
								// Same resolution rules as the admin server URL, for the user
								// server.
								string url=doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
								if(url==""){
									url=uri+this._applicationPath;
								}else if(url[0]=='/' ){
									string str=uri.Substring(uri.IndexOf("://")+3);
									url=uri.Substring(0,uri.IndexOf("://")+3)+str.Substring(0,str.IndexOf('/'))+url;
								}else if(url.IndexOf(":")<0){
									url=uri+this._applicationPath+url;
								}
								HttpContext.Current.Application["userserverurl"]=url;
								HttpContext.Current.Application["userserverkey"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
								HttpContext.Current.Application["userservervector"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
							}
							HttpContext.Current.Application["userservernextclienturl"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
						}
						if(CurrentContext.GetApplication("cmsurl")==null){
							// cmsurl is set only if nothing set it earlier.
							HttpContext.Current.Application["cmsurl"]=uri+this._applicationPath;
						}
						HttpContext.Current.Application["cmsadminurl"]=uri;
					}
				#endregion
				result.Append(@"
"	);
				// Rewrites the "site" cookie only when the site differs from the stored id, or a
				// channel differs from the channel stored for this site.
				if(this.QueryStringsiteid!=null){
					//判断访问的站点id设置
					if(this.QueryStringsiteid!=CurrentContext.GetCookie("site","id")||(this.QueryStringchannelid !=null&&this.QueryStringchannelid!=CurrentContext.GetCookie("site",this.QueryStringsiteid))||(this.QueryString_channelid !=null&&this.QueryString_channelid!=CurrentContext.GetCookie("site",this.QueryStringsiteid))){
						HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
						if(cookie==null){cookie=new HttpCookie("site");}
						cookie.Path=HttpContext.Current.Request.ApplicationPath;cookie.Expires=System.DateTime.Now.AddDays(100);
						if(CurrentContext.GetCookie("site","id")!=this.QueryStringsiteid){
							cookie["id"]=this.QueryStringsiteid;
						}
						// The cookie keeps one channel per site, keyed by the site id.
						if(this.QueryStringchannelid!=null){cookie[this.QueryStringsiteid]=this.QueryStringchannelid;
						}
						if(this.QueryString_channelid!=null){cookie[this.QueryStringsiteid]=this.QueryString_channelid;
						}
						HttpContext.Current.Response.Cookies.Add(cookie);
					}
				}
			}
			private void Control2_Action(StringBuilder result){
				#region 身份认证
						// Runs only when the session has no account id. It tries to rebuild the
						// session from the "adminserveraccount" cookie, or sends the browser to
						// the admin server's login.
						if(CurrentContext.GetSession("adminserveraccountid")==null){
							if(CurrentContext.GetCookie("adminserveraccount","data")!=null){
								try{
									// Decrypts the cookie with the cached key and vector, then
									// re-encrypts it with the current time appended for the
									// relogin request.
									string decrypt=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
									string encrypt=LordaTor.Security.AESEncrypt(decrypt+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
									string reply;
									// The relogin reply is expected as "id,fullname"; an empty
									// reply means the login was refused.
									reply=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+encrypt,10000,Encoding.UTF8);
									if(reply!=""){
										// The first field must parse as an int, and a second field
										// must exist, or the catch below handles it like a
										// refusal.
										HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reply.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
										HttpContext.Current.Session["adminserveraccountfullname"]=reply.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
									}else {
										// Drops any outgoing cookie and replaces the stored one
										// with an empty cookie of the same name, path and parent
										// domain.
										HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
										string[] url=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
										HttpCookie cookie=new HttpCookie("adminserveraccount");
										// Uses the last two host labels as the domain, so
										// "admin.example.com" gives ".example.com". For IP hosts
										// or single-label hosts the domain is left empty.
										cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&url.Length>1?("."+url[url.Length-2]+"."+url[url.Length-1]):"";//当Domain为IP时会自动忽略Domain属性
										cookie.Path="/";
										cookie.Expires=System.DateTime.Now.AddDays(1);
										cookie.HttpOnly=true;
										HttpContext.Current.Response.Cookies.Add(cookie);
										// Redirects the top window rather than a frame, with a
										// back link to the admin index page.
										HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
										// Ends the response so nothing after authentication runs.
										HttpContext.Current.Response.End();
									}
								}catch {
									HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
									string[] url=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
									HttpCookie cookie=new HttpCookie("adminserveraccount");
									cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&url.Length>1?("."+url[url.Length-2]+"."+url[url.Length-1]):"";//当Domain为IP时会自动忽略Domain属性
									cookie.Path="/";
									cookie.Expires=System.DateTime.Now.AddDays(1);
									cookie.HttpOnly=true;
									HttpContext.Current.Response.Cookies.Add(cookie);
									HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
									HttpContext.Current.Response.End();
								}
							}else {
								// With no session and no cookie, the user is sent straight to
								// login.
								HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
								HttpContext.Current.Response.End();
							}
						}
				#endregion
			}
			#region Control3.1
				private void Control3_Action(StringBuilder result){
					result.Append(@"
"	);
					// The action runs within the same request, and its result and message are
					// shown by DataRow1_Action.
					if(this.QueryString_action!=null){//独立运行
						switch(this.QueryString_action){
							case "undeletedarticle":
								if(this.QueryStringid!=null){
									// Restores one article when an id is in the query string,
									// otherwise every posted id converted from Formid.
									this._actionResult=LordaTor.CMSArticle.BLL.Action.UnDeletedArticle(ref this._message,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid));
								}else{
									this._actionResult=LordaTor.CMSArticle.BLL.Action.UnDeletedArticle(ref this._message,int.Parse(this.QueryStringsiteid),LordaTor.Convert.ToInt(this.Formid));
								}
								break;
							case "deletearticle":
								// Deletion unpublishes first and deletes only if that succeeds.
								// When unpublishing fails, _message keeps that step's message and
								// no delete is attempted.
								if(this.QueryStringid!=null){
									this._actionResult=LordaTor.CMS.BLL.Action.UnPublishArticle(ref this._message,this._physicalApplicationPath,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid));
									if(this._actionResult){
										this._actionResult=LordaTor.CMSArticle.BLL.Action.DeleteArticle(ref this._message,int.Parse(this.QueryStringsiteid),int.Parse(this.QueryStringid));
									}
								}else{
									this._actionResult=LordaTor.CMS.BLL.Action.UnPublishArticle(ref this._message,this._physicalApplicationPath,int.Parse(this.QueryStringsiteid),LordaTor.Convert.ToInt(this.Formid));
									if(this._actionResult){
										this._actionResult=LordaTor.CMSArticle.BLL.Action.DeleteArticle(ref this._message,int.Parse(this.QueryStringsiteid),LordaTor.Convert.ToInt(this.Formid));
									}
								}
								break;
						}
					}
				}
			#endregion
			#region DataPaging1
				private void DataPaging1_Action(StringBuilder result){
					// The paging object stays in _dataPaging so the row methods and the pager can
					// read it.
					this._dataPaging=GetData();
					this._dataPagingOrder="";
					// RowsCount counts all matching articles, while Value.Rows holds only the
					// current page.
					if(this._dataPaging!=null&&this._dataPaging.RowsCount>0){
					result.Append(@"
<form name=""list"" method=""post"" action="""	);
					result.Append(this.__actionUrl);
					result.Append(	@"=deletetopic"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""20""><input type=""checkbox"" onclick=""SelectAll(this,'id')""/></th>
<th><a>标题</a></th>
<th width=""60"">创建时间</th>
<th width=""60"">发稿人</th>
<th width=""100"">所属频道</th>
<th width=""26"">还原</th>
<th width=""26"">删除</th>
"	);
					// Preview header cells match the preview cells the row methods add for each
					// site mode.
					if(this._siteMode==1){
					result.Append(@"
<th width=""45"">预览</th>
"	);
					}
					result.Append(@"
"	);
					if(this._siteMode==2||this._siteMode==3){
					result.Append(@"
<th width=""26"">预览</th>
"	);
					}
					result.Append(@"
</tr>
</thead>
<tbody>
"	);
					// Each pass writes a plain row and then, if one remains, a striped row. With 3
					// rows it renders Row1 for index 0, Row2 for 1, Row1 for 2, then stops.
					this._dataPagingRows1RowIndex=0;
					while(this._dataPaging.Value.Rows.Count>this._dataPagingRows1RowIndex){
					result.Append(@"
"	);
					DataPaging1Rows1Row1_Action(result);
					this._dataPagingRows1RowIndex++;
					result.Append(@"
"	);
					if(this._dataPaging.Value.Rows.Count>this._dataPagingRows1RowIndex){
					DataPaging1Rows1Row2_Action(result);
					this._dataPagingRows1RowIndex++;
					}
					result.Append(@"
"	);
					}
					result.Append(@"
</tbody>
</table>
</form>
<div class=""footer"">

共有<span class=""red"">"	);
					// Total across all pages, not just this page.
					result.Append(this._dataPaging.RowsCount.ToString());
					result.Append(	@"</span>篇文章
"	);
					DataPaging1PagingNo1_Action(result);
					result.Append(@"

<div class=""toolbar"">
<button type=""button"" onclick=""document.list.action='"	);
					result.Append(this.__actionUrl);
					result.Append(	@"=undeletedarticle';FormActionConfirm('还原');"">还原</button><button type=""button"" onclick=""document.list.action='"	);
					result.Append(this.__actionUrl);
					result.Append(	@"=deletearticle';FormActionConfirm('删除');"">删除</button>
</div>

</div>
"	);
					result.Append(@"
"	);
					}else {
					result.Append(@"
<p class=""tip"">
回收站中没有文章
</p>
"	);
					}
					// Disposed once the list is written; the field still refers to it.
					if(this._dataPaging!=null){
						this._dataPaging.Dispose();
					}
				}
				#region Rows1Row1
					/// <summary>
					/// Writes one plain table row. Row2 repeats the same layout with the stripe
					/// class, so a change here must be mirrored there.
					/// </summary>
					private void DataPaging1Rows1Row1_Action(StringBuilder result){
					result.Append(@"
"	);
					#region Choose1 URL
						this._choose1IsBreak=false;
					result.Append(@"
"	);
					// int.Parse runs on QueryStringid for each row; a non-numeric id throws.
					if(!this._choose1IsBreak&&this.QueryStringid!=null&&int.Parse(this.QueryStringid)==System.Convert.ToInt32(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"])){
						this._choose1IsBreak=true;
						result.Append("<tr class=\"selected\">");
					}
					result.Append(@"
"	);
					if(!this._choose1IsBreak){
						result.Append("<tr>");
					}
					result.Append(@"
"	);
					#endregion

					result.Append(@"
<td><input type=""checkbox"" name=""id"" value="""	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"""/></td>
<td class=""title""><a href=""updatearticle.ashx?siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"&backurl="	);
					// backurl points back to this list with the row's id, URL-encoded so it stays
					// one parameter of the edit link.
					result.Append(UrlEncode1());
					result.Append(	@""" target=""_self"">"	);
					result.Append(HtmlEncode2());
					result.Append(	@"</a></td>
<td>
"	);
					#region Choose2
						this._choose2IsBreak=false;
					result.Append(@"
"	);
					// Today's articles show "hour:minute" from GetHour(2) and GetMinute(2). This
					// year's show "month-day" unpadded, so month 3 day 7 gives "3-7". Older ones
					// show year-month-day.
					if(!this._choose2IsBreak&&LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday()){
						this._choose2IsBreak=true;
						{
							this._dateFormat1=LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"]);
							// A null from ToDateTime writes nothing in the cell.
							if(this._dateFormat1!=null){
							result.Append(this._dateFormat1.GetHour(2));
							result.Append(@":");
							result.Append(this._dateFormat1.GetMinute(2));
							}
						}
					}
					result.Append(@"
"	);
					if(!this._choose2IsBreak&&LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate()){
						this._choose2IsBreak=true;
						{
							this._dateFormat2=LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"]);
							if(this._dateFormat2!=null){
							result.Append(this._dateFormat2.Value.Month.ToString());
							result.Append(@"-");
							result.Append(this._dateFormat2.Value.Day.ToString());
							}
						}
					}
					result.Append(@"
"	);
					if(!this._choose2IsBreak){
						{
							this._dateFormat3=LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"]);
							if(this._dateFormat3!=null){
							result.Append(this._dateFormat3.Value.Year.ToString());
							result.Append(@"-");
							result.Append(this._dateFormat3.Value.Month.ToString());
							result.Append(@"-");
							result.Append(this._dateFormat3.Value.Day.ToString());
							}
						}
					}
					result.Append(@"
"	);
					#endregion
					result.Append(@"
</td>
<td>"	);
					// HTML-encodes the creator's name before writing it.
					result.Append(HttpUtility.HtmlEncode(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
					result.Append(	@"</td>
<td>"	);
					result.Append(HtmlEncode3());
					result.Append(	@"</td>
<td><a href=""#"" onclick=""UrlActionConfirm('还原','"	);
					// Builds the single-row restore link. With siteid 5 and ID 42 it is
					// "dir/listdeletedarticle.ashx?siteid=5&id=42&_action=undeletedarticle", since
					// GetBaseUrl never repeats _action.
					result.Append(this._idUrl);
					result.Append(	@"="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"&_action=undeletedarticle')"">还原</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','"	);
					result.Append(this._idUrl);
					result.Append(	@"="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"&_action=deletearticle')"">删除</a></td>
"	);
					// Mode 1 gives both WEB and WAP previews in one cell, matching the 45-wide
					// header.
					if(this._siteMode==1){
					result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=3&iswap=true&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WAP</a></td>
"	);
					}
					result.Append(@"
"	);
					if(this._siteMode==2){
					result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WEB</a></td>
"	);
					}
					result.Append(@"
"	);
					if(this._siteMode==3){
					result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=true&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WAP</a></td>
"	);
					}
					result.Append(@"
</tr>
"	);
					}
				#region UrlEncode
						#region Rows.UrlEncode
								/// <summary>
								/// Encodes the whole self-link, including "=" and the ID, for use
								/// as the backurl value.
								/// </summary>
								private string UrlEncode1(){
									StringBuilder stringBuilder=new StringBuilder();
									stringBuilder.Append(this._idUrl);
									stringBuilder.Append("=");
									stringBuilder.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
									return HttpUtility.UrlEncode(stringBuilder.ToString());
								}
						#endregion
				#endregion
				#region HtmlEncode 
						#region Rows.HtmlEncode 
								private string HtmlEncode2(){
									StringBuilder stringBuilder=new StringBuilder();
									stringBuilder.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["Title"].ToString());
									return HttpUtility.HtmlEncode(stringBuilder.ToString());
								}
								/// <summary>
								/// Looks up the channel's full name for each row and HTML-encodes
								/// it.
								/// </summary>
								private string HtmlEncode3(){
									StringBuilder stringBuilder=new StringBuilder();
									stringBuilder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(this.QueryStringsiteid),System.Convert.ToInt32(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"])));
									return HttpUtility.HtmlEncode(stringBuilder.ToString());
								}
						#endregion
				#endregion
				#endregion
				#region Rows1Row2
					/// <summary>
					/// Same output as DataPaging1Rows1Row1_Action, but the row class is "stripe" or
					/// "stripe selected".
					/// </summary>
					private void DataPaging1Rows1Row2_Action(StringBuilder result){
					result.Append(@"
"	);
					#region Choose3 URL
						this._choose3IsBreak=false;
					result.Append(@"
"	);
					// Uses the Choose3 flag, the same first-match pattern as Choose1.
					if(!this._choose3IsBreak&&this.QueryStringid!=null&&int.Parse(this.QueryStringid)==System.Convert.ToInt32(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"])){
						this._choose3IsBreak=true;
						result.Append("<tr class=\"stripe selected\">");
					}
					result.Append(@"
"	);
					if(!this._choose3IsBreak){
						result.Append("<tr class=\"stripe\">");
					}
					result.Append(@"
"	);
					#endregion

					result.Append(@"
<td><input type=""checkbox"" name=""id"" value="""	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"""/></td>
<td class=""title""><a href=""updatearticle.ashx?siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"&backurl="	);
					result.Append(UrlEncode2());
					result.Append(	@""" target=""_self"">"	);
					result.Append(HtmlEncode4());
					result.Append(	@"</a></td>
<td>
"	);
					#region Choose4
						this._choose4IsBreak=false;
					result.Append(@"
"	);
					// Same date rules as Choose2: time for today, month-day for this year, full
					// date otherwise.
					if(!this._choose4IsBreak&&LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday()){
						this._choose4IsBreak=true;
						{
							this._dateFormat4=LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"]);
							if(this._dateFormat4!=null){
							result.Append(this._dateFormat4.GetHour(2));
							result.Append(@":");
							result.Append(this._dateFormat4.GetMinute(2));
							}
						}
					}
					result.Append(@"
"	);
					if(!this._choose4IsBreak&&LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate()){
						this._choose4IsBreak=true;
						{
							this._dateFormat5=LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"]);
							if(this._dateFormat5!=null){
							result.Append(this._dateFormat5.Value.Month.ToString());
							result.Append(@"-");
							result.Append(this._dateFormat5.Value.Day.ToString());
							}
						}
					}
					result.Append(@"
"	);
					if(!this._choose4IsBreak){
						{
							this._dateFormat6=LordaTor.Convert.ToDateTime(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateDate"]);
							if(this._dateFormat6!=null){
							result.Append(this._dateFormat6.Value.Year.ToString());
							result.Append(@"-");
							result.Append(this._dateFormat6.Value.Month.ToString());
							result.Append(@"-");
							result.Append(this._dateFormat6.Value.Day.ToString());
							}
						}
					}
					result.Append(@"
"	);
					#endregion
					result.Append(@"
</td>
<td>"	);
					result.Append(HttpUtility.HtmlEncode(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
					result.Append(	@"</td>
<td>"	);
					result.Append(HtmlEncode5());
					result.Append(	@"</td>
<td><a href=""#"" onclick=""UrlActionConfirm('还原','"	);
					result.Append(this._idUrl);
					result.Append(	@"="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"&_action=undeletedarticle')"">还原</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','"	);
					result.Append(this._idUrl);
					result.Append(	@"="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@"&_action=deletearticle')"">删除</a></td>
"	);
					if(this._siteMode==1){
					result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=3&iswap=true&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WAP</a></td>
"	);
					}
					result.Append(@"
"	);
					if(this._siteMode==2){
					result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=false&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WEB</a></td>
"	);
					}
					result.Append(@"
"	);
					if(this._siteMode==3){
					result.Append(@"
<td><a href=""preview.ashx?type=3&iswap=true&siteid="	);
					result.Append(this.QueryStringsiteid);
					result.Append(	@"&channelid="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"].ToString());
					result.Append(	@"&id="	);
					result.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(	@""" target=""_blank"">WAP</a></td>
"	);
					}
					result.Append(@"
</tr>
"	);
					}
				#region UrlEncode
						#region Rows.UrlEncode
								/// <summary>
								/// Same as UrlEncode1, for striped rows.
								/// </summary>
								private string UrlEncode2(){
									StringBuilder stringBuilder=new StringBuilder();
									stringBuilder.Append(this._idUrl);
									stringBuilder.Append("=");
									stringBuilder.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ID"].ToString());
									return HttpUtility.UrlEncode(stringBuilder.ToString());
								}
						#endregion
				#endregion
				#region HtmlEncode 
						#region Rows.HtmlEncode 
								/// <summary>
								/// HTML-encodes the current row's Title for the link text.
								/// </summary>
								private string HtmlEncode4(){
									StringBuilder stringBuilder=new StringBuilder();
									stringBuilder.Append(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["Title"].ToString());
									return HttpUtility.HtmlEncode(stringBuilder.ToString());
								}
								/// <summary>
								/// Same channel lookup as HtmlEncode3, for striped rows.
								/// </summary>
								private string HtmlEncode5(){
									StringBuilder stringBuilder=new StringBuilder();
									stringBuilder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(this.QueryStringsiteid),System.Convert.ToInt32(this._dataPaging.Value.Rows[this._dataPagingRows1RowIndex]["ChannelID"])));
									return HttpUtility.HtmlEncode(stringBuilder.ToString());
								}
						#endregion
				#endregion
				#endregion
				#region PagingNo.1
					/// <summary>
					/// Chooses up to ten page numbers around the current page. With 20 pages: page
					/// 8 gives 4 to 13, page 17 gives 11 to 20, and page 3 gives 1 to 10. With 7
					/// pages the window is 1 to 7.
					/// </summary>
					private void DataPaging1PagingNo1_Action(StringBuilder result){
					if(this._dataPaging.PageCount>10){
						if(this._dataPaging.PageNo>5){
							if(this._dataPaging.PageNo+5<this._dataPaging.PageCount){
								this._dataPagingPagingNo1BeginNo=this._dataPaging.PageNo-4;
								this._dataPagingPagingNo1EndNo=this._dataPagingPagingNo1BeginNo+9;
							}else {
								this._dataPagingPagingNo1EndNo=this._dataPaging.PageCount;
								this._dataPagingPagingNo1BeginNo=this._dataPagingPagingNo1EndNo-9;
							}
						}else {
							this._dataPagingPagingNo1BeginNo=1;
							this._dataPagingPagingNo1EndNo=10;
						}
					}else {
						this._dataPagingPagingNo1BeginNo=1;
						this._dataPagingPagingNo1EndNo=this._dataPaging.PageCount;
					}
					// No pager is written for a single page.
					if(this._dataPaging.PageCount>1){
					result.Append(@"
<span class=""pager"">
"	);
					// First and previous links appear only when there are more than 10 pages and
					// the current page is not 1.
					if(this._dataPaging.PageNo!=1&&this._dataPaging.PageCount>10){
					result.Append(@"<a href="""	);
					result.Append(GetUrl("pageno","1"));
					result.Append(	@""">首页</a><a href="""	);
					result.Append(GetUrl("pageno",this._dataPaging.PrevPageNo.ToString()));
					result.Append(	@""">上一页</a>"	);
					}
					result.Append(@"
"	);
					this._dataPagingPagingNo1PL1No=this._dataPagingPagingNo1BeginNo;
					// Pages before the current one are links, the current page is a plain span,
					// and later pages up to the window end are links again.
					while(this._dataPagingPagingNo1PL1No<this._dataPaging.PageNo){
					result.Append(@"<a href="""	);
					result.Append(GetUrl("pageno",this._dataPagingPagingNo1PL1No.ToString()));
					result.Append(	@""">"	);
					result.Append(this._dataPagingPagingNo1PL1No.ToString());
					result.Append(	@"</a>"	);
					this._dataPagingPagingNo1PL1No++;
					}
					result.Append(@"<span class=""current"">"	);
					result.Append(this._dataPaging.PageNo.ToString());
					result.Append(	@"</span>"	);
					this._dataPagingPagingNo1PR1No=this._dataPaging.PageNo+1;
					while(this._dataPagingPagingNo1PR1No<=this._dataPagingPagingNo1EndNo){
					result.Append(@"<a href="""	);
					result.Append(GetUrl("pageno",this._dataPagingPagingNo1PR1No.ToString()));
					result.Append(	@""">"	);
					result.Append(this._dataPagingPagingNo1PR1No.ToString());
					result.Append(@"</a>"	);
					this._dataPagingPagingNo1PR1No++;
					}
					result.Append(@"
"	);
					// Next and last links follow the same more-than-10-pages rule as first and
					// previous.
					if(this._dataPaging.PageCount!=this._dataPaging.PageNo&&this._dataPaging.PageCount>10){
					result.Append(@"<a href="""	);
					result.Append(GetUrl("pageno",this._dataPaging.NextPageNo.ToString()));
					result.Append(	@""">下一页</a><a href="""	);
					result.Append(GetUrl("pageno",this._dataPaging.PageCount.ToString()));
					result.Append(	@""">尾页</a>"	);
					}
					result.Append(@"
</span >
"	);
					}
				}
			#endregion
			#endregion
		#endregion
		/// <summary>
		/// Picks the query by type, always asking for 10 rows per page, and takes the page from
		/// QueryStringpageno, defaulting to 1.
		/// </summary>
		private DataPaging GetData(){
			if(this.QueryStringtype=="1"){
				return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(int.Parse(this.QueryStringsiteid),true,this.QueryStringorder,10,this.QueryStringpageno==null?1:int.Parse(this.QueryStringpageno));
			}
			if(this.QueryStringtype=="2"){
				return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(int.Parse(this.QueryStringsiteid),true,this.QueryStringorder,10,this.QueryStringpageno==null?1:int.Parse(this.QueryStringpageno));
			}
			if(this.QueryStringtype=="3"){
				return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(int.Parse(this.QueryStringsiteid),true,this.QueryStringorder,10,this.QueryStringpageno==null?1:int.Parse(this.QueryStringpageno));
			}
			return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(int.Parse(this.QueryStringsiteid),true,this.QueryStringorder,10,this.QueryStringpageno==null?1:int.Parse(this.QueryStringpageno));
		}
	}
}
