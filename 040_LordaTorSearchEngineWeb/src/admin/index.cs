/*
 * Builds the admin page for managing search-engine information records as one HTML string in a
 * reusable StringBuilder, for either a live request or a static file name. Callers fill the public
 * QueryString and Form fields, then call GenerateActivePage or GenerateStaticPage, which both run
 * Load. Load normalizes the region ids and keyword, derives the base URLs, then in order caches
 * server URLs in application state, makes sure an admin account is in the session, runs any
 * tokened action through BLL.Action, and renders the account bar, region picker, search form,
 * tabs, paged list, add or edit form and result message. The paging result and the selected
 * record's table are held in fields until rendering ends or Dispose releases them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

namespace LordaTor.SearchEngine.Web.admin
{
	/// <summary>
	/// Form values arrive as string arrays because a posted name can repeat; the add and update
	/// actions join each array with commas.
	/// </summary>
	public class index:IDisposable
	{
		/// <summary>
		/// Names the action Control3 runs; it is acted on only when the request's token matches the
		/// session token.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Record being edited: when present, the lower form switches from "add" to "edit", the
		/// matching list row gets a marker, and GetBaseUrl and GetUrl carry it into every link.
		/// </summary>
		public string QueryStringid;
		/// <summary>
		/// Target record of the per-row actions (top number, delete, blacklist), kept apart from
		/// QueryStringid so acting on a row does not change which record is open for editing.
		/// </summary>
		public string QueryString_id;
		/// <summary>
		/// Rewritten by Load to an integer string; GetWhere and the "new" link prefer it over the
		/// city id, while the search form and tabs check the city id first.
		/// </summary>
		public string QueryStringprovinceid;
		public string QueryStringcityid;
		/// <summary>
		/// Sort order from the URL, URL-encoded in links; BeginSelectPaging1 accepts it only if
		/// empty or if IsOrderValid passes.
		/// </summary>
		public string QueryStringselectpaging1order;
		/// <summary>
		/// Requested page number; BeginSelectPaging1 parses it with int.Parse, and a negative value
		/// picks a page at random.
		/// </summary>
		public string QueryStringselectpaging1pageno;
		/// <summary>
		/// Keyword from the query string, which takes precedence over a posted keyword.
		/// </summary>
		public string QueryStringkeyword;
		public string[] Formadditional;
		public string[] Formauthor;
		public string[] Formcityid;
		public string[] Formcontent;
		public string[] Formcreatedate;
		public string[] Formimageurl;
		public string[] Formlinkurl;
		public string[] Formprovinceid;
		public string[] Formtitle;
		public string[] Formkeyword;
		/// <summary>
		/// Reused across calls; Load empties it first, so a second Generate call does not append to
		/// the previous page.
		/// </summary>
		public StringBuilder Result=new StringBuilder(31099);
		/// <summary>
		/// Effective search text shared by the search form, GetWhere, GetBaseUrl and GetUrl.
		/// </summary>
		private string _requestkeyword;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Switches GetUrl between "index.ashx?name=value" links and concatenated static file
		/// names.
		/// </summary>
		private bool _isStaticMode;
		private string _generateFileExtension;
		/// <summary>
		/// Current URL without "id", ending in "id", so row links append "=" and the row ID.
		/// </summary>
		private string _idUrl;
		/// <summary>
		/// Current URL plus the session token, ending in "_action", so forms and links append
		/// "=actionname".
		/// </summary>
		private string __actionUrl;
		/// <summary>
		/// Current URL with every parameter; Control2 and the password and exit links use it to
		/// build the return address.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Pooled connection obtained in the constructor; the list and single-record queries run on
		/// it.
		/// </summary>
		private Connection _connectionhailisearchengine;
		private DataTable _dataTable1;
		private string _dataTable1Order;
		/// <summary>
		/// The choose flags make each group of alternatives behave like if/else-if: the first
		/// matching branch sets its flag and later branches skip.
		/// </summary>
		private bool _choose1IsBreak;
		private bool _choose2IsBreak;
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		/// <summary>
		/// Row cursor shared by the SelectPaging1 loop, both row renderers and HtmlEncode4/5; it
		/// must point at the row being rendered.
		/// </summary>
		private int _selectPaging1Rows1RowIndex;
		private bool _choose3IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose4IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		/// <summary>
		/// Bounds of the numbered pager window, computed in SelectPaging1PagingNo1.
		/// </summary>
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		/// <summary>
		/// Loop counters for the page numbers left and right of the current page.
		/// </summary>
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private DataRow _selectRow1;
		private DataTable _dataTable3;
		private string _dataTable3Order;
		private bool _choose5IsBreak;
		private DataTable _dataTable4;
		private string _dataTable4Order;
		/// <summary>
		/// Result of the last action; true with a message shows inline text, false with a message
		/// shows a dialog script.
		/// </summary>
		private bool _actionResult;
		private string _message;

		/// <summary>
		/// The physical path locates application.config; the directory path prefixes the URLs built
		/// by GetBaseUrl.
		/// </summary>
		public index(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
			_connectionhailisearchengine=ConnectionPool.GetConnection("hailisearchengine");
		}
		/// <summary>
		/// Finalizer path, used only when Dispose was not called, since Dispose suppresses
		/// finalization.
		/// </summary>
		~index()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the paging result and the DataTable behind the selected row, nulling each so
		/// repeated calls do nothing; the isDisposing flag is not consulted, so the finalizer does
		/// the same release.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if(!(_selectPaging1==null))
			{
				_selectPaging1.Dispose();
				_selectPaging1=null;
			}
			if(!(_selectRow1==null))
			{
				_selectRow1.Table.Dispose();
				_selectRow1=null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Active mode leaves GetUrl producing query-string links.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		/// <summary>
		/// The file name is computed after Load, so it reflects the normalized region ids and
		/// keyword; for example provinceid 5 and extension ".html" give "indexprovinceid5.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode=true;
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		/// <summary>
		/// Input is normalized before any URL is built, and URLs are built before Control2 may
		/// redirect with _Url as the return address.
		/// </summary>
		private void Load()
		{
#line 6 "index.ashx"


#line default
#line 8 "index.ashx"

// Multiple posted keyword values are joined with commas; with neither source, the keyword stays
// null and no filter or breadcrumb appears.
if(QueryStringkeyword!=null)
{
_requestkeyword=QueryStringkeyword;
}
else if(Formkeyword!=null)
{
_requestkeyword=string.Join(",",Formkeyword);
}
// TryParse leaves 0 on failure, so "abc" becomes "0" and only integer text reaches the HTML,
// links, scripts and SQL built later.
if(QueryStringprovinceid!=null)
{
int provinceId;
int.TryParse(QueryStringprovinceid,out provinceId);
QueryStringprovinceid=provinceId.ToString();
}
if(QueryStringcityid!=null)
{
int cityId;
int.TryParse(QueryStringcityid,out cityId);
QueryStringcityid=cityId.ToString();
}

// With key null every parameter is kept; the result ends in "?" or "&" so a name can be appended
// directly.
_Url=GetBaseUrl(null);
// For example, directory "/admin/" and cityid 3 give "/admin/index.ashx?cityid=3&token=<session
// token>&_action"; _action itself is excluded so it is not repeated.
__actionUrl=GetBaseUrl("_action")+"token="+CurrentContext.GetSessionToken("indexactiontoken")+"&_action";
// Excluding "id" keeps the row links from carrying two id parameters.
_idUrl=GetBaseUrl("id")+"id";

#line default
#line 22 "index.ashx"
 #line default
			// Clears output left by an earlier call on the same instance.
			StringBuilder page=Result;
			if(page.Length>0)
			{
				page.Remove(0,page.Length);
			}
			// Control1 runs first because Control2 and Control4 read the application values it
			// caches.
			Control1(page);
			page.Append("\r\n");
			// Authentication comes before Control3 so an action runs only with an account in the
			// session.
			Control2(page);
			page.Append("\r\n");
			// The action runs before the list is queried, so the list and message reflect its
			// effect.
			Control3(page);
			page.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>示例搜索引擎 1.0</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"css/utility.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/region.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
			Control4(page);
			page.Append("\r\n<table id=\"header\">\r\n<tr>\r\n");
			DataTable1(page);
			page.Append("\r\n");

#line 187 "index.ashx"
// Resets the flag so exactly one search-form variant is emitted.
_choose1IsBreak=false;

#line default
#line 188 "index.ashx"
 #line default
			page.Append("\r\n");
			// City takes precedence: the form posts back with the city in its action so the region
			// filter survives a search, and the keyword is shown HTML-encoded.
			if(!_choose1IsBreak&&(QueryStringcityid!=null))
			{
				_choose1IsBreak=true;
				page.Append("\r\n<td><form name=\"search\" method=\"post\" action=\"?cityid=");
				page.Append(QueryStringcityid);
				page.Append("\"><input type=\"text\" name=\"keyword\" value=\"");
				page.Append(HtmlEncode1());
				page.Append("\" maxlength=\"10\"/><button type=\"submit\">搜索</button></form></td></tr>\r\n");
				// While a keyword is active, a breadcrumb links back to the unfiltered list for
				// the same region.
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
					page.Append("<tr><td colspan=\"2\"><a href=\"?cityid=");
					page.Append(QueryStringcityid);
					page.Append("\" target=\"_self\">信息列表</a>>>搜索结果</td></tr>");
				}
				page.Append("\r\n");
			}

#line 202 "index.ashx"
 #line default
			page.Append("\r\n");
			if(!_choose1IsBreak&&(QueryStringprovinceid!=null))
			{
				_choose1IsBreak=true;
				page.Append("\r\n<td><form name=\"search\" method=\"post\" action=\"?provinceid=");
				page.Append(QueryStringprovinceid);
				page.Append("\"><input type=\"text\" name=\"keyword\" value=\"");
				page.Append(HtmlEncode2());
				page.Append("\" maxlength=\"10\"/><button type=\"submit\">搜索</button></form></td></tr>\r\n");
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
					page.Append("<tr><td colspan=\"2\"><a href=\"?provinceid=");
					page.Append(QueryStringprovinceid);
					page.Append("\" target=\"_self\">信息列表</a>>>搜索结果</td></tr>");
				}
				page.Append("\r\n");
			}

#line 216 "index.ashx"
 #line default
			page.Append("\r\n");
			// With no region, the form posts to "?" and the breadcrumb links to the plain list.
			if(!_choose1IsBreak)
			{
				page.Append("\r\n<td><form name=\"search\" method=\"post\" action=\"?\"><input type=\"text\" name=\"keyword\" value=\"");
				page.Append(HtmlEncode3());
				page.Append("\" maxlength=\"10\"/><button type=\"submit\">搜索</button></form></td></tr>\r\n");
				if(!string.IsNullOrEmpty(_requestkeyword))
				{
					page.Append("<tr><td colspan=\"2\"><a href=\"?\" target=\"_self\">信息列表</a>>>搜索结果</td></tr>");
				}
				page.Append("\r\n");
			}

#line 227 "index.ashx"
 #line default
			page.Append("\r\n");
			page.Append("\r\n</table>\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n");

#line 238 "index.ashx"
// The tabs follow the same city-then-province-then-none precedence so each tab link keeps the
// region filter.
_choose2IsBreak=false;

#line default
#line 239 "index.ashx"
 #line default
			page.Append("\r\n");
			if(!_choose2IsBreak&&(QueryStringcityid!=null))
			{
				_choose2IsBreak=true;
				page.Append("\r\n<li class=\"focus\"><a href=\"index.ashx?cityid=");
				page.Append(QueryStringcityid);
				page.Append("\" target=\"_self\">信息管理</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkinfo.ashx?cityid=");
				page.Append(QueryStringcityid);
				page.Append("\" target=\"_self\">信息审核</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listinfosource.ashx?cityid=");
				page.Append(QueryStringcityid);
				page.Append("\" target=\"_self\">数据来源</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"collectinfos.ashx?cityid=");
				page.Append(QueryStringcityid);
				page.Append("\" target=\"_self\">采集数据</a></li>\r\n");
				// The settings tab appears only when the session account id equals 10001; the cast
				// expects the boxed int that Control2 stores.
				if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					page.Append("\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"setting.ashx?cityid=");
					page.Append(QueryStringcityid);
					page.Append("\" target=\"_self\">基本设置</a></li>\r\n");
				}
				page.Append("\r\n");
			}

#line 249 "index.ashx"
 #line default
			page.Append("\r\n");
			if(!_choose2IsBreak&&(QueryStringprovinceid!=null))
			{
				_choose2IsBreak=true;
				page.Append("\r\n<li class=\"focus\"><a href=\"index.ashx?provinceid=");
				page.Append(QueryStringprovinceid);
				page.Append("\" target=\"_self\">信息管理</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkinfo.ashx?provinceid=");
				page.Append(QueryStringprovinceid);
				page.Append("\" target=\"_self\">信息审核</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listinfosource.ashx?provinceid=");
				page.Append(QueryStringprovinceid);
				page.Append("\" target=\"_self\">数据来源</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"collectinfos.ashx?provinceid=");
				page.Append(QueryStringprovinceid);
				page.Append("\" target=\"_self\">采集数据</a></li>\r\n");
				if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					page.Append("\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"setting.ashx?provinceid=");
					page.Append(QueryStringprovinceid);
					page.Append("\" target=\"_self\">基本设置</a></li>\r\n");
				}
				page.Append("\r\n");
			}

#line 260 "index.ashx"
 #line default
			page.Append("\r\n");
			if(!_choose2IsBreak)
			{
				page.Append("\r\n<li class=\"focus\"><a href=\"index.ashx\" target=\"_self\">信息管理</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkinfo.ashx\" target=\"_self\">信息审核</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"listinfosource.ashx\" target=\"_self\">数据来源</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"collectinfos.ashx\" target=\"_self\">采集数据</a></li>\r\n");
				if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					page.Append("\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n");
				}
				page.Append("\r\n");
			}

#line 270 "index.ashx"
 #line default
			page.Append("\r\n");
			page.Append("\r\n</ul>\r\n</div>\r\n\r\n");
			// The list is rendered before the form, so the edit form sits below the paged records.
			SelectPaging1(page);
			page.Append("\r\n\r\n<hr/>\r\n\r\n");

#line 285 "index.ashx"
// With no record selected, an empty add form posts to the "addinfo" action.
if(QueryStringid==null)
{

#line default
#line 286 "index.ashx"
 #line default
			page.Append("\r\n<form name=\"info\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
			page.Append(__actionUrl);
			page.Append("=addinfo\" onsubmit=\"return CheckInfo();\">\r\n<table>\r\n");
			DataTable2(page);
			page.Append("\r\n<tr><td>来源网站名称:</td><td><input type=\"text\" name=\"author\" maxlength=\"20\" class=\"textbox\"/></td></tr>\r\n<tr><td>标题:</td><td><input type=\"text\" name=\"title\" maxlength=\"100\" class=\"textbox\"/></td></tr>\r\n<tr><td>网页地址:</td><td><input type=\"text\" id=\"linkurl\" name=\"linkurl\" maxlength=\"255\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectLinkFile('linkurl')\">选择</button></td></tr>\r\n<tr><td>图片地址:</td><td><input type=\"text\" id=\"imageurl\" name=\"imageurl\" maxlength=\"255\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImageFile('imageurl')\">选择</button></td></tr>\r\n<tr><td>简介:</td><td><textarea name=\"content\"></textarea></td></tr>\r\n<tr><td>附加:</td><td><textarea name=\"additional\"></textarea></td></tr>\r\n<tr><td>创建时间:</td><td><input type=\"text\" name=\"createdate\" value=\"");
			// The creation time defaults to the server's current time in its default string
			// format, which the add action later parses with DateTime.Parse.
			page.Append(System.DateTime.Now.ToString());
			page.Append("\" maxlength=\"20\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><input type=\"submit\" value=\"创建\"/></td></tr>\r\n</table>\r\n</form>\r\n");

#line 318 "index.ashx"
}

#line default
#line 319 "index.ashx"
 #line default
			page.Append("\r\n\r\n");

#line 321 "index.ashx"
// With a record selected, SelectRow1 renders the edit form, or an add form if the record is not
// found.
if(QueryStringid!=null)
{

#line default
#line 322 "index.ashx"
 #line default
			page.Append("\r\n");
			SelectRow1(page);
			page.Append("\r\n");

#line 376 "index.ashx"
}

#line default
#line 377 "index.ashx"
 #line default
			page.Append("\r\n\r\n<div id=\"message\">\r\n");

#line 380 "index.ashx"
// A successful action with a message shows it as plain text in the message block.
if(_actionResult&&!string.IsNullOrEmpty(_message))
{

#line default
#line 381 "index.ashx"
 #line default
			page.Append("\r\n提示:");
			page.Append(_message);
			page.Append("\r\n");

#line 383 "index.ashx"
}

#line default
#line 384 "index.ashx"
 #line default
			page.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");

#line 387 "index.ashx"
// A failed action with a message shows it through a ShowMessageDialog script placed after the
// closing html tag.
if(!_actionResult&&!string.IsNullOrEmpty(_message))
{

#line default
#line 388 "index.ashx"
 #line default
			page.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
			page.Append(_message);
			page.Append("\");</script>\r\n");

#line 391 "index.ashx"
}

#line default
#line 392 "index.ashx"
 #line default
			page.Append("\r\n");
		}
		/// <summary>
		/// Returns this page's URL carrying every current parameter except key, in fixed order id,
		/// provinceid, cityid, selectpaging1order, selectpaging1pageno, keyword; order and keyword
		/// are URL-encoded, and a trailing "&amp;" is added whenever any parameter was written, for
		/// example key "id" with id 7 and keyword "a b" gives
		/// "&lt;dir&gt;index.ashx?keyword=a+b&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
#line 812 "index.ashx"
string url=_directoryPath+"index.ashx?";

bool start=true;

if(key!="id"&&!string.IsNullOrEmpty(QueryStringid))
{
start=false;
url=url+"id="+QueryStringid;
}
if(key!="provinceid"&&!string.IsNullOrEmpty(QueryStringprovinceid))
{
if(start)
{
start=false;
url=url+"provinceid="+QueryStringprovinceid;
}
else
{
url=url+"&provinceid="+QueryStringprovinceid;
}
}
if(key!="cityid"&&!string.IsNullOrEmpty(QueryStringcityid))
{
if(start)
{
start=false;
url=url+"cityid="+QueryStringcityid;
}
else
{
url=url+"&cityid="+QueryStringcityid;
}
}
if(key!="selectpaging1order"&&!string.IsNullOrEmpty(QueryStringselectpaging1order))
{
if(start)
{
start=false;
url=url+"selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
}
else
{
url=url+"&selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
}
}
if(key!="selectpaging1pageno"&&!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
{
if(start)
{
start=false;
url=url+"selectpaging1pageno="+QueryStringselectpaging1pageno;
}
else
{
url=url+"&selectpaging1pageno="+QueryStringselectpaging1pageno;
}
}
// Uses the effective keyword, so a posted keyword is carried into later links as a query
// parameter.
if(key!="keyword"&&!string.IsNullOrEmpty(_requestkeyword))
{
if(start)
{
start=false;
url=url+"keyword="+HttpUtility.UrlEncode(_requestkeyword);
}
else
{
url=url+"&keyword="+HttpUtility.UrlEncode(_requestkeyword);
}
}

if(!start)url+="&";

return url;

#line default
		}
		/// <summary>
		/// Returns a link that sets key to value and keeps every other current parameter; the named
		/// key is written even when its value is empty, and key null keeps everything.
		/// </summary>
		private string GetUrl(string key,string value)
		{
			string url;
			// Static mode concatenates names and values without separators, for example cityid 3
			// and key "selectpaging1pageno" with "2" give "indexcityid3selectpaging1pageno2" plus
			// the extension.
			if(_isStaticMode)
			{
				url="index";
				if(key=="id")
				{
					url=url+"id"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringid))
				{
					url=url+"id"+QueryStringid;
				}
				if(key=="provinceid")
				{
					url=url+"provinceid"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringprovinceid))
				{
					url=url+"provinceid"+QueryStringprovinceid;
				}
				if(key=="cityid")
				{
					url=url+"cityid"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringcityid))
				{
					url=url+"cityid"+QueryStringcityid;
				}
				if(key=="selectpaging1order")
				{
					url=url+"selectpaging1order"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					url=url+"selectpaging1order"+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				if(key=="selectpaging1pageno")
				{
					url=url+"selectpaging1pageno"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					url=url+"selectpaging1pageno"+QueryStringselectpaging1pageno;
				}
				if(key=="keyword")
				{
					url=url+"keyword"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(_requestkeyword))
				{
					url=url+"keyword"+HttpUtility.UrlEncode(_requestkeyword);
				}
				url+=_generateFileExtension;
				return url;
			}
			// Active-mode links are relative and have no trailing separator, for example cityid 3
			// and page "4" give "index.ashx?cityid=3&selectpaging1pageno=4".
			url="index.ashx?";
			bool start=true;
			if(key=="id")
			{
				start=false;
				url=url+"id="+value;
			}
			else if(!string.IsNullOrEmpty(QueryStringid))
			{
				start=false;
				url=url+"id="+QueryStringid;
			}
			if(key=="provinceid")
			{
				url=url+(start?"":"&")+"provinceid="+value;
				start=false;
			}
			else if(!string.IsNullOrEmpty(QueryStringprovinceid))
			{
				url=url+(start?"":"&")+"provinceid="+QueryStringprovinceid;
				start=false;
			}
			if(key=="cityid")
			{
				url=url+(start?"":"&")+"cityid="+value;
				start=false;
			}
			else if(!string.IsNullOrEmpty(QueryStringcityid))
			{
				url=url+(start?"":"&")+"cityid="+QueryStringcityid;
				start=false;
			}
			if(key=="selectpaging1order")
			{
				url=url+(start?"":"&")+"selectpaging1order="+HttpUtility.UrlEncode(value);
				start=false;
			}
			else if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				url=url+(start?"":"&")+"selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				start=false;
			}
			if(key=="selectpaging1pageno")
			{
				url=url+(start?"":"&")+"selectpaging1pageno="+value;
				start=false;
			}
			else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				url=url+(start?"":"&")+"selectpaging1pageno="+QueryStringselectpaging1pageno;
				start=false;
			}
			if(key=="keyword")
			{
				url=url+(start?"":"&")+"keyword="+HttpUtility.UrlEncode(value);
			}
			else if(!string.IsNullOrEmpty(_requestkeyword))
			{
				url=url+(start?"":"&")+"keyword="+HttpUtility.UrlEncode(_requestkeyword);
			}
			return url;
		}

		/// <summary>
		/// Caches the server URLs and their key and vector values in application state from
		/// application.config; the outer check reads a key this method does not set itself, so the
		/// inner null checks are what keep cached entries from being rebuilt.
		/// </summary>
		private void Control1(StringBuilder result)
		{
#line 21 "index.ashx"

if(CurrentContext.GetApplication("htiebaadminurl")==null)
{
string url=HttpContext.Current.Request.Url.AbsoluteUri;
if(url.IndexOf('?')>-1)
{
url=url.Substring(0,url.IndexOf('?'));
}
url=url.Substring(0,url.LastIndexOf('/')+1);
// The config is read only when at least one value must be cached; each lookup expects the element
// and attribute to exist.
XmlDocument config=ConfigFile.Read(_physicalApplicationPath+"application.config");
if(CurrentContext.GetApplication("adminservernextclienturl")==null)
{
if(CurrentContext.GetApplication("adminserverurl")==null)
{
string serverUrl=config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
if(serverUrl=="")
{
serverUrl=url+"../";
}
else if(serverUrl[0]=='/')
{
string host=url.Substring(url.IndexOf("://")+3);
serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
}
else if(serverUrl.IndexOf("://")<0)
{
serverUrl=url+"../"+serverUrl;
}
// URL, key and vector are stored together, so a present URL implies the key and vector are cached
// too.
HttpContext.Current.Application["adminserverurl"]=serverUrl;
HttpContext.Current.Application["adminserverkey"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["adminservervector"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
}
// The next-client URL is refreshed whenever it is missing, even if the server URL was already
// cached.
HttpContext.Current.Application["adminservernextclienturl"]=config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
}
if(CurrentContext.GetApplication("userservernextclienturl")==null)
{
if(CurrentContext.GetApplication("userserverurl")==null)
{
string serverUrl=config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
if(serverUrl=="")
{
serverUrl=url+"../";
}
else if(serverUrl[0]=='/')
{
string host=url.Substring(url.IndexOf("://")+3);
serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
}
else if(serverUrl.IndexOf("://")<0)
{
serverUrl=url+"../"+serverUrl;
}
HttpContext.Current.Application["userserverurl"]=serverUrl;
HttpContext.Current.Application["userserverkey"]=config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
HttpContext.Current.Application["userservervector"]=config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
}
HttpContext.Current.Application["userservernextclienturl"]=config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
}
// The advertisement server needs only its URL; Control4 appends its admin page path.
if(CurrentContext.GetApplication("advertisementserverurl")==null)
{
string serverUrl=config.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
if(serverUrl=="")
{
serverUrl=url+"../";
}
else if(serverUrl[0]=='/')
{
string host=url.Substring(url.IndexOf("://")+3);
serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
}
else if(serverUrl.IndexOf("://")<0)
{
serverUrl=url+"../"+serverUrl;
}
HttpContext.Current.Application["advertisementserverurl"]=serverUrl;
}
// The search-engine URL is the parent of this admin directory.
if(CurrentContext.GetApplication("searchengineurl")==null)
{
HttpContext.Current.Application["searchengineurl"]=url+"../";
}
// Records this admin directory's absolute URL; return addresses are built by prefixing it to _Url.
HttpContext.Current.Application["searchengineadminurl"]=url;
}

#line default
		}
		/// <summary>
		/// Ensures the session holds an admin account: a stored cookie is decrypted and sent to the
		/// admin server's relogin endpoint, and if that yields nothing, throws, or there is no
		/// cookie, the browser is redirected to the admin server's login page with this page as the
		/// return address.
		/// </summary>
		private void Control2(StringBuilder result)
		{
#line 142 "index.ashx"

if(CurrentContext.GetSession("adminserveraccountid")==null)
{
if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
{
try
{
// The cookie is decrypted with the cached admin key and vector, then re-encrypted with the current
// time appended before being sent.
string data=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
string reloginData=Security.AESEncrypt(data+","+System.DateTime.Now,CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
string response=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+reloginData,10000,Encoding.UTF8);
// A non-empty reply is taken as "id,name"; an empty reply counts as a failed relogin.
if(response!="")
{
// Only the first field is parsed as the id and the name is everything after the first comma, so
// "12,ab,c" stores id 12 and name "ab,c"; a non-numeric id throws and lands in the catch branch.
HttpContext.Current.Session["adminserveraccountid"]=int.Parse(response.Split(',')[0]);
HttpContext.Current.Session["adminserveraccountname"]=response.Substring(response.IndexOf(',') + 1);
}
else
{
// Replaces the account cookie with an empty one on the widest two-label domain so a stale value is
// not tried again.
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hosts=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie=new HttpCookie("adminserveraccount");
// For a DNS host with at least two labels the domain keeps the last two with a leading dot, so
// "a.b.c" gives ".b.c"; an IP address or single-label host gives an empty domain.
cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns)&&(hosts.Length>1)?("."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1]):"";
cookie.Path="/";
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(cookie);
// Removes the trailing "?" or "&" that GetBaseUrl leaves, so the return address ends cleanly.
string url=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+url));
}
}
catch
{
HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
string[] hosts=HttpContext.Current.Request.Url.Host.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries);
HttpCookie cookie=new HttpCookie("adminserveraccount");
cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns)&&(hosts.Length>1)?("."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1]):"";
cookie.Path="/";
cookie.Expires=System.DateTime.Now.AddDays(1);
cookie.HttpOnly=true;
HttpContext.Current.Response.Cookies.Add(cookie);
string url=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+url));
}
}
else
{
// With no cookie there is nothing to try, so the browser goes straight to login.
string url=_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'});
HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+url));
}
}

#line default
		}
		/// <summary>
		/// Runs the requested change only when the query's token equals the session token that Load
		/// placed into __actionUrl, so links and forms not rendered for this session do nothing.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");

#line 279 "index.ashx"
if(QueryString_action!=null&&HttpContext.Current.Request.QueryString["token"]==CurrentContext.GetSessionToken("indexactiontoken"))
{
// An unknown action matches no case, leaving _actionResult false and _message null, so no message
// appears.
switch(QueryString_action)
{
case "addinfo":
// Posted arrays are joined with commas; city and province take the first value, parsed as int then
// cast to short and byte without overflow checks (province 300 becomes 44), each 0 when the field
// is absent; the create date is parsed from its first value.
_actionResult=BLL.Action.AddInfo(ref _message,string.Join(",",Formadditional),string.Join(",",Formauthor),Formcityid!=null?(short)int.Parse(Formcityid[0]):(short)0,string.Join(",",Formcontent),DateTime.Parse(Formcreatedate[0]),string.Join(",",Formimageurl),string.Join(",",Formlinkurl),Formprovinceid!=null?(byte)int.Parse(Formprovinceid[0]):(byte)0,string.Join(",",Formtitle));break;
case "updateinfo":
// Updates the record named by the id in the URL, which the edit form's action carries through
// __actionUrl.
_actionResult=BLL.Action.UpdateInfo(ref _message,int.Parse(QueryStringid),string.Join(",",Formadditional),string.Join(",",Formauthor),Formcityid!=null?(short)int.Parse(Formcityid[0]):(short)0,string.Join(",",Formcontent),DateTime.Parse(Formcreatedate[0]),string.Join(",",Formimageurl),string.Join(",",Formlinkurl),Formprovinceid!=null?(byte)int.Parse(Formprovinceid[0]):(byte)0,string.Join(",",Formtitle));break;
case "setinfotopnumber":
// The per-row actions take the record id from the _id parameter of the row links.
_actionResult=BLL.Action.SetInfoTopNumber(ref _message,int.Parse(QueryString_id));break;
case "cancelinfotopnumber":
_actionResult=BLL.Action.CancelInfoTopNumber(ref _message,int.Parse(QueryString_id));break;
case "incinfotopnumber":
_actionResult=BLL.Action.IncInfoTopNumber(ref _message,int.Parse(QueryString_id));break;
case "decinfotopnumber":
_actionResult=BLL.Action.DecInfoTopNumber(ref _message,int.Parse(QueryString_id));break;
case "deleteinfo":
_actionResult=BLL.Action.DeleteInfo(ref _message,int.Parse(QueryString_id));break;
case "toblacklistinfo":
_actionResult=BLL.Action.ToBlackList(ref _message,int.Parse(QueryString_id));break;
}
}

#line default
		}
		/// <summary>
		/// Writes the account bar: the session account name, links that open the advertisement,
		/// administrator and user lists in dialogs, and password-change and exit links that return
		/// here; the administrator link appears only for account id 10001.
		/// </summary>
		private void Control4(StringBuilder result)
		{
#line 175 "index.ashx"
 #line default
			result.Append("<div id=\"accountbar\">\r\n<b>");
			result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append("</b>|<a href=\"../s.ashx\" target=\"_blank\">网站首页</a>|<a href=\"#\" onclick=\"ShowUrlDialog('广告','");
			result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
			result.Append("admin/listadvertisement.ashx');\">广告</a>");
			if((int)CurrentContext.GetSession("adminserveraccountid")==10001)
			{
				result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('管理员','");
				result.Append(CurrentContext.GetApplicationString("adminserverurl"));
				result.Append("admin/listaccount.ashx');\">管理员</a>");
			}
			result.Append("|<a href=\"#\" onclick=\"ShowUrlDialog('用户','");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("admin/listaccount.ashx');\">用户</a>|<a href=\"");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("updateaccountpassword.ashx?backurl=");
			result.Append(UrlEncode1());
			result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");
			result.Append(CurrentContext.GetApplicationString("adminserverurl"));
			result.Append("login.ashx?_action=exit&backurl=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_top\">退出</a>\r\n&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=\"http://www.vendor.example\" target=\"_blank\">示例软件</a>\r\n</div>");
#line default
		}
		/// <summary>
		/// Produces the absolute URL of this page, without a trailing separator, URL-encoded for
		/// use as a backurl value; UrlEncode2 builds the same value.
		/// </summary>
		private string UrlEncode1()
		{
#line 171 "index.ashx"
StringBuilder url=new StringBuilder();
url.Append(CurrentContext.GetApplicationString("searchengineadminurl"));
url.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
return HttpUtility.UrlEncode(url.ToString());
#line default
		}
		private string UrlEncode2()
		{
#line 173 "index.ashx"
StringBuilder url=new StringBuilder();
url.Append(CurrentContext.GetApplicationString("searchengineadminurl"));
url.Append(_Url.TrimEnd(new char[]{'?'}).TrimEnd(new char[]{'&'}));
return HttpUtility.UrlEncode(url.ToString());
#line default
		}

		/// <summary>
		/// Emits the header region picker only when GetProvinceTop returns at least one row; the
		/// table serves only as that guard and is dropped afterwards.
		/// </summary>
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order="";

#line 184 "index.ashx"
_dataTable1=BLL.Utility.GetProvinceTop();

if(_dataTable1!=null&&_dataTable1.Rows.Count>0)
{
#line default
			result.Append("\r\n<td>\r\n地区:<select name=\"provinceid2\" id=\"provinceid2\" onchange=\"UpdateCity('2',true,0);GoProvince();\"></select>\r\n<select name=\"cityid2\" id=\"cityid2\" onchange=\"GoCity();\"></select>\r\n<script>\r\n");
#line 196 "index.ashx"
// With no region, both lists start unselected; a province id selects that province; a city id is
// passed to both calls, as in "UpdateProvince('2',true,0,3);UpdateCity('2',true,3);" for city 3.
if(QueryStringprovinceid==null&&QueryStringcityid==null)
{

#line default
			result.Append("UpdateProvince('2',true,0,0);UpdateCity('2',true,0);");
#line 197 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 198 "index.ashx"
if(QueryStringprovinceid!=null)
{

#line default
			result.Append("UpdateProvince('2',true,");
			result.Append(QueryStringprovinceid);
			result.Append(",0);");
#line 199 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 200 "index.ashx"
if(QueryStringcityid==null)
{

#line default
			result.Append("UpdateCity('2',true,0);");
#line 201 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 202 "index.ashx"
if(QueryStringcityid!=null)
{

#line default
			result.Append("UpdateProvince('2',true,0,");
			result.Append(QueryStringcityid);
			result.Append(");UpdateCity('2',true,");
			result.Append(QueryStringcityid);
			result.Append(");");
#line 203 "index.ashx"
}

#line default
			result.Append("\r\n</script>\r\n</td>\r\n");
#line 206 "index.ashx"

}

_dataTable1=null;

#line default
		}
		/// <summary>
		/// Encodes the keyword for the search box's value attribute; HtmlEncode2 and HtmlEncode3 do
		/// the same for the other form variants.
		/// </summary>
		private string HtmlEncode1()
		{
#line 194 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_requestkeyword);
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		private string HtmlEncode2()
		{
#line 214 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_requestkeyword);
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		private string HtmlEncode3()
		{
#line 225 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_requestkeyword);
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		/// <summary>
		/// Renders the paged list when BeginSelectPaging1 returns a page, otherwise a no-records
		/// tip.
		/// </summary>
		private void SelectPaging1(StringBuilder result)
		{

#line 292 "index.ashx"

if(BeginSelectPaging1())
{
#line default
			result.Append("\r\n<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\" action=\"");
			result.Append(__actionUrl);
			result.Append("=delete\">\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"10\"></th>\r\n<th width=\"60\">");
#line 302 "index.ashx"
// Each header has three states: sorted ascending links to "desc", sorted descending links to the
// bare column name, which BeginSelectPaging1 reads as ascending, and unsorted links to "asc", so
// clicks toggle direction.
if(_selectPaging1OrderColumnName=="id"&&_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","ID desc"));
			result.Append("\">编号▲</a>");
#line 303 "index.ashx"
}

#line default
#line 304 "index.ashx"
if(_selectPaging1OrderColumnName=="id"&&!_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","ID"));
			result.Append("\">编号▼</a>");
#line 305 "index.ashx"
}

#line default
#line 306 "index.ashx"
if(_selectPaging1OrderColumnName!="id")
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","ID asc"));
			result.Append("\">编号</a>");
#line 307 "index.ashx"
}

#line default
			result.Append("</th>\r\n<th>");
#line 310 "index.ashx"
if(_selectPaging1OrderColumnName=="title"&&_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","Title desc"));
			result.Append("\">标题▲</a>");
#line 311 "index.ashx"
}

#line default
#line 312 "index.ashx"
if(_selectPaging1OrderColumnName=="title"&&!_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","Title"));
			result.Append("\">标题▼</a>");
#line 313 "index.ashx"
}

#line default
#line 314 "index.ashx"
if(_selectPaging1OrderColumnName!="title")
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","Title asc"));
			result.Append("\">标题</a>");
#line 315 "index.ashx"
}

#line default
			result.Append("</th>\r\n<th width=\"70\">");
#line 318 "index.ashx"
if(_selectPaging1OrderColumnName=="createdate"&&_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","CreateDate desc"));
			result.Append("\">创建时间▲</a>");
#line 319 "index.ashx"
}

#line default
#line 320 "index.ashx"
if(_selectPaging1OrderColumnName=="createdate"&&!_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","CreateDate"));
			result.Append("\">创建时间▼</a>");
#line 321 "index.ashx"
}

#line default
#line 322 "index.ashx"
if(_selectPaging1OrderColumnName!="createdate")
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","CreateDate asc"));
			result.Append("\">创建时间</a>");
#line 323 "index.ashx"
}

#line default
			result.Append("</th>\r\n<th width=\"50\">");
#line 326 "index.ashx"
if(_selectPaging1OrderColumnName=="topnumber"&&_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","TopNumber desc"));
			result.Append("\">置顶▲</a>");
#line 327 "index.ashx"
}

#line default
#line 328 "index.ashx"
if(_selectPaging1OrderColumnName=="topnumber"&&!_selectPaging1OrderIsAsc)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1order","TopNumber"));
			result.Append("\">置顶▼</a>");
#line 329 "index.ashx"
}

#line default
#line 330 "index.ashx"
if(_selectPaging1OrderColumnName!="topnumber")
{

#line default
			result.Append("<a href=\"");
			// The top-number header's unsorted link uses the full default order, so ties keep
			// falling back to newest date and highest ID.
			result.Append(GetUrl("selectpaging1order","TopNumber asc,CreateDate desc,ID desc"));
			result.Append("\">置顶</a>");
#line 331 "index.ashx"
}

#line default
			result.Append("</th>\r\n<th width=\"90\">调节置顶顺序</th>\r\n<th width=\"90\">加入黑名单</th>\r\n<th width=\"30\">删除</th>\r\n<th width=\"30\">访问</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
#line 389 "index.ashx"
// Rows are rendered in pairs, plain then striped, advancing the shared index after each; an odd
// count ends on a plain row.
_selectPaging1Rows1RowIndex=0;

#line default
			while(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
			{
				result.Append("\r\n");
				SelectPaging1Rows1Row1(result);
				_selectPaging1Rows1RowIndex++;
				result.Append("\r\n");
				if(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
				{
					SelectPaging1Rows1Row2(result);
					_selectPaging1Rows1RowIndex++;
				}
				result.Append("\r\n");
			}
			result.Append("\r\n</tbody>\r\n</table>\r\n</form>\r\n");
			// The pager follows the table inside the same grid block and reads the still-open
			// paging result.
			SelectPaging1PagingNo1(result);
			result.Append("\r\n</div>\r\n");
			result.Append("\r\n");

#line 379 "index.ashx"

// The paging result is released here and nulled so Dispose does not release it again; returning
// skips the no-records tip.
_selectPaging1.Dispose();
_selectPaging1=null;
return;
}
#line default
			result.Append("<p class=\"tip\">暂时还没有信息</p>");
		}
		/// <summary>
		/// Counts matching records, settles the order and page number, and loads one page of five
		/// rows from the Info table; returns false when no page object comes back.
		/// </summary>
		private bool BeginSelectPaging1()
		{
#line 293 "index.ashx"
			ConnectionType connectionType=_connectionhailisearchengine.Type;
			string table="Info";
			string fieldsList="ID,Title,CreateDate,TopNumber,linkurl";
			string where=GetWhere();
			_selectPaging1Order="TopNumber asc,CreateDate desc,ID desc";

			if(QueryStringselectpaging1order!=null)
			{
				// An empty order is accepted and leaves no column name, so every header then shows
				// its unsorted link.
				string requestOrder=HttpUtility.UrlDecode(QueryStringselectpaging1order);
				if(requestOrder.Length==0||IsOrderValid(requestOrder,fieldsList))
				{
					_selectPaging1Order=requestOrder;
				}
			}
			if(!string.IsNullOrEmpty(_selectPaging1Order))
			{
				// The header state comes from the first order term only: its first word lowercased
				// is the column, and it counts as ascending when there is no second word or the
				// second is exactly "asc"; "CreateDate desc,ID desc" gives createdate, descending.
				string[] orderColumnNameAndIsAsc=_selectPaging1Order.Split(new char[]{','},StringSplitOptions.None)[0].Split(new char[]{' '},StringSplitOptions.None);
				_selectPaging1OrderColumnName=orderColumnNameAndIsAsc[0].ToLower();
				_selectPaging1OrderIsAsc=(orderColumnNameAndIsAsc.Length==1)||(orderColumnNameAndIsAsc[1]=="asc");
			}
			// The order is formatted for the connection's database type only after the header
			// state has been read from the readable form.
			_selectPaging1Order=SqlString.FormatOrder(connectionType,_selectPaging1Order);

			bool distinct=false;
			int pageSize=5;
			int pageNo=1;
			if(QueryStringselectpaging1pageno!=null)
			{
				// A value that is not an integer makes int.Parse throw.
				pageNo=int.Parse(QueryStringselectpaging1pageno);
			}
			string countSql=SqlString.SelectValue(connectionType,table,"count(ID)",where,"","");
			// The count is needed before paging so the paging SQL and page object know the total.
			int recordCount=_connectionhailisearchengine.SelectInt(countSql);
			// A negative page number picks a random page: 23 records at five per page give 4 full
			// pages plus a remainder, so 5 pages, and Random.Next is called with 1 and 6; with
			// zero or one page it stays at 1.
			if(pageNo<0)
			{
				int pageCount=recordCount/pageSize;
				if(recordCount% pageSize>0)
				{
					pageCount++;
				}
				pageNo=pageCount>1?Random.Next(1,pageCount+1):1;
			}
			string identityColumnName="ID";
			string pagingSql=SqlString.SelectPaging(connectionType,table,fieldsList,where
			,_selectPaging1Order,distinct,pageSize,pageNo,recordCount,identityColumnName);
			_selectPaging1=_connectionhailisearchengine.SelectPaging(pagingSql,recordCount,pageNo,pageSize);
			// A null page object makes SelectPaging1 show the no-records tip.
			return _selectPaging1!=null;

#line default
		}
		/// <summary>
		/// Accepts an order only if every comma-separated term, trimmed and split on single spaces,
		/// has at most two words, a first word equal to a listed field ignoring case, and an
		/// optional second word of "asc" or "desc".
		/// </summary>
		private static bool IsOrderValid(string order,string fieldsList)
		{
			string[] fields=fieldsList.Split(new char[]{','},StringSplitOptions.None);
			foreach(string part in order.Split(new char[]{','},StringSplitOptions.None))
			{
				// An empty term, as in a trailing comma, splits to one empty word, which matches
				// no field and fails.
				string[] items=part.Trim().Split(new char[]{' '},StringSplitOptions.None);
				if(items.Length>2)
				{
					return false;
				}
				bool isField=false;
				foreach(string field in fields)
				{
					if(string.Equals(field,items[0],StringComparison.OrdinalIgnoreCase))
					{
						isField=true;
						break;
					}
				}
				if(!isField)
				{
					return false;
				}
				// For example "TopNumber asc,CreateDate desc" passes, while "Title up" and "ID
				// desc asc" fail.
				if(items.Length==2&&!string.Equals(items[1],"asc",StringComparison.OrdinalIgnoreCase)&&!string.Equals(items[1],"desc",StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Renders one plain list row for the row at the shared index: selection marker, ID, title
		/// link, short date, top-number controls, blacklist and delete confirmations, and the visit
		/// link.
		/// </summary>
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td>\r\n");

#line 335 "index.ashx"
if(QueryStringid!=null)
{

#line default
			result.Append("\r\n");
#line 336 "index.ashx"
// The marker appears when the row's ID equals the id open for editing.
if(int.Parse(QueryStringid)==System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
{

#line default
			result.Append("<font color=\"green\">▶</font>");
#line 337 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 338 "index.ashx"
}

#line default
			result.Append("\r\n</td>\r\n<td>");
#line 342 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("</td>\r\n<td class=\"title\"><a href=\"");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\">");
			result.Append(HtmlEncode4());
			result.Append("</a></td>\r\n<td>\r\n");

#line 350 "index.ashx"
_choose3IsBreak=false;

#line default
#line 351 "index.ashx"
 #line default
			result.Append("\r\n");
			// The date cell shortens by age: today shows hour and minute, earlier this year shows
			// month-day, and older dates show year-month-day.
			if(!_choose3IsBreak&&(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday()))
			{
				_choose3IsBreak=true;
				_dateFormat1=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat1!=null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}

#line 354 "index.ashx"
 #line default
			result.Append("\r\n");
			if(!_choose3IsBreak&&(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()))
			{
				_choose3IsBreak=true;
				_dateFormat2=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat2!=null)
				{
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}

#line 357 "index.ashx"
 #line default
			result.Append("\r\n");
			if(!_choose3IsBreak)
			{
				_dateFormat3=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat3!=null)
				{
					result.Append(_dateFormat3.GetYear(4));
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}

#line 360 "index.ashx"
 #line default
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n");

#line 364 "index.ashx"
// Rows with top number at or below 2000000000 show a cancel link, the number and two move links;
// "decinfotopnumber" is labelled as moving up because the default order sorts top number
// ascending.
if(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"])<=2000000000)
{

#line default
			result.Append("\r\n<td class=\"yes\">√&nbsp;<a href=\"");
			result.Append(__actionUrl);
			result.Append("=cancelinfotopnumber&_id=");
#line 365 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">修改</a></td>\r\n<td>");
#line 366 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"].ToString());
#line default
			result.Append("&nbsp;<a href=\"");
			result.Append(__actionUrl);
			result.Append("=decinfotopnumber&_id=");
#line 367 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">上移</a>/<a href=\"");
			result.Append(__actionUrl);
			result.Append("=incinfotopnumber&_id=");
#line 367 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">下移</a></td>\r\n");
#line 368 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 369 "index.ashx"
// Rows whose top number is int.MaxValue show a set link and an empty cell in place of the number
// and move links.
if(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"])==int.MaxValue)
{

#line default
			result.Append("\r\n<td class=\"no\">×&nbsp;<a href=\"");
			result.Append(__actionUrl);
			result.Append("=setinfotopnumber&_id=");
#line 370 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">修改</a></td>\r\n<td></td>\r\n");
#line 371 "index.ashx"
}

#line default
			// Blacklist and delete go through the UrlActionConfirm script with the tokened action
			// URL, so the browser asks before following it.
			result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('加入黑名单','");
			result.Append(__actionUrl);
			result.Append("=toblacklistinfo&_id=");
#line 372 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("')\">加入黑名单</a></td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");
			result.Append(__actionUrl);
			result.Append("=deleteinfo&_id=");
#line 373 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("')\">删除</a></td>\r\n<td><a href=\"");
#line 374 "index.ashx"
// The stored link is passed through SafeLinkUrl before being placed in the href.
result.Append(SafeLinkUrl(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString()));
#line default
			result.Append("\" target=\"_blank\">访问</a></td>\r\n</tr>\r\n");
		}
		/// <summary>
		/// Returns "#" when the URL has a colon before its first '/', '?' or '#' and the part
		/// before that colon, trimmed and lowercased, is neither "http" nor "https"; otherwise
		/// returns the URL attribute-encoded.
		/// </summary>
		private static string SafeLinkUrl(string url)
		{
			int colon=url.IndexOf(':');
			if(colon>-1)
			{
				int end=url.IndexOfAny(new char[]{'/','?','#'});
				if(end<0||colon<end)
				{
					string scheme=url.Substring(0,colon).Trim().ToLower();
					if(scheme!="http"&&scheme!="https")
					{
						return "#";
					}
				}
			}
			return HttpUtility.HtmlAttributeEncode(url);
		}
		/// <summary>
		/// HTML-encodes the current row's title for the link text; HtmlEncode5 does the same for
		/// striped rows.
		/// </summary>
		private string HtmlEncode4()
		{
#line 347 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		/// <summary>
		/// Same as SelectPaging1Rows1Row1 except the row carries the stripe class.
		/// </summary>
		private void SelectPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n<tr class=\"stripe\">\r\n<td>\r\n");

#line 336 "index.ashx"
if(QueryStringid!=null)
{

#line default
			result.Append("\r\n");
#line 336 "index.ashx"
if(int.Parse(QueryStringid)==System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
{

#line default
			result.Append("<font color=\"green\">▶</font>");
#line 337 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 338 "index.ashx"
}

#line default
			result.Append("\r\n</td>\r\n<td>");
#line 342 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("</td>\r\n<td class=\"title\"><a href=\"");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
			result.Append("\">");
			result.Append(HtmlEncode5());
			result.Append("</a></td>\r\n<td>\r\n");

#line 350 "index.ashx"
_choose4IsBreak=false;

#line default
#line 351 "index.ashx"
 #line default
			result.Append("\r\n");
			if(!_choose4IsBreak&&(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetToday()))
			{
				_choose4IsBreak=true;
				_dateFormat4=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat4!=null)
				{
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}

#line 354 "index.ashx"
 #line default
			result.Append("\r\n");
			if(!_choose4IsBreak&&(Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"])>=DateTime.GetYearStartDate()))
			{
				_choose4IsBreak=true;
				_dateFormat5=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat5!=null)
				{
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}

#line 357 "index.ashx"
 #line default
			result.Append("\r\n");
			if(!_choose4IsBreak)
			{
				_dateFormat6=Convert.ToDateTime(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["CreateDate"]);
				if(_dateFormat6!=null)
				{
					result.Append(_dateFormat6.GetYear(4));
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}

#line 360 "index.ashx"
 #line default
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n");

#line 364 "index.ashx"
if(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"])<=2000000000)
{

#line default
			result.Append("\r\n<td class=\"yes\">√&nbsp;<a href=\"");
			result.Append(__actionUrl);
			result.Append("=cancelinfotopnumber&_id=");
#line 365 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">修改</a></td>\r\n<td>");
#line 366 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"].ToString());
#line default
			result.Append("&nbsp;<a href=\"");
			result.Append(__actionUrl);
			result.Append("=decinfotopnumber&_id=");
#line 367 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">上移</a>/<a href=\"");
			result.Append(__actionUrl);
			result.Append("=incinfotopnumber&_id=");
#line 367 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">下移</a></td>\r\n");
#line 368 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 369 "index.ashx"
if(System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["TopNumber"])==int.MaxValue)
{

#line default
			result.Append("\r\n<td class=\"no\">×&nbsp;<a href=\"");
			result.Append(__actionUrl);
			result.Append("=setinfotopnumber&_id=");
#line 370 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("\">修改</a></td>\r\n<td></td>\r\n");
#line 371 "index.ashx"
}

#line default
			result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('加入黑名单','");
			result.Append(__actionUrl);
			result.Append("=toblacklistinfo&_id=");
#line 372 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("')\">加入黑名单</a></td>\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('删除','");
			result.Append(__actionUrl);
			result.Append("=deleteinfo&_id=");
#line 373 "index.ashx"
result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
#line default
			result.Append("')\">删除</a></td>\r\n<td><a href=\"");
#line 374 "index.ashx"
result.Append(SafeLinkUrl(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["LinkUrl"].ToString()));
#line default
			result.Append("\" target=\"_blank\">访问</a></td>\r\n</tr>\r\n");
		}
		private string HtmlEncode5()
		{
#line 347 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Title"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		/// <summary>
		/// Chooses a window of at most ten page numbers: with ten pages or fewer all are shown;
		/// otherwise pages up to 6 show 1 to 10, a page more than four from the end shows page-5 to
		/// page+4, and others show the last ten; with 20 pages, page 8 shows 3 to 12 and page 16
		/// shows 11 to 20.
		/// </summary>
		private void SelectPaging1PagingNo1(StringBuilder result)
		{

#line 401 "index.ashx"
if(_selectPaging1.PageCount>10)
{
if(_selectPaging1.PageNo>6)
{
if(_selectPaging1.PageNo+4<_selectPaging1.PageCount)
{
_selectPaging1PagingNo1BeginNo=_selectPaging1.PageNo-5;
_selectPaging1PagingNo1EndNo=_selectPaging1PagingNo1BeginNo+9;
}
else
{
_selectPaging1PagingNo1EndNo=_selectPaging1.PageCount;
_selectPaging1PagingNo1BeginNo=_selectPaging1PagingNo1EndNo-9;
}
}
else
{
_selectPaging1PagingNo1BeginNo=1;
_selectPaging1PagingNo1EndNo=10;
}
}
else
{
_selectPaging1PagingNo1BeginNo=1;
_selectPaging1PagingNo1EndNo=_selectPaging1.PageCount;
}

// A single page gets no pager at all.
if(_selectPaging1.PageCount>1)
{

#line default
			result.Append("\r\n<div class=\"pager\">\r\n");
#line 424 "index.ashx"
// First and previous links appear only when there are more than ten pages and this is not page 1;
// next and last follow the same rule at the other end.
if(_selectPaging1.PageNo!=1&&_selectPaging1.PageCount>10)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1pageno","1"));
			result.Append("\">首页</a><a href=\"");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
			result.Append("\">上一页</a>");
#line 425 "index.ashx"
}

#line default
			result.Append("\r\n");
#line 426 "index.ashx"
_selectPaging1PagingNo1PL1No=_selectPaging1PagingNo1BeginNo;

#line default
#line 426 "index.ashx"
 #line default
			// Numbers from the window start up to the current page are links, the current page is
			// a plain span, and numbers after it run to the window end.
			while(_selectPaging1PagingNo1PL1No<_selectPaging1.PageNo)
			{
#line default
				result.Append("<a href=\"");
				result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PL1No.ToString()));
				result.Append("\">");
				result.Append(_selectPaging1PagingNo1PL1No.ToString());
				result.Append("</a>");
				_selectPaging1PagingNo1PL1No++;
#line default
			}
#line 428 "index.ashx"
 #line default
			result.Append("<span class=\"current\">");
			result.Append(_selectPaging1.PageNo.ToString());
			result.Append("</span>");
#line 430 "index.ashx"
_selectPaging1PagingNo1PR1No=_selectPaging1.PageNo+1;

#line default
#line 430 "index.ashx"
 #line default
			while(_selectPaging1PagingNo1PR1No<=_selectPaging1PagingNo1EndNo)
			{
#line default
				result.Append("<a href=\"");
				result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PR1No.ToString()));
				result.Append("\">");
				result.Append(_selectPaging1PagingNo1PR1No.ToString());
				result.Append("</a>");
				_selectPaging1PagingNo1PR1No++;
#line default
			}
#line 432 "index.ashx"
 #line default
			result.Append("\r\n");
#line 433 "index.ashx"
if(_selectPaging1.PageCount!=_selectPaging1.PageNo&&_selectPaging1.PageCount>10)
{

#line default
			result.Append("<a href=\"");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
			result.Append("\">下一页</a><a href=\"");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
			result.Append("\">尾页</a>");
#line 434 "index.ashx"
}

#line default
			result.Append("\r\n</div>\r\n");
#line 436 "index.ashx"

}

#line default
		}

		/// <summary>
		/// Emits the add form's region picker when provinces exist, starting from whatever the
		/// header picker (provinceid2, cityid2) currently shows in the browser.
		/// </summary>
		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order="";

#line 764 "index.ashx"
_dataTable2=BLL.Utility.GetProvinceTop();

if(_dataTable2!=null&&_dataTable2.Rows.Count>0)
{
#line default
			result.Append("\r\n<tr>\r\n<td>地区:</td>\r\n<td>\r\n<select name=\"provinceid\" id=\"provinceid\" onchange=\"UpdateCity('',true,0);\"></select>\r\n<select name=\"cityid\" id=\"cityid\"></select>\r\n<script>\r\nUpdateProvince('',true,$(\"provinceid2\").value,$(\"cityid2\").value);\r\nUpdateCity('',true,$(\"cityid2\").value);\r\n</script>\r\n</td>\r\n</tr>\r\n");
#line 769 "index.ashx"
}

_dataTable2=null;

#line default
		}
		/// <summary>
		/// Renders the edit form for the record named by the URL id, or an add form when no record
		/// is found.
		/// </summary>
		private void SelectRow1(StringBuilder result)
		{

#line 325 "index.ashx"

if(BeginSelectRow1())
{
#line default
			result.Append("\r\n<form name=\"info\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
			result.Append(__actionUrl);
			result.Append("=updateinfo\" onsubmit=\"return CheckInfo();\">\r\n<table style=\"float:left\">\r\n");
			DataTable3(result);
			result.Append("\r\n<tr><td>来源网站名称:</td><td><input type=\"text\" name=\"author\" value=\"");
			// Every text field is HTML-encoded from the record; the creation date is written with
			// its default string form, which the update action parses back.
			result.Append(HtmlEncode6());
			result.Append("\" maxlength=\"20\" class=\"textbox\"/></td></tr>\r\n<tr><td>标题:</td><td><input type=\"text\" name=\"title\" value=\"");
			result.Append(HtmlEncode7());
			result.Append("\" maxlength=\"100\" class=\"textbox\"/></td></tr>\r\n<tr><td>网页地址:</td><td><input type=\"text\" id=\"linkurl\" name=\"linkurl\" value=\"");
			result.Append(HtmlEncode8());
			result.Append("\" maxlength=\"255\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectLinkFile('linkurl')\">选择</button></td></tr>\r\n<tr><td>图片地址:</td><td><input type=\"text\" id=\"imageurl\" name=\"imageurl\" value=\"");
			result.Append(HtmlEncode9());
			result.Append("\" maxlength=\"255\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImageFile('imageurl')\">选择</button></td></tr>\r\n<tr><td>简介:</td><td><textarea name=\"content\" class=\"inputbox3\">");
			result.Append(HtmlEncode10());
			result.Append("</textarea></td></tr>\r\n<tr><td>附加:</td><td><textarea name=\"additional\">");
			result.Append(HtmlEncode11());
			result.Append("</textarea></td></tr>\r\n<tr><td>创建时间:</td><td><input type=\"text\" name=\"createdate\" value=\"");
			result.Append(_selectRow1["CreateDate"].ToString());
			result.Append("\" maxlength=\"20\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><input type=\"submit\" value=\"保存修改\"/>&nbsp;");

#line 357 "index.ashx"
_choose5IsBreak=false;

#line default
#line 358 "index.ashx"
 #line default
			// The "new" link keeps the region with province first, then city, then none, and adds
			// pageno=0.
			if(!_choose5IsBreak&&(QueryStringprovinceid!=null))
			{
				_choose5IsBreak=true;
				result.Append("<a href=\"index.ashx?provinceid=");
				result.Append(QueryStringprovinceid);
				result.Append("&pageno=0\" target=\"_self\">新建信息</a>");
			}

#line 361 "index.ashx"
 #line default
			if(!_choose5IsBreak&&(QueryStringcityid!=null))
			{
				_choose5IsBreak=true;
				result.Append("<a href=\"index.ashx?cityid=");
				result.Append(QueryStringcityid);
				result.Append("&pageno=0\" target=\"_self\">新建信息</a>");
			}

#line 364 "index.ashx"
 #line default
			if(!_choose5IsBreak)
			{
				result.Append("<a href=\"index.ashx?pageno=0\" target=\"_self\">新建信息</a>");
			}

#line 368 "index.ashx"
 #line default
			result.Append("\r\n</td></tr>\r\n</table>\r\n</form>\r\n");

#line 371 "index.ashx"
result.Append("\r\n");
#line 371 "index.ashx"

// The record's table is released and the row nulled here so Dispose does not release it again.
_selectRow1.Table.Dispose();
_selectRow1=null;
#line default
			return;
#line 373 "index.ashx"
}

#line default
			result.Append("\r\n<form name=\"info\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
			result.Append(__actionUrl);
			result.Append("=addinfo\" onsubmit=\"return CheckInfo();\">\r\n<table>\r\n");
			DataTable4(result);
			result.Append("\r\n<tr><td>来源网站名称:</td><td><input type=\"text\" name=\"author\" maxlength=\"20\" class=\"textbox\"/></td></tr>\r\n<tr><td>标题:</td><td><input type=\"text\" name=\"title\" maxlength=\"100\" class=\"textbox\"/></td></tr>\r\n<tr><td>网页地址:</td><td><input type=\"text\" id=\"linkurl\" name=\"linkurl\" maxlength=\"255\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectLinkFile('linkurl')\">选择</button></td></tr>\r\n<tr><td>图片地址:</td><td><input type=\"text\" id=\"imageurl\" name=\"imageurl\" maxlength=\"255\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImageFile('imageurl')\">选择</button></td></tr>\r\n<tr><td>简介:</td><td><textarea name=\"content\"></textarea></td></tr>\r\n<tr><td>附加:</td><td><textarea name=\"additional\"></textarea></td></tr>\r\n<tr><td>创建时间:</td><td><input type=\"text\" name=\"createdate\" value=\"");
			result.Append(System.DateTime.Now.ToString());
			result.Append("\" maxlength=\"20\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><input type=\"submit\" value=\"创建\"/></td></tr>\r\n</table>\r\n</form>\r\n");
#line 399 "index.ashx"

#line default
		}
		/// <summary>
		/// Loads the chosen record's fields from the Info table; the id is parsed as an int and
		/// formatted for the database type before entering the condition, and a non-numeric id
		/// throws.
		/// </summary>
		private bool BeginSelectRow1()
		{
#line 326 "index.ashx"
			ConnectionType connectionType=_connectionhailisearchengine.Type;
			string table="Info";
			string fieldsList="createdate,provinceid,cityid,author,title,linkurl,imageurl,content,additional";
			string where="id="+FieldValue.Int(connectionType,int.Parse(QueryStringid));
			string order="";
			string identityColumnName="ID";
			string selectSql=SqlString.SelectRow(connectionType,table,fieldsList,where,order,identityColumnName);
			_selectRow1=_connectionhailisearchengine.SelectRow(selectSql);
			return _selectRow1!=null;

#line default
		}

		/// <summary>
		/// Seeds the edit form's region picker from the loaded record, so it must run while
		/// _selectRow1 is still set, before SelectRow1 releases it.
		/// </summary>
		private void DataTable3(StringBuilder result)
		{
			_dataTable3Order="";

#line 767 "index.ashx"
_dataTable3=BLL.Utility.GetProvinceTop();

if(_dataTable3!=null&&_dataTable3.Rows.Count>0)
{
#line default
			result.Append("\r\n<tr>\r\n<td>地区:</td>\r\n<td>\r\n<select name=\"provinceid\" id=\"provinceid\" onchange=\"UpdateCity('',true,0);\"></select>\r\n<select name=\"cityid\" id=\"cityid\"></select>\r\n<script>\r\nUpdateProvince('',true,");
#line 780 "index.ashx"
result.Append(_selectRow1["ProvinceID"].ToString());
#line default
			result.Append(",");
#line 780 "index.ashx"
result.Append(_selectRow1["CityID"].ToString());
#line default
			result.Append(");\r\nUpdateCity('',true,");
#line 781 "index.ashx"
result.Append(_selectRow1["CityID"].ToString());
#line default
			result.Append(");\r\n</script>\r\n</td>\r\n</tr>\r\n");
#line 784 "index.ashx"
}

_dataTable3=null;

#line default
		}
		/// <summary>
		/// HtmlEncode6 to HtmlEncode11 each HTML-encode one column of the loaded record for the
		/// edit form.
		/// </summary>
		private string HtmlEncode6()
		{
#line 345 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectRow1["Author"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		private string HtmlEncode7()
		{
#line 346 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectRow1["Title"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		private string HtmlEncode8()
		{
#line 347 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectRow1["LinkUrl"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		private string HtmlEncode9()
		{
#line 348 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectRow1["ImageUrl"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		private string HtmlEncode10()
		{
#line 349 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectRow1["Content"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		private string HtmlEncode11()
		{
#line 350 "index.ashx"
StringBuilder html=new StringBuilder();
html.Append(_selectRow1["Additional"].ToString());
return HttpUtility.HtmlEncode(html.ToString());
#line default
		}
		/// <summary>
		/// Same picker as DataTable2, used by the add form that appears when the selected record is
		/// missing.
		/// </summary>
		private void DataTable4(StringBuilder result)
		{
			_dataTable4Order="";

#line 791 "index.ashx"
_dataTable4=BLL.Utility.GetProvinceTop();

if(_dataTable4!=null&&_dataTable4.Rows.Count>0)
{
#line default
			result.Append("\r\n<tr>\r\n<td>地区:</td>\r\n<td>\r\n<select name=\"provinceid\" id=\"provinceid\" onchange=\"UpdateCity('',true,0);\"></select>\r\n<select name=\"cityid\" id=\"cityid\"></select>\r\n<script>\r\nUpdateProvince('',true,$(\"provinceid2\").value,$(\"cityid2\").value);\r\nUpdateCity('',true,$(\"cityid2\").value);\r\n</script>\r\n</td>\r\n</tr>\r\n");
#line 796 "index.ashx"
}

_dataTable4=null;

#line default
		}
		
		/// <summary>
		/// Builds the list's filter: only passed records, narrowed by province, or by city when no
		/// province is given, and by a keyword match in title or content.
		/// </summary>
		private string GetWhere()
		{
#line 650 "index.ashx"
ConnectionType connectionType=ConnectionPool.GetConnectionType("hailisearchengine");
string where="IsPassed="+FieldValue.Bool(connectionType,true);
// The id is parsed again, so text that fails to parse filters on 0.
if(QueryStringprovinceid!=null)
{
int provinceId;
int.TryParse(QueryStringprovinceid,out provinceId);
where=where+" and ProvinceID="+FieldValue.Int(connectionType,provinceId);
}
else if(QueryStringcityid!=null)
{
int cityId;
int.TryParse(QueryStringcityid,out cityId);
where=where+" and CityID="+FieldValue.Int(connectionType,cityId);
}
// The keyword is trimmed, and a keyword of only spaces adds no condition; otherwise it is
// formatted for the database, wrapped in '%' on both sides and matched with "like" against Title
// or Content.
if(!string.IsNullOrEmpty(_requestkeyword))
{
string requestkeyword=_requestkeyword.Trim();
if(requestkeyword!="")
{
where=where+" and (Title like "+FieldValue.String(connectionType,"%"+FieldValue.Format(connectionType,requestkeyword)+"%")+" or Content like "+FieldValue.String(connectionType,"%"+FieldValue.Format(connectionType,requestkeyword)+"%")+")";
}
}
return where;

#line default
		}
	}
}
