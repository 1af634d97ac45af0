/*
 * Renders one board's audio/video topic list page as HTML into Result, either for a live request
 * or as a static file whose name comes from the query values. Load empties Result and then runs
 * two passes in order. Control1 prepares the request: it resolves server URLs from
 * application.config into application state, re-logs the user in from a cookie, checks the board
 * and redirects to tip.ashx on failure, and sets the per-viewer permission flags. DataRow5 then
 * writes the page, and those flags decide whether the paged topic table or a tip is shown and
 * which membership links the right column offers. Each loading step fetches rows through Utility,
 * writes its markup, then disposes and clears its field. QueryStringboardid and QueryStringpageno
 * must be set before either Generate method is called.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using LordaTor.TieBa.BLL;
namespace LordaTor.TieBa.Web{
	public class listmediatopic:IDisposable{
		/// <summary>
		/// Raw boardid query value. It is required: every board lookup parses it with int.Parse,
		/// and it is pasted into the tab links and generated URLs.
		/// </summary>
		public string QueryStringboardid;
		/// <summary>
		/// Raw pageno query value. When null, both paging queries use page 1; otherwise int.Parse
		/// reads it, so a non-numeric value throws.
		/// </summary>
		public string QueryStringpageno;
		/// <summary>
		/// Physical path of the site's root folder. Control2 reads application.config from this
		/// folder.
		/// </summary>
		private string _physicalApplicationPath;//站点应用程序的物理位置绝对路径
		/// <summary>
		/// Prefix placed in front of listmediatopic.ashx by GetBaseUrl.
		/// </summary>
		private string _directoryPath;//站点应用程序和网页文件之间的相对路径
		/// <summary>
		/// Set by the Generate method that was called. GetUrl reads it to choose between static
		/// file names and .ashx query URLs for pager links.
		/// </summary>
		private bool _isStaticMode;
		/// <summary>
		/// Suffix appended to static file names by GetUrl; it is only set in static mode.
		/// </summary>
		private string _generateFileExtension;
		/// <summary>
		/// Address of this page with its current query values, built at the start of Load. Control4
		/// and Control9 trim it into the back URL used by the login links.
		/// </summary>
		private string _Url;
		private System.Data.DataRow _dataRow1;
		private System.Data.DataRow _dataRow2;
		private System.Data.DataRow _dataRow3;
		private System.Data.DataRow _dataRow4;
		private System.Data.DataRow _dataRow5;
		private System.Data.DataRow _dataRow6;
		private System.Data.DataRow _dataRow7;
		private System.Data.DataRow _dataRow8;
		/// <summary>
		/// Control5 settings, set by DataRow5 just before Control5 runs. Mode 2 renders four search
		/// radios including the per-board one. Type selects the form action and the checked radio.
		/// BoardID feeds the per-board search URL. Keyword pre-fills the input.
		/// </summary>
		private int _control5Mode;
		private int _control5Type;
		private string _control5Keyword;
		private int _control5BoardID;
		private System.Data.DataRow _dataRow9;
		/// <summary>
		/// Number of adverts requested from the advertisement server by Control6.
		/// </summary>
		private int _control6Count;
		private DataPaging _dataPaging1;
		/// <summary>
		/// Assigned during paging but never read by the code shown; the order actually used comes
		/// from Utility.GetMediaTopicPaging.
		/// </summary>
		private string _dataPaging1Order;
		/// <summary>
		/// Shared cursor into the current page's rows. The row writers and HtmlEncode10/11 all read
		/// the row at this index, so it must point at the intended row before each of them is
		/// called.
		/// </summary>
		private int _dataPaging1Rows1RowIndex;
		/// <summary>
		/// Makes the three LastReplyDate formats in the first row writer mutually exclusive. Once
		/// one format is written, the later checks see true and skip.
		/// </summary>
		private bool _choose1IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		/// <summary>
		/// Same role as _choose1IsBreak, used by the alternate-row writer.
		/// </summary>
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		/// <summary>
		/// First and last page numbers of the pager window, computed by DataPaging1PagingNo1 before
		/// any link is written.
		/// </summary>
		private int _dataPaging1PagingNo1BeginNo;
		private int _dataPaging1PagingNo1EndNo;
		/// <summary>
		/// Loop counters for the page links before and after the current page.
		/// </summary>
		private int _dataPaging1PagingNo1PL1No;
		private int _dataPaging1PagingNo1PR1No;
		/// <summary>
		/// Tip text that DataRow5 copies from _isDisplayTopicTip before calling Control8.
		/// </summary>
		private string _control8Tip;
		private DataPaging _dataPaging2;
		private string _dataPaging2Order;
		/// <summary>
		/// Copies of the viewer's permission flags that DataRow5 takes right before Control10, so
		/// the right column reads a snapshot.
		/// </summary>
		private bool _control10IsBoardManager;
		private bool _control10IsAppliedBoardManager;
		private bool _control10IsBoardMember;
		private bool _control10IsAppliedBoardMember;
		private bool _control10IsDisplayTopic;
		private System.Data.DataRow _dataRow10;
		private System.Data.DataTable _dataTable1;
		private string _dataTable1Order;
		private int _dataTable1Rows1RowIndex;
		private System.Data.DataTable _dataTable2;
		private string _dataTable2Order;
		private int _dataTable2Rows1RowIndex;
		private System.Data.DataTable _dataTable3;
		private string _dataTable3Order;
		private int _dataTable3Rows1RowIndex;
		private System.Data.DataRow _dataRow11;
		/// <summary>
		/// Filled by DataRow3/DataRow4 only for logged-in viewers; guests keep false. The Applied
		/// flags mean a record exists; the plain flags mean that record's IsPassed is true.
		/// </summary>
		private bool _isAppliedBoardMember=false;
		private bool _isBoardMember=false;
		private bool _isAppliedBoardManager=false;
		private bool _isBoardManager=false;
		/// <summary>
		/// URL-encoded return address, built the first time Control4 or Control9 needs it and then
		/// shared by both.
		/// </summary>
		private string _backUrl;
		/// <summary>
		/// Starts true. DataRow2 clears it when the board's view rules deny this viewer, and the
		/// tip then explains who may view.
		/// </summary>
		private bool _isDisplayTopic=true;
		private string _isDisplayTopicTip;
		/// <summary>
		/// Starts true. DataRow2 clears it when the board's posting rules deny this viewer, and
		/// stores the matching message in _enableAddTopicTip.
		/// </summary>
		private bool _enableAddTopic=true;
		private string _enableAddTopicTip;
		/// <summary>
		/// Output buffer returned by both Generate methods. Load empties it first, so one instance
		/// can render more than once.
		/// </summary>
		public StringBuilder Result=new StringBuilder(18041);
		//构造函数
		public listmediatopic(string physicalApplicationPath,string directoryPath){
			// Only stores the paths; no data is loaded until a Generate method runs.
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		//析构函数
		~listmediatopic(){
			// Finalizer path; passes false so the public Dispose can suppress this call once
			// cleanup has run.
			this.Dispose(false);
		}
		//实现接口
		protected virtual void Dispose(bool isDisposing){
			//获得贴吧(1571 指定贴吧编号的贴吧)  当前贴吧
			if(null!=_dataRow2){
				// Only releases tables and paging objects that a render step still holds. Each
				// step disposes and nulls its own field when it finishes, so these checks matter
				// only when a step was cut short by an exception or a redirect.
				_dataRow2.Table.Dispose();
				_dataRow2=null;
			}
			//获得贴吧(1571 指定贴吧编号的贴吧)  本吧信息
			if(null!=_dataRow5){
				_dataRow5.Table.Dispose();
				_dataRow5=null;
			}
			//媒体主题分页(1600 已审核媒体主题分页)  主栏
			if(null!=_dataPaging1){
				_dataPaging1.Dispose();
				_dataPaging1=null;
			}
			//媒体主题分页(1600 已审核媒体主题分页)  本吧头部
			if(null!=_dataPaging2){
				_dataPaging2.Dispose();
				_dataPaging2=null;
			}
			//获得当前贴吧(1521 未关闭的未删除的贴吧) 
			if(null!=_dataRow10){
				_dataRow10.Table.Dispose();
				_dataRow10=null;
			}
			//获得最新的吧主列表(您已在本吧申请吧主待审核) 
			if(null!=_dataTable1){
				_dataTable1.Dispose();
				_dataTable1=null;
			}
			//获得推荐的图片主题列表 
			if(null!=_dataTable2){
				_dataTable2.Dispose();
				_dataTable2=null;
			}
			//获得本吧推荐贴吧列表(本吧目录<a) 
			if(null!=_dataTable3){
				_dataTable3.Dispose();
				_dataTable3=null;
			}
		}
		public void Dispose(){
			// Runs the cleanup, then suppresses finalization so the finalizer does not repeat it.
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		//生成返回动态网页
		public StringBuilder GenerateActivePage(){
			// Dynamic mode makes pager links listmediatopic.ashx query URLs.
			_isStaticMode=false;
			Load();
			return Result;
		}
		//产生返回静态网页
		public StringBuilder GenerateStaticPage(out string fileName,string extension){
			// Static mode makes pager links file names ending in the given extension.
			_isStaticMode=true;
			_generateFileExtension=extension;
			Load();
			// Called after Load with no key, so the name reflects the current query values. For
			// example, boardid "7", pageno "2" and extension ".html" give
			// listmediatopicboardid7pageno2.html.
			fileName=GetUrl(null,null);
			return Result;
		}
		//加载页
		private void Load(){
			//贴吧图片区
			_Url=GetBaseUrl(null);
			// Clearing the buffer lets the instance be reused. Control1 must run before DataRow5
			// because it sets the permission flags DataRow5 reads, and its redirects end the
			// request before page markup is needed.
			StringBuilder result=Result;
			if(result.Length>0){
				result.Remove(0,result.Length);
			}
			//页
			Control1(result);
			//换行
			result.Append("\r\n");
			//本吧信息
			DataRow5(result);
		}
		//获得url参数
		private string GetBaseUrl(string key){
			// Builds the page's own address and skips the parameter named by key. For example,
			// boardid "7" and pageno "3" with key null give
			// prefix+"listmediatopic.ashx?boardid=7&pageno=3&". With both values empty it ends in
			// "?".
			string resultUrl=_directoryPath+"listmediatopic.ashx?";
			bool isFirst=true;
			//boardid
			if(key!="boardid"){
				if(!string.IsNullOrEmpty(QueryStringboardid)){
					isFirst=false;
					resultUrl=resultUrl+"boardid="+QueryStringboardid+"";
				}
			}
			//pageno
			if(key!="pageno"){
				if(!string.IsNullOrEmpty(QueryStringpageno)){
					if(isFirst){
						isFirst=false;
						resultUrl=resultUrl+"pageno="+QueryStringpageno+"";
					}
					else{
						resultUrl=resultUrl+"&pageno="+QueryStringpageno+"";
					}
				}
			}
			// A trailing "&" is added whenever any parameter was written, so callers can append
			// more; Control4 and Control9 trim it off again.
			if(isFirst==false){
				resultUrl+="&";
			}
			return resultUrl;
		}
		//获取url参数
		private string GetUrl(string key,string value){
			// Static names join each parameter name to its value with no separators. The key/value
			// pair replaces the matching query value, so GetUrl("pageno","4") keeps the current
			// boardid and swaps the page.
			if(_isStaticMode){
				string resultUrl="listmediatopic";
				//boardid
				if(key=="boardid"){
					resultUrl=resultUrl+"boardid"+value+"";
				}
				else{
					if(!string.IsNullOrEmpty(QueryStringboardid)){
						resultUrl=resultUrl+"boardid"+QueryStringboardid+"";
					}
				}
				//pageno
				if(key=="pageno"){
					resultUrl=resultUrl+"pageno"+value+"";
				}
				else{
					if(!string.IsNullOrEmpty(QueryStringpageno)){
						resultUrl=resultUrl+"pageno"+QueryStringpageno+"";
					}
				}
				resultUrl+=_generateFileExtension;
				return resultUrl;
			}
			else{
				// Dynamic form. With boardid "7", GetUrl("pageno","4") gives
				// "listmediatopic.ashx?boardid=7&pageno=4". When there is no boardid, the pageno
				// parameter starts right after "?".
				string resultUrl="listmediatopic.ashx?";
				bool isFirst=true;
				//boardid
				if(key=="boardid"){
					isFirst=false;
					resultUrl=resultUrl+"boardid="+value+"";
				}
				else{
					if(!string.IsNullOrEmpty(QueryStringboardid)){
						isFirst=false;
						resultUrl=resultUrl+"boardid="+QueryStringboardid+"";
					}
				}
				//pageno
				if(key=="pageno"){
					if(isFirst){
						isFirst=false;
						resultUrl=resultUrl+"pageno="+value+"";
					}
					else{
						resultUrl=resultUrl+"&pageno="+value+"";
					}
				}
				else{
					if(!string.IsNullOrEmpty(QueryStringpageno)){
						if(isFirst){
							isFirst=false;
							resultUrl=resultUrl+"pageno="+QueryStringpageno+"";
						}
						else{
							resultUrl=resultUrl+"&pageno="+QueryStringpageno+"";
						}
					}
				}
				return resultUrl;
			}
		}
		//页,control1
		private void Control1(StringBuilder result){
			//换行
			result.Append("\r\n");
			//静态页处理
			Control2(result);
			//换行
			result.Append("\r\n");
			//帐户令牌检验
			Control3(result);
			//换行
			result.Append("\r\n");
			// A null or blank boardid redirects to the missing-parameter tip.
			// Response.Redirect(string) ends the response, so DataRow2's int.Parse is only reached
			// with a non-blank value; a non-numeric value still throws there.
			if(QueryStringboardid==null){
				HttpContext.Current.Response.Redirect("tip.ashx?message="+HttpUtility.UrlEncode("您访问的地址缺少参数")+"");
			}
			else{
				if(QueryStringboardid.Trim()==""){
					HttpContext.Current.Response.Redirect("tip.ashx?message="+HttpUtility.UrlEncode("您访问的地址缺少参数")+"");
				}
			}
			//换行
			result.Append("\r\n");
			// The board checks and permission flags are computed here, before any page HTML is
			// produced.
			DataRow2(result);
		}
		//静态页处理,control2
		private void Control2(StringBuilder result){
			//换行
			result.Append("\r\n");
			// Settings are checked first, so a closed site stops the request before application
			// setup or login work.
			DataRow1(result);
			//换行
			result.Append("\r\n");
			//初始化应用程序
			if(CurrentContext.GetApplication("htiebaurl")==null){
				string key=HttpContext.Current.Request.Url.AbsoluteUri;
				if(key.IndexOf('?')>-1){
					key=key.Substring(0, key.IndexOf('?'));
				}
				key=key.Substring(0, key.LastIndexOf('/')+1);
				// The config file is read only on a request that still has application values to
				// fill.
				XmlDocument xmlDocument=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl")==null){
					//当前客户端URL是指现在访问的URL地址
					//为防在不同URL上访问产生COOKIE验证问题,将与客户端URL不同的URL称为下一客户端URL,需要再登录
					if(CurrentContext.GetApplication("adminserverurl")==null){
						string serverURL=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(serverURL==""){
							serverURL=key;
						}
						else if (serverURL[0]=='/'){
							// The part after "://"; text up to its first "/" is the host, which
							// the request URL always has after the trimming above.
							string hostPart=key.Substring(key.IndexOf("://")+3);
							serverURL=key.Substring(0, key.IndexOf("://")+3)+hostPart.Substring(0, hostPart.IndexOf('/'))+serverURL;
						}
						else if (serverURL.IndexOf("://")<0){
							serverURL=key+serverURL;
						}
						HttpContext.Current.Application["adminserverurl"]=serverURL;
						// The key and vector are stored next to the URL because they are read
						// together whenever that server's data is encrypted or decrypted.
						HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// Stored separately from the URL, so it is filled even when the URL was
					// already present.
					HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				//当前客户端URL是指现在访问的URL地址
				//为防在不同URL上访问产生COOKIE验证问题,将与客户端URL不同的URL称为下一客户端URL,需要再登录
				if(CurrentContext.GetApplication("userservernextclienturl")==null){
					if(CurrentContext.GetApplication("userserverurl")==null){
						// Same resolution rules for the user server. Control3 uses its URL, key
						// and vector for re-login, and Control4 and Control9 use its URL for
						// account links.
						string serverURL=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(serverURL==""){
							serverURL=key;
						}
						else if (serverURL[0]=='/'){
							string hostPart=key.Substring(key.IndexOf("://")+3);
							serverURL=key.Substring(0, key.IndexOf("://")+3)+hostPart.Substring(0, hostPart.IndexOf('/'))+serverURL;
						}
						else if (serverURL.IndexOf("://")<0){
							serverURL=key+serverURL;
						}
						HttpContext.Current.Application["userserverurl"]=serverURL;
						HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("advertisementserverurl")==null){
					// The advertisement server needs only a URL; Control6 calls it on every
					// render.
					string serverURL=xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(serverURL==""){
						serverURL=key;
					}
					else if (serverURL[0]=='/'){
						string hostPart=key.Substring(key.IndexOf("://")+3);
						serverURL=key.Substring(0, key.IndexOf("://")+3)+hostPart.Substring(0, hostPart.IndexOf('/'))+serverURL;
					}
					else if (serverURL.IndexOf("://")<0){
						serverURL=key+serverURL;
					}
					HttpContext.Current.Application["advertisementserverurl"]=serverURL;
				}
				// Marks initialization as done for the whole application.
				HttpContext.Current.Application["htiebaurl"]=key;
			}
		}
		//获得贴吧参数(1602 参数数据缓存项)  当前网址control1_dataRow1,datarow
		private void DataRow1(StringBuilder result){
			// Utility.GetSetting supplies the site settings row; when it returns null, the page
			// renders without the open check.
			_dataRow1=Utility.GetSetting();
			if(null!=_dataRow1){
				//换行
				result.Append("\r\n");
				// When the site is marked closed, the encoded close reason is written and
				// Response.End stops the request, so nothing after this runs.
				if(Convert.ToBool(_dataRow1["IsOpened"])==false){
					result.Append("\r\n<p>\r\n");
					result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));
					System.Web.HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				//换行
				result.Append("\r\n");
				_dataRow1=null;
			}
		}
		//帐户令牌检验,control3
		private void Control3(StringBuilder result){
			//存在重新登录信息
			if(CurrentContext.GetSession("userserveraccountid")==null && CurrentContext.GetCookie("userserveraccount","data")!=null){
				// Automatic re-login: when the session has no account but the cookie has data, the
				// data is decrypted with the user-server key and vector. It is re-encrypted with a
				// comma and the current time appended, then sent to the user server's relogin
				// action with a 10000 timeout argument.
				try{
					//从客户端获取并解密
					string accountData=Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount","data"),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"));
					//加密并附加当前时间
					string reloginData=Security.AESEncrypt(accountData+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"),true);
					//远程应用程序: 账户身份验证 action=relogin 重登录
					string reloginResult=Http.Request(CurrentContext.GetApplicationString("userserverurl")+"login.ashx?_action=relogin&data="+reloginData,10000,Encoding.UTF8);
					// A non-empty reply is parsed as the account ID. A non-numeric reply throws
					// and lands in the catch, which replaces the cookie.
					if(reloginResult!=""){
						HttpContext.Current.Session["userserveraccountid"]=int.Parse(reloginResult);
						// The account name is the first non-empty comma-separated field of the
						// decrypted cookie data.
						HttpContext.Current.Session["userserveraccountname"]=accountData.Split(",".ToCharArray(),StringSplitOptions.RemoveEmptyEntries)[0];
					}
					else{
						// An empty reply replaces the client's cookie with one of the same name
						// and path that has no data, so the next request no longer finds re-login
						// data.
						HttpCookie clientCookie=new HttpCookie("userserveraccount");
						clientCookie.Path=HttpContext.Current.Request.ApplicationPath;
						clientCookie.Expires=System.DateTime.Now.AddDays(1);
						clientCookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(clientCookie);
					}
				}
				catch{
					//发出异常也清除,避免反复自动再登录
					HttpCookie clientCookie=new HttpCookie("userserveraccount");
					// Any exception during decryption, the remote call or parsing takes the same
					// cookie-replacing step, so a broken cookie does not trigger a re-login on
					// every request.
					clientCookie.Path=HttpContext.Current.Request.ApplicationPath;
					clientCookie.Expires=System.DateTime.Now.AddDays(1);
					clientCookie.HttpOnly=true;
					HttpContext.Current.Response.Cookies.Add(clientCookie);
				}
			}
			//换行
			result.Append("\r\n");
			//已登录
			if(CurrentContext.GetSession("userserveraccountid")!=null){
				// The list of boards this account may manage is refreshed on each request.
				// Control4 shows the board-management link whenever this session value is not
				// null.
				int[] enableManageBoardIDs=Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
				HttpContext.Current.Session["enablemanageboardids"]=enableManageBoardIDs;
			}
			else{
				// Guests get null, which hides the management link.
				HttpContext.Current.Session["enablemanageboardids"]=null;
			}
		}
		//获得贴吧参数(1571 指定贴吧编号的贴吧) control1_dataRow2,datarow
		private void DataRow2(StringBuilder result){
			// A missing board redirects to the does-not-exist tip. A board still under review or
			// closed redirects to its own tip.
			_dataRow2=Utility.GetBoard(int.Parse(QueryStringboardid));
			if(null!=_dataRow2){
				//换行
				result.Append("\r\n");
				//换行
				result.Append("\r\n");
				//检查
				if(Convert.ToBool(_dataRow2["IsPassed"])==false){
					HttpContext.Current.Response.Redirect("tip.ashx?message="+HttpUtility.UrlEncode("您访问的贴吧正在审核中")+"");
				}
				//检查
				if(Convert.ToBool(_dataRow2["IsOpened"])==false){
					HttpContext.Current.Response.Redirect("tip.ashx?message="+HttpUtility.UrlEncode("您访问的贴吧已关闭")+"");
				}
				//换行
				result.Append("\r\n");
				// Membership and manager lookups use _dataRow2's ID, so they must run here, before
				// the row is disposed at the end of this method.
				if(CurrentContext.GetSession("userserveraccountid")!=null){
					//换行
					result.Append("\r\n");
					//当前账号是否是本吧的会员
					DataRow3(result);
					//换行
					result.Append("\r\n");
					//当前账号是否是本吧的吧主
					DataRow4(result);
					//换行
					result.Append("\r\n");
				}
				//换行
				result.Append("\r\n");
				// Managers skip every check and keep both flags true. Members are checked against
				// the member switches; other logged-in users against the user switches; guests
				// against the guest switches. The tip names the lowest role that may act: a guest
				// on a board with guest viewing off but user viewing on is told to log in first.
				if(_isBoardManager==false){
					if(_isBoardMember==true){
						//检查
						if(Convert.ToBool(_dataRow2["EnableMemberViewTopic"])==false){
							_isDisplayTopic=false;
							_isDisplayTopicTip="只有本吧的吧主才能浏览其中的内容";
						}
						//检查
						if(Convert.ToBool(_dataRow2["EnableMemberAddTopic"])==false){
							_enableAddTopic=false;
							_enableAddTopicTip="只有本吧的吧主才能发表新贴";
						}
					}
					else{
						// Logged in but not a passed member; an applied but unpassed member also
						// lands here.
						if(CurrentContext.GetSession("userserveraccountid")!=null){
							//检查
							if(Convert.ToBool(_dataRow2["EnableUserViewTopic"])==false){
								_isDisplayTopic=false;
								if(Convert.ToBool(_dataRow2["EnableMemberViewTopic"])==true){
									_isDisplayTopicTip="只有本吧的会员才能浏览其中的内容";
								}
								else{
									_isDisplayTopicTip="只有本吧的吧主才能浏览其中的内容";
								}
							}
							//检查
							if(Convert.ToBool(_dataRow2["EnableUserAddTopic"])==false){
								_enableAddTopic=false;
								if(Convert.ToBool(_dataRow2["EnableMemberAddTopic"])==true){
									_enableAddTopicTip="只有本吧的会员才能发表新贴";
								}
								else{
									_enableAddTopicTip="只有本吧的吧主才能发表新贴";
								}
							}
						}
						else{
							//检查
							if(Convert.ToBool(_dataRow2["EnableGuestViewTopic"])==false){
								// Guest branch: the tip falls through user, then member, and
								// finally manager-only wording.
								_isDisplayTopic=false;
								if(Convert.ToBool(_dataRow2["EnableUserViewTopic"])==true){
									_isDisplayTopicTip="您需要先登录才能浏览其中的内容";
								}
								else if(Convert.ToBool(_dataRow2["EnableMemberViewTopic"])==true){
									_isDisplayTopicTip="只有本吧的会员才能浏览其中的内容";
								}
								else{
									_isDisplayTopicTip="只有本吧的吧主才能浏览其中的内容";
								}
							}
							//检查
							if(Convert.ToBool(_dataRow2["EnableGuestAddTopic"])==false){
								// Posting uses the same fall-through as viewing, but reads the
								// AddTopic switches.
								_enableAddTopic=false;
								if(Convert.ToBool(_dataRow2["EnableUserAddTopic"])==true){
									_enableAddTopicTip="您需要先登录才能发表新贴";
								}
								else if(Convert.ToBool(_dataRow2["EnableMemberAddTopic"])==true){
									_enableAddTopicTip="只有本吧的会员才能发表新贴";
								}
								else{
									_enableAddTopicTip="只有本吧的吧主才能发表新贴";
								}
							}
						}
					}
				}
				//换行
				result.Append("\r\n");
				// The row is released here; later sections load the board again rather than reuse
				// it.
				_dataRow2.Table.Dispose();
				_dataRow2=null;
			}
			else{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("tip.ashx?message="+HttpUtility.UrlEncode("您访问的贴吧不存在")+"");
				result.Append("\r\n");
			}
		}
		//当前账号是否是本吧的会员controlset1_dataRow2_dataRow3
		private void DataRow3(StringBuilder result){
			// Only called for logged-in viewers; the session ID is cast to int directly.
			_dataRow3=Utility.GetBoardMember(System.Convert.ToInt32(_dataRow2["ID"]),(int)CurrentContext.GetSession("userserveraccountid"));
			if(null!=_dataRow3){
				//换行
				result.Append("\r\n");
				// Any membership record counts as applied. Only a record with IsPassed true makes
				// the viewer a member.
				_isAppliedBoardMember=true;
				if(Convert.ToBool(_dataRow3["IsPassed"])==true){
					_isBoardMember=true;
				}
				//换行
				result.Append("\r\n");
				_dataRow3=null;
			}
		}
		//当前账号是否是本吧的吧主controlset1_dataRow2_dataRow4
		private void DataRow4(StringBuilder result){
			// Same rule as DataRow3, applied to manager records.
			_dataRow4=Utility.GetBoardManager(System.Convert.ToInt32(_dataRow2["ID"]),(int)CurrentContext.GetSession("userserveraccountid"));
			if(null!=_dataRow4){
				//换行
				result.Append("\r\n");
				_isAppliedBoardManager=true;
				if(Convert.ToBool(_dataRow4["IsPassed"])==true){
					_isBoardManager=true;
				}
				//换行
				result.Append("\r\n");
				_dataRow4=null;
			}
		}
		//获得贴吧参数(1571 指定贴吧编号的贴吧)  本吧信息control1_dataRow5,datarow
		private void DataRow5(StringBuilder result){
			// The board is loaded again because DataRow2 released its copy. A null result writes
			// no page at all.
			_dataRow5=Utility.GetBoard(int.Parse(QueryStringboardid));
			if(null!=_dataRow5){
				//换行
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>");
				result.Append(HtmlEncode1());
				result.Append("吧");
				// DataRow6, 7 and 8 each fetch the settings row again and append only when one is
				// found.
				DataRow6(result);
				result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
				result.Append(HtmlEncode3());
				result.Append("吧");
				DataRow7(result);
				result.Append("\"/>\r\n<meta name=\"description\" content=\"");
				result.Append(HtmlEncode5());
				result.Append("吧");
				DataRow8(result);
				result.Append("\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/listtopic.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
				//下一节点登录判断
				Control4(result);
				//换行
				result.Append("\r\n");
				// Search bar setup: mode 2 with type 1 renders all four radios with the
				// board-search radio checked, posts to searchboard.ashx, and pre-fills the board
				// name.
				_control5BoardID=System.Convert.ToInt32(_dataRow5["ID"]);
				_control5Keyword=_dataRow5["BoardName"].ToString();
				_control5Mode=2;
				_control5Type=1;
				//加载搜索栏
				Control5(result);
				//换行
				result.Append("\r\n");
				// One text advert is requested.
				_control6Count=1;
				//加载文字广告
				Control6(result);
				//换行
				result.Append("\r\n<div class=\"container\">\r\n<div class=\"containerwrap\">\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"listtopic.ashx?boardid=");
				// Tab bar linking this board's other list pages, with the audio/video tab marked
				// as focus.
				result.Append(QueryStringboardid);
				result.Append("\">");
				result.Append(HtmlEncode9());
				result.Append("吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listelitetopic.ashx?boardid=");
				result.Append(QueryStringboardid);
				result.Append("\">精品区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listlinktopic.ashx?boardid=");
				result.Append(QueryStringboardid);
				result.Append("\">链接区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listimagetopic.ashx?boardid=");
				result.Append(QueryStringboardid);
				result.Append("\">图片区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"listmediatopic.ashx?boardid=");
				result.Append(QueryStringboardid);
				result.Append("\">音频视频区</a></li>\r\n</ul>\r\n</div>\r\n<div class=\"datagrid\">\r\n");
				//加载贴吧已审核主题列表
				if(_isDisplayTopic){
					// The topic table and the tip are mutually exclusive: the table when the
					// viewer may view, otherwise Control8 with the stored tip.
					Control7(result);
				}
				//换行
				result.Append("\r\n");
				if(_isDisplayTopic==false){
					//加载提示
					_control8Tip=_isDisplayTopicTip;
					// Control8 reads the tip from _control8Tip, so it is copied in first.
					Control8(result);
				}
				//换行
				result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n");
				//加载右栏
				_control10IsAppliedBoardManager=_isAppliedBoardManager;
				// The right column reads these copies, which are taken after DataRow2 has settled
				// every flag.
				_control10IsAppliedBoardMember=_isAppliedBoardMember;
				_control10IsBoardManager=_isBoardManager;
				_control10IsBoardMember=_isBoardMember;
				_control10IsDisplayTopic=_isDisplayTopic;
				Control10(result);
				//换行
				result.Append("\r\n");
				// Footer from the settings row, followed by the closing tags.
				Control11(result);
				//换行
				result.Append("\r\n</body>\r\n</html>\r\n");
				// Released only after the whole page is written, since HtmlEncode1/3/5/9 read it
				// throughout.
				_dataRow5.Table.Dispose();
				_dataRow5=null;
			}
		}
		//封装
		private string HtmlEncode1(){
			// HTML-encoded board name for the title; HtmlEncode3 and HtmlEncode5 do the same for
			// the keywords and description.
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow5["BoardName"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//获得贴吧参数  网页标题control1_datarow5_datarow6
		private void DataRow6(StringBuilder result){
			// Appends "_" and the encoded site name, giving for example "Name吧_Site" in the title.
			_dataRow6=Utility.GetSetting();
			if(null!=_dataRow6){
				result.Append("_");
				result.Append(HtmlEncode2());
				_dataRow6=null;
			}
		}
		//封装
		private string HtmlEncode2(){
			// Reads _dataRow6, so it is only valid while DataRow6 holds the row.
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow6["SiteName"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//封装
		private string HtmlEncode3(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow5["BoardName"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//获得贴吧参数  control1_datarow5_datarow7
		private void DataRow7(StringBuilder result){
			// Keyword suffix; same pattern as DataRow6.
			_dataRow7=Utility.GetSetting();
			if(null!=_dataRow7){
				result.Append("_");
				result.Append(HtmlEncode4());
				_dataRow7=null;
			}
		}
		//封装
		private string HtmlEncode4(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow7["SiteName"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//封装
		private string HtmlEncode5(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow5["BoardName"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//获得贴吧参数  control1_datarow5_datarow8
		private void DataRow8(StringBuilder result){
			// Description suffix; same pattern as DataRow6.
			_dataRow8=Utility.GetSetting();
			if(null!=_dataRow8){
				result.Append("_");
				result.Append(HtmlEncode6());
				_dataRow8=null;
			}
		}
		//封装
		private string HtmlEncode6(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow8["SiteName"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//下一节点登录判断,control4
		private void Control4(StringBuilder result){
			//文本替换
			if(_backUrl==null){
				// The back URL is the site base plus this page's address with the trailing "?" and
				// then "&" removed, URL-encoded. For example "listmediatopic.ashx?boardid=7&"
				// becomes ".../listmediatopic.ashx?boardid=7" before encoding.
				_backUrl=HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl")+_Url.TrimEnd("?".ToCharArray()).TrimEnd(("&").ToCharArray()));
			}
			result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
			// Guests get register and login links on the user server; each carries the back URL so
			// the user returns here.
			if(CurrentContext.GetSession("userserveraccountid")==null){
				//替换字符串
				result.Append("\r\n<li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("registeraccount.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">登录</a></li>\r\n");
			}
			result.Append("\r\n");
			// Logged-in viewers get profile, personal page, optional management, password and
			// logout links.
			if(CurrentContext.GetSession("userserveraccountid")!=null){
				//替换字符串
				result.Append("\r\n<li class=\"username\"><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccount.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\"><strong>");
				result.Append(CurrentContext.GetSessionString("userserveraccountname"));
				result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
				result.Append(CurrentContext.GetSessionString("userserveraccountid"));
				result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				// Non-null means Control3 stored a manageable-board list for this session.
				if(CurrentContext.GetSession("enablemanageboardids")!=null){
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccountpassword.ashx?backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?_action=exit&backurl=");
				result.Append(_backUrl);
				result.Append("\" target=\"_self\">退出</a></li>\r\n");
			}
			result.Append("\r\n</ul>\r\n</div>");
		}
		//加载搜索栏, control5
		private void Control5(StringBuilder result){
			// The logo alt text is the site name from DataRow9.
			result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
			DataRow9(result);
			result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"\r\n");
			//文本替换
			if(_control5Type==1){
				// Exactly one action is written for types 1–4; any other type leaves the action
				// blank. Only type 4 carries the board ID.
				result.Append("searchboard.ashx");
			}
			result.Append("\r\n");
			//文本替换
			if(_control5Type==2){
				result.Append("searchi.ashx");
			}
			result.Append("\r\n");
			//文本替换
			if(_control5Type==3){
				result.Append("searchallreply.ashx");
			}
			result.Append("\r\n");
			//文本替换
			if(_control5Type==4){
				result.Append("searchreply.ashx?boardid=");
				result.Append(_control5BoardID.ToString());
			}
			// The keyword is HTML-encoded before it goes into the value attribute.
			result.Append("\r\n\">\r\n<input name=\"keyword\" value=\"");
			result.Append(HtmlEncode8());
			result.Append("\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>\r\n");
			// Mode 1 shows three site-wide radios. Mode 2 adds the per-board radio. Each radio's
			// onclick rewrites the form action on the client side.
			if(_control5Mode==1){
				result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
				if(_control5Type==1){
					result.Append("checked");
				}
				result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
				if(_control5Type==2){
					result.Append("checked");
				}
				result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
				if(_control5Type==3){
					result.Append("checked");
				}
				result.Append("/><label for=\"t3\">贴子搜索</label>\r\n");
			}
			result.Append("\r\n");
			if(_control5Mode==2){
				result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
				if(_control5Type==1){
					result.Append("checked");
				}
				result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
				if(_control5Type==2){
					result.Append("checked");
				}
				result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
				if(_control5Type==3){
					result.Append("checked");
				}
				result.Append("/><label for=\"t3\">贴子搜索</label>\r\n<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action='searchreply.ashx?boardid=");
				// The board ID is inserted into the per-board radio's script action.
				result.Append(_control5BoardID.ToString());
				result.Append("';\" ");
				if(_control5Type==4){
					result.Append("checked");
				}
				result.Append("/><label for=\"t4\">本吧贴子搜索</label>\r\n");
			}
			result.Append("\r\n</p>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>");
		}
		//文本替换
		private void DataRow9(StringBuilder result){
			// Writes the encoded site name; writes nothing when there is no settings row.
			_dataRow9=Utility.GetSetting();
			if(null!=_dataRow9){
				result.Append(HtmlEncode7());
				_dataRow9=null;
			}
		}
		//封装
		private string HtmlEncode7(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow9["SiteName"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//封装
		private string HtmlEncode8(){
			// Encodes the search keyword that DataRow5 set.
			StringBuilder text=new StringBuilder();
			text.Append(_control5Keyword);
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//加载文字广告,control6
		private void Control6(StringBuilder result){
			// Fetches adverts of type media with a 1000 timeout argument. Any exception is
			// swallowed, so an unreachable ad server only drops the adverts.
			try{
				//换行
				result.Append("\r\n");
				//远程应用程序: 广告服务器 type=media 音频视频
				string content=Http.Request(CurrentContext.GetApplicationString("advertisementserverurl")+"listadvertisement.ashx?type=media&count="+_control6Count,1000,Encoding.UTF8);
				// Replies of 30 characters or fewer are dropped rather than written into the page.
				if(content.Length>30){
					result.Append(content);
				}
				//换行
				result.Append("\r\n");
			}
			catch(Exception){
			}
		}
		//文本替换
		private string HtmlEncode9(){
			// The tab label is the shortened board name, HTML-encoded after shortening.
			StringBuilder text=new StringBuilder();
			text.Append(Subtext1());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//文本替换
		private string Subtext1(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow5["BoardName"].ToString());
			// Shortened through Text.Subtext with start 0, length 30 and marker "...".
			return Text.Subtext(text.ToString(),0,30,"...");
		}
		//加载贴吧已审核媒体主题列表,control7
		private void Control7(StringBuilder result){
			// Only reached when _isDisplayTopic is true.
			DataPaging1(result);
		}
		//媒体主题分页(1600 已审核媒体主题分页)  主栏,control7_dataPaging1
		private void DataPaging1(StringBuilder result){
			// Requests up to 50 topics for the page number in the query, using page 1 when pageno
			// is absent. The table is drawn only when the result is non-null and RowsCount is
			// above zero.
			_dataPaging1=Utility.GetMediaTopicPaging(int.Parse(QueryStringboardid),true,50,(QueryStringpageno==null)?1:int.Parse(QueryStringpageno));
			_dataPaging1Order="ID desc";
			if(null!=_dataPaging1 && _dataPaging1.RowsCount>0){
				result.Append("\r\n<table id=\"thread_list_table\" width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"30\" nowrap=\"nowrap\">点击</th>\r\n<th width=\"30\" nowrap=\"nowrap\">回复</th>\r\n<th>标题</th>\r\n<th width=\"100\">作者</th>\r\n<th width=\"135\">最后回复</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				_dataPaging1Rows1RowIndex=0;
				// Each pass writes up to two rows, a plain row then a thread_alt row. With 5 rows,
				// the passes cover 0–1, 2–3 and then 4 alone.
				while(_dataPaging1Rows1RowIndex<_dataPaging1.Value.Rows.Count){
					//换行
					result.Append("\r\n");
					DataPaging1Rows1Row1(result);
					_dataPaging1Rows1RowIndex++;
					//换行
					result.Append("\r\n");
					// Checked again so an odd row count ends after a plain row.
					if(_dataPaging1Rows1RowIndex<_dataPaging1.Value.Rows.Count){
						DataPaging1Rows1Row2(result);
						_dataPaging1Rows1RowIndex++;
					}
					//换行
					result.Append("\r\n");
				}
				// RowsCount is the total across all pages, not the rows on this page.
				result.Append("\r\n</tbody>\r\n</table>\r\n<div class=\"footer\">\r\n共有音频视频主题数<span class=\"red\">");
				result.Append(_dataPaging1.RowsCount.ToString());
				result.Append("</span>个\r\n");
				DataPaging1PagingNo1(result);
				result.Append("\r\n</div>\r\n");
				//换行
				result.Append("\r\n");
			}
			else{
				// Same message for a null result and an empty board.
				result.Append("<p class=\"tip\">本吧暂时还没有音频视频主题</p>");
			}
			// Released here so Dispose finds nothing left after a full render.
			if(null!=_dataPaging1){
				_dataPaging1.Dispose();
				_dataPaging1=null;
			}
		}
		//,control7_dataPaging1_rows1row1
		private void DataPaging1Rows1Row1(StringBuilder result){
			//换行
			result.Append("\r\n<tr>\r\n<td nowrap=\"nowrap\">");
			// Plain table row for the row at the shared index: hits, replies, linked title, elite
			// mark, author and last reply.
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"].ToString());
			result.Append("</td>\r\n<td nowrap=\"nowrap\">");
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
			result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode10());
			result.Append("</a>\r\n");
			// An elite topic gets a red marker after its title.
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"])==true){
				//换行
				result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
			}
			result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			// UserID 0 writes the author as plain encoded text. A positive ID links it to
			// user.ashx. A negative ID writes no author.
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])==0){
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
			}
			//换行
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])>0){
				result.Append("<a href=\"user.ashx?id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			// Reset for each row, so every row picks exactly one date format.
			_choose1IsBreak=false;
			//换行
			result.Append("\r\n");
			//今日
			if(!_choose1IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetToday()){
				// A reply from today shows hour and minute, each with the two-digit argument.
				_choose1IsBreak=true;
				_dateFormat1=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(_dateFormat1!=null){
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			//换行
			result.Append("\r\n");
			//本年
			if(!_choose1IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetYearStartDate()){
				// An earlier reply from this year shows month-day with no padding.
				_choose1IsBreak=true;
				_dateFormat2=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(_dateFormat2!=null){
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			//换行
			result.Append("\r\n");
			//除本年外
			if(!_choose1IsBreak){
				// Older replies show year-month-day.
				_dateFormat3=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(_dateFormat3!=null){
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			//换行
			result.Append("\r\n");
			//换行
			result.Append("\r\n&nbsp;&nbsp;\r\n");
			// The last replier follows the same 0-versus-positive ID rule as the author.
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"])==0){
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
			}
			//换行
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"])>0){
				result.Append("<a href=\"user.ashx?id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		/// <summary>
		/// HTML-encoded title of the row at the shared index.
		/// </summary>
		private string HtmlEncode10(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//,control7_dataPaging1_rows1row2
		private void DataPaging1Rows1Row2(StringBuilder result){
			//替换字符串
			result.Append("\r\n<tr class=\"thread_alt\">\r\n<td nowrap=\"nowrap\">");
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["HitCount"].ToString());
			result.Append("</td>\r\n<td nowrap=\"nowrap\">");
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
			result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode11());
			result.Append("</a>\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["IsElite"])==true){
				//换行
				result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
			}
			//替换字符串
			result.Append("\t\t\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])==0){
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
			}
			//换行
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"])>0){
				result.Append("<a href=\"user.ashx?id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["UserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Author"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			// Reset for each row, like _choose1IsBreak.
			_choose2IsBreak=false;
			//换行
			result.Append("\r\n");
			//今日
			if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetToday()){
				_choose2IsBreak=true;
				_dateFormat4=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(_dateFormat4!=null){
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			//换行
			result.Append("\r\n");
			//本年
			if(!_choose2IsBreak && Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"])>=DateTime.GetYearStartDate()){
				_choose2IsBreak=true;
				_dateFormat5=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(_dateFormat5!=null){
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}
			//换行
			result.Append("\r\n");
			//除本年外
			if(!_choose2IsBreak){
				_dateFormat6=Convert.ToDateTime(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(_dateFormat6!=null){
					result.Append(_dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}
			//换行
			result.Append("\r\n");
			//换行
			result.Append("\r\n&nbsp;&nbsp;\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"])==0){
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
			}
			//换行
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"])>0){
				result.Append("<a href=\"user.ashx?id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		/// <summary>
		/// Same encoding as HtmlEncode10, used by the alternate row.
		/// </summary>
		private string HtmlEncode11(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//control7_dataPaging1_pagingno1
		private void DataPaging1PagingNo1(StringBuilder result){
			// Window of at most 10 page links. With more than 10 pages: pages 1–10 while PageNo ≤
			// 5; otherwise PageNo-4 to PageNo+5 when PageNo+5 < PageCount, else the last 10. For
			// example, PageCount 20 with PageNo 8 gives 4–13, and PageNo 17 gives 11–20.
			if(_dataPaging1.PageCount>10){
				if(_dataPaging1.PageNo>5){
					if(_dataPaging1.PageNo+5<_dataPaging1.PageCount){
						_dataPaging1PagingNo1BeginNo=_dataPaging1.PageNo-4;
						_dataPaging1PagingNo1EndNo=_dataPaging1PagingNo1BeginNo+9;
					}
					else{
						_dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
						_dataPaging1PagingNo1BeginNo=_dataPaging1PagingNo1EndNo-9;
					}
				}
				else{
					_dataPaging1PagingNo1BeginNo=1;
					_dataPaging1PagingNo1EndNo=10;
				}
			}
			else{
				_dataPaging1PagingNo1BeginNo=1;
				_dataPaging1PagingNo1EndNo=_dataPaging1.PageCount;
			}
			// A single page draws no pager.
			if(_dataPaging1.PageCount>1){
				//换行
				result.Append("\r\n<div class=\"pager\">\r\n");
				// First and previous links appear only when there are more than 10 pages and this
				// is not page 1.
				if(_dataPaging1.PageNo!=1 && _dataPaging1.PageCount>10){
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno","1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("pageno",_dataPaging1.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				//换行
				result.Append("\r\n");
				// Links from the window start up to the page before the current one, then the
				// current page as a span, then links up to the window end.
				_dataPaging1PagingNo1PL1No=_dataPaging1PagingNo1BeginNo;
				while(_dataPaging1PagingNo1PL1No<_dataPaging1.PageNo){
					//替换字符串
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno",_dataPaging1PagingNo1PL1No.ToString()));
					result.Append("\">");
					result.Append(_dataPaging1PagingNo1PL1No.ToString());
					result.Append("</a>");
					_dataPaging1PagingNo1PL1No++;
				}
				result.Append("<span class=\"current\">");
				result.Append(_dataPaging1.PageNo.ToString());
				result.Append("</span>");
				_dataPaging1PagingNo1PR1No=_dataPaging1.PageNo+1;
				while(_dataPaging1PagingNo1PR1No<=_dataPaging1PagingNo1EndNo){
					//替换字符串
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno",_dataPaging1PagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(_dataPaging1PagingNo1PR1No.ToString());
					result.Append("</a>");
					_dataPaging1PagingNo1PR1No++;
				}
				//换行
				result.Append("\r\n");
				// Next and last links appear only when there are more than 10 pages and this is
				// not the last page.
				if(_dataPaging1.PageCount!=_dataPaging1.PageNo && _dataPaging1.PageCount>10){
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno",_dataPaging1.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("pageno",_dataPaging1.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				//换行
				result.Append("\r\n</div>\r\n");
			}
		}
		//加载提示,control8
		private void Control8(StringBuilder result){
			// Only reached when _isDisplayTopic is false.
			DataPaging2(result);
		}
		//媒体主题分页(1600 已审核媒体主题分页)  提示,control8_dataPaging2
		private void DataPaging2(StringBuilder result){
			// Runs the same paging query only to show the topic count beside the access tip. The
			// order string is not passed to that query.
			_dataPaging2=Utility.GetMediaTopicPaging(int.Parse(QueryStringboardid),true,50,(QueryStringpageno==null)?1:int.Parse(QueryStringpageno));
			_dataPaging2Order="BoardOrderNumber asc,ID desc";
			if(null!=_dataPaging2 && _dataPaging2.RowsCount>0){
				result.Append("\r\n<p class=\"tip\">");
				result.Append(_control8Tip);
				// Guests also get login and register links after the tip.
				if(CurrentContext.GetSession("userserveraccountid")==null){
					//换行
					result.Append("<br/>");
					//未登录提示
					Control9(result);
				}
				result.Append("</p>\r\n<div class=\"footer\">\r\n共有音频视频主题数<span class=\"red\">");
				result.Append(_dataPaging2.RowsCount.ToString());
				result.Append("</span>个\r\n</div>\r\n");
				//换行
				result.Append("\r\n");
			}
			else{
				result.Append("<p class=\"tip\">本吧暂时还没有音频视频主题</p>");
			}
			if(null!=_dataPaging2){
				_dataPaging2.Dispose();
				_dataPaging2=null;
			}
		}
		//未登录提示,control8_dataPaging2_control9
		private void Control9(StringBuilder result){
			//文本替换
			if(_backUrl==null){
				// Built here only if Control4 has not built it already; the rule is identical.
				_backUrl=HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl")+_Url.TrimEnd("?".ToCharArray()).TrimEnd(("&").ToCharArray()));
			}
			// Links target _top, unlike Control4's _self.
			result.Append("\r\n点此<a href=\"");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("login.ashx?backurl=");
			result.Append(_backUrl);
			result.Append("\" target=\"_top\">登录</a>\r\n（若您还没有账号,请点此<a href=\"");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("registeraccount.ashx?backurl=");
			result.Append(_backUrl);
			result.Append("\" target=\"_top\">注册</a>）");
		}
		//加载右栏,control10
		private void Control10(StringBuilder result){
			//获得当前贴吧(1521 未关闭的未删除的贴吧)
			DataRow10(result);
		}
		//获得当前贴吧(1521 未关闭的未删除的贴吧) ,control10_dataRow10
		private void DataRow10(StringBuilder result){
			// The board is loaded a third time for the right column; when it is null, nothing is
			// written.
			_dataRow10=Utility.GetBoard(int.Parse(QueryStringboardid));
			if(null!=_dataRow10){
				result.Append("\r\n<div id=\"rightpart\">\r\n<div id=\"boardinfo\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td>本吧信息</td></tr>\r\n</table>\r\n</div>\r\n<div class=\"content\">\r\n");
				//获得最新的吧主列表(您已在本吧申请吧主待审核)
				DataTable1(result);
				//换行
				result.Append("\r\n<p><br/></p>\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td valign=\"top\">会员:</td>\r\n<td valign=\"top\">\r\n<a href=\"#\" onclick=\"ListBoardMember(");
				result.Append(_dataRow10["ID"].ToString());
				result.Append(");return false;\">\r\n<span class=\"boardmember\">\r\n");
				// Passed members are counted with the board ID and true.
				result.Append(Utility.GetBoardMemberCount(System.Convert.ToInt32(_dataRow10["ID"]),true));
				result.Append("\r\n</span>位\r\n</a>\r\n</td>\r\n</tr>\r\n</table>\r\n");
				// Managers see no membership block. Others see exactly one of three: member,
				// applied and waiting, or an apply link.
				if(_control10IsBoardManager==false){
					//换行
					result.Append("\r\n");
					if(_control10IsBoardMember==true){
						//替换字符串
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您在本吧是会员身份</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
						result.Append(_dataRow10["ID"].ToString());
						result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
					}
					//换行
					result.Append("\r\n");
					if(_control10IsBoardMember==false && _control10IsAppliedBoardMember==true){
						//替换字符串
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您已经在本吧申请会员,待审核</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
						result.Append(_dataRow10["ID"].ToString());
						result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
					}
					//换行
					result.Append("\r\n");
					if(_control10IsBoardMember==false && _control10IsAppliedBoardMember==false){
						//替换字符串
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr>\r\n<td><a href=\"#\" title=\"申请加入\" alt=\"申请加入\" class=\"applyboardmember\" onclick=\"ApplyBoardMember(");
						result.Append(_dataRow10["ID"].ToString());
						result.Append(");return false;\"></a></td>\r\n<td>&nbsp;<a href=\"#\" onclick=\"AboutBoardMember(");
						result.Append(_dataRow10["ID"].ToString());
						result.Append(");return false;\">了解会员特权</a></td>\r\n</tr>\r\n</table>\r\n");
					}
					//换行
					result.Append("\r\n");
				}
				//换行
				result.Append("\r\n<div style=\"clear:both;\"></div>\r\n</div>\r\n</div>\r\n");
				// Recommended image topics are shown only when the viewer may view topics.
				if(_control10IsDisplayTopic){
					//换行
					result.Append("\r\n");
					//获得推荐的图片主题列表
					DataTable2(result);
					//换行
					result.Append("\r\n");
				}
				//换行
				result.Append("\r\n\r\n");
				//获得本吧推荐贴吧列表(本吧目录&lt;a)
				DataTable3(result);
				//换行
				result.Append("\r\n\r\n</div>\r\n");
				// Released after the right column is done, since every link above reads its ID.
				_dataRow10.Table.Dispose();
				_dataRow10=null;
			}
		}
		//获得最新的吧主列表(您已在本吧申请吧主待审核),control10_dataRow10_dataTable1
		private void DataTable1(StringBuilder result){
			// Loads the board's managers with the arguments true and 0. The first branch also
			// lists them; the else branch covers null or empty results.
			_dataTable1Order="";
			_dataTable1=Utility.GetBoardManagerTop(System.Convert.ToInt32(_dataRow10["ID"]),true,0);
			if(null!=_dataTable1 && _dataTable1.Rows.Count>0){
				//换行
				result.Append("\r\n");
				//换行
				result.Append("\r\n");
				// With managers listed, the apply prompt appears only while there are fewer than 3
				// and the viewer is not a manager.
				if(_dataTable1.Rows.Count<3 && _control10IsBoardManager==false){
					//换行
					result.Append("\r\n");
					if(_control10IsAppliedBoardManager==true){
						result.Append("您已经在本吧申请吧主,待审核");
					}
					//换行
					result.Append("\r\n");
					if(_control10IsAppliedBoardManager==false){
						//替换字符串
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
						// Guests and passed members get ApplyBoardManager. Logged-in non-members
						// get AboutApplyBoardManager instead.
						if(CurrentContext.GetSession("userserveraccountid")==null){
							//替换字符串
							result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
							result.Append(_dataRow10["ID"].ToString());
							result.Append(")\"></a>");
						}
						//换行
						result.Append("\r\n");
						if(CurrentContext.GetSession("userserveraccountid")!=null){
							//换行
							result.Append("\r\n");
							if(_control10IsBoardMember==true){
								//替换字符串
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
								result.Append(_dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							//换行
							result.Append("\r\n");
							if(_control10IsBoardMember==false){
								//替换字符串
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
								result.Append(_dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							//换行
							result.Append("\r\n");
						}
						result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
					}
					//换行
					result.Append("\r\n");
				}
				//替换字符串
				result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td style=\"vertical-align: top;\" nowrap=\"nowrap\">吧主:</td>\r\n<td style=\"vertical-align: top;\">\r\n<ul>\r\n");
				_dataTable1Rows1RowIndex=0;
				while(_dataTable1Rows1RowIndex<_dataTable1.Rows.Count){
					DataTable1Rows1Row1(result);
					_dataTable1Rows1RowIndex++;
				}
				result.Append("\r\n</ul>\r\n</td>\r\n</tr>\r\n</table>\r\n");
			}
			else{
				//换行
				result.Append("\r\n");
				// With no managers, any non-manager gets the applied notice or the apply link,
				// under the same rules as above.
				if(_control10IsBoardManager==false){
					//换行
					result.Append("\r\n");
					if(_control10IsAppliedBoardManager==true){
						result.Append("您已经在本吧申请吧主,待审核");
					}
					//换行
					result.Append("\r\n");
					if(_control10IsAppliedBoardManager==false){
						//替换字符串
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
						if(CurrentContext.GetSession("userserveraccountid")==null){
							//替换字符串
							result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
							result.Append(_dataRow10["ID"].ToString());
							result.Append(")\"></a>");
						}
						//换行
						result.Append("\r\n");
						if(CurrentContext.GetSession("userserveraccountid")!=null){
							//换行
							result.Append("\r\n");
							if(_control10IsBoardMember==true){
								//替换字符串
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
								result.Append(_dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							//换行
							result.Append("\r\n");
							if(_control10IsBoardMember==false){
								//替换字符串
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
								result.Append(_dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							//换行
							result.Append("\r\n");
						}
						result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
					}
					//换行
					result.Append("\r\n");
				}
				//换行
				result.Append("\r\n");
			}
			// Released on both branches.
			if(null!=_dataTable1){
				_dataTable1.Dispose();
				_dataTable1=null;
			}
		}
		//,control10_dataRow10_dataTable1_rows1row1
		private void DataTable1Rows1Row1(StringBuilder result){
			//替换字符串
			result.Append("\r\n<li><a href=\"user.ashx?id=");
			// One list item per manager, linking the user ID and showing the encoded user name.
			result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["UserID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(_dataTable1.Rows[_dataTable1Rows1RowIndex]["UserName"].ToString()));
			result.Append("</a><span id=\"applyboardmanager\"></span></li>\r\n");
		}
		//获得推荐的图片主题列表,control10_dataRow10_dataTable2
		private void DataTable2(StringBuilder result){
			// Requests up to 20 recommended image topics. Only the first is visible; the rest are
			// written hidden for the rotating script.
			_dataTable2Order="";
			_dataTable2=Utility.GetRecommendedImageTopicTop(System.Convert.ToInt32(_dataRow10["ID"]),20);
			if(null!=_dataTable2 && _dataTable2.Rows.Count>0){
				//替换字符串
				result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td><a href=\"listimagetopic.ashx?boardid=");
				result.Append(_dataRow10["ID"].ToString());
				result.Append("\" target=\"_self\">图片主题</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n");
				_dataTable2Rows1RowIndex=0;
				while(_dataTable2Rows1RowIndex<_dataTable2.Rows.Count){
					DataTable2Rows1Row1(result);
					_dataTable2Rows1RowIndex++;
					// The limit is the current index plus count-1, capped at count. After the
					// first row it always reaches the end, so the outer loop runs once. With 4
					// rows: row 0 visible, rows 1–3 hidden.
					int rows=_dataTable2Rows1RowIndex+(_dataTable2.Rows.Count-1);
					if(rows>_dataTable2.Rows.Count){
						rows=_dataTable2.Rows.Count;
					}
					while(_dataTable2Rows1RowIndex<rows){
						DataTable2Rows1Row2(result);
						_dataTable2Rows1RowIndex++;
					}
				}
				//替换字符串
				result.Append("\r\n</div>\r\n</div>\r\n<script>\r\nsetInterval(\"PlayImage('imagetopiccontent')\",5000);\r\n</script>\r\n");
			}
			// The script at the end of the block calls PlayImage on this block every 5000 ms.
			if(null!=_dataTable2){
				_dataTable2.Dispose();
				_dataTable2=null;
			}
		}
		//,control10_dataRow10_dataTable2_rows1row1
		private void DataTable2Rows1Row1(StringBuilder result){
			// Visible image link. Both the image URL and the title are HTML-encoded into
			// attributes.
			result.Append("\r\n<a href=\"listreply.ashx?topicid=");
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\"><img src=\"");
			result.Append(HttpUtility.HtmlEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
			result.Append("\" title=\"");
			result.Append(HtmlEncode12());
			result.Append("\"></a>");
		}
		private string HtmlEncode12(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//,control10_dataRow10_dataTable2_rows1row2
		private void DataTable2Rows1Row2(StringBuilder result){
			// Same link as the visible one, but hidden with display:none.
			result.Append("<a href=\"listreply.ashx?topicid=");
			result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\" style=\"display:none;\"><img src=\"");
			result.Append(HttpUtility.HtmlEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
			result.Append("\" title=\"");
			result.Append(HtmlEncode13());
			result.Append("\"></a>\r\n");
		}
		private string HtmlEncode13(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		//获得随机贴吧列表(贴吧目录),control10_dataRow10_dataTable3
		private void DataTable3(StringBuilder result){
			// Asks for 21 random boards. The first 20 are listed and the 21st only triggers the
			// "more" link. The order string is not passed to the query.
			_dataTable3Order="ID asc";
			_dataTable3=Utility.GetRandomBoardTop(21);
			if(null!=_dataTable3 && _dataTable3.Rows.Count>0){
				//替换字符串
				result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">贴吧目录</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n<ul>\r\n");
				_dataTable3Rows1RowIndex=0;
				while(_dataTable3Rows1RowIndex<_dataTable3.Rows.Count){
					//换行
					result.Append("\r\n");
					// Each pass lists up to 20 rows. With 21 rows, rows 0–19 are listed, row 20
					// goes to DataTable3Rows1Row2, which writes nothing, and the index then
					// reaches 21.
					int rows=_dataTable3Rows1RowIndex+20;
					if(rows>_dataTable3.Rows.Count){
						rows=_dataTable3.Rows.Count;
					}
					while(_dataTable3Rows1RowIndex<rows){
						DataTable3Rows1Row1(result);
						_dataTable3Rows1RowIndex++;
					}
					//换行
					result.Append("\r\n");
					// The row after each batch of 20 is consumed without output.
					if(_dataTable3.Rows.Count>_dataTable3Rows1RowIndex){
						DataTable3Rows1Row2(result);
						_dataTable3Rows1RowIndex++;
					}
					//换行
					result.Append("\r\n");
				}
				//换行
				result.Append("\r\n");
				// More than 20 boards adds a "more" item that opens the board directory.
				if(_dataTable3.Rows.Count>20){
					result.Append("<li><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">更多&gt;&gt;</a></li>");
				}
				//换行
				result.Append("\r\n</ul>\r\n</div>\r\n</div>\r\n");
			}
			if(null!=_dataTable3){
				_dataTable3.Dispose();
				_dataTable3=null;
			}
		}
		//,control10_dataRow10_dataTable3_rows1row1
		private void DataTable3Rows1Row1(StringBuilder result){
			// Each board links to its listtopic page with a shortened, encoded name.
			result.Append("\r\n<li><a href=\"listtopic.ashx?boardid=");
			result.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode14());
			result.Append("</a></li>\r\n");
		}
		private string HtmlEncode14(){
			StringBuilder text=new StringBuilder();
			text.Append(Subtext2());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		/// <summary>
		/// Shortened through Text.Subtext with start 0, length 20 and marker "..".
		/// </summary>
		private string Subtext2(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataTable3.Rows[_dataTable3Rows1RowIndex]["BoardName"].ToString());
			return Text.Subtext(text.ToString(),0,20,"..");
		}
		//control10_dataRow10_dataTable3_rows1row2
		private void DataTable3Rows1Row2(StringBuilder result){
		}
		//加载页脚,control11
		private void Control11(StringBuilder result){
			//获得参数
			DataRow11(result);
		}
		//获得参数,control11_dataRow11
		private void DataRow11(StringBuilder result){
			// Footer from the settings row; nothing is written when the row is null.
			_dataRow11=Utility.GetSetting();
			if(null!=_dataRow11){
				result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
				result.Append(_dataRow11["Copyright"].ToString());
				result.Append("&nbsp;\r\n");
				if(_dataRow11["ICP"].ToString()!=""){
					//替换字符串
					result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
					result.Append(HtmlEncode15());
					result.Append("</a>&nbsp;");
				}
				result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
				result.Append(_dataRow11["TrackingCodes"].ToString());
				result.Append("</p>\r\n</div>\r\n");
				_dataRow11=null;
			}
		}
		/// <summary>
		/// Encodes the ICP setting held in _dataRow11; only valid during DataRow11.
		/// </summary>
		private string HtmlEncode15(){
			StringBuilder text=new StringBuilder();
			text.Append(_dataRow11["ICP"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
	}
}
