/*
 * Counts quote rows in a per-site table named "Quote" followed by the site ID. Each count filters
 * on four exact state flags and, depending on the overload, on a channel or channel list, a fixed
 * true IsImage or IsMedia flag, a keyword search over Title, Author, Tags and Summary, and a
 * CreateDate range. Each querying overload calls Load and then GetConnection for the site, then
 * builds one WHERE string by concatenation, with every literal rendered by DBUtility.FieldValue
 * for the connection's Type. It wraps that string in a count(ID) select through
 * DBUtility.SqlString.SelectValue and returns conn.SelectInt. Channel-scoped overloads ask
 * _channel.GetChildIDs for an ID list when child channels are wanted, while the site-level image
 * and media overloads have no channel condition at all.
 */
using System;

namespace LordaTor.CMSQuote.DAL
{
	/// <summary>
	/// 数据访问类:Quote
	/// </summary>
	public partial class Quote
	{
		#region GetCount
		/// <summary>
		/// 取得某站点总条数
		/// </summary>
		public int GetCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			// When there is no keyword and neither date is set, this defers to the shorter
			// overload. That overload counts with only the channel and state filters.
			// null stands for "no bound" here and cannot be used as a real date.
			if(string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) 
			{
				return GetCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
			}
			// Load(siteID) runs before GetConnection(siteID), the same order every querying
			// overload here keeps. The conn.Type of the returned connection is then passed to
			// every FieldValue call, so all literals are formatted for that one connection.
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID);  
			string strWhere = null;
			// The WHERE string always starts with the channel condition, so every later piece can
			// begin with " and ". With isReadChildChannel the IDs returned by _channel.GetChildIDs
			// are joined by FieldValue.Ints into an IN list; otherwise only rows whose ChannelID
			// equals channelID match.
			if(isReadChildChannel)
			{
				strWhere = "ChannelID in(" + DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				strWhere = "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID);
			}

			// All four state flags are matched exactly, so there is no "either" value. For
			// example, isDeleted false, isChecked true, isPassed true and isPublished true counts
			// only rows with exactly that combination; a row that is published but not yet checked
			// is left out.
			strWhere += " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted);
			strWhere += " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked);
			strWhere += " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed);
			strWhere += " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished);
			if(!string.IsNullOrEmpty(keyword))
			{
				// A keyword containing a comma is treated as a list of terms. Split with
				// RemoveEmptyEntries drops empty pieces but does not trim, so "a,,b" gives
				// ["a","b"] and "a, b" gives "a" and " b", with the space kept in the pattern. A
				// keyword of only commas, such as ",", gives an empty array, the Length test
				// fails, and no keyword condition is added at all.
				if(keyword.IndexOf(',') >-1)
				{
					string[] cols = keyword.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
					if(cols != null && cols.Length >0 )
					{
						// The opening parenthesis keeps the whole OR chain together. AND binds
						// tighter than OR in SQL, so without it a row matching any later "or ...
						// like" term would be counted whatever its channel and state.
						strWhere += " and (";
						for(int i=0; i<cols.Length; i++)
						{
							// The first term follows "(" directly and so gets no " or "; every
							// later term, including all Author, Tags and Summary terms, starts
							// with " or ". For ["a","b"] the group holds eight terms in the order
							// Title a, Title b, Author a, Author b, Tags a, Tags b, Summary a,
							// Summary b, and any one of them matching is enough.
							if(i == 0)
							{
								// Each piece is first passed through FieldValue.Format, then given
								// a % on both sides for a contains-match, and the whole pattern is
								// made into a literal by FieldValue.String. For the piece "a", the
								// pattern is %a%.
								strWhere += "Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
							else
							{
								strWhere += " or Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						// Closes the group opened above; it is only added inside the same branch
						// as that "(", so the parentheses stay balanced.
						strWhere += ")";
					}	
				}
				else
				{
					// Without a comma, the whole keyword, inner spaces included, is one pattern
					// tried against the same four columns in one parenthesised OR group. "red sky"
					// therefore matches only text containing that exact phrase, not rows that
					// contain just one of the words.
					strWhere += " and (Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += ")";
				}
			}
			// Both bounds set gives BETWEEN, which includes both ends. With only one bound set,
			// the other side is left open. For example, min set and max null gives CreateDate
			// >= min.
			if(minCreateDate != null && maxCreateDate != null)
			{
				strWhere += " and CreateDate between " + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if(minCreateDate != null)
			{
				strWhere += " and CreateDate>=" + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if(maxCreateDate != null)
			{
				strWhere += " and CreateDate<=" + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// The count comes from table "Quote" plus siteID, e.g. Quote5 for siteID 5, and
			// SelectInt returns that single value as the method's result.
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		#endregion

		#region GetImageCount
		/// <summary>
		/// 取得总条数
		/// </summary>
		public int GetImageCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			
			return 0;
		}
		/// <summary>
		/// 取得总条数
		/// </summary>
		public int GetImageCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if(string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) 
			{
				return GetImageCount(isDeleted, isChecked, isPassed, isPublished);
			}
			
			return 0;
		}
		/// <summary>
		/// 取得某站点总条数
		/// </summary>
		public int GetImageCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			// Unlike the channel overloads, this adds no ChannelID condition, so the count covers
			// every matching image row in the site's table.
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID); 
			// IsImage is always fixed to true here; only the four state flags come from the
			// caller. The table is "Quote" plus the site ID.
			string strWhere = "IsImage=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished) + "";
			// For siteID 3 this counts rows in Quote3.
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		/// <summary>
		/// 取得某站点总条数
		/// </summary>
		public int GetImageCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if(string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) 
			{
				return GetImageCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
			}
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID); 
			// The same flag clause as the six-argument image overload builds. The keyword and date
			// conditions below are then appended after it, each starting with " and ".
			string strWhere = "IsImage=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished);
			// The keyword handling matches GetCount: comma lists are split, and each piece is
			// tried against Title, Author, Tags and Summary inside one parenthesised OR group,
			// which is left out when the split yields nothing.
			if(!string.IsNullOrEmpty(keyword))
			{
				if(keyword.IndexOf(',') >-1)
				{
					string[] cols = keyword.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
					if(cols != null && cols.Length >0 )
					{
						strWhere += " and (";
						for(int i=0; i<cols.Length; i++)
						{
							if(i == 0)
							{
								strWhere += "Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
							else
							{
								strWhere += " or Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						strWhere += ")";
					}	
				}
				else
				{
					strWhere += " and (Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += ")";
				}
			}
			if(minCreateDate != null && maxCreateDate != null)
			{
				strWhere += " and CreateDate between " + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if(minCreateDate != null)
			{
				strWhere += " and CreateDate>=" + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if(maxCreateDate != null)
			{
				strWhere += " and CreateDate<=" + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// Only the WHERE string differs from the shorter overload. The select, table name and
			// SelectInt call are the same, so both counts come from the same table for a given
			// siteID.
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		/// <summary>
		/// 取得某站点某栏目的总条数
		/// </summary>
		public int GetImageCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID);  
			string strWhere = null;
			// The channel condition is chosen exactly as in GetCount: an IN list from
			// _channel.GetChildIDs when child channels are included, otherwise a single ChannelID
			// match.
			if(isReadChildChannel)
			{
				strWhere = "ChannelID in(" + DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				strWhere = "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID);
			}
			// The image flag and the four state flags follow the channel condition, so this counts
			// only rows in the chosen channel or channels that have IsImage true and exactly the
			// given state values.
			strWhere += " and IsImage=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished) + "";
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		/// <summary>
		/// 取得某站点某栏目的总条数
		/// </summary>
		public int GetImageCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if(string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) 
			{
				return GetImageCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
			}
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID);  
			string strWhere = null;
			if(isReadChildChannel)
			{
				strWhere = "ChannelID in(" + DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				strWhere = "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID);
			}
			// Same clause as the seven-argument image overload. It has no trailing empty string,
			// which makes no difference to the SQL, because the keyword and date pieces are
			// appended after it.
			strWhere += " and IsImage=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished);
			// A comma-separated keyword becomes one OR group over all four text columns. For
			// "x,y", a row counts if any of Title, Author, Tags or Summary contains x or y.
			if(!string.IsNullOrEmpty(keyword))
			{
				if(keyword.IndexOf(',') >-1)
				{
					string[] cols = keyword.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
					if(cols != null && cols.Length >0 )
					{
						strWhere += " and (";
						for(int i=0; i<cols.Length; i++)
						{
							if(i == 0)
							{
								strWhere += "Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
							else
							{
								strWhere += " or Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						strWhere += ")";
					}	
				}
				else
				{
					strWhere += " and (Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += ")";
				}
			}
			// null on either side means that side is unbounded.
			if(minCreateDate != null && maxCreateDate != null)
			{
				strWhere += " and CreateDate between " + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if(minCreateDate != null)
			{
				strWhere += " and CreateDate>=" + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if(maxCreateDate != null)
			{
				strWhere += " and CreateDate<=" + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// The table and count are the same as in the shorter channel overload; the keyword and
			// date pieces are the only extra filters.
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		#endregion

		#region GetMediaCount
		/// <summary>
		/// 取得总条数
		/// </summary>
		public int GetMediaCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			
			return 0;
		}
		/// <summary>
		/// 取得总条数
		/// </summary>
		public int GetMediaCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if(string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) 
			{
				return GetMediaCount(isDeleted, isChecked, isPassed, isPublished);
			}
			
			return 0;
		}
		/// <summary>
		/// 取得某站点总条数
		/// </summary>
		public int GetMediaCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			// Mirrors the site-level GetImageCount, with IsMedia in place of IsImage. With no
			// channel condition, every matching media row in the site's table is counted.
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID); 
			// IsMedia is always fixed to true; the table is "Quote" plus the site ID.
			string strWhere = "IsMedia=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished) + "";
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		/// <summary>
		/// 取得某站点总条数
		/// </summary>
		public int GetMediaCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if(string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) 
			{
				return GetMediaCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
			}
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID); 
			// The IsMedia clause opens the WHERE string here, so each keyword and date piece below
			// must keep its leading " and " to join it.
			string strWhere = "IsMedia=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished);
			// Identical keyword handling to the image overloads. A keyword such as ",," leaves
			// only the media and state conditions, plus any date condition.
			if(!string.IsNullOrEmpty(keyword))
			{
				if(keyword.IndexOf(',') >-1)
				{
					string[] cols = keyword.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
					if(cols != null && cols.Length >0 )
					{
						strWhere += " and (";
						for(int i=0; i<cols.Length; i++)
						{
							if(i == 0)
							{
								strWhere += "Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
							else
							{
								strWhere += " or Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
							}
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						for(int i=0; i<cols.Length; i++)
						{
							strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, cols[i]) + "%");
						}
						strWhere += ")";
					}	
				}
				else
				{
					strWhere += " and (Title like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Author like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Tags like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += " or Summary like " + DBUtility.FieldValue.String(conn.Type, "%" + DBUtility.FieldValue.Format(conn.Type, keyword) + "%");
					strWhere += ")";
				}
			}
			if(minCreateDate != null && maxCreateDate != null)
			{
				strWhere += " and CreateDate between " + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate) + " and " + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if(minCreateDate != null)
			{
				strWhere += " and CreateDate>=" + DBUtility.FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if(maxCreateDate != null)
			{
				strWhere += " and CreateDate<=" + DBUtility.FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// Returns the single count(ID) value from table "Quote" plus siteID, read by
			// SelectInt.
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		/// <summary>
		/// 取得某站点某栏目的总条数
		/// </summary>
		public int GetMediaCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			Load(siteID);
			DBUtility.Connection conn = GetConnection(siteID);  
			string strWhere = null;
			// When isReadChildChannel is true, the IN list comes from _channel.GetChildIDs for the
			// same siteID used to pick the table; otherwise only channelID itself is matched.
			if(isReadChildChannel)
			{
				strWhere = "ChannelID in(" + DBUtility.FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				strWhere = "ChannelID=" + DBUtility.FieldValue.Int(conn.Type, channelID);
			}
			// IsMedia is fixed to true after the channel condition. A row in the chosen channel
			// that is an image but not a media row is therefore not counted here.
			strWhere += " and IsMedia=" + DBUtility.FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + DBUtility.FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + DBUtility.FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + DBUtility.FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + DBUtility.FieldValue.Bool(conn.Type, isPublished) + "";
			string strSql = DBUtility.SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", strWhere, "", "ID");
			return conn.SelectInt(strSql);
		}
		#endregion

	}
}
