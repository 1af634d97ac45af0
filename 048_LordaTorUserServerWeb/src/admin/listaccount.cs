/*
 * Renders the admin page that lists user accounts five per page, with sortable column headers, a
 * keyword search and an edit or create form below the list. The caller fills the public
 * QueryString and Form fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load,
 * which resolves the keyword and builds link prefixes. Load then runs Control1 to cache
 * configuration in application state, Control2 to make sure an admin session exists, and Control3
 * to run any requested account action, before writing the markup. The current page of rows and the
 * selected account are kept in fields between each BeginSelect method and its render method, and
 * are released once rendered or in Dispose. GetUrl builds links that keep the current parameters
 * and replace one of them; in static mode it builds a file name instead.
 */
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.UserServer.BLL;
using LordaTor.WebUtility;
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using Action=LordaTor.UserServer.BLL.Action;
using Random=LordaTor.Random;
using Text=LordaTor.Text;

namespace LordaTor.UserServer.Web.admin
{
	/// <summary>
	/// One instance renders one page into Result; the QueryString and Form fields must be set
	/// before a Generate method is called.
	/// </summary>
	public class listaccount : IDisposable
	{
		/// <summary>
		/// Name of the action Control3 runs; null means no action, and an unrecognised name is
		/// ignored.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Account chosen for editing. When set, SelectRow1 renders the edit form instead of the
		/// create form, and the matching list row gets a marker. Every use parses it with
		/// int.Parse, so it must be numeric when present.
		/// </summary>
		public string QueryStringid;
		/// <summary>
		/// Target of a row action such as open, close, reset or delete. It is separate from
		/// QueryStringid, so an action link carries its own target while id keeps the current edit
		/// selection.
		/// </summary>
		public string QueryString_id;
		/// <summary>
		/// Raw sort clause such as "AccountName desc". BeginSelectPaging1 checks it against a
		/// column whitelist before it reaches SQL.
		/// </summary>
		public string QueryStringorder;
		/// <summary>
		/// Page number as text. A negative value makes BeginSelectPaging1 pick a random page.
		/// </summary>
		public string QueryStringpageno;
		/// <summary>
		/// Search keyword from the query string; it takes precedence over Formkeyword.
		/// </summary>
		public string QueryStringkeyword;
		/// <summary>
		/// The Form arrays hold posted values. A field posted more than once has several entries,
		/// which Control3 joins with commas before passing them on.
		/// </summary>
		public string[] Formaccountname;
		public string[] Formintroduction;
		public string[] Formqq;
		public string[] Formsex;
		/// <summary>
		/// Posted ids used by the pass and unpass actions when QueryString_id is absent.
		/// </summary>
		public string[] Formid;
		public string[] Formkeyword;
		/// <summary>
		/// Effective search keyword chosen in Load. It drives the where clause, the search box, the
		/// breadcrumb and every generated link.
		/// </summary>
		private string _requestkeyword;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Chooses the branch GetUrl takes: file names in static mode, query-string links
		/// otherwise.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Link prefix that keeps every current parameter except _action and ends with "_action".
		/// Row links append "=closeaccount&amp;_id=5" to it, for example.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Link prefix that keeps every parameter except id and ends with "id"; rows append "=" and
		/// their ID.
		/// </summary>
		private string _idUrl;
		/// <summary>
		/// Full base link carrying every current parameter. Control2 trims it to build the login
		/// back URL.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Pooled connection taken once in the constructor and shared by both queries.
		/// </summary>
		private Connection _connectionhailiuserserver;
		/// <summary>
		/// Current page of results. It is non-null only between BeginSelectPaging1 and the end of
		/// SelectPaging1, or until Dispose.
		/// </summary>
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		/// <summary>
		/// Lower-cased first sort column and its direction. They decide which header shows an arrow
		/// and what each header links to.
		/// </summary>
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		/// <summary>
		/// Index of the row being rendered. It is shared by the loop in SelectPaging1 and the two
		/// row methods, which read the row at this index.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		/// <summary>
		/// Each _choose flag makes the date branches that follow it work as first-match-wins, so
		/// only one format is written per cell.
		/// </summary>
		private bool _choose1IsBreak;
		/// <summary>
		/// Date fields hold a row's date while one branch formats it; each branch of each row
		/// method has its own field.
		/// </summary>
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose2IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		private bool _choose3IsBreak;
		private DateTime _dateFormat7;
		private DateTime _dateFormat8;
		private DateTime _dateFormat9;
		private bool _choose4IsBreak;
		private DateTime _dateFormat10;
		private DateTime _dateFormat11;
		private DateTime _dateFormat12;
		/// <summary>
		/// Bounds of the numbered page window that SelectPaging1PagingNo1 computes, plus its two
		/// loop counters.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		/// <summary>
		/// Row shown in the edit form; it is released right after SelectRow1 renders it.
		/// </summary>
		private DataRow _selectRow1;
		/// <summary>
		/// Outcome of the action run in Control3. Together with _message it decides whether the
		/// message is shown inline (success) or in a dialog (failure).
		/// </summary>
		private bool _actionResult;
		private string _message;
		
		/// <summary>
		/// The same builder is returned by both Generate methods and is cleared at the start of
		/// each Load.
		/// </summary>
		public StringBuilder Result = new StringBuilder(15043);

		/// <summary>
		/// directoryPath is joined directly in front of "listaccount.ashx?" in GetBaseUrl, so it
		/// must carry its own trailing separator or be empty.
		/// </summary>
		public listaccount(string physicalApplicationPath, string directoryPath)
		{
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_connectionhailiuserserver = ConnectionPool.GetConnection("hailiuserserver");
		}
		
		/// <summary>
		/// The finalizer runs the same cleanup as Dispose, because Dispose(bool) does not check its
		/// flag.
		/// </summary>
		~listaccount()
		{
			Dispose(false);
		}
		
		/// <summary>
		/// Releases whatever query result is still held. Setting each field to null makes a second
		/// call, from Dispose and then the finalizer, do nothing.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_selectPaging1 != null)
			{
			
				_selectPaging1.Dispose();
				_selectPaging1 = null;
			}
			if(_selectRow1 != null)
			{
			
				// The row is released by disposing the DataTable it belongs to.
				_selectRow1.Table.Dispose();
				_selectRow1 = null;
			}
			
		}
		
		public void Dispose()
		{
			// take yourself off the Finalization queue 
			// to prevent finalization code for this object
			// from executing a second time.
			Dispose(true);
			GC.SuppressFinalize(this);
		}//end of dispose
		
		/// <summary>
		/// Live mode: links point back to listaccount.ashx with query strings.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return Result;
		}
		
		/// <summary>
		/// Static mode: links become file names. The returned fileName comes from GetUrl(null,
		/// null) after Load, so it reflects the current parameters; for example, id 7, page 2 and
		/// extension ".html" give "listaccountid7pageno2.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}

		private void Load()
		{
				// The query-string keyword wins. Several posted keyword values are joined with
				// commas, and with neither present the field stays null.
				if(this.QueryStringkeyword != null)
				{
					_requestkeyword = QueryStringkeyword;
				}
				else if(Formkeyword != null)
				{
					_requestkeyword = String.Join(",", Formkeyword);
				}
				
				// The prefixes must exist before Control2 runs, because Control2 uses _Url to
				// build the login back URL.
				this._Url = GetBaseUrl(null);
				this._idUrl = GetBaseUrl("id") + "id";
				this.__actionUrl = GetBaseUrl("_action") + "_action";
			StringBuilder result = this.Result;
			// Clears output left by an earlier Generate call on the same instance, so pages are
			// not appended to each other.
			if(result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// Order matters: Control1 caches the server URLs and keys that Control2 reads, and
			// Control3 changes data before SelectPaging1 queries it, so the list shows the
			// action's effect.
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
<title>用户账号</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script src=""../js/utility.js""></script>
<script src=""../js/upload.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
<table id=""header"">
<tr><td><form name=""searchaccount"" method=""post"" action=""?""><input type=""text"" name=""keyword"" value=""");
			// The keyword is HTML-encoded into the value attribute; a null keyword gives an empty
			// box.
			result.Append(HtmlEncode1());
			result.Append(@""" maxlength=""10""/><button type=""submit"">搜索账号</button></form></td></tr>
");
			// A breadcrumb back to the unfiltered list appears only during a search.
			if(!String.IsNullOrEmpty(_requestkeyword))
			{
				result.Append(@"<tr><td><a href=""?"" target=""_self"">账号列表</a>>>搜索结果</td></tr>");
			}
			result.Append(@"
</table>
<div class=""tab"">
<ul>
<li class=""first""></li>
<li class=""focus""><a href=""listaccount.ashx"" target=""_self"">用户账号</a></li>
<li class=""divide"">|</li>
<li><a href=""checkaccount.ashx"" target=""_self"">新用户注册审核</a></li>
<li class=""divide"">|</li>
<li><a href=""checkaccountupdate.ashx"" target=""_self"">用户个人资料修改审核</a></li>
</ul>
</div>

");
			SelectPaging1(result);
			result.Append(@"

<hr/>

");
			// Without a selected account the create form is written here. With one, SelectRow1
			// writes the edit form, or the same create form if the account is not found.
			if(QueryStringid == null)
			{
				result.Append(@"
<form name=""account"" method=""post"" enctype=""multipart/form-data"" action=""?_action=addaccount&pageno=0"" onsubmit=""return CheckAddAccount();"">
<table>
<tr><td>账号:</td><td><input type=""text"" name=""accountname"" maxlength=""10"" class=""textbox""/></td></tr>
<tr>
<td>性别:</td>
<td>
<input type=""radio"" name=""sex"" id=""sex1"" value=""男"" checked=""checked""/><label for=""sex1"">男</label>
<input type=""radio"" name=""sex"" id=""sex2"" value=""女""/><label for=""sex2"">女</label>
</td>
</tr>
<tr>
<td>头像:</td>
<td>
<input type=""file"" id=""photo"" name=""photo"" size=""61""/>
</td>
</tr>
<tr><td>QQ:</td><td><input type=""text"" name=""qq"" value="""" maxlength=""12"" class=""textbox""/></td></tr>
<tr><td valign=""top"">个人简介:</td><td><textarea name=""introduction"">暂无</textarea></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");
			}
			result.Append(@"

");
			if(QueryStringid != null)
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
			// A successful action's message is written inline inside the message div, as is.
			if(_actionResult && !String.IsNullOrEmpty(_message))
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
			// A failed action's message goes into a ShowMessageDialog script after the closing
			// html tag. The page's scripts must define that function.
			if(!_actionResult && !String.IsNullOrEmpty(_message))
			{
				result.Append(@"
<script>ShowMessageDialog(""提示"",""");
				result.Append(_message);
				result.Append(@""");</script>
");
			}
			result.Append(@"
");
	
		}

		/// <summary>
		/// Builds a link to this page with the current id, order, pageno and keyword, leaving out
		/// the one named by key so the caller can append it. For example, with id 3 and page 2, key
		/// "_action" gives "listaccount.ashx?id=3&amp;pageno=2&amp;" after the directory path.
		/// Order and keyword are URL-encoded; id and pageno are copied as they came.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string baseUrl = this._directoryPath + "listaccount.ashx?";
			bool isfirst = true;
			// Each parameter is added only when present, non-empty and not the excluded key;
			// isfirst decides whether a "&" goes in front.
			if(key != "id" &&
				this.QueryStringid != null &&
				this.QueryStringid.Length > 0)
			{
				isfirst = false;
				baseUrl = baseUrl + "id=" + this.QueryStringid;
			}
			if(key != "order" &&
				this.QueryStringorder != null &&
				this.QueryStringorder.Length > 0)
			{
				if(isfirst)
				{
					isfirst = false;
					baseUrl = baseUrl + "order=" + HttpUtility.UrlEncode(this.QueryStringorder);
				}
				else
				{
					baseUrl = baseUrl + "&order=" + HttpUtility.UrlEncode(this.QueryStringorder);
				}
			}
			if(key != "pageno" &&
				this.QueryStringpageno != null &&
				this.QueryStringpageno.Length > 0)
			{
				if(isfirst)
				{
					isfirst = false;
					baseUrl = baseUrl + "pageno=" + this.QueryStringpageno;
				}
				else
				{
					baseUrl = baseUrl + "&pageno=" + this.QueryStringpageno;
				}
			}
			if(key != "keyword" &&
				this._requestkeyword != null &&
				this._requestkeyword.Length > 0)
			{
				if(isfirst)
				{
					isfirst = false;
					baseUrl = baseUrl + "keyword=" + HttpUtility.UrlEncode(this._requestkeyword);
				}
				else
				{
					baseUrl = baseUrl + "&keyword=" + HttpUtility.UrlEncode(this._requestkeyword);
				}
			}
			// A trailing "&" is added once any parameter is present, so the caller can append
			// "name=value" directly. With no parameters the result ends in "?".
			if(!isfirst)
			{
				baseUrl = baseUrl + "&";
			}
			return baseUrl;
		}
		#region GetUrl
		/// <summary>
		/// Returns a link, or a static file name, with the parameter named key set to value and
		/// every other current parameter kept. With a null key it reproduces the current state.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if(this._isStaticMode)
			{
				// Static names join each name and value pair with no separators, then add the
				// extension. For example, pageno "3" with keyword "ab" gives
				// "listaccountpageno3keywordab" plus the extension.
				string fileName = "listaccount";
				if(key == "id")
				{
					fileName = fileName + "id" + value;
				}
				else if(this.QueryStringid != null &&
					this.QueryStringid.Length > 0)
				{
					fileName = fileName + "id" + QueryStringid;
				}
				if(key == "order")
				{
					fileName = fileName + "order" + HttpUtility.UrlEncode(value);
				}
				else if(this.QueryStringorder != null &&
					this.QueryStringorder.Length > 0)
				{
					fileName = fileName + "order" + HttpUtility.UrlEncode(this.QueryStringorder);
				}
				if(key == "pageno")
				{
					fileName = fileName + "pageno" + value;
				}
				else if(this.QueryStringpageno != null &&
					this.QueryStringpageno.Length > 0)
				{
					fileName = fileName + "pageno" + QueryStringpageno;
				}
				if(key == "keyword")
				{
					fileName = fileName + "keyword" + HttpUtility.UrlEncode(value);
				}
				else if(this._requestkeyword != null &&
					this._requestkeyword.Length > 0)
				{
					fileName = fileName + "keyword" + HttpUtility.UrlEncode(this._requestkeyword);
				}
				fileName = fileName + this._generateFileExtension;
				return fileName;
			}
			else
			{
				// Live links are relative and have no trailing "&". For example, key "order" with
				// value "ID desc" on page 2 gives "listaccount.ashx?order=ID+desc&pageno=2",
				// because UrlEncode turns the space into "+".
				string baseUrl = "listaccount.ashx?";
				bool isfirst = true;
				if(key == "id")
				{
					isfirst = false;
					baseUrl = baseUrl + "id=" + value;
				}
				else if(this.QueryStringid != null &&
					this.QueryStringid.Length > 0)
				{
					isfirst = false;
					baseUrl = baseUrl + "id=" + this.QueryStringid;
				}
				if(key == "order")
				{
					if(isfirst)
					{
						isfirst = false;
						baseUrl = baseUrl + "order=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						baseUrl = baseUrl + "&order=" + HttpUtility.UrlEncode(value);
					}
				}
				else if(this.QueryStringorder != null &&
					this.QueryStringorder.Length > 0)
				{
					if(isfirst)
					{
						isfirst = false;
						baseUrl = baseUrl + "order=" + HttpUtility.UrlEncode(this.QueryStringorder);
					}
					else
					{
						baseUrl = baseUrl + "&order=" + HttpUtility.UrlEncode(this.QueryStringorder);
					}
				}
				if(key == "pageno")
				{
					if(isfirst)
					{
						isfirst = false;
						baseUrl = baseUrl + "pageno=" + value;
					}
					else
					{
						baseUrl = baseUrl + "&pageno=" + value;
					}
				}
				else if(this.QueryStringpageno != null &&
					this.QueryStringpageno.Length > 0)
				{
					if(isfirst)
					{
						isfirst = false;
						baseUrl = baseUrl + "pageno=" + this.QueryStringpageno;
					}
					else
					{
						baseUrl = baseUrl + "&pageno=" + this.QueryStringpageno;
					}
				}
				if(key == "keyword")
				{
					if(isfirst)
					{
						isfirst = false;
						baseUrl = baseUrl + "keyword=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						baseUrl = baseUrl + "&keyword=" + HttpUtility.UrlEncode(value);
					}
				}
				else if(this._requestkeyword != null &&
					this._requestkeyword.Length > 0)
				{
					if(isfirst)
					{
						isfirst = false;
						baseUrl = baseUrl + "keyword=" + HttpUtility.UrlEncode(this._requestkeyword);
					}
					else
					{
						baseUrl = baseUrl + "&keyword=" + HttpUtility.UrlEncode(this._requestkeyword);
					}
				}
				return baseUrl;
			}
		}
		#endregion
		/// <summary>
		/// Runs once per application: the whole block is skipped once userserverfirstclienturl is
		/// in application state. It reads application.config and stores admin and user server URLs,
		/// keys and flags there. A missing element or attribute throws.
		/// </summary>
		private void Control1(StringBuilder result)
		{
		
			if(CurrentContext.GetApplication("userserverfirstclienturl") == null)
			{
				string requestUrl = HttpContext.Current.Request.Url.AbsoluteUri;
				if(requestUrl.IndexOf('?') > -1)
				{
					requestUrl = requestUrl.Substring(0, requestUrl.IndexOf('?'));
				}
				requestUrl = requestUrl.Substring(0, requestUrl.LastIndexOf('/') + 1);
				XmlDocument xmlDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("adminserverurl") == null)
					{
						string tmpAdminServerUrl = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["serverurl"].Value;
						// An empty serverurl means the parent of this page's directory.
						if(tmpAdminServerUrl == "")
						{
							tmpAdminServerUrl = requestUrl + "../";
						}
						else if(tmpAdminServerUrl[0] == '/')
						{
							string requestHost = requestUrl.Substring(requestUrl.IndexOf("://") + 3);
							tmpAdminServerUrl = requestUrl.Substring(0, requestUrl.IndexOf("://") + 3) + requestHost.Substring(0, requestHost.IndexOf('/')) + tmpAdminServerUrl;
						}
						else if(tmpAdminServerUrl.IndexOf("://") < 0)
						{
							tmpAdminServerUrl = requestUrl + "../" + tmpAdminServerUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = tmpAdminServerUrl;
						HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["vector"].Value;
					}
					// nextclienturl is reloaded whenever it is missing, even if the admin URL and
					// keys are already cached.
					HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver")[0].Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userserverurl") == null)
				{
					// The user server URL is always the parent of this page's directory; it is not
					// read from the config file.
					HttpContext.Current.Application["userserverurl"] = requestUrl + "../";
					HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["key"].Value;
					HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["vector"].Value;
				}
				// Storing this key is what stops the block from running again on later requests.
				HttpContext.Current.Application["userserverfirstclienturl"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["firstclienturl"].Value;
				HttpContext.Current.Application["userserveraccountkey"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["accountkey"].Value;
				HttpContext.Current.Application["userserveraccountvector"] = xmlDocument.GetElementsByTagName("userserver")[0].Attributes["accountvector"].Value;
				// Boolean.Parse accepts only true or false (case-insensitive, surrounding
				// whitespace allowed) and throws on anything else.
				HttpContext.Current.Application["userserverischeckaccountregister"] = Boolean.Parse(xmlDocument.GetElementsByTagName("userserver")[0].Attributes["ischeckaccountregister"].Value);
				HttpContext.Current.Application["userserverischeckaccountupdate"] = Boolean.Parse(xmlDocument.GetElementsByTagName("userserver")[0].Attributes["ischeckaccountupdate"].Value);
				HttpContext.Current.Application["userserverenableuploadphoto"] = Boolean.Parse(xmlDocument.GetElementsByTagName("userserver")[0].Attributes["enableuploadphoto"].Value);
			}
			
		}
		
		/// <summary>
		/// Ensures an admin session exists before anything else runs. Without a session, the admin
		/// cookie is sent to the central admin server's relogin action. The id before the comma of
		/// the reply ("id,fullname") becomes the session id. An empty reply, any failure or a missing cookie sends the browser to the
		/// admin login page with a back URL to this page.
		/// </summary>
		private void Control2(StringBuilder result)
		{
		
		
			if(CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if(CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted cookie data plus the current time is re-encrypted with the
						// admin server key and vector and sent as the relogin request.
						string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
                        string reloginReply = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
						if(reloginReply != "")
						{
							// int.Parse throws on a non-numeric reply, which sends control to the
							// catch block below.
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginReply.Split(',')[0]);
							// The stored name is the first non-empty comma field of the decrypted
							// cookie data, not of the reply.
							HttpContext.Current.Session["adminserveraccountname"] = accountData.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// The cookie is overwritten with an empty value on the shared parent
							// domain. For example, host "a.b.c" gives domain ".b.c"; a
							// single-label host or an IP address gets an empty domain.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
							adminserveraccountCookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1) ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
							adminserveraccountCookie.Path = "/";
							adminserveraccountCookie.Expires = System.DateTime.Now.AddDays(1);
							adminserveraccountCookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
							// The back URL points at this page under the user server's admin
							// folder, with a trailing "?" or "&" trimmed. For example,
							// "listaccount.ashx?pageno=2&" becomes "listaccount.ashx?pageno=2".
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + this._Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'})));
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hosts = HttpContext.Current.Request.Url.Host.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
						adminserveraccountCookie.Domain = (HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hosts.Length > 1) ? "." + hosts[hosts.Length - 2] + "." + hosts[hosts.Length - 1] : "";
						adminserveraccountCookie.Path = "/";
						adminserveraccountCookie.Expires = System.DateTime.Now.AddDays(1);
						adminserveraccountCookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + this._Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'})));
					}
				}
				else
				{
					// Without a session or a cookie, the browser goes straight to the admin login
					// page.
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("userserverurl") + "admin/" + this._Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'})));
				}
			}
		
			
		}
		
		/// <summary>
		/// Runs at most one account action, chosen by QueryString_action, storing the result and
		/// message for Load. Each case parses the id it needs with int.Parse, so a null or
		/// non-numeric id throws.
		/// </summary>
		private void Control3(StringBuilder result)
		{
		
		
			result.Append(@"
");
			if(QueryString_action != null)
			{
				switch(QueryString_action)
				{
					case "addaccount":
					
						// Create takes the first posted file, which is the photo input of the
						// create form. The joined accountname is passed with the user account key
						// and vector.
						_actionResult = Action.AddAccount(ref _message, this._physicalApplicationPath, Text.Join(this.Formaccountname, ","), CurrentContext.GetApplicationString("userserveraccountkey"), CurrentContext.GetApplicationString("userserveraccountvector"), Text.Join(this.Formintroduction, ","), System.Web.HttpContext.Current.Request.Files[0].InputStream, Text.Join(this.Formqq, ","), Text.Join(this.Formsex, ","));
						break;
					case "updateaccount":
					
						// Update targets the edited account (QueryStringid), not QueryString_id.
						// The account name is not passed, and the edit form's disabled name box is
						// not submitted.
						_actionResult = Action.UpdateAccount(ref _message, _physicalApplicationPath, int.Parse(QueryStringid), Text.Join(this.Formintroduction, ","), System.Web.HttpContext.Current.Request.Files[0].InputStream, Text.Join(this.Formqq, ","), Text.Join(this.Formsex, ","));
						break;
					case "openaccount":
					
						_actionResult = Action.OpenAccount(ref _message, int.Parse(QueryString_id));
						break;
					case "closeaccount":
					
						_actionResult = Action.CloseAccount(ref _message, int.Parse(QueryString_id));
						break;
					case "passaccount":
						// The pass and unpass actions accept a single id from the query string or,
						// failing that, the posted ids.
						if(QueryString_id != null)
						{
							_actionResult = Action.PassAccount(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = Action.PassAccount(ref _message, Convert.ToInt(Formid));
						}
						break;
					case "unpassaccount":
						if(QueryString_id != null)
						{
							_actionResult = Action.UnPassAccount(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = Action.UnPassAccount(ref _message, Convert.ToInt(Formid));
						}
						break;
					case "passaccountupdate":
						if(QueryString_id != null)
						{
							_actionResult = Action.PassAccountUpdate(ref _message, _physicalApplicationPath, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = Action.PassAccountUpdate(ref _message, _physicalApplicationPath, Convert.ToInt(Formid));
						}
						break;
					case "unpassaccountupdate":
						if(QueryString_id != null)
						{
							_actionResult = Action.UnPassAccountUpdate(ref _message, int.Parse(QueryString_id));
						}
						else
						{
							_actionResult = Action.UnPassAccountUpdate(ref _message, Convert.ToInt(Formid));
						}
						break;
					case "resetaccountpassword":
					
						// A password reset passes the same account key and vector as create.
						_actionResult = Action.ResetAccountPassword(ref _message, int.Parse(QueryString_id), CurrentContext.GetApplicationString("userserveraccountkey"), CurrentContext.GetApplicationString("userserveraccountvector"));
						break;
					case "deleteaccount":
					
						_actionResult = Action.DeleteAccount(ref _message, _physicalApplicationPath, int.Parse(QueryString_id));
						break;
					case "deleteaccountphoto":
					
						// Deleting a photo uses QueryStringid, because the link is built from
						// __actionUrl, which keeps the edit selection.
						_actionResult = Action.DeleteAccountPhoto(ref _message, _physicalApplicationPath, int.Parse(QueryStringid));
						break;
				}
			}
			
		}
		#region HtmlEncode

		/// <summary>
		/// StringBuilder.Append(null) adds nothing, so a null keyword encodes to an empty string.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(this._requestkeyword);
			return HttpUtility.HtmlEncode(buffer.ToString());
		}
		#endregion
/// <summary>
/// Writes the account grid with its pager when BeginSelectPaging1 returns a page. Otherwise it
/// writes a tip whose wording depends on whether a keyword was searched.
/// </summary>
private void SelectPaging1(StringBuilder result)
{
	if(BeginSelectPaging1())
	{
		result.Append(@"
<div class=""datagrid"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""10""></th>
<th>");
		// Each header has three states. If the column is sorted ascending, it shows ▲ and links to
		// descending. If sorted descending, it shows ▼ and links to the bare name, which parses as
		// ascending. Otherwise it links to ascending.
		if(_selectPaging1OrderColumnName == "accountname" && _selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "AccountName desc"));
		result.Append(@""">账号▲</a>");
		}
		if(_selectPaging1OrderColumnName == "accountname" && !_selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "AccountName"));
		result.Append(@""">账号▼</a>");
		}
		if(_selectPaging1OrderColumnName != "accountname"){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "AccountName asc"));
		result.Append(@""">账号</a>");
		}
		result.Append(@"</th>
<th width=""40"">");
		if(_selectPaging1OrderColumnName == "sex" && _selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "Sex desc"));
		result.Append(@""">性别▲</a>");
		}
		if(_selectPaging1OrderColumnName == "sex" && !_selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "Sex"));
		result.Append(@""">性别▼</a>");
		}
		if(_selectPaging1OrderColumnName != "sex"){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "Sex asc"));
		result.Append(@""">性别</a>");
		}
		result.Append(@"</th>
<th width=""80"">");
		if(_selectPaging1OrderColumnName == "qq" && _selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "QQ desc"));
		result.Append(@""">QQ▲</a>");
		}
		if(_selectPaging1OrderColumnName == "qq" && !_selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "QQ"));
		result.Append(@""">QQ▼</a>");
		}
		if(_selectPaging1OrderColumnName != "qq"){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "QQ asc"));
		result.Append(@""">QQ</a>");
		}
		result.Append(@"</th>
<th width=""70"">");
		if(_selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "ID desc"));
		result.Append(@""">注册时间▲</a>");
		}
		if(_selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "ID"));
		result.Append(@""">注册时间▼</a>");
		}
		if(_selectPaging1OrderColumnName != "id"){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "ID asc"));
		result.Append(@""">注册时间</a>");
		}
		result.Append(@"</th>
<th width=""70"">");
		if(_selectPaging1OrderColumnName == "lastlogindate" && _selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "LastLoginDate desc"));
		result.Append(@""">最后登录▲</a>");
		}
		if(_selectPaging1OrderColumnName == "lastlogindate" && !_selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "LastLoginDate"));
		result.Append(@""">最后登录▼</a>");
		}
		if(_selectPaging1OrderColumnName != "lastlogindate"){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "LastLoginDate asc"));
		result.Append(@""">最后登录</a>");
		}
		result.Append(@"</th>
<th width=""70"">");
		if(_selectPaging1OrderColumnName == "logincount" && _selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "LoginCount desc"));
		result.Append(@""">登录次数▲</a>");
		}
		if(_selectPaging1OrderColumnName == "logincount" && !_selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "LoginCount"));
		result.Append(@""">登录次数▼</a>");
		}
		if(_selectPaging1OrderColumnName != "logincount"){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "LoginCount asc"));
		result.Append(@""">登录次数</a>");
		}
		result.Append(@"</th>
<th width=""50"">");
		if(_selectPaging1OrderColumnName == "isopened" && _selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "IsOpened desc"));
		result.Append(@""">开通▲</a>");
		}
		if(_selectPaging1OrderColumnName == "isopened" && !_selectPaging1OrderIsAsc){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "IsOpened"));
		result.Append(@""">开通▼</a>");
		}
		if(_selectPaging1OrderColumnName != "isopened"){
		result.Append(@"<a href=""");
		result.Append(GetUrl("order", "IsOpened asc"));
		result.Append(@""">开通</a>");
		}
		result.Append(@"</th>
<th width=""60"">重置密码</th>
<th width=""50"">删除</th>
</tr>
</thead>
<tbody>
");
		// Each loop pass writes up to two rows, a plain row and then a striped one. With 5 rows
		// the passes cover rows 0 and 1, rows 2 and 3, then only row 4.
		this._selectPaging1Rows1RowIndex = 0;
		while(_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
		{
			result.Append(@"
");
			SelectPaging1Rows1Row1(result);
			_selectPaging1Rows1RowIndex++;
			result.Append(@"
");
			if(_selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex)
			{
			SelectPaging1Rows1Row2(result);
			_selectPaging1Rows1RowIndex++;
			}
			result.Append(@"
");
		}
		result.Append(@"
<tbody>
</table>
");
		SelectPaging1PagingNo1(result);
		result.Append(@"
</div>
");
		result.Append(@"
");
		// The page is released as soon as it is rendered, so later code must not read
		// _selectPaging1.
		_selectPaging1.Dispose();
		_selectPaging1 = null;
		return;
	}
	// Reached when no page came back. The first wording is used for an empty keyword, the second
	// echoes the encoded keyword.
	result.Append(@"
<p class=""tip"">
");
	if(String.IsNullOrEmpty(_requestkeyword))
	{
		result.Append(@"
暂时还没有用户账号
");
	}
	result.Append(@"
");
	if(!String.IsNullOrEmpty(_requestkeyword))
	{
		result.Append(@"
没有找到“");
		result.Append(HtmlEncode2());
		result.Append(@"”相关的用户账号
");
	}
	result.Append(@"
</p>
");
}//end of SelectPaging1
/// <summary>
/// Counts the matching accounts, works out the sort order and page number, then fetches one page of
/// five rows into _selectPaging1. It returns false if the fetch gives null.
/// </summary>
private bool BeginSelectPaging1()
{
	Connection connection = this._connectionhailiuserserver;
	string tableName = "Account";
	string tableColumn = @"AccountName,Sex,QQ,ID,LastLoginDate,LoginCount,IsOpened,createdate";
	string where = GetWhere();
	// The default sort is used when no order is given or the given order fails IsValidOrder.
	_selectPaging1Order = "ID asc";
	{
		if(QueryStringorder != null)
		{
			_selectPaging1Order = QueryStringorder;
			// The value is URL-decoded before it is checked, so an encoded clause such as
			// "ID+desc" is read as "ID desc".
			_selectPaging1Order = HttpUtility.UrlDecode(_selectPaging1Order);
			if(!String.IsNullOrEmpty(_selectPaging1Order) && !IsValidOrder(_selectPaging1Order))
			{
				_selectPaging1Order = "ID asc";
			}
		}
		// An order given as an empty string skips this, leaving the header state unset and an
		// empty order for FormatOrder.
		if(!String.IsNullOrEmpty(_selectPaging1Order))
		{
			// Only the first clause sets the header state. For example, "LoginCount desc,ID" gives
			// column "logincount" and descending; a clause with no direction counts as ascending.
			string[] _selectPaging1OrderColumns = _selectPaging1Order.Split(new char[]{','});
			string[] _selectPaging1OrderStrings = _selectPaging1OrderColumns[0].Split(new char[]{' '});
			_selectPaging1OrderColumnName = _selectPaging1OrderStrings[0].ToLower();
			_selectPaging1OrderIsAsc = (_selectPaging1OrderStrings.Length == 1 || _selectPaging1OrderStrings[1] == "asc");
		}
		_selectPaging1Order = SqlString.FormatOrder(connection.Type, _selectPaging1Order);
	}
	bool isCount = false;
	int pageSize = 5;
	int pageno = 1;
	if(QueryStringpageno != null)
	{
		// int.Parse throws on a non-numeric page number.
		pageno = int.Parse(QueryStringpageno);
	}
	// The count uses the same where clause as the page query, so the total and the page agree on
	// the filter.
	string sqlScalarCmd = SqlString.SelectValue(connection.Type, tableName, "count(ID)", where, "", "");
	int recordCount;
	recordCount = connection.SelectInt(sqlScalarCmd);
	// A negative page number picks a random page. The page count is rounded up: 12 records give
	// 12/5 = 2 plus 1 for the remainder, so 3 pages, and 1 and 4 are passed as bounds.
	if(pageno < 0)
	{
		int pageCount = recordCount / pageSize;
		if(recordCount % pageSize > 0)
		{
			pageCount++;
		}
		// With one page or none, page 1 is used.
		if(pageCount > 1)
		{
			pageno = Random.Next(1, pageCount + 1);
		}
		else
		{
			pageno = 1;
		}
	}
	string countColumnName = "ID";
	string sqlPagingCmd = SqlString.SelectPaging(connection.Type, tableName, tableColumn, where, _selectPaging1Order, isCount, pageSize, pageno, recordCount, countColumnName);
	_selectPaging1 = connection.SelectPaging(sqlPagingCmd, recordCount, pageno, pageSize);
	return (_selectPaging1 != null);
}
/// <summary>
/// Allows only a comma list of whitelisted columns, each optionally followed by one space and "asc"
/// or "desc". Column names are case-insensitive; directions are not. "Sex desc,ID" passes, while
/// "ID DESC", "ID  desc" (two spaces) and an empty clause all fail.
/// </summary>
private static bool IsValidOrder(string order)
{
	string[] allowedColumns = new string[]{"accountname", "sex", "qq", "id", "lastlogindate", "logincount", "isopened"};
	foreach(string column in order.Split(new char[]{','}))
	{
		string[] parts = column.Split(new char[]{' '});
		if(parts.Length > 2 || Array.IndexOf(allowedColumns, parts[0].ToLower()) < 0)
		{
			return false;
		}
		if(parts.Length == 2 && parts[1] != "asc" && parts[1] != "desc")
		{
			return false;
		}
	}
	return true;
}
/// <summary>
/// Writes the plain-style row at _selectPaging1Rows1RowIndex, reading each column by name from the
/// current page.
/// </summary>
private void SelectPaging1Rows1Row1(StringBuilder result)
{
	result.Append(@"
<tr>
<td>");
	// Marks the row whose ID equals the account being edited; QueryStringid is parsed again for
	// every row.
	if(QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
	{
		result.Append(@"<font color=""green"">▶</font>");
	}
	result.Append(@"</td>
<td class=""title""><a href=""");
	// The account name links to this page with id set to the row's ID and every other parameter
	// kept.
	result.Append(_idUrl);
	result.Append("=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">");
	result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
	result.Append(@"</a></td>
<td>");
	result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString()));
	result.Append(@"</td>
<td>");
	result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["QQ"].ToString()));
	result.Append(@"</td>
<td>
");
	// The creation time is shown by age: hour and minute if created today, month-day if earlier
	// this year, otherwise year-month-day. The flag stops at the first matching branch.
	_choose1IsBreak = false;
	result.Append(@"
");
	if(!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
	{
		_choose1IsBreak = true;
		this._dateFormat1 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
		if(_dateFormat1 != null)
		{
		result.Append(_dateFormat1.GetHour(2));
		result.Append(":");
		result.Append(_dateFormat1.GetMinute(2));
		}
	}
	result.Append(@"
");
	if(!_choose1IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
	{
		_choose1IsBreak = true;
		this._dateFormat2 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
		if(_dateFormat2 != null)
		{
		result.Append(_dateFormat2.Value.Month.ToString());
		result.Append("-");
		result.Append(_dateFormat2.Value.Day.ToString());
		}
	}
	result.Append(@"
");
	if(!_choose1IsBreak)
	{
		this._dateFormat3 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
		if(_dateFormat3 != null)
		{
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
<td>
");
	_choose2IsBreak = false;
	result.Append(@"
");
	// An empty LastLoginDate, which is what a database null gives through ToString, leaves the
	// cell blank, because the flag skips the date branches.
	if(!_choose2IsBreak && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"].ToString() == "")
	{
		_choose2IsBreak = true;
	}
	result.Append(@"
");
	if(!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetToday())
	{
		_choose2IsBreak = true;
		this._dateFormat4 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
		if(_dateFormat4 != null)
		{
		result.Append(_dateFormat4.GetHour(2));
		result.Append(":");
		result.Append(_dateFormat4.GetMinute(2));
		}
	}
	result.Append(@"
");
	if(!_choose2IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetYearStartDate())
	{
		_choose2IsBreak = true;
		this._dateFormat5 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
		if(_dateFormat5 != null)
		{
		result.Append(_dateFormat5.Value.Month.ToString());
		result.Append("-");
		result.Append(_dateFormat5.Value.Day.ToString());
		}
	}
	result.Append(@"
");
	if(!_choose2IsBreak)
	{
		this._dateFormat6 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
		if(_dateFormat6 != null)
		{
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
</td>
<td>");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LoginCount"].ToString());
	result.Append(@"</td>
");
	// The open or closed cell links to the opposite action: an opened account offers closeaccount,
	// a closed one offers openaccount. Both keep the current parameters.
	if(Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"])){
	result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
	result.Append(__actionUrl);
	result.Append("=closeaccount&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">修改</a></td>");
	}
	result.Append(@"
");
	if(!Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"])){
	result.Append(@"<td class=""no"">×&nbsp;<a href=""");
	result.Append(__actionUrl);
	result.Append("=openaccount&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">修改</a></td>");
	}
	result.Append(@"
<td><a href=""#"" onclick=""UrlActionConfirm('重置密码','");
	result.Append(__actionUrl);
	result.Append("=resetaccountpassword&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@"')"">重置密码</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
	result.Append(__actionUrl);
	result.Append("=deleteaccount&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@"')"">删除</a></td>
</tr>
");
}//end of SelectPaging1Rows1Row1
/// <summary>
/// Same layout as SelectPaging1Rows1Row1 but with the stripe class, using its own flags and date
/// fields so the two row styles do not share state.
/// </summary>
private void SelectPaging1Rows1Row2(StringBuilder result)
{
	result.Append(@"
<tr class=""stripe"">
<td>");
	if(QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
	{
		result.Append(@"<font color=""green"">▶</font>");
	}
	result.Append(@"</td>
<td class=""title""><a href=""");
	result.Append(_idUrl);
	result.Append("=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">");
	result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["AccountName"].ToString()));
	result.Append(@"</a></td>
<td>");
	result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Sex"].ToString()));
	result.Append(@"</td>
<td>");
	result.Append(HttpUtility.HtmlEncode(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["QQ"].ToString()));
	result.Append(@"</td>
<td>
");
	// The same first-match date choice as the plain row: today, then this year, then the full
	// date.
	_choose3IsBreak = false;
	result.Append(@"
");
	if(!_choose3IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
	{
		_choose3IsBreak = true;
		this._dateFormat7 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
		if(_dateFormat7 != null)
		{
		result.Append(_dateFormat7.GetHour(2));
		result.Append(":");
		result.Append(_dateFormat7.GetMinute(2));
		}
	}
	result.Append(@"
");
	if(!_choose3IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
	{
		_choose3IsBreak = true;
		this._dateFormat8 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
		if(_dateFormat8 != null)
		{
		result.Append(_dateFormat8.Value.Month.ToString());
		result.Append("-");
		result.Append(_dateFormat8.Value.Day.ToString());
		}
	}
	result.Append(@"
");
	if(!_choose3IsBreak)
	{
		this._dateFormat9 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
		if(_dateFormat9 != null)
		{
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
<td>
");
	_choose4IsBreak = false;
	result.Append(@"
");
	// A blank last-login value ends the choice with an empty cell, as in the plain row.
	if(!_choose4IsBreak && _selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"].ToString() == "")
	{
		_choose4IsBreak = true;
	}
	result.Append(@"
");
	if(!_choose4IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetToday())
	{
		_choose4IsBreak = true;
		this._dateFormat10 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
		if(_dateFormat10 != null)
		{
		result.Append(_dateFormat10.GetHour(2));
		result.Append(":");
		result.Append(_dateFormat10.GetMinute(2));
		}
	}
	result.Append(@"
");
	if(!_choose4IsBreak && Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]) >= DateTime.GetYearStartDate())
	{
		_choose4IsBreak = true;
		this._dateFormat11 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
		if(_dateFormat11 != null)
		{
		result.Append(_dateFormat11.Value.Month.ToString());
		result.Append("-");
		result.Append(_dateFormat11.Value.Day.ToString());
		}
	}
	result.Append(@"
");
	if(!_choose4IsBreak)
	{
		this._dateFormat12 = Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LastLoginDate"]);
		if(_dateFormat12 != null)
		{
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
</td>
<td>");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LoginCount"].ToString());
	result.Append(@"</td>
");
	if(Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"])){
	result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
	result.Append(__actionUrl);
	result.Append("=closeaccount&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">修改</a></td>");
	}
	result.Append(@"
");
	if(!Convert.ToBool(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["IsOpened"])){
	result.Append(@"<td class=""no"">×&nbsp;<a href=""");
	result.Append(__actionUrl);
	result.Append("=openaccount&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">修改</a></td>");
	}
	result.Append(@"
<td><a href=""#"" onclick=""UrlActionConfirm('重置密码','");
	result.Append(__actionUrl);
	result.Append("=resetaccountpassword&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@"')"">重置密码</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
	result.Append(__actionUrl);
	result.Append("=deleteaccount&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@"')"">删除</a></td>
</tr>
");
}//end of SelectPaging1Rows1Row2
/// <summary>
/// Shows up to ten numbered page links around the current page. With 10 pages or fewer, all are
/// shown. With more than 10, pages 1 to 10 are shown while on page 6 or lower. Beyond that, the
/// window is current minus 5 to current plus 4, or the last ten pages near the end. For example,
/// with 20 pages, page 8 shows 3 to 12 and page 17 shows 11 to 20.
/// </summary>
private void SelectPaging1PagingNo1(StringBuilder result)
{
	if(_selectPaging1.PageCount > 10)
	{
		if(_selectPaging1.PageNo > 6)
		{
			if(_selectPaging1.PageNo + 4 < _selectPaging1.PageCount)
			{
				this._selectPaging1PagingNo1BeginNo = _selectPaging1.PageNo - 5;
				this._selectPaging1PagingNo1EndNo = _selectPaging1PagingNo1BeginNo + 9;
			}
			else
			{
				this._selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
				this._selectPaging1PagingNo1BeginNo = _selectPaging1PagingNo1EndNo - 9;
			}
		}
		else
		{
			this._selectPaging1PagingNo1BeginNo = 1;
			this._selectPaging1PagingNo1EndNo = 10;
		}
	}
	else
	{
		this._selectPaging1PagingNo1BeginNo = 1;
		this._selectPaging1PagingNo1EndNo = _selectPaging1.PageCount;
	}
	// No pager is written for a single page.
	if(_selectPaging1.PageCount > 1)
	{
		result.Append(@"
<div class=""pager"">
");
		// First and previous links appear only with more than 10 pages and when not on page 1; the
		// last two links follow the same rule for the final page.
		if(_selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("pageno", "1"));
			result.Append(@""">首页</a><a href=""");
			result.Append(GetUrl("pageno", _selectPaging1.PrevPageNo.ToString()));
			result.Append(@""">上一页</a>");
		}
		result.Append(@"
");
		this._selectPaging1PagingNo1PL1No = _selectPaging1PagingNo1BeginNo;
		// Links from the window start up to the page before the current one, then the current page
		// as plain text, then links up to the window end.
		while(_selectPaging1PagingNo1PL1No < _selectPaging1.PageNo)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("pageno", _selectPaging1PagingNo1PL1No.ToString()));
			result.Append(@""">");
			result.Append(_selectPaging1PagingNo1PL1No.ToString());
			result.Append(@"</a>");
			_selectPaging1PagingNo1PL1No++;
		}
		result.Append(@"<span class=""current"">");
		result.Append(_selectPaging1.PageNo.ToString());
		result.Append(@"</span>");
		this._selectPaging1PagingNo1PR1No = _selectPaging1.PageNo + 1;
		while(_selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("pageno", _selectPaging1PagingNo1PR1No.ToString()));
			result.Append(@""">");
			result.Append(_selectPaging1PagingNo1PR1No.ToString());
			result.Append(@"</a>");
			_selectPaging1PagingNo1PR1No++;
		}
		result.Append(@"
");
		if(_selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("pageno", _selectPaging1.NextPageNo.ToString()));
			result.Append(@""">下一页</a><a href=""");
			result.Append(GetUrl("pageno", _selectPaging1.PageCount.ToString()));
			result.Append(@""">尾页</a>");
		}
		result.Append(@"
</div>
");
	}
}//end of SelectPaging1PagingNo1
		#region HtmlEncode

		/// <summary>
		/// Same encoding as HtmlEncode1, used for the keyword in the no-results tip.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(this._requestkeyword);
			return HttpUtility.HtmlEncode(buffer.ToString());
		}
		#endregion
/// <summary>
/// Writes the edit form for the selected account. If BeginSelectRow1 finds no row, it writes the
/// same create form Load uses when no id is given.
/// </summary>
private void SelectRow1(StringBuilder result)
{
	if(BeginSelectRow1())
	{
		result.Append(@"
<form name=""account"" method=""post"" enctype=""multipart/form-data"" action=""");
		// The form posts to __actionUrl with updateaccount, which keeps id, so Control3 updates
		// the account being shown.
		result.Append(__actionUrl);
		result.Append(@"=updateaccount"" onsubmit=""return CheckUpdateAccount();"">
<table style=""float:left"">
<tr><td>账号:</td><td><input type=""text"" name=""accountname"" value=""");
		result.Append(HttpUtility.HtmlEncode(_selectRow1["AccountName"].ToString()));
		// The name box is disabled, and browsers do not submit disabled inputs, so the account
		// name cannot be changed here.
		result.Append(@""" class=""textbox"" disabled/></td></tr>
<tr>
<td>性别:</td>
<td>
");
		
					
		// One of the two radio pairs is checked by the stored value. A value matching neither
		// writes no radio buttons at all.
		if(_selectRow1["Sex"].ToString() == "男"){
		result.Append(@"
<input type=""radio"" name=""sex"" id=""sex1"" value=""男"" checked=""checked""/><label for=""sex1"">男</label>
<input type=""radio"" name=""sex"" id=""sex2"" value=""女""/><label for=""sex2"">女</label>
");
		}
		result.Append(@"
");
		if(_selectRow1["Sex"].ToString() == "女"){
		result.Append(@"
<input type=""radio"" name=""sex"" id=""sex1"" value=""男""/><label for=""sex1"">男</label>
<input type=""radio"" name=""sex"" id=""sex2"" value=""女"" checked=""checked""/><label for=""sex2"">女</label>
");
		}
		result.Append(@"
</td>
</tr>
");
		
		// An empty PhotoPath shows the default image and no delete link.
		if(_selectRow1["PhotoPath"].ToString() == ""){
		result.Append(@"
<tr><td>头　像:</td><td><img src=""../images/photo.gif""/></td></tr>
");
		} 
		result.Append(@"
");
		if(_selectRow1["PhotoPath"].ToString() != ""){
		result.Append(@"
<tr><td>头　像:</td><td><img src=""../");
		result.Append(HttpUtility.HtmlEncode(_selectRow1["PhotoPath"].ToString()));
		result.Append("?random=");
		// The current time is added as a query value, so the image URL changes on every render.
		result.Append(System.DateTime.Now.ToString());
		result.Append(@"""/>&nbsp;&nbsp;<br/><a href=""");
		result.Append(__actionUrl);
		result.Append(@"=deleteaccountphoto"">删除头像</a></td></tr>
");
		} 
		result.Append(@"
<tr><td>更换头像:</td><td><input type=""file"" id=""photo"" name=""photo"" size=""61""/></td></tr>
<tr><td>QQ:</td><td><input type=""text"" name=""qq"" value=""");
		result.Append(HttpUtility.HtmlEncode(_selectRow1["QQ"].ToString()));
		result.Append(@""" maxlength=""12"" class=""textbox""/></td></tr>
<tr><td valign=""top"">个人简介:</td><td><textarea name=""introduction"">");
		result.Append(HttpUtility.HtmlEncode(_selectRow1["Introduction"].ToString()));
		result.Append(@"</textarea></td></tr>
<tr>
<td></td>
<td><button type=""submit"">保存修改</button>&nbsp;<a href=""?pageno=0"" target=""_self"">新建账号</a></td>
</tr>
</table>
</form>
");
		result.Append(@"
");
		// The row's table is released right after rendering, so _selectRow1 is null afterwards.
		_selectRow1.Table.Dispose();
		_selectRow1 = null;
		return;
	}
	result.Append(@"
<form name=""account"" method=""post"" enctype=""multipart/form-data"" action=""?_action=addaccount&pageno=0"" onsubmit=""return CheckAddAccount();"">
<table>
<tr><td>账号:</td><td><input type=""text"" name=""accountname"" maxlength=""10"" class=""textbox""/></td></tr>
<tr>
<td>性别:</td>
<td>
<input type=""radio"" name=""sex"" id=""sex1"" value=""男"" checked=""checked""/><label for=""sex1"">男</label>
<input type=""radio"" name=""sex"" id=""sex2"" value=""女""/><label for=""sex2"">女</label>
</td>
</tr>
<tr>
<td>头像:</td>
<td>
<input type=""file"" id=""photo"" name=""photo"" size=""61""/>
</td>
</tr>
<tr><td>QQ:</td><td><input type=""text"" name=""qq"" value="""" maxlength=""12"" class=""textbox""/></td></tr>
<tr><td valign=""top"">个人简介:</td><td><textarea name=""introduction"">暂无</textarea></td></tr>
<tr><td></td><td><button type=""submit"">创建</button></td></tr>
</table>
</form>
");
}//end of SelectRow1
/// <summary>
/// Loads the edit fields for QueryStringid. Only accounts that have passed review and have no
/// pending update are found, so any other id falls back to the create form.
/// </summary>
private bool BeginSelectRow1()
{
	Connection connection = this._connectionhailiuserserver;
	string tableName = "Account";
	string tableColumn = @"accountname,qq,introduction,sex,photopath";
	string where = @"ID=" + FieldValue.Int(connection.Type, int.Parse(QueryStringid)) + @" and IsPassed=" + FieldValue.Bool(connection.Type, true) + @" and IsUpdateProcessed=" + FieldValue.Bool(connection.Type, true);
	string order = @"";
	string query = SqlString.SelectRow(connection.Type, tableName, tableColumn, where, order, "ID");
	_selectRow1 = connection.SelectRow(query);
	return (_selectRow1 != null);
}//end of BeginSelectRow1

		#region Where

		/// <summary>
		/// Builds the list filter. Only passed accounts with no pending update are listed, and a
		/// keyword adds a contains match on AccountName.
		/// </summary>
		private string GetWhere()//Paging1
		{
			ConnectionType connectionType = ConnectionPool.GetConnectionType("hailiuserserver");
			string where = @"IsPassed=" + FieldValue.Bool(connectionType, true);
			where = where + @" and IsUpdateProcessed=" + FieldValue.Bool(connectionType, true);
			if(!String.IsNullOrEmpty(_requestkeyword))
			{
				// The keyword is trimmed first, so one made only of spaces adds no filter even
				// though the page still treats it as a search.
				string requestkeyword = _requestkeyword.Trim();
				if(requestkeyword != "")
				{
					where = where + @" and AccountName like " + FieldValue.String(connectionType, @"%" + FieldValue.Format(connectionType, requestkeyword) + "%");
				}
			}
			return where;
		}
		#endregion
	}
}
