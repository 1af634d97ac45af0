/*
 * Renders an admin HTML page that lists crawl sources from the InfoSource table five per page,
 * shows an edit form for the source picked by id or else a create form, and offers links to clear
 * or delete each source. A caller fills the public QueryString* and Form* fields, then calls
 * GenerateActivePage or GenerateStaticPage, and both run Load, which clears Result and appends the
 * page in order. Load first caches server URLs in application state, then restores the login from
 * a cookie or redirects, then runs any requested _action through the business layer, and only then
 * renders, so the list reflects the action just taken. Links are rebuilt from the current query
 * values by GetBaseUrl and GetUrl, and paging and row state live in private fields shared by the
 * render helpers.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.Security.Cryptography;
using SearchEngineBLL = LordaTor.SearchEngine.BLL;
using SearchEngineRobotBLL = LordaTor.SearchEngineRobot.BLL;
namespace LordaTor.SearchEngine.Web.admin
{
	using DateTime = System.DateTime;
/// <summary>
/// Builds one page per Load into the reusable Result buffer. It takes a pooled connection in its
/// constructor, and Dispose or the finalizer frees any paging result or selected row that rendering
/// did not already release.
/// </summary>
public class listinfosource : System.IDisposable
{
/// <summary>
/// Operation that Control3 runs before rendering. When it is null the page only renders.
/// </summary>
public System.String QueryString_action;
/// <summary>
/// Id of the source being edited. When set, the edit form replaces the create form and the matching
/// list row gets a marker. It is read with Int32.Parse wherever it is used, so a non-numeric value
/// throws.
/// </summary>
public System.String QueryStringid;
/// <summary>
/// Target id for deleteinfosource. It is kept apart from QueryStringid so that a delete link does
/// not change which record the edit form shows.
/// </summary>
public System.String QueryString_id;
/// <summary>
/// Author value passed to DeleteInfo by the clear-data link.
/// </summary>
public System.String QueryString_author;
/// <summary>
/// Province filter. GetWhere and the new-source link check it before cityid, but the tab bar in
/// Load checks cityid first.
/// </summary>
public System.String QueryStringprovinceid;
public System.String QueryStringcityid;
/// <summary>
/// Sort spec for the list, such as "Author desc". BeginSelectPaging1 checks it against the
/// IsSelectPaging1Order whitelist before it reaches SQL.
/// </summary>
public System.String QueryStringselectpaging1order;
/// <summary>
/// One-based list page. A negative value makes BeginSelectPaging1 pick a page at random.
/// </summary>
public System.String QueryStringselectpaging1pageno;
/// <summary>
/// Posted form values, one array per field. Control3 joins the text fields with commas and reads
/// only element 0 of the numeric and boolean fields.
/// </summary>
public System.String[] Formauthor;
public System.String[] Formcityid;
public System.String[] Formcontentregex;
public System.String[] Formcreatedateregex;
public System.String[] Formimageurlregex;
public System.String[] Formisopened;
public System.String[] Formlinkurl;
public System.String[] Formlinkurlregex;
public System.String[] Formmaxsearchpagecount;
public System.String[] Formminsearchpagecount;
public System.String[] Formpagecountregex;
public System.String[] Formprovinceid;
public System.String[] Formtimeout;
public System.String[] Formtitleregex;
public System.String[] Formvaliditydays;
/// <summary>
/// Application root on disk, used to locate application.config in Control1.
/// </summary>
private System.String _physicalApplicationPath;
/// <summary>
/// Prefix that GetBaseUrl puts in front of listinfosource.ashx.
/// </summary>
private System.String _directoryPath;
/// <summary>
/// Set by the two Generate methods and read by GetUrl to choose between file-name links and
/// query-string links.
/// </summary>
private System.Boolean _isStaticMode;
private System.String _generateFileExtension;
/// <summary>
/// Link prefixes computed once per Load by GetBaseUrl. Each one ends so that the caller appends
/// "=value" next.
/// </summary>
private System.String _idUrl;
private System.String __actionUrl;
private System.String _Url;
/// <summary>
/// Pooled connection fetched by name in the constructor and used by BeginSelectPaging1 and
/// BeginSelectRow1.
/// </summary>
private DBUtility.Connection _connectionhailisearchenginerobot;
/// <summary>
/// The region tables below hold GetProvinceTop results only while their helper runs, and each
/// helper sets its table back to null.
/// </summary>
private System.Data.DataTable _dataTable1;
private System.String _dataTable1Order;
/// <summary>
/// Lets the three tab branches in Load act like a switch: the first branch that matches sets it,
/// and the later branches are skipped.
/// </summary>
private System.Boolean _choose1IsBreak;
/// <summary>
/// Current page of list rows. SelectPaging1 disposes it and sets it to null after rendering.
/// </summary>
private DataPaging _selectPaging1;
private System.String _selectPaging1Order;
/// <summary>
/// Lower-cased column and direction of the first sort term. They decide which arrow and which
/// toggle link the Author header shows.
/// </summary>
private System.String _selectPaging1OrderColumnName;
private System.Boolean _selectPaging1OrderIsAsc;
/// <summary>
/// Row cursor shared by the row renderers and by HtmlEncode1/2 and UrlEncode3/4, which read the row
/// at this index.
/// </summary>
private System.Int32 _selectPaging1Rows1RowIndex;
/// <summary>
/// First and last page numbers shown in the pager window, plus the loop counters for the numbers
/// left and right of the current page.
/// </summary>
private System.Int32 _selectPaging1PagingNo1BeginNo;
private System.Int32 _selectPaging1PagingNo1EndNo;
private System.Int32 _selectPaging1PagingNo1PL1No;
private System.Int32 _selectPaging1PagingNo1PR1No;
private System.Data.DataTable _dataTable2;
private System.String _dataTable2Order;
/// <summary>
/// Record being edited. SelectRow1 disposes its table after the form is written.
/// </summary>
private System.Data.DataRow _selectRow1;
private System.Data.DataTable _dataTable3;
private System.String _dataTable3Order;
private System.Boolean _choose2IsBreak;
private System.Data.DataTable _dataTable4;
private System.String _dataTable4Order;
/// <summary>
/// Outcome of the action run in Control3, filled through ref by the business layer. On success the
/// message is shown inline, and on failure it is shown as a dialog script.
/// </summary>
private System.Boolean _actionResult;
private System.String _message;
/// <summary>
/// Output buffer reused across Load calls. The capacity is only a preallocation.
/// </summary>
public System.Text.StringBuilder Result=new System.Text.StringBuilder(30041);
/// <summary>
/// Takes the connection here, so every instance holds a pooled connection from construction on.
/// </summary>
public listinfosource(System.String physicalApplicationPath,System.String directoryPath)
{
	_physicalApplicationPath=physicalApplicationPath;
	_directoryPath=directoryPath;
	_connectionhailisearchenginerobot=DBUtility.ConnectionPool.GetConnection("hailisearchenginerobot");
}
/// <summary>
/// Both the finalizer and Dispose run the same release steps, because Dispose(bool) never reads
/// isDisposing.
/// </summary>
~listinfosource()
{
	Dispose(false);
}
protected virtual void Dispose(System.Boolean isDisposing)
{
	// Null checks make repeated Dispose calls harmless, because each resource is nulled after it
	// is freed.
	if(_selectPaging1!=null)
	{
		_selectPaging1.Dispose();
		_selectPaging1=null;
	}
	if(_selectRow1!=null)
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
/// Links point at listinfosource.ashx with query strings.
/// </summary>
public StringBuilder GenerateActivePage()
{
	_isStaticMode=false;
	Load();
	return Result;
}
/// <summary>
/// In static mode the links and the returned file name come from GetUrl's concatenated form. For
/// example, id "7" with extension ".htm" gives fileName "listinfosourceid7.htm".
/// </summary>
public StringBuilder GenerateStaticPage(out System.String fileName,System.String extension)
{
	_isStaticMode=true;
	_generateFileExtension=extension;
	Load();
	fileName=GetUrl(null,null);
	return Result;
}
/// <summary>
/// Writes the whole page into Result. The order of the Control calls matters, as noted below.
/// </summary>
private void Load()
{
	// _Url repeats every current query value and ends with '&', or with '?' if there is none. For
	// id=7 and cityid=3 it is dir+"listinfosource.ashx?id=7&cityid=3&". __actionUrl and _idUrl
	// leave out their own key and append it, so callers add "=value".
	_Url=GetBaseUrl(null);
	__actionUrl=GetBaseUrl("_action")+"_action";
	_idUrl=GetBaseUrl("id")+"id";
	StringBuilder result=Result;
	// Result is reused across calls, so leftover text from an earlier Load is removed first.
	if(result.Length>0)
	{
		result.Remove(0,result.Length);
	}
	// Control1 must run before Control2, because Control2 reads the admin server URL, key and
	// vector that Control1 puts into application state.
	Control1(result);
	result.Append(@"
");
	// If there is no login, Control2 redirects. Response.Redirect with one argument ends the
	// request, so the later session casts are not reached without an account id.
	Control2(result);
	result.Append(@"
");
	// The action runs before any list or form is read, so deletes and updates show up in this same
	// response.
	Control3(result);
	result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>示例搜索引擎 1.0</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" type=""text/css"" href=""css/utility.css""/>
<script src=""../js/utility.js""></script>
<script src=""js/region.js""></script>
<script src=""js/main.js""></script>
</head>
<body>
");
	Control4(result);
	result.Append(@"
");
	DataTable1(result);
	result.Append(@"
<div class=""tab"">
<ul>
<li class=""first""></li>
");
	// Tabs keep the current city or province filter in their links. City is checked before
	// province here.
	_choose1IsBreak=false;
	result.Append(@"
");
	if(!_choose1IsBreak && QueryStringcityid!=null)
	{
		_choose1IsBreak=true;
		result.Append(@"
<li><a href=""index.ashx?cityid=");
		result.Append(HttpUtility.UrlEncode(QueryStringcityid));
		result.Append(@""" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li><a href=""checkinfo.ashx?cityid=");
		result.Append(HttpUtility.UrlEncode(QueryStringcityid));
		result.Append(@""" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""listinfosource.ashx?cityid=");
		result.Append(HttpUtility.UrlEncode(QueryStringcityid));
		result.Append(@""" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li><a href=""collectinfos.ashx?cityid=");
		result.Append(HttpUtility.UrlEncode(QueryStringcityid));
		result.Append(@""" target=""_self"">采集数据</a></li>
");
		// The settings tab is shown only when the session account id equals 10001. The same check
		// appears in every tab branch and in Control4.
		if((Int32)WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001)
		{
			result.Append(@"
<li class=""divide"">|</li>
<li><a href=""setting.ashx?cityid=");
			result.Append(HttpUtility.UrlEncode(QueryStringcityid));
			result.Append(@""" target=""_self"">基本设置</a></li>
");
		}
		result.Append(@"
");
	}
	result.Append(@"
");
	if(!_choose1IsBreak && QueryStringprovinceid!=null)
	{
		_choose1IsBreak=true;
		result.Append(@"
<li><a href=""index.ashx?provinceid=");
		result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
		result.Append(@""" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li><a href=""checkinfo.ashx?provinceid=");
		result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
		result.Append(@""" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""listinfosource.ashx?provinceid=");
		result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
		result.Append(@""" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li><a href=""collectinfos.ashx?provinceid=");
		result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
		result.Append(@""" target=""_self"">采集数据</a></li>
");
		if((Int32)WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001)
		{
			result.Append(@"
<li class=""divide"">|</li>
<li><a href=""setting.ashx?provinceid=");
			result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
			result.Append(@""" target=""_self"">基本设置</a></li>
");
		}
		result.Append(@"
");
	}
	result.Append(@"
");
	if(!_choose1IsBreak)
	{
		result.Append(@"
<li><a href=""index.ashx"" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li><a href=""checkinfo.ashx"" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""listinfosource.ashx"" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li><a href=""collectinfos.ashx"" target=""_self"">采集数据</a></li>
");
		if((Int32)WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001)
		{
			result.Append(@"
<li class=""divide"">|</li>
<li><a href=""setting.ashx"" target=""_self"">基本设置</a></li>
");
		}
		result.Append(@"
");
	}
	result.Append(@"
");
	result.Append(@"
</ul>
</div>

");
	// The source list and its pager, or a short note when no page is returned.
	SelectPaging1(result);
	result.Append(@"

<hr/>

");
	// With no id, the create form is shown. With an id, SelectRow1 shows the edit form, or the
	// same create form if the id matches no record.
	if(QueryStringid==null)
	{
		result.Append(@"
<form name=""infosource"" method=""post"" enctype=""multipart/form-data"" action=""?_action=addinfosource&pageno=0"" onsubmit=""return CheckInfoSource();"">
<table>
");
		DataTable2(result);
		result.Append(@"
<tr><td>来源网站名称:</td><td><input type=""text"" name=""author"" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td>来源地址:</td><td><input type=""text"" name=""linkurl"" maxlength=""1000"" class=""textbox""/></td></tr>
<tr><td>超时时间(毫秒):</td><td><input type=""text"" name=""timeout"" maxlength=""10"" class=""textbox"" value=""5000""/></td></tr>
<tr><td>最少持续搜索几页:</td><td><input type=""text"" name=""minsearchpagecount"" maxlength=""10"" class=""textbox"" value=""0""/></td></tr>
<tr><td>最多持续搜索几页:</td><td><input type=""text"" name=""maxsearchpagecount"" maxlength=""10"" class=""textbox"" value=""100""/></td></tr>
<tr><td>收录几天内的数据:</td><td><input type=""text"" name=""validitydays"" maxlength=""60"" class=""textbox"" value=""100""/></td></tr>
<tr><td>页数正则表达式:</td><td><input type=""text"" name=""pagecountregex"" maxlength=""255"" class=""textbox"" value=""");
		// Default regex values are HTML-encoded so that quotes and angle brackets in them stay
		// inside the value attribute. For example, a double quote becomes &quot;.
		result.Append(HtmlEncode3());
		result.Append(@"""/></td></tr>
<tr><td>页面链接正则表达式:</td><td><input type=""text"" name=""linkurlregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode4());
		result.Append(@"""/></td></tr>
<tr><td>标题正则表达式:</td><td><input type=""text"" name=""titleregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode5());
		result.Append(@"""/></td></tr>
<tr><td>图片地址正则表达式:</td><td><input type=""text"" name=""imageurlregex"" maxlength=""255"" class=""textbox"" value=""""/></td></tr>
<tr><td>内容简介正则表达式:</td><td><input type=""text"" name=""contentregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode6());
		result.Append(@"""/></td></tr>
<tr><td>发布日期正则表达式:</td><td><input type=""text"" name=""createdateregex"" maxlength=""255"" class=""textbox"" value=""""/></td></tr>
<tr>
<td>状态:</td>
<td>
<input type=""radio"" name=""isopened"" id=""isopened1"" value=""true"" checked/><label for=""isopened1"">启用</label>
<input type=""radio"" name=""isopened"" id=""isopened2"" value=""false""/><label for=""isopened2"">停用</label>
</td>
</tr>
<tr><td></td><td><input type=""submit"" value=""创建""/></td></tr>
</table>
</form>
");
	}
	result.Append(@"

");
	if(QueryStringid!=null)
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
	// A successful action shows its message in the page body, and a failed one shows it in a
	// dialog script after the closing html tag.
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
/// Builds an absolute link to this page that repeats each non-empty query value except the one
/// named by key, in the fixed order id, provinceid, cityid, selectpaging1order,
/// selectpaging1pageno. _action, _id and _author are never carried over, so these links do not
/// repeat an action. Example: key "id" with id "7" and cityid "3" gives
/// "...listinfosource.ashx?cityid=3&amp;".
/// </summary>
private System.String GetBaseUrl(System.String key)
{
	String url=_directoryPath+"listinfosource.ashx?";
	Boolean isFirst=true;
	if(key!="id" && !String.IsNullOrEmpty(QueryStringid))
	{
		isFirst=false;
		url+="id="+HttpUtility.UrlEncode(QueryStringid);
	}
	if(key!="provinceid" && !String.IsNullOrEmpty(QueryStringprovinceid))
	{
		if(isFirst)
		{
			isFirst=false;
			url+="provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
		}
		else
		{
			url+="&provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
		}
	}
	if(key!="cityid" && !String.IsNullOrEmpty(QueryStringcityid))
	{
		if(isFirst)
		{
			isFirst=false;
			url+="cityid="+HttpUtility.UrlEncode(QueryStringcityid);
		}
		else
		{
			url+="&cityid="+HttpUtility.UrlEncode(QueryStringcityid);
		}
	}
	if(key!="selectpaging1order" && !String.IsNullOrEmpty(QueryStringselectpaging1order))
	{
		if(isFirst)
		{
			isFirst=false;
			url+="selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
		}
		else
		{
			url+="&selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
		}
	}
	if(key!="selectpaging1pageno" && !String.IsNullOrEmpty(QueryStringselectpaging1pageno))
	{
		if(isFirst)
		{
			isFirst=false;
			url+="selectpaging1pageno="+HttpUtility.UrlEncode(QueryStringselectpaging1pageno);
		}
		else
		{
			url+="&selectpaging1pageno="+HttpUtility.UrlEncode(QueryStringselectpaging1pageno);
		}
	}
	// A trailing '&' is added only after at least one pair, so the caller can always append "key"
	// and then "=value".
	if(!isFirst)
	{
		url+="&";
	}
	return url;
}
/// <summary>
/// Builds a link in which key takes the given value and the other current values are kept. In
/// static mode it is a file name made of names and values with no separators. Otherwise it is a
/// relative query string with no trailing '&amp;'. The given value is URL-encoded only for
/// selectpaging1order.
/// </summary>
private String GetUrl(System.String key,System.String value)
{
	if(_isStaticMode)
	{
		// Example: cityid "3" with key "selectpaging1pageno" and value "2" gives
		// "listinfosourcecityid3selectpaging1pageno2" plus the extension.
		String url="listinfosource";
		if(key=="id")
		{
			url+="id"+value;
		}
		else if(!String.IsNullOrEmpty(QueryStringid))
		{
			url+="id"+QueryStringid;
		}
		if(key=="provinceid")
		{
			url+="provinceid"+value;
		}
		else if(!String.IsNullOrEmpty(QueryStringprovinceid))
		{
			url+="provinceid"+QueryStringprovinceid;
		}
		if(key=="cityid")
		{
			url+="cityid"+value;
		}
		else if(!String.IsNullOrEmpty(QueryStringcityid))
		{
			url+="cityid"+QueryStringcityid;
		}
		if(key=="selectpaging1order")
		{
			// The sort value is encoded because it holds spaces, for example "Author desc" becomes
			// "Author+desc".
			url+="selectpaging1order"+HttpUtility.UrlEncode(value);
		}
		else if(!String.IsNullOrEmpty(QueryStringselectpaging1order))
		{
			url+="selectpaging1order"+HttpUtility.UrlEncode(QueryStringselectpaging1order);
		}
		if(key=="selectpaging1pageno")
		{
			url+="selectpaging1pageno"+value;
		}
		else if(!String.IsNullOrEmpty(QueryStringselectpaging1pageno))
		{
			url+="selectpaging1pageno"+QueryStringselectpaging1pageno;
		}
		url+=_generateFileExtension;
		return url;
	}
	else
	{
		// Example: no current values with key "selectpaging1order" and value "Author desc" gives
		// "listinfosource.ashx?selectpaging1order=Author+desc".
		String url="listinfosource.ashx?";
		Boolean isFirst=true;
		if(key=="id")
		{
			isFirst=false;
			url+="id="+value;
		}
		else if(!String.IsNullOrEmpty(QueryStringid))
		{
			isFirst=false;
			url+="id="+HttpUtility.UrlEncode(QueryStringid);
		}
		if(key=="provinceid")
		{
			if(isFirst)
			{
				isFirst=false;
				url+="provinceid="+value;
			}
			else
			{
				url+="&provinceid="+value;
			}
		}
		else if(!String.IsNullOrEmpty(QueryStringprovinceid))
		{
			if(isFirst)
			{
				isFirst=false;
				url+="provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
			}
			else
			{
				url+="&provinceid="+HttpUtility.UrlEncode(QueryStringprovinceid);
			}
		}
		if(key=="cityid")
		{
			if(isFirst)
			{
				isFirst=false;
				url+="cityid="+value;
			}
			else
			{
				url+="&cityid="+value;
			}
		}
		else if(!String.IsNullOrEmpty(QueryStringcityid))
		{
			if(isFirst)
			{
				isFirst=false;
				url+="cityid="+HttpUtility.UrlEncode(QueryStringcityid);
			}
			else
			{
				url+="&cityid="+HttpUtility.UrlEncode(QueryStringcityid);
			}
		}
		if(key=="selectpaging1order")
		{
			if(isFirst)
			{
				isFirst=false;
				url+="selectpaging1order="+HttpUtility.UrlEncode(value);
			}
			else
			{
				url+="&selectpaging1order="+HttpUtility.UrlEncode(value);
			}
		}
		else if(!String.IsNullOrEmpty(QueryStringselectpaging1order))
		{
			if(isFirst)
			{
				isFirst=false;
				url+="selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
			}
			else
			{
				url+="&selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
			}
		}
		if(key=="selectpaging1pageno")
		{
			if(isFirst)
			{
				isFirst=false;
				url+="selectpaging1pageno="+value;
			}
			else
			{
				url+="&selectpaging1pageno="+value;
			}
		}
		else if(!String.IsNullOrEmpty(QueryStringselectpaging1pageno))
		{
			if(isFirst)
			{
				isFirst=false;
				url+="selectpaging1pageno="+HttpUtility.UrlEncode(QueryStringselectpaging1pageno);
			}
			else
			{
				url+="&selectpaging1pageno="+HttpUtility.UrlEncode(QueryStringselectpaging1pageno);
			}
		}
		return url;
	}
}
/// <summary>
/// Fills application-wide URLs and keys from application.config. The whole block runs only while
/// "htiebaadminurl" is missing from application state, and each inner block runs only while its own
/// key is missing.
/// </summary>
private void Control1(System.Text.StringBuilder result)
{
	if(WebUtility.CurrentContext.GetApplication("htiebaadminurl")==null)
	{
		String url=HttpContext.Current.Request.Url.AbsoluteUri;
		if(url.IndexOf('?')>-1)
		{
			url=url.Substring(0,url.IndexOf('?'));
		}
		url=url.Substring(0,url.LastIndexOf('/')+1);
		System.Xml.XmlDocument xmlDocument=IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
		if(WebUtility.CurrentContext.GetApplication("adminservernextclienturl")==null)
		{
			if(WebUtility.CurrentContext.GetApplication("adminserverurl")==null)
			{
				String serverUrl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
				if(serverUrl=="")
				{
					serverUrl=url+"../";
				}
				else if(serverUrl[0]=='/')
				{
					String host=url.Substring(url.IndexOf("://")+3);
					serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
				}
				else if(serverUrl.IndexOf("://")<0)
				{
					serverUrl=url+"../"+serverUrl;
				}
				HttpContext.Current.Application["adminserverurl"]=serverUrl;
				HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
				HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
			}
			// nextclienturl is stored whenever it is missing, even when serverurl was already
			// cached.
			HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
		}
		// Same resolution steps as the admin server, using the userserver element.
		if(WebUtility.CurrentContext.GetApplication("userservernextclienturl")==null)
		{
			if(WebUtility.CurrentContext.GetApplication("userserverurl")==null)
			{
				String serverUrl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
				if(serverUrl=="")
				{
					serverUrl=url+"../";
				}
				else if(serverUrl[0]=='/')
				{
					String host=url.Substring(url.IndexOf("://")+3);
					serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
				}
				else if(serverUrl.IndexOf("://")<0)
				{
					serverUrl=url+"../"+serverUrl;
				}
				HttpContext.Current.Application["userserverurl"]=serverUrl;
				HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
				HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
			}
			HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
		}
		// The advertisement server gets only a URL, with no key, vector or next-client value.
		if(WebUtility.CurrentContext.GetApplication("advertisementserverurl")==null)
		{
			String serverUrl=xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
			if(serverUrl=="")
			{
				serverUrl=url+"../";
			}
			else if(serverUrl[0]=='/')
			{
				String host=url.Substring(url.IndexOf("://")+3);
				serverUrl=url.Substring(0,url.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+serverUrl;
			}
			else if(serverUrl.IndexOf("://")<0)
			{
				serverUrl=url+"../"+serverUrl;
			}
			HttpContext.Current.Application["advertisementserverurl"]=serverUrl;
		}
		if(WebUtility.CurrentContext.GetApplication("searchengineurl")==null)
		{
			// The search engine root is the parent of this admin directory unless it was set
			// earlier.
			HttpContext.Current.Application["searchengineurl"]=url+"../";
		}
		// Written on every pass through this block. Control2 and Control4 use it to build back
		// URLs.
		HttpContext.Current.Application["searchengineadminurl"]=url;
	}
}
/// <summary>
/// Makes sure the session holds an admin account. If it does not and the cookie exists, the cookie
/// is decrypted, re-encrypted with the current time, and sent to the admin server's relogin
/// endpoint with a 10000 ms timeout. An empty reply or any exception clears the cookie and
/// redirects to login. Without a cookie it redirects straight to login.
/// </summary>
private void Control2(System.Text.StringBuilder result)
{
	if(WebUtility.CurrentContext.GetSession("adminserveraccountid")==null)
	{
		if(WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null)
		{
			try
			{
				String accountData=Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"));
				String reloginData=Security.AESEncrypt(accountData+","+DateTime.Now.ToString(),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
				String reply=NetUtility.Http.Request(WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+reloginData,10000,Encoding.UTF8);
				if(reply!="")
				{
					// The reply is read as "id,name". For "12,admin" the id is 12 and the name is
					// "admin". The name is everything after the first comma, so any later commas
					// stay in it.
					HttpContext.Current.Session["adminserveraccountid"]=Int32.Parse(reply.Split(',')[0]);
					HttpContext.Current.Session["adminserveraccountname"]=reply.Substring(reply.IndexOf(',') + 1);
				}
				else
				{
					// Overwrites the cookie with an empty value. For a DNS host with two or more
					// labels the domain becomes the last two labels, so "a.example.com" gives
					// ".example.com". An IP address or a single label gives "" and the cookie
					// stays host-only.
					HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
					String[] hosts=HttpContext.Current.Request.Url.Host.Split(new String[]{"."},StringSplitOptions.RemoveEmptyEntries);
					HttpCookie cookie=new HttpCookie("adminserveraccount");
					cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hosts.Length>1 ? "."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1] : "");
					cookie.Path="/";
					cookie.Expires=DateTime.Now.AddDays(1);
					cookie.HttpOnly=true;
					HttpContext.Current.Response.Cookies.Add(cookie);
					// The back URL is this page without its trailing separator, so
					// "listinfosource.ashx?id=7&" becomes "listinfosource.ashx?id=7". The '?' is
					// trimmed first, so an empty query also loses its '?'.
					String url=_Url.TrimEnd('?').TrimEnd('&');
					HttpContext.Current.Response.Redirect(WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("searchengineadminurl")+url));
				}
			}
			catch
			{
				HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
				String[] hosts=HttpContext.Current.Request.Url.Host.Split(new String[]{"."},StringSplitOptions.RemoveEmptyEntries);
				HttpCookie cookie=new HttpCookie("adminserveraccount");
				cookie.Domain=(HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hosts.Length>1 ? "."+hosts[hosts.Length-2]+"."+hosts[hosts.Length-1] : "");
				cookie.Path="/";
				cookie.Expires=DateTime.Now.AddDays(1);
				cookie.HttpOnly=true;
				HttpContext.Current.Response.Cookies.Add(cookie);
				String url=_Url.TrimEnd('?').TrimEnd('&');
				HttpContext.Current.Response.Redirect(WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("searchengineadminurl")+url));
			}
		}
		else
		{
			String url=_Url.TrimEnd('?').TrimEnd('&');
			HttpContext.Current.Response.Redirect(WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("searchengineadminurl")+url));
		}
	}
}
/// <summary>
/// Runs the requested action. Text fields are joined with commas, and numeric fields use element 0
/// through Int32.Parse, so a missing or non-numeric value throws. An unknown action does nothing,
/// leaving _actionResult false and _message empty, so no message is shown.
/// </summary>
private void Control3(System.Text.StringBuilder result)
{
	result.Append(@"
");
	if(QueryString_action!=null)
	{
		switch(QueryString_action)
		{
			// City is 0 when the joined city value is null, and province is 0 when no province was
			// posted. Otherwise each is parsed from element 0 and cast to the narrow type.
			case "addinfosource":_actionResult=SearchEngineRobotBLL.Action.AddInfoSource(ref _message,Text.Join(Formauthor,","),Text.Join(Formcityid,",")==null?(Int16)0:(Int16)Int32.Parse(Formcityid[0]),Text.Join(Formcontentregex,","),Text.Join(Formcreatedateregex,","),Text.Join(Formimageurlregex,","),Convert.ToBool(Formisopened[0]),Text.Join(Formlinkurl,","),Text.Join(Formlinkurlregex,","),Int32.Parse(Formmaxsearchpagecount[0]),Int32.Parse(Formminsearchpagecount[0]),Text.Join(Formpagecountregex,","),Formprovinceid==null?(Byte)0:(Byte)Int32.Parse(Formprovinceid[0]),Int32.Parse(Formtimeout[0]),Text.Join(Formtitleregex,","),Int32.Parse(Formvaliditydays[0]));break;
			// The record id comes from the query string. The edit form posts to __actionUrl, which
			// keeps id=..., so the id reaches this call.
			case "updateinfosource":_actionResult=SearchEngineRobotBLL.Action.UpdateInfoSource(ref _message,Int32.Parse(QueryStringid),Text.Join(Formauthor,","),Text.Join(Formcityid,",")==null?(Int16)0:(Int16)Int32.Parse(Formcityid[0]),Text.Join(Formcontentregex,","),Text.Join(Formcreatedateregex,","),Text.Join(Formimageurlregex,","),Convert.ToBool(Formisopened[0]),Text.Join(Formlinkurl,","),Text.Join(Formlinkurlregex,","),Int32.Parse(Formmaxsearchpagecount[0]),Int32.Parse(Formminsearchpagecount[0]),Text.Join(Formpagecountregex,","),Formprovinceid==null?(Byte)0:(Byte)Int32.Parse(Formprovinceid[0]),Int32.Parse(Formtimeout[0]),Text.Join(Formtitleregex,","),Int32.Parse(Formvaliditydays[0]));break;
			// Uses _id rather than id, so the page keeps showing whatever record was open.
			case "deleteinfosource":_actionResult=SearchEngineRobotBLL.Action.DeleteInfoSource(ref _message,Int32.Parse(QueryString_id));break;
			// Clears data by author through the search engine business layer, not the robot
			// business layer.
			case "deleteinfo":_actionResult=SearchEngineBLL.Action.DeleteInfo(ref _message,QueryString_author);break;
		}
	}
}
/// <summary>
/// Writes the account bar. Its links to other servers come from the URLs that Control1 stored, and
/// the administrators link appears only for account id 10001.
/// </summary>
private void Control4(System.Text.StringBuilder result)
{
	result.Append(@"<div id=""accountbar"">
<b>");
	result.Append(WebUtility.CurrentContext.GetSessionString("adminserveraccountname"));
	result.Append(@"</b>|<a href=""../s.ashx"" target=""_blank"">网站首页</a>|<a href=""#"" onclick=""ShowUrlDialog('广告','");
	result.Append(WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
	result.Append(@"admin/listadvertisement.ashx');"">广告</a>");
	if((Int32)WebUtility.CurrentContext.GetSession("adminserveraccountid")==10001)
	{
		result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('管理员','");
		result.Append(WebUtility.CurrentContext.GetApplicationString("adminserverurl"));
		result.Append(@"admin/listaccount.ashx');"">管理员</a>");
	}
	result.Append(@"|<a href=""#"" onclick=""ShowUrlDialog('用户','");
	result.Append(WebUtility.CurrentContext.GetApplicationString("userserverurl"));
	result.Append(@"admin/listaccount.ashx');"">用户</a>|<a href=""");
	result.Append(WebUtility.CurrentContext.GetApplicationString("adminserverurl"));
	result.Append(@"updateaccountpassword.ashx?backurl=");
	result.Append(UrlEncode1());
	result.Append(@""" target=""_top"">修改密码</a>|<a href=""");
	result.Append(WebUtility.CurrentContext.GetApplicationString("adminserverurl"));
	result.Append(@"login.ashx?_action=exit&backurl=");
	result.Append(UrlEncode2());
	result.Append(@""" target=""_top"">退出</a>
&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=""http://www.vendor.example"" target=""_blank"">示例软件</a>
</div>");
}
/// <summary>
/// Back URL for the change-password link: this page's absolute address, encoded to fit in one query
/// value.
/// </summary>
private String UrlEncode1()
{
	StringBuilder s=new StringBuilder();
	s.Append(WebUtility.CurrentContext.GetApplicationString("searchengineadminurl"));
	s.Append(_Url.TrimEnd('?').TrimEnd('&'));
	return HttpUtility.UrlEncode(s.ToString());
}
/// <summary>
/// Same value as UrlEncode1, used by the exit link.
/// </summary>
private String UrlEncode2()
{
	StringBuilder s=new StringBuilder();
	s.Append(WebUtility.CurrentContext.GetApplicationString("searchengineadminurl"));
	s.Append(_Url.TrimEnd('?').TrimEnd('&'));
	return HttpUtility.UrlEncode(s.ToString());
}
/// <summary>
/// Writes the header region picker only when GetProvinceTop returns rows. Query values go through
/// ToNumberString, so only integer literals reach the script. With only provinceid set it emits
/// UpdateProvince with the province and UpdateCity with 0. With cityid set it emits UpdateProvince
/// with 0 and the city, then UpdateCity with the city.
/// </summary>
private void DataTable1(System.Text.StringBuilder result)
{
	_dataTable1Order="";
	_dataTable1=SearchEngineBLL.Utility.GetProvinceTop();
	if(_dataTable1!=null && _dataTable1.Rows.Count>0)
	{
		result.Append(@"
<table id=""header"">
<tr>
<td>
地区:<select name=""provinceid2"" id=""provinceid2"" onchange=""UpdateCity('2',true,0);GoProvince();""></select>
<select name=""cityid2"" id=""cityid2"" onchange=""GoCity();""></select>
<script>
");
		if(QueryStringprovinceid==null && QueryStringcityid==null)
		{
			result.Append("UpdateProvince('2',true,0,0);UpdateCity('2',true,0);");
		}
		result.Append(@"
");
		if(QueryStringprovinceid!=null)
		{
			result.Append("UpdateProvince('2',true,");
			result.Append(ToNumberString(QueryStringprovinceid));
			result.Append(",0);");
		}
		result.Append(@"
");
		if(QueryStringcityid==null)
		{
			result.Append("UpdateCity('2',true,0);");
		}
		result.Append(@"
");
		if(QueryStringcityid!=null)
		{
			result.Append("UpdateProvince('2',true,0,");
			result.Append(ToNumberString(QueryStringcityid));
			result.Append(");UpdateCity('2',true,");
			result.Append(ToNumberString(QueryStringcityid));
			result.Append(");");
		}
		result.Append(@"
</script>
</td>
</tr>
</table>
");
	}
	_dataTable1=null;
}
/// <summary>
/// If TryParse fails, number stays 0, so "12x" gives "0". The result is always a plain integer
/// literal.
/// </summary>
private static String ToNumberString(String value)
{
	Int32 number;
	Int32.TryParse(value,out number);
	return number.ToString();
}
/// <summary>
/// Whitelist for the sort spec. Each comma-separated part must be author or id, in any case,
/// optionally followed by asc or desc. "Author desc,ID" passes. "name", "ID asc x" and "ID," fail,
/// the last because of its empty second part. An empty string passes.
/// </summary>
private static Boolean IsSelectPaging1Order(String order)
{
	if(order.Length==0)
	{
		return true;
	}
	foreach(String part in order.Split(new Char[]{','}))
	{
		String[] words=part.Trim().Split(new Char[]{' '},StringSplitOptions.RemoveEmptyEntries);
		if(words.Length<1 || words.Length>2)
		{
			return false;
		}
		String column=words[0].ToLower();
		if(column!="author" && column!="id")
		{
			return false;
		}
		if(words.Length==2 && words[1].ToLower()!="asc" && words[1].ToLower()!="desc")
		{
			return false;
		}
	}
	return true;
}
/// <summary>
/// Writes the list table and pager. Rows are written in pairs, plain then striped, with the shared
/// index advanced twice per loop. With 5 rows the loop writes indexes 0/1, 2/3, then 4, and skips
/// the striped call because the index reaches 5.
/// </summary>
private void SelectPaging1(System.Text.StringBuilder result)
{
	if(BeginSelectPaging1())
	{
		result.Append(@"
<div class=""datagrid"">
<form name=""list"" method=""post"" action=""");
		// The form posts to the same page with _action=delete.
		result.Append(__actionUrl);
		result.Append(@"=delete"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""10""></th>
<th>");
		// The header link toggles direction. Ascending by author shows ▲ and links to "Author
		// desc". Descending shows ▼ and links to "Author", which sorts ascending. Any other sort
		// links to "Author asc".
		if(_selectPaging1OrderColumnName=="author" && _selectPaging1OrderIsAsc)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("selectpaging1order","Author desc"));
			result.Append(@""">来源网站▲</a>");
		}
		if(_selectPaging1OrderColumnName=="author" && !_selectPaging1OrderIsAsc)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("selectpaging1order","Author"));
			result.Append(@""">来源网站▼</a>");
		}
		if(_selectPaging1OrderColumnName!="author")
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("selectpaging1order","Author asc"));
			result.Append(@""">来源网站</a>");
		}
		result.Append(@"</th>
<th width=""100"">清空数据</th>
<th width=""100"">删除</th>
</tr>
</thead>
<tbody>
");
		for(_selectPaging1Rows1RowIndex=0;_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex;_selectPaging1Rows1RowIndex++)
		{
			result.Append(@"
");
			SelectPaging1Rows1Row1(result);
			_selectPaging1Rows1RowIndex++;
			result.Append(@"
");
			if(_selectPaging1.Value.Rows.Count>_selectPaging1Rows1RowIndex)
			{
				SelectPaging1Rows1Row2(result);
			}
			result.Append(@"
");
		}
		result.Append(@"
</tbody>
</table>
</form>
");
		SelectPaging1PagingNo1(result);
		result.Append(@"
</div>
");
		result.Append(@"
");
		// Freed here so that Dispose has nothing left to release after a normal render.
		_selectPaging1.Dispose();
		_selectPaging1=null;
	}
	else
	{
		result.Append(@"<p class=""tip"">暂时还没有来源</p>");
	}
}
/// <summary>
/// Queries one page of Author and ID from InfoSource using GetWhere's filter. The query order is
/// URL-decoded and whitelisted, with "ID asc" as the fallback. The first term sets the header
/// state, so "Author desc,ID" gives column "author" with ascending false. A term with no direction
/// counts as ascending.
/// </summary>
private Boolean BeginSelectPaging1()
{
	DBUtility.Connection connection=_connectionhailisearchenginerobot;
	String sqlTable="InfoSource";
	String sqlCol="Author,id";
	String sqlWhere=GetWhere();
	_selectPaging1Order="ID asc";
	if(QueryStringselectpaging1order!=null)
	{
		_selectPaging1Order=QueryStringselectpaging1order.ToString();
		_selectPaging1Order=HttpUtility.UrlDecode(_selectPaging1Order);
		if(!IsSelectPaging1Order(_selectPaging1Order))
		{
			_selectPaging1Order="ID asc";
		}
	}
	if(!String.IsNullOrEmpty(_selectPaging1Order))
	{
		String[] order=_selectPaging1Order.Split(new Char[]{','})[0].Split(new Char[]{' '});
		_selectPaging1OrderColumnName=order[0].ToLower();
		_selectPaging1OrderIsAsc=(order.Length==1 || order[1]=="asc");
	}
	// Rewrites the order for the connection's database type before it goes into the paging SQL.
	_selectPaging1Order=DBUtility.SqlString.FormatOrder(connection.Type,_selectPaging1Order);
	Boolean isDistinct=false;
	Int32 pageSize=5;
	Int32 pageNo=1;
	if(QueryStringselectpaging1pageno!=null)
	{
		pageNo=Int32.Parse(QueryStringselectpaging1pageno);
	}
	// The row count is queried first because both the random page choice and SelectPaging need it.
	String cmdCountText=DBUtility.SqlString.SelectValue(connection.Type,sqlTable,"count(ID)",sqlWhere,"","");
	Int32 rowsCount=connection.SelectInt(cmdCountText);
	// For a negative page number, the page count is rounded up. For example 12 rows at 5 per page
	// gives 2 full pages plus a remainder, so 3 pages, and Random.Next is called with 1 and 4.
	// With one page or none, page 1 is used.
	if(pageNo<0)
	{
		Int32 pageCount=rowsCount/pageSize;
		if(rowsCount%pageSize>0)
		{
			pageCount++;
		}
		if(pageCount>1)
		{
			pageNo=Random.Next(1,pageCount+1);
		}
		else
		{
			pageNo=1;
		}
	}
	String keyColumnName="ID";
	String cmdText=DBUtility.SqlString.SelectPaging(connection.Type,sqlTable,sqlCol,sqlWhere,_selectPaging1Order,isDistinct,pageSize,pageNo,rowsCount,keyColumnName);
	_selectPaging1=connection.SelectPaging(cmdText,rowsCount,pageNo,pageSize);
	// Returns false when no page object came back, and SelectPaging1 then writes the empty-list
	// note.
	return (_selectPaging1!=null);
}
/// <summary>
/// Writes one plain list row at the shared index. It shows a marker when the row ID equals
/// QueryStringid, an edit link made of _idUrl plus "=ID", a clear-data link carrying the
/// URL-encoded author, and a delete link carrying the ID through _id.
/// </summary>
private void SelectPaging1Rows1Row1(System.Text.StringBuilder result)
{
	result.Append(@"
<tr>
<td>
");
	if(QueryStringid!=null)
	{
		result.Append(@"
");
		if(Int32.Parse(QueryStringid)==System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
		{
			result.Append(@"<font color=""green"">▶</font>");
		}
		result.Append(@"
");
	}
	result.Append(@"
</td>
<td class=""title""><a href=""");
	result.Append(_idUrl);
	result.Append("=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">");
	result.Append(HtmlEncode1());
	result.Append(@"</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('清空数据','");
	result.Append(__actionUrl);
	result.Append("=deleteinfo&_author=");
	result.Append(UrlEncode3());
	result.Append(@"')"">清空数据</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
	result.Append(__actionUrl);
	result.Append("=deleteinfosource&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@"')"">删除</a></td>
</tr>
");
}
/// <summary>
/// Author text for display, HTML-encoded. UrlEncode3 encodes the same author for use in a query
/// string.
/// </summary>
private String HtmlEncode1()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String UrlEncode3()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString());
	return HttpUtility.UrlEncode(s.ToString());
}
/// <summary>
/// Same as SelectPaging1Rows1Row1 apart from the stripe class, and used for every second row.
/// </summary>
private void SelectPaging1Rows1Row2(System.Text.StringBuilder result)
{
	result.Append(@"
<tr class=""stripe"">
<td>
");
	if(QueryStringid!=null)
	{
		result.Append(@"
");
		if(Int32.Parse(QueryStringid)==System.Convert.ToInt32(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"]))
		{
			result.Append(@"<font color=""green"">▶</font>");
		}
		result.Append(@"
");
	}
	result.Append(@"
</td>
<td class=""title""><a href=""");
	result.Append(_idUrl);
	result.Append("=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@""">");
	result.Append(HtmlEncode2());
	result.Append(@"</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('清空数据','");
	result.Append(__actionUrl);
	result.Append("=deleteinfo&_author=");
	result.Append(UrlEncode4());
	result.Append(@"')"">清空数据</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
	result.Append(__actionUrl);
	result.Append("=deleteinfosource&_id=");
	result.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["ID"].ToString());
	result.Append(@"')"">删除</a></td>
</tr>
");
}
/// <summary>
/// Row2 counterparts of HtmlEncode1 and UrlEncode3.
/// </summary>
private String HtmlEncode2()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String UrlEncode4()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex]["Author"].ToString());
	return HttpUtility.UrlEncode(s.ToString());
}
/// <summary>
/// Chooses a window of at most 10 page numbers. With 10 pages or fewer, all are shown. Otherwise
/// pages 1 to 10 are shown while the current page is 6 or less. The window is centred as current-5
/// to current+4 while current+4 is below the page count, for example 8 of 20 gives 3 to 12. After
/// that it is the last 10 pages, for example 18 of 20 gives 11 to 20.
/// </summary>
private void SelectPaging1PagingNo1(System.Text.StringBuilder result)
{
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
	// A single page gets no pager. The first/previous and next/last links appear only when there
	// are more than 10 pages.
	if(_selectPaging1.PageCount>1)
	{
		result.Append(@"
<div class=""pager"">
");
		if(_selectPaging1.PageNo!=1 && _selectPaging1.PageCount>10)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("selectpaging1pageno","1"));
			result.Append(@""">首页</a><a href=""");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
			result.Append(@""">上一页</a>");
		}
		result.Append(@"
");
		// Numbers before the current page run from the window start. Numbers after it run up to
		// the window end, and the current page is shown as plain text.
		for(_selectPaging1PagingNo1PL1No=_selectPaging1PagingNo1BeginNo;_selectPaging1PagingNo1PL1No<_selectPaging1.PageNo;_selectPaging1PagingNo1PL1No++)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PL1No.ToString()));
			result.Append(@""">");
			result.Append(_selectPaging1PagingNo1PL1No.ToString());
			result.Append(@"</a>");
		}
		result.Append(@"<span class=""current"">");
		result.Append(_selectPaging1.PageNo.ToString());
		result.Append(@"</span>");
		for(_selectPaging1PagingNo1PR1No=_selectPaging1.PageNo+1;_selectPaging1PagingNo1PR1No<=_selectPaging1PagingNo1EndNo;_selectPaging1PagingNo1PR1No++)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PR1No.ToString()));
			result.Append(@""">");
			result.Append(_selectPaging1PagingNo1PR1No.ToString());
			result.Append(@"</a>");
		}
		result.Append(@"
");
		if(_selectPaging1.PageCount!=_selectPaging1.PageNo && _selectPaging1.PageCount>10)
		{
			result.Append(@"<a href=""");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
			result.Append(@""">下一页</a><a href=""");
			result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
			result.Append(@""">尾页</a>");
		}
		result.Append(@"
</div>
");
	}
}
/// <summary>
/// Region picker for the create form, written only when provinces exist. Its script copies the
/// selection from the header picker by id, and that picker is written earlier in the page by the
/// same province check.
/// </summary>
private void DataTable2(System.Text.StringBuilder result)
{
	_dataTable2Order="";
	_dataTable2=SearchEngineBLL.Utility.GetProvinceTop();
	if(_dataTable2!=null && _dataTable2.Rows.Count>0)
	{
		result.Append(@"
<tr>
<td>地区:</td>
<td>
<select name=""provinceid"" id=""provinceid"" onchange=""UpdateCity('',true,0);""></select>
<select name=""cityid"" id=""cityid""></select>
<script>
UpdateProvince('',true,$(""provinceid2"").value,$(""cityid2"").value);
UpdateCity('',true,$(""cityid2"").value);
</script>
</td>
</tr>
");
	}
	_dataTable2=null;
}
/// <summary>
/// Default page-count pattern for a new source, HTML-encoded for the value attribute. HtmlEncode4
/// to 6 give the link, title and description defaults in the same way.
/// </summary>
private String HtmlEncode3()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=共)\d+?(?=页)");
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode4()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=<a\s+?href\s*?=\s*?"")[^""]*?(?=""\s+?target\s*?=\s*?""_blank""\s*?>.*?</a>)");
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode5()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=<title>).*?(?=</title>)");
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode6()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=<meta\s+?name\s*?=\s*?(""|')description(""|')\s+?content\s*?=\s*?(""|')).*?(?=""|')");
	return HttpUtility.HtmlEncode(s.ToString());
}
/// <summary>
/// Writes the edit form when the record exists and the create form when it does not. The edit form
/// posts updateinfosource to __actionUrl, which keeps the id and the current filters.
/// </summary>
private void SelectRow1(System.Text.StringBuilder result)
{
	if(BeginSelectRow1())
	{
		result.Append(@"
<form name=""infosource"" method=""post"" enctype=""multipart/form-data"" action=""");
		result.Append(__actionUrl);
		result.Append(@"=updateinfosource"" onsubmit=""return CheckInfoSource();"">
<table style=""float:left"">
");
		DataTable3(result);
		result.Append(@"
<tr><td>来源网站名称:</td><td><input type=""text"" name=""author"" value=""");
		result.Append(HtmlEncode7());
		result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td>来源地址:</td><td><input type=""text"" name=""linkurl"" value=""");
		// Numeric fields after this one are written as they are, and text fields are HTML-encoded.
		result.Append(HttpUtility.HtmlEncode(_selectRow1["LinkUrl"].ToString()));
		result.Append(@""" maxlength=""1000"" class=""textbox""/></td></tr>
<tr><td>超时时间(毫秒):</td><td><input type=""text"" name=""timeout"" maxlength=""10"" class=""textbox"" value=""");
		result.Append(_selectRow1["Timeout"].ToString());
		result.Append(@"""/></td></tr>
<tr><td>最少持续搜索几页:</td><td><input type=""text"" name=""minsearchpagecount"" maxlength=""20"" class=""textbox"" value=""");
		result.Append(_selectRow1["MinSearchPageCount"].ToString());
		result.Append(@"""/></td></tr>
<tr><td>最多持续搜索几页:</td><td><input type=""text"" name=""maxsearchpagecount"" maxlength=""20"" class=""textbox"" value=""");
		result.Append(_selectRow1["MaxSearchPageCount"].ToString());
		result.Append(@"""/></td></tr>
<tr><td>收录几天内的数据:</td><td><input type=""text"" name=""validitydays"" maxlength=""60"" class=""textbox"" value=""");
		result.Append(_selectRow1["ValidityDays"].ToString());
		result.Append(@"""/></td></tr>
<tr><td>页数正则表达式:</td><td><input type=""text"" name=""pagecountregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode8());
		result.Append(@"""/></td></tr>
<tr><td>页面链接正则表达式:</td><td><input type=""text"" name=""linkurlregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode9());
		result.Append(@"""/></td></tr>
<tr><td>标题正则表达式:</td><td><input type=""text"" name=""titleregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode10());
		result.Append(@"""/></td></tr>
<tr><td>图片地址正则表达式:</td><td><input type=""text"" name=""imageurlregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode11());
		result.Append(@"""/></td></tr>
<tr><td>内容简介正则表达式:</td><td><input type=""text"" name=""contentregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode12());
		result.Append(@"""/></td></tr>
<tr><td>发布日期正则表达式:</td><td><input type=""text"" name=""createdateregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode13());
		result.Append(@"""/></td></tr>
<tr>
<td>状态:</td>
<td>
");
		// Exactly one radio button is checked, matching the stored IsOpened value.
		if(Convert.ToBool(_selectRow1["IsOpened"]))
		{
			result.Append(@"
<input type=""radio"" name=""isopened"" id=""isopened1"" value=""true"" checked/><label for=""isopened1"">启用</label>
<input type=""radio"" name=""isopened"" id=""isopened2"" value=""false""/><label for=""isopened2"">停用</label>
");
		}
		result.Append(@"
");
		if(!Convert.ToBool(_selectRow1["IsOpened"]))
		{
			result.Append(@"
<input type=""radio"" name=""isopened"" id=""isopened1"" value=""true""/><label for=""isopened1"">启用</label>
<input type=""radio"" name=""isopened"" id=""isopened2"" value=""false"" checked/><label for=""isopened2"">停用</label>
");
		}
		result.Append(@"
</td>
</tr>
<tr><td></td><td><input type=""submit"" value=""保存修改""/>&nbsp;");
		// The new-source link checks province before city, unlike the tab bar. It carries no id,
		// so following it shows the create form.
		_choose2IsBreak=false;
		if(!_choose2IsBreak && QueryStringprovinceid!=null)
		{
			_choose2IsBreak=true;
			result.Append(@"<a href=""listinfosource.ashx?provinceid=");
			result.Append(HttpUtility.UrlEncode(QueryStringprovinceid));
			result.Append(@"&pageno=0"" target=""_self"">新建来源</a>");
		}
		if(!_choose2IsBreak && QueryStringcityid!=null)
		{
			_choose2IsBreak=true;
			result.Append(@"<a href=""listinfosource.ashx?cityid=");
			result.Append(HttpUtility.UrlEncode(QueryStringcityid));
			result.Append(@"&pageno=0"" target=""_self"">新建来源</a>");
		}
		if(!_choose2IsBreak)
		{
			result.Append(@"<a href=""listinfosource.ashx?pageno=0"" target=""_self"">新建来源</a>");
		}
		result.Append(@"
</table>
</form>
");
		result.Append(@"
");
		// The row's table is disposed here, so Dispose finds _selectRow1 already null.
		_selectRow1.Table.Dispose();
		_selectRow1=null;
	}
	else
	{
		result.Append(@"
<form name=""infosource"" method=""post"" enctype=""multipart/form-data"" action=""?_action=addinfosource&pageno=0"" onsubmit=""return CheckInfoSource();"">
<table>
");
		DataTable4(result);
		result.Append(@"
<tr><td>来源网站名称:</td><td><input type=""text"" name=""author"" maxlength=""20"" class=""textbox""/></td></tr>
<tr><td>来源地址:</td><td><input type=""text"" name=""linkurl"" maxlength=""1000"" class=""textbox""/></td></tr>
<tr><td>超时时间(毫秒):</td><td><input type=""text"" name=""timeout"" maxlength=""10"" class=""textbox"" value=""5000""/></td></tr>
<tr><td>最少持续搜索几页:</td><td><input type=""text"" name=""minsearchpagecount"" maxlength=""10"" class=""textbox"" value=""0""/></td></tr>
<tr><td>最多持续搜索几页:</td><td><input type=""text"" name=""maxsearchpagecount"" maxlength=""10"" class=""textbox"" value=""100""/></td></tr>
<tr><td>收录几天内的数据:</td><td><input type=""text"" name=""validitydays"" maxlength=""60"" class=""textbox"" value=""100""/></td></tr>
<tr><td>页数正则表达式:</td><td><input type=""text"" name=""pagecountregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode14());
		result.Append(@"""/></td></tr>
<tr><td>页面链接正则表达式:</td><td><input type=""text"" name=""linkurlregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode15());
		result.Append(@"""/></td></tr>
<tr><td>标题正则表达式:</td><td><input type=""text"" name=""titleregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode16());
		result.Append(@"""/></td></tr>
<tr><td>图片地址正则表达式:</td><td><input type=""text"" name=""imageurlregex"" maxlength=""255"" class=""textbox"" value=""""/></td></tr>
<tr><td>内容简介正则表达式:</td><td><input type=""text"" name=""contentregex"" maxlength=""255"" class=""textbox"" value=""");
		result.Append(HtmlEncode17());
		result.Append(@"""/></td></tr>
<tr><td>发布日期正则表达式:</td><td><input type=""text"" name=""createdateregex"" maxlength=""255"" class=""textbox"" value=""""/></td></tr>
<tr>
<td>状态:</td>
<td>
<input type=""radio"" name=""isopened"" id=""isopened1"" value=""true"" checked/><label for=""isopened1"">启用</label>
<input type=""radio"" name=""isopened"" id=""isopened2"" value=""false""/><label for=""isopened2"">停用</label>
</td>
</tr>
<tr><td></td><td><input type=""submit"" value=""创建""/></td></tr>
</table>
</form>
");
	}
}
/// <summary>
/// Reads one InfoSource record by id, with the id parsed to an integer and formatted for the
/// connection's database type. A null row makes SelectRow1 fall back to the create form.
/// </summary>
private Boolean BeginSelectRow1()
{
	DBUtility.Connection connection=_connectionhailisearchenginerobot;
	String sqlTable="InfoSource";
	String sqlCol="linkurl,timeout,minsearchpagecount,maxsearchpagecount,validitydays,provinceid,cityid,author,pagecountregex,linkurlregex,titleregex,imageurlregex,contentregex,createdateregex,isopened";
	String sqlWhere="id="+DBUtility.FieldValue.Int(connection.Type,Int32.Parse(QueryStringid));
	String sqlOrder="";
	String keyColumnName="ID";
	String cmdText=DBUtility.SqlString.SelectRow(connection.Type,sqlTable,sqlCol,sqlWhere,sqlOrder,keyColumnName);
	_selectRow1=connection.SelectRow(cmdText);
	return (_selectRow1!=null);
}
/// <summary>
/// Edit-form region picker, preselected from the record's ProvinceID and CityID rather than from
/// the header picker.
/// </summary>
private void DataTable3(System.Text.StringBuilder result)
{
	_dataTable3Order="";
	_dataTable3=SearchEngineBLL.Utility.GetProvinceTop();
	if(_dataTable3!=null && _dataTable3.Rows.Count>0)
	{
		result.Append(@"
<tr>
<td>地区:</td>
<td>
<select name=""provinceid"" id=""provinceid"" onchange=""UpdateCity('',true,0);""></select>
<select name=""cityid"" id=""cityid""></select>
<script>
UpdateProvince('',true,");
		result.Append(_selectRow1["ProvinceID"].ToString());
		result.Append(",");
		result.Append(_selectRow1["CityID"].ToString());
		result.Append(@");
UpdateCity('',true,");
		result.Append(_selectRow1["CityID"].ToString());
		result.Append(@");
</script>
</td>
</tr>
");
	}
	_dataTable3=null;
}
/// <summary>
/// Stored author, HTML-encoded for the edit form. HtmlEncode8 to 13 do the same for the six regex
/// columns.
/// </summary>
private String HtmlEncode7()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectRow1["Author"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode8()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectRow1["PageCountRegex"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode9()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectRow1["LinkUrlRegex"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode10()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectRow1["TitleRegex"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode11()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectRow1["ImageUrlRegex"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode12()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectRow1["ContentRegex"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode13()
{
	StringBuilder s=new StringBuilder();
	s.Append(_selectRow1["CreateDateRegex"].ToString());
	return HttpUtility.HtmlEncode(s.ToString());
}
/// <summary>
/// Region picker for the fallback create form, identical to DataTable2.
/// </summary>
private void DataTable4(System.Text.StringBuilder result)
{
	_dataTable4Order="";
	_dataTable4=SearchEngineBLL.Utility.GetProvinceTop();
	if(_dataTable4!=null && _dataTable4.Rows.Count>0)
	{
		result.Append(@"
<tr>
<td>地区:</td>
<td>
<select name=""provinceid"" id=""provinceid"" onchange=""UpdateCity('',true,0);""></select>
<select name=""cityid"" id=""cityid""></select>
<script>
UpdateProvince('',true,$(""provinceid2"").value,$(""cityid2"").value);
UpdateCity('',true,$(""cityid2"").value);
</script>
</td>
</tr>
");
	}
	_dataTable4=null;
}
/// <summary>
/// Same default patterns as HtmlEncode3 to 6, used by the fallback create form.
/// </summary>
private String HtmlEncode14()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=共)\d+?(?=页)");
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode15()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=<a\s+?href\s*?=\s*?"")[^""]*?(?=""\s+?target\s*?=\s*?""_blank""\s*?>.*?</a>)");
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode16()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=<title>).*?(?=</title>)");
	return HttpUtility.HtmlEncode(s.ToString());
}
private String HtmlEncode17()
{
	StringBuilder s=new StringBuilder();
	s.Append(@"(?<=<meta\s+?name\s*?=\s*?(""|')description(""|')\s+?content\s*?=\s*?(""|')).*?(?=""|')");
	return HttpUtility.HtmlEncode(s.ToString());
}
/// <summary>
/// Builds the list filter. A province expands to its city IDs, so cities 101 and 102 give "CityID
/// in(101,102)". Otherwise a city gives "CityID=n", and a non-numeric city gives n = 0. With
/// neither, the result is "" and no filter is applied.
/// </summary>
private String GetWhere()
{
	String sqlWhere="";
	if(QueryStringprovinceid!=null)
	{
		sqlWhere="CityID in(";
		// The province is parsed with Int32.Parse and then cast to Byte before the city lookup.
		Int16[] cityIDs=SearchEngineBLL.Utility.GetCityIDs((Byte)Int32.Parse(QueryStringprovinceid));
		for(Int32 i=0;i<cityIDs.Length;i++)
		{
			if(i==0)
			{
				sqlWhere+=cityIDs[i];
			}
			else
			{
				sqlWhere+=","+cityIDs[i];
			}
		}
		sqlWhere+=@")";
	}
	else if(QueryStringcityid!=null)
	{
		Int32 cityID;
		Int32.TryParse(QueryStringcityid,out cityID);
		sqlWhere="CityID="+cityID;
	}
	return sqlWhere;
}
}
}
