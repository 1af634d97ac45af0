/*
 * Builds the HTML page for creating a new board, either for a live request or as a static file,
 * into the shared Result buffer. Callers set the public QueryString and Form fields, then call
 * GenerateActivePage or GenerateStaticPage; both run Load, which clears Result and appends
 * fragments in page order. Before any markup, Control1 caches server URLs and keys from
 * application.config in application state, Control2 restores a session from the user-server
 * cookie, DataRow2 redirects when board creation is disabled, and Control3 handles a posted form.
 * Fields such as _actionResult, _message and _backUrl carry results from earlier steps to later
 * ones, so the call order inside Load matters.
 */
using System;
using System.Data;
using System.Text;
using System.Data.OleDb;
using System.Web;
using System.Xml;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.DBUtility;
using LordaTor.WebUtility;
using LordaTor.TieBa.BLL;
namespace LordaTor.TieBa.Web
{
public class addboard
{
  /// <summary>
  /// Load empties this same builder before writing, so a reference returned by an earlier call is
  /// overwritten by the next generation on this instance.
  /// </summary>
  public StringBuilder Result = new StringBuilder(2912);
  public string QueryString_action;
  public string QueryStringkeyword;
  /// <summary>
  /// Each Form array is read by joining its values with commas, so two posted values "a" and "b"
  /// for one name become "a,b".
  /// </summary>
  public string[] Formverificationcode;
  public string[] Formboardname;
  public string[] Formkeyword;
  private string _requestkeyword;
  /// <summary>
  /// _backUrl is computed by whichever of Control4 or Control6 runs first and reused by the other,
  /// so both build links with the same return address.
  /// </summary>
  private string _physicalApplicationPath,_directoryPath;bool _isStaticMode;string _generateFileExtension;string __actionUrl,_Url;DataRow _dataRow1,_dataRow2,_dataRow3;int _control5Mode,_control5Type;string _control5Keyword;int _control5BoardID;DataRow _dataRow4,_dataRow5;string _backUrl=null;
  /// <summary>
  /// _actionResult is set only when Control3 calls AddBoard; it chooses between the form and the
  /// confirmation text and stops the message dialog from showing.
  /// </summary>
  bool _actionResult;string _message;
  public addboard(string physicalApplicationPath,string directoryPath)
  {
  _physicalApplicationPath=physicalApplicationPath;_directoryPath=directoryPath;
  }
  public StringBuilder GenerateActivePage()
  {
  _isStaticMode=false;
  Load();
  return Result;
  }
  public StringBuilder GenerateStaticPage(out string fileName,string extension)
  {
  // GetUrl runs after Load so that _requestkeyword is already set; with keyword "abc" and
  // extension ".html" the file name is "addboardkeywordabc.html".
  _isStaticMode=true;
  _generateFileExtension=extension;
  Load();
  fileName=GetUrl(null,null);
  return Result;
  }
  private void Load()
  {
  // The query-string keyword takes precedence over the posted one; posted values are comma-joined.
  if(QueryStringkeyword!=null)
  {
  _requestkeyword=QueryStringkeyword;
  }else if(Formkeyword!=null)
  {
  _requestkeyword=string.Join(",",Formkeyword);
  }
  _Url=GetBaseUrl(null);
  // With directory "/tb/" and keyword "x" this gives "/tb/addboard.ashx?keyword=x&_action", and
  // the form later appends "=addboard" to make the action parameter.
  __actionUrl=GetBaseUrl("_action")+"_action";
  StringBuilder result=Result;
  if(result.Length>0)
  {
  result.Remove(0,result.Length);
  }
  // Control1 must run before Control2, which reads the user-server URL, key and vector that
  // Control1 stores in application state; Control3 must run before the form so _actionResult and
  // _message are known.
  Control1(result);
  result.Append(@"
");
  Control2(result);
  result.Append(@"
");
  DataRow2(result);
  result.Append(@"
");
  // The posted form is processed only for a logged-in session; without one the submission is
  // ignored and the login prompt is shown instead.
  if(CurrentContext.GetSession("userserveraccountid")!=null)
  {
  result.Append(@"
");
  Control3(result);
  result.Append(@"
");
  }
  result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>");
  DataRow3(result);
  result.Append(@"_创建贴吧</title>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<script type=""text/javascript"" src=""js/utility.js""></script>
<script type=""text/javascript"" src=""js/main.js""></script>
</head>
<body>
");
  Control4(result);
  result.Append(@"
");
  // Header search box settings: mode 1 shows the three site-wide radio buttons and type 1
  // preselects board search, with the current keyword prefilled.
  _control5Keyword=_requestkeyword;
  _control5Mode=1;
  _control5Type=1;
  Control5(result);
  result.Append(@"
<div style=""clear:left;"">
<span class=""add""></span>&nbsp;<span style=""font-weight: bold; font-size: 14px;"">创建贴吧</span>
<div class=""line1""></div>
<div>	
");
  if(CurrentContext.GetSession("userserveraccountid")==null)
  {
  result.Append(@"
<p class=""tip"">
您需要先登录才能创建贴吧<br/>");
  Control6(result);
  result.Append(@"
</p>
");
  }
  result.Append(@"
");
  if(CurrentContext.GetSession("userserveraccountid")!=null)
  {
  result.Append(@"
");
  // The form stays visible until a submission succeeds; after a failed attempt it is shown again
  // with the name box prefilled from the query-string keyword.
  if(!_actionResult)
  {
  result.Append(@"
<form name=""search"" method=""post"" action=""");
  result.Append(__actionUrl);
  result.Append(@"=addboard"">
<table style=""margin-top: 20px;"" width=""100%"" border=""0"">
<tbody>
<tr><td width=""65"" nowrap=""nowrap"">贴吧名称:</td><td><input type=""text"" name=""boardname"" size=""50"" value=""");
  result.Append(HtmlEncode4());
  result.Append(@""" maxlength=""30""/></td></tr>
<tr><td>&nbsp;</td><td><span class=""formtip"">不超过30个字符(汉字,数字,字母和下划线)<br/>不能与已有贴吧名称重复</span></td></tr>
<tr><td>验证码:</td><td><input type=""text"" name=""verificationcode"" size=""10"" maxlength=""5""/><img src=""addboardverificationcode.ashx""/></td></tr>
<tr><td>&nbsp;</td><td height=""50""><input type=""submit"" value=""创建贴吧""></td></tr>
</tbody>
</table>
</form>
");
  }
  result.Append(@"
");
  if(_actionResult)
  {
  result.Append(@"
<div id=""message"">
提示:您创建的 <font color=""red"">");
  result.Append(HtmlEncode5());
  result.Append(@"</font> 吧已经提交系统审核,审核通过后即可创建成功
</div>
");
  }
  result.Append(@"
");
  }
  result.Append(@"
</div>
</div>	
");
  Control7(result);
  result.Append(@"
</body>
</html>
");
  // The dialog appears only when the page is not in the success state and some step set a message,
  // such as a missing or wrong verification code.
  if(!_actionResult&&(!string.IsNullOrEmpty(_message)))
  {
  result.Append(@"
<script>ShowMessageDialog(""提示"",""");
  result.Append(_message);
  result.Append(@""");</script>
");
  }
  }
  /// <summary>
  /// The keyword parameter is added unless key is "keyword"; the result always ends in "?" or
  /// "&amp;", so a further parameter can be appended directly.
  /// </summary>
  private string GetBaseUrl(string key)
  {
  string baseUrl=_directoryPath+"addboard.ashx?";
  if(key!="keyword"&&(!string.IsNullOrEmpty(_requestkeyword)))
  {
  baseUrl+="keyword="+HttpUtility.UrlEncode(_requestkeyword)+"&";
  }
  return baseUrl;
  }
  private string GetUrl(string key,string value)
  {
  // Static names fold the keyword into the file name without separators, while the dynamic form
  // uses a query string such as "addboard.ashx?keyword=x".
  if(_isStaticMode)
  {
  string url="addboard";
  if(key=="keyword")
  {
  url+="keyword"+HttpUtility.UrlEncode(value);
  }else
  {
  if(!string.IsNullOrEmpty(_requestkeyword))
  {
  url+="keyword"+HttpUtility.UrlEncode(_requestkeyword);
  }
  }
  url+=_generateFileExtension;
  return url;
  }else
  {
  string url="addboard.ashx?";
  if(key=="keyword")
  {
  url+="keyword="+HttpUtility.UrlEncode(value);
  }
  if(!string.IsNullOrEmpty(_requestkeyword))
  {
  url+="keyword="+HttpUtility.UrlEncode(_requestkeyword);
  }
  return url;
  }
  }
  /// <summary>
  /// Runs the setup only while "htiebaurl" is absent from application state; because that key is
  /// written last, the setup is retried on later requests until it completes.
  /// </summary>
  private void Control1(StringBuilder result)
  {
  result.Append(@"
");
  DataRow1(result);
  result.Append(@"
");
  if(CurrentContext.GetApplication("htiebaurl")==null)
  {
  string htiebaUrl=HttpContext.Current.Request.Url.AbsoluteUri;
  if(htiebaUrl.IndexOf('?')>-1)
  {
  htiebaUrl=htiebaUrl.Substring(0,htiebaUrl.IndexOf('?'));
  }
  htiebaUrl=htiebaUrl.Substring(0,htiebaUrl.LastIndexOf('/')+1);
  XmlDocument xmlDocument=IOUtility.ConfigFile.Read(_physicalApplicationPath+"application.config");
  if(CurrentContext.GetApplication("adminservernextclienturl")==null)
  {
  if(CurrentContext.GetApplication("adminserverurl")==null)
  {
  string adminserverUrl=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
  if(adminserverUrl=="")
  {
  adminserverUrl=htiebaUrl;
  }else if(adminserverUrl[0]=='/')
  {
  string hostPart=htiebaUrl.Substring(htiebaUrl.IndexOf("://")+3);
  adminserverUrl=htiebaUrl.Substring(0,htiebaUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+adminserverUrl;
  }else if(adminserverUrl.IndexOf("://")<0)
  {
  adminserverUrl=htiebaUrl+adminserverUrl;
  }
  HttpContext.Current.Application["adminserverurl"]=adminserverUrl;
  HttpContext.Current.Application["adminserverkey"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
  HttpContext.Current.Application["adminservervector"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
  }
  // The next-client URL is refreshed whenever it is missing, even when the server URL, key and
  // vector are already cached.
  HttpContext.Current.Application["adminservernextclienturl"]=xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
  }
  if(CurrentContext.GetApplication("userservernextclienturl")==null)
  {
  if(CurrentContext.GetApplication("userserverurl")==null)
  {
  string userserverUrl=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
  if(userserverUrl=="")
  {
  userserverUrl=htiebaUrl;
  }else if(userserverUrl[0]=='/')
  {
  string hostPart=htiebaUrl.Substring(htiebaUrl.IndexOf("://")+3);
  userserverUrl=htiebaUrl.Substring(0,htiebaUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+userserverUrl;
  }else if(userserverUrl.IndexOf("://")<0)
  {
  userserverUrl=htiebaUrl+userserverUrl;
  }
  HttpContext.Current.Application["userserverurl"]=userserverUrl;
  HttpContext.Current.Application["userserverkey"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
  HttpContext.Current.Application["userservervector"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
  }
  HttpContext.Current.Application["userservernextclienturl"]=xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
  }
  // The advertisement server gets only a resolved URL, using the same three rules, with no key or
  // vector.
  if(CurrentContext.GetApplication("advertisementserverurl")==null)
  {
  string advertisementserverUrl=xmlDocument.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
  if(advertisementserverUrl=="")
  {
  advertisementserverUrl=htiebaUrl;
  }else if(advertisementserverUrl[0]=='/')
  {
  string hostPart=htiebaUrl.Substring(htiebaUrl.IndexOf("://")+3);
  advertisementserverUrl=htiebaUrl.Substring(0,htiebaUrl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+advertisementserverUrl;
  }else if(advertisementserverUrl.IndexOf("://")<0)
  {
  advertisementserverUrl=htiebaUrl+advertisementserverUrl;
  }
  HttpContext.Current.Application["advertisementserverurl"]=advertisementserverUrl;
  }
  HttpContext.Current.Application["htiebaurl"]=htiebaUrl;
  }
  }
  /// <summary>
  /// When the site setting marks the site as closed, the close reason is HTML-encoded, line breaks
  /// are turned into &lt;br/&gt;, and Response.End stops the request so the rest of the page is not
  /// built.
  /// </summary>
  private void DataRow1(StringBuilder result)
  {
  _dataRow1=LordaTor.TieBa.BLL.Utility.GetSetting();
  if(_dataRow1!=null)
  {
  result.Append(@"
");
  if(!Convert.ToBool(_dataRow1["IsOpened"]))
  {
  result.Append(@"
<p>
");
  result.Append(HttpUtility.HtmlEncode(_dataRow1["CloseReason"].ToString()).Replace("\r\n","<br/>").Replace("\r\n","&nbsp;"));
  HttpContext.Current.Response.End();
  result.Append(@"
</p>
");
  }
  result.Append(@"
");
  // Each DataRowN method reads the settings again and clears its own row afterward, so no row is
  // shared between fragments.
  _dataRow1=null;
  }
  }
  private void Control2(StringBuilder result)
  {
  // The session is restored only when there is no account id but the account cookie exists. The
  // cookie data is decrypted, re-encrypted with the current time appended, and sent to the user
  // server's relogin action with a 10-second timeout.
  if(CurrentContext.GetSession("userserveraccountid")==null&&CurrentContext.GetCookie("userserveraccount","data")!=null)
  {
  try
  {
  string decryptData=Security.AESDecrypt(CurrentContext.GetCookie("userserveraccount","data"),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"));
  string encryptData=Security.AESEncrypt(decryptData+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("userserverkey"),CurrentContext.GetApplicationString("userservervector"),true);
  string returnData=LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("userserverurl")+"login.ashx?_action=relogin&data="+encryptData,10000,Encoding.UTF8);
  if(returnData!="")
  {
  // A non-empty reply is parsed as the account id; the account name is the first comma-separated
  // field of the decrypted cookie data.
  HttpContext.Current.Session["userserveraccountid"]=int.Parse(returnData);
  HttpContext.Current.Session["userserveraccountname"]=decryptData.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0];
  }else
  {
  // An empty reply, or any exception including a non-numeric reply, replaces the account cookie
  // with one that has no data, so its old value is not sent to the user server again.
  HttpCookie userserveraccountCookie=new HttpCookie("userserveraccount");
  userserveraccountCookie.Path=HttpContext.Current.Request.ApplicationPath;
  userserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
  userserveraccountCookie.HttpOnly=true;
  HttpContext.Current.Response.Cookies.Add(userserveraccountCookie);
  }
  }catch
  {
  HttpCookie userserveraccountCookie=new HttpCookie("userserveraccount");
  userserveraccountCookie.Path=HttpContext.Current.Request.ApplicationPath;
  userserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
  userserveraccountCookie.HttpOnly=true;
  HttpContext.Current.Response.Cookies.Add(userserveraccountCookie);
  }
  }
  result.Append(@"
");
  // The list of boards this account may manage is refreshed on every request; Control4 shows the
  // manage link only when the stored value is not null.
  if(CurrentContext.GetSession("userserveraccountid")!=null)
  {
  int[] enableManageBoardIds=LordaTor.TieBa.BLL.Utility.GetEnableManageBoardIDs((int)CurrentContext.GetSession("userserveraccountid"));
  HttpContext.Current.Session["enablemanageboardids"]=enableManageBoardIds;
  }else
  {
  HttpContext.Current.Session["enablemanageboardids"]=null;
  }
  }
  private void DataRow2(StringBuilder result)
  {
  _dataRow2=LordaTor.TieBa.BLL.Utility.GetSetting();
  if(_dataRow2!=null)
  {
  result.Append(@"
");
  // When board creation is switched off in the settings, the visitor is sent to the tip page, and
  // the redirect ends the current response.
  if(!Convert.ToBool(_dataRow2["EnableCreateBoard"]))
  {
  result.Append(@"
");
  HttpContext.Current.Response.Redirect("tip.ashx?message="+HttpUtility.UrlEncode("抱歉,本站不允许创建贴吧"));
  result.Append(@"
");
  }
  result.Append(@"
");
  _dataRow2=null;
  }
  }
  private void Control3(StringBuilder result)
  {
  result.Append(@"
");
  // Only a request whose _action parameter is "addboard" counts as a submission. The posted code
  // is compared with the one stored in the session, and AddBoard runs only on a match, writing any
  // message back through the ref parameter.
  if(QueryString_action=="addboard")
  {
  if(string.IsNullOrEmpty(Text.Join(Formverificationcode,",")))
  {
  _message="验证码不能为空";
  }else if(CurrentContext.GetSessionString("addboardverificationcode")!=Text.Join(Formverificationcode,","))
  {
  _message="验证码错误";
  }else
  {
  _actionResult=LordaTor.TieBa.BLL.Action.AddBoard(ref _message,CurrentContext.GetSessionString("userserveraccountname"),Text.Join(Formboardname,","),(int)CurrentContext.GetSession("userserveraccountid"));
  }
  // The stored code is cleared after every attempt, right or wrong, so each generated code can be
  // used for only one submission.
  HttpContext.Current.Session["addboardverificationcode"]=null;
  }
  }
  private void DataRow3(StringBuilder result)
  {
  _dataRow3=LordaTor.TieBa.BLL.Utility.GetSetting();
  if(_dataRow3!=null)
  {
  result.Append(HtmlEncode1());
  _dataRow3=null;
  }
  }
  private string HtmlEncode1()
  {
  StringBuilder outputResult=new StringBuilder();
  outputResult.Append(_dataRow3["SiteName"].ToString());
  return HttpUtility.HtmlEncode(outputResult.ToString());
  }
  private void Control4(StringBuilder result)
  {
  // The return address is the site base plus _Url with a trailing "&" and then "?" removed, so
  // "addboard.ashx?keyword=x&" becomes "addboard.ashx?keyword=x"; it is URL-encoded because it is
  // passed as a backurl parameter.
  if(_backUrl==null)
  {
  _backUrl=HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl")+_Url.TrimEnd('?').TrimEnd('&'));
  }

  result.Append(@"
<div id=""userbar"">
<ul class=""userbar_nav"">
");
  // Logged-out visitors get register and login links; logged-in users get profile, personal page,
  // optional manage, password and logout links.
  if(CurrentContext.GetSession("userserveraccountid")==null)
  {
  result.Append(@"
<li><a href=""");
  result.Append(CurrentContext.GetApplicationString("userserverurl"));
  result.Append(@"registeraccount.ashx?backurl=");
  result.Append(_backUrl);
  result.Append(@""" target=""_self"">注册</a></li><li class=""split"">|</li><li><a href=""");
  result.Append(CurrentContext.GetApplicationString("userserverurl"));
  result.Append(@"login.ashx?backurl=");
  result.Append(_backUrl);
  result.Append(@""" target=""_self"">登录</a></li>
");
  }
  result.Append(@"
");
  if(CurrentContext.GetSession("userserveraccountid")!=null)
  {
  result.Append(@"
<li class=""username""><a href=""");
  result.Append(CurrentContext.GetApplicationString("userserverurl"));
  result.Append(@"updateaccount.ashx?backurl=");
  result.Append(_backUrl);
  result.Append(@""" target=""_self""><strong>");
  result.Append(CurrentContext.GetSessionString("userserveraccountname"));
  result.Append(@"</strong></a></li><li class=""split"">|</li><li><a href=""user.ashx?id=");
  result.Append(CurrentContext.GetSessionString("userserveraccountid"));
  result.Append(@""" target=""_blank"">我的i贴吧</a></li>");
  if(CurrentContext.GetSession("enablemanageboardids")!=null)
  {
  result.Append(@"<li class=""split"">|</li><li><a href=""user/index.ashx"" target=""_blank"">管理贴吧</a></li>");
  }
  result.Append(@"<li class=""split"">|</li><li><a href=""");
  result.Append(CurrentContext.GetApplicationString("userserverurl"));
  result.Append(@"updateaccountpassword.ashx?backurl=");
  result.Append(_backUrl);
  result.Append(@""" target=""_self"">修改密码</a></li><li class=""split"">|</li><li><a href=""");
  result.Append(CurrentContext.GetApplicationString("userserverurl"));
  result.Append(@"login.ashx?_action=exit&backurl=");
  result.Append(_backUrl);
  result.Append(@""" target=""_self"">退出</a></li>
");
  }
  result.Append(@"
</ul>
</div>");
  }
  /// <summary>
  /// The form action is chosen by _control5Type, from 1 to 4. Mode 1 shows three radio buttons and
  /// mode 2 adds a fourth for a search limited to _control5BoardID. Each radio button rewrites the
  /// form action when clicked, and the button matching the type is checked.
  /// </summary>
  private void Control5(StringBuilder result)
  {
  result.Append(@"<table id=""header"" border=""0"" cellpadding=""0"" cellspacing=""0"">
<tr>
<td class=""logo""><a href=""index.ashx"" target=""_self""><img src=""images/logo.gif"" alt=""");
  DataRow4(result);
  result.Append(@"""/></a></td>
<td class=""search"">
<form name=""search"" method=""post"" action=""
");
  if(_control5Type==1)
  {
  result.Append(@"searchboard.ashx");
  }
  result.Append(@"
");
  if(_control5Type==2)
  {
  result.Append(@"searchi.ashx");
  }
  result.Append(@"
");
  if(_control5Type==3)
  {
  result.Append(@"searchallreply.ashx");
  }
  result.Append(@"
");
  if(_control5Type==4)
  {
  result.Append(@"searchreply.ashx?boardid=");
  result.Append(_control5BoardID);
  }
  result.Append(@"
"">
<input name=""keyword"" value=""");
  result.Append(HtmlEncode3());
  result.Append(@""" tabindex=""1"" autocomplete=""off"" maxlength=""256"" size=""42"" class=""keyword""/><button type=""submit"">搜索一下</button>
<p>
");
  if(_control5Mode==1)
  {
  result.Append(@"
<input type=""radio"" id=""t1"" name=""t"" onclick=""document.search.action='searchboard.ashx';"" ");
  if(_control5Type==1)
  {
  result.Append("checked");
  }
  result.Append(@"/><label for=""t1"">进入贴吧</label>
<input type=""radio"" id=""t2"" name=""t"" onclick=""document.search.action='searchi.ashx';"" ");
  if(_control5Type==2)
  {
  result.Append("checked");
  }
  result.Append(@"/><label for=""t2"">进入i贴吧</label>
<input type=""radio"" id=""t3"" name=""t"" onclick=""document.search.action='searchallreply.ashx';"" ");
  if(_control5Type==3)
  {
  result.Append("checked");
  }
  result.Append(@"/><label for=""t3"">贴子搜索</label>
");
  }
  result.Append(@"
");
  if(_control5Mode==2)
  {
  result.Append(@"
<input type=""radio"" id=""t1"" name=""t"" onclick=""document.search.action='searchboard.ashx';"" ");
  if(_control5Type==1)
  {
  result.Append("checked");
  }
  result.Append(@"/><label for=""t1"">进入贴吧</label>
<input type=""radio"" id=""t2"" name=""t"" onclick=""document.search.action='searchi.ashx';"" ");
  if(_control5Type==2)
  {
  result.Append("checked");
  }
  result.Append(@"/><label for=""t2"">进入i贴吧</label>
<input type=""radio"" id=""t3"" name=""t"" onclick=""document.search.action='searchallreply.ashx';"" ");
  if(_control5Type==3)
  {
  result.Append("checked");
  }
  result.Append(@"/><label for=""t3"">贴子搜索</label>
<input type=""radio"" id=""t4"" name=""t"" onclick=""document.search.action='searchreply.ashx?boardid=");
  result.Append(_control5BoardID);
  result.Append(@"';"" ");
  if(_control5Type==4)
  {
  result.Append("checked");
  }
  result.Append(@"/><label for=""t4"">本吧贴子搜索</label>
");
  }
  result.Append(@"
</p>
</form>
</td>
</tr>
</table>");
  }
  private void DataRow4(StringBuilder result)
  {
  _dataRow4=LordaTor.TieBa.BLL.Utility.GetSetting();
  if(_dataRow4!=null)
  {
  result.Append(HtmlEncode2());
  _dataRow4=null;
  }
  }
  private string HtmlEncode2()
  {
  StringBuilder outputResult=new StringBuilder();
  outputResult.Append(_dataRow4["SiteName"].ToString());
  return HttpUtility.HtmlEncode(outputResult.ToString());
  }
  /// <summary>
  /// A null keyword appends nothing, so the search box is left empty rather than throwing.
  /// </summary>
  private string HtmlEncode3()
  {
  StringBuilder outputResult=new StringBuilder();
  outputResult.Append(_control5Keyword);
  return HttpUtility.HtmlEncode(outputResult.ToString());
  }
  private void Control6(StringBuilder result)
  {
  if(_backUrl==null)
  {
  _backUrl=HttpUtility.UrlEncode(CurrentContext.GetApplicationString("htiebaurl")+_Url.TrimEnd('?').TrimEnd('&'));
  }
  result.Append(@"
点此<a href=""");
  result.Append(CurrentContext.GetApplicationString("userserverurl"));
  result.Append(@"login.ashx?backurl=");
  result.Append(_backUrl);
  result.Append(@""" target=""_top"">登录</a>
（若您还没有账号,请点此<a href=""");
  result.Append(CurrentContext.GetApplicationString("userserverurl"));
  result.Append(@"registeraccount.ashx?backurl=");
  result.Append(_backUrl);
  result.Append(@""" target=""_top"">注册</a>）");
  }
  /// <summary>
  /// The name box is prefilled from the query-string keyword only, not from a posted board name.
  /// </summary>
  private string HtmlEncode4()
  {
  StringBuilder outputResult=new StringBuilder();
  outputResult.Append(QueryStringkeyword);
  return HttpUtility.HtmlEncode(outputResult.ToString());
  }
  /// <summary>
  /// The confirmation shows the posted board name, comma-joined if it was posted more than once.
  /// </summary>
  private string HtmlEncode5()
  {
  StringBuilder outputResult=new StringBuilder();
  outputResult.Append(Text.Join(Formboardname,","));
  return HttpUtility.HtmlEncode(outputResult.ToString());
  }
  private void Control7(StringBuilder result)
  {
  DataRow5(result);
  }
  private void DataRow5(StringBuilder result)
  {
  _dataRow5=LordaTor.TieBa.BLL.Utility.GetSetting();
  if(_dataRow5!=null)
  {
  result.Append(@"
<div id=""footer"">
<p>
");
  result.Append(_dataRow5["Copyright"].ToString());
  result.Append(@"&nbsp;
");
  if(_dataRow5["ICP"].ToString()!="")
  {
  result.Append(@"<a href=""http://www.miibeian.gov.cn"" target=""_blank"" class=""icp"">");
  result.Append(HtmlEncode6());
  result.Append(@"</a>&nbsp;");
  }
  result.Append(@"
<a href=""about.ashx"" target=""_self"">关于我们</a>
</p>
<p>");
  result.Append(_dataRow5["TrackingCodes"].ToString());
  result.Append(@"</p>
</div>
");
  _dataRow5=null;
  }
  }
  private string HtmlEncode6()
  {
  StringBuilder outputResult=new StringBuilder();
  outputResult.Append(_dataRow5["ICP"].ToString());
  return HttpUtility.HtmlEncode(outputResult.ToString());
  }

}
}
