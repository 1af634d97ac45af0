/*
 * Forwards every lookup for sites, channels, articles and quotes to a data-access object and hands
 * back its DataRow, DataTable, int or DataPaging result without changing it. Each method creates a
 * new data-access instance, makes one call on it and returns, so no state is shared between calls
 * and calls need no set order. Article and quote methods form parallel families (count, top list,
 * paging), each split into all, image, media and other variants. Within every family the overloads
 * pass the same leading arguments, so a count and a list built from the same inputs ask for the
 * same filter. The overload picked, and so the scope and whether a keyword applies, depends only
 * on how many arguments are passed and whether a slot holds a bool or an int.
 */
using System.Data;
using LordaTor;

namespace LordaTor.CMS
{
	/// <summary>
	/// 数据访问类
	/// </summary>
	public class Data
	{
		#region 站点数据

		/// <summary>
		/// 获取站点的层次父ID
		/// </summary>
		/// <param name="id">站点ID</param>
		/// <param name="depth">层次深度</param>
		/// <returns>层次父ID</returns>
		public static int GetSiteID(int id,int depth)
		{
			// A new DAL.Site is built for this single lookup and dropped when the method returns;
			// no site method in this class holds an instance, so there is nothing to reset or
			// share between requests.
			var mSite=new DAL.Site();
			// Finding the ancestor at the given depth happens entirely inside GetIDByDepth; this
			// wrapper does no range check on depth or id, so an out-of-range depth reaches the
			// caller as whatever that call returns or throws.
			return mSite.GetIDByDepth(id,depth);
		}

		/// <summary>
		/// 获取站点
		/// </summary>
		/// <param name="id">站点ID</param>
		/// <returns>站点</returns>
		public static DataRow GetSite(int id)
		{
			var mSite=new DAL.Site();
			// The row is passed back without checks, so any handling of a missing site has to
			// happen in GetRow or in the caller.
			return mSite.GetRow(id);
		}

		/// <summary>
		/// 获取站点
		/// </summary>
		/// <param name="parentID">父站点ID</param>
		/// <param name="fullName">站点名称</param>
		/// <returns>站点</returns>
		public static DataRow GetSite(int parentID,string fullName)
		{
			var mSite=new DAL.Site();
			// fullName is forwarded untouched, with no trimming or null test, so any matching
			// rules such as case or surrounding spaces are the ones GetRow applies.
			return mSite.GetRow(parentID,fullName);
		}

		/// <summary>
		/// 获取站点的位置信息
		/// </summary>
		/// <param name="id">站点ID</param>
		/// <returns>位置信息</returns>
		public static DataTable GetSiteLocation(int id)
		{
			var mSite=new DAL.Site();
			// The rows and their order come straight from GetLocation; this method does not sort
			// or filter them.
			return mSite.GetLocation(id);
		}

		/// <summary>
		/// 获取站点的树型表
		/// </summary>
		/// <param name="mode">呈现模式</param>
		/// <param name="rootID">根站点ID</param>
		/// <param name="id">站点ID</param>
		/// <returns>树型表</returns>
		public static DataTable GetSiteTree(int mode,int rootID,int id)
		{
			// mode, rootID and id keep the same order as this method's parameters; rootID and id
			// are both int, so swapping them at a call site still compiles and quietly asks for a
			// different tree.
			var mSite=new DAL.Site();
			return mSite.GetTree(mode,rootID,id);
		}

		/// <summary>
		/// 获取站点的树型表
		/// </summary>
		/// <param name="mode">呈现模式</param>
		/// <param name="rootID">根站点ID</param>
		/// <param name="id">站点ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <returns>树型表</returns>
		public static DataTable GetSiteTree(int mode,int rootID,int id,bool isOpened)
		{
			// Leaving out isOpened, as the previous overload does, calls a separate GetTree
			// overload rather than this one with a default value, so DAL.Site alone decides what
			// the tree without the filter contains.
			var mSite=new DAL.Site();
			return mSite.GetTree(mode,rootID,id,isOpened);
		}

		/// <summary>
		/// 获取站点的头部信息
		/// </summary>
		/// <param name="parentID">父站点ID</param>
		/// <param name="top">行数</param>
		/// <returns>站点的头部信息</returns>
		public static DataTable GetSiteTop(int parentID,int top)
		{
			// Both parameters are int, so GetSiteTop(5, 10) means parent 5 and 10 rows; C# never
			// turns an int into a bool, so the next overload is used only when a real bool fills
			// the second slot.
			var mSite=new DAL.Site();
			return mSite.GetTop(parentID,top);
		}

		/// <summary>
		/// 获取站点的头部信息
		/// </summary>
		/// <param name="parentID">父站点ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="top">行数</param>
		/// <returns>站点的头部信息</returns>
		public static DataTable GetSiteTop(int parentID,bool isOpened,int top)
		{
			// Arguments keep the order parentID, isOpened, top, the same order the DAL overload
			// takes; a call such as GetSiteTop(5, true, 10) lands here.
			var mSite=new DAL.Site();
			return mSite.GetTop(parentID,isOpened,top);
		}

		/// <summary>
		/// 获取站点的分页信息
		/// </summary>
		/// <param name="parentID">父站点ID</param>
		/// <param name="pageSize">每页行数</param>
		/// <param name="pageNo">指定页码</param>
		/// <returns>站点的分页信息</returns>
		public static DataPaging GetSitePaging(int parentID,int pageSize,int pageNo)
		{
			// pageSize comes before pageNo, so GetSitePaging(5, 20, 2) asks for page 2 with 20
			// rows per page under parent 5; neither value is checked here, so zero, negative or
			// past-the-end values reach GetPaging unchanged.
			var mSite=new DAL.Site();
			return mSite.GetPaging(parentID,pageSize,pageNo);
		}

		/// <summary>
		/// 获取站点的分页信息
		/// </summary>
		/// <param name="parentID">父站点ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="pageSize">每页行数</param>
		/// <param name="pageNo">指定页码</param>
		/// <returns>站点的分页信息</returns>
		public static DataPaging GetSitePaging(int parentID,bool isOpened,int pageSize,int pageNo)
		{
			// The isOpened filter sits between parentID and pageSize, matching the DAL overload,
			// so GetSitePaging(5, true, 20, 2) and GetSitePaging(5, 20, 2) differ only by that
			// filter.
			var mSite=new DAL.Site();
			return mSite.GetPaging(parentID,isOpened,pageSize,pageNo);
		}

		#endregion

		#region 栏目数据

		/// <summary>
		/// 获取栏目的层次父ID
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">栏目ID</param>
		/// <param name="depth">层次深度</param>
		/// <returns>层次父ID</returns>
		public static int GetChannelID(int siteID,int id,int depth)
		{
			// Every channel method in this region passes siteID first and the channel arguments
			// after it, so a channel id is always sent together with the site it is looked up in.
			var mChannel=new DAL.Channel();
			// As with sites, depth is not range-checked here; GetIDByDepth receives siteID, id and
			// depth in the same order as this method's parameters.
			return mChannel.GetIDByDepth(siteID,id,depth);
		}

		/// <summary>
		/// 获取栏目
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">栏目ID</param>
		/// <returns>栏目</returns>
		public static DataRow GetChannel(int siteID,int id)
		{
			var mChannel=new DAL.Channel();
			// Both IDs are int, so GetChannel(1, 9) and GetChannel(9, 1) both compile; only the
			// first asks for channel 9 in site 1.
			return mChannel.GetRow(siteID,id);
		}

		/// <summary>
		/// 获取栏目
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="fullName">完整名称</param>
		/// <returns>栏目</returns>
		public static DataRow GetChannel(int siteID,int parentID,string fullName)
		{
			var mChannel=new DAL.Channel();
			// The three-argument overload matches by parent channel and full name instead of by
			// id; the name string goes to GetRow with no change.
			return mChannel.GetRow(siteID,parentID,fullName);
		}

		/// <summary>
		/// 获取栏目的位置信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">栏目ID</param>
		/// <returns>位置信息</returns>
		public static DataTable GetChannelLocation(int siteID,int id)
		{
			var mChannel=new DAL.Channel();
			// The location table comes from GetLocation unchanged; the order of its rows is set
			// there.
			return mChannel.GetLocation(siteID,id);
		}

		/// <summary>
		/// 获取栏目的树型表
		/// </summary>
		/// <param name="mode">呈现模式</param>
		/// <param name="siteID">站点ID</param>
		/// <param name="rootID">根栏目ID</param>
		/// <param name="id">栏目ID</param>
		/// <returns>树型表</returns>
		public static DataTable GetChannelTree(int mode,int siteID,int rootID,int id)
		{
			var mChannel=new DAL.Channel();
			// Four ints in the order mode, siteID, rootID, id; a call with a fifth argument goes
			// to one of the type or isOpened overloads below instead.
			return mChannel.GetTree(mode,siteID,rootID,id);
		}

		/// <summary>
		/// 获取栏目的树型表
		/// </summary>
		/// <param name="mode">呈现模式</param>
		/// <param name="siteID">站点ID</param>
		/// <param name="rootID">根栏目ID</param>
		/// <param name="id">栏目ID</param>
		/// <param name="type">栏目类型</param>
		/// <returns>树型表</returns>
		public static DataTable GetChannelTree(int mode,int siteID,int rootID,int id,int type)
		{
			var mChannel=new DAL.Channel();
			// A fifth int selects this overload: GetChannelTree(0, 1, 0, 5, 2) sends type 2, while
			// GetChannelTree(0, 1, 0, 5, true) goes to the isOpened overload, because a bool and
			// an int never convert into each other.
			return mChannel.GetTree(mode,siteID,rootID,id,type);
		}

		/// <summary>
		/// 获取栏目的树型表
		/// </summary>
		/// <param name="mode">呈现模式</param>
		/// <param name="siteID">站点ID</param>
		/// <param name="rootID">根栏目ID</param>
		/// <param name="id">栏目ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <returns>树型表</returns>
		public static DataTable GetChannelTree(int mode,int siteID,int rootID,int id,bool isOpened)
		{
			var mChannel=new DAL.Channel();
			// The isOpened filter is applied by a separate DAL overload; the four-int version
			// above does not call this one with a default.
			return mChannel.GetTree(mode,siteID,rootID,id,isOpened);
		}

		/// <summary>
		/// 获取栏目的树型表
		/// </summary>
		/// <param name="mode">呈现模式</param>
		/// <param name="siteID">站点ID</param>
		/// <param name="rootID">根栏目ID</param>
		/// <param name="id">栏目ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="type">栏目类型</param>
		/// <returns>树型表</returns>
		public static DataTable GetChannelTree(int mode,int siteID,int rootID,int id,bool isOpened,int type)
		{
			var mChannel=new DAL.Channel();
			// The only tree overload that carries both filters; isOpened comes before type here,
			// the same order the matching Top and Paging overloads use.
			return mChannel.GetTree(mode,siteID,rootID,id,isOpened,type);
		}

		/// <summary>
		/// 获取栏目的头部信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="top">行数</param>
		/// <returns>栏目的头部信息</returns>
		public static DataTable GetChannelTop(int siteID,int parentID,int top)
		{
			var mChannel=new DAL.Channel();
			// Three ints mean site, parent and row count: GetChannelTop(1, 0, 10) asks for 10 rows
			// under parent 0 of site 1.
			return mChannel.GetTop(siteID,parentID,top);
		}

		/// <summary>
		/// 获取栏目的头部信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="type">栏目类型</param>
		/// <param name="top">行数</param>
		/// <returns>栏目的头部信息</returns>
		public static DataTable GetChannelTop(int siteID,int parentID,int type,int top)
		{
			var mChannel=new DAL.Channel();
			// Four ints put type before top, so GetChannelTop(1, 0, 3, 10) filters by type 3 with
			// 10 rows; leaving out one argument by mistake falls back to the three-int overload
			// and changes the meaning without a compile error.
			return mChannel.GetTop(siteID,parentID,type,top);
		}

		/// <summary>
		/// 获取栏目的头部信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="top">行数</param>
		/// <returns>栏目的头部信息</returns>
		public static DataTable GetChannelTop(int siteID,int parentID,bool isOpened,int top)
		{
			var mChannel=new DAL.Channel();
			// A bool in the third slot selects this overload instead of the type one:
			// GetChannelTop(1, 0, true, 10) filters by isOpened, and GetChannelTop(1, 0, 3, 10)
			// filters by type.
			return mChannel.GetTop(siteID,parentID,isOpened,top);
		}
		
		/// <summary>
		/// 获取栏目的头部信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="type">栏目类型</param>
		/// <param name="top">行数</param>
		/// <returns>栏目的头部信息</returns>
		public static DataTable GetChannelTop(int siteID,int parentID,bool isOpened,int type,int top)
		{
			var mChannel=new DAL.Channel();
			// Both filters together, in the order isOpened then type then top; GetChannelTop(1, 0,
			// true, 3, 10) lands here.
			return mChannel.GetTop(siteID,parentID,isOpened,type,top);
		}

		/// <summary>
		/// 获取栏目的分页信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="pageSize">每页行数</param>
		/// <param name="pageNo">指定页码</param>
		/// <returns>栏目的分页信息</returns>
		public static DataPaging GetChannelPaging(int siteID,int parentID,int pageSize,int pageNo)
		{
			var mChannel=new DAL.Channel();
			// Four ints mean site, parent, pageSize, pageNo: GetChannelPaging(1, 0, 20, 1) asks
			// for page 1 of 20 rows with no type filter.
			return mChannel.GetPaging(siteID,parentID,pageSize,pageNo);
		}
		
		/// <summary>
		/// 获取栏目的分页信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="type">栏目类型</param>
		/// <param name="pageSize">每页行数</param>
		/// <param name="pageNo">指定页码</param>
		/// <returns>栏目的分页信息</returns>
		public static DataPaging GetChannelPaging(int siteID,int parentID,int type,int pageSize,int pageNo)
		{
			var mChannel=new DAL.Channel();
			// Five ints add type before the paging values, so GetChannelPaging(1, 0, 2, 20, 1)
			// means type 2, 20 rows, page 1; dropping the type turns it into GetChannelPaging(1,
			// 0, 20, 1), which is still valid but unfiltered.
			return mChannel.GetPaging(siteID,parentID,type,pageSize,pageNo);
		}

		/// <summary>
		/// 获取栏目的分页信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="pageSize">每页行数</param>
		/// <param name="pageNo">指定页码</param>
		/// <returns>栏目的分页信息</returns>
		public static DataPaging GetChannelPaging(int siteID,int parentID,bool isOpened,int pageSize,int pageNo)
		{
			var mChannel=new DAL.Channel();
			// The isOpened paging overload; as with Top, a bool rather than an int in the third
			// slot is what picks it.
			return mChannel.GetPaging(siteID,parentID,isOpened,pageSize,pageNo);
		}

		/// <summary>
		/// 获取栏目的分页信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="parentID">父栏目ID</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="type">栏目类型</param>
		/// <param name="pageSize">每页行数</param>
		/// <param name="pageNo">指定页码</param>
		/// <returns>栏目的分页信息</returns>
		public static DataPaging GetChannelPaging(int siteID,int parentID,bool isOpened,int type,int pageSize,int pageNo)
		{
			var mChannel=new DAL.Channel();
			// The six-argument form carries both filters before pageSize and pageNo, keeping the
			// same order as the tree and top overloads that take both.
			return mChannel.GetPaging(siteID,parentID,isOpened,type,pageSize,pageNo);
		}

		#endregion

		#region 其它数据

		#region LordaTor.CMSArticle

		/// <summary>
		/// 获取文章
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">文章ID</param>
		/// <returns>文章</returns>
		public static DataRow GetArticle(int siteID,int id)
		{
			// Article lookups use a CMSArticle.DAL.Article instance made for this call alone, in
			// the same way as the site and channel wrappers.
			var mArticle=new CMSArticle.DAL.Article();
			return mArticle.GetRow(siteID,id);
		}

		/// <summary>
		/// 获取文章
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="title">标题</param>
		/// <returns>文章</returns>
		public static DataRow GetArticle(int siteID,int channelID,string title)
		{
			var mArticle=new CMSArticle.DAL.Article();
			// Matches by channel and title rather than by id; the title is forwarded untouched, so
			// any matching rules are the ones GetRow applies.
			return mArticle.GetRow(siteID,channelID,title);
		}

		/// <summary>
		/// 获取上一篇文章
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">文章ID</param>
		/// <returns>上一篇文章</returns>
		public static DataRow GetPrevArticle(int siteID,int id)
		{
			var mArticle=new CMSArticle.DAL.Article();
			// Which article counts as the previous one is decided entirely by GetPrevRow; this
			// method only supplies the site and the current article id.
			return mArticle.GetPrevRow(siteID,id);
		}

		/// <summary>
		/// 获取下一篇文章
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">文章ID</param>
		/// <returns>下一篇文章</returns>
		public static DataRow GetNextArticle(int siteID,int id)
		{
			var mArticle=new CMSArticle.DAL.Article();
			// The counterpart of GetPrevArticle with the same two arguments, so the two can be
			// swapped for each other at a call site by name alone.
			return mArticle.GetNextRow(siteID,id);
		}

		#endregion

		#region LordaTor.CMS.Article 数量统计
		/// <summary>
		/// Counts across every site; the fixed booleans false, true, true, true are the same four
		/// passed by every article and quote call in this class, so a count is asked with the same
		/// flags as the Top and Paging lists.
		/// </summary>
		public static int GetArticleCount(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetCount(false,true,true,true);
		}
		/// <summary>
		/// With two strings the first is the keyword: GetArticleCount("news", null, 0) counts
		/// articles for "news", while GetArticleCount("news", 0) binds to the overload above, where
		/// that string is not treated as a keyword.
		/// </summary>
		public static int GetArticleCount(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			// The keyword is always followed by two nulls, here and in the matching Top and Paging
			// calls; changing that pair in one family only would make a count and its list ask for
			// different filters.
			return a.GetCount(false,true,true,true,keyword,null,null);
		}
		/// <summary>
		/// Site scope: isReadChildSite goes to the DAL right after siteID, before the four fixed
		/// flags, so whether child sites are included is decided there.
		/// </summary>
		public static int GetArticleCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetCount(siteID,isReadChildSite,false,true,true,true);
		}
		/// <summary>
		/// This (int, bool, string, string, int) shape differs by type from the (int, int, bool,
		/// string, int) channel overload below, so GetArticleCount(3, true, "k", null, 0) is a
		/// keyword count for site 3, and GetArticleCount(3, 7, true, null, 0) counts channel 7 of
		/// site 3.
		/// </summary>
		public static int GetArticleCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		/// <summary>
		/// Channel scope: siteID and channelID come first, then isReadChildChannel; this shape has
		/// no child-site flag, so a channel count is never widened to child sites by this overload.
		/// </summary>
		public static int GetArticleCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		/// <summary>
		/// The keyword form of the channel count, with the keyword and two nulls after the fixed
		/// flags, as in the site and unscoped keyword counts.
		/// </summary>
		public static int GetArticleCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Article.Image 数量统计
		/// <summary>
		/// The image family repeats the six article count shapes but calls GetImageCount; keeping
		/// the argument lists identical across the all, image, media and other families lets a
		/// caller switch family by changing only the method name.
		/// </summary>
		public static int GetImageArticleCount(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageCount(false,true,true,true);
		}
		public static int GetImageArticleCount(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageCount(false,true,true,true,keyword,null,null);
		}
		public static int GetImageArticleCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageCount(siteID,isReadChildSite,false,true,true,true);
		}
		/// <summary>
		/// Site keyword image count; the overload is chosen the same way as GetArticleCount, by the
		/// bool versus int in the second slot.
		/// </summary>
		public static int GetImageArticleCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		public static int GetImageArticleCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		public static int GetImageArticleCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Article.Media 数量统计
		/// <summary>
		/// Media counts use the same six shapes and fixed flags, routed to GetMediaCount.
		/// </summary>
		public static int GetMediaArticleCount(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaCount(false,true,true,true);
		}
		public static int GetMediaArticleCount(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaCount(false,true,true,true,keyword,null,null);
		}
		public static int GetMediaArticleCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaCount(siteID,isReadChildSite,false,true,true,true);
		}
		public static int GetMediaArticleCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		/// <summary>
		/// Channel media count; GetMediaArticleCount(3, 7, false, null, 0) counts channel 7 of site
		/// 3 and passes false for isReadChildChannel.
		/// </summary>
		public static int GetMediaArticleCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		public static int GetMediaArticleCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Article.Other 数量统计
		/// <summary>
		/// Counts for the other group follow the same pattern through GetOtherCount, with the same
		/// fixed flags as every other count.
		/// </summary>
		public static int GetOtherArticleCount(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherCount(false,true,true,true);
		}
		public static int GetOtherArticleCount(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherCount(false,true,true,true,keyword,null,null);
		}
		public static int GetOtherArticleCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherCount(siteID,isReadChildSite,false,true,true,true);
		}
		public static int GetOtherArticleCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		public static int GetOtherArticleCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		/// <summary>
		/// The last article count shape: channel scope plus keyword, in the same argument order as
		/// the matching Top and Paging overloads.
		/// </summary>
		public static int GetOtherArticleCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Article 头
		/// <summary>
		/// order and top are appended after the four flags, in that order, so GetArticleTop("x", 5)
		/// sends the order string "x" and a limit of 5; the order string reaches the DAL with no
		/// check here.
		/// </summary>
		public static DataTable GetArticleTop(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetTop(false,true,true,true,order,top);
		}
		/// <summary>
		/// The keyword goes between the flags and the two nulls, followed by order and top; the DAL
		/// overload is chosen by its argument list, so that position has to stay in line with the
		/// Count and Paging calls.
		/// </summary>
		public static DataTable GetArticleTop(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetTop(false,true,true,true,keyword,null,null,order,top);
		}
		/// <summary>
		/// Site-scoped top list; isReadChildSite follows siteID in the same place as in
		/// GetArticleCount, so a count and a list for the same site ask for the same scope.
		/// </summary>
		public static DataTable GetArticleTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		public static DataTable GetArticleTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		/// <summary>
		/// Channel-scoped top list; GetArticleTop(3, 7, true, null, 10) asks for 10 rows from
		/// channel 7 of site 3 with child channels flagged on.
		/// </summary>
		public static DataTable GetArticleTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		public static DataTable GetArticleTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Article.Image 头
		/// <summary>
		/// The image top family uses the same six shapes, with order and top last, through
		/// GetImageTop.
		/// </summary>
		public static DataTable GetImageArticleTop(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageTop(false,true,true,true,order,top);
		}
		public static DataTable GetImageArticleTop(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageTop(false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetImageArticleTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		/// <summary>
		/// Same (int, bool, string, string, int) versus (int, int, bool, string, int) split as the
		/// counts, so the second argument's type decides between the site keyword and channel
		/// forms.
		/// </summary>
		public static DataTable GetImageArticleTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetImageArticleTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		public static DataTable GetImageArticleTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImageTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Article.Media 头
		/// <summary>
		/// Media top lists, identical in arguments to the article and image families, through
		/// GetMediaTop.
		/// </summary>
		public static DataTable GetMediaArticleTop(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaTop(false,true,true,true,order,top);
		}
		public static DataTable GetMediaArticleTop(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaTop(false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetMediaArticleTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		public static DataTable GetMediaArticleTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetMediaArticleTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		public static DataTable GetMediaArticleTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Article.Other 头
		/// <summary>
		/// Top lists for the other group, through GetOtherTop with the same argument layout as the
		/// other top families.
		/// </summary>
		public static DataTable GetOtherArticleTop(string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherTop(false,true,true,true,order,top);
		}
		public static DataTable GetOtherArticleTop(string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherTop(false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetOtherArticleTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		public static DataTable GetOtherArticleTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetOtherArticleTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		/// <summary>
		/// Channel-scoped keyword top list for the other group; its argument order matches
		/// GetOtherArticleCount and GetOtherArticlePaging with the same inputs.
		/// </summary>
		public static DataTable GetOtherArticleTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Article 分页

		/// <summary>
		/// Paging calls end with order, pageSize, pageNo: GetArticlePaging(null, 20, 3) asks for
		/// page 3 with 20 rows per page and a null order, and the DataPaging comes back unchanged.
		/// </summary>
		public static DataPaging GetArticlePaging(string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetPaging(false,true,true,true,order,pageSize,pageNo);
		}

		/// <summary>
		/// Two strings then two ints picks this overload, so GetArticlePaging("k", null, 20, 1)
		/// searches for "k"; with one string, as in the overload above, that string is the order.
		/// </summary>
		public static DataPaging GetArticlePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetPaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		/// <summary>
		/// Site-scoped paging; neither page value is checked here, so zero or out-of-range values
		/// reach GetPaging as passed.
		/// </summary>
		public static DataPaging GetArticlePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetPaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		/// <summary>
		/// Two six-parameter shapes exist, (int, bool, string, string, int, int) here and (int,
		/// int, bool, string, int, int) below, and the type of the second argument decides which
		/// one runs.
		/// </summary>
		public static DataPaging GetArticlePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetPaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		/// <summary>
		/// Channel-scoped paging: GetArticlePaging(3, 7, true, null, 20, 1) asks for page 1 of 20
		/// rows from channel 7 of site 3.
		/// </summary>
		public static DataPaging GetArticlePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetPaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetArticlePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetPaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion

		#region LordaTor.CMS.Article.Image 分页
		/// <summary>
		/// Image paging mirrors the article paging shapes through GetImagePaging, with the same
		/// fixed flags and keyword placement.
		/// </summary>
		public static DataPaging GetImageArticlePaging(string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImagePaging(false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetImageArticlePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImagePaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetImageArticlePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImagePaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetImageArticlePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImagePaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetImageArticlePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImagePaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetImageArticlePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetImagePaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion

		#region LordaTor.CMS.Article.Media 分页
		/// <summary>
		/// Media paging, same layout again, through GetMediaPaging.
		/// </summary>
		public static DataPaging GetMediaArticlePaging(string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaPaging(false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaArticlePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaPaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaArticlePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaPaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaArticlePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaPaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaArticlePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaPaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaArticlePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetMediaPaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion

		#region LordaTor.CMS.Article.Other 分页
		/// <summary>
		/// Paging for the other group through GetOtherPaging, completing the count, top and paging
		/// set for articles.
		/// </summary>
		public static DataPaging GetOtherArticlePaging(string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherPaging(false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherArticlePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherPaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherArticlePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherPaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherArticlePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherPaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherArticlePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherPaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherArticlePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSArticle.DAL.Article a =new CMSArticle.DAL.Article();
			return a.GetOtherPaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion


		#region LordaTor.CMSQuote

		/// <summary>
		/// 获取报价
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">报价ID</param>
		/// <returns>报价</returns>
		public static DataRow GetQuote(int siteID,int id)
		{
			// Quote lookups mirror the article lookups but use CMSQuote.DAL.Quote, created fresh
			// for each call.
			CMSQuote.DAL.Quote mQuote=new CMSQuote.DAL.Quote();
			return mQuote.GetRow(siteID,id);
		}

		/// <summary>
		/// 获取报价
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="title">标题</param>
		/// <returns>报价</returns>
		public static DataRow GetQuote(int siteID,int channelID,string title)
		{
			CMSQuote.DAL.Quote mQuote=new CMSQuote.DAL.Quote();
			// Matches a quote by channel and title; the title is forwarded untouched, as in
			// GetArticle.
			return mQuote.GetRow(siteID,channelID,title);
		}
		#endregion

		#region LordaTor.CMS.Quote 数量统计
		/// <summary>
		/// Quote counts repeat the article count shapes against the quote data-access class, with
		/// the same fixed flags false, true, true, true.
		/// </summary>
		public static int GetQuoteCount(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetCount(false,true,true,true);
		}
		/// <summary>
		/// As with articles, two strings make the first one a keyword: GetQuoteCount("k", null, 0)
		/// counts quotes for "k".
		/// </summary>
		public static int GetQuoteCount(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetCount(false,true,true,true,keyword,null,null);
		}
		public static int GetQuoteCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetCount(siteID,isReadChildSite,false,true,true,true);
		}
		public static int GetQuoteCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		/// <summary>
		/// Channel-scoped quote count; no child-site flag is taken, the same as the channel article
		/// count.
		/// </summary>
		public static int GetQuoteCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		public static int GetQuoteCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Quote.Image 数量统计
		/// <summary>
		/// Image quote counts through GetImageCount on the quote class, with the same six shapes.
		/// </summary>
		public static int GetImageQuoteCount(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageCount(false,true,true,true);
		}
		public static int GetImageQuoteCount(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageCount(false,true,true,true,keyword,null,null);
		}
		public static int GetImageQuoteCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageCount(siteID,isReadChildSite,false,true,true,true);
		}
		public static int GetImageQuoteCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		public static int GetImageQuoteCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		public static int GetImageQuoteCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Quote.Media 数量统计
		/// <summary>
		/// Media quote counts through GetMediaCount, matching the article media counts argument for
		/// argument.
		/// </summary>
		public static int GetMediaQuoteCount(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaCount(false,true,true,true);
		}
		public static int GetMediaQuoteCount(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaCount(false,true,true,true,keyword,null,null);
		}
		public static int GetMediaQuoteCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaCount(siteID,isReadChildSite,false,true,true,true);
		}
		public static int GetMediaQuoteCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		public static int GetMediaQuoteCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		public static int GetMediaQuoteCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Quote.Other 数量统计
		/// <summary>
		/// Quote counts for the other group through GetOtherCount, with the same fixed flags as all
		/// other counts.
		/// </summary>
		public static int GetOtherQuoteCount(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherCount(false,true,true,true);
		}
		public static int GetOtherQuoteCount(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherCount(false,true,true,true,keyword,null,null);
		}
		public static int GetOtherQuoteCount(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherCount(siteID,isReadChildSite,false,true,true,true);
		}
		public static int GetOtherQuoteCount(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherCount(siteID,isReadChildSite,false,true,true,true,keyword,null,null);
		}
		public static int GetOtherQuoteCount(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherCount(siteID,channelID,isReadChildChannel,false,true,true,true);
		}
		public static int GetOtherQuoteCount(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherCount(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null);
		}
		#endregion

		#region LordaTor.CMS.Quote 头
		/// <summary>
		/// Quote top lists pass order and top after the flags, so GetQuoteTop("x", 5) sends the
		/// order string "x" and a limit of 5.
		/// </summary>
		public static DataTable GetQuoteTop(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetTop(false,true,true,true,order,top);
		}
		public static DataTable GetQuoteTop(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetTop(false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetQuoteTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		/// <summary>
		/// Site keyword quote top list; the bool in the second slot keeps it apart from the channel
		/// overload below.
		/// </summary>
		public static DataTable GetQuoteTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetQuoteTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		public static DataTable GetQuoteTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Quote.Image 头
		/// <summary>
		/// Image quote top lists through GetImageTop, in the same six shapes as the article image
		/// family.
		/// </summary>
		public static DataTable GetImageQuoteTop(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageTop(false,true,true,true,order,top);
		}
		public static DataTable GetImageQuoteTop(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageTop(false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetImageQuoteTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		public static DataTable GetImageQuoteTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetImageQuoteTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		public static DataTable GetImageQuoteTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImageTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Quote.Media 头
		/// <summary>
		/// Media quote top lists through GetMediaTop with unchanged argument order.
		/// </summary>
		public static DataTable GetMediaQuoteTop(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaTop(false,true,true,true,order,top);
		}
		public static DataTable GetMediaQuoteTop(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaTop(false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetMediaQuoteTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		public static DataTable GetMediaQuoteTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetMediaQuoteTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		public static DataTable GetMediaQuoteTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Quote.Other 头
		/// <summary>
		/// Top lists for the other quote group through GetOtherTop.
		/// </summary>
		public static DataTable GetOtherQuoteTop(string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherTop(false,true,true,true,order,top);
		}
		public static DataTable GetOtherQuoteTop(string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherTop(false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetOtherQuoteTop(int siteID,bool isReadChildSite,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherTop(siteID,isReadChildSite,false,true,true,true,order,top);
		}
		public static DataTable GetOtherQuoteTop(int siteID,bool isReadChildSite,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherTop(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,top);
		}
		public static DataTable GetOtherQuoteTop(int siteID,int channelID,bool isReadChildChannel,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherTop(siteID,channelID,isReadChildChannel,false,true,true,true,order,top);
		}
		public static DataTable GetOtherQuoteTop(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int top)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherTop(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,top);
		}
		#endregion

		#region LordaTor.CMS.Quote 分页

		/// <summary>
		/// Quote paging ends with order, pageSize, pageNo, as article paging does;
		/// GetQuotePaging(null, 20, 2) asks for page 2 of 20 rows.
		/// </summary>
		public static DataPaging GetQuotePaging(string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetPaging(false,true,true,true,order,pageSize,pageNo);
		}

		/// <summary>
		/// The keyword form, picked by two strings before the two ints; the keyword is followed by
		/// the same two nulls as the quote count and top calls.
		/// </summary>
		public static DataPaging GetQuotePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetPaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetQuotePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetPaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		/// <summary>
		/// GetQuotePaging(3, true, "k", null, 20, 1) lands here as a site keyword search, because
		/// the second argument is a bool.
		/// </summary>
		public static DataPaging GetQuotePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetPaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		/// <summary>
		/// GetQuotePaging(3, 7, true, null, 20, 1) lands here as channel 7 of site 3, because the
		/// second argument is an int.
		/// </summary>
		public static DataPaging GetQuotePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetPaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetQuotePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetPaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion

		#region LordaTor.CMS.Quote.Image 分页
		/// <summary>
		/// Image quote paging through GetImagePaging, with the same argument layout as article
		/// image paging.
		/// </summary>
		public static DataPaging GetImageQuotePaging(string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImagePaging(false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetImageQuotePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImagePaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetImageQuotePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImagePaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetImageQuotePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImagePaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetImageQuotePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImagePaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetImageQuotePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetImagePaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion

		#region LordaTor.CMS.Quote.Media 分页
		/// <summary>
		/// Media quote paging through GetMediaPaging.
		/// </summary>
		public static DataPaging GetMediaQuotePaging(string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaPaging(false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaQuotePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaPaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaQuotePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaPaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaQuotePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaPaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaQuotePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaPaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetMediaQuotePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetMediaPaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion

		#region LordaTor.CMS.Quote.Other 分页
		/// <summary>
		/// Paging for the other quote group through GetOtherPaging, the last of the quote families.
		/// </summary>
		public static DataPaging GetOtherQuotePaging(string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherPaging(false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherQuotePaging(string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherPaging(false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherQuotePaging(int siteID,bool isReadChildSite,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherPaging(siteID,isReadChildSite,false,true,true,true,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherQuotePaging(int siteID,bool isReadChildSite,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherPaging(siteID,isReadChildSite,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}

		public static DataPaging GetOtherQuotePaging(int siteID,int channelID,bool isReadChildChannel,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherPaging(siteID,channelID,isReadChildChannel,false,true,true,true,order,pageSize,pageNo);
		}

		/// <summary>
		/// The widest form: site, channel, child-channel flag, keyword, order and page values, in
		/// the same order as the other channel keyword overloads in this class.
		/// </summary>
		public static DataPaging GetOtherQuotePaging(int siteID,int channelID,bool isReadChildChannel,string keyword,string order,int pageSize,int pageNo)
		{
			CMSQuote.DAL.Quote a =new CMSQuote.DAL.Quote();
			return a.GetOtherPaging(siteID,channelID,isReadChildChannel,false,true,true,true,keyword,null,null,order,pageSize,pageNo);
		}
		#endregion


		#endregion
	}
}
