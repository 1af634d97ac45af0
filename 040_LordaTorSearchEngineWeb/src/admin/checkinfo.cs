using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.SearchEngine.BLL;

namespace LordaTor.SearchEngine.Web.admin
{
	/// <summary>
	/// 检查信息类,提供对门户信息网信息检查的功能.<br/>
	/// 使用这个类的实例,可检查信息.
	/// </summary>
	public class checkinfo: IDisposable
	{
		///<summary>查询字符串_action.</summary>
		public string QueryString_action;
		///<summary>查询字符串id.</summary>
		public string QueryStringid;
		///<summary>查询字符串_id.</summary>
		public string QueryString_id;
		///<summary>查询字符串provinceid.</summary>
		public string QueryStringprovinceid;
		///<summary>查询字符串cityid.</summary>
		public string QueryStringcityid;
		///<summary>查询字符串SelectPaging1的参数order的值.</summary>
		public string QueryStringselectpaging1order;
		///<summary>查询字符串SelectPaging1的参数pageno的值.</summary>
		public string QueryStringselectpaging1pageno;
		///<summary>表单additional.</summary>
		public string[] Formadditional;
		///<summary>表单author.</summary>
		public string[] Formauthor;
		///<summary>表单cityid.</summary>
		public string[] Formcityid;
		///<summary>表单content.</summary>
		public string[] Formcontent;
		///<summary>表单createdate.</summary>
		public string[] Formcreatedate;
		///<summary>表单imageurl.</summary>
		public string[] Formimageurl;
		///<summary>表单linkurl.</summary>
		public string[] Formlinkurl;
		///<summary>表单provinceid.</summary>
		public string[] Formprovinceid;
		///<summary>表单title.</summary>
		public string[] Formtitle;
		
		//Private Fields
		private string _physicalApplicationPath;
		private string _directoryPath;
		private bool _isStaticMode;
		private string _generateFileExtension;
		private string _idUrl;
		private string __actionUrl;
		private string _Url;
		
		//Connection
		private Connection _connectionhailisearchengine;
		
		//Variables
		private DataTable _dataTable1;
		private string _dataTable1Order;
		private bool _choose1IsBreak;
		private DataPaging _selectPaging1;
		private string _selectPaging1Order;
		private string _selectPaging1OrderColumnName;
		private bool _selectPaging1OrderIsAsc;
		private int _selectPaging1Rows1RowIndex;
		private bool _choose2IsBreak;
		private DateTime _dateFormat1;
		private DateTime _dateFormat2;
		private DateTime _dateFormat3;
		private bool _choose3IsBreak;
		private DateTime _dateFormat4;
		private DateTime _dateFormat5;
		private DateTime _dateFormat6;
		private int _selectPaging1PagingNo1BeginNo;
		private int _selectPaging1PagingNo1EndNo;
		private int _selectPaging1PagingNo1PL1No;
		private int _selectPaging1PagingNo1PR1No;
		private DataRow _selectRow1;
		private DataTable _dataTable2;
		private string _dataTable2Order;
		private bool _actionResult;
		private string _message;
		
		///<summary>生成出来的结果.</summary>
		public StringBuilder Result = new StringBuilder(17149);
		
		///<summary>初始化HaiLi.SearchEngine.Web.admin.checkinfo的新实例.</summary>
		///<param name="physicalApplicationPath">ASP.NET应用程序的虚拟根目录的物理文件系统目录.</param>
		///<param name="directoryPath">生成出来的页面的目录路径.</param>
		public checkinfo(string physicalApplicationPath,string directoryPath)
		{
			_physicalApplicationPath=physicalApplicationPath;
			_directoryPath=directoryPath;
			_connectionhailisearchengine=ConnectionPool.GetConnection("hailisearchengine");
		}
		
		///<summary>解构函数.</summary>
		~checkinfo()
		{
			Dispose(false);
		}
		
		/// <summary>
        /// 在Result中生成活动页面.
        /// </summary> 
		public StringBuilder GenerateActivePage()
		{
			_isStaticMode=false;
			Load();
			return Result;
		}
		
		/// <summary>
        /// 在Result中生成静态页面.
        /// </summary> 
        /// <param name="fileName">带拓展名的静态页面的文件名.</param>
		public StringBuilder GenerateStaticPage(out string fileName,string extension)
		{
			_isStaticMode=true;
			_generateFileExtension=extension;
			Load();
			fileName=GetUrl(null,null);
			return Result;
		}
		
		
		private void Load()
		{
			_Url=GetBaseUrl(null);
			__actionUrl=GetBaseUrl("_action")+"_action";
			_idUrl=GetBaseUrl("id")+"id";
			
			StringBuilder result=Result;
			if(result.Length>0)
			{
				result.Remove(0,result.Length);
			}
			Control1(result);
			result.Append("\r\n");
			Control2(result);
			result.Append("\r\n");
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
			result.Append("\r\n");
			DataTable1(result);
			result.Append(@"
<div class=""tab"">
<ul>
<li class=""first""></li>
");
			_choose1IsBreak=false;
			result.Append("\r\n");
			if(!_choose1IsBreak&&QueryStringcityid!=null)
			{
				_choose1IsBreak=true;
				result.Append("\r\n");
				result.Append("<li><a href=\"index.ashx?cityid=");
				result.Append(QueryStringcityid);
				result.Append(@""" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""checkinfo.ashx?cityid=");
				result.Append(QueryStringcityid);
				result.Append(@""" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li><a href=""listinfosource.ashx?cityid=");
				result.Append(QueryStringcityid);
				result.Append(@""" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li><a href=""collectinfos.ashx?cityid=");
				result.Append(QueryStringcityid);
				result.Append("\" target=\"_self\">采集数据</a></li>\r\n");
				if((int?)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					result.Append("\r\n");
					result.Append("<li class=\"divide\">|</li>\r\n<li><a href=\"setting.ashx?cityid=");
					result.Append(QueryStringcityid);
					result.Append("\" target=\"_self\">基本设置</a></li>\r\n");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			if(!_choose1IsBreak&&QueryStringprovinceid!=null)
			{
				_choose1IsBreak=true;
				result.Append("\r\n");
				result.Append("<li><a href=\"index.ashx?provinceid=");
				result.Append(QueryStringprovinceid);
				result.Append(@""" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""checkinfo.ashx?provinceid=");
				result.Append(QueryStringprovinceid);
				result.Append(@""" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li><a href=""listinfosource.ashx?provinceid=");
				result.Append(QueryStringprovinceid);
				result.Append(@""" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li><a href=""collectinfos.ashx?provinceid=");
				result.Append(QueryStringprovinceid);
				result.Append("\" target=\"_self\">采集数据</a></li>\r\n");
				if((int?)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					result.Append("\r\n");
					result.Append("<li class=\"divide\">|</li>\r\n<li><a href=\"setting.ashx?provinceid=");
					result.Append(QueryStringprovinceid);
					result.Append("\" target=\"_self\">基本设置</a></li>\r\n");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			if(!_choose1IsBreak)
			{
				result.Append("\r\n");
				result.Append(@"<li><a href=""index.ashx"" target=""_self"">信息管理</a></li>
<li class=""divide"">|</li>
<li class=""focus""><a href=""checkinfo.ashx"" target=""_self"">信息审核</a></li>
<li class=""divide"">|</li>
<li><a href=""listinfosource.ashx"" target=""_self"">数据来源</a></li>
<li class=""divide"">|</li>
<li><a href=""collectinfos.ashx"" target=""_self"">采集数据</a></li>
");
				if((int?)CurrentContext.GetSession("adminserveraccountid")==10001)
				{
					result.Append("\r\n");
					result.Append("<li class=\"divide\">|</li>\r\n<li><a href=\"setting.ashx\" target=\"_self\">基本设置</a></li>\r\n");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			result.Append(@"
</ul>
</div>

");
			SelectPaging1(result);
			result.Append("\r\n");
			result.Append(@"
<div style=""clear:both""><hr/></div>

");
			if(QueryStringid!=null)
			{
				result.Append("\r\n");
				SelectRow1(result);
				result.Append("\r\n");
			}
			result.Append("\r\n");
			result.Append(@"
<div id=""message"">
");
			if(_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n提示:");
				result.Append(_message);
				result.Append("\r\n");
			}
			result.Append(@"
</div>
</body>
</html>
");
			if(!_actionResult&&!string.IsNullOrEmpty(_message))
			{
				result.Append("\r\n");
				result.Append("<script>ShowMessageDialog(\"提示\",\"");
				result.Append(_message);
				result.Append("\");</script>\r\n");
			}
			result.Append("\r\n");
		}
		
		private string GetBaseUrl(string key)
		{
			string result=_directoryPath+"checkinfo.ashx?";
			bool isFirst=true;
			if(key!="id"&&!string.IsNullOrEmpty(QueryStringid))
			{
				isFirst=false;
				result=result+"id="+QueryStringid;
			}
			if(key!="provinceid"&&!string.IsNullOrEmpty(QueryStringprovinceid))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"provinceid="+QueryStringprovinceid;
				}
				else
				{
					result=result+"&provinceid="+QueryStringprovinceid;
				}
			}
			if(key!="cityid"&&!string.IsNullOrEmpty(QueryStringcityid))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"cityid="+QueryStringcityid;
				}
				else
				{
					result=result+"&cityid="+QueryStringcityid;
				}
			}
			if(key!="selectpaging1order"&&!string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					result=result+"&selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if(key!="selectpaging1pageno"&&!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
				else
				{
					result=result+"&selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
			}
			if(!isFirst)
			{
				result+="&";
			}
			return result;
		}
		
		private string GetUrl(string key,string value)
		{
			if(_isStaticMode)
			{
				string fileUrl="checkinfo";
				if(key=="id")
				{
					fileUrl=fileUrl+"id"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringid))
				{
					fileUrl=fileUrl+"id"+QueryStringid;
				}
				if(key=="provinceid")
				{
					fileUrl=fileUrl+"provinceid"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringprovinceid))
				{
					fileUrl=fileUrl+"provinceid"+QueryStringprovinceid;
				}
				if(key=="cityid")
				{
					fileUrl=fileUrl+"cityid"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringcityid))
				{
					fileUrl=fileUrl+"cityid"+QueryStringcityid;
				}
				if(key=="selectpaging1order")
				{
					fileUrl=fileUrl+"selectpaging1order"+HttpUtility.UrlEncode(value);
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
				{
					fileUrl=fileUrl+"selectpaging1order"+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				if(key=="selectpaging1pageno")
				{
					fileUrl=fileUrl+"selectpaging1pageno"+value;
				}
				else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
				{
					fileUrl=fileUrl+"selectpaging1pageno"+QueryStringselectpaging1pageno;
				}
				fileUrl+=_generateFileExtension;
				return fileUrl;
			}
			string result="checkinfo.ashx?";
			bool isFirst=true;
			if(key=="id")
			{
				isFirst=false;
				result=result+"id="+value;
			}
			else if(!string.IsNullOrEmpty(QueryStringid))
			{
				isFirst=false;
				result=result+"id="+QueryStringid;
			}
			if(key=="provinceid")
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"provinceid="+value;
				}
				else
				{
					result=result+"&provinceid="+value;
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringprovinceid))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"provinceid="+QueryStringprovinceid;
				}
				else
				{
					result=result+"&provinceid="+QueryStringprovinceid;
				}
			}
			if(key=="cityid")
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"cityid="+value;
				}
				else
				{
					result=result+"&cityid="+value;
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringcityid))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"cityid="+QueryStringcityid;
				}
				else
				{
					result=result+"&cityid="+QueryStringcityid;
				}
			}
			if(key=="selectpaging1order")
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"selectpaging1order="+HttpUtility.UrlEncode(value);
				}
				else
				{
					result=result+"&selectpaging1order="+HttpUtility.UrlEncode(value);
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringselectpaging1order))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
				else
				{
					result=result+"&selectpaging1order="+HttpUtility.UrlEncode(QueryStringselectpaging1order);
				}
			}
			if(key=="selectpaging1pageno")
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"selectpaging1pageno="+value;
				}
				else
				{
					result=result+"&selectpaging1pageno="+value;
				}
			}
			else if(!string.IsNullOrEmpty(QueryStringselectpaging1pageno))
			{
				if(isFirst)
				{
					isFirst=false;
					result=result+"selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
				else
				{
					result=result+"&selectpaging1pageno="+QueryStringselectpaging1pageno;
				}
			}
			return result;
		}
		
		private void Control1(StringBuilder result)
		{
			if(CurrentContext.GetApplication("htiebaadminurl")==null)
			{
				string searchEngineAdminurl=HttpContext.Current.Request.Url.AbsoluteUri;
				if(searchEngineAdminurl.IndexOf('?')>-1)
				{
					searchEngineAdminurl=searchEngineAdminurl.Substring(0,searchEngineAdminurl.IndexOf('?'));
				}
				searchEngineAdminurl=searchEngineAdminurl.Substring(0,searchEngineAdminurl.LastIndexOf('/')+1);
				XmlDocument doc=ConfigFile.Read(_physicalApplicationPath+"application.config");
				if(CurrentContext.GetApplication("adminservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("adminserverurl")==null)
					{
						string adminServerurl=doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
						if(adminServerurl=="")
						{
							adminServerurl=searchEngineAdminurl+"../";
						}
						else if(adminServerurl[0]=='/')
						{
							string hostPart=searchEngineAdminurl.Substring(searchEngineAdminurl.IndexOf("://")+3);
							adminServerurl=searchEngineAdminurl.Substring(0,searchEngineAdminurl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+adminServerurl;
						}
						else if(adminServerurl.IndexOf("://")<0)
						{
							adminServerurl=searchEngineAdminurl+"../"+adminServerurl;
						}
						HttpContext.Current.Application["adminserverurl"]=adminServerurl;
						HttpContext.Current.Application["adminserverkey"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["adminservervector"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["adminservernextclienturl"]=doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("userservernextclienturl")==null)
				{
					if(CurrentContext.GetApplication("userserverurl")==null)
					{
						string userServerurl=doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
						if(userServerurl=="")
						{
							userServerurl=searchEngineAdminurl+"../";
						}
						else if(userServerurl[0]=='/')
						{
							string hostPart=searchEngineAdminurl.Substring(searchEngineAdminurl.IndexOf("://")+3);
							userServerurl=searchEngineAdminurl.Substring(0,searchEngineAdminurl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+userServerurl;
						}
						else if(userServerurl.IndexOf("://")<0)
						{
							userServerurl=searchEngineAdminurl+"../"+userServerurl;
						}
						HttpContext.Current.Application["userserverurl"]=userServerurl;
						HttpContext.Current.Application["userserverkey"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
						HttpContext.Current.Application["userservervector"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
					}
					HttpContext.Current.Application["userservernextclienturl"]=doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
				}
				if(CurrentContext.GetApplication("advertisementserverurl")==null)
				{
					string advertisementServerurl=doc.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
					if(advertisementServerurl=="")
					{
							advertisementServerurl=searchEngineAdminurl+"../";
					}
					else if(advertisementServerurl[0]=='/')
					{
						string hostPart=searchEngineAdminurl.Substring(searchEngineAdminurl.IndexOf("://")+3);
						advertisementServerurl=searchEngineAdminurl.Substring(0,searchEngineAdminurl.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+advertisementServerurl;
					}
					else if(advertisementServerurl.IndexOf("://")<0)
					{
						advertisementServerurl=searchEngineAdminurl+"../"+advertisementServerurl;
					}
					HttpContext.Current.Application["advertisementserverurl"]=advertisementServerurl;
					
				}
				if(CurrentContext.GetApplication("searchengineurl")==null)
				{
					HttpContext.Current.Application["searchengineurl"]=searchEngineAdminurl+"../";
				}
				HttpContext.Current.Application["searchengineadminurl"]=searchEngineAdminurl;
			}
		}
		
		private void Control2(StringBuilder result)
		{
			if(CurrentContext.GetSession("adminserveraccountid")==null)
			{
				if(CurrentContext.GetCookie("adminserveraccount","data")!=null)
				{
					try
					{
						string adminserveraccountString=Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount","data"),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
						string adminserveraccountEncryptedString=Security.AESEncrypt(adminserveraccountString+","+System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
						string reply=Http.Request(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin"+"&data="+adminserveraccountEncryptedString,10000,System.Text.Encoding.UTF8);
						if(reply!="")
						{
							HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reply.Split(',')[0]);
							HttpContext.Current.Session["adminserveraccountname"]=reply.Substring(reply.IndexOf(',') + 1);
						}
						else
						{
							HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
							string[] hostArray=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
							HttpCookie adminserveraccountCookie=new HttpCookie("adminserveraccount");
							adminserveraccountCookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostArray.Length>1?"."+hostArray[hostArray.Length-2]+"."+hostArray[hostArray.Length-1]:"";
							adminserveraccountCookie.Path="/";
							adminserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
							adminserveraccountCookie.HttpOnly=true;
							HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
							HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+_Url.TrimEnd('?').TrimEnd('&')));
						}
					}
					catch
					{
						HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
						string[] hostArray=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
						HttpCookie adminserveraccountCookie=new HttpCookie("adminserveraccount");
						adminserveraccountCookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns&&hostArray.Length>1?"."+hostArray[hostArray.Length-2]+"."+hostArray[hostArray.Length-1]:"";
						adminserveraccountCookie.Path="/";
						adminserveraccountCookie.Expires=System.DateTime.Now.AddDays(1);
						adminserveraccountCookie.HttpOnly=true;
						HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
						HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+_Url.TrimEnd('?').TrimEnd('&')));
					}
				}
				else
				{
					HttpContext.Current.Response.Redirect(CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(CurrentContext.GetApplicationString("searchengineadminurl")+_Url.TrimEnd('?').TrimEnd('&')));
				}
			}
		}
		
		private void Control3(StringBuilder result)
		{		
			result.Append("\r\n");
			if(QueryString_action!=null)
			{
				switch(QueryString_action)
				{
				case "addinfo":
					_actionResult=LordaTor.SearchEngine.BLL.Action.AddInfo(ref _message,Text.Join(Formadditional,","),Text.Join(Formauthor,","),(short)(Text.Join(Formcityid,",")!=null?int.Parse(Formcityid[0]):0),Text.Join(Formcontent,","),DateTime.Parse(Formcreatedate[0]),Text.Join(Formimageurl,","),Text.Join(Formlinkurl,","),(byte)(Formprovinceid!=null?int.Parse(Formprovinceid[0]):0),Text.Join(Formtitle,","));
					break;
				case "updateinfo":
					_actionResult=LordaTor.SearchEngine.BLL.Action.UpdateInfo(ref _message,int.Parse(QueryStringid),Text.Join(Formadditional,","),Text.Join(Formauthor,","),(short)(Text.Join(Formcityid,",")!=null?int.Parse(Formcityid[0]):0),Text.Join(Formcontent,","),DateTime.Parse(Formcreatedate[0]),Text.Join(Formimageurl,","),Text.Join(Formlinkurl,","),(byte)(Formprovinceid!=null?int.Parse(Formprovinceid[0]):0),Text.Join(Formtitle,","));
					break;
				case "setinfotopnumber":
					_actionResult=LordaTor.SearchEngine.BLL.Action.SetInfoTopNumber(ref _message,int.Parse(QueryString_id));
					break;
				case "cancelinfotopnumber":
					_actionResult=LordaTor.SearchEngine.BLL.Action.CancelInfoTopNumber(ref _message,int.Parse(QueryString_id));
					break;
				case "incinfotopnumber":
					_actionResult=LordaTor.SearchEngine.BLL.Action.IncInfoTopNumber(ref _message,int.Parse(QueryString_id));
					break;
				case "decinfotopnumber":
					_actionResult=LordaTor.SearchEngine.BLL.Action.DecInfoTopNumber(ref _message,int.Parse(QueryString_id));
					break;
				case "deleteinfo":
					_actionResult=LordaTor.SearchEngine.BLL.Action.DeleteInfo(ref _message,int.Parse(QueryString_id));
					break;
				case "toblacklistinfo":
					_actionResult=LordaTor.SearchEngine.BLL.Action.ToBlackList(ref _message,int.Parse(QueryString_id));
					break;
				case "passinfo":
					_actionResult=LordaTor.SearchEngine.BLL.Action.PassInfo(ref _message,int.Parse(QueryString_id));
					break;
				case "unpassinfo":
					_actionResult=LordaTor.SearchEngine.BLL.Action.DeleteInfo(ref _message,int.Parse(QueryString_id));
					break;
				}
			}
			result.Append("\r\n");
		}
		
		//Template Positions
		private void Control4(StringBuilder result)
		{
			result.Append(@"<div id=""accountbar"">
<b>");
			result.Append(CurrentContext.GetSessionString("adminserveraccountname"));
			result.Append(@"</b>|<a href=""../s.ashx"" target=""_blank"">网站首页</a>|<a href=""#"" onclick=""ShowUrlDialog('广告','");
			result.Append(CurrentContext.GetApplicationString("advertisementserverurl"));
			result.Append("admin/listadvertisement.ashx');\">广告</a>");
			if((int?)CurrentContext.GetSession("adminserveraccountid")==10001)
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
			result.Append(@""" target=""_top"">退出</a>
&nbsp;&nbsp;&nbsp;&nbsp;&copy;2010-2011</label><a href=""http://www.vendor.example"" target=""_blank"">示例软件</a>
</div>");
		}
		
		//Private Methods
		private string UrlEncode1()
		{
			StringBuilder url=new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("searchengineadminurl"));
			url.Append(_Url.TrimEnd('?').TrimEnd('&'));
			return HttpUtility.UrlEncode(url.ToString());
		}
		
		private string UrlEncode2()
		{
			StringBuilder url=new StringBuilder();
			url.Append(CurrentContext.GetApplicationString("searchengineadminurl"));
			url.Append(_Url.TrimEnd('?').TrimEnd('&'));
			return HttpUtility.UrlEncode(url.ToString());
		}
		
		
		private void DataTable1(StringBuilder result)
		{
			_dataTable1Order="";
			_dataTable1=Utility.GetProvinceTop();
			if(_dataTable1!=null&&_dataTable1.Rows.Count>0)
			{
				result.Append("\r\n");
				result.Append(@"<table id=""header"">
<tr>
<td>
地区:<select name=""provinceid2"" id=""provinceid2"" onchange=""UpdateCity('2',true,0);GoProvince();""></select>
<select name=""cityid2"" id=""cityid2"" onchange=""GoCity();""></select>
<script>
");
				if(QueryStringprovinceid==null&&QueryStringcityid==null)
				{
					result.Append("UpdateProvince('2',true,0,0);");
					result.Append("UpdateCity('2',true,0);");
				}
				result.Append("\r\n");
				if(QueryStringprovinceid!=null)
				{
					result.Append("UpdateProvince('2',true,");
					result.Append(QueryStringprovinceid);
					result.Append(",0);");
				}
				result.Append("\r\n");
				if(QueryStringcityid==null)
				{
					result.Append("UpdateCity('2',true,0);");
				}
				result.Append("\r\n");
				if(QueryStringcityid!=null)
				{
					result.Append("UpdateProvince('2',true,0,");
					result.Append(QueryStringcityid);
					result.Append(");UpdateCity('2',true,");
					result.Append(QueryStringcityid);
					result.Append(");");
				}
				result.Append("\r\n");
				result.Append("</script>\r\n</td>\r\n</tr>\r\n</table>\r\n");
			}
			_dataTable1=null;
		}
		
		private void SelectPaging1(StringBuilder result)
		{
			if(BeginSelectPaging1())
			{
				result.Append("\r\n");
				result.Append("<div class=\"datagrid\">\r\n<form name=\"list\" method=\"post\" action=\"");
				result.Append(__actionUrl);
				result.Append(@"=delete"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""10""></th>
<th>");
				if(_selectPaging1OrderColumnName=="title"&&_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","Title desc"));
					result.Append("\">标题▲</a>");
				}
				if(_selectPaging1OrderColumnName=="title"&&!_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","Title"));
					result.Append("\">标题▼</a>");
				}
				if(_selectPaging1OrderColumnName!="title")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","Title asc"));
					result.Append("\">标题</a>");
				}
				result.Append(@"</th>
<th width=""70"">");
				if(_selectPaging1OrderColumnName=="createdate"&&_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","CreateDate desc"));
					result.Append("\">创建时间▲</a>");
				}
				if(_selectPaging1OrderColumnName=="createdate"&&!_selectPaging1OrderIsAsc)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","CreateDate"));
					result.Append("\">创建时间▼</a>");
				}
				if(_selectPaging1OrderColumnName!="createdate")
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1order","CreateDate asc"));
					result.Append("\">创建时间</a>");
				}
				result.Append(@"</th>
<th width=""100"">审核</th>
</tr>
</thead>
<tbody>
");
				_selectPaging1Rows1RowIndex=0;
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
				result.Append(@"
</tbody>
</table>
</form>
");
				SelectPaging1PagingNo1(result);
				result.Append("\r\n");
				result.Append("</div>\r\n");
				result.Append("\r\n");
				_selectPaging1.Dispose();
				_selectPaging1=null;
			}
			else
			{
				result.Append("<p class=\"tip\">暂时还没有待审核信息</p>");
			}
		}
		
		private bool BeginSelectPaging1()
		{
			Connection connection=_connectionhailisearchengine;
			string tableName="Info";
			string selectColumnNames="Title,CreateDate,id,ispassed";
			string where=GetWhere();
			_selectPaging1Order="CreateDate asc";
			if(QueryStringselectpaging1order!=null)
			{
				_selectPaging1Order=QueryStringselectpaging1order;
				_selectPaging1Order=HttpUtility.UrlDecode(_selectPaging1Order);
			}
			if(!string.IsNullOrEmpty(_selectPaging1Order))
			{
				string[] orderExpression=_selectPaging1Order.Split(new char[]{','},StringSplitOptions.None)[0].Split(new char[]{' '},StringSplitOptions.None);
				_selectPaging1OrderColumnName=orderExpression[0].ToLower();
				_selectPaging1OrderIsAsc=orderExpression.Length==1||orderExpression[1]=="asc";
				if(_selectPaging1OrderColumnName!="title"&&_selectPaging1OrderColumnName!="createdate")
				{
					_selectPaging1OrderColumnName="createdate";
					_selectPaging1OrderIsAsc=true;
				}
				_selectPaging1Order=(_selectPaging1OrderColumnName=="title"?"Title":"CreateDate")+(_selectPaging1OrderIsAsc?" asc":" desc");
			}
			_selectPaging1Order=SqlString.FormatOrder(connection.Type,_selectPaging1Order);
			bool distinct=false;
			int pageSize=5;
			int pageNo=1;
			if(QueryStringselectpaging1pageno!=null)
			{
				pageNo=int.Parse(QueryStringselectpaging1pageno);
			}
			string sql=SqlString.SelectValue(connection.Type,tableName,"count(ID)",where,"","");
			int foundRows=connection.SelectInt(sql);
			if(pageNo<0)
			{
				int pageCount=foundRows/pageSize;
				if(foundRows%pageSize>0)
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
			string keyColumnName="ID";
			sql=SqlString.SelectPaging(connection.Type,tableName,selectColumnNames,where,_selectPaging1Order,distinct,pageSize,pageNo,foundRows,keyColumnName);
			_selectPaging1=connection.SelectPaging(sql,foundRows,pageNo,pageSize);
			return _selectPaging1!=null;
		}
		
		private void SelectPaging1Rows1Row1(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append("<tr>\r\n<td>\r\n");
			if(QueryStringid!=null)
			{
				result.Append("\r\n");
				if(int.Parse(QueryStringid)==System.Convert.ToInt32((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"]))
				{
					result.Append("<font color=\"green\">▶</font>");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			result.Append("</td>\r\n<td class=\"title\"><a href=\"");
			result.Append(_idUrl);
			result.Append("=");
			result.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"].ToString());
			result.Append("\">");
			result.Append(HtmlEncode1());
			result.Append("</a></td>\r\n");
			result.Append("<td>\r\n");
			_choose2IsBreak=false;
			result.Append("\r\n");
			if(!_choose2IsBreak&&Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"])>=DateTime.GetToday())
			{
				_choose2IsBreak=true;
				_dateFormat1=Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"]);
				if(_dateFormat1!=null)
				{
					result.Append(_dateFormat1.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat1.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak&&Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"])>=DateTime.GetYearStartDate())
			{
				_choose2IsBreak=true;
				_dateFormat2=Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"]);
				if(_dateFormat2!=null)
				{
					result.Append(_dateFormat2.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat2.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose2IsBreak)
			{
				_dateFormat3=Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"]);
				if(_dateFormat3!=null)
				{
					result.Append(_dateFormat3.GetYear(4));
					result.Append("-");
					result.Append(_dateFormat3.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat3.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n");
			result.Append("<td>\r\n");
			if(!Convert.ToBool((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["IsPassed"]))
			{
				result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('审核通过','");
				result.Append(__actionUrl);
				result.Append("=passinfo&_id=");
				result.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"].ToString());
				result.Append("')\">审核通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核不通过','");
				result.Append(__actionUrl);
				result.Append("=unpassinfo&_id=");
				result.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"].ToString());
				result.Append("')\">审核不通过</a>");
			}
			result.Append("\r\n</td>\r\n");
			result.Append("</tr>\r\n");
		}
		
		private string HtmlEncode1()
		{
			StringBuilder text=new StringBuilder();
			text.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["Title"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		
		private void SelectPaging1Rows1Row2(StringBuilder result)
		{
			result.Append("\r\n");
			result.Append("<tr class=\"stripe\">\r\n<td>\r\n");
			if(QueryStringid!=null)
			{
				result.Append("\r\n");
				if(int.Parse(QueryStringid)==System.Convert.ToInt32((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"]))
				{
					result.Append("<font color=\"green\">▶</font>");
				}
				result.Append("\r\n");
			}
			result.Append("\r\n");
			result.Append("</td>\r\n<td class=\"title\"><a href=\"");
			result.Append(_idUrl);
			result.Append("=");
			result.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"].ToString());
			result.Append("\">");
			result.Append(HtmlEncode2());
			result.Append("</a></td>\r\n");
			result.Append("<td>\r\n");
			_choose3IsBreak=false;
			result.Append("\r\n");
			if(!_choose3IsBreak&&Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"])>=DateTime.GetToday())
			{
				_choose3IsBreak=true;
				_dateFormat4=Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"]);
				if(_dateFormat4!=null)
				{
					result.Append(_dateFormat4.GetHour(2));
					result.Append(":");
					result.Append(_dateFormat4.GetMinute(2));
				}
			}
			result.Append("\r\n");
			if(!_choose3IsBreak&&Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"])>=DateTime.GetYearStartDate())
			{
				_choose3IsBreak=true;
				_dateFormat5=Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"]);
				if(_dateFormat5!=null)
				{
					result.Append(_dateFormat5.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat5.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			if(!_choose3IsBreak)
			{
				_dateFormat6=Convert.ToDateTime((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["CreateDate"]);
				if(_dateFormat6!=null)
				{
					result.Append(_dateFormat6.GetYear(4));
					result.Append("-");
					result.Append(_dateFormat6.Value.Month.ToString());
					result.Append("-");
					result.Append(_dateFormat6.Value.Day.ToString());
				}
			}
			result.Append("\r\n");
			result.Append("\r\n</td>\r\n");
			result.Append("<td>\r\n");
			if(!Convert.ToBool((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["IsPassed"]))
			{
				result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('审核通过','");
				result.Append(__actionUrl);
				result.Append("=passinfo&_id=");
				result.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"].ToString());
				result.Append("')\">审核通过</a> / <a href=\"#\" onclick=\"UrlActionConfirm('审核不通过','");
				result.Append(__actionUrl);
				result.Append("=unpassinfo&_id=");
				result.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["ID"].ToString());
				result.Append("')\">审核不通过</a>");
			}
			result.Append("\r\n</td>\r\n");
			result.Append("</tr>\r\n");
		}
		
		private string HtmlEncode2()
		{
			StringBuilder text=new StringBuilder();
			text.Append((_selectPaging1.Value.Rows[_selectPaging1Rows1RowIndex])["Title"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		
		private void SelectPaging1PagingNo1(StringBuilder result)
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
			if(_selectPaging1.PageCount>1)
			{
				result.Append("\r\n");
				result.Append("<div class=\"pager\">\r\n");
				if(_selectPaging1.PageNo!=1&&_selectPaging1.PageCount>10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno","1"));
					result.Append("\">首页</a><a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PrevPageNo.ToString()));
					result.Append("\">上一页</a>");
				}
				result.Append("\r\n");
				_selectPaging1PagingNo1PL1No=_selectPaging1PagingNo1BeginNo;
				while(_selectPaging1PagingNo1PL1No<_selectPaging1.PageNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PL1No.ToString()));
					result.Append("\">");
					result.Append(_selectPaging1PagingNo1PL1No.ToString());
					result.Append("</a>");
					_selectPaging1PagingNo1PL1No++;
				}
				result.Append("<span class=\"current\">");
				result.Append(_selectPaging1.PageNo.ToString());
				result.Append("</span>");
				_selectPaging1PagingNo1PR1No=_selectPaging1.PageNo+1;
				while(_selectPaging1PagingNo1PR1No<=_selectPaging1PagingNo1EndNo)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1PagingNo1PR1No.ToString()));
					result.Append("\">");
					result.Append(_selectPaging1PagingNo1PR1No.ToString());
					result.Append("</a>");
					_selectPaging1PagingNo1PR1No++;
				}
				result.Append("\r\n");
				if(_selectPaging1.PageCount!=_selectPaging1.PageNo&&_selectPaging1.PageCount>10)
				{
					result.Append("<a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.NextPageNo.ToString()));
					result.Append("\">下一页</a><a href=\"");
					result.Append(GetUrl("selectpaging1pageno",_selectPaging1.PageCount.ToString()));
					result.Append("\">尾页</a>");
				}
				result.Append("\r\n");
				result.Append("\r\n</div>\r\n");
			}
		}
		
		private void SelectRow1(StringBuilder result)
		{
			if(BeginSelectRow1())
			{
				result.Append("\r\n");
				result.Append("<form name=\"info\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
				result.Append(__actionUrl);
				result.Append("=updateinfo\" onsubmit=\"return CheckInfo();\">\r\n");
				result.Append(@"<table style=""float:left"">
");
				DataTable2(result);
				result.Append("\r\n");
				result.Append("<tr><td>标题:</td><td><input type=\"text\" name=\"title\" value=\"");
				result.Append(HtmlEncode3());
				result.Append(@""" maxlength=""100"" class=""textbox""/></td></tr>
<tr><td>内容:</td><td><textarea name=""content"" class=""inputbox3"">");
				result.Append(HtmlEncode4());
				result.Append(@"</textarea></td></tr>
<tr><td>创建时间:</td><td><input type=""text"" name=""createdate"" value=""");
				result.Append((_selectRow1)["CreateDate"].ToString());
				result.Append(@""" maxlength=""20"" class=""textbox""/></td></tr>
</table>
</form>
");
				_selectRow1.Table.Dispose();
				_selectRow1=null;
			}
		}
		
		private bool BeginSelectRow1()
		{
			Connection connection=_connectionhailisearchengine;
			string tableName="Info";
			string selectColumnNames="createdate,provinceid,cityid,title,content";
			string where="id="+FieldValue.Int(connection.Type,int.Parse(QueryStringid));
			string order="";
			string keyColumnName="ID";
			string sql=SqlString.SelectRow(connection.Type,tableName,selectColumnNames,where,order,keyColumnName);
			_selectRow1=connection.SelectRow(sql);
			return _selectRow1!=null;
		}
		
		private void DataTable2(StringBuilder result)
		{
			_dataTable2Order="";
			_dataTable2=Utility.GetProvinceTop();
			if(_dataTable2!=null&&_dataTable2.Rows.Count>0)
			{
				result.Append("\r\n");
				result.Append("<tr>\r\n<td>地区:</td>\r\n<td>\r\n<select name=\"provinceid\" id=\"provinceid\" onchange=\"UpdateCity('',true,0);\"></select>\r\n<select name=\"cityid\" id=\"cityid\"></select>\r\n<script>\r\n");
				result.Append("UpdateProvince('',true,");
				result.Append((_selectRow1)["ProvinceID"].ToString());
				result.Append(",");
				result.Append((_selectRow1)["CityID"].ToString());
				result.Append(");\r\n");
				result.Append("UpdateCity('',true,");
				result.Append((_selectRow1)["CityID"].ToString());
				result.Append(");\r\n");
				result.Append("</script>\r\n</td>\r\n</tr>\r\n");
			}
			_dataTable2=null;
		}
		
		private string HtmlEncode3()
		{
			StringBuilder text=new StringBuilder();
			text.Append((_selectRow1)["Title"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		
		private string HtmlEncode4()
		{
			StringBuilder text=new StringBuilder();
			text.Append((_selectRow1)["Content"].ToString());
			return HttpUtility.HtmlEncode(text.ToString());
		}
		
		
		private string GetWhere()
		{
			ConnectionType type=ConnectionPool.GetConnectionType("hailisearchengine");
			string result="IsPassed="+FieldValue.Bool(type,false);
			if(QueryStringprovinceid!=null)
			{
				result=result+" and ProvinceID="+FieldValue.Int(type,int.Parse(QueryStringprovinceid));
				if(QueryStringcityid!=null)
				{
					int.Parse(QueryStringcityid);
				}
			}
			else if(QueryStringcityid!=null)
			{
				result=result+" and CityID="+FieldValue.Int(type,int.Parse(QueryStringcityid));
			}
			return result;
		}

		#region IDisposable Members

		/// <summary>
		/// 释放该对象占用的资源.
		/// </summary>
		/// <param name="isDisposing">该方法是由程序调用(true),还是由系统垃圾回收器调用(false).</param>
		protected virtual void Dispose(bool isDisposing)
		{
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
		
		/// <summary>
		/// 释放该实例使用的非托管资源.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
