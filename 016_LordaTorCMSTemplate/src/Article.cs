/*
 * Renders one static page for an article. The bound template file name picks a template page
 * class, which gets site, channel, article and page-number values and returns the generated text.
 * The ref parameters report the file name the page wrote and, for paged templates, its page count.
 * An empty or unknown template name yields a short notice instead of a rendered page. The builder
 * is returned through the per-thread _result field, so a later call on the same thread replaces
 * it.
 */
using System.Text;
using System.Threading;
namespace LordaTor.CMS.Template {
		public class Article
		{
				/// <summary>
				/// Static but held per thread; otherwise like the buffers in the site and channel
				/// generators.
				/// </summary>
				[System.ThreadStatic]
				private static System.Text.StringBuilder _result;
				/// <summary>
				/// templatePath must match a case label exactly, since string switch is
				/// case-sensitive: "Article.esp" falls to default, and so does null. fileName is
				/// always overwritten, either through the page's out parameter or from
				/// baseFileName.
				/// </summary>
				public static System.Text.StringBuilder GenerateStaticPage(ref string fileName,ref int pageCount,string applicationPath,string baseFileName,string templatePath,string language,int siteID,int channelID,int id,int pageNo)
				{
						switch(templatePath)
						{
								// No template is bound. The file name is the base plus ".shtml"
								// (for example "a1" gives "a1.shtml"), there are zero pages, and
								// the body is a fixed notice that no template is bound yet.
								case "":
										fileName=baseFileName+".shtml";
										pageCount=0;
										_result=new System.Text.StringBuilder("还没有绑定模板");
										break;
								case "article.esp":
										// Article pages pass "../../" as the first constructor
										// argument. Site passes "" and Channel passes a per-thread
										// value, so the same template class gets a different
										// prefix depending on its caller.
										LordaTor.CMSTemplate.Web.article ArticlePage=new LordaTor.CMSTemplate.Web.article("../../",applicationPath);
										// Ids are handed over as decimal strings (siteID 7 becomes
										// "7") and set before rendering, so the page sees them
										// when it generates.
										ArticlePage.QueryStringsiteid=siteID.ToString();
										ArticlePage.QueryStringchannelid=channelID.ToString();
										ArticlePage.QueryStringid=id.ToString();
										ArticlePage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=ArticlePage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											// If rendering aborts the thread, the text built so
											// far in Result is used. ResetAbort stops the
											// exception being rethrown at the end of this catch,
											// so the paging check below still runs. fileName keeps
											// whatever the page had written before the abort.
											_result=ArticlePage.Result;
											Thread.ResetAbort();
										}
										// The page count comes from the string paging object. When
										// the page created none, the count is 0, not 1.
										if(ArticlePage._stringPaging1!=null)
										{
												pageCount=ArticlePage._stringPaging1.PageCount;
										}
										else
										{
												pageCount=0;
										}
										break;
								// Listing templates get no article id, and their count comes from
								// _dataPaging1.
								case "articlechannel.esp":
										LordaTor.CMSTemplate.Web.articlechannel ArticleChannelPage=new LordaTor.CMSTemplate.Web.articlechannel("../../",applicationPath);
										ArticleChannelPage.QueryStringsiteid=siteID.ToString();
										ArticleChannelPage.QueryStringchannelid=channelID.ToString();
										ArticleChannelPage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=ArticleChannelPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=ArticleChannelPage.Result;
											Thread.ResetAbort();
										}
										if(ArticleChannelPage._dataPaging1!=null)
										{
												pageCount=ArticleChannelPage._dataPaging1.PageCount;
										}
										else
										{
												pageCount=0;
										}
										break;
								// The index case never assigns pageCount, so the caller's value
								// passes through unchanged.
								case "index.esp":
										LordaTor.CMSTemplate.Web.index IndexPage=new LordaTor.CMSTemplate.Web.index("../../",applicationPath);
										IndexPage.QueryStringsiteid=siteID.ToString();
										IndexPage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=IndexPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=IndexPage.Result;
											Thread.ResetAbort();
										}
										break;
								case "quotechannel.esp":
										LordaTor.CMSTemplate.Web.quotechannel QuoteChannelPage=new LordaTor.CMSTemplate.Web.quotechannel("../../",applicationPath);
										QuoteChannelPage.QueryStringsiteid=siteID.ToString();
										QuoteChannelPage.QueryStringchannelid=channelID.ToString();
										QuoteChannelPage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=QuoteChannelPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=QuoteChannelPage.Result;
											Thread.ResetAbort();
										}
										if(QuoteChannelPage._dataPaging1!=null)
										{
												pageCount=QuoteChannelPage._dataPaging1.PageCount;
										}
										else
										{
												pageCount=0;
										}
										break;
								case "waparticle.esp":
										LordaTor.CMSTemplate.Web.waparticle wapArticlePage=new LordaTor.CMSTemplate.Web.waparticle("../../",applicationPath);
										wapArticlePage.QueryStringsiteid=siteID.ToString();
										wapArticlePage.QueryStringchannelid=channelID.ToString();
										wapArticlePage.QueryStringid=id.ToString();
										wapArticlePage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=wapArticlePage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=wapArticlePage.Result;
											Thread.ResetAbort();
										}
										if(wapArticlePage._stringPaging1!=null)
										{
												pageCount=wapArticlePage._stringPaging1.PageCount;
										}
										else
										{
												pageCount=0;
										}
										break;
								case "waparticlechannel.esp":
										LordaTor.CMSTemplate.Web.waparticlechannel wapArticleChannelPage=new LordaTor.CMSTemplate.Web.waparticlechannel("../../",applicationPath);
										wapArticleChannelPage.QueryStringsiteid=siteID.ToString();
										wapArticleChannelPage.QueryStringchannelid=channelID.ToString();
										wapArticleChannelPage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=wapArticleChannelPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=wapArticleChannelPage.Result;
											Thread.ResetAbort();
										}
										if(wapArticleChannelPage._dataPaging1!=null)
										{
												pageCount=wapArticleChannelPage._dataPaging1.PageCount;
										}
										else
										{
												pageCount=0;
										}
										break;
								case "wapindex.esp":
										LordaTor.CMSTemplate.Web.wapindex wapIndexPage=new LordaTor.CMSTemplate.Web.wapindex("../../",applicationPath);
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
								case "wapquotechannel.esp":
										LordaTor.CMSTemplate.Web.wapquotechannel wapQuoteChannelPage=new LordaTor.CMSTemplate.Web.wapquotechannel("../../",applicationPath);
										wapQuoteChannelPage.QueryStringsiteid=siteID.ToString();
										wapQuoteChannelPage.QueryStringchannelid=channelID.ToString();
										wapQuoteChannelPage.QueryStringpageno=pageNo.ToString();
										try
										{
												_result=wapQuoteChannelPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=wapQuoteChannelPage.Result;
											Thread.ResetAbort();
										}
										if(wapQuoteChannelPage._dataPaging1!=null)
										{
												pageCount=wapQuoteChannelPage._dataPaging1.PageCount;
										}
										else
										{
												pageCount=0;
										}
										break;
								// Any other name gives the base name plus ".shtml", zero pages and
								// a notice that the bound template is missing or of the wrong
								// type.
								default:
										fileName=baseFileName+".shtml";
										pageCount=0;
										_result=new System.Text.StringBuilder("绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确");
										break;
						}
						// Every branch has assigned _result in this call, unless some other
						// exception escaped from the page.
						return _result;
				}
		}
}
