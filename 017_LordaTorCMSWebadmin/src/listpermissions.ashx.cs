/*
 * Renders an HTML admin page that lists a site's editor accounts with a grid of per-channel
 * permission cells, and applies the add or delete permission action that a cell link requests. The
 * caller fills the public query-string and form fields and then calls GenerateActivePage or
 * GenerateStaticPage; both run Load, which writes everything into the shared Result builder. Load
 * fixes the order of steps: merge keyword and page number, build base URLs, sync the "site"
 * cookie, cache server URLs in application state (Control1), restore the admin session (Control2),
 * check the account id, run the requested action (Control3), then render the channel header, grid
 * and pager. Every step reads and writes instance fields, so each instance holds the state of one
 * render.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Net;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections.Generic;

namespace LordaTor.CMS.Web.admin
{
	using DateTime = System.DateTime;
	/// <summary>
	/// Each render mutates the instance's fields, so one instance serves one render at a time. The
	/// public fields must be set before a Generate method is called; Dispose releases the channel
	/// row's table and the paging data if a render stopped part way through.
	/// </summary>
	public class listpermissions : IDisposable
	{
		/// <summary>
		/// Output buffer that every rendering method appends to. Load clears it first, so calling a
		/// Generate method again on the same instance rebuilds the page from empty rather than
		/// appending to it. The capacity is only a preallocation.
		/// </summary>
		public StringBuilder Result=new StringBuilder(21444);
		#region 查询字符串
		/// <summary>
		/// Raw query-string values supplied by the caller; null means the parameter was absent.
		/// siteid, channelid, accountid, _operation and pageno are later run through int.Parse, so
		/// a present but non-numeric value throws FormatException where it is parsed.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringid;
		public string QueryString_tab;
		public string QueryStringchannelid;
		public string QueryString_channelid;
		public string QueryString_action;
		public string QueryStringaccountid;
		public string QueryString_operation;
		public string QueryStringorder;
		public string QueryStringisopened;
		public string QueryStringpageno;
		public string QueryStringkeyword;
		#endregion
		#region 表单
		/// <summary>
		/// Posted form values. When present they take precedence over the query-string keyword and
		/// pageno, and several values are joined with commas.
		/// </summary>
		public string [] Formkeyword;
		public string [] Formpageno;
		#endregion
		#region 请求
		/// <summary>
		/// Effective keyword and page number after Load merges query string and form; GetBaseUrl
		/// and GetUrl use these rather than the raw fields.
		/// </summary>
		private string _requestkeyword;
		private string _requestpageno;
		#endregion
		#region 静态化/自动识别Url模式所需参数
		/// <summary>
		/// _directoryPath prefixes the links built by GetBaseUrl, and _physicalApplicationPath
		/// locates application.config in Control1.
		/// </summary>
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Chooses which of GetUrl's three URL styles is produced. It is set by whichever Generate
		/// method ran last.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Link prefix ending in "&amp;accountid", so each permission cell only appends "=" and the
		/// row's ID. It carries the session token that Control3 compares.
		/// </summary>
		private string _accountidUrl;
		/// <summary>
		/// Base URL with every current parameter, used as the action of the search form.
		/// </summary>
		private string _Url;
		#endregion
		#region 数据行和分页数据
		/// <summary>
		/// Current channel row. It is cleared once the grid is rendered; Dispose covers a render
		/// that stopped before that.
		/// </summary>
		private DataRow _dataRow1;
		/// <summary>
		/// Index into the current page's rows, shared by the loop and both row renderers, which
		/// read the row at this index.
		/// </summary>
		private int _dataPagingRows1RowIndex;
		/// <summary>
		/// Each flag records that the first branch of a two-way choice already emitted its cell, so
		/// the fallback branch is skipped. The flags are reset to false right before their block on
		/// every row.
		/// </summary>
		private bool _choose1IsBreak;
		private bool _choose2IsBreak;
		private bool _choose3IsBreak;
		private bool _choose4IsBreak;
		private bool _choose5IsBreak;
		private bool _choose6IsBreak;
		private bool _choose7IsBreak;
		private bool _choose8IsBreak;
		private bool _choose9IsBreak;
		private bool _choose10IsBreak;
		private bool _choose11IsBreak;
		private bool _choose12IsBreak;
		private bool _choose13IsBreak;
		private bool _choose14IsBreak;
		private bool _choose15IsBreak;
		private bool _choose16IsBreak;
		private bool _choose17IsBreak;
		private bool _choose18IsBreak;
		/// <summary>
		/// Paging result for the account list; its Value table holds the current page's rows.
		/// </summary>
		public DataPaging _dataPaging;
		/// <summary>
		/// Active sort order and its parsed first column and direction. They decide which header
		/// shows an arrow and where each header link points.
		/// </summary>
		private string _dataPagingOrder;
		private string _dataPagingOrderColumnName;
		private bool _dataPagingOrderIsAsc;
		/// <summary>
		/// Window of page numbers shown by the pager, and the cursors used to walk it on the left
		/// and right of the current page.
		/// </summary>
		private int _dataPagingPagingNo1BeginNo;
		private int _dataPagingPagingNo1EndNo;
		private int _dataPagingPagingNo1PL1No;
		private int _dataPagingPagingNo1PR1No;
		#endregion
		#region Action参数
		/// <summary>
		/// Outcome of the action run in Control3. When the action succeeds, the message is shown
		/// inline; when it fails, the message is shown in a dialog script.
		/// </summary>
		private bool _actionResult;
		private string _message;
		#endregion
		/// <summary>
		/// Channel settings read from the channel row. They decide which permission columns appear
		/// in both the header and each row.
		/// </summary>
		private int _type;
		private bool _isShowComment;
		private bool _isCheck;
		/// <summary>
		/// directoryPath is placed in front of "listpermissions.ashx" in generated links, and
		/// physicalApplicationPath is joined with "application.config" to find the configuration
		/// file.
		/// </summary>
		public listpermissions(string applicationPath,string physicalApplicationPath,string directoryPath)
		{
			_applicationPath=applicationPath;
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
		}
		/// <summary>
		/// Runs only if Dispose() was never called, since Dispose suppresses finalization.
		/// </summary>
		~listpermissions()
		{
			Dispose(false);
		}
		/// <summary>
		/// Releases the same objects whether called from Dispose or the finalizer. Nulling each
		/// field makes a second call skip what is already released.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(_dataRow1!=null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
			if(_dataPaging!=null)
			{
				_dataPaging.Dispose();
				_dataPaging=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Dynamic mode: GetUrl produces "?name=value" query links.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// Static mode: links become file names built from parameter values. With baseFileName null
		/// the name starts with "listpermissions". For example, siteid=3, channelid=7 and pageno=2
		/// give fileName "listpermissionssiteid3channelid7pageno2" plus extension.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension)
		{
			_isStaticMode=true;
			if(baseFileName!=null)
			{
				_hasBaseFileName=true;
				_generateBaseFileName=baseFileName;
			}
			else
			{
				_hasBaseFileName=false;
				_generateBaseFileName="listpermissions";
			}
			_generateFileExtension=extension;
			Load();
			// Runs after Load because GetUrl reads the keyword and page number that Load merged.
			fileName=GetUrl(null,null);
			return Result;
		}
		private void Load()
		{
			// A posted value overrides the query string. Two posted keyword fields "a" and "b"
			// become "a,b".
			if(QueryStringkeyword!=null)
			{
				_requestkeyword=QueryStringkeyword;
			}
			if(Formkeyword!=null)
			{
				_requestkeyword=string.Join(",",Formkeyword);
			}
			if(QueryStringpageno!=null)
			{
				_requestpageno=QueryStringpageno;
			}
			if(Formpageno!=null)
			{
				_requestpageno=string.Join(",",Formpageno);
			}
			// _Url keeps every current parameter. The accountid link drops the current accountid
			// so each cell can set its own, then adds the session token Control3 checks. With
			// directory "/admin/", siteid=3 and channelid=7 the prefix is
			// "/admin/listpermissions.ashx?siteid=3&channelid=7&_token=…&accountid".
			_Url=GetBaseUrl(null);
			_accountidUrl=GetBaseUrl("accountid")+"_token="+LordaTor.WebUtility.CurrentContext.GetSessionToken("listpermissionstoken")+"&accountid";
			StringBuilder result=this.Result;
			// Clearing the buffer makes a repeated Generate call start the page from empty.
			if(result.Length>0)result.Remove(0,result.Length);
			// Stores id in the "site" cookie under a key named by the siteid value. The cookie
			// lasts 100 days and is scoped to the application path.
			if(QueryStringsiteid!=null&&QueryStringid!=null)
			{
				HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
				if(cookie==null)
				{
					cookie=new HttpCookie("site");
				}
				cookie.Path=HttpContext.Current.Request.ApplicationPath;
				cookie.Expires=DateTime.Now.AddDays(100);
				cookie[QueryStringsiteid]=QueryStringid;
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
			result.Append(@"
");
			// Without _tab, a tab remembered in the cookie as "1" or "2" sends the browser to that
			// page; Response.Redirect(url) also ends the response. With _tab, the tab is
			// remembered instead, and the header links set _tab.
			if(QueryString_tab==null)
			{
				if(LordaTor.WebUtility.CurrentContext.GetCookie("site","updatechanneltab")=="1")
				{
					HttpContext.Current.Response.Redirect("updatechannel.ashx?siteid="+QueryStringsiteid+"&id="+QueryStringchannelid);
				}
				else if(LordaTor.WebUtility.CurrentContext.GetCookie("site","updatechanneltab")=="2")
				{
					HttpContext.Current.Response.Redirect("updatechanneltemplate.ashx?siteid="+QueryStringsiteid+"&id="+QueryStringchannelid);
				}
			}
			else
			{
				HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
				if(cookie==null)
				{
					cookie=new HttpCookie("site");
				}
				cookie.Path=HttpContext.Current.Request.ApplicationPath;
				cookie.Expires=DateTime.Now.AddDays(100);
				cookie["updatechanneltab"]=QueryString_tab;
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
			result.Append(@"
");
			// Control1 must run before Control2, because Control2 reads the admin server URL, key
			// and vector that Control1 caches in application state.
			Control1(result);
			result.Append(@"
");
			Control2(result);
			result.Append(@"
");
			// The session id is cast straight to int. Any account id other than 10001 ends the
			// response here, so no action runs and no listing is rendered for it.
			if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")!=10001)
			{
				result.Append(@"
没有权限
");
				HttpContext.Current.Response.End();
				result.Append(@"
");
			}
			result.Append(@"
");
			// The action runs before the listing is rendered, so the permission cells already
			// reflect the change made by this request.
			Control3(result);
			result.Append(@"
");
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
");
			// Renders the channel heading, grid and pager. It renders nothing if the channel is
			// not found.
			DataRow1(result);
			result.Append(@"

<div id=""message"">
");
			// A successful action shows its message inline inside the message div, with CRLF
			// turned into <br/>.
			if(_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append(@"
提示:");
				result.Append(_message.Replace("\r\n","<br/>"));
				result.Append(@"
");
			}
			result.Append(@"
</div>
</body>
</html>
");
			// A failed action shows its message in a dialog through a script emitted after
			// </html>.
			if(!_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append(@"
<script>ShowMessageDialog(""提示"",""");
				result.Append(_message.Replace("\r\n","<br/>"));
				result.Append(@""");</script>
");
			}
			result.Append(@"
");
		}
		#region 根据查询字符串和表单变量的值返回相对URL或绝对URL的地址
		/// <summary>
		/// Builds "listpermissions.ashx?" plus every present parameter except the one named by key,
		/// joined with '&amp;'. isQueryString stays true until the first pair is added. siteid and
		/// channelid are written as is; the other values are URL-encoded. If any pair was added, a
		/// trailing '&amp;' lets the caller append the next pair directly. Example: key
		/// "accountid", siteid=3, accountid=5 and keyword "a b" give
		/// "...listpermissions.ashx?siteid=3&amp;keyword=a+b&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url=_directoryPath+"listpermissions.ashx?";
			bool isQueryString=true;
			if(key!="siteid"&&QueryStringsiteid!=null)
			{
				isQueryString=false;
				url+="siteid="+QueryStringsiteid;
			}
			if(key!="id"&&QueryStringid!=null)
			{
				if(isQueryString)
				{
					isQueryString=false;
					url+="id="+HttpUtility.UrlEncode(QueryStringid);
				}
				else
				{
					url+="&id="+HttpUtility.UrlEncode(QueryStringid);
				}
			}
			if(key!="channelid"&&QueryStringchannelid!=null)
			{
				if(isQueryString)
				{
					isQueryString=false;
					url+="channelid="+QueryStringchannelid;
				}
				else
				{
					url+="&channelid="+QueryStringchannelid;
				}
			}
			if(key!="accountid"&&QueryStringaccountid!=null)
			{
				if(isQueryString)
				{
					isQueryString=false;
					url+="accountid="+HttpUtility.UrlEncode(QueryStringaccountid);
				}
				else
				{
					url+="&accountid="+HttpUtility.UrlEncode(QueryStringaccountid);
				}
			}
			if(key!="order"&&QueryStringorder!=null)
			{
				if(isQueryString)
				{
					isQueryString=false;
					url+="order="+HttpUtility.UrlEncode(QueryStringorder);
				}
				else
				{
					url+="&order="+HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			if(key!="isopened"&&QueryStringisopened!=null)
			{
				if(isQueryString)
				{
					isQueryString=false;
					url+="isopened="+HttpUtility.UrlEncode(QueryStringisopened);
				}
				else
				{
					url+="&isopened="+HttpUtility.UrlEncode(QueryStringisopened);
				}
			}
			if(key!="keyword"&&_requestkeyword!=null)
			{
				if(isQueryString)
				{
					isQueryString=false;
					url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			if(key!="pageno"&&_requestpageno!=null)
			{
				if(isQueryString)
				{
					isQueryString=false;
					url+="pageno="+HttpUtility.UrlEncode(_requestpageno);
				}
				else
				{
					url+="&pageno="+HttpUtility.UrlEncode(_requestpageno);
				}
			}
			// With no parameters the URL ends in "?" and needs no separator.
			if(!isQueryString)
			{
				url+="&";
			}
			return url;
		}
		/// <summary>
		/// Returns a link in which the key parameter takes value and all other current parameters
		/// are kept. A null value removes the parameter. Static mode has two styles: with a base
		/// name only the page number is encoded into the name, and without one every parameter is
		/// glued as name+value. Dynamic mode returns a relative "?a=b&amp;c=d" query.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			if(_isStaticMode)
			{
				// In base-name mode the name holds no parameter except pageno; page 1 adds
				// nothing. If the base ends with '/' or is empty, "index" is inserted first, so
				// base "list/" with page 3 gives "list/indexpageno3".
				url=_generateBaseFileName;
				if(_hasBaseFileName)
				{
					if(key=="pageno")
					{
						if(value!=null&&value!="1")
						{
							if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/')
							{
								url+="index";
							}
							url+="pageno"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringpageno)&&QueryStringpageno!="1")
					{
						if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/')
						{
							url+="index";
						}
						url+="pageno"+QueryStringpageno;
					}
					// With key null the result is a full file name: "index" stands in for a bare
					// directory, then the extension is added.
					if(key==null)
					{
						if(url==""||url[url.Length-1]=='/')
						{
							url+="index";
						}
						url+=_generateFileExtension;
					}
					else if(value==null)
					{
						if(url==""||url[url.Length-1]=='/')
						{
							url+="index";
						}
					}
					else if(url=="")
					{
						url=".";
					}
					else if(url[url.Length-1]!='/')
					{
						url+=_generateFileExtension;
					}
				}
				else
				{
					// Without a base name each present parameter is appended as name followed by
					// value, with no separators, in a fixed order. An empty string counts as
					// absent here, unlike dynamic mode. Page 1 is omitted.
					if(key=="siteid")
					{
						if(value!=null)
						{
							url+="siteid"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringsiteid))
					{
						url+="siteid"+QueryStringsiteid;
					}
					if(key=="id")
					{
						if(value!=null)
						{
							url+="id"+HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringid))
					{
						url+="id"+HttpUtility.UrlEncode(QueryStringid);
					}
					if(key=="channelid")
					{
						if(value!=null)
						{
							url+="channelid"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringchannelid))
					{
						url+="channelid"+QueryStringchannelid;
					}
					if(key=="accountid")
					{
						if(value!=null)
						{
							url+="accountid"+value;
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringaccountid))
					{
						url+="accountid"+QueryStringaccountid;
					}
					if(key=="order")
					{
						if(value!=null)
						{
							url+="order"+HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringorder))
					{
						url+="order"+HttpUtility.UrlEncode(QueryStringorder);
					}
					if(key=="isopened")
					{
						if(value!=null)
						{
							url+="isopened"+HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(QueryStringisopened))
					{
						url+="isopened"+HttpUtility.UrlEncode(QueryStringisopened);
					}
					if(key=="keyword")
					{
						if(value!=null)
						{
							url+="keyword"+HttpUtility.UrlEncode(value);
						}
					}
					else if(!string.IsNullOrEmpty(_requestkeyword))
					{
						url+="keyword"+HttpUtility.UrlEncode(_requestkeyword);
					}
					if(key=="pageno")
					{
						if(value!=null&&value!="1")
						{
							url+="pageno"+value;
						}
					}
					else if(!string.IsNullOrEmpty(_requestpageno)&&_requestpageno!="1")
					{
						url+="pageno"+_requestpageno;
					}
					// The extension is added except when a parameter is being removed (value null
					// with a key).
					if(key==null||value!=null)
					{
						url+=_generateFileExtension;
					}
				}
				return url;
			}
			else
			{
				// Dynamic mode. Example: siteid=3 and GetUrl("order","ID desc") give
				// "?siteid=3&order=ID+desc". Page "1" is kept here, unlike static mode.
				url="?";
				bool isQueryString=true;
				// siteid and channelid values go in unencoded, as does a replacement accountid or
				// pageno value; current query values for accountid and pageno are encoded.
				if(key=="siteid")
				{
					if(value!=null)
					{
						isQueryString=false;
						url+="siteid="+value;
					}
				}
				else if(QueryStringsiteid!=null)
				{
					isQueryString=false;
					url+="siteid="+QueryStringsiteid;
				}
				if(key=="id")
				{
					if(value!=null)
					{
						if(isQueryString)
						{
							isQueryString=false;
							url+="id="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url+="&id="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringid!=null)
				{
					if(isQueryString)
					{
						isQueryString=false;
						url+="id="+HttpUtility.UrlEncode(QueryStringid);
					}
					else
					{
						url+="&id="+HttpUtility.UrlEncode(QueryStringid);
					}
				}
				if(key=="channelid")
				{
					if(value!=null)
					{
						if(isQueryString)
						{
							isQueryString=false;
							url+="channelid="+value;
						}
						else
						{
							url+="&channelid="+value;
						}
					}
				}
				else if(QueryStringchannelid!=null)
				{
					if(isQueryString)
					{
						isQueryString=false;
						url+="channelid="+QueryStringchannelid;
					}
					else
					{
						url+="&channelid="+QueryStringchannelid;
					}
				}
				if(key=="accountid")
				{
					if(value!=null)
					{
						if(isQueryString)
						{
							isQueryString=false;
							url+="accountid="+value;
						}
						else
						{
							url+="&accountid="+value;
						}
					}
				}
				else if(QueryStringaccountid!=null)
				{
					if(isQueryString)
					{
						isQueryString=false;
						url+="accountid="+HttpUtility.UrlEncode(QueryStringaccountid);
					}
					else
					{
						url+="&accountid="+HttpUtility.UrlEncode(QueryStringaccountid);
					}
				}
				if(key=="order")
				{
					if(value!=null)
					{
						if(isQueryString)
						{
							isQueryString=false;
							url+="order="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url+="&order="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringorder!=null)
				{
					if(isQueryString)
					{
						isQueryString=false;
						url+="order="+HttpUtility.UrlEncode(QueryStringorder);
					}
					else
					{
						url+="&order="+HttpUtility.UrlEncode(QueryStringorder);
					}
				}
				if(key=="isopened")
				{
					if(value!=null)
					{
						if(isQueryString)
						{
							isQueryString=false;
							url+="isopened="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url+="&isopened="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(QueryStringisopened!=null)
				{
					if(isQueryString)
					{
						isQueryString=false;
						url+="isopened="+HttpUtility.UrlEncode(QueryStringisopened);
					}
					else
					{
						url+="&isopened="+HttpUtility.UrlEncode(QueryStringisopened);
					}
				}
				if(key=="keyword")
				{
					if(value!=null)
					{
						if(isQueryString)
						{
							isQueryString=false;
							url+="keyword="+HttpUtility.UrlEncode(value);
						}
						else
						{
							url+="&keyword="+HttpUtility.UrlEncode(value);
						}
					}
				}
				else if(_requestkeyword!=null)
				{
					if(isQueryString)
					{
						isQueryString=false;
						url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
					}
					else
					{
						url+="&keyword="+HttpUtility.UrlEncode(_requestkeyword);
					}
				}
				if(key=="pageno")
				{
					if(value!=null)
					{
						if(isQueryString)
						{
							isQueryString=false;
							url+="pageno="+value;
						}
						else
						{
							url+="&pageno="+value;
						}
					}
				}
				else if(_requestpageno!=null)
				{
					if(isQueryString)
					{
						isQueryString=false;
						url+="pageno="+HttpUtility.UrlEncode(_requestpageno);
					}
					else
					{
						url+="&pageno="+HttpUtility.UrlEncode(_requestpageno);
					}
				}
				return url;
			}
		}
		#endregion
		#region Control1
		/// <summary>
		/// Resolves the admin server, user server and CMS URLs once per application and caches them
		/// in application state. "cmsadminurl" is written last, so if an earlier step throws, the
		/// block runs again on the next request.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl")==null)
			{
				string baseUrl;
				baseUrl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(baseUrl.IndexOf('?')>-1)
				{
					baseUrl=baseUrl.Substring(0,baseUrl.IndexOf('?'));
				}
				baseUrl=baseUrl.Substring(0,baseUrl.LastIndexOf('/')+1);
				// The file must contain "adminserver" and "userserver" elements with serverurl,
				// key, vector and nextclienturl attributes. A missing element or attribute throws
				// NullReferenceException.
				XmlDocument xmlDocument=LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
					{
						string adminServerUrl;
						adminServerUrl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminServerUrl=="")
						{
							adminServerUrl=baseUrl+_applicationPath;
						}
						else if(adminServerUrl[0]=='/')
						{
							// The host is the text between "://" and the next '/'; baseUrl always
							// has a '/' after the host because it was trimmed to its last '/'.
							string host=baseUrl.Substring(baseUrl.IndexOf("://")+3);
							adminServerUrl=baseUrl.Substring(0,baseUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+adminServerUrl;
						}
						else if(adminServerUrl.IndexOf(":")<0)
						{
							adminServerUrl=baseUrl+_applicationPath+adminServerUrl;
						}
						HttpContext.Current.Application["adminserverurl"]=adminServerUrl;
						HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// nextclienturl is refreshed whenever it is missing, even if the server URL,
					// key and vector were already cached.
					HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl")==null)
					{
						string userServerUrl;
						userServerUrl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userServerUrl=="")
						{
							userServerUrl=baseUrl+_applicationPath;
						}
						else if(userServerUrl[0]=='/')
						{
							string host=baseUrl.Substring(baseUrl.IndexOf("://")+3);
							userServerUrl=baseUrl.Substring(0,baseUrl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+userServerUrl;
						}
						else if(userServerUrl.IndexOf(":")<0)
						{
							userServerUrl=baseUrl+_applicationPath+userServerUrl;
						}
						HttpContext.Current.Application["userserverurl"]=userServerUrl;
						HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl")==null)
				{
					HttpContext.Current.Application["cmsurl"]=baseUrl+_applicationPath;
				}
				// Written last: its presence is what lets later requests skip this whole block.
				HttpContext.Current.Application["cmsadminurl"]=baseUrl;
			}
			result.Append(@"
");
			// Rewrites the "site" cookie only when the site id differs from the remembered one, or
			// a channel id differs from the channel remembered for that site. If both channelid
			// and _channelid are given, _channelid wins because it is written second.
			if(QueryStringsiteid!=null)
			{
				if(QueryStringsiteid!=LordaTor.WebUtility.CurrentContext.GetCookie("site","id")||(QueryStringchannelid!=null&&QueryStringchannelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid))||(QueryString_channelid!=null&&QueryString_channelid!=LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)))
				{
					HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
					if(cookie==null)
					{
						cookie=new HttpCookie("site");
					}
					cookie.Path=HttpContext.Current.Request.ApplicationPath;
					cookie.Expires=DateTime.Now.AddDays(100);
					if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
					{
						cookie["id"]=QueryStringsiteid;
					}
					if(QueryStringchannelid!=null)
					{
						cookie[QueryStringsiteid]=QueryStringchannelid;
					}
					if(QueryString_channelid!=null)
					{
						cookie[QueryStringsiteid]=QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
		}
		#endregion
		#region Control2
		/// <summary>
		/// Acts only when the session has no admin account id. It tries to rebuild the session from
		/// the encrypted "adminserveraccount" cookie by asking the admin server's login.ashx to
		/// relogin. On any failure it clears the cookie and sends the top window to the login page
		/// with a back URL. Control1 must have cached the URL, key and vector first.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					string s1,reloginData;
					try
					{
						// The cookie payload is decrypted with the application's admin key and
						// vector, then re-encrypted with the current time appended before being
						// sent.
						s1=LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
						reloginData=LordaTor.Security.AESEncrypt(s1+","+DateTime.Now.ToString(),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
						// A timeout of 10000 is passed to the request. An empty reply means the
						// relogin was refused.
						s1=LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+reloginData,10000,System.Text.Encoding.UTF8);
						if(s1!="")
						{
							// The reply is "id,fullname" split on commas with empty entries
							// dropped, so ",10001,Name" still yields 10001 and "Name". A reply
							// without a second field throws IndexOutOfRangeException, and the
							// catch below handles it like a refused login.
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(s1.Split(new char [1]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"]=s1.Split(new char [1]{','},StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// Overwrites the cookie with an empty one that shares its domain and
							// path, so the stored login data is replaced in the browser.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string []hostLabels=HttpContext.Current.Request.Url.Host.Split(new char [1]{'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie=new HttpCookie("adminserveraccount");
							// For a DNS host with at least two labels, the cookie is set for the
							// last two labels, so "a.b.c" gives ".b.c". An IP address or a
							// single-label host gets "", which means host-only.
							cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
							cookie.Path="/";
							cookie.Expires=DateTime.Now.AddDays(1);
							cookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							// Sends the top window to the admin server login, passing this admin's
							// index.html as backurl, then ends the response.
							HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Any exception from decryption, the HTTP request or parsing takes the
						// same path as a refused relogin.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string []hostLabels=HttpContext.Current.Request.Url.Host.Split(new char [1]{'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie=new HttpCookie("adminserveraccount");
						cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
						cookie.Path="/";
						cookie.Expires=DateTime.Now.AddDays(1);
						cookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// No cookie to rebuild from: the user goes straight to the login page.
					HttpContext.Current.Response.Write("<script>top.location='"+LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}
		#endregion
		#region Control3
		/// <summary>
		/// Applies a permission change only when _action is present and the request's _token equals
		/// the session token that Load embeds in every cell link. An unknown _action does nothing,
		/// leaving _actionResult false and _message null. siteid, channelid, accountid and
		/// _operation must parse as ints. The operation is then cast to byte without a check, so
		/// "300" becomes 44.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append(@"
");
			if(QueryString_action!=null&&HttpContext.Current.Request.QueryString["_token"]==LordaTor.WebUtility.CurrentContext.GetSessionToken("listpermissionstoken"))
			{
				switch(QueryString_action)
				{
					case "addpermissions":
						_actionResult=BLL.Action.AddPermissions(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),int.Parse(QueryStringaccountid),(byte)int.Parse(QueryString_operation));
						break;
					case "deletepermissions":
						_actionResult=BLL.Action.DeletePermissions(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),int.Parse(QueryStringaccountid),(byte)int.Parse(QueryString_operation));
						break;
				}
			}
		}
		#endregion
		#region DataRow1
		/// <summary>
		/// Loads the channel identified by siteid and channelid. When it is not found, nothing
		/// further is rendered. Otherwise its Type, IsShowComment and IsCheck values decide which
		/// permission columns appear. The heading shows the channel name, or during a search a link
		/// back to the unfiltered list followed by the search label. The tab links pass _tab so
		/// Load remembers the chosen tab.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1=BLL.Utility.GetSimpleChannel(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid));
			if(_dataRow1!=null)
			{
				result.Append(@"
");
				_type=System.Convert.ToInt32(_dataRow1["Type"]);
				_isShowComment=LordaTor.Convert.ToBool(_dataRow1["IsShowComment"]);
				_isCheck=LordaTor.Convert.ToBool(_dataRow1["IsCheck"]);
				result.Append(@"
<table width=""100%"">
<tr>
<td align=""left"">
<h2>
");
				if(string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append(HtmlEncode1());
				}
				result.Append(@"
");
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append(@"<a href=""listpermissions.ashx?siteid=");
					result.Append(QueryStringsiteid);
					result.Append("&channelid=");
					result.Append(QueryStringchannelid);
					result.Append(@""" target=""_self"">");
					result.Append(HtmlEncode2());
					result.Append("</a>&gt;&gt;搜索结果");
				}
				result.Append(@"
</h2>
</td>
<td align=""right""><label>显示:</label><a href=""updatechannel.ashx?_tab=1&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&id=");
				result.Append(QueryStringchannelid);
				result.Append(@""" target=""_self"">基本信息</a>/<a href=""updatechanneltemplate.ashx?_tab=2&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&id=");
				result.Append(QueryStringchannelid);
				result.Append(@""" target=""_self"">模板绑定</a>/<b>权限设置</b></td>
</tr>
</table>
<hr/>

<div class=""datagrid"">
");
				DataPaging(result);
				result.Append(@"
</div>
");
				// The row is released only after DataPaging, because the grid reads _type and the
				// flags taken from it.
				_dataRow1.Table.Dispose();
				_dataRow1=null;
			}
		}
		/// <summary>
		/// HTML-encodes the channel's FullName for the plain heading.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder stringbuilder=new StringBuilder();
			stringbuilder.Append(_dataRow1["FullName"].ToString());
			return HttpUtility.HtmlEncode(stringbuilder.ToString());
		}
		/// <summary>
		/// Same encoding as HtmlEncode1, used inside the link back to the unfiltered list.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder stringbuilder=new StringBuilder();
			stringbuilder.Append(_dataRow1["FullName"].ToString());
			return HttpUtility.HtmlEncode(stringbuilder.ToString());
		}
		/// <summary>
		/// Fetches the page of accounts, then works out the sort shown in the headers. The default
		/// is "CreateDate asc"; a given order is URL-decoded, and only its first comma-separated
		/// clause is read. Example: "FullName desc,ID" gives column "fullname", descending; "ID"
		/// alone gives "id", ascending. Any direction other than lowercase "asc", such as "ASC",
		/// counts as descending.
		/// </summary>
		private void DataPaging(StringBuilder result)
		{
			_dataPaging=GetData();
			_dataPagingOrder="CreateDate asc";
			if(QueryStringorder!=null)
			{
				_dataPagingOrder=QueryStringorder.ToString();
				_dataPagingOrder=HttpUtility.UrlDecode(_dataPagingOrder);
			}
			if(!string.IsNullOrEmpty(_dataPagingOrder))
			{
				string[] orderParts=_dataPagingOrder.Split(new char [1]{ ',' })[0].Split(new char [1]{ ' ' });
				_dataPagingOrderColumnName=orderParts[0].ToLower();
				_dataPagingOrderIsAsc=orderParts.Length==1||orderParts[1]=="asc";
			}
			// With rows, renders the search form, the grid and the pager. With no rows, renders
			// the search form only during a search, plus a tip that differs for an empty list and
			// an empty search.
			if(_dataPaging!=null&&_dataPaging.RowsCount>0)
			{
				result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");
				result.Append(_Url);
				result.Append(@""">
<table>
<tr>
<td><input type=""text"" name=""keyword"" value=""");
				result.Append(HtmlEncode3());
				result.Append(@""" size=""15"" maxlength=""30""/><button type=""submit"">搜索</button></td>
</tr>
</table>
</form>
</div>

<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""50"">");
				// Each sortable header has three cases. The active ascending column links to the
				// descending order and shows ▲. The active descending column links to the bare
				// column name and shows ▼. Any other column links to ascending. The default
				// CreateDate order matches no header, so all three show plain links.
				if(_dataPagingOrderColumnName=="id"&&_dataPagingOrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","ID desc"));
					result.Append(@""">账号▲</a>");
				}
				if(_dataPagingOrderColumnName=="id"&&!_dataPagingOrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","ID"));
					result.Append(@""">账号▼</a>");
				}
				if(_dataPagingOrderColumnName!="id")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","ID asc"));
					result.Append(@""">账号</a>");
				}
				result.Append(@"</th>
<th width=""60"">");
				if(_dataPagingOrderColumnName=="fullname"&&_dataPagingOrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","FullName desc"));
					result.Append(@""">姓名▲</a>");
				}
				if(_dataPagingOrderColumnName=="fullname"&&!_dataPagingOrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","FullName"));
					result.Append(@""">姓名▼</a>");
				}
				if(_dataPagingOrderColumnName!="fullname")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","FullName asc"));
					result.Append(@""">姓名</a>");
				}
				result.Append(@"</th>
<th>");
				if(_dataPagingOrderColumnName=="isopened"&&_dataPagingOrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","IsOpened desc"));
					result.Append(@""">状态▲</a>");
				}
				if(_dataPagingOrderColumnName=="isopened"&&!_dataPagingOrderIsAsc)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","IsOpened"));
					result.Append(@""">状态▼</a>");
				}
				if(_dataPagingOrderColumnName!="isopened")
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("order","IsOpened asc"));
					result.Append(@""">状态</a>");
				}
				result.Append(@"</th>
");
				// These column conditions must match the cell conditions in both row renderers, or
				// the cells shift under the wrong headers. Cells for operations 1 to 8 fill the
				// optional columns in the order these headers are emitted, and the last column is
				// always present.
				if(_type==2||_type==3||_type==4)
				{
					result.Append(@"
<th width=""40"">查看</th>
<th width=""40"">编辑</th>
");
					if(_isCheck)
					{
						result.Append(@"<th width=""40"">审核</th>");
					}
					result.Append(@"
");
				}
				result.Append(@"
");
				if(_type==2||_type==3)
				{
					result.Append(@"
<th width=""40"">发布</th>
<th width=""40"">撤稿</th>
");
				}
				result.Append(@"
");
				if(_type==2||_type==3||_type==4)
				{
					result.Append(@"
<th width=""40"">删除</th>
");
				}
				result.Append(@"
");
				if(_type==3&&_isShowComment)
				{
					result.Append(@"
<th width=""60"">评论管理</th>
");
				}
				result.Append(@"
<th width=""60"">发布频道</th>
</tr>
</thead>
<tbody>
");
				// Each pass renders a plain row and, if one remains, a striped row. Five rows come
				// out as plain, striped, plain, striped, plain.
				_dataPagingRows1RowIndex=0;
				while(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex)
				{
					result.Append(@"
");
					DataPagingRows1Row1(result);
					_dataPagingRows1RowIndex++;
					result.Append(@"
");
					if(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex)
					{
						DataPagingRows1Row2(result);
						_dataPagingRows1RowIndex++;
					}
					result.Append(@"
");
				}
				result.Append(@"
</tbody>
</table>
");
				DataPagingPagingNo1(result);
				result.Append(@"
");
				result.Append(@"
");
			}
			else
			{
				result.Append(@"

");
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");
					result.Append(_Url);
					result.Append(@""">
<table>
<tr>
<td>
<input type=""text"" name=""keyword"" value=""");
					result.Append(HtmlEncode4());
					result.Append(@""" size=""15"" maxlength=""30""/><button type=""submit"">搜索</button>
</td>
</tr>
</table>
</form>
</div>
");
				}
				result.Append(@"
<p class=""tip"">
");
				if(string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append("暂时还没有编辑人员");
				}
				result.Append(@"
");
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append("没有找到“");
					result.Append(HtmlEncode5());
					result.Append("”");
					result.Append("相关的编辑人员");
				}
				result.Append(@"
</p>

");
			}
			// The paging data is released once rendered, but the field still holds it.
			if(_dataPaging!=null)
			{
				_dataPaging.Dispose();
			}
		}
		/// <summary>
		/// Keyword echoed into the search box's value attribute, HTML-encoded.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder stringbuilder=new StringBuilder();
			stringbuilder.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(stringbuilder.ToString());
		}
		/// <summary>
		/// Renders one unstriped account row. The row gets the "selected" class when its ID equals
		/// the accountid parameter, which cell links set, so the row just changed stays
		/// highlighted. Each permission cell calls ExistsPermissions for this site, channel,
		/// account and operation code, so a full page of 10 rows can make up to 80 calls. A granted
		/// permission shows √ with a link that deletes it; a missing one shows × with a link that
		/// adds it.
		/// </summary>
		private void DataPagingRows1Row1(StringBuilder result)
		{
			result.Append(@"
");
			_choose1IsBreak=false;
			result.Append(@"
");
			if(!_choose1IsBreak&&QueryStringaccountid!=null&&int.Parse(QueryStringaccountid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
			{
				_choose1IsBreak=true;
				result.Append(@"<tr class=""selected"">");
			}
			result.Append(@"
");
			if(!_choose1IsBreak)
			{
				result.Append(@"<tr>");
			}
			result.Append(@"
");
			result.Append(@"
<td class=""title"">");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append(@"</td>
<td title=""Email:");
			result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
			result.Append(@""">");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
			result.Append(@"</td>
");
			// IsOpened gives exactly one of the two status cells.
			if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
			{
				result.Append(@"<td class=""yes"">开通</td>");
			}
			result.Append(@"
");
			if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
			{
				result.Append(@"<td class=""no"">冻结</td>");
			}
			result.Append(@"
");
			// Operations 1 and 2, plus 3 when the channel has IsCheck, appear only for channel
			// types 2, 3 and 4. This mirrors the header conditions.
			if(_type==2||_type==3||_type==4)
			{
				result.Append(@"
");
				_choose2IsBreak=false;
				result.Append(@"
");
				if(!_choose2IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)1))
				{
					_choose2IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					// The row ID completes the "accountid=" left open by _accountidUrl, before the
					// action and operation are appended.
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=1"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose2IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=1"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
				_choose3IsBreak=false;
				result.Append(@"
");
				if(!_choose3IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)2))
				{
					_choose3IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=2"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose3IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=2"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
				if(_isCheck)
				{
					result.Append(@"
");
					_choose4IsBreak=false;
					result.Append(@"
");
					if(!_choose4IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)3))
					{
						_choose4IsBreak=true;
						result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
						result.Append(_accountidUrl);
						result.Append("=");
						result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
						result.Append(@"&_action=deletepermissions&_operation=3"">修改</a></td>");
					}
					result.Append(@"
");
					if(!_choose4IsBreak)
					{
						result.Append(@"<td class=""no"">×&nbsp;<a href=""");
						result.Append(_accountidUrl);
						result.Append("=");
						result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
						result.Append(@"&_action=addpermissions&_operation=3"">修改</a></td>");
					}
					result.Append(@"
");
					result.Append(@"
");
				}
				result.Append(@"
");
			}
			result.Append(@"
");
			// Operations 4 and 5 appear only for types 2 and 3.
			if(_type==2||_type==3)
			{
				result.Append(@"
");
				_choose5IsBreak=false;
				result.Append(@"
");
				if(!_choose5IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)4))
				{
					_choose5IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=4"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose5IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=4"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
				_choose6IsBreak=false;
				result.Append(@"
");
				if(!_choose6IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)5))
				{
					_choose6IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=5"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose6IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=5"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
			}
			result.Append(@"
");
			// Operation 6 appears for types 2, 3 and 4.
			if(_type==2||_type==3||_type==4)
			{
				result.Append(@"
");
				_choose7IsBreak=false;
				result.Append(@"
");
				if(!_choose7IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)6))
				{
					_choose7IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=6"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose7IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=6"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
			}
			result.Append(@"
");
			// Operation 7 appears only for type 3 channels with IsShowComment.
			if(_type==3&&_isShowComment)
			{
				result.Append(@"
");
				_choose8IsBreak=false;
				result.Append(@"
");
				if(!_choose8IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)7))
				{
					_choose8IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=7"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose8IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=7"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
			}
			result.Append(@"
");
			_choose9IsBreak=false;
			result.Append(@"
");
			// Operation 8 appears for every channel, matching the header column that is always
			// emitted.
			if(!_choose9IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)8))
			{
				_choose9IsBreak=true;
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(_accountidUrl);
				result.Append("=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append(@"&_action=deletepermissions&_operation=8"">修改</a></td>");
			}
			result.Append(@"
");
			if(!_choose9IsBreak)
			{
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(_accountidUrl);
				result.Append("=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append(@"&_action=addpermissions&_operation=8"">修改</a></td>");
			}
			result.Append(@"
");
			result.Append(@"
</tr>
");
		}
		/// <summary>
		/// Striped counterpart of DataPagingRows1Row1, using flags 10 to 18. Any change to cells or
		/// conditions must be made in both renderers.
		/// </summary>
		private void DataPagingRows1Row2(StringBuilder result)
		{
			result.Append(@"
");
			_choose10IsBreak=false;
			result.Append(@"
");
			if(!_choose10IsBreak&&QueryStringaccountid!=null&&int.Parse(QueryStringaccountid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
			{
				_choose10IsBreak=true;
				result.Append(@"<tr class=""stripe selected"">");
			}
			result.Append(@"
");
			if(!_choose10IsBreak)
			{
				result.Append(@"<tr class=""stripe"">");
			}
			result.Append(@"
");
			result.Append(@"
<td class=""title"">");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append(@"</td>
<td title=""Email:");
			result.Append(HttpUtility.HtmlAttributeEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
			result.Append(@""">");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
			result.Append(@"</td>
");
			if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
			{
				result.Append(@"<td class=""yes"">开通</td>");
			}
			result.Append(@"
");
			if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
			{
				result.Append(@"<td class=""no"">冻结</td>");
			}
			result.Append(@"
");
			if(_type==2||_type==3||_type==4)
			{
				result.Append(@"
");
				_choose11IsBreak=false;
				result.Append(@"
");
				if(!_choose11IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)1))
				{
					_choose11IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=1"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose11IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=1"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
				_choose12IsBreak=false;
				result.Append(@"
");
				if(!_choose12IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)2))
				{
					_choose12IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=2"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose12IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=2"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
				if(_isCheck)
				{
					result.Append(@"
");
					_choose13IsBreak=false;
					result.Append(@"
");
					if(!_choose13IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)3))
					{
						_choose13IsBreak=true;
						result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
						result.Append(_accountidUrl);
						result.Append("=");
						result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
						result.Append(@"&_action=deletepermissions&_operation=3"">修改</a></td>");
					}
					result.Append(@"
");
					if(!_choose13IsBreak)
					{
						result.Append(@"<td class=""no"">×&nbsp;<a href=""");
						result.Append(_accountidUrl);
						result.Append("=");
						result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
						result.Append(@"&_action=addpermissions&_operation=3"">修改</a></td>");
					}
					result.Append(@"
");
					result.Append(@"
");
				}
				result.Append(@"
");
			}
			result.Append(@"
");
			if(_type==2||_type==3)
			{
				result.Append(@"
");
				_choose14IsBreak=false;
				result.Append(@"
");
				if(!_choose14IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)4))
				{
					_choose14IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=4"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose14IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=4"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
				_choose15IsBreak=false;
				result.Append(@"
");
				if(!_choose15IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)5))
				{
					_choose15IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=5"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose15IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=5"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
			}
			result.Append(@"
");
			if(_type==2||_type==3||_type==4)
			{
				result.Append(@"
");
				_choose16IsBreak=false;
				result.Append(@"
");
				if(!_choose16IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)6))
				{
					_choose16IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=6"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose16IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=6"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
			}
			result.Append(@"
");
			if(_type==3&&_isShowComment)
			{
				result.Append(@"
");
				_choose17IsBreak=false;
				result.Append(@"
");
				if(!_choose17IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)7))
				{
					_choose17IsBreak=true;
					result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=deletepermissions&_operation=7"">修改</a></td>");
				}
				result.Append(@"
");
				if(!_choose17IsBreak)
				{
					result.Append(@"<td class=""no"">×&nbsp;<a href=""");
					result.Append(_accountidUrl);
					result.Append("=");
					result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
					result.Append(@"&_action=addpermissions&_operation=7"">修改</a></td>");
				}
				result.Append(@"
");
				result.Append(@"
");
			}
			result.Append(@"
");
			_choose18IsBreak=false;
			result.Append(@"
");
			if(!_choose18IsBreak&&BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]),(byte)8))
			{
				_choose18IsBreak=true;
				result.Append(@"<td class=""yes"">√&nbsp;<a href=""");
				result.Append(_accountidUrl);
				result.Append("=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append(@"&_action=deletepermissions&_operation=8"">修改</a></td>");
			}
			result.Append(@"
");
			if(!_choose18IsBreak)
			{
				result.Append(@"<td class=""no"">×&nbsp;<a href=""");
				result.Append(_accountidUrl);
				result.Append("=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append(@"&_action=addpermissions&_operation=8"">修改</a></td>");
			}
			result.Append(@"
");
			result.Append(@"
</tr>
");
		}
		/// <summary>
		/// Chooses a window of at most ten page numbers around the current page. With 10 pages or
		/// fewer, all are shown. When PageNo is 6 or less, pages 1 to 10 are shown. When PageNo+4
		/// is below PageCount, the window is PageNo-5 to PageNo+4. Otherwise the last ten are
		/// shown. Example with 20 pages: page 8 shows 3 to 12, and page 16 or 17 shows 11 to 20.
		/// </summary>
		private void DataPagingPagingNo1(StringBuilder result)
		{
			if(_dataPaging.PageCount>10)
			{
				if(_dataPaging.PageNo>6)
				{
					if(_dataPaging.PageNo+4<_dataPaging.PageCount)
					{
						_dataPagingPagingNo1BeginNo=_dataPaging.PageNo-5;
						_dataPagingPagingNo1EndNo=_dataPagingPagingNo1BeginNo+9;
					}
					else
					{
						_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
						_dataPagingPagingNo1BeginNo=_dataPagingPagingNo1EndNo-9;
					}
				}
				else
				{
					_dataPagingPagingNo1BeginNo=1;
					_dataPagingPagingNo1EndNo=10;
				}
			}
			else
			{
				_dataPagingPagingNo1BeginNo=1;
				_dataPagingPagingNo1EndNo=_dataPaging.PageCount;
			}
			// A single page gets no pager.
			if(_dataPaging.PageCount>1)
			{
				result.Append(@"
<div class=""pager"">
");
				// First and previous links appear only beyond 10 pages and away from page 1.
				if(_dataPaging.PageNo!=1&&_dataPaging.PageCount>10)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno","1"));
					result.Append(@""">首页</a><a href=""");
					result.Append(GetUrl("pageno",_dataPaging.PrevPageNo.ToString()));
					result.Append(@""">上一页</a>");
				}
				result.Append(@"
");
				// Pages before the current one are links, the current page is a span, and pages
				// after it run up to the window end.
				_dataPagingPagingNo1PL1No=_dataPagingPagingNo1BeginNo;
				while(_dataPagingPagingNo1PL1No<_dataPaging.PageNo)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno",_dataPagingPagingNo1PL1No.ToString()));
					result.Append(@""">");
					result.Append(_dataPagingPagingNo1PL1No.ToString());
					result.Append("</a>");
					_dataPagingPagingNo1PL1No++;
				}
				result.Append(@"<span class=""current"">");
				result.Append(_dataPaging.PageNo.ToString());
				result.Append("</span>");
				_dataPagingPagingNo1PR1No=_dataPaging.PageNo+1;
				while(_dataPagingPagingNo1PR1No<=_dataPagingPagingNo1EndNo)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString()));
					result.Append(@""">");
					result.Append(_dataPagingPagingNo1PR1No.ToString());
					result.Append("</a>");
					_dataPagingPagingNo1PR1No++;
				}
				result.Append(@"
");
				// Next and last links appear only beyond 10 pages and away from the final page.
				if(_dataPaging.PageCount!=_dataPaging.PageNo&&_dataPaging.PageCount>10)
				{
					result.Append(@"<a href=""");
					result.Append(GetUrl("pageno",_dataPaging.NextPageNo.ToString()));
					result.Append(@""">下一页</a><a href=""");
					result.Append(GetUrl("pageno",_dataPaging.PageCount.ToString()));
					result.Append(@""">尾页</a>");
				}
				result.Append(@"
</div>
");
			}
		}
		/// <summary>
		/// Keyword echoed into the search box shown when a search found nothing.
		/// </summary>
		private string HtmlEncode4()
		{
			StringBuilder stringbuilder=new StringBuilder();
			stringbuilder.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(stringbuilder.ToString());
		}
		/// <summary>
		/// Keyword quoted in the tip for a search that found nothing.
		/// </summary>
		private string HtmlEncode5()
		{
			StringBuilder stringbuilder=new StringBuilder();
			stringbuilder.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(stringbuilder.ToString());
		}
		/// <summary>
		/// Pages the site's editor accounts, 10 per page. isopened "true" or "false" filters by
		/// that flag; any other value, including null, uses the unfiltered overload. The raw order
		/// string is passed through. The page number comes from the query-string pageno alone and
		/// defaults to 1, so a posted pageno changes only the generated links.
		/// </summary>
		private DataPaging GetData()
		{
			if(QueryStringisopened=="true")
			{
				return AdminServer.BLL.Utility.GetAccountPaging(BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)),true,_requestkeyword,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			else if(QueryStringisopened=="false")
			{
				return AdminServer.BLL.Utility.GetAccountPaging(BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)),false,_requestkeyword,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
			else
			{
				return AdminServer.BLL.Utility.GetAccountPaging(BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)),_requestkeyword,QueryStringorder,10,QueryStringpageno==null?1:int.Parse(QueryStringpageno));
			}
		}
		#endregion
	}
}
