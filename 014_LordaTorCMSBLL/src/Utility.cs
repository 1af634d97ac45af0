using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Reflection;


using LordaTor.EQMLCompiler;

using LordaTor.DBUtility;
using LordaTor.IOUtility;
using FileInfo = System.IO.FileInfo;

namespace LordaTor.CMS.BLL
{
	/// <summary>
	/// Holds only static members and no instance state, so every method can be called without
	/// creating a Utility. Each lookup wrapper makes a new data-access object per call and returns
	/// its result unchanged.
	/// </summary>
	public class Utility
	{
		#region 公用方法

		#region GenerateTemplateMapDll(string physicalApplicationPath, string physicalTemplatePath, string physicalBinPath)
		internal static string GenerateTemplateMapDll(string physicalApplicationPath, string physicalTemplatePath, string physicalBinPath)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();
			
			// Each counter numbers the esp locals inside one generated switch. All sections of a
			// C# switch share one scope, so esp1, esp2 and so on must stay unique across every
			// folder. Passing the counters by ref lets each recursive call continue the numbering.
			int sitePageTemplateCount = 0;
			System.Text.StringBuilder sitePageCodeMember = new System.Text.StringBuilder();
			System.Text.StringBuilder sitePageCodeExecute = new System.Text.StringBuilder();

			int channelPageTemplateCount = 0;
			System.Text.StringBuilder channelPageCodeMember = new System.Text.StringBuilder();
			System.Text.StringBuilder channelPageCodeExecute = new System.Text.StringBuilder();

			int articlePageTemplateCount = 0;
			System.Text.StringBuilder articlePageCodeMember = new System.Text.StringBuilder();
			System.Text.StringBuilder articlePageCodeExecute = new System.Text.StringBuilder();

			int activePageTemplateCount = 0;
			System.Text.StringBuilder activePageCodeMember = new System.Text.StringBuilder();
			System.Text.StringBuilder activePageCodeExecute = new System.Text.StringBuilder();

			// The walk starts with an empty relative path, so files in the template root get case
			// labels such as "list.esp" and files in subfolders get labels such as
			// "news/list.esp".
			GenerateTemplateCode(ref sitePageTemplateCount, sitePageCodeMember, sitePageCodeExecute, ref channelPageTemplateCount, channelPageCodeMember, channelPageCodeExecute, ref articlePageTemplateCount, articlePageCodeMember, articlePageCodeExecute, ref activePageTemplateCount, activePageCodeMember, activePageCodeExecute, physicalBinPath, physicalTemplatePath, "");

			// All four class texts sit in the namespace LordaTor.CMS.Template, and they are joined
			// into one source string, so one compile produces all the dispatchers.
			code.Append(GenerateSitePageCode(sitePageCodeMember, sitePageCodeExecute));
			code.Append(GenerateChannelPageCode(channelPageCodeMember, channelPageCodeExecute));
			code.Append(GenerateArticlePageCode(articlePageCodeMember, articlePageCodeExecute));
			code.Append(GenerateActivePageCode(activePageCodeMember, activePageCodeExecute));
			
			CodeCompiler cc = new CodeCompiler();
			cc.CompileMode = CompileMode.MultiDllInASingleClassLib;
			cc.DllName = "LordaTor.CMS.Template";
			cc.PhysicalBinPath = physicalBinPath;
			// The DLL file name is fixed. The folder comes from physicalBinPath, which is also
			// given to the compiler as its own setting.
			return cc.CompileDll(physicalBinPath + "LordaTor.CMS.Template.dll", code.ToString());
		}
		#endregion

		#region GenerateTemplateCode(ref int sitePageTemplateCount, System.Text.StringBuilder sitePageCodeMember, System.Text.StringBuilder sitePageCodeExecute, ref int channelPageTemplateCount, System.Text.StringBuilder channelPageCodeMember, System.Text.StringBuilder channelPageCodeExecute, ref int articlePageTemplateCount, System.Text.StringBuilder articlePageCodeMember, System.Text.StringBuilder articlePageCodeExecute, ref int activePageTemplateCount, System.Text.StringBuilder activePageCodeMember, System.Text.StringBuilder activePageCodeExecute, string physicalBinPath, string physicalPath, string path)
		/// <summary>
		/// Adds case text for every .esp file in one folder, then calls itself for each subfolder.
		/// For each file it loads the template's DLL, reads eight non-public path fields, the
		/// public QueryString and Form inputs and the paging members. From these it builds up to
		/// four case sections, one for each dispatcher. Which dispatchers receive a case depends on
		/// the id, channelid and keyword inputs the template declares.
		/// </summary>
		private static void GenerateTemplateCode(ref int sitePageTemplateCount, System.Text.StringBuilder sitePageCodeMember, System.Text.StringBuilder sitePageCodeExecute, ref int channelPageTemplateCount, System.Text.StringBuilder channelPageCodeMember, System.Text.StringBuilder channelPageCodeExecute, ref int articlePageTemplateCount, System.Text.StringBuilder articlePageCodeMember, System.Text.StringBuilder articlePageCodeExecute, ref int activePageTemplateCount, System.Text.StringBuilder activePageCodeMember, System.Text.StringBuilder activePageCodeExecute, string physicalBinPath, string physicalPath, string path)
		{
			// Only files directly in this folder are read here. Subfolders are handled after the
			// file loop.
			DirectoryInfo di = new DirectoryInfo(physicalPath);
			FileInfo[] fis = di.GetFiles();

			// These locals are declared once for the whole folder. Every flag is assigned in both
			// branches of its test for each file, so no value carries over from the previous
			// template.
			String templateClassPath = null;
			String templateClassName = null;
			
			String templateClassNameSpace = null;

			Assembly assembly = null;
			Type type = null;

			bool isSite = false;
			bool isPhysicalSite = false;
			bool isDirectory = false;
			bool isPhysicalDirectory = false;
			bool isApplication = false;
			bool isPhysicalApplication = false;
			bool isVirtualDirectory = false;
			bool isPhysicalVirtualDirectory = false;

			bool isQueryStringLanguage = false;
			bool isQueryStringSiteID = false;
			bool isQueryStringChannelID = false;
			bool isQueryStringID = false;
			bool isQueryStringKeyword = false;
			bool isQueryStringPageNo = false;

			bool isDataPaging = false;
			bool isSelectPaging = false;
			bool isStringPaging = false;

			String constructorArguments = null;
			// Files whose extension is not exactly ".esp" are skipped. The comparison is ordinal
			// and case-sensitive, so "page.ESP" is ignored.
			for(int i = 0; i < fis.Length; i++)
			{
				if(fis[i].Extension == ".esp")
				{
					// The relative folder path is turned into a dotted namespace tail. TrimEnd
					// removes the dot left by the trailing slash, so "" gives
					// "LordaTor.CMSTemplate.Web" and "news/" gives
					// "LordaTor.CMSTemplate.Web.news".
					templateClassPath = Text.ToLetters("LordaTor.CMSTemplate.Web." + path.Replace("/", ".")).TrimEnd('.');
					// The class name is the file name up to its last dot, passed through
					// Text.ToLetters. For "list.esp", the text passed in is "list".
					templateClassName = Text.ToLetters(fis[i].Name.Substring(0, fis[i].Name.LastIndexOf('.')));

					// The transformed namespace is used for the type lookup and in the generated
					// code. The DLL file name on the next line uses the untransformed class path
					// instead.
					templateClassNameSpace = CodeCompiler.TransFormSpace(templateClassPath);

					// Each .esp must already have its own compiled DLL in the bin folder, named
					// after the namespace path and class name, for example
					// "LordaTor.CMSTemplate.Web.news.list.dll". If that DLL is missing, LoadFrom
					// throws and the whole generation stops. If the type name inside does not
					// match, GetType returns null and the next line throws.
					assembly = Assembly.LoadFrom(physicalBinPath + templateClassPath + "." + templateClassName + ".dll");
					type = assembly.GetType(templateClassNameSpace + "." + templateClassName);

					// These eight tests match non-public instance members only, and only the
					// presence of a member counts. Each true flag later adds one constructor
					// argument, in the fixed order site, physical site, virtual directory,
					// physical virtual directory, application, physical application, directory,
					// physical directory. That order differs from the order of the tests here, so
					// a template's constructor parameters must follow the argument order.
					if(type.GetMember("_sitePath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isSite = true;
					}
					else
					{
						isSite = false;
					}

					if(type.GetMember("_physicalSitePath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isPhysicalSite = true;
					}
					else
					{
						isPhysicalSite = false;
					}

					if(type.GetMember("_directoryPath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isDirectory = true;
					}
					else
					{
						isDirectory = false;
					}

					if(type.GetMember("_physicalDirectoryPath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isPhysicalDirectory = true;
					}
					else
					{
						isPhysicalDirectory = false;
					}

					if(type.GetMember("_applicationPath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isApplication = true;
					}
					else
					{
						isApplication = false;
					}

					if(type.GetMember("_physicalApplicationPath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isPhysicalApplication = true;
					}
					else
					{
						isPhysicalApplication = false;
					}

					if(type.GetMember("_virtualDirectoryPath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isVirtualDirectory = true;
					}
					else
					{
						isVirtualDirectory = false;
					}

					if(type.GetMember("_physicalVirtualDirectoryPath", (BindingFlags.NonPublic | BindingFlags.Instance)).Length > 0)
					{
						isPhysicalVirtualDirectory = true;
					}
					else
					{
						isPhysicalVirtualDirectory = false;
					}


					// GetMember with no binding flags matches public members only, and the names
					// are case-sensitive. A template must therefore expose exactly
					// "QueryStringlanguage" to have language passed in.
					if(type.GetMember("QueryStringlanguage").Length > 0)
					{
						isQueryStringLanguage = true;
					}
					else
					{
						isQueryStringLanguage = false;
					}

					if(type.GetMember("QueryStringsiteid").Length > 0)
					{
						isQueryStringSiteID = true;
					}
					else
					{
						isQueryStringSiteID = false;
					}

					if(type.GetMember("QueryStringchannelid").Length > 0)
					{
						isQueryStringChannelID = true;
					}
					else
					{
						isQueryStringChannelID = false;
					}

					if(type.GetMember("QueryStringid").Length > 0)
					{
						isQueryStringID = true;
					}
					else
					{
						isQueryStringID = false;
					}

					// A template counts as keyword-driven if it has either a query-string keyword
					// or a form keyword member. That flag alone keeps it out of the channel,
					// article and site dispatchers.
					if(type.GetMember("QueryStringkeyword").Length > 0 || type.GetMember("Formkeyword").Length > 0)
					{
						isQueryStringKeyword = true;
					}
					else
					{
						isQueryStringKeyword = false;
					}

					if(type.GetMember("QueryStringpageno").Length > 0)
					{
						isQueryStringPageNo = true;
					}
					else
					{
						isQueryStringPageNo = false;
					}

					// The first paging member found wins, in the order data, select, string, so at
					// most one paging flag is true. These lookups use the default public binding,
					// unlike the private path-field tests above, so the paging member must be
					// public to be detected.
					if(type.GetMember("_dataPaging1").Length > 0)
					{
						isDataPaging = true;
						isSelectPaging = false;
						isStringPaging = false;
					}
					else if(type.GetMember("_selectPaging1").Length > 0)
					{
						isDataPaging = false;
						isSelectPaging = true;
						isStringPaging = false;
					}
					else if(type.GetMember("_stringPaging1").Length > 0)
					{
						isDataPaging = false;
						isSelectPaging = false;
						isStringPaging = true;
					}
					else
					{
						isDataPaging = false;
						isSelectPaging = false;
						isStringPaging = false;
					}


					// The routing rules are: active if the template has no id or has a keyword;
					// channel if it has neither; article if it has no keyword; site if it has no
					// channelid, id or keyword. A template with only channelid gets active,
					// channel and article cases. One with id and no keyword gets only an article
					// case. One with a keyword gets only an active case. One with none gets all
					// four.
					if(!isQueryStringID || isQueryStringKeyword)
					{
						// Each argument list starts as null. The first flag that is set assigns or
						// appends to it, and C# string concatenation treats null as empty, so no
						// leading comma appears. If no flag is set the text stays null and the
						// generated call becomes "()", the parameterless constructor.
						constructorArguments = null;

						if(isSite)
						{
							// This argument is evaluated at request time. Without a siteid query
							// value it is "/". Otherwise siteid is parsed with int.Parse, which
							// throws on non-numeric input, and passed to GetSiteWapUrl or
							// GetSiteUrl depending on the generated method's isWap parameter.
							constructorArguments = "System.Web.HttpContext.Current.Request.QueryString[\"siteid\"] == null ? \"/\" : (isWap ? LordaTor.CMS.BLL.Utility.GetSiteWapUrl(int.Parse(System.Web.HttpContext.Current.Request.QueryString[\"siteid\"].ToString())) : LordaTor.CMS.BLL.Utility.GetSiteUrl(int.Parse(System.Web.HttpContext.Current.Request.QueryString[\"siteid\"].ToString())))";
						}
						if(isPhysicalSite)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							// When a siteid is present this argument is an empty string. Otherwise
							// it is the mapped physical root of the web application.
							constructorArguments += "System.Web.HttpContext.Current.Request.QueryString[\"siteid\"] == null ? System.Web.HttpContext.Current.Server.MapPath(\"/\") : \"\"";
						}
						if(isVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							// A root application path "/" stays "/". Any other path gets a
							// trailing slash, so "/cms" becomes "/cms/".
							constructorArguments += "System.Web.HttpContext.Current.Request.ApplicationPath == \"/\" ? \"/\" : System.Web.HttpContext.Current.Request.ApplicationPath + \"/\"";
						}
						if(isPhysicalVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "System.Web.HttpContext.Current.Request.PhysicalApplicationPath";
						}
						if(isApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "applicationPath";
						}
						if(isPhysicalApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							// When applicationPath is an empty string, a backslash is added after
							// the mapped path. Any other value is mapped as it is.
							constructorArguments += "applicationPath == \"\" ? System.Web.HttpContext.Current.Server.MapPath(applicationPath) + \"\\\\\" : System.Web.HttpContext.Current.Server.MapPath(applicationPath)";
						}
						if(isDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isPhysicalDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "System.Web.HttpContext.Current.Server.MapPath(\"\") + \"\\\\\"";
						}

						// The counter is incremented before use, so the first active case declares
						// esp1.
						activePageTemplateCount = activePageTemplateCount + 1;
						// The case label is the relative folder path plus the file name, for
						// example "news/" + "list.esp" gives "news/list.esp". Callers must pass
						// templatePath in exactly this form, with forward slashes, or the default
						// branch runs.
						activePageCodeExecute.Append("        case \"" + path + fis[i].Name + "\":" + "\r\n");
						activePageCodeExecute.Append("        " + templateClassNameSpace + "." + templateClassName + " esp" + activePageTemplateCount + " = new " + templateClassNameSpace + "." + templateClassName + "(" + constructorArguments + ");" + "\r\n");
						if(type.GetMembers() != null)
						{
							// Language always comes from the generated method's language
							// parameter, not from the request. That is why the loop below skips
							// the QueryStringlanguage member.
							if(isQueryStringLanguage)
							{
								activePageCodeExecute.Append("        esp" + activePageTemplateCount + ".QueryStringlanguage = language;" + "\r\n");
							}
							// Every other public member whose name starts with "QueryString" is
							// filled from the request query string. The key is the name without
							// its 11-character prefix, so "QueryStringpageno" reads
							// QueryString["pageno"].
							for(int j = 0; j < type.GetMembers().Length; j++)
							{
								if(type.GetMembers()[j].Name != "QueryStringlanguage" && type.GetMembers()[j].Name.StartsWith("QueryString"))
								{
									activePageCodeExecute.Append("        esp" + activePageTemplateCount + "." + type.GetMembers()[j].Name + "= System.Web.HttpContext.Current.Request.QueryString[\"" + type.GetMembers()[j].Name.Substring(11) + "\"];" + "\r\n");
								}
							}
							// Members starting with "Form" are filled with Request.Form.GetValues,
							// which gives a string array. The key drops the 4-character prefix, so
							// "Formkeyword" reads "keyword", and the member must accept a string
							// array.
							for(int j = 0; j < type.GetMembers().Length; j++)
							{
								if(type.GetMembers()[j].Name.StartsWith("Form"))
								{
									activePageCodeExecute.Append("        esp" + activePageTemplateCount + "." + type.GetMembers()[j].Name + "= System.Web.HttpContext.Current.Request.Form.GetValues(\"" + type.GetMembers()[j].Name.Substring(4) + "\");" + "\r\n");
								}
							}
						}
						activePageCodeExecute.Append("        try" + "\r\n");
						activePageCodeExecute.Append("        {" + "\r\n");
						activePageCodeExecute.Append("            result = esp" + activePageTemplateCount + ".GenerateActivePage();" + "\r\n");
						activePageCodeExecute.Append("        }" + "\r\n");
						// If the page run is aborted, the generated code writes the template's
						// Result straight to the response and returns. There is no ResetAbort
						// here, so the abort carries on after the catch block.
						activePageCodeExecute.Append("        catch (System.Threading.ThreadAbortException e)" + "\r\n");
						activePageCodeExecute.Append("        {" + "\r\n");
						activePageCodeExecute.Append("            System.Web.HttpContext.Current.Response.Write(esp" + activePageTemplateCount + ".Result);" + "\r\n");
						activePageCodeExecute.Append("            return result;" + "\r\n");
						activePageCodeExecute.Append("        }" + "\r\n");
						activePageCodeExecute.Append("        break;" + "\r\n");
					}

					if(!isQueryStringID && !isQueryStringKeyword)
					{
						constructorArguments = null;

						if(isSite)
						{
							// Channel pages receive the home path stored for the current managed
							// thread id in DAL.Site.CurrentHomePath. The caller must put an entry
							// there for the running thread before invoking
							// Channel.GenerateStaticPage.
							constructorArguments = "LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId]";
						}
						if(isPhysicalSite)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId]";
						}
						if(isPhysicalVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "applicationPath";
						}
						if(isPhysicalApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isPhysicalDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}

						channelPageTemplateCount = channelPageTemplateCount + 1;
						channelPageCodeExecute.Append("        case \"" + path + fis[i].Name + "\":" + "\r\n");
						channelPageCodeExecute.Append("        " + templateClassNameSpace + "." + templateClassName + " esp" + channelPageTemplateCount + " = new " + templateClassNameSpace + "." + templateClassName + "(" + constructorArguments + ");" + "\r\n");
						// The static dispatchers do not read the request. The inputs come from the
						// generated method's parameters, and the numeric ones are converted to
						// strings.
						if(isQueryStringLanguage)
						{
							channelPageCodeExecute.Append("        esp" + channelPageTemplateCount + ".QueryStringlanguage = language;" + "\r\n");
						}
						if(isQueryStringSiteID)
						{
							channelPageCodeExecute.Append("        esp" + channelPageTemplateCount + ".QueryStringsiteid = siteID.ToString();" + "\r\n");
						}
						if(isQueryStringChannelID)
						{
							channelPageCodeExecute.Append("        esp" + channelPageTemplateCount + ".QueryStringchannelid = channelID.ToString();" + "\r\n");
						}
						if(isQueryStringPageNo)
						{
							channelPageCodeExecute.Append("        esp" + channelPageTemplateCount + ".QueryStringpageno = pageNo.ToString();" + "\r\n");
						}
						channelPageCodeExecute.Append("        try" + "\r\n");
						channelPageCodeExecute.Append("        {" + "\r\n");
						// The template chooses the output file name through the out argument,
						// given baseFileName and the ".shtml" extension. That value flows back to
						// the caller through the generated method's ref fileName.
						channelPageCodeExecute.Append("            _result = esp" + channelPageTemplateCount + ".GenerateStaticPage(out fileName, baseFileName, \".shtml\");" + "\r\n");
						channelPageCodeExecute.Append("        }" + "\r\n");
						channelPageCodeExecute.Append("        catch (System.Threading.ThreadAbortException e)" + "\r\n");
						channelPageCodeExecute.Append("        {" + "\r\n");
						channelPageCodeExecute.Append("            _result = esp" + channelPageTemplateCount + ".Result;" + "\r\n");
						// ResetAbort cancels an abort raised while the page renders, so whatever
						// Result holds is kept and the caller can go on to the next page.
						channelPageCodeExecute.Append("            System.Threading.Thread.ResetAbort();" + "\r\n");
						channelPageCodeExecute.Append("        }" + "\r\n");
						// pageCount is read from the detected paging control, or set to 0 if that
						// control is null. For a template with no paging member the case leaves
						// pageCount alone, so the ref parameter keeps the value the caller passed
						// in.
						if(isDataPaging)
						{
							channelPageCodeExecute.Append("        if (esp" + channelPageTemplateCount + "._dataPaging1 != null)" + "\r\n");
							channelPageCodeExecute.Append("        {" + "\r\n");
							channelPageCodeExecute.Append("            pageCount = esp" + channelPageTemplateCount + "._dataPaging1.PageCount;" + "\r\n");
							channelPageCodeExecute.Append("        }" + "\r\n");
							channelPageCodeExecute.Append("        else" + "\r\n");
							channelPageCodeExecute.Append("        {" + "\r\n");
							channelPageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							channelPageCodeExecute.Append("        }" + "\r\n");
						}
						else if(isSelectPaging)
						{
							channelPageCodeExecute.Append("        if (esp" + channelPageTemplateCount + "._selectPaging1 != null)" + "\r\n");
							channelPageCodeExecute.Append("        {" + "\r\n");
							channelPageCodeExecute.Append("            pageCount = esp" + channelPageTemplateCount + "._selectPaging1.PageCount;" + "\r\n");
							channelPageCodeExecute.Append("        }" + "\r\n");
							channelPageCodeExecute.Append("        else" + "\r\n");
							channelPageCodeExecute.Append("        {" + "\r\n");
							channelPageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							channelPageCodeExecute.Append("        }" + "\r\n");
						}
						else if(isStringPaging)
						{
							channelPageCodeExecute.Append("        if (esp" + channelPageTemplateCount + "._stringPaging1 != null)" + "\r\n");
							channelPageCodeExecute.Append("        {" + "\r\n");
							channelPageCodeExecute.Append("            pageCount = esp" + channelPageTemplateCount + "._stringPaging1.PageCount;" + "\r\n");
							channelPageCodeExecute.Append("        }" + "\r\n");
							channelPageCodeExecute.Append("        else" + "\r\n");
							channelPageCodeExecute.Append("        {" + "\r\n");
							channelPageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							channelPageCodeExecute.Append("        }" + "\r\n");
						}
						channelPageCodeExecute.Append("        break;" + "\r\n");
					}

					if(!isQueryStringKeyword)
					{
						constructorArguments = null;

						if(isSite)
						{
							// Article pages receive the fixed relative prefix "../../" for the
							// site and virtual-directory arguments. Channel pages use the
							// per-thread home path instead.
							constructorArguments = "\"../../\"";
						}
						if(isPhysicalSite)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"../../\"";
						}
						if(isPhysicalVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "applicationPath";
						}
						if(isPhysicalApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isPhysicalDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}

						articlePageTemplateCount = articlePageTemplateCount + 1;
						articlePageCodeExecute.Append("        case \"" + path + fis[i].Name + "\":" + "\r\n");
						articlePageCodeExecute.Append("        " + templateClassNameSpace + "." + templateClassName + " esp" + articlePageTemplateCount + " = new " + templateClassNameSpace + "." + templateClassName + "(" + constructorArguments + ");" + "\r\n");
						if(isQueryStringLanguage)
						{
							articlePageCodeExecute.Append("        esp" + articlePageTemplateCount + ".QueryStringlanguage = language;" + "\r\n");
						}
						if(isQueryStringSiteID)
						{
							articlePageCodeExecute.Append("        esp" + articlePageTemplateCount + ".QueryStringsiteid = siteID.ToString();" + "\r\n");
						}
						if(isQueryStringChannelID)
						{
							articlePageCodeExecute.Append("        esp" + articlePageTemplateCount + ".QueryStringchannelid = channelID.ToString();" + "\r\n");
						}
						// Only the article dispatcher's generated method has an id parameter, so
						// it is the only one where the id input is set from a parameter.
						if(isQueryStringID)
						{
							articlePageCodeExecute.Append("        esp" + articlePageTemplateCount + ".QueryStringid = id.ToString();" + "\r\n");
						}
						if(isQueryStringPageNo)
						{
							articlePageCodeExecute.Append("        esp" + articlePageTemplateCount + ".QueryStringpageno = pageNo.ToString();" + "\r\n");
						}
						articlePageCodeExecute.Append("        try" + "\r\n");
						articlePageCodeExecute.Append("        {" + "\r\n");
						articlePageCodeExecute.Append("            _result = esp" + articlePageTemplateCount + ".GenerateStaticPage(out fileName, baseFileName, \".shtml\");" + "\r\n");
						articlePageCodeExecute.Append("        }" + "\r\n");
						articlePageCodeExecute.Append("        catch (System.Threading.ThreadAbortException e)" + "\r\n");
						articlePageCodeExecute.Append("        {" + "\r\n");
						articlePageCodeExecute.Append("            _result = esp" + articlePageTemplateCount + ".Result;" + "\r\n");
						articlePageCodeExecute.Append("            System.Threading.Thread.ResetAbort();" + "\r\n");
						articlePageCodeExecute.Append("        }" + "\r\n");
						if(isDataPaging)
						{
							articlePageCodeExecute.Append("        if (esp" + articlePageTemplateCount + "._dataPaging1 != null)" + "\r\n");
							articlePageCodeExecute.Append("        {" + "\r\n");
							articlePageCodeExecute.Append("            pageCount = esp" + articlePageTemplateCount + "._dataPaging1.PageCount;" + "\r\n");
							articlePageCodeExecute.Append("        }" + "\r\n");
							articlePageCodeExecute.Append("        else" + "\r\n");
							articlePageCodeExecute.Append("        {" + "\r\n");
							articlePageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							articlePageCodeExecute.Append("        }" + "\r\n");
						}
						else if(isSelectPaging)
						{
							articlePageCodeExecute.Append("        if (esp" + articlePageTemplateCount + "._selectPaging1 != null)" + "\r\n");
							articlePageCodeExecute.Append("        {" + "\r\n");
							articlePageCodeExecute.Append("            pageCount = esp" + articlePageTemplateCount + "._selectPaging1.PageCount;" + "\r\n");
							articlePageCodeExecute.Append("        }" + "\r\n");
							articlePageCodeExecute.Append("        else" + "\r\n");
							articlePageCodeExecute.Append("        {" + "\r\n");
							articlePageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							articlePageCodeExecute.Append("        }" + "\r\n");
						}
						else if(isStringPaging)
						{
							articlePageCodeExecute.Append("        if (esp" + articlePageTemplateCount + "._stringPaging1 != null)" + "\r\n");
							articlePageCodeExecute.Append("        {" + "\r\n");
							articlePageCodeExecute.Append("            pageCount = esp" + articlePageTemplateCount + "._stringPaging1.PageCount;" + "\r\n");
							articlePageCodeExecute.Append("        }" + "\r\n");
							articlePageCodeExecute.Append("        else" + "\r\n");
							articlePageCodeExecute.Append("        {" + "\r\n");
							articlePageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							articlePageCodeExecute.Append("        }" + "\r\n");
						}
						articlePageCodeExecute.Append("        break;" + "\r\n");
					}

					if(!isQueryStringChannelID && !isQueryStringID && !isQueryStringKeyword)
					{
						constructorArguments = null;

						if(isSite)
						{
							// Site pages receive empty strings for every path argument except
							// applicationPath, which is passed through unchanged.
							constructorArguments = "\"\"";
						}
						if(isPhysicalSite)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isPhysicalVirtualDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "applicationPath";
						}
						if(isPhysicalApplication)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}
						if(isPhysicalDirectory)
						{
							if(constructorArguments != null)
							{
								constructorArguments += ", ";
							}
							constructorArguments += "\"\"";
						}

						sitePageTemplateCount = sitePageTemplateCount + 1;
						sitePageCodeExecute.Append("        case \"" + path + fis[i].Name + "\":" + "\r\n");
						sitePageCodeExecute.Append("        " + templateClassNameSpace + "." + templateClassName + " esp" + sitePageTemplateCount + " = new " + templateClassNameSpace + "." + templateClassName + "(" + constructorArguments + ");" + "\r\n");
						if(isQueryStringLanguage)
						{
							sitePageCodeExecute.Append("        esp" + sitePageTemplateCount + ".QueryStringlanguage = language;" + "\r\n");
						}
						if(isQueryStringSiteID)
						{
							// The site case sets only language, siteid and pageno. The generated
							// Site method has no channelID or id parameter, and this is why site
							// cases are emitted only for templates that need neither.
							sitePageCodeExecute.Append("        esp" + sitePageTemplateCount + ".QueryStringsiteid = siteID.ToString();" + "\r\n");
						}
						if(isQueryStringPageNo)
						{
							sitePageCodeExecute.Append("        esp" + sitePageTemplateCount + ".QueryStringpageno = pageNo.ToString();" + "\r\n");
						}
						sitePageCodeExecute.Append("        try" + "\r\n");
						sitePageCodeExecute.Append("        {" + "\r\n");
						sitePageCodeExecute.Append("            _result = esp" + sitePageTemplateCount + ".GenerateStaticPage(out fileName, baseFileName, \".shtml\");" + "\r\n");
						sitePageCodeExecute.Append("        }" + "\r\n");
						sitePageCodeExecute.Append("        catch (System.Threading.ThreadAbortException e)" + "\r\n");
						sitePageCodeExecute.Append("        {" + "\r\n");
						sitePageCodeExecute.Append("            _result = esp" + sitePageTemplateCount + ".Result;" + "\r\n");
						sitePageCodeExecute.Append("            System.Threading.Thread.ResetAbort();" + "\r\n");
						sitePageCodeExecute.Append("        }" + "\r\n");
						if(isDataPaging)
						{
							sitePageCodeExecute.Append("        if (esp" + sitePageTemplateCount + "._dataPaging1 != null)" + "\r\n");
							sitePageCodeExecute.Append("        {" + "\r\n");
							sitePageCodeExecute.Append("            pageCount = esp" + sitePageTemplateCount + "._dataPaging1.PageCount;" + "\r\n");
							sitePageCodeExecute.Append("        }" + "\r\n");
							sitePageCodeExecute.Append("        else" + "\r\n");
							sitePageCodeExecute.Append("        {" + "\r\n");
							sitePageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							sitePageCodeExecute.Append("        }" + "\r\n");
						}
						else if(isSelectPaging)
						{
							sitePageCodeExecute.Append("        if (esp" + sitePageTemplateCount + "._selectPaging1 != null)" + "\r\n");
							sitePageCodeExecute.Append("        {" + "\r\n");
							sitePageCodeExecute.Append("            pageCount = esp" + sitePageTemplateCount + "._selectPaging1.PageCount;" + "\r\n");
							sitePageCodeExecute.Append("        }" + "\r\n");
							sitePageCodeExecute.Append("        else" + "\r\n");
							sitePageCodeExecute.Append("        {" + "\r\n");
							sitePageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							sitePageCodeExecute.Append("        }" + "\r\n");
						}
						else if(isStringPaging)
						{
							sitePageCodeExecute.Append("        if (esp" + sitePageTemplateCount + "._stringPaging1 != null)" + "\r\n");
							sitePageCodeExecute.Append("        {" + "\r\n");
							sitePageCodeExecute.Append("            pageCount = esp" + sitePageTemplateCount + "._stringPaging1.PageCount;" + "\r\n");
							sitePageCodeExecute.Append("        }" + "\r\n");
							sitePageCodeExecute.Append("        else" + "\r\n");
							sitePageCodeExecute.Append("        {" + "\r\n");
							sitePageCodeExecute.Append("            pageCount = 0;" + "\r\n");
							sitePageCodeExecute.Append("        }" + "\r\n");
						}
						sitePageCodeExecute.Append("        break;" + "\r\n");
					}
				}
			}

			// Subfolders are visited depth-first after this folder's files. The physical path gets
			// the folder name plus "\\" and the relative path gets the name plus "/", so
			// root\\news\\sports\\a.esp produces the case label "news/sports/a.esp". The order of
			// cases inside a switch does not change which one matches.
			DirectoryInfo[] subdis = new DirectoryInfo(physicalPath).GetDirectories();
			if(subdis.Length > 0)
			{
				for(int i = 0; i < subdis.Length; i++)
				{
					GenerateTemplateCode(ref sitePageTemplateCount, sitePageCodeMember, sitePageCodeExecute, ref channelPageTemplateCount, channelPageCodeMember, channelPageCodeExecute, ref articlePageTemplateCount, articlePageCodeMember, articlePageCodeExecute, ref activePageTemplateCount, activePageCodeMember, activePageCodeExecute, physicalBinPath, physicalPath + subdis[i].Name + "\\", path + subdis[i].Name + "/");
				}
			}
		}
		#endregion
		#region GenerateSitePageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		/// <summary>
		/// Wraps the site case sections in a static Site.GenerateStaticPage that switches on
		/// templatePath. Both the empty path (no template bound) and any unknown path set fileName
		/// to baseFileName + ".shtml", set pageCount to 0 and return a fixed message text.
		/// </summary>
		private static System.Text.StringBuilder GenerateSitePageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();

			code.Append("namespace LordaTor.CMS.Template" + "\r\n");
			code.Append("{" + "\r\n");
			code.Append("    public class Site" + "\r\n");
			code.Append("    {" + "\r\n");
			code.Append(memberCode);
			// _result is a static field kept separately for each thread using the generated
			// class.
			code.Append("    [System.ThreadStatic] private static System.Text.StringBuilder _result = null;" + "\r\n");
			// The parameter names of this generated method must match the identifiers used in the
			// case text: fileName, pageCount, applicationPath, baseFileName, language, siteID and
			// pageNo. If a parameter is renamed here, the emitted cases must change too, or the
			// generated source will not compile.
			code.Append("    public static System.Text.StringBuilder GenerateStaticPage(ref string fileName, ref int pageCount, string applicationPath, string baseFileName, string templatePath, string language, int siteID, int pageNo)" + "\r\n");
			code.Append("    {" + "\r\n");
			code.Append("        switch(templatePath)" + "\r\n");
			code.Append("        {" + "\r\n");
			// The empty-path case comes before the template cases. A file path label can never be
			// empty, so it cannot clash with them.
			code.Append("        case \"\":" + "\r\n");
			code.Append("        pageCount = 0;" + "\r\n");
			code.Append("        fileName = baseFileName + \".shtml\";" + "\r\n");
			code.Append("        _result = new System.Text.StringBuilder(\"还没有绑定模板\");" + "\r\n");
			code.Append("        break;" + "\r\n");

			code.Append(executeCode);

			code.Append("        default:" + "\r\n");
			code.Append("        pageCount = 0;" + "\r\n");
			code.Append("        fileName = baseFileName + \".shtml\";" + "\r\n");
			code.Append("        _result = new System.Text.StringBuilder(\"绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确\");" + "\r\n");
			code.Append("        break;" + "\r\n");
			code.Append("        }" + "\r\n");
			code.Append("        return _result;" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("}" + "\r\n");

			return code;
		}
		#endregion
		#region GenerateChannelPageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		/// <summary>
		/// Same shape as the Site wrapper. The generated method adds a channelID parameter, which
		/// the channel cases read.
		/// </summary>
		private static System.Text.StringBuilder GenerateChannelPageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();

			code.Append("namespace LordaTor.CMS.Template" + "\r\n");
			code.Append("{" + "\r\n");
			code.Append("    public class Channel" + "\r\n");
			code.Append("    {" + "\r\n");
			code.Append(memberCode);
			// Each generated class declares its own thread-static _result, so concurrent
			// generation on different threads does not share the returned builder.
			code.Append("    [System.ThreadStatic] private static System.Text.StringBuilder _result = null;" + "\r\n");
			code.Append("    public static System.Text.StringBuilder GenerateStaticPage(ref string fileName, ref int pageCount, string applicationPath, string baseFileName, string templatePath, string language, int siteID, int channelID, int pageNo)" + "\r\n");
			code.Append("    {" + "\r\n");
			code.Append("        switch(templatePath)" + "\r\n");
			code.Append("        {" + "\r\n");
			code.Append("        case \"\":" + "\r\n");
			code.Append("        fileName = baseFileName + \".shtml\";" + "\r\n");
			code.Append("        pageCount = 0;" + "\r\n");
			code.Append("        _result = new System.Text.StringBuilder(\"还没有绑定模板\");" + "\r\n");
			code.Append("        break;" + "\r\n");

			code.Append(executeCode);

			code.Append("        default:" + "\r\n");
			code.Append("        fileName = baseFileName + \".shtml\";" + "\r\n");
			code.Append("        pageCount = 0;" + "\r\n");
			code.Append("        _result = new System.Text.StringBuilder(\"绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确\");" + "\r\n");
			code.Append("        break;" + "\r\n");
			code.Append("        }" + "\r\n");
			code.Append("        return _result;" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("}" + "\r\n");

			return code;
		}
		#endregion
		#region GenerateArticlePageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		/// <summary>
		/// Same shape again. The generated method adds both channelID and id, so article cases may
		/// use every numeric input.
		/// </summary>
		private static System.Text.StringBuilder GenerateArticlePageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();

			code.Append("namespace LordaTor.CMS.Template" + "\r\n");
			code.Append("{" + "\r\n");
			code.Append("    public class Article" + "\r\n");
			code.Append("    {" + "\r\n");
			code.Append(memberCode);
			code.Append("    [System.ThreadStatic] private static System.Text.StringBuilder _result = null;" + "\r\n");
			code.Append("    public static System.Text.StringBuilder GenerateStaticPage(ref string fileName, ref int pageCount, string applicationPath, string baseFileName, string templatePath, string language, int siteID, int channelID, int id, int pageNo)" + "\r\n");
			code.Append("    {" + "\r\n");
			code.Append("        switch(templatePath)" + "\r\n");
			code.Append("        {" + "\r\n");
			code.Append("        case \"\":" + "\r\n");
			code.Append("        fileName = baseFileName + \".shtml\";" + "\r\n");
			code.Append("        pageCount = 0;" + "\r\n");
			code.Append("        _result = new System.Text.StringBuilder(\"还没有绑定模板\");" + "\r\n");
			code.Append("        break;" + "\r\n");

			code.Append(executeCode);

			code.Append("        default:" + "\r\n");
			code.Append("        fileName = baseFileName + \".shtml\";" + "\r\n");
			code.Append("        pageCount = 0;" + "\r\n");
			code.Append("        _result = new System.Text.StringBuilder(\"绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确\");" + "\r\n");
			code.Append("        break;" + "\r\n");
			code.Append("        }" + "\r\n");
			code.Append("        return _result;" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("}" + "\r\n");

			return code;
		}
		#endregion
		#region GenerateActivePageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		/// <summary>
		/// The active dispatcher keeps its result in a local variable rather than a thread-static
		/// field. It has no fileName, pageCount or siteID parameters, because active cases read
		/// their inputs from the current request.
		/// </summary>
		private static System.Text.StringBuilder GenerateActivePageCode(System.Text.StringBuilder memberCode, System.Text.StringBuilder executeCode)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();

			code.Append("namespace LordaTor.CMS.Template" + "\r\n");
			code.Append("{" + "\r\n");
			code.Append("    public class ActivePage" + "\r\n");
			code.Append("    {" + "\r\n");
			// The parameter names applicationPath, language and isWap are used by the emitted
			// constructor arguments and language assignments, so they must not be renamed on their
			// own.
			code.Append("    public static System.Text.StringBuilder GenerateActivePage(string applicationPath, string templatePath, string language, bool isWap)" + "\r\n");
			code.Append("    {" + "\r\n");
			code.Append("        System.Text.StringBuilder result = null;" + "\r\n");
			code.Append("        switch(templatePath)" + "\r\n");
			code.Append("        {" + "\r\n");
			code.Append("        case \"\":" + "\r\n");
			code.Append("        result = new System.Text.StringBuilder(\"还没有绑定模板\");" + "\r\n");
			code.Append("        break;" + "\r\n");

			code.Append(executeCode);

			code.Append("        default:" + "\r\n");
			code.Append("        result = new System.Text.StringBuilder(\"绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确\");" + "\r\n");
			code.Append("        break;" + "\r\n");
			code.Append("        }" + "\r\n");
			code.Append("        return result;" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("    }" + "\r\n");
			code.Append("}" + "\r\n");

			return code;
		}
		#endregion

		#region GetSiteFullName(int id)
		/// <summary>
		/// Forwards the site id to the Site data-access object's GetFullName and returns its text.
		/// </summary>
		public static string GetSiteFullName(int id)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetFullName(id);
		}
		#endregion

		#region GetSiteUrl(int id)
		/// <summary>
		/// The generated ActivePage code calls this method and GetSiteWapUrl by their full names.
		/// Both must stay public, static and take one int, or the template DLL will not compile.
		/// </summary>
		public static string GetSiteUrl(int id)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetUrl(id);
		}
		#endregion

		#region GetSiteWapUrl(int id)
		/// <summary>
		/// Gives the WAP address that generated active pages use when isWap is true.
		/// </summary>
		public static string GetSiteWapUrl(int id)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetWapUrl(id);
		}
		#endregion

		#region GetSimpleSite(int id)
		/// <summary>
		/// The simple, edit and full row variants each call a different DAL method for the same
		/// site id. What columns each returns is decided in the DAL.
		/// </summary>
		public static DataRow GetSimpleSite(int id)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetSimpleRow(id);
		}
		#endregion

		#region GetEditSite(int id)
		public static DataRow GetEditSite(int id)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetEditRow(id);
		}
		#endregion

		#region GetSite(int id)
		public static DataRow GetSite(int id)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetRow(id);
		}
		#endregion

		#region GetSitePath(int id)
		/// <summary>
		/// Returns the table built by the DAL's GetPath for the site.
		/// </summary>
		public static DataTable GetSitePath(int id)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetPath(id);
		}
		#endregion

		#region GetChannelFullName(int siteID, int id)
		/// <summary>
		/// The channel lookups need both the site id and the channel id, and pass them to the DAL
		/// in the order siteID, id.
		/// </summary>
		public static string GetChannelFullName(int siteID, int id)
		{
			LordaTor.CMS.DAL.Channel dal = new LordaTor.CMS.DAL.Channel();

			return dal.GetFullName(siteID, id);
		}
		#endregion

		#region GetSimpleChannel(int siteID, int id)
		public static DataRow GetSimpleChannel(int siteID, int id)
		{
			LordaTor.CMS.DAL.Channel dal = new LordaTor.CMS.DAL.Channel();

			return dal.GetSimpleRow(siteID, id);
		}
		#endregion

		#region GetEditChannel(int siteID, int id)
		public static DataRow GetEditChannel(int siteID, int id)
		{
			LordaTor.CMS.DAL.Channel dal = new LordaTor.CMS.DAL.Channel();

			return dal.GetEditRow(siteID, id);
		}
		#endregion

		#region GetChannel(int siteID, int id)
		public static DataRow GetChannel(int siteID, int id)
		{
			LordaTor.CMS.DAL.Channel dal = new LordaTor.CMS.DAL.Channel();

			return dal.GetRow(siteID, id);
		}
		#endregion

		#region GetChannelPath(int siteID, int id)
		/// <summary>
		/// Returns the table built by the channel DAL's GetPath for this site and channel pair.
		/// </summary>
		public static DataTable GetChannelPath(int siteID, int id)
		{
			LordaTor.CMS.DAL.Channel dal = new LordaTor.CMS.DAL.Channel();

			return dal.GetPath(siteID, id);
		}
		#endregion

		#region GetManagerSiteTop(int accountID, int parentID)
		/// <summary>
		/// Passes the account and parent ids straight to the Site DAL and returns its table.
		/// </summary>
		public static DataTable GetManagerSiteTop(int accountID, int parentID)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetManagerTop(accountID, parentID);
		}
		#endregion

		#region GetEditorSiteTop(int accountID, int parentID, byte operation)
		/// <summary>
		/// The operation byte is passed through unchanged. Its meaning is set by the DAL.
		/// </summary>
		public static DataTable GetEditorSiteTop(int accountID, int parentID, byte operation)
		{
			LordaTor.CMS.DAL.Site dal = new LordaTor.CMS.DAL.Site();

			return dal.GetEditorTop(accountID, parentID, operation);
		}
		#endregion

		#region GetEditorChannelTop(int accountID, int siteID, int parentID, byte operation)
		public static DataTable GetEditorChannelTop(int accountID, int siteID, int parentID, byte operation)
		{
			LordaTor.CMS.DAL.Channel dal = new LordaTor.CMS.DAL.Channel();

			return dal.GetEditorTop(accountID, siteID, parentID, operation);
		}
		#endregion

		#region GetPermissionsChannelIDs(int accountID, int siteID, byte operation)
		/// <summary>
		/// The wrapper takes the account id first but calls the DAL with siteID first. Callers must
		/// use this method's own order, not the DAL's.
		/// </summary>
		public static int[] GetPermissionsChannelIDs(int accountID, int siteID, byte operation)
		{
			LordaTor.CMS.DAL.Permissions dal = new LordaTor.CMS.DAL.Permissions();

			return dal.GetChannelIDs(siteID, accountID, operation);
		}
		#endregion

		#region GetManagerAccountIDs(int siteID)
		/// <summary>
		/// The manager and editor id lists come from separate DAL classes but take the same site id
		/// argument.
		/// </summary>
		public static int[] GetManagerAccountIDs(int siteID)
		{
			LordaTor.CMS.DAL.Manager dal = new LordaTor.CMS.DAL.Manager();

			return dal.GetAccountIDs(siteID);
		}
		#endregion

		#region GetEditorAccountIDs(int siteID)
		public static int[] GetEditorAccountIDs(int siteID)
		{
			LordaTor.CMS.DAL.Editor dal = new LordaTor.CMS.DAL.Editor();

			return dal.GetAccountIDs(siteID);
		}
		#endregion

		#region ExistsManager(int siteID, int accountID)
		/// <summary>
		/// Returns the Manager DAL's answer for this site and account pair.
		/// </summary>
		public static bool ExistsManager(int siteID, int accountID)
		{
			LordaTor.CMS.DAL.Manager dal = new LordaTor.CMS.DAL.Manager();

			return dal.Exists(siteID, accountID);
		}
		#endregion

		#region ExistsPermissions(int siteID, int accountID, byte operation)
		/// <summary>
		/// This overload checks at site level. The overload below adds a channel id and calls the
		/// four-argument DAL Exists.
		/// </summary>
		public static bool ExistsPermissions(int siteID, int accountID, byte operation)
		{
			LordaTor.CMS.DAL.Permissions dal = new LordaTor.CMS.DAL.Permissions();

			return dal.Exists(siteID, accountID, operation);
		}
		#endregion

		#region ExistsPermissions(int siteID, int channelID, int accountID, byte operation)
		public static bool ExistsPermissions(int siteID, int channelID, int accountID, byte operation)
		{
			LordaTor.CMS.DAL.Permissions dal = new LordaTor.CMS.DAL.Permissions();

			return dal.Exists(siteID, channelID, accountID, operation);
		}
		#endregion

		#region GetPublishMessage(string sign)
		/// <summary>
		/// Looks up a publish status text by its sign in the shared StaticPage.PublishMessage
		/// table. It returns null when the sign is not present, and otherwise returns the stored
		/// value's ToString().
		/// </summary>
		public static string GetPublishMessage(string sign)
		{
			if(StaticPage.PublishMessage.ContainsKey(sign))
			{
				return StaticPage.PublishMessage[sign].ToString();
			}
			else
			{
				return null;
			}
		}
		#endregion

		#endregion
	}
}
