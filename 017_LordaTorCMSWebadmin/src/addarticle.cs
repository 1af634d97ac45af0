/*
 * Builds the admin page for creating an article in a channel, and handles the page's own form
 * posts. A caller fills the public query-string and form fields and then calls GenerateActivePage
 * or GenerateStaticPage. Both run Load, which renders everything into the shared Result buffer.
 * Load first caches server URLs in application state and updates the site cookie. It then restores
 * or requires an admin login session, checks channel permission, and runs any posted add or
 * add-and-publish action. Only after that does it emit the HTML form, with site and file-server
 * data written as script variables.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Xml;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// One instance renders one request. The caller must set the query-string and form fields
	/// before generating. Most helpers read these fields and the private state set earlier in Load,
	/// so they cannot be called on their own.
	/// </summary>
	public class addarticle : IDisposable
	{
		/// <summary>
		/// Parsed with int.Parse in the permission checks and link builders, so a missing or
		/// non-numeric site id throws rather than rendering.
		/// </summary>
		public string QueryStringsiteid;
		public string QueryStringchannelid;
		/// <summary>
		/// Alternate channel id. Control1 only compares it with and stores it in the site cookie;
		/// when both channel ids are present, it is the one written.
		/// </summary>
		public string QueryString_channelid;
		/// <summary>
		/// Selects the action Control3 performs. The form posts it as "addarticle" or
		/// "addandpublisharticle"; any other value, or null, only renders the empty form.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Candidate return address. GetBackUrl falls back to the channel's article list unless
		/// this passes its checks.
		/// </summary>
		public string QueryStringbackurl;
		public string QueryStringid;
		/// <summary>
		/// Posted form values, one array per field. Control3 joins each with commas, except type
		/// and updatedate, where only the first element is parsed.
		/// </summary>
		public string[] Formtitle;
		public string[] Formtitlestyle;
		public string[] Formisimage;
		public string[] Formismedia;
		public string[] Formisother;
		public string[] Formcontent;
		public string[] Formtype;
		public string[] Formurl;
		public string[] Formwapurl;
		public string[] Formupdatedate;
		public string[] Formsource;
		public string[] Formauthor;
		public string[] Formsummary;
		public string[] Formimageurl;
		public string[] Formtags;
		public string[] Formseotitle;
		public string[] Formseokeywords;
		public string[] Formseodescription;
		/// <summary>
		/// Reused output buffer. Load empties it before each render, so the returned StringBuilder
		/// is overwritten by the next generate call on the same instance.
		/// </summary>
		public StringBuilder Result = new StringBuilder(5395);
		private string _applicationPath;
		private string _physicalApplicationPath;
		private string _directoryPath;
		/// <summary>
		/// Switches GetUrl between file-name building (static) and query-string building (active).
		/// </summary>
		private bool _isStaticMode = false;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;
		/// <summary>
		/// Form action prefix ending in "_action". The markup appends "=addarticle" or
		/// "=addandpublisharticle" to it.
		/// </summary>
		private string __actionUrl;
		private string _Url;
		/// <summary>
		/// Site id parsed by Load just before Control4, and read by the site and file-server
		/// lookups.
		/// </summary>
		private int _control4SiteID;
		/// <summary>
		/// Data rows and tables held only while their section renders. Each render helper disposes
		/// and clears its own after use; Dispose releases any left behind by an interrupted render.
		/// </summary>
		private DataRow _dataRow1 = null;
		private DataRow _dataRow2 = null;
		private DataTable _dataTable1 = null;
		private string _dataTable1Order = null;
		/// <summary>
		/// Current row position in the ServerIDs loop, shared between DataTable1 and
		/// DataTable1Rows1Row1.
		/// </summary>
		private int _dataTable1Rows1RowIndex;
		private DataRow _dataRow3 = null;
		private DataRow _dataRow4 = null;
		/// <summary>
		/// Outcome and text returned by the add or publish call. Load uses them to choose between
		/// the inline notice and the dialog script.
		/// </summary>
		private bool _actionResult;
		private string _message;
		/// <summary>
		/// Upload defaults read from application.config by Control4 and emitted as script variables
		/// for the image picker.
		/// </summary>
		private int _defaultMaxImageWidth;
		private int _defaultMaxImageHeight;
		private int _defaultWatermarkMode;
		/// <summary>
		/// The three paths are stored as given. The application path is appended to the server URL,
		/// and the directory path prefixes the base URL, so each is expected to end with "/" if it
		/// is not empty.
		/// </summary>
		public addarticle(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}
		~addarticle()
		{
			Dispose(false);
		}
		/// <summary>
		/// Disposes the backing DataTable of each row still held and nulls the field, so a second
		/// call does nothing. Both the finalizer and the public Dispose take the same path.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (_dataRow1 != null)
			{
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
			if (_dataRow2 != null)
			{
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
			if (_dataRow3 != null)
			{
				_dataRow3.Table.Dispose();
				_dataRow3 = null;
			}
			if (_dataRow4 != null)
			{
				_dataRow4.Table.Dispose();
				_dataRow4 = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public StringBuilder GenerateActivePage()
		{
			// Active mode makes GetUrl produce query strings rather than file names.
			_isStaticMode = false;
			Load();
			return Result;
		}
		/// <summary>
		/// With a null base name, file names are built from "addarticle" plus each parameter's name
		/// and value. fileName is computed after Load, so it reflects the query fields as they were
		/// during rendering.
		/// </summary>
		public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
		{
			_isStaticMode = true;
			if (baseFileName != null)
			{
				_hasBaseFileName = true;
				_generateBaseFileName = baseFileName;
			}
			else
			{
				_hasBaseFileName = false;
				_generateBaseFileName = "addarticle";
			}
			_generateFileExtension = extension;
			Load();
			fileName = GetUrl(null, null);
			return Result;
		}
		/// <summary>
		/// Order matters. Control1 caches the admin server key and vector that Control2 needs for
		/// decryption, Control2 fills the session account id that the permission check casts to
		/// int, and Control3 must run before any markup so that its redirects happen before the
		/// page body is built.
		/// </summary>
		private void Load()
		{
			// Built once per render; GetBaseUrl("_action") omits nothing, because no query field
			// is named "_action". With siteid 3 and channelid 7 this gives
			// "addarticle.ashx?siteid=3&channelid=7&_action" after the directory path.
			_Url = GetBaseUrl(null);
			__actionUrl = GetBaseUrl("_action") + "_action";
			StringBuilder result = Result;
			if (result.Length > 0)
			{
				result.Remove(0, result.Length);
			}
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
			// Account 10001 passes unconditionally. Otherwise the account must manage the site or
			// hold permission 2 on the channel. This same test guards the plain add action in
			// Control3.
			if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) && !LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), (int)CurrentContext.GetSession("adminserveraccountid"), 2))
			{
				result.Append("\r\n没有权限\r\n");
				HttpContext.Current.Response.End();
				result.Append("\r\n");
			}
			result.Append("\r\n");
			Control3(result);
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<link rel=\"stylesheet\" href=\"js/ueditor/themes/default/ueditor.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n<script src=\"js/edit.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_config.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_all.js\"></script>\r\n");
			// Must be set before Control4, whose site and server lookups read this field.
			_control4SiteID = int.Parse(QueryStringsiteid);
			Control4(result);
			result.Append("\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>新建文章</h2></td>\r\n<td align=\"right\"><label>所在频道:</label>");
			DataRow3(result);
			result.Append("</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n<form name=\"article\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
			result.Append(__actionUrl);
			result.Append("=addarticle\" onsubmit=\"return CheckArticle();\" style=\"float:left\">\r\n<table class=\"edit\">\r\n<tr>\r\n<td width=\"80\"><select name=\"type\" onchange=\"ChangeArticleType(this)\"><option value=\"1\" selected=\"selected\">内容</option><option value=\"2\">外部链接</option></select></td>\r\n<td><input name=\"title\" maxlength=\"50\" value=\"\" class=\"title\"/></td>\r\n<td width=\"160\" align=\"center\"><input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\"/><label for=\"isimage\">图片</label><input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\"/><label for=\"ismedia\">音视频</label><input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\"/><label for=\"isother\">附件</label></td>\r\n</tr>\r\n<tr id=\"contentcontainer\"><td colspan=\"3\"><textarea id=\"content\" name=\"content\" class=\"content\"></textarea></td></tr>\r\n<tr id=\"url\" style=\"display:none\"><td valign=\"top\">跳转网址:</td><td colspan=\"2\"><input name=\"url\" maxlength=\"255\" value=\"\" class=\"title\"/></td></tr>\r\n<tr id=\"wapurl\" style=\"display:none\"><td valign=\"top\">WAP跳转网址:</td><td colspan=\"2\"><input name=\"wapurl\" maxlength=\"255\" value=\"\" class=\"title\"/></td></tr>\r\n<tr><td>更新时间:</td><td><input name=\"updatedate\" maxlength=\"50\" value=\"");
			// Prefills the update-time box with the server's current local time. Control3 later
			// parses the posted first value back with LordaTor.DateTime.Parse.
			result.Append(System.DateTime.Now.ToString());
			result.Append("\" class=\"textbox\"/></td><td rowspan=\"9\"><div id=\"imageurlcontainer\"></div></td></tr>\r\n<tr><td>来源:</td><td><input name=\"source\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td>作者:</td><td><input name=\"author\" maxlength=\"50\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">摘要:</td><td><textarea name=\"summary\" class=\"summary\"></textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"100\" value=\"\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\"></textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\"></textarea></td></tr>\r\n\r\n<tr><td></td><td><button type=\"submit\">创建</button>");
			DataRow4(result);
			result.Append("&nbsp;&nbsp;<a href=\"");
			// Encoded for the attribute because the back URL can come from the query string.
			result.Append(HttpUtility.HtmlAttributeEncode(GetBackUrl()));
			result.Append("\" target=\"_self\">返回列表</a></td><td></td></tr>\r\n</table>\r\n</form>\r\n<div id=\"message\">\r\n");
			// Success with a message appears inline in the message div. Failure with a message is
			// shown instead through the ShowMessageDialog script further down, with line breaks
			// turned into <br/> in both cases.
			if (_actionResult && !string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n提示:");
				result.Append(_message.Replace("\r\n", "<br/>"));
				result.Append("\r\n");
			}
			// The editor script is emitted after the closing html tag and binds to the textarea
			// with id "content".
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n<script type=\"text/javascript\">\r\nvar editor = new baidu.editor.ui.Editor();\r\neditor.render(\"content\");\r\n</script>\r\n");
			if (!_actionResult && !string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append(_message.Replace("\r\n", "<br/>"));
				result.Append("\");</script>\r\n");
			}
		}
		/// <summary>
		/// Returns the query back URL only when it is non-empty and free of control characters, and
		/// passes one of two tests. An absolute URL must use http or https on the same host as the
		/// request. A relative URL must not start with "//", "/\" or "\", and any colon must come
		/// after the first '/', '?' or '#'. For example, "list.ashx?u=a:b" is kept because its
		/// colon follows '?', while "x:y/z" is rejected because its colon comes before '/'.
		/// Otherwise it returns the channel's listarticle.ashx link.
		/// </summary>
		private string GetBackUrl()
		{
			string url = QueryStringbackurl == null ? "" : QueryStringbackurl.Trim();
			bool valid = url != "";
			foreach (char c in url)
			{
				if (c < ' ')
				{
					valid = false;
				}
			}
			if (valid)
			{
				Uri uri;
				if (Uri.TryCreate(url, UriKind.Absolute, out uri))
				{
					valid = (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && string.Equals(uri.Host, HttpContext.Current.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
				}
				else
				{
					int colon = url.IndexOf(':');
					int end = url.IndexOfAny(new char[] { '/', '?', '#' });
					valid = !url.StartsWith("//") && !url.StartsWith("/\\") && !url.StartsWith("\\") && (colon < 0 || (end >= 0 && colon > end));
				}
			}
			if (valid)
			{
				return url;
			}
			// int.Parse round-trips both ids, so this fallback carries only their numeric form.
			return "listarticle.ashx?siteid=" + int.Parse(QueryStringsiteid).ToString() + "&channelid=" + int.Parse(QueryStringchannelid).ToString();
		}
		/// <summary>
		/// Rebuilds this page's URL from the set query fields, skipping the one named by key, and
		/// ends with "&amp;" when any field was added so a caller can append one more parameter.
		/// backurl and id are URL-encoded here, while siteid and channelid are copied as given.
		/// With no fields set, the result is just the directory path plus "addarticle.ashx?".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string tempUrl = _directoryPath + "addarticle.ashx?";
			bool tempFirst = true;
			if (key != "siteid" && QueryStringsiteid != null)
			{
				tempFirst = false;
				tempUrl += "siteid=" + QueryStringsiteid;
			}
			if (key != "channelid" && QueryStringchannelid != null)
			{
				if (tempFirst)
				{
					tempFirst = false;
					tempUrl += "channelid=" + QueryStringchannelid;
				}
				else
				{
					tempUrl += "&channelid=" + QueryStringchannelid;
				}
			}
			if (key != "backurl" && QueryStringbackurl != null)
			{
				if (tempFirst)
				{
					tempFirst = false;
					tempUrl += "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
				}
				else
				{
					tempUrl += "&backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
				}
			}
			if (key != "id" && QueryStringid != null)
			{
				if (tempFirst)
				{
					tempFirst = false;
					tempUrl += "id=" + HttpUtility.UrlEncode(QueryStringid);
				}
				else
				{
					tempUrl += "&id=" + HttpUtility.UrlEncode(QueryStringid);
				}
			}
			if (!tempFirst)
			{
				tempUrl += "&";
			}
			return tempUrl;
		}
		/// <summary>
		/// In static mode this returns a file name; otherwise it returns a query string starting
		/// with "?". key replaces that field with value, and a null value drops it. Static mode
		/// skips empty fields, while active mode skips only null ones. For example, static with no
		/// base name, siteid "3", channelid "7" and extension ".html" gives
		/// "addarticlesiteid3channelid7.html".
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string tempUrl;
			if (_isStaticMode)
			{
				tempUrl = _generateBaseFileName;
				// With an explicit base name, the query fields are ignored. A name ending in "/"
				// or empty gets "index", and the extension is added only in the cases below.
				if (_hasBaseFileName)
				{
					if (key == null)
					{
						if (tempUrl == "" || tempUrl[tempUrl.Length - 1] == '/')
						{
							tempUrl += "index";
						}
						tempUrl += _generateFileExtension;
					}
					else if (value == null)
					{
						if (tempUrl == "" || tempUrl[tempUrl.Length - 1] == '/')
						{
							tempUrl += "index";
						}
					}
					else if (tempUrl == "")
					{
						tempUrl = ".";
					}
					else if (tempUrl[tempUrl.Length - 1] != '/')
					{
						tempUrl += _generateFileExtension;
					}
				}
				else
				{
					if (key == "siteid")
					{
						if (value != null)
						{
							tempUrl += "siteid" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringsiteid))
					{
						tempUrl += "siteid" + QueryStringsiteid;
					}
					if (key == "channelid")
					{
						if (value != null)
						{
							tempUrl += "channelid" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringchannelid))
					{
						tempUrl += "channelid" + QueryStringchannelid;
					}
					if (key == "backurl")
					{
						if (value != null)
						{
							tempUrl += "backurl" + HttpUtility.UrlEncode(value);
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringbackurl))
					{
						tempUrl += "backurl" + HttpUtility.UrlEncode(QueryStringbackurl);
					}
					if (key == "id")
					{
						if (value != null)
						{
							tempUrl += "id" + value;
						}
					}
					else if (!string.IsNullOrEmpty(QueryStringid))
					{
						tempUrl += "id" + QueryStringid;
					}
					// A key with a null value leaves the name open, without an extension.
					if (key == null || value != null)
					{
						tempUrl += _generateFileExtension;
					}
				}
				return tempUrl;
			}
			// Active mode encodes only backurl; id and the replacement values are appended
			// unencoded.
			tempUrl = "?";
			bool tempFirst = true;
			if (key == "siteid")
			{
				if (value != null)
				{
					tempFirst = false;
					tempUrl += "siteid=" + value;
				}
			}
			else if (QueryStringsiteid != null)
			{
				tempFirst = false;
				tempUrl += "siteid=" + QueryStringsiteid;
			}
			if (key == "channelid")
			{
				if (value != null)
				{
					if (tempFirst)
					{
						tempFirst = false;
						tempUrl += "channelid=" + value;
					}
					else
					{
						tempUrl += "&channelid=" + value;
					}
				}
			}
			else if (QueryStringchannelid != null)
			{
				if (tempFirst)
				{
					tempFirst = false;
					tempUrl += "channelid=" + QueryStringchannelid;
				}
				else
				{
					tempUrl += "&channelid=" + QueryStringchannelid;
				}
			}
			if (key == "backurl")
			{
				if (value != null)
				{
					if (tempFirst)
					{
						tempFirst = false;
						tempUrl += "backurl=" + HttpUtility.UrlEncode(value);
					}
					else
					{
						tempUrl += "&backurl=" + HttpUtility.UrlEncode(value);
					}
				}
			}
			else if (QueryStringbackurl != null)
			{
				if (tempFirst)
				{
					tempFirst = false;
					tempUrl += "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
				}
				else
				{
					tempUrl += "&backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
				}
			}
			if (key == "id")
			{
				if (value != null)
				{
					if (tempFirst)
					{
						tempFirst = false;
						tempUrl += "id=" + value;
					}
					else
					{
						tempUrl += "&id=" + value;
					}
				}
			}
			else if (QueryStringid != null)
			{
				if (tempFirst)
				{
					tempFirst = false;
					tempUrl += "id=" + QueryStringid;
				}
				else
				{
					tempUrl += "&id=" + QueryStringid;
				}
			}
			return tempUrl;
		}
		/// <summary>
		/// On the first request of the application (cmsadminurl unset), this resolves and caches
		/// the admin server, user server and CMS URLs from application.config. Each server block is
		/// read only if its next-client URL is not yet cached. It then syncs the "site" cookie with
		/// the requested site and channel.
		/// </summary>
		void Control1(StringBuilder result)
		{
			if (CurrentContext.GetApplication("cmsadminurl") == null)
			{
				string serverUrl = HttpContext.Current.Request.Url.AbsoluteUri;
				if (serverUrl.IndexOf('?') > -1)
				{
					serverUrl = serverUrl.Substring(0, serverUrl.IndexOf('?'));
				}
				serverUrl = serverUrl.Substring(0, serverUrl.LastIndexOf('/') + 1);
				XmlDocument config = ConfigFile.Read(_physicalApplicationPath + "application.config");
				if (CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("adminserverurl") == null)
					{
						string temp = config.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if (temp == "")
						{
							temp = serverUrl + _applicationPath;
						}
						else if (temp[0] == '/')
						{
							string host = serverUrl.Substring(serverUrl.IndexOf("://") + 3);
							// host here still holds the path, so cutting at its first "/" keeps
							// the host and any port.
							temp = serverUrl.Substring(0, serverUrl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + temp;
						}
						else if (temp.IndexOf(":") < 0)
						{
							temp = serverUrl + _applicationPath + temp;
						}
						HttpContext.Current.Application["adminserverurl"] = temp;
						HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if (CurrentContext.GetApplication("userserverurl") == null)
					{
						string temp = config.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if (temp == "")
						{
							temp = serverUrl + _applicationPath;
						}
						else if (temp[0] == '/')
						{
							string host = serverUrl.Substring(serverUrl.IndexOf("://") + 3);
							temp = serverUrl.Substring(0, serverUrl.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + temp;
						}
						else if (temp.IndexOf(":") < 0)
						{
							temp = serverUrl + _applicationPath + temp;
						}
						HttpContext.Current.Application["userserverurl"] = temp;
						HttpContext.Current.Application["userserverkey"] = config.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = config.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = config.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if (CurrentContext.GetApplication("cmsurl") == null)
				{
					HttpContext.Current.Application["cmsurl"] = serverUrl + _applicationPath;
				}
				HttpContext.Current.Application["cmsadminurl"] = serverUrl;
			}
			result.Append("\r\n");
			if (QueryStringsiteid != null)
			{
				// Writes the cookie only when the site id or the remembered channel for this site
				// differs. Each site's last channel is stored under a key equal to that site's id.
				if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") || (QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)) || (QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
				{
					HttpCookie cookieSite = HttpContext.Current.Request.Cookies["site"];
					if (cookieSite == null)
					{
						cookieSite = new HttpCookie("site");
					}
					// Scoped to the application path and kept for 100 days.
					cookieSite.Path = HttpContext.Current.Request.ApplicationPath;
					cookieSite.Expires = System.DateTime.Now.AddDays(100.0);
					if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
					{
						cookieSite["id"] = QueryStringsiteid;
					}
					if (QueryStringchannelid != null)
					{
						cookieSite[QueryStringsiteid] = QueryStringchannelid;
					}
					if (QueryString_channelid != null)
					{
						// Runs after the channelid assignment, so the alternate channel id wins
						// when both are present.
						cookieSite[QueryStringsiteid] = QueryString_channelid;
					}
					HttpContext.Current.Response.Cookies.Add(cookieSite);
				}
			}
		}
		/// <summary>
		/// Ensures the session holds an admin account id. When only the login cookie exists, its
		/// payload is decrypted, re-encrypted with the current time appended, and sent to the admin
		/// server's relogin endpoint. The reply is split on commas into id and full name. An empty
		/// reply or any exception clears the cookie and sends the top window to the login page.
		/// With no cookie at all, the same redirect is sent without clearing anything.
		/// </summary>
		void Control2(StringBuilder result)
		{
			if (CurrentContext.GetSession("adminserveraccountid") == null)
			{
				if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
				{
					try
					{
						string accountData = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
						string reloginData = LordaTor.Security.AESEncrypt(accountData + ',' + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
						string reloginResult;
						// Uses the key, vector and URL that Control1 cached, so Control1 must run
						// first.
						reloginResult = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8);
						if (reloginResult != "")
						{
							// Expects a reply like "12,Name". Empty entries are dropped, so a
							// reply missing either part throws and lands in the catch below.
							HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[]
							{
								','
							}, StringSplitOptions.RemoveEmptyEntries)[0]);
							HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[]
							{
								','
							}, StringSplitOptions.RemoveEmptyEntries)[1];
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new string[]
							{
								"."
							}, StringSplitOptions.RemoveEmptyEntries);
							HttpCookie cookieAdminServer = new HttpCookie("adminserveraccount");
							// For a DNS host with at least two labels, the replacement cookie is
							// scoped to the last two labels, for example "a.b.c" gives ".b.c". IP
							// hosts and single-label hosts get an empty domain. The cookie is
							// issued with no value, so the stored login data is overwritten.
							cookieAdminServer.Domain = ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1) ? ("." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1]) : "");
							cookieAdminServer.Path = "/";
							cookieAdminServer.Expires = System.DateTime.Now.AddDays(1.0);
							cookieAdminServer.HttpOnly = true;
							HttpContext.Current.Response.Cookies.Add(cookieAdminServer);
							// Redirects the top frame, not just this frame, to the login page,
							// passing the admin index page as the return address.
							HttpContext.Current.Response.Write(string.Concat(new string[]
							{
								"<script>top.location='",
								CurrentContext.GetApplicationString("adminserverurl"),
								"login.ashx?backurl=",
								HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html"),
								"';</script>"
							}));
							HttpContext.Current.Response.End();
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new string[]
						{
							"."
						}, StringSplitOptions.RemoveEmptyEntries);
						HttpCookie cookieAdminServer = new HttpCookie("adminserveraccount");
						cookieAdminServer.Domain = ((HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1) ? ("." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1]) : "");
						cookieAdminServer.Path = "/";
						cookieAdminServer.Expires = System.DateTime.Now.AddDays(1.0);
						cookieAdminServer.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(cookieAdminServer);
						HttpContext.Current.Response.Write(string.Concat(new string[]
						{
							"<script>top.location='",
							CurrentContext.GetApplicationString("adminserverurl"),
							"login.ashx?backurl=",
							HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html"),
							"';</script>"
						}));
						HttpContext.Current.Response.End();
					}
				}
				else
				{
					HttpContext.Current.Response.Write(string.Concat(new string[]
					{
						"<script>top.location='",
						CurrentContext.GetApplicationString("adminserverurl"),
						"login.ashx?backurl=",
						HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html"),
						"';</script>"
					}));
					HttpContext.Current.Response.End();
				}
			}
		}
		/// <summary>
		/// Runs the posted action before any page markup is built. On success it redirects to
		/// GetBackUrl and ends the response. On failure, or when permission is lacking, it falls
		/// through with _actionResult and _message set for Load to display.
		/// </summary>
		void Control3(StringBuilder result)
		{
			result.Append("\r\n");
			if (QueryString_action != null)
			{
				string serverUrl;
				switch (QueryString_action)
				{
				case "addarticle":
					// The same permission test as in Load. A failed test breaks silently and
					// leaves the form to render empty.
					if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) && !LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), (int)CurrentContext.GetSession("adminserveraccountid"), 2))
					{
						break;
					}
					// Form arrays are joined with commas. The three checkboxes become true when
					// their joined value is non-null. Type 1 (content) sends empty url and wapurl,
					// while other types send the posted links. The creation time comes from
					// LordaTor.DateTime.GetNow, and the update time is parsed from the first
					// updatedate value. The session id and full name mark the creating account.
					_actionResult = LordaTor.CMSArticle.BLL.Action.AddArticle(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), LordaTor.Text.Join(Formtitle, ","), LordaTor.Text.Join(Formtitlestyle, ","), LordaTor.Text.Join(Formisimage, ",") != null, LordaTor.Text.Join(Formismedia, ",") != null, LordaTor.Text.Join(Formisother, ",") != null, LordaTor.Text.Join(Formcontent, ","), (int.Parse(Formtype[0]) == 1) ? "" : LordaTor.Text.Join(Formurl, ","), (int.Parse(Formtype[0]) == 1) ? "" : LordaTor.Text.Join(Formwapurl, ","), LordaTor.DateTime.GetNow(), LordaTor.DateTime.Parse(Formupdatedate[0]), LordaTor.Text.Join(Formsource, ","), LordaTor.Text.Join(Formauthor, ","), LordaTor.Text.Join(Formsummary, ","), LordaTor.Text.Join(Formimageurl, ","), LordaTor.Text.Join(Formtags, ","), LordaTor.Text.Join(Formseotitle, ","), LordaTor.Text.Join(Formseokeywords, ","), LordaTor.Text.Join(Formseodescription, ","), (int)CurrentContext.GetSession("adminserveraccountid"), CurrentContext.GetSessionString("adminserveraccountfullname"));
					if (_actionResult)
					{
						// A message containing '审' is shown in green and the browser is sent back
						// after 1500 ms. Any other success redirects immediately.
						if (_message.IndexOf('审') > -1)
						{
							HttpContext.Current.Response.Write(string.Concat(new string[]
							{
								"<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:",
								_message,
								"</div>"
							}));
							HttpContext.Current.Response.Write(string.Concat(new string[]
							{
								"<script>setTimeout(function(){window.location='",
								HttpUtility.JavaScriptStringEncode(GetBackUrl()),
								"';},1500);</script>"
							}));
							HttpContext.Current.Response.End();
							return;
						}
						HttpContext.Current.Response.Redirect(GetBackUrl());
						return;
					}
					break;
				case "addandpublisharticle":
					// Apart from account 10001 and site managers, this requires both permission 2
					// and permission 4 on the channel.
					if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) && !(LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), (int)CurrentContext.GetSession("adminserveraccountid"), 2) && LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), (int)CurrentContext.GetSession("adminserveraccountid"), 4)))
					{
						break;
					}
					_actionResult = LordaTor.CMSArticle.BLL.Action.AddArticle(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), LordaTor.Text.Join(Formtitle, ","), LordaTor.Text.Join(Formtitlestyle, ","), LordaTor.Text.Join(Formisimage, ",") != null, LordaTor.Text.Join(Formismedia, ",") != null, LordaTor.Text.Join(Formisother, ",") != null, LordaTor.Text.Join(Formcontent, ","), (int.Parse(Formtype[0]) == 1) ? "" : LordaTor.Text.Join(Formurl, ","), (int.Parse(Formtype[0]) == 1) ? "" : LordaTor.Text.Join(Formwapurl, ","), LordaTor.DateTime.GetNow(), LordaTor.DateTime.Parse(Formupdatedate[0]), LordaTor.Text.Join(Formsource, ","), LordaTor.Text.Join(Formauthor, ","), LordaTor.Text.Join(Formsummary, ","), LordaTor.Text.Join(Formimageurl, ","), LordaTor.Text.Join(Formtags, ","), LordaTor.Text.Join(Formseotitle, ","), LordaTor.Text.Join(Formseokeywords, ","), LordaTor.Text.Join(Formseodescription, ","), (int)CurrentContext.GetSession("adminserveraccountid"), CurrentContext.GetSessionString("adminserveraccountfullname"));
					if (_actionResult)
					{
						serverUrl = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
						serverUrl = serverUrl.Substring(0, serverUrl.LastIndexOf("/") + 1);
						// The article to publish is looked up as this account's single newest
						// article in the site, ordered by CreateDate and then ID, both descending.
						// Rows[0] assumes the add above produced at least one row.
						_actionResult = LordaTor.CMS.BLL.Action.PublishArticle(ref _message, _physicalApplicationPath, serverUrl, int.Parse(QueryStringsiteid), System.Convert.ToInt32(LordaTor.CMSArticle.BLL.Utility.GetArticleTop(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid"), false, true, true, "CreateDate desc,ID desc", 1).Rows[0]["ID"]));
						if (_actionResult)
						{
							if (_message.IndexOf('审') > -1)
							{
								HttpContext.Current.Response.Write(string.Concat(new string[]
								{
									"<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:",
									_message,
									"</div>"
								}));
								HttpContext.Current.Response.Write(string.Concat(new string[]
								{
									"<script>setTimeout(function(){window.location='",
									HttpUtility.JavaScriptStringEncode(GetBackUrl()),
									"';},1500);</script>"
								}));
								HttpContext.Current.Response.End();
								return;
							}
							HttpContext.Current.Response.Redirect(GetBackUrl());
							return;
						}
					}
					break;
				}
			}
		}
		/// <summary>
		/// Reads the upload defaults before DataRow1, because DataRow1 writes them into the page
		/// script.
		/// </summary>
		void Control4(StringBuilder result)
		{
			result.Append("\r\n");
			XmlDocument config = ConfigFile.Read(_physicalApplicationPath + "application.config");
			_defaultMaxImageWidth = int.Parse(config.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
			_defaultMaxImageHeight = int.Parse(config.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);
			_defaultWatermarkMode = int.Parse(config.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);
			result.Append("\r\n");
			DataRow1(result);
			result.Append("\r\n");
		}
		/// <summary>
		/// Emits the site's ids and upload defaults as global script variables, then SiteUrl and
		/// the ServerIDs array. DataRow2 reads _dataRow1, so the row is disposed only after both
		/// nested helpers finish. No script block is written when the site lookup returns null.
		/// </summary>
		void DataRow1(StringBuilder result)
		{
			_dataRow1 = LordaTor.CMS.BLL.Utility.GetSimpleSite(_control4SiteID);
			if (_dataRow1 != null)
			{
				result.Append("\r\n<script>\r\nvar SiteID=");
				result.Append(_dataRow1["ID"].ToString());
				result.Append(";\r\nvar ImageServerID=");
				result.Append(_dataRow1["ImageServerID"].ToString());
				result.Append(";\r\nvar MediaServerID=");
				result.Append(_dataRow1["MediaServerID"].ToString());
				result.Append(";\r\nvar OtherServerID=");
				result.Append(_dataRow1["OtherServerID"].ToString());
				result.Append(";\r\nvar DefaultMaxImageWidth=");
				result.Append(_defaultMaxImageWidth);
				result.Append(";\r\nvar DefaultMaxImageHeight=");
				result.Append(_defaultMaxImageHeight);
				result.Append(";\r\nvar DefaultWatermarkMode=");
				result.Append(_defaultWatermarkMode);
				result.Append(";\r\n");
				DataRow2(result);
				result.Append("\r\nvar ServerIDs=[\r\n");
				DataTable1(result);
				result.Append("\r\n]\r\n</script>\r\n");
				_dataRow1.Table.Dispose();
				_dataRow1 = null;
			}
		}
		void DataRow2(StringBuilder result)
		{
			// Uses the site's HtmlServerID column to find the server whose Url becomes SiteUrl.
			_dataRow2 = LordaTor.FileServer.BLL.Utility.GetServer(_control4SiteID, System.Convert.ToInt32(_dataRow1["HtmlServerID"]));
			if (_dataRow2 != null)
			{
				result.Append("\r\nvar SiteUrl=\"");
				result.Append(_dataRow2["Url"].ToString());
				result.Append("\";\r\n");
				_dataRow2.Table.Dispose();
				_dataRow2 = null;
			}
		}
		/// <summary>
		/// Lists the site's file servers, rendering one possible entry per row. The table is
		/// disposed whether or not it had rows.
		/// </summary>
		void DataTable1(StringBuilder result)
		{
			_dataTable1Order = "";
			_dataTable1 = LordaTor.FileServer.BLL.Utility.GetServerTop(_control4SiteID, 0);
			if (_dataTable1 != null)
			{
				if (_dataTable1.Rows.Count > 0)
				{
					result.Append("\r\n");
					_dataTable1Rows1RowIndex = 0;
					while (_dataTable1.Rows.Count > _dataTable1Rows1RowIndex)
					{
						DataTable1Rows1Row1(result);
						_dataTable1Rows1RowIndex++;
					}
					result.Append("\r\n");
				}
			}
			if (_dataTable1 != null)
			{
				_dataTable1.Dispose();
				_dataTable1 = null;
			}
		}
		void DataTable1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			// Rows of Type 1 or 2 are skipped. Mode 2 entries are built relative to the script's
			// SiteUrl, and other modes use the server's own Url. For example, ID 5, Mode 2 and
			// RootPath "upload/" give "[5,SiteUrl+'upload/'],". Every emitted entry ends with a
			// comma.
			if (System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"]) != 1 && System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Type"]) != 2)
			{
				result.Append("\r\n");
				if (System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"]) == 2)
				{
					result.Append("[");
					result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
					result.Append(",SiteUrl+'");
					result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());
					result.Append("'],");
				}
				result.Append("\r\n");
				if (System.Convert.ToInt32(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Mode"]) != 2)
				{
					result.Append("[");
					result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString());
					result.Append(",'");
					result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Url"].ToString());
					result.Append(_dataTable1.Rows[_dataTable1Rows1RowIndex]["RootPath"].ToString());
					result.Append("'],");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
		}
		/// <summary>
		/// Renders the current channel as a link to its article list, using the row's ID and its
		/// HTML-encoded FullName.
		/// </summary>
		void DataRow3(StringBuilder result)
		{
			_dataRow3 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid));
			if (_dataRow3 != null)
			{
				result.Append("<a href=\"listarticle.ashx?siteid=");
				result.Append(QueryStringsiteid);
				result.Append("&channelid=");
				result.Append(_dataRow3["ID"].ToString());
				result.Append("\" target=\"_self\">");
				result.Append(HtmlEncode1());
				result.Append("</a>");
				_dataRow3.Table.Dispose();
				_dataRow3 = null;
			}
		}
		string HtmlEncode1()
		{
			StringBuilder temp = new StringBuilder();
			temp.Append(_dataRow3["FullName"].ToString());
			return HttpUtility.HtmlEncode(temp.ToString());
		}
		void DataRow4(StringBuilder result)
		{
			_dataRow4 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid));
			if (_dataRow4 != null)
			{
				// The add-and-publish button appears only for a channel whose IsCheck is false,
				// and only for account 10001, a site manager, or holders of permission 4 on the
				// channel. It redirects the form's action to the add-and-publish value before
				// submitting.
				if (!LordaTor.Convert.ToBool(_dataRow4["IsCheck"]) && ((int)CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) || LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataRow4["ID"]), (int)CurrentContext.GetSession("adminserveraccountid"), 4)))
				{
					result.Append("<button type=\"submit\" onclick=\"document.article.action='");
					result.Append(__actionUrl);
					result.Append("=addandpublisharticle'\">创建并发布</button>");
				}
				_dataRow4.Table.Dispose();
				_dataRow4 = null;
			}
		}
	}
}
