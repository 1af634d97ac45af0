/*
 * Counts and fetches quote records held in a per-site table whose name is "Quote" followed by the
 * site ID. Each querying method first calls Load(siteID), then takes the site's Connection and
 * builds its SQL as text, using FieldValue to render literals for conn.Type and SqlString to wrap
 * the WHERE clause in a count, single-row or top query. The count methods filter on the IsMedia or
 * IsOther flag plus the four status flags, optionally narrowed to a channel or its child channels
 * and to keyword and creation-date terms. Most row and table fetches rewrite stored links of the
 * form {$siteN}rest and {$fileA-B}rest into full addresses through _site and _server before
 * returning them.
 */
using System;
using System.Data;
using LordaTor.CMS.DAL;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
	/// <summary>
	/// 语录
	/// </summary>
	public partial class Quote
	{
		/// <summary>
		/// 获取音/视频信息数
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="isReadChildChannel">是否读取子栏目信息</param>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <param name="keyword">关键字</param>
		/// <param name="minCreateDate">最小创建时间</param>
		/// <param name="maxCreateDate">最大计较时间</param>
		/// <returns></returns>
		public int GetMediaCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			// With no keyword and both dates left at null there is nothing extra to
			// filter on, so the shorter overload without search terms is used instead.
			// null serves as "no bound".
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return this.GetMediaCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
			}
			// Load(siteID) is called before GetConnection(siteID) here and in each other querying
			// method of this file; keep that order when adding new queries.
			this.Load(siteID);
			// conn.Type is handed to every FieldValue and SqlString call below, so each literal
			// and the query wrapper are rendered for this connection's type.
			Connection conn = this.GetConnection(siteID);

			string where = null;
			// keywords is assigned only when the keyword contains a comma; the single-term branch
			// uses keyword directly.
			string[] keywords;
			// With isReadChildChannel set, the filter becomes an IN list of the IDs that
			// _channel.GetChildIDs returns for this channel; otherwise it matches the single
			// channelID.
			if (isReadChildChannel)
			{
				where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
			}
			where += " and IsMedia=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

			// Keyword terms are ANDed onto the flag filter as one parenthesised group of LIKE
			// tests, so a row matches when any keyword appears anywhere in Title, Author, Tags or
			// Summary.
			if (!string.IsNullOrEmpty(keyword))
			{
				// A comma turns the keyword into a list of terms; without one the whole string,
				// spaces included, is searched as a single term.
				if (keyword.IndexOf(',') > -1)
				{
					// RemoveEmptyEntries drops blanks from doubled or trailing commas, so "a,,b,"
					// gives ["a","b"]. Entries are not trimmed, so "a, b" searches for " b" with
					// its leading space.
					keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					// A keyword made only of commas, such as ",", splits to an empty array; then
					// no keyword group is added at all and the count rests on the flag, channel
					// and date terms alone.
					if (keywords != null && keywords.Length > 0)
					{
						where += " and (";
						// Title tests come first, and only the first one has no leading "or"
						// because it directly follows the opening parenthesis. For "a,b" the group
						// reads (Title like %a% or Title like %b% or Author like %a% or Author
						// like %b% or Tags ... or Summary ...), with each pattern rendered by
						// FieldValue.String after FieldValue.Format.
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
						// The Author, Tags and Summary loops need no first-item check: the Title
						// loop has already put at least one test inside the parenthesis, so each
						// of their tests starts with " or ".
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
			if (minCreateDate != null && maxCreateDate != null)
			{
				where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			// The finished WHERE text is wrapped by SqlString.SelectValue with count(ID) as the
			// selected value, and SelectInt returns that count as an int.
			string SQL = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			return conn.SelectInt(SQL);
		}

		/// <summary>
		/// 获取信息数[内容模型中未设置如何显示]
		/// </summary>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <returns></returns>
		public int GetOtherCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			return 0;
		}

		/// <summary>
		/// 获取信息数[内容模型中未设置如何显示]
		/// </summary>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <param name="keyword">关键字</param>
		/// <param name="minCreateDate">最小创建时间</param>
		/// <param name="maxCreateDate">最大计较时间</param>
		/// <returns></returns>
		public int GetOtherCount(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return this.GetOtherCount(isDeleted, isChecked, isPassed, isPublished);
			}
			return 0;
		}

		/// <summary>
		/// 获取信息数[内容模型未设置如何显示]
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="isReadChildSite">是否读取子站点</param>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <returns></returns>
		public int GetOtherCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			// This overload narrows only by IsOther and the four status flags across the whole
			// site table; no channel term is added.
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			string SQL = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			return conn.SelectInt(SQL);
		}

		/// <summary>
		/// 获取信息数[内容模型未设置如何显示]
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="isReadChildSite">是否读取子站点</param>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <param name="keyword">关键字</param>
		/// <param name="minCreateDate">最小创建时间</param>
		/// <param name="maxCreateDate">最大计较时间</param>
		/// <returns></returns>
		public int GetOtherCount(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return this.GetOtherCount(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished);
			}
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			// Starts from the same flag clause as the six-argument overload, with no channel term,
			// then adds the keyword group and date terms built the same way as in GetMediaCount.
			string where = "IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			string[] keywords;
			if (!string.IsNullOrEmpty(keyword))
			{
				if (keyword.IndexOf(',') > -1)
				{
					// Same splitting rules as in GetMediaCount: blank entries are dropped, entries
					// are not trimmed, and an all-comma keyword adds no group.
					keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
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
			if (minCreateDate != null && maxCreateDate != null)
			{
				where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			string SQL = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			return conn.SelectInt(SQL);
		}

		/// <summary>
		/// 获取信息数[内容模型未设置如何显示]
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="isReadChildChannel">是否读取子栏目信息</param>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <returns></returns>
		public int GetOtherCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished)
		{
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			string where = null;
			// Built like the channel filter in GetMediaCount; the only difference in the clause is
			// IsOther in place of IsMedia.
			if (isReadChildChannel)
			{
				where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
			}
			where += " and IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);
			string SQL = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			return conn.SelectInt(SQL);
		}

		/// <summary>
		/// 获取信息数[内容模型未设置如何显示]
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="isReadChildChannel">是否读取子栏目信息</param>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <param name="keyword">关键字</param>
		/// <param name="minCreateDate">最小创建时间</param>
		/// <param name="maxCreateDate">最大计较时间</param>
		/// <returns></returns>
		public int GetOtherCount(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return this.GetOtherCount(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished);
			}
			// The keyword group below repeats the text used in GetMediaCount and in the site-wide
			// overload, so changing the searched columns in one copy leaves the other counts
			// searching different fields.
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			string where = null;
			string[] keywords;
			if (isReadChildChannel)
			{
				where = "ChannelID in(" + FieldValue.Ints(conn.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			}
			else
			{
				where = "ChannelID=" + FieldValue.Int(conn.Type, channelID);
			}
			where += " and IsOther=" + FieldValue.Bool(conn.Type, true) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed) + " and IsPublished=" + FieldValue.Bool(conn.Type, isPublished);

			if (!string.IsNullOrEmpty(keyword))
			{
				if (keyword.IndexOf(',') > -1)
				{
					keywords = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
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
			if (minCreateDate != null && maxCreateDate != null)
			{
				where += " and CreateDate between " + FieldValue.DateTime(conn.Type, minCreateDate) + " and " + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			else if (minCreateDate != null)
			{
				where += " and CreateDate>=" + FieldValue.DateTime(conn.Type, minCreateDate);
			}
			else if (maxCreateDate != null)
			{
				where += " and CreateDate<=" + FieldValue.DateTime(conn.Type, maxCreateDate);
			}
			string SQL = SqlString.SelectValue(conn.Type, "Quote" + siteID, "count(ID)", where, "", "ID");
			return conn.SelectInt(SQL);
		}

		/// <summary>
		/// 获取信息的简短数据
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">信息ID</param>
		/// <returns></returns>
		public DataRow GetSimpleRow(int siteID, int id)
		{
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			// Selects the fixed column list for one ID and returns the row as stored: Url, WapUrl
			// and ImageUrl keep their placeholder form here, unlike in GetRow.
			string SQL = SqlString.SelectRow(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ID=" + FieldValue.Int(conn.Type, id), null, "ID");
			return conn.SelectRow(SQL);
		}

		/// <summary>
		/// 获取信息的编辑数据
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">信息ID</param>
		/// <returns></returns>
		public DataRow GetEditRow(int siteID, int id)
		{
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			// Same column list and ID filter as GetSimpleRow; what differs is the extra
			// RealImageUrl column filled below.
			string SQL = SqlString.SelectRow(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ID=" + FieldValue.Int(conn.Type, id), null, "ID");
			DataRow dr = conn.SelectRow(SQL);
			// Only a found row is extended; a null result from SelectRow is returned as is.
			if (dr != null)
			{
				// The column is added to the row's table, so it exists even when ImageUrl is empty
				// and then stays unset; ImageUrl itself keeps its stored placeholder text.
				dr.Table.Columns.Add("RealImageUrl");
				string url = dr["ImageUrl"].ToString();
				if (!string.IsNullOrEmpty(url))
				{
					// ImageUrl must have the form {$fileA-B}rest: splitting on "{$file" and "}"
					// gives ["A-B", "rest"], and splitting the first part on '-' gives A and B.
					// For "{$file3-7}/up/x.jpg" the result is _server.GetUrl(3, 7) + "/up/x.jpg".
					// A value not in that form throws, from int.Parse or from indexing a missing
					// part.
					string[] fileParts = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
					string[] siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
					dr["RealImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
				}
			}
			return dr;
		}

		/// <summary>
		/// 获取信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="id">信息ID</param>
		/// <returns></returns>
		public DataRow GetRow(int siteID, int id)
		{
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			// Fetches by ID with the same column list as GetSimpleRow, then replaces the
			// placeholder links in the returned row with resolved addresses.
			string SQL = SqlString.SelectRow(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ID=" + FieldValue.Int(conn.Type, id), null, "ID");
			DataRow dr = conn.SelectRow(SQL);
			if (dr != null)
			{
				// Splitting on "{$site" and "}" turns {$siteN}rest into [N, rest], and only that
				// two-part shape is rewritten, to _site.GetUrl(N) + rest; for "{$site5}/a.html"
				// that is _site.GetUrl(5) + "/a.html". An empty value or one with no braces splits
				// into fewer parts and is left unchanged.
				string url = dr["Url"].ToString();
				string[] siteParts = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
				if (siteParts.Length == 2)
				{
					dr["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
				}
				// WapUrl uses the same placeholder form but resolves through _site.GetWapUrl.
				url = dr["WapUrl"].ToString();
				siteParts = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
				if (siteParts.Length == 2)
				{
					dr["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
				}
				string imageUrl = dr["ImageUrl"].ToString();
				// Unlike Url and WapUrl there is no part-count check here: any non-empty ImageUrl
				// is taken as a {$fileA-B}rest placeholder and is overwritten in place with the
				// resolved address.
				if (!string.IsNullOrEmpty(imageUrl))
				{
					string[] fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
					string[] siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
					dr["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
				}
			}
			return dr;
		}

		/// <summary>
		/// 获取信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="channelID">栏目ID</param>
		/// <param name="title">标题</param>
		/// <returns></returns>
		public DataRow GetRow(int siteID, int channelID, string title)
		{
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			string SQL = null;
			// An empty title selects the channel's leading visible item: not deleted, checked,
			// passed and published, ordered by TopNumber ascending, then newest CreateDate, then
			// highest ID as the tie-break.
			if (string.IsNullOrEmpty(title))
			{
				SQL = SqlString.SelectRow(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + FieldValue.Int(conn.Type, channelID) + " and IsDeleted=" + FieldValue.Bool(conn.Type, false) + " and IsChecked=" + FieldValue.Bool(conn.Type, true) + " and IsPassed=" + FieldValue.Bool(conn.Type, true) + " and IsPublished=" + FieldValue.Bool(conn.Type, true), "TopNumber asc,CreateDate desc,ID desc", "ID");
			}
			else
			{
				// A given title is matched exactly within the channel, with no status flags
				// checked and no ordering given, so with duplicate titles this query does not fix
				// which row comes back.
				SQL = SqlString.SelectRow(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "ChannelID=" + FieldValue.Int(conn.Type, channelID) + " and Title=" + FieldValue.String(conn.Type, title), null, "ID");
			}
			DataRow dr = conn.SelectRow(SQL);
			if (dr != null)
			{
				// Resolves the same three placeholder columns as GetRow(siteID, id), under the
				// same shape rules.
				string url = dr["Url"].ToString();
				string[] siteParts = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
				if (siteParts.Length == 2)
				{
					dr["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
				}
				url = dr["WapUrl"].ToString();
				siteParts = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
				if (siteParts.Length == 2)
				{
					dr["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
				}
				string imageUrl = dr["ImageUrl"].ToString();
				if (!string.IsNullOrEmpty(imageUrl))
				{
					string[] fileParts = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
					string[] siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
					dr["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
				}
			}
			return dr;
		}

		#region GetTop

		/// <summary>
		/// 获取信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="url">Url</param>
		/// <returns></returns>
		public DataTable GetTop(int siteID, string url)
		{
			this.Load(siteID);
			Connection conn = this.GetConnection(siteID);

			// url is compared with the stored Url text, which may hold the {$siteN} placeholder
			// form that GetRow resolves; the rows come back with their stored links unresolved.
			string SQL = SqlString.SelectTop(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "Url=" + FieldValue.String(conn.Type, url), null, false, 0, "ID");
			return conn.SelectTop(SQL);
		}

		/// <summary>
		/// 获取信息
		/// </summary>
		/// <param name="siteID">站点ID</param>
		/// <param name="updateAccountID">最后操作用户ID</param>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="order">排序，为空默认为UpdateDate desc（更新时间倒序排列）</param>
		/// <param name="top">数量</param>
		/// <returns></returns>
		public DataTable GetTop(int siteID, int updateAccountID, bool isDeleted, bool isChecked, bool isPassed, string order, int top)
		{
			this.Load(siteID);
			// A null or empty order falls back to newest update first; any other order text is
			// passed to SelectTop unchanged.
			if (string.IsNullOrEmpty(order))
			{
				order = "UpdateDate desc";
			}
			Connection conn = this.GetConnection(siteID);

			// Filters by the last-updating account and three status flags; IsPublished is not part
			// of this filter, so published and unpublished rows both qualify.
			string SQL = SqlString.SelectTop(conn.Type, "Quote" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", "UpdateAccountID=" + FieldValue.Int(conn.Type, updateAccountID) + " and IsDeleted=" + FieldValue.Bool(conn.Type, isDeleted) + " and IsChecked=" + FieldValue.Bool(conn.Type, isChecked) + " and IsPassed=" + FieldValue.Bool(conn.Type, isPassed), order, false, top, "ID");
			DataTable dtblResult = conn.SelectTop(SQL);
			if (dtblResult != null)
			{
				// Working variables are declared once outside the loop and overwritten for each
				// row.
				string url = null;
				string[] fileParts = null;
				string[] siteServerIDs = null;
				string[] siteParts = null;
				// Each returned row is rewritten in place under the same rules as GetRow: Url and
				// WapUrl only when they split into exactly two parts, ImageUrl whenever it is
				// non-empty, where a malformed ImageUrl throws and stops the whole loop.
				for (int i = 0; i < dtblResult.Rows.Count; i++)
				{
					url = dtblResult.Rows[i]["Url"].ToString();
					siteParts = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteParts.Length == 2)
					{
						dtblResult.Rows[i]["Url"] = _site.GetUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					url = dtblResult.Rows[i]["WapUrl"].ToString();
					siteParts = url.Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
					if (siteParts.Length == 2)
					{
						dtblResult.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(siteParts[0])) + siteParts[1];
					}
					url = dtblResult.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(url))
					{
						fileParts = url.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						siteServerIDs = fileParts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						dtblResult.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(siteServerIDs[0]), int.Parse(siteServerIDs[1])) + fileParts[1];
					}
				}
			}
			return dtblResult;
		}

		/// <summary>
		/// 获取信息[内容模型中未设置如何显示]
		/// </summary>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <param name="order">排序，为空默认为UpdateDate desc（更新时间倒序排列）</param>
		/// <param name="top">数量</param>
		/// <returns></returns>
		public DataTable GetTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top)
		{
			return null;
		}

		/// <summary>
		/// 获取信息[内容模型中未设置如何显示]
		/// </summary>
		/// <param name="isDeleted">是否已删除</param>
		/// <param name="isChecked">是否已提交检查</param>
		/// <param name="isPassed">审核是否通过</param>
		/// <param name="isPublished">信息是否已发布</param>
		/// <param name="keyword">关键字</param>
		/// <param name="minCreateDate">最小创建时间</param>
		/// <param name="maxCreateDate">最大计较时间</param>
		/// <param name="order">排序，为空默认为UpdateDate desc（更新时间倒序排列）</param>
		/// <param name="top">数量</param>
		/// <returns></returns>
		public DataTable GetTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int top)
		{
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null)
			{
				return this.GetTop(isDeleted, isChecked, isPassed, isPublished, order, top);
			}
			return null;
		}

		#endregion

	}
}
