/*
 * Writes site records to the database and keeps the shared in-memory cache in step with each
 * write. Every public method first calls Load so that the static _dataIndex (ID to model) and
 * _data (parent ID to siblings ordered by sort key) are filled. It then builds SQL through
 * SqlString and FieldValue for the connection's dialect, runs the statement, and only after that
 * edits the cached models. Both collections hold the same model objects, so a field changed
 * through _dataIndex is also seen in _data. A change to TopNumber or ParentID, however, needs the
 * sibling entry removed and added again under the right key.
 */
using System;
using LordaTor.DBUtility;
namespace LordaTor.CMS.DAL
{
	public partial class Site
	{
		/// <summary>
		/// 增加
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="fullName">网站名称</param>
		/// <param name="mode">模式</param>
		/// <param name="naturalLanguage">自然语言</param>
		/// <param name="copyRight">版权信息</param>
		/// <param name="icp">授权证编号</param>
		/// <param name="summary">简介</param>
		/// <param name="imageUrl">图片地址</param>
		/// <param name="tags">标签</param>
		/// <param name="seoTitle">搜索引擎优化标题</param>
		/// <param name="seoKeywords">搜索引擎优化关键字</param>
		/// <param name="seoDescription">搜索引擎优化简介</param>
		/// <param name="trackingCodes">Html追踪代码</param>
		/// <param name="topNumber">置顶编号</param>
		/// <param name="connectionName">数据库链接名称</param>
		/// <param name="htmlServerID">html服务器编号</param>
		/// <param name="wapHtmlServerID">wap html服务器编号</param>
		/// <param name="imageServerID">图片服务器编号</param>
		/// <param name="mediaServerID">媒体文件服务器编号</param>
		/// <param name="otherServerID">其它文件服务器编号</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="indexTemplatePath">默认首页模板</param>
		/// <param name="searchTemplatePath">默认搜索页模板</param>
		/// <param name="searchQuoteTemplatePath">默认作品搜索页模板</param>
		/// <param name="searchArticleTemplatePath">默认文章搜索页模板</param>
		/// <param name="wapIndexTemplatePath">默认WAP首页模板</param>
		/// <param name="wapSearchTemplatePath">默认WAP搜索页模板</param>
		/// <param name="wapSearchQuoteTemplatePath">默认WAP作品搜索页模板</param>
		/// <param name="wapSearchArticleTemplatePath">默认WAP文章搜索页模板</param>
		/// <returns></returns>
		public int Add(
			int parentID,
			string fullName,
			byte mode,
			string naturalLanguage,
			string copyRight,
			string icp,
			string summary,
			string imageUrl,
			string tags,
			string seoTitle,
			string seoKeywords,
			string seoDescription,
			string trackingCodes,
			int topNumber,
			string connectionName,
			int htmlServerID,
			int wapHtmlServerID,
			int imageServerID,
			int mediaServerID,
			int otherServerID,
			bool isOpened,
			string indexTemplatePath,
			string searchTemplatePath,
			string searchQuoteTemplatePath,
			string searchArticleTemplatePath,
			string wapIndexTemplatePath,
			string wapSearchTemplatePath,
			string wapSearchQuoteTemplatePath,
			string wapSearchArticleTemplatePath)
		{
			// The cache must be loaded before the ID search below, because the free ID is chosen
			// from cached keys, not from the table.
			Load();
			int id = 1;
			// Picks the smallest positive ID not yet in the cache. With cached IDs 1, 2 and 4 the
			// loop stops at 3, so gaps left by deleted sites are reused.
			while(_dataIndex.ContainsKey(id))
			{
				id++;
			}
			// The connection is opened once per instance. An instance built with a transaction ID
			// draws it from that transaction.
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			// Names and values are matched by position, so both arrays must list the same 30
			// columns in the same order.
			string[] fieldNames = new string[]
			{"ID",
			 "ParentID",
			 "FullName",
			 "Mode",
			 "NaturalLanguage",
			 "CopyRight",
			 "ICP",
			 "Summary",
			 "ImageUrl",
			 "Tags",
			 "SeoTitle",
			 "SeoKeywords",
			 "SeoDescription",
			 "TrackingCodes",
			 "TopNumber",
			 "ConnectionName",
			 "HtmlServerID",
			 "WapHtmlServerID",
			 "ImageServerID",
			 "MediaServerID",
			 "OtherServerID",
			 "IsOpened",
			 "IndexTemplatePath",
			 "SearchTemplatePath",
			 "SearchQuoteTemplatePath",
			 "SearchArticleTemplatePath",
			 "WapIndexTemplatePath",
			 "WapSearchTemplatePath",
			 "WapSearchQuoteTemplatePath",
			 "WapSearchArticleTemplatePath"
			};
			// Each value is rendered as SQL text for the connection's dialect. mode is a byte and
			// goes through the integer formatter.
			string[] fieldValues = new string[]
			{
				FieldValue.Int(connection.Type, id),
				FieldValue.Int(connection.Type, parentID),
				FieldValue.String(connection.Type, fullName),
				FieldValue.Int(connection.Type, mode),
				FieldValue.String(connection.Type, naturalLanguage),
				FieldValue.String(connection.Type, copyRight),
				FieldValue.String(connection.Type, icp),
				FieldValue.String(connection.Type, summary),
				FieldValue.String(connection.Type, imageUrl),
				FieldValue.String(connection.Type, tags),
				FieldValue.String(connection.Type, seoTitle),
				FieldValue.String(connection.Type, seoKeywords),
				FieldValue.String(connection.Type, seoDescription),
				FieldValue.String(connection.Type, trackingCodes),
				FieldValue.Int(connection.Type, topNumber),
				FieldValue.String(connection.Type, connectionName),
				FieldValue.Int(connection.Type, htmlServerID),
				FieldValue.Int(connection.Type, wapHtmlServerID),
				FieldValue.Int(connection.Type, imageServerID),
				FieldValue.Int(connection.Type, mediaServerID),
				FieldValue.Int(connection.Type, otherServerID),
				FieldValue.Bool(connection.Type, isOpened),
				FieldValue.String(connection.Type, indexTemplatePath),
				FieldValue.String(connection.Type, searchTemplatePath),
				FieldValue.String(connection.Type, searchQuoteTemplatePath),
				FieldValue.String(connection.Type, searchArticleTemplatePath),
				FieldValue.String(connection.Type, wapIndexTemplatePath),
				FieldValue.String(connection.Type, wapSearchTemplatePath),
				FieldValue.String(connection.Type, wapSearchQuoteTemplatePath),
				FieldValue.String( connection.Type, wapSearchArticleTemplatePath),
			};
			// The row is inserted before the cache is touched, so if Insert throws, the cache does
			// not gain a site that the table lacks.
			string sql = SqlString.Insert(type, tableName, fieldNames, fieldValues);
			connection.Insert(sql);
			#region **update buffer
			// The cached copy is built from the same arguments instead of re-reading the row.
			Model.Site model = new Model.Site();
			model.ID = id;
			model.ParentID = parentID;
			model.FullName = fullName;
			model.Mode = mode;
			model.NaturalLanguage = naturalLanguage;
			model.CopyRight = copyRight;
			model.ICP = icp;
			model.Summary = summary;
			model.ImageUrl = imageUrl;
			model.Tags = tags;
			model.SeoTitle = seoTitle;
			model.SeoKeywords = seoKeywords;
			model.SeoDescription = seoDescription;
			model.TrackingCodes = trackingCodes;
			model.TopNumber = topNumber;
			model.ConnectionName = connectionName;
			model.HtmlServerID = htmlServerID;
			model.WapHtmlServerID = wapHtmlServerID;
			model.ImageServerID = imageServerID;
			model.MediaServerID = mediaServerID;
			model.OtherServerID = otherServerID;
			model.IsOpened = isOpened;
			model.IndexTemplatePath = indexTemplatePath;
			model.SearchTemplatePath = searchTemplatePath;
			model.SearchQuoteTemplatePath = searchQuoteTemplatePath;
			model.SearchArticleTemplatePath = searchArticleTemplatePath;
			model.WapIndexTemplatePath = wapIndexTemplatePath;
			model.WapSearchTemplatePath = wapSearchTemplatePath;
			model.WapSearchQuoteTemplatePath = wapSearchQuoteTemplatePath;
			model.WapSearchArticleTemplatePath = wapSearchArticleTemplatePath;
			// The same model object goes into the ID index and into its parent's sibling list.
			_dataIndex.Add(model.ID, model);
			if(!_data.ContainsKey(model.ParentID))
			{
				// A parent's sibling list is created when its first child arrives.
				_data.Add(model.ParentID, new System.Collections.Generic.SortedList<decimal, Model.Site>());
			}
			// The sort key puts TopNumber in the integer part and the ID in the fraction, so
			// siblings order by TopNumber and then by ID, and keys stay distinct. Example:
			// TopNumber 3 and ID 25 give 3.0000000025. An int ID is at most 2147483647, so the
			// fraction stays below 0.22 and never reaches the next TopNumber.
			decimal tempID = model.TopNumber + (decimal)model.ID / 10000000000;
			_data[model.ParentID].Add(tempID, model);
			#endregion
			// Returns the generated ID, not the count reported by Insert.
			return model.ID;
		}
		/// <summary>
		/// 递减置顶编号
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int DecTopNumber(int id)
		{
			// Lowers one site's TopNumber by one, both in the table and in the cache.
			Load();
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			string[] fieldNames = new string[]
			{"TopNumber"
			};
			// TopNumber-1 is a column expression, not a formatted literal, so the database
			// subtracts from its own stored value.
			string[] fieldValues = new string[]
			{"TopNumber-1"
			};
			string sql = SqlString.Update(
				type,
				tableName,
				fieldNames,
				fieldValues,
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Update(sql);
			#region **update buffer
			// A site that is not cached is left alone here; only the table changes.
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				// The old key must be computed from the current TopNumber before the model
				// changes, or Remove would miss the entry.
				decimal tempID = model.TopNumber + (decimal)model.ID / 10000000000;
				_data[model.ParentID].Remove(tempID);
				// Decrementing the decimal key by one keeps its ID fraction: 3.0000000025 becomes
				// 2.0000000025.
				_data[model.ParentID].Add(--tempID, model);
				model.TopNumber--;
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 递减置顶编号
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="beginTopNumber">起始置顶编号</param>
		/// <param name="endTopNumber">终止置顶编号</param>
		/// <returns></returns>
		public int DecTopNumber(int parentID, int beginTopNumber, int endTopNumber)
		{
			// Lowers TopNumber by one for every child of parentID whose TopNumber lies between
			// beginTopNumber and endTopNumber, both ends included.
			Load();
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			string[] fieldNames = new string[]
			{"TopNumber"
			};
			string[] fieldValues = new string[]
			{"TopNumber-1"
			};
			string sql = SqlString.Update(
				type,
				tableName,
				fieldNames,
				fieldValues,
				"ParentID=" + FieldValue.Int(connection.Type, parentID) + " and TopNumber<=" + FieldValue.Int(connection.Type, endTopNumber) + " and TopNumber>=" + FieldValue.Int(connection.Type, beginTopNumber)
			);
			int result = connection.Update(sql);
			#region **update cache
			if(_dataIndex.Count > 0)
			{
				Model.Site model = null;
				decimal tempID = 0;
				// Walks the range upward. The lookup for i searches keys strictly between i and i
				// + 1, so a site just moved from i to i - 1 is never found again by later lookups.
				// Walking downward would let the lookup for i - 1 meet the site just moved there.
				for(int i = beginTopNumber; i <= endTopNumber; i++)
				{
					// GetIDByTopNumber returns the first sibling whose key lies strictly between i
					// and i + 1, and throws when there is none. Every number in the range is
					// therefore expected to be held by a cached sibling.
					model = _dataIndex[this.GetIDByTopNumber(parentID, i)];
					tempID = model.TopNumber + (decimal)model.ID / 10000000000;
					_data[model.ParentID].Remove(tempID);
					_data[model.ParentID].Add(--tempID, model);
					model.TopNumber--;
				}
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 递增置顶编号
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int IncTopNumber(int id)
		{
			// Mirror of DecTopNumber(int): raises TopNumber by one in the table and in the cache.
			Load();
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			string[] fieldNames = new string[]
			{"TopNumber"
			};
			string[] fieldValues = new string[]
			{"TopNumber+1"
			};
			string sql = SqlString.Update(
				type,
				tableName,
				fieldNames,
				fieldValues,
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Update(sql);
			#region **update buffer
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				decimal tempID = model.TopNumber + (decimal)model.ID / 10000000000;
				_data[model.ParentID].Remove(tempID);
				// Example: key 3.0000000025 becomes 4.0000000025, which moves the site after its
				// siblings that have TopNumber 3.
				_data[model.ParentID].Add(++tempID, model);
				model.TopNumber++;
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 更新置顶编号
		/// </summary>
		/// <param name="id">编号</param>
		/// <param name="topNumber">置顶编号</param>
		/// <returns></returns>
		public int UpdateTopNumber(int id, int topNumber)
		{
			// Sets TopNumber to an exact value. Unlike the increment forms, the new number is sent
			// as a formatted literal.
			Load();
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			string[] fieldNames = new string[]
			{"TopNumber"
			};
			string[] fieldValues = new string[]
			{FieldValue.Int(connection.Type, topNumber)
			};
			string sql = SqlString.Update(
				type, 
				tableName, 
				fieldNames, 
				fieldValues, 
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Update(sql);
			#region **update buffer
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				// The old key is removed first. A new key is then built from the new topNumber and
				// the same ID.
				decimal tempID = model.TopNumber + (decimal)model.ID / 10000000000;
				_data[model.ParentID].Remove(tempID);
				tempID = topNumber + (decimal)id / 10000000000;
				_data[model.ParentID].Add(tempID, model);
				model.TopNumber = topNumber;
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="id">编号</param>
		/// <param name="parentID">父级编号</param>
		/// <param name="fullName">网站名称</param>
		/// <param name="mode">模式</param>
		/// <param name="naturalLanguage">自然语言</param>
		/// <param name="copyRight">版权信息</param>
		/// <param name="icp">授权证编号</param>
		/// <param name="summary">简介</param>
		/// <param name="imageUrl">图片地址</param>
		/// <param name="tags">标签</param>
		/// <param name="seoTitle">搜索引擎优化标题</param>
		/// <param name="seoKeywords">搜索引擎优化关键字</param>
		/// <param name="seoDescription">搜索引擎优化简介</param>
		/// <param name="trackingCodes">Html追踪代码</param>
		/// <param name="htmlServerID">html服务器编号</param>
		/// <param name="wapHtmlServerID">wap html服务器编号</param>
		/// <param name="imageServerID">图片服务器编号</param>
		/// <param name="mediaServerID">媒体文件服务器编号</param>
		/// <param name="otherServerID">其它文件服务器编号</param>
		/// <param name="isOpened">是否开放</param>
		/// <returns></returns>
		public int Update(
			int id,
			int parentID,
			string fullName,
			byte mode,
			string naturalLanguage,
			string copyRight,
			string icp,
			string summary,
			string imageUrl,
			string tags,
			string seoTitle,
			string seoKeywords,
			string seoDescription,
			string trackingCodes,
			int htmlServerID,
			int wapHtmlServerID,
			int imageServerID,
			int mediaServerID,
			int otherServerID,
			bool isOpened)
		{
			// Rewrites the descriptive and server columns. TopNumber, ConnectionName and the
			// template paths are not in the column list and stay as they are.
			Load();
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			string[] fieldNames = new string[]
			{"ParentID",
			 "FullName",
			 "Mode",
			 "NaturalLanguage",
			 "CopyRight",
			 "ICP",
			 "Summary",
			 "ImageUrl",
			 "Tags",
			 "SeoTitle",
			 "SeoKeywords",
			 "SeoDescription",
			 "TrackingCodes",
			 "HtmlServerID",
			 "WapHtmlServerID",
			 "ImageServerID",
			 "MediaServerID",
			 "OtherServerID",
			 "IsOpened"
			};
			string[] fieldValues = new string[]
			{
				FieldValue.Int(connection.Type, parentID),
				FieldValue.String(connection.Type, fullName),
				FieldValue.Int(connection.Type, mode),
				FieldValue.String(connection.Type, naturalLanguage),
				FieldValue.String(connection.Type, copyRight),
				FieldValue.String(connection.Type, icp),
				FieldValue.String(connection.Type, summary),
				FieldValue.String(connection.Type, imageUrl),
				FieldValue.String(connection.Type, tags),
				FieldValue.String(connection.Type, seoTitle),
				FieldValue.String(connection.Type, seoKeywords),
				FieldValue.String(connection.Type, seoDescription),
				FieldValue.String(connection.Type, trackingCodes),
				FieldValue.Int(connection.Type, htmlServerID),
				FieldValue.Int(connection.Type, wapHtmlServerID),
				FieldValue.Int(connection.Type, imageServerID),
				FieldValue.Int(connection.Type, mediaServerID),
				FieldValue.Int(connection.Type, otherServerID),
				FieldValue.Bool(connection.Type, isOpened),
			};
			string sql = SqlString.Update(
				type,
				tableName,
				fieldNames,
				fieldValues,
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Update(sql);
			#region **update buffer
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				// Only a change of parent needs a move in _data. The key depends only on TopNumber
				// and ID, which do not change, so the entry moves under the new parent with the
				// same key. The old parent's list is kept even if it becomes empty.
				if(model.ParentID != parentID)
				{
					decimal tempID = model.TopNumber + (decimal)model.ID / 10000000000;
					_data[model.ParentID].Remove(tempID);
					if(!_data.ContainsKey(parentID))
					{
						_data.Add(parentID, new System.Collections.Generic.SortedList<decimal, Model.Site>());
					}
					_data[parentID].Add(tempID, model);
				}
				// Fields are copied after the move, so the move above still reads the old
				// ParentID.
				model.ParentID = parentID;
				model.FullName = fullName;
				model.Mode = mode;
				model.NaturalLanguage = naturalLanguage;
				model.CopyRight = copyRight;
				model.ICP = icp;
				model.Summary = summary;
				model.ImageUrl = imageUrl;
				model.Tags = tags;
				model.SeoTitle = seoTitle;
				model.SeoKeywords = seoKeywords;
				model.SeoDescription = seoDescription;
				model.TrackingCodes = trackingCodes;
				model.HtmlServerID = htmlServerID;
				model.WapHtmlServerID = wapHtmlServerID;
				model.ImageServerID = imageServerID;
				model.MediaServerID = mediaServerID;
				model.OtherServerID = otherServerID;
				model.IsOpened = isOpened;
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="id">编号</param>
		/// <param name="indexTemplatePath">默认首页模板</param>
		/// <param name="searchTemplatePath">默认搜索页模板</param>
		/// <param name="searchQuoteTemplatePath">默认作品搜索页模板</param>
		/// <param name="searchArticleTemplatePath">默认文章搜索页模板</param>
		/// <param name="wapIndexTemplatePath">默认WAP首页模板</param>
		/// <param name="wapSearchTemplatePath">默认WAP搜索页模板</param>
		/// <param name="wapSearchQuoteTemplatePath">默认WAP作品搜索页模板</param>
		/// <param name="wapSearchArticleTemplatePath">默认WAP文章搜索页模板</param>
		/// <returns></returns>
		public int Update(
			int id,
			string indexTemplatePath,
			string searchTemplatePath,
			string searchQuoteTemplatePath,
			string searchArticleTemplatePath,
			string wapIndexTemplatePath,
			string wapSearchTemplatePath,
			string wapSearchQuoteTemplatePath,
			string wapSearchArticleTemplatePath)
		{
			// Writes only the eight template paths. None of them feeds the sort key, so the cached
			// model is edited in place and _data is not touched.
			Load();
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			string[] fieldNames = new string[]
			{"IndexTemplatePath",
			 "SearchTemplatePath",
			 "SearchQuoteTemplatePath",
			 "SearchArticleTemplatePath",
			 "WapIndexTemplatePath",
			 "WapSearchTemplatePath",
			 "WapSearchQuoteTemplatePath",
			 "WapSearchArticleTemplatePath"
			};
			string[] fieldValues = new string[]
			{
				FieldValue.String(connection.Type, indexTemplatePath),
				FieldValue.String(connection.Type, searchTemplatePath),
				FieldValue.String(connection.Type, searchQuoteTemplatePath),
				FieldValue.String(connection.Type, searchArticleTemplatePath),
				FieldValue.String(connection.Type, wapIndexTemplatePath),
				FieldValue.String(connection.Type, wapSearchTemplatePath),
				FieldValue.String(connection.Type, wapSearchQuoteTemplatePath),
				FieldValue.String(connection.Type, wapSearchArticleTemplatePath)
			};
			string sql = SqlString.Update(
				type,
				tableName,
				fieldNames,
				fieldValues,
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Update(sql);
			#region **update buffer
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				model.IndexTemplatePath = indexTemplatePath;
				model.SearchTemplatePath = searchTemplatePath;
				model.SearchQuoteTemplatePath = searchQuoteTemplatePath;
				model.SearchArticleTemplatePath = searchArticleTemplatePath;
				model.WapIndexTemplatePath = wapIndexTemplatePath;
				model.WapSearchTemplatePath = wapSearchTemplatePath;
				model.WapSearchQuoteTemplatePath = wapSearchQuoteTemplatePath;
				model.WapSearchArticleTemplatePath = wapSearchArticleTemplatePath;
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="id">编号</param>
		/// <param name="parentID">父级编号</param>
		/// <returns></returns>
		public int Update(int id, int parentID)
		{
			// Moves a site under a new parent without changing any other column. The cache follows
			// the same steps as the full Update.
			Load();
			Connection connection = GetConnection();
			ConnectionType type = connection.Type;
			string tableName = "Site";
			string[] fieldNames = new string[]
			{"ParentID"
			};
			string[] fieldValues = new string[]
			{FieldValue.Int(connection.Type, parentID)
			};
			string sql = SqlString.Update(
				type,
				tableName,
				fieldNames,
				fieldValues,
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Update(sql);
			#region **update buffer
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				if(model.ParentID != parentID)
				{
					decimal tempID = model.TopNumber + (decimal)model.ID / 10000000000;
					_data[model.ParentID].Remove(tempID);
					if(!_data.ContainsKey(parentID))
					{
						_data.Add(parentID, new System.Collections.Generic.SortedList<decimal, Model.Site>());
					}
					_data[parentID].Add(tempID, model);
				}
				model.ParentID = parentID;
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 删除
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int Delete(int id)
		{
			// Deletes one site row, then drops the site from both cache collections.
			Load();
			Connection connection = GetConnection();
			string sql = SqlString.Delete(
				connection.Type,
				"Site",
				"ID=" + FieldValue.Int(connection.Type, id)
			);
			int result = connection.Delete(sql);
			#region **update buffer
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				// Rebuilds the sort key to find the site among its siblings.
				decimal tempID = model.TopNumber + (decimal)id / 10000000000;
				if(_data.ContainsKey(model.ParentID))
				{
					_data[model.ParentID].Remove(tempID);
				}
				// Removes the list of this site's own children from _data. This does nothing when
				// the site has no children.
				_data.Remove(id);
				_dataIndex.Remove(id);
			}
			#endregion
			return result;
		}
		/// <summary>
		/// 删除
		/// </summary>
		/// <param name="ids">编号列表</param>
		/// <returns></returns>
		public int Delete(int[] ids)
		{
			// Deletes a set of sites with a single IN statement, then updates the cache for each
			// ID.
			Load();
			Connection connection = GetConnection();
			string sql = SqlString.Delete(
				connection.Type,
				"Site",
				"ID in(" + FieldValue.Ints(connection.Type, ids) + ")"
			);
			int result = connection.Delete(sql);
			#region **update buffer
			if(_dataIndex.Count > 0)
			{
				int id = 0;
				Model.Site model = null;
				decimal tempID = 0;
				for(int i = 0; i < ids.Length; i++)
				{
					id = ids[i];
					// IDs that are not cached are skipped. So is a repeated ID, because it was
					// already removed on its first occurrence.
					if(_dataIndex.ContainsKey(id))
					{
						model = _dataIndex[id];
						tempID = model.TopNumber + (decimal)id / 10000000000;
						if(_data.ContainsKey(model.ParentID))
						{
							_data[model.ParentID].Remove(tempID);
						}
						_data.Remove(id);
						_dataIndex.Remove(id);
					}
				}
			}
			#endregion
			return result;
		}
	}
}
