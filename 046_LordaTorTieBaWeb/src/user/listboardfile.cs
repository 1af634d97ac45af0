/*
 * Builds the HTML for a user page that lists, uploads and deletes files in one board's upload
 * folder. A caller fills the public query and form fields, then calls GenerateActivePage or
 * GenerateStaticPage; both run Load, which clears and refills the shared Result buffer. Load
 * caches server URLs in application state, restores or demands a login, and checks the board and
 * the user's manager rights before rendering. Rendering runs any requested upload or delete first,
 * so the listing that follows already shows its effect, then writes sort links, capacity, the
 * folder entries and a toolbar. Rows and tables fetched along the way are held in fields and
 * released after use or by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.WebUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;

namespace LordaTor.TieBa.Web.user
{
	/// <summary>
	/// Each instance renders one page per Generate call; the query and form fields must be set
	/// before that call, because Load and everything below it read them directly instead of taking
	/// parameters.
	/// </summary>
	public class listboardfile : IDisposable
	{
		/// <summary>
		/// Output buffer shared by every rendering method; Load empties it at the start of each
		/// run, so one instance can be reused, and callers get this same object back rather than a
		/// copy.
		/// </summary>
		public StringBuilder Result = new StringBuilder(18936);

		/// <summary>
		/// Board ID from the query string; Load redirects away when it is null or blank, and
		/// DataRow1 and Control3 pass it through int.Parse, so a non-numeric value throws there.
		/// </summary>
		public string QueryStringboardid;
		/// <summary>
		/// Folder path relative to the board's upload root; null, empty or "/" all mean the root,
		/// and BeginReadTop1 normalises it to end with "/".
		/// </summary>
		public string QueryStringpath;
		/// <summary>
		/// Selects the action run by Control3: "uploadboardfile" or "deleteboardfile"; any other
		/// value, or null, only lists the folder.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Extension filter passed unchanged to the directory listing and kept in every generated
		/// URL.
		/// </summary>
		public string QueryStringextensions;
		/// <summary>
		/// Sort order such as "name desc"; only its first comma-separated clause is parsed for the
		/// sort links, though the full text goes to the listing call.
		/// </summary>
		public string QueryStringreadtop1order;
		/// <summary>
		/// Values of the "originalname" checkbox; whether Text.Join over them returns non-null
		/// decides the keep-original-name flag for uploads and whether the checkbox is rendered
		/// checked.
		/// </summary>
		public string[] Formoriginalname;
		/// <summary>
		/// Names ticked in the listing's "name" checkboxes, handed to the delete action; folders
		/// arrive with a trailing "/" and files without it.
		/// </summary>
		public string[] Formname;

		private string _sitePath;
		private string _physicalSitePath;
		private string _virtualDirectoryPath;
		private string _physicalVirtualDirectoryPath;
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		private string _physicalDirectoryPath;
		/// <summary>
		/// True only inside GenerateStaticPage; it switches GetUrl from query-string links to flat
		/// file names.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Base URL with every current parameter except path, ending in "path", so appending "="
		/// and an encoded folder gives a navigation link.
		/// </summary>
		private string _pathUrl;
		/// <summary>
		/// Base URL ending in "_action"; the toolbar buttons append "=uploadboardfile" or
		/// "=deleteboardfile" to it as the form target.
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Base URL with every current parameter; Control2 uses it, trimmed, as the return address
		/// after login.
		/// </summary>
		private string _Url;
		private DataRow _dataRow1;
		private DataRow _dataRow2;
		/// <summary>
		/// Board creation date; BeginReadTop1 reads its year, month and day to build the upload
		/// root path.
		/// </summary>
		private DateTime? _dateFormat1;
		/// <summary>
		/// Directory listing for the current folder; rows carry name, path, isfile, extension,
		/// creationtime and length columns, as read by the row renderer.
		/// </summary>
		private DataTable _readTop1;
		/// <summary>
		/// Web path of the board's upload root after prefix resolution; file links are this plus
		/// each row's path.
		/// </summary>
		private string _readTop1RootPath;
		private string _readTop1PhysicalRootPath;
		/// <summary>
		/// Current folder relative to the root, either empty or ending with "/".
		/// </summary>
		private string _readTop1Path;
		private string _readTop1PhysicalPath;
		/// <summary>
		/// Parent of the current folder, either empty or ending with "/", used by the "up one
		/// level" link.
		/// </summary>
		private string _readTop1ParentPath;
		private string _readTop1PhysicalParentPath;
		private string _readTop1Order;
		/// <summary>
		/// Lower-cased column from the sort order; it stays null when no order is given, which
		/// makes every sort link an ascending one.
		/// </summary>
		private string _readTop1OrderColumnName;
		private bool _readTop1OrderIsAsc;
		private DataRow _dataRow3;
		/// <summary>
		/// Index of the listing row being rendered; the row renderer and UrlEncode2/3 read it
		/// instead of taking a parameter, so it must be set before they are called.
		/// </summary>
		private int _readTop1Rows1RowIndex;
		/// <summary>
		/// Marks that an extension group already produced an icon for the current row, so later
		/// groups and the generic fallback are skipped.
		/// </summary>
		private bool _choose1IsBreak;
		private DataRow _dataRow4;
		/// <summary>
		/// Outcome of the upload or delete; it picks how _message is shown: inline text on success,
		/// a script dialog on failure.
		/// </summary>
		private bool _actionResult;
		//定义的目的是为了可以快速修改返回信息
		private string _message;


		/// <summary>
		/// Stores the web and physical forms of the site, virtual directory, application and
		/// current directory; BeginReadTop1 chooses among these pairs by the first character of the
		/// root path.
		/// </summary>
		public listboardfile(
			string sitePath,
			string physicalSitePath,
			string virtualDirectoryPath,
			string physicalVirtualDirectoryPath,
			string applicationPath,
			string physicalApplicationPath,
			string directoryPath,
			string physicalDirectoryPath)
		{
			_sitePath = sitePath;
			_physicalSitePath = physicalSitePath;
			_virtualDirectoryPath = virtualDirectoryPath;
			_physicalVirtualDirectoryPath = physicalVirtualDirectoryPath;
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
			_physicalDirectoryPath = physicalDirectoryPath;
		}
		
		/// <summary>
		/// The finalizer only releases the tables still held; both fields are nulled once rendering
		/// finishes, so this matters only when a run stops partway.
		/// </summary>
		~listboardfile()
		{
			Dispose(false);
		}

		/// <summary>
		/// Disposes the board row's table and the listing table if they are still set, then clears
		/// the fields so a second call does nothing; isDisposing does not change the behaviour.
		/// </summary>
		protected virtual void Dispose (bool isDisposing)
		{
			if (_dataRow1 != null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			if (_readTop1 != null)
			{
				_readTop1.Dispose();
				_readTop1 = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Suppresses the finalizer because the tables are already released.
			GC.SuppressFinalize(this);
		}
	

		//显示动态页面代码
		public StringBuilder GenerateActivePage()
		{
			// Dynamic mode makes GetUrl return "listboardfile.ashx?..." links.
			_isStaticMode = false;
			Load();
			return Result;
		}

		//显示静态页面代码
		public StringBuilder GenerateStaticPage(out string fileName, string extension)
		{
			_isStaticMode = true;
			//生成静态页面扩展名
			_generateFileExtension = extension;
			// The file name is computed after Load, so it reflects the query fields exactly as
			// rendering saw them.
			Load();
			//文件名有默认格式的静态文件名
			fileName = GetUrl(null, null);
			return Result;
		}

		//解释用户的请求
		private void Load()
		{
			//生成基础Url
			_Url = GetBaseUrl(null);
			//生成_action地址
            __actionUrl = GetBaseUrl("_action") + "_action";
            // The three base URLs are built before Control2, which needs _Url to build the login
            // return address.
            _pathUrl = GetBaseUrl("path") + "path";
			//清空本次生成的Html代码
			StringBuilder result = Result;
			// Result is shared across runs, so earlier output is removed before this run writes
			// anything.
			if (result.Length > 0)
			{
				result.Remove(0,result.Length);
			}

			//屏蔽服务器名称
			Control1(result);
			result.Append("\r\n");

			//先验证当前用户的身分
			Control2(result);
			result.Append("\r\n");
			//如果缺少参数:版块ID，则关闭窗体
			if (HttpContext.Current.Session["userserveraccountid"] == null || QueryStringboardid==null || QueryStringboardid.Trim()=="")
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				result.Append("\r\n");
			}
			result.Append("\r\n");
			// Everything else, including the action and the HTML, is produced inside DataRow1.
			DataRow1(result);
			result.Append("\r\n");
		}
		
		//输出：GetBaseUrl 生成BaseUrl
		private string GetBaseUrl(string key)
		{
			// Starts from the current directory's handler URL; each non-empty parameter except the
			// one named by key is appended, the first without "&" and later ones with it.
			string url = _directoryPath + "listboardfile.ashx?";
			bool isfirst =true;
			// boardid is appended raw, unlike the other parameters, which are URL-encoded.
			if(key!="boardid" && !string.IsNullOrEmpty(QueryStringboardid))
			{
				isfirst =false;
				url = url +"boardid="+ QueryStringboardid;
			}
			if(key!="path" && !string.IsNullOrEmpty(QueryStringpath))
			{
				if(isfirst)
				{
					isfirst =false;
					url = url +"path="+ HttpUtility.UrlEncode(QueryStringpath);
				}else
				{
					url = url +"&path="+ HttpUtility.UrlEncode(QueryStringpath);
				}
			}
			if(key!="extensions" && !string.IsNullOrEmpty(QueryStringextensions))
			{
				if(isfirst)
				{
					isfirst =false;
					url = url +"extensions="+ HttpUtility.UrlEncode(QueryStringextensions);
				}else
				{
					url = url +"&extensions="+ HttpUtility.UrlEncode(QueryStringextensions);
				}
			}
			if(key!="readtop1order" && !string.IsNullOrEmpty(QueryStringreadtop1order))
			{
				if(isfirst)
				{
					isfirst =false;
					url = url +"readtop1order="+ HttpUtility.UrlEncode(QueryStringreadtop1order);
				}else
				{
					url = url +"&readtop1order="+ HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
			}
			// A trailing "&" is added only when some parameter was written, so the caller can
			// append its own name directly: with boardid 5 and path "a/b", key "path" gives
			// "...listboardfile.ashx?boardid=5&" and _pathUrl becomes that plus "path"; with no
			// parameters it stays "...?".
			if(!isfirst)
			{
				url += "&";
			}
			return url;
		}
		
		/// <summary>
		/// Builds a link that keeps all current parameters but replaces the one named by key with
		/// value; unlike GetBaseUrl it has no directory prefix and no trailing "&amp;".
		/// </summary>
		private string GetUrl(string key ,string value)
		{
			string url;
			//判断是否为静态模式
			if(_isStaticMode)
			{
				// Static names join name and value with no separators, for example board 5 with
				// order "name desc" gives "listboardfileboardid5readtop1ordername+desc" plus the
				// static extension.
				url = "listboardfile";
				if(key=="boardid")
				{
					url = url + "boardid"+ value;
				}else if(!string.IsNullOrEmpty(QueryStringboardid))
				{
					url = url + "boardid"+ QueryStringboardid;
				}
				if(key=="path")
				{
					url = url + "path"+ HttpUtility.UrlEncode(value);
				}else if(!string.IsNullOrEmpty(QueryStringpath))
				{
					url = url + "path"+ HttpUtility.UrlEncode(QueryStringpath);
				}
				if(key=="extensions")
				{
					url = url + "extensions"+ HttpUtility.UrlEncode(value);
				}else if(!string.IsNullOrEmpty(QueryStringextensions))
				{
					url = url + "extensions"+ HttpUtility.UrlEncode(QueryStringextensions);
				}
				if(key=="readtop1order")
				{
					url = url + "readtop1order"+ HttpUtility.UrlEncode(value);
				}else if(!string.IsNullOrEmpty(QueryStringreadtop1order))
				{
					url = url + "readtop1order"+ HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
				url += _generateFileExtension;
				return url;
			}
			// Dynamic form: for board 5 and key "readtop1order" with "length asc", the result is
			// "listboardfile.ashx?boardid=5&readtop1order=length+asc".
			url = "listboardfile.ashx?";
			bool isfirst =true;
			// When key names a parameter, value replaces the query value even when the query value
			// is empty, so sort links always carry the new order.
			if(key=="boardid")
			{
				isfirst =false;
				url = url + "boardid="+ value;
			}else if(!string.IsNullOrEmpty(QueryStringboardid))
			{
				isfirst =false;
				url = url + "boardid="+ QueryStringboardid;
			}
			if(key=="path")
			{
				if(isfirst)
				{
					isfirst =false;
					url = url + "path="+ HttpUtility.UrlEncode(value);
				}else
				{
					url = url + "&path="+ HttpUtility.UrlEncode(value);
				}
			}else if(!string.IsNullOrEmpty(QueryStringpath))
			{
				if(isfirst)
				{
					isfirst =false;
					url = url + "path="+ HttpUtility.UrlEncode(QueryStringpath);
				}else
				{
					url = url + "&path="+ HttpUtility.UrlEncode(QueryStringpath);
				}
			}
			if(key=="extensions")
			{
				if(isfirst)
				{
					isfirst =false;
					url = url + "extensions="+ HttpUtility.UrlEncode(value);
				}else
				{
					url = url + "&extensions="+ HttpUtility.UrlEncode(value);
				}
			}else if(!string.IsNullOrEmpty(QueryStringextensions))
			{
				if(isfirst)
				{
					isfirst =false;
					url = url + "extensions="+ HttpUtility.UrlEncode(QueryStringextensions);
				}else
				{
					url = url + "&extensions="+ HttpUtility.UrlEncode(QueryStringextensions);
				}
			}
			if(key=="readtop1order")
			{
				if(isfirst)
				{
					isfirst =false;
					url = url + "readtop1order="+ HttpUtility.UrlEncode(value);
				}else
				{
					url = url + "&readtop1order="+ HttpUtility.UrlEncode(value);
				}
			}else if(!string.IsNullOrEmpty(QueryStringreadtop1order))
			{
				if(isfirst)
				{
					isfirst =false;
					url = url + "readtop1order="+ HttpUtility.UrlEncode(QueryStringreadtop1order);
				}else
				{
					url = url + "&readtop1order="+ HttpUtility.UrlEncode(QueryStringreadtop1order);
				}
			}
			return url;
		}

		//输出:Control1 屏蔽服务器名称
		private void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("htiebaurl") == null)
			{ 
				//获得当前页面的url
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				//去掉网页的参数部分
				if (url.IndexOf('?') > -1)
				{
					// Drops the query string so that only the path is left.
					url = url.Substring(0, url.IndexOf('?'));
				}
				//去除页面名称部分（随便什么名称）
				url = url.Substring(0, url.LastIndexOf('/') + 1);
				//生成configDocument对象
				XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
				// The nextclienturl entry is checked separately from serverurl, so a server URL
				// already cached keeps its value while nextclienturl is still read.
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						//屏蔽adminserver信息
						string serverurl = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (serverurl == "")
						{
							serverurl = url + "../";
						}
						else if (serverurl[0] == '/')
						{
							//获得配置文件的url
							string host = url.Substring(url.IndexOf("://") + 3);
							serverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
						}
						else if (serverurl.IndexOf("://") < 0)
						{
							// A serverurl without "://" is relative to the parent folder; one that
							// contains "://" is used unchanged.
							serverurl = url + "../" + serverurl;
						}
						HttpContext.Current.Application["adminserverurl"] = serverurl;
						// The key and vector are cached next to the URL; Control2 reads the
						// userserver pair again from the config file rather than from this cache.
						HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						//屏蔽 userserver信息
						string serverurl = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (serverurl == "")
						{
							serverurl = url + "../";
						}
						else if (serverurl[0] == '/')
						{
							//获得配置文件的url
							string host = url.Substring(url.IndexOf("://") + 3);
							serverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
						}
						else if (serverurl.IndexOf("://") < 0)
						{
							serverurl = url + "../" + serverurl;
						}
						HttpContext.Current.Application["userserverurl"] = serverurl;
						HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					//屏蔽advertisementserverurl信息
					string serverurl = configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if (serverurl == "")
					{
						serverurl = url + "../";
					}
					else if (serverurl[0] == '/')
					{
						//获得配置文件的url
						string host = url.Substring(url.IndexOf("://") + 3);
						serverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
					}
					else if (serverurl.IndexOf("://") < 0)
					{
						serverurl = url + "../" + serverurl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = serverurl;
				}
				// The parent of the current folder becomes the site base URL; Control2 appends
				// "user/" to it when building login return addresses.
				HttpContext.Current.Application["htiebaurl"] = url + "../";
			}
		}
		
		//输出:Control2 先验证当前用户的身分 Control2
		//接受参数:Session
		private void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("userserveraccountid") == null)
			{
				//判断用户持久登录是否存在
				if (CurrentContext.GetCookie("userserveraccount","data")!=null)
				{
					//读取密钥信息
					XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath + "application.config");
					string serverkey = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
					string servervector = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					try
					{
						//最后次登录时间
						string userserveraccount = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount","data"), serverkey, servervector);
						//更新最后次登录时间
						string data = Security.AESEncrypt(userserveraccount + "," + System.DateTime.Now.ToString(), serverkey, servervector, true);
						//登录用户服务器
						string serverMsg = Http.Request(CurrentContext.GetApplicationString("userserverurl")+ "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);
						// A non-empty reply is parsed as the numeric account ID; a non-numeric
						// reply throws and ends up in the catch branch below.
						if (serverMsg != "")
						{
							HttpContext.Current.Session["userserveraccountid"] = int.Parse(serverMsg);
							// The name is the first non-empty comma-separated field, for example
							// "alice,other" gives "alice".
							HttpContext.Current.Session["userserveraccountname"] = userserveraccount.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
						}
						else 
						{
							//删除持久登录信息
							HttpCookie cookie = new HttpCookie("userserveraccount");
							cookie.Path = HttpContext.Current.Request.ApplicationPath;
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// Trims the trailing "?" or "&" from the base URL, so
							// "listboardfile.ashx?boardid=5&" becomes
							// "listboardfile.ashx?boardid=5" before being URL-encoded as backurl.
							string url = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl")+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + url));
						}
					}
					catch
					{
						//删除持久登录信息
						HttpCookie cookie = new HttpCookie("userserveraccount");
						cookie.Path = HttpContext.Current.Request.ApplicationPath;
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						string url = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl")+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + url));
					}
				}else
				{
					//提交当前url
					string url = _Url.TrimEnd(new char[] { '?' }).TrimEnd(new char[] { '&' });
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("userserverurl")+ "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl") + "user/" + url));
				}
			}
			result.Append("\r\n");
			
			//设置用户可以管理的版块
			int[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((int)HttpContext.Current.Session["userserveraccountid"]);
			if (enableManageBoardIDs != null)
			{
				HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;
			}else
			{
				// A null list sends the user to the site index instead of storing anything in the
				// session.
				HttpContext.Current.Response.Redirect("../index.ashx");
			}
		}

		//输出:DataRow1 读取单行 (DataTable)
		private void DataRow1(StringBuilder result)
		{
			// Loads the board row by the parsed board ID; a null row closes the dialog instead of
			// rendering.
			_dataRow1 = Utility.GetBoard(int.Parse(QueryStringboardid));
			if (_dataRow1 != null)
			{
			result.Append("\r\n");
			result.Append("\r\n");
			// DataRow2 checks that this user manages the board before any directory is created or
			// any action runs.
			DataRow2(result);
			result.Append("\r\n");
			//只在根目录时创建版块目录
			if (QueryStringpath == null || QueryStringpath =="")
			{
				Utility.CreateBoardDirectory(_physicalApplicationPath,System.Convert.ToInt32(_dataRow1["ID"]),Convert.ToDateTime(_dataRow1["CreateDate"]));
			}
			result.Append("\r\n");
			//执行上传、删除操作
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n<script type=\"text/javascript\" src=\"../js/upload.js\"></script>\r\n</head>\r\n<body>\r\n<form name=\"list\" method=\"post\" enctype=\"multipart/form-data\">\r\n<div class=\"dataview\">\r\n");
			// The creation date is stored for BeginReadTop1, which builds the upload root from it.
			_dateFormat1 = Convert.ToDateTime(_dataRow1["CreateDate"]);
			if (_dateFormat1 != null)
			{
			result.Append("\r\n");
			ReadTop1(result);
			result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</form>\r\n<div id=\"message\">\r\n");
			// A successful action with a message shows it as inline text in the message block.
			if (_actionResult && !string.IsNullOrEmpty(_message))
			{
			result.Append("\r\n提示:");
			result.Append(_message);
			result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			// A failed action shows its message in a dialog; the text is escaped with
			// JavaScriptStringEncode because it goes inside a script string literal.
			if (!_actionResult && !string.IsNullOrEmpty(_message))
			{
			result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
			result.Append(HttpUtility.JavaScriptStringEncode(_message));
			result.Append("\");</script>\r\n");
			}
			result.Append("\r\n");
			// The board row's table is released here, and the field is cleared so Dispose does not
			// release it again.
			_dataRow1.Table.Dispose();
			_dataRow1 = null;
			}
			else
			{
			result.Append("\r\n");
			HttpContext.Current.Response.Redirect("closedialog.ashx");
			result.Append("\r\n");
			}
		}
		
		//输出:DataRow2 读取单行 (DataTable)
		private void DataRow2(StringBuilder result)
		{	
			//验证版位访问权
			_dataRow2 = Utility.GetBoardManager(System.Convert.ToInt32(_dataRow1["ID"]),(int)HttpContext.Current.Session["userserveraccountid"]);
			if (_dataRow2 != null)
			{
			result.Append("\r\n");
			result.Append("\r\n");
			if (!Convert.ToBool(_dataRow2["IsPassed"]))
			{
				HttpContext.Current.Response.Redirect("closedialog.ashx");
			}
			result.Append("\r\n");
			_dataRow2 = null;
			}
			else
			{
			result.Append("\r\n");
			HttpContext.Current.Response.Redirect("closedialog.ashx");
			result.Append("\r\n");
			}
		}

		//输出:Control3 执行上传、删除操作
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if (QueryString_action!=null)
			{
			switch(QueryString_action)
			{
				case "uploadboardfile":
					string originalname = null;
					// Only the first posted file is used; its name is read only when the browser
					// sent one, so originalname stays null otherwise.
					if (!string.IsNullOrEmpty(HttpContext.Current.Request.Files[0].FileName))
					{
						string filePath = HttpUtility.UrlDecode(HttpContext.Current.Request.Files[0].FileName);
						// Keeps the text after the last backslash, since a browser may send a full
						// client path: "C:\docs\a.jpg" gives "a.jpg", and a name with no backslash
						// is kept whole.
						originalname = filePath.Substring(filePath.LastIndexOf("\\") + 1);
					}
					_actionResult = LordaTor.TieBa.BLL.Action.UploadBoardFile(
						ref _message,
						_physicalApplicationPath,
						int.Parse(QueryStringboardid),
						QueryStringpath,
						originalname,
						Text.Join(Formoriginalname, ",") != null,
						false,
						HttpContext.Current.Request.Files[0].InputStream);
					break;
					
				case "deleteboardfile":
					// The delete receives the ticked names as posted, with folders still carrying
					// their trailing "/".
					_actionResult = LordaTor.TieBa.BLL.Action.DeleteBoardFile(
						ref _message,
						_physicalApplicationPath,
						int.Parse(QueryStringboardid),
						QueryStringpath,
						Formname);
					break;
			}
			}
		}
		
		//输出:ReadTop1 读取多行 (DataTable)
		private void ReadTop1(StringBuilder result)
		{
			if (BeginReadTop1())
			{
			result.Append("\r\n<h2 id=\"title\">");
			result.Append(HtmlEncode1());
			result.Append("吧/");
			result.Append(HttpUtility.HtmlEncode(_readTop1Path));
			result.Append("</h2><hr/>\r\n");
			// The parent link appears only below the root; its target is the parent path, which is
			// empty for a first-level folder.
			if (!string.IsNullOrEmpty(_readTop1Path))
			{
			result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
			result.Append(_pathUrl);
			result.Append("=");
			result.Append(UrlEncode1());
			result.Append("\">[上一级]</A></div>\r\n");
			}
			result.Append("\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n");
			// Each column has three states: ascending shows ▲ and links to "desc", descending
			// shows ▼ and links to the bare column name, which parses as ascending, and an
			// inactive column links to "asc".
			if (_readTop1OrderColumnName == "name" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name desc"));
			result.Append("\">名称▲</a>");
			}
			if (_readTop1OrderColumnName == "name" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name"));
			result.Append("\">名称▼</a>");
			}
			if (_readTop1OrderColumnName != "name")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name asc"));
			result.Append("\">名称</a>");
			}
			result.Append("\r\n&nbsp;");
			if (_readTop1OrderColumnName == "extension" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension desc"));
			result.Append("\">类型▲</a>");
			}
			if (_readTop1OrderColumnName == "extension" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension"));
			result.Append("\">类型▼</a>");
			}
			if (_readTop1OrderColumnName != "extension")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension asc"));
			result.Append("\">类型</a>");
			}
			result.Append("\r\n&nbsp;");
			if (_readTop1OrderColumnName == "creationtime" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime desc"));
			result.Append("\">创建时间▲</a>");
			}
			if (_readTop1OrderColumnName == "creationtime" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime"));
			result.Append("\">创建时间▼</a>");
			}
			if (_readTop1OrderColumnName != "creationtime")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime asc"));
			result.Append("\">创建时间</a>");
			}
			result.Append("\r\n&nbsp;");
			if (_readTop1OrderColumnName == "length" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length desc"));
			result.Append("\">大小▲</a>");
			}
			if (_readTop1OrderColumnName == "length" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length"));
			result.Append("\">大小▼</a>");
			}
			if (_readTop1OrderColumnName != "length")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length asc"));
			result.Append("\">大小</a>");
			}
			result.Append("\r\n&nbsp;&nbsp;&nbsp;&nbsp;\r\n");
			DataRow3(result);
			result.Append("\r\n</div>\r\n<div class=\"main\">\r\n");
			// Rows are rendered in the order the listing returned them, which already follows the
			// requested sort.
			_readTop1Rows1RowIndex = 0;
			while (_readTop1.Rows.Count > _readTop1Rows1RowIndex)
			{
			ReadTop1Rows1Row1(result);
			_readTop1Rows1RowIndex++;
			}
			result.Append("\r\n</div>\r\n<div class=\"toolbar\">\r\n<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png,swf,asf,wmv,mpeg,wma,mp3,zip,rar,shtml,html,htm,txt');\"/><button type=\"button\" id=\"upload\" disabled onclick=\"document.list.action='");
			result.Append(__actionUrl);
			result.Append("=uploadboardfile';document.list.submit();\">上传</button>");
			// The checkbox keeps the state the user posted, so the keep-original-name choice
			// survives a submit.
			if (Text.Join(Formoriginalname, ",") == null)
			{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\"/>");
			}
			if (Text.Join(Formoriginalname, ",") != null)
			{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\" checked=\"checked\"/>");
			}
			result.Append("<label for=\"originalname\">上传文件保持原名</label>\r\n&nbsp;<button type=\"button\" onclick=\"document.list.action='");
			result.Append(__actionUrl);
			result.Append("=deleteboardfile';FormActionConfirm('删除');\">删除</button>\r\n</div>\r\n");
			result.Append("\r\n");
			// The listing is released after rendering, and the field is cleared so Dispose does
			// not release it again.
			_readTop1.Dispose();
			_readTop1 = null;
			}
			else
			{
			result.Append("\r\n<h2 id=\"title\">");
			result.Append(HtmlEncode2());
			result.Append("吧/");
			result.Append(HttpUtility.HtmlEncode(_readTop1Path));
			result.Append("</h2><hr/>\r\n");
			if (!string.IsNullOrEmpty(_readTop1Path))
			{
			result.Append("\r\n<div style=\"float:left\"><A id=\"toparent\" href=\"");
			result.Append(_pathUrl);
			result.Append("=");
			result.Append(UrlEncode4());
			result.Append("\">[上一级]</A></div>\r\n");
			}
			result.Append("\r\n<div style=\"float:right\">\r\n<b>排序方式:</b>\r\n");
			if (_readTop1OrderColumnName == "name" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name desc"));
			result.Append("\">名称▲</a>");
			}
			if (_readTop1OrderColumnName == "name" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name"));
			result.Append("\">名称▼</a>");
			}
			if (_readTop1OrderColumnName != "name")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","name asc"));
			result.Append("\">名称</a>");
			}
			result.Append("\r\n&nbsp;");
			if (_readTop1OrderColumnName == "extension" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension desc"));
			result.Append("\">类型▲</a>");
			}
			if (_readTop1OrderColumnName == "extension" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension"));
			result.Append("\">类型▼</a>");
			}
			if (_readTop1OrderColumnName != "extension")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","extension asc"));
			result.Append("\">类型</a>");
			}
			result.Append("\r\n&nbsp;");
			if (_readTop1OrderColumnName == "creationtime" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime desc"));
			result.Append("\">创建时间▲</a>");
			}
			if (_readTop1OrderColumnName == "creationtime" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime"));
			result.Append("\">创建时间▼</a>");
			}
			if (_readTop1OrderColumnName != "creationtime")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","creationtime asc"));
			result.Append("\">创建时间</a>");
			}
			result.Append("\r\n&nbsp;");
			if (_readTop1OrderColumnName == "length" && _readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length desc"));
			result.Append("\">大小▲</a>");
			}
			if (_readTop1OrderColumnName == "length" && !_readTop1OrderIsAsc)
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length"));
			result.Append("\">大小▼</a>");
			}
			if (_readTop1OrderColumnName != "length")
			{
			result.Append("<a href=\"");
			result.Append(GetUrl("readtop1order","length asc"));
			result.Append("\">大小</a>");
			}
			result.Append("\r\n&nbsp;&nbsp;&nbsp;&nbsp;\r\n");
			// In this branch the capacity line comes from DataRow4, which reports the total as the
			// remaining space without measuring the folder.
			DataRow4(result);
			result.Append("\r\n</div>\r\n<div class=\"main\"></div>\r\n<div class=\"toolbar\">\r\n<input type=\"file\" id=\"file\" name=\"file\" size=\"30\" onChange=\"CheckUpload('file','gif,jpg,jpeg,bmp,png,swf,asf,wmv,mpeg,wma,mp3,zip,rar,shtml,html,htm,txt');\"/><button type=\"button\" id=\"upload\" disabled onclick=\"document.list.action='");
			result.Append(__actionUrl);
			result.Append("=uploadboardfile';document.list.submit();\">上传</button>");
			if (Text.Join(Formoriginalname, ",") == null)
			{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\"/>");
			}
			if (Text.Join(Formoriginalname, ",") != null)
			{
				result.Append("<input type=\"checkbox\" name=\"originalname\" id=\"originalname\" value=\"true\" checked=\"checked\"/>");
			}
			result.Append("<label for=\"originalname\">上传文件保持原名</label>\r\n</div>\r\n");
			}
		}
		
		//代码块:BeginReadTop1
		private bool BeginReadTop1()
		{
			// Builds ":upload/Y/M-D/ID/" from the creation date and board ID, with month and day
			// not zero-padded; the leading ":" selects the application-relative branch below.
			_readTop1RootPath = ":upload/" + _dateFormat1.Value.Year + "/" + _dateFormat1.Value.Month + "-" + _dateFormat1.Value.Day + "/" + _dataRow1["ID"].ToString() + "/";
			_readTop1RootPath = _readTop1RootPath.Trim();
			if (_readTop1RootPath == "")
			{
				_readTop1RootPath = _directoryPath;
				_readTop1PhysicalRootPath = _physicalDirectoryPath;
			}else
			{
				// The root is forced to end with "/" so that folder and file paths can be appended
				// directly.
				if (_readTop1RootPath[_readTop1RootPath.Length - 1] != '/')
				{
					_readTop1RootPath = _readTop1RootPath + "/";
				}
				// The first character picks the base: "/" the site, "|" the virtual directory, ":"
				// the application, anything else the current directory; for ":upload/Y/M-D/5/" the
				// physical root is the application's physical path plus "upload\Y\M-D\5\".
				if (_readTop1RootPath[0] == '/')
				{
					_readTop1RootPath = _readTop1RootPath.TrimStart(new char[] {'/'});
					_readTop1PhysicalRootPath = _physicalSitePath + _readTop1RootPath.Replace("/","\\");
					_readTop1RootPath = _sitePath + _readTop1RootPath;
				}else if (_readTop1RootPath[0] == '|')
				{
					_readTop1RootPath = _readTop1RootPath.TrimStart(new char[] {'|'});
					_readTop1PhysicalRootPath = _physicalVirtualDirectoryPath + _readTop1RootPath.Replace("/","\\");
					_readTop1RootPath = _virtualDirectoryPath + _readTop1RootPath;
				}else if (_readTop1RootPath[0] == ':')
				{
					_readTop1RootPath = _readTop1RootPath.TrimStart(new char[] {':'});
					_readTop1PhysicalRootPath = _physicalApplicationPath + _readTop1RootPath.Replace("/","\\");
					_readTop1RootPath = _applicationPath + _readTop1RootPath;
				}else
				{
					_readTop1PhysicalRootPath = _physicalDirectoryPath + _readTop1RootPath.Replace("/","\\");
					_readTop1RootPath = _directoryPath + _readTop1RootPath;
				}
			}
			_readTop1Path = QueryStringpath;
			if (!string.IsNullOrEmpty(_readTop1Path))
			{
				_readTop1Path = _readTop1Path.Trim();
				// A path of "/" is treated the same as no path, meaning the board root.
				if (_readTop1Path == "/")
				{
					_readTop1Path = "";
				}
			}
			if (string.IsNullOrEmpty(_readTop1Path))
			{
				_readTop1PhysicalPath = _readTop1PhysicalRootPath;
			}else
			{
				// Normalises the path to end with "/" and derives the parent: "a/b" and "a/b/"
				// both give path "a/b/" and parent "a/", while "a" gives path "a/" and parent "".
				if (_readTop1Path[_readTop1Path.Length - 1] == '/')
				{
					_readTop1ParentPath = _readTop1Path.TrimEnd(new char[] {'/'});
				}else
				{
					_readTop1ParentPath = _readTop1Path;
					_readTop1Path = _readTop1Path + "/";
				}
				if (_readTop1ParentPath.Contains("/"))
				{
					_readTop1ParentPath = _readTop1ParentPath.Substring(0, _readTop1ParentPath.LastIndexOf('/') + 1);
				}else
				{
					_readTop1ParentPath = "";
				}
				// Physical paths join the physical root with the relative path, with "/" turned
				// into "\".
				_readTop1PhysicalPath = _readTop1PhysicalRootPath + _readTop1Path.Replace("/","\\");
				_readTop1PhysicalParentPath = _readTop1PhysicalRootPath + _readTop1ParentPath.Replace("/","\\");
			}
			
			//列出文件
			bool searchDeleteDir = false;
			bool searchUnregisteredDir = true;
			bool searchUnregisteredFile = true;
			string searchName = "";
			string searchExpression = "";
			string searchExtensions = QueryStringextensions;
			DateTime? searchMinCreationTime = null;
			DateTime? searchMaxCreationTime = null;
			DateTime? searchMinLastWriteTime = null;
			DateTime? searchMaxLastWriteTime = null;
			DateTime? searchMinLastAccessTime = null;
			DateTime? searchMaxLastAccessTime = null;
			int searchMinLength = 0;
			int searchMaxLength = 0;
			_readTop1Order = "";
			if (QueryStringreadtop1order!=null)
			{
				_readTop1Order = QueryStringreadtop1order.ToString();
				_readTop1Order = HttpUtility.UrlDecode(_readTop1Order);
			}
			
			if (!string.IsNullOrEmpty(_readTop1Order))
			{
				// Only the first comma-separated clause is read, split on spaces: "length desc"
				// gives column "length" and descending, and a single word such as "name" counts as
				// ascending.
				string[] temps = _readTop1Order.Split(new char[] {','})[0].Split(new char[] {' '});
				_readTop1OrderColumnName = temps[0].ToLower();
				_readTop1OrderIsAsc = (temps.Length == 1 || temps[1] == "asc");
			}
			int readTop = 0;
			// The listing is filtered only by the extensions from the query; the other search
			// arguments are the fixed values set above, and the full decoded order string is
			// passed through.
			_readTop1 = Directory.ReadTop(
				_readTop1PhysicalRootPath,
				_readTop1Path,
				searchDeleteDir,
				searchUnregisteredDir,
				searchUnregisteredFile,
				searchName,
				searchExpression,
				searchExtensions,
				searchMinCreationTime,
				searchMaxCreationTime,
				searchMinLastWriteTime,
				searchMaxLastWriteTime,
				searchMinLastAccessTime,
				searchMaxLastAccessTime,
				searchMinLength,
				searchMaxLength,
				_readTop1Order,
				readTop);
			return _readTop1 != null;
		}

		//输出:HtmlEncode1
		private string HtmlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataRow1["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		//输出:UrlEncode1
		private string UrlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_readTop1ParentPath);
			return HttpUtility.UrlEncode(result.ToString());
		}

		//输出:DataRow3 读取单行 (DataTable)
		private void DataRow3(StringBuilder result)
		{	
			_dataRow3 = Utility.GetSetting();
			if (_dataRow3 != null)
			{
			result.Append("总容量");
			result.Append(_dataRow3["BoardUploadSize"].ToString());
			result.Append("M&nbsp;/&nbsp;剩余容量");
			result.Append(GetSize(System.Convert.ToDouble(_dataRow3["BoardUploadSize"]),_readTop1PhysicalPath));
			result.Append("M");
			_dataRow3 = null;
			}
		}

		//输出:ReadTop1Rows1Row1 输出子节点
		private void ReadTop1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			// Folders named "icon" are not listed; the image branch below reads previews from an
			// "icon/" subfolder of the current folder.
			if ((bool)_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"] == false && _readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString() != "icon")
			{
			result.Append("\r\n<div>\r\n<div class=\"box\">\r\n<a href=\"");
			result.Append(_pathUrl);
			result.Append("=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_self\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;\"><img src=\"../images/dir.gif\"/></a>\r\n</div>\r\n<span><input type=\"checkbox\" name=\"name\" value=\"");
			// Folder checkboxes post the name with a trailing "/", file checkboxes the bare name,
			// so the delete action receives both kinds in one list.
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("/\"/><a href=\"");
			result.Append(_pathUrl);
			result.Append("=");
			result.Append(UrlEncode3());
			result.Append("\" target=\"_self\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;\">");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("</a></span>\r\n</div>\r\n");
			}
			result.Append("\r\n");
			if ((bool)_readTop1.Rows[_readTop1Rows1RowIndex]["isfile"])
			{
			result.Append("\r\n<div>\r\n<div class=\"box\">\r\n");
			// The groups below act as a switch: the first one matching the extension sets the flag
			// and draws the icon, and a file matching none falls through to the generic icon.
			_choose1IsBreak = false;
			result.Append("\r\n");
			if (_choose1IsBreak == false)
			{
			// Extensions are compared exactly, including the dot and case, so ".JPG" does not
			// match and gets the generic file icon.
			if (_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".gif" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".jpg" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".jpeg" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".bmp" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".png")
			{
			_choose1IsBreak = true;
			result.Append("\r\n<a href=\"");
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
			result.Append("\" target=\"_blank\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;大小:");
			result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
			result.Append("\"><img src=\"");
			// Image files show a preview taken from the current folder's "icon/" subfolder under
			// the same name, while the link opens the full file.
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1Path));
			result.Append("icon/");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("\"/></a>\r\n");
			}
			}
			result.Append("\r\n");
			if (_choose1IsBreak == false)
			{
			if (_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".swf" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".asf" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".wmv" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".mpeg" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".wma" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".mp3")
			{
			_choose1IsBreak = true;
			result.Append("\r\n<a href=\"");
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
			result.Append("\" target=\"_blank\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;大小:");
			result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
			result.Append("\"><img src=\"../images/media.gif\"/></a>\r\n");
			}
			}
			result.Append("\r\n");
			if (_choose1IsBreak == false)
			{
			if (_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".zip" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".rar")
			{
			_choose1IsBreak = true;
			result.Append("\r\n<a href=\"");
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
			result.Append("\" target=\"_blank\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;大小:");
			result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
			result.Append("\"><img src=\"../images/zip.gif\"/></a>\r\n");
			}
			}
			result.Append("\r\n");
			if (_choose1IsBreak == false)
			{
			if (_readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".shtml" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".html" || _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".htm")
			{
			_choose1IsBreak = true;
			result.Append("\r\n<a href=\"");
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
			result.Append("\" target=\"_blank\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;大小:");
			result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
			result.Append("\"><img src=\"../images/html.gif\"/></a>\r\n");
			}
			}
			result.Append("\r\n");
			if (_choose1IsBreak == false && _readTop1.Rows[_readTop1Rows1RowIndex]["extension"].ToString() == ".txt")
			{
			_choose1IsBreak = true;
			result.Append("\r\n<a href=\"");
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
			result.Append("\" target=\"_blank\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;大小:");
			result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
			result.Append("\"><img src=\"../images/txt.gif\"/></a>\r\n");
			}
			result.Append("\r\n");
			if (_choose1IsBreak == false)
			{
			result.Append("\r\n<a href=\"");
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
			result.Append("\" target=\"_blank\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;大小:");
			result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
			result.Append("\"><img src=\"../images/file.gif\"/></a>\r\n");
			}
			result.Append("\r\n");
			// Every file, whatever its icon, also gets a checkbox and a text link with its name,
			// creation time and size.
			result.Append("\r\n</div>\r\n<span><input type=\"checkbox\" name=\"name\" value=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("\"/><a href=\"");
			result.Append(_readTop1RootPath);
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString()));
			result.Append("\" target=\"_blank\" title=\"");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("&#13;创建时间:");
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["creationtime"].ToString());
			result.Append("&#13;大小:");
			result.Append(GetLength((long)_readTop1.Rows[_readTop1Rows1RowIndex]["length"]));
			result.Append("\">");
			result.Append(HttpUtility.HtmlEncode(_readTop1.Rows[_readTop1Rows1RowIndex]["name"].ToString()));
			result.Append("</a></span>\r\n</div>\r\n");
			}
			result.Append("\r\n");
		}

		//读取的数据集的替换字符
		//输出:UrlEncode2
		private string UrlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
			return HttpUtility.UrlEncode(result.ToString());
		}

		//读取的数据集的替换字符
		//输出:UrlEncode3
		private string UrlEncode3()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_readTop1.Rows[_readTop1Rows1RowIndex]["path"].ToString());
			return HttpUtility.UrlEncode(result.ToString());
		}

		//输出:HtmlEncode2
		private string HtmlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataRow1["BoardName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}

		//输出:UrlEncode4
		private string UrlEncode4()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_readTop1ParentPath);
			return HttpUtility.UrlEncode(result.ToString());
		}

		//输出:DataRow4 读取单行 (DataTable)
		private void DataRow4(StringBuilder result)
		{	
			_dataRow4 = Utility.GetSetting();
			if (_dataRow4 != null)
			{
			result.Append("总容量");
			result.Append(_dataRow4["BoardUploadSize"].ToString());
			result.Append("M&nbsp;/&nbsp;剩余容量");
			result.Append(_dataRow4["BoardUploadSize"].ToString());
			result.Append("M");
			_dataRow4 = null;
			}
		}

		//自定义逻辑=====================================================================
		//版块的可用容量
		private double GetSize(double allSize, string path)
		{
			// Converts the folder size from bytes to megabytes and subtracts it from allSize,
			// rounding to 3 places: 100 with 5242880 bytes gives 95.
			return Math.Round(allSize - (double)Directory.GetSize(path, false) / (1024 * 1024), 3);
		}

		//返回文件大小
		private string GetLength(long length)
		{
			// Sizes above 1024 bytes are shown in KB rounded to 3 places, so 2048 gives "2KB";
			// exactly 1024 or less is shown in bytes, so 1024 gives "1024字节".
			if (length > 1024)
			{
				return Math.Round((double)length / 1024, 3) + "KB";
			}else
			{
				return length + "字节";
			}
		}
	}
}
