/*
 * Renders the moderator page that lists replies still awaiting approval (IsPassed false, Floor
 * above 1) in the boards the signed-in user may manage, and applies pass, unpass, open, close or
 * delete actions requested through the query string or posted checkboxes. The caller fills the
 * public QueryString and Formid fields, then calls GenerateActivePage or GenerateStaticPage, and
 * both run Load. Load calls its steps in a fixed order: cache server URLs in application state,
 * make sure a user is in session and store their manageable board IDs there, run the requested
 * action, then write the head, account bar, paged reply list and the action message. The paging
 * helpers share the current page of rows, the row index and the sort state through private fields.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.TieBa.BLL;
using LordaTor.WebUtility;

namespace LordaTor.TieBa.Web.user {
	/// <summary>
	/// Disposable so that a paging result or a board or topic row still held when rendering stops
	/// early can be released; normal rendering frees each one as soon as it has been written.
	/// </summary>
	public class checkreply : IDisposable {
		/// <summary>
		/// Reused on every call: Load empties it first, and both Generate methods return this same
		/// instance rather than a copy.
		/// </summary>
		public System.Text.StringBuilder	Result	= new System.Text.StringBuilder( 11861 );
		/// <summary>
		/// Chooses the branch in Control3; any value that matches no case leaves the page unchanged
		/// apart from rendering.
		/// </summary>
		public string	QueryString_action;
		/// <summary>
		/// Single reply id, read with Int32.Parse, so it must be a decimal integer whenever an
		/// action uses it.
		/// </summary>
		public string	QueryString_id;
		/// <summary>
		/// Raw sort text from the request; BeginSelectPaging1 checks it against the column list
		/// before use, and GetBaseUrl and GetUrl copy it into links.
		/// </summary>
		public string	QueryStringselectpaging1order;
		/// <summary>
		/// Page number read with int.Parse; a negative number asks BeginSelectPaging1 for a random
		/// page.
		/// </summary>
		public string	QueryStringselectpaging1pageno;
		/// <summary>
		/// Posted ids of the checked "id" checkboxes, used by the batch actions when QueryString_id
		/// is null.
		/// </summary>
		public string[]	Formid;

		private string	_physicalApplicationPath;
		private string	_directoryPath;
		/// <summary>
		/// Selects file-name links (true) or query-string links (false) in GetUrl.
		/// </summary>
		private bool	_isStaticMode;
		private string	_generateFileExtension;
		/// <summary>
		/// Base URL of this page with its order and page parameters, used to build the back URL
		/// given to the login and account pages.
		/// </summary>
		private string	_Url;
		/// <summary>
		/// Base URL followed by "_action", so appending "=passreply" gives a complete action
		/// parameter.
		/// </summary>
		private string	__actionUrl;
		/// <summary>
		/// Taken from the pool in the constructor and used for both the count query and the paging
		/// query.
		/// </summary>
		private Connection	_connectionhailitieba;
		private DataRow		_dataRow1;
		/// <summary>
		/// Current page of reply rows; it is null before BeginSelectPaging1 and again after
		/// SelectPaging1 has written the list.
		/// </summary>
		private DataPaging	_selectPaging1;

		private string	_selectPaging1Order;
		private int		_selectPaging1PagingNo1BeginNo;
		private int		_selectPaging1PagingNo1EndNo;
		private int		_selectPaging1PagingNo1PL1No;
		private int		_selectPaging1PagingNo1PR1No;
		/// <summary>
		/// Lower-cased column of the first order term, compared with "author", "topicid", "boardid"
		/// and "id" to mark the active sort link.
		/// </summary>
		private string	_selectPaging1OrderColumnName;
		private bool	_selectPaging1OrderIsAsc;
		/// <summary>
		/// Index into the current page's rows, shared with the row and lookup helpers while the
		/// list is written.
		/// </summary>
		private int		_selectPaging1Rows1RowIndex;
		private DataRow		_dataRow2;
		private DataRow		_dataRow3;
		/// <summary>
		/// Set when the "upload/" branch has written the image, so the plain branch after it is
		/// skipped; the two flags that follow do the same for media and links.
		/// </summary>
		private bool	_choose1IsBreak;
		private bool	_choose2IsBreak;
		private bool	_choose3IsBreak;
		private DateTime?	_dateFormat1;
		private int		_selectPaging1PagingNo2BeginNo;
		private int		_selectPaging1PagingNo2EndNo;
		private int		_selectPaging1PagingNo2PL1No;
		private int		_selectPaging1PagingNo2PR1No;
		/// <summary>
		/// True only when a BLL.Action call reports success; it decides whether _message goes into
		/// the page or into a dialog script.
		/// </summary>
		private bool	_actionResult;
		private string	_message;

		/// <summary>
		/// The connection is fetched here, so each instance is tied to one pooled connection for
		/// its lifetime.
		/// </summary>
		public checkreply( string physicalApplicationPath, string directoryPath ) {
			_physicalApplicationPath	= physicalApplicationPath;
			_directoryPath				= directoryPath;
			_connectionhailitieba		= ConnectionPool.GetConnection( "hailitieba" );
		}

		~checkreply() {
			Dispose( false );
		}

		/// <summary>
		/// Frees the same resources whether called from Dispose or from the finalizer, and nulls
		/// each field so a second call does nothing.
		/// </summary>
		protected virtual void Dispose( bool isDisposing ) {
			if( _selectPaging1 != null ) {
				_selectPaging1.Dispose();
				_selectPaging1	= null;
			}

			if( _dataRow2 != null ) {
				_dataRow2.Table.Dispose();
				_dataRow2	= null;
			}

			if( _dataRow3 != null ) {
				_dataRow3.Table.Dispose();
				_dataRow3	= null;
			}
		}

		public void Dispose() {
			Dispose( true );
			System.GC.SuppressFinalize( this );
		}

		public System.Text.StringBuilder GenerateActivePage() {
			_isStaticMode	= false;
			Load();
			return Result;
		}

		/// <summary>
		/// The file name is worked out after Load from the current order and page; for example,
		/// order "ID desc", page "2" and extension ".html" give
		/// "checkreplyselectpaging1orderID+descselectpaging1pageno2.html".
		/// </summary>
		public System.Text.StringBuilder GenerateStaticPage( out string fileName, string extension ) {
			_isStaticMode				= true;
			_generateFileExtension		= extension;
			Load();
			fileName	= GetUrl( null, null );
			return Result;
		}

		private void Load() {
			// With no order or page set, _Url is the directory path plus "checkreply.ashx?" and
			// __actionUrl is the same text followed by "_action".
			_Url			= GetBaseUrl( null );
			__actionUrl		= GetBaseUrl( "_action" ) + "_action";

			StringBuilder result	= Result;

			// Empties any output left from an earlier call on this instance.
			if( result.Length > 0 )
				result.Remove( 0, result.Length );

			// Order matters: Control2 reads the user server URL that Control1 caches, and Control3
			// and SelectPaging1 read the board IDs that Control2 puts into session.
			Control1( result );
			result.Append("\r\n");
			Control2( result );
			result.Append("\r\n");
			Control3( result );
			result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>控制面板");
			// Adds "_" and the site name to the title when a setting row exists.
			DataRow1( result );
			result.Append("</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"../images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"../admin/css/main.css\"/>\r\n<script src=\"../js/utility.js\"></script>\r\n<script src=\"js/main.js\"></script>\r\n</head>\r\n<body>\r\n");
			Control4( result );
			result.Append("\r\n<div class=\"tab\">\r\n<ul>\r\n<li class=\"first\"></li>\r\n<li><a href=\"index.ashx\" target=\"_self\">贴吧</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checktopic.ashx\" target=\"_self\">审核主题</a></li>\r\n<li class=\"divide\">|</li>\r\n<li class=\"focus\"><a href=\"checkreply.ashx\" target=\"_self\">审核回复</a></li>\r\n<li class=\"divide\">|</li>\r\n<li><a href=\"checkboardmember.ashx\">审核会员申请</a></li>\r\n</ul>\r\n</div>\r\n\r\n");
			SelectPaging1( result );
			result.Append("\r\n\r\n<div id=\"message\">\r\n");

			// A successful action's message is written inside the message div, while a failed one
			// with a message is written after the closing html tag as a dialog script.
			if( _actionResult && !string.IsNullOrEmpty( _message ) ) {
				result.Append("\r\n提示:");
				result.Append( _message );
				result.Append("\r\n");
			}

			result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");

			if( !_actionResult && !string.IsNullOrEmpty( _message ) ) {
				result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
				result.Append( _message );
				result.Append("\");</script>\r\n");
			}
		}

		/// <summary>
		/// Builds this page's URL and keeps the current order and page parameters, except the one
		/// named by key, ending in "?" or "&amp;" so a caller can append one more parameter. For
		/// example, order "ID desc" and page "3" with a null key give the directory path plus
		/// "checkreply.ashx?selectpaging1order=ID+desc&amp;selectpaging1pageno=3&amp;". Only the
		/// order value is URL-encoded.
		/// </summary>
		private string GetBaseUrl( string key ) {
			string	url		= _directoryPath + "checkreply.ashx?";
			bool	isFirst	= true;

			if( key != "selectpaging1order" && !string.IsNullOrEmpty( QueryStringselectpaging1order ) ) {
				isFirst	= false;
				url		+= "selectpaging1order=" + HttpUtility.UrlEncode( QueryStringselectpaging1order );
			}

			if( key != "selectpaging1pageno" && !string.IsNullOrEmpty( QueryStringselectpaging1pageno ) ) {
				if( isFirst ) {
					isFirst	= false;
					url		+= "selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
				else {
					url		+= "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
				}
			}

			// The trailing "&" goes in only after at least one parameter has been written;
			// otherwise the URL ends at "?".
			if( ! isFirst )
				url	+= "&";

			return url;
		}

		/// <summary>
		/// Returns a link to this page in which value replaces the parameter named by key and the
		/// other current parameter is kept. In static mode the names and values are simply joined
		/// into one file name with the extension added; otherwise a relative query string is built.
		/// For example, GetUrl("selectpaging1pageno", "2") with order "Author asc" gives
		/// "checkreply.ashx?selectpaging1order=Author+asc&amp;selectpaging1pageno=2", and with no
		/// key and no current values it gives "checkreply.ashx?".
		/// </summary>
		private string GetUrl( string key, string value ) {
			string url;

			if( _isStaticMode ) {
				url	= "checkreply";

				if( key == "selectpaging1order" )
					url	+= "selectpaging1order" + HttpUtility.UrlEncode( value );
				else
					if( ! string.IsNullOrEmpty( QueryStringselectpaging1order ) )
						url	+= "selectpaging1order" + HttpUtility.UrlEncode( QueryStringselectpaging1order );

				if( key == "selectpaging1pageno" )
					url	+= "selectpaging1pageno" + value;
				else
					if( ! string.IsNullOrEmpty( QueryStringselectpaging1pageno ) )
						url	+= "selectpaging1pageno" + QueryStringselectpaging1pageno;

				url	+= _generateFileExtension;
				return url;
			}

			url	= "checkreply.ashx?";

			bool	isFirst	= true;

			if( key == "selectpaging1order" ) {
				isFirst	= false;
				url		+= "selectpaging1order=" + HttpUtility.UrlEncode( value );
			}
			else
				if( ! string.IsNullOrEmpty( QueryStringselectpaging1order ) ) {
					isFirst	= false;
					url		+= "selectpaging1order=" + HttpUtility.UrlEncode( QueryStringselectpaging1order );
				}

			if( key == "selectpaging1pageno" ) {
				if( isFirst ) {
					isFirst	= false;
					url		+= "selectpaging1pageno=" + value;
				}
				else {
					url		+= "&selectpaging1pageno=" + value;
				}
			}
			else
				if( ! string.IsNullOrEmpty( QueryStringselectpaging1pageno ) ) {
					if( isFirst ) {
						isFirst	= false;
						url		+= "selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
					else {
						url		+= "&selectpaging1pageno=" + QueryStringselectpaging1pageno;
					}
				}

			return url;
		}

		/// <summary>
		/// Runs only while "htiebaurl" is missing from application state; it reads
		/// application.config once and caches the admin, user and advertisement server URLs
		/// together with their key and vector values.
		/// </summary>
		private void Control1( System.Text.StringBuilder result ) {
			if( CurrentContext.GetApplication( "htiebaurl" ) == null ) {
				// The request URL is cut at "?" and then just after its last "/", which leaves the
				// directory of this page; for a path ending in /user/checkreply.ashx, it ends in
				// /user/.
				string	thisUrl	= HttpContext.Current.Request.Url.AbsoluteUri;

				if( thisUrl.IndexOf('?') > -1 )
					thisUrl	= thisUrl.Substring( 0, thisUrl.IndexOf('?') );

				thisUrl	= thisUrl.Substring( 0, thisUrl.LastIndexOf('/') + 1 );

				XmlDocument	xmlConfig	= ConfigFile.Read( _physicalApplicationPath + "application.config" );

				// The key and vector are read only when the server URL is not cached yet, while
				// nextclienturl is read whenever it is missing.
				if( CurrentContext.GetApplication( "adminservernextclienturl" ) == null ) {
					if( CurrentContext.GetApplication( "adminserverurl" ) == null ) {
						// An empty serverurl means the parent of this directory, one starting with
						// "/" is joined to this request's scheme and host, one without "://" is
						// taken as relative to the parent directory, and any other value is used
						// as written.
						string	adminserverUrl	= xmlConfig.GetElementsByTagName( "adminserver" ).Item(0).Attributes["serverurl"].Value;

						if( adminserverUrl == "" )
							adminserverUrl	= thisUrl + "../";
						else
							if( adminserverUrl[0] == '/' ) {
								// hostPart is the text after "://", so its first "/" marks where
								// the host name ends.
								string	hostPart	= thisUrl.Substring( thisUrl.IndexOf("://") + 3 );
								adminserverUrl	= thisUrl.Substring( 0, thisUrl.IndexOf("://") + 3 ) + hostPart.Substring( 0, hostPart.IndexOf('/') ) + adminserverUrl;
							}
							else
								if( adminserverUrl.IndexOf("://") < 0 )
									adminserverUrl	= thisUrl + "../" + adminserverUrl;

						HttpContext.Current.Application["adminserverurl"]	= adminserverUrl;
						HttpContext.Current.Application["adminserverkey"]	= xmlConfig.GetElementsByTagName( "adminserver" ).Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]	= xmlConfig.GetElementsByTagName( "adminserver" ).Item(0).Attributes["vector"].Value;
					}

					HttpContext.Current.Application["adminservernextclienturl"]	= xmlConfig.GetElementsByTagName( "adminserver" ).Item(0).Attributes["nextclienturl"].Value;
				}

				// The user server block follows the same resolution rules as the admin server
				// block above.
				if( CurrentContext.GetApplication( "userservernextclienturl" ) == null ) {
					if( CurrentContext.GetApplication( "userserverurl" ) == null ) {
						string	userserverUrl	= xmlConfig.GetElementsByTagName( "userserver" ).Item(0).Attributes["serverurl"].Value;

						if( userserverUrl == "" )
							userserverUrl	= thisUrl + "../";
						else
							if( userserverUrl[0] == '/' ) {
								string	hostPart	= thisUrl.Substring( thisUrl.IndexOf("://") + 3 );
								userserverUrl	= thisUrl.Substring( 0, thisUrl.IndexOf("://") + 3 ) + hostPart.Substring( 0, hostPart.IndexOf('/') ) + userserverUrl;
							}
							else
								if( userserverUrl.IndexOf("://") < 0 )
									userserverUrl	= thisUrl + "../" + userserverUrl;

						HttpContext.Current.Application["userserverurl"]	= userserverUrl;
						HttpContext.Current.Application["userserverkey"]	= xmlConfig.GetElementsByTagName( "userserver" ).Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]	= xmlConfig.GetElementsByTagName( "userserver" ).Item(0).Attributes["vector"].Value;
					}

					HttpContext.Current.Application["userservernextclienturl"]	= xmlConfig.GetElementsByTagName( "userserver" ).Item(0).Attributes["nextclienturl"].Value;
				}

				// The advertisement server has only a URL to resolve, with the same rules.
				if( CurrentContext.GetApplication( "advertisementserverurl" ) == null ) {
					string	advertisementserverUrl	= xmlConfig.GetElementsByTagName( "advertisementserver" ).Item(0).Attributes["serverurl"].Value;

					if( advertisementserverUrl == "" )
						advertisementserverUrl	= thisUrl + "../";
					else
						if( advertisementserverUrl[0] == '/' ) {
							string	hostPart	= thisUrl.Substring( thisUrl.IndexOf("://") + 3 );
							advertisementserverUrl	= thisUrl.Substring( 0, thisUrl.IndexOf("://") + 3 ) + hostPart.Substring( 0, hostPart.IndexOf('/') ) + advertisementserverUrl;
						}
						else
							if( advertisementserverUrl.IndexOf("://") < 0 )
								advertisementserverUrl	= thisUrl + "../" + advertisementserverUrl;

					HttpContext.Current.Application["advertisementserverurl"]	= advertisementserverUrl;
				}

				// Written last, so if any config lookup above throws, this stays unset and the
				// next request runs the whole block again.
				HttpContext.Current.Application["htiebaurl"]	= thisUrl + "../";
			}
		}

		/// <summary>
		/// Makes sure a user id is in session. With no id but a "data" cookie value, the value is
		/// decrypted, has "," and the current time appended, is encrypted again and is sent to the
		/// user server's relogin handler with a 10000 ms timeout. A non-empty reply is stored as
		/// the user id, and the first comma-separated field of the decrypted data becomes the
		/// account name. An empty reply, any exception, or no cookie at all ends in a redirect to
		/// the user server's login page with this page as backurl.
		/// </summary>
		private void Control2( System.Text.StringBuilder result ) {
			if( CurrentContext.GetSession( "userserveraccountid" ) == null ) {
				if( CurrentContext.GetCookie( "userserveraccount", "data" ) != null ) {
					XmlDocument	xmlConfig	= ConfigFile.Read( _physicalApplicationPath + "application.config" );

					string userserverkey	= xmlConfig.GetElementsByTagName( "userserver" ).Item(0).Attributes["key"].Value;
					string userservervector	= xmlConfig.GetElementsByTagName( "userserver" ).Item(0).Attributes["vector"].Value;

					try {
						string data		= Security.AESDecrypt( CurrentContext.GetCookie( "userserveraccount", "data" ), userserverkey, userservervector );
						string reloginData	= Security.AESEncrypt( data + "," + System.DateTime.Now.ToString(), userserverkey, userservervector, true );

						string	userid	= LordaTor.NetUtility.Http.Request( CurrentContext.GetApplicationString( "userserverurl" ) + "login.ashx?_action=relogin&data=" + reloginData, 10000, Encoding.UTF8 );

						if( userid != "" ) {
							HttpContext.Current.Session["userserveraccountid"]	= Int32.Parse( userid );
							// RemoveEmptyEntries skips a leading empty field, so "name,..." yields
							// "name".
							HttpContext.Current.Session["userserveraccountname"]	= data.Split( new char[] {','}, StringSplitOptions.RemoveEmptyEntries )[0];
						}
						else {
							// Replaces the account cookie with one holding no values, scoped to
							// the application path, before sending the user to log in again.
							HttpCookie accountCookie	= new HttpCookie("userserveraccount");
							accountCookie.Path			= HttpContext.Current.Request.ApplicationPath;
							accountCookie.Expires		= System.DateTime.Now.AddDays(1);
							accountCookie.HttpOnly		= true;
							HttpContext.Current.Response.Cookies.Add( accountCookie );
							// Removes a trailing "?" and then a trailing "&" from the base URL, so
							// "dir/checkreply.ashx?" becomes "dir/checkreply.ashx" before it is
							// encoded as the back URL.
							string	_thisUrl	= _Url.TrimEnd( new char[] {'?'}).TrimEnd( new char[] {'&'});
							HttpContext.Current.Response.Redirect( CurrentContext.GetApplicationString( "userserverurl" ) + "login.ashx?backurl=" + HttpUtility.UrlEncode( CurrentContext.GetApplicationString( "htiebaurl" ) + "user/" + _thisUrl ));
						}
					}
					catch {
						HttpCookie accountCookie	= new HttpCookie("userserveraccount");
						accountCookie.Path			= HttpContext.Current.Request.ApplicationPath;
						accountCookie.Expires		= System.DateTime.Now.AddDays(1);
						accountCookie.HttpOnly		= true;
						HttpContext.Current.Response.Cookies.Add( accountCookie );
						string	_thisUrl	= _Url.TrimEnd( new char[] {'?'}).TrimEnd( new char[] {'&'});
						HttpContext.Current.Response.Redirect( CurrentContext.GetApplicationString( "userserverurl" ) + "login.ashx?backurl=" + HttpUtility.UrlEncode( CurrentContext.GetApplicationString( "htiebaurl" ) + "user/" + _thisUrl ));
					}
				}
				else {
					string	_thisUrl	= _Url.TrimEnd( new char[] {'?'}).TrimEnd( new char[] {'&'});
					HttpContext.Current.Response.Redirect( CurrentContext.GetApplicationString( "userserverurl" ) + "login.ashx?backurl=" + HttpUtility.UrlEncode( CurrentContext.GetApplicationString( "htiebaurl" ) + "user/" + _thisUrl ));
				}
			}
			result.Append("\r\n");

			// The cast needs a session user id, which the code above either set or replaced with a
			// redirect that ends the response.
			int[]	enableManageBoardIDs	= Utility.GetEnableManageBoardIDs( (int) CurrentContext.GetSession( "userserveraccountid" ) );

			// Board IDs are fetched again on every request; a user with none (null) is sent to the
			// site index instead of seeing this page.
			if( enableManageBoardIDs != null ) {
				HttpContext.Current.Session["enablemanageboardids"]	= enableManageBoardIDs;
			}
			else {
				HttpContext.Current.Response.Redirect( "../index.ashx" );
			}
		}

		/// <summary>
		/// Performs the requested moderation action and leaves its outcome in _actionResult and
		/// _message for Load. A single id acts only if ExistEnableManageReplyID finds the reply in
		/// one of the session's boards, and posted ids are first reduced by GetEnableManageReplyIDs
		/// to the ones in those boards. When the check fails or no case matches, _actionResult
		/// stays false and _message stays null, so no message is shown.
		/// </summary>
		private void Control3( System.Text.StringBuilder result ) {
			result.Append("\r\n");

			switch( QueryString_action ) {
				case
					"passreply":
					if( QueryString_id != null ) {
						if( Utility.ExistEnableManageReplyID( Int32.Parse( QueryString_id ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) ) {
							_actionResult	= BLL.Action.PassReply( ref _message, Int32.Parse( QueryString_id ) );
						}
					}
					else
						_actionResult	= BLL.Action.PassReply( ref _message, Utility.GetEnableManageReplyIDs( Convert.ToInt( Formid ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) );
					break;
				case
					"unpassreply":
					if( QueryString_id != null ) {
						if( Utility.ExistEnableManageReplyID( Int32.Parse( QueryString_id ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) ) {
							_actionResult	= BLL.Action.UnPassReply( ref _message, Int32.Parse( QueryString_id ) );
						}
					}
					else
						_actionResult	= BLL.Action.UnPassReply( ref _message, Utility.GetEnableManageReplyIDs( Convert.ToInt( Formid ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) );
					break;
				// Open and close have no batch form and always parse QueryString_id, so they
				// expect the id parameter to be present.
				case
					"openreply":
					if( Utility.ExistEnableManageReplyID( Int32.Parse( QueryString_id ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) ) {
						_actionResult	= BLL.Action.OpenReply( ref _message, Int32.Parse( QueryString_id ) );
					}
					break;
				case
					"closereply":
					if( Utility.ExistEnableManageReplyID( Int32.Parse( QueryString_id ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) ) {
						_actionResult	= BLL.Action.CloseReply( ref _message, Int32.Parse( QueryString_id ) );
					}
					break;
				case
					"deletereply":
					if( QueryString_id != null ) {
						if( Utility.ExistEnableManageReplyID( Int32.Parse( QueryString_id ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) ) {
							_actionResult	= BLL.Action.DeleteReply( ref _message, Int32.Parse( QueryString_id ) );
						}
					}
					else if( Formid != null ) {
						_actionResult	= BLL.Action.DeleteReply( ref _message, Utility.GetEnableManageReplyIDs( Convert.ToInt( Formid ), (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) );
					}
					break;
			}
		}

		/// <summary>
		/// The settings row is held only while the title text is written and is then released.
		/// </summary>
		private void DataRow1( System.Text.StringBuilder result ) {
			_dataRow1	= Utility.GetSetting();

			if( _dataRow1 != null ) {
				result.Append("_");
				result.Append( HtmlEncode1() );
				_dataRow1	= null;
			}
		}

		private string HtmlEncode1() {
			System.Text.StringBuilder Result1	= new System.Text.StringBuilder();

			Result1.Append( _dataRow1["SiteName"].ToString() );

			return HttpUtility.HtmlEncode( Result1.ToString() );
		}

		/// <summary>
		/// Writes the account bar with links to the user server; the password and exit links carry
		/// this page's encoded URL as backurl, while the account link's backurl is left empty.
		/// </summary>
		private void Control4( System.Text.StringBuilder result ) {
			result.Append("<div id=\"accountbar\">\r\n<a href=\"");
			result.Append( CurrentContext.GetApplicationString( "userserverurl" ) );
			result.Append("updateaccount.ashx?backurl=\" target=\"_top\"><b>");
			result.Append( CurrentContext.GetSessionString( "userserveraccountname" ) );
			result.Append("</b></a>|<a href=\"../index.ashx\" target=\"_blank\">贴吧首页</a>|<a href=\"");
			result.Append( CurrentContext.GetApplicationString( "userserverurl" ) );
			result.Append("updateaccountpassword.ashx?backurl=");
			result.Append( UrlEncode1() );
			result.Append("\" target=\"_top\">修改密码</a>|<a href=\"");
			result.Append( CurrentContext.GetApplicationString( "userserverurl" ) );
			result.Append("login.ashx?_action=exit&backurl=");
			result.Append( UrlEncode2() );
			result.Append("\" target=\"_top\">退出</a>\r\n</div>");
		}

		/// <summary>
		/// Builds the absolute address of this page as the user server expects it: the cached site
		/// URL, "user/", then the base URL trimmed of its trailing "?" or "&amp;", all URL-encoded.
		/// UrlEncode2 builds the same text for the exit link.
		/// </summary>
		private string UrlEncode1() {
			System.Text.StringBuilder Result1	= new System.Text.StringBuilder();

			Result1.Append( CurrentContext.GetApplicationString( "htiebaurl" ) );
			Result1.Append("user/");
			Result1.Append( _Url.TrimEnd( new char[] {'?'}).TrimEnd( new char[] {'&'}) );

			return HttpUtility.UrlEncode( Result1.ToString() );
		}

		private string UrlEncode2() {
			System.Text.StringBuilder Result1	= new System.Text.StringBuilder();

			Result1.Append( CurrentContext.GetApplicationString( "htiebaurl" ) );
			Result1.Append("user/");
			Result1.Append( _Url.TrimEnd( new char[] {'?'}).TrimEnd( new char[] {'&'}) );

			return HttpUtility.UrlEncode( Result1.ToString() );
		}

		/// <summary>
		/// Writes the reply list when BeginSelectPaging1 produced a paging result, and a short
		/// notice when it returned null. The list has a footer with the count and pager above and
		/// below the rows, four sort links, and batch pass and unpass buttons that post the checked
		/// ids.
		/// </summary>
		private void SelectPaging1( System.Text.StringBuilder result ) {
			if( BeginSelectPaging1() ) {
				result.Append("\r\n<div class=\"replylist\">\r\n<form name=\"list\" method=\"post\">\r\n<div class=\"footer\">\r\n<ul>\r\n<li>共有<span class=\"replynum\">");
				result.Append( _selectPaging1.RowsCount.ToString() );
				result.Append("</span>篇贴子</li>\r\n");
				SelectPaging1PagingNo1( result );
				result.Append("\r\n</ul>\r\n<div style=\"float:right\">\r\n");

				// The link for the active column flips its direction and shows an arrow, while
				// links for other columns ask for ascending order; for example, with "Author asc"
				// active the author link points to "Author desc" and the other three point to
				// their own "asc" order.
				if( _selectPaging1OrderColumnName == "author" && _selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "Author desc" ) );
					result.Append("\">按作者排序▲</a>");
				}

				// A descending author sort links back to plain "Author", which BeginSelectPaging1
				// reads as ascending because it has no second word.
				if( _selectPaging1OrderColumnName == "author" && !_selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "Author" ) );
					result.Append("\">按作者排序▼</a>");
				}

				if( _selectPaging1OrderColumnName != "author" ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "Author asc" ) );
					result.Append("\">按作者排序</a>");
				}

				result.Append("&nbsp;\r\n");

				if( _selectPaging1OrderColumnName == "topicid" && _selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "TopicID desc" ) );
					result.Append("\">按主题排序▲</a>");
				}

				if( _selectPaging1OrderColumnName == "topicid" && !_selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "TopicID" ) );
					result.Append("\">按主题排序▼</a>");
				}

				if( _selectPaging1OrderColumnName != "topicid" ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "TopicID asc" ) );
					result.Append("\">按主题排序</a>");
				}

				result.Append("&nbsp;\r\n");

				if( _selectPaging1OrderColumnName == "boardid" && _selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "BoardID desc" ) );
					result.Append("\">按贴吧排序▲</a>");
				}

				if( _selectPaging1OrderColumnName == "boardid" && !_selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "BoardID" ) );
					result.Append("\">按贴吧排序▼</a>");
				}

				if( _selectPaging1OrderColumnName != "boardid" ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "BoardID asc" ) );
					result.Append("\">按贴吧排序</a>");
				}

				result.Append("&nbsp;\r\n");

				if( _selectPaging1OrderColumnName == "id" && _selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "ID desc" ) );
					result.Append("\">按回复时间排序▲</a>");
				}

				if( _selectPaging1OrderColumnName == "id" && !_selectPaging1OrderIsAsc ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "ID" ) );
					result.Append("\">按回复时间排序▼</a>");
				}

				if( _selectPaging1OrderColumnName != "id" ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1order", "ID asc" ) );
					result.Append("\">按回复时间排序</a>");
				}

				result.Append("&nbsp;\r\n</div>\r\n</div>\r\n");

				_selectPaging1Rows1RowIndex	= 0;

				while( _selectPaging1.Value.Rows.Count > _selectPaging1Rows1RowIndex ) {
					SelectPaging1Rows1Row1( result );
					_selectPaging1Rows1RowIndex++;
				}
				result.Append("\r\n<div class=\"footer\">\r\n<ul>\r\n<li>共有<span class=\"replynum\">");
				result.Append( _selectPaging1.RowsCount.ToString() );
				result.Append("</span>篇贴子</li>\r\n");
				SelectPaging1PagingNo2( result );
				// The buttons point the form at __actionUrl plus "=passreply" or "=unpassreply",
				// so the checked "id" boxes arrive as Formid for the batch branch of Control3.
				result.Append("\r\n</ul>\r\n<div class=\"toolbar\">\r\n<input type=\"checkbox\" id=\"ids\" onclick=\"SelectAll(this,'id')\"/><label for=\"ids\">批量选贴</label>&nbsp;&nbsp;\r\n<button type=\"button\" onClick=\"document.list.action='");
				result.Append( __actionUrl );
				result.Append("=passreply';FormActionConfirm('审核(通过)');\">通过</button>\r\n<button type=\"button\" onClick=\"document.list.action='");
				result.Append( __actionUrl );
				result.Append("=unpassreply';FormActionConfirm('审核(不通过)');\">不通过</button>\r\n</div>\r\n</div>\r\n</form>\r\n</div>\r\n");
				result.Append("\r\n");

				// Released here once the rows are written, so Dispose has nothing left to free on
				// the normal path.
				_selectPaging1.Dispose();
				_selectPaging1	= null;
			}
			else {
				result.Append("<p class=\"tip\">暂时没有待审核的回复</p>");
			}
		}

		/// <summary>
		/// Returns true only if every comma-separated part is one column from columnName (ignoring
		/// case), optionally followed by "asc" or "desc" in any case. For example, "Author desc,
		/// ID" passes, "Author desc extra" fails with three words, "ID," fails because its empty
		/// part has no words, and "Title" fails because it is not in the list.
		/// </summary>
		private static bool IsSafeOrder( string order, string columnName ) {
			string[] columns	= columnName.ToLower().Split( ',' );

			foreach( string part in order.Split( ',' ) ) {
				string[] words	= part.Trim().Split( new char[] {' '}, StringSplitOptions.RemoveEmptyEntries );

				if( words.Length == 0 || words.Length > 2 )
					return false;

				if( Array.IndexOf( columns, words[0].ToLower() ) < 0 )
					return false;

				if( words.Length == 2 && words[1].ToLower() != "asc" && words[1].ToLower() != "desc" )
					return false;
			}

			return true;
		}

		/// <summary>
		/// Counts and loads one page of unapproved replies above floor 1 in the session's boards.
		/// The order comes from the query when it passes IsSafeOrder and falls back to "ID asc"
		/// otherwise. The column name and direction for the sort links come from the first order
		/// term only; for example, "TopicID desc,ID" gives "topicid" and descending. The return
		/// value tells SelectPaging1 whether the paging call produced a result.
		/// </summary>
		private bool BeginSelectPaging1() {
			Connection	connection	= _connectionhailitieba;

			string tableName	= "reply";
			string columnName	= "Author,TopicID,BoardID,ID,floor,userid,imageurl,mediaurl,linkurl,content,createdate";
			string selectWhere	= "IsPassed=" + FieldValue.Bool( connection.Type, false) + " and Floor>1 and BoardID in(" + FieldValue.Ints( connection.Type, (int[]) CurrentContext.GetSession( "enablemanageboardids" ) ) + ")";

			_selectPaging1Order	= "ID asc";

			if( QueryStringselectpaging1order != null ) {
				_selectPaging1Order	= (QueryStringselectpaging1order).ToString();
				_selectPaging1Order	= HttpUtility.UrlDecode( _selectPaging1Order );

				// An empty decoded value is kept as it is, so the column name stays unset and
				// every sort link offers ascending order.
				if( !string.IsNullOrEmpty( _selectPaging1Order ) && !IsSafeOrder( _selectPaging1Order, columnName ) )
					_selectPaging1Order	= "ID asc";
			}

			if( !string.IsNullOrEmpty( _selectPaging1Order ) ) {
				string[] orders	= _selectPaging1Order.Split( new char[] {','}, StringSplitOptions.None )[0].Split( new char[] {' '}, StringSplitOptions.None );
				_selectPaging1OrderColumnName	= orders[0].ToLower();
				// One word, or a second word equal to "asc", counts as ascending.
				_selectPaging1OrderIsAsc	= ( (orders.Length == 1) || orders[1] == "asc" );
			}
			_selectPaging1Order	= SqlString.FormatOrder( connection.Type, _selectPaging1Order );

			bool	selectDistinct	= false;
			// Five replies per page.
			int		selectPageSize		= 5;
			int		selectPageNo	= 1;

			if( QueryStringselectpaging1pageno != null ) {
				selectPageNo	= int.Parse(QueryStringselectpaging1pageno.ToString());
			}
			string	selectCount		= SqlString.SelectValue( connection.Type, tableName, "count(ID)", selectWhere, "", "" );
			int	rowsCount		= connection.SelectInt( selectCount );
			// A negative page number picks a random page, with the page count rounded up; for
			// example, 12 rows give 12 / 5 = 2 plus 1 for the remainder, so 3 pages and bounds of
			// 1 and 4. With one page or none it uses page 1.
			if ( selectPageNo < 0 ) {
				int	pageCount	= rowsCount / selectPageSize;
				if (rowsCount % selectPageSize > 0) {
					pageCount++;
				}
				if ( pageCount > 1 ) {
					selectPageNo	= Random.Next( 1, pageCount + 1);
				}
				else {
					selectPageNo	= 1;
				}
			}
			string primaryKey	= "ID";

			string	selectString	= SqlString.SelectPaging( connection.Type, tableName, columnName, selectWhere, _selectPaging1Order, selectDistinct, selectPageSize, selectPageNo, rowsCount, primaryKey );
			_selectPaging1			= connection.SelectPaging( selectString, rowsCount, selectPageNo, selectPageSize );

			return ( _selectPaging1 != null );
		}

		/// <summary>
		/// Shows at most ten page numbers around the current page. Up to 10 pages show them all;
		/// otherwise pages 1 to 10 are shown while PageNo is 5 or less, PageNo - 4 to PageNo + 5
		/// while PageNo + 5 is below PageCount, and the last ten pages after that. For example, 20
		/// pages with PageNo 8 give 4 to 13, and PageNo 17 gives 11 to 20.
		/// </summary>
		private void SelectPaging1PagingNo1( System.Text.StringBuilder result ) {
			if( _selectPaging1.PageCount > 10 ) {
				if( _selectPaging1.PageNo > 5 ) {
					if( _selectPaging1.PageNo + 5 < _selectPaging1.PageCount ) {
						_selectPaging1PagingNo1BeginNo	= _selectPaging1.PageNo - 4;
						_selectPaging1PagingNo1EndNo	= _selectPaging1PagingNo1BeginNo + 9;
					}
					else {
						_selectPaging1PagingNo1EndNo	= _selectPaging1.PageCount;
						_selectPaging1PagingNo1BeginNo	= _selectPaging1PagingNo1EndNo - 9;
					}
				}
				else {
					_selectPaging1PagingNo1BeginNo	= 1;
					_selectPaging1PagingNo1EndNo	= 10;
				}
			}
			else {
				_selectPaging1PagingNo1BeginNo	= 1;
				_selectPaging1PagingNo1EndNo	= _selectPaging1.PageCount;
			}

			// No pager is written for a single page, and the first, previous, next and last links
			// appear only when there are more than 10 pages.
			if( _selectPaging1.PageCount > 1 ) {
				result.Append("\r\n<li class=\"pager\">\r\n");

				if( _selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10 ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", "1" ) );
					result.Append("\">首页</a><a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1.PrevPageNo.ToString() ) );
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");

				_selectPaging1PagingNo1PL1No	= _selectPaging1PagingNo1BeginNo;

				while( _selectPaging1PagingNo1PL1No < _selectPaging1.PageNo ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1PagingNo1PL1No.ToString() ) );
					result.Append("\">");
					result.Append( _selectPaging1PagingNo1PL1No.ToString() );
					result.Append("</a>");
					_selectPaging1PagingNo1PL1No++;
				}

				result.Append("<span class=\"tP\">");
				result.Append( _selectPaging1.PageNo.ToString() );
				result.Append("</span>");

				_selectPaging1PagingNo1PR1No	= _selectPaging1.PageNo + 1;

				while( _selectPaging1PagingNo1PR1No <= _selectPaging1PagingNo1EndNo ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1PagingNo1PR1No.ToString() ) );
					result.Append("\">");
					result.Append( _selectPaging1PagingNo1PR1No.ToString() );
					result.Append("</a>");
					_selectPaging1PagingNo1PR1No++;
				}
				result.Append("\r\n");

				if( _selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10 ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1.NextPageNo.ToString() ) );
					result.Append("\">下一页</a><a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1.PageCount.ToString() ) );
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n</li>\r\n");
			}
		}

		/// <summary>
		/// Writes one reply as a table row. A UserID above 0 gets an author cell with photo and
		/// profile links, 0 gets a guest cell with the plain name, and any other value gets
		/// neither. Each cell's checkbox is named "id" with the reply ID as its value, which is how
		/// batch actions receive their ids.
		/// </summary>
		private void SelectPaging1Rows1Row1( System.Text.StringBuilder result ) {
			result.Append("\r\n<div class=\"reply\">\r\n<table>\r\n<tbody>\r\n<tr>\r\n");

			if( System.Convert.ToInt32(( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["UserID"] )) > 0 ) {
				result.Append("\r\n<td class=\"author\" valign=\"top\" nowrap=\"nowrap\">\r\n<input type=\"checkbox\" name=\"id\" id=\"");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
				result.Append("\" value=\"");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
				result.Append("\"/><label for=\"");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
				result.Append("\">选中贴子</label><br/><br/>\r\n<ul>\r\n<li class=\"photo\">\r\n<a href=\"../user.ashx?id=");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["UserID"].ToString() );
				result.Append("\" target=\"_blank\"><img src=\"");
				result.Append( CurrentContext.GetApplicationString( "userserverurl" ) );
				result.Append("getaccountphoto.ashx?id=");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["UserID"].ToString() );
				result.Append("\"/></a>\r\n</li>\r\n<li class=\"name\"><a href=\"../user.ashx?id=");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["UserID"].ToString() );
				result.Append("\" target=\"_blank\">");
				result.Append( HttpUtility.HtmlEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["Author"].ToString() ) );
				result.Append("</a></li>\r\n</ul>\r\n</td>\r\n");
			}

			result.Append("\r\n");

			if( System.Convert.ToInt32(( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["UserID"] )) == 0 ) {
				result.Append("\r\n<td class=\"guest\" valign=\"top\" nowrap=\"nowrap\">\r\n<input type=\"checkbox\" name=\"id\" id=\"");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
				result.Append("\" value=\"");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
				result.Append("\"/><label for=\"");
				result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
				result.Append("\">选中贴子</label><br/><br/>\r\n");
				result.Append( HttpUtility.HtmlEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["Author"].ToString() ) );
				result.Append("\r\n</td>\r\n");
			}

			// The cell title holds the board name and then the topic name, each looked up per row.
			result.Append("\r\n<td valign=\"top\" title=\"");
			DataRow2( result );
			DataRow3( result );
			result.Append("\">\r\n<div class=\"content\">\r\n<a name=\"");
			result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
			result.Append("\"></a>\r\n<p class=\"floor\">");
			result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["Floor"].ToString() );
			result.Append("楼</p>\r\n");

			if( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ImageUrl"].ToString() != "" ) {
				result.Append("\r\n");

				_choose1IsBreak	= false;

				result.Append("\r\n");

				// Paths starting with "upload/" are stored relative to the site root, so "../" is
				// prepended; any other value is written as it is.
				if( ! _choose1IsBreak && _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ImageUrl"].ToString().StartsWith("upload/") ) {
					_choose1IsBreak	= true;
					result.Append("<img src=\"../");
					result.Append( HttpUtility.HtmlAttributeEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ImageUrl"].ToString() ) );
					result.Append("\"/>");
				}
				result.Append("\r\n");

				if( ! _choose1IsBreak ) {
					result.Append("<img src=\"");
					result.Append( HttpUtility.HtmlAttributeEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ImageUrl"].ToString() ) );
					result.Append("\"/>");
				}
				result.Append("\r\n");
				result.Append("\r\n<br/>\r\n");
			}

			result.Append("\r\n");

			if( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["MediaUrl"].ToString() != "" ) {
				result.Append("\r\n");

				_choose2IsBreak	= false;

				result.Append("\r\n");

				if( ! _choose2IsBreak && _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["MediaUrl"].ToString().StartsWith("upload/") ) {
					_choose2IsBreak	= true;
					result.Append("<embed src=\"../");
					result.Append( HttpUtility.HtmlAttributeEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["MediaUrl"].ToString() ) );
					// Uploaded media gets allowscriptaccess "always", while media from other
					// addresses gets "never".
					result.Append("\" autostart=\"false\" wmode=\"opaque\" allowfullscreen=\"true\" allowscriptaccess=\"always\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
				}
				result.Append("\r\n");

				if( ! _choose2IsBreak ) {
					result.Append("<embed src=\"");
					result.Append( HttpUtility.HtmlAttributeEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["MediaUrl"].ToString() ) );
					result.Append("\" autostart=\"false\" wmode=\"opaque\" allowfullscreen=\"true\" allowscriptaccess=\"never\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
				}
				result.Append("\r\n");
				result.Append("\r\n<br/>\r\n");
			}

			result.Append("\r\n");

			if( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["LinkUrl"].ToString() != "" ) {
				result.Append("\r\n");

				_choose3IsBreak	= false;

				result.Append("\r\n");

				if( ! _choose3IsBreak && _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["LinkUrl"].ToString().StartsWith("upload/") ) {
					_choose3IsBreak	= true;
					result.Append("<a href=\"../");
					result.Append( HttpUtility.HtmlAttributeEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["LinkUrl"].ToString() ) );
					result.Append("\" target=\"_blank\">");
					result.Append( HttpUtility.HtmlEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["LinkUrl"].ToString() ) );
					result.Append("</a>");
				}
				result.Append("\r\n");

				if( ! _choose3IsBreak ) {
					result.Append("<a href=\"");
					result.Append( HttpUtility.HtmlAttributeEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["LinkUrl"].ToString() ) );
					result.Append("\" target=\"_blank\">");
					result.Append( HttpUtility.HtmlEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["LinkUrl"].ToString() ) );
					result.Append("</a>");
				}
				result.Append("\r\n");
				result.Append("\r\n<br/>\r\n");
			}

			result.Append("\r\n");

			if( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["Content"].ToString() != "" ) {
				result.Append("\r\n<div>");
				// Encoding comes first so the "<br/>" and "&nbsp;" put in for line breaks and
				// spaces stay as markup.
				result.Append( HttpUtility.HtmlEncode( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["Content"].ToString() ).Replace("\r\n", "<br/>").Replace(" ", "&nbsp;") );
				result.Append("</div>\r\n<br/>\r\n");
			}

			result.Append("\r\n</div>\r\n</td>\r\n</tr>\r\n<tr>\r\n<td colspan=\"2\" class=\"info\">\r\n<ul>\r\n<li>");

			_dateFormat1	= Convert.ToDateTime(_selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["CreateDate"] );

			// The date is written as year-month-day hour:minute only when the conversion yields a
			// value.
			if( _dateFormat1 != null ) {
				result.Append( _dateFormat1.Value.Year.ToString() );
				result.Append("-");
				result.Append( _dateFormat1.Value.Month.ToString() );
				result.Append("-");
				result.Append( _dateFormat1.Value.Day.ToString() );
				result.Append(" ");
				result.Append( _dateFormat1.GetHour(2) );
				result.Append(":");
				result.Append( _dateFormat1.GetMinute(2) );
			}

			// The pass and unpass links send __actionUrl with the action and the reply ID in "_id"
			// through UrlActionConfirm.
			result.Append("</li>\r\n<li><a href=\"#\" onClick=\"UrlActionConfirm('审核(通过)','");
			result.Append( __actionUrl );
			result.Append("=passreply&_id=");
			result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
			result.Append("')\">通过</a> / <a href=\"#\" onClick=\"UrlActionConfirm('审核(不通过)','");
			result.Append( __actionUrl );
			result.Append("=unpassreply&_id=");
			result.Append( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["ID"].ToString() );
			result.Append("')\">不通过</a></li>\r\n</ul>\r\n</td>\r\n</tr>\r\n</tbody>\r\n</table>\r\n</div>\r\n<div class=\"replysplit\"><div class=\"splitline\"></div></div>\r\n");
		}

		/// <summary>
		/// Adds the board name for the current row and frees the row's table at once; if no board
		/// is found, nothing is written and the title may start with the topic part.
		/// </summary>
		private void DataRow2( System.Text.StringBuilder result ) {
			_dataRow2	= Utility.GetBoard( System.Convert.ToInt32( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["BoardID"] ) );

			if( _dataRow2 != null ) {
				result.Append("所属贴吧:");
				result.Append( HtmlEncode2() );
				_dataRow2.Table.Dispose();
				_dataRow2	= null;
			}
		}

		private string HtmlEncode2() {
			System.Text.StringBuilder Result1	= new System.Text.StringBuilder();

			Result1.Append( _dataRow2["BoardName"].ToString() );

			return HttpUtility.HtmlEncode( Result1.ToString() );
		}

		/// <summary>
		/// Adds ", " plus the topic title in the same way, using the row's TopicID.
		/// </summary>
		private void DataRow3( System.Text.StringBuilder result ) {
			_dataRow3	= Utility.GetTopic( System.Convert.ToInt32( _selectPaging1.Value.Rows[ _selectPaging1Rows1RowIndex ]["TopicID"] ) );

			if( _dataRow3 != null ) {
				result.Append(",所属主题:");
				result.Append( HtmlEncode3() );
				_dataRow3.Table.Dispose();
				_dataRow3	= null;
			}
		}

		private string HtmlEncode3() {
			System.Text.StringBuilder Result1	= new System.Text.StringBuilder();

			Result1.Append( _dataRow3["Title"].ToString() );

			return HttpUtility.HtmlEncode( Result1.ToString() );
		}

		/// <summary>
		/// Writes the bottom pager with the same window rules as SelectPaging1PagingNo1, but keeps
		/// its bounds in its own fields.
		/// </summary>
		private void SelectPaging1PagingNo2( System.Text.StringBuilder result ) {
			if( _selectPaging1.PageCount > 10 ) {
				if( _selectPaging1.PageNo > 5 ) {
					if( _selectPaging1.PageNo + 5 < _selectPaging1.PageCount ) {
						_selectPaging1PagingNo2BeginNo	= _selectPaging1.PageNo - 4;
						_selectPaging1PagingNo2EndNo	= _selectPaging1PagingNo2BeginNo + 9;
					}
					else {
						_selectPaging1PagingNo2EndNo	= _selectPaging1.PageCount;
						_selectPaging1PagingNo2BeginNo	= _selectPaging1PagingNo2EndNo - 9;
					}
				}
				else {
					_selectPaging1PagingNo2BeginNo	= 1;
					_selectPaging1PagingNo2EndNo	= 10;
				}
			}
			else {
				_selectPaging1PagingNo2BeginNo	= 1;
				_selectPaging1PagingNo2EndNo	= _selectPaging1.PageCount;
			}

			if( _selectPaging1.PageCount > 1 ) {
				result.Append("\r\n<li class=\"pager\">\r\n");

				if( _selectPaging1.PageNo != 1 && _selectPaging1.PageCount > 10 ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", "1" ) );
					result.Append("\">首页</a><a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1.PrevPageNo.ToString() ) );
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");

				_selectPaging1PagingNo2PL1No	= _selectPaging1PagingNo2BeginNo;

				while( _selectPaging1PagingNo2PL1No < _selectPaging1.PageNo ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1PagingNo2PL1No.ToString() ) );
					result.Append("\">");
					result.Append( _selectPaging1PagingNo2PL1No.ToString() );
					result.Append("</a>");
					_selectPaging1PagingNo2PL1No++;
				}

				result.Append("<span class=\"tP\">");
				result.Append( _selectPaging1.PageNo.ToString() );
				result.Append("</span>");

				_selectPaging1PagingNo2PR1No	= _selectPaging1.PageNo + 1;

				while( _selectPaging1PagingNo2PR1No <= _selectPaging1PagingNo2EndNo ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1PagingNo2PR1No.ToString() ) );
					result.Append("\">");
					result.Append( _selectPaging1PagingNo2PR1No.ToString() );
					result.Append("</a>");
					_selectPaging1PagingNo2PR1No++;
				}
				result.Append("\r\n");

				if( _selectPaging1.PageCount != _selectPaging1.PageNo && _selectPaging1.PageCount > 10 ) {
					result.Append("<a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1.NextPageNo.ToString() ) );
					result.Append("\">下一页</a><a href=\"");
					result.Append( GetUrl( "selectpaging1pageno", _selectPaging1.PageCount.ToString() ) );
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n</li>\r\n");
			}
		}
	}
}
