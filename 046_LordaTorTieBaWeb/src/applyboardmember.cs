/*
 * Builds the HTML page where a user applies to become a member of the board named by the boardid
 * query value, either as a live response or as a static file. Load runs three stages in order into
 * the shared Result buffer. Control1 sets up application-wide server URLs, checks site and board
 * state, restores the sign-in from a cookie, and redirects to closedialog.ashx when the board is
 * unusable or the user already manages or belongs to it. Control4 then submits the application
 * when the posted action asks for it. DataRow5 renders a login prompt, the form or a success note,
 * reading the outcome from _actionResult and _message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.TieBa.BLL;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.Web
{
	public class applyboardmember : IDisposable
	{
		//初始化变量
		public String QueryStringboardid = null;

		/// <summary>
		/// Only the value "applyboardmember" makes Control4 submit an application.
		/// </summary>
		public String QueryString_action = null;

		/// <summary>
		/// Posted content values, joined with commas before submission.
		/// </summary>
		public String[] Formcontent = null;

        /// <summary>
        /// Reused across calls; Load empties it before rendering.
        /// </summary>
        public StringBuilder Result = new StringBuilder(1878);

        private String _physicalApplicationPath;

        private String _directoryPath;

        private Boolean _isStaticMode;

        private String _generateFileExtension;

        /// <summary>
        /// Handler URL ending in "_action", to which the form appends "=applyboardmember"; e.g.
        /// directory "/t/" and boardid 5 give "/t/applyboardmember.ashx?boardid=5&amp;_action".
        /// </summary>
        private String __actionUrl;

        private DataRow _dataRow1 = null;

        private DataRow _dataRow2 = null;

        private DataRow _dataRow3 = null;

        private DataRow _dataRow4 = null;

        private DataRow _dataRow5 = null;

        private String _backUrl;

        /// <summary>
        /// True only after ApplyBoardMember succeeds in this request; it chooses between the form
        /// and the success message.
        /// </summary>
        private Boolean _actionResult = false;

        /// <summary>
        /// Filled through ref by ApplyBoardMember and shown in a dialog when submission did not
        /// succeed.
        /// </summary>
        private String _message = null;

        public applyboardmember(String physicalApplicationPath, String directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }

        ~applyboardmember()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes tables behind board rows still held, which only happens when rendering stopped
        /// before DataRow2 or DataRow5 could dispose and clear them itself.
        /// </summary>
        protected virtual void Dispose(Boolean isDisposing)
        {
            if (this._dataRow2 != null)
            {
                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }

            if (this._dataRow5 != null)
            {
                this._dataRow5.Table.Dispose();
                this._dataRow5 = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }

        public StringBuilder GenerateStaticPage(out String fileName, String extension)
        {
            this._isStaticMode = true;
            this._generateFileExtension = extension;
            this.Load();
            // The static file name follows GetUrl, e.g. boardid 5 and extension ".html" give
            // "applyboardmemberboardid5.html".
            fileName = this.GetUrl(null, null);
            return this.Result;
        }

        private void Load()
        {
            this.__actionUrl = this.GetBaseUrl("_action") + "_action";
            StringBuilder result = this.Result;
            // Clearing first keeps a second call from appending to the previous page.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            // Control1 must run first: it loads the server URLs, restores the session and rejects
            // invalid boards before submission and rendering read them.
            this.Control1(result);
            result.Append("\r\n");
            this.Control4(result);
            result.Append("\r\n");
            this.DataRow5(result);
        }

        private String GetBaseUrl(String key)
        {
            String url = this._directoryPath + "applyboardmember.ashx?";
            // The "boardid" key is skipped so a caller supplying its own board id does not get it
            // twice.
            if (key != "boardid" && !String.IsNullOrEmpty(this.QueryStringboardid))
            {
                url = url + "boardid=" + this.QueryStringboardid + "&";
            }

            return url;
        }

        private String GetUrl(String key, String value)
        {
            // Static names join the id without separators, e.g. "applyboardmember" + "boardid" +
            // "5" + extension.
            if (this._isStaticMode)
            {
                String url = "applyboardmember";
                if (key == "boardid")
                {
                    url = url + "boardid" + value;
                }
                else if (!String.IsNullOrEmpty(this.QueryStringboardid))
                {
                    url = url + "boardid" + this.QueryStringboardid;
                }

                url = url + this._generateFileExtension;
                return url;
            }

            String nonStaticUrl = "applyboardmember.ashx?";
            if (key == "boardid")
            {
                nonStaticUrl = nonStaticUrl + "boardid=" + value;
            }
            else if (!String.IsNullOrEmpty(this.QueryStringboardid))
            {
                nonStaticUrl = nonStaticUrl + "boardid=" + this.QueryStringboardid;
            }

            return nonStaticUrl;
        }

		private void Control1(StringBuilder result)
		{
			this.Control2(result);
			result.Append("\r\n");
			this.Control3(result);
			result.Append("\r\n");
			// Redirect ends the response, so a missing or blank id never reaches Int32.Parse in
			// DataRow2.
			if(QueryStringboardid == null)
			{
				HttpContext.Current.Response.Redirect("closedialog.ashx");
			}else
			if(QueryStringboardid.Trim() == ""){
				HttpContext.Current.Response.Redirect("closedialog.ashx");
			
			}
			result.Append("\r\n");
			this.DataRow2(result);
		}

		private void Control2(StringBuilder result)
		{
			result.Append("\r\n");
			this.DataRow1(result);
			result.Append("\r\n");
			// Setup runs only while "htiebaurl" is unset; it is stored last, so a failure partway
			// leaves it unset and the setup is retried on the next request.
			if(CurrentContext.GetApplication("htiebaurl") == null)
			{
				String htiebaurl = HttpContext.Current.Request.Url.AbsoluteUri;
				if(htiebaurl.IndexOf('?') > -1)htiebaurl = htiebaurl.Substring(0,htiebaurl.IndexOf('?'));
				htiebaurl = htiebaurl.Substring(0,htiebaurl.LastIndexOf('/')+1);
				XmlDocument configDocument = ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("adminserverurl") == null)
					{
						String applicationServerUrl = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(applicationServerUrl == "")
						{
							applicationServerUrl = htiebaurl;
						}else if(applicationServerUrl[0] == '/')
						{
							String host = htiebaurl.Substring(htiebaurl.IndexOf("://")+3);
							applicationServerUrl = htiebaurl.Substring(0,htiebaurl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+applicationServerUrl;
						}else if(applicationServerUrl.IndexOf("://")<0)
						{
							applicationServerUrl = htiebaurl+applicationServerUrl;
						}
						HttpContext.Current.Application["adminserverurl"] = applicationServerUrl;
						HttpContext.Current.Application["adminserverkey"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					// The next-client URL is loaded whenever it is missing, even if the server URL
					// was already cached.
					HttpContext.Current.Application["adminservernextclienturl"] = configDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;				}


				if(CurrentContext.GetApplication("userservernextclienturl") == null)
				{
					if(CurrentContext.GetApplication("userserverurl") == null)
					{
						// The user server URL is resolved by the same rules as the admin server.
						String applicationServerUrl = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(applicationServerUrl == "")
						{
							applicationServerUrl = htiebaurl;
						}else if(applicationServerUrl[0] == '/')
						{
							String host = htiebaurl.Substring(htiebaurl.IndexOf("://")+3);
							applicationServerUrl = htiebaurl.Substring(0,htiebaurl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+applicationServerUrl;
						}else if(applicationServerUrl.IndexOf("://")<0)
						{
							applicationServerUrl = htiebaurl+applicationServerUrl;
						}
						HttpContext.Current.Application["userserverurl"] = applicationServerUrl;
						HttpContext.Current.Application["userserverkey"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"] = configDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;				}
				if(CurrentContext.GetApplication("advertisementserverurl") == null)
				{
					// The advertisement server takes only a URL, resolved by the same rules.
					String applicationServerUrl = configDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(applicationServerUrl == "")
					{
						applicationServerUrl = htiebaurl;
					}else if(applicationServerUrl[0] == '/')
					{
						String host = htiebaurl.Substring(htiebaurl.IndexOf("://")+3);
						applicationServerUrl = htiebaurl.Substring(0,htiebaurl.IndexOf("://")+3)+host.Substring(0,host.IndexOf('/'))+applicationServerUrl;
					}else if(applicationServerUrl.IndexOf("://")<0)
					{
						applicationServerUrl = htiebaurl+applicationServerUrl;
					}
					HttpContext.Current.Application["advertisementserverurl"] = applicationServerUrl;
				}
				HttpContext.Current.Application["htiebaurl"]= htiebaurl;
			}
		}

		private void DataRow1(StringBuilder result)
		{
			// When the site settings say IsOpened is false, the close reason is written and the
			// response is ended.
			this._dataRow1 = Utility.GetSetting();
			if(_dataRow1 != null)
			{
				result.Append("\r\n");
				if(!Convert.ToBool(_dataRow1["IsOpened"]))
				{
					result.Append("\r\n<p>\r\n");
					// The reason is HTML-encoded before line breaks become <br/>, so stored markup
					// is shown as text.
					result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));
					HttpContext.Current.Response.End();
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				this._dataRow1 = null;
			}
		}
		private void Control3(StringBuilder result)
		{
			// Restores sign-in when the session has no account id but the cookie holds data. The
			// data is decrypted with the user server key and vector, re-encrypted with the current
			// time appended, and sent to the user server's relogin action with a 10-second
			// timeout.
			if(CurrentContext.GetSession("userserveraccountid")==null && CurrentContext.GetCookie("userserveraccount","data")!=null)
			{
				try
				{
					String data = Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount","data"),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"));
					String resultData = Security.AESEncrypt(data+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"),true);
					String userServerResult = Http.Request(CurrentContext.GetApplicationString("userserverurl")+"login.ashx?_action=relogin&data="+resultData,10000,Encoding.UTF8);
					if(userServerResult != "")
					{
						// A non-empty reply is parsed as the account id; the name is the first
						// comma-separated field of the decrypted data.
						HttpContext.Current.Session["userserveraccountid"] = Int32.Parse(userServerResult);
						HttpContext.Current.Session["userserveraccountname"] = data.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
					}else{
						// An empty reply sends back an empty userserveraccount cookie, so the
						// stored data is not reused.
						HttpCookie userServerCookie = new HttpCookie("userserveraccount");
						userServerCookie.Path=HttpContext.Current.Request.ApplicationPath;
						userServerCookie.Expires=System.DateTime.Now.AddDays(1);
						userServerCookie.HttpOnly = true;
						HttpContext.Current.Response.Cookies.Add(userServerCookie);
					}
				
				}catch
				{
					// Any failure in decrypting, requesting or parsing takes the same
					// cookie-clearing path.
					HttpCookie userServerCookie = new HttpCookie("userserveraccount");
					userServerCookie.Path=HttpContext.Current.Request.ApplicationPath;
					userServerCookie.Expires=System.DateTime.Now.AddDays(1);
					userServerCookie.HttpOnly = true;
					HttpContext.Current.Response.Cookies.Add(userServerCookie);
				}
			}			result.Append("\r\n");
			
			// The boards the signed-in user may manage are cached in the session; signed-out
			// sessions get null.
			if(CurrentContext.GetSession("userserveraccountid")!=null){
				Int32[] enableManageBoardIDs = Utility.GetEnableManageBoardIDs((Int32)CurrentContext.GetSession("userserveraccountid"));
				HttpContext.Current.Session["enablemanageboardids"] = enableManageBoardIDs;

				
			}else{
				HttpContext.Current.Session["enablemanageboardids"] = null;
			}
		}

		private void DataRow2(StringBuilder result)
		{
			this._dataRow2 = Utility.GetBoard(Int32.Parse(QueryStringboardid));
			if(_dataRow2 != null)
			{
				result.Append("\r\n");
				result.Append("\r\n");
				// A board that has not passed or is closed cannot be applied to.
				if(!Convert.ToBool(_dataRow2["IsPassed"]) || !Convert.ToBool(_dataRow2["IsOpened"]))
				{
					HttpContext.Current.Response.Redirect("closedialog.ashx");
				}
				result.Append("\r\n");
				// Existing manager and member records can only be checked for a signed-in user.
				if(CurrentContext.GetSession("userserveraccountid")!= null)
				{
					result.Append("\r\n");
					this.DataRow3(result);
					result.Append("\r\n");
					this.DataRow4(result);
					result.Append("\r\n");
				}
				result.Append("\r\n");
				this._dataRow2.Table.Dispose();
				this._dataRow2 = null;
			}else
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				result.Append("\r\n");
			}
		}

		private void DataRow3(StringBuilder result)
		{
			// A user who already manages this board is sent to closedialog.ashx.
			this._dataRow3 = Utility.GetBoardManager(System.Convert.ToInt32(_dataRow2["ID"]),(Int32)CurrentContext.GetSession("userserveraccountid"));
			if(_dataRow3 != null)
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				result.Append("\r\n");
				this._dataRow3 = null;
			}
		}

		private void DataRow4(StringBuilder result)
		{
			// A user who is already a member is also sent away.
			this._dataRow4 = Utility.GetBoardMember(System.Convert.ToInt32(_dataRow2["ID"]),(Int32)CurrentContext.GetSession("userserveraccountid"));
			if(_dataRow4 != null)
			{
				result.Append("\r\n");
				HttpContext.Current.Response.Redirect("closedialog.ashx");
				result.Append("\r\n");
				this._dataRow4 = null;
			}
		}

		private void Control4(StringBuilder result)
		{
			result.Append("\r\n");
			// The application is submitted only on the posted action by a signed-in user.
			// Multiple content fields are joined with commas.
			if(QueryString_action == "applyboardmember" && CurrentContext.GetSession("userserveraccountid") != null)
			{
				// Board checks have already passed here; the outcome is left in _actionResult and
				// _message for DataRow5.
				this._actionResult = BLL.Action.ApplyBoardMember(ref this._message,Int32.Parse(QueryStringboardid),Text.Join(Formcontent,","),(Int32)CurrentContext.GetSession("userserveraccountid"),CurrentContext.GetSessionString("userserveraccountname"));
			}
		}

		private void DataRow5(StringBuilder result)
		{
			// The board is loaded again for its name; if it is missing, nothing is written.
			this._dataRow5 = Utility.GetBoard(Int32.Parse(QueryStringboardid));
			if(_dataRow5 != null)
			{
				result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<script type=\"text/javascript\" src=\"js/utility.js\"></script>\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n<div id=\"login\"> \r\n");
				// Visitors who are not signed in get only a login prompt.
				if(CurrentContext.GetSession("userserveraccountid")== null)
				{
					result.Append("\r\n<p class=\"tip\">\r\n您需要先登录才能申请会员<br/>");
					this.Control5(result);
					result.Append("\r\n</p>\r\n");
				}
				result.Append("\r\n");
				if(CurrentContext.GetSession("userserveraccountid")!= null)
				{
					result.Append("\r\n");
					if(!this._actionResult)
					{
						// The form posts to __actionUrl + "=applyboardmember", so the next request
						// triggers Control4; onsubmit calls CheckApplyBoardMember from the
						// included scripts.
						result.Append("\r\n<form name=\"applyboardmember\" method=\"post\" action=\"");
						result.Append(this.__actionUrl);
						result.Append("=applyboardmember\" onsubmit=\"return CheckApplyBoardMember();\">\r\n<table border=\"0\" cellpadding=\"4\" cellspacing=\"0\" width=\"100%\">\r\n<tbody>\r\n<tr><td>您正在申请成为\"");
						result.Append(this.HtmlEncode1());
						result.Append("吧\"的会员<br/><b>请填写申请附言</b>(不超过100个字符)</td></tr>\r\n<tr><td><textarea name=\"content\" style=\"width:350px;height:90px;\"></textarea></td></tr>\r\n<tr><td><input name=\"submit\" value=\"提交申请\" type=\"submit\"></td></tr>\r\n</tbody>\r\n</table>\r\n</form>\r\n");
					}
					result.Append("\r\n");
					if(this._actionResult)
					{
						result.Append("\r\n<div id=\"message\">\r\n提示:您的申请已经提交系统审核<br/>审核通过后即可成为 <font color=\"red\">");
						result.Append(this.HtmlEncode2());
						result.Append("吧</font> 的会员\r\n</div>\r\n");
					}
					result.Append("\r\n");
				}
				result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
				// A failure message is JavaScript-string-encoded and placed in a script after
				// </html> that calls ShowMessageDialog.
				if(!this._actionResult && !String.IsNullOrEmpty(this._message))
				{
					result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
					result.Append(HttpUtility.JavaScriptStringEncode(this._message));
					result.Append("\");</script>\r\n");
				}
				result.Append("\r\n");
				this._dataRow5.Table.Dispose();
				this._dataRow5 = null;
			}
		}

		private void Control5(StringBuilder result)
		{
			result.Append("点此<a href=\"");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("login.ashx?backurl=");
			// The login link carries this board's encoded topic-list URL as backurl; the
			// registration link has an empty one.
			result.Append(this.UrlEncode1());
			result.Append("\" target=\"_top\">登录</a>\r\n（若您还没有账号,请点此<a href=\"");
			result.Append(CurrentContext.GetApplicationString("userserverurl"));
			result.Append("registeraccount.ashx?backurl=\" target=\"_top\">注册</a>）");
		}

		private String UrlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(CurrentContext.GetApplicationString("htiebaurl"));
			result.Append("listtopic.ashx?boardid=");
			result.Append(QueryStringboardid);
			return HttpUtility.UrlEncode(result.ToString());
		}

		private String HtmlEncode1()
		{
			StringBuilder result = new StringBuilder();
			result.Append(this._dataRow5["BoardName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}

		private String HtmlEncode2()
		{
			StringBuilder result = new StringBuilder();
			result.Append(this._dataRow5["BoardName"].ToString());
			return System.Web.HttpUtility.HtmlEncode(result.ToString());
		}
    }
}
