/*
 * Builds, in memory, an admin HTML page that lists a site's quotes returned from review, ten per
 * page. The page offers type filters, resubmission for review per row or in bulk, and bulk
 * deletion. A caller fills the public query-string and form fields, then calls GenerateActivePage
 * or GenerateStaticPage. Both run Load, which clears Result and calls Control1, Control2 and
 * DataRow1 in that order: Control1 caches server URLs and updates the site cookie, Control2
 * restores or demands an admin login, and DataRow1 loads the site, runs any requested action
 * through Control3 and writes the page. Row rendering reads _dataPaging and
 * _dataPagingRows1RowIndex, which DataPaging advances row by row.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin{
	/// <summary>
	/// One instance renders one page into Result; it holds the paged data and site row, so dispose
	/// it after use.
	/// </summary>
	public class listnopassedquote : IDisposable{

		/// <summary>
		/// Raw request values, set by the caller before generating; null means the parameter was
		/// absent, and each one that is present is carried into the links built by GetBaseUrl and
		/// GetUrl.
		/// </summary>
		public string QueryString_tab;
		public string QueryStringchannelid;
		public string QueryStringsiteid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryStringid;
		public string QueryStringtype;
		public string QueryStringorder;
		public string QueryStringpageno;
		/// <summary>
		/// Posted values for the "id" checkboxes and the page number; Formid feeds the bulk actions
		/// in Control3, and Formpageno overrides QueryStringpageno when building links.
		/// </summary>
		public string[] Formid;
		public string[] Formpageno;
		/// <summary>
		/// Output buffer, reused across calls; Load empties it before each render, so a second
		/// Generate call does not append to the first page.
		/// </summary>
		public StringBuilder Result=new StringBuilder(17956);

		/// <summary>
		/// Page number used for links, taken from the form when posted, otherwise from the query
		/// string; stays null when neither is given.
		/// </summary>
		private string _requestpageno;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Static-mode settings used by GetUrl to build file names instead of query strings; only
		/// GenerateStaticPage sets them.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Link prefixes built once per Load by GetBaseUrl; each ends in its key name so the writer
		/// only appends "=" and a value.
		/// </summary>
		private string _idUrl;
		private string __actionUrl;
		private string _typeUrl;
		private string _Url;
		private DataRow _dataRow1;
		/// <summary>
		/// Current page of quotes; DataPaging fills it via GetData and the row writers read from it
		/// by _dataPagingRows1RowIndex.
		/// </summary>
		public LordaTor.DataPaging _dataPaging;
		private string _dataPagingOrder;
		private int _dataPagingRows1RowIndex;
		/// <summary>
		/// Per-row flags that make the row and date branches act like an if/else-if chain: once one
		/// branch writes output, the later ones are skipped.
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
		/// Window of page numbers shown by the pager, and the two counters that walk left and right
		/// of the current page.
		/// </summary>
		private int _dataPagingPagingNo1BeginNo;
		private int _dataPagingPagingNo1EndNo;
		private int _dataPagingPagingNo1PL1No;
		private int _dataPagingPagingNo1PR1No;
		/// <summary>
		/// Site mode read from the site row; values 1, 2 and 3 pick which visit links each row
		/// shows.
		/// </summary>
		private int _siteMode;
		/// <summary>
		/// Both start false; DataRow1 grants them by account or channel permission, and only
		/// _enableDelete is read when rendering.
		/// </summary>
		private bool _enableEdit;
		private bool _enableDelete;
		/// <summary>
		/// Outcome of the action run by Control3; the message is shown inline on success and in a
		/// dialog script on failure.
		/// </summary>
		private bool _actionResult;
		private string _message;

		/// <summary>
		/// Stores the paths used for config lookup and links; nothing is loaded until a Generate
		/// method runs.
		/// </summary>
		public listnopassedquote(string applicationPath,string physicalApplicationPath,string directoryPath){
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}

		/// <summary>
		/// Finalizer path; releases the same objects as Dispose.
		/// </summary>
		~listnopassedquote(){
			Dispose(false);
		}

		/// <summary>
		/// Disposes the site row's table and the paging data if still held, and nulls them so a
		/// repeated call does nothing more.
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

		}

		/// <summary>
		/// Releases held data now and skips the finalizer, since nothing is left for it to do.
		/// </summary>
		public void Dispose(){

			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Renders the page for a live request, with links as query strings back to this handler.
		/// </summary>
		public StringBuilder GenerateActivePage(){
			_isStaticMode=false;
			Load();
			return Result;
		}

		/// <summary>
		/// Renders the page for saving as a file and returns the file name from GetUrl(null,null).
		/// With no base name, siteid "3" and extension ".html" the name is
		/// "listnopassedquotesiteid3.html"; page 1 and absent values add nothing.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension){
			_isStaticMode=true;
			if(baseFileName!=null){
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}else{
				_hasBaseFileName=false;
				_generateBaseFileName="listnopassedquote";
			}
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}

		/// <summary>
		/// Runs the whole render: resolves the page number, prebuilds links, applies tab redirect
		/// or cookie, then writes the three parts in order.
		/// </summary>
		private void Load(){

			// A posted page number wins over the query one; several posted values are joined with
			// commas.
			if(QueryStringpageno!=null){
				_requestpageno=QueryStringpageno;
			}
			if(Formpageno!=null){
				_requestpageno=string.Join(",",Formpageno);
			}
			// Links are built before any output, so they already carry the resolved page number.
			_Url=GetBaseUrl(null);
			_typeUrl=GetBaseUrl("type")+"type";
			__actionUrl=GetBaseUrl("_action")+"_action";
			_idUrl=GetBaseUrl("id")+"id";
			// Clears leftovers from an earlier call on this instance.
			StringBuilder result=Result;
			if(result.Length>0){
				result.Remove(0,result.Length);
			}
			// Without a tab choice, a remembered listtab of "1" sends the user to the article list
			// unless a channel was requested; Response.Redirect with one argument ends the
			// response.
			if(QueryString_tab==null){
				if(QueryStringchannelid==null && CurrentContext.GetCookie("site","listtab")=="1"){
					HttpContext.Current.Response.Redirect("listnopassedarticle.ashx?siteid="+QueryStringsiteid);
				}
			}else{
				HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
				if(cookie==null){cookie=new HttpCookie("site");}
				cookie.Path=HttpContext.Current.Request.ApplicationPath;
				cookie.Expires=System.DateTime.Now.AddDays(100);
				cookie["listtab"]=QueryString_tab;
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
			// Control2 must run before DataRow1, because DataRow1 casts the session account id
			// that Control2 sets.
			result.Append("\r\n");
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			DataRow1(result);
			result.Append("\r\n");

		}

		/// <summary>
		/// Returns this handler's URL with every current value except the given key, ending in
		/// "&amp;" when any were added. With channelid "5", siteid "3" and key "type" the result is
		/// "listnopassedquote.ashx?channelid=5&amp;siteid=3&amp;", so appending "type" then "=1"
		/// gives a valid link; with no values it stays at "?".
		/// </summary>
		private string GetBaseUrl(string key){
			string baseUrl=_directoryPath+"listnopassedquote.ashx?";
			bool hasUrlBeginString=true;
			if(key!="channelid" && QueryStringchannelid!=null){
				hasUrlBeginString=false;
				baseUrl+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
			}
			if(key!="siteid" && QueryStringsiteid!=null){
				if(hasUrlBeginString){
					hasUrlBeginString=false;
					baseUrl+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
				}else{
					baseUrl+="&siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
				}
			}
			if(key!="id" && QueryStringid!=null){
				if(hasUrlBeginString){
					hasUrlBeginString=false;
					baseUrl+="id="+HttpUtility.UrlEncode(QueryStringid);
				}else{
					baseUrl+="&id="+HttpUtility.UrlEncode(QueryStringid);
				}
			}
			if(key!="type" && QueryStringtype!=null){
				if(hasUrlBeginString){
					hasUrlBeginString=false;
					baseUrl+="type="+HttpUtility.UrlEncode(QueryStringtype);
				}else{
					baseUrl+="&type="+HttpUtility.UrlEncode(QueryStringtype);
				}
			}
			if(key!="order" && QueryStringorder!=null){
				if(hasUrlBeginString){
					hasUrlBeginString=false;
					baseUrl+="order="+HttpUtility.UrlEncode(QueryStringorder);
				}else{
					baseUrl+="&order="+HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			// Uses the resolved page number, so Load must set _requestpageno before calling this.
			if(key!="pageno" && _requestpageno!=null){
				if(hasUrlBeginString){
					hasUrlBeginString=false;
					baseUrl+="pageno="+HttpUtility.UrlEncode(_requestpageno);
				}else{
					baseUrl+="&pageno="+HttpUtility.UrlEncode(_requestpageno);
				}
			}
			if(!hasUrlBeginString){
				baseUrl+="&";
			}
			return baseUrl;
		}

		/// <summary>
		/// Returns a link to this page with one key replaced by value, or dropped when value is
		/// null; the static branches build file names, the active branch a query string.
		/// </summary>
		private string GetUrl(string key,string value){
			if(_isStaticMode){
				string url=_generateBaseFileName;
				// With a base name only the page number goes into the name. Base "news/", key
				// "pageno", value "2" gives "news/indexpageno2.html"; value "1" leaves "news/",
				// which ends in "/" and gets no extension.
				if(_hasBaseFileName){
					if(key=="pageno"){
						if(value!=null && value!="1"){
							if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/'){
							url+="index";
							}
							url+="pageno"+value;
						}
					}else if(!string.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno!="1"){
						if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/'){
							url+="index";
						}
						url+="pageno"+QueryStringpageno;
					}
					// No key means a full file name with extension; a key with null value gives
					// the bare stem; an empty name becomes ".".
					if(key==null){
						if(url==""||url[url.Length-1]=='/'){
							url+="index";
						}
						url+=_generateFileExtension;
					}else if(value==null){
						if(url==""||url[url.Length-1]=='/'){
							url+="index";
						}
					}else if(url==""){
						url=".";
					}else if(url[url.Length-1]!='/'){
						url+=_generateFileExtension;
					}
				}else{
					if(key=="channelid"){
						if(value!=null){
							url+="channelid"+value;
						}
					}else if(!string.IsNullOrEmpty(QueryStringchannelid)){
						url+="channelid"+QueryStringchannelid;
					}
					if(key=="siteid"){
						if(value!=null){
							url+="siteid"+value;
						}
					}else if(!string.IsNullOrEmpty(QueryStringsiteid)){
						url+="siteid"+QueryStringsiteid;
					}
					if(key=="id"){
						if(value!=null){
							url+="id"+value;
						}
					}else if(!string.IsNullOrEmpty(QueryStringid)){
						url+="id"+QueryStringid;
					}
					if(key=="type"){
						if(value!=null){
							url+="type"+HttpUtility.UrlEncode(value);
						}
					}else if(!string.IsNullOrEmpty(QueryStringtype)){
						url+="type"+HttpUtility.UrlEncode(QueryStringtype);
					}
					if(key=="order"){
						if(value!=null){
							url+="order"+HttpUtility.UrlEncode(value);
						}
					}else if(!string.IsNullOrEmpty(QueryStringorder)){
						url+="order"+HttpUtility.UrlEncode(QueryStringorder);
					}
					// Page 1 and an absent page add nothing, so the first page shares the unpaged
					// name.
					if(key=="pageno"){
						if(value!=null && value!="1"){
							url+="pageno"+value;
						}
					}else if(!string.IsNullOrEmpty(_requestpageno) && _requestpageno!="1"){
						url+="pageno"+_requestpageno;
					}
					// The extension is added for a full name or when a value was given; a key with
					// null value returns the stem without it.
					if(key==null || value!=null){
						url+=_generateFileExtension;
					}
				}
				return url;
			}else{
				// Active mode starts a query string and adds "&" before every pair but the first.
				// GetUrl("pageno","3") with siteid "7" gives "?siteid=7&pageno=3". Replacement
				// values for channelid, siteid, id and pageno are inserted as given, not encoded.
				string url="?";
				bool hasUrlBeginString=true;
				if(key=="channelid"){
					if(value!=null){
						hasUrlBeginString=false;
						url+="channelid="+value;
					}
				}else if(QueryStringchannelid!=null){
					hasUrlBeginString=false;
					url+="channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
				}
				if(key=="siteid"){
					if(value!=null){
						if(hasUrlBeginString){
							hasUrlBeginString=false;
							url+="siteid="+value;
						}else{
							url+="&siteid="+value;
						}
					}
				}else if(QueryStringsiteid!=null){
					if(hasUrlBeginString){
						hasUrlBeginString=false;
						url+="siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
					}else{
						url+="&siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
					}
				}
				if(key=="id"){
					if(value!=null){
						if(hasUrlBeginString){
							hasUrlBeginString=false;
							url+="id="+value;
						}else{
							url+="&id="+value;
						}
					}
				}else if(QueryStringid!=null){
					if(hasUrlBeginString){
						hasUrlBeginString=false;
						url+="id="+HttpUtility.UrlEncode(QueryStringid);
					}else{
						url+="&id="+HttpUtility.UrlEncode(QueryStringid);
					}
				}
				if(key=="type"){
					if(value!=null){
						if(hasUrlBeginString){
							hasUrlBeginString=false;
							url+="type="+HttpUtility.UrlEncode(value);
						}else{
							url+="&type="+HttpUtility.UrlEncode(value);
						}
					}
				}else if(QueryStringtype!=null){
					if(hasUrlBeginString){
						hasUrlBeginString=false;
						url+="type="+HttpUtility.UrlEncode(QueryStringtype);
					}else{
						url+="&type="+HttpUtility.UrlEncode(QueryStringtype);
					}
				}
				if(key=="order"){
					if(value!=null){
						if(hasUrlBeginString){
							hasUrlBeginString=false;
							url+="order="+HttpUtility.UrlEncode(value);
						}else{
							url+="&order="+HttpUtility.UrlEncode(value);
						}
					}
				}else if(QueryStringorder!=null){
					if(hasUrlBeginString){
						hasUrlBeginString=false;
						url+="order="+HttpUtility.UrlEncode(QueryStringorder);
					}else{
						url+="&order="+HttpUtility.UrlEncode(QueryStringorder);
					}
				}
				if(key=="pageno"){
					if(value!=null){
						if(hasUrlBeginString){
							hasUrlBeginString=false;
							url+="pageno="+value;
						}else{
							url+="&pageno="+value;
						}
					}
				}else if(_requestpageno!=null){
					if(hasUrlBeginString){
						hasUrlBeginString=false;
						url+="pageno="+HttpUtility.UrlEncode(_requestpageno);
					}else{
						url+="&pageno="+HttpUtility.UrlEncode(_requestpageno);
					}
				}
				return url;
			}
		}

		/// <summary>
		/// Caches server URLs and keys from application.config into application state once, then
		/// records the requested site and channel in the "site" cookie.
		/// </summary>
		private void Control1(StringBuilder result){

			if(CurrentContext.GetApplication("cmsadminurl")==null){
				string requestUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(requestUrl.IndexOf('?')>-1){
					requestUrl=requestUrl.Substring(0,requestUrl.IndexOf('?'));
				}
				requestUrl=requestUrl.Substring(0,requestUrl.LastIndexOf('/')+1);
				XmlDocument xmldocument=ConfigFile.Read(_physicalApplicationPath+"application.config");
				// The next-client URL is refreshed whenever it is missing, but server URL, key and
				// vector are read only when the server URL itself is missing.
				if(CurrentContext.GetApplication("adminservernextclienturl")==null){
					if(CurrentContext.GetApplication("adminserverurl")==null){
						string adminserverurl=xmldocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminserverurl==""){
							adminserverurl=requestUrl+_applicationPath;
						}else if(adminserverurl[0]=='/'){
							string requesthost=requestUrl.Substring(requestUrl.IndexOf("://")+3);
							adminserverurl=requestUrl.Substring(0,requestUrl.IndexOf("://")+3)+requesthost.Substring(0,requesthost.IndexOf('/'))+adminserverurl;
						}else if(adminserverurl.IndexOf(":")<0){
							adminserverurl=requestUrl+_applicationPath+adminserverurl;
						}
						HttpContext.Current.Application["adminserverurl"]=adminserverurl;
						HttpContext.Current.Application["adminserverkey"]=xmldocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=xmldocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"]=xmldocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Same resolution for the user server, stored under its own application keys.
				if(CurrentContext.GetApplication("userservernextclienturl")==null){
					if(CurrentContext.GetApplication("userserverurl")==null){
						string userserverurl=xmldocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userserverurl==""){
							userserverurl=requestUrl+_applicationPath;
						}else if(userserverurl[0]=='/'){
							string requesthost=requestUrl.Substring(requestUrl.IndexOf("://")+3);
							userserverurl=requestUrl.Substring(0,requestUrl.IndexOf("://")+3)+requesthost.Substring(0,requesthost.IndexOf('/'))+userserverurl;
						}else if(userserverurl.IndexOf(":")<0){
							userserverurl=requestUrl+_applicationPath+userserverurl;
						}
						HttpContext.Current.Application["userserverurl"]=userserverurl;
						HttpContext.Current.Application["userserverkey"]=xmldocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=xmldocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=xmldocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("cmsurl")==null){
					HttpContext.Current.Application["cmsurl"]=requestUrl+_applicationPath;
				}
				// Stored last, so if reading the config throws, the whole block runs again on the
				// next request.
				HttpContext.Current.Application["cmsadminurl"]=requestUrl;
			}
			result.Append("\r\n");

			// The cookie is rewritten only when site or channel differ from the stored ones; the
			// per-site channel is kept under the site id as key, and _channelid is written after
			// channelid, so it wins when both are given.
			if(QueryStringsiteid!=null){
				if(QueryStringsiteid!=CurrentContext.GetCookie("site","id") || QueryStringchannelid!=null && QueryStringchannelid!=CurrentContext.GetCookie("site",QueryStringsiteid) || QueryString_channelid!=null && QueryString_channelid!=CurrentContext.GetCookie("site",QueryStringsiteid)){
					HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
					if(cookie==null){cookie=new HttpCookie("site");}
					cookie.Path=HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=System.DateTime.Now.AddDays(100);
					if(CurrentContext.GetCookie("site","id")!=QueryStringsiteid){
						cookie["id"]=QueryStringsiteid;
					}
					if(QueryStringchannelid!=null){
						cookie[QueryStringsiteid]=QueryStringchannelid;
					}
					if(QueryString_channelid!=null){
						cookie[QueryStringsiteid]=QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}

		/// <summary>
		/// Makes sure the session holds an admin account id, else ends the response with a script
		/// that sends the top window to the login page. With a stored account cookie, it decrypts
		/// it, re-encrypts it with the current time and asks the admin server's relogin URL,
		/// waiting up to 10000 ms.
		/// </summary>
		private void Control2(StringBuilder result){

			if(CurrentContext.GetSession("adminserveraccountid")==null){
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null){
					try{
						string data=LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						string posttext=LordaTor.Security.AESEncrypt(data+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						string loginString=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+posttext,10000,System.Text.Encoding.UTF8);
						if(loginString!=""){
							// The reply is "id,fullname", e.g. "42,Ann" stores 42 and "Ann"; a
							// non-numeric id or a missing name throws and falls into the catch.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(loginString.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=loginString.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
						}else{
							// An empty reply replaces the account cookie with an empty one, sends
							// the top frame to the login page with backurl set to the admin index,
							// and ends the response. The cookie domain is the last two host
							// labels, so "a.b.c" gives ".b.c". It stays empty when the host is
							// an IP address or has only one label.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");string[] domainnameArray=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);HttpCookie adminserveraccountCookie=new HttpCookie("adminserveraccount");adminserveraccountCookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && domainnameArray.Length>1?"."+domainnameArray[domainnameArray.Length-2]+"."+domainnameArray[domainnameArray.Length-1]:"";adminserveraccountCookie.Path="/";adminserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);adminserveraccountCookie.HttpOnly=true;HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");HttpContext.Current.Response.End();
						}
					}catch{
						// Any failure in decrypting, requesting or parsing takes the same cookie
						// reset and login redirect as an empty reply.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");string[] domainnameArray=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);HttpCookie adminserveraccountCookie=new HttpCookie("adminserveraccount");adminserveraccountCookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && domainnameArray.Length>1?"."+domainnameArray[domainnameArray.Length-2]+"."+domainnameArray[domainnameArray.Length-1]:"";adminserveraccountCookie.Path="/";adminserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);adminserveraccountCookie.HttpOnly=true;HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");HttpContext.Current.Response.End();
					}
				}else{
					// No session and no account cookie: straight to login, with the admin index as
					// return address.
					HttpContext.Current.Response.Write("<script>top.location='"+CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");HttpContext.Current.Response.End();
				}
			}

		}

		/// <summary>
		/// Writes the page for the requested site; when no site row is found only line breaks are
		/// written. siteid must be numeric, or int.Parse throws.
		/// </summary>
		private void DataRow1(StringBuilder result){

			_dataRow1=CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
			if(_dataRow1!=null){
				result.Append("\r\n");
				result.Append("\r\n");
				_siteMode=System.Convert.ToInt32(_dataRow1["Mode"]);
				// Account 10001 or a site manager gets edit and delete; other accounts get
				// per-channel permissions 2 and 6 only when a channel is given, and none
				// otherwise.
				if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid"))){
					_enableEdit=true;
					_enableDelete=true;
				}else if(QueryStringchannelid!=null){
					_enableEdit=CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)2);
					_enableDelete=CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)CurrentContext.GetSession("adminserveraccountid"),(byte)6);
				}
				result.Append("\r\n");
				// Actions run before the list is fetched, so the table already reflects
				// resubmitted or deleted quotes.
				Control3(result);
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>");
				result.Append(HtmlEncode1());
				result.Append("</h2></td>\r\n<td align=\"right\">\r\n<label>显示:</label><a href=\"listnopassedarticle.ashx?_tab=1&siteid=");
				result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
				result.Append("\" target=\"_self\">文章</a>/<b>引用</b>&nbsp;\r\n<label>类型:</label>");
				// The active type is shown bold and the others as links built from _typeUrl; a
				// type other than empty, "1", "2" or "3" shows no type links at all.
				if(QueryStringtype==null || QueryStringtype==""){
					result.Append("<b>不限</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if(QueryStringtype=="1"){
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<b>图片</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if(QueryStringtype=="2"){
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<b>音视频</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if(QueryStringtype=="3"){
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
				// Success messages appear in the message area; failures are shown by a dialog
				// script placed after the closing html tag. Line breaks become "<br/>".
				if(_actionResult && !string.IsNullOrEmpty(_message)){
					result.Append("\r\n提示:");
					result.Append(_message.Replace("\r\n","<br/>"));
					result.Append("\r\n");
				}
				result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
				if(!_actionResult && !string.IsNullOrEmpty(_message)){
					result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
					result.Append(_message.Replace("\r\n","<br/>"));
					result.Append("\");</script>\r\n");
				}
				result.Append("\r\n");
				// The site row is released here, so later code must not read _dataRow1.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}

		/// <summary>
		/// Performs the action named in "_action". Managers and account 10001 act on the given ids
		/// directly; other accounts act only on quotes in channels where they hold permission 6.
		/// </summary>
		private void Control3(StringBuilder result){

			result.Append("\r\n");

			if(QueryString_action!=null){
				switch(QueryString_action){
					// A single "id" in the query is resubmitted alone; for other accounts it is
					// first checked against their permitted channels, and if it fails the check,
					// _actionResult stays false and no message is set.
					case "recheckquote":if(QueryStringid!=null){
						if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid"))){
							_actionResult=CMSQuote.BLL.Action.ReCheckQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
						}else if(CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)6),int.Parse(QueryStringid),false,true,false)){
							_actionResult=CMSQuote.BLL.Action.ReCheckQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
						}
					}else{
						// Without a query id the posted checkbox ids are used; for other accounts
						// GetIDs narrows them to the permitted ones.
						if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid"))){
							_actionResult=CMSQuote.BLL.Action.ReCheckQuote(ref _message,int.Parse(QueryStringsiteid),Convert.ToInt(Formid));
						}else{
							int[] idArray=CMSQuote.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)6),Convert.ToInt(Formid),false,true,false);
							_actionResult=CMSQuote.BLL.Action.ReCheckQuote(ref _message,int.Parse(QueryStringsiteid),idArray);
						}
					}
					break;
					// Deletion unpublishes first and deletes only if that succeeded; _message
					// holds the text of whichever call ran last.
					case "deletedquote":if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid"))){
						_actionResult=CMS.BLL.Action.UnPublishQuote(ref _message,int.Parse(QueryStringsiteid),Convert.ToInt(Formid));
						if(_actionResult){
							_actionResult=CMSQuote.BLL.Action.DeletedQuote(ref _message,int.Parse(QueryStringsiteid),Convert.ToInt(Formid));
						}
					}else{
						int[] idArray=CMSQuote.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)6),Convert.ToInt(Formid),false,true,false);
						_actionResult=CMS.BLL.Action.UnPublishQuote(ref _message,int.Parse(QueryStringsiteid),idArray);
						if(_actionResult){
							_actionResult=CMSQuote.BLL.Action.DeletedQuote(ref _message,int.Parse(QueryStringsiteid),idArray);
						}
					}
					break;
				}
			}

		}

		/// <summary>
		/// Site full name, HTML-encoded for the page heading.
		/// </summary>
		private string HtmlEncode1(){
			StringBuilder result=new StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Fetches the current page and writes the table, footer, pager and toolbar, or a
		/// no-results tip. Rows go in pairs, plain then striped, so three rows come out plain,
		/// striped, plain.
		/// </summary>
		private void DataPaging(StringBuilder result){

			_dataPaging=GetData();
			_dataPagingOrder="";
			if(_dataPaging!=null && _dataPaging.RowsCount>0){
				result.Append("\r\n<form name=\"list\" method=\"post\" action=\"");
				result.Append(__actionUrl);
				result.Append("=deletetopic\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"20\"><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/></th>\r\n<th><a>标题</a></th>\r\n<th width=\"60\">创建时间</th>\r\n<th width=\"60\">发稿人</th>\r\n<th width=\"100\">所属频道</th>\r\n<th width=\"60\">提交审核</th>\r\n");
				// Site mode 1 gets a wider visit column for two links; modes 2 and 3 get a narrow
				// one.
				if(_siteMode==1){
					result.Append("\r\n<th width=\"45\">访问</th>\r\n");
				}
				result.Append("\r\n");
				if(_siteMode==2 || _siteMode==3){
					result.Append("\r\n<th width=\"26\">访问</th>\r\n");
				}
				result.Append("\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				_dataPagingRows1RowIndex=0;
				// Each pass writes one or two rows, advancing the shared index that the row
				// writers read.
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
				result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n<div class=\"footer\">\r\n\r\n共有<span class=\"red\">");
				result.Append(_dataPaging.RowsCount.ToString());
				result.Append("</span>篇引用\r\n");
				DataPagingPagingNo1(result);
				// Resubmission is always offered; deletion only when _enableDelete was granted.
				result.Append("\r\n\r\n<div class=\"toolbar\">\r\n<button type=\"button\" onclick=\"document.list.action='");
				result.Append(__actionUrl);
				result.Append("=recheckquote';FormActionConfirm('提交审核');\">提交审核</button>");
				if(_enableDelete){
					result.Append("<button type=\"button\" onclick=\"document.list.action='");
					result.Append(__actionUrl);
					result.Append("=deletedquote';FormActionConfirm('放入回收站');\">删除</button>");
				}
				result.Append("\r\n</div>\r\n\r\n</div>\r\n");
				result.Append("\r\n");
			}else{
				result.Append("\r\n<p class=\"tip\">\r\n没有被退回的引用\r\n</p>\r\n");
			}

			// The paging data is released once rendered; the field still refers to it afterwards.
			if(_dataPaging!=null){
				_dataPaging.Dispose();
			}
		}

		/// <summary>
		/// Writes one plain row, marked "selected" when its ID equals the query id. The date shows
		/// hour:minute if created today, month-day if this year, else year-month-day.
		/// </summary>
		private void DataPagingRows1Row1(StringBuilder result){

			result.Append("\r\n");
			_choose1IsBreak=false;
			result.Append("\r\n");
			if(!_choose1IsBreak && QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])){
				_choose1IsBreak=true;
				result.Append("<tr class=\"selected\">");
			}
			result.Append("\r\n");
			if(!_choose1IsBreak){
				result.Append("<tr>");
			}
			result.Append("\r\n");
			result.Append("\r\n<td><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("\"/></td>\r\n<td class=\"title\"><a href=\"updatequote.ashx?siteid=");
			result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
			result.Append("&id=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(UrlEncode1());
			result.Append("\" target=\"_self\">");
			result.Append(HtmlEncode2());
			result.Append("</a></td>\r\n<td>\r\n");
			_choose2IsBreak=false;
			result.Append("\r\n");
			if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetToday()){
				_choose2IsBreak=true;
				_dateFormat1=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat1!=null){
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()){
				_choose2IsBreak=true;
				_dateFormat2=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat2!=null){
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak){
				_dateFormat3=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat3!=null){
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n<td>");
			// Creator name is HTML-encoded because it comes from stored data.
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
			result.Append("</td>\r\n<td>");
			result.Append(HtmlEncode3());
			// _idUrl ends in "id", so appending "=", the row ID and "&_action=recheckquote" forms
			// a complete resubmit link for this one quote.
			result.Append("</td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('提交审核','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=recheckquote')\">提交审核</a></td>\r\n");
			// Visit links follow the site mode and match the header columns written by DataPaging;
			// the URLs are attribute-encoded.
			if(_siteMode==1){
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a>/<a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==2){
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==3){
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n</tr>\r\n");
		}

		/// <summary>
		/// Return address for the edit page: this list with the row's id, so the row is highlighted
		/// on return; encoded so it fits in a single query parameter.
		/// </summary>
		private string UrlEncode1(){
			StringBuilder result=new StringBuilder();
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			return HttpUtility.UrlEncode(result.ToString());
		}

		/// <summary>
		/// Quote title, HTML-encoded for the link text.
		/// </summary>
		private string HtmlEncode2(){
			StringBuilder result=new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Channel full name looked up per row by site and channel ID, HTML-encoded.
		/// </summary>
		private string HtmlEncode3(){
			StringBuilder result=new StringBuilder();
			result.Append(CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Same output as DataPagingRows1Row1 but with the "stripe" class; a change to one row
		/// writer must be made in both to keep rows alike.
		/// </summary>
		private void DataPagingRows1Row2(StringBuilder result){

			result.Append("\r\n");
			_choose3IsBreak=false;
			result.Append("\r\n");
			if(!_choose3IsBreak && QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])){
				_choose3IsBreak=true;
				result.Append("<tr class=\"stripe selected\">");
			}
			result.Append("\r\n");
			if(!_choose3IsBreak){
				result.Append("<tr class=\"stripe\">");
			}
			result.Append("\r\n");
			result.Append("\r\n<td><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("\"/></td>\r\n<td class=\"title\"><a href=\"updatequote.ashx?siteid=");
			result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
			result.Append("&id=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_self\">");
			result.Append(HtmlEncode4());
			result.Append("</a></td>\r\n<td>\r\n");
			_choose4IsBreak=false;
			result.Append("\r\n");
			if(!_choose4IsBreak && Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetToday()){
				_choose4IsBreak=true;
				_dateFormat4=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat4!=null){
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak && Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()){
				_choose4IsBreak=true;
				_dateFormat5=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat5!=null){
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose4IsBreak){
				_dateFormat6=Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat6!=null){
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
			result.Append(HtmlEncode5());
			result.Append("</td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('提交审核','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=recheckquote')\">提交审核</a></td>\r\n");
			if(_siteMode==1){
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a>/<a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==2){
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString()));
				result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode==3){
				result.Append("\r\n<td><a href=\"");
				result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString()));
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n</tr>\r\n");
		}

		/// <summary>
		/// Twin of UrlEncode1 for striped rows.
		/// </summary>
		private string UrlEncode2(){
			StringBuilder result=new StringBuilder();
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			return HttpUtility.UrlEncode(result.ToString());
		}

		/// <summary>
		/// Twin of HtmlEncode2 for striped rows.
		/// </summary>
		private string HtmlEncode4(){
			StringBuilder result=new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Twin of HtmlEncode3 for striped rows.
		/// </summary>
		private string HtmlEncode5(){
			StringBuilder result=new StringBuilder();
			result.Append(CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Chooses a window of at most ten page numbers around the current page. With 20 pages:
		/// page 8 shows 4–13, page 17 shows 11–20, page 3 shows 1–10; with ten or fewer pages all
		/// are shown.
		/// </summary>
		private void DataPagingPagingNo1(StringBuilder result){

			if(_dataPaging.PageCount>10){
				if(_dataPaging.PageNo>5){
					if(_dataPaging.PageNo+5<_dataPaging.PageCount){
						_dataPagingPagingNo1BeginNo=_dataPaging.PageNo-4;
						_dataPagingPagingNo1EndNo=_dataPagingPagingNo1BeginNo+9;
					}else{
						_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
						_dataPagingPagingNo1BeginNo=_dataPagingPagingNo1EndNo-9;
					}
				}else{
					_dataPagingPagingNo1BeginNo=1;
					_dataPagingPagingNo1EndNo=10;
				}
			}else{
				_dataPagingPagingNo1BeginNo=1;
				_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
			}
			// A single page gets no pager; first, previous, next and last links appear only when
			// there are more than ten pages.
			if(_dataPaging.PageCount>1){
				result.Append("\r\n<span class=\"pager\">\r\n");
				if(_dataPaging.PageNo!=1 && _dataPaging.PageCount>10){
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno","1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("pageno",_dataPaging.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				_dataPagingPagingNo1PL1No=_dataPagingPagingNo1BeginNo;
				while(_dataPagingPagingNo1PL1No<_dataPaging.PageNo){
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
				while(_dataPagingPagingNo1PR1No<=_dataPagingPagingNo1EndNo){
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(_dataPagingPagingNo1PR1No.ToString());
					result.Append("</a>");
					_dataPagingPagingNo1PR1No++;
				}
				result.Append("\r\n");
				if(_dataPaging.PageCount!=_dataPaging.PageNo && _dataPaging.PageCount>10){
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
		/// Loads ten quotes for the requested page, picking the query by type "1", "2" or "3", or
		/// all types otherwise. Managers and account 10001 see the whole site; others only channels
		/// where they hold permission 2. The page comes from the query string only, defaulting to
		/// 1.
		/// </summary>
		private DataPaging GetData(){

			if((int)CurrentContext.GetSession("adminserveraccountid")==10001 || CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)CurrentContext.GetSession("adminserveraccountid"))){
				if(QueryStringtype=="1"){
					return CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}else if(QueryStringtype=="2"){
					return CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}else if(QueryStringtype=="3"){
					return CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}else{
					return CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}
			}else{
				int[] channelIdArray=CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2);
				if(QueryStringtype=="1"){
					return CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),channelIdArray,false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}else if(QueryStringtype=="2"){
					return CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),channelIdArray,false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}else if(QueryStringtype=="3"){
					return CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),channelIdArray,false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}else{
					return CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),channelIdArray,false,true,false,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
				}
			}
		}

	}

}
