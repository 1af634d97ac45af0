/*
 * Renders the article review list of the admin area as HTML into Result, either for a live request
 * or as a static file whose name GetUrl works out. The caller fills the public QueryString and
 * Form fields, then calls GenerateActivePage or GenerateStaticPage. Both run Load, which clears
 * Result and may store or redirect on the list tab cookie, then runs Control1 (application URLs
 * and the site cookie), Control2 (session login check and relogin) and DataRow1. DataRow1 loads
 * the site row, lets Control3 apply a pass or reject action, then writes the header, the paged
 * table from GetData and any message. The row helpers share the paging object, row index, flag and
 * date fields, which only hold meaning during one render.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;

using LordaTor.CMSArticle.BLL;
using LordaTor.CMS.BLL;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// One instance holds one render's state in fields that each Load overwrites. Dispose releases
	/// the site row's table and the paging data if they are still set.
	/// </summary>
	public class checkarticle : IDisposable
	{//<% 声生成程序
		// 取查询字符串及表单
		public System.String QueryString_tab;
		/// <summary>
		/// Raw request values set by the caller before generating. A null field means the parameter
		/// was absent, and only non-null ones are carried into the self-links built by GetBaseUrl
		/// and GetUrl.
		/// </summary>
		public System.String QueryStringchannelid;
		public System.String QueryStringsiteid;
		/// <summary>
		/// Only Control1 reads this second channel id, to remember a channel for the site in the
		/// cookie. It is never copied into generated links.
		/// </summary>
		public System.String QueryString_channelid;
		/// <summary>
		/// Control3 acts only on passarticle or unpassarticle. Any other value, or null, renders
		/// the list without an action.
		/// </summary>
		public System.String QueryString_action;
		/// <summary>
		/// Target of a single-article action, and the row shown with the selected class. Wherever
		/// it is used it must parse as Int32.
		/// </summary>
		public System.String QueryStringid;
		/// <summary>
		/// Passed unchanged to UnPassArticle as its last argument.
		/// </summary>
		public System.String QueryStringpromptdata;
		/// <summary>
		/// "1", "2" and "3" pick the image, media and other queries in GetData. Null, empty or any
		/// other value lists all articles.
		/// </summary>
		public System.String QueryStringtype;
		public System.String QueryStringorder;
		/// <summary>
		/// GetData parses this with Int32.Parse and defaults to 1 only when it is null, so an empty
		/// or non-numeric value throws there.
		/// </summary>
		public System.String QueryStringpageno;
		/// <summary>
		/// Posted checkbox values named id. Control3 uses them for bulk actions when QueryStringid
		/// is null.
		/// </summary>
		public System.String[] Formid;
		/// <summary>
		/// Posted page numbers. When present they replace the query value in _requestpageno.
		/// </summary>
		public System.String[] Formpageno;
		
		/// <summary>
		/// Page number carried into self-links. Load fills it from the query, then lets the form
		/// override it. GetData reads QueryStringpageno instead, so a posted value changes the
		/// links but not the page that is fetched.
		/// </summary>
		private System.String _requestpageno;
		
		/// <summary>
		/// Output buffer shared by every render step. Load empties it at the start of each run, and
		/// both generate methods return this same instance.
		/// </summary>
		public System.Text.StringBuilder Result = new StringBuilder(20500);
		
		// 构造函数
		public checkarticle(System.String applicationPath, System.String physicalApplicationPath, System.String directoryPath)
		{
			// _applicationPath is appended to the directory URL in Control1.
			// _physicalApplicationPath locates application.config. _directoryPath prefixes every
			// link GetBaseUrl builds.
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}
		
		// 析构函数
		~checkarticle()
		{
			// The finalizer passes false, but Dispose(bool) does the same work for either value.
			Dispose(false);
		}
		
		// 释放资源
		protected virtual void Dispose(bool isDisposing)
		{
			// Each field is set to null after disposal, so a second call skips it. DataRow1 clears
			// _dataRow1 itself after a full render, so it is non-null here only when rendering
			// stopped before that point.
			if(_dataRow1 != null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			
			if(_dataPaging != null)
			{
				_dataPaging.Dispose();
				_dataPaging = null;
			}
		}
		
		// 释放资源
		public void Dispose()
		{
			// Finalization is suppressed because the resources were released just above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		//<% 声生成程序
		// 取活动页
		public System.Text.StringBuilder GenerateActivePage()
		{
			// Live mode makes GetUrl return query strings instead of file names.
			_isStaticMode = false;
			Load();
			return Result;
		}
		
		// 取静态页
		public System.Text.StringBuilder GenerateStaticPage(out System.String fileName, System.String baseFileName, System.String @extension)
		{
			// Static mode makes GetUrl return file names, and it sets the fileName output after
			// rendering.
			_isStaticMode = true;
			// A given base name keeps only the page number in file names. A null base switches
			// GetUrl to flat naming, which appends every parameter to a fixed base.
			if(baseFileName != null)
			{
				_hasBaseFileName = true;
				_generateBaseFileName = baseFileName;
			}
			else
			{
				_hasBaseFileName = false;
				_generateBaseFileName = @"checkarticle";
			}
			// GetUrl appends this extension to file names that point at a concrete page.
			_generateFileExtension= @extension;
			Load();
			// Returns this page's own file name. Example: base "news/", pageno "3" and extension
			// ".html" go through GetUrl as "news/" then "news/index", then "news/indexpageno3",
			// and finally "news/indexpageno3.html".
			fileName = GetUrl(null, null);
			return Result;
		}
		
		private void Load()
		{
			//<% 变量初始化
			if(QueryStringpageno != null)
			{
				// The query value is taken first, so the form check below can override it.
				_requestpageno = QueryStringpageno;
			}
			
			if(Formpageno != null)
			{
				// Several posted values are joined by commas, for example ["2","3"] becomes "2,3".
				_requestpageno  = String.Join(",", Formpageno);
			}
			
			
			// Prebuilt self-links. Each leaves out one parameter and ends with "&" if anything
			// precedes it, so appending the name plus "=value" gives a complete URL. Example: with
			// siteid "5" only, _typeUrl is ".../checkarticle.ashx?siteid=5&type", and the filter
			// links add "=1", "=2" or "=3".
			_Url = GetBaseUrl(null);
			_typeUrl = GetBaseUrl("type") + "type";
			_actionUrl = GetBaseUrl("_action") + "_action";
			_idUrl = GetBaseUrl("id") + "id";
			//% 变量初始化 %>
			
			StringBuilder result = Result;
			// Result is reused across calls, so old output is removed before this render starts.
			if(result.Length > 0)
				result.Remove(0,result.Length);
			
			//<% 记录tab参数到Cookie
			if(QueryString_tab != null)
			{
				// A _tab value is saved as listtab in the "site" cookie for 100 days, scoped to
				// the application path. An existing cookie is reused so its other entries survive.
				HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
				if(cookie == null)
				{
					cookie = new HttpCookie("site");
				}
				cookie.Path = HttpContext.Current.Request.ApplicationPath;
				cookie.Expires = System.DateTime.Now.AddDays(100);
				cookie["listtab"] = QueryString_tab;
				HttpContext.Current.Response.Cookies.Add(cookie);
			}
			else if (QueryStringchannelid == null && CurrentContext.GetCookie("site", "listtab") == "2")//<% 如果按频道显示,不读cookies,不跳转 %>
			{
				// With no _tab and no channelid, a remembered listtab of "2" sends the browser to
				// the quote review page for the same site. Response.Redirect with one argument
				// ends the request, so nothing below runs.
				HttpContext.Current.Response.Redirect("checkquote.ashx?siteid=" + QueryStringsiteid);
			}
			//% 记录tab参数到Cookie %>
			
			result.Append("\r\n");
			// The order matters. Control1 stores the server URLs and keys that Control2 reads.
			// Control2 puts an account id in the session before DataRow1, Control3 and GetData
			// cast it to Int32.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			DataRow1(result);
			result.Append("\r\n");
		}
		
		/// <summary>
		/// Builds the directory plus "checkarticle.ashx?", followed by each non-null tracked
		/// parameter except key. Values are URL-encoded and come in the fixed order channelid,
		/// siteid, id, promptdata, type, order, pageno. flag stays true until the first pair is
		/// written, so only later pairs get a leading "&amp;". Example: siteid "5", type "1" and
		/// key "type" give "checkarticle.ashx?siteid=5&amp;".
		/// </summary>
		private String GetBaseUrl(string key)
		{
			String url = _directoryPath + @"checkarticle.ashx?";
			Boolean flag = true;
			if(key != "channelid" && QueryStringchannelid != null)
			{
				flag = false;
				url += @"channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
			}
			if(key != "siteid" && QueryStringsiteid != null)
			{
				if(flag)
				{
					flag = false;
					url += @"siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
				}
				else
				{
					url += @"&siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
				}
			}
			if(key != "id" && QueryStringid != null)
			{
				if(flag)
				{
					flag = false;
					url += @"id=" + HttpUtility.UrlEncode(QueryStringid);
				}
				else
				{
					url += @"&id=" + HttpUtility.UrlEncode(QueryStringid);
				}
			}
			if(key != "promptdata" && QueryStringpromptdata != null)
			{
				if(flag)
				{
					flag = false;
					url += @"promptdata=" + HttpUtility.UrlEncode(QueryStringpromptdata);
				}
				else
				{
					url += @"&promptdata=" + HttpUtility.UrlEncode(QueryStringpromptdata);
				}
			}
			if(key != "type" && QueryStringtype != null)
			{
				if(flag)
				{
					flag = false;
					url += @"type=" + HttpUtility.UrlEncode(QueryStringtype);
				}
				else
				{
					url += @"&type=" + HttpUtility.UrlEncode(QueryStringtype);
				}
			}
			if(key != "order" && QueryStringorder != null)
			{
				if(flag)
				{
					flag = false;
					url += @"order=" + HttpUtility.UrlEncode(QueryStringorder);
				}
				else
				{
					url += @"&order=" + HttpUtility.UrlEncode(QueryStringorder);
				}
			}
			if(key != "pageno" && _requestpageno != null)
			{
				if(flag)
				{
					flag = false;
					url += @"pageno=" + HttpUtility.UrlEncode(_requestpageno);
				}
				else
				{
					url += @"&pageno=" + HttpUtility.UrlEncode(_requestpageno);
				}
			}
			// The trailing "&" lets callers append the next name directly. With no pairs, the URL
			// ends at "?", so "?type" still forms a valid query.
			if(!flag)
			{
				url += @"&";
			}
			return url;
		}
		
		/// <summary>
		/// Returns a link to this page with key set to value, or with key dropped when value is
		/// null. A null key means the page as it is now. Live mode returns only a query string
		/// starting with "?", which is relative to the current handler. Static mode returns a file
		/// name.
		/// </summary>
		private String GetUrl(string key, string value)
		{
			if(_isStaticMode)
			{
				String url = _generateBaseFileName;
				if(_hasBaseFileName)
				{
					// With a base name only the page number is encoded, and page 1 or null adds
					// nothing, so page 1 is the base file itself. A base that is empty or ends in
					// "/" first gets "index", so a page suffix never follows a bare directory.
					if(key == "pageno")
					{
							if(value != null && value != "1")
							{
								if(_generateBaseFileName == "" || (_generateBaseFileName[_generateBaseFileName.Length -1] == '/'))
								{
									url += @"index";
								}
								url += "pageno" + value;
							}
					}
					else
					{
						if(!string.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno != "1")
						{
							if(_generateBaseFileName == "" || (_generateBaseFileName[_generateBaseFileName.Length -1] == '/'))
							{
								url += @"index";
							}
							url += "pageno" + HttpUtility.UrlEncode(QueryStringpageno);
						}
					}
					// A null key means the page's own name, which always gets an extension. A key
					// with a null value gets no extension. Example with base "news/":
					// GetUrl("pageno","1") returns "news/", and GetUrl("pageno","2") returns
					// "news/indexpageno2.html".
					if(key == null)
					{
						if(url == "" || (url[url.Length -1] == '/'))
						{
							url += @"index";
						}
						url += _generateFileExtension;
					}
					else if(value == null)
					{
						if(url == "" || (url[url.Length -1] == '/'))
						{
							url += @"index";
						}
					}
					else
					{
						// An empty base with nothing added becomes ".", which links to the current
						// directory. A name still ending in "/" is left as a directory link
						// without an extension.
						if(url == "")
						{
							url = @".";
						}
						else if(url[url.Length -1] != '/')
						{
							url += _generateFileExtension;
						}
					}					
				}
				else
				{
					// Flat naming writes each non-empty parameter as its name directly followed by
					// its value, with no separator. Example: base "checkarticle", siteid "5",
					// pageno "2" and extension ".html" give "checkarticlesiteid5pageno2.html".
					if(key == "channelid")
					{
						if(value != null)
						{
							url += @"channelid" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(!string.IsNullOrEmpty(QueryStringchannelid))
						{
							url += @"channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
						}
					}
					if(key == "siteid")
					{
						if(value != null)
						{
							url += @"siteid" + value;
						}
					}
					else
					{
						if(!string.IsNullOrEmpty(QueryStringsiteid))
						{
							url += @"siteid" + HttpUtility.UrlEncode(QueryStringsiteid);
						}
					}
					if(key == "id")
					{
						if(value != null)
						{
							url += @"id" + value;
						}
					}
					else
					{
						if(!string.IsNullOrEmpty(QueryStringid))
						{
							url += @"id" + HttpUtility.UrlEncode(QueryStringid);
						}
					}
					if(key == "promptdata")
					{
						if(value != null)
						{
							url += @"promptdata" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(!string.IsNullOrEmpty(QueryStringpromptdata))
						{
							url += @"promptdata" + HttpUtility.UrlEncode(QueryStringpromptdata);
						}
					}
					if(key == "type")
					{
						if(value != null)
						{
							url += @"type" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(!string.IsNullOrEmpty(QueryStringtype))
						{
							url += @"type" + HttpUtility.UrlEncode(QueryStringtype);
						}
					}
					if(key == "order")
					{
						if(value != null)
						{
							url += @"order" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(!string.IsNullOrEmpty(QueryStringorder))
						{
							url += @"order" + HttpUtility.UrlEncode(QueryStringorder);
						}
					}
					// Page 1 is left out here too, so the first page keeps the shorter name.
					if(key == "pageno")
					{
							if(value != null && value != "1")
							{
								url += "pageno" + value;
							}
					}
					else
					{
						if(!string.IsNullOrEmpty(_requestpageno) && _requestpageno != "1")
						{
							url += "pageno" + HttpUtility.UrlEncode(_requestpageno);
						}
					}
					// The extension is added for the page's own name or a concrete value. Dropping
					// a key with a null value returns the name without an extension.
					if(key == null || value != null)
					{
						url += _generateFileExtension;
					}
				}
				return url;
			}
			// Live mode starts from "?" and adds "&" only after the first pair. Unlike static
			// mode, empty strings are kept, because only null is skipped, and page 1 stays in the
			// query. Example: siteid "5", current pageno "3" and GetUrl("pageno","4") give
			// "?siteid=5&pageno=4".
			String query = "?";
			bool queryFlag  = true;
			
			if(key == "channelid")
			{
				if(value != null)
				{
					queryFlag  = false;
					query += @"channelid=" + HttpUtility.UrlEncode(value);
				}
			}
			else
			{
				if(QueryStringchannelid != null)
				{
					queryFlag  = false;
					query += @"channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}
			if(key == "siteid")
			{
				if(value != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"siteid=" + value;
					}
					else
					{
						query += @"&siteid=" + value;
					}
				}
			}
			else
			{
				if(QueryStringsiteid != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
					}
					else
					{
						query += @"&siteid=" + HttpUtility.UrlEncode(QueryStringsiteid);
					}
				}
			}
			if(key == "id")
			{
				if(value != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"id=" + value;
					}
					else
					{
						query += @"&id=" + value;
					}
				}
			}
			else
			{
				if(QueryStringid != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"id=" + HttpUtility.UrlEncode(QueryStringid);
					}
					else
					{
						query += @"&id=" + HttpUtility.UrlEncode(QueryStringid);
					}
				}
			}
			if(key == "promptdata")
			{
				if(value != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"promptdata=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						query += @"&promptdata=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(QueryStringpromptdata != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"promptdata=" + HttpUtility.UrlEncode(QueryStringpromptdata);
					}
					else
					{
						query += @"&promptdata=" + HttpUtility.UrlEncode(QueryStringpromptdata);
					}
				}
			}
			if(key == "type")
			{
				if(value != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"type=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						query += @"&type=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(QueryStringtype != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"type=" + HttpUtility.UrlEncode(QueryStringtype);
					}
					else
					{
						query += @"&type=" + HttpUtility.UrlEncode(QueryStringtype);
					}
				}
			}
			if(key == "order")
			{
				if(value != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"order=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						query += @"&order=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(QueryStringorder != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"order=" + HttpUtility.UrlEncode(QueryStringorder);
					}
					else
					{
						query += @"&order=" + HttpUtility.UrlEncode(QueryStringorder);
					}
				}
			}
			if(key == "pageno")
			{
					if(value != null)
					{
						if(queryFlag)
						{
							queryFlag  = false;
							query += @"pageno=" + value;
						}
						else
						{
							query += @"&pageno=" + value;
						}
					}
			}
			else
			{
				if(_requestpageno != null)
				{
					if(queryFlag)
					{
						queryFlag  = false;
						query += @"pageno=" + HttpUtility.UrlEncode(_requestpageno);
					}
					else
					{
						query += @"&pageno=" + HttpUtility.UrlEncode(_requestpageno);
					}
				}
			}
			return query;
		}
		//% 声生成程序 %>
		
		//<% 公共控制区程序段1
		private void Control1(StringBuilder result)
		{
			// Application-wide URLs are worked out on the first request that finds cmsadminurl
			// unset. Later requests, and Control2, reuse them.
			if(CurrentContext.GetApplication("cmsadminurl") == null)
			{
				//<% 设定全球区域网应用程序变量
				string applicationUrl = HttpContext.Current.Request.Url.AbsoluteUri;
				// The query is cut off first, so a "/" inside it cannot be mistaken for the last
				// path separator.
				if(applicationUrl.IndexOf('?') > -1)
					applicationUrl = applicationUrl.Substring(0, applicationUrl.IndexOf('?'));
				// Keeps everything up to and including the last "/", so a URL ending in
				// "/admin/checkarticle.ashx" ends up ending in "/admin/".
				applicationUrl = applicationUrl.Substring( 0, applicationUrl.LastIndexOf('/') + 1);//含后"/"
				// Every server setting below comes from the first adminserver or userserver
				// element of this file.
				XmlDocument applicationConfigFile = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
				
				// A server block is read only when its nextclienturl is unset. Its serverurl, key
				// and vector are read only when its serverurl is unset, so values already in
				// application state are not overwritten.
				if(CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("adminserverurl") == null)
					{
						// An empty serverurl becomes the directory URL plus _applicationPath. One
						// starting with "/" is host-relative and gets this request's scheme and
						// host. One with no ":" is relative to the directory URL plus
						// _applicationPath. Anything containing ":" is kept as an absolute URL.
						string adminServerUrl = applicationConfigFile.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminServerUrl == "")
						{
							adminServerUrl = applicationUrl + _applicationPath;
						}
						else if(adminServerUrl[0] == '/')
						{
							// hostPart is the text after "://", and the text up to its first "/"
							// is the host with any port. Example: host part "h:8080/cms/" with
							// serverurl "/auth/" gives scheme + "://h:8080/auth/".
							string hostPart = applicationUrl.Substring( applicationUrl.IndexOf("://") + 3);
							adminServerUrl = applicationUrl.Substring( 0, applicationUrl.IndexOf("://") + 3) + hostPart.Substring( 0, hostPart.IndexOf('/')) + adminServerUrl;
						}
						else
						{
							if(adminServerUrl.IndexOf(":") < 0)
							{
								adminServerUrl = applicationUrl + _applicationPath + adminServerUrl;
							}
						}
						HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
						// Key and vector are stored as plain strings. Control2 passes them to the
						// AES decrypt and encrypt calls.
						HttpContext.Current.Application["adminserverkey"] = applicationConfigFile.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = applicationConfigFile.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = applicationConfigFile.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;//加入最后"/"
				}
				if(CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("userserverurl") == null)
					{
						// Same resolution rules as the admin server, applied to the userserver
						// element.
						string userServerUrl = applicationConfigFile.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userServerUrl == "")
						{
							userServerUrl = applicationUrl + _applicationPath;
						}
						else if(userServerUrl[0] == '/')
						{
							string hostPart = applicationUrl.Substring( applicationUrl.IndexOf("://") + 3);
							userServerUrl = applicationUrl.Substring( 0, applicationUrl.IndexOf("://") + 3) + hostPart.Substring( 0, hostPart.IndexOf('/')) + userServerUrl;
						}
						else
						{
							if(userServerUrl.IndexOf(":") < 0)
							{
								userServerUrl = applicationUrl + _applicationPath + userServerUrl;
							}
						}
						HttpContext.Current.Application["userserverurl"] = userServerUrl;
						HttpContext.Current.Application["userserverkey"] = applicationConfigFile.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = applicationConfigFile.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = applicationConfigFile.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;//加入最后"/"
				}
				if(CurrentContext.GetApplication("cmsurl") == null)
				{
					// cmsurl is the directory URL plus _applicationPath, and it is set only when
					// nothing else has set it.
					HttpContext.Current.Application["cmsurl"] = applicationUrl + _applicationPath;//含后"/"
				}
				// This is written last because it is the flag tested at the top. If anything above
				// throws, the whole block runs again on the next request.
				HttpContext.Current.Application["cmsadminurl"] = applicationUrl;//含后"/"
				//% 设定全球区域网应用程序变量 %>
			}
			
			result.Append("\r\n");
			
			//<% 记录用户选择的siteid
			if(QueryStringsiteid != null)
			{
				// The site cookie is rewritten only when the requested siteid differs from the
				// remembered one, or when either channel id form differs from the one remembered
				// for that site. Channel ids are stored under a key equal to the siteid value.
				if(QueryStringsiteid != CurrentContext.GetCookie("site", "id") ||
				   QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid) ||
				   QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid))
				{
					HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
					if(cookie == null)
					{
						cookie = new HttpCookie("site");
					}
					cookie.Path = HttpContext.Current.Request.ApplicationPath;
					cookie.Expires = System.DateTime.Now.AddDays(100);
					// The remembered site id is replaced only when it changed, so an update that
					// only touches the channel keeps the same id.
					if(CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
					{
						cookie["id"] = QueryStringsiteid;
					}
					if(QueryStringchannelid != null)
					{
						cookie[QueryStringsiteid] = QueryStringchannelid;
					}
					// This runs after the channelid assignment, so when both are present the
					// underscore form is the one stored.
					if(QueryString_channelid != null)
					{
						cookie[QueryStringsiteid] = QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(cookie);
				}
			}
			//% 记录用户选择的siteid %>
		}
		//% 公共控制区程序段1 %>
		
		//<% 公共控制区程序段2
		private void Control2(StringBuilder result)
		{
			// A session without an account id is either re-authenticated from the
			// adminserveraccount cookie or sent to the admin server's login. Response.End stops
			// the request in the failing branches.
			if(CurrentContext.GetSession("adminserveraccountid") == null)
			{
				//<% 自动登陆
				if(CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						// The cookie data is AES-decrypted with the application key and vector. It
						// is then re-encrypted with a comma and the current time appended, and
						// sent as the data of a relogin call to the admin server's login.ashx.
						string accountData = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), 
					                                         CurrentContext.GetApplicationString("adminserverkey"),
					                                         CurrentContext.GetApplicationString("adminservervector"));
						string reloginData = LordaTor.Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), 
					                                 CurrentContext.GetApplicationString("adminserverkey"),
					                                 CurrentContext.GetApplicationString("adminservervector"), true);
				
						string postResult = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
						if(postResult != "")
						{
							// A non-empty reply is split on commas with empty fields dropped. The
							// first field becomes the account id and the second the full name, so
							// "42,Name" gives 42 and "Name". Fewer than two fields, or a
							// non-numeric first field, throws and takes the catch path.
							HttpContext.Current.Session["adminserveraccountid"] = Int32.Parse(postResult.Split(new char[1]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"] = postResult.Split(new char[1]{','},StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// An empty reply replaces the cookie with an empty one that expires in
							// a day. For a DNS host it is scoped to the last two labels, so
							// "a.b.c" gives ".b.c". For an IP address or a single-label host it is
							// host-only. The top window is then sent to login, with the CMS admin
							// index as backurl.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] topDomain = HttpContext.Current.Request.Url.Host.Split(new char[1]{'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookie = new HttpCookie("adminserveraccount");
							cookie.Domain = (HttpContext.Current.Request.Url.HostNameType != UriHostNameType.Dns || topDomain.Length < 2) ? "" :  "." + topDomain[topDomain.Length -2] + "." + topDomain[topDomain.Length -1];//domian没有点，则加点
							cookie.Path = "/";
							cookie.Expires = System.DateTime.Now.AddDays(1);
							cookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookie);
							HttpContext.Current.Response.Write("<script>top.location='" + 
							                                   CurrentContext.GetApplicationString("adminserverurl") + 
							                                   "login.ashx?backurl=" + 
							                                   System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") +
							                                   "';</script>");
							// Ending the response stops rendering, so no part of the list is
							// produced for an unauthenticated request.
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						// Any failure in decrypting, requesting or parsing takes the same
						// cookie-clearing and login path as an empty reply.
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] topDomain = HttpContext.Current.Request.Url.Host.Split(new char[1]{'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookie = new HttpCookie("adminserveraccount");
						cookie.Domain = (HttpContext.Current.Request.Url.HostNameType != UriHostNameType.Dns || topDomain.Length < 2) ? "" :  "." + topDomain[topDomain.Length -2] + "." + topDomain[topDomain.Length -1];//domian没有点，则加点
						cookie.Path = "/";
						cookie.Expires = System.DateTime.Now.AddDays(1);
						cookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookie);
						HttpContext.Current.Response.Write("<script>top.location='" + 
						                                   CurrentContext.GetApplicationString("adminserverurl") + 
						                                   "login.ashx?backurl=" + 
						                                   System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") +
						                                   "';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// With no cookie to relogin from, the top window goes straight to the admin
					// server's login page.
					HttpContext.Current.Response.Write("<script>top.location='" + 
					                                   CurrentContext.GetApplicationString("adminserverurl") + 
					                                   "login.ashx?backurl=" + 
					                                   System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") +
					                                   "';</script>");
					HttpContext.Current.Response.End();
				}
				//% 自动登陆 %>
			}
		}
		//% 公共控制区程序段2 %>
		
		//<% 行1数据行程序段
		private System.Data.DataRow _dataRow1;
		
		/// <summary>
		/// siteid is required here, since Int32.Parse throws on null or non-numeric text. If
		/// GetSite returns null, only the leading blank lines are output.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(Int32.Parse(QueryStringsiteid));
			if(_dataRow1 != null)
			{
				//<% 输出数据行
				result.Append("\r\n");
				result.Append("\r\n");
				// _siteMode chooses the preview column: 1 shows WEB and WAP links, 2 only WEB, 3
				// only WAP, and any other value shows no preview column.
				_siteMode = System.Convert.ToInt32(_dataRow1["Mode"]);
				result.Append("\r\n");
				
				// Control3 runs before GetData queries the list, so the table already reflects the
				// pass or reject just made. Its _actionResult and _message are shown further down.
				Control3(result);
				
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
				result.Append("<html>\r\n");
				result.Append("<head>\r\n");
				result.Append("<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n");
				result.Append("<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n");
				result.Append("<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n");
				result.Append("<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n");
				result.Append("<script src=\"js/utility.js\"></script>\r\n");
				result.Append("</head>\r\n");
				result.Append("<body>\r\n");
				result.Append("<table width=\"100%\">\r\n");
				result.Append("<tr>\r\n");
				result.Append("<td align=\"left\"><h2>");
				// The site's full name is HTML-encoded before it goes into the heading.
				result.Append(HtmlEncode1());
				result.Append("</h2></td>\r\n");
				result.Append("<td align=\"right\">\r\n");
				// The quote tab link passes _tab=2, which Load stores. Later visits without a
				// channelid are then redirected to the quote page until another _tab is given.
				result.Append("<label>显示:</label><b>文章</b>/<a href=\"checkquote.ashx?_tab=2&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">引用</a><!--/<a href=\"checkarticlecomment.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">评论</a>/<a href=\"checkboard.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">贴吧</a>/<a href=\"checktopic.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">主题</a>/<a href=\"checkreply.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("\" target=\"_self\">贴子</a>-->&nbsp;\r\n");
				result.Append("<label>类型:</label>");
				// Exactly one of the four blocks matches null, empty, "1", "2" or "3", and its
				// current choice is shown bold instead of linked. Any other type value writes no
				// filter links, while GetData still lists all types.
				if (QueryStringtype == null || QueryStringtype == "" )
				{
					result.Append("<b>不限</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if (QueryStringtype == "1")
				{
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<b>图片</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}
				if (QueryStringtype == "2" )
				{
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<b>音视频</b>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=3\" target=\"_self\">附件</a>");
				}

				if (QueryStringtype == "3")
				{
					result.Append("<a href=\"");
					result.Append(_typeUrl);
					result.Append("\" target=\"_self\">不限</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=1\" target=\"_self\">图片</a>/<a href=\"");
					result.Append(_typeUrl);
					result.Append("=2\" target=\"_self\">音视频</a>/<b>附件</b>");
				}
				
				result.Append("&nbsp;\r\n");
				result.Append("</td>\r\n");
				result.Append("</tr>\r\n");
				result.Append("</table>\r\n");
				result.Append("<hr/>\r\n");
				result.Append("\r\n");
				result.Append("<div class=\"datagrid\">\r\n");
				
				// DataPaging writes either the form and table or a "no rows" tip inside the
				// datagrid div.
				DataPaging(result);
				
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("\r\n");
				result.Append("<div id=\"message\">\r\n");
				// A successful action with a message shows it inline. A failed one shows it in a
				// dialog script after the closing html tag. Both HTML-encode the message and turn
				// CRLF into <br/>, and the dialog also JavaScript-encodes it for its string
				// literal.
				if (_actionResult && !string.IsNullOrEmpty(_message))
				{
					result.Append("\r\n提示:");
					result.Append(System.Web.HttpUtility.HtmlEncode(_message).Replace("\r\n","<br/>"));
					result.Append("\r\n");
				}
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("</body>\r\n");
				result.Append("</html>\r\n");
				if (!_actionResult && !string.IsNullOrEmpty(_message))
				{
					result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
					result.Append(System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(_message).Replace("\r\n","<br/>")));
					result.Append("\");</script>\r\n");
				}
				result.Append("\r\n");
				//% 输出数据行 %>
				
				_dataRow1.Table.Dispose();
				// Set to null after its table is disposed, so Dispose skips it later.
				_dataRow1 = null;
			}
		}
		
		/// <summary>
		/// Account id 10001, or a manager of the site, may act on any article of the site. Other
		/// accounts act only within the channels that GetPermissionsChannelIDs returns when given
		/// 3. The session value is cast to Int32, which relies on Control2 having run.
		/// </summary>
		private void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if(QueryString_action != null)
			{
				switch(QueryString_action)
				{
				case "passarticle" :
					// For a single id from a restricted account, Exists must confirm that the
					// article is in a permitted channel. Otherwise nothing is called,
					// _actionResult stays false and _message stays null, so no message appears.
					if(QueryStringid != null)
					{
						if(((Int32)CurrentContext.GetSession("adminserveraccountid") == 10001) || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (Int32)CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = LordaTor.CMSArticle.BLL.Action.PassArticle(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}
						else if(LordaTor.CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((Int32)CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 3), Int32.Parse(QueryStringid),false, false, false))
						{
							_actionResult = LordaTor.CMSArticle.BLL.Action.PassArticle(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid));
						}
					}
					else
					{
						// In bulk mode Formid is converted to ints. For restricted accounts,
						// GetIDs narrows that list against the permitted channels first, and the
						// array it returns is what gets passed.
						if(((Int32)CurrentContext.GetSession("adminserveraccountid") == 10001) || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (Int32)CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = LordaTor.CMSArticle.BLL.Action.PassArticle(ref _message, Int32.Parse(QueryStringsiteid), LordaTor.Convert.ToInt(Formid));
						}
						else
						{
							int[] channelIds = LordaTor.CMSArticle.BLL.Utility.GetIDs(Int32.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((Int32)CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 3), LordaTor.Convert.ToInt(Formid),false, false,  false);
							_actionResult = LordaTor.CMSArticle.BLL.Action.PassArticle(ref _message, Int32.Parse(QueryStringsiteid), channelIds);
						}
					}
					break;
				case "unpassarticle" :
					if(QueryStringid != null)
					{
						if(((Int32)CurrentContext.GetSession("adminserveraccountid") == 10001) || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (Int32)CurrentContext.GetSession("adminserveraccountid")))
						{
							// Same permission rules as passarticle. QueryStringpromptdata is
							// passed along with the rejection.
							_actionResult = LordaTor.CMSArticle.BLL.Action.UnPassArticle(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid), QueryStringpromptdata);
						}
						else if(LordaTor.CMSArticle.BLL.Utility.Exists(Int32.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((Int32)CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 3), Int32.Parse(QueryStringid), false, false, false))//审核权限
						{
							_actionResult = LordaTor.CMSArticle.BLL.Action.UnPassArticle(ref _message, Int32.Parse(QueryStringsiteid), Int32.Parse(QueryStringid), QueryStringpromptdata);
						}
					}
					else
					{
						if(((Int32)CurrentContext.GetSession("adminserveraccountid") == 10001) || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (Int32)CurrentContext.GetSession("adminserveraccountid")))
						{
							_actionResult = LordaTor.CMSArticle.BLL.Action.UnPassArticle(ref _message, Int32.Parse(QueryStringsiteid), LordaTor.Convert.ToInt(Formid), QueryStringpromptdata);
						}
						else
						{
							int[] channelIds = LordaTor.CMSArticle.BLL.Utility.GetIDs(Int32.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((Int32)CurrentContext.GetSession("adminserveraccountid"), Int32.Parse(QueryStringsiteid), 3), LordaTor.Convert.ToInt(Formid), false, false, false);
							_actionResult = LordaTor.CMSArticle.BLL.Action.UnPassArticle(ref _message, Int32.Parse(QueryStringsiteid), channelIds, QueryStringpromptdata);
						}
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Reads FullName from the site row, so it must run while _dataRow1 is still set.
		/// </summary>
		private String HtmlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Queries the page through GetData and renders a form with one checkbox per row. The
		/// toolbar buttons rewrite the form action to passarticle or unpassarticle before the
		/// confirm or prompt helper runs.
		/// </summary>
		private void DataPaging(StringBuilder result)
		{
			_dataPaging = GetData();
			_dataPagingOrder = "";
			// RowsCount is the total across all pages, while Value.Rows holds only the current
			// page of at most 10 rows.
			if(_dataPaging != null && _dataPaging.RowsCount > 0)
			{
				result.Append("\r\n");
				result.Append("<form name=\"list\" method=\"post\" action=\"");
				result.Append(_actionUrl);
				result.Append("=deletetopic\">\r\n");
				result.Append("<table width=\"100%\" cellspacing=\"0\">\r\n");
				result.Append("<thead>\r\n");
				result.Append("<tr>\r\n");
				result.Append("<th width=\"20\"><input type=\"checkbox\" onclick=\"SelectAll(this,'id')\"/></th>\r\n");
				result.Append("<th><a>标题</a></th>\r\n");
				result.Append("<th width=\"60\">创建时间</th>\r\n");
				result.Append("<th width=\"60\">发稿人</th>\r\n");
				result.Append("<th width=\"100\">所属频道</th>\r\n");
				result.Append("<th width=\"26\">状态</th>\r\n");
				result.Append("<th width=\"26\">通过</th>\r\n");
				result.Append("<th width=\"26\">退稿</th>\r\n");
				// These preview headers must match the per-row preview cells: one column for modes
				// 1, 2 and 3, and none otherwise.
				if(_siteMode == 1)
				{
					result.Append("\r\n");
					result.Append("<th width=\"45\">预览</th>\r\n");
				}
				result.Append("\r\n");
				
				if(_siteMode == 2 || _siteMode == 3)
				{
					result.Append("\r\n");
					result.Append("<th width=\"26\">预览</th>\r\n");
				}
				
				result.Append("\r\n");
				result.Append("</tr>\r\n");
				result.Append("</thead>\r\n");
				result.Append("<tbody>\r\n");
				//<% 数据行1区
				_dataPagingRows1RowIndex = 0;
				// Rows are written in pairs, Row1 unstriped and Row2 striped, so they alternate.
				// An odd count ends on an unstriped row. The shared index is moved on here, and
				// both row writers read the current row through it.
				while(_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
				{
					result.Append("\r\n");
					DataPagingRows1Row1(result);
					_dataPagingRows1RowIndex++;
					result.Append("\r\n");
					
					if(_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
					{
						DataPagingRows1Row2(result);
						_dataPagingRows1RowIndex++;
					}
					result.Append("\r\n");
				}
				result.Append("\r\n");
				result.Append("</tbody>\r\n");
				result.Append("</table>\r\n");
				result.Append("</form>\r\n");
				result.Append("<div class=\"footer\">\r\n");
				result.Append("\r\n");
				result.Append("共有<span class=\"red\">");
				// Shows the total match count, not the number of rows on this page.
				result.Append(_dataPaging.RowsCount.ToString());
				result.Append("</span>篇文章\r\n");
				// The pager runs while _dataPaging is still alive, because it reads PageNo and
				// PageCount.
				DataPagingPagingNo1(result);
				result.Append("\r\n");
				result.Append("\r\n");
				result.Append("<div class=\"toolbar\">\r\n");
				// Both buttons post the checked ids to a self-link carrying the chosen _action.
				// The reject button prompts for the reason text.
				result.Append("<button type=\"button\" onclick=\"document.list.action='");
				result.Append(_actionUrl);
				result.Append("=passarticle';FormActionConfirm('通过');\">通过</button><button type=\"button\" onclick=\"document.list.action='");
				result.Append(_actionUrl);
				result.Append("=unpassarticle';FormActionPrompt('请填写退稿原因','');\">退稿</button>\r\n");
				result.Append("</div>\r\n");
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("\r\n");
			}
			else
			{
				result.Append("\r\n");
				result.Append("<p class=\"tip\">\r\n");
				result.Append("没有待审核的文章\r\n");
				result.Append("</p>\r\n");
			}
			// The paging data is released as soon as the table is written, since nothing reads it
			// afterwards.
			if(_dataPaging != null)
				_dataPaging.Dispose();
		}
		
		/// <summary>
		/// Writes the unstriped row at _dataPagingRows1RowIndex. Each _choose flag works like a
		/// switch: the first matching case sets it and the later cases are skipped.
		/// </summary>
		private void DataPagingRows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			_choose1IsBreak = false;
			result.Append("\r\n");
			// The row whose ID equals the requested id gets the selected class. The plain tr is
			// written only when no match was found.
			if (!_choose1IsBreak
			    && QueryStringid != null && Int32.Parse(QueryStringid) == System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
			{
				_choose1IsBreak = true;
				result.Append("<tr class=\"selected\">");
			}
			result.Append("\r\n");
			if (!_choose1IsBreak)
			{
				result.Append("<tr>");
			}
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("<td><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("\"/></td>\r\n");
			result.Append("<td class=\"title\"><a href=\"updatearticle.ashx?siteid=");
			result.Append(QueryStringsiteid);
			result.Append("&id=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			// The edit link passes this list's URL, with id set to the row's ID and URL-encoded,
			// as backurl.
			result.Append(UrlEncode1());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode2());
			result.Append("</a></td>\r\n");
			result.Append("<td>\r\n");
			_choose2IsBreak = false;
			result.Append("\r\n");
			// Creation dates from today show as GetHour(2) ":" GetMinute(2). Earlier dates this
			// year show month-day without padding, so month 3 day 7 shows as 3-7. Older dates show
			// year-month-day.
			if (!_choose2IsBreak
			    && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
			{
				_choose2IsBreak = true;
				_dateFormat1 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if (_dateFormat1 != null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (!_choose2IsBreak
			    && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
			{
				_choose2IsBreak = true;
				_dateFormat2 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if (_dateFormat2 != null)
				{
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (!_choose2IsBreak)
			{
				_dateFormat3 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if (_dateFormat3 != null)
				{
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("</td>\r\n");
			result.Append("<td>");
			// The account name is stored text, so it is HTML-encoded before output.
			result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
			result.Append("</td>\r\n");
			result.Append("<td>");
			result.Append(HtmlEncode3());
			result.Append("</td>\r\n");
			// NoPassedReason decides the status cell: empty gives the "yes" class and any text
			// gives the "no" class. The two tests are complementary, so exactly one cell is
			// written.
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString() == "")
			{
				result.Append("<td class=\"yes\">初审</td>");
			}
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString() != "")
			{
				result.Append("<td class=\"no\">复审</td>");
			}
			result.Append("\r\n");
			// The per-row links build _idUrl + "=" + ID + "&_action=..." and hand it to the
			// confirm or prompt helper. The reject prompt is prefilled with the row's existing
			// reason.
			result.Append("<td><a href=\"#\" onclick=\"UrlActionConfirm('通过','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=passarticle')\">通过</a></td>\r\n");
			result.Append("<td><a href=\"#\" onclick=\"UrlActionPrompt('请填写退稿原因','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=unpassarticle','");
			result.Append(HtmlEncode4());
			result.Append("')\">退稿</a></td>\r\n");
			// Preview links carry the site, the row's channel and the row's ID. iswap false and
			// true select the WEB and WAP forms.
			if(_siteMode == 1)
			{
				result.Append("\r\n");
				result.Append("<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WEB</a>/<a href=\"preview.ashx?type=3&iswap=true&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode == 2)
			{
				result.Append("\r\n");
				result.Append("<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
			}
			result.Append("\r\n");
			
			if(_siteMode == 3)
			{
				result.Append("\r\n");
				result.Append("<td><a href=\"preview.ashx?type=3&iswap=true&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			
			result.Append("\r\n");
			result.Append("</tr>\r\n");
		}
		
		/// <summary>
		/// Builds the backurl value. The whole URL is encoded so its own "&amp;" and "=" survive as
		/// one parameter.
		/// </summary>
		private String UrlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			return System.Web.HttpUtility.UrlEncode(result.ToString());
		}
		
		private String HtmlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Looks up the channel name once per row through GetChannelFullName. Both values must
		/// parse as ints.
		/// </summary>
		private String HtmlEncode3()
		{
			StringBuilder result = new StringBuilder();
			result.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(Int32.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// JavaScript-encodes the reason for the single-quoted argument, then HTML-encodes it
		/// because it sits inside an onclick attribute. The browser removes the HTML layer before
		/// the script sees the string.
		/// </summary>
		private String HtmlEncode4()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString());
			return System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(result.ToString()));
		}
		
		/// <summary>
		/// Same output as Row1 but with stripe classes, using its own flag and date fields. Any
		/// column change must be made in both writers and in the header.
		/// </summary>
		private void DataPagingRows1Row2(StringBuilder result)
		{
			result.Append("\r\n");
			_choose3IsBreak = false;
			result.Append("\r\n");
			if (!_choose3IsBreak
			    && QueryStringid != null && Int32.Parse(QueryStringid) == System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
			{
				_choose3IsBreak = true;
				result.Append("<tr class=\"stripe selected\">");
			}
			result.Append("\r\n");
			if (!_choose3IsBreak)
			{
				result.Append("<tr class=\"stripe\">");
			}
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("<td><input type=\"checkbox\" name=\"id\" value=\"");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("\"/></td>\r\n");
			result.Append("<td class=\"title\"><a href=\"updatearticle.ashx?siteid=");
			result.Append(QueryStringsiteid);
			result.Append("&id=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&backurl=");
			result.Append(UrlEncode2());
			result.Append("\" target=\"_blank\">");
			result.Append(HtmlEncode5());
			result.Append("</a></td>\r\n");
			result.Append("<td>\r\n");
			_choose4IsBreak = false;
			result.Append("\r\n");
			if (!_choose4IsBreak
			    && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
			{
				_choose4IsBreak = true;
				_dateFormat4 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if (_dateFormat4 != null)
				{
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if (!_choose4IsBreak
			    && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
			{
				_choose4IsBreak = true;
				_dateFormat5 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if (_dateFormat5 != null)
				{
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if (!_choose4IsBreak)
			{
				_dateFormat6 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if (_dateFormat6 != null)
				{
					result.Append(_dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n");
			result.Append("</td>\r\n");
			result.Append("<td>");
			result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
			result.Append("</td>\r\n");
			result.Append("<td>");
			result.Append(HtmlEncode6());
			result.Append("</td>\r\n");
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString() == "")
			{
				result.Append("<td class=\"yes\">初审</td>");
			}
			if(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString() != "")
			{
				result.Append("<td class=\"no\">复审</td>");
			}
			result.Append("\r\n");
			result.Append("<td><a href=\"#\" onclick=\"UrlActionConfirm('通过','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=passarticle')\">通过</a></td>\r\n");
			result.Append("<td><a href=\"#\" onclick=\"UrlActionPrompt('请填写退稿原因','");
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("&_action=unpassarticle','");
			result.Append(HtmlEncode7());
			result.Append("')\">退稿</a></td>\r\n");
			if(_siteMode == 1)
			{
				result.Append("\r\n");
				result.Append("<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WEB</a>/<a href=\"preview.ashx?type=3&iswap=true&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			result.Append("\r\n");
			if(_siteMode == 2)
			{
				result.Append("\r\n");
				result.Append("<td><a href=\"preview.ashx?type=3&iswap=false&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WEB</a></td>\r\n");
			}
			result.Append("\r\n");
			
			if(_siteMode == 3)
			{
				result.Append("\r\n");
				result.Append("<td><a href=\"preview.ashx?type=3&iswap=true&siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"].ToString());
				result.Append("&id=");
				result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
				result.Append("\" target=\"_blank\">WAP</a></td>\r\n");
			}
			
			result.Append("\r\n");
			result.Append("</tr>\r\n");
		}
		
		/// <summary>
		/// Same backurl as UrlEncode1, for striped rows.
		/// </summary>
		private String UrlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_idUrl);
			result.Append("=");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			return System.Web.HttpUtility.UrlEncode(result.ToString());
		}
		
		/// <summary>
		/// Title encoding for striped rows, as in HtmlEncode2.
		/// </summary>
		private String HtmlEncode5()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Channel name lookup for striped rows, as in HtmlEncode3.
		/// </summary>
		private String HtmlEncode6()
		{
			StringBuilder result = new StringBuilder();
			result.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(Int32.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Same two-layer encoding as HtmlEncode4, for striped rows.
		/// </summary>
		private String HtmlEncode7()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["NoPassedReason"].ToString());
			return System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.JavaScriptStringEncode(result.ToString()));
		}
		
		//%% 数据行1区
		
		//%% 显示分页
		// 公共分页显示模块
		private void DataPagingPagingNo1(StringBuilder result)
		{
			// Shows at most 10 page numbers. Past 10 pages, pages 1-10 show while PageNo is 5 or
			// less. After that the current page sits fifth, from PageNo-4 to PageNo+5, until the
			// last 10 pages are reached. Example with PageCount 30: page 12 shows 8 to 17, and
			// page 25 shows 21 to 30, because 25+5 is not below 30.
			if(_dataPaging.PageCount > 10)
			{
				if(_dataPaging.PageNo  > 5)
				{
					if(_dataPaging.PageNo + 5 < _dataPaging.PageCount)
					{
						_dataPagingPagingNo1BeginNo = _dataPaging.PageNo - 4;
						_dataPagingPagingNo1EndNo = _dataPagingPagingNo1BeginNo + 9;
					}
					else
					{
						_dataPagingPagingNo1EndNo = _dataPaging.PageCount;
						_dataPagingPagingNo1BeginNo = _dataPagingPagingNo1EndNo - 9;
					}
				}
				else
				{
					_dataPagingPagingNo1BeginNo = 1;
					_dataPagingPagingNo1EndNo = 10;
				}
			}
			else
			{
				_dataPagingPagingNo1BeginNo = 1;
				_dataPagingPagingNo1EndNo = _dataPaging.PageCount;
			}
			// With one page no pager is written. First/previous appear only past 10 pages and when
			// not on page 1, and next/last only when not on the last page.
			if(_dataPaging.PageCount > 1)
			{
				result.Append("\r\n");
				result.Append("<span class=\"pager\">\r\n");
				if(_dataPaging.PageNo  != 1 && _dataPaging.PageCount > 10)
				{
					result.Append("<a href=\"");
					// GetUrl gives a "?" query in live mode and a file name in static mode, so the
					// pager works in both.
					result.Append(GetUrl("pageno", "1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("pageno", _dataPaging.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				
				_dataPagingPagingNo1PL1No = _dataPagingPagingNo1BeginNo;
				// Numbers left of the current page run from BeginNo up to PageNo-1. Numbers to the
				// right run from PageNo+1 through EndNo.
				while(_dataPagingPagingNo1PL1No < _dataPaging.PageNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", _dataPagingPagingNo1PL1No.ToString()));
					result.Append("\">");
					result.Append(_dataPagingPagingNo1PL1No.ToString());
					result.Append("</a>");
					_dataPagingPagingNo1PL1No++;
				}
				
				result.Append("<span class=\"current\">");
				result.Append(_dataPaging.PageNo.ToString());
				result.Append("</span>");
				
				_dataPagingPagingNo1PR1No = _dataPaging.PageNo  + 1;
				while(_dataPagingPagingNo1PR1No <= _dataPagingPagingNo1EndNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", _dataPagingPagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(_dataPagingPagingNo1PR1No.ToString());
					result.Append("</a>");
					_dataPagingPagingNo1PR1No++;
				}
				result.Append("\r\n");
				if(!(_dataPaging.PageCount == _dataPaging.PageNo) && _dataPaging.PageCount  > 10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", _dataPaging.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("pageno", _dataPaging.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n");
				result.Append("</span >\r\n");
			}
		}
		//%% 显示分页 %>
		
		private LordaTor.DataPaging GetData()
		{
			// Chooses one of four queries by type, 10 rows per page, page from QueryStringpageno
			// or 1 when it is null. Account id 10001 and site managers query the whole site.
			// Others are limited to the channel ids returned for permission argument 3. The same
			// three false flags are also passed by Control3's Exists and GetIDs checks.
			if(((Int32)CurrentContext.GetSession("adminserveraccountid") == 10001) || LordaTor.CMS.BLL.Utility.ExistsManager(Int32.Parse(QueryStringsiteid), (Int32)CurrentContext.GetSession("adminserveraccountid")))
			{
				if (QueryStringtype == "1")
				{
					return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(Int32.Parse(QueryStringsiteid), false, false, false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
				else if (QueryStringtype == "2")
				{
					return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(Int32.Parse(QueryStringsiteid), false, false, false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
				else if (QueryStringtype == "3")
				{
					return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(Int32.Parse(QueryStringsiteid),false, false, false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
				else
				{
					return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(Int32.Parse(QueryStringsiteid), false, false, false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
			}
			else
			{
				int[] channelIDs;
				// Queried once and then passed to whichever of the four type queries is chosen
				// below.
				channelIDs = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((Int32)CurrentContext.GetSession("adminserveraccountid"),Int32.Parse(QueryStringsiteid),3);
				if (QueryStringtype == "1")
				{
					return LordaTor.CMSArticle.BLL.Utility.GetImageArticlePaging(Int32.Parse(QueryStringsiteid), channelIDs, false, false,  false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
				else if (QueryStringtype == "2")
				{
					return LordaTor.CMSArticle.BLL.Utility.GetMediaArticlePaging(Int32.Parse(QueryStringsiteid), channelIDs, false, false, false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
				else if (QueryStringtype == "3")
				{
					return LordaTor.CMSArticle.BLL.Utility.GetOtherArticlePaging(Int32.Parse(QueryStringsiteid), channelIDs, false, false, false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
				else
				{
					return LordaTor.CMSArticle.BLL.Utility.GetArticlePaging(Int32.Parse(QueryStringsiteid), channelIDs, false, false, false, QueryStringorder, 10, (QueryStringpageno == null) ? 1 : Int32.Parse(QueryStringpageno));
				}
			}
		}
		
		//<% 变量定义
		// 环境类型
		private Boolean _isStaticMode;
		/// <summary>
		/// Self-links from GetBaseUrl ending in "id", "_action" and "type". Load sets them before
		/// any rendering.
		/// </summary>
		private String _idUrl;
		private String _actionUrl;
		private String _typeUrl;
		// 生成文件包含相对路径的文件基本名称
		private Boolean _hasBaseFileName;
		/// <summary>
		/// Either the caller's base or the fixed handler name. GetUrl builds every static file name
		/// from it.
		/// </summary>
		private String _generateBaseFileName;
		// 生成文件的后缀
		private String _generateFileExtension;
		// url
		private String _Url;
		// 排序
		private String _dataPagingOrder;
		// 物理路径
		private String _physicalApplicationPath;
		// 站点信息
		private Int32 _siteMode;
		// 数据集
		public LordaTor.DataPaging _dataPaging;
		// 操作结果
		private Boolean _actionResult;
		/// <summary>
		/// Filled by the business actions through ref. DataRow1 shows it only when it is non-empty.
		/// </summary>
		private String _message;
		// 文件夹url
		private String _applicationPath;
		/// <summary>
		/// Directory prefix for links built by GetBaseUrl.
		/// </summary>
		private String _directoryPath;
		// 命中标记
		private Boolean _choose1IsBreak;
		// 选择标记
		private Boolean _choose2IsBreak;
		// 日期格式
		private LordaTor.DateTime _dateFormat1;
		private LordaTor.DateTime _dateFormat2;
		private LordaTor.DateTime _dateFormat3;
		// 命中标记
		private Boolean _choose3IsBreak;
		// 选择标记
		private Boolean _choose4IsBreak;
		// 日期格式
		private LordaTor.DateTime _dateFormat4;
		private LordaTor.DateTime _dateFormat5;
		private LordaTor.DateTime _dateFormat6;
		// 数据源索引
		private Int32 _dataPagingRows1RowIndex;
		// 公共分页显示模块
		private Int32 _dataPagingPagingNo1BeginNo;
		/// <summary>
		/// Pager window bounds that DataPagingPagingNo1 recomputes on each call.
		/// </summary>
		private Int32 _dataPagingPagingNo1EndNo;
		/// <summary>
		/// Loop counters for the page numbers to the left and right of the current page.
		/// </summary>
		private Int32 _dataPagingPagingNo1PL1No;
		private Int32 _dataPagingPagingNo1PR1No;
		//% 变量定义 %>
		//% 声生成程序 %>
    }
}
