/*
 * Builds the complete HTML of one board's topic list page into a StringBuilder for an ASP.NET
 * handler. The caller fills the public QueryString and Form fields, then calls GenerateActivePage
 * or GenerateStaticPage, and both run Load. Load first runs the checks and session work in
 * Control1, which set the viewer's member, manager and permission fields. It then handles a posted
 * new topic in Control4 and renders the page in DataRow5, whose parts read those fields. Failed
 * checks leave through Response.Redirect to tip.ashx, and each step disposes the rows and tables
 * it fetched, with Dispose releasing anything still held.
 */
using System;
using System.Text;
using System.Net;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Resources;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics.SymbolStore;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;
namespace LordaTor.TieBa.Web
{
	/// <summary>
	/// Instance fields carry values from one step of Load to the next, such as the permission
	/// flags, the copies handed to each part and _backUrl. Result is cleared at the start of each
	/// Load, but the other fields keep whatever an earlier Generate call on the same instance left
	/// in them.
	/// </summary>
	public class listtopic : IDisposable
	{
		/// <summary>
		/// Output buffer returned by both Generate methods; Load empties it before writing, and the
		/// constructor argument only presizes it.
		/// </summary>
		public System.Text.StringBuilder Result = new System.Text.StringBuilder(20163);
		/// <summary>
		/// Raw request values supplied by the caller. boardid and pageno are parsed with int.Parse
		/// where they are used, _action selects the post handling in Control4, and _message with
		/// _messagedate carry a result text back after a successful post has redirected.
		/// </summary>
		public String QueryStringboardid, QueryString_action, QueryStringpageno, QueryString_message, QueryString_messagedate;
		/// <summary>
		/// Posted form values as arrays; every reader passes them through Text.Join with a comma
		/// separator, both when posting a topic and when refilling the editor.
		/// </summary>
		public String[] Formverificationcode, Formcontent, Formimageurl, Formlinkurl, Formmediaurl, Formtitle, Formusername;
		/// <summary>
		/// _physicalApplicationPath locates application.config in Control2; _directoryPath is put
		/// in front of the URLs built by GetBaseUrl.
		/// </summary>
		protected string _physicalApplicationPath, _directoryPath;
		/// <summary>
		/// Set by whichever Generate method runs; GetUrl builds file-style names when true and
		/// handler query strings when false.
		/// </summary>
		protected bool _isStaticMode;
		/// <summary>
		/// Appended by GetUrl to the static-mode names.
		/// </summary>
		protected string _generateFileExtension;
		/// <summary>
		/// _Url is the page's base URL with no parameter removed and feeds the back URL used after
		/// login; _actionUrl is the base URL ending in "_action", which the post form completes
		/// with "=addtopic".
		/// </summary>
		protected String _Url, _actionUrl;
		/// <summary>
		/// Both start true and are only switched off by DataRow2's permission rules; when either is
		/// off, the matching tip field holds the text shown in place of the list or the editor.
		/// </summary>
		protected bool _isDisplayTopic = true;
		protected bool _enableAddTopic = true;
		/// <summary>
		/// Rows fetched by the DataRow steps; most are read only inside their own step and set back
		/// to null when it ends.
		/// </summary>
		protected System.Data.DataRow _dataRow1, _dataRow2, _dataRow3, _dataRow4;
		/// <summary>
		/// Copy of _isBoardMember that Load takes just before Control4, which uses it to waive the
		/// verification code for members.
		/// </summary>
		protected bool _control4IsBoardMember;
		protected System.Data.DataRow _dataRow5, _dataRow6, _dataRow7, _dataRow8;
		/// <summary>
		/// Inputs for the search header in Control6: mode sets how many radio buttons appear, type
		/// sets the form action and the checked radio, and the keyword and board ID fill the text
		/// box and the in-board search URL.
		/// </summary>
		protected int _control6Mode, _control6Type;
		protected String _control6Keyword;
		protected int _control6BoardID = 0;
		protected System.Data.DataRow _dataRow9;
		protected int _control7Count;
		/// <summary>
		/// Board reply count as text for the list footer, copied from the board row before Control8
		/// runs.
		/// </summary>
		protected string _control8ReplyCount;
		/// <summary>
		/// Current page of topics and the index of the row being drawn; the two row methods and
		/// HtmlEncode10/11 all read the row at this index, so the loop must set it before each
		/// call.
		/// </summary>
		protected DataPaging _dataPaging1 = null;
		protected String _dataPaging1Order;
		protected int _dataPaging1Rows1RowIndex = 0;
		/// <summary>
		/// Holders for the last-reply date of the row being formatted; rows drawn by
		/// DataPaging1Rows1Row1 use the first three and DataPaging1Rows1Row2 the last three.
		/// </summary>
		protected DateTime _dateFormat1, _dateFormat2, _dateFormat3, _dateFormat4, _dateFormat5, _dateFormat6;
		/// <summary>
		/// Window of page numbers computed by DataPaging1PagingNo1, plus the counters of the loops
		/// that draw the links before and after the current page.
		/// </summary>
		protected int _dataPaging1PagingNo1BeginNo = 0, _dataPaging1PagingNo1EndNo = 0, _dataPaging1PagingNo1PL1No = 0, _dataPaging1PagingNo1PR1No = 0;
		protected string _control9ReplyCount;
		protected string _control9Tip;
		protected DataPaging _dataPaging2 = null;
		protected String _dataPaging2Order;
		/// <summary>
		/// Copies of the board ID and viewer flags handed to the editor and the right-hand column
		/// just before those parts render.
		/// </summary>
		protected String _control11BoardID;
		protected bool _control11IsBoardManager;
		protected bool _control11IsBoardMember;
		protected System.Data.DataRow _dataRow10;
		protected bool _control13IsBoardManager;
		protected bool _control13IsAppliedBoardManager;
		protected bool _control13IsBoardMember;
		protected bool _control13IsAppliedBoardMember;
		protected bool _control13IsDisplayTopic;
		protected System.Data.DataRow _dataRow11;
		/// <summary>
		/// Tables for the manager list, the recommended image topics and the random boards; each is
		/// disposed and cleared at the end of its own step.
		/// </summary>
		protected System.Data.DataTable _dataTable1 = null;
		protected String _dataTable1Order;
		protected int _dataTable1Rows1RowIndex = 0;
		protected System.Data.DataTable _dataTable2 = null;
		protected String _dataTable2Order;
		protected int _dataTable2Rows1RowIndex = 0;
		protected System.Data.DataTable _dataTable3 = null;
		protected String _dataTable3Order;
		protected int _dataTable3Rows1RowIndex = 0;
		protected System.Data.DataRow _dataRow12;
		/// <summary>
		/// Viewer's standing on this board, set by DataRow3 and DataRow4 for logged-in users only;
		/// an applied flag is true when any record exists, the plain flag only when that record has
		/// passed.
		/// </summary>
		protected bool _isAppliedBoardMember = false, _isBoardMember = false, _isAppliedBoardManager = false, _isBoardManager = false;
		protected String _isDisplayTopicTip;
		protected String _enableAddTopicTip;
		/// <summary>
		/// URL-encoded return address for the login, register and account links; whichever of
		/// Control5, Control10 or Control12 runs first builds it and the others reuse it.
		/// </summary>
		protected String _backUrl;
		/// <summary>
		/// True only when AddTopic reported success in Control4; together with _message it decides
		/// whether DataRow5 adds a dialog script at the end of the page.
		/// </summary>
		protected bool _actionResult;
		protected String _message;

		/// <summary>
		/// Stores the two paths only; nothing is fetched until a Generate method runs.
		/// </summary>
		public listtopic(string physicalApplicationPath, string directoryPath)
		{
			this._physicalApplicationPath = physicalApplicationPath;
			this._directoryPath = directoryPath;
		}

		/// <summary>
		/// Runs the same cleanup as an explicit Dispose, since Dispose(bool) does not look at its
		/// flag.
		/// </summary>
		~listtopic()
		{
			Dispose(false);
		}

		/// <summary>
		/// Dispose资源的基本实现
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			// The step that fetched each row or paging result normally disposes and nulls it, so
			// these checks only catch what an interrupted render left behind, for example when
			// Response.Redirect inside DataRow2 ends the request by throwing before its own
			// cleanup line.
			if (this._dataRow2 != null)
			{
				this._dataRow2.Table.Dispose();
				this._dataRow2 = null;
			}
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
			if (this._dataPaging2 != null)
			{
				_dataPaging2.Dispose();
				_dataPaging2 = null;
			}
			if (this._dataRow11 != null)
			{
				this._dataRow11.Table.Dispose();
				this._dataRow11 = null;
			}
			if (this._dataTable1 != null)
			{
				this._dataTable1.Dispose();
				this._dataTable1 = null;
			}
			if (this._dataTable2 != null)
			{
				this._dataTable2.Dispose();
				this._dataTable2 = null;
			}
			if (this._dataTable3 != null)
			{
				this._dataTable3.Dispose();
				this._dataTable3 = null;
			}
		}

		/// <summary>
		/// Public disposal releases the same tables and paging objects the finalizer would, then
		/// skips finalization because that cleanup has already run.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns the instance's Result buffer itself, so its contents change if the same instance
		/// generates again.
		/// </summary>
		public System.Text.StringBuilder GenerateActivePage()
		{
			// Dynamic mode makes the pager links point at listtopic.ashx query strings.
			this._isStaticMode = false;
			this.Load();
			return this.Result;
		}

		public System.Text.StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			// Static mode makes GetUrl produce file names, and the returned fileName names this
			// page the same way: boardid 12, pageno 3 and extension ".html" give
			// "listtopicboardid12pageno3.html". With neither parameter set it is just "listtopic"
			// plus the extension.
			this._isStaticMode = true;
			this._generateFileExtension = extension;
			this.Load();
			fileName = this.GetUrl(null, null);
			return this.Result;
		}

		protected void Load()
		{
			// Both base URLs keep boardid and pageno. With boardid 12, pageno 3 and an empty
			// directory path, _Url is "listtopic.ashx?boardid=12&pageno=3&" and _actionUrl is the
			// same with "_action" added, which the editor form ends with "=addtopic".
			this._Url = this.GetBaseUrl(null);
			this._actionUrl = this.GetBaseUrl("_action") + "_action";
			StringBuilder result = this.Result;
			// Clearing the buffer lets a reused instance start from an empty page instead of
			// appending to the last one.
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// Control1 must come first: it may end the request, and it sets the member and
			// permission fields that Control4 and DataRow5 read.
			this.Control1(result); result.Append("\r\n");
			// A post is only processed when DataRow2 left posting allowed, so a viewer without
			// posting rights gets the plain page and the submission is not passed to AddTopic.
			if (this._enableAddTopic)
			{
				this._control4IsBoardMember = this._isBoardMember;
				this.Control4(result);
			}
			result.Append("\r\n");
			this.DataRow5(result);
		}

		/// <summary>
		/// Builds the handler URL after _directoryPath with every current parameter except the one
		/// named by key, ending in "?" or "&amp;" so one more "name=value" can be appended. With
		/// boardid 12 and pageno 3, key "pageno" gives "listtopic.ashx?boardid=12&amp;"; with no
		/// parameters it returns just "listtopic.ashx?".
		/// </summary>
		protected String GetBaseUrl(String key)
		{
			String result = this._directoryPath + "listtopic.ashx?";
			bool first = true;
			if (key != "boardid" && !String.IsNullOrEmpty(this.QueryStringboardid))
			{
				first = false;
				result = result + "boardid=" + this.QueryStringboardid;
			}
			if (key != "pageno" && !String.IsNullOrEmpty(this.QueryStringpageno))
			{
				if (first)
				{
					first = false;
					result = result + "pageno=" + this.QueryStringpageno;
				}
				else
				{
					result = result + "&pageno=" + this.QueryStringpageno;
				}
			}
			if (!first)
			{
				result = result + "&";
			}

			return result;
		}

		/// <summary>
		/// Returns this page's link with one parameter set to value and the other current parameter
		/// kept. In static mode names and values are joined without separators, so key pageno,
		/// value 4 and boardid 12 give "listtopicboardid12pageno4" plus the extension; in dynamic
		/// mode the same call gives "listtopic.ashx?boardid=12&amp;pageno=4". Unlike GetBaseUrl it
		/// adds no directory prefix and no trailing separator.
		/// </summary>
		protected String GetUrl(String key, String value)
		{
			String result;
			if (this._isStaticMode)
			{
				result = "listtopic";
				if (key == "boardid")
				{
					result = result + "boardid" + value;
				}
				else if (!String.IsNullOrEmpty(this.QueryStringboardid))
				{
					result = result + "boardid" + this.QueryStringboardid;
				}
				if (key == "pageno")
				{
					result = result + "pageno" + value;
				}
				else if (!String.IsNullOrEmpty(this.QueryStringpageno))
				{
					result = result + "pageno" + this.QueryStringpageno;
				}
				result = result + this._generateFileExtension;
			}
			else
			{
				result = "listtopic.ashx?";
				bool first = true;
				if (key == "boardid")
				{
					first = false;
					result = result + "boardid=" + value;
				}
				else if (!String.IsNullOrEmpty(this.QueryStringboardid))
				{
					first = false;
					result = result + "boardid=" + this.QueryStringboardid;
				}
				// The first flag records whether boardid was written, which decides whether pageno
				// needs a leading '&'.
				if (key == "pageno")
				{
					if (first)
					{
						first = false;
						result = result + "pageno=" + value;
					}
					else
					{
						result = result + "&pageno=" + value;
					}
				}
				else if (!String.IsNullOrEmpty(this.QueryStringpageno))
				{
					if (first)
					{
						first = false;
						result = result + "pageno=" + this.QueryStringpageno;
					}
					else
					{
						result = result + "&pageno=" + this.QueryStringpageno;
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Checks that the site is open and caches the service URLs, then restores a login from the
		/// cookie, before the board ID is validated. Control3 reads the user-server URL, key and
		/// vector that Control2 stores in application state, so these two must run in this order.
		/// </summary>
		protected void Control1(StringBuilder result)
		{
			result.Append("\r\n"); this.Control2(result);
			result.Append("\r\n"); this.Control3(result);
			result.Append("\r\n");
			// A missing or blank boardid sends the user to the tip page; Response.Redirect ends
			// the request, so DataRow2 never runs with such a value. Only emptiness is checked
			// here, and the numeric parse happens in DataRow2.
			if (this.QueryStringboardid == null)
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
			else if (this.QueryStringboardid.Trim() == "")
			{
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的地址缺少参数"));
			}
			result.Append("\r\n"); this.DataRow2(result);
		}

		/// <summary>
		/// Checks whether the site is open, then, while application state has no "htiebaurl" entry,
		/// computes the service URLs from application.config and stores them there. "htiebaurl" is
		/// written last and acts as the marker that the rest is present, so if reading the config
		/// throws, nothing marks completion and the next request tries again.
		/// </summary>
		protected void Control2(StringBuilder result)
		{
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
				XmlDocument configFile = LordaTor.IOUtility.ConfigFile.Read(this._physicalApplicationPath + "application.config");
				// The next-client URL is read whenever it is missing, while the server URL, key
				// and vector are read only when the server URL itself is missing.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
					{
						string serverurl = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverurl == "")
						{
							serverurl = htiebaurl;
						}
						else if (serverurl[0] == '/')
						{
							// The site base keeps at least the '/' that follows the host, so the
							// host is the text between "://" and the first '/' after it.
							string host = htiebaurl.Substring(htiebaurl.IndexOf("://") + 3);
							serverurl = htiebaurl.Substring(0, htiebaurl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
						}
						else if (serverurl.IndexOf("://") < 0)
						{
							serverurl = htiebaurl + serverurl;
						}
						HttpContext.Current.Application["adminserverurl"] = serverurl;
						HttpContext.Current.Application["adminserverkey"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = configFile.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// The user server follows the same rules as the admin server; its URL, key and
				// vector are what Control3 uses to decrypt the login cookie and ask for a relogin.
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
				// The advertisement server only has a URL, resolved by the same rules and
				// requested by Control7.
				if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string serverurl = configFile.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (serverurl == "")
					{
						serverurl = htiebaurl;
					}
					else if (serverurl[0] == '/')
					{
						string host = htiebaurl.Substring(htiebaurl.IndexOf("://") + 3);
						serverurl = htiebaurl.Substring(0, htiebaurl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
					}
					else if (serverurl.IndexOf("://") < 0)
					{
						serverurl = htiebaurl + serverurl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = serverurl;
				}
				HttpContext.Current.Application["htiebaurl"] = htiebaurl;
			}
		}

		/// <summary>
		/// Reads the site settings; when IsOpened is false it writes the HTML-encoded close reason
		/// with line breaks turned into &lt;br/&gt; and then ends the response, so no later step of
		/// Load runs for a closed site.
		/// </summary>
		protected void DataRow1(StringBuilder result)
		{
			this._dataRow1 = LordaTor.TieBa.BLL.Utility.GetSetting();
			if (this._dataRow1 != null)
			{
				result.Append("\r\n");
				if (Convert.ToBool(this._dataRow1["IsOpened"]) == false)
				{
					result.Append("\r\n<p>\r\n"); result.Append((HttpUtility.HtmlEncode(this._dataRow1["CloseReason"].ToString()).Replace("\r\n", "<br/>").Replace("\r\n", "&nbsp;")));
					HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				this._dataRow1 = null;
			}
		}

		protected void Control3(StringBuilder result)
		{
			// When the session has no account but the browser sends the account cookie, its data
			// is decrypted into the name text, and the name plus the current time, encrypted with
			// the same key and vector, is sent to the user server's login.ashx with a timeout
			// argument of 10000. A non-empty answer is parsed as the account ID and restores the
			// session, keeping the text before the first comma as the account name.
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null && LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data") != null)
			{
				try
				{
					string name = Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("userserveraccount", "data"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"));
					string reloginData = Security.AESEncrypt(name + "," + System.DateTime.Now.ToString(), LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverkey"), LordaTor.WebUtility.CurrentContext.GetApplicationString("userservervector"), true);
					string response = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
					if (response != "")
					{
						HttpContext.Current.Session["userserveraccountid"] = int.Parse(response);
						HttpContext.Current.Session["userserveraccountname"] = name.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
					}
					else
					{
						// An empty answer replaces the cookie with an HttpOnly one on the
						// application path that holds no data value, overwriting the stored login
						// data.
						HttpCookie cookie = new HttpCookie("userserveraccount");
						cookie.Path = HttpContext.Current.Request.ApplicationPath;
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
					}
				}
				catch
				{
					// Any failure, such as data that does not decrypt or an answer that is not a
					// number, overwrites the cookie the same way.
					HttpCookie cookie = new HttpCookie("userserveraccount");
					cookie.Path = HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = System.DateTime.Now.AddDays(1);
					cookie.HttpOnly = true;
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
			result.Append("\r\n");
			// The boards this account may manage are looked up again on every request and cleared
			// for guests; Control5 shows the manage link only when this entry is not null.
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
			{
				int[] boardIDArray = LordaTor.TieBa.BLL.Utility.GetEnableManageBoardIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
				HttpContext.Current.Session["enablemanageboardids"] = boardIDArray;
			}
			else
			{
				HttpContext.Current.Session["enablemanageboardids"] = null;
			}
		}

		/// <summary>
		/// Loads the board and settles who may read and post here. An unknown board, one still
		/// under review or a closed board redirects to the tip page. For logged-in users DataRow3
		/// and DataRow4 first fill the member and manager flags, which the rules below depend on.
		/// </summary>
		protected void DataRow2(StringBuilder result)
		{
			this._dataRow2 = LordaTor.TieBa.BLL.Utility.GetBoard(int.Parse(this.QueryStringboardid));
			if (this._dataRow2 != null)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				if (Convert.ToBool(this._dataRow2["IsPassed"]) == false)
				{
					HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧正在审核中"));
				}
				if (Convert.ToBool(this._dataRow2["IsOpened"]) == false)
				{
					HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧已关闭"));
				}
				result.Append("\r\n");
				if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
				{
					result.Append("\r\n"); this.DataRow3(result);
					result.Append("\r\n"); this.DataRow4(result);
					result.Append("\r\n");
				}
				result.Append("\r\n");
				// Managers skip every restriction. Other viewers fall into one group, member,
				// logged-in user or guest, and that group's View and Add flags on the board
				// decide, with the tip naming the lowest group still allowed. Example: a guest on
				// a board with EnableGuestViewTopic false and EnableUserViewTopic true gets
				// _isDisplayTopic false and the tip asking them to log in; if only members may
				// view, the tip says members only.
				if (this._isBoardManager == false)
				{
					if (this._isBoardMember == true)
					{
						if (Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]) == false)
						{
							this._isDisplayTopic = false;
							this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
						}
						if (Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]) == false)
						{
							this._enableAddTopic = false;
							this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
						}
					}
					else if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null) //已登录用户
					{
						if (Convert.ToBool(this._dataRow2["EnableUserViewTopic"]) == false)
						{
							this._isDisplayTopic = false;
							if (Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]) == true)
							{
								this._isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
							}
							else
							{
								this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
							}
						}
						if (Convert.ToBool(this._dataRow2["EnableUserAddTopic"]) == false)
						{
							this._enableAddTopic = false;
							if (Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]) == true)
							{
								this._enableAddTopicTip = "只有本吧的会员才能发表新贴";
							}
							else
							{
								this._enableAddTopicTip = "只有本吧的吧主才能发表新贴";
							}
						}
					}
					else //游客
					{
						if (Convert.ToBool(this._dataRow2["EnableGuestViewTopic"]) == false)
						{
							this._isDisplayTopic = false;
							if (Convert.ToBool(this._dataRow2["EnableUserViewTopic"]) == true)
							{
								this._isDisplayTopicTip = "您需要先登录才能浏览其中的内容";
							}
							else if (Convert.ToBool(this._dataRow2["EnableMemberViewTopic"]) == true)
							{
								this._isDisplayTopicTip = "只有本吧的会员才能浏览其中的内容";
							}
							else
							{
								this._isDisplayTopicTip = "只有本吧的吧主才能浏览其中的内容";
							}
						}
						if (Convert.ToBool(this._dataRow2["EnableGuestAddTopic"]) == false)
						{
							this._enableAddTopic = false;
							if (Convert.ToBool(this._dataRow2["EnableUserAddTopic"]) == true)
							{
								this._enableAddTopicTip = "您需要先登录才能发表新贴";
							}
							else if (Convert.ToBool(this._dataRow2["EnableMemberAddTopic"]) == true)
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
				// The board row is released here; DataRow5 and DataRow11 fetch the board again by
				// ID.
				this._dataRow2.Table.Dispose();
				this._dataRow2 = null;
			}
			else
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("tip.ashx?message=" + HttpUtility.UrlEncode("您访问的贴吧不存在"));
				result.Append("\r\n");
			}
		}

		/// <summary>
		/// Any member record for this board and account marks the user as having applied; only a
		/// passed record makes them a member. It reads the board ID from _dataRow2, so it only
		/// works inside DataRow2 while that row is held, and it casts the session account ID to
		/// int, so it needs a logged-in session.
		/// </summary>
		protected void DataRow3(StringBuilder result)
		{
			this._dataRow3 = LordaTor.TieBa.BLL.Utility.GetBoardMember(System.Convert.ToInt32(this._dataRow2["ID"]), (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
			if (this._dataRow3 != null)
			{
				result.Append("\r\n");
				this._isAppliedBoardMember = true;
				if (Convert.ToBool(this._dataRow3["IsPassed"]) == true)
				{
					this._isBoardMember = true;
				}
				result.Append("\r\n");
				this._dataRow3 = null;
			}
		}

		/// <summary>
		/// Same as DataRow3 for the manager record: any record means applied, a passed one makes
		/// the user a manager, who then bypasses all permission rules in DataRow2.
		/// </summary>
		protected void DataRow4(StringBuilder result)
		{
			this._dataRow4 = LordaTor.TieBa.BLL.Utility.GetBoardManager(System.Convert.ToInt32(this._dataRow2["ID"]), (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid"));
			if (this._dataRow4 != null)
			{
				result.Append("\r\n");
				this._isAppliedBoardManager = true;
				if (Convert.ToBool(this._dataRow4["IsPassed"]) == true)
				{
					this._isBoardManager = true;
				}
				result.Append("\r\n");
				this._dataRow4 = null;
			}
		}

		/// <summary>
		/// Handles the new-topic post when _action is "addtopic". Non-members must send a
		/// verification code equal to the session's "addtopicverificationcode"; an empty or
		/// different code only sets _message and posts nothing, while members skip the check.
		/// </summary>
		protected void Control4(StringBuilder result)
		{
			result.Append("\r\n");
			if (this.QueryString_action == "addtopic")
			{	//提交发表
				if ((this._control4IsBoardMember == false) && String.IsNullOrEmpty(Text.Join(this.Formverificationcode, ",")))
				{	//验证码
					this._message = "验证码不能为空";
				}
				else if ((this._control4IsBoardMember == false) && LordaTor.WebUtility.CurrentContext.GetSessionString("addtopicverificationcode") != Text.Join(this.Formverificationcode, ","))
				{
					this._message = "验证码错误";
				}
				else if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
				{	//匿名发贴
					// AddTopic receives the author name, board ID, joined form fields and user ID
					// and fills _message by reference; guests post under their IP address with
					// user ID 0.
					this._actionResult = LordaTor.TieBa.BLL.Action.AddTopic(ref this._message
						, HttpContext.Current.Request.UserHostAddress
						, int.Parse(this.QueryStringboardid)
						, Text.Join(this.Formcontent, ",")
						, Text.Join(this.Formimageurl, ",")
						, Text.Join(this.Formlinkurl, ",")
						, Text.Join(this.Formmediaurl, ",")
						, Text.Join(this.Formtitle, ",")
						, 0
						);
				}
				else if (Text.Join(this.Formusername, ",") == LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname"))
				{ //登陆发贴
					// A logged-in user posts under the account only when the username field equals
					// the session's own name.
					this._actionResult = LordaTor.TieBa.BLL.Action.AddTopic(ref this._message
						, LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname")
						, int.Parse(this.QueryStringboardid)
						, Text.Join(this.Formcontent, ",")
						, Text.Join(this.Formimageurl, ",")
						, Text.Join(this.Formlinkurl, ",")
						, Text.Join(this.Formmediaurl, ",")
						, Text.Join(this.Formtitle, ",")
						, (int)LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid")
						);
				}
				else
				{ //匿名发贴
					// The editor's anonymous radio sends an empty username, which lands here, so a
					// logged-in user choosing it posts under the IP address with user ID 0.
					this._actionResult = LordaTor.TieBa.BLL.Action.AddTopic(ref this._message
						, HttpContext.Current.Request.UserHostAddress
						, int.Parse(this.QueryStringboardid)
						, Text.Join(this.Formcontent, ",")
						, Text.Join(this.Formimageurl, ",")
						, Text.Join(this.Formlinkurl, ",")
						, Text.Join(this.Formmediaurl, ",")
						, Text.Join(this.Formtitle, ",")
						, 0
						);
				}
				// The session code is cleared after every attempt, failed ones included, so a code
				// value serves one submission only.
				HttpContext.Current.Session["addtopicverificationcode"] = null;
				// After a successful post the browser is sent to a plain GET of the board's first
				// page carrying the message and the current time, so a refresh does not post
				// again; DataRow10 shows that message only for a few seconds. A failed post falls
				// through, and DataRow5 shows _message in a dialog while the editor keeps the
				// posted values.
				if (this._actionResult == true)
				{
					HttpContext.Current.Response.Redirect("listtopic.ashx?boardid=" + this.QueryStringboardid + "&_message=" + HttpUtility.UrlEncode(this._message) + "&_messagedate=" + HttpUtility.UrlEncode(DateTime.GetNow().ToString()) + "&#addtopic");
				}
			}
		}

		/// <summary>
		/// Renders the whole document for the board: head, user bar, search header, advertisement,
		/// tab bar, topic list or restriction tip, editor or posting tip, right column and footer.
		/// Each part reads the flags set during Control1, and the right column gets its own copies
		/// of them.
		/// </summary>
		protected void DataRow5(StringBuilder result)
		{
			this._dataRow5 = LordaTor.TieBa.BLL.Utility.GetBoard(int.Parse(this.QueryStringboardid));
			if (this._dataRow5 != null)
			{
				result.Append("\r\n");
				result.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
				result.Append("<html>\r\n");
				result.Append("<head>\r\n");
				// Title, keywords and description each read board name, "吧", "_" and site name;
				// each of DataRow6, 7 and 8 fetches the settings row again and adds nothing when
				// it is missing.
				result.Append("<title>"); result.Append(this.HtmlEncode1()); result.Append("吧"); this.DataRow6(result); result.Append("</title>\r\n");
				result.Append("<meta name=\"keywords\" content=\""); result.Append(this.HtmlEncode3()); result.Append("吧"); this.DataRow7(result); result.Append("\"/>\r\n");
				result.Append("<meta name=\"description\" content=\""); result.Append(this.HtmlEncode5()); result.Append("吧"); this.DataRow8(result); result.Append("\"/>\r\n");
				result.Append("<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n");
				result.Append("<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n");
				result.Append("<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n");
				result.Append("<link rel=\"stylesheet\" href=\"css/listtopic.css\"/>\r\n");
				result.Append("<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n");
				result.Append("<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n");
				result.Append("</head>\r\n");
				result.Append("<body>\r\n");
				this.Control5(result); result.Append("\r\n");
				// Mode 2 with type 1 gives the four-choice search box, preselected on the board
				// search and prefilled with this board's name.
				this._control6BoardID = System.Convert.ToInt32(this._dataRow5["ID"]);
				this._control6Keyword = this._dataRow5["BoardName"].ToString();
				this._control6Mode = 2;
				this._control6Type = 1;
				this.Control6(result); result.Append("\r\n");
				this._control7Count = 1;
				this.Control7(result); result.Append("\r\n");
				result.Append("<div class=\"container\">\r\n");
				result.Append("<div class=\"containerwrap\">\r\n");
				result.Append("<div class=\"tab\">\r\n");
				result.Append("<ul>\r\n");
				result.Append("<li class=\"first\"></li>\r\n");
				result.Append("<li class=\"focus\"><a href=\"listtopic.ashx?boardid="); result.Append(this.QueryStringboardid); result.Append("\">"); result.Append(this.HtmlEncode9()); result.Append("吧</a></li>\r\n");
				result.Append("<li class=\"divide\">|</li>\r\n");
				result.Append("<li><a href=\"listelitetopic.ashx?boardid="); result.Append(this.QueryStringboardid); result.Append("\">精品区</a></li>\r\n");
				result.Append("<li class=\"divide\">|</li>\r\n");
				result.Append("<li><a href=\"listlinktopic.ashx?boardid="); result.Append(this.QueryStringboardid); result.Append("\">链接区</a></li>\r\n");
				result.Append("<li class=\"divide\">|</li>\r\n");
				result.Append("<li><a href=\"listimagetopic.ashx?boardid="); result.Append(this.QueryStringboardid); result.Append("\">图片区</a></li>\r\n");
				result.Append("<li class=\"divide\">|</li>\r\n");
				result.Append("<li><a href=\"listmediatopic.ashx?boardid="); result.Append(this.QueryStringboardid); result.Append("\">音频视频区</a></li>\r\n");
				// The add-topic tab is drawn either way, but only carries the ToAddTopic handler
				// when posting is allowed.
				if (this._enableAddTopic) { result.Append("<li class=\"last\"><a href=\"#addtopic\" title=\"发表新贴\" alt=\"发表新贴\" class=\"addtopic\" onclick=\"ToAddTopic();\"></a></li>"); }
				result.Append("\r\n");
				if (!this._enableAddTopic) { result.Append("<li class=\"last\"><a href=\"#addtopic\" title=\"发表新贴\" alt=\"发表新贴\" class=\"addtopic\"></a></li>"); }
				result.Append("\r\n");
				result.Append("</ul>\r\n");
				result.Append("</div>\r\n");
				result.Append("<div class=\"datagrid\">\r\n");
				// Exactly one of the two list parts runs: the paged topic list when viewing is
				// allowed, otherwise the totals with the restriction tip.
				if (this._isDisplayTopic)
				{
					this._control8ReplyCount = this._dataRow5["ReplyCount"].ToString();
					this.Control8(result);
				}
				result.Append("\r\n");
				if (this._isDisplayTopic == false)
				{
					result.Append("\r\n");
					this._control9ReplyCount = this._dataRow5["ReplyCount"].ToString();
					this._control9Tip = this._isDisplayTopicTip;
					this.Control9(result);
					result.Append("\r\n");
				}
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("<div id=\"editor\">\r\n");
				// The form appears only when posting is allowed; otherwise the "addtopic" anchor
				// is still written, so the tab link still has a target, followed by the reason
				// and, for guests, login links.
				if (this._enableAddTopic)
				{
					this._control11BoardID = this._dataRow5["ID"].ToString();
					this._control11IsBoardMember = this._isBoardMember;
					this.Control11(result);
				}
				result.Append("\r\n");
				if (this._enableAddTopic == false)
				{
					result.Append("\r\n");
					result.Append("<a name=\"addtopic\"></a>\r\n");
					result.Append("<p class=\"tip\">\r\n");
					result.Append(this._enableAddTopicTip);
					result.Append("\r\n");
					if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
					{
						result.Append("<br/>");
						this.Control10(result);
					}
					result.Append("\r\n");
					result.Append("</p>\r\n");
				}
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("</div>\r\n");
				result.Append("</div>\r\n");
				// The right column receives copies of the viewer flags, taken after every rule in
				// DataRow2 has run.
				this._control13IsAppliedBoardManager = this._isAppliedBoardManager;
				this._control13IsAppliedBoardMember = this._isAppliedBoardMember;
				this._control13IsBoardManager = this._isBoardManager;
				this._control13IsBoardMember = this._isBoardMember;
				this._control13IsDisplayTopic = this._isDisplayTopic;
				this.Control13(result); result.Append("\r\n");
				this.Control14(result); result.Append("\r\n");
				result.Append("</body>\r\n");
				result.Append("</html>\r\n");
				// A failed post or a code error leaves a message with _actionResult false; the
				// script scrolls to the bottom, where the editor sits, and shows the message in a
				// dialog.
				if (this._actionResult == false && !String.IsNullOrEmpty(this._message))
				{
					result.Append("\r\n");
					result.Append("<script>\r\n");
					result.Append("scrollTo(0,document.body.scrollHeight);\r\n");
					result.Append("ShowMessageDialog(\"提示\",\""); result.Append(this._message); result.Append("\");\r\n");
					result.Append("</script>\r\n");
				}
				result.Append("\r\n");
				this._dataRow5.Table.Dispose();
				this._dataRow5 = null;
			}
		}

		/// <summary>
		/// HtmlEncode1, 3 and 5 all return the HTML-encoded board name of the row held by DataRow5.
		/// </summary>
		protected string HtmlEncode1()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow5["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// DataRow6, 7, 8 and 9 each fetch the settings row separately and read only SiteName from
		/// it.
		/// </summary>
		protected void DataRow6(StringBuilder result)
		{
			this._dataRow6 = LordaTor.TieBa.BLL.Utility.GetSetting();
			if (this._dataRow6 != null)
			{
				result.Append("_"); result.Append(this.HtmlEncode2());
				this._dataRow6 = null;
			}
		}
		protected string HtmlEncode2()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow6["SiteName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode3()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow5["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected void DataRow7(StringBuilder result)
		{
			this._dataRow7 = LordaTor.TieBa.BLL.Utility.GetSetting();
			if (this._dataRow7 != null)
			{
				result.Append("_"); result.Append(this.HtmlEncode4());
				this._dataRow7 = null;
			}
		}
		protected string HtmlEncode4()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow7["SiteName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode5()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow5["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected void DataRow8(StringBuilder result)
		{
			this._dataRow8 = LordaTor.TieBa.BLL.Utility.GetSetting();
			if (this._dataRow8 != null)
			{
				result.Append("_"); result.Append(this.HtmlEncode6());
				this._dataRow8 = null;
			}
		}
		protected string HtmlEncode6()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow8["SiteName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected void Control5(StringBuilder result)
		{
			if (this._backUrl == null)
			{
				this._backUrl = HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			}
			result.Append("\r\n");
			result.Append("<div id=\"userbar\">\r\n");
			result.Append("<ul class=\"userbar_nav\">\r\n");
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
			{
				result.Append("\r\n");
				result.Append("<li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("registeraccount.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">注册</a></li><li class=\"split\">|</li><li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("login.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">登录</a></li>\r\n");
			}
			result.Append("\r\n");
			if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
			{
				result.Append("\r\n");
				result.Append("<li class=\"username\"><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("updateaccount.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\"><strong>"); result.Append(HttpUtility.HtmlEncode(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname"))); result.Append("</strong></a></li><li class=\"split\">|</li><li><a href=\"user.ashx?id="); result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountid")); result.Append("\" target=\"_blank\">我的i贴吧</a></li>");
				if (LordaTor.WebUtility.CurrentContext.GetSession("enablemanageboardids") != null)
				{
					result.Append("<li class=\"split\">|</li><li><a href=\"user/index.ashx\" target=\"_blank\">管理贴吧</a></li>");
				}
				result.Append("<li class=\"split\">|</li><li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("updateaccountpassword.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">修改密码</a></li><li class=\"split\">|</li><li><a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("login.ashx?_action=exit&backurl="); result.Append(this._backUrl); result.Append("\" target=\"_self\">退出</a></li>\r\n");
			}
			result.Append("\r\n");
			result.Append("</ul>\r\n");
			result.Append("</div>");
		}

		/// <summary>
		/// Writes the logo and the search form. _control6Type, 1 to 4, picks the form action, with
		/// the line breaks written around each choice left inside the attribute, and the radio
		/// buttons rewrite the action when clicked. Mode 1 offers three choices, and mode 2 adds
		/// the in-board search for _control6BoardID.
		/// </summary>
		protected void Control6(StringBuilder result)
		{
			result.Append("<table id=\"header\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\">\r\n");
			result.Append("<tr>\r\n");
			result.Append("<td class=\"logo\"><a href=\"index.ashx\" target=\"_self\"><img src=\"images/logo.gif\" alt=\"");
			this.DataRow9(result);
			result.Append("\"/></a></td>\r\n");
			result.Append("<td class=\"search\">\r\n");
			result.Append("<form name=\"search\" method=\"post\" action=\"\r\n");
			if (this._control6Type == 1)
			{
				result.Append("searchboard.ashx");
			}
			result.Append("\r\n");
			if (this._control6Type == 2)
			{
				result.Append("searchi.ashx");
			}
			result.Append("\r\n");
			if (this._control6Type == 3)
			{
				result.Append("searchallreply.ashx");
			}
			result.Append("\r\n");
			if (this._control6Type == 4)
			{
				result.Append("searchreply.ashx?boardid=" + this._control6BoardID.ToString());
			}
			result.Append("\r\n\">\r\n");
			result.Append("<input name=\"keyword\" value=\"" + this.HtmlEncode8() + "\" tabindex=\"1\" autocomplete=\"off\" maxlength=\"256\" size=\"42\" class=\"keyword\"/><button type=\"submit\">搜索一下</button>\r\n");
			result.Append("<p>\r\n");
			if (this._control6Mode == 1)
			{
				result.Append("\r\n");
				result.Append("<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" " + (this._control6Type == 1 ? "checked" : "") + "/><label for=\"t1\">进入贴吧</label>\r\n");
				result.Append("<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" " + (this._control6Type == 2 ? "checked" : "") + "/><label for=\"t2\">进入i贴吧</label>\r\n");
				result.Append("<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" " + (this._control6Type == 3 ? "checked" : "") + "/><label for=\"t3\">贴子搜索</label>\r\n");
			}
			result.Append("\r\n");
			if (this._control6Mode == 2)
			{
				result.Append("\r\n");
				result.Append("<input type=\"radio\" id=\"t1\" name=\"t\" onclick=\"document.search.action='searchboard.ashx';\" " + (this._control6Type == 1 ? "checked" : "") + "/><label for=\"t1\">进入贴吧</label>\r\n");
				result.Append("<input type=\"radio\" id=\"t2\" name=\"t\" onclick=\"document.search.action='searchi.ashx';\" " + (this._control6Type == 2 ? "checked" : "") + "/><label for=\"t2\">进入i贴吧</label>\r\n");
				result.Append("<input type=\"radio\" id=\"t3\" name=\"t\" onclick=\"document.search.action='searchallreply.ashx';\" " + (this._control6Type == 3 ? "checked" : "") + "/><label for=\"t3\">贴子搜索</label>\r\n");
				result.Append("<input type=\"radio\" id=\"t4\" name=\"t\" onclick=\"document.search.action='searchreply.ashx?boardid=" + this._control6BoardID.ToString() + "';\" " + (this._control6Type == 4 ? "checked" : "") + "/><label for=\"t4\">本吧贴子搜索</label>\r\n");
			}
			result.Append("\r\n");
			result.Append("</p>\r\n");
			result.Append("</form>\r\n");
			result.Append("</td>\r\n");
			result.Append("</tr>\r\n");
			result.Append("</table>");
		}


		protected void DataRow9(StringBuilder result)
		{
			this._dataRow9 = LordaTor.TieBa.BLL.Utility.GetSetting();
			if (this._dataRow9 != null)
			{
				result.Append(this.HtmlEncode7());
				this._dataRow9 = null;
			}
		}
		protected string HtmlEncode7()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow9["SiteName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode8()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._control6Keyword);
			return HttpUtility.HtmlEncode(result.ToString());
		}


		/// <summary>
		/// 获取并输出指定数量的媒体类的广告内容
		/// </summary>
		/// <param name="result">输出结果的缓存</param>
		protected void Control7(StringBuilder result)
		{
			// Asks the advertisement server for _control7Count media items with a timeout argument
			// of 1000; the answer is inserted only when it is longer than 30 characters, and a
			// failed request leaves the space empty instead of breaking the page.
			try
			{
				result.Append("\r\n");
				String response = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl") + "listadvertisement.ashx?type=media&count=" + this._control7Count, 1000, System.Text.Encoding.UTF8);
				if (response.Length > 30)
				{
					result.Append(response);
				}
				result.Append("\r\n");
			}
			catch (System.Exception)
			{
			}
		}


		/// <summary>
		/// The tab label is the board name passed through Text.Subtext with 0, 30 and "...", then
		/// HTML-encoded.
		/// </summary>
		protected string HtmlEncode9()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this.Subtext1());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string Subtext1()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow5["BoardName"].ToString());
			return Text.Subtext(result.ToString(), 0, 30, "...");
		}

		protected void Control8(StringBuilder result)
		{
			this.DataPaging1(result);
		}

		/// <summary>
		/// Fetches one page of 50 topics for the board, page 1 when pageno is absent, and draws two
		/// rows per loop pass so they alternate plain and "thread_alt"; with 5 rows, rows 0, 2 and
		/// 4 are plain and 1 and 3 are alternate. The footer shows RowsCount as the topic total and
		/// the board's reply count, then the pager. An empty or missing result gives the no-topics
		/// tip.
		/// </summary>
		protected void DataPaging1(StringBuilder result)
		{
			this._dataPaging1 = LordaTor.TieBa.BLL.Utility.GetTopicPaging(int.Parse(this.QueryStringboardid), true, 50, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
			this._dataPaging1Order = "BoardOrderNumber asc,ID desc";
			if (this._dataPaging1 != null && this._dataPaging1.RowsCount > 0)
			{
				result.Append("\r\n");
				result.Append("<table id=\"thread_list_table\" width=\"100%\" cellspacing=\"0\">\r\n");
				result.Append("<thead>\r\n");
				result.Append("<tr>\r\n");
				result.Append("<th width=\"30\" nowrap=\"nowrap\">点击</th>\r\n");
				result.Append("<th width=\"30\" nowrap=\"nowrap\">回复</th>\r\n");
				result.Append("<th>标题</th>\r\n");
				result.Append("<th width=\"100\">作者</th>\r\n");
				result.Append("<th width=\"135\">最后回复</th>\r\n");
				result.Append("</tr>\r\n");
				result.Append("</thead>\r\n");
				result.Append("<tbody>\r\n");
				this._dataPaging1Rows1RowIndex = 0;
				while (this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
				{
					result.Append("\r\n");
					this.DataPaging1Rows1Row1(result);
					this._dataPaging1Rows1RowIndex++;
					result.Append("\r\n");
					// The second row of a pass is drawn only when one remains, so an odd count
					// ends on a plain row.
					if (this._dataPaging1.Value.Rows.Count > this._dataPaging1Rows1RowIndex)
					{
						this.DataPaging1Rows1Row2(result);
						this._dataPaging1Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
				result.Append("</tbody>\r\n");
				result.Append("</table>\r\n");
				result.Append("<div class=\"footer\">\r\n");
				result.Append("共有主题数<span class=\"red\">" + this._dataPaging1.RowsCount.ToString() + "</span>个");
				result.Append(",贴子数<span class=\"red\">" + this._control8ReplyCount + "</span>篇\r\n");
				this.DataPaging1PagingNo1(result);
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				result.Append("<p class=\"tip\">本吧暂时还没有贴子</p>");
			}
			// The paging object is released here, so the row methods and the pager have to run
			// before this line.
			if (this._dataPaging1 != null) { this._dataPaging1.Dispose(); this._dataPaging1 = null; }
		}
		/// <summary>
		/// Draws the topic at _dataPaging1Rows1RowIndex: hit and reply counts, a title link to
		/// listreply.ashx with elite and pinned marks, the author and the last reply. A UserID or
		/// LastReplyUserID of 0 prints the encoded name as text; a positive ID links it to
		/// user.ashx.
		/// </summary>
		protected void DataPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append("<tr>\r\n");
			result.Append("<td nowrap=\"nowrap\">" + this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["HitCount"].ToString() + "</td>\r\n");
			result.Append("<td nowrap=\"nowrap\">" + this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString() + "</td>\r\n");
			result.Append("<td class=\"title\">\r\n");
			result.Append("<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(this.HtmlEncode10());
			result.Append("</a>\r\n");
			if (Convert.ToBool(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["IsElite"]) == true)
			{
				result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
			}
			result.Append("\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["BoardTopNumber"]) <= 2000000000)
			{
				result.Append("\r\n[<span class=\"red\">置顶</span>]\r\n");
			}
			result.Append("\r\n");
			result.Append("</td>\r\n");
			result.Append("<td nowrap=\"nowrap\">\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) == 0)
			{
				result.Append("" + HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
			}
			result.Append("\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n");
			result.Append("</td>\r\n");
			result.Append("<td nowrap=\"nowrap\">\r\n");
			// Only the first matching format is used: a reply from today shows hour and minute,
			// one from earlier this year shows month-day, and anything older shows year-month-day,
			// with month and day taken from Value unpadded.
			bool choose1IsBreak = false;
			result.Append("\r\n");
			if (choose1IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetToday())
			{
				choose1IsBreak = true;
				this._dateFormat1 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if (this._dateFormat1 != null)
				{
					result.Append(this._dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(this._dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (choose1IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetYearStartDate())
			{
				choose1IsBreak = true;
				this._dateFormat2 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if (this._dateFormat2 != null)
				{
					result.Append(this._dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (choose1IsBreak == false)
			{
				this._dateFormat3 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if (this._dateFormat3 != null)
				{
					result.Append(this._dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(this._dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("&nbsp;&nbsp;\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0)
			{
				result.Append("" + HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
			}
			result.Append("\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n");
			result.Append("</td>\r\n");
			result.Append("</tr>\r\n");
		}

		protected string HtmlEncode10()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Same output as DataPaging1Rows1Row1 for the row drawn second in each pass, marked with
		/// the thread_alt class and reading its date into _dateFormat4 to 6.
		/// </summary>
		protected void DataPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append("<tr class=\"thread_alt\">\r\n");
			result.Append("<td nowrap=\"nowrap\">" + this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["HitCount"].ToString() + "</td>\r\n");
			result.Append("<td nowrap=\"nowrap\">" + this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ReplyCount"].ToString() + "</td>\r\n");
			result.Append("<td class=\"title\">\r\n");
			result.Append("<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(this.HtmlEncode11());
			result.Append("</a>\r\n");
			if (Convert.ToBool(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["IsElite"]) == true)
			{
				result.Append("\r\n[<span class=\"red\">精品</span>]\r\n");
			}
			result.Append("\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["BoardTopNumber"]) <= 2000000000)
			{
				result.Append("\r\n[<span class=\"red\">置顶</span>]\r\n");
			}
			result.Append("\t\t\r\n");
			result.Append("</td>\r\n");
			result.Append("<td nowrap=\"nowrap\">\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) == 0)
			{
				result.Append("" + HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
			}
			result.Append("\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["UserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Author"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n");
			result.Append("</td>\r\n");
			result.Append("<td nowrap=\"nowrap\">\r\n");
			bool choose2IsBreak = false;
			result.Append("\r\n");
			if (choose2IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetToday())
			{
				choose2IsBreak = true;
				this._dateFormat4 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if (this._dateFormat4 != null)
				{
					result.Append(this._dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(this._dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (choose2IsBreak == false && Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]) >= DateTime.GetYearStartDate())
			{
				choose2IsBreak = true;
				this._dateFormat5 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if (this._dateFormat5 != null)
				{
					result.Append(this._dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (choose2IsBreak == false)
			{
				this._dateFormat6 = Convert.ToDateTime(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyDate"]);
				if (this._dateFormat6 != null)
				{
					result.Append(this._dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(this._dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(this._dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("&nbsp;&nbsp;\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) == 0)
			{
				result.Append("" + HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
			}
			result.Append("\r\n");
			if (System.Convert.ToInt32(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"]) > 0)
			{
				result.Append("<a href=\"user.ashx?id=");
				result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyUserID"].ToString());
				result.Append("\" target=\"_blank\">");
				result.Append(HttpUtility.HtmlEncode(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["LastReplyAuthor"].ToString()));
				result.Append("</a>");
			}
			result.Append("\r\n");
			result.Append("</td>\r\n");
			result.Append("</tr>\r\n");
		}

		protected string HtmlEncode11()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataPaging1.Value.Rows[this._dataPaging1Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Chooses at most ten page numbers around the current page. With ten pages or fewer all
		/// are shown; with more, pages 1 to 10 while PageNo is at most 5, PageNo-4 to PageNo+5
		/// while PageNo+5 is below PageCount, else the last ten. With 30 pages: page 12 shows 8 to
		/// 17, page 24 shows 20 to 29, and page 25 shows 21 to 30.
		/// </summary>
		protected void DataPaging1PagingNo1(StringBuilder result)
		{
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
			// A single page gets no pager. First/previous and next/last links only appear with
			// more than ten pages and when not already on the first or last page; every link comes
			// from GetUrl, so static mode gets file names.
			if (this._dataPaging1.PageCount > 1)
			{
				result.Append("\r\n");
				result.Append("<div class=\"pager\">\r\n");
				if ((this._dataPaging1.PageNo != 1) && (this._dataPaging1.PageCount > 10))
				{
					result.Append("<a href=\"" + this.GetUrl("pageno", "1") + "\">首页</a><a href=\"" + this.GetUrl("pageno", this._dataPaging1.PrevPageNo.ToString()) + "\">上一页</a>");
				}
				result.Append("\r\n");
				this._dataPaging1PagingNo1PL1No = this._dataPaging1PagingNo1BeginNo;
				// Numbers before the current page are links, the current page is a span, then
				// links follow up to the end of the window.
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
				result.Append("\r\n");
				if ((this._dataPaging1.PageCount != this._dataPaging1.PageNo) && (this._dataPaging1.PageCount > 10))
				{
					result.Append("<a href=\"" + this.GetUrl("pageno", this._dataPaging1.NextPageNo.ToString()) + "\">下一页</a><a href=\"" + this.GetUrl("pageno", this._dataPaging1.PageCount.ToString()) + "\">尾页</a>");
				}
				result.Append("\r\n");
				result.Append("</div>\r\n");
			}
		}
		protected void Control9(StringBuilder result)
		{
			this.DataPaging2(result);
		}

		/// <summary>
		/// Used when viewing is not allowed: it fetches the same page of topics only for RowsCount
		/// and shows the restriction tip, login links for guests and the totals, without any topic
		/// rows. A board with no topics shows the no-topics tip instead of the restriction.
		/// </summary>
		protected void DataPaging2(StringBuilder result)
		{
			this._dataPaging2 = LordaTor.TieBa.BLL.Utility.GetTopicPaging(int.Parse(this.QueryStringboardid), true, 50, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
			this._dataPaging2Order = "BoardOrderNumber asc,ID desc";
			if (this._dataPaging2 != null && this._dataPaging2.RowsCount > 0)
			{
				result.Append("\r\n");
				result.Append("<p class=\"tip\">" + this._control9Tip);
				if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
				{
					result.Append("<br/>");
					this.Control10(result);
				}
				result.Append("</p>\r\n");
				result.Append("<div class=\"footer\">\r\n");
				result.Append("共有主题数<span class=\"red\">" + this._dataPaging2.RowsCount.ToString() + "</span>个");
				result.Append(",贴子数<span class=\"red\">" + this._control9ReplyCount + "</span>篇\r\n");
				result.Append("</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				result.Append("<p class=\"tip\">本吧暂时还没有贴子</p>");
			}
			if (this._dataPaging2 != null) { this._dataPaging2.Dispose(); this._dataPaging2 = null; }
		}
		/// <summary>
		/// Login and register links on the user server, both returning to this page through
		/// _backUrl; target _top opens them in the top-level window.
		/// </summary>
		protected void Control10(StringBuilder result)
		{
			if (this._backUrl == null)
			{
				this._backUrl = HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			}
			result.Append("\r\n");
			result.Append("点此<a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("login.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_top\">登录</a>\r\n");
			result.Append("（若您还没有账号,请点此<a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("registeraccount.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_top\">注册</a>）");
		}

		protected void Control11(StringBuilder result)
		{
			this.DataRow10(result);
		}

		/// <summary>
		/// Draws the new-topic form, posting to _actionUrl plus "=addtopic", so the post reaches
		/// Control4 with the current board and page. Every text field is refilled from the posted
		/// Form values, which keeps the user's input after a failed post; nothing is drawn when the
		/// settings row is missing.
		/// </summary>
		protected void DataRow10(StringBuilder result)
		{
			this._dataRow10 = LordaTor.TieBa.BLL.Utility.GetSetting();
			if (this._dataRow10 != null)
			{
				result.Append("\r\n");
				result.Append("<form name=\"topic\" method=\"post\" action=\"" + this._actionUrl + "=addtopic\" onsubmit=\"return CheckTopic();\">\r\n");
				result.Append("<table>\r\n");
				result.Append("<tr><td width=\"75\" nowrap=\"nowrap\">标　题:</td><td><a name=\"addtopic\"><input name=\"title\" value=\""); result.Append(this.HtmlEncode12()); result.Append("\" maxlength=\"40\" class=\"textbox\"/></a></td></tr>\r\n");
				result.Append("<tr><td nowrap=\"nowrap\" valign=\"top\">内　容:</td><td><textarea name=\"content\">"); result.Append(this.HtmlEncode13()); result.Append("</textarea></td></tr>\r\n");
				// When the settings' BoardUploadSize is positive each URL field gets a button that
				// calls SelectLinkFile, SelectImageFile or SelectMediaFile with the field ID and
				// board ID; otherwise the fields are plain text boxes.
				if (System.Convert.ToDouble(this._dataRow10["BoardUploadSize"]) > 0)
				{
					result.Append("\r\n");
					result.Append("<tr><td nowrap=\"nowrap\">链接地址:</td><td><input id=\"linkurl\" name=\"linkurl\" value=\""); result.Append(this.HtmlEncode14()); result.Append("\" maxlength=\"255\"  class=\"textbox2\"/><button type=\"button\" onclick=\"SelectLinkFile('linkurl'," + this._control11BoardID + ")\">选择</button></td></tr>\r\n");
					result.Append("<tr><td nowrap=\"nowrap\">图片地址:</td><td><input id=\"imageurl\" name=\"imageurl\" value=\""); result.Append(this.HtmlEncode15()); result.Append("\" maxlength=\"255\"  class=\"textbox2\"/><button type=\"button\" onclick=\"SelectImageFile('imageurl'," + this._control11BoardID + ")\">选择</button></td></tr>\r\n");
					result.Append("<tr><td nowrap=\"nowrap\">音频视频地址:</td><td><input id=\"mediaurl\" name=\"mediaurl\" value=\""); result.Append(this.HtmlEncode16()); result.Append("\" maxlength=\"255\"  class=\"textbox2\"/><button type=\"button\" onclick=\"SelectMediaFile('mediaurl'," + this._control11BoardID + ")\">选择</button></td></tr>\r\n");
				}
				result.Append("\r\n");
				if (System.Convert.ToDouble(this._dataRow10["BoardUploadSize"]) <= 0)
				{
					result.Append("\r\n");
					result.Append("<tr><td nowrap=\"nowrap\">链接地址:</td><td><input id=\"linkurl\" name=\"linkurl\" value=\""); result.Append(this.HtmlEncode17()); result.Append("\" maxlength=\"255\"  class=\"textbox\"/></td></tr>\r\n");
					result.Append("<tr><td nowrap=\"nowrap\">图片地址:</td><td><input id=\"imageurl\" name=\"imageurl\" value=\""); result.Append(this.HtmlEncode18()); result.Append("\" maxlength=\"255\"  class=\"textbox\"/></td></tr>\r\n");
					result.Append("<tr><td nowrap=\"nowrap\">音频视频地址:</td><td><input id=\"mediaurl\" name=\"mediaurl\" value=\""); result.Append(this.HtmlEncode19()); result.Append("\" maxlength=\"255\"  class=\"textbox\"/></td></tr>\r\n");
				}
				result.Append("\r\n");
				result.Append("<tr>\r\n");
				result.Append("<td nowrap=\"nowrap\">用户名:</td>\r\n");
				result.Append("<td>\r\n");
				// Guests see the anonymous-posting notice; logged-in users choose between their
				// own name, sent as the username value, and an empty value for anonymous posting,
				// and Control4 compares that value with the session name.
				if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
				{
					this.Control12(result);
				}
				result.Append("\r\n");
				if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
				{
					result.Append("<input type=\"radio\" name=\"username\" id=\"username1\" value=\"" + HttpUtility.HtmlEncode(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname")) + "\" checked=\"checked\"/><label for=\"username1\">");
					result.Append(HttpUtility.HtmlEncode(LordaTor.WebUtility.CurrentContext.GetSessionString("userserveraccountname")));
					result.Append("</label>&nbsp;<input type=\"radio\" name=\"username\" id=\"username2\" value=\"\"/><label for=\"username2\">匿名发表</label>");
				}
				result.Append("\r\n");
				result.Append("</td>\r\n");
				result.Append("</tr>\r\n");
				// Members post without a code; others get the code field and the image from
				// addtopicverificationcode.ashx, and Control4 checks the typed value against the
				// session.
				if (this._control11IsBoardMember == false)
				{
					result.Append("<tr><td nowrap=\"nowrap\">验证码:</td><td><input type=\"text\" name=\"verificationcode\" size=\"10\" maxlength=\"5\"/><img src=\"addtopicverificationcode.ashx\"/></td></tr>");
				}
				result.Append("\r\n");
				result.Append("<tr><td></td><td><button type=\"submit\"> 发 表 </button></td></tr>\r\n");
				result.Append("<tr><td></td><td id=\"message\">");
				// The message from the post redirect is shown only within 5 seconds of its
				// _messagedate, so a later reload or a copied link shows nothing; a page loaded 3
				// seconds after the redirect shows it, one loaded 10 seconds after does not.
				if (String.IsNullOrEmpty(this.QueryString_message) == false && DateTime.Parse(this.QueryString_messagedate) > DateTime.GetNow().AddSeconds(-5))
				{
					result.Append("提示:" + HttpUtility.HtmlEncode(this.QueryString_message) + "");
				}
				result.Append("</td></tr>\r\n");
				result.Append("</table>\r\n");
				result.Append("</form>\r\n");
				this._dataRow10 = null;
			}
		}

		/// <summary>
		/// HtmlEncode12 to 19 each return one posted field joined with commas and HTML-encoded for
		/// an attribute or the textarea; 14 to 16 and 17 to 19 serve the same three fields in the
		/// two layouts.
		/// </summary>
		protected string HtmlEncode12()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formtitle, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode13()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formcontent, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode14()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formlinkurl, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode15()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formimageurl, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode16()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formmediaurl, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode17()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formlinkurl, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode18()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formimageurl, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected string HtmlEncode19()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(Text.Join(this.Formmediaurl, ","));
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Tells a guest the post will be anonymous and offers login and register links on the user
		/// server, both returning through _backUrl.
		/// </summary>
		protected void Control12(StringBuilder result)
		{
			if (this._backUrl == null)
			{
				this._backUrl = HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("htiebaurl") + this._Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' }));
			}
			result.Append("\r\n");
			result.Append("您目前是匿名发表 <a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("login.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_top\">登录</a>");
			result.Append(" | <a href=\""); result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("userserverurl")); result.Append("registeraccount.ashx?backurl="); result.Append(this._backUrl); result.Append("\" target=\"_top\">注册</a>");
		}

		protected void Control13(StringBuilder result)
		{
			this.DataRow11(result);
		}

		/// <summary>
		/// Renders the right column for the board fetched again by ID: manager list and apply
		/// block, member count linked to ListBoardMember, and for non-managers the viewer's
		/// membership state, member, pending, or a join button. The recommended images appear only
		/// when the viewer may view topics, and the random board list always appears.
		/// </summary>
		protected void DataRow11(StringBuilder result)
		{
			this._dataRow11 = LordaTor.TieBa.BLL.Utility.GetBoard(int.Parse(this.QueryStringboardid));
			if (this._dataRow11 != null)
			{
				result.Append("\r\n");
				result.Append("<div id=\"rightpart\">\r\n");
				result.Append("<div id=\"boardinfo\" class=\"mod\">\r\n");
				result.Append("<div class=\"title\">\r\n");
				result.Append("<table cellpadding=\"0\" cellspacing=\"0\">\r\n");
				result.Append("<tr><td width=\"22\"><span class=\"icon\"></span></td><td>本吧信息</td></tr>\r\n");
				result.Append("</table>\r\n");
				result.Append("</div>\r\n");
				result.Append("<div class=\"content\">\r\n");
				DataTable1(result);
				result.Append("\r\n");
				result.Append("<p><br/></p>\r\n");
				result.Append("<table cellpadding=\"0\" cellspacing=\"0\">\r\n");
				result.Append("<tr>\r\n");
				result.Append("<td valign=\"top\">会员:</td>\r\n");
				result.Append("<td valign=\"top\">\r\n");
				result.Append("<a href=\"#\" onclick=\"ListBoardMember(" + this._dataRow11["ID"].ToString() + ");return false;\">\r\n");
				result.Append("<span class=\"boardmember\">\r\n");
				// The member count comes from GetBoardMemberCount with the board ID and true,
				// written straight into the link.
				result.Append("" + LordaTor.TieBa.BLL.Utility.GetBoardMemberCount(System.Convert.ToInt32(this._dataRow11["ID"]), true));
				result.Append("\r\n");
				result.Append("</span>位\r\n");
				result.Append("</a>\r\n");
				result.Append("</td>\r\n");
				result.Append("</tr>\r\n");
				result.Append("</table>\r\n");
				if (this._control13IsBoardManager == false)
				{
					result.Append("\r\n");
					if (this._control13IsBoardMember == true)
					{
						result.Append("\r\n");
						result.Append("<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n");
						result.Append("<tr><td>您在本吧是会员身份</td></tr>\r\n");
						result.Append("<tr><td><a href=\"#\" onclick=\"AboutBoardMember(" + this._dataRow11["ID"].ToString() + ");return false;\">了解会员特权</a></td></tr>\r\n");
						result.Append("</table>\r\n");
					}
					result.Append("\r\n");
					if (this._control13IsBoardMember == false && this._control13IsAppliedBoardMember == true)
					{
						result.Append("\r\n");
						result.Append("<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n");
						result.Append("<tr><td>您已经在本吧申请会员,待审核</td></tr>\r\n");
						result.Append("<tr><td><a href=\"#\" onclick=\"AboutBoardMember(" + this._dataRow11["ID"].ToString() + ");return false;\">了解会员特权</a></td></tr>\r\n");
						result.Append("</table>\r\n");
					}
					result.Append("\r\n");
					if (this._control13IsBoardMember == false && this._control13IsAppliedBoardMember == false)
					{
						result.Append("\r\n");
						result.Append("<table cellpadding=\"0\" cellspacing=\"0\" style=\"margin-top:3px;\">\r\n");
						result.Append("<tr>\r\n");
						result.Append("<td><a href=\"#\" title=\"申请加入\" alt=\"申请加入\" class=\"applyboardmember\" onclick=\"ApplyBoardMember(" + this._dataRow11["ID"].ToString() + ");return false;\"></a></td>\r\n");
						result.Append("<td>&nbsp;<a href=\"#\" onclick=\"AboutBoardMember(" + this._dataRow11["ID"].ToString() + ");return false;\">了解会员特权</a></td>\r\n");
						result.Append("</tr>\r\n");
						result.Append("</table>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
				result.Append("<div style=\"clear:both;\"></div>\r\n");
				result.Append("</div>\r\n");
				result.Append("</div>\r\n");
				if (this._control13IsDisplayTopic == true)
				{
					result.Append("\r\n");
					this.DataTable2(result); result.Append("\r\n");
				}
				result.Append("\r\n");
				result.Append("\r\n");
				this.DataTable3(result); result.Append("\r\n");
				result.Append("\r\n");
				result.Append("</div>\r\n");
				this._dataRow11.Table.Dispose();
				this._dataRow11 = null;
			}
		}

		/// <summary>
		/// Lists the board's managers from GetBoardManagerTop. A non-manager sees the apply block
		/// only while there are fewer than 3 managers: pending text when a manager record exists,
		/// else a button. Guests and members get ApplyBoardManager, logged-in non-members get
		/// AboutApplyBoardManager. With 2 managers, a logged-in member who has not applied sees the
		/// button above the two names; with 3, only the names appear.
		/// </summary>
		protected void DataTable1(StringBuilder result)
		{
			this._dataTable1Order = "";
			this._dataTable1 = LordaTor.TieBa.BLL.Utility.GetBoardManagerTop(System.Convert.ToInt32(this._dataRow11["ID"]), true, 0);
			if (this._dataTable1 != null && this._dataTable1.Rows.Count > 0)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				if (this._dataTable1.Rows.Count < 3 && this._control13IsBoardManager == false)
				{
					result.Append("\r\n");
					if (this._control13IsAppliedBoardManager == true)
					{
						result.Append("您已经在本吧申请吧主,待审核");
					}
					result.Append("\r\n");
					if (this._control13IsAppliedBoardManager == false)
					{
						result.Append("\r\n");
						result.Append("<table cellpadding=\"0\" cellspacing=\"0\">\r\n");
						result.Append("<tbody>\r\n");
						result.Append("<tr>\r\n");
						result.Append("<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
						if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
						{
							result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(" + this._dataRow11["ID"].ToString() + ")\"></a>");
						}
						result.Append("\r\n");
						if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
						{
							result.Append("\r\n");
							if (this._control13IsBoardMember == true)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(" + this._dataRow11["ID"].ToString() + ")\"></a>");
							}
							result.Append("\r\n");
							if (this._control13IsBoardMember == false)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(" + this._dataRow11["ID"].ToString() + ")\"></a>");
							}
							result.Append("\r\n");
						}
						result.Append("\r\n");
						result.Append("</td>\r\n");
						result.Append("</tr>\r\n");
						result.Append("</tbody>\r\n");
						result.Append("</table>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
				result.Append("<table cellpadding=\"0\" cellspacing=\"0\">\r\n");
				result.Append("<tr>\r\n");
				result.Append("<td style=\"vertical-align: top;\" nowrap=\"nowrap\">吧主:</td>\r\n");
				result.Append("<td style=\"vertical-align: top;\">\r\n");
				result.Append("<ul>\r\n");
				this._dataTable1Rows1RowIndex = 0;
				while (this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
				{
					this.DataTable1Rows1Row1(result);
					this._dataTable1Rows1RowIndex++;
				}
				result.Append("\r\n");
				result.Append("</ul>\r\n");
				result.Append("</td>\r\n");
				result.Append("</tr>\r\n");
				result.Append("</table>\r\n");
			}
			else
			{
				// With no managers the list is skipped and every non-manager sees the same apply
				// block.
				result.Append("\r\n");
				if (this._control13IsBoardManager == false)
				{
					result.Append("\r\n");
					if (this._control13IsAppliedBoardManager == true)
					{
						result.Append("您已经在本吧申请吧主,待审核");
					}
					result.Append("\r\n");
					if (this._control13IsAppliedBoardManager == false)
					{
						result.Append("\r\n");
						result.Append("<table cellpadding=\"0\" cellspacing=\"0\">\r\n");
						result.Append("<tbody>\r\n");
						result.Append("<tr>\r\n");
						result.Append("<td id=\"applyboardmanager\" colspan=\"2\">\r\n");
						if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") == null)
						{
							result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(" + this._dataRow11["ID"].ToString() + ")\"></a>");
						}
						result.Append("\r\n");
						if (LordaTor.WebUtility.CurrentContext.GetSession("userserveraccountid") != null)
						{
							result.Append("\r\n");
							if (this._control13IsBoardMember == true)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"ApplyBoardManager(" + this._dataRow11["ID"].ToString() + ")\"></a>");
							}
							result.Append("\r\n");
							if (this._control13IsBoardMember == false)
							{
								result.Append("<a href=\"#\" title=\"申请本吧吧主\" class=\"applyboardmanager\" onclick=\"AboutApplyBoardManager(" + this._dataRow11["ID"].ToString() + ")\"></a>");
							}
							result.Append("\r\n");
						}
						result.Append("\r\n");
						result.Append("</td>\r\n");
						result.Append("</tr>\r\n");
						result.Append("</tbody>\r\n");
						result.Append("</table>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			if (this._dataTable1 != null) { this._dataTable1.Dispose(); this._dataTable1 = null; }
		}


		/// <summary>
		/// Each manager links to user.ashx by UserID and shows the HTML-encoded UserName.
		/// </summary>
		protected void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append("<li><a href=\"user.ashx?id=");
			result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["UserID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(HttpUtility.HtmlEncode(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["UserName"].ToString()));
			result.Append("</a><span id=\"applyboardmanager\"></span></li>\r\n");
		}

		/// <summary>
		/// Fetches recommended image topics with a count argument of 20 and shows them as linked
		/// images: the first is visible, the rest are hidden, and the script calls PlayImage on the
		/// container every 5000 milliseconds. No block is written when there are none.
		/// </summary>
		protected void DataTable2(StringBuilder result)
		{
			this._dataTable2Order = "";
			this._dataTable2 = LordaTor.TieBa.BLL.Utility.GetRecommendedImageTopicTop(System.Convert.ToInt32(this._dataRow11["ID"]), 20);
			if (this._dataTable2 != null && this._dataTable2.Rows.Count > 0)
			{
				result.Append("\r\n");
				result.Append("<div id=\"imagetopic\" class=\"mod\">\r\n");
				result.Append("<div class=\"title\">\r\n");
				result.Append("<table cellpadding=\"0\" cellspacing=\"0\">\r\n");
				result.Append("<tr><td width=\"22\"><span class=\"icon\"></span></td><td><a href=\"listimagetopic.ashx?boardid=" + this._dataRow11["ID"].ToString() + "\" target=\"_self\">图片主题</a></td></tr>\r\n");
				result.Append("</table>\r\n");
				result.Append("</div>\r\n");
				result.Append("<div id=\"imagetopiccontent\" class=\"content\">\r\n");
				this._dataTable2Rows1RowIndex = 0;
				while (this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex)
				{
					this.DataTable2Rows1Row1(result);
					this._dataTable2Rows1RowIndex++;
					// The bound is index plus Count minus 1, capped at Count, so after the first
					// row the inner loop draws every remaining row hidden and the outer loop ends
					// after one pass; with 5 rows, row 0 is visible, the bound is 1+4=5, and rows
					// 1 to 4 are hidden.
					int dataTable2Rows1RowSkipCount = this._dataTable2Rows1RowIndex + (this._dataTable2.Rows.Count - 1);
					if (dataTable2Rows1RowSkipCount > this._dataTable2.Rows.Count)
					{
						dataTable2Rows1RowSkipCount = this._dataTable2.Rows.Count;
					}
					while (this._dataTable2Rows1RowIndex < dataTable2Rows1RowSkipCount)
					{
						this.DataTable2Rows1Row2(result);
						this._dataTable2Rows1RowIndex++;
					}
				}
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("</div>\r\n");
				result.Append("<script>\r\n");
				result.Append("setInterval(\"PlayImage('imagetopiccontent')\",5000);\r\n");
				result.Append("</script>\r\n");
			}
			if (this._dataTable2 != null) { this._dataTable2.Dispose(); this._dataTable2 = null; }
		}

		protected void DataTable2Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append("<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\"><img src=\"");
			result.Append(HttpUtility.HtmlEncode(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
			result.Append("\" title=\"");
			result.Append(this.HtmlEncode20());
			result.Append("\"></a>");
		}

		protected string HtmlEncode20()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		protected void DataTable2Rows1Row2(StringBuilder result)
		{
			result.Append("<a href=\"listreply.ashx?topicid=");
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\" style=\"display:none;\"><img src=\"");
			result.Append(HttpUtility.HtmlEncode(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
			result.Append("\" title=\"");
			result.Append(this.HtmlEncode21());
			result.Append("\"></a>\r\n");
		}

		protected string HtmlEncode21()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["Title"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Lists random boards fetched with a count of 21. Each outer pass draws up to 20 linked
		/// names and then hands the next row to DataTable3Rows1Row2, which writes nothing, so with
		/// 21 rows the first 20 are listed, the 21st is consumed, and the "more" link appears
		/// because the count exceeds 20. With 15 rows all 15 are listed and no "more" link appears.
		/// </summary>
		protected void DataTable3(StringBuilder result)
		{
			this._dataTable3Order = "ID asc";
			this._dataTable3 = LordaTor.TieBa.BLL.Utility.GetRandomBoardTop(21);
			if (this._dataTable3 != null && this._dataTable3.Rows.Count > 0)
			{
				result.Append("\r\n");
				result.Append("<div id=\"imagetopic\" class=\"mod\">\r\n");
				result.Append("<div class=\"title\">\r\n");
				result.Append("<table cellpadding=\"0\" cellspacing=\"0\">\r\n");
				result.Append("<tr><td><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">贴吧目录</a></td></tr>\r\n");
				result.Append("</table>\r\n");
				result.Append("</div>\r\n");
				result.Append("<div id=\"imagetopiccontent\" class=\"content\">\r\n");
				result.Append("<ul>\r\n");
				this._dataTable3Rows1RowIndex = 0;
				while (this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex)
				{
					result.Append("\r\n");
					int dataTable3Rows1RowSkipCount = this._dataTable3Rows1RowIndex + 20;
					if (dataTable3Rows1RowSkipCount > this._dataTable3.Rows.Count)
					{
						dataTable3Rows1RowSkipCount = this._dataTable3.Rows.Count;
					}
					while (this._dataTable3Rows1RowIndex < dataTable3Rows1RowSkipCount)
					{
						this.DataTable3Rows1Row1(result);
						this._dataTable3Rows1RowIndex++;
					}
					result.Append("\r\n");
					if (this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex)
					{
						this.DataTable3Rows1Row2(result);
						this._dataTable3Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
				if (this._dataTable3.Rows.Count > 20)
				{
					result.Append("<li><a href=\"#\" target=\"_self\" onclick=\"ListBoard();return false;\">更多&gt;&gt;</a></li>");
				}
				result.Append("\r\n");
				result.Append("</ul>\r\n");
				result.Append("</div>\r\n");
				result.Append("</div>\r\n");
			}
			if (this._dataTable3 != null) { this._dataTable3.Dispose(); this._dataTable3 = null; }
		}

		protected void DataTable3Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append("<li><a href=\"listtopic.ashx?boardid=");
			result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["ID"].ToString());
			result.Append("\" target=\"_blank\">");
			result.Append(this.HtmlEncode22());
			result.Append("</a></li>\r\n");
		}

		protected string HtmlEncode22()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this.Subtext2());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Board names in the list go through Text.Subtext with 0, 20 and ".." before being
		/// HTML-encoded.
		/// </summary>
		protected string Subtext2()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["BoardName"].ToString());
			return Text.Subtext(result.ToString(), 0, 20, "..");
		}

		protected void DataTable3Rows1Row2(StringBuilder result)
		{
		}

		protected void Control14(StringBuilder result)
		{
			this.DataRow12(result);
		}

		protected void DataRow12(StringBuilder result)
		{
			this._dataRow12 = LordaTor.TieBa.BLL.Utility.GetSetting();
			if (this._dataRow12 != null)
			{
				result.Append("\r\n");
				result.Append("<div id=\"footer\">\r\n");
				result.Append("<p>\r\n");
				result.Append(this._dataRow12["Copyright"].ToString()); result.Append("&nbsp;\r\n");
				if (this._dataRow12["ICP"].ToString() != "")
				{
					result.Append("<a href=\"http://www.miibeian.gov.cn\" target=\"_blank\" class=\"icp\">"); result.Append(this.HtmlEncode23()); result.Append("</a>&nbsp;");
				}
				result.Append("\r\n");
				result.Append("<a href=\"about.ashx\" target=\"_self\">关于我们</a>\r\n");
				result.Append("</p>\r\n");
				result.Append("<p>"); result.Append(this._dataRow12["TrackingCodes"].ToString()); result.Append("</p>\r\n");
				result.Append("</div>\r\n");
				this._dataRow12 = null;
			}
		}

		protected string HtmlEncode23()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append(this._dataRow12["ICP"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
	}
}
