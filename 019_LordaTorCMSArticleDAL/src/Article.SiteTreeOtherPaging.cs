/*
 * Three overloads of GetOtherPaging that return one page of articles whose IsOther flag is true,
 * read from the per-site table named "Article" plus the site ID. Each one calls Load and
 * GetConnection for the site and builds a where text from the review flags. It counts the matching
 * rows, then builds and runs the paging query with that count. Finally it rewrites Url, WapUrl and
 * ImageUrl in every returned row into full addresses through _site and _server. The second
 * overload adds keyword and CreateDate filters, and the third narrows rows to a channel or its
 * children.
 */
using System;
using LordaTor.DBUtility;
using B = LordaTor.CMSArticle.DAL;
namespace LordaTor.CMSArticle.DAL
{
	public partial class Article
	{
		/// <summary>
		/// 获得所有站点分页数据表（自定义条件和排序）
		/// </summary>
		/// <param name="siteID">所属站点ID</param>
		/// <param name="isReadChildSite">是否读取子站点数据</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否允许发布</param>
		/// <param name="isPublished">是否发布</param>
		/// <param name="order">排序</param>
		/// <param name="pageSize">页大小</param>
		/// <param name="pageNo">页码</param>
		/// <returns>数据表</returns>
		public DataPaging GetOtherPaging(int siteID,bool isReadChildSite,bool isDeleted,bool isChecked,bool isPassed,bool isPublished,string order,int pageSize,int pageNo)
		{
			// Load(siteID) runs before GetConnection(siteID) and before any use of _site and
			// _server, so this order should be kept.
			this.Load(siteID);
			if(String.IsNullOrEmpty(order))
			{
				// The default order puts the lowest TopNumber first, then the newest CreateDate.
				// ID descending breaks any remaining ties, so paging stays stable.
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			// conn.Type is passed to every FieldValue and SqlString call, so the literals and
			// paging syntax match that connection's database type.
			Connection conn = this.GetConnection(siteID);
			//条件
			string where = "IsOther="+FieldValue.Bool(conn.Type,true)+" and IsDeleted="+FieldValue.Bool(conn.Type,isDeleted)+" and IsChecked="+FieldValue.Bool(conn.Type,isChecked)+" and IsPassed="+FieldValue.Bool(conn.Type,isPassed)+" and IsPublished="+FieldValue.Bool(conn.Type,isPublished);
			//分页
			string sql;
			// The count must come first, because the same count is passed both to
			// SqlString.SelectPaging and to conn.SelectPaging. For site 3 the table is Article3.
			sql = SqlString.SelectValue(conn.Type,"Article"+siteID,"count(ID)",where,"","ID");
			int count = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type,"Article"+siteID,"ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",where,order,false,pageSize,pageNo,count,"ID");
			// A null result skips all URL rewriting and is returned as null.
			DataPaging paging = conn.SelectPaging(sql,count,pageNo,pageSize);
			if(paging!=null)
			{
				string value = null;
				string[] rps = null;
				string[] ids = null;
				string[] urls = null;
				for(int i=0;i<paging.Value.Rows.Count;i++)
				{
					// An empty Url means the article has no stored address, so one is built from
					// its CreateDate and ID under the current site's base URLs.
					if(String.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
						// Hour, minute and second are joined as text without padding. For example,
						// CreateDate 2015-03-07 09:05:02 and ID 42 give 2015/3-7/3_952_42.shtml
						// after _site.GetUrl(siteID). WapUrl gets the same path under GetWapUrl.
						paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+paging.Value.Rows[i]["ID"].ToString()+".shtml";
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+paging.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						value = paging.Value.Rows[i]["Url"].ToString();
						// A stored value such as {$site3}/a/b.shtml splits on the markers, with
						// empty pieces dropped, into "3" and "/a/b.shtml". That becomes
						// _site.GetUrl(3) followed by "/a/b.shtml".
						urls = value.Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						// Only an exact two-piece split is rewritten. A value without the markers
						// yields one piece and is left as stored.
						if(urls.Length==2)
						{
							paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
						}
						// WapUrl is resolved on its own with GetWapUrl, so it may name a different
						// site ID than Url.
						value = paging.Value.Rows[i]["WapUrl"].ToString();
						urls = value.Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(urls.Length==2)
						{
							paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
						}
					}
					// ImageUrl is resolved for every row, whichever Url branch ran.
					value = paging.Value.Rows[i]["ImageUrl"].ToString();
					if(!String.IsNullOrEmpty(value))
					{
						// The expected form is {$file2-5}/img/a.jpg. It splits into "2-5" and
						// "/img/a.jpg", and the first piece splits on '-' into the two IDs.
						rps = value.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						ids = rps[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						// For the example, the result is _server.GetUrl(2,5) followed by
						// "/img/a.jpg".
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ids[0]),int.Parse(ids[1])) + rps[1];
					}
				}
			}
			return paging;
		}

		/// <summary>
		/// 获得所有站点分页数据表（自定义条件和排序）
		/// </summary>
		/// <param name="siteID">所属站点ID</param>
		/// <param name="isReadChildSite">是否读取子站点数据</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否允许发布</param>
		/// <param name="isPublished">是否发布</param>
		/// <param name="keyword">关键字</param>
		/// <param name="minCreateDate">最小采集日期</param>
		/// <param name="maxCreateDate">最大采集日期</param>
		/// <param name="order">排序</param>
		/// <param name="pageSize">页大小</param>
		/// <param name="pageNo">页码</param>
		/// <returns>数据表</returns>
		public DataPaging GetOtherPaging(int siteID,bool isReadChildSite,bool isDeleted,bool isChecked,bool isPassed,bool isPublished,string keyword,DateTime minCreateDate,DateTime maxCreateDate,string order,int pageSize,int pageNo)
		{
			// This branch returns the first overload's result when no keyword is given and the
			// comparisons with null on both dates are true.
			if(String.IsNullOrEmpty(keyword) && minCreateDate==null && maxCreateDate==null)
			{
				return this.GetOtherPaging(siteID,isReadChildSite,isDeleted,isChecked,isPassed,isPublished,order,pageSize,pageNo);
			}
			this.Load(siteID);
			if(String.IsNullOrEmpty(order))
			{
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			Connection conn = this.GetConnection(siteID);
			//条件
			string where="IsOther="+FieldValue.Bool(conn.Type,true)+
				" and IsDeleted="+FieldValue.Bool(conn.Type,isDeleted)+
				" and IsChecked="+FieldValue.Bool(conn.Type,isChecked)+
				" and IsPassed="+FieldValue.Bool(conn.Type,isPassed)+
				" and IsPublished="+FieldValue.Bool(conn.Type,isPublished);
			//关键词
			if(!String.IsNullOrEmpty(keyword))
			{
				// A comma switches to multi-term search. Text without a comma goes to the else
				// branch, which builds one four-column group for the whole keyword.
				if(keyword.IndexOf(',')>-1)
				{
					// Empty pieces are dropped, so "a,,b" gives two terms. A lone "," gives none.
					string[] values = keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
					// With zero terms no keyword condition is added at all, so "," behaves like an
					// empty keyword but still takes the filtered path.
					if(values!=null && values.Length>0)
					{
						where += " and (";
						// The first term opens the group without "or", and later terms are joined
						// with "or". For "a,b" this gives Title like %a% or Title like %b%,
						// formatted by FieldValue.
						for(int i=0;i<values.Length;i++)
						{
							if(i == 0)
							{
								where += "Title like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,values[i]) + "%") + "";
							}
							else
							{
								where += " or Title like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,values[i]) + "%") + "";
							}
						}
						// The Author, Tags and Content loops append further "or" clauses inside
						// the same parentheses. A row therefore matches if any term appears in any
						// of the four columns.
						for(int i=0;i<values.Length;i++)
						{
							where += " or Author like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,values[i]) + "%") +"";
						}
						for(int i=0;i<values.Length;i++)
						{
							where += " or Tags like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,values[i]) + "%") + "";
						}
						// For Content only, the term is matched with < and > written as &lt; and
						// &gt;. Title, Author and Tags use the term as given.
						for(int i=0;i<values.Length;i++)
						{
							where += " or Content like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,values[i].Replace("<","&lt;").Replace(">","&gt;")) + "%") + "";
						}
						where +=")";
					}
				}
				else
				{
					where +=" and (Title like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,keyword) + "%") + 
						" or Author like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,keyword) + "%") + 
						" or Tags like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,keyword) + "%") + 
						" or Content like " + FieldValue.String(conn.Type,"%" + FieldValue.Format(conn.Type,keyword.Replace("<","&lt;").Replace(">","&gt;")) + "%") + ")";
				}
			}
			//最小、最大时间
			if(minCreateDate!=null && maxCreateDate!=null)
			{
				where+=" and CreateDate between "+FieldValue.DateTime(conn.Type,minCreateDate)+" and "+FieldValue.DateTime(conn.Type,maxCreateDate);
			}
			else if(minCreateDate!=null)
			{
				where+=" and CreateDate>="+FieldValue.DateTime(conn.Type,minCreateDate);
			}
			else if(maxCreateDate!=null)
			{
				where+=" and CreateDate<="+FieldValue.DateTime(conn.Type,maxCreateDate);
			}
			//分页
			string sql;
			// By this point the where text holds the flag filters, the optional keyword group and
			// the optional CreateDate range: between for both bounds, or >= or <= for one.
			sql = SqlString.SelectValue(conn.Type,"Article"+siteID,"count(ID)",where,"","ID");
			int count = conn.SelectInt(sql);
			// The same column list and default order as the first overload are used, so callers
			// get identically shaped rows from either path.
			sql = SqlString.SelectPaging(conn.Type,"Article"+siteID,"ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",where,order,false,pageSize,pageNo,count,"ID");
			DataPaging paging = conn.SelectPaging(sql,count,pageNo,pageSize);
			if(paging!=null)
			{
				string value = null;
				string[] rps = null;
				string[] ids = null;
				string[] urls = null;
				// Each row gets the same Url, WapUrl and ImageUrl rewriting as in the first
				// overload.
				for(int i=0;i<paging.Value.Rows.Count;i++)
				{
					if(String.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
						paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+paging.Value.Rows[i]["ID"].ToString()+".shtml";
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+paging.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						value = paging.Value.Rows[i]["Url"].ToString();
						urls = value.Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(urls.Length==2)
						{
							paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
						}
						value = paging.Value.Rows[i]["WapUrl"].ToString();
						urls = value.Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(urls.Length==2)
						{
							paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
						}
					}
					value = paging.Value.Rows[i]["ImageUrl"].ToString();
					if(!String.IsNullOrEmpty(value))
					{
						rps = value.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						ids = rps[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ids[0]),int.Parse(ids[1])) + rps[1];
					}
				}
			}
			return paging;
		}

		/// <summary>
		/// 获得指定栏目数据表（自定义条件和排序）
		/// </summary>
		/// <param name="siteID">所属站点ID</param>
		/// <param name="channelID">所属频道ID</param>
		/// <param name="isReadChildChannel">是否读取子栏目数据</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否审核</param>
		/// <param name="isPassed">是否允许发布</param>
		/// <param name="order">排序</param>
		/// <param name="pageSize">页大小</param>
		/// <param name="pageNo">页码</param>
		/// <returns>数据表</returns>
		public DataPaging GetOtherPaging(int siteID,int channelID,bool isReadChildChannel,bool isDeleted,bool isChecked,bool isPassed,string order,int pageSize,int pageNo)
		{
			// Unlike the other two overloads, this one does not filter on IsPublished. Only
			// IsOther, IsDeleted, IsChecked and IsPassed are applied after the channel condition.
			this.Load(siteID);
			if(String.IsNullOrEmpty(order))
			{
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			Connection conn = this.GetConnection(siteID);
			//条件
			string where=null;
			// With child channels, the ID list from _channel.GetChildIDs is rendered by
			// FieldValue.Ints into an in(...) list. Otherwise the rows must equal channelID
			// exactly.
			if(isReadChildChannel)
			{
				where = "ChannelID in("+ FieldValue.Ints(conn.Type,_channel.GetChildIDs(siteID,channelID)) + ")";
			}
			else
			{
				where = "ChannelID=" + FieldValue.Int(conn.Type,channelID) ;
			}
			where +=" and IsOther=" + FieldValue.Bool(conn.Type,true) +
			" and IsDeleted=" + FieldValue.Bool(conn.Type,isDeleted) +
			" and IsChecked=" + FieldValue.Bool(conn.Type,isChecked) +
			" and IsPassed=" + FieldValue.Bool(conn.Type,isPassed);
			//分页
			string sql;
			// The count uses the channel-aware where text, so the page count reflects only the
			// chosen channels.
			sql = SqlString.SelectValue(conn.Type,"Article"+siteID,"count(ID)",where,"","ID");
			int count = conn.SelectInt(sql);
			// Rows still come from the site table Article plus siteID. The channel filter narrows
			// rows within that one table.
			sql = SqlString.SelectPaging(conn.Type,"Article"+siteID,"ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",where,order,false,pageSize,pageNo,count,"ID");
			DataPaging paging = conn.SelectPaging(sql,count,pageNo,pageSize);
			if(paging!=null)
			{
				string value = null;
				string[] rps = null;
				string[] ids = null;
				string[] urls = null;
				for(int i=0;i<paging.Value.Rows.Count;i++)
				{
					// A missing Url is built under siteID's base URLs, not under any
					// channel-specific address.
					if(String.IsNullOrEmpty(paging.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate = Convert.ToDateTime(paging.Value.Rows[i]["CreateDate"]);
						paging.Value.Rows[i]["Url"] = _site.GetUrl(siteID) + createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+paging.Value.Rows[i]["ID"].ToString()+".shtml";
						paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+paging.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						value = paging.Value.Rows[i]["Url"].ToString();
						// Stored {$siteN} markers may point to another site, whose base URL then
						// replaces the marker.
						urls = value.Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(urls.Length==2)
						{
							paging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
						}
						value = paging.Value.Rows[i]["WapUrl"].ToString();
						urls = value.Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(urls.Length==2)
						{
							paging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
						}
					}
					value = paging.Value.Rows[i]["ImageUrl"].ToString();
					if(!String.IsNullOrEmpty(value))
					{
						// The ImageUrl rewrite matches the other overloads, and the two '-'
						// separated numbers go to _server.GetUrl.
						rps = value.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						ids = rps[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						paging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ids[0]),int.Parse(ids[1])) + rps[1];
					}
				}
			}
			// The returned DataPaging carries the rewritten rows together with the count and page
			// numbers passed to conn.SelectPaging.
			return paging;
		}
	}
}
