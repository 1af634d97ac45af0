/*
 * Renders one static page for a channel. The bound template name selects a template page class,
 * which receives site, channel and page-number values and returns its text through the per-thread
 * _result field. Listing, quote and index templates are built with a prefix read from the current
 * thread's CurrentHomePath entry, while channel and wapchannel take only the application path. The
 * ref parameters return the generated file name and, where a paging object exists, the page count.
 * Empty or unknown names give a notice text instead.
 */
using System.Text;
using System.Threading;
namespace LordaTor.CMS.Template {
		public class Channel
		{
				/// <summary>
				/// Per-thread static result buffer; it is overwritten by each call on the same thread,
				/// so the returned builder belongs to this call only until that thread's next call starts.
				/// </summary>
				[System.ThreadStatic]
				private static System.Text.StringBuilder _result;
				/// <summary>
				/// There is no article id parameter, so article templates are not handled here:
				/// "article.esp" falls to the default notice.
				/// </summary>
				public static System.Text.StringBuilder GenerateStaticPage(ref string fileName,ref int pageCount,string applicationPath,string baseFileName,string templatePath,string language,int siteID,int channelID,int pageNo)
				{
						switch(templatePath)
						{
								// No template is bound: the base name plus ".shtml", zero pages
								// and a notice that no template is bound.
								case "":
										fileName=baseFileName+".shtml";
										pageCount=0;
										_result=new System.Text.StringBuilder("还没有绑定模板");
										break;
								case "articlechannel.esp":
										// The prefix is looked up by this thread's
										// ManagedThreadId, so it depends on the entry stored for
										// the thread running this call.
										LordaTor.CMSTemplate.Web.articlechannel ArticleChannelPage=new LordaTor.CMSTemplate.Web.articlechannel(LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId],applicationPath);
										ArticleChannelPage.QueryStringsiteid=siteID.ToString();
										ArticleChannelPage.QueryStringchannelid=channelID.ToString();
										ArticleChannelPage.QueryStringpageno=pageNo.ToString();
										// A ThreadAbortException is caught here and the abort is
										// reset, so the text built so far in Result is returned.
										try
										{
												// If the thread is aborted, fileName keeps whatever
												// the page had written to it, or else the caller's
												// value.
												_result=ArticleChannelPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=ArticleChannelPage.Result;
											Thread.ResetAbort();
										}
										// A null _dataPaging1 gives 0 pages; a listing split into
										// 4 pages reports 4.
										if(ArticleChannelPage._dataPaging1!=null)
										{
												pageCount=ArticleChannelPage._dataPaging1.PageCount;
										}
										else
										{
												pageCount=0;
										}
										break;
								case "channel.esp":
										// The channel templates receive no page number, and their
										// cases always set pageCount to 0.
										LordaTor.CMSTemplate.Web.channel ChannelPage=new LordaTor.CMSTemplate.Web.channel(applicationPath);
										ChannelPage.QueryStringsiteid=siteID.ToString();
										ChannelPage.QueryStringchannelid=channelID.ToString();
										try
										{
												_result=ChannelPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=ChannelPage.Result;
											Thread.ResetAbort();
										}
										pageCount=0;
										break;
								case "wapchannel.esp":
										LordaTor.CMSTemplate.Web.wapchannel WapChannelPage=new LordaTor.CMSTemplate.Web.wapchannel(applicationPath);
										WapChannelPage.QueryStringsiteid=siteID.ToString();
										WapChannelPage.QueryStringchannelid=channelID.ToString();
										try
										{
												_result=WapChannelPage.GenerateStaticPage(out fileName,baseFileName,".shtml");
										}
										catch(ThreadAbortException e)
										{
											_result=WapChannelPage.Result;
											Thread.ResetAbort();
										}
										pageCount=0;
										break;
								case "index.esp":
										// As in the other generators, the index cases leave
										// pageCount as the caller passed it.
										LordaTor.CMSTemplate.Web.index IndexPage=new LordaTor.CMSTemplate.Web.index(LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId],applicationPath);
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
										LordaTor.CMSTemplate.Web.quotechannel QuoteChannelPage=new LordaTor.CMSTemplate.Web.quotechannel(LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId],applicationPath);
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
								case "waparticlechannel.esp":
										// The wap variants repeat the listing logic with their own
										// page classes.
										LordaTor.CMSTemplate.Web.waparticlechannel wapArticleChannelPage=new LordaTor.CMSTemplate.Web.waparticlechannel(LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId],applicationPath);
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
										LordaTor.CMSTemplate.Web.wapindex wapIndexPage=new LordaTor.CMSTemplate.Web.wapindex(LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId],applicationPath);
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
										LordaTor.CMSTemplate.Web.wapquotechannel wapQuoteChannelPage=new LordaTor.CMSTemplate.Web.wapquotechannel(LordaTor.CMS.DAL.Site.CurrentHomePath[Thread.CurrentThread.ManagedThreadId],applicationPath);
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
								// Unmatched names, including null, end here with the base name
								// plus ".shtml", zero pages and the notice.
								default:
										fileName=baseFileName+".shtml";
										pageCount=0;
										_result=new System.Text.StringBuilder("绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确");
										break;
						}
						// Every case has assigned _result by now, so this thread's buffer holds
						// this call's page.
						return _result;
				}
		}
}
