/*
 * Pages rows of the per-site table "Quote" plus the site number, either for a set of channels
 * (filtered by deleted, checked, passed and optionally published flags, keyword and creation date)
 * or for image rows. Each querying method builds a where string, runs a count query with it, then
 * runs a paging query that is given that count. It then rewrites placeholder values in the Url,
 * WapUrl and ImageUrl columns of the returned rows into full addresses through _site and _server.
 * Order text first passes through CheckOrder, which swaps anything it rejects for a fixed default
 * ordering. Load(siteID) is called before the connection is taken and before the rows are
 * rewritten.
 */
using System;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
	/// <summary>
	/// 数据访问类:Quote
	/// </summary>
	public partial class Quote
	{
		#region ExtensionMethod
		/// <summary>
		/// Pages quotes in the given channels whose three flags equal the arguments, with no
		/// keyword or date clause. It returns whatever conn.SelectPaging gives, after rewriting
		/// placeholder URLs in each row.
		/// </summary>
		public DataPaging
			GetPaging(int siteID, int[] channelIDs,
			bool isDeleted, bool isChecked, bool isPassed,
			string order, int pageSize, int pageNo)
		{
			// Load is called with the same siteID as the connection, before _site and _server are
			// read in the row loop below.
			Load(siteID);
			// If CheckOrder rejects the caller's order, the default ordering is used instead, so
			// only checked text reaches SelectPaging.
			order = CheckOrder(order);
			Connection conn = GetConnection(siteID);
			// FieldValue.Ints formats the channel numbers for the in(...) list, and the flags are
			// formatted for conn.Type, so the where text differs between database types.
			string where =
				"ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ")" +
				" and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
			// The table name is built from the site number, so siteID 7 queries Quote7. The count
			// uses exactly the same where text as the page query, so the total matches the rows
			// being paged.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int number = conn.SelectInt(sql);
			// The total from the count query goes into the paging SQL and into SelectPaging. The
			// page is then placed against the full row count.
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, number, "ID");
			DataPaging dataPaging = conn.SelectPaging(sql, number, pageNo, pageSize);
			// A null result is returned as it is, with no rewriting.
			if (dataPaging != null)
			{
				string path;
				string[] server;
				string[] ips;
				string[] urls;
				for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
				{                                        
					// Splitting on "{$site" and "}" and dropping empty entries turns
					// "{$site3}/news/1.html" into ["3","/news/1.html"], so Url becomes
					// _site.GetUrl(3) + "/news/1.html". A value with no placeholder, such as
					// "/a.html", gives one piece and is left unchanged.
					urls = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						// int.Parse throws a FormatException if the text between "{$site" and "}"
						// is not an integer.
						dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(urls[0]))+urls[1];
					}
					// WapUrl follows the same placeholder rule as Url, but its prefix comes from
					// _site.GetWapUrl.
					urls = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(urls[0]))+urls[1];
					}					
					// An empty ImageUrl is kept as it is.
					path=dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(path))
					{
						// "{$file2-5}/img/a.jpg" splits into ["2-5","/img/a.jpg"], then "2-5"
						// splits into ["2","5"], giving _server.GetUrl(2,5) + "/img/a.jpg". Unlike
						// Url, the piece count is not checked here, so any non-empty value must
						// have this shape, or the indexing or int.Parse throws.
						server= path.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						ips= server[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(ips[0]),int.Parse(ips[1])) + server[1];
					}
				}
			}
			return dataPaging;
		}

		/// <summary>
		/// 获取所有频道的内容数据
		/// </summary>
		public DataPaging
			GetPaging(int siteID, int[] channelIDs,
			bool isDeleted, bool isChecked, bool isPassed,
			string keyword, DateTime minCreateDate, DateTime maxCreateDate,
			string order, int pageSize, int pageNo)
		{
			// With no keyword and both dates at null, the filters add nothing, so
			// this delegates to the plain overload. null is the "not set" sentinel
			// for both date bounds.
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
			}
			// Uses the same steps as the flag-only overload. Keyword and date clauses are appended
			// to the where text before the count runs.
			Load(siteID);
			order = CheckOrder(order);
			Connection conn = GetConnection(siteID);
			string where =
				"ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ")" +
				" and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(conn.Type, isPassed);
			// The keyword is matched as a substring of Title, Author, Tags or Summary. The whole
			// clause is wrapped in parentheses so its "or" terms stay grouped under the preceding
			// "and" conditions.
			if(!string.IsNullOrEmpty(keyword))
			{
				// A comma switches to matching any of several keywords; without one, the whole
				// keyword is a single term.
				if(keyword.IndexOf(',')>-1)
				{
					// Empty pieces are dropped, so "a,,b" gives ["a","b"]. A keyword made only of
					// commas gives no keys, and then no keyword clause is added.
					string[] keys=keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
					if(keys!=null&&keys.Length>0)
					{
						where +=" and (";
						// Only the first Title term lacks a leading "or". The later loops always
						// prefix "or" because the parenthesis is already open and holds at least
						// one term. For "a,b" this gives Title like a, Title like b, then Author,
						// Tags and Summary for a and b, all joined by "or".
						for(int i=0;i<keys.Length;i++)
						{
							if(i==0)
							{
								where +="Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
							}
							else
							{
								where +=" or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
							}
						}
						for(int i=0;i<keys.Length;i++)
						{
							where +=" or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
						}
						for(int i=0;i<keys.Length;i++)
						{
							where +=" or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
						}
						for(int i=0;i<keys.Length;i++)
						{
							where +=" or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
						}
						where +=")";
					}
				}
				else
				{
					where +=
						" and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
				}
			}
			
			if (minCreateDate != null && maxCreateDate != null)
			{
				where = where + " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				where = where + " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				where = where + " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// The count runs only after every clause is appended, so it counts exactly the
			// filtered rows.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int number = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, number, "ID");
			DataPaging dataPaging = conn.SelectPaging(sql, number, pageNo, pageSize);
			if (dataPaging != null)
			{
				string path;
				string[] server;
				string[] ips;
				string[] urls;
				// Rows are rewritten exactly as in the flag-only overload: {$site} placeholders in
				// Url and WapUrl, and {$file} placeholders in ImageUrl.
				for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
				{                                        
					urls = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(urls[0]))+urls[1];
					}
					urls = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(urls[0]))+urls[1];
					}					
					path=dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(path))
					{
						server= path.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						ips= server[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(ips[0]),int.Parse(ips[1])) + server[1];
					}
				}
			}
			return dataPaging;
		}

		/// <summary>
		/// 获取所有频道的内容数据
		/// </summary>
		public DataPaging
			GetPaging(int siteID, int[] channelIDs,
			bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
			string order, int pageSize, int pageNo)
		{
			// Matches the flag-only overload, but also requires IsPublished to equal the argument.
			Load(siteID);
			order = CheckOrder(order);
			Connection conn = GetConnection(siteID);
			string where =
				"ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ")" +
				" and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
				" and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			// The count includes the IsPublished condition, so the total matches the paged rows.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int number = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, number, "ID");
			DataPaging dataPaging = conn.SelectPaging(sql, number, pageNo, pageSize);
			if (dataPaging != null)
			{
				string path;
				string[] server;
				string[] ips;
				string[] urls;
				// Each row's Url, WapUrl and ImageUrl are rewritten by the same placeholder rules
				// as in the flag-only overload.
				for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
				{
					urls = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(urls[0]))+urls[1];
					}
					urls = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(urls[0]))+urls[1];
					}					
					path=dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(path))
					{
						server= path.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						ips= server[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(ips[0]),int.Parse(ips[1])) + server[1];
					}
				}
			}
			return dataPaging;
		}

		/// <summary>
		/// 获取所有频道的内容数据
		/// </summary>
		public DataPaging
			GetPaging(int siteID, int[] channelIDs,
			bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
			string keyword, DateTime minCreateDate, DateTime maxCreateDate,
			string order, int pageSize, int pageNo)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				// Falls back to the overload with the IsPublished filter and no keyword or date
				// clause.
				return GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
			}
			// Follows the keyword overload step by step, with IsPublished added to the base where
			// text.
			Load(siteID);
			order = CheckOrder(order);
			Connection conn = GetConnection(siteID);
			string where =
				"ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ")" +
				" and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
				" and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			// The keyword clause is built here in the same way as in the overload without
			// IsPublished.
			if (!string.IsNullOrEmpty(keyword))
			{
				if(keyword.IndexOf(',')>-1)
				{
					string[] keys=keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
					if(keys!=null&&keys.Length>0)
					{
						where +=" and (";
						for(int i=0;i<keys.Length;i++)
						{
							if(i==0)
							{
								where +="Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
							}
							else
							{
								where +=" or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
							}
						}
						for(int i=0;i<keys.Length;i++)
						{
							where +=" or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
						}
						for(int i=0;i<keys.Length;i++)
						{
							where +=" or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
						}
						for(int i=0;i<keys.Length;i++)
						{
							where +=" or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keys[i]) + "%");
						}
						where +=")";
					}
				}
				else
				{
					where +=
						" and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") +
						" or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
				}
			}
			if (minCreateDate != null && maxCreateDate != null)
			{
				where = where + " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				where = where + " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				where = where + " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// Counting and paging happen after all keyword and date clauses are appended.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int number = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, number, "ID");
			DataPaging dataPaging = conn.SelectPaging(sql, number, pageNo, pageSize);
			if (dataPaging != null)
			{
				string path;
				string[] server;
				string[] ips;
				string[] urls;
				// Placeholder URLs in each row are rewritten by the same rules as in the overloads
				// above.
				for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
				{
					urls = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
					}
					urls = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
					}
					path = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(path))
					{
						server = path.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						ips = server[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ips[0]), int.Parse(ips[1])) + server[1];
					}
				}
			}
			return dataPaging;
		}

		/// <summary>
		/// 获取图片集信息
		/// </summary>
		public DataPaging
			GetImagePaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
			string order, int pageSize, int pageNo)
		{
			return null;
		}
		/// <summary>
		/// 获取图片集信息
		/// </summary>
		public DataPaging
			GetImagePaging(bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
			string keyword, DateTime minCreateDate, DateTime maxCreateDate,
			string order, int pageSize, int pageNo)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return GetImagePaging(isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
			}
			return null;
		}

		/// <summary>
		/// 获取图片集信息
		/// </summary>
		public DataPaging
			GetImagePaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
		{
			// Pages rows with IsImage true from every channel of the site, filtered only by
			// IsDeleted. No checked, passed or published condition applies.
			Load(siteID);
			order = CheckOrder(order);
			Connection conn = GetConnection(siteID);
			// FieldValue.Bool(conn.Type, true) gives the database's form of true for the IsImage
			// test.
			string where =
				"IsImage=" + FieldValue.Bool(conn.Type, true) +
				" and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted);
			// The count uses the same IsImage and IsDeleted filter as the page query.
			string sql = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			int number = conn.SelectInt(sql);
			sql = SqlString.SelectPaging(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, pageSize, pageNo, number, "ID");
			DataPaging dataPaging = conn.SelectPaging(sql, number, pageNo, pageSize);
			if (dataPaging != null)
			{
				string path;
				string[] server;
				string[] ips;
				string[] urls;
				// Rows are rewritten by the same {$site} and {$file} placeholder rules as in the
				// channel overloads.
				for (int i = 0; i < dataPaging.Value.Rows.Count; i++)
				{
					urls = dataPaging.Value.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["Url"] = _site.GetUrl(int.Parse(urls[0])) + urls[1];
					}
					urls = dataPaging.Value.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (urls.Length == 2)
					{
						dataPaging.Value.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(urls[0])) + urls[1];
					}
					path = dataPaging.Value.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(path))
					{
						server = path.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						ips = server[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						dataPaging.Value.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(ips[0]), int.Parse(ips[1])) + server[1];
					}
				}
			}
			return dataPaging;
		}

		/// <summary>
		/// Accepts an order string only if every comma-separated term is a known column name,
		/// optionally followed by asc or desc. Otherwise it returns the default ordering. For
		/// example, "CreateDate desc, ID" passes unchanged, while "Title;x" or "Title desc,Hits"
		/// falls back to the default.
		/// </summary>
		private static string CheckOrder(string order)
		{
			// The default ordering is ascending TopNumber, then newest CreateDate first, then
			// highest ID first.
			const string defaultOrder = "TopNumber asc,CreateDate desc,ID desc";
			if (string.IsNullOrEmpty(order))
			{
				// A null or empty order gets the default ordering.
				return defaultOrder;
			}
			// These are the same columns the paging queries select, so only a selected column can
			// appear in the order.
			string[] columns = "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName".Split(',');
			foreach (string term in order.Split(','))
			{
				// A null separator array splits on whitespace, so "CreateDate   desc" gives
				// ["CreateDate","desc"] and " ID" gives ["ID"].
				string[] parts = term.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				// An empty term, such as the trailing one in "ID,", gives zero parts, and "ID desc
				// x" gives three; either rejects the whole string.
				if (parts.Length == 0 || parts.Length > 2)
				{
					return defaultOrder;
				}
				bool found = false;
				foreach (string column in columns)
				{
					// The comparison ignores case, so "createdate desc" passes and keeps its
					// original casing.
					if (string.Equals(column, parts[0], StringComparison.OrdinalIgnoreCase))
					{
						found = true;
						break;
					}
				}
				// One unknown column rejects the whole string, not just that term.
				if (!found)
				{
					return defaultOrder;
				}
				// The direction word may be left out, but if present it must be asc or desc, in
				// any case.
				if (parts.Length == 2 &&
					!string.Equals(parts[1], "asc", StringComparison.OrdinalIgnoreCase) &&
					!string.Equals(parts[1], "desc", StringComparison.OrdinalIgnoreCase))
				{
					return defaultOrder;
				}
			}
			// The caller's text is returned untouched, spacing included, once every term has
			// passed.
			return order;
		}
		#endregion  ExtensionMethod
	}
}
