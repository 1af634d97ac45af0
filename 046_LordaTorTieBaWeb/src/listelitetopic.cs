/*
 * Renders one HTML page that lists a board's elite topics, either for a live request or as a
 * static file whose name encodes the board and page number. Load first runs Control1, which ends
 * the request when the site is closed, when the board id is missing, or when the board is unknown,
 * unreviewed or closed; otherwise it works out the visitor's role and the view and post rights
 * into instance fields. DataRow5 then writes the head, user bar, search form, advertisement, tab
 * bar, topic table or restriction tip, right-hand board panel and footer into the shared Result
 * builder, reading those fields along the way. Application, session and cookie state comes from
 * CurrentContext and HttpContext.Current, and server URLs are cached in Application state from
 * application.config on first use. Each data table is disposed as soon as its section is written,
 * and Dispose releases any table still held.
 */
using System;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;
using System.Data;
using System.IO;
using System.Web;
using System.Xml;
using System.Text;
namespace LordaTor.TieBa.Web
{
	/// <summary>
	/// 精品主题列表页面生成的基类
	/// </summary>
	public class listelitetopic: IDisposable 
	{
		/// <summary>
		/// Raw query-string values that the caller sets before a Generate method runs. Control1
		/// redirects when boardid is null or blank, and later steps pass it to int.Parse, so a
		/// non-numeric value throws. A null pageno means page 1 for the topic query, and the URL
		/// builders skip it.
		/// </summary>
		public System.String QueryStringboardid;
		public System.String QueryStringpageno;
		/// <summary>
		/// Physical root used to locate application.config, and the URL prefix that GetBaseUrl puts
		/// in front of the handler name; the constructor sets both.
		/// </summary>
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// True only while GenerateStaticPage runs; GetUrl then builds file names instead of
		/// handler query strings.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Base URL of this page with its current query values. Load builds it first so that
		/// Control4 and Control9 can derive the encoded back address from it.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Output buffer returned by both Generate methods. Load empties it before each render, so
		/// one instance can render again, but each call replaces the earlier text and callers
		/// holding the old reference see the new content.
		/// </summary>
		public StringBuilder Result = new StringBuilder(18001);
		/// <summary>
		/// Rows fetched by the DataRow methods. Most are read only inside their own method and set
		/// back to null once their section is written.
		/// </summary>
		private DataRow _dataRow1;
		private DataRow _dataRow2;
		private DataRow _dataRow3;
		private DataRow _dataRow4;
		private DataRow _dataRow5;
		private DataRow _dataRow6;
		private DataRow _dataRow7;
		private DataRow _dataRow8;
		/// <summary>
		/// Inputs for the search header that DataRow5 sets just before calling Control5: Mode picks
		/// which radio set appears, Type picks the form action and the checked radio, Keyword fills
		/// the search box and BoardID goes into the per-board search target.
		/// </summary>
		private int _control5Mode;
		private int _control5Type;
		private string _control5Keyword;
		private int _control5BoardID;
		private DataRow _dataRow9;
		/// <summary>
		/// Number of advertisement items Control6 asks the advertisement server for.
		/// </summary>
		private int _control6Count;
		/// <summary>
		/// Current page of elite topics and the row cursor shared by the row writers. The writers
		/// read the row at this index instead of taking it as a parameter, so the cursor must point
		/// at the intended row before each call.
		/// </summary>
		private DataPaging _dataPaging1;
		private string _dataPaging1Order;
		private int _dataPaging1Rows1RowIndex;
		/// <summary>
		/// Per-row flags for the three-way choice of date format in the two row writers; once one
		/// branch matches, its flag stops the later branches for that row.
		/// </summary>
		private bool _choose1IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		/// <summary>
		/// Window of page numbers shown by the pager, plus the loop cursors for the links to the
		/// left and right of the current page.
		/// </summary>
		private int _dataPaging1PagingNo1BeginNo;
		private int _dataPaging1PagingNo1EndNo;
		private int _dataPaging1PagingNo1PL1No;
		private int _dataPaging1PagingNo1PR1No;
		/// <summary>
		/// Restriction message that DataPaging2 shows in place of the topic table.
		/// </summary>
		private string _control8Tip;
		private DataPaging _dataPaging2;
		private string _dataPaging2Order;
		/// <summary>
		/// Copies of the visitor's role and visibility, taken by DataRow5 just before the
		/// right-hand panel renders and read only by that panel.
		/// </summary>
		private bool _control10IsBoardManager;
		private bool _control10IsAppliedBoardManager;
		private bool _control10IsBoardMember;
		private bool _control10IsAppliedBoardMember;
		private bool _control10IsDisplayTopic;
		private DataRow _dataRow10;
		/// <summary>
		/// Board managers, recommended image topics and random boards for the right-hand panel,
		/// each with its own row cursor.
		/// </summary>
		private DataTable _dataTable1;
		private string _dataTable1Order;
		private int _dataTable1Rows1RowIndex;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private int _dataTable2Rows1RowIndex;
		private DataTable _dataTable3;
		private string _dataTable3Order;
		private int _dataTable3Rows1RowIndex;
		private DataRow _dataRow11;
		/// <summary>
		/// Visitor's standing on this board, set by DataRow3 and DataRow4: applied means a record
		/// exists, member or manager means the record is also passed. All four start false, so
		/// guests and users without records count as neither.
		/// </summary>
		private bool _isAppliedBoardMember;
		private bool _isBoardMember;
		private bool _isAppliedBoardManager;
		private bool _isBoardManager = false;
		/// <summary>
		/// View and post rights start out granted and only DataRow2 turns them off; the matching
		/// tip fields then hold the message that names the role needed.
		/// </summary>
		private bool _isDisplayTopic = true;
		private string _isDisplayTopicTip;
		private bool _enableAddTopic = true;
		private string _enableAddTopicTip;
		/// <summary>
		/// URL-encoded back address, built lazily by Control4 or Control9, whichever runs first,
		/// then reused by both.
		/// </summary>
		private string _backUrl;
		/// <summary>
		/// Stores the two paths only; no data is loaded until a Generate method is called.
		/// </summary>
		public listelitetopic(string physicalApplicationPath,string directoryPath)
		{
			this._physicalApplicationPath = physicalApplicationPath;
			this._directoryPath = directoryPath;
		}

		/// <summary>
		/// Finalizer path that also releases held tables; the public Dispose suppresses it after
		/// running the same cleanup.
		/// </summary>
		~listelitetopic()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// 释放实例变量
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			// Every render method disposes and clears its own table when it finishes, so these
			// branches only find something to release when rendering stopped partway, for example
			// after a redirect or Response.End. Rows are released through their owning Table.
			if(this._dataRow2 != null)
			{
				this._dataRow2.Table.Dispose();
				this._dataRow2 = null;
			}
			if(this._dataRow5 != null)
			{
				this._dataRow5.Table.Dispose();
				this._dataRow5 = null;
			}
			if(this._dataPaging1 != null)
			{
				this._dataPaging1.Dispose();
				this._dataPaging1 = null;
			}
			if(this._dataPaging2 != null)
			{
				this._dataPaging2.Dispose();
				this._dataPaging2 = null;
			}
			if(this._dataRow10 != null)
			{
				this._dataRow10.Table.Dispose();
				this._dataRow10 = null;
			}
			if(this._dataTable1 != null)
			{
				this._dataTable1.Dispose();
				this._dataTable1 = null;
			}
			if(this._dataTable2 != null)
			{
				this._dataTable2.Dispose();
				this._dataTable2 = null;
			}
			if(this._dataTable3 != null)
			{
				this._dataTable3.Dispose();
				this._dataTable3 = null;
			}
		}
		/// <summary>
		/// Releases any held tables and tells the runtime not to run the finalizer afterwards.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 生成动态内容
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			// Live mode: pager links point back to the .ashx handler with query strings.
			this._isStaticMode = false;
			this.Load();
			return this.Result;
		}
		/// <summary>
		/// 生成静态内容
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			// Static mode: the extension is appended to every generated name. The returned
			// fileName is the name for the current board and page; for example boardid 5, pageno 2
			// and extension .htm give listelitetopicboardid5pageno2.htm.
			this._isStaticMode = true;
			this._generateFileExtension = extension;
			this.Load();
			// Computed after Load, from the same query values that drove the render.
			fileName = this.GetUrl(null,null);
			return this.Result;
		}
		private void Load()
		{
			// Built before any output because the user bar and the login tip both derive the back
			// address from it.
			this._Url = this.GetBaseUrl(null);
			StringBuilder myBuilder = this.Result;
			// Clearing the shared builder keeps output from an earlier call on this instance out
			// of the new page.
			if(myBuilder.Length>0)
			{
				myBuilder.Remove(0,myBuilder.Length);
			}
			// Control1 must run before DataRow5: it validates the site and board, may end the
			// request, and sets the role and permission fields that DataRow5 and the right-hand
			// panel read.
			this.Control1(myBuilder);
			myBuilder.Append("\r\n");
			this.DataRow5(myBuilder);
		}
		/// <summary>
		/// Builds the handler URL with the current query values, leaves out the one named by key,
		/// and ends with a separator ready for another parameter. Example: directory /tieba/,
		/// boardid 5, pageno 2 and key null give
		/// /tieba/listelitetopic.ashx?boardid=5&amp;pageno=2&amp;; with neither value set the
		/// result ends at the question mark. Callers that need a finished URL trim the trailing ?
		/// or &amp;.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = this._directoryPath + "listelitetopic.ashx?";
			bool isFirst = true;
			if(key == null || key != "boardid")
			{
				if(this.QueryStringboardid != null && this.QueryStringboardid != "")
				{
					isFirst = false;
					url += "boardid=" + this.QueryStringboardid;
				}
			}
			if(key == null || key != "pageno")
			{
				if(this.QueryStringpageno != null && this.QueryStringpageno != "")
				{
					if(isFirst)
					{
						isFirst = false;
						url += "pageno=" + this.QueryStringpageno;
					}
					else
					{
						url += "&pageno=" + this.QueryStringpageno;
					}
				}
			}
			// A trailing & is added only after at least one parameter; with none, the ? already
			// serves as the separator.
			if(!isFirst)
			{
				url += "&";
			}
			return url;
		}
		/// <summary>
		/// Returns the address of this page with the parameter named by key set to value and the
		/// other current query value kept, in the form that matches the mode. The pager calls it
		/// with key pageno; a null key reproduces the current page.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			// Static names join parameter names and values with no separators at all: boardid 5
			// with key pageno and value 3 gives listelitetopicboardid5pageno3, followed by the
			// stored extension.
			if(this._isStaticMode == true)
			{
				string url = "listelitetopic";
				if(key != null && key == "boardid")
				{
					url += "boardid" + value;
				}
				else if(this.QueryStringboardid != null && this.QueryStringboardid != "")
				{
					url += "boardid" + this.QueryStringboardid;
				}
				if(key !=null && key == "pageno")
				{
					url += "pageno" + value;
				}
				else if(this.QueryStringpageno != null && this.QueryStringpageno != "")
				{
					url += "pageno" + this.QueryStringpageno;
				}
				url+= this._generateFileExtension;
				return url;
			}
			else
			{
				// The dynamic form is relative and has no trailing separator: boardid 5, key
				// pageno and value 3 give listelitetopic.ashx?boardid=5&pageno=3; a lone pageno
				// gives listelitetopic.ashx?pageno=3.
				string url = "listelitetopic.ashx?";
				bool isFirst = true;
				if(key != null && key == "boardid")
				{
					isFirst = false;
					url += "boardid=" + value;
				}
				else if(this.QueryStringboardid != null && this.QueryStringboardid != "")
				{
					isFirst = false;
					url += "boardid=" + this.QueryStringboardid;
				}
				if(key !=null && key == "pageno")
				{
					if(isFirst)
					{
						isFirst = false;
						url += "pageno=" + value;
					}
					else
					{
						url += "&pageno=" + value;
					}
				}
				else if(this.QueryStringpageno != null && this.QueryStringpageno != "")
				{
					if(isFirst)
					{
						isFirst = false;
						url += "pageno=" + this.QueryStringpageno;
					}
					else
					{
						url += "&pageno=" + this.QueryStringpageno;
					}
				}
				return url;
			}
		}
		/// <summary>
		/// Runs the checks that precede any visible output, in this order: site open state and
		/// server URL cache, session restore from the login cookie, board id presence, then board
		/// lookup and permissions.
		/// </summary>
		private void Control1(System.Text.StringBuilder result)
		{
			result.Append("\r\n");
			this.Control2(result);
			result.Append("\r\n");
			this.Control3(result);
			result.Append("\r\n");
			// A null or blank board id sends the visitor to the tip page. In classic ASP.NET the
			// one-argument Redirect ends the response, so the board lookup below normally does not
			// run for such requests.
			if(QueryStringboardid == null)
			{
				System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message="+ System.Web.HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
			else if(QueryStringboardid.Trim() == "")
			{
				System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message=" + System.Web.HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
			result.Append("\r\n");
			// Board lookup, status checks and permission setup; it needs the session state that
			// Control3 has just settled.
			this.DataRow2(result);
		}

		/// <summary>
		/// Checks the site switch, then, while htiebaurl is absent from Application state, resolves
		/// the admin, user and advertisement server URLs from application.config. htiebaurl is
		/// written last, so its presence marks the cache as complete and later requests skip the
		/// whole block.
		/// </summary>
		private void Control2(System.Text.StringBuilder result)
		{
			result.Append("\r\n");
			this.DataRow1(result);
			result.Append("\r\n");
			if(CurrentContext.GetApplication("htiebaurl") == null)
			{
				string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
				if(url.IndexOf('?')>-1)
				{
					url = url.Substring(0,url.IndexOf('?'));
				}  //去掉查询字符串
				url = url.Substring(0,url.LastIndexOf('/') + 1);
				// The config file is read only when the cache is incomplete. Each server element
				// is found by tag name and the first match is used, so a missing element or
				// attribute throws here.
				XmlDocument xmlDocument = IOUtility.ConfigFile.Read(this._physicalApplicationPath + "application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("adminserverurl") == null)
					{
						string value = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(value == "")
						{
							value = url;
						}
						else if(value[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://")+3);
							value = url.Substring(0,url.IndexOf("://")+3) + host.Substring(0,host.IndexOf('/')) + value;
						}
						else if(value.IndexOf("://") < 0)
						{
							value = url + value;
						}
						System.Web.HttpContext.Current.Application["adminserverurl"] = value;
						// Key and vector are cached with the URL; Control3 uses the user server
						// pair for AES on the login cookie.
						System.Web.HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl has its own cache key, so it is stored even when serverurl was
					// cached on an earlier request.
					System.Web.HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("userserverurl") == null)
					{
						// Same resolution rules as for the admin server, applied to the userserver
						// element.
						string value = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(value == "")
						{
							value = url;
						}
						else if(value[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://")+3);
							value = url.Substring(0,url.IndexOf("://")+3) + host.Substring(0,host.IndexOf('/')) + value;
						}
						else if(value.IndexOf("://") < 0)
						{
							value = url + value;
						}
						System.Web.HttpContext.Current.Application["userserverurl"] = value;
						System.Web.HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// The advertisement server needs only a URL; Control6 appends its listing handler
				// to it.
				if(CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string value = xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(value == "")
					{
						value = url;
					}
					else if(value[0] == '/')
					{
						string host = url.Substring(url.IndexOf("://")+3);
						value = url.Substring(0,url.IndexOf("://")+3) + host.Substring(0,host.IndexOf('/')) + value;
					}
					else if(value.IndexOf("://") < 0)
					{
						value = url + value;
					}
					System.Web.HttpContext.Current.Application["advertisementserverurl"] = value;
				}
				System.Web.HttpContext.Current.Application["htiebaurl"] = url;
			}
		}
		/// <summary>
		/// Reads the site setting row; when IsOpened is false it writes the close reason and ends
		/// the response, so nothing else of the page is produced. A null setting row lets the page
		/// continue as if the site were open.
		/// </summary>
		private void DataRow1(System.Text.StringBuilder result)
		{
			this._dataRow1 = Utility.GetSetting();
			if(this._dataRow1 != null)
			{
				result.Append("\r\n");
				if(Convert.ToBool(this._dataRow1["IsOpened"]) == false)
				{
					result.Append("\r\n<p>\r\n");
					// The reason is HTML-encoded first, so the only markup added is the <br/> that
					// replaces each line break.
					result.Append(System.Web.HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));
					System.Web.HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				this._dataRow1 = null;
			}
		}

		/// <summary>
		/// Restores a login from the userserveraccount cookie when the session has no account id
		/// yet, then records in the session which boards the account may manage.
		/// </summary>
		private void Control3(System.Text.StringBuilder result)
		{
			if(CurrentContext.GetSession("userserveraccountid") == null && CurrentContext.GetCookie("userserveraccount","data") != null)
			{
				try
				{
					// The cookie data is decrypted with the user server key and vector,
					// re-encrypted with the current time appended after a comma, and sent to the
					// user server's relogin action with a timeout argument of 10000.
					string accountData = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount","data"),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"));
					string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString() ,CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"),true);
					string reloginResult = NetUtility.Http.Request(CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData,10000,Encoding.UTF8);
					// A non-empty reply is parsed as the numeric account id; anything non-numeric
					// throws and is handled by the catch below. The account name is the first
					// comma-separated field of the decrypted cookie data.
					if(reloginResult != "")
					{
						System.Web.HttpContext.Current.Session["userserveraccountid"] = int.Parse(reloginResult);
						System.Web.HttpContext.Current.Session["userserveraccountname"] =  accountData.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
					}
					else
					{
						// An empty reply replaces the cookie with one of the same name and path
						// that carries no data value, so later requests no longer present the old
						// login data; the catch does the same when decryption or the request
						// fails.
						HttpCookie myCookie = new HttpCookie("userserveraccount");
						myCookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
						myCookie.Expires = System.DateTime.Now.AddDays(1);
						myCookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(myCookie);
					}
				}
				catch
				{
					HttpCookie myCookie = new HttpCookie("userserveraccount");
					myCookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
					myCookie.Expires = System.DateTime.Now.AddDays(1);
					myCookie.HttpOnly = true;
					System.Web.HttpContext.Current.Response.Cookies.Add(myCookie);
				}
			}
			result.Append("\r\n");
			// enablemanageboardids is refreshed on every render and set to null for guests;
			// Control4 shows the manage link whenever it is non-null.
			if(CurrentContext.GetSession("userserveraccountid") != null)
			{
				int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
				System.Web.HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
			}
			else
			{
				System.Web.HttpContext.Current.Session["enablemanageboardids"] = null;
			}
		}
		/// <summary>
		/// Looks up the board, sends the visitor to the tip page when it is unreviewed, closed or
		/// missing, and otherwise sets the role and permission fields. DataRow3 and DataRow4 read
		/// this row's ID, so they must run before the row is disposed at the end.
		/// </summary>
		private void DataRow2(System.Text.StringBuilder result)
		{
			this._dataRow2 = Utility.GetBoard(int.Parse(this.QueryStringboardid));
			if(this._dataRow2 != null)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				if(Convert.ToBool(this._dataRow2["IsPassed"]) == false)
				{
					System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message="+ System.Web.HttpUtility.UrlEncode("您访问的贴吧正在审核中"));
				}
				if(Convert.ToBool(this._dataRow2["IsOpened"]) == false)
				{
					System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message="+ System.Web.HttpUtility.UrlEncode("您访问的贴吧已关闭"));
				}
				result.Append("\r\n");
				// Role lookups happen only for a logged-in session; for guests every role flag
				// stays false.
				if(CurrentContext.GetSession("userserveraccountid") != null)
				{
					result.Append("\r\n");
					this.DataRow3(result);
					result.Append("\r\n");
					this.DataRow4(result);
					result.Append("\r\n");
				}
				result.Append("\r\n");
				// Passed managers keep full view and post rights. Everyone else is checked against
				// the flags for their tier: passed members use the member flags, other logged-in
				// users the user flags, guests the guest flags. When a right is denied, the tip
				// names the lowest tier that has it; a guest on a board with EnableGuestViewTopic
				// false and EnableUserViewTopic true is told to log in first.
				if(this._isBoardManager == false)
				{
					// Only a passed membership counts here; a user whose application is pending
					// falls through to the logged-in branch.
					if(this._isBoardMember)
					{
						if(Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]) == false)
						{
							this._isDisplayTopic = false;
							this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
						}
						if(Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]) == false)
						{
							this._enableAddTopic = false;
							this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
						}
					}
					else if(CurrentContext.GetSession("userserveraccountid") != null)
					{
						if(Convert.ToBool(this._dataRow2["EnableUserViewTopic"]) == false)
						{
							this._isDisplayTopic = false;
							if(Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]) == true)
							{
								this._isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
							}
							else
							{
								this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
							}
						}
						if(Convert.ToBool(this._dataRow2["EnableUserAddTopic"]) == false)
						{
							this._enableAddTopic = false;
							if(Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]) == true)
							{
								this._enableAddTopicTip = "只有本吧的会员才能发表新贴";
							}
							else
							{
								this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
							}
						}
					}
					else
					{
						if(Convert.ToBool(this._dataRow2["EnableGuestViewTopic"]) == false)
						{
							this._isDisplayTopic = false;
							if(Convert.ToBool(this._dataRow2["EnableUserViewTopic"]) == true)
							{
								this._isDisplayTopicTip = "您需要先登录才能浏览其中的内容";
							}
							else if(Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]) == true)
							{
								this._isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
							}
							else
							{
								this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
							}
						}
						if(Convert.ToBool(this._dataRow2["EnableGuestAddTopic"]) == false)
						{
							this._enableAddTopic = false;
							if(Convert.ToBool(this._dataRow2["EnableUserAddTopic"]) == true)
							{
								this._enableAddTopicTip = "您需要先登录才能发表新贴";
							}
							else if(Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]) == true)
							{
								this._enableAddTopicTip = "只有本吧的会员才能发表新贴";
							}
							else
							{
								this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
							}
						}
					}
				}
				result.Append("\r\n");
				// The row is released as soon as the checks are done; DataRow5 and DataRow10 fetch
				// the board again for their own sections.
				this._dataRow2.Table.Dispose();
				this._dataRow2 = null;
			}
			else
			{
				result.Append("\r\n");
				System.Web.HttpContext.Current.Response.Redirect("tip.ashx?message=" + System.Web.HttpUtility.UrlEncode("您访问的贴吧不存在"));
				result.Append("\r\n");
			}
		}
		/// <summary>
		/// Any membership record marks the visitor as having applied, and only a passed record
		/// makes them a member; no record leaves both false.
		/// </summary>
		private void DataRow3(System.Text.StringBuilder result)
		{
			this._dataRow3 = Utility.GetBoardMember(System.Convert.ToInt32(this._dataRow2["ID"]),(int)CurrentContext.GetSession("userserveraccountid"));
			if(this._dataRow3 != null)
			{
				result.Append("\r\n");
				this._isAppliedBoardMember = true;
				if(Convert.ToBool(this._dataRow3["IsPassed"]) == true)
				{
					this._isBoardMember = true;
				}
				result.Append("\r\n");
				this._dataRow3 = null;
			}
		}
		/// <summary>
		/// Same rule for manager records: any record means applied, a passed record means manager.
		/// This is the flag that exempts the visitor from the tier checks in DataRow2.
		/// </summary>
		private void DataRow4(System.Text.StringBuilder result)
		{
			this._dataRow4 = Utility.GetBoardManager(System.Convert.ToInt32(this._dataRow2["ID"]),(int)CurrentContext.GetSession("userserveraccountid"));
			if(this._dataRow4 != null)
			{
				result.Append("\r\n");
				this._isAppliedBoardManager = true;
				if(Convert.ToBool(this._dataRow4["IsPassed"]) == true)
				{
					this._isBoardManager = true;
				}
				result.Append("\r\n");
				this._dataRow4 = null;
			}
		}

		/// <summary>
		/// Writes the whole visible page. It fetches the board again, and if the board cannot be
		/// found at this point nothing at all is written. Title, keywords and description each get
		/// the encoded board name, a literal suffix and, when the setting row exists, an underscore
		/// and the site name.
		/// </summary>
		private void DataRow5(System.Text.StringBuilder result)
		{
			this._dataRow5 = Utility.GetBoard(int.Parse(this.QueryStringboardid));
			if(this._dataRow5 != null)
			{
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>");
				result.Append(this.HtmlEncode1());
				result.Append("吧");
				this.DataRow6(result);
				result.Append("</title>\r\n<meta name=\"keywords\" content=\"");
				result.Append(this.HtmlEncode3());
				result.Append("吧");
				this.DataRow7(result);
				result.Append("\"/>\r\n<meta name=\"description\" content=\"");
				result.Append(this.HtmlEncode5());
				result.Append("吧");
				this.DataRow8(result);
				result.Append("\"/>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/listtopic.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
				this.Control4(result);
				result.Append("\r\n");
				// Search header in mode 2, with four radios including search within this board,
				// type 1 checked and the board name prefilled as keyword.
				this._control5BoardID = System.Convert.ToInt32(this._dataRow5["ID"]);
				this._control5Keyword = this._dataRow5["BoardName"].ToString();
				this._control5Mode = 2;
				this._control5Type = 1;
				this.Control5(result);
				result.Append("\r\n");
				// A single media advertisement is requested.
				this._control6Count = 1;
				this.Control6(result);
				// Tab bar linking to this board's other listing pages with the elite tab marked as
				// focus; the boardid query value is written into each link as received.
				result.Append("\r\n<div class=\"container\">\r\n<div class=\"containerwrap\">\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"listtopic.ashx?boardid=");
				result.Append(this.QueryStringboardid);
				result.Append("\">");
				result.Append(this.HtmlEncode9());
				result.Append("吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"listelitetopic.ashx?boardid=");
				result.Append(this.QueryStringboardid);
				result.Append("\">精品区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listlinktopic.ashx?boardid=");
				result.Append(this.QueryStringboardid);
				result.Append("\">链接区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listimagetopic.ashx?boardid=");
				result.Append(this.QueryStringboardid);
				result.Append("\">图片区</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listmediatopic.ashx?boardid=");
				result.Append(this.QueryStringboardid);
				result.Append("\">音频视频区</a></li>\r\n</ul>\r\n</div>\r\n<div class=\"datagrid\">\r\n");
				// Exactly one of the two runs: the topic table when topics may be shown, otherwise
				// the restriction tip with the elite topic count.
				if(this._isDisplayTopic)
				{
					this.Control7(result);
				}
				result.Append("\r\n");
				if(this._isDisplayTopic == false)
				{
					this._control8Tip = this._isDisplayTopicTip;
					this.Control8(result);
				}
				result.Append("\r\n</div>\r\n</div>\r\n</div>\r\n");
				// The right-hand panel reads these copies of the role fields that Control1 set.
				this._control10IsAppliedBoardManager = this._isAppliedBoardManager;
				this._control10IsAppliedBoardMember = this._isAppliedBoardMember;
				this._control10IsBoardManager = this._isBoardManager;
				this._control10IsBoardMember = this._isBoardMember;
				this._control10IsDisplayTopic = this._isDisplayTopic;
				this.Control10(result);
				result.Append("\r\n");
				this.Control11(result);
				result.Append("\r\n</body>\r\n</html>\r\n");
				// Released once the page is complete; Dispose covers the case where rendering
				// stopped before this line.
				this._dataRow5.Table.Dispose();
				this._dataRow5 = null;
			}
		}

		/// <summary>
		/// Board name HTML-encoded for the title; HtmlEncode3 and HtmlEncode5 do the same for the
		/// keywords and description.
		/// </summary>
		private string HtmlEncode1()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow5["BoardName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// Fetches the setting row again for the site name suffix of the title; DataRow7, DataRow8
		/// and DataRow9 repeat this pattern for their own spots.
		/// </summary>
		private void DataRow6(System.Text.StringBuilder result)
		{
			this._dataRow6 = Utility.GetSetting();
			if(this._dataRow6 != null)
			{
				result.Append("_");
				result.Append(this.HtmlEncode2());
				this._dataRow6 = null;
			}
		}
		private string HtmlEncode2()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow6["SiteName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		private string HtmlEncode3()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow5["BoardName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		private void DataRow7(System.Text.StringBuilder result)
		{
			this._dataRow7 = Utility.GetSetting();
			if(this._dataRow7 != null)
			{
				result.Append("_");
				result.Append(this.HtmlEncode4());
				this._dataRow7 = null;
			}
		}
		private string HtmlEncode4()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow7["SiteName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		private string HtmlEncode5()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow5["BoardName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		private void DataRow8(System.Text.StringBuilder result)
		{
			this._dataRow8 = Utility.GetSetting();
			if(this._dataRow8 != null)
			{
				result.Append("_");
				result.Append(this.HtmlEncode6());
				this._dataRow8 = null;
			}
		}
		private string HtmlEncode6()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow8["SiteName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// User bar: guests get register and login links; logged-in visitors get their encoded
		/// name, their personal page, an optional manage link, password change and logout. Each
		/// link to the user server carries the encoded back URL so the visitor can return to this
		/// page.
		/// </summary>
		private void Control4(System.Text.StringBuilder result)
		{
			// Back URL is htiebaurl plus _Url with the trailing separator removed, then encoded as
			// a whole: with no parameters the ? is dropped, with parameters the trailing & is
			// dropped.
			if(this._backUrl == null)
			{
				this._backUrl = System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd('?').TrimEnd('&'));
			}
			result.Append("\r\n<div id=\"userbar\">\r\n<ul class=\"userbar_nav\">\r\n");
			if(CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("\r\n<li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("registeraccount.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">登录</a></li>\r\n");
			}
			result.Append("\r\n");
			if(CurrentContext.GetSession("userserveraccountid") != null)
			{
				result.Append("\r\n<li class=\"username\"><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccount.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\"><strong>");
				result.Append(System.Web.HttpUtility.HtmlEncode(CurrentContext.GetSessionString("userserveraccountname")));
				result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id=");
				result.Append(CurrentContext.GetSessionString("userserveraccountid"));
				result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				// Shown whenever Control3 stored a non-null value for this session.
				if(CurrentContext.GetSession("enablemanageboardids") != null)
				{
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("updateaccountpassword.ashx?backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\"");
				result.Append(CurrentContext.GetApplicationString("userserverurl"));
				result.Append("login.ashx?_action=exit&backurl=");
				result.Append(this._backUrl);
				result.Append("\" target=\"_self\">退出</a></li>\r\n");
			}
			result.Append("\r\n</ul>\r\n</div>");
		}
		/// <summary>
		/// Search form: _control5Type 1 to 4 selects searchboard, searchi, searchallreply or
		/// searchreply with this board's id as the form action and decides which radio is checked.
		/// Mode 1 writes three radios, mode 2 adds a fourth for this board, and each radio rewrites
		/// the form action in the browser when clicked.
		/// </summary>
		private void Control5(System.Text.StringBuilder result)
		{
			result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
			this.DataRow9(result);
			result.Append("\"/></a></td>\r\n<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"\r\n");
			// The action attribute is assembled from separate appends, so line breaks surround the
			// handler name inside the attribute value.
			if(this._control5Type == 1)
			{
				result.Append("searchboard.ashx");
			}
			result.Append("\r\n");
			if(this._control5Type == 2)
			{
				result.Append("searchi.ashx");
			}
			result.Append("\r\n");
			if(this._control5Type == 3)
			{
				result.Append("searchallreply.ashx");
			}
			result.Append("\r\n");
			if(this._control5Type == 4)
			{
				result.Append("searchreply.ashx?boardid=");
				result.Append(this._control5BoardID.ToString());
			}
			result.Append("\r\n\">\r\n<input name=\"keyword\" value=\"");
			result.Append(this.HtmlEncode8());
			result.Append("\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n<p>\r\n");
			if(this._control5Mode == 1)
			{
				result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
				if(this._control5Type == 1)
				{
					result.Append("checked");
				}
				result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
				if(this._control5Type == 2)
				{
					result.Append("checked");
				}
				result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
				if(this._control5Type == 3)
				{
					result.Append("checked");
				}
				result.Append("/><label for=\"t3\">贴子搜索</label>\r\n");
			}
			result.Append("\r\n");
			if(this._control5Mode == 2)
			{
				result.Append("\r\n<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" ");
				if(this._control5Type == 1)
				{
					result.Append("checked");
				}
				result.Append("/><label for=\"t1\">进入贴吧</label>\r\n<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" ");
				if(this._control5Type == 2)
				{
					result.Append("checked");
				}
				result.Append("/><label for=\"t2\">进入i贴吧</label>\r\n<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" ");
				if(this._control5Type == 3)
				{
					result.Append("checked");
				}
				result.Append("/><label for=\"t3\">贴子搜索</label>\r\n<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action='searchreply.ashx?boardid=");
				result.Append(this._control5BoardID.ToString());
				result.Append("';\" ");
				if(this._control5Type == 4)
				{
					result.Append("checked");
				}
				result.Append("/><label for=\"t4\">本吧贴子搜索</label>\r\n");
			}
			result.Append("\r\n</p>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>");
		}
		private void DataRow9(System.Text.StringBuilder result)
		{
			this._dataRow9 = Utility.GetSetting();
			if(this._dataRow9 != null)
			{
				result.Append(this.HtmlEncode7());
				this._dataRow9 = null;
			}
		}
		private string HtmlEncode7()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow9["SiteName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// The search keyword is HTML-encoded before it goes into the value attribute.
		/// </summary>
		private string HtmlEncode8()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._control5Keyword);
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// Fetches advertisement markup with a timeout argument of 1000 and inserts it unchanged
		/// only when the reply is longer than 30 characters; any exception is swallowed so the page
		/// still renders without the advertisement.
		/// </summary>
		private void Control6(System.Text.StringBuilder result)
		{
			try
			{
				result.Append("\r\n");
				string str = NetUtility.Http.Request(CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?type=media&count=" + this._control6Count,1000,Encoding.UTF8);
				if(str.Length >30)
				{
					result.Append(str);
				}
				result.Append("\r\n");
			}
			catch(System.Exception)
			{
			}
		}
		/// <summary>
		/// Board name shortened by Text.Subtext with start 0, length 30 and suffix ..., then
		/// encoded for the tab label.
		/// </summary>
		private string HtmlEncode9()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this.Subtext1());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		private string Subtext1()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow5["BoardName"].ToString());
			return Text.Subtext(myBuilder.ToString(),0,30,"...");
		}

		/// <summary>
		/// Topic table section, entered only when the visitor may view topics.
		/// </summary>
		private void Control7(System.Text.StringBuilder result)
		{
			this.DataPaging1(result);
		}
		/// <summary>
		/// Requests page pageno, or page 1 when it is null, of the board's elite topics with 50 per
		/// page. RowsCount is the total across pages and Value holds this page's rows. With no
		/// topics a tip paragraph replaces the table and the pager.
		/// </summary>
		private void DataPaging1(System.Text.StringBuilder result)
		{
			this._dataPaging1 = Utility.GetEliteTopicPaging(int.Parse(this.QueryStringboardid),true,50,this.QueryStringpageno == null?1:int.Parse(this.QueryStringpageno));
			this._dataPaging1Order = "ID desc";
			if(this._dataPaging1 != null && this._dataPaging1.RowsCount > 0)
			{
				result.Append("\r\n<table id=\"thread_list_table\" width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"30\" nowrap=\"nowrap\">点击</th>\r\n<th width=\"30\" nowrap=\"nowrap\">回复</th>\r\n<th>标题</th>\r\n<th width=\"100\">作者</th>\r\n<th width=\"135\">最后回复</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				this._dataPaging1Rows1RowIndex = 0;
				// Rows are written two per pass: the first with the plain writer, the second, when
				// present, with the thread_alt writer, giving alternating styling. With 5 rows the
				// passes take indexes 0 and 1, 2 and 3, then 4 alone.
				while(this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
				{
					result.Append("\r\n");
					this.DataPaging1Rows1Row1(result);
					this._dataPaging1Rows1RowIndex++;
					result.Append("\r\n");
					if(this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
					{
						this.DataPaging1Rows1Row2(result);
						this._dataPaging1Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n</tbody>\r\n</table>\r\n<div class=\"footer\">\r\n共有精品主题数<span class=\"red\">");
				result.Append(this._dataPaging1.RowsCount.ToString());
				result.Append("</span>个\r\n");
				// The total count and the pager share the footer under the table.
				this.DataPaging1PagingNo1(result);
				result.Append("\r\n</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				result.Append("<p class=\"tip\">本吧暂时还没有精品主题</p>");
			}
			// The paging object is disposed right after use; Dispose only handles the case where
			// rendering stopped before this point.
			if(this._dataPaging1 != null)
			{
				this._dataPaging1.Dispose();
				this._dataPaging1 = null;
			}
		}
		/// <summary>
		/// Writes the topic row at the shared index: hit and reply counts, the encoded title
		/// linking to the reply list, then the author as plain text when UserID is 0 or as a
		/// profile link when it is positive. The last reply time and author follow with the same
		/// rule; a negative id writes no name.
		/// </summary>
		private void DataPaging1Rows1Row1(System.Text.StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td nowrap=\"nowrap\">");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["HitCount"].ToString());
			result.Append("</td>\r\n<td nowrap=\"nowrap\">");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
			result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(this.HtmlEncode10());
			result.Append("</a>\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) == 0)
			{
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
			}
			result.Append("\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			// Last reply date: on or after DateTime.GetToday() it shows hour and minute through
			// GetHour(2) and GetMinute(2); otherwise, on or after DateTime.GetYearStartDate() it
			// shows month-day; otherwise year-month-day. Month and day are not zero-padded.
			this._choose1IsBreak = false;
			result.Append("\r\n");
			if(this._choose1IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetToday())
			{
				this._choose1IsBreak = true;
				this._dateFormat1 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(this._dateFormat1 != null)
				{
					result.Append(this._dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(this._dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(this._choose1IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetYearStartDate())
			{
				this._choose1IsBreak = true;
				this._dateFormat2 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(this._dateFormat2 != null)
				{
					result.Append(this._dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(this._choose1IsBreak == false)
			{
				this._dateFormat3 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(this._dateFormat3 != null)
				{
					result.Append(this._dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(this._dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n&nbsp;&nbsp;\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0)
			{
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
			}
			result.Append("\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		/// <summary>
		/// Topic title at the shared index, HTML-encoded for the link text.
		/// </summary>
		private string HtmlEncode10()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// Same output as DataPaging1Rows1Row1 but with the thread_alt row class, its own choose
		/// flag and its own date fields.
		/// </summary>
		private void DataPaging1Rows1Row2(System.Text.StringBuilder result)
		{
			result.Append("\r\n<tr class=\"thread_alt\">\r\n<td nowrap=\"nowrap\">");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["HitCount"].ToString());
			result.Append("</td>\r\n<td nowrap=\"nowrap\">");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString());
			result.Append("</td>\r\n<td class=\"title\">\r\n<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(this.HtmlEncode11());
			result.Append("</a>\t\t\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) == 0)
			{
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
			}
			result.Append("\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n<td nowrap=\"nowrap\">\r\n");
			this._choose2IsBreak = false;
			result.Append("\r\n");
			if(this._choose2IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetToday())
			{
				this._choose2IsBreak = true;
				this._dateFormat4 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(this._dateFormat4 != null)
				{
					result.Append(this._dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(this._dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(this._choose2IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetYearStartDate())
			{
				this._choose2IsBreak = true;
				this._dateFormat5 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(this._dateFormat5 != null)
				{
					result.Append(this._dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(this._choose2IsBreak == false)
			{
				this._dateFormat6 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if(this._dateFormat6 != null)
				{
					result.Append(this._dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(this._dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n&nbsp;&nbsp;\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0)
			{
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
			}
			result.Append("\r\n");
			if(System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(System.Web.HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n</td>\r\n</tr>\r\n");
		}
		private string HtmlEncode11()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// Chooses a window of at most 10 page numbers. With 10 or fewer pages it shows them all.
		/// Otherwise pages 1 to 5 show 1 to 10; later pages center the window, so with 20 pages
		/// page 8 gives 4 to 13; near the end it is pinned to the last page, so page 17 gives 11 to
		/// 20.
		/// </summary>
		private void DataPaging1PagingNo1(System.Text.StringBuilder result)
		{
			if(this._dataPaging1.PageCount > 10)
			{
				if(this._dataPaging1.PageNo > 5)
				{
					if(this._dataPaging1.PageNo + 5 < this._dataPaging1.PageCount)
					{
						this._dataPaging1PagingNo1BeginNo = this._dataPaging1.PageNo - 4;
						this._dataPaging1PagingNo1EndNo = this._dataPaging1PagingNo1BeginNo + 9;
					}
					else
					{
						this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
						this._dataPaging1PagingNo1BeginNo = this._dataPaging1PagingNo1EndNo - 9;
					}
				}
				else
				{
					this._dataPaging1PagingNo1BeginNo = 1;
					this._dataPaging1PagingNo1EndNo = 10;
				}
			}
			else
			{
				this._dataPaging1PagingNo1BeginNo = 1;
				this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
			}
			// No pager is written when everything fits on one page.
			if(this._dataPaging1.PageCount > 1)
			{
				result.Append("\r\n<div class=\"pager\">\r\n");
				// First and previous links appear only with more than 10 pages and when this is
				// not page 1; next and last follow the same rule at the other end.
				if(this._dataPaging1.PageNo != 1 && this._dataPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", "1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("pageno", this._dataPaging1.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				this._dataPaging1PagingNo1PL1No = this._dataPaging1PagingNo1BeginNo;
				// Numbered links run from BeginNo to the page before the current one, then the
				// current page as a span, then the links up to EndNo. Each link comes from GetUrl,
				// so static renders link to file names.
				while(this._dataPaging1PagingNo1PL1No < this._dataPaging1.PageNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", this._dataPaging1PagingNo1PL1No.ToString()));
					result.Append("\">");
					result.Append(this._dataPaging1PagingNo1PL1No.ToString());
					result.Append("</a>");
					this._dataPaging1PagingNo1PL1No++;
				}
				result.Append("<span class=\"current\">");
				result.Append(this._dataPaging1.PageNo.ToString());
				result.Append("</span>");
				this._dataPaging1PagingNo1PR1No = this._dataPaging1.PageNo + 1;
				while(this._dataPaging1PagingNo1PR1No <= this._dataPaging1PagingNo1EndNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", this._dataPaging1PagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(this._dataPaging1PagingNo1PR1No.ToString());
					result.Append("</a>");
					this._dataPaging1PagingNo1PR1No++;
				}
				result.Append("\r\n");
				if(this._dataPaging1.PageCount != this._dataPaging1.PageNo && this._dataPaging1.PageCount > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", this._dataPaging1.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("pageno", this._dataPaging1.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n</div>\r\n");
			}
		}
		/// <summary>
		/// Restriction section, entered only when the visitor may not view topics.
		/// </summary>
		private void Control8(System.Text.StringBuilder result)
		{
			this.DataPaging2(result);
		}
		/// <summary>
		/// Runs the same elite query only for its total: writes the restriction tip, a login prompt
		/// for guests and the count, without listing any topic. With no elite topics the plain
		/// no-topics tip is shown instead of the restriction message.
		/// </summary>
		private void DataPaging2(System.Text.StringBuilder result)
		{
			this._dataPaging2 = Utility.GetEliteTopicPaging(int.Parse(this.QueryStringboardid),true,50,this.QueryStringpageno == null?1:int.Parse(this.QueryStringpageno));
			this._dataPaging2Order = "BoardOrderNumber asc,ID desc";
			if(this._dataPaging2 != null && this._dataPaging2.RowsCount > 0)
			{
				result.Append("\r\n<p class=\"tip\">");
				result.Append(this._control8Tip);
				if(CurrentContext.GetSession("userserveraccountid") == null)
				{
					result.Append("<br/>");
					this.Control9(result);
				}
				result.Append("</p>\r\n<div class=\"footer\">\r\n共有精品主题数<span class=\"red\">");
				result.Append(this._dataPaging2.RowsCount.ToString());
				result.Append("</span>个\r\n</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				result.Append("<p class=\"tip\">本吧暂时还没有精品主题</p>");
			}
			if(this._dataPaging2 != null)
			{
				this._dataPaging2.Dispose();
				this._dataPaging2 = null;
			}
		}
		/// <summary>
		/// Login and register prompt shown inside the restriction tip; it uses the same lazily
		/// built back URL as the user bar, and both links target the top window.
		/// </summary>
		private void Control9(System.Text.StringBuilder result)
		{
			if(this._backUrl == null)
			{
				this._backUrl = System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd('?').TrimEnd('&'));
			}
			result.Append("\r\n点此<a href=\"");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("login.ashx?backurl=");
			result.Append(this._backUrl);
			result.Append("\" target=\"_top\">登录</a>\r\n（若您还没有账号,请点此<a href=\"");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("registeraccount.ashx?backurl=");
			result.Append(this._backUrl);
			result.Append("\" target=\"_top\">注册</a>）");
		}
		/// <summary>
		/// Right-hand panel section, driven by the role copies set in DataRow5.
		/// </summary>
		private void Control10(System.Text.StringBuilder result)
		{
			this.DataRow10(result);
		}
		/// <summary>
		/// Fetches the board a third time and writes the panel: managers, member count, the
		/// visitor's membership status, the image topic strip and the random board list. Nothing is
		/// written when the board cannot be found.
		/// </summary>
		private void DataRow10(System.Text.StringBuilder result)
		{
			this._dataRow10 = Utility.GetBoard(int.Parse(this.QueryStringboardid));
			if(this._dataRow10 != null)
			{
				result.Append("\r\n<div id=\"rightpart\">\r\n<div id=\"boardinfo\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td>本吧信息</td></tr>\r\n</table>\r\n</div>\r\n<div class=\"content\">\r\n");
				this.DataTable1(result);
				result.Append("\r\n<p><br/></p>\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td valign=\"top\">会员:</td>\r\n<td valign=\"top\">\r\n<a href=\"#\" onclick=\"ListBoardMember(");
				result.Append(this._dataRow10["ID"].ToString());
				result.Append(");return false;\">\r\n<span class=\"boardmember\">\r\n");
				// Member count comes from GetBoardMemberCount with this board's ID and true.
				result.Append(Utility.GetBoardMemberCount(System.Convert.ToInt32(this._dataRow10["ID"]),true));
				result.Append("\r\n</span>位\r\n</a>\r\n</td>\r\n</tr>\r\n</table>\r\n");
				// The membership block is hidden for managers; others see either member status, a
				// pending application note, or an apply button, each with a link about member
				// privileges.
				if(this._control10IsBoardManager == false)
				{
					result.Append("\r\n");
					if(this._control10IsBoardMember == true)
					{
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您在本吧是会员身份</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
						result.Append(this._dataRow10["ID"].ToString());
						result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
					}
					result.Append("\r\n");
					if(this._control10IsBoardMember == false && this._control10IsAppliedBoardMember == true)
					{
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr><td>您已经在本吧申请会员,待审核</td></tr>\r\n<tr><td><a href=\"#\" onclick=\"AboutBoardMember(");
						result.Append(this._dataRow10["ID"].ToString());
						result.Append(");return false;\">了解会员特权</a></td></tr>\r\n</table>\r\n");
					}
					result.Append("\r\n");
					if(this._control10IsBoardMember == false && this._control10IsAppliedBoardMember == false)
					{
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n<tr>\r\n<td><a href=\"#\" title=\"申请加入\" alt=\"申请加入\" class=\"applyboardmember\" onclick=\"ApplyBoardMember(");
						result.Append(this._dataRow10["ID"].ToString());
						result.Append(");return false;\"></a></td>\r\n<td>&nbsp;<a href=\"#\" onclick=\"AboutBoardMember(");
						result.Append(this._dataRow10["ID"].ToString());
						result.Append(");return false;\">了解会员特权</a></td>\r\n</tr>\r\n</table>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n<div style=\"clear:both;\"></div>\r\n</div>\r\n</div>\r\n");
				// The image topic strip follows the same visibility rule as the topic list; the
				// random board list is always shown.
				if(this._control10IsDisplayTopic)
				{
					result.Append("\r\n");
					this.DataTable2(result);
					result.Append("\r\n");
				}
				result.Append("\r\n\r\n");
				this.DataTable3(result);
				result.Append("\r\n\r\n</div>\r\n");
				this._dataRow10.Table.Dispose();
				this._dataRow10 = null;
			}
		}
		/// <summary>
		/// Lists the board's managers and, for visitors who are not managers, either a pending note
		/// or an apply button. With one or two managers the apply area sits above the list; with
		/// three or more it is left out; with no managers it is the only content.
		/// </summary>
		private void DataTable1(System.Text.StringBuilder result)
		{
			this._dataTable1Order = "";
			// Manager rows come from GetBoardManagerTop with this board's ID, true and 0.
			this._dataTable1 = Utility.GetBoardManagerTop(System.Convert.ToInt32(this._dataRow10["ID"]),true,0);
			if(this._dataTable1 != null && this._dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				if(this._dataTable1.Rows.Count < 3 && this._control10IsBoardManager == false)
				{
					result.Append("\r\n");
					if(this._control10IsAppliedBoardManager == true)
					{
						result.Append("您已经在本吧申请吧主,待审核");
					}
					result.Append("\r\n");
					if(this._control10IsAppliedBoardManager == false)
					{
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
						// Guests and passed members get the ApplyBoardManager action; logged-in
						// non-members get AboutApplyBoardManager instead.
						if(CurrentContext.GetSession("userserveraccountid") == null)
						{
							result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
							result.Append(this._dataRow10["ID"].ToString());
							result.Append(")\"></a>");
						}
						result.Append("\r\n");
						if(CurrentContext.GetSession("userserveraccountid") != null)
						{
							result.Append("\r\n");
							if(this._control10IsBoardMember)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
								result.Append(this._dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							result.Append("\r\n");
							if(this._control10IsBoardMember == false)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
								result.Append(this._dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							result.Append("\r\n");
						}
						result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td style=\"vertical-align: top;\" nowrap=\"nowrap\">吧主:</td>\r\n<td style=\"vertical-align: top;\">\r\n<ul>\r\n");
				this._dataTable1Rows1RowIndex = 0;
				while(this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
				{
					this.DataTable1Rows1Row1(result);
					this._dataTable1Rows1RowIndex++;
				}
				result.Append("\r\n</ul>\r\n</td>\r\n</tr>\r\n</table>\r\n");
			}
			else
			{
				result.Append("\r\n");
				// Same apply area as above, used when the board has no managers at all.
				if(this._control10IsBoardManager == false)
				{
					result.Append("\r\n");
					if(this._control10IsAppliedBoardManager == true)
					{
						result.Append("您已经在本吧申请吧主,待审核");
					}
					result.Append("\r\n");
					if(this._control10IsAppliedBoardManager == false)
					{
						result.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tbody>\r\n<tr>\r\n<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
						if(CurrentContext.GetSession("userserveraccountid") == null)
						{
							result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
							result.Append(this._dataRow10["ID"].ToString());
							result.Append(")\"></a>");
						}
						result.Append("\r\n");
						if(CurrentContext.GetSession("userserveraccountid") != null)
						{
							result.Append("\r\n");
							if(this._control10IsBoardMember)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(");
								result.Append(this._dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							result.Append("\r\n");
							if(this._control10IsBoardMember == false)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(");
								result.Append(this._dataRow10["ID"].ToString());
								result.Append(")\"></a>");
							}
							result.Append("\r\n");
						}
						result.Append("\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			if(this._dataTable1 != null)
			{
				this._dataTable1.Dispose();
				this._dataTable1 = null;
			}
		}
		/// <summary>
		/// Each manager links to user.ashx by UserID and shows the encoded UserName.
		/// </summary>
		private void DataTable1Rows1Row1(System.Text.StringBuilder result)
		{
			result.Append("\r\n<li><a href=\"user.ashx?id=");
			result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["UserID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(System.Web.HttpUtility.HtmlEncode(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["UserName"].ToString()));
			result.Append("</a><span id=\"applyboardmanager\"></span></li>\r\n");
		}
		/// <summary>
		/// Up to 20 recommended image topics of this board. The first image is visible and the rest
		/// are written hidden; the inline script calls PlayImage on the container every 5000
		/// milliseconds. Nothing is written when there are none.
		/// </summary>
		private void DataTable2(System.Text.StringBuilder result)
		{
			this._dataTable2Order = "";
			this._dataTable2 = Utility.GetRecommendedImageTopicTop(System.Convert.ToInt32(this._dataRow10["ID"]),20);
			if(this._dataTable2 != null && this._dataTable2.Rows.Count > 0)
			{
				result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td width=\"22\"><span class=\"icon\"></span></td><td><a href=\"listimagetopic.ashx?boardid=");
				result.Append(this._dataRow10["ID"].ToString());
				result.Append("\" target=\"_self\">图片主题</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n");
				this._dataTable2Rows1RowIndex = 0;
				while(this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex)
				{
					this.DataTable2Rows1Row1(result);
					this._dataTable2Rows1RowIndex++;
					// The bound always works out to Rows.Count, so this loop consumes every row
					// after the first: with 4 rows, row 0 is visible, rows 1 to 3 are hidden, and
					// the outer loop ends after one pass.
					for(int i = System.Math.Min(this._dataTable2Rows1RowIndex + (this._dataTable2.Rows.Count -1),this._dataTable2.Rows.Count);this._dataTable2Rows1RowIndex < i;this._dataTable2Rows1RowIndex++)
					{
						this.DataTable2Rows1Row2(result);
					}
				}
				// The interval runs PlayImage on the imagetopiccontent container every 5 seconds.
				result.Append("\r\n</div>\r\n</div>\r\n<script>\r\nsetInterval(\"PlayImage('imagetopiccontent')\",5000);\r\n</script>\r\n");
			}
			if(this._dataTable2 != null)
			{
				this._dataTable2.Dispose();
				this._dataTable2 = null;
			}
		}
		private void DataTable2Rows1Row1(System.Text.StringBuilder result)
		{
			result.Append("\r\n<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\"><img src=\"");
			result.Append(System.Web.HttpUtility.HtmlEncode(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
			result.Append("\" title=\"");
			result.Append(this.HtmlEncode12());
			result.Append("\"></a>");
		}
		/// <summary>
		/// Image topic title HTML-encoded for the title attribute; HtmlEncode13 does the same for
		/// the hidden images.
		/// </summary>
		private string HtmlEncode12()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		private void DataTable2Rows1Row2(System.Text.StringBuilder result)
		{
			result.Append("<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\" style=\"display:none;\"><img src=\"");
			result.Append(System.Web.HttpUtility.HtmlEncode(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
			result.Append("\" title=\"");
			result.Append(this.HtmlEncode13());
			result.Append("\"></a>\r\n");
		}
		private string HtmlEncode13()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// Up to 21 random boards. The first 20 are listed with names shortened to 20 characters
		/// plus .., a 21st row goes to DataTable3Rows1Row2, which writes nothing, and having more
		/// than 20 rows adds the more link.
		/// </summary>
		private void DataTable3(System.Text.StringBuilder result)
		{
			this._dataTable3Order = "ID asc";
			this._dataTable3 = Utility.GetRandomBoardTop(21);
			if(this._dataTable3 != null && this._dataTable3.Rows.Count > 0)
			{
				result.Append("\r\n<div id=\"imagetopic\" class=\"mod\">\r\n<div class=\"title\">\r\n<table cellpadding=\"0\" cellspacing=\"0\">\r\n<tr><td><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">贴吧目录</a></td></tr>\r\n</table>\r\n</div>\r\n<div id=\"imagetopiccontent\" class=\"content\">\r\n<ul>\r\n");
				this._dataTable3Rows1RowIndex = 0;
				while(this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex)
				{
					result.Append("\r\n");
					// With 21 rows, indexes 0 to 19 are written and index 20 is consumed below, so
					// the loop ends; with 7 rows all 7 are written and no more link appears.
					for(int i = System.Math.Min(this._dataTable3Rows1RowIndex + 20,this._dataTable3.Rows.Count);this._dataTable3Rows1RowIndex < i;this._dataTable3Rows1RowIndex++)
					{
						this.DataTable3Rows1Row1(result);
					}
					result.Append("\r\n");
					if(this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex)
					{
						this.DataTable3Rows1Row2(result);
						this._dataTable3Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
				if(this._dataTable3.Rows.Count > 20)
				{
					result.Append("<li><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">更多&gt;&gt;</a></li>");
				}
				result.Append("\r\n</ul>\r\n</div>\r\n</div>\r\n");
			}
			if(this._dataTable3 != null)
			{
				this._dataTable3.Dispose();
				this._dataTable3 = null;
			}
		}
		/// <summary>
		/// Each board links to its main listing page by ID with the shortened, encoded name.
		/// </summary>
		private void DataTable3Rows1Row1(System.Text.StringBuilder result)
		{
			result.Append("\r\n<li><a href=\"listtopic.ashx?boardid=");
			result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(this.HtmlEncode14());
			result.Append("</a></li>\r\n");
		}
		private string HtmlEncode14()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this.Subtext2());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
		/// <summary>
		/// Board name cut by Text.Subtext with start 0, length 20 and suffix .. before encoding.
		/// </summary>
		private string Subtext2()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["BoardName"].ToString());
			return Text.Subtext(myBuilder.ToString(),0,20,"..");
		}
		/// <summary>
		/// Writes nothing; it only marks the 21st random board as consumed.
		/// </summary>
		private void DataTable3Rows1Row2(System.Text.StringBuilder result)
		{
		}

		/// <summary>
		/// Footer section.
		/// </summary>
		private void Control11(System.Text.StringBuilder result)
		{
			this.DataRow11(result);
		}
		private void DataRow11(System.Text.StringBuilder result)
		{
			this._dataRow11 = Utility.GetSetting();
			if(this._dataRow11 != null)
			{
				result.Append("\r\n<div id=\"footer\">\r\n<p>\r\n");
				result.Append(this._dataRow11["Copyright"].ToString());
				result.Append("&nbsp;\r\n");
				if(this._dataRow11["ICP"].ToString() != "")
				{
					result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">");
					result.Append(this.HtmlEncode15());
					result.Append("</a>&nbsp;");
				}
				result.Append("\r\n<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n</p>\r\n<p>");
				result.Append(this._dataRow11["TrackingCodes"].ToString());
				result.Append("</p>\r\n</div>\r\n");
				this._dataRow11 = null;
			}
		}
		/// <summary>
		/// ICP text from the setting row, HTML-encoded for the link text.
		/// </summary>
		private string HtmlEncode15()
		{
			System.Text.StringBuilder myBuilder = new System.Text.StringBuilder();
			myBuilder.Append(this._dataRow11["ICP"].ToString());
			return System.Web.HttpUtility.HtmlEncode(myBuilder.ToString());
		}
	}
}
