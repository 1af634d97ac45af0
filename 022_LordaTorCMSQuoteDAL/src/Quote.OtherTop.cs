/*
 * Selects the first top rows of media or other-type quote records from a per-site table named
 * Quote plus the site ID, by channel or across the site. Rows are filtered by state flags and
 * optionally by keywords over Title, Author, Tags and Summary and by a creation-time range.
 * Keyword overloads fall back to their plain counterparts when the keyword is empty and both dates
 * equal default(DateTime), which serves as the unset value. Each query calls Load for the site,
 * assembles a WHERE string through FieldValue for the connection's database type, and runs
 * SqlString.SelectTop and conn.SelectTop. It then rewrites the Url, WapUrl and ImageUrl
 * placeholders of every row before returning the DataTable.
 */
using System;
using System.Data;
using System.Xml.XPath;
using LordaTor.DBUtility;
using LordaTor.CMS.DAL;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSQuote.DAL
{
	public partial class Quote
	{
		/// <summary>
		/// Returns up to top media quotes from one channel, or from its child set when
		/// isReadChildChannel is true, in the given order or by default TopNumber ascending, newest
		/// CreateDate, then highest ID; null comes back only when conn.SelectTop returns null.
		/// </summary>
		public DataTable GetMediaTop(int siteID,int channelID,bool isReadChildChannel,
			bool isDeleted,bool isChecked,bool isPassed,bool isPublished,string order,int top)
		{
            // Load(siteID) runs before the connection is fetched and before _channel, _site and
            // _server are consulted, on every path that builds a query.
            Load(siteID);
			if(string.IsNullOrEmpty(order))
			{
				order="TopNumber asc,CreateDate desc,ID desc";
			}
            DBUtility.Connection conn = GetConnection(siteID);
            string where = null;
			// The channel clause starts the where string so each flag test can follow with a
			// leading ' and '; with isReadChildChannel the IDs come from _channel.GetChildIDs as
			// an in(...) list built by FieldValue.Ints.
			if(isReadChildChannel)
			{
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
			}
            where += " and IsMedia=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // SelectTop receives the top count and order directly, so unlike paged reads there is
            // no separate count query; the table is per site, e.g. siteID 8 reads Quote8.
            string sql = SqlString.SelectTop(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsMedia,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable table = conn.SelectTop(sql);
			if(table!=null)
			{
				string imageUrl=null;
				string[]fileParts=null,siteServerIDs=null,siteParts=null;
				int i;
				// There is no branch for an empty Url here: an empty value splits into zero parts
				// and stays empty, and only a two-part value is replaced.
				for(i=0;i<table.Rows.Count;i++)
				{
					// '{$site3}/q/1.shtml' splits into '3' and '/q/1.shtml', so Url becomes
					// _site.GetUrl(3) followed by '/q/1.shtml'; the site ID comes from the stored
					// value, not from siteID.
					siteParts=table.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if(siteParts.Length==2)
					{
                        table.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					siteParts=table.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if(siteParts.Length==2)
					{
                        table.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					// A non-empty ImageUrl must have the form {$file followed by two
					// dash-separated numeric IDs, then }, then a path: the IDs go to
					// _server.GetUrl and the path is appended. A non-numeric ID throws
					// FormatException, and a missing path throws IndexOutOfRangeException.
					imageUrl=table.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(imageUrl))
					{
						fileParts=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						siteServerIDs=fileParts[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
                        table.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
					}
				}
			}
			return table;
		}

        /// <summary>
        /// Keyword and date variant of the channel-level media read; when keyword is empty and both
        /// dates are default(DateTime), it returns the plain overload's result unchanged.
        /// </summary>
        public DataTable GetMediaTop(int siteID, int channelID, bool isReadChildChannel,
            bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
		{
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == default(DateTime)) && (maxCreateDate == default(DateTime)))
			{
                return GetMediaTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
			}
            Load(siteID);
            if (string.IsNullOrEmpty(order))
			{
				order="TopNumber asc,CreateDate desc,ID desc";
			}
            DBUtility.Connection conn = GetConnection(siteID);
            string where = null;
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsMedia=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			// Keyword search covers Title, Author, Tags and Summary, not a body column, and the
			// terms are passed to FieldValue.Format without any angle-bracket replacement.
			if(!string.IsNullOrEmpty(keyword))
			{
					// A comma makes the keyword a list: 'x,y' yields terms x and y, and empty
					// pieces such as the gap in 'x,,y' are dropped. A keyword of only commas
					// yields no terms, so no keyword condition is appended and the query runs on
					// flags and dates alone.
					if(keyword.IndexOf(',')>-1)
					{
						string[] keywords=keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
					if(keywords!=null&&keywords.Length>0)
					{
						where+=" and (";
						// All terms form one parenthesised or group, ordered by column; the i == 0
						// test suppresses ' or ' before the first Title comparison, e.g. 'x,y'
						// gives (Title like %x% or Title like %y% or Author like %x% ... or
						// Summary like %y%).
						for(int i=0;i<keywords.Length;i++)
						{
							if(i==0)
							{
								where+="Title like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
							}
							else
							{
								where+=" or Title like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
							}
						}
						for(int i=0;i<keywords.Length;i++)
						{
							where+=" or Author like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
						}
						for(int i=0;i<keywords.Length;i++)
						{
							where+=" or Tags like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
						}
						for(int i=0;i<keywords.Length;i++)
						{
							where+=" or Summary like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keywords[i])+"%");
						}
						where+=")";
					}
				}
				else
				{
					where+=" and (Title like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword)+"%")+" or Author like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword)+"%")+" or Tags like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword)+"%")+" or Summary like "+FieldValue.String(conn.Type,"%"+FieldValue.Format(conn.Type,keyword)+"%")+")";
				}
			}
			// default(DateTime) marks an absent bound: two bounds give an inclusive between, one
			// bound gives >= or <= on CreateDate, and none adds nothing; e.g. only maxCreateDate
			// set appends CreateDate<= that value.
			if(minCreateDate!=default(DateTime)&&maxCreateDate!=default(DateTime))
			{
				where+=" and CreateDate between "+FieldValue.DateTime(conn.Type,minCreateDate) + " and "+FieldValue.DateTime(conn.Type,maxCreateDate);
			}
			else if(minCreateDate!=default(DateTime))
			{
				where+=" and CreateDate>="+FieldValue.DateTime(conn.Type,minCreateDate);
			}
			else if(maxCreateDate!=default(DateTime))
			{
				where+=" and CreateDate<="+FieldValue.DateTime(conn.Type,maxCreateDate);
			}

            // The keyword and date conditions go into the same SelectTop call, so top limits the
            // filtered set rather than the flag-only set.
            string sql = SqlString.SelectTop(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsMedia,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable table = conn.SelectTop(sql);
			if(table!=null)
			{
				string imageUrl=null;
				string[]fileParts=null,siteServerIDs=null,siteParts=null;
				int i;
				// Per-row address rewriting is identical to the plain overload; any change to the
				// placeholder rules has to be made in every copy in this file.
				for(i=0;i<table.Rows.Count;i++)
				{
					siteParts=table.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if(siteParts.Length==2)
					{
                        table.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					siteParts=table.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if(siteParts.Length==2)
					{
                        table.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					imageUrl=table.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(imageUrl))
					{
						fileParts=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						siteServerIDs=fileParts[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
                        table.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
					}
				}
			}
			return table;
		}
        public DataTable GetOtherTop(bool isDeleted,
            bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            return null;
        }

        public DataTable GetOtherTop(bool isDeleted,
            bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == default(DateTime)) && (maxCreateDate == default(DateTime)))
            {
                return GetOtherTop(isDeleted, isChecked, isPassed, isPublished, order, top);
            }
            return null;
        }

        /// <summary>
        /// Site-wide read of other-type quotes: the where string starts with IsOther=true and has
        /// no channel condition, so rows from every channel of the site's Quote table qualify.
        /// </summary>
        public DataTable GetOtherTop(int siteID,bool isReadChildSite,
            bool isDeleted,bool isChecked,bool isPassed,bool isPublished,string order,int top)
        {
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection conn = GetConnection(siteID);
            string where = null;
            where = "IsOther=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            // The same default order and top limit apply as in the media reads, with IsOther in
            // place of IsMedia as the type filter.
            string sql = SqlString.SelectTop(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dt = conn.SelectTop(sql);
			if(dt!=null)
			{
				string imageUrl=null;
				string[]fileParts=null,siteServerIDs=null,siteParts=null;
				int i;
				// Url and WapUrl are resolved independently, so one can hold a {$site...}
				// placeholder while the other keeps a plain stored address.
				for(i=0;i<dt.Rows.Count;i++)
				{
					siteParts=dt.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if(siteParts.Length==2)
					{
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					siteParts=dt.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
					if(siteParts.Length==2)
					{
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					// The IDs in an ImageUrl placeholder are read from the value itself, so the
					// server address can belong to a site other than siteID.
					imageUrl=dt.Rows[i]["ImageUrl"].ToString();
					if(!string.IsNullOrEmpty(imageUrl))
					{
						fileParts=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
						siteServerIDs=fileParts[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
					}
				}
			}
			return dt;
		}

        /// <summary>
        /// Keyword and date variant of the site-wide other-type read; it returns the plain
        /// overload's result when no keyword and no date bound are given.
        /// </summary>
        public DataTable GetOtherTop(int siteID, bool isReadChildSite,
            bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
        {
            if ((string.IsNullOrEmpty(keyword)) && (minCreateDate == default(DateTime)) && (maxCreateDate == default(DateTime)))
            {
                return GetOtherTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
            }
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection conn = GetConnection(siteID);
            string where = null;
            where = "IsOther=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            if (!string.IsNullOrEmpty(keyword))
            {
                // The comma-list and single-term branches build the same four-column or group; a
                // single term simply appears once per column.
                if (keyword.IndexOf(',') > -1)
                {
                    string[] keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keywords != null && keywords.Length > 0)
                    {
                        where += " and (";
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            if (i == 0)
                            {
                                where += "Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                            else
                            {
                                where += " or Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                            }
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        for (int i = 0; i < keywords.Length; i++)
                        {
                            where += " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keywords[i]) + "%");
                        }
                        where += ")";
                    }
                }
                else
                {
                    where += " and (Title like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Author like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Tags like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + " or Summary like " + FieldValue.String(conn.Type, "%" + FieldValue.Format(conn.Type, keyword) + "%") + ")";
                }
            }
            // Date handling matches the media variant: default(DateTime) means no bound, and two
            // bounds produce an inclusive between.
            if (minCreateDate != default(DateTime) && maxCreateDate != default(DateTime))
            {
                where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
            }
            else if (minCreateDate != default(DateTime))
            {
                where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
            }
            else if (maxCreateDate != default(DateTime))
            {
                where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
            }

            // The filtered where is handed straight to SelectTop, with no count query.
            string sql = SqlString.SelectTop(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dt = conn.SelectTop(sql);
            if (dt != null)
            {
                string imageUrl = null;
                string[] fileParts = null, siteServerIDs = null, siteParts = null;
                int i;
                // Url, WapUrl and ImageUrl in the returned rows are rewritten in place, so the
                // table no longer holds the stored placeholder text.
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    siteParts = dt.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = dt.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    imageUrl = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Channel-level read of other-type quotes, built the same way as the channel media read
        /// except that IsOther replaces IsMedia in the where string.
        /// </summary>
        public DataTable GetOtherTop(int siteID, int channelID, bool isReadChildChannel,
            bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
        {
            Load(siteID);
            if (string.IsNullOrEmpty(order))
            {
                order = "TopNumber asc,CreateDate desc,ID desc";
            }
            DBUtility.Connection conn = GetConnection(siteID);
            string where = null;
            // Child channels come from _channel.GetChildIDs when requested; otherwise the match is
            // on channelID alone.
            if (isReadChildChannel)
            {
                where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
            }
            else
            {
                where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
            }
            where += " and IsOther=" + FieldValue.Bool(conn.Type, true) +
                " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) +
                " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) +
                " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) +
                " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

            string sql = SqlString.SelectTop(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", where, order, false, top, "ID");
            DataTable dt = conn.SelectTop(sql);
            if (dt != null)
            {
                string imageUrl = null;
                string[] fileParts = null, siteServerIDs = null, siteParts = null;
                int i;
                // Rewriting matches the other reads; a malformed non-empty ImageUrl in any
                // returned row makes the whole call throw before the table is returned.
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    siteParts = dt.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    siteParts = dt.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (siteParts.Length == 2)
                    {
                        dt.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
                    }
                    imageUrl = dt.Rows[i]["ImageUrl"].ToString();
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
                        siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        dt.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
                    }
                }
            }
            return dt;
        }
    }
}
