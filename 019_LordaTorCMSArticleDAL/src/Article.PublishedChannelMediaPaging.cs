/*
 * Pages one site's media articles (IsMedia) restricted by channel, through three overloads. The
 * first takes a single channel that can be widened to its child channels, and the second adds
 * comma-separated keywords and a nullable creation-date range. The third takes an explicit list of
 * channel IDs and has no publish-state filter. Each builds one condition string, counts matching
 * rows in the per-site Article table, and fetches the requested page with that count. It then
 * rewrites Url, WapUrl and ImageUrl in every returned row into full URLs. Child channels come from
 * the static _channel helper, and base URLs come from _site and _server.
 */
using System;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;
using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL
{
	public partial class Article
	{
		#region 取分页(多媒体)
		/// <summary>
		/// 取得分页
		/// </summary>
		/// <param name="siteID">编号</param>
		/// <param name="channelID">频道编号</param>
		/// <param name="isReadChildChannel">是否读取子频道</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否已审核</param>
		/// <param name="isPassed">是否审核通过</param>
		/// <param name="isPublished">是否已发布</param>
		/// <param name="order">排序</param>
		/// <param name="pageSize">每页的大小</param>
		/// <param name="pageNo">当前的页号</param>
		/// <returns>分页数据</returns>
		public DataPaging GetMediaPaging(
			int siteID,
			int channelID,
			bool isReadChildChannel,
			bool isDeleted,
			bool isChecked,
			bool isPassed,
			bool isPublished,
			string order,
			int pageSize,
			int pageNo)
		{
			#region 检查参数
			// Load runs for the site before the connection is fetched, as in every other overload.
			Load(siteID);
			if (string.IsNullOrEmpty(order))
			{
				// The default order is lower TopNumber first, then newest CreateDate, then highest
				// ID as the final tie-break.
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			#endregion
			#region 读取数据
			Connection conn = GetConnection(siteID);
			string condition = null;
			// With isReadChildChannel set, the channel filter becomes an in-list of whatever IDs
			// _channel.GetChildIDs returns for this site and channel; otherwise it is an exact
			// match on channelID alone.
			if (isReadChildChannel)
			{
				condition = "ChannelID in("+FieldValue.Ints(conn.Type,_channel.GetChildIDs(siteID,channelID))+")";
			}
			else
			{
				condition = "ChannelID="+FieldValue.Int(conn.Type,channelID);
			}
			// The status flags are appended after the channel filter. IsMedia is always required
			// true, and the other four flags must equal the arguments.
			condition += " and IsMedia="+FieldValue.Bool(conn.Type,true)+" and IsDeleted="+FieldValue.Bool(conn.Type,isDeleted)+" and IsChecked="+FieldValue.Bool(conn.Type,isChecked)+" and IsPassed="+FieldValue.Bool(conn.Type,isPassed)+" and IsPublished="+FieldValue.Bool(conn.Type,isPublished);
			// The count runs first because both the SQL builder and conn.SelectPaging need the
			// total, e.g. site 5 counts rows in Article5.
			string sql = SqlString.SelectValue(conn.Type,"Article"+siteID,"count(ID)",condition,"","ID");
			int recordCount = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(
										conn.Type,
										"Article"+siteID,
										"ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
										condition,order,false,pageSize,pageNo,recordCount,"ID");
			// A null result skips the row rewriting and is returned as is.
			DataPaging result = conn.SelectPaging(sql,recordCount,pageNo,pageSize);
			if (result != null)
			{
				// parts is reused for both URL and image splitting; each use reassigns it before
				// reading, so values from one row never reach the next.
				string imageField = null;
				string[] parts = null;
				string[] siteServerIDs = null;
				for (int i=0;i<result.Value.Rows.Count;i++)
				{
					#region "Url" 字段
					// A row with no stored Url gets base URL + year + "/" + month-day + "/3_" +
					// unpadded hour, minute and second + "_" + ID + ".shtml". For ID 42 at 9:05:04
					// on month 3, day 7, "/3-7/3_954_42.shtml" follows the year.
					if (string.IsNullOrEmpty(result.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate = Convert.ToDateTime(result.Value.Rows[i]["CreateDate"]);
						result.Value.Rows[i]["Url"] = _site.GetUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+result.Value.Rows[i]["ID"].ToString()+".shtml";
						result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+result.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						// "{$site12}/a.shtml" splits into "12" and "/a.shtml" and becomes site
						// 12's base URL plus the path; a result that is not exactly two pieces
						// leaves the value unchanged.
						parts = result.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 2)
						{
							result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(parts[0]))+parts[1];
						}
						parts = result.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 2)
						{
							result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(parts[0]))+parts[1];
						}
					}
					#endregion
					#region "ImageUrl" 字段
					// "{$file3-8}/p.jpg" yields 3 and 8 for _server.GetUrl plus "/p.jpg"; no piece
					// count is checked, so any other non-empty form throws from int.Parse or the
					// index.
					imageField = result.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageField))
					{
						parts = imageField.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						siteServerIDs = parts[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]),int.Parse(siteServerIDs[1]))+parts[1];
					}
					#endregion
				}
			}
			return result;
			#endregion
		}
		#endregion

		#region 取分页(多媒体)
		/// <summary>
		/// 取得分页
		/// </summary>
		/// <param name="siteID">编号</param>
		/// <param name="channelID">频道编号</param>
		/// <param name="isReadChildChannel">是否读取子频道</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否已审核</param>
		/// <param name="isPassed">是否审核通过</param>
		/// <param name="isPublished">是否已发布</param>
		/// <param name="keyword">关键字</param>
		/// <param name="minCreateDate">添加时间的最小时间</param>
		/// <param name="maxCreateDate">添加时间的最大时间</param>
		/// <param name="order">排序</param>
		/// <param name="pageSize">每页的大小</param>
		/// <param name="pageNo">当前的页号</param>
		/// <returns>分页数据</returns>
		public DataPaging GetMediaPaging(
			int siteID,
			int channelID,
			bool isReadChildChannel,
			bool isDeleted,
			bool isChecked,
			bool isPassed,
			bool isPublished,
			string keyword,DateTime? minCreateDate,DateTime? maxCreateDate,
			string order,
			int pageSize,
			int pageNo)
		{
			// The dates are nullable here, so an empty keyword with both bounds null sends the
			// call to the plain channel overload with the same channel and status arguments.
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return GetMediaPaging(
										siteID,
										channelID,
										isReadChildChannel,
										isDeleted,
										isChecked,
										isPassed,
										isPublished,
										order,
										pageSize,
										pageNo);
			}
			#region 检查参数
			Load(siteID);
			if (string.IsNullOrEmpty(order))
			{
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			#endregion
			#region 读取数据
			Connection conn = GetConnection(siteID);
			string condition = null;
			if (isReadChildChannel)
			{
				// The channel filter is built exactly as in the plain overload, widened through
				// _channel.GetChildIDs when requested.
				condition = "ChannelID in("+FieldValue.Ints(conn.Type,_channel.GetChildIDs(siteID,channelID))+")";
			}
			else
			{
				condition = "ChannelID="+FieldValue.Int(conn.Type,channelID);
			}
			// Keyword and date terms are appended to this condition with " and ", so they narrow
			// the channel and status filter.
			condition += " and IsMedia="+FieldValue.Bool(conn.Type,true)+" and IsDeleted="+FieldValue.Bool(conn.Type,isDeleted)+" and IsChecked="+FieldValue.Bool(conn.Type,isChecked)+" and IsPassed="+FieldValue.Bool(conn.Type,isPassed)+" and IsPublished="+FieldValue.Bool(conn.Type,isPublished);
			if (!string.IsNullOrEmpty(keyword))
			{
				// A comma switches to multi-keyword mode. Empty pieces are dropped, so "a,,b"
				// yields two keywords, and a keyword of commas only adds no keyword condition.
				if (keyword.IndexOf(',')>-1)
				{
					string[] keywords = keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
					if (keywords != null && keywords.Length > 0)
					{
						// One parenthesised or-group lists Title terms for every keyword, then
						// Author, Tags and Content terms; two keywords give eight like terms.
						condition += " and (";
						for (int i=0;i<keywords.Length;i++)
						{
							if (i == 0)
							{
								// Each keyword goes through FieldValue.Format before the %
								// wildcards are placed around it, and FieldValue.String makes the
								// pattern a literal.
								condition += "Title like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
							}
							else
							{
								condition += " or Title like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
							}
						}
						for (int i=0;i<keywords.Length;i++)
						{
							condition += " or Author like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
						}
						for (int i=0;i<keywords.Length;i++)
						{
							condition += " or Tags like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
						}
						for (int i=0;i<keywords.Length;i++)
						{
							// Content is matched with < and > turned into &lt; and &gt;, so "a<b"
							// searches Content for "a&lt;b".
							condition += " or Content like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i].Replace("<","&lt;").Replace(">","&gt;"))+"%");
						}
						condition += ")";
					}
				}
				else
				{
					// A single keyword is matched against Title, Author, Tags and Content, joined
					// by or inside one group.
					condition += " and (Title like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword)+"%")+" or Author like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword)+"%")+" or Tags like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword)+"%")+" or Content like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword.Replace("<","&lt;").Replace(">","&gt;"))+"%")+")";
				}
			}
			// Two bounds form an inclusive between; a single bound gives an open-ended >= or <=
			// comparison.
			if (minCreateDate != null && maxCreateDate != null)
			{
				condition += " and CreateDate between "+FieldValue.DateTime(conn.Type,minCreateDate)+" and "+FieldValue.DateTime(conn.Type,maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				condition += " and CreateDate>="+FieldValue.DateTime(conn.Type,minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				condition += " and CreateDate<="+FieldValue.DateTime(conn.Type,maxCreateDate);
			}
			// The count uses the complete condition, so the total and the page agree on which rows
			// match.
			string sql = SqlString.SelectValue(conn.Type,"Article"+siteID,"count(ID)",condition,"","ID");
			int recordCount = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(
										conn.Type,
										"Article"+siteID,
										"ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
										condition,order,false,pageSize,pageNo,recordCount,"ID");
			DataPaging result = conn.SelectPaging(sql,recordCount,pageNo,pageSize);
			if (result != null)
			{
				string imageField = null;
				string[] parts = null;
				string[] siteServerIDs = null;
				for (int i=0;i<result.Value.Rows.Count;i++)
				{
					#region "Url" 字段
					// URL generation matches the plain overload, with the year placed directly
					// after the base URL and unpadded time parts.
					if (string.IsNullOrEmpty(result.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate = Convert.ToDateTime(result.Value.Rows[i]["CreateDate"]);
						result.Value.Rows[i]["Url"] = _site.GetUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+result.Value.Rows[i]["ID"].ToString()+".shtml";
						result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+result.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						// Site tokens are resolved only when the split yields exactly two pieces.
						parts = result.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 2)
						{
							result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(parts[0]))+parts[1];
						}
						parts = result.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 2)
						{
							result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(parts[0]))+parts[1];
						}
					}
					#endregion
					#region "ImageUrl" 字段
					// The image token must be "{$fileA-B}path"; A and B are parsed as integers.
					imageField = result.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageField))
					{
						parts = imageField.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						siteServerIDs = parts[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]),int.Parse(siteServerIDs[1]))+parts[1];
					}
					#endregion
				}
			}
			return result;
			#endregion
		}
		#endregion

		#region 取分页(多媒体)
		/// <summary>
		/// 取得分页
		/// </summary>
		/// <param name="siteID">编号</param>
		/// <param name="channelIDs">频道编号</param>
		/// <param name="isDeleted">是否删除</param>
		/// <param name="isChecked">是否已审核</param>
		/// <param name="isPassed">是否审核通过</param>
		/// <param name="order">排序</param>
		/// <param name="pageSize">每页的大小</param>
		/// <param name="pageNo">当前的页号</param>
		/// <returns>分页数据</returns>
		public DataPaging GetMediaPaging(
			int siteID,
			int[] channelIDs,
			bool isDeleted,
			bool isChecked,
			bool isPassed,
			string order,
			int pageSize,
			int pageNo)
		{
			#region 检查参数
			Load(siteID);
			if (string.IsNullOrEmpty(order))
			{
				order = "TopNumber asc,CreateDate desc,ID desc";
			}
			#endregion
			#region 读取数据
			Connection conn = GetConnection(siteID);
			// The given channelIDs go straight into the in-list with no child expansion, and
			// IsPublished is not filtered, so both published and unpublished media rows match.
			string condition = "IsMedia="+FieldValue.Bool(conn.Type,true)+" and ChannelID in("+FieldValue.Ints(conn.Type,channelIDs)+") and IsDeleted="+FieldValue.Bool(conn.Type,isDeleted)+" and IsChecked="+FieldValue.Bool(conn.Type,isChecked)+" and IsPassed="+FieldValue.Bool(conn.Type,isPassed);
			// The count is taken before the page query because both SelectPaging calls take
			// recordCount.
			string sql = SqlString.SelectValue(conn.Type,"Article"+siteID,"count(ID)",condition,"","ID");
			int recordCount = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(
										conn.Type,
										"Article"+siteID,
										"ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",
										condition,order,false,pageSize,pageNo,recordCount,"ID");
			// The page query reuses condition unchanged, so the page and the total describe the
			// same rows.
			DataPaging result = conn.SelectPaging(sql,recordCount,pageNo,pageSize);
			if (result != null)
			{
				string imageField = null;
				string[] parts = null;
				string[] siteServerIDs = null;
				for (int i=0;i<result.Value.Rows.Count;i++)
				{
					#region "Url" 字段
					// A missing Url or WapUrl is built from the base URL, the unpadded creation
					// time and the ID.
					if (string.IsNullOrEmpty(result.Value.Rows[i]["Url"].ToString()))
					{
						DateTime createDate = Convert.ToDateTime(result.Value.Rows[i]["CreateDate"]);
						result.Value.Rows[i]["Url"] = _site.GetUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+result.Value.Rows[i]["ID"].ToString()+".shtml";
						result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID)+createDate.Value.Year+"/"+createDate.Value.Month+"-"+createDate.Value.Day+"/3_"+createDate.Value.Hour+createDate.Value.Minute+createDate.Value.Second+"_"+result.Value.Rows[i]["ID"].ToString()+".shtml";
					}
					else
					{
						// "{$siteN}path" becomes site N's base URL plus path; other values are
						// kept.
						parts = result.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 2)
						{
							result.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(parts[0]))+parts[1];
						}
						parts = result.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 2)
						{
							result.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(parts[0]))+parts[1];
						}
					}
					#endregion
					#region "ImageUrl" 字段
					// ImageUrl is resolved from "{$fileA-B}path" through _server.GetUrl(A, B), and
					// a non-empty value in another form throws.
					imageField = result.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageField))
					{
						parts = imageField.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						siteServerIDs = parts[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						result.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]),int.Parse(siteServerIDs[1]))+parts[1];
					}
					#endregion
				}
			}
			return result;
			#endregion
		}
		#endregion
	}
}
