/*
 * Builds the HTML page for one topic's replies, with a reply form, into the Result buffer; the
 * caller fills the public query-string and form fields and then calls GenerateActivePage. Load
 * runs Control1 first, which checks that the site is open, caches server URLs on the first
 * request, restores a login from a cookie, and loads the topic and its board to set the view and
 * reply flags. Control4 then handles a posted reply, and DataRow5 writes the page from the state
 * those steps left behind. Shared fields carry that state between the steps, such as _boardID, the
 * topic row, the permission flags and the reply outcome. Several checks call Response.Redirect or
 * Response.End, which stop the request before the page is finished.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Xml;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;
namespace LordaTor.TieBa.Web
{
	/// <summary>
	/// 贴子页:输出一个主题的全部回复(每页30楼)和回复表单
	/// </summary>
	public class listreply : IDisposable
	{
		/// <summary>
		/// Load clears this buffer before each run, and GenerateActivePage hands back this same
		/// instance. The number is only an initial capacity, and the buffer grows as needed.
		/// </summary>
		public System.Text.StringBuilder Result = new System.Text.StringBuilder(20163);
		/// <summary>
		/// Raw query-string values set by the caller. topicid and pageno are later read with
		/// int.Parse, so a non-numeric value throws. A null pageno means page 1.
		/// </summary>
		public String QueryStringtopicid, QueryString_action, QueryStringpageno, QueryString_message, QueryString_messagedate;
		/// <summary>
		/// Posted form fields as arrays. Each one is passed through Text.Join with a comma before
		/// use, both for saving a reply and for refilling the form.
		/// </summary>
		public String[] Formcontent, Formimageurl, Formlinkurl, Formmediaurl, Formusername;
		protected string _physicalApplicationPath, _directoryPath;
		protected String _Url, _actionUrl;
		/// <summary>
		/// Both flags start true. DataRow2 clears them only for a non-manager whose role lacks the
		/// right, and then sets the matching tip.
		/// </summary>
		protected bool _isDisplayReply = true;
		protected bool _enableAddReply = true;
		/// <summary>
		/// Rows in order of use: 1 is the site setting for the open check, 2 the topic, 3 the
		/// member record, 4 the manager record, 5 the board used for output, and 6 the setting used
		/// for output. Only row 5's table is disposed by this class.
		/// </summary>
		protected System.Data.DataRow _dataRow1, _dataRow2, _dataRow3, _dataRow4, _dataRow5, _dataRow6;
		protected int _boardID;
		/// <summary>
		/// Created and disposed inside DataPaging1. Dispose also releases it if output stops while
		/// it is still set.
		/// </summary>
		protected DataPaging _dataPaging1 = null;
		protected int _dataPaging1Rows1RowIndex = 0;
		/// <summary>
		/// Window bounds and loop counters for the pager. DataPaging1PagingNo1 recomputes them on
		/// each call.
		/// </summary>
		protected int _dataPaging1PagingNo1BeginNo = 0, _dataPaging1PagingNo1EndNo = 0, _dataPaging1PagingNo1PL1No = 0, _dataPaging1PagingNo1PR1No = 0;
		/// <summary>
		/// "Applied" means a record exists for this account and board. Member and manager are true
		/// only when that record's IsPassed is set.
		/// </summary>
		protected bool _isAppliedBoardMember = false, _isBoardMember = false, _isAppliedBoardManager = false, _isBoardManager = false;
		protected String _isDisplayReplyTip;
		protected String _enableAddReplyTip;
		/// <summary>
		/// Encoded return address for the login and register links. Whichever of Control5 and
		/// Control10 runs first computes it, and the other reuses it.
		/// </summary>
		protected String _backUrl;
		/// <summary>
		/// Outcome of AddReply. _message is filled through a ref argument. DataRow5 shows the
		/// dialog only when the result is false and the message is non-empty.
		/// </summary>
		protected bool _actionResult;
		protected String _message;

		/// <summary>
		/// physicalApplicationPath 定位 application.config,directoryPath 加在自身链接之前
		/// </summary>
		public listreply(string physicalApplicationPath, string directoryPath)
		{
			this._physicalApplicationPath = physicalApplicationPath;
			this._directoryPath = directoryPath;
		}

		/// <summary>
		/// The finalizer and Dispose() release the same objects, since Dispose(bool) does not
		/// branch on isDisposing.
		/// </summary>
		~listreply()
		{
			Dispose(false);
		}

		/// <summary>
		/// Dispose资源的基本实现
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			// DataRow5 normally disposes this table and clears the field, so this only acts when
			// output stopped partway.
			if (this._dataRow5 != null)
			{
				this._dataRow5.Table.Dispose();
				this._dataRow5 = null;
			}
			if (this._dataPaging1 != null)
			{
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Single entry point. The returned builder is Result itself, so a later call overwrites
		/// what an earlier caller still holds.
		/// </summary>
		public System.Text.StringBuilder GenerateActivePage()
		{
			this.Load();
			return this.Result;
		}

		/// <summary>
		/// 顺序固定:Control1 载入设置、恢复登录并检查主题和贴吧;Control4 在输出之前处理回复
		/// </summary>
		protected void Load()
		{
			// Both URLs are built before any output because Control5, Control10 and Control11 use
			// them. With an empty directoryPath, topicid "12" and pageno "3", _Url is
			// "listreply.ashx?topicid=12&pageno=3&" and _actionUrl is
			// "listreply.ashx?topicid=12&pageno=3&_action". GetBaseUrl only drops topicid or
			// pageno, so the key "_action" removes nothing.
			this._Url = this.GetBaseUrl(null);
			this._actionUrl = this.GetBaseUrl("_action") + "_action";
			StringBuilder result = this.Result;
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// Control4 runs only when DataRow2 left replies enabled, so a post from a role without
			// the AddReply right is ignored and the page shows the tip instead of the form.
			this.Control1(result); result.Append("\r\n");
			if (this._enableAddReply)
			{
				this.Control4(result);
			}
			result.Append("\r\n");
			// DataRow5 depends on _dataRow2, _boardID and the flags set inside Control1, so it
			// must come last.
			this.DataRow5(result);
		}

		/// <summary>
		/// listreply.ashx? 加上当前的 topicid 和 pageno(去掉 key 指定的一项)
		/// </summary>
		protected String GetBaseUrl(String key)
		{
			// The result always ends in "?" or "&", so callers can append "key=value" directly.
			String result = this._directoryPath + "listreply.ashx?";
			if (key != "topicid" && !String.IsNullOrEmpty(this.QueryStringtopicid))
			{
				result = result + "topicid=" + this.QueryStringtopicid + "&";
			}
			if (key != "pageno" && !String.IsNullOrEmpty(this.QueryStringpageno))
			{
				result = result + "pageno=" + this.QueryStringpageno + "&";
			}
			return result;
		}

		protected String GetUrl(String key, String value)
		{
			// With topicid "12" and pageno "3", GetUrl("pageno", "5") drops the current pageno and
			// gives "listreply.ashx?topicid=12&pageno=5".
			return this.GetBaseUrl(key) + key + "=" + value;
		}

		/// <summary>
		/// 站点设置、登录恢复、topicid 检查、主题和贴吧检查
		/// </summary>
		protected void Control1(StringBuilder result)
		{
			// Control2 must come before Control3, because Control3 decrypts with the user server
			// key, vector and URL that Control2 caches in Application.
			result.Append("\r\n"); this.Control2(result);
			result.Append("\r\n"); this.Control3(result);
			result.Append("\r\n");
			// Response.Redirect ends the request, so DataRow2 never parses a blank topicid.
			if (this.QueryStringtopicid == null || this.QueryStringtopicid.Trim() == "")
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
			result.Append("\r\n"); this.DataRow2(result);
		}


		/// <summary>
		/// Checks whether the site is open. Then, only on the first request after the application
		/// starts, resolves the server URLs and caches them in Application. The "htiebaurl" entry
		/// is written last and acts as the flag for this whole block.
		/// </summary>
		protected void Control2(StringBuilder result)
		{
			// The open check runs first, so a closed site stops before any configuration is read.
			result.Append("\r\n"); this.DataRow1(result);
			result.Append("\r\n");
			if (LordaTor.WebUtility.CurrentContext.GetApplication("htiebaurl") == null)
			{
				string htiebaurl = HttpContext.Current.Request.Url.AbsoluteUri;
				if (htiebaurl.IndexOf('?') > -1)
				{
					htiebaurl = htiebaurl.Substring(0, htiebaurl.IndexOf('?'));
				}
				htiebaurl = htiebaurl.Substring(0, htiebaurl.LastIndexOf('/') + 1);
				// application.config must contain adminserver, userserver and advertisementserver
				// elements. A missing element or attribute throws here.
				XmlDocument configFile = LordaTor.IOUtility.ConfigFile.Read(this._physicalApplicationPath + "application.config");
				// Each server URL is resolved only if not already cached. A value set elsewhere in
				// Application is kept as is.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverurl = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						// An empty serverurl means the server lives in the same directory as this
						// page.
						if (serverurl == "")
						{
							serverurl = htiebaurl;
						}
						else if (serverurl[0] == '/')
						{
							// host is everything after "://". The text before its first "/" is the
							// host and port.
							string host = htiebaurl.Substring(htiebaurl.IndexOf("://") + 3);
							serverurl = htiebaurl.Substring(0, htiebaurl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
						}
						else if (serverurl.IndexOf("://") < 0)
						{
							serverurl = htiebaurl + serverurl;
						}
						HttpContext.Current.Application["adminserverurl"] = serverurl;
						// The key and vector are cached alongside the URL. They are only read when
						// this branch runs, that is, when the URL itself was not cached yet.
						HttpContext.Current.Application["adminserverkey"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is cached even when the server URL was already present,
					// because its own null check guards this block.
					HttpContext.Current.Application["adminservernextclienturl"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// The user server follows the same two-level check as the admin server.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
					{
						string serverurl = configFile.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverurl == "")
						{
							serverurl = htiebaurl;
						}
						else if (serverurl[0] == '/')
						{
							// Same relative-URL resolution as for the admin server.
							string host = htiebaurl.Substring(htiebaurl.IndexOf("://") + 3);
							serverurl = htiebaurl.Substring(0, htiebaurl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
						}
						else if (serverurl.IndexOf("://") < 0)
						{
							serverurl = htiebaurl + serverurl;
						}
						HttpContext.Current.Application["userserverurl"] = serverurl;
						HttpContext.Current.Application["userserverkey"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = configFile.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// The advertisement server caches only its URL, with no key, vector or
				// nextclienturl.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string serverurl = configFile.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (serverurl == "")
					{
						serverurl = htiebaurl;
					}
					else if (serverurl[0] == '/')
					{
						// Same relative-URL resolution as for the admin server.
						string host = htiebaurl.Substring(htiebaurl.IndexOf("://") + 3);
						serverurl = htiebaurl.Substring(0, htiebaurl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
					}
					else if (serverurl.IndexOf("://") < 0)
					{
						serverurl = htiebaurl + serverurl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = serverurl;
				}
				// Because this flag is written last, an exception anywhere above leaves it null,
				// and the whole block is tried again on the next request.
				HttpContext.Current.Application["htiebaurl"] = htiebaurl;
			}
		}

		/// <summary>
		/// Stops the response when the site setting IsOpened is false. The row is dropped once
		/// checked.
		/// </summary>
		protected void DataRow1(StringBuilder result)
		{
			this._dataRow1 = LordaTor.TieBa.BLL.Utility.GetSetting();
			// When GetSetting returns null, no open check is made and the page goes on as if the
			// site were open.
			if (this._dataRow1 != null)
			{
				result.Append("\r\n");
				if (Convert.ToBool(this._dataRow1["IsOpened"]) == false)
				{
					// The close reason is HTML-encoded before being written into the page.
					result.Append("\r\n<p>\r\n"); result.Append((HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;")));
					// Response.End stops the request at this point.
					HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				// The setting row is not kept. DataRow5 fetches the setting again as _dataRow6.
				this._dataRow1 = null;
			}
		}

		/// <summary>
		/// Restores a session from the "userserveraccount" cookie when the session has no account.
		/// The cookie data is decrypted to a name, re-encrypted with the current time, and sent to
		/// the user server's relogin action with a 10-second timeout. Afterwards the IDs of boards
		/// this account may manage are stored in the session.
		/// </summary>
		protected void Control3(StringBuilder result)
		{
			// Relogin is tried only for a request with no account in the session and a "data"
			// value in the cookie. Once it succeeds, the session entry stops further attempts.
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null && LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data") != null)
			{
				try
				{
					// The cookie is decrypted with the userserver key and vector that Control2 cached,
					// so Control2 must run first.
					string name = Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"));
					// The relogin payload is the decrypted name plus the current time, joined by a
					// comma and encrypted with the same user server key and vector.
					string reloginData = Security.AESEncrypt(name + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"), true);
					string response = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
					// A non-empty reply must be the account ID as an integer, since int.Parse
					// throws otherwise. That exception falls into the catch below and clears the
					// cookie.
					if (response != "")
					{
						HttpContext.Current.Session["userserveraccountid"] = int.Parse(response);
						// The stored name is the part before the first comma of the decrypted
						// cookie text.
						HttpContext.Current.Session["userserveraccountname"] = name.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
					}
					else
					{
						// An empty reply replaces the cookie with one that has no values, so later
						// requests find no data and skip the relogin.
						HttpCookie cookie = new HttpCookie("userserveraccount");
						cookie.Path = HttpContext.Current.Request.ApplicationPath;
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
					}
				}
				catch
				{
					// Any exception in the try block, whether from decryption, the request or
					// int.Parse, ends here and writes the same empty cookie as an empty reply
					// does.
					HttpCookie cookie = new HttpCookie("userserveraccount");
					cookie.Path = HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = System.DateTime.Now.AddDays(1);
					cookie.HttpOnly = true;
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
			result.Append("\r\n");
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
			{
				// This is recomputed on every request, so changes to manage rights take effect
				// without a new login.
				int[] boardIDArray = LordaTor.TieBa.BLL.Utility.GetEnableManageBoardIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
				HttpContext.Current.Session["enablemanageboardids"] = boardIDArray;
			}
			else
			{
				// Guests get null. Control5 shows the manage link only when this entry is
				// non-null.
				HttpContext.Current.Session["enablemanageboardids"] = null;
			}
		}


		/// <summary>
		/// 载入主题和所属贴吧,不存在、未审核或已关闭时转到提示页;然后按吧主、会员、登录用户、游客算出浏览和回复权限
		/// </summary>
		protected void DataRow2(StringBuilder result)
		{
			// A blank topicid was redirected in Control1, but a non-numeric one still throws here.
			this._dataRow2 = LordaTor.TieBa.BLL.Utility.GetTopic(int.Parse(this.QueryStringtopicid));
			if (this._dataRow2 == null)
			{
				// Each redirect ends the request, so the lines after it never read a null or
				// rejected row.
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴子不存在"));
			}
			if (Convert.ToBool(this._dataRow2["IsPassed"]) == false)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴子正在审核中"));
			}
			if (Convert.ToBool(this._dataRow2["IsOpened"]) == false)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴子已关闭"));
			}
			// _boardID is kept for the member and manager lookups, for DataRow5, and for the board
			// links and search form.
			this._boardID = System.Convert.ToInt32(this._dataRow2["BoardID"]);
			System.Data.DataRow board = LordaTor.TieBa.BLL.Utility.GetBoard(this._boardID);
			if (board == null)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧不存在"));
			}
			if (Convert.ToBool(board["IsPassed"]) == false)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧正在审核中"));
			}
			if (Convert.ToBool(board["IsOpened"]) == false)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧已关闭"));
			}
			// Guests never look up member or manager records, so all four of those flags stay
			// false for them.
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
			{
				this.DataRow3(result);
				this.DataRow4(result);
			}
			// A passed board manager skips every rights check and keeps both view and reply
			// enabled.
			if (this._isBoardManager == false)
			{
				string role;
				// The role is chosen from the highest status that applies. An applied but unpassed
				// member counts as "User". The column read is then, for example,
				// "EnableGuestViewReply" or "EnableMemberAddReply".
				if (this._isBoardMember == true)
				{
					role = "Member";
				}
				else if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
				{
					role = "User";
				}
				else
				{
					role = "Guest";
				}
				if (Convert.ToBool(board["Enable" + role + "ViewReply"]) == false)
				{
					this._isDisplayReply = false;
					this._isDisplayReplyTip = this.GetTip(board, role, "ViewReply", "浏览其中的内容");
				}
				if (Convert.ToBool(board["Enable" + role + "AddReply"]) == false)
				{
					this._enableAddReply = false;
					this._enableAddReplyTip = this.GetTip(board, role, "AddReply", "回复贴子");
				}
			}
			// Only the table of this local board row is disposed here. DataRow5 loads the board
			// again for output.
			board.Table.Dispose();
		}

		/// <summary>
		/// 提示中写出仍有该权限的最低身份:登录用户、会员,否则只有吧主
		/// </summary>
		protected String GetTip(System.Data.DataRow board, string role, string right, string action)
		{
			// Examples: a guest denied where users are allowed gets the login tip. A guest or user
			// denied where only members are allowed gets the member tip. A member who is denied
			// always gets the manager tip.
			if (role == "Guest" && Convert.ToBool(board["EnableUser" + right]) == true)
			{
				return "您需要先登录才能" + action;
			}
			if (role != "Member" && Convert.ToBool(board["EnableMember" + right]) == true)
			{
				return "只有本吧的会员才能" + action;
			}
			return "只有本吧的吧主才能" + action;
		}

		/// <summary>
		/// 有会员记录即为已申请,审核通过才是会员
		/// </summary>
		protected void DataRow3(StringBuilder result)
		{
			// The session value was stored as an int by Control3, so the cast matches that type.
			this._dataRow3 = LordaTor.TieBa.BLL.Utility.GetBoardMember(this._boardID, (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
			if (this._dataRow3 != null)
			{
				this._isAppliedBoardMember = true;
				this._isBoardMember = Convert.ToBool(this._dataRow3["IsPassed"]);
				this._dataRow3 = null;
			}
		}

		/// <summary>
		/// 有吧主记录即为已申请,审核通过才是吧主
		/// </summary>
		protected void DataRow4(StringBuilder result)
		{
			this._dataRow4 = LordaTor.TieBa.BLL.Utility.GetBoardManager(this._boardID, (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
			if (this._dataRow4 != null)
			{
				this._isAppliedBoardManager = true;
				this._isBoardManager = Convert.ToBool(this._dataRow4["IsPassed"]);
				this._dataRow4 = null;
			}
		}

		/// <summary>
		/// 处理回复(_action=addreply)。选了自己用户名的登录用户以本人回复,否则以IP匿名回复。成功后转到最后一页
		/// </summary>
		protected void Control4(StringBuilder result)
		{
			// Any other _action value does nothing, and the page renders normally.
			if (this.QueryString_action == "addreply")
			{
				// A reply is posted under the account only when the submitted username matches the
				// session name. The "anonymous" radio in Control11 posts an empty value, so
				// choosing it leads to the anonymous branch.
				if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null && Text.Join(this.Formusername, ",") == LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname"))
				{ //登陆回复
					this._actionResult = LordaTor.TieBa.BLL.Action.AddReply(ref this._message
						, LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname")
						, Text.Join(this.Formcontent, ",")
						, Text.Join(this.Formimageurl, ",")
						, Text.Join(this.Formlinkurl, ",")
						, Text.Join(this.Formmediaurl, ",")
						, int.Parse(this.QueryStringtopicid)
						, (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid")
						);
				}
				else
				{ //匿名回复
					// An anonymous reply uses the client IP as the author and 0 as the user ID.
					// DataPaging1Rows1Row1 links an author only when the UserID is above 0.
					this._actionResult = LordaTor.TieBa.BLL.Action.AddReply(ref this._message
						, HttpContext.Current.Request.UserHostAddress
						, Text.Join(this.Formcontent, ",")
						, Text.Join(this.Formimageurl, ",")
						, Text.Join(this.Formlinkurl, ",")
						, Text.Join(this.Formmediaurl, ",")
						, int.Parse(this.QueryStringtopicid)
						, 0
						);
				}
				// On failure there is no redirect. The form arrays still hold the posted values,
				// so Control11 refills the form and DataRow5 shows _message in a dialog.
				if (this._actionResult == true)
				{
					// The redirect uses pageno=0, and the "#addreply" fragment points at the
					// anchor written before the editor. _messagedate lets Control11 hide the
					// message when the URL is reopened later.
					HttpContext.Current.Response.Redirect("listreply.ashx?topicid=" + this.QueryStringtopicid + "&pageno=0&_message=" + HttpUtility.UrlEncode(this._message) + "&_messagedate=" + HttpUtility.UrlEncode(DateTime.GetNow().ToString()) + "&#addreply");
				}
			}
		}

		/// <summary>
		/// 输出整个页面
		/// </summary>
		protected void DataRow5(StringBuilder result)
		{
			// The board and setting are loaded fresh here, because DataRow2 disposed its board row
			// and DataRow1 dropped its setting row.
			this._dataRow5 = LordaTor.TieBa.BLL.Utility.GetBoard(this._boardID);
			this._dataRow6 = LordaTor.TieBa.BLL.Utility.GetSetting();
			result.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
			result.Append("<html>\r\n");
			result.Append("<head>\r\n");
			// The title reads as topic title, then "_", the board name with "吧_", then the site
			// name, each HTML-encoded.
			result.Append("<title>"); result.Append(HttpUtility.HtmlEncode(this._dataRow2["Title"].ToString())); result.Append("_"); result.Append(HttpUtility.HtmlEncode(this._dataRow5["BoardName"].ToString())); result.Append("吧_"); result.Append(HttpUtility.HtmlEncode(this._dataRow6["SiteName"].ToString())); result.Append("</title>\r\n");
			result.Append("<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n");
			result.Append("<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n");
			result.Append("<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n");
			result.Append("<link rel=\"stylesheet\" href=\"css/listtopic.css\"/>\r\n");
			result.Append("<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n");
			result.Append("<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n");
			result.Append("</head>\r\n");
			result.Append("<body>\r\n");
			this.Control5(result); result.Append("\r\n");
			result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n<tr>\r\n<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\""); result.Append(HttpUtility.HtmlEncode(this._dataRow6["SiteName"].ToString())); result.Append("\"/></a></td>\r\n");
			result.Append("<td class=\"search\">\r\n<form name=\"search\" method=\"post\" action=\"searchreply.ashx?boardid=" + this._boardID.ToString() + "\">\r\n<input name=\"keyword\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">本吧贴子搜索</button>\r\n</form>\r\n</td>\r\n</tr>\r\n</table>\r\n");
			result.Append("<div class=\"container\">\r\n");
			result.Append("<div class=\"containerwrap\">\r\n");
			result.Append("<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n");
			result.Append("<li class=\"focus\"><a href=\"listtopic.ashx?boardid=" + this._boardID.ToString() + "\">"); result.Append(HttpUtility.HtmlEncode(Text.Subtext(this._dataRow5["BoardName"].ToString(), 0, 30, "..."))); result.Append("吧</a></li>\r\n");
			result.Append("<li class=\"divide\">|</li>\r\n");
			result.Append("<li><a href=\"listelitetopic.ashx?boardid=" + this._boardID.ToString() + "\">精品区</a></li>\r\n");
			result.Append("</ul>\r\n</div>\r\n");
			result.Append("<h1 class=\"title\">"); result.Append(HttpUtility.HtmlEncode(this._dataRow2["Title"].ToString())); result.Append("</h1>\r\n");
			result.Append("<div class=\"datagrid\">\r\n");
			// The hit count is raised only when replies are shown, so a visitor who is denied the
			// view does not add a hit.
			if (this._isDisplayReply)
			{
				LordaTor.TieBa.BLL.Utility.UpdateTopicHitCount(int.Parse(this.QueryStringtopicid));
				this.DataPaging1(result);
			}
			else
			{
				// The tip text comes only from the fixed strings in GetTip.
				result.Append("<p class=\"tip\">" + this._isDisplayReplyTip);
				// The login and register prompt is added only for guests. A logged-in user who
				// lacks the right sees just the tip.
				if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
				{
					result.Append("<br/>");
					this.Control10(result);
				}
				result.Append("</p>\r\n");
			}
			result.Append("</div>\r\n");
			result.Append("<div id=\"editor\">\r\n<a name=\"addreply\"></a>\r\n");
			if (this._enableAddReply)
			{
				this.Control11(result);
			}
			else
			{
				result.Append("<p class=\"tip\">\r\n");
				result.Append(this._enableAddReplyTip);
				if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
				{
					result.Append("<br/>");
					this.Control10(result);
				}
				result.Append("\r\n</p>\r\n");
			}
			result.Append("</div>\r\n");
			result.Append("</div>\r\n");
			result.Append("</div>\r\n");
			result.Append("<div id=\"footer\">"); result.Append(HttpUtility.HtmlEncode(this._dataRow6["Copyright"].ToString())); result.Append("</div>\r\n");
			result.Append("</body>\r\n");
			result.Append("</html>\r\n");
			// After a successful reply, Control4 has already redirected, so this dialog only ever
			// reports a failed post.
			if (this._actionResult == false && !String.IsNullOrEmpty(this._message))
			{
				result.Append("<script>\r\n");
				result.Append("scrollTo(0,document.body.scrollHeight);\r\n");
				result.Append("ShowMessageDialog(\"提示\",\""); result.Append(HttpUtility.HtmlEncode(this._message)); result.Append("\");\r\n");
				result.Append("</script>\r\n");
			}
			// On a normal run the board table is disposed here. Dispose(bool) covers the case
			// where output stopped earlier.
			this._dataRow5.Table.Dispose();
			this._dataRow5 = null;
			this._dataRow6 = null;
		}

		/// <summary>
		/// 用户栏:游客显示注册和登录,登录用户显示账号、我的i贴吧、管理贴吧、修改密码和退出
		/// </summary>
		protected void Control5(StringBuilder result)
		{
			if (this._backUrl == null)
			{
				this._backUrl = HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			}
			result.Append("<div id=\"userbar\">\r\n");
			result.Append("<ul class=\"userbar_nav\">\r\n");
			// Guests get register and login links. Logged-in users get account, "my" page,
			// optional manage, password and exit links, each carrying the back URL.
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("<li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("registeraccount.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("login.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">登录</a></li>\r\n");
			}
			else
			{
				result.Append("<li class=\"username\"><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("updateaccount.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\"><strong>"); result.Append(HttpUtility.HtmlEncode(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname"))); result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id="); result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountid")); result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				if (LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids") != null)
				{
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("updateaccountpassword.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("login.ashx?_action=exit&backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">退出</a></li>\r\n");
			}
			result.Append("</ul>\r\n");
			result.Append("</div>");
		}

		/// <summary>
		/// 一页30楼,按楼层顺序;没有 pageno 时为第1页,pageno=0 为最后一页
		/// </summary>
		protected void DataPaging1(StringBuilder result)
		{
			// Thirty replies per page. A null pageno falls back to page 1, and any other value
			// must parse as an int.
			this._dataPaging1 = LordaTor.TieBa.BLL.Utility.GetReplyPaging(int.Parse(this.QueryStringtopicid), true, 30, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
			// RowsCount is printed as the topic's total number of replies. Zero, or a null paging
			// result, gives the empty-topic tip.
			if (this._dataPaging1 != null && this._dataPaging1.RowsCount > 0)
			{
				result.Append("<table id=\"reply_list_table\" width=\"100%\" cellspacing=\"0\">\r\n");
				result.Append("<tbody>\r\n");
				this._dataPaging1Rows1RowIndex = 0;
				// The row index is a field because DataPaging1Rows1Row1 reads the current row
				// through it rather than taking it as a parameter.
				while (this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
				{
					this.DataPaging1Rows1Row1(result);
					this._dataPaging1Rows1RowIndex++;
				}
				result.Append("</tbody>\r\n");
				result.Append("</table>\r\n");
				result.Append("<div class=\"footer\">\r\n");
				result.Append("共有贴子<span class=\"red\">" + this._dataPaging1.RowsCount.ToString() + "</span>篇\r\n");
				this.DataPaging1PagingNo1(result);
				result.Append("</div>\r\n");
			}
			else
			{
				result.Append("<p class=\"tip\">本贴暂时还没有内容</p>");
			}
			// Disposed right after use, so Dispose(bool) only sees it when an exception happened
			// above.
			if (this._dataPaging1 != null) { this._dataPaging1.Dispose(); this._dataPaging1 = null; }
		}

		/// <summary>
		/// 输出一楼:作者、时间、内容及图片、链接、音频视频地址;被屏蔽的楼只显示提示
		/// </summary>
		protected void DataPaging1Rows1Row1(StringBuilder result)
		{
			System.Data.DataRow row = this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex];
			// The anchor named by the reply ID lets a link jump straight to a given floor.
			result.Append("<tr>\r\n<td class=\"author\" width=\"130\" valign=\"top\"><a name=\"" + row["ID"].ToString() + "\"></a>");
			if (System.Convert.ToInt32(row["UserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=" + row["UserID"].ToString() + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(row["Author"].ToString()) + "</a>");
			}
			else
			{
				result.Append(HttpUtility.HtmlEncode(row["Author"].ToString()));
			}
			result.Append("</td>\r\n<td class=\"content\" valign=\"top\">\r\n");
			// A blocked reply hides its content and attachments but still shows its author, floor
			// and time.
			if (Convert.ToBool(row["IsOpened"]) == false)
			{
				result.Append("<p class=\"tip\">该贴已被屏蔽</p>\r\n");
			}
			else
			{
				// The content is HTML-encoded first, so the only markup added is the inserted
				// "<br/>". "\r\n" is replaced before "\n" so a Windows line break does not become
				// two breaks.
				result.Append("<p>" + HttpUtility.HtmlEncode(row["Content"].ToString()).Replace("\r\n", "<br/>").Replace("\n", "<br/>") + "</p>\r\n");
				// The image, link and media lines appear only when their column is non-empty, and
				// each URL is attribute-encoded inside the tag.
				if (!String.IsNullOrEmpty(row["ImageUrl"].ToString()))
				{
					result.Append("<p><img src=\"" + HttpUtility.HtmlAttributeEncode(row["ImageUrl"].ToString()) + "\" alt=\"\"/></p>\r\n");
				}
				if (!String.IsNullOrEmpty(row["LinkUrl"].ToString()))
				{
					result.Append("<p>链接:<a href=\"" + HttpUtility.HtmlAttributeEncode(row["LinkUrl"].ToString()) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(row["LinkUrl"].ToString()) + "</a></p>\r\n");
				}
				if (!String.IsNullOrEmpty(row["MediaUrl"].ToString()))
				{
					result.Append("<p>音频视频:<a href=\"" + HttpUtility.HtmlAttributeEncode(row["MediaUrl"].ToString()) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(row["MediaUrl"].ToString()) + "</a></p>\r\n");
				}
			}
			result.Append("<p class=\"info\">" + row["Floor"].ToString() + "楼 " + Convert.ToDateTime(row["CreateDate"]).ToString() + "</p>\r\n");
			result.Append("</td>\r\n</tr>\r\n");
		}

		/// <summary>
		/// 页码:当前页前后最多10个页码,超过10页时带首页、上一页、下一页、尾页
		/// </summary>
		protected void DataPaging1PagingNo1(StringBuilder result)
		{
			// With more than 10 pages the window always holds 10 numbers. For PageCount 20 and
			// PageNo 8, 8+5 is below 20, so pages 4 to 13 are shown. For PageNo 17, 22 is not
			// below 20, so pages 11 to 20 are shown. For PageNo 3, pages 1 to 10 are shown. With 7
			// pages, all of 1 to 7 are shown.
			if (this._dataPaging1.PageCount > 10)
			{
				if (this._dataPaging1.PageNo > 5)
				{
					if ((this._dataPaging1.PageNo + 5) < this._dataPaging1.PageCount)
					{
						this._dataPaging1PagingNo1BeginNo = (this._dataPaging1.PageNo - 4);
						this._dataPaging1PagingNo1EndNo = (this._dataPaging1PagingNo1BeginNo + 9);
					}
					else
					{
						this._dataPaging1PagingNo1EndNo = this._dataPaging1.PageCount;
						this._dataPaging1PagingNo1BeginNo = (this._dataPaging1PagingNo1EndNo - 9);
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
			// A single page gets no pager at all.
			if (this._dataPaging1.PageCount > 1)
			{
				result.Append("<div class=\"pager\">\r\n");
				// First and previous links appear only when there are more than 10 pages and the
				// current page is not the first.
				if ((this._dataPaging1.PageNo != 1) && (this._dataPaging1.PageCount > 10))
				{
					result.Append("<a href=\"" + this.GetUrl("pageno", "1") + "\">首页</a><a href=\"" + this.GetUrl("pageno", this._dataPaging1.PrevPageNo.ToString()) + "\">上一页</a>");
				}
				this._dataPaging1PagingNo1PL1No = this._dataPaging1PagingNo1BeginNo;
				// Pages before the current one become links, the current page is a plain span, and
				// the pages after it up to EndNo become links again.
				while (this._dataPaging1PagingNo1PL1No < this._dataPaging1.PageNo)
				{
					result.Append("<a href=\"" + this.GetUrl("pageno", this._dataPaging1PagingNo1PL1No.ToString()) + "\">" + this._dataPaging1PagingNo1PL1No.ToString() + "</a>");
					this._dataPaging1PagingNo1PL1No++;
				}
				result.Append("<span class=\"current\">" + this._dataPaging1.PageNo.ToString() + "</span>");
				this._dataPaging1PagingNo1PR1No = (this._dataPaging1.PageNo + 1);
				while (this._dataPaging1PagingNo1PR1No <= this._dataPaging1PagingNo1EndNo)
				{
					result.Append("<a href=\"" + this.GetUrl("pageno", this._dataPaging1PagingNo1PR1No.ToString()) + "\">" + this._dataPaging1PagingNo1PR1No.ToString() + "</a>");
					this._dataPaging1PagingNo1PR1No++;
				}
				// Next and last links follow the same rule as first and previous: more than 10
				// pages, and not already on the last page.
				if ((this._dataPaging1.PageCount != this._dataPaging1.PageNo) && (this._dataPaging1.PageCount > 10))
				{
					result.Append("<a href=\"" + this.GetUrl("pageno", this._dataPaging1.NextPageNo.ToString()) + "\">下一页</a><a href=\"" + this.GetUrl("pageno", this._dataPaging1.PageCount.ToString()) + "\">尾页</a>");
				}
				result.Append("</div>\r\n");
			}
		}

		/// <summary>
		/// 登录和注册提示,登录后回到本页
		/// </summary>
		protected void Control10(StringBuilder result)
		{
			// Computed in the same way as in Control5, so both links return to this same page.
			if (this._backUrl == null)
			{
				this._backUrl = HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			}
			// Both links open in the top frame and send the user to the cached user server with
			// the encoded back URL.
			result.Append("点此<a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("login.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_top\">登录</a>\r\n");
			result.Append("（若您还没有账号,请点此<a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("registeraccount.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_top\">注册</a>）");
		}

		/// <summary>
		/// 回复表单,提交到 _actionUrl=addreply;失败时保留已填内容
		/// </summary>
		protected void Control11(StringBuilder result)
		{
			// With topicid "12" and pageno "3", the form posts to
			// "listreply.ashx?topicid=12&pageno=3&_action=addreply", so Control4 handles the post
			// on the same page.
			result.Append("<form name=\"reply\" method=\"post\" action=\"" + this._actionUrl + "=addreply\">\r\n");
			result.Append("<table>\r\n");
			// After a failed post, the posted values are written back into the form, HTML-encoded,
			// so the user does not lose what they typed.
			result.Append("<tr><td width=\"75\" nowrap=\"nowrap\" valign=\"top\">内　容:</td><td><textarea name=\"content\">"); result.Append(HttpUtility.HtmlEncode(Text.Join(this.Formcontent, ","))); result.Append("</textarea></td></tr>\r\n");
			result.Append("<tr><td nowrap=\"nowrap\">链接地址:</td><td><input id=\"linkurl\" name=\"linkurl\" value=\""); result.Append(HttpUtility.HtmlEncode(Text.Join(this.Formlinkurl, ","))); result.Append("\" maxlength=\"255\" class=\"textbox\"/></td></tr>\r\n");
			result.Append("<tr><td nowrap=\"nowrap\">图片地址:</td><td><input id=\"imageurl\" name=\"imageurl\" value=\""); result.Append(HttpUtility.HtmlEncode(Text.Join(this.Formimageurl, ","))); result.Append("\" maxlength=\"255\" class=\"textbox\"/></td></tr>\r\n");
			result.Append("<tr><td nowrap=\"nowrap\">音频视频地址:</td><td><input id=\"mediaurl\" name=\"mediaurl\" value=\""); result.Append(HttpUtility.HtmlEncode(Text.Join(this.Formmediaurl, ","))); result.Append("\" maxlength=\"255\" class=\"textbox\"/></td></tr>\r\n");
			result.Append("<tr><td nowrap=\"nowrap\">用户名:</td><td>\r\n");
			// Guests can only reply anonymously and get a login prompt. Logged-in users choose
			// between their own name and anonymous.
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("您目前是匿名回复 ");
				this.Control10(result);
			}
			else
			{
				// The own-name radio is checked by default and posts the session name, which is
				// what Control4 compares against the session.
				result.Append("<input type=\"radio\" name=\"username\" id=\"username1\" value=\"" + HttpUtility.HtmlEncode(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname")) + "\" checked=\"checked\"/><label for=\"username1\">");
				result.Append(HttpUtility.HtmlEncode(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname")));
				result.Append("</label>&nbsp;<input type=\"radio\" name=\"username\" id=\"username2\" value=\"\"/><label for=\"username2\">匿名回复</label>");
			}
			result.Append("\r\n</td></tr>\r\n");
			result.Append("<tr><td></td><td><button type=\"submit\"> 回 复 </button></td></tr>\r\n");
			result.Append("<tr><td></td><td id=\"message\">");
			// The message is shown only when its date is less than 5 seconds old. A redirect
			// stamped at 10:00:00 and rendered at 10:00:02 shows it, while the same URL reopened
			// at 10:00:30 does not.
			if (String.IsNullOrEmpty(this.QueryString_message) == false && DateTime.Parse(this.QueryString_messagedate) > DateTime.GetNow().AddSeconds(-5))
			{
				result.Append("提示:" + HttpUtility.HtmlEncode(this.QueryString_message));
			}
			result.Append("</td></tr>\r\n");
			result.Append("</table>\r\n");
			result.Append("</form>\r\n");
		}
	}
}
