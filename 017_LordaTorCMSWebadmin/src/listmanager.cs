/*
 * Renders an admin page listing one site's manager accounts, runs the account actions linked or
 * posted from it, and returns the HTML in Result. A caller fills the public QueryString* and Form*
 * fields, then calls GenerateActivePage or GenerateStaticPage; both run Load. Load merges the
 * keyword and page number, precomputes link bases and syncs cookies. It then calls Control1
 * (cached URLs, site cookie), Control2 (session login), an account check, Control3 (the action)
 * and DataRow1. DataRow1 renders the site header, DataPaging the sorted, paged grid and DataRow2
 * the edit form, while GetUrl and GetBaseUrl rebuild links that keep the current parameters.
 */
namespace LordaTor.CMS.Web.admin{
	/// <summary>
	/// Holds one request's parameters and rendering state. An instance is filled, generated, then
	/// disposed. The row and paging objects are released both by the rendering methods and by
	/// Dispose.
	/// </summary>
	public class listmanager : System.IDisposable{
		/// <summary>
		/// Raw query-string values, null when the parameter is absent. GetUrl and GetBaseUrl test
		/// for null to decide whether a parameter is carried into the links they build.
		/// </summary>
		public string QueryStringid;
		public string QueryString_tab;
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryStringorder;
		public string QueryStringisopened;
		public string QueryStringpageno;
		public string QueryStringkeyword;
		/// <summary>
		/// Posted form values as arrays. Each is comma-joined before use, so a field posted twice
		/// arrives as one comma-separated string.
		/// </summary>
		public string[] Formfullname;
		public string[] Formemail;
		public string[] Formkeyword;
		public string[] Formpageno;
		/// <summary>
		/// Output buffer handed back to the caller. Load empties it first, so a second generation
		/// on the same instance starts clean; 20911 is only the initial capacity.
		/// </summary>
		public System.Text.StringBuilder Result=new System.Text.StringBuilder(20911);
		/// <summary>
		/// Keyword and page number merged in Load from the query and the form. The form value wins
		/// when both are present, and these merged values, not the raw query fields, feed most
		/// links.
		/// </summary>
		private string _requestkeyword;
		private string _requestpageno;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// _isStaticMode switches GetUrl between file-name output and query-string output.
		/// _hasBaseFileName records whether the caller supplied a base name.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Link bases computed once in Load by GetBaseUrl. _Url keeps every current parameter.
		/// _idUrl and __actionUrl drop id or _action and end with that parameter's name, so
		/// renderers append '=' and a value.
		/// </summary>
		private string __actionUrl;
		private string _idUrl;
		private string _Url;
		private System.Data.DataRow _dataRow1;
		/// <summary>
		/// Set by Control3 from the BLL action calls. Load shows the message inline when the action
		/// succeeded and in a script dialog when it did not.
		/// </summary>
		private bool _actionResult;
		private string _message;
		public LordaTor.DataPaging _dataPaging;
		/// <summary>
		/// Sort state parsed in DataPaging: the lower-cased column of the first order term, and
		/// whether that term sorts ascending. The header links read both.
		/// </summary>
		private string _dataPagingOrder;
		private string _dataPagingOrderColumnName;
		private bool _dataPagingOrderIsAsc;
		/// <summary>
		/// Index of the grid row being rendered. It is shared by DataPaging's loop and the two row
		/// renderers, which read the row at this index.
		/// </summary>
		private int _dataPagingRows1RowIndex;
		/// <summary>
		/// Each _chooseNIsBreak makes a chain of if blocks act as a first-match switch. The
		/// _dateFormatN fields hold the converted date for the branch that matched.
		/// </summary>
		private bool _choose1IsBreak;
		private bool _choose2IsBreak;
		private LordaTor.DateTime _dateFormat1;
		private LordaTor.DateTime _dateFormat2;
		private LordaTor.DateTime _dateFormat3;
		private bool _choose3IsBreak;
		private LordaTor.DateTime _dateFormat4;
		private LordaTor.DateTime _dateFormat5;
		private LordaTor.DateTime _dateFormat6;
		private bool _choose4IsBreak;
		private bool _choose5IsBreak;
		private LordaTor.DateTime _dateFormat7;
		private LordaTor.DateTime _dateFormat8;
		private LordaTor.DateTime _dateFormat9;
		private bool _choose6IsBreak;
		private LordaTor.DateTime _dateFormat10;
		private LordaTor.DateTime _dateFormat11;
		private LordaTor.DateTime _dateFormat12;
		/// <summary>
		/// Pager window bounds and loop cursors, all written by DataPagingPagingNo1.
		/// </summary>
		private int _dataPagingPagingNo1BeginNo;
		private int _dataPagingPagingNo1EndNo;
		private int _dataPagingPagingNo1PL1No;
		private int _dataPagingPagingNo1PR1No;
		private System.Data.DataRow _dataRow2;
		#region Dispose
		/// <summary>
		/// Finalizer path. It releases the same objects as Dispose(true), because Dispose(bool)
		/// never looks at isDisposing.
		/// </summary>
		~listmanager(){
			Dispose(false);
		}
		/// <summary>
		/// Disposes the DataTable behind each held row and the paging object, then nulls each field
		/// so a second call skips it. DataRow1 and DataRow2 already release their rows and null the
		/// fields after rendering, so those two checks act only when rendering stopped before that
		/// point.
		/// </summary>
		protected virtual void Dispose(bool isDisposing){
			if(_dataRow1!=null){
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			if(_dataPaging!=null){
				_dataPaging.Dispose();
				_dataPaging=null;
			}
			if(_dataRow2!=null){
				_dataRow2.Table.Dispose();
				_dataRow2=null;
			}
		}
		public void Dispose(){
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion
		/// <summary>
		/// Keeps three paths for later. applicationPath is appended to the admin directory URL to
		/// derive application URLs. physicalApplicationPath locates application.config and is
		/// passed to some actions. directoryPath prefixes the links GetBaseUrl builds.
		/// </summary>
		public listmanager(string applicationPath,string physicalApplicationPath,string directoryPath){
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		/// <summary>
		/// Renders for a live request. In this mode GetUrl produces relative '?name=value' links.
		/// </summary>
		public System.Text.StringBuilder GenerateActivePage(){
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// Renders for static output. With a null baseFileName the name falls back to 'listmanager'
		/// and GetUrl encodes each parameter into the file name; with a base name only the page
		/// number is encoded. fileName comes from GetUrl(null,null), the current page's own name
		/// plus extension, taken after Load so it sees the merged keyword and page number.
		/// </summary>
		public System.Text.StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension){
			_isStaticMode=true;
			if(baseFileName!=null){
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}
			else{
				_hasBaseFileName=false;
				_generateBaseFileName="listmanager";
			}
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		/// <summary>
		/// Runs the request in a fixed order. Parameters and link bases come first because every
		/// renderer reads them. Cookies and redirects follow, then login (Control2) before the
		/// account check and the action. The action (Control3) runs before rendering so the grid
		/// shows its effect.
		/// </summary>
		private void Load(){
			//param
			if(QueryStringkeyword!=null){
				_requestkeyword=QueryStringkeyword;
			}
			// A posted search box replaces the keyword from the URL. Joining with commas keeps
			// every value of a repeated field.
			if(Formkeyword!=null){
				_requestkeyword=string.Join(",",Formkeyword);
			}
			if(QueryStringpageno!=null){
				_requestpageno=QueryStringpageno;
			}
			if(Formpageno!=null){
				_requestpageno=string.Join(",",Formpageno);
			}
			//url
			_Url=GetBaseUrl(null);
			// Must follow the merge above, because GetBaseUrl reads _requestkeyword and
			// _requestpageno. Example with siteid=3 and id=7: _Url is directoryPath plus
			// 'listmanager.ashx?id=7&siteid=3&', and _idUrl is directoryPath plus
			// 'listmanager.ashx?siteid=3&id'.
			_idUrl=GetBaseUrl("id")+"id";
			__actionUrl=GetBaseUrl("_action")+"_action";
			//code
			System.Text.StringBuilder result=Result;
			// Clears output left by an earlier call on this instance.
			if(result.Length>0){
				result.Remove(0,result.Length);
			}
			// When a siteid is given and differs from the 'id' value of the 'site' cookie, the
			// incoming cookie is reused so its other values are sent back with it. The id is set,
			// with a 100-day expiry scoped to the application path.
			if(QueryStringsiteid!=null){
				if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid){
					System.Web.HttpCookie cookie=System.Web.HttpContext.Current.Request.Cookies["site"];
					if(cookie==null){
						cookie=new System.Web.HttpCookie("site");
					}
					cookie.Path=System.Web.HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=System.DateTime.Now.AddDays(100);
					cookie["id"]=QueryStringsiteid;
					System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
			result.Append("\r\n");
			// Without _tab, a remembered tab of '1', '2' or '4' in the cookie redirects to the
			// matching sibling page. Any other value, or no cookie, stays on this page. The tab
			// links in DataRow1 pass exactly those three _tab values to the other pages.
			if(QueryString_tab==null){
				if(LordaTor.WebUtility.CurrentContext.GetCookie("site","updatesitetab")=="1"){
					System.Web.HttpContext.Current.Response.Redirect("updatesite.ashx?id="+QueryStringsiteid);
				}
				else if(LordaTor.WebUtility.CurrentContext.GetCookie("site","updatesitetab")=="2"){
					System.Web.HttpContext.Current.Response.Redirect("updatesitetemplate.ashx?id="+QueryStringsiteid);
				}
				else if(LordaTor.WebUtility.CurrentContext.GetCookie("site","updatesitetab")=="4"){
					System.Web.HttpContext.Current.Response.Redirect("listeditor.ashx?siteid="+QueryStringsiteid);
				}
			}
			else{
				// With _tab, the value is stored in the 'site' cookie with the same path and
				// expiry as the site id, so a later request without _tab can redirect to it.
				System.Web.HttpCookie cookie=System.Web.HttpContext.Current.Request.Cookies["site"];
				if(cookie==null){
					cookie=new System.Web.HttpCookie("site");
				}
				cookie.Path=System.Web.HttpContext.Current.Request.ApplicationPath;
				cookie.Expires=System.DateTime.Now.AddDays(100);
				cookie["updatesitetab"]=QueryString_tab;
				System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
			}
			result.Append("\r\n");
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			// Only session account id 10001 continues. For any other id, ending the response stops
			// this request, so the action and the page below are not reached. Control2 must run
			// first because it fills this session value.
			if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")!=10001){
				result.Append("\r\n"+"没有权限"+"\r\n");
				System.Web.HttpContext.Current.Response.End();
				result.Append("\r\n");
			}
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n"+"<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">"+"\r\n"+"<html>"+"\r\n"+"<head>"+"\r\n"+"<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>"+"\r\n"+"<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>"+"\r\n"+"<link rel=\"stylesheet\" href=\"css/utility.css\"/>"+"\r\n"+"<script src=\"js/utility.js\"></script>"+"\r\n"+"<script src=\"js/account.js\"></script>"+"\r\n"+"</head>"+"\r\n"+"<body>"+"\r\n");
			DataRow1(result);
			result.Append("\r\n"+"\r\n"+"<div id=\"message\">"+"\r\n");
			// A successful action shows its message inside the page, with CRLF turned into <br/>.
			// A failed one is shown instead through a ShowMessageDialog script placed after the
			// closing html tag.
			if(_actionResult&&!string.IsNullOrEmpty(_message)){
				result.Append("\r\n"+"提示:"+_message.Replace("\r\n","<br/>")+"\r\n");
			}
			result.Append("\r\n"+"</div>"+"\r\n"+"</body>"+"\r\n"+"</html>"+"\r\n");
			if(!_actionResult&&!string.IsNullOrEmpty(_message)){
				result.Append("\r\n"+"<script>ShowMessageDialog(\"提示\",\""+_message.Replace("\r\n","<br/>")+"\");</script>"+"\r\n");
			}
			result.Append("\r\n");
		}
		/// <summary>
		/// Builds a link to listmanager.ashx under directoryPath that carries every current
		/// parameter except key, always in the order id, siteid, channelid, order, isopened,
		/// keyword, pageno. A null key keeps all of them. The result ends in '?' or '&amp;', so the
		/// caller can append 'name=value'. Keyword and pageno come from the merged request values,
		/// and siteid is appended without UrlEncode while the others are encoded.
		/// </summary>
		private string GetBaseUrl(string key){
			string result=_directoryPath+"listmanager.ashx?";
			// Stays true until the first parameter is written, and decides whether a '&' separator
			// is needed before the next one.
			bool isNew=true;
			//id
			if(key!="id"&&QueryStringid!=null){
				isNew=false;
				result+="id="+System.Web.HttpUtility.UrlEncode(QueryStringid);
			}
			//siteid
			if(key!="siteid"&&QueryStringsiteid!=null){
				if(isNew){
					isNew=false;
					result+="siteid="+QueryStringsiteid;
				}
				else{
					result+="&siteid="+QueryStringsiteid;
				}
			}
			//channelid
			if(key!="channelid"&&QueryStringchannelid!=null){
				if(isNew){
					isNew=false;
					result+="channelid="+System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else{
					result+="&channelid="+System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			//order
			if(key!="order"&&QueryStringorder!=null){
				if(isNew){
					isNew=false;
					result+="order="+System.Web.HttpUtility.UrlEncode(QueryStringorder);
				}
				else{
					result+="&order="+System.Web.HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			//isopened
			if(key!="isopened"&&QueryStringisopened!=null){
				if(isNew){
					isNew=false;
					result+="isopened="+System.Web.HttpUtility.UrlEncode(QueryStringisopened);
				}
				else{
					result+="&isopened="+System.Web.HttpUtility.UrlEncode(QueryStringisopened);
				}
			}
			//keyword
			if(key!="keyword"&&_requestkeyword!=null){
				if(isNew){
					isNew=false;
					result+="keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
				else{
					result+="&keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			//pageno
			if(key!="pageno"&&_requestpageno!=null){
				if(isNew){
					isNew=false;
					result+="pageno="+System.Web.HttpUtility.UrlEncode(_requestpageno);
				}
				else{
					result+="&pageno="+System.Web.HttpUtility.UrlEncode(_requestpageno);
				}
			}
			// After at least one parameter a trailing '&' is added. Otherwise the string still
			// ends in '?', which also accepts 'name=value'.
			if(!isNew){
				result+="&";
			}
			return result;
		}
		/// <summary>
		/// Returns a link to the current page with one parameter, key, set to value; a null value
		/// drops that parameter and a null key returns the page's own link. Live example: query
		/// siteid=3 and pageno=2, with key 'order' and value 'ID desc', gives
		/// '?siteid=3&amp;order=ID+desc&amp;pageno=2'.
		/// </summary>
		private string GetUrl(string key,string value){
			string result;
			if(_isStaticMode){
				result=_generateBaseFileName;
				// With a base name only the page number goes into the name; the other parameters
				// are not represented in static file names.
				if(_hasBaseFileName){
					//pageno
					if(key=="pageno"){
						if(value!=null&&value!="1"){
							if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/'){
								result+="index";
							}
							result+="pageno"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringpageno)&&QueryStringpageno!="1"){
						if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/'){
							result+="index";
						}
						result+="pageno"+QueryStringpageno;
					}
					//extension
					if(key==null){
						if(result==""||result[result.Length-1]=='/'){
							result+="index";
						}
						result+=_generateFileExtension;
					}
					else if(value==null){
						if(result==""||result[result.Length-1]=='/'){
							result+="index";
						}
					}
					else if(result==""){
						result=".";
					}
					else if(result[result.Length-1]!='/'){
						result+=_generateFileExtension;
					}
				}
				else{
					//id
					if(key=="id"){
						if(value!=null){
							result+="id"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringid)){
						result+="id"+QueryStringid;
					}
					//siteid
					if(key=="siteid"){
						if(value!=null){
							result+="siteid"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringsiteid)){
						result+="siteid"+QueryStringsiteid;
					}
					//channelid
					if(key=="channelid"){
						if(value!=null){
							result+="channelid"+System.Web.HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringchannelid)){
						result+="channelid"+System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}
					//order
					if(key=="order"){
						if(value!=null){
							result+="order"+System.Web.HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringorder)){
						result+="order"+System.Web.HttpUtility.UrlEncode(QueryStringorder);
					}
					//isopened
					if(key=="isopened"){
						if(value!=null){
							result+="isopened"+System.Web.HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringisopened)){
						result+="isopened"+System.Web.HttpUtility.UrlEncode(QueryStringisopened);
					}
					//keyword
					if(key=="keyword"){
						if(value!=null){
							result+="keyword"+System.Web.HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(_requestkeyword)){
						result+="keyword"+System.Web.HttpUtility.UrlEncode(_requestkeyword);
					}
					//pageno
					if(key=="pageno"){
						// Page '1' is left out, so the first page's name matches the name with no
						// page number.
						if(value!=null&&value!="1"){
							result+="pageno"+value;
						}
					}
					else if(!string.IsNullOrEmpty(_requestpageno)&&_requestpageno!="1"){
						result+="pageno"+_requestpageno;
					}
					//extension
					if(key==null||value!=null){
						result+=_generateFileExtension;
					}
				}
			}
			else{
				// Live mode builds a relative query starting with '?', like GetBaseUrl but without
				// the trailing '&'. Replacement values for id, siteid and pageno are written as
				// given, while the others are UrlEncoded. If nothing is written, the link is just
				// '?'.
				result="?";
				bool isNew=true;
				//id
				if(key=="id"){
					if(value!=null){
						isNew=false;
						result+="id="+value;
					}
				}
				else if(QueryStringid!=null){
					isNew=false;
					result+="id="+System.Web.HttpUtility.UrlEncode(QueryStringid);
				}
				//siteid
				if(key=="siteid"){
					if(value!=null){
						if(isNew){
							isNew=false;
							result+="siteid="+value;
						}
						else{
							result+="&siteid="+value;
						}
					}
				}
				else if(QueryStringsiteid!=null){
					if(isNew){
						isNew=false;
						result+="siteid="+QueryStringsiteid;
					}
					else{
						result+="&siteid="+QueryStringsiteid;
					}
				}
				//channelid
				if(key=="channelid"){
					if(value!=null){
						if(isNew){
							isNew=false;
							result+="channelid="+System.Web.HttpUtility.UrlEncode(value);
						}
						else{
							result+="&channelid="+System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringchannelid!=null){
					if(isNew){
						isNew=false;
						result+="channelid="+System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}
					else{
						result+="&channelid="+System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
					}
				}
				//order
				if(key=="order"){
					if(value!=null){
						if(isNew){
							isNew=false;
							result+="order="+System.Web.HttpUtility.UrlEncode(value);
						}
						else{
							result+="&order="+System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringorder!=null){
					if(isNew){
						isNew=false;
						result+="order="+System.Web.HttpUtility.UrlEncode(QueryStringorder);
					}
					else{
						result+="&order="+System.Web.HttpUtility.UrlEncode(QueryStringorder);
					}
				}
				//isopened
				if(key=="isopened"){
					if(value!=null){
						if(isNew){
							isNew=false;
							result+="isopened="+System.Web.HttpUtility.UrlEncode(value);
						}
						else{
							result+="&isopened="+System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringisopened!=null){
					if(isNew){
						isNew=false;
						result+="isopened="+System.Web.HttpUtility.UrlEncode(QueryStringisopened);
					}
					else{
						result+="&isopened="+System.Web.HttpUtility.UrlEncode(QueryStringisopened);
					}
				}
				//keyword
				if(key=="keyword"){
					if(value!=null){
						if(isNew){
							isNew=false;
							result+="keyword="+System.Web.HttpUtility.UrlEncode(value);
						}
						else{
							result+="&keyword="+System.Web.HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(_requestkeyword!=null){
					if(isNew){
						isNew=false;
						result+="keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
					}
					else{
						result+="&keyword="+System.Web.HttpUtility.UrlEncode(_requestkeyword);
					}
				}
				//pageno
				if(key=="pageno"){
					if(value!=null){
						if(isNew){
							isNew=false;
							result+="pageno="+value;
						}
						else{
							result+="&pageno="+value;
						}
					}
				}
				else if(_requestpageno!=null){
					if(isNew){
						isNew=false;
						result+="pageno="+System.Web.HttpUtility.UrlEncode(_requestpageno);
					}
					else{
						result+="&pageno="+System.Web.HttpUtility.UrlEncode(_requestpageno);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Caches base URLs in Application state once, while 'cmsadminurl' is missing. It derives
		/// this page's directory URL from the request and reads the adminserver and userserver
		/// elements of application.config. 'cmsadminurl' is written last, so a failure before it
		/// leaves the work to be retried on the next request. Afterwards it records the site and
		/// channel chosen in the query into the 'site' cookie.
		/// </summary>
		private void Control1(System.Text.StringBuilder result){
			if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl")==null){
				// The query is cut off, then everything after the last '/' is dropped, leaving
				// this page's directory URL with a trailing slash.
				string url=System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
				if(url.IndexOf('?')>-1){
					url=url.Substring(0,url.IndexOf('?'));
				}
				url=url.Substring(0,url.LastIndexOf('/')+1);
				System.Xml.XmlDocument xmlDocument=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
				// The server URL, key and vector are read only when the server URL is not cached
				// yet. The next-client URL is read whenever it alone is missing. The user-server
				// block below repeats the same pattern.
				if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null){
					if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null){
						// serverurl resolution: empty means the application root (directory URL
						// plus applicationPath). A leading '/' is host-relative and gets the
						// request's scheme and host, so '/auth/' becomes scheme, host and
						// '/auth/'. A value without ':' is relative to the application root.
						// Anything containing ':' is used unchanged.
						string serverUrl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl==""){
							serverUrl=url+_applicationPath;
						}
						else if(serverUrl[0]=='/'){
							string host=url.Substring(url.IndexOf("://")+3);
							serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf(":")<0){
							serverUrl=url+_applicationPath+serverUrl;
						}
						System.Web.HttpContext.Current.Application["adminserverurl"]=serverUrl;
						System.Web.HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null){
					if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null){
						string serverUrl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(serverUrl==""){
							serverUrl=url+_applicationPath;
						}
						else if(serverUrl[0]=='/'){
							string host=url.Substring(url.IndexOf("://")+3);
							serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
						}
						else if(serverUrl.IndexOf(":")<0){
							serverUrl=url+_applicationPath+serverUrl;
						}
						System.Web.HttpContext.Current.Application["userserverurl"]=serverUrl;
						System.Web.HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// cmsurl is set only when missing, as the directory URL plus applicationPath.
				if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl")==null){
					System.Web.HttpContext.Current.Application["cmsurl"]=url+_applicationPath;
				}
				System.Web.HttpContext.Current.Application["cmsadminurl"]=url;
			}
			result.Append("\r\n");
			// Rewrites the 'site' cookie when siteid differs from the stored id, or when channelid
			// or _channelid differs from the value stored under that siteid's name. The cookie
			// keeps one channel per site, keyed by site id. _channelid wins when both are given
			// because it is written last.
			if(QueryStringsiteid!=null){
				if(QueryStringsiteid!=LordaTor.WebUtility.CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))){
					System.Web.HttpCookie cookie=System.Web.HttpContext.Current.Request.Cookies["site"];
					if(cookie==null){
						cookie=new System.Web.HttpCookie("site");
					}
					cookie.Path=System.Web.HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=System.DateTime.Now.AddDays(100);
					if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid){
						cookie["id"]=QueryStringsiteid;
					}
					if(QueryStringchannelid!=null){
						cookie[QueryStringsiteid]=QueryStringchannelid;
					}
					if(QueryString_channelid!=null){
						cookie[QueryStringsiteid]=QueryString_channelid;
					}
					System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
		/// <summary>
		/// Makes sure the session holds an admin account. With no session id, the
		/// 'adminserveraccount' cookie data is decrypted with the cached key and vector,
		/// re-encrypted with the current time appended, and sent to the admin server's login.ashx
		/// relogin action. A missing cookie, an empty reply or any exception sends the whole window
		/// to the admin login page with this admin's index.html as backurl, and ends the response.
		/// </summary>
		private void Control2(System.Text.StringBuilder result){
			if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==null){
				if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null){
					try{
						string data=LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						string requestData=LordaTor.Security.AESEncrypt(data+","+System.DateTime.Now.ToString(),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
						string responseData=LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+requestData,10000,System.Text.Encoding.UTF8);
						if(responseData!=""){
							// The reply is comma-separated: the first field is parsed as the int
							// account id and the second is stored as the full name. Empty fields
							// are dropped before indexing, so '12,,Name' still yields id 12 and
							// name 'Name'.
							System.Web.HttpContext.Current.Session["adminserveraccountid"]=int.Parse(responseData.Split(new char[]{','},System.StringSplitOptions.RemoveEmptyEntries)[0]);
							System.Web.HttpContext.Current.Session["adminserveraccountfullname"]=responseData.Split(new char[]{','},System.StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else{
							// Replaces the account cookie with an empty one that expires a day
							// ahead. For DNS hosts with at least two labels its domain is the last
							// two labels, so host 'a.b.c' gives '.b.c'. For IP hosts or
							// single-label names the domain is empty.
							System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hosts=System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries);
							System.Web.HttpCookie updateSiteCookie=new System.Web.HttpCookie("adminserveraccount");
							updateSiteCookie.Domain=(System.Web.HttpContext.Current.Request.Url.HostNameType==System.UriHostNameType.Dns&&hosts.Length>1)?("."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1]):"";
							updateSiteCookie.Path="/";
							updateSiteCookie.Expires=System.DateTime.Now.AddDays(1);
							updateSiteCookie.HttpOnly=true;
							System.Web.HttpContext.Current.Response.Cookies.Add(updateSiteCookie);
							System.Web.HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
							System.Web.HttpContext.Current.Response.End();
						}
					}
					catch{
						// Any failure while decrypting, requesting or parsing takes the same path
						// as an empty reply.
						System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hosts=System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries);
						System.Web.HttpCookie updateSiteCookie=new System.Web.HttpCookie("adminserveraccount");
						updateSiteCookie.Domain=(System.Web.HttpContext.Current.Request.Url.HostNameType==System.UriHostNameType.Dns&&hosts.Length>1)?("."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1]):"";
						updateSiteCookie.Path="/";
						updateSiteCookie.Expires=System.DateTime.Now.AddDays(1);
						updateSiteCookie.HttpOnly=true;
						System.Web.HttpContext.Current.Response.Cookies.Add(updateSiteCookie);
						System.Web.HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
						System.Web.HttpContext.Current.Response.End();
					}
				}
				else{
					// With no session and no cookie, the browser goes straight to the login page.
					// Setting top.location navigates the topmost window, not only the frame
					// holding this page.
					System.Web.HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					System.Web.HttpContext.Current.Response.End();
				}
			}
		}
		/// <summary>
		/// Runs the action named by _action and records the outcome in _actionResult and _message;
		/// an unknown name does nothing. The open, close, reset and delete actions run only when
		/// the 'token' query value equals the session token 'listmanagertoken'. The grid embeds
		/// that token in the links for those actions. On a mismatch, _actionResult stays false and
		/// _message is unchanged.
		/// </summary>
		private void Control3(System.Text.StringBuilder result){
			result.Append("\r\n");
			if(QueryString_action!=null){
				switch(QueryString_action){
					case "addmanager":
						// Repeated form fields are comma-joined. siteid, and id for the other
						// actions, are parsed as integers from the query.
						_actionResult=LordaTor.CMS.BLL.Action.AddManager(ref _message,_physicalApplicationPath,int.Parse(QueryStringsiteid),LordaTor.Text.Join(Formfullname,","),LordaTor.Text.Join(Formemail,","));
						break;
					case "updateaccount":
						_actionResult=LordaTor.AdminServer.BLL.Action.UpdateAccount(ref _message,int.Parse(QueryStringid),LordaTor.Text.Join(Formfullname,","),LordaTor.Text.Join(Formemail,","));
						break;
					case "openaccount":
						if(System.Web.HttpContext.Current.Request.QueryString["token"]==LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")){
							_actionResult=LordaTor.AdminServer.BLL.Action.OpenAccount(ref _message,int.Parse(QueryStringid));
						}
						break;
					case "closeaccount":
						if(System.Web.HttpContext.Current.Request.QueryString["token"]==LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")){
							_actionResult=LordaTor.AdminServer.BLL.Action.CloseAccount(ref _message,int.Parse(QueryStringid));
						}
						break;
					case "resetloginpassword":
						if(System.Web.HttpContext.Current.Request.QueryString["token"]==LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")){
							_actionResult=LordaTor.AdminServer.BLL.Action.ResetLoginPassword(ref _message,_physicalApplicationPath,int.Parse(QueryStringid));
						}
						break;
					case "deletemanager":
						if(System.Web.HttpContext.Current.Request.QueryString["token"]==LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")){
							_actionResult=LordaTor.CMS.BLL.Action.DeleteManager(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
						}
						break;
				}
			}
		}
		/// <summary>
		/// Loads the site by siteid and renders its heading, tab bar, manager grid and account
		/// form; no site writes nothing. During a search, the heading becomes a link back to the
		/// unfiltered list followed by a result label. Without an id the create form is rendered
		/// here, and with an id DataRow2 renders the edit form. HtmlEncode1 and HtmlEncode2 read
		/// _dataRow1, so they must run before its table is released at the end.
		/// </summary>
		private void DataRow1(System.Text.StringBuilder result){
			_dataRow1=LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
			if(_dataRow1!=null){
				result.Append("\r\n"+"<table width=\"100%\">"+"\r\n"+"<tr>"+"\r\n"+"<td align=\"left\">"+"\r\n"+"<h2>"+"\r\n");
				if(string.IsNullOrEmpty(_requestkeyword)){
					result.Append(HtmlEncode1());
				}
				result.Append("\r\n");
				if(!string.IsNullOrEmpty(_requestkeyword)){
					result.Append("<a href=\"listmanager.ashx?siteid="+QueryStringsiteid+"\" target=\"_self\">"+HtmlEncode2()+"</a>"+"&gt;&gt;"+"搜索结果");
				}
				// The tab bar links the three sibling site pages with their _tab values and shows
				// this page's tab in bold. Each link takes the site id from the loaded row.
				result.Append("\r\n"+"</h2>"+"\r\n"+"</td>"+"\r\n"+"<td align=\"right\"><label>显示:</label><a href=\"updatesite.ashx?_tab=1&id="+_dataRow1["ID"].ToString()+"\" target=\"_self\">基本信息</a>/<a href=\"updatesitetemplate.ashx?_tab=2&id="+_dataRow1["ID"].ToString()+"\" target=\"_self\">模板绑定</a>/<b>管理员设置</b>/<a href=\"listeditor.ashx?_tab=4&siteid="+_dataRow1["ID"].ToString()+"\" target=\"_self\">编辑人员设置</a></td>"+"\r\n"+"</tr>"+"\r\n"+"</table>"+"\r\n"+"<hr/>"+"\r\n"+"\r\n"+"<div class=\"datagrid\">"+"\r\n");
				DataPaging(result);
				result.Append("\r\n"+"</div>"+"\r\n"+"<hr/>"+"\r\n"+"\r\n");
				if(QueryStringid==null){
					result.Append("\r\n"+"<form name=\"account\" method=\"post\" action=\"?siteid="+QueryStringsiteid+"&_action=addmanager&pageno=0\" onsubmit=\"return CheckAccount();\">"+"\r\n"+"<table>"+"\r\n"+"<tr><td width=\"50\">姓名:</td><td><input type=\"text\" name=\"fullname\" maxlength=\"50\" class=\"textbox\"/></td></tr>"+"\r\n"+"<tr><td>邮箱:</td><td><input type=\"text\" name=\"email\" maxlength=\"50\" class=\"textbox\"/></td></tr>"+"\r\n"+"<tr><td></td><td><button type=\"submit\">创建</button></td></tr>"+"\r\n"+"</table>"+"\r\n"+"</form>"+"\r\n");
				}
				result.Append("\r\n"+"\r\n");
				if(QueryStringid!=null){
					result.Append("\r\n");
					DataRow2(result);
					result.Append("\r\n");
				}
				result.Append("\r\n"+"\r\n");
				// Released right after rendering; Dispose later finds the field null and skips it.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		/// <summary>
		/// Returns the loaded site's FullName, HTML-encoded. It is valid only while DataRow1 still
		/// holds the row.
		/// </summary>
		private string HtmlEncode1(){
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Same encoding as HtmlEncode1, used for the back-link text shown in search mode.
		/// </summary>
		private string HtmlEncode2(){
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Fetches the current page of manager accounts, then renders a search box, a sortable
		/// header, rows in pairs and the pager. With no rows it renders a tip instead, and keeps
		/// the search box only while a keyword is active. The paging object is disposed at the end.
		/// </summary>
		private void DataPaging(System.Text.StringBuilder result){
			_dataPaging=GetData();
			// Default sort is 'CreateDate asc'; a query order replaces it after URL-decoding.
			// GetData receives the raw query order, not this default. Only the first
			// comma-separated term drives the header arrows: 'FullName desc,ID' gives column
			// 'fullname', descending. A term with no direction counts as ascending, and any second
			// word other than 'asc' counts as descending.
			_dataPagingOrder="CreateDate asc";
			if(QueryStringorder!=null){
				_dataPagingOrder=QueryStringorder.ToString();
				_dataPagingOrder=System.Web.HttpUtility.UrlDecode(_dataPagingOrder);
			}
			if(!string.IsNullOrEmpty(_dataPagingOrder)){
				string[] orderArray=_dataPagingOrder.Split(new char[]{','},System.StringSplitOptions.None)[0].Split(new char[]{' '},System.StringSplitOptions.None);
				_dataPagingOrderColumnName=orderArray[0].ToLower();
				_dataPagingOrderIsAsc=(orderArray.Length==1||orderArray[1]=="asc");
			}
			if(_dataPaging!=null&&_dataPaging.RowsCount>0){
				result.Append("\r\n");
				result.Append("<div class=\"searchbar\">"+"\r\n");
				result.Append("<form name=\"search\" method=\"post\" action=\""+_Url+"\">"+"\r\n"+"<table>"+"\r\n"+"<tr>"+"\r\n"+"<td><input type=\"text\" name=\"keyword\" value=\""+HtmlEncode3()+"\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button></td>"+"\r\n"+"</tr>"+"\r\n"+"</table>"+"\r\n"+"</form>"+"\r\n");
				result.Append("</div>"+"\r\n"+"\r\n"+"<table width=\"100%\" cellspacing=\"0\">"+"\r\n"+"<thead>"+"\r\n"+"<tr>"+"\r\n"+"<th width=\"50\">");
				// Each header cell writes exactly one of three links. An ascending sort links to
				// '<Column> desc' with an up marker. A descending sort links the bare column name,
				// which the parser reads as ascending, with a down marker. Any other column links
				// '<Column> asc'. GetUrl keeps the other parameters, including the page number.
				if(_dataPagingOrderColumnName=="id"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","ID desc")+"\">账号▲</a>");
				}
				if(_dataPagingOrderColumnName=="id"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","ID")+"\">账号▼</a>");
				}
				if(_dataPagingOrderColumnName!="id"){
					result.Append("<a href=\""+GetUrl("order","ID asc")+"\">账号</a>");
				}
				result.Append("</th>"+"\r\n"+"<th width=\"60\">");
				if(_dataPagingOrderColumnName=="fullname"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","FullName desc")+"\">姓名▲</a>");
				}
				if(_dataPagingOrderColumnName=="fullname"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","FullName")+"\">姓名▼</a>");
				}
				if(_dataPagingOrderColumnName!="fullname"){
					result.Append("<a href=\""+GetUrl("order","FullName asc")+"\">姓名</a>");
				}
				result.Append("</th>"+"\r\n"+"<th>");
				if(_dataPagingOrderColumnName=="email"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","Email desc")+"\">邮箱▲</a>");
				}
				if(_dataPagingOrderColumnName=="email"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","Email")+"\">邮箱▼</a>");
				}
				if(_dataPagingOrderColumnName!="email"){
					result.Append("<a href=\""+GetUrl("order","Email asc")+"\">邮箱</a>");
				}
				result.Append("</th>"+"\r\n"+"<th width=\"60\">");
				if(_dataPagingOrderColumnName=="createdate"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","CreateDate desc")+"\">创建时间▲</a>");
				}
				if(_dataPagingOrderColumnName=="createdate"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","CreateDate")+"\">创建时间▼</a>");
				}
				if(_dataPagingOrderColumnName!="createdate"){
					result.Append("<a href=\""+GetUrl("order","CreateDate asc")+"\">创建时间</a>");
				}
				result.Append("</th>"+"\r\n"+"<th width=\"60\">");
				if(_dataPagingOrderColumnName=="logincount"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","LoginCount desc")+"\">登录次数▲</a>");
				}
				if(_dataPagingOrderColumnName=="logincount"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","LoginCount")+"\">登录次数▼</a>");
				}
				if(_dataPagingOrderColumnName!="logincount"){
					result.Append("<a href=\""+GetUrl("order","LoginCount asc")+"\">登录次数</a>");
				}
				result.Append("</th>"+"\r\n"+"<th width=\"60\">");
				if(_dataPagingOrderColumnName=="lastlogindate"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","LastLoginDate desc")+"\">最后登录▲</a>");
				}
				if(_dataPagingOrderColumnName=="lastlogindate"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","LastLoginDate")+"\">最后登录▼</a>");
				}
				if(_dataPagingOrderColumnName!="lastlogindate"){
					result.Append("<a href=\""+GetUrl("order","LastLoginDate asc")+"\">最后登录</a>");
				}
				result.Append("</th>"+"\r\n"+"<th width=\"100\">");
				if(_dataPagingOrderColumnName=="lastloginip"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","LastLoginIP desc")+"\">最后登录IP▲</a>");
				}
				if(_dataPagingOrderColumnName=="lastloginip"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","LastLoginIP")+"\">最后登录IP▼</a>");
				}
				if(_dataPagingOrderColumnName!="lastloginip"){
					result.Append("<a href=\""+GetUrl("order","LastLoginIP asc")+"\">最后登录IP</a>");
				}
				result.Append("</th>"+"\r\n"+"<th width=\"40\">");
				if(_dataPagingOrderColumnName=="isopened"&&_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","IsOpened desc")+"\">开通▲</a>");
				}
				if(_dataPagingOrderColumnName=="isopened"&&!_dataPagingOrderIsAsc){
					result.Append("<a href=\""+GetUrl("order","IsOpened")+"\">开通▼</a>");
				}
				if(_dataPagingOrderColumnName!="isopened"){
					result.Append("<a href=\""+GetUrl("order","IsOpened asc")+"\">开通</a>");
				}
				result.Append("</th>"+"\r\n"+"<th width=\"50\">重置密码</th>"+"\r\n"+"<th width=\"30\">删除</th>"+"\r\n"+"</tr>"+"\r\n"+"</thead>"+"\r\n"+"<tbody>"+"\r\n");
				// Rows are rendered two per pass, plain then striped, so stripes alternate. The
				// striped renderer runs only if a row remains, so an odd count ends on a plain
				// row. The index must be advanced after each renderer, because both read the row
				// at it.
				_dataPagingRows1RowIndex=0;
				while(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex){
					result.Append("\r\n");
					DataPagingRows1Row1(result);
					_dataPagingRows1RowIndex++;
					result.Append("\r\n");
					if(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex){
						DataPagingRows1Row2(result);
						_dataPagingRows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n"+"</tbody>"+"\r\n"+"</table>"+"\r\n");
				// The pager reads PageNo and PageCount from the same paging object, so it has to
				// run before the dispose below.
				DataPagingPagingNo1(result);
				result.Append("\r\n"+"\r\n");
				result.Append("\r\n"+"\r\n");
			}
			else{
				result.Append("\r\n");
				if(!string.IsNullOrEmpty(_requestkeyword)){
					result.Append("\r\n"+"<div class=\"searchbar\">"+"\r\n"+"<form name=\"search\" method=\"post\" action=\""+_Url+"\">"+"\r\n"+"<table>"+"\r\n"+"<tr>"+"\r\n"+"<td>"+"\r\n"+"<input type=\"text\" name=\"keyword\" value=\""+HtmlEncode4()+"\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button>"+"\r\n"+"</td>"+"\r\n"+"</tr>"+"\r\n"+"</table>"+"\r\n"+"</form>"+"\r\n"+"</div>"+"\r\n");
				}
				result.Append("\r\n"+"<p class=\"tip\">"+"\r\n");
				if(string.IsNullOrEmpty(_requestkeyword)){
					result.Append("暂时还没有管理员");
				}
				result.Append("\r\n");
				if(!string.IsNullOrEmpty(_requestkeyword)){
					result.Append("没有找到“"+HtmlEncode5()+"”相关的管理员");
				}
				result.Append("\r\n"+"</p>"+"\r\n");
			}
			if(_dataPaging!=null){
				_dataPaging.Dispose();
			}
		}
		/// <summary>
		/// Returns the merged keyword, HTML-encoded, for the value of the search box above a
		/// non-empty grid.
		/// </summary>
		private string HtmlEncode3(){
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Renders one plain row. The row whose ID equals the query id gets the 'selected' class.
		/// The ID cell links to the list with that id, which makes DataRow1 show that account's
		/// edit form. Name, email and IP are HTML-encoded.
		/// </summary>
		private void DataPagingRows1Row1(System.Text.StringBuilder result){
			result.Append("\r\n");
			_choose1IsBreak=false;
			result.Append("\r\n");
			if(!_choose1IsBreak&&QueryStringid!=null&&int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])){
				_choose1IsBreak=true;
				result.Append("<tr class=\"selected\">");
			}
			result.Append("\r\n");
			if(!_choose1IsBreak){
				result.Append("<tr>");
			}
			result.Append("\r\n"+"\r\n"+"<td class=\"title\"><a href=\""+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"\">"+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"</a></td>"+"\r\n"+"<td>"+System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString())+"</td>"+"\r\n"+"<td>"+System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString())+"</td>"+"\r\n"+"<td>"+"\r\n");
			_choose2IsBreak=false;
			result.Append("\r\n");
			// Dates use the first matching form. A time from today prints hour and minute. A date
			// since the start of the year prints month-day, and anything older prints
			// year-month-day, all without zero padding in the date forms. For example, March 5 of
			// an earlier year Y prints 'Y-3-5'.
			if(!_choose2IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday()){
				_choose2IsBreak=true;
				_dateFormat1=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat1!=null){
					result.Append(_dateFormat1.GetHour(2)+":"+_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate()){
				_choose2IsBreak=true;
				_dateFormat2=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat2!=null){
					result.Append(_dateFormat2.Value.Month.ToString()+"-"+_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak){
				_dateFormat3=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat3!=null){
					result.Append(_dateFormat3.Value.Year.ToString()+"-"+_dateFormat3.Value.Month.ToString()+"-"+_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n"+"\r\n"+"</td>"+"\r\n"+"<td>"+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LoginCount"].ToString()+"</td>"+"\r\n"+"<td>"+"\r\n");
			_choose3IsBreak=false;
			result.Append("\r\n");
			// LastLoginDate uses the same three-way choice as CreateDate above.
			if(!_choose3IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=LordaTor.DateTime.GetToday()){
				_choose3IsBreak=true;
				_dateFormat4=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat4!=null){
					result.Append(_dateFormat4.GetHour(2)+":"+_dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose3IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=LordaTor.DateTime.GetYearStartDate()){
				_choose3IsBreak=true;
				_dateFormat5=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat5!=null){
					result.Append(_dateFormat5.Value.Month.ToString()+"-"+_dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose3IsBreak){
				_dateFormat6=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat6!=null){
					result.Append(_dateFormat6.Value.Year.ToString()+"-"+_dateFormat6.Value.Month.ToString()+"-"+_dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n"+"\r\n"+"</td>"+"\r\n"+"<td>"+System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginIP"].ToString())+"</td>"+"\r\n");
			// Open accounts show a check mark with a closeaccount link, and account 10001 gets no
			// such link. Closed accounts show a cross with an openaccount link. Every action link
			// carries the session token that Control3 compares.
			if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
				result.Append("<td class=\"yes\">"+"√");
				if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
					result.Append("&nbsp;<a href=\""+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=closeaccount&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"\">修改</a>");
				}
				result.Append("</td>");
			}
			result.Append("\r\n");
			if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
				result.Append("<td class=\"no\">"+"×"+"&nbsp;<a href=\""+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=openaccount&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"\">修改</a></td>");
			}
			// Reset and delete go through a UrlActionConfirm prompt in the page script before
			// navigating. The delete link is omitted for account 10001.
			result.Append("\r\n"+"<td><a href=\"#\" onclick=\"UrlActionConfirm('重置密码','"+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=resetloginpassword&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"')\">重置密码</a></td>"+"\r\n"+"<td>");
			if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
				result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('删除','"+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=deletemanager&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"')\">删除</a>");
			}
			result.Append("</td>"+"\r\n"+"</tr>"+"\r\n");
		}
		/// <summary>
		/// Same as DataPagingRows1Row1 but with the 'stripe' class on the row, so the two alternate
		/// in the grid. A change to one usually needs the same change in the other.
		/// </summary>
		private void DataPagingRows1Row2(System.Text.StringBuilder result){
			result.Append("\r\n");
			_choose4IsBreak=false;
			result.Append("\r\n");
			if(!_choose4IsBreak&&QueryStringid!=null&&int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])){
				_choose4IsBreak=true;
				result.Append("<tr class=\"stripe selected\">");
			}
			result.Append("\r\n");
			if(!_choose4IsBreak){
				result.Append("<tr class=\"stripe\">");
			}
			result.Append("\r\n"+"\r\n"+"<td class=\"title\"><a href=\""+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"\">"+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"</a></td>"+"\r\n"+"<td>"+System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString())+"</td>"+"\r\n"+"<td>"+System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString())+"</td>"+"\r\n"+"<td>"+"\r\n");
			_choose5IsBreak=false;
			result.Append("\r\n");
			if(!_choose5IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday()){
				_choose5IsBreak=true;
				_dateFormat7=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat7!=null){
					result.Append(_dateFormat7.GetHour(2)+":"+_dateFormat7.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose5IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate()){
				_choose5IsBreak=true;
				_dateFormat8=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat8!=null){
					result.Append(_dateFormat8.Value.Month.ToString()+"-"+_dateFormat8.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose5IsBreak){
				_dateFormat9=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat9!=null){
					result.Append(_dateFormat9.Value.Year.ToString()+"-"+_dateFormat9.Value.Month.ToString()+"-"+_dateFormat9.Value.Day.ToString());
				}
			}
			result.Append("\r\n"+"\r\n"+"</td>"+"\r\n"+"<td>"+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LoginCount"].ToString()+"</td>"+"\r\n"+"<td>"+"\r\n");
			_choose6IsBreak=false;
			result.Append("\r\n");
			if(!_choose6IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=LordaTor.DateTime.GetToday()){
				_choose6IsBreak=true;
				_dateFormat10=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat10!=null){
					result.Append(_dateFormat10.GetHour(2)+":"+_dateFormat10.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose6IsBreak&&LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"])>=LordaTor.DateTime.GetYearStartDate()){
				_choose6IsBreak=true;
				_dateFormat11=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat11!=null){
					result.Append(_dateFormat11.Value.Month.ToString()+"-"+_dateFormat11.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose6IsBreak){
				_dateFormat12=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
				if(_dateFormat12!=null){
					result.Append(_dateFormat12.Value.Year.ToString()+"-"+_dateFormat12.Value.Month.ToString()+"-"+_dateFormat12.Value.Day.ToString());
				}
			}
			result.Append("\r\n"+"\r\n"+"</td>"+"\r\n"+"<td>"+System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginIP"].ToString())+"</td>"+"\r\n");
			if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
				result.Append("<td class=\"yes\">"+"√");
				if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
					result.Append("&nbsp;<a href=\""+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=closeaccount&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"\">修改</a>");
				}
				result.Append("</td>");
			}
			result.Append("\r\n");
			if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])){
				result.Append("<td class=\"no\">"+"×"+"&nbsp;<a href=\""+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=openaccount&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"\">修改</a></td>");
			}
			result.Append("\r\n"+"<td><a href=\"#\" onclick=\"UrlActionConfirm('重置密码','"+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=resetloginpassword&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"')\">重置密码</a></td>"+"\r\n"+"<td>");
			if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])!=10001){
				result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('删除','"+_idUrl+"="+_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString()+"&_action=deletemanager&token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listmanagertoken")+"')\">删除</a>");
			}
			result.Append("</td>"+"\r\n"+"</tr>"+"\r\n");
		}
		/// <summary>
		/// Shows at most ten page numbers. With ten or fewer pages, all of them appear. With more,
		/// pages 1 to 10 show while PageNo is at most 6. Past that, the window starts five before
		/// PageNo, and near the end it is pinned to the last ten. Example with 20 pages: PageNo 12
		/// gives 7 to 16, and PageNo 18 gives 11 to 20.
		/// </summary>
		private void DataPagingPagingNo1(System.Text.StringBuilder result){
			if(_dataPaging.PageCount>10){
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
				_dataPagingPagingNo1BeginNo=1;
				_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
			}
			// A single page gets no pager. First/previous links appear only beyond ten pages when
			// not on page 1, and next/last links only beyond ten pages when not on the last page.
			if(_dataPaging.PageCount>1){
				result.Append("\r\n"+"<div class=\"pager\">"+"\r\n");
				if(_dataPaging.PageNo!=1&&_dataPaging.PageCount>10){
					result.Append("<a href=\""+GetUrl("pageno","1")+"\">首页</a>"+"<a href=\""+GetUrl("pageno",_dataPaging.PrevPageNo.ToString())+"\">上一页</a>");
				}
				result.Append("\r\n");
				_dataPagingPagingNo1PL1No=_dataPagingPagingNo1BeginNo;
				// Numbers from the window start up to the current page are links. The current page
				// is a plain span, and the numbers after it run to the window end. Every link
				// comes from GetUrl, so the other parameters are kept.
				while(_dataPagingPagingNo1PL1No<_dataPaging.PageNo){
					result.Append("<a href=\""+GetUrl("pageno",_dataPagingPagingNo1PL1No.ToString())+"\">"+_dataPagingPagingNo1PL1No.ToString()+"</a>");
					_dataPagingPagingNo1PL1No++;
				}
				result.Append("<span class=\"current\">"+_dataPaging.PageNo.ToString()+"</span>");
				_dataPagingPagingNo1PR1No=_dataPaging.PageNo+1;
				while(_dataPagingPagingNo1PR1No<=_dataPagingPagingNo1EndNo){
					result.Append("<a href=\""+GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString())+"\">"+_dataPagingPagingNo1PR1No.ToString()+"</a>");
					_dataPagingPagingNo1PR1No++;
				}
				result.Append("\r\n");
				if(_dataPaging.PageCount!=_dataPaging.PageNo&&_dataPaging.PageCount>10){
					result.Append("<a href=\""+GetUrl("pageno",_dataPaging.NextPageNo.ToString())+"\">下一页</a>"+"<a href=\""+GetUrl("pageno",_dataPaging.PageCount.ToString())+"\">尾页</a>");
				}
				result.Append("\r\n"+"</div>"+"\r\n");
			}
		}
		/// <summary>
		/// Same keyword encoding, used for the search box shown when a search finds nothing.
		/// </summary>
		private string HtmlEncode4(){
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Same keyword encoding, used inside the no-results message.
		/// </summary>
		private string HtmlEncode5(){
			System.Text.StringBuilder result=new System.Text.StringBuilder();
			result.Append(_requestkeyword);
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Loads the account named by id and renders its edit form, prefilled with the encoded
		/// FullName and Email. The form posts to __actionUrl with _action=updateaccount, so every
		/// other current parameter is kept. A link returns to the site with pageno=0 for a new
		/// account. If no account is found, it falls back to the same create form DataRow1 shows
		/// without an id.
		/// </summary>
		private void DataRow2(System.Text.StringBuilder result){
			_dataRow2=LordaTor.AdminServer.BLL.Utility.GetAccount(int.Parse(QueryStringid));
			if(_dataRow2!=null){
				result.Append("\r\n"+"<form name=\"account\" method=\"post\" action=\""+__actionUrl+"=updateaccount\" onsubmit=\"return CheckAccount();\">"+"\r\n"+"<table>"+"\r\n"+"<tr><td width=\"50\">姓名:</td><td><input type=\"text\" name=\"fullname\" value=\""+System.Web.HttpUtility.HtmlEncode(_dataRow2["FullName"].ToString())+"\" maxlength=\"50\" class=\"textbox\"/></td></tr>"+"\r\n"+"<tr><td>邮箱:</td><td><input type=\"text\" name=\"email\" value=\""+System.Web.HttpUtility.HtmlEncode(_dataRow2["Email"].ToString())+"\" maxlength=\"50\" class=\"textbox\"/></td></tr>"+"\r\n"+"<tr><td></td><td><button type=\"submit\">保存修改</button>"+"&nbsp;"+"<a href=\"?siteid="+QueryStringsiteid+"&pageno=0\" target=\"_self\">新建账号</a></td></tr>"+"\r\n"+"</table>"+"\r\n"+"</form>"+"\r\n");
				result.Append("\r\n");
				// Released right after rendering, like the site row in DataRow1.
				_dataRow2.Table.Dispose();
				_dataRow2=null;
			}
			else{
				result.Append("\r\n"+"<form name=\"account\" method=\"post\" action=\"?siteid="+QueryStringsiteid+"&_action=addmanager&pageno=0\" onsubmit=\"return CheckAccount();\">"+"\r\n"+"<table>"+"\r\n"+"<tr><td width=\"50\">姓名:</td><td><input type=\"text\" name=\"fullname\" maxlength=\"50\" class=\"textbox\"/></td></tr>"+"\r\n"+"<tr><td>邮箱:</td><td><input type=\"text\" name=\"email\" maxlength=\"50\" class=\"textbox\"/></td></tr>"+"\r\n"+"<tr><td></td><td><button type=\"submit\">创建</button></td></tr>"+"\r\n"+"</table>"+"\r\n"+"</form>"+"\r\n");
			}
		}
		private LordaTor.DataPaging GetData(){
			// Chooses the paging overload by isopened: 'true' or 'false' filters on the open flag,
			// and any other value uses the unfiltered overload. All three limit results to the
			// site's manager account IDs and pass the merged keyword, the raw query order and 10.
			// They also take the query page number, or 1 when it is absent.
			if(QueryStringisopened=="true"){
				return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetManagerAccountIDs(int.Parse(QueryStringsiteid)),true,_requestkeyword,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			if(QueryStringisopened=="false"){
				return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetManagerAccountIDs(int.Parse(QueryStringsiteid)),false,_requestkeyword,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetManagerAccountIDs(int.Parse(QueryStringsiteid)),_requestkeyword,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
		}
	}
}
