using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Xml;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.CMSArticle.BLL;
using LordaTor.CMSQuote.BLL;
using LordaTor.FileServer.BLL;
using LordaTor.AdminServer.BLL;
using LordaTor.BSDevelop.BLL;
using LordaTor.CMS.BLL;

namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// Holds the state of one page render in fields shared by all its methods, so an instance
	/// serves one render at a time; disposal releases the site row's table and the paging object if
	/// rendering left them set.
	/// </summary>
	public class listmanagerworkstatistics: System.IDisposable
	{
		/// <summary>
		/// Parsed with int.Parse in Load, DataRow1, GetData and the row renderers, so a missing or
		/// non-numeric siteid throws during rendering.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		/// <summary>
		/// Used only when updating the site cookie; if both channel fields are set, this one is
		/// written last and wins.
		/// </summary>
		public string QueryString_channelid;
		/// <summary>
		/// When present it is stored in session "listworkstatisticstab"; when absent, a stored
		/// value of "1" makes Load redirect to the editor list.
		/// </summary>
		public string QueryString_tab;
		public string QueryStringorder;
		/// <summary>
		/// "true" or "false" selects the filtered GetAccountPaging overloads in GetData; any other
		/// value, including null, lists all manager accounts.
		/// </summary>
		public string QueryStringisopened;
		/// <summary>
		/// Effective keyword: a posted form value overrides the query string, and several posted
		/// values are joined with commas.
		/// </summary>
		private string _requestkeyword;
		public string QueryStringkeyword;
		public string[] Formkeyword;
		/// <summary>
		/// Effective page number, merged from query string and form the same way as the keyword;
		/// GetData still reads QueryStringpageno directly.
		/// </summary>
		private string _requestpageno;
		public string QueryStringpageno;
		public string[] Formpageno;
		/// <summary>
		/// Reused across Generate calls; Load empties it before writing, so callers must copy or
		/// consume the returned builder before the next call.
		/// </summary>
		public StringBuilder Result = new StringBuilder(16707);
		
		/// <summary>
		/// applicationPath is appended to the admin directory URL when deriving server URLs,
		/// physicalApplicationPath locates application.config, and directoryPath prefixes the page
		/// URL in GetBaseUrl.
		/// </summary>
		public listmanagerworkstatistics(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}
		
		/// <summary>
		/// Finalizer path; releases the same fields as Dispose().
		/// </summary>
		~listmanagerworkstatistics()
		{
			Dispose(false);
		}
		
		/// <summary>
		/// Each field is nulled after release, so calling this again, or after DataRow1 already
		/// released the row, does nothing more.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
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
		
		public void Dispose()
		{
			Dispose(true);
			// The fields are already released, so the finalizer need not run.
			GC.SuppressFinalize(this);
		}
		
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Chooses between query-string links and file-name links in GetUrl.
		/// </summary>
		private bool _isStaticMode;
		/// <summary>
		/// True when the caller gave a base file name; only then does GetUrl vary the file name by
		/// page number alone.
		/// </summary>
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		
		/// <summary>
		/// Dynamic mode: every link GetUrl writes is a relative "?name=value&amp;..." string.
		/// </summary>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;
			Load();
			return this.Result;
		}
		
		/// <summary>
		/// Static mode. Example: baseFileName null, siteid 3, pageno 2, extension ".html" gives the
		/// file name "listmanagerworkstatisticssiteid3pageno2.html"; baseFileName "news/" with
		/// pageno 2 gives "news/indexpageno2.html".
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
		{
			_isStaticMode = true;
			if(baseFileName != null)
			{
				_hasBaseFileName = true;
				_generateBaseFileName = baseFileName;
			}
			else
			{
				_hasBaseFileName = false;
				// Default base name; with it, GetUrl spells every current parameter into the file
				// name.
				_generateBaseFileName = "listmanagerworkstatistics";
			}
			_generateFileExtension = extension;
			Load();
			// Computed after Load so the merged keyword and page number are in place; key null
			// asks GetUrl for the full file name with extension.
			fileName = GetUrl(null, null);
			return this.Result;
		}
		
		/// <summary>
		/// Search form action; built by GetBaseUrl with no key excluded, so a search keeps sort,
		/// filter and page parameters.
		/// </summary>
		private string _Url;
		/// <summary>
		/// Site row loaded in DataRow1 and released there once the body is written.
		/// </summary>
		private DataRow _dataRow1;
		
		private void Load()
		{
			// Query string is read first and the form second, so a posted value replaces the one
			// in the URL.
			if(this.QueryStringkeyword != null)
			{
				_requestkeyword = this.QueryStringkeyword;
			}
			if(this.Formkeyword != null)
			{
				_requestkeyword = string.Join(",", Formkeyword);
			}
			if(this.QueryStringpageno != null)
			{
				_requestpageno = this.QueryStringpageno;
			}
			if(this.Formpageno != null)
			{
				_requestpageno = string.Join(",", Formpageno);
			}
			// Must follow the keyword and page merge above, since GetBaseUrl reads the merged
			// fields.
			_Url = GetBaseUrl(null);
			StringBuilder result = this.Result;
			// Clears output left from an earlier Generate call on the same instance.
			if(result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			// Control1 must run before Control2, because Control2 reads the admin server URL, key
			// and vector that Control1 caches in application state.
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			// Account id 10001 skips the manager check; any other account must be a manager of the
			// site or the response ends here. The session value is unboxed to int, which relies on
			// Control2 having set it.
			if(((int)(CurrentContext.GetSession("adminserveraccountid")) != 10001) && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(this.QueryStringsiteid), (int)(CurrentContext.GetSession("adminserveraccountid"))))
			{
				result.Append("\r\n没有权限\r\n");
				HttpContext.Current.Response.End();
				result.Append("\r\n");
			}
			result.Append("\r\n");
			// Without an explicit tab, the last chosen tab decides: a stored "1" sends the user to
			// the editor statistics for the same site.
			if(this.QueryString_tab == null)
			{
				result.Append("\r\n");
				if(CurrentContext.GetSessionString("listworkstatisticstab") == "1")
				{
					result.Append("\r\n");
					HttpContext.Current.Response.Redirect(("listeditorworkstatistics.ashx?siteid=" + this.QueryStringsiteid));
					result.Append("\r\n");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			// An explicit tab is remembered in session so later visits without _tab follow it.
			if(this.QueryString_tab != null)
			{
				result.Append("\r\n");
				HttpContext.Current.Session["listworkstatisticstab"] = this.QueryString_tab;
				result.Append("\r\n");
			}
			// Page shell; DataRow1 writes the body content between the body tags.
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n");
			DataRow1(result);
			result.Append("\r\n</body>\r\n</html>\r\n");
		}
		
		/// <summary>
		/// Builds "&lt;directoryPath&gt;listmanagerworkstatistics.ashx?" plus every current
		/// parameter except key, as name=value pairs joined by '&amp;', with a trailing '&amp;'
		/// when any pair was added so a caller can append one more. Example: siteid 3 and keyword
		/// "a b" give "...ashx?siteid=3&amp;keyword=a+b&amp;". _tab and _channelid are never
		/// carried.
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = _directoryPath + "listmanagerworkstatistics.ashx?";
			bool isFirst = true;
			// siteid is appended as given, while later values pass through HttpUtility.UrlEncode.
			if((key != "siteid") && (this.QueryStringsiteid != null))
			{
				isFirst = false;
				url = url + "siteid" + "=" + this.QueryStringsiteid;
			}
			if((key != "channelid") && (this.QueryStringchannelid != null))
			{
				if(isFirst)
				{
					isFirst = false;
					url = url + "channelid" + "=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
				}
				else
				{
					url = url + "&" + "channelid" + "=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
				}
			}
			if((key != "order") && (this.QueryStringorder != null))
			{
				if(isFirst)
				{
					isFirst = false;
					url = url + "order" + "=" + HttpUtility.UrlEncode(this.QueryStringorder);
				}
				else
				{
					url = url + "&" + "order" + "=" + HttpUtility.UrlEncode(this.QueryStringorder);
				}
			}
			if((key != "isopened") && (this.QueryStringisopened != null))
			{
				if(isFirst)
				{
					isFirst = false;
					url = url + "isopened" + "=" + HttpUtility.UrlEncode(this.QueryStringisopened);
				}
				else
				{
					url = url + "&" + "isopened" + "=" + HttpUtility.UrlEncode(this.QueryStringisopened);
				}
			}
			if((key != "keyword") && (_requestkeyword != null))
			{
				if(isFirst)
				{
					isFirst = false;
					url = url + "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
				}
				else
				{
					url = url + "&" + "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
				}
			}
			if((key != "pageno") && (_requestpageno != null))
			{
				if(isFirst)
				{
					isFirst = false;
					url = url + "pageno" + "=" + HttpUtility.UrlEncode(_requestpageno);
				}
				else
				{
					url = url + "&" + "pageno" + "=" + HttpUtility.UrlEncode(_requestpageno);
				}
			}
			// Trailing separator so another "name=value" can be concatenated directly.
			if(isFirst == false)
			{
				url = url + "&";
			}
			return url;
		}
		
		/// <summary>
		/// Returns a link to this page with the parameter key set to value; a null value drops that
		/// parameter and a null key keeps all current ones. Dynamic mode gives a relative query
		/// string, and static mode gives a file name.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			if(_isStaticMode)
			{
				string url = _generateBaseFileName;
				// With a caller-given base name, only the page number changes the name; the other
				// parameters are ignored.
				if(_hasBaseFileName)
				{
					// Page "1" or null leaves the bare base, so the first page is the base file
					// itself.
					if(key == "pageno")
					{
						if((value != null) && (value != "1"))
						{
							// An empty base or one ending in '/' names a directory, so "index" is
							// inserted before "pageno".
							if((_generateBaseFileName == "") || (_generateBaseFileName[_generateBaseFileName.Length - 1] == '/'))
							{
								url = url + "index";
							}
							url = url + "pageno" + value;
						}
					}
					else
					{
						// Reads the raw QueryStringpageno rather than the form-merged page number.
						if((string.IsNullOrEmpty(this.QueryStringpageno) == false) && (this.QueryStringpageno != "1"))
						{
							if((_generateBaseFileName == "") || (_generateBaseFileName[_generateBaseFileName.Length - 1] == '/'))
							{
								url = url + "index";
							}
							url = url + "pageno" + this.QueryStringpageno;
						}
					}
					// Full file name: a directory base becomes "<dir>index" and the extension is
					// added, so "news/" gives "news/index.html".
					if(key == null)
					{
						if((url == "") || (url[url.Length - 1] == '/'))
						{
							url = url + "index";
						}
						url = url + _generateFileExtension;
					}
					else if(value == null)
					{
						if((url == "") || (url[url.Length - 1] == '/'))
						{
							url = url + "index";
						}
					}
					else if(url == "")
					{
						url = ".";
					}
					else if(url[url.Length - 1] != '/')
					{
						url = url + _generateFileExtension;
					}
				}
				else
				{
					// Default base name: each parameter is appended as its name followed directly
					// by its value, with no separators, always in the order siteid, channelid,
					// order, isopened, keyword, pageno.
					if(key == "siteid")
					{
						if(value != null)
						{
							url = url + "siteid" + value;
						}
					}
					else
					{
						if(string.IsNullOrEmpty(this.QueryStringsiteid) == false)
						{
							url = url + "siteid" + this.QueryStringsiteid;
						}
					}
					if(key == "channelid")
					{
						if(value != null)
						{
							url = url + "channelid" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(string.IsNullOrEmpty(this.QueryStringchannelid) == false)
						{
							url = url + "channelid" + HttpUtility.UrlEncode(this.QueryStringchannelid);
						}
					}
					if(key == "order")
					{
						if(value != null)
						{
							url = url + "order" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(string.IsNullOrEmpty(this.QueryStringorder) == false)
						{
							url = url + "order" + HttpUtility.UrlEncode(this.QueryStringorder);
						}
					}
					if(key == "isopened")
					{
						if(value != null)
						{
							url = url + "isopened" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(string.IsNullOrEmpty(this.QueryStringisopened) == false)
						{
							url = url + "isopened" + HttpUtility.UrlEncode(this.QueryStringisopened);
						}
					}
					if(key == "keyword")
					{
						if(value != null)
						{
							url = url + "keyword" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if(string.IsNullOrEmpty(_requestkeyword) == false)
						{
							url = url + "keyword" + HttpUtility.UrlEncode(_requestkeyword);
						}
					}
					if(key == "pageno")
					{
						// Page 1 is left out so the first page keeps the shorter name.
						if((value != null) && (value != "1"))
						{
							url = url + "pageno" + value;
						}
					}
					else
					{
						if((string.IsNullOrEmpty(_requestpageno) == false) && (_requestpageno != "1"))
						{
							url = url + "pageno" + HttpUtility.UrlEncode(_requestpageno);
						}
					}
					// The extension is added except when a parameter is removed (key set, value
					// null).
					if((key == null) || (value != null))
					{
						url = url + this._generateFileExtension;
					}
				}
				return url;
			}
			// Dynamic mode: the result starts with "?" so the browser resolves it against the
			// current page. Example: siteid 3 and GetUrl("order", "ID desc") give
			// "?siteid=3&order=ID+desc"; with no parameters at all it returns "?".
			string url2 = "?";
			bool isFirst = true;
			// The replaced parameter takes the given value or disappears when value is null; every
			// other parameter keeps its current value.
			if(key == "siteid")
			{
				if(value != null)
				{
					isFirst = false;
					url2 = url2 + "siteid" + "=" + value;
				}
			}
			else
			{
				if(this.QueryStringsiteid != null)
				{
					isFirst = false;
					url2 = url2 + "siteid" + "=" + this.QueryStringsiteid;
				}
			}
			if(key == "channelid")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "channelid" + "=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url2 = url2 + "&" + "channelid" + "=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(this.QueryStringchannelid != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "channelid" + "=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
					}
					else
					{
						url2 = url2 + "&" + "channelid" + "=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
					}
				}
			}
			if(key == "order")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "order" + "=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url2 = url2 + "&" + "order" + "=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(this.QueryStringorder != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "order" + "=" + HttpUtility.UrlEncode(this.QueryStringorder);
					}
					else
					{
						url2 = url2 + "&" + "order" + "=" + HttpUtility.UrlEncode(this.QueryStringorder);
					}
				}
			}
			if(key == "isopened")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "isopened" + "=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url2 = url2 + "&" + "isopened" + "=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(this.QueryStringisopened != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "isopened" + "=" + HttpUtility.UrlEncode(this.QueryStringisopened);
					}
					else
					{
						url2 = url2 + "&" + "isopened" + "=" + HttpUtility.UrlEncode(this.QueryStringisopened);
					}
				}
			}
			if(key == "keyword")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "keyword" + "=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						url2 = url2 + "&" + "keyword" + "=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else
			{
				if(_requestkeyword != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
					}
					else
					{
						url2 = url2 + "&" + "keyword" + "=" + HttpUtility.UrlEncode(_requestkeyword);
					}
				}
			}
			if(key == "pageno")
			{
				if(value != null)
				{
					if(isFirst)
					{
						isFirst = false;
						// Page numbers passed in are digits from the pager, so they are appended
						// without encoding.
						url2 = url2 + "pageno" + "=" + value;
					}
					else
					{
						url2 = url2 + "&" + "pageno" + "=" + value;
					}
				}
			}
			else
			{
				if(_requestpageno != null)
				{
					if(isFirst)
					{
						isFirst = false;
						url2 = url2 + "pageno" + "=" + HttpUtility.UrlEncode(_requestpageno);
					}
					else
					{
						url2 = url2 + "&" + "pageno" + "=" + HttpUtility.UrlEncode(_requestpageno);
					}
				}
			}
			return url2;
		}
		
		/// <summary>
		/// On the first request after application start, derives the admin directory URL from the
		/// request and caches values from application.config in application state; afterwards it
		/// keeps the "site" cookie in step with the requested site and channel.
		/// </summary>
		private void Control1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("cmsadminurl") == null)
			{
				// Drops the query string and keeps the scheme, host and path up to and including
				// the last '/', which is the admin directory URL.
				string url = HttpContext.Current.Request.Url.AbsoluteUri;
				if(url.IndexOf('?') > -1)
				{
					url = url.Substring(0, url.IndexOf('?'));
				}
				url = url.Substring(0, url.LastIndexOf('/') + 1);
				XmlDocument xml = ConfigFile.Read(_physicalApplicationPath + "application.config");
				// Server URL, key and vector are read only when the URL is not cached; the
				// next-client URL is read whenever it is missing.
				if(CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("adminserverurl") == null)
					{
						// An empty serverurl means the application root under the admin directory.
						// A value starting with '/' is host-relative and gets the request's scheme
						// and host. A value without ':' is relative to the application root, and
						// anything else is used as an absolute URL.
						string adminServerUrl = xml.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminServerUrl == "")
						{
							adminServerUrl = url + _applicationPath;
						}
						else if(adminServerUrl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							// The host is the text after "://" up to the next '/', which exists
							// because the derived url ends with '/'.
							adminServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + adminServerUrl;
						}
						else if(adminServerUrl.IndexOf(":") < 0)
						{
							adminServerUrl = url + _applicationPath + adminServerUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = adminServerUrl;
						HttpContext.Current.Application["adminserverkey"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = xml.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					// Same resolution rules as the admin server, applied to the "userserver"
					// element.
					if(CurrentContext.GetApplication("userserverurl") == null)
					{
						string userServerUrl = xml.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userServerUrl == "")
						{
							userServerUrl = url + _applicationPath;
						}
						else if(userServerUrl[0] == '/')
						{
							string host = url.Substring(url.IndexOf("://") + 3);
							userServerUrl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + userServerUrl;
						}
						else if(userServerUrl.IndexOf(":") < 0)
						{
							userServerUrl = url + _applicationPath + userServerUrl;
						}
						HttpContext.Current.Application["userserverurl"] = userServerUrl;
						HttpContext.Current.Application["userserverkey"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = xml.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("cmsurl") == null)
				{
					HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
				}
				// Set last because its presence is the test that skips this whole block on later
				// requests.
				HttpContext.Current.Application["cmsadminurl"] = url;
			}
			result.Append("\r\n");
			if(this.QueryStringsiteid != null)
			{
				// The "site" cookie stores the current site id under "id" and, for each site, the
				// last channel under a subkey named by the site id; it is rewritten only when one
				// of these differs from the request.
				if((this.QueryStringsiteid != CurrentContext.GetCookie("site", "id")) || ((this.QueryStringchannelid != null) && (this.QueryStringchannelid != CurrentContext.GetCookie("site", this.QueryStringsiteid))) || ((this.QueryString_channelid != null) && (this.QueryString_channelid != CurrentContext.GetCookie("site", this.QueryStringsiteid))))
				{
					// Starting from the request's cookie keeps the channel subkeys of other sites.
					HttpCookie siteCookieObject = HttpContext.Current.Request.Cookies["site"];
					if(siteCookieObject == null)
					{
						siteCookieObject = new HttpCookie("site");
					}
					siteCookieObject.Path = HttpContext.Current.Request.ApplicationPath;
					siteCookieObject.Expires = System.DateTime.Now.AddDays(100);
					if(CurrentContext.GetCookie("site", "id") != this.QueryStringsiteid)
					{
						siteCookieObject["id"] = this.QueryStringsiteid;
					}
					if(this.QueryStringchannelid != null)
					{
						siteCookieObject[this.QueryStringsiteid] = this.QueryStringchannelid;
					}
					if(this.QueryString_channelid != null)
					{
						// Written after channelid, so _channelid wins when both are given.
						siteCookieObject[this.QueryStringsiteid] = this.QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(siteCookieObject);
				}
			}
		}
		
		/// <summary>
		/// When the session has no account id, tries to log in again from the encrypted
		/// "adminserveraccount" cookie through the admin server. An empty reply or any exception
		/// clears the cookie and sends the browser to the login page with the admin index as the
		/// return address.
		/// </summary>
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if(CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						// Appends the current time to the decrypted cookie data before encrypting
						// it again with the same key and vector, so each relogin request carries
						// fresh data.
						string reloginData = LordaTor.Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string reloginResult;
						reloginResult = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
						if(reloginResult != "")
						{
							// The reply is split on commas with empty entries removed; the first
							// field must parse as the account id and the second is the full name,
							// and a failure here falls into the catch below.
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							// Overwrites the browser's cookie with an empty one. For a DNS host
							// with at least two labels the domain is '.' plus the last two labels,
							// so a host a.b.c gets ".b.c" and subdomains share it; IP or
							// single-label hosts get a host-only cookie.
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] subDomains = HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie adminServerAccountCookie = new HttpCookie("adminserveraccount");
							adminServerAccountCookie.Domain = (((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (subDomains.Length > 1))? "." + subDomains[subDomains.Length - 2] + "." + subDomains[subDomains.Length - 1] : "");
							adminServerAccountCookie.Path = "/";
							adminServerAccountCookie.Expires = System.DateTime.Now.AddDays(1);
							adminServerAccountCookie.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(adminServerAccountCookie);
							// Setting top.location navigates the whole window even when this page
							// sits in a frame.
							HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] subDomains = HttpContext.Current.Request.Url.Host.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie adminServerAccountCookie = new HttpCookie("adminserveraccount");
						adminServerAccountCookie.Domain = (((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (subDomains.Length > 1))? "." + subDomains[subDomains.Length - 2] + "." + subDomains[subDomains.Length - 1] : "");
						adminServerAccountCookie.Path = "/";
						adminServerAccountCookie.Expires = System.DateTime.Now.AddDays(1);
						adminServerAccountCookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(adminServerAccountCookie);
						HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					// No stored login at all: go straight to the login page.
					HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
					HttpContext.Current.Response.End();
				}
			}
		}
		
		/// <summary>
		/// Writes nothing into the body when the site row is not found. The heading shows the site
		/// name, or during a search a link back to the unfiltered list followed by a search-results
		/// label. The right cell links to the editor view with _tab=1.
		/// </summary>
		private void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(this.QueryStringsiteid));
			if(_dataRow1 != null)
			{
				result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\">\r\n<h2>\r\n");
				if(string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append(HtmlEncode1());
				}
				result.Append("\r\n");
				if(string.IsNullOrEmpty(_requestkeyword) == false)
				{
					result.Append("<a href=\"listmanagerworkstatistics.ashx?siteid=");
					result.Append(this.QueryStringsiteid);
					result.Append("\" target=\"_self\">");
					result.Append(HtmlEncode2());
					result.Append("</a>&gt;&gt;搜索结果");
				}
				result.Append("\r\n</h2>\r\n</td>\r\n<td align=\"right\"><label>显示:</label><a href=\"listeditorworkstatistics.ashx?_tab=1&siteid=");
				result.Append(_dataRow1["ID"].ToString());
				result.Append("\" target=\"_self\">编辑人员</a>/<b>管理员</b></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<div class=\"datagrid\">\r\n");
				DataPaging(result);
				result.Append("\r\n</div>\r\n");
				// Released here after use; Dispose covers the case where rendering stops before
				// this point.
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}
		
		/// <summary>
		/// Site full name, HTML-encoded for the heading.
		/// </summary>
		private string HtmlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Same encoded site name, used as the text of the link back to the unfiltered list.
		/// </summary>
		private string HtmlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_dataRow1["FullName"].ToString());
			return HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Sort state as parsed for the header arrows: the order string, its first column
		/// lower-cased and its direction.
		/// </summary>
		private string _dataPagingOrder;
		private string _dataPagingOrderColumnName;
		private bool _dataPagingOrderIsAsc;
		public DataPaging _dataPaging;
		/// <summary>
		/// Index of the row being rendered, shared with the two row methods instead of being passed
		/// in.
		/// </summary>
		private int _dataPagingRows1RowIndex;
		/// <summary>
		/// First-match flags for the date formats in the row methods; the date fields hold the
		/// converted creation date.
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
		/// Bounds of the page-number window and the loop counters the pager uses.
		/// </summary>
		private int _dataPagingPagingNo1BeginNo;
		private int _dataPagingPagingNo1EndNo;
		private int _dataPagingPagingNo1PL1No;
		private int _dataPagingPagingNo1PR1No;
		
		/// <summary>
		/// Fetches the current page before parsing the sort order; the "CreateDate asc" default
		/// only drives the header arrows, because GetData passes the raw query-string order on.
		/// </summary>
		private void DataPaging(StringBuilder result)
		{
			_dataPaging = GetData();
			_dataPagingOrder = "CreateDate asc";
			if(this.QueryStringorder != null)
			{
				_dataPagingOrder = this.QueryStringorder.ToString();
				_dataPagingOrder = HttpUtility.UrlDecode(_dataPagingOrder);
			}
			if(string.IsNullOrEmpty(_dataPagingOrder) == false)
			{
				// Only the first comma-separated term counts. Its first word, lower-cased, is the
				// column, and it is ascending when no direction follows or the direction is
				// exactly "asc". Example: "FullName desc,ID" gives column "fullname", descending.
				string[] sortFields = _dataPagingOrder.Split(new char[]{','}, StringSplitOptions.None)[0].Split(new char[]{' '}, StringSplitOptions.None);
				_dataPagingOrderColumnName = sortFields[0].ToLower();
				_dataPagingOrderIsAsc = ((sortFields.Length == 1)? true : (sortFields[1] == "asc"));
			}
			// The search form and table appear only when rows exist; otherwise a tip paragraph is
			// written instead.
			if((_dataPaging != null) && (_dataPaging.RowsCount > 0))
			{
				result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
				result.Append(_Url);
				result.Append("\">\r\n<table>\r\n<tr>\r\n<td><input type=\"text\" name=\"keyword\" value=\"");
				result.Append(HtmlEncode3());
				result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button></td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"50\">");
				// Each sortable header has three states: sorted ascending shows ▲ and links to
				// descending, sorted descending shows ▼ and links to the bare column name (which
				// parses as ascending), and unsorted links to ascending. Example: with order "ID
				// asc" the account header reads 账号▲ and links to "ID desc".
				if((_dataPagingOrderColumnName == "id") && _dataPagingOrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "ID desc"));
					result.Append("\">账号▲</a>");
				}
				if((_dataPagingOrderColumnName == "id") && (_dataPagingOrderIsAsc == false))
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "ID"));
					result.Append("\">账号▼</a>");
				}
				if(_dataPagingOrderColumnName != "id")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "ID asc"));
					result.Append("\">账号</a>");
				}
				result.Append("</th>\r\n<th width=\"60\">");
				if((_dataPagingOrderColumnName == "fullname") && _dataPagingOrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "FullName desc"));
					result.Append("\">姓名▲</a>");
				}
				if((_dataPagingOrderColumnName == "fullname") && (_dataPagingOrderIsAsc == false))
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "FullName"));
					result.Append("\">姓名▼</a>");
				}
				if(_dataPagingOrderColumnName != "fullname")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "FullName asc"));
					result.Append("\">姓名</a>");
				}
				result.Append("</th>\r\n<th>");
				if((_dataPagingOrderColumnName == "email") && _dataPagingOrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "Email desc"));
					result.Append("\">邮箱▲</a>");
				}
				if((_dataPagingOrderColumnName == "email") && (_dataPagingOrderIsAsc == false))
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "Email"));
					result.Append("\">邮箱▼</a>");
				}
				if(_dataPagingOrderColumnName != "email")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "Email asc"));
					result.Append("\">邮箱</a>");
				}
				result.Append("</th>\r\n<th width=\"60\">");
				if((_dataPagingOrderColumnName == "createdate") && _dataPagingOrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "CreateDate desc"));
					result.Append("\">创建时间▲</a>");
				}
				if((_dataPagingOrderColumnName == "createdate") && (_dataPagingOrderIsAsc == false))
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "CreateDate"));
					result.Append("\">创建时间▼</a>");
				}
				if(_dataPagingOrderColumnName != "createdate")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "CreateDate asc"));
					result.Append("\">创建时间</a>");
				}
				result.Append("</th>\r\n<th width=\"40\">");
				if((_dataPagingOrderColumnName == "isopened") && _dataPagingOrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "IsOpened desc"));
					result.Append("\">状态▲</a>");
				}
				if((_dataPagingOrderColumnName == "isopened") && (_dataPagingOrderIsAsc == false))
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "IsOpened"));
					result.Append("\">状态▼</a>");
				}
				if(_dataPagingOrderColumnName != "isopened")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("order", "IsOpened asc"));
					result.Append("\">状态</a>");
				}
				// The six count columns are computed per row and cannot be sorted.
				result.Append("</th>\r\n<th width=\"65\">今天发稿量</th>\r\n<th width=\"65\">昨日发稿量</th>\r\n<th width=\"65\">本周发稿量</th>\r\n<th width=\"65\">本月发稿量</th>\r\n<th width=\"65\">本年发稿量</th>\r\n<th width=\"50\">总发稿量</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
				_dataPagingRows1RowIndex = 0;
				// Each pass renders a plain row and, if one remains, a striped row, so rows
				// alternate; an odd count ends on a plain row.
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
				result.Append("\r\n<tbody>\r\n</table>\r\n");
				// Pager follows the table and uses the same paging object.
				DataPagingPagingNo1(result);
				result.Append("\r\n");
				result.Append("\r\n");
			}
			else
			{
				// Empty result: the search box is shown only during a search, so the keyword can
				// be changed, and the tip tells "no managers yet" apart from "nothing matched the
				// keyword".
				result.Append("\r\n\r\n");
				if(string.IsNullOrEmpty(_requestkeyword) == false)
				{
					result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
					result.Append(_Url);
					result.Append("\">\r\n<table>\r\n<tr>\r\n<td>\r\n<input type=\"text\" name=\"keyword\" value=\"");
					result.Append(HtmlEncode4());
					result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button>\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n");
				}
				result.Append("\r\n<p class=\"tip\">\r\n");
				if(string.IsNullOrEmpty(_requestkeyword))
				{
					result.Append("暂时还没有管理人员");
				}
				result.Append("\r\n");
				if(string.IsNullOrEmpty(_requestkeyword) == false)
				{
					result.Append("没有找到“");
					result.Append(HtmlEncode5());
					result.Append("”相关的管理人员");
				}
				result.Append("\r\n</p>\r\n");
			}
			// The paging object is disposed once the table and pager are written.
			if(_dataPaging != null)
			{
				_dataPaging.Dispose();
			}
		}
		
		/// <summary>
		/// Keyword encoded for the search box's value attribute.
		/// </summary>
		private string HtmlEncode3()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Writes one plain table row: account id, encoded name and email, creation time,
		/// open/frozen status and six article counts.
		/// </summary>
		private void DataPagingRows1Row1(StringBuilder result)
		{
			result.Append("\r\n<tr>\r\n<td class=\"title\">");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("</td>\r\n<td>");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
			result.Append("</td>\r\n<td>");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
			result.Append("</td>\r\n<td>\r\n");
			// The flag makes the three date branches act as a first-match choice: created today
			// shows hour:minute, created this year shows month-day, and older shows
			// year-month-day, with month and day written as plain integers without padding.
			_choose1IsBreak = false;
			result.Append("\r\n");
			if(_choose1IsBreak == false)
			{
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
				{
					_choose1IsBreak = true;
					_dateFormat1 = Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat1 != null)
					{
						result.Append(_dateFormat1.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat1.GetMinute(2));
					}
				}
			}
			result.Append("\r\n");
			if(_choose1IsBreak == false)
			{
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
				{
					_choose1IsBreak = true;
					_dateFormat2 = Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat2 != null)
					{
						result.Append(_dateFormat2.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat2.Value.Day.ToString());
					}
				}
			}
			result.Append("\r\n");
			if(_choose1IsBreak == false)
			{
				_dateFormat3 = Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat3 != null)
				{
					result.Append(_dateFormat3.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n");
			// IsOpened true gives the opened cell with class "yes", and false the frozen cell with
			// class "no"; exactly one of the two is written.
			if(Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]) == true)
			{
				result.Append("<td class=\"yes\">开通</td>");
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]) == false)
			{
				result.Append("<td class=\"no\">冻结</td>");
			}
			result.Append("\r\n<td>");
			// Each count is a separate GetCount call for this site and account, so a full page of
			// 10 rows makes 60 calls. Today runs from its start to 23:59:59; yesterday ends one
			// second before today starts.
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetToday(), DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetToday() - 1, DateTime.GetToday().AddSeconds(-1)));
			result.Append("</td>\r\n<td>");
			// Week, month and year ranges extend the end date by 23:59:59 so the last day is
			// included; null bounds give the total.
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetWeekStartDate(), DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetMonthStartDate(), DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetYearStartDate(), DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, null, null));
			result.Append("</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Striped twin of DataPagingRows1Row1; a change to the columns must be made in both
		/// methods.
		/// </summary>
		private void DataPagingRows1Row2(StringBuilder result)
		{
			result.Append("\r\n<tr class=\"stripe\">\r\n<td class=\"title\">");
			result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
			result.Append("</td>\r\n<td>");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
			result.Append("</td>\r\n<td>");
			result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
			result.Append("</td>\r\n<td>\r\n");
			_choose2IsBreak = false;
			result.Append("\r\n");
			if(_choose2IsBreak == false)
			{
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= DateTime.GetToday())
				{
					_choose2IsBreak = true;
					_dateFormat4 = Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat4 != null)
					{
						result.Append(_dateFormat4.GetHour(2));
						result.Append(":");
						result.Append(_dateFormat4.GetMinute(2));
					}
				}
			}
			result.Append("\r\n");
			if(_choose2IsBreak == false)
			{
				if(Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= DateTime.GetYearStartDate())
				{
					_choose2IsBreak = true;
					_dateFormat5 = Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
					if(_dateFormat5 != null)
					{
						result.Append(_dateFormat5.Value.Month.ToString());
						result.Append("-");
						result.Append(_dateFormat5.Value.Day.ToString());
					}
				}
			}
			result.Append("\r\n");
			if(_choose2IsBreak == false)
			{
				_dateFormat6 = Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
				if(_dateFormat6 != null)
				{
					result.Append(_dateFormat6.Value.Year.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n");
			if(Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]) == true)
			{
				result.Append("<td class=\"yes\">开通</td>");
			}
			result.Append("\r\n");
			if(Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]) == false)
			{
				result.Append("<td class=\"no\">冻结</td>");
			}
			result.Append("\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetToday(), DateTime.GetToday().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetToday() - 1, DateTime.GetToday().AddSeconds(-1)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetWeekStartDate(), DateTime.GetWeekEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetMonthStartDate(), DateTime.GetMonthEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, DateTime.GetYearStartDate(), DateTime.GetYearEndDate().AddHours(23).AddMinutes(59).AddSeconds(59)));
			result.Append("</td>\r\n<td>");
			result.Append(LordaTor.CMSArticle.BLL.Utility.GetCount(int.Parse(this.QueryStringsiteid), System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]), false, true, true, null, null));
			result.Append("</td>\r\n</tr>\r\n");
		}
		
		/// <summary>
		/// Picks a window of at most 10 page numbers. With 25 pages, page 12 gives 7–16 and page 23
		/// gives 16–25 (the window pinned to the end). Page 4 gives 1–10, and with 7 pages in all
		/// the window is 1–7.
		/// </summary>
		private void DataPagingPagingNo1(StringBuilder result)
		{
			if(_dataPaging.PageCount > 10)
			{
				if(_dataPaging.PageNo > 6)
				{
					if((_dataPaging.PageNo + 4) < _dataPaging.PageCount)
					{
						_dataPagingPagingNo1BeginNo = _dataPaging.PageNo - 5;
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
			// The pager is written only when there is more than one page.
			if(_dataPaging.PageCount > 1)
			{
				result.Append("\r\n<div class=\"pager\">\r\n");
				// First and previous links appear only when there are more than 10 pages and the
				// current page is not the first.
				if((_dataPaging.PageNo != 1) && (_dataPaging.PageCount > 10))
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", "1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("pageno", _dataPaging.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				_dataPagingPagingNo1PL1No = _dataPagingPagingNo1BeginNo;
				// Pages before the current one are links, the current page is a plain span, and
				// the pages after it up to the window end are links again.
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
				_dataPagingPagingNo1PR1No = _dataPaging.PageNo + 1;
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
				// Next and last links appear only when there are more than 10 pages and the
				// current page is not the last.
				if((_dataPaging.PageCount != _dataPaging.PageNo) && (_dataPaging.PageCount > 10))
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("pageno", _dataPaging.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("pageno", _dataPaging.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n</div>\r\n");
			}
		}
		
		/// <summary>
		/// Keyword encoded for the search box shown when a search finds nothing.
		/// </summary>
		private string HtmlEncode4()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Keyword encoded for the "nothing found" message.
		/// </summary>
		private string HtmlEncode5()
		{
			StringBuilder result = new StringBuilder();
			result.Append(_requestkeyword);
			return HttpUtility.HtmlEncode(result.ToString());
		}
		
		/// <summary>
		/// Lists the site's manager account ids through AdminServer paging, 10 per page, filtered
		/// by the effective keyword and sorted by the raw query-string order. The page number comes
		/// from QueryStringpageno, defaulting to 1, and isopened "true" or "false" adds a status
		/// filter.
		/// </summary>
		private DataPaging GetData()
		{
			if(this.QueryStringisopened == "true")
			{
				return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetManagerAccountIDs(int.Parse(this.QueryStringsiteid)), true, _requestkeyword, this.QueryStringorder, 10, (this.QueryStringpageno == null)? 1 : int.Parse(this.QueryStringpageno));
			}
			if(this.QueryStringisopened == "false")
			{
				return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetManagerAccountIDs(int.Parse(this.QueryStringsiteid)), false, _requestkeyword, this.QueryStringorder, 10, (this.QueryStringpageno == null)? 1 : int.Parse(this.QueryStringpageno));
			}
			return LordaTor.AdminServer.BLL.Utility.GetAccountPaging(LordaTor.CMS.BLL.Utility.GetManagerAccountIDs(int.Parse(this.QueryStringsiteid)), _requestkeyword, this.QueryStringorder, 10, (this.QueryStringpageno == null)? 1 : int.Parse(this.QueryStringpageno));
		}
	}
}
