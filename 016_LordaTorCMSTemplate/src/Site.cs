/*
 * Renders a site's home page. The index or wapindex template class is chosen from the bound name,
 * given the site id and page number, and its text is returned via the per-thread _result field.
 * Other names give a notice text.
 */
using System.Text;
using System.Threading;
namespace LordaTor.CMS.Template {
		public class Site
		{
				/// <summary>
				/// Static but held per thread, like the buffers in the channel and article generators,
				/// so concurrent calls do not overwrite each other's result.
				/// </summary>
				[System.ThreadStatic]
				private static System.Text.StringBuilder _result;
				/// <summary>
				/// Both rendering cases leave pageCount unchanged; only the empty and unknown cases
				/// set it to 0.
				/// </summary>
				public static System.Text.StringBuilder GenerateStaticPage(ref string fileName,ref int pageCount,string applicationPath,string baseFileName,string templatePath,string language,int siteID,int pageNo)
				{
						switch(templatePath)
						{
								case "":
										pageCount=0;
										fileName=baseFileName+".shtml";
										_result=new System.Text.StringBuilder("还没有绑定模板");
										break;
								case "index.esp":
										// Site-level pages pass an empty string where the article
										// generator passes "../../".
										LordaTor.CMSTemplate.Web.index IndexPage=new LordaTor.CMSTemplate.Web.index("",applicationPath);
										IndexPage.QueryStringsiteid=siteID.ToString();
										IndexPage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=IndexPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											// An abort during rendering keeps the partial Result
											// and is reset, so the method still returns it.
											_result=IndexPage.Result;
											Thread.ResetAbort();
										}
										break;
								case "wapindex.esp":
										LordaTor.CMSTemplate.Web.wapindex wapIndexPage=new LordaTor.CMSTemplate.Web.wapindex("",applicationPath);
										wapIndexPage.QueryStringsiteid=siteID.ToString();
										wapIndexPage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=wapIndexPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=wapIndexPage.Result;
											Thread.ResetAbort();
										}
										break;
								default:
										pageCount=0;
										fileName=baseFileName+".shtml";
										_result=new System.Text.StringBuilder("绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确");
										break;
						}
						return _result;
				}
		}
}
