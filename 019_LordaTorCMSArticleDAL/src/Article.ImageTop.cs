/*
 * Builds and runs "top N" queries over a site's article table for image articles, then rewrites
 * the URL fields of each returned row into full addresses. Each query method first calls
 * Load(siteID), gets a Connection from GetConnection(siteID), and builds a SQL where-clause from
 * flags, an optional keyword list and an optional create-date range, with values formatted for the
 * connection's database type. SqlString.SelectTop turns that clause into the statement that the
 * connection runs. Rows with no stored Url get one built from the site URL, create date and ID;
 * stored "{$site…}" and "{$file…}" placeholders are expanded through _site and _server. The media
 * methods return null.
 */
using System;
using System.Data;

using LordaTor.DBUtility;

namespace LordaTor.CMSArticle.DAL {
	public partial class Article
	{
		#region 图片

		#region 自定义查询

		/*
		 * KeyWord 格式： 关键词 或 关键词0,关键词1,关键词2,...
		 * 查询字段：标题，作者，内容，关键词
		 */

		public DataTable GetImageTop(int siteID, bool isReadChildSite, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top) {
			// With no keyword and neither date bound there is nothing extra to filter on, so the
			// call goes to the overload that takes only the flags, order and top.
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) {
				return GetImageTop(siteID, isReadChildSite, isDeleted, isChecked, isPassed, isPublished, order, top);
			}

			#region 预处理

			// Load(siteID) runs before any connection or _site lookup for this site is used.
			Load(siteID);

			// A null or empty order becomes the default: rows with lower TopNumber first, then
			// newest CreateDate, then highest ID.
			if (string.IsNullOrEmpty(order)) {
				order = "TopNumber asc,CreateDate desc,ID desc";
			}

			#endregion

			Connection _connection = GetConnection(siteID);

			// IsImage is always required to be true, while the four status flags are matched to
			// the caller's values. Each bool is rendered by FieldValue.Bool for the connection's
			// database type, not as a literal true/false.
			string condition =
				"IsImage=" + FieldValue.Bool(_connection.Type, true) +
				" and IsDeleted=" + FieldValue.Bool(_connection.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(_connection.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(_connection.Type, isPassed) +
				" and IsPublished=" + FieldValue.Bool(_connection.Type, isPublished) +
				"";

			// keyword
			if (!string.IsNullOrEmpty(keyword)) {
				// A comma anywhere switches to the multi-keyword form. "cat,dog" searches each
				// word separately, while "cat dog" is one keyword searched as a whole.
				if (keyword.IndexOf(',') > -1) {
					// 关键词,关键词2,关键词3,...
					string[] array = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

					// RemoveEmptyEntries drops blanks, so "a,,b" gives two keywords. A keyword of
					// only commas gives an empty array, and then no keyword clause is added at
					// all.
					if (array != null && array.Length > 0) {
						// All keyword tests sit inside one pair of parentheses so their ORs stay
						// grouped and do not weaken the ANDed flag conditions before them.
						condition += " and (";

						for (int i = 0; i < array.Length; i++) {
							if (i == 0) {
								// Each keyword goes through FieldValue.Format, is wrapped in %
								// wildcards for a substring match, and is then quoted by
								// FieldValue.String.
								condition += "Title like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
							} else {
								condition += " or Title like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
							}
						}

						// The clauses are emitted column by column. For "a,b" the result is (Title
						// like %a% or Title like %b% or Author like %a% or Author like %b% or Tags
						// … or Content …), so a row matches if any keyword appears in any of the
						// four columns.
						for (int i = 0; i < array.Length; i++) {
							condition += " or Author like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
						}

						for (int i = 0; i < array.Length; i++) {
							condition += " or Tags like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
						}

						// Content is matched with < and > written as &lt; and &gt;, so a keyword
						// containing them is turned into the same form before the like.
						for (int i = 0; i < array.Length; i++) {
							// 转<
							condition += " or Content like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
						}

						// Closes the group opened above, and only when at least one keyword
						// produced clauses.
						condition += ")";
					}
				} else {
					// Single-keyword form: the same four columns are tested, with the same
					// &lt;/&gt; replacement for Content only.
					condition +=
						" and (Title like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword) + "%") +
						" or Author like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword) + "%") +
						" or Tags like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword) + "%") +
						" or Content like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") +
						")";
				}
			}

			// minCreateDate
			if (minCreateDate != null && maxCreateDate != null) {
				// With both bounds the range uses between, which includes both ends. With only one
				// bound, an open-ended >= or <= is used instead.
				condition += " and CreateDate between " + FieldValue.DateTime(_connection.Type, minCreateDate) + " and " + FieldValue.DateTime(_connection.Type, maxCreateDate);
			} else if (minCreateDate != null) {
				condition += " and CreateDate>=" + FieldValue.DateTime(_connection.Type, minCreateDate);
			} else if (maxCreateDate != null) {
				condition += " and CreateDate<=" + FieldValue.DateTime(_connection.Type, maxCreateDate);
			}

			// The table name is "Article" plus the site ID (site 3 reads Article3). Content is
			// searched in the where-clause but is not among the selected columns, so it is not
			// returned.
			string strSQL = SqlString.SelectTop(_connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, top, "ID");

			// The connection executes the statement built by SqlString.SelectTop, which carries
			// the condition, the order and the top count.
			DataTable _dataTable = _connection.SelectTop(strSQL);

			#region URL

			// A null result is returned unchanged. Only a non-null table has its URL columns
			// rewritten in place.
			if (_dataTable != null) {
				string imageUrl = null;
				string[] arrayImageUrlSplit = null, arrayImageUrlSplit2 = null;

				string[] array = null;

				// Every row is processed on its own. Url and WapUrl are handled together, and
				// ImageUrl is handled separately.
				for (int i = 0; i < _dataTable.Rows.Count; i++) {
					// URL
					if (string.IsNullOrEmpty(_dataTable.Rows[i]["Url"].ToString())) {
						// An empty Url means no address was stored. Url and WapUrl are both built
						// from the site's base URLs, the year/month-day of CreateDate, "3_", hour,
						// minute and second run together without padding, then "_", the ID and
						// ".shtml".
						DateTime dt = Convert.ToDateTime(_dataTable.Rows[i]["CreateDate"]);

						_dataTable.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + _dataTable.Rows[i]["ID"].ToString() + ".shtml";
						_dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + _dataTable.Rows[i]["ID"].ToString() + ".shtml";
					} else {
						// A stored Url such as "{$site5}/a.shtml" splits into ["5", "/a.shtml"]
						// and becomes _site.GetUrl(5) + "/a.shtml". A value without the
						// placeholder splits into one piece and is left as it is.
						array = _dataTable.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length == 2) {
							_dataTable.Rows[i]["Url"] = _site.GetUrl(int.Parse(array[0])) + array[1];
						}

						// WapUrl is expanded the same way using GetWapUrl. This only happens when
						// Url was non-empty; the WapUrl value itself is not checked first.
						array = _dataTable.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length == 2) {
							_dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(array[0])) + array[1];
						}
					}

					// ImageUrl
					imageUrl = _dataTable.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageUrl)) {
						// An ImageUrl such as "{$file3-7}/img/a.jpg" splits into ["3-7",
						// "/img/a.jpg"].
						arrayImageUrlSplit = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

						arrayImageUrlSplit2 = arrayImageUrlSplit[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

						// "3-7" gives the two numbers passed to _server.GetUrl(3, 7), and the path
						// after the brace is appended. Every non-empty ImageUrl is assumed to have
						// this form, or the index or int.Parse throws.
						_dataTable.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrayImageUrlSplit2[0]), int.Parse(arrayImageUrlSplit2[1])) + arrayImageUrlSplit[1];
					}
				}
			}

			#endregion

			// The caller gets the queried rows with the URL columns expanded.
			return _dataTable;
		}

		#endregion

		#region 指定栏目

		/// <summary>
		/// Same query and URL expansion as above, but limited to one channel, or to the list from
		/// _channel.GetChildIDs when isReadChildChannel is set, and with no keyword or date filter.
		/// </summary>
		public DataTable GetImageTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top) {
			#region 预处理

			Load(siteID);

			if (string.IsNullOrEmpty(order)) {
				order = "TopNumber asc,CreateDate desc,ID desc";
			}

			#endregion

			Connection _connection = GetConnection(siteID);

			string condition = null;

			// FieldValue.Ints renders the ID list from GetChildIDs for an in(...) test. Without
			// isReadChildChannel, only an exact ChannelID match is used.
			if (isReadChildChannel) {
				condition = "ChannelID in(" + FieldValue.Ints(_connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			} else {
				condition = "ChannelID=" + FieldValue.Int(_connection.Type, channelID);
			}

			// The flag conditions are appended after the channel test, so the channel clause
			// always comes first in the condition.
			condition +=
				" and IsImage=" + FieldValue.Bool(_connection.Type, true) +
				" and IsDeleted=" + FieldValue.Bool(_connection.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(_connection.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(_connection.Type, isPassed) +
				" and IsPublished=" + FieldValue.Bool(_connection.Type, isPublished) +
				"";

			// The statement shape and column list match the keyword method, so both return tables
			// with the same columns.
			string strSQL = SqlString.SelectTop(_connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, top, "ID");

			DataTable _dataTable = _connection.SelectTop(strSQL);

			#region URL

			// The same per-row expansion as in the site-wide method: a built path for an empty
			// Url, "{$site}" expansion otherwise, then "{$file}" expansion for ImageUrl.
			if (_dataTable != null) {
				string imageUrl = null;
				string[] arrayImageUrlSplit = null, arrayImageUrlSplit2 = null;

				string[] array = null;

				for (int i = 0; i < _dataTable.Rows.Count; i++) {
					// URL
					if (string.IsNullOrEmpty(_dataTable.Rows[i]["Url"].ToString())) {
						DateTime dt = Convert.ToDateTime(_dataTable.Rows[i]["CreateDate"]);

						_dataTable.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + _dataTable.Rows[i]["ID"].ToString() + ".shtml";
						_dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + _dataTable.Rows[i]["ID"].ToString() + ".shtml";
					} else {
						array = _dataTable.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length == 2) {
							_dataTable.Rows[i]["Url"] = _site.GetUrl(int.Parse(array[0])) + array[1];
						}

						array = _dataTable.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length == 2) {
							_dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(array[0])) + array[1];
						}
					}

					// ImageUrl
					imageUrl = _dataTable.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageUrl)) {
						arrayImageUrlSplit = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

						arrayImageUrlSplit2 = arrayImageUrlSplit[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

						_dataTable.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrayImageUrlSplit2[0]), int.Parse(arrayImageUrlSplit2[1])) + arrayImageUrlSplit[1];
					}
				}
			}

			#endregion

			return _dataTable;
		}

		#endregion

		#region 指定栏目 自定义查询

		/*
		 * KeyWord 格式： 关键词 或 关键词0,关键词1,关键词2,...
		 * 查询字段：标题，作者，内容，关键词
		 */

		public DataTable GetImageTop(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top) {
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) {
				// With no keyword and no dates, the call is passed to the channel overload above,
				// which has no extra filters.
				return GetImageTop(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, top);
			}

			#region 预处理

			Load(siteID);

			if (string.IsNullOrEmpty(order)) {
				order = "TopNumber asc,CreateDate desc,ID desc";
			}

			#endregion

			Connection _connection = GetConnection(siteID);

			string condition = null;

			// The channel condition is built first, and the flag, keyword and date clauses are
			// appended after it with and.
			if (isReadChildChannel) {
				condition = "ChannelID in(" + FieldValue.Ints(_connection.Type, _channel.GetChildIDs(siteID, channelID)) + ")";
			} else {
				condition = "ChannelID=" + FieldValue.Int(_connection.Type, channelID);
			}

			condition +=
				" and IsImage=" + FieldValue.Bool(_connection.Type, true) +
				" and IsDeleted=" + FieldValue.Bool(_connection.Type, isDeleted) +
				" and IsChecked=" + FieldValue.Bool(_connection.Type, isChecked) +
				" and IsPassed=" + FieldValue.Bool(_connection.Type, isPassed) +
				" and IsPublished=" + FieldValue.Bool(_connection.Type, isPublished) +
				"";

			// keyword
			if (!string.IsNullOrEmpty(keyword)) {
				// The keyword handling here matches the site-wide method: comma-separated keywords
				// are split and ORed across Title, Author, Tags and Content.
				if (keyword.IndexOf(',') > -1) {
					// 关键词,关键词2,关键词3,...
					string[] array = keyword.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

					if (array != null && array.Length > 0) {
						condition += " and (";

						for (int i = 0; i < array.Length; i++) {
							if (i == 0) {
								condition += "Title like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
							} else {
								condition += " or Title like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
							}
						}

						for (int i = 0; i < array.Length; i++) {
							condition += " or Author like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
						}

						for (int i = 0; i < array.Length; i++) {
							condition += " or Tags like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i]) + "%");
						}

						// Content keywords get < and > replaced with &lt; and &gt; to match the
						// stored form.
						for (int i = 0; i < array.Length; i++) {
							// 转<
							condition += " or Content like " + FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, array[i].Replace("<", "&lt;").Replace(">", "&gt;")) + "%");
						}

						condition += ")";
					}
				} else {
					condition +=
						" and (Title like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword) + "%") +
						" or Author like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword) + "%") +
						" or Tags like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword) + "%") +
						" or Content like " +
						FieldValue.String(_connection.Type, "%" + FieldValue.Format(_connection.Type, keyword.Replace("<", "&lt;").Replace(">", "&gt;")) + "%") +
						")";
				}
			}

			// minCreateDate
			if (minCreateDate != null && maxCreateDate != null) {
				// The date bounds are handled as before: between for both, or a single >= or <=
				// bound.
				condition += " and CreateDate between " + FieldValue.DateTime(_connection.Type, minCreateDate) + " and " + FieldValue.DateTime(_connection.Type, maxCreateDate);
			} else if (minCreateDate != null) {
				condition += " and CreateDate>=" + FieldValue.DateTime(_connection.Type, minCreateDate);
			} else if (maxCreateDate != null) {
				condition += " and CreateDate<=" + FieldValue.DateTime(_connection.Type, maxCreateDate);
			}

			// The query shape is unchanged. Only the leading channel condition differs from the
			// site-wide keyword search.
			string strSQL = SqlString.SelectTop(_connection.Type, "Article" + siteID, "ID,ChannelID,Title,TitleStyle,IsImage,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName", condition, order, false, top, "ID");

			DataTable _dataTable = _connection.SelectTop(strSQL);

			#region URL

			if (_dataTable != null) {
				string imageUrl = null;
				string[] arrayImageUrlSplit = null, arrayImageUrlSplit2 = null;

				string[] array = null;

				// The rows are rewritten in place in the same way, so the three image methods give
				// identically formed URLs.
				for (int i = 0; i < _dataTable.Rows.Count; i++) {
					// URL
					if (string.IsNullOrEmpty(_dataTable.Rows[i]["Url"].ToString())) {
						DateTime dt = Convert.ToDateTime(_dataTable.Rows[i]["CreateDate"]);

						_dataTable.Rows[i]["Url"] = _site.GetUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + _dataTable.Rows[i]["ID"].ToString() + ".shtml";
						_dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(siteID) + dt.Value.Year + "/" + dt.Value.Month + "-" + dt.Value.Day + "/3_" + dt.Value.Hour + dt.Value.Minute + dt.Value.Second + "_" + _dataTable.Rows[i]["ID"].ToString() + ".shtml";
					} else {
						array = _dataTable.Rows[i]["Url"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length == 2) {
							_dataTable.Rows[i]["Url"] = _site.GetUrl(int.Parse(array[0])) + array[1];
						}

						array = _dataTable.Rows[i]["WapUrl"].ToString().Split(new string[] { "{$site", "}" }, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length == 2) {
							_dataTable.Rows[i]["WapUrl"] = _site.GetWapUrl(int.Parse(array[0])) + array[1];
						}
					}

					// ImageUrl
					imageUrl = _dataTable.Rows[i]["ImageUrl"].ToString();
					if (!string.IsNullOrEmpty(imageUrl)) {
						arrayImageUrlSplit = imageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);

						arrayImageUrlSplit2 = arrayImageUrlSplit[0].Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

						_dataTable.Rows[i]["ImageUrl"] = _server.GetUrl(int.Parse(arrayImageUrlSplit2[0]), int.Parse(arrayImageUrlSplit2[1])) + arrayImageUrlSplit[1];
					}
				}
			}

			#endregion

			return _dataTable;
		}

		#endregion

		#endregion

		#region 媒体

		/// <summary>
		/// Returns null whatever the arguments.
		/// </summary>
		public DataTable GetMediaTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int top) {
			return null;
		}

		public DataTable GetMediaTop(bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime? minCreateDate, DateTime? maxCreateDate, string order, int top) {
			// With no keyword and no dates, the call goes to the flag-only media overload, which
			// also returns null.
			if (string.IsNullOrEmpty(keyword) && minCreateDate == null && maxCreateDate == null) {
				return GetMediaTop(isDeleted, isChecked, isPassed, isPublished, order, top);
			}

			// Any keyword or date input also ends with null.
			return null;
		}

		#endregion
	}
}
