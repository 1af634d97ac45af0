/*
 * Builds the HTML of an admin page that lists boards with their guest, user and member permission
 * flags, either for a live request or as a named static file. The caller fills the public
 * QueryString and Form fields, then calls GenerateActivePage or GenerateStaticPage, which both run
 * Load. Load clears Result and runs Control1 to cache server URLs in application state. Control2
 * then makes sure an admin session exists, Control3 runs a requested board action when the request
 * token matches the session token, and DataPaging1 renders the paged grid. Row and pager helpers
 * read shared paging fields while DataPaging1 runs, and GetBaseUrl and GetUrl rebuild links that
 * carry the current pageno, order and keyword.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.Security;

using LordaTor;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web.admin
{
	/// <summary>
	/// All paging, URL and action state lives in instance fields that Load and its helpers
	/// overwrite, so each Generate call starts over from the public input fields. Result is emptied
	/// at the start of every Load rather than being replaced.
	/// </summary>
	public class listboard : System.IDisposable
	{
		/// <summary>
		/// Chooses the case in Control3's switch. A null or unknown value matches no case, so no
		/// action runs and no message is shown.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Most action cases parse this with int.Parse. For passboard and unpassboard a null value
		/// makes them use the Formid array instead.
		/// </summary>
		public string QueryString_id;
		/// <summary>
		/// Page number given to the paging query, where null means page 1. GetBaseUrl and GetUrl
		/// copy it into every link without URL-encoding it.
		/// </summary>
		public string QueryStringpageno;
		/// <summary>
		/// Sort clause from the query string. It reaches the query only if IsOrderClause accepts
		/// it, but links copy it as given.
		/// </summary>
		public string QueryStringorder;
		/// <summary>
		/// Keyword from the query string. When set, Load uses it ahead of Formkeyword.
		/// </summary>
		public string QueryStringkeyword;
		/// <summary>
		/// Posted board names, which the addboard action joins with commas before passing them on.
		/// </summary>
		public string[] Formboardname;
		/// <summary>
		/// Posted board ids, which Convert.ToInt turns into the batch argument for passboard and
		/// unpassboard when no single id is in the query.
		/// </summary>
		public string[] Formid;
		/// <summary>
		/// Posted keyword values. Load joins several values with commas, so {"a","b"} becomes
		/// "a,b".
		/// </summary>
		public string[] Formkeyword;
		/// <summary>
		/// The search text in effect for this call, or null when neither keyword source is set. It
		/// drives the search breadcrumb, the query filter, the links and the not-found message.
		/// </summary>
		private string _requestkeyword;

		/// <summary>
		/// Folder prefix that Control1 joins with "application.config" to find the configuration
		/// file.
		/// </summary>
		private string _physicalApplicationPath;
		/// <summary>
		/// Prefix placed in front of "listboard.ashx" by GetBaseUrl. GetUrl builds links without
		/// it.
		/// </summary>
		private string _directoryPath;
		/// <summary>
		/// Output buffer that both Generate methods return, so callers receive the same instance
		/// each time. The capacity only preallocates memory.
		/// </summary>
		public StringBuilder Result = new StringBuilder(24104);

		/// <summary>
		/// 初始化静态页生成器，该方法将不会自动关闭数据库连接需自行调用Dispose方法来关闭。
		/// </summary>
		/// <param name="physicalApplicationPath">网站/虚拟目录所在物理目录</param>
		/// <param name="directoryPath">当前页面所属目录</param>
		public listboard(string physicalApplicationPath,string directoryPath)
		{
			// Only stores the two paths. Nothing is queried or rendered until a Generate method
			// runs.
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}


		/// <summary>
		/// 析构方法
		/// </summary>
		~listboard()
		{
			// 调用Dispose方法
			Dispose(false);
		}


		/// <summary>
		/// 释放DataPaging所有相关资源
		/// </summary>
		/// <param name="isDisposing">如果正在释放资源则为true，否则为false</param>
		protected virtual void Dispose(bool isDisposing)
		{
			// DataPaging1 normally disposes the paging object and nulls the field before it
			// returns. An object is only left here when rendering stopped between its creation and
			// that cleanup.
			if(_dataPaging1!=null)
			{
				// Nulling the field after disposal lets a second Dispose call, or the finalizer,
				// skip this block.
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
		}

		/// <summary>
		/// 释放DataPaging所有相关资源
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// After explicit disposal the finalizer is not needed, so Dispose(false) does not run
			// a second time.
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Chooses how GetUrl forms links: file names when true, listboard.ashx query links when
		/// false. Each Generate method sets it before calling Load.
		/// </summary>
		private bool _isStaticMode;			
		/// <summary>
		/// Suffix appended to every static-mode file name that GetUrl produces.
		/// </summary>
		private string _generateFileExtension;
		/// <summary>
		/// Action link prefix ending in "&amp;_action". Row cells append
		/// "=closeboardguestviewmember&amp;_id=5" and similar, and the grid form appends
		/// "=deleteboard".
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Base URL holding every current parameter, set by Load. It is used for the login and
		/// account-bar back URLs after trailing '?' and '&amp;' are trimmed.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Holds the current page of boards only while DataPaging1 runs. Row renderers and encode
		/// helpers read it through Value.Rows.
		/// </summary>
		private DataPaging _dataPaging1;
		/// <summary>
		/// Sort clause in effect for the grid, "ID asc" unless a validated order was supplied.
		/// </summary>
		private string _dataPaging1Order;
		/// <summary>
		/// Lower-cased first column of the sort clause. It is compared with "boardname" to pick the
		/// header link and arrow.
		/// </summary>
		private string _dataPaging1OrderColumnName;
		/// <summary>
		/// True when the first sort term has no direction word or is exactly "asc".
		/// </summary>
		private bool _dataPaging1OrderIsAsc;
		/// <summary>
		/// Index of the row being rendered. The row renderers and the HtmlEncode2 to HtmlEncode7
		/// helpers all read this one field, so it must point at the right row before each call.
		/// </summary>
		private int _dataPaging1Rows1RowIndex;
		/// <summary>
		/// First page number shown in the pager window, computed by DataPaging1PagingNo1.
		/// </summary>
		private int _dataPaging1PagingNo1BeginNo;
		/// <summary>
		/// Last page number shown in the pager window, never more than PageCount.
		/// </summary>
		private int _dataPaging1PagingNo1EndNo;
		/// <summary>
		/// Loop counter for the page links before the current page.
		/// </summary>
		private int _dataPaging1PagingNo1PL1No;
		/// <summary>
		/// Loop counter for the page links after the current page.
		/// </summary>
		private int _dataPaging1PagingNo1PR1No;
		/// <summary>
		/// Value returned by the BLL action that Control3 ran. It stays false when no action ran.
		/// </summary>
		private bool _actionResult;
		/// <summary>
		/// Message set by the action through its ref parameter. Load shows it inline when the
		/// action succeeded and as a dialog script when it failed.
		/// </summary>
		private string _message;

		/// <summary>
		/// 生成动态页并返回结果
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			// Live mode, so links point to listboard.ashx with query parameters.
			_isStaticMode = false;
			this.Load();
			return Result;
		}
		/// <summary>
		/// 生成静态页并返回结果
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			// Static mode must be set before Load, because every pager and sort link rendered
			// during Load goes through GetUrl.
			_isStaticMode = true;
			_generateFileExtension = extension;
			this.Load();
			// Computed after Load, because GetUrl reads _requestkeyword, which Load sets. With no
			// key to replace, the current pageno, order and keyword are used, so pageno "2" with
			// extension ".html" gives "listboardpageno2.html".
			fileName = this.GetUrl(null,null);
			return Result;
		}
		
		private void Load()
		{
			// The query-string keyword takes precedence, and form values are only used when it is
			// null. When both are null, _requestkeyword keeps whatever value an earlier Load on
			// this instance gave it.
			if(QueryStringkeyword != null)
			{
				this._requestkeyword = QueryStringkeyword;
			}
			else if(Formkeyword != null)
			{
				// Several posted values become one comma-separated search string.
				this._requestkeyword = string.Join(",",Formkeyword);
			}

			// No key is excluded here, so _Url holds every current parameter. It ends with "&"
			// when at least one parameter is present, or with "?" otherwise.
			_Url = this.GetBaseUrl(null);
			// The session token placed here is the same value Control3 compares with the incoming
			// "token" parameter, so only links rendered by this page can trigger actions. With
			// pageno "2" and nothing else set, this gives directory +
			// "listboard.ashx?pageno=2&token=…&_action".
			__actionUrl = GetBaseUrl("_action") + "token=" + CurrentContext.GetSessionToken("adminlistboardactiontoken") + "&_action";
			// Result is reused across calls, so earlier output is removed before new HTML is
			// written.
			StringBuilder result = Result;
			if(result.Length > 0)
			{
				result.Remove(0,result.Length);
			}
			
			// Control1 must run first because Control2 and Control4 read the server URLs, key and
			// vector it stores in application state.
			Control1(result);
			result.Append("\r\n");
			
			// Control2 runs before the action so the session account name exists when addboard
			// reads it.
			Control2(result);
			result.Append("\r\n");
			
			// Actions run before DataPaging1 queries the boards, so the grid already shows the
			// state after the change.
			Control3(result);
			result.Append("\r\n"+@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>示例贴吧 1.5</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/main.js""></script>
<style>
.datagrid th{padding:2px 1px 0 2px;}
.datagrid td{padding-left:2px;}
</style>
</head>
<body>
");
			
			// The account bar is written straight after the opening body tag.
			Control4(result);
			result.Append("\r\n"+@"<table id=""header"">
<tr>
<td><form name=""searchboard"" method=""post"" action=""?""><input type=""text"" name=""keyword"" value=""");
			// The keyword is HTML-encoded because it sits inside a quoted value attribute. A null
			// keyword yields an empty attribute.
			result.Append(HtmlEncode1());
			result.Append(@""" maxlength=""30"" /><button type=""submit"">搜索贴吧</button></form></td>
</tr>
");
			// The breadcrumb back to the full list appears only while a search is active.
			if(!string.IsNullOrEmpty(_requestkeyword))
			{
			
				result.Append(@"<tr><td><a href=""listboard.ashx"" target=""_self"">贴吧列表</a>&gt;&gt;搜索结果</td></tr>");
			
			}
			result.Append(@"
</table>
<div class=""tab"">
<ul>
<li class=""first""></li>
<li><a href=""index.ashx"" target=""_self"">贴吧</a></li>
<li class=""divide"">|</li>
<li><a href=""listalltopic.ashx"" target=""_self"">贴吧看点</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboard.ashx"" target=""_self"">审核贴吧创建</a></li>
<li class=""divide"">|</li>
<li><a href=""checktopic.ashx"" target=""_self"">审核主题</a></li>
<li class=""divide"">|</li>
<li><a href=""checkreply.ashx"" target=""_self"">审核回复</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboardmember.ashx"" target=""_self"">审核会员申请</a></li>
<li class=""divide"">|</li>
<li><a href=""checkboardmanager.ashx"" target=""_self"">审核吧主申请</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""listboard.ashx"" target=""_self"">权限设置</a></li>
<li class=""divide"">|</li>
");
			// The settings tab is added only when the session account id equals 10001. Control4
			// uses the same test for its administrator link.
			if((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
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
			
			// Renders the grid and pager, or the empty or not-found notice.
			DataPaging1(result);
			result.Append("\r\n"+@"
<div id=""message"">
");
			// A successful action's message goes inline inside the message div.
			if(_actionResult && !string.IsNullOrEmpty(_message))
			{
			
				result.Append(@"
提示:");
				result.Append(_message);
				result.Append(@"
");
			
			}
			result.Append("\r\n"+@"</div>
</body>
</html>
");
			// A failed action's message is emitted as a script call to ShowMessageDialog. It comes
			// after the closing html tag, so it runs once the page has loaded.
			if(!(_actionResult) && !string.IsNullOrEmpty(_message))
			{
			
				result.Append(@"
<script>ShowMessageDialog(""提示"",""");
				result.Append(_message);
				result.Append(@""");</script>
");
			
			}
		}
		/// <summary>
		/// Returns the absolute page URL with every current parameter except the one named by key,
		/// ending in "&amp;" so a caller can append "name=value". With pageno "3", order "BoardName
		/// desc" and key "order" it returns directory + "listboard.ashx?pageno=3&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = _directoryPath + "listboard.ashx?";
			
			bool firstparameter = true;
			// pageno is appended as given, while order and keyword are URL-encoded.
			if(key != "pageno" && !string.IsNullOrEmpty(QueryStringpageno))
			{
				firstparameter = false;
				url += "pageno=" + QueryStringpageno;
			}
			if(key != "order" && !string.IsNullOrEmpty(QueryStringorder))
			{
				// The firstparameter flag decides whether a separating "&" is needed before the
				// next pair.
				if(firstparameter)
				{
					firstparameter = false;
					url += "order=" + HttpUtility.UrlEncode(QueryStringorder);
				}
				else
				{
					url += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			if(key != "keyword" && !string.IsNullOrEmpty(_requestkeyword))
			{
				if(firstparameter)
				{
					firstparameter = false;
					url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			// The trailing "&" is added only after at least one pair. Otherwise the URL ends with
			// "?", which is still ready for appending.
			if(!firstparameter)
			{
				url += "&";
			}
			
			return url;
		}
		/// <summary>
		/// Returns a link where the parameter named by key takes the given value and the others
		/// keep their current values. With a null key, nothing is replaced.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			if(_isStaticMode)
			{
				// Static names join the parameter names and values with no separators. For
				// example, key "pageno" and value "4", with order "BoardName asc", keyword "abc"
				// and extension ".htm", give "listboardpageno4orderBoardName+asckeywordabc.htm",
				// since UrlEncode turns spaces into '+'.
				string url1 = "listboard";
				if(key == "pageno")
				{
					url1 = url1 + "pageno" + value;
				}
				else if(!string.IsNullOrEmpty(QueryStringpageno))
				{
					url1 = url1 + "pageno" + QueryStringpageno;
				}
				if(key == "order")
				{
					url1 = url1 + "order" + HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringorder))
				{
					url1 = url1 + "order" + HttpUtility.UrlEncode(QueryStringorder);
				}
				if(key == "keyword")
				{
					url1 = url1 + "keyword" + HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(_requestkeyword))
				{
					url1 = url1 + "keyword" + HttpUtility.UrlEncode(_requestkeyword);
				}
				url1 += _generateFileExtension;
				return url1;
			}
			// Dynamic links are relative, without the directory prefix, and end without a trailing
			// separator. Key "pageno" with value "2" and order "ID desc" gives
			// "listboard.ashx?pageno=2&order=ID+desc".
			string url = "listboard.ashx?";
			
			bool firstparameter = true;
			// An explicit key always replaces the current value, even when the current value is
			// empty.
			if(key == "pageno")
			{
				firstparameter = false;
				url += "pageno=" + value;
			}
			else if(!string.IsNullOrEmpty(QueryStringpageno))
			{
				firstparameter = false;
				url += "pageno=" + QueryStringpageno;
			}
			if(key == "order")
			{
				if(firstparameter)
				{
					firstparameter = false;
					url += "order=" + HttpUtility.UrlEncode(value);
				}
				else
				{
					url += "&order=" + HttpUtility.UrlEncode(value);
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringorder))
			{
				if(firstparameter)
				{
					firstparameter = false;
					url += "order=" + HttpUtility.UrlEncode(QueryStringorder);
				}
				else
				{
					url += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			// Keyword pairs always come last, so the query string keeps the order pageno, order,
			// keyword.
			if(key == "keyword")
			{
				if(firstparameter)
				{
					firstparameter = false;
					url += "keyword=" + HttpUtility.UrlEncode(value);
				}
				else
				{
					url += "&keyword=" + HttpUtility.UrlEncode(value);
				}
			}
			else if(!string.IsNullOrEmpty(_requestkeyword))
			{
				if(firstparameter)
				{
					firstparameter = false;
					url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			
			return url;
		}
		/// <summary>
		/// Fills application-wide server URLs, keys and vectors once. The block is skipped while
		/// "htiebaadminurl" is set, and that value is written last, so an exception partway through
		/// lets a later request retry the whole block.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("htiebaadminurl") == null)
			{
				string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.ToString();
				if(url.IndexOf('?') > -1)
				{
					url = url.Substring(0,url.IndexOf('?'));
				}
				url = url.Substring(0,url.LastIndexOf('/') + 1);
				
				// The configuration file is read only inside this one-time block.
				System.Xml.XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
				// Each server block has two guards. The server URL, key and vector are written
				// only when "adminserverurl" is missing, while the next-client URL is written
				// whenever its own key is missing.
				if(CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("adminserverurl") == null)
					{
						string value = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(value == "")
						{
							value = url + "../";
						}
						else if(value[0] == '/')
						{
							// The text after "://" always has a '/' following the host, because
							// the folder URL ends with '/'. That makes the host slice well
							// defined.
							string hostPart = url.Substring(url.IndexOf("://")+3);
							value = url.Substring(0,url.IndexOf("://")+3) + hostPart.Substring(0,hostPart.IndexOf('/')) + value;
						}
						else if(value.IndexOf("://") < 0)
						{
							value = url + "../" + value;
						}
						System.Web.HttpContext.Current.Application["adminserverurl"] = value;
						// This key, and the vector stored below, are what Control2 passes to the
						// AES calls on the admin login cookie.
						System.Web.HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				// Same resolution and guard pattern for the user server. Its URL feeds the
				// user-list link in Control4.
				if(CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("userserverurl") == null)
					{
						string value = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(value == "")
						{
							value = url + "../";
						}
						else if(value[0] == '/')
						{
							string hostPart = url.Substring(url.IndexOf("://")+3);
							value = url.Substring(0,url.IndexOf("://")+3) + hostPart.Substring(0,hostPart.IndexOf('/')) + value;
						}
						else if(value.IndexOf("://") < 0)
						{
							value = url + "../" + value;
						}
						System.Web.HttpContext.Current.Application["userserverurl"] = value;
						System.Web.HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						System.Web.HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					System.Web.HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}

				// The advertisement server only needs a URL, which Control4 uses for its dialog
				// link.
				if(CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					string value = configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(value == "")
					{
						value = url + "../";
					}
					else if(value[0] == '/')
					{
						string hostPart = url.Substring(url.IndexOf("://")+3);
						value = url.Substring(0,url.IndexOf("://")+3) + hostPart.Substring(0,hostPart.IndexOf('/')) + value;
					}
					else if(value.IndexOf("://") < 0)
					{
						value = url + "../" + value;
					}
					System.Web.HttpContext.Current.Application["advertisementserverurl"] = value;
				}

				// The front-end site URL defaults to the parent of this admin folder.
				if(CurrentContext.GetApplication("htiebaurl") == null)
				{
					System.Web.HttpContext.Current.Application["htiebaurl"] = url + "../";
				}
				// Written last as the completion marker that the outer guard checks.
				System.Web.HttpContext.Current.Application["htiebaadminurl"] = url;
			}
		}

		/// <summary>
		/// Makes sure the session has an admin account. With no session id, the code either
		/// rebuilds the session from the "adminserveraccount" cookie through a relogin call, or
		/// redirects to the admin server's login page with a backurl pointing at this page.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data") != null)
				{
					try
					{
						// The cookie's "data" value is decrypted with the admin server key and
						// vector that Control1 cached.
						string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						// The decrypted account data has a comma and the current time appended, is
						// encrypted again, and is sent as the relogin request's data parameter.
						string reloginData = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						// The relogin call passes 10000 and UTF-8 to the request helper as given.
						// An empty reply means the relogin was refused.
						string reloginResult =LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data="+reloginData,10000,Encoding.UTF8);
						// A non-empty reply's first comma field becomes the session account id, so
						// a reply of "25,x" stores 25. The account name is the first non-empty
						// comma field of the decrypted cookie data.
						if(reloginResult != "")
						{
							System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(',')[0]);
							System.Web.HttpContext.Current.Session["adminserveraccountname"] =  accountData.Split(new char[] {','},StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else
						{
							// A refused relogin overwrites the cookie with an empty one under the
							// application path, so the next request does not retry with the same
							// data.
							HttpCookie cookie = new HttpCookie("adminserveraccount"); 
							cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath; 
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							System.Web.HttpContext.Current.Response.Cookies.Add(cookie);  

							// Trailing '?' and '&' are trimmed so the back URL ends cleanly.
							// "admin/listboard.ashx?pageno=2&" becomes
							// "admin/listboard.ashx?pageno=2", which is then prefixed with the
							// admin site URL and URL-encoded.
							string backUrl = _Url.TrimEnd('?').TrimEnd('&');
							System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
						}
					}
					catch
					{
						// Any exception while decrypting, requesting or parsing ends the same way
						// as a refused relogin: the cookie is cleared and the browser is
						// redirected to login.
						HttpCookie cookie = new HttpCookie("adminserveraccount"); 
						cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath; 
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						System.Web.HttpContext.Current.Response.Cookies.Add(cookie);  

						string backUrl = _Url.TrimEnd('?').TrimEnd('&');
						System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
					}
				}
				else
				{
					// With neither a session nor a cookie, the browser goes straight to the login
					// page.
					string backUrl = _Url.TrimEnd('?').TrimEnd('&');
					System.Web.HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaadminurl") + backUrl));
				}
			}
		}

		/// <summary>
		/// Runs at most one BLL action per request, based on QueryString_action. Each case stores
		/// the action's boolean result in _actionResult and its text in _message through the ref
		/// parameter.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			// When the query "token" differs from the session token, the method returns early.
			// _actionResult then stays false and _message stays null, so Load shows nothing.
			if (HttpContext.Current.Request.QueryString["token"] != CurrentContext.GetSessionToken("adminlistboardactiontoken"))
			{
				return;
			}
			switch (QueryString_action)
			{
				case "addboard":
					// The new board names come from the posted Formboardname values joined with
					// commas, and the creator is the session account name.
					this._actionResult = TieBa.BLL.Action.AddBoard(ref this._message,CurrentContext.GetSessionString("adminserveraccountname"),Text.Join(Formboardname,","));
					break;
				case "openboard":
					this._actionResult = TieBa.BLL.Action.OpenBoard(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboard":
					this._actionResult = TieBa.BLL.Action.CloseBoard(ref this._message,int.Parse(QueryString_id));
					break;
				case "passboard":
					// A single id in the query passes one board. Otherwise the posted Formid
					// values are converted and passed as a batch.
					if(QueryString_id != null)
					{
						this._actionResult = TieBa.BLL.Action.PassBoard(ref this._message,int.Parse(QueryString_id));
						
					}
					else
					{
						this._actionResult = TieBa.BLL.Action.PassBoard(ref this._message,Convert.ToInt(Formid));
					}
					break;
				case "unpassboard":
					// Same single-or-batch choice as passboard.
					if(QueryString_id != null)
					{
						this._actionResult = TieBa.BLL.Action.UnPassBoard(ref this._message,int.Parse(QueryString_id));
						
					}
					else
					{
						this._actionResult = TieBa.BLL.Action.UnPassBoard(ref this._message,Convert.ToInt(Formid));
					}
					break;
				// From here, each open/close pair sets or clears one per-board flag by id. The
				// grid cells link to the opposite case of each flag's current value, so every
				// click toggles it.
				case "openboardchecktopic":
					this._actionResult = TieBa.BLL.Action.OpenBoardCheckTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardchecktopic":
					this._actionResult = TieBa.BLL.Action.CloseBoardCheckTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardcheckreply":
					this._actionResult = TieBa.BLL.Action.OpenBoardCheckReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardcheckreply":
					this._actionResult = TieBa.BLL.Action.CloseBoardCheckReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardapplymanager":
					this._actionResult = TieBa.BLL.Action.OpenBoardApplyManager(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardapplymanager":
					this._actionResult = TieBa.BLL.Action.CloseBoardApplyManager(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardguestaddtopic":
					this._actionResult = TieBa.BLL.Action.OpenBoardGuestAddTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardguestaddtopic":
					this._actionResult = TieBa.BLL.Action.CloseBoardGuestAddTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardguestaddreply":
					this._actionResult = TieBa.BLL.Action.OpenBoardGuestAddReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardguestaddreply":
					this._actionResult = TieBa.BLL.Action.CloseBoardGuestAddReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardguestuploadfile":
					this._actionResult = TieBa.BLL.Action.OpenBoardGuestUploadFile(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardguestuploadfile":
					this._actionResult = TieBa.BLL.Action.CloseBoardGuestUploadFile(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardguestviewmember":
					this._actionResult = TieBa.BLL.Action.OpenBoardGuestViewMember(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardguestviewmember":
					this._actionResult = TieBa.BLL.Action.CloseBoardGuestViewMember(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardguestviewtopic":
					this._actionResult = TieBa.BLL.Action.OpenBoardGuestViewTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardguestviewtopic":
					this._actionResult = TieBa.BLL.Action.CloseBoardGuestViewTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardguestviewreply":
					this._actionResult = TieBa.BLL.Action.OpenBoardGuestViewReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardguestviewreply":
					this._actionResult = TieBa.BLL.Action.CloseBoardGuestViewReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboarduseraddtopic":
					this._actionResult = TieBa.BLL.Action.OpenBoardUserAddTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboarduseraddtopic":
					this._actionResult = TieBa.BLL.Action.CloseBoardUserAddTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboarduseraddreply":
					this._actionResult = TieBa.BLL.Action.OpenBoardUserAddReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboarduseraddreply":
					this._actionResult = TieBa.BLL.Action.CloseBoardUserAddReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboarduseruploadfile":
					this._actionResult = TieBa.BLL.Action.OpenBoardUserUploadFile(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboarduseruploadfile":
					this._actionResult = TieBa.BLL.Action.CloseBoardUserUploadFile(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboarduserviewmember":
					this._actionResult = TieBa.BLL.Action.OpenBoardUserViewMember(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboarduserviewmember":
					this._actionResult = TieBa.BLL.Action.CloseBoardUserViewMember(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboarduserviewtopic":
					this._actionResult = TieBa.BLL.Action.OpenBoardUserViewTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboarduserviewtopic":
					this._actionResult = TieBa.BLL.Action.CloseBoardUserViewTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboarduserviewreply":
					this._actionResult = TieBa.BLL.Action.OpenBoardUserViewReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboarduserviewreply":
					this._actionResult = TieBa.BLL.Action.CloseBoardUserViewReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardmemberaddtopic":
					this._actionResult = TieBa.BLL.Action.OpenBoardMemberAddTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardmemberaddtopic":
					this._actionResult = TieBa.BLL.Action.CloseBoardMemberAddTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardmemberaddreply":
					this._actionResult = TieBa.BLL.Action.OpenBoardMemberAddReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardmemberaddreply":
					this._actionResult = TieBa.BLL.Action.CloseBoardMemberAddReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardmemberuploadfile":
					this._actionResult = TieBa.BLL.Action.OpenBoardMemberUploadFile(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardmemberuploadfile":
					this._actionResult = TieBa.BLL.Action.CloseBoardMemberUploadFile(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardmemberviewmember":
					this._actionResult = TieBa.BLL.Action.OpenBoardMemberViewMember(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardmemberviewmember":
					this._actionResult = TieBa.BLL.Action.CloseBoardMemberViewMember(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardmemberviewtopic":
					this._actionResult = TieBa.BLL.Action.OpenBoardMemberViewTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardmemberviewtopic":
					this._actionResult = TieBa.BLL.Action.CloseBoardMemberViewTopic(ref this._message,int.Parse(QueryString_id));
					break;
				case "openboardmemberviewreply":
					this._actionResult = TieBa.BLL.Action.OpenBoardMemberViewReply(ref this._message,int.Parse(QueryString_id));
					break;
				case "closeboardmemberviewreply":
					this._actionResult = TieBa.BLL.Action.CloseBoardMemberViewReply(ref this._message,int.Parse(QueryString_id));
					break;
				// Recommend and cancel-recommend take the board id from the query like the flag
				// cases.
				case "recommendboard":
					this._actionResult = TieBa.BLL.Action.RecommendBoard(ref this._message,int.Parse(QueryString_id));
					break;
				case "cancelrecommendboard":
					this._actionResult = TieBa.BLL.Action.CancelRecommendBoard(ref this._message,int.Parse(QueryString_id));
					break;
				// The grid form's action URL ends in this case name, so posting that form reaches
				// this branch with whatever _id the URL carries.
				case "deleteboard":
					this._actionResult = TieBa.BLL.Action.DeleteBoard(ref this._message,int.Parse(QueryString_id));
					break;
			}
		}

		/// <summary>
		/// Writes the top account bar with the session account name and links to the advertisement,
		/// administrator and user lists. These links open in dialogs using the URLs Control1
		/// cached, and the bar also holds password-change and exit links.
		/// </summary>
		private void Control4(StringBuilder result)
		{
			result.Append(@"<div id=""accountbar"">
<b>");
			result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append(@"</b>|<a href=""../index.ashx"" target=""_blank"">贴吧首页</a>|<a href=""#"" onclick=""ShowUrlDialog('广告','");
			result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
			result.Append(@"admin/listadvertisement.ashx');"">广告</a>");
			// The administrator list link appears only for session account id 10001, matching the
			// settings tab test in Load.
			if((int)CurrentContext.GetSession("adminserveraccountid") == 10001)
			{
			
				result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('管理员','");
				result.Append( CurrentContext.GetApplicationString("adminserverurl"));
				result.Append(@"admin/listaccount.ashx');"">管理员</a>");
			
			}
			result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('用户','");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append(@"admin/listaccount.ashx');"">用户</a>|<a href=""");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append(@"updateaccountpassword.ashx?backurl=");
			// The password page receives this page's full absolute URL as backurl, so it can
			// return here afterwards.
			result.Append(UrlEncode1());
			result.Append(@""" target=""_top"">修改密码</a>|<a href=""");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append(@"login.ashx?_action=exit&backurl=");
			// The exit link carries the same back URL, so the user returns to this page after
			// logging in again.
			result.Append(UrlEncode2());
			result.Append(@""" target=""_top"">退出</a>
&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=""http://www.forum-vendor.example"" target=""_blank"">示例软件</a>
</div>");
		}
		/// <summary>
		/// Builds the absolute URL of this page and URL-encodes it as a whole, so its own '?' and
		/// '&amp;' do not split the outer query string. UrlEncode2 builds the same value.
		/// </summary>
		private string UrlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			result.Append(_Url.TrimEnd('?').TrimEnd('&'));
			return HttpUtility.UrlEncode(result.ToString());
		}
		private string UrlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(CurrentContext.GetApplicationString("htiebaadminurl"));
			result.Append(_Url.TrimEnd('?').TrimEnd('&'));
			return HttpUtility.UrlEncode(result.ToString());
		}
		/// <summary>
		/// Appending a null keyword adds nothing, so the result is an empty string rather than
		/// null.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(result.ToString());
		}

		/// <summary>
		/// Queries one page of boards, renders the grid with its sort header and pager, or a notice
		/// when there are no rows, and then disposes the paging object. The row and pager helpers
		/// must run inside this method, because they read _dataPaging1.
		/// </summary>
		private void DataPaging1(StringBuilder result)
		{
			// An order that IsOrderClause rejects is dropped, so the query falls back to "ID asc".
			// The rejected text is still carried along in links.
			string order = (QueryStringorder != null && IsOrderClause(QueryStringorder)) ? QueryStringorder : null;
			// The keyword is trimmed before searching, each page holds 10 rows, and a missing
			// pageno means page 1.
			_dataPaging1 = Utility.GetBoardPaging(true,_requestkeyword==null?null:_requestkeyword.Trim(),order==null?"ID asc":order,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			_dataPaging1Order = "ID asc";
			if(order != null)
			{
				_dataPaging1Order = order.ToString();
				// Validated text contains only letters, digits, underscores, spaces and commas, so
				// decoding leaves it unchanged.
				_dataPaging1Order = HttpUtility.UrlDecode(_dataPaging1Order);
			}
			if(!string.IsNullOrEmpty(_dataPaging1Order))
			{
				// Only the first sort term drives the header. "BoardName desc,ID asc" gives column
				// "boardname" and descending, while "BoardName" alone counts as ascending. The
				// direction test is case-sensitive, so "BoardName ASC" counts as descending.
				String[] arrayOrder = _dataPaging1Order.ToString().Split(',')[0].Split(' ');
				_dataPaging1OrderColumnName = arrayOrder[0].ToLower();
				_dataPaging1OrderIsAsc = arrayOrder.Length == 1 || arrayOrder[1]=="asc";

			}
			// The grid and pager are rendered only when the query returned rows.
			if(_dataPaging1 != null && _dataPaging1.RowsCount > 0)
			{
			
				result.Append(@"
<div class=""datagrid"">
<form name=""list"" method=""post"" action=""");
				result.Append(__actionUrl);
				result.Append(@"=deleteboard"">
<table cellspacing=""0"" width=""100%"">
<thead>
<tr>
<th>");
				// Exactly one of the three header branches runs. Ascending links to "BoardName
				// desc" with ▲, descending links to "BoardName" with ▼, and any other sort column
				// links to "BoardName asc" with no arrow.
				if(_dataPaging1OrderColumnName == "boardname" && _dataPaging1OrderIsAsc)
				{
				
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","BoardName desc"));
					result.Append(@""">贴吧名称▲</a>");
				
				}
				if(_dataPaging1OrderColumnName == "boardname" && !(_dataPaging1OrderIsAsc))
				{
				
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","BoardName"));
					result.Append(@""">贴吧名称▼</a>");
				
				}
				if(_dataPaging1OrderColumnName != "boardname")
				{
				
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","BoardName asc"));
					result.Append(@""">贴吧名称</a>");
				
				}
				result.Append(@"</th>
<th width=""60"">匿名看会员</th>
<th width=""40"">看主题</th>
<th width=""40"">看贴</th>
<th width=""40"">发贴</th>
<th width=""40"">回复</th>
<th width=""40"">上传</th>
<th width=""60"">用户看会员</th>
<th width=""40"">看题</th>
<th width=""40"">看贴</th>
<th width=""40"">发贴</th>
<th width=""40"">回复</th>
<th width=""40"">上传</th>
<th width=""60"">会员看会员</th>
<th width=""40"">看题</th>
<th width=""40"">看贴</th>
<th width=""40"">发贴</th>
<th width=""40"">回复</th>
<th width=""40"">上传</th>
</tr>
</thead>
<tbody>
");
				// The row index must be reset, because the row helpers read it as a field.
				_dataPaging1Rows1RowIndex = 0;
				// Each pass renders up to two rows: a plain row, then a row with the "thread_alt"
				// class, which alternates the styling. With 3 rows, the first pass renders indexes
				// 0 and 1, and the second renders index 2 and skips the alternate row.
				while(_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
				{
					result.Append("\r\n");
					DataPaging1Rows1Row1(result);
					// The index is advanced right after each row so the next helper call reads the
					// following row.
					_dataPaging1Rows1RowIndex++;
					result.Append("\r\n");
					if(_dataPaging1.Value.Rows.Count > _dataPaging1Rows1RowIndex)
					{
					
						DataPaging1Rows1Row2(result);
						_dataPaging1Rows1RowIndex++;
					
					}
					result.Append("\r\n");
				}
				result.Append(@"
</tbody>
</table>
</form>
");
				
				// The pager sits after the table, inside the datagrid div.
				DataPaging1PagingNo1(result);
				result.Append("\r\n"+@"</div>
");
				result.Append("\r\n");
			
			}
			else
			{
			
				result.Append(@"
<p class=""tip"">
");
				// Without a search, the notice says there are no boards yet. With a search, it
				// names the HTML-encoded keyword that found nothing.
				if(string.IsNullOrEmpty(_requestkeyword))
				{
				
					result.Append(@"
暂时还没有贴吧
");
				
				}
				result.Append(@"
");
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
				
					result.Append(@"
没有找到“");
					result.Append(HtmlEncode8());
					result.Append(@"”相关的贴吧
");
				
				}
				result.Append("\r\n"+@"</p>
");
			}
			// The paging object is released here, which is why the Dispose methods usually find
			// the field already null.
			if(_dataPaging1 != null)
			{
				_dataPaging1.Dispose();
				_dataPaging1 = null;
			}
		}
		/// <summary>
		/// Accepts a sort clause only if every comma-separated part has one or two space-separated
		/// words. The first word may contain only letters, digits and underscores, and the second
		/// must be "asc" or "desc" in any case. "BoardName desc,ID" passes, while "ID asc x",
		/// "Board-Name", an empty string and "ID," all fail.
		/// </summary>
		private static bool IsOrderClause(string order)
		{
			foreach(string part in order.Split(','))
			{
				string[] words = part.Split(new char[] {' '},StringSplitOptions.RemoveEmptyEntries);
				// An empty part, such as the one after a trailing comma, has zero words and fails
				// here.
				if(words.Length == 0 || words.Length > 2)
				{
					return false;
				}
				foreach(char c in words[0])
				{
					if(!char.IsLetterOrDigit(c) && c != '_')
					{
						return false;
					}
				}
				if(words.Length == 2 && !string.Equals(words[1],"asc",StringComparison.OrdinalIgnoreCase) && !string.Equals(words[1],"desc",StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Renders the current row as a title cell followed by 18 flag cells: six each for guest,
		/// user and member, matching the header order. For each flag the two tests are
		/// complementary, so exactly one cell is written. It shows √ with a close link when the
		/// flag is set, or × with an open link when it is not.
		/// </summary>
		private void DataPaging1Rows1Row1(StringBuilder result)
		{
			result.Append(@"
<tr>
<td class=""title"">
");
			// A board with a positive ReplyCount gets a name link that calls ListTopic with its id
			// and name. A count of zero shows the plain name, and a negative count shows neither,
			// leaving the title cell empty.
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"]) > 0)
			{
			
				result.Append(@"<a href=""#"" onclick=""ListTopic(");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@",'");
				// The name sits inside a JavaScript string inside an HTML attribute. It is
				// therefore JavaScript-escaped first and then HTML-escaped, because the browser
				// decodes the attribute before the script reads the string.
				result.Append(HtmlEncode2());
				result.Append(@"');return false;"">");
				result.Append(HtmlEncode3());
				result.Append(@"</a>");
			
			}
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"]) == 0)
			{
				result.Append(HtmlEncode4());
			}
			result.Append(@"
</td>
");
			// The first cell of each permission group is right-aligned, which lines it up under
			// its wider group header.
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewMember"]))
			{
			
				result.Append(@"<td align=""right"" class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewMember"])))
			{
			
				result.Append(@"<td align=""right"" class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestUploadFile"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestUploadFile"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewMember"]))
			{
			
				result.Append(@"<td align=""right"" class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduserviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewMember"])))
			{
			
				result.Append(@"<td align=""right"" class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduserviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduserviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduserviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduserviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduserviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduseraddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduseraddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduseraddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduseraddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserUploadFile"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduseruploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserUploadFile"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduseruploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewMember"]))
			{
			
				result.Append(@"<td align=""right"" class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewMember"])))
			{
			
				result.Append(@"<td align=""right"" class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberUploadFile"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberUploadFile"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			// Each row ends by closing its tr element.
			result.Append("\r\n</tr>\r\n");
		}
		/// <summary>
		/// Escapes the board name for use as a JavaScript string inside an onclick attribute.
		/// HtmlEncode5 does the same for alternate rows.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
			return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(result.ToString()));
		}
		/// <summary>
		/// HTML-encodes the board name for the link text. HtmlEncode4, HtmlEncode6 and HtmlEncode7
		/// return the same value for the other title cases.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		private string HtmlEncode4()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Same cells as DataPaging1Rows1Row1, but the row carries the "thread_alt" class and its
		/// name encoding comes from HtmlEncode5, HtmlEncode6 and HtmlEncode7.
		/// </summary>
		private void DataPaging1Rows1Row2(StringBuilder result)
		{
			result.Append(@"
<tr class=""thread_alt"">
<td class=""title"">
");
			// Alternate rows follow the same ReplyCount rule: positive counts get a ListTopic
			// link, zero gives plain text, and negative leaves the cell empty.
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"]) > 0)
			{
			
				result.Append(@"<a href=""#"" onclick=""ListTopic(");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@",'");
				result.Append(HtmlEncode5());
				result.Append(@"');return false;"">");
				result.Append(HtmlEncode6());
				result.Append(@"</a>");
			
			}
			result.Append("\r\n");
			if(System.Convert.ToInt32(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ReplyCount"]) == 0)
			{
				result.Append(HtmlEncode7());
			}
			result.Append(@"
</td>
");
			// The flag cells repeat the toggle pattern of the plain row: each set flag links to
			// its close action and each unset flag to its open action.
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewMember"]))
			{
			
				result.Append(@"<td align=""right"" class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewMember"])))
			{
			
				result.Append(@"<td align=""right"" class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestViewReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestAddReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestUploadFile"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardguestuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableGuestUploadFile"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardguestuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewMember"]))
			{
			
				result.Append(@"<td align=""right"" class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduserviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewMember"])))
			{
			
				result.Append(@"<td align=""right"" class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduserviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduserviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduserviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduserviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserViewReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduserviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduseraddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduseraddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduseraddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserAddReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduseraddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserUploadFile"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboarduseruploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableUserUploadFile"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboarduseruploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewMember"]))
			{
			
				result.Append(@"<td align=""right"" class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewMember"])))
			{
			
				result.Append(@"<td align=""right"" class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberviewmember&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberviewtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberViewReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberviewreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddTopic"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddTopic"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberaddtopic&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddReply"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberAddReply"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberaddreply&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberUploadFile"]))
			{
			
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=closeboardmemberuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n");
			if(!(Convert.ToBool(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["EnableMemberUploadFile"])))
			{
			
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(__actionUrl);
				result.Append(@"=openboardmemberuploadfile&_id=");
				result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["ID"].ToString());
				result.Append(@""">修改</a></td>");
			
			}
			result.Append("\r\n</tr>\r\n");
		}
		private string HtmlEncode5()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
			return HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(result.ToString()));
		}
		private string HtmlEncode6()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		private string HtmlEncode7()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging1.Value.Rows[_dataPaging1Rows1RowIndex]["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		/// <summary>
		/// Picks a window of at most ten page numbers around the current page, then renders
		/// first/previous links, the numbered links, the current page, and next/last links. With 8
		/// pages the window is 1 to 8. With 20 pages: page 3 gives 1 to 10, page 12 gives 8 to 17,
		/// and pages 15 or 17 give 11 to 20.
		/// </summary>
		private void DataPaging1PagingNo1(StringBuilder result)
		{
			if(_dataPaging1.PageCount > 10)
			{
				// Pages 1 through 5 keep the window at 1 to 10, so the current page is never
				// pushed past the left edge.
				if(_dataPaging1.PageNo > 5)
				{
					// When five pages beyond the current one still fall short of the end, the
					// window starts four pages back. Otherwise it is pinned to the last ten pages.
					if(_dataPaging1.PageNo + 5 < _dataPaging1.PageCount)
					{
						_dataPaging1PagingNo1BeginNo = _dataPaging1.PageNo - 4;
						_dataPaging1PagingNo1EndNo = _dataPaging1PagingNo1BeginNo + 9;
					}
					else
					{
						_dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
						_dataPaging1PagingNo1BeginNo = _dataPaging1PagingNo1EndNo - 9;
					}
				}
				else
				{
					_dataPaging1PagingNo1BeginNo = 1;
					_dataPaging1PagingNo1EndNo = 10;
				}
			}
			else
			{
				_dataPaging1PagingNo1BeginNo = 1;
				_dataPaging1PagingNo1EndNo = _dataPaging1.PageCount;
			}
			
			// A single page needs no pager, so nothing is written.
			if(_dataPaging1.PageCount > 1)
			{
			
				result.Append(@"
<div class=""pager"">
");
				// First and previous links appear only when there are more than ten pages and the
				// current page is not the first.
				if(_dataPaging1.PageNo != 1 && _dataPaging1.PageCount > 10)
				{
				
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno","1"));
					result.Append(@""">首页</a><a href=""");
					result.Append(GetUrl("pageno",_dataPaging1.PrevPageNo.ToString()));
					result.Append(@""">上一页</a>");
				
				}
				result.Append("\r\n");
				_dataPaging1PagingNo1PL1No = _dataPaging1PagingNo1BeginNo;
				// Links run from the window start up to the page before the current one. The
				// current page is then shown as a plain span.
				while(_dataPaging1PagingNo1PL1No < _dataPaging1.PageNo)
				{
				
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno",_dataPaging1PagingNo1PL1No.ToString()));
					result.Append(@""">");
					result.Append(_dataPaging1PagingNo1PL1No.ToString());
					result.Append(@"</a>");
					_dataPaging1PagingNo1PL1No++;
				
				}
				result.Append(@"<span class=""current"">");
				result.Append(_dataPaging1.PageNo.ToString());
				result.Append(@"</span>");
				_dataPaging1PagingNo1PR1No = _dataPaging1.PageNo + 1;
				// Links continue from the page after the current one through the window end.
				while(_dataPaging1PagingNo1PR1No <= _dataPaging1PagingNo1EndNo)
				{
				
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno",_dataPaging1PagingNo1PR1No.ToString()));
					result.Append(@""">");
					result.Append(_dataPaging1PagingNo1PR1No.ToString());
					result.Append(@"</a>");
					_dataPaging1PagingNo1PR1No++;
				
				}
				result.Append("\r\n");
				// Next and last links appear only when there are more than ten pages and the
				// current page is not the last.
				if(_dataPaging1.PageCount != _dataPaging1.PageNo && _dataPaging1.PageCount > 10)
				{
				
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno",_dataPaging1.NextPageNo.ToString()));
					result.Append(@""">下一页</a><a href=""");
					result.Append(GetUrl("pageno",_dataPaging1.PageCount.ToString()));
					result.Append(@""">尾页</a>");
				
				}
				result.Append("\r\n"+@"</div>
");
			}
		}
		/// <summary>
		/// HTML-encodes the keyword for the not-found notice, giving the same result as
		/// HtmlEncode1.
		/// </summary>
		private string HtmlEncode8()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(result.ToString());
		}
	}
}
