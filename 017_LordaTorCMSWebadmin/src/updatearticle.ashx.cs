/*
 * Renders the admin edit page for one stored article into a string buffer. When the query names an
 * action, it first saves the posted fields, and optionally publishes them, before rendering. Load
 * runs the steps in a fixed order: Control1 resolves server URLs into application state and syncs
 * the site cookie, Control2 restores the admin account into the session or ends the response with
 * a login redirect, Control3 runs the posted action, Control4 emits script variables describing
 * the site's file servers, and DataRow3 writes either an editable form or a read-only review
 * layout. The caller fills the public QueryString and Form fields before calling
 * GenerateActivePage or GenerateStaticPage. The private row fields hold whatever database row is
 * being rendered at that moment and are released as each render step finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.SessionState;
using LordaTor;
using LordaTor.CMS.BLL;
using LordaTor.CMSArticle.BLL;
using LordaTor.NetUtility;
using LordaTor.IOUtility;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
	/// <summary>
	/// One instance serves one page render: it is constructed with the three paths, given the
	/// request's query and form values through public fields, then asked to generate. Each DataRow
	/// method disposes its table and nulls its field once it finishes, so Dispose only has work to
	/// do when rendering stopped between a fetch and that release, for example when an exception or
	/// Response.End interrupted it.
	/// </summary>
	public class updatearticle : IDisposable
	{
		#region Public
		/// <summary>
		/// Page buffer shared by every render; Load empties it before writing, so calling a
		/// generate method twice yields one page rather than two concatenated ones. The constructor
		/// argument is only an initial capacity, and the builder grows past it as needed.
		/// </summary>
		public StringBuilder Result = new StringBuilder(13183);

		/// <summary>
		/// Site id as text. Load, DataRow3 and both actions call int.Parse on it, so a render with
		/// it missing or non-numeric throws before any body HTML is written.
		/// </summary>
		public string QueryStringsiteid;
		/// <summary>
		/// Channel id from the query. Control1 stores it in the site cookie under the site id key,
		/// and GetBaseUrl and GetUrl carry it forward URL-encoded.
		/// </summary>
		public string QueryStringchannelid;
		/// <summary>
		/// Second channel value that Control1 also writes into the site cookie. Because it is
		/// written after QueryStringchannelid, it is the one kept when both are present; the URL
		/// builders ignore it.
		/// </summary>
		public string QueryString_channelid;
		/// <summary>
		/// Selects what Control3 does. Only "updatearticle" and "updateandpublisharticle" match a
		/// case; null or any other value skips straight to rendering the form.
		/// </summary>
		public string QueryString_action;
		/// <summary>
		/// Article id; parsed as int for the permission checks, the update, the publish call and
		/// the article lookup in DataRow3.
		/// </summary>
		public string QueryStringid;
		/// <summary>
		/// Return address as received. Redirects and the return link go through GetBackUrl, which
		/// filters it; the new-article link and the generated URLs forward it URL-encoded.
		/// </summary>
		public string QueryStringbackurl;
		/// <summary>
		/// Posted form fields arrive as value arrays and Control3 joins each with commas before
		/// passing it on, so a field posted twice reaches UpdateArticle as "a,b".
		/// </summary>
		public string[] Formtitle;
		public string[] Formtitlestyle;
		/// <summary>
		/// For the three media flags only whether the joined value is non-null matters; the
		/// checkbox value "true" is never compared, so any posted value sets the flag.
		/// </summary>
		public string[] Formisimage;
		public string[] Formismedia;
		public string[] Formisother;
		public string[] Formcontent;
		/// <summary>
		/// Only element 0 is read and parsed as int. Value 1 makes Control3 pass empty strings for
		/// url and wapurl, and any other number passes them through; a missing or non-numeric value
		/// throws inside the action.
		/// </summary>
		public string[] Formtype;
		public string[] Formurl;
		public string[] Formwapurl;
		/// <summary>
		/// Only element 0 is used and it is parsed as a date; the form prefills it with the
		/// server's current time.
		/// </summary>
		public string[] Formupdatedate;
		public string[] Formsource;
		public string[] Formauthor;
		public string[] Formsummary;
		public string[] Formimageurl;
		public string[] Formtags;
		public string[] Formseotitle;
		public string[] Formseokeywords;
		public string[] Formseodescription;
		#endregion

		#region Private
		/// <summary>
		/// Root path appended to the request's folder URL in Control1 to form the CMS root, and
		/// used as the base for relative server URLs read from configuration.
		/// </summary>
		private string _applicationPath;
		/// <summary>
		/// Disk folder holding application.config, read by Control1 and Control4, and passed to the
		/// update and publish actions.
		/// </summary>
		private string _physicalApplicationPath;
		/// <summary>
		/// Prefix placed before "updatearticle.ashx?" in GetBaseUrl, so the form action keeps this
		/// handler's folder.
		/// </summary>
		private string _directoryPath;

		/// <summary>
		/// Static-mode settings are written by GenerateStaticPage and read only by GetUrl, which
		/// then builds file names instead of query strings.
		/// </summary>
		private bool _isStaticMode;
		private bool _hasBaseFileName;
		private string _generateBaseFileName;
		private string _generateFileExtension;

		/// <summary>
		/// Form action prefix ending in "_action", to which the page appends "=updatearticle" or
		/// "=updateandpublisharticle". With an empty directory path, siteid 3 and id 7 it is
		/// "updatearticle.ashx?siteid=3&amp;id=7&amp;_action".
		/// </summary>
		private string __actionUrl;

		private string _Url;

		/// <summary>
		/// Site id parsed once in Load just before Control4; DataRow1, DataRow2 and DataTable1 read
		/// it instead of parsing the query again.
		/// </summary>
		private int _control4SiteID;

		/// <summary>
		/// Site row. DataRow2 reads its HtmlServerID, so DataRow2 is called inside DataRow1 while
		/// this row is still held.
		/// </summary>
		private System.Data.DataRow _dataRow1;

		private System.Data.DataRow _dataRow2;

		/// <summary>
		/// Server list rendered into the ServerIDs script array; the index field is the cursor that
		/// DataTable1Rows1Row1 reads to know which row to emit.
		/// </summary>
		private System.Data.DataTable _dataTable1;
		private string _dataTable1Order;
		private int _dataTable1Rows1RowIndex;

		/// <summary>
		/// Article row read by every HtmlEncode helper from 2 to 14 and 16 to 28 and by DataRow4,
		/// DataRow5 and DataRow6, so all of those must run inside DataRow3 before it disposes this
		/// row.
		/// </summary>
		private System.Data.DataRow _dataRow3;

		/// <summary>
		/// DataRow4, DataRow5 and DataRow6 each fetch the article's channel separately: one renders
		/// a link, one decides the publish button, and one renders the plain name in the review
		/// layout.
		/// </summary>
		private System.Data.DataRow _dataRow4;

		private System.Data.DataRow _dataRow5;

		private System.Data.DataRow _dataRow6;

		/// <summary>
		/// Outcome of the posted action. _message is filled by reference by the update and publish
		/// calls. With no action the flag stays false and the message null, so Load shows neither
		/// the inline text nor the dialog.
		/// </summary>
		private bool _actionResult;
		private string _message;

		/// <summary>
		/// Upload defaults read from application.config by Control4 and emitted as script variables
		/// for the image-selection calls in the form.
		/// </summary>
		private int _defaultMaxImageWidth;
		private int _defaultMaxImageHeight;
		private int _defaultWatermarkMode;
		#endregion

		#region Constructors And Destructor
		/// <summary>
		/// Only stores the three paths; no configuration, session or database access happens until
		/// a generate method runs.
		/// </summary>
		public updatearticle(string applicationPath, string physicalApplicationPath, string directoryPath)
		{
			_applicationPath = applicationPath;
			_physicalApplicationPath = physicalApplicationPath;
			_directoryPath = directoryPath;
		}

		/// <summary>
		/// Runs the same table release when the caller never called Dispose.
		/// </summary>
		~updatearticle()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the table behind every row or table field still set and nulls each field, so a
		/// second call finds nothing left to release. The isDisposing flag is not consulted, so the
		/// finalizer and Dispose take the same path.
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

			if (_dataRow5 != null)
			{
				_dataRow5.Table.Dispose();
				_dataRow5 = null;
			}

			if (_dataRow6 != null)
			{
				_dataRow6.Table.Dispose();
				_dataRow6 = null;
			}
		}

		/// <summary>
		/// Releases held tables, then suppresses the finalizer because nothing remains for it to
		/// do.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}
		#endregion

		#region Public
		/// <summary>Load</summary>
		/// <returns>Result</returns>
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode = false;

			Load();

			return Result;
		}

		/// <summary>Load</summary>
		/// <param name="fileName">File Name</param>
		/// <param name="baseFileName">Base File Name</param>
		/// <param name="extension">File Extension</param>
		/// <returns>Result</returns>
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
				_generateBaseFileName = "updatearticle";
			}
			_generateFileExtension = extension;

			Load();

			fileName = GetUrl(null, null);

			return Result;
		}

		/// <summary>
		/// The order matters. Account checks must precede the action, the action must precede any
		/// body HTML so it can redirect, and the site script variables must sit in the head before
		/// the form that uses them.
		/// </summary>
		private void Load()
		{
			_Url = GetBaseUrl(null);

			// GetBaseUrl("_action") keeps every other parameter and ends with "&", so the appended
			// name makes the action parameter the last one in the query.
			__actionUrl = this.GetBaseUrl("_action") + "_action";
			StringBuilder result = this.Result;
			// Clears the previous render so the buffer holds exactly one page.
			if (result.Length > 0)
				result.Remove(0, result.Length);

			// Must run first: the login redirect in Control2 reads adminserverurl and cmsadminurl
			// from application state, which Control1 fills on the first request.
			Control1(result);

			result.Append("\r\n");

			// Must run before Control3, which casts the session account id to int; Control2 either
			// stores that id or ends the response.
			Control2(result);

			result.Append("\r\n");

			// A successful action writes straight to the response and then redirects or ends it,
			// so the form below is only built for failed, refused or absent actions.
			Control3(result);

			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<link rel=\"stylesheet\" href=\"js/ueditor/themes/default/ueditor.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/selectpath.js\"></script>\r\n<script src=\"js/edit.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_config.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/ueditor/editor_all.js\"></script>\r\n");

			// Throws if siteid is missing or non-numeric, before any site lookup happens.
			_control4SiteID = int.Parse(QueryStringsiteid);
			Control4(result);

			result.Append("\r\n</head>\r\n<body>\r\n");

			// Writes the article form. If the article row is not found, the body holds only the
			// message block.
			DataRow3(result);

			result.Append("\r\n<div id=\"message\">\r\n");
			// A success message is shown inline, with CR LF turned into line breaks.
			if (_actionResult && !string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n提示:");
				result.Append(_message.Replace("\r\n", "<br/>"));
				result.Append("\r\n");
			}
			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
			// A failure message becomes a dialog script appended after the closing html tag, so it
			// runs once the page has loaded.
			if (!_actionResult && !string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append(_message.Replace("\r\n", "<br/>"));
				result.Append("\");</script>\r\n");
			}
		}

		/// <summary>
		/// Builds this handler's URL from siteid, channelid, id and backurl in that fixed order,
		/// leaving out the one named by key and any that are null. Only channelid and backurl are
		/// URL-encoded. When at least one parameter was added the URL ends in "&amp;", ready for
		/// one more name; with none it ends in "?". Example: key "_action", siteid "3", id "7" and
		/// backurl "list.ashx?a=1" give
		/// "updatearticle.ashx?siteid=3&amp;id=7&amp;backurl=list.ashx%3fa%3d1&amp;".
		/// </summary>
		private string GetBaseUrl(string key)
		{
			string url = _directoryPath + "updatearticle.ashx?";

			bool isFirst = true;

			if (key != "siteid" && QueryStringsiteid != null)
			{
				isFirst = false;
				url += "siteid=" + QueryStringsiteid;
			}

			if (key != "channelid" && QueryStringchannelid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
				else
				{
					url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
				}
			}

			if (key != "id" && QueryStringid != null)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "id=" + QueryStringid;
				}
				else
				{
					url += "&id=" + QueryStringid;
				}
			}

			if (key != "backurl" && QueryStringbackurl != null)
			{
				if (isFirst)
				{
					isFirst = false;
					url += "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
				}
				else
				{
					url += "&backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
				}
			}

			// The trailing separator lets callers append a parameter name directly, as Load does
			// with "_action".
			if (!isFirst)
			{
				url += "&";
			}

			return url;
		}

		/// <summary>
		/// Returns a link that replaces the parameter named by key with value; a null value drops
		/// that parameter, and a null key reproduces the current parameters. In dynamic mode the
		/// result is a query string such as "?siteid=3&amp;id=9" for key "id" with value "9". In
		/// static mode it is a file name built from the base name and extension.
		/// </summary>
		private string GetUrl(string key, string value)
		{
			string url;
			// Static mode with an explicit base name ignores the parameters and returns the base
			// name adjusted for the case.
			if (_isStaticMode)
			{
				url = _generateBaseFileName;
				if (_hasBaseFileName)
				{
					if (key == null)
					{
						// A base ending in "/" or an empty base names a folder, so "index" is
						// added before the extension: "" becomes "index.html".
						if (url == "" || url[url.Length - 1] == '/')
						{
							url += "index";
						}
						url += _generateFileExtension;
					}
					else
					{
						// A key with a null value returns the base, with "index" for folders, but
						// without the extension.
						if (value == null)
						{
							if (url == "" || url[url.Length - 1] == '/')
							{
								url += "index";
							}
						}
						else
						{
							// A key with a value maps an empty base to "." and a folder base to
							// itself unchanged; any other base gets the extension.
							if (url == "")
							{
								url = ".";
							}
							else if (url[url.Length - 1] != '/')
							{
								url += _generateFileExtension;
							}
						}
					}
				}
				else
				{
					// Without a base name, each parameter is appended as its name immediately
					// followed by its value, with no separators. The key's own value replaces the
					// current one and a null value omits it.
					if (key == "siteid")
					{
						if (value != null)
						{
							url += "siteid" + value;
						}
					}
					else
					{
						// Parameters not being replaced are included only when non-empty, unlike
						// dynamic mode, which includes empty strings.
						if (!string.IsNullOrEmpty(QueryStringsiteid))
						{
							url += "siteid" + QueryStringsiteid;
						}
					}

					if (key == "channelid")
					{
						if (value != null)
						{
							url += "channelid" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(QueryStringchannelid))
						{
							url += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
						}
					}

					if (key == "id")
					{
						if (value != null)
						{
							url += "id" + value;
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(QueryStringid))
						{
							url += "id" + QueryStringid;
						}
					}

					if (key == "backurl")
					{
						if (value != null)
						{
							url += "backurl" + HttpUtility.UrlEncode(value);
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(QueryStringbackurl))
						{
							url += "backurl" + HttpUtility.UrlEncode(QueryStringbackurl);
						}
					}

					// The extension is left off only when a key is given with a null value.
					if (key == null || value != null)
					{
						url += _generateFileExtension;
					}
				}
			}
			else
			{
				// Dynamic mode starts with "?" and adds "&" only between parameters, so with
				// nothing to include the result is just "?".
				url = "?";
				bool isFirst = true;

				if (key == "siteid")
				{
					if (value != null)
					{
						isFirst = false;
						url += "siteid=" + value;
					}
				}
				else
				{
					if (QueryStringsiteid != null)
					{
						isFirst = false;
						url += "siteid=" + QueryStringsiteid;
					}
				}

				if (key == "channelid")
				{
					if (value != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "channelid=" + HttpUtility.UrlEncode(value);
						}
						else
						{
							url += "&channelid=" + HttpUtility.UrlEncode(value);
						}
					}
				}
				else
				{
					if (QueryStringchannelid != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
						}
						else
						{
							url += "&channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
						}
					}
				}

				if (key == "id")
				{
					if (value != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "id=" + value;
						}
						else
						{
							url += "&id=" + value;
						}
					}
				}
				else
				{
					if (QueryStringid != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "id=" + QueryStringid;
						}
						else
						{
							url += "&id=" + QueryStringid;
						}
					}
				}

				if (key == "backurl")
				{
					if (value != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "backurl=" + HttpUtility.UrlEncode(value);
						}
						else
						{
							url += "&backurl=" + HttpUtility.UrlEncode(value);
						}
					}
				}
				else
				{
					if (QueryStringbackurl != null)
					{
						if (isFirst)
						{
							isFirst = false;
							url += "backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
						}
						else
						{
							url += "&backurl=" + HttpUtility.UrlEncode(QueryStringbackurl);
						}
					}
				}
			}
			return url;
		}

        /// <summary>
        /// Fills application state with server URLs and keys on first use and keeps the site cookie
        /// in line with the requested site and channel. It writes only a line break into the page.
        /// </summary>
        private void Control1(StringBuilder result)
        {

            // cmsadminurl is written last, so this whole resolution repeats on every request until
            // one request completes it. An adminserver or userserver element missing from
            // application.config makes the attribute access throw.
            if (CurrentContext.GetApplication("cmsadminurl") == null)
            {
                string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
                if (url.IndexOf('?') > -1) url = url.Substring(0, url.IndexOf('?'));
                url = url.Substring(0, url.LastIndexOf('/') + 1);

                System.Xml.XmlDocument document = ConfigFile.Read(_physicalApplicationPath + "application.config");
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverurl = document.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverurl == "")
                        {
                            serverurl = url + _applicationPath;
                        }
                        else if (serverurl[0] == '/')
                        {
                            string domain = url.Substring(url.IndexOf("://") + 3);
                            serverurl = url.Substring(0, url.IndexOf("://") + 3) + domain.Substring(0, domain.IndexOf('/')) + serverurl;
                        }
                        else if (serverurl.IndexOf(":") < 0)
                        {
                            serverurl = url + _applicationPath + serverurl;
                        }

                        // The key and vector stored here are what Control2 uses to decrypt and
                        // re-encrypt the account cookie.
                        System.Web.HttpContext.Current.Application["adminserverurl"] = serverurl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    // nextclienturl is refreshed whenever it is missing, even when the server URL,
                    // key and vector were already cached.
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }

                // Same resolution for the user server, cached under its own application keys.
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        string serverurl = document.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverurl == "")
                        {
                            serverurl = url + _applicationPath;
                        }
                        else if (serverurl[0] == '/')
                        {
                            string domain = url.Substring(url.IndexOf("://") + 3);
                            serverurl = url.Substring(0, url.IndexOf("://") + 3) + domain.Substring(0, domain.IndexOf('/')) + serverurl;
                        }
                        else if (serverurl.IndexOf(":") < 0)
                        {
                            serverurl = url + _applicationPath + serverurl;
                        }

                        System.Web.HttpContext.Current.Application["userserverurl"] = serverurl;
                        System.Web.HttpContext.Current.Application["userserverkey"] = document.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = document.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = document.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }

                if (CurrentContext.GetApplication("cmsurl") == null)
                {
                    // The CMS root is the request folder plus the application path, set only once.
                    System.Web.HttpContext.Current.Application["cmsurl"] = url + _applicationPath;
                }

                // Written last so its presence means every entry above has been filled.
                System.Web.HttpContext.Current.Application["cmsadminurl"] = url;
            }
            result.Append("\r\n");

            // Rewrites the site cookie only when the requested site differs from the stored id, or
            // a requested channel differs from the channel stored under this site's key.
            if (QueryStringsiteid != null)
            {
                if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") || (QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)) ||
                    (QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))
                {
                    HttpCookie Cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
                    if (Cookie == null)
                    {
                        Cookie = new HttpCookie("site");
                    }

                    // The cookie is scoped to the application path and lasts 100 days from now,
                    // and is refreshed each time it is rewritten.
                    Cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
                    Cookie.Expires = System.DateTime.Now.AddDays(100);
                    // The stored site id is replaced only when it changed; other sites' channel
                    // entries in the same cookie are kept.
                    if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
                    {
                        Cookie["id"] = QueryStringsiteid;
                    }
                    if (QueryStringchannelid != null)
                    {
                        Cookie[QueryStringsiteid] = QueryStringchannelid;
                    }
                    // Written after the channelid entry, so _channelid wins when both are present.
                    if (QueryString_channelid != null)
                    {
                        Cookie[QueryStringsiteid] = QueryString_channelid;
                    }

                    System.Web.HttpContext.Current.Response.Cookies.Add(Cookie);
                }
            }
        }

        /// <summary>
        /// Ensures the session holds an admin account id and full name. When the session lacks
        /// them, it tries a relogin from the encrypted account cookie. Every failure clears that
        /// cookie and redirects the top window to the admin login page with a return address of the
        /// admin index, then ends the response.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // The cookie data is AES-decrypted with the cached key and vector, then
                        // re-encrypted with the current server time appended, so each relogin
                        // request carries a fresh payload.
                        string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string reloginData = LordaTor.Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);

                        string value;
                        value = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
                        // An empty reply is treated as a refused relogin.
                        if (value != "")
                        {
                            // The reply is read as "id,fullname" with empty entries removed:
                            // "12,Name" yields id 12 and full name "Name". A name containing a
                            // comma keeps only its first part, and a non-numeric id throws into
                            // the catch below.
                            System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // Overwrites the account cookie with an empty one on the host's last
                            // two labels, so host "a.b.c" uses domain ".b.c". IP-address hosts and
                            // single-label hosts get an empty domain.
                            System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hostLabels = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie Cookie = new HttpCookie("adminserveraccount");
                            Cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1 ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
                            Cookie.Path = "/";
                            Cookie.Expires = System.DateTime.Now.AddDays(1);
                            Cookie.HttpOnly = true;
                            System.Web.HttpContext.Current.Response.Cookies.Add(Cookie);
                            // The redirect targets the top window, so a page shown inside a frame
                            // still sends the whole browser to login; Response.End stops any
                            // further rendering.
                            System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl")
                                + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            System.Web.HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // Any failure in decryption, the relogin request or the reply parsing ends
                        // in the same logout and redirect as a refused relogin.
                        System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hostLabels = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie Cookie = new HttpCookie("adminserveraccount");
                        Cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostLabels.Length > 1 ? "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1] : "";
                        Cookie.Path = "/";
                        Cookie.Expires = System.DateTime.Now.AddDays(1);
                        Cookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(Cookie);
                        System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl")
                            + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        System.Web.HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // With no account cookie at all, the request goes straight to login without
                    // touching cookies.
                    System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl")
                        + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
        }

        /// <summary>
        /// Runs the posted action. A refused permission check or a failed action leaves
        /// _actionResult false and falls through to rendering. Success writes to the response
        /// directly and either redirects or ends it.
        /// </summary>
        private void Control3(StringBuilder result)
        {
            result.Append("\r\n");

            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    case "updatearticle":
                        // Allowed for account 10001, for a site manager, or when the article lies
                        // within the channels returned for permission value 2. Otherwise the case
                        // breaks silently with no message, and the form re-renders unchanged.
                        if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) &&
                            !LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid), (byte)2), int.Parse(QueryStringid), false, true, true))
                        {
                            break;
                        }
                        // The url and wapurl arguments become empty when the posted type is 1. The
                        // account id and full name come from the session that Control2
                        // established.
                        _actionResult = LordaTor.CMSArticle.BLL.Action.UpdateArticle(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), int.Parse(QueryStringid), Text.Join(Formtitle, ","), Text.Join(Formtitlestyle, ","), Text.Join(Formisimage, ",") != null, Text.Join(Formismedia, ",") != null, Text.Join(Formisother, ",") != null, Text.Join(Formcontent, ","), int.Parse(Formtype[0]) == 1 ? "" : Text.Join(Formurl, ","), int.Parse(Formtype[0]) == 1 ? "" : Text.Join(Formwapurl, ","), LordaTor.DateTime.Parse(Formupdatedate[0]), Text.Join(Formsource, ","), Text.Join(Formauthor, ","), Text.Join(Formsummary, ","), Text.Join(Formimageurl, ","), Text.Join(Formtags, ","), Text.Join(Formseotitle, ","), Text.Join(Formseokeywords, ","), Text.Join(Formseodescription, ","), (int)CurrentContext.GetSession("adminserveraccountid"), CurrentContext.GetSessionString("adminserveraccountfullname"));
                        if (_actionResult)
                        {
                            // A message containing the character 审 is shown on a bare page,
                            // followed by a script that moves to the filtered back URL after 1500
                            // ms. Any other success redirects at once.
                            if (_message.IndexOf('审') > -1)
                            {
                                HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:" + _message + "</div>");
                                HttpContext.Current.Response.Write("<script>setTimeout(function(){window.location=" + HttpUtility.JavaScriptStringEncode(GetBackUrl(), true) + ";},1500);</script>");
                                HttpContext.Current.Response.End();
                            }
                            else
                            {
                                HttpContext.Current.Response.Redirect(GetBackUrl());
                            }
                        }
                        break;
                    case "updateandpublisharticle":
                        // Because && binds tighter than ||, access is account 10001, or a site
                        // manager, or membership in both the permission value 2 and the permission
                        // value 4 channel lists.
                        if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) ||
                            LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid), (byte)2), int.Parse(QueryStringid), false, true, true) &&
                            LordaTor.CMSArticle.BLL.Utility.Exists(int.Parse(QueryStringsiteid), LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)CurrentContext.GetSession("adminserveraccountid"), int.Parse(QueryStringsiteid), (byte)4), int.Parse(QueryStringid), false, true, true))
                        {
                            _actionResult = LordaTor.CMSArticle.BLL.Action.UpdateArticle(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), int.Parse(QueryStringid), Text.Join(Formtitle, ","), Text.Join(Formtitlestyle, ","), Text.Join(Formisimage, ",") != null, Text.Join(Formismedia, ",") != null, Text.Join(Formisother, ",") != null, Text.Join(Formcontent, ","), int.Parse(Formtype[0]) == 1 ? "" : Text.Join(Formurl, ","), int.Parse(Formtype[0]) == 1 ? "" : Text.Join(Formwapurl, ","), LordaTor.DateTime.Parse(Formupdatedate[0]), Text.Join(Formsource, ","), Text.Join(Formauthor, ","), Text.Join(Formsummary, ","), Text.Join(Formimageurl, ","), Text.Join(Formtags, ","), Text.Join(Formseotitle, ","), Text.Join(Formseokeywords, ","), Text.Join(Formseodescription, ","), (int)CurrentContext.GetSession("adminserveraccountid"), CurrentContext.GetSessionString("adminserveraccountfullname"));
                            if (_actionResult)
                            {
                                string siteUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, System.Web.HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
                                siteUrl = siteUrl.Substring(0, siteUrl.LastIndexOf("/") + 1);
                                // Publishing runs only after a successful update. Its result and
                                // message replace the update's, so a failed publish shows its own
                                // message as the failure dialog.
                                _actionResult = LordaTor.CMS.BLL.Action.PublishArticle(ref _message, _physicalApplicationPath, siteUrl, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
                                if (_actionResult)
                                {
                                    if (_message.IndexOf('审') > -1)
                                    {
                                        HttpContext.Current.Response.Write("<div style=\"clear:both;padding-top:5px;font-size:14px;line-height:30px;color:#008000;\">提示:" + _message + "</div>");
                                        HttpContext.Current.Response.Write("<script>setTimeout(function(){window.location=" + HttpUtility.JavaScriptStringEncode(GetBackUrl(), true) + ";},1500);</script>");
                                        HttpContext.Current.Response.End();
                                    }
                                    else
                                    {
                                        HttpContext.Current.Response.Redirect(GetBackUrl());
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the upload defaults before DataRow1 emits them. Each attribute is parsed with
        /// int.Parse, so a missing or non-numeric setting throws.
        /// </summary>
        private void Control4(StringBuilder result)
        {
            result.Append("\r\n");

            System.Xml.XmlDocument document = ConfigFile.Read(_physicalApplicationPath + "application.config");
            _defaultMaxImageWidth = int.Parse(document.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
            _defaultMaxImageHeight = int.Parse(document.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);
            _defaultWatermarkMode = int.Parse(document.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);
            result.Append("\r\n");

            DataRow1(result);

            result.Append("\r\n");
        }

        /// <summary>
        /// When the site row exists, this writes a head script with SiteID, the image, media and
        /// other server ids, the upload defaults, SiteUrl from DataRow2 and the ServerIDs array. A
        /// missing site emits none of these variables.
        /// </summary>
        private void DataRow1(StringBuilder result)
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
                // Called before the site row is released, since the server lookup needs its
                // HtmlServerID.
                DataRow2(result);
                result.Append("\r\nvar ServerIDs=[\r\n");
                DataTable1(result);
                result.Append("\r\n]\r\n</script>\r\n");

                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }

        /// <summary>
        /// Looks up the file server named by the site's HtmlServerID and emits its Url as SiteUrl.
        /// The ServerIDs entries for Mode 2 servers concatenate onto this variable in the page
        /// script.
        /// </summary>
        private void DataRow2(StringBuilder result)
        {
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
        /// Fetches the site's servers, passing 0 as the second argument, and emits one array entry
        /// per qualifying row, stepping the shared row index that DataTable1Rows1Row1 reads.
        /// </summary>
        private void DataTable1(StringBuilder result)
        {
            _dataTable1Order = "";
            _dataTable1 = LordaTor.FileServer.BLL.Utility.GetServerTop(_control4SiteID, 0);

            if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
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

            if (_dataTable1 != null)
            {
                _dataTable1.Dispose();
                _dataTable1 = null;
            }
        }

        private void DataTable1Rows1Row1(StringBuilder result)
        {
            result.Append("\r\n");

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
        /// Loads the article and, when it exists, writes either the editable form or the review
        /// layout followed by the editor script. A missing article writes nothing here.
        /// </summary>
        private void DataRow3(StringBuilder result)
        {
            _dataRow3 = LordaTor.CMSArticle.BLL.Utility.GetEditArticle(int.Parse(QueryStringsiteid), int.Parse(QueryStringid));

            if (_dataRow3 != null)
            {
                result.Append("\r\n");
                // Viewing requires account 10001, site manager status, or permission value 1 on
                // the article's channel; anyone else gets the response ended.
                if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) &&
                    !LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataRow3["ChannelID"]), (int)CurrentContext.GetSession("adminserveraccountid"), (byte)1))
                {
                    result.Append("\r\n没有权限\r\n");
                    HttpContext.Current.Response.End();
                    result.Append("\r\n");
                }
                result.Append("\r\n\r\n");
                // IsChecked chooses the layout: true gives the editable form, and false gives the
                // read-only review layout further down. Exactly one of the two is written.
                if (Convert.ToBool(_dataRow3["IsChecked"]))
                {
                    result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>编辑文章</h2></td>\r\n<td align=\"right\"><label>所在频道:</label>");
                    DataRow4(result);
                    result.Append("</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n");
                    // A non-empty NoPassedReason is shown above the form, HTML-encoded.
                    if (_dataRow3["NoPassedReason"].ToString() != "")
                    {
                        result.Append("<div class=\"backdraftedreason\"><label>退稿原因:</label><span>");
                        result.Append(HtmlEncode2());
                        result.Append("</span></div>");
                    }
                    // The form posts to this handler with action updatearticle; the publish button
                    // from DataRow5 rewrites the form action before submitting.
                    result.Append("\r\n<form name=\"article\" method=\"post\" action=\"");
                    result.Append(__actionUrl);
                    result.Append("=updatearticle\" onsubmit=\"return CheckArticle();\" style=\"float:left\">\r\n<table class=\"edit\">\r\n<tr>\r\n<td width=\"80\">\r\n<select name=\"type\" onchange=\"ChangeArticleType(this)\">\r\n");
                    // An empty Url selects type 1 and shows the content row while hiding the jump
                    // URL row. A non-empty Url selects type 2 and swaps their visibility.
                    if (_dataRow3["Url"].ToString() == "")
                    {
                        result.Append("\r\n<option value=\"1\" selected=\"selected\">内容</option><option value=\"2\">外部链接</option>\r\n");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["Url"].ToString() != "")
                    {
                        result.Append("\r\n<option value=\"1\">内容</option><option value=\"2\" selected=\"selected\">外部链接</option>\r\n");
                    }
                    result.Append("\r\n</select>\r\n</td>\r\n<td><input name=\"title\" maxlength=\"50\" value=\"");
                    result.Append(HtmlEncode3());
                    result.Append("\" class=\"title\"/></td>\r\n<td width=\"160\" align=\"center\">");
                    if (Convert.ToBool(_dataRow3["IsImage"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\" checked=\"checked\"/>");
                    }
                    if (!Convert.ToBool(_dataRow3["IsImage"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\"/>");
                    }
                    result.Append("<label for=\"isimage\">图片</label>");
                    if (Convert.ToBool(_dataRow3["IsMedia"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\" checked=\"checked\"/>");
                    }
                    if (!Convert.ToBool(_dataRow3["IsMedia"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\"/>");
                    }
                    result.Append("<label for=\"ismedia\">音视频</label>");
                    if (Convert.ToBool(_dataRow3["IsOther"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\" checked=\"checked\"/>");
                    }
                    if (!Convert.ToBool(_dataRow3["IsOther"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\"/>");
                    }
                    result.Append("<label for=\"isother\">附件</label></td>\r\n</tr>\r\n");
                    if (_dataRow3["Url"].ToString() == "")
                    {
                        result.Append("<tr id=\"contentcontainer\">");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["Url"].ToString() != "")
                    {
                        result.Append("<tr id=\"contentcontainer\" style=\"display:none\">");
                    }
                    result.Append("\r\n<td colspan=\"3\"><textarea id=\"content\" name=\"content\" class=\"content\">");
                    result.Append(HtmlEncode4());
                    result.Append("</textarea></td>\r\n</tr>\r\n");
                    if (_dataRow3["Url"].ToString() != "")
                    {
                        result.Append("<tr id=\"url\">");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["Url"].ToString() == "")
                    {
                        result.Append("<tr id=\"url\" style=\"display:none\">");
                    }
                    result.Append("\r\n<td>跳转网址:</td><td colspan=\"2\"><input name=\"url\" maxlength=\"255\" value=\"");
                    result.Append(HtmlEncode5());
                    result.Append("\" class=\"title\"/></td></tr>\r\n");
                    // The WAP URL row is visible only when WapUrl is stored, independent of the
                    // selected type.
                    if (_dataRow3["WapUrl"].ToString() != "")
                    {
                        result.Append("<tr id=\"wapurl\">");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["WapUrl"].ToString() == "")
                    {
                        result.Append("<tr id=\"wapurl\" style=\"display:none\">");
                    }
                    result.Append("\r\n<td>WAP跳转网址:</td><td colspan=\"2\"><input name=\"wapurl\" maxlength=\"255\" value=\"");
                    result.Append(HtmlEncode6());
                    result.Append("\" class=\"title\"/></td></tr>\r\n<tr>\r\n<td>更新时间:</td>\r\n<td><input name=\"updatedate\" maxlength=\"50\" value=\"");
                    // The update date is prefilled with the server's current time rather than the
                    // stored UpdateDate, so saving without editing it stamps the save time.
                    result.Append(System.DateTime.Now.ToString());
                    result.Append("\" class=\"textbox\"/></td>\r\n<td rowspan=\"9\">\r\n<div id=\"imageurlcontainer\">\r\n");
                    // The preview and its locate and clear links appear only when an ImageUrl is
                    // stored; the preview uses the RealImageUrl column.
                    if (_dataRow3["ImageUrl"].ToString() != "")
                    {
                        result.Append("<a href=\"");
                        result.Append(_dataRow3["RealImageUrl"].ToString());
                        result.Append("\" target=\"_blank\"/><img src=\"");
                        result.Append(_dataRow3["RealImageUrl"].ToString());
                        result.Append("\" class=\"smallimage\"/></a><br/><a href=\"#\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1,true);return false;\">定位到图片</a>/<a href=\"#\" onclick=\"ClearImagePath($('imageurl'));return false;\">清空图片</a>");
                    }
                    result.Append("\r\n</div>\r\n</td>\r\n</tr>\r\n<tr><td>来源:</td><td><input name=\"source\" maxlength=\"50\" value=\"");
                    result.Append(HtmlEncode7());
                    result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>作者:</td><td><input name=\"author\" maxlength=\"50\" value=\"");
                    result.Append(HtmlEncode8());
                    result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">摘要:</td><td><textarea name=\"summary\" class=\"summary\">");
                    result.Append(HtmlEncode9());
                    result.Append("</textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"");
                    result.Append(HtmlEncode10());
                    result.Append("\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\"");
                    result.Append(HtmlEncode11());
                    result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"100\" value=\"");
                    result.Append(HtmlEncode12());
                    result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\">");
                    result.Append(HtmlEncode13());
                    result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\">");
                    result.Append(HtmlEncode14());
                    result.Append("</textarea></td></tr>\r\n<tr>\r\n<td></td>\r\n<td>");
                    // The save button needs account 10001, site manager status, or permission
                    // value 2 on the channel. Without it, only the return link remains, and since
                    // the form has no submit button it cannot be posted.
                    if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) || LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataRow3["ChannelID"]), (int)CurrentContext.GetSession("adminserveraccountid"), (byte)2))
                    {
                        result.Append("<button type=\"submit\">保存修改</button>");
                        // The publish button from DataRow5 and the new-article link are offered
                        // only for an article that is not deleted, is checked and has passed.
                        if (!Convert.ToBool(_dataRow3["IsDeleted"]) && Convert.ToBool(_dataRow3["IsChecked"]) && Convert.ToBool(_dataRow3["IsPassed"]))
                        {
                            DataRow5(result);
                            result.Append("&nbsp;&nbsp;<a href=\"addarticle.ashx?siteid=");
                            result.Append(QueryStringsiteid);
                            result.Append("&channelid=");
                            result.Append(_dataRow3["ChannelID"].ToString());
                            result.Append("&backurl=");
                            // Passes the received back URL on to the new article page, URL-encoded
                            // once more.
                            result.Append(UrlEncode1());
                            result.Append("\" target=\"_self\">新建文章</a>");
                        }
                        result.Append("&nbsp;&nbsp;");
                    }
                    result.Append("<a href=\"");
                    // The return link uses the filtered back URL, attribute-encoded for the href.
                    result.Append(HttpUtility.HtmlAttributeEncode(GetBackUrl()));
                    result.Append("\" target=\"_self\">返回列表</a></td>\r\n<td></td>\r\n</tr>\r\n</table>\r\n</form>\r\n");
                }
                result.Append("\r\n\r\n");
                // The review layout is not wrapped in a form element and marks fields disabled or
                // readonly, so nothing on it posts back to this handler.
                if (!Convert.ToBool(_dataRow3["IsChecked"]))
                {
                    result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\"><h2>审核文章</h2></td>\r\n<td align=\"right\"><label>所在频道:</label>");
                    DataRow6(result);
                    result.Append("</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n");
                    if (_dataRow3["NoPassedReason"].ToString() != "")
                    {
                        result.Append("<div class=\"backdraftedreason\"><label>退稿原因:</label><span>");
                        result.Append(HtmlEncode16());
                        result.Append("</span></div>");
                    }
                    result.Append("\r\n<table class=\"edit\">\r\n<tr>\r\n<td width=\"80\">\r\n<select name=\"type\" disabled=\"disabled\" onchange=\"ChangeArticleType(this)\">\r\n");
                    if (_dataRow3["Url"].ToString() == "")
                    {
                        result.Append("\r\n<option value=\"1\" selected=\"selected\">内容</option><option value=\"2\">外部链接</option>\r\n");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["Url"].ToString() != "")
                    {
                        result.Append("\r\n<option value=\"1\">内容</option><option value=\"2\" selected=\"selected\">外部链接</option>\r\n");
                    }
                    result.Append("\r\n</select>\r\n</td>\r\n<td><input name=\"title\" maxlength=\"50\" value=\"");
                    result.Append(HtmlEncode17());
                    result.Append("\" readonly=\"readonly\" class=\"title\"/></td>\r\n<td width=\"160\" align=\"center\">");
                    if (Convert.ToBool(_dataRow3["IsImage"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\" checked=\"checked\" disabled=\"disabled\"/>");
                    }
                    if (!Convert.ToBool(_dataRow3["IsImage"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isimage\" name=\"isimage\" value=\"true\" disabled=\"disabled\"/>");
                    }
                    result.Append("<label for=\"isimage\">图片</label>");
                    if (Convert.ToBool(_dataRow3["IsMedia"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\" checked=\"checked\" disabled=\"disabled\"/>");
                    }
                    if (!Convert.ToBool(_dataRow3["IsMedia"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"ismedia\" name=\"ismedia\" value=\"true\" disabled=\"disabled\"/>");
                    }
                    result.Append("<label for=\"ismedia\">音视频</label>");
                    if (Convert.ToBool(_dataRow3["IsOther"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\" checked=\"checked\" disabled=\"disabled\"/>");
                    }
                    if (!Convert.ToBool(_dataRow3["IsOther"]))
                    {
                        result.Append("<input type=\"checkbox\" id=\"isother\" name=\"isother\" value=\"true\" disabled=\"disabled\"/>");
                    }
                    result.Append("<label for=\"isother\">附件</label></td>\r\n</tr>\r\n");
                    if (_dataRow3["Url"].ToString() == "")
                    {
                        result.Append("<tr id=\"contentcontainer\">");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["Url"].ToString() != "")
                    {
                        result.Append("<tr id=\"contentcontainer\" style=\"display:none\">");
                    }
                    result.Append("\r\n<td colspan=\"3\"><textarea id=\"content\" name=\"content\" disabled=\"disabled\" class=\"content\">");
                    result.Append(HtmlEncode18());
                    result.Append("</textarea></td>\r\n</tr>\r\n");
                    if (_dataRow3["Url"].ToString() != "")
                    {
                        result.Append("<tr id=\"url\">");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["Url"].ToString() == "")
                    {
                        result.Append("<tr id=\"url\" style=\"display:none\">");
                    }
                    result.Append("\r\n<td>跳转网址:</td><td colspan=\"2\"><input name=\"url\" maxlength=\"255\" value=\"");
                    result.Append(HtmlEncode19());
                    result.Append("\" readonly=\"readonly\" class=\"title\"/></td></tr>\r\n");
                    if (_dataRow3["WapUrl"].ToString() != "")
                    {
                        result.Append("<tr id=\"wapurl\">");
                    }
                    result.Append("\r\n");
                    if (_dataRow3["WapUrl"].ToString() == "")
                    {
                        result.Append("<tr id=\"wapurl\" style=\"display:none\">");
                    }
                    result.Append("\r\n<td>WAP跳转网址:</td><td colspan=\"2\"><input name=\"wapurl\" maxlength=\"255\" value=\"");
                    result.Append(HtmlEncode20());
                    result.Append("\" readonly=\"readonly\" class=\"title\"/></td></tr>\r\n<tr>\r\n<td>更新时间:</td>\r\n<td><input name=\"updatedate\" maxlength=\"50\" value=\"");
                    // Unlike the editable form, the review layout shows the stored UpdateDate.
                    result.Append(_dataRow3["UpdateDate"].ToString());
                    result.Append("\" readonly=\"readonly\" class=\"textbox\"/></td>\r\n<td rowspan=\"9\">\r\n<div id=\"imageurlcontainer\">\r\n");
                    if (_dataRow3["ImageUrl"].ToString() != "")
                    {
                        result.Append("<a href=\"");
                        result.Append(_dataRow3["RealImageUrl"].ToString());
                        // The current server time is appended as a query after the image URL, so
                        // each render requests a different URL for the preview image.
                        result.Append("?");
                        result.Append(System.DateTime.Now.ToString());
                        result.Append("\" target=\"_blank\"><img src=\"");
                        result.Append(_dataRow3["RealImageUrl"].ToString());
                        result.Append("?");
                        result.Append(System.DateTime.Now.ToString());
                        result.Append("\" class=\"smallimage\"/></a><br/><a href=\"#\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1,true);return false;\">定位到图片</a>");
                    }
                    result.Append("\r\n</div>\r\n</td>\r\n</tr>\r\n<tr><td>来源:</td><td><input name=\"source\" maxlength=\"50\" value=\"");
                    result.Append(HtmlEncode21());
                    result.Append("\" readonly=\"readonly\" class=\"textbox\"/></td></tr>\r\n<tr><td>作者:</td><td><input name=\"author\" maxlength=\"50\" value=\"");
                    result.Append(HtmlEncode22());
                    result.Append("\" readonly=\"readonly\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">摘要:</td><td><textarea name=\"summary\" readonly=\"readonly\" class=\"summary\">");
                    result.Append(HtmlEncode23());
                    result.Append("</textarea></td></tr>\r\n<tr><td>封面图片:</td><td><input id=\"imageurl\" name=\"imageurl\" maxlength=\"150\" value=\"");
                    result.Append(HtmlEncode24());
                    result.Append("\" readonly=\"readonly\" class=\"textbox\"/><button type=\"button\" disabled=\"disabled\" onclick=\"SelectImagePath($('imageurl'),DefaultMaxImageWidth,DefaultMaxImageHeight,1)\">选择</button></td></tr>\r\n<tr><td>标签:</td><td><input name=\"tags\" maxlength=\"100\" value=\"");
                    result.Append(HtmlEncode25());
                    result.Append("\" readonly=\"readonly\" class=\"textbox\"/></td></tr>\r\n<tr><td>SEO标题:</td><td><input name=\"seotitle\" maxlength=\"100\" value=\"");
                    result.Append(HtmlEncode26());
                    result.Append("\" class=\"textbox\"/></td></tr>\r\n<tr><td valign=\"top\">SEO关键字:</td><td><textarea name=\"seokeywords\">");
                    result.Append(HtmlEncode27());
                    result.Append("</textarea></td></tr>\r\n<tr><td valign=\"top\">SEO描述:</td><td><textarea name=\"seodescription\">");
                    result.Append(HtmlEncode28());
                    result.Append("</textarea></td></tr>\r\n</table>\r\n");
                }
                // Both layouts end with the rich-text editor bound to the textarea with id
                // "content".
                result.Append("\r\n\r\n<script type=\"text/javascript\">\r\nvar editor = new baidu.editor.ui.Editor();\r\neditor.render(\"content\");\r\n</script>\r\n");
                _dataRow3.Table.Dispose();
                _dataRow3 = null;
            }
        }

        /// <summary>
        /// Writes the channel's full name as a link to that channel's article list. If the channel
        /// is not found, the label is left empty.
        /// </summary>
        private void DataRow4(StringBuilder result)
        {
            _dataRow4 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataRow3["ChannelID"]));

            if (_dataRow4 != null)
            {
                result.Append("<a href=\"listarticle.ashx?siteid=");
                result.Append(QueryStringsiteid);
                result.Append("&channelid=");
                result.Append(_dataRow4["ID"].ToString());
                result.Append("\" target=\"_self\">");
                result.Append(HtmlEncode1());
                result.Append("</a>");

                _dataRow4.Table.Dispose();
                _dataRow4 = null;
            }
        }

        /// <summary>
        /// Reads the channel row, so it must run while DataRow4 still holds it.
        /// </summary>
        private string HtmlEncode1()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow4["FullName"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// Each helper from here to HtmlEncode14 HTML-encodes one column of the article row. Quotes
        /// and angle brackets in stored text are therefore emitted as entities inside the attribute
        /// or textarea they fill.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["NoPassedReason"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode3()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Title"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// Stored HTML content is encoded so the textarea shows it as text; the browser decodes the
        /// entities back into the field's value, which the editor then loads.
        /// </summary>
        private string HtmlEncode4()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Content"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// Fills the jump URL input; it is written even when the row is hidden, so switching the
        /// type back to link shows the stored value.
        /// </summary>
        private string HtmlEncode5()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Url"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode6()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["WapUrl"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode7()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Source"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode8()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Author"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode9()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Summary"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// The stored ImageUrl, not RealImageUrl, fills the readonly input, so saving posts back
        /// the stored form of the path.
        /// </summary>
        private string HtmlEncode10()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["ImageUrl"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode11()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Tags"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode12()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["SeoTitle"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode13()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["SeoKeywords"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode14()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["SeoDescription"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// Offers the save-and-publish button only when the channel's IsCheck is false and the
        /// account is 10001, a site manager, or holds permission value 4 on that channel.
        /// </summary>
        private void DataRow5(StringBuilder result)
        {
            _dataRow5 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataRow3["ChannelID"]));

            if (_dataRow5 != null)
            {
                if (!Convert.ToBool(_dataRow5["IsCheck"]))
                {
                    if ((int)CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) || LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataRow5["ID"]), (int)CurrentContext.GetSession("adminserveraccountid"), (byte)4))
                    {
                        // The button rewrites the form action to updateandpublisharticle before
                        // the normal submit, so the same fields reach the other case in Control3.
                        result.Append("<button type=\"submit\" onclick=\"document.article.action='");
                        result.Append(__actionUrl);
                        result.Append("=updateandpublisharticle'\">保存并发布</button>");
                    }
                }

                _dataRow5.Table.Dispose();
                _dataRow5 = null;
            }
        }

        /// <summary>
        /// A null back URL appends nothing to the builder, so the link carries an empty backurl
        /// parameter.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(QueryStringbackurl);

            return HttpUtility.UrlEncode(tempResult.ToString());
        }

        private string GetBackUrl()
        {
            string url = QueryStringbackurl ?? "";
            int colon = url.IndexOf(':');
            int separator = url.IndexOfAny(new char[] { '/', '?', '#' });
            if (colon > -1 && (separator < 0 || colon < separator))
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return "listarticle.ashx?siteid=" + QueryStringsiteid;
                }
            }
            return url;
        }

        /// <summary>
        /// In the review layout the channel name is shown as plain text, without a link.
        /// </summary>
        private void DataRow6(StringBuilder result)
        {
            _dataRow6 = LordaTor.CMS.BLL.Utility.GetSimpleChannel(int.Parse(QueryStringsiteid), System.Convert.ToInt32(_dataRow3["ChannelID"]));

            if (_dataRow6 != null)
            {
                result.Append(HtmlEncode15());

                _dataRow6.Table.Dispose();
                _dataRow6 = null;
            }
        }

        /// <summary>
        /// Reads the channel row, so it must run while DataRow6 still holds it.
        /// </summary>
        private string HtmlEncode15()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow6["FullName"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// The helpers from here to the end mirror HtmlEncode2 to HtmlEncode14 for the review
        /// layout, each encoding the same article column as its counterpart.
        /// </summary>
        private string HtmlEncode16()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["NoPassedReason"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode17()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Title"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode18()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Content"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode19()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Url"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode20()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["WapUrl"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode21()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Source"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode22()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Author"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode23()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Summary"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// Like HtmlEncode10, shows the stored ImageUrl rather than the preview's RealImageUrl.
        /// </summary>
        private string HtmlEncode24()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["ImageUrl"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode25()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["Tags"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode26()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["SeoTitle"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        private string HtmlEncode27()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["SeoKeywords"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }

        /// <summary>
        /// Last column of the review layout; it still reads the article row, so DataRow3 must call
        /// it before releasing that row.
        /// </summary>
        private string HtmlEncode28()
        {
            StringBuilder tempResult = new StringBuilder();
            tempResult.Append(_dataRow3["SeoDescription"].ToString());

            return HttpUtility.HtmlEncode(tempResult.ToString());
        }
        #endregion
    }
}
