/*
 * Builds paged lists of one site's image and media articles and turns each returned row's stored
 * link fields into absolute URLs. The DateTime alias makes every date here a nullable
 * System.DateTime, so null means no bound and .Value reads the date. Each keyword-and-date
 * overload hands off to a simpler overload when there is no keyword and both date bounds are null.
 * Otherwise it adds a comma-split keyword clause over Title, Author, Tags and Content, plus
 * optional CreateDate bounds, to the flag conditions. A count query runs first with the same
 * condition, and its total feeds both the paged SQL and the DataPaging result. The rows are then
 * edited in place.
 */
using System;
using System.Data.SqlClient;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;
using LordaTor.DBUtility;
using DateTime = System.Nullable<System.DateTime>;

namespace LordaTor.CMSArticle.DAL
{
	public partial class Article
	{
	//Get Article Image Paging By SiteID,ChannelIDs,IsDeleted,IsChecked,IsPassed,IsPublished,Keyword
		public DataPaging GetImagePaging(int siteID,int[] channelIDs,bool isDeleted,
		bool isChecked,bool isPassed,bool isPublished,string keyword,DateTime minCreateDate,
		DateTime maxCreateDate,string order,int pageSize,int pageNo)
		{
			// An empty string counts as no keyword, so with both dates null there is nothing
			// beyond the flag filters and the channel overload without keyword or dates does the
			// work.
			if(string.IsNullOrEmpty(keyword) && minCreateDate==null && maxCreateDate==null)
			{
				return GetImagePaging(siteID,channelIDs,
				isDeleted,isChecked,isPassed,isPublished,order,pageSize,pageNo);
			}
			// Load(siteID) runs before GetConnection and before _site and _server are used in the
			// row loop; every query method here keeps that order.
			Load(siteID);
			if(string.IsNullOrEmpty(order))
			{
				// Default sort puts lower TopNumber first, then the newest CreateDate, with ID
				// descending as the final tie-break.
				order="TopNumber asc,CreateDate desc,ID desc";
			}
			DBUtility.Connection connection=GetConnection(siteID);
			// Every value is rendered by FieldValue for connection.Type, so the same condition
			// adapts to the database behind this site's connection; channelIDs becomes the IN
			// list.
			string condition="IsImage="+FieldValue.Bool(connection.Type,true)
			+" and ChannelID in("+FieldValue.Ints(connection.Type,channelIDs)
			+") and IsDeleted="+FieldValue.Bool(connection.Type,isDeleted)
			+" and IsChecked="+FieldValue.Bool(connection.Type,isChecked)
			+" and IsPassed="+FieldValue.Bool(connection.Type,isPassed)
			+" and IsPublished="+FieldValue.Bool(connection.Type,isPublished);
			string[] tempKeywords;
			if(!string.IsNullOrEmpty(keyword))
			{
				// A comma switches to multi-keyword mode: 'a,,b' splits into ['a','b'] because
				// empty entries are dropped, and a row matches if any keyword appears in any of
				// the four columns.
				if(keyword.IndexOf(',')>-1)
				{
					tempKeywords=keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
					// A keyword made only of commas, such as ',', leaves an empty array, so no
					// keyword clause is added and only the flag and date filters apply, even
					// though the shortcut above was skipped.
					if(tempKeywords!=null && tempKeywords.Length>0)
					{
						condition+=" and (";
						for(int i=0;i<tempKeywords.Length;i++)
						{
							// The first Title term directly follows the opening parenthesis, so it
							// has no 'or'; every later term in all four loops starts with 'or'.
							if(i==0)
							{
								// FieldValue.Format is applied to the keyword alone, then the %
								// wildcards are added and FieldValue.String renders the whole
								// pattern as a literal for connection.Type.
								condition+="Title like "+FieldValue.String(connection.Type,
								"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
							}
							else
							{
								condition+=" or Title like "+FieldValue.String(connection.Type,
								"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
							}
						}
						for(int i=0;i<tempKeywords.Length;i++)
						{
							condition+=" or Author like "+FieldValue.String(connection.Type,
							"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
						}
						for(int i=0;i<tempKeywords.Length;i++)
						{
							condition+=" or Tags like "+FieldValue.String(connection.Type,
							"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
						}
						for(int i=0;i<tempKeywords.Length;i++)
						{
							// Content terms replace < and > with &lt; and &gt;, so such characters
							// are compared in entity form; Title, Author and Tags use the raw
							// keyword.
							condition+=" or Content like "+FieldValue.String(connection.Type,
							"%"+FieldValue.Format(connection.Type,tempKeywords[i].Replace("<","&lt;").Replace(">","&gt;"))+"%");
						}
						// The closing parenthesis makes the OR group bind as one term after the
						// preceding AND conditions.
						condition+=")";
					}
				}
				else
				{
					condition+=" and (Title like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,keyword)+"%")
					+" or Author like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,keyword)+"%")
					+" or Tags like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,keyword)+"%")
					+" or Content like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,
					keyword.Replace("<","&lt;").Replace(">","&gt;"))+"%")+")";
				}
			}
			// With both bounds the range is an inclusive BETWEEN, with one bound it is >= or <=,
			// and with neither no clause is added.
			if(minCreateDate!=null && maxCreateDate!=null)
			{
				condition+=" and CreateDate between "+FieldValue.DateTime(connection.Type,minCreateDate)
				+" and "+FieldValue.DateTime(connection.Type,maxCreateDate);
			}
			else if(minCreateDate!=null)
			{
				condition+=" and CreateDate>="+FieldValue.DateTime(connection.Type,minCreateDate);
			}
			else if(maxCreateDate!=null)
			{
				condition+=" and CreateDate<="+FieldValue.DateTime(connection.Type,maxCreateDate);
			}
			// Counts matching rows in the per-site table, e.g. siteID 5 reads Article5, using
			// exactly the condition the page query will use.
			string cmd=SqlString.SelectValue(connection.Type,"Article"+siteID,
			"count(ID)",condition,"","ID");
			int pagingCount=connection.SelectInt(cmd);
			// The count from the previous query goes into both the page SQL and SelectPaging, so
			// it must run first and on the identical condition.
			cmd=SqlString.SelectPaging(connection.Type,"Article"+siteID,
			"ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
			condition,order,false,pageSize,pageNo,pagingCount,"ID");
			// When dataPaging is null the row rewriting is skipped and null is returned.
			DataPaging dataPaging=connection.SelectPaging(cmd,pagingCount,pageNo,pageSize);
			if(dataPaging!=null)
			{
				string imageUrl=null;
				string[] tempImageUrls=null;
				string[] tempImageUrls2=null;
				string[] tempUrls=null;
				// Rows in dataPaging.Value are changed in place, so callers receive resolved URLs
				// rather than the stored values.
				for(int i=0;i<dataPaging.Value.Rows.Count;i++)
				{
					//Url
					if(string.IsNullOrEmpty(dataPaging.Value.Rows[i]["Url"].ToString()))
					{
						// A row with no stored Url gets both links built from CreateDate and ID:
						// month 5, day 9, time 14:03:07 and ID 42 give the base URL, the year,
						// then '/5-9/3_1437_42.shtml', since the parts are joined without padding.
						DateTime createDate=Convert.ToDateTime(dataPaging.Value.Rows[i]["CreateDate"]);
						dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+dataPaging.Value.Rows[i]["ID"].ToString()+".shtml";
						dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+dataPaging.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						// A stored '{$site5}/a/b.shtml' splits on '{$site' and '}', with empties
						// dropped, into ['5','/a/b.shtml'] and becomes
						// _site.GetUrl(5)+'/a/b.shtml'; any other part count leaves the value
						// unchanged.
						tempUrls=dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(tempUrls.Length==2)
						{
							dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(tempUrls[0]))+tempUrls[1];
						}
						// WapUrl is resolved separately through GetWapUrl; an empty WapUrl splits
						// into no parts and stays empty.
						tempUrls=dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(tempUrls.Length==2)
						{
							dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(tempUrls[0]))+tempUrls[1];
						}
					}
					//Image
					imageUrl=dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(imageUrl))
					{
						// '{$file3-7}/img/a.jpg' gives ['3-7','/img/a.jpg'], and '3-7' splits on
						// '-' into 3 and 7, giving _server.GetUrl(3,7)+'/img/a.jpg'. There is no
						// part-count check, so a non-empty ImageUrl must have this form or the
						// indexing or int.Parse throws.
						tempImageUrls=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						tempImageUrls2=tempImageUrls[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(tempImageUrls2[0]),
						int.Parse(tempImageUrls2[1]))+tempImageUrls[1];
					}
				}
			}
			return dataPaging;
		}
	//Get Article Media Paging By IsDeleted,IsChecked,IsPassed,IsPublished,Order

		public DataPaging GetMediaPaging(bool isDeleted,
		bool isChecked,bool isPassed,bool isPublished,string order,int pageSize,int pageNo)
		{
			return null;
		}
	//Get Article Media Paging By IsDeleted,IsChecked,IsPassed,IsPublished,Keyword
		public DataPaging GetMediaPaging(bool isDeleted,
		bool isChecked,bool isPassed,bool isPublished,string keyword,DateTime minCreateDate,
		DateTime maxCreateDate,string order,int pageSize,int pageNo)
		{
			if(string.IsNullOrEmpty(keyword) && minCreateDate==null && maxCreateDate==null)
			{
				return GetMediaPaging(isDeleted,isChecked,isPassed,isPublished,order,pageSize,pageNo);
			}
			return null;
		}
	#region Frontend_Select_Paging_SiteID

	//Get Article Media Paging By SiteID,IsDeleted,Order
		public DataPaging GetMediaPaging(int siteID,
		bool isDeleted,string order,int pageSize,int pageNo)
		{
			// Uses the same pipeline as the image query but filters only on IsMedia and IsDeleted,
			// with no channel or workflow flags.
			Load(siteID);
			if(string.IsNullOrEmpty(order))
			{
				order="TopNumber asc,CreateDate desc,ID desc";
			}
			DBUtility.Connection connection=GetConnection(siteID);
			string condition="IsMedia="+FieldValue.Bool(connection.Type,true)
			+" and IsDeleted="+FieldValue.Bool(connection.Type,isDeleted);
			string cmd=SqlString.SelectValue(connection.Type,"Article"+siteID,
			"count(ID)",condition,"","ID");
			int pagingCount=connection.SelectInt(cmd);
			cmd=SqlString.SelectPaging(connection.Type,"Article"+siteID,
			"ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
			condition,order,false,pageSize,pageNo,pagingCount,"ID");
			DataPaging dataPaging=connection.SelectPaging(cmd,pagingCount,pageNo,pageSize);
			if(dataPaging!=null)
			{
				string imageUrl=null;
				string[] tempImageUrls=null;
				string[] tempImageUrls2=null;
				string[] tempUrls=null;
				// Url, WapUrl and ImageUrl are resolved in place exactly as in GetImagePaging.
				for(int i=0;i<dataPaging.Value.Rows.Count;i++)
				{
					//Url
					if(string.IsNullOrEmpty(dataPaging.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate=Convert.ToDateTime(dataPaging.Value.Rows[i]["CreateDate"]);
						dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+dataPaging.Value.Rows[i]["ID"].ToString()+".shtml";
						dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+dataPaging.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						tempUrls=dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(tempUrls.Length==2)
						{
							dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(tempUrls[0]))+tempUrls[1];
						}
						tempUrls=dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(tempUrls.Length==2)
						{
							dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(tempUrls[0]))+tempUrls[1];
						}
					}
					//Image
					imageUrl=dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(imageUrl))
					{
						tempImageUrls=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						tempImageUrls2=tempImageUrls[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(tempImageUrls2[0]),
						int.Parse(tempImageUrls2[1]))+tempImageUrls[1];
					}
				}
			}
			return dataPaging;
		}
	#endregion
	//Get Article Media Paging By SiteID,IsDeleted,Keyword,MinCreateDate,MaxCreateDate,Order
		public DataPaging GetMediaPaging(int siteID,
		bool isDeleted,string keyword,DateTime minCreateDate,
		DateTime maxCreateDate,string order,int pageSize,int pageNo)
		{
			if(string.IsNullOrEmpty(keyword) && minCreateDate==null && maxCreateDate==null)
			{
				// With no keyword and no dates the call goes to the siteID, isDeleted and order
				// overload above.
				return GetMediaPaging(siteID,isDeleted,order,pageSize,pageNo);
			}
			Load(siteID);
			if(string.IsNullOrEmpty(order))
			{
				order="TopNumber asc,CreateDate desc,ID desc";
			}
			DBUtility.Connection connection=GetConnection(siteID);
			// The base condition equals the keyword-free media overload's, so the keyword and date
			// clauses below only narrow its rows.
			string condition="IsMedia="+FieldValue.Bool(connection.Type,true)
			+" and IsDeleted="+FieldValue.Bool(connection.Type,isDeleted);
			string[] tempKeywords;
			if(!string.IsNullOrEmpty(keyword))
			{
				if(keyword.IndexOf(',')>-1)
				{
					// Multi-keyword splitting, the empty-array case and the OR grouping work as in
					// GetImagePaging.
					tempKeywords=keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
					if(tempKeywords!=null && tempKeywords.Length>0)
					{
						condition+=" and (";
						for(int i=0;i<tempKeywords.Length;i++)
						{
							if(i==0)
							{
								condition+="Title like "+FieldValue.String(connection.Type,
								"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
							}
							else
							{
								condition+=" or Title like "+FieldValue.String(connection.Type,
								"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
							}
						}
						for(int i=0;i<tempKeywords.Length;i++)
						{
							condition+=" or Author like "+FieldValue.String(connection.Type,
							"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
						}
						for(int i=0;i<tempKeywords.Length;i++)
						{
							condition+=" or Tags like "+FieldValue.String(connection.Type,
							"%"+FieldValue.Format(connection.Type,tempKeywords[i])+"%");
						}
						for(int i=0;i<tempKeywords.Length;i++)
						{
							condition+=" or Content like "+FieldValue.String(connection.Type,
							"%"+FieldValue.Format(connection.Type,tempKeywords[i].Replace("<","&lt;").Replace(">","&gt;"))+"%");
						}
						condition+=")";
					}
				}
				else
				{
					condition+=" and (Title like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,keyword)+"%")
					+" or Author like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,keyword)+"%")
					+" or Tags like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,keyword)+"%")
					+" or Content like "+FieldValue.String(connection.Type,
					"%"+FieldValue.Format(connection.Type,
					keyword.Replace("<","&lt;").Replace(">","&gt;"))+"%")+")";
				}
			}
			if(minCreateDate!=null && maxCreateDate!=null)
			{
				condition+=" and CreateDate between "+FieldValue.DateTime(connection.Type,minCreateDate)
				+" and "+FieldValue.DateTime(connection.Type,maxCreateDate);
			}
			else if(minCreateDate!=null)
			{
				condition+=" and CreateDate>="+FieldValue.DateTime(connection.Type,minCreateDate);
			}
			else if(maxCreateDate!=null)
			{
				condition+=" and CreateDate<="+FieldValue.DateTime(connection.Type,maxCreateDate);
			}
			// The count includes the keyword and date clauses, so the paging totals reflect the
			// filtered set.
			string cmd=SqlString.SelectValue(connection.Type,"Article"+siteID,
			"count(ID)",condition,"","ID");
			int pagingCount=connection.SelectInt(cmd);
			cmd=SqlString.SelectPaging(connection.Type,"Article"+siteID,
			"ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
			condition,order,false,pageSize,pageNo,pagingCount,"ID");
			DataPaging dataPaging=connection.SelectPaging(cmd,pagingCount,pageNo,pageSize);
			if(dataPaging!=null)
			{
				string imageUrl=null;
				string[] tempImageUrls=null;
				string[] tempImageUrls2=null;
				string[] tempUrls=null;
				// Row rewriting is unchanged; the same {$site} and {$file} token forms are
				// expected.
				for(int i=0;i<dataPaging.Value.Rows.Count;i++)
				{
					//Url
					if(string.IsNullOrEmpty(dataPaging.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate=Convert.ToDateTime(dataPaging.Value.Rows[i]["CreateDate"]);
						dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+dataPaging.Value.Rows[i]["ID"].ToString()+".shtml";
						dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+dataPaging.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						tempUrls=dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(tempUrls.Length==2)
						{
							dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(tempUrls[0]))+tempUrls[1];
						}
						tempUrls=dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if(tempUrls.Length==2)
						{
							dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(tempUrls[0]))+tempUrls[1];
						}
					}
					//Image
					imageUrl=dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(imageUrl))
					{
						tempImageUrls=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						tempImageUrls2=tempImageUrls[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(tempImageUrls2[0]),
						int.Parse(tempImageUrls2[1]))+tempImageUrls[1];
					}
				}
			}
			return dataPaging;
		}
	}
}
