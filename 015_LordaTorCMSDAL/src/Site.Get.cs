/*
 * Builds read-only views of the cached site tree as DataRows, DataTables and DataPaging pages,
 * without querying the database. Every public method calls Load, then reads _dataIndex for a
 * single site or _data for a parent's children in sort-key order, and fills rows that follow the
 * _dataStruct schema. Image paths stored as {$file<siteID>-<serverID>}<path> are resolved through
 * _server. Page links come from GetUrl, GetWapUrl and _server.GetFileName, and closed sites get
 * "#" instead. Tree views recurse through private GetTree overloads that add each site's row
 * before its descendants. Most methods return null rather than an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace LordaTor.CMS.DAL
{
	public partial class Site
	{
		/// <summary>
		/// 获取子项网站编号组
		/// </summary>
		/// <param name="id">网站编号</param>
		/// <returns>子项网站编号组</returns>
		public int[] GetChildIDs(int id)
		{
			// Returns id followed by all its descendants in depth-first pre-order, walking the
			// tree without a stack. isBack marks a step back up to a parent whose ID was already
			// added. backLocation is the index, in the sibling list being entered, of the next
			// child to visit.
			Load();
			if(_dataIndex.ContainsKey(id))
			{
				List<int> ids = new List<int>();
				Model.Site model = _dataIndex[id];
				bool isBack = false;
				int backLocation = 0;
				// Example: site 1 has children 2 and 3, and 2 has child 4. The walk visits 1, 2
				// and 4, then climbs to 2 with backLocation 1, where no child is left. It climbs
				// to 1 with backLocation 1 and goes down to 3. It then climbs to 1 with
				// backLocation 2 and stops, because 1 is the start. Result: 1, 2, 4, 3.
				while(model != null)
				{
					if(!isBack)
					{
						ids.Add(model.ID);
					}
					// A key that holds an empty list is treated the same as having no children.
					if(_data.ContainsKey(model.ID) && _data[model.ID].Count > 0)
					{
						if(_data[model.ID].Count > backLocation)
						{
							isBack = false;
							model = _data[model.ID].Values[backLocation];
							backLocation = 0;
						}
						else
						{
							// The walk ends only when it is back at the start site with nothing
							// left to visit, so it never climbs above id.
							if(model.ID == id)
							{
								model = null;
							}
							else
							{
								isBack = true;
								// Resuming one past this site's own position in its parent's list
								// makes the parent continue with the next sibling.
								backLocation = _data[model.ParentID].IndexOfValue(model) + 1;
								model = _dataIndex[model.ParentID];
							}
						}
					}
					else if(model.ID == id)
					{
						model = null;
					}
					else
					{
						isBack = true;
						backLocation = _data[model.ParentID].IndexOfValue(model) + 1;
						model = _dataIndex[model.ParentID];
					}
				}
				return ids.ToArray();
			}
			// Returns null, not an empty array, when id is not cached.
			return null;
		}
		/// <summary>
		/// 获取全部编号
		/// </summary>
		/// <returns></returns>
		public int[] GetIDs()
		{
			// The order follows the dictionary's enumeration, not the sort key.
			Load();
			if(_dataIndex.Count > 0)
			{
				int[] ids = new int[_dataIndex.Count];
				_dataIndex.Keys.CopyTo(ids, 0);
				return ids;
			}
			// Returns null when the cache is empty.
			return null;
		}
		/// <summary>
		/// 获取全部编号
		/// </summary>
		/// <param name="firstID">第一个编号</param>
		/// <returns></returns>
		public int[] GetIDs(int firstID)
		{
			// Puts firstID first and the other cached IDs after it, in enumeration order. firstID
			// is added even when it is not cached: with cached IDs 1, 2 and 3, firstID 9 gives 9
			// followed by all three.
			Load();
			int length = _dataIndex.Count;
			if(length > 0)
			{
				int[] ids = new int[length];
				_dataIndex.Keys.CopyTo(ids, 0);
				List<int> result = new List<int>();
				result.Add(firstID);
				for(int i = 0; i < length; i++)
				{
					if(ids[i] != firstID)
					{
						result.Add(ids[i]);
					}
				}
				return result.ToArray();
			}
			return null;
		}
		/// <summary>
		/// 获取子级网站节点简略信息
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public DataRow GetSimpleRow(int id)
		{
			Load();
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				// NewRow gives a detached row with every schema column. Columns not set here stay
				// empty.
				DataRow row = _dataStruct.NewRow();
				row["ID"] = model.ID;
				row["ParentID"] = model.ParentID;
				row["FullName"] = model.FullName;
				row["Mode"] = model.Mode;
				row["NaturalLanguage"] = model.NaturalLanguage;
				row["TopNumber"] = model.TopNumber;
				row["HtmlServerID"] = model.HtmlServerID;
				row["WapHtmlServerID"] = model.WapHtmlServerID;
				row["ImageServerID"] = model.ImageServerID;
				row["MediaServerID"] = model.MediaServerID;
				row["OtherServerID"] = model.OtherServerID;
				row["IsOpened"] = model.IsOpened;
				// ChildCount counts direct children only. A site with no list in _data has none.
				if(_data.ContainsKey(id))
				{
					row["ChildCount"] = _data[id].Count;
				}
				else
				{
					row["ChildCount"] = 0;
				}
				return row;
			}
			return null;
		}
		/// <summary>
		/// 获取编辑页面
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public DataRow GetEditRow(int id)
		{
			// Fills every stored column for editing. ImageUrl is kept as stored, and the resolved
			// address is added as RealImageUrl.
			Load();
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				DataRow row = _dataStruct.NewRow();
				row["ID"] = model.ID;
				row["ParentID"] = model.ParentID;
				row["FullName"] = model.FullName;
				row["Mode"] = model.Mode;
				row["NaturalLanguage"] = model.NaturalLanguage;
				row["CopyRight"] = model.CopyRight;
				row["ICP"] = model.ICP;
				row["Summary"] = model.Summary;
				row["ImageUrl"] = model.ImageUrl;
				row["Tags"] = model.Tags;
				row["SeoTitle"] = model.SeoTitle;
				row["SeoKeywords"] = model.SeoKeywords;
				row["SeoDescription"] = model.SeoDescription;
				row["TrackingCodes"] = model.TrackingCodes;
				row["TopNumber"] = model.TopNumber;
				row["ConnectionName"] = model.ConnectionName;
				row["HtmlServerID"] = model.HtmlServerID;
				row["WapHtmlServerID"] = model.WapHtmlServerID;
				row["ImageServerID"] = model.ImageServerID;
				row["MediaServerID"] = model.MediaServerID;
				row["OtherServerID"] = model.OtherServerID;
				row["IsOpened"] = model.IsOpened;
				row["IndexTemplatePath"] = model.IndexTemplatePath;
				row["SearchTemplatePath"] = model.SearchTemplatePath;
				row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
				row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
				row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
				row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
				row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
				row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
				if(!string.IsNullOrEmpty(model.ImageUrl))
				{
					// Example: {$file3-7}/a/b.jpg splits into 3-7 and /a/b.jpg, which gives site
					// 3, server 7, and the result of _server.GetUrl(3, 7) followed by /a/b.jpg. A
					// value without the brace part makes int.Parse throw, and a value with no path
					// after the brace makes parts[1] throw.
					string[] parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
					string[] ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
					int serverSiteID = int.Parse(ids[0]);
					int serverID = int.Parse(ids[1]);
					row["RealImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
				}
				if(_data.ContainsKey(id))
				{
					row["ChildCount"] = _data[id].Count;
				}
				else
				{
					row["ChildCount"] = 0;
				}
				return row;
			}
			return null;
		}
		/// <summary>
		/// 获取网站节点
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public DataRow GetRow(int id)
		{
			// A display view of one site. It leaves out the server, template and connection
			// columns, and puts the resolved address in ImageUrl.
			Load();
			if(_dataIndex.ContainsKey(id))
			{
				Model.Site model = _dataIndex[id];
				DataRow row = _dataStruct.NewRow();
				row["ID"] = model.ID;
				row["ParentID"] = model.ParentID;
				row["FullName"] = model.FullName;
				row["Mode"] = model.Mode;
				row["NaturalLanguage"] = model.NaturalLanguage;
				row["CopyRight"] = model.CopyRight;
				row["ICP"] = model.ICP;
				row["Summary"] = model.Summary;
				row["Tags"] = model.Tags;
				row["SeoTitle"] = model.SeoTitle;
				row["SeoKeywords"] = model.SeoKeywords;
				row["SeoDescription"] = model.SeoDescription;
				row["TrackingCodes"] = model.TrackingCodes;
				row["TopNumber"] = model.TopNumber;
				row["IsOpened"] = model.IsOpened;
				if(!string.IsNullOrEmpty(model.ImageUrl))
				{
					string[] parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
					string[] ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
					int serverSiteID = int.Parse(ids[0]);
					int serverID = int.Parse(ids[1]);
					row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
				}
				// Open sites get page and WAP links, built from the site's base URL plus
				// _server.GetFileName with 1 or 2. Closed sites get "#" for both.
				if(model.IsOpened)
				{
					row["Url"] = GetUrl(model.ID) + _server.GetFileName(id, 1);
					row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(id, 2);
				}
				else
				{
					row["Url"] = "#";
					row["WapUrl"] = "#";
				}
				if(_data.ContainsKey(id))
				{
					row["ChildCount"] = _data[id].Count;
				}
				else
				{
					row["ChildCount"] = 0;
				}
				return row;
			}
			return null;
		}
		/// <summary>
		/// 获取网站节点
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="fullName">网站名称(允许为null)</param>
		/// <returns></returns>
		public DataRow GetRow(int parentID, string fullName)
		{
			// With a null or empty fullName, picks the first open child in sort order. Otherwise
			// picks the first child whose FullName matches exactly. The row is filled like
			// GetRow(int).
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				SortedList<decimal, Model.Site> list = _data[parentID];
				int count = list.Count;
				Model.Site model = null;
				if(string.IsNullOrEmpty(fullName))
				{
					for(int i = 0; i < count; i++)
					{
						if(list.Values[i].IsOpened)
						{
							model = list.Values[i];
							break;
						}
					}
				}
				else
				{
					for(int i = 0; i < count; i++)
					{
						if(list.Values[i].FullName == fullName)
						{
							model = list.Values[i];
							break;
						}
					}
				}
				// Returns null when no child qualifies.
				if(model != null)
				{
					DataRow row = _dataStruct.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Mode"] = model.Mode;
					row["NaturalLanguage"] = model.NaturalLanguage;
					row["CopyRight"] = model.CopyRight;
					row["ICP"] = model.ICP;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["SeoTitle"] = model.SeoTitle;
					row["SeoKeywords"] = model.SeoKeywords;
					row["SeoDescription"] = model.SeoDescription;
					row["TrackingCodes"] = model.TrackingCodes;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					if(!string.IsNullOrEmpty(model.ImageUrl))
					{
						string[] parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						int serverSiteID = int.Parse(ids[0]);
						int serverID = int.Parse(ids[1]);
						row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
					}
					if(model.IsOpened)
					{
						row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
						row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
					}
					else
					{
						row["Url"] = "#";
						row["WapUrl"] = "#";
					}
					if(_data.ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					return row;
				}
				return null;
			}
			return null;
		}
		/// <summary>
		/// 获取网站节点路径
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public DataTable GetPath(int id)
		{
			// Returns rows holding only the ID, root first, because each ancestor is inserted at
			// position 0 as the walk climbs. Example: site 7 under 4 under 1 yields rows 1, 4, 7.
			Load();
			if(_dataIndex.ContainsKey(id))
			{
				DataTable result = _dataStruct.Clone();
				Model.Site model = _dataIndex[id];
				DataRow row = null;
				while(model != null)
				{
					row = result.NewRow();
					row["ID"] = model.ID;
					result.Rows.InsertAt(row, 0);
					// The climb stops at a site whose ParentID is 0 or less. Every ancestor on the
					// way must be cached, or the indexer throws.
					if(model.ParentID > 0)
					{
						model = _dataIndex[model.ParentID];
					}
					else
					{
						model = null;
					}
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取网站节点路径
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public DataTable GetLocation(int id)
		{
			// Like GetPath, but with full display rows, and only open sites get a row. A closed
			// ancestor is skipped while the climb continues past it.
			Load();
			if(_dataIndex.ContainsKey(id))
			{
				DataTable result = _dataStruct.Clone();
				Model.Site model = _dataIndex[id];
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				while(model != null)
				{
					if(model.IsOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["ICP"] = model.ICP;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						if(!string.IsNullOrEmpty(model.ImageUrl))
						{
							parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							int serverSiteID = int.Parse(ids[0]);
							int serverID = int.Parse(ids[1]);
							row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
						}
						row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
						row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
						if(_data.ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.InsertAt(row, 0);
					}
					if(model.ParentID > 0)
					{
						model = _dataIndex[model.ParentID];
					}
					else
					{
						model = null;
					}
				}
				// Returns null when every site on the chain is closed.
				if(result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取网站节点树
		/// </summary>
		/// <param name="mode">节点状态（指定子项从哪一个节点开始展开 1:由根节点开始展开 2:由节点开始查找，只展开一级 3:只展开包涵指定节点的节点, 4:兄弟节点，只展开一级）</param>
		/// <param name="rootID">开始展开的节点编号</param>
		/// <param name="id">目标编号</param>
		/// <returns></returns>
		public DataTable GetTree(int mode, int rootID, int id)
		{
			// Builds a tree table from the children of rootID. When rootID is positive, its own
			// row comes first at depth 0, and the call returns null if rootID is not cached. With
			// rootID 0, the first level is the sites whose ParentID is 0.
			Load();
			DataTable result = _dataStruct.Clone();
			if(rootID > 0)
			{
				if(_dataIndex.ContainsKey(rootID))
				{
					Model.Site model = _dataIndex[rootID];
					DataRow row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Mode"] = model.Mode;
					row["NaturalLanguage"] = model.NaturalLanguage;
					row["ICP"] = model.ICP;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					if(!string.IsNullOrEmpty(model.ImageUrl))
					{
						string[] parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						int serverSiteID = int.Parse(ids[0]);
						int serverID = int.Parse(ids[1]);
						row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
					}
					if(model.IsOpened)
					{
						row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
						row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
					}
					else
					{
						row["Url"] = "#";
						row["WapUrl"] = "#";
					}
					row["IsFolded"] = false;
					row["Depth"] = 0;
					if(_data.ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					result.Rows.Add(row);
				}
				else
				{
					return null;
				}
			}
			// Mode 4 with id equal to rootID skips everything below, leaving only the root row.
			if(!(mode == 4 && rootID == id))
			{
				if(_data.ContainsKey(rootID) && _data[rootID].Count > 0)
				{
					SortedList<decimal, Model.Site> list = _data[rootID];
					Model.Site model = null;
					DataRow row = null;
					string[] parts = null;
					string[] ids = null;
					// For modes 2, 3 and 4, path runs from the child of rootID down to id (modes 2 and 3) or
					// down to id's parent (mode 4). path[0] is the top-level branch to expand.
					List<int> path = new List<int>();
					// Modes 2 and 3 start the climb at id itself, so path holds at least id and
					// path[0] can be read below.
					if(mode == 2 || mode == 3)
					{
						model = _dataIndex[id];
						while(model != null)
						{
							path.Insert(0, model.ID);
							if(model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					else if(mode == 4)
					{
						// Mode 4 starts the climb at id's parent. A top-level id leaves path
						// empty, and the mode 4 branch checks for that.
						model = _dataIndex[id].ParentID > 0 ? _dataIndex[_dataIndex[id].ParentID] : null;
						while(model != null)
						{
							path.Insert(0, model.ID);
							if(model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					int count = list.Count;
					for(int i = 0; i < count; i++)
					{
						model = list.Values[i];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["ICP"] = model.ICP;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						if(!string.IsNullOrEmpty(model.ImageUrl))
						{
							parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							int serverSiteID = int.Parse(ids[0]);
							int serverID = int.Parse(ids[1]);
							row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
						}
						if(model.IsOpened)
						{
							row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
							row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
						}
						else
						{
							row["Url"] = "#";
							row["WapUrl"] = "#";
						}
						// Mode 1 marks every first-level row as unfolded. The other modes unfold
						// only the first-level site at path[0].
						row["IsFolded"] = (mode == 1) ? false : ((path.Count > 0 && model.ID == path[0]) ? false : true);
						// First-level rows have depth 1; the recursive helpers start at 2.
						row["Depth"] = 1;
						if(_data.ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
						// Mode 1 adds every descendant of every first-level site.
						if(mode == 1)
						{
							this.GetTree(result, model.ID, 2);
						}
						else if(mode == 2)
						{
							// Mode 2 adds the whole subtree of the first-level site that holds id,
							// and nothing below its siblings.
							if(model.ID == path[0])
							{
								this.GetTree(result, model.ID, 2);
							}
						}
						else if(mode == 3)
						{
							// Mode 3 opens only the sites on the path inside that branch.
							// model.ParentID equals rootID here, so this test skips expansion when
							// id is rootID.
							if(model.ID == path[0] && model.ParentID != id)
							{
								this.GetTree(result, model.ID, path, 2);
							}
						}
						else if(mode == 4)
						{
							// Mode 4 opens the branch along the path down to id's parent. As a
							// result, id and its siblings are listed, but id's own children are
							// not.
							if(path.Count > 0 && model.ID == path[0] && model.ID != id)
							{
								this.GetTree(result, model.ID, path, 2);
							}
						}
					}
				}
			}
			// An empty table becomes null, for example with rootID 0 and no top-level sites.
			if(result.Rows.Count == 0)
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// 获取子级网站节点
		/// </summary>
		/// <param name="result">网站节点结构</param>
		/// <param name="parentID">父级编号</param>
		/// <param name="depth">深度</param>
		private void GetTree(DataTable result, int parentID, int depth)
		{
			// Adds every child of parentID, each unfolded and followed at once by its own subtree.
			// Rows therefore come out depth-first, with depth rising by one per level.
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				SortedList<decimal, Model.Site> list = _data[parentID];
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int count = list.Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Mode"] = model.Mode;
					row["NaturalLanguage"] = model.NaturalLanguage;
					row["ICP"] = model.ICP;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					if(!string.IsNullOrEmpty(model.ImageUrl))
					{
						parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						int serverSiteID = int.Parse(ids[0]);
						int serverID = int.Parse(ids[1]);
						row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
					}
					if(model.IsOpened)
					{
						row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
						row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
					}
					else
					{
						row["Url"] = "#";
						row["WapUrl"] = "#";
					}
					if(_data.ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					row["IsFolded"] = false;
					row["Depth"] = depth;
					result.Rows.Add(row);
					this.GetTree(result, model.ID, depth + 1);
				}
			}
		}
		/// <summary>
		/// 获取子级网站节点
		/// </summary>
		/// <param name="result">网站节点结构</param>
		/// <param name="parentID">父级编号</param>
		/// <param name="path">路径</param>
		/// <param name="depth">深度</param>
		private void GetTree(DataTable result, int parentID, List<int> path, int depth)
		{
			// Lists every child of parentID, but recurses only into children whose ID is in path
			// and marks those unfolded. The other children are added folded, with no rows beneath
			// them.
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				SortedList<decimal, Model.Site> list = _data[parentID];
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int count = list.Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					// Every site at this level is added, including the last path entry.
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["ICP"] = model.ICP;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						if(!string.IsNullOrEmpty(model.ImageUrl))
						{
							parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							int serverSiteID = int.Parse(ids[0]);
							int serverID = int.Parse(ids[1]);
							row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
						}
						if(model.IsOpened)
						{
							row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
							row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
						}
						else
						{
							row["Url"] = "#";
							row["WapUrl"] = "#";
						}
						if(_data.ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["Depth"] = depth;
						// The row is added before its subtree, so a parent always comes before its
						// children.
						if(path.Contains(model.ID))
						{
							row["IsFolded"] = false;
							result.Rows.Add(row);
							this.GetTree(result, model.ID, path, depth + 1);
						}
						else
						{
							row["IsFolded"] = true;
							result.Rows.Add(row);
						}
					}
				}
			}
		}
		/// <summary>
		/// 获取网站节点树
		/// </summary>
		/// <param name="mode">节点状态（指定子项从哪一个节点开始展开 1:由根节点开始展开 2:由节点开始查找，只展开一级 3:只展开包涵指定节点的节点, 4:兄弟节点，只展开一级）</param>
		/// <param name="rootID">开始展开的节点编号</param>
		/// <param name="id">目标编号</param>
		/// <param name="isOpened">是否开放</param>
		/// <returns></returns>
		public DataTable GetTree(int mode, int rootID, int id, bool isOpened)
		{
			// Same shape and modes as GetTree(int, int, int), plus an isOpened filter. ChildCount
			// counts only children whose IsOpened equals isOpened, and the recursive helpers skip
			// sites that do not match. The first-level loop below adds every child of rootID,
			// whatever its IsOpened.
			Load();
			DataTable result = _dataStruct.Clone();
			if(rootID > 0)
			{
				if(_dataIndex.ContainsKey(rootID))
				{
					Model.Site model = _dataIndex[rootID];
					DataRow row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Mode"] = model.Mode;
					row["NaturalLanguage"] = model.NaturalLanguage;
					row["ICP"] = model.ICP;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					if(!string.IsNullOrEmpty(model.ImageUrl))
					{
						string[] parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						string[] ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						int serverSiteID = int.Parse(ids[0]);
						int serverID = int.Parse(ids[1]);
						row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
					}
					if(model.IsOpened)
					{
						row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
						row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
					}
					else
					{
						row["Url"] = "#";
						row["WapUrl"] = "#";
					}
					row["IsFolded"] = false;
					row["Depth"] = 0;
					if(_data.ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					result.Rows.Add(row);
				}
				else
				{
					return null;
				}
			}
			if(!(mode == 4 && rootID == id))
			{
				if(_data.ContainsKey(rootID) && _data[rootID].Count > 0)
				{
					SortedList<decimal, Model.Site> list = _data[rootID];
					SortedList<decimal, Model.Site> cList = null;
					Model.Site model = null;
					DataRow row = null;
					string[] parts = null;
					string[] ids = null;
					List<int> path = new List<int>();
					if(mode == 2 || mode == 3)
					{
						model = _dataIndex[id];
						while(model != null)
						{
							path.Insert(0, model.ID);
							if(model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					else if(mode == 4)
					{
						model = _dataIndex[id].ParentID > 0 ? _dataIndex[_dataIndex[id].ParentID] : null;
						while(model != null)
						{
							path.Insert(0, model.ID);
							if(model.ParentID > 0 && model.ParentID != rootID)
							{
								model = _dataIndex[model.ParentID];
							}
							else
							{
								model = null;
							}
						}
					}
					int childCount = 0;
					int count = list.Count;
					for(int i = 0; i < count; i++)
					{
						model = list.Values[i];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["ICP"] = model.ICP;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						if(!string.IsNullOrEmpty(model.ImageUrl))
						{
							parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							int serverSiteID = int.Parse(ids[0]);
							int serverID = int.Parse(ids[1]);
							row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
						}
						if(model.IsOpened)
						{
							row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
							row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
						}
						else
						{
							row["Url"] = "#";
							row["WapUrl"] = "#";
						}
						row["IsFolded"] = (mode == 1) ? false : ((path.Count > 0 && model.ID == path[0]) ? false : true);
						row["Depth"] = 1;
						// ChildCount counts only matching children, so it can be lower than the
						// number of entries in _data.
						if(_data.ContainsKey(model.ID))
						{
							cList = _data[model.ID];
							childCount = 0;
							for(int j = 0; j < cList.Count; j++)
							{
								if(cList.Values[j].IsOpened == isOpened)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
						if(mode == 1)
						{
							this.GetTree(result, model.ID, isOpened, 2);
						}
						else if(mode == 2)
						{
							if(model.ID == path[0])
							{
								this.GetTree(result, model.ID, isOpened, 2);
							}
						}
						else if(mode == 3)
						{
							if(model.ID == path[0] && model.ParentID != id)
							{
								this.GetTree(result, model.ID, isOpened, path, 2);
							}
						}
						else if(mode == 4)
						{
							if(path.Count > 0 && model.ID == path[0] && model.ID != id)
							{
								this.GetTree(result, model.ID, isOpened, path, 2);
							}
						}
					}
				}
			}
			if(result.Rows.Count == 0)
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// 获取子级网站节点
		/// </summary>
		/// <param name="result">网站节点结构</param>
		/// <param name="parentID">父级编号</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="depth">深度</param>
		private void GetTree(DataTable result, int parentID, bool isOpened, int depth)
		{
			// A site whose IsOpened differs from isOpened is skipped together with its whole
			// subtree, even if some of its descendants would match.
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				SortedList<decimal, Model.Site> list = _data[parentID];
				SortedList<decimal, Model.Site> cList = null;
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int childCount = 0;
				int count = list.Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					if(model.IsOpened == isOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["ICP"] = model.ICP;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						if(!string.IsNullOrEmpty(model.ImageUrl))
						{
							parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							int serverSiteID = int.Parse(ids[0]);
							int serverID = int.Parse(ids[1]);
							row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
						}
						if(model.IsOpened)
						{
							row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
							row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
						}
						else
						{
							row["Url"] = "#";
							row["WapUrl"] = "#";
						}
						if(_data.ContainsKey(model.ID))
						{
							cList = _data[model.ID];
							childCount = 0;
							for(int j = 0; j < cList.Count; j++)
							{
								if(cList.Values[j].IsOpened == isOpened)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["IsFolded"] = false;
						row["Depth"] = depth;
						result.Rows.Add(row);
						this.GetTree(result, model.ID, isOpened, depth + 1);
					}
				}
			}
		}
		/// <summary>
		/// 获取子级网站节点
		/// </summary>
		/// <param name="result">网站节点结构</param>
		/// <param name="parentID">父级编号</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="path">路径</param>
		/// <param name="depth">深度</param>
		private void GetTree(DataTable result, int parentID, bool isOpened, List<int> path, int depth)
		{
			// Combines the path rule with the isOpened filter. A path site that does not match is
			// not added, so nothing below it is added either.
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				SortedList<decimal, Model.Site> list = _data[parentID];
				SortedList<decimal, Model.Site> cList = null;
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int childCount = 0;
				int count = list.Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					if(model.IsOpened == isOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["ICP"] = model.ICP;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						if(!string.IsNullOrEmpty(model.ImageUrl))
						{
							parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							int serverSiteID = int.Parse(ids[0]);
							int serverID = int.Parse(ids[1]);
							row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
						}
						if(model.IsOpened)
						{
							row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
							row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
						}
						else
						{
							row["Url"] = "#";
							row["WapUrl"] = "#";
						}
						if(_data.ContainsKey(model.ID))
						{
							cList = _data[model.ID];
							childCount = 0;
							for(int j = 0; j < cList.Count; j++)
							{
								if(cList.Values[j].IsOpened == isOpened)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						row["Depth"] = depth;
						if(path.Contains(model.ID))
						{
							row["IsFolded"] = false;
							result.Rows.Add(row);
							this.GetTree(result, model.ID, isOpened, path, depth + 1);
						}
						else
						{
							row["IsFolded"] = true;
							result.Rows.Add(row);
						}
					}
				}
			}
		}
		/// <summary>
		/// 获取折叠置顶的网站节点列表
		/// </summary>
		/// <returns></returns>
		public DataTable GetTop()
		{
			// Lists every cached site. Sites are grouped by parent in ascending parent ID, the
			// outer SortedList's key, and each group is in sort-key order. Rows carry server IDs
			// and template paths, but no name and no links.
			Load();
			if(_dataIndex.Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				SortedList<decimal, Model.Site> list = null;
				Model.Site model = null;
				DataRow row = null;
				int length = _data.Count;
				int listCount = 0;
				for(int i = 0; i < length; i++)
				{
					list = _data.Values[i];
					listCount = list.Count;
					for(int j = 0; j < listCount; j++)
					{
						model = list.Values[j];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["Mode"] = model.Mode;
						row["Tags"] = model.Tags;
						row["HtmlServerID"] = model.HtmlServerID;
						row["WapHtmlServerID"] = model.WapHtmlServerID;
						row["ImageServerID"] = model.ImageServerID;
						row["MediaServerID"] = model.MediaServerID;
						row["OtherServerID"] = model.OtherServerID;
						row["IsOpened"] = model.IsOpened;
						row["IndexTemplatePath"] = model.IndexTemplatePath;
						row["SearchTemplatePath"] = model.SearchTemplatePath;
						row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
						row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
						row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
						row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
						row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
						row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
						if(_data.ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
					}
				}
				if(result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取网站节点列表
		/// </summary>
		/// <param name="id">网站编号</param>
		/// <param name="isReadChildSite">是否获取子级网站节点</param>
		/// <returns></returns>
		public DataTable GetTop(int id, bool isReadChildSite)
		{
			// With isReadChildSite, returns id and all its descendants in the pre-order given by
			// GetChildIDs; otherwise returns a single row for id. id must be cached: for an
			// unknown ID, GetChildIDs returns null and the indexer throws. ImageUrl is copied as
			// stored, not resolved.
			Load();
			if(_dataIndex.Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				Model.Site model = null;
				DataRow row = null;
				if(isReadChildSite)
				{
					int[] ids = this.GetChildIDs(id);
					int length = ids.Length;
					for(int i = 0; i < length; i++)
					{
						model = _dataIndex[ids[i]];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["Summary"] = model.Summary;
						row["ImageUrl"] = model.ImageUrl;
						row["Tags"] = model.Tags;
						row["HtmlServerID"] = model.HtmlServerID;
						row["WapHtmlServerID"] = model.WapHtmlServerID;
						row["ImageServerID"] = model.ImageServerID;
						row["MediaServerID"] = model.MediaServerID;
						row["OtherServerID"] = model.OtherServerID;
						row["IsOpened"] = model.IsOpened;
						row["IndexTemplatePath"] = model.IndexTemplatePath;
						row["SearchTemplatePath"] = model.SearchTemplatePath;
						row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
						row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
						row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
						row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
						row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
						row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
						if(_data.ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
					}
				}
				else
				{
					model = _dataIndex[id];
					row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Mode"] = model.Mode;
					row["NaturalLanguage"] = model.NaturalLanguage;
					row["Summary"] = model.Summary;
					row["ImageUrl"] = model.ImageUrl;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["ConnectionName"] = model.ConnectionName;
					row["HtmlServerID"] = model.HtmlServerID;
					row["WapHtmlServerID"] = model.WapHtmlServerID;
					row["ImageServerID"] = model.ImageServerID;
					row["MediaServerID"] = model.MediaServerID;
					row["OtherServerID"] = model.OtherServerID;
					row["IsOpened"] = model.IsOpened;
					row["IndexTemplatePath"] = model.IndexTemplatePath;
					row["SearchTemplatePath"] = model.SearchTemplatePath;
					row["SearchQuoteTemplatePath"] = model.SearchQuoteTemplatePath;
					row["SearchArticleTemplatePath"] = model.SearchArticleTemplatePath;
					row["WapIndexTemplatePath"] = model.WapIndexTemplatePath;
					row["WapSearchTemplatePath"] = model.WapSearchTemplatePath;
					row["WapSearchQuoteTemplatePath"] = model.WapSearchQuoteTemplatePath;
					row["WapSearchArticleTemplatePath"] = model.WapSearchArticleTemplatePath;
					if(_data.ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					result.Rows.Add(row);
				}
				if(result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取折叠置顶的网站节点列表
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="top">返回的数据记录数</param>
		/// <returns></returns>
		public DataTable GetTop(int parentID, int top)
		{
			// Returns the first top children of parentID in sort order. The count is checked after
			// each add, so a top of 0 or less never matches and all children are returned. top 3
			// over five children gives the first three.
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				SortedList<decimal, Model.Site> list = _data[parentID];
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int count = list.Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					row = result.NewRow();
					row["ID"] = model.ID;
					row["ParentID"] = model.ParentID;
					row["FullName"] = model.FullName;
					row["Mode"] = model.Mode;
					row["NaturalLanguage"] = model.NaturalLanguage;
					row["ICP"] = model.ICP;
					row["Summary"] = model.Summary;
					row["Tags"] = model.Tags;
					row["TopNumber"] = model.TopNumber;
					row["IsOpened"] = model.IsOpened;
					if(!string.IsNullOrEmpty(model.ImageUrl))
					{
						parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
						ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						int serverSiteID = int.Parse(ids[0]);
						int serverID = int.Parse(ids[1]);
						row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
					}
					if(model.IsOpened)
					{
						row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
						row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
					}
					else
					{
						row["Url"] = "#";
						row["WapUrl"] = "#";
					}
					if(_data.ContainsKey(model.ID))
					{
						row["ChildCount"] = _data[model.ID].Count;
					}
					else
					{
						row["ChildCount"] = 0;
					}
					result.Rows.Add(row);
					if(result.Rows.Count == top)
					{
						return result;
					}
				}
				if(result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取折叠置顶的网站节点列表
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="top">返回的数据记录数</param>
		/// <returns></returns>
		public DataTable GetTop(int parentID, bool isOpened, int top)
		{
			// Only children whose IsOpened equals isOpened count toward top. With children open,
			// closed, open, open, isOpened true and top 2, the first and third children are
			// returned.
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				SortedList<decimal, Model.Site> list = _data[parentID];
				SortedList<decimal, Model.Site> cList = null;
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int childCount = 0;
				int count = list.Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					if(model.IsOpened == isOpened)
					{
						row = result.NewRow();
						row["ID"] = model.ID;
						row["ParentID"] = model.ParentID;
						row["FullName"] = model.FullName;
						row["Mode"] = model.Mode;
						row["NaturalLanguage"] = model.NaturalLanguage;
						row["ICP"] = model.ICP;
						row["Summary"] = model.Summary;
						row["Tags"] = model.Tags;
						row["TopNumber"] = model.TopNumber;
						row["IsOpened"] = model.IsOpened;
						if(!string.IsNullOrEmpty(model.ImageUrl))
						{
							parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
							ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
							int serverSiteID = int.Parse(ids[0]);
							int serverID = int.Parse(ids[1]);
							row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
						}
						if(model.IsOpened)
						{
							row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
							row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
						}
						else
						{
							row["Url"] = "#";
							row["WapUrl"] = "#";
						}
						if(_data.ContainsKey(model.ID))
						{
							cList = _data[model.ID];
							childCount = 0;
							for(int j = 0; j < cList.Count; j++)
							{
								if(cList.Values[j].IsOpened == isOpened)
								{
									childCount++;
								}
							}
							row["ChildCount"] = childCount;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
						if(result.Rows.Count == top)
						{
							return result;
						}
					}
				}
				if(result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取每个节点最多包涵一条记录并且该记录满足指定管理员为该网站的管理员（没有记录则选择其下一个网站节点）的网站节点列表
		/// </summary>
		/// <param name="accountID">管理员编号（为10001则为超级管理员）</param>
		/// <param name="parentID">父级编号</param>
		/// <returns></returns>
		public DataTable GetManagerTop(int accountID, int parentID)
		{
			// accountID 10001 lists every child of parentID. Any other account keeps only the
			// children for which _manager.Exists(site ID, accountID) is true. Rows hold only ID,
			// FullName and ChildCount, and ChildCount counts all children whatever the account.
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				SortedList<decimal, Model.Site> list = _data[parentID];
				Model.Site model = null;
				DataRow row = null;
				int count = list.Count;
				if(accountID == 10001)
				{
					for(int i = 0; i < count; i++)
					{
						model = list.Values[i];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["FullName"] = model.FullName;
						if(_data.ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
					}
				}
				else
				{
					for(int i = 0; i < count; i++)
					{
						model = list.Values[i];
						if(_manager.Exists(model.ID, accountID))
						{
							row = result.NewRow();
							row["ID"] = model.ID;
							row["FullName"] = model.FullName;
							if(_data.ContainsKey(model.ID))
							{
								row["ChildCount"] = _data[model.ID].Count;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							result.Rows.Add(row);
						}
					}
				}
				if(result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取每个节点最多包涵一条记录并且该记录满足指定编辑员为该网站的管理员或具备操作权限的编辑员（没有记录则选择其下一个网站节点）的网站节点列表
		/// </summary>
		/// <param name="accountID">编辑员编号（为10001则为超级编辑员）</param>
		/// <param name="parentID">父级编号</param>
		/// <param name="operation">操作类型</param>
		/// <returns></returns>
		public DataTable GetEditorTop(int accountID, int parentID, byte operation)
		{
			// Like GetManagerTop, but a child also qualifies when _permissions.Exists grants the
			// account the given operation on it.
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				DataTable result = _dataStruct.Clone();
				SortedList<decimal, Model.Site> list = _data[parentID];
				Model.Site model = null;
				DataRow row = null;
				int count = list.Count;
				if(accountID == 10001)
				{
					for(int i = 0; i < count; i++)
					{
						model = list.Values[i];
						row = result.NewRow();
						row["ID"] = model.ID;
						row["FullName"] = model.FullName;
						if(_data.ContainsKey(model.ID))
						{
							row["ChildCount"] = _data[model.ID].Count;
						}
						else
						{
							row["ChildCount"] = 0;
						}
						result.Rows.Add(row);
					}
				}
				else
				{
					for(int i = 0; i < count; i++)
					{
						model = list.Values[i];
						if(_manager.Exists(model.ID, accountID) || _permissions.Exists(model.ID, accountID, operation))
						{
							row = result.NewRow();
							row["ID"] = model.ID;
							row["FullName"] = model.FullName;
							if(_data.ContainsKey(model.ID))
							{
								row["ChildCount"] = _data[model.ID].Count;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							result.Rows.Add(row);
						}
					}
				}
				if(result.Rows.Count == 0)
				{
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取分页
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="pageSize">每页大小</param>
		/// <param name="pageNo">当前页码</param>
		/// <returns></returns>
		public DataPaging GetPaging(int parentID, int pageSize, int pageNo)
		{
			// RowsCount counts every child, while only the requested page is copied: rowNo
			// children are passed over, then at most PageSize rows are added. A PageNo of 0 or
			// less becomes 1, and a PageSize of 0 or less becomes 10, before rowNo is computed.
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				DataPaging result = new DataPaging();
				result.Value = _dataStruct.Clone();
				result.PageSize = pageSize;
				result.PageNo = pageNo;
				if(result.PageNo <= 0)
				{
					result.PageNo = 1;
				}
				if(result.PageSize <= 0)
				{
					result.PageSize = 10;
				}
				// Example: PageSize 10 and PageNo 3 give rowNo 20, so children 21 to 30 are
				// copied.
				int rowNo = ((result.PageSize) * ((result.PageNo) - 1));
				SortedList<decimal, Model.Site> list = _data[parentID];
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int count = _data[parentID].Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					result.RowsCount += 1;
					if(result.RowsCount > rowNo)
					{
						if(result.Value.Rows.Count < result.PageSize)
						{
							row = result.Value.NewRow();
							row["ID"] = model.ID;
							row["ParentID"] = model.ParentID;
							row["FullName"] = model.FullName;
							row["Mode"] = model.Mode;
							row["NaturalLanguage"] = model.NaturalLanguage;
							row["ICP"] = model.ICP;
							row["Summary"] = model.Summary;
							row["Tags"] = model.Tags;
							row["TopNumber"] = model.TopNumber;
							row["IsOpened"] = model.IsOpened;
							if(!string.IsNullOrEmpty(model.ImageUrl))
							{
								parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
								ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
								int serverSiteID = int.Parse(ids[0]);
								int serverID = int.Parse(ids[1]);
								row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
							}
							if(model.IsOpened)
							{
								row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
								row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
							}
							else
							{
								row["Url"] = "#";
								row["WapUrl"] = "#";
							}
							if(_data.ContainsKey(model.ID))
							{
								row["ChildCount"] = _data[model.ID].Count;
							}
							else
							{
								row["ChildCount"] = 0;
							}
							result.Value.Rows.Add(row);
						}
					}
				}
				if(result.RowsCount > 0)
				{
					// Rounds up: 23 rows at PageSize 10 give 2 full pages plus 1 for the
					// remainder, so 3 pages.
					result.PageCount = result.RowsCount / result.PageSize;
					if(result.RowsCount % result.PageSize > 0)
					{
						result.PageCount++;
					}
					// PageNo is clamped after the rows were chosen. A page past the end therefore
					// yields an empty Value with PageNo set to the last page: PageNo 5 over 23
					// rows gives no rows and PageNo 3.
					if(result.PageNo > result.PageCount)
					{
						result.PageNo = result.PageCount;
					}
					// PrevPageNo and NextPageNo use 0 to mean there is no such page.
					if(result.PageNo == 1)
					{
						result.PrevPageNo = 0;
					}
					else
					{
						result.PrevPageNo = result.PageNo - 1;
					}
					if(result.PageNo == result.PageCount)
					{
						result.NextPageNo = 0;
					}
					else
					{
						result.NextPageNo = result.PageNo + 1;
					}
				}
				else
				{
					result.Value.Dispose();
					result = null;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// 获取分页
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="isOpened">是否开放</param>
		/// <param name="pageSize">每页大小</param>
		/// <param name="pageNo">当前页码</param>
		/// <returns></returns>
		public DataPaging GetPaging(int parentID, bool isOpened, int pageSize, int pageNo)
		{
			// Same paging as GetPaging(int, int, int), but only children whose IsOpened equals
			// isOpened are counted and listed, and ChildCount counts only matching children.
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				DataPaging result = new DataPaging();
				result.Value = _dataStruct.Clone();
				result.PageSize = pageSize;
				result.PageNo = pageNo;
				if(result.PageNo <= 0)
				{
					result.PageNo = 1;
				}
				if(result.PageSize <= 0)
				{
					result.PageSize = 10;
				}
				int rowNo = ((result.PageSize) * ((result.PageNo) - 1));
				SortedList<decimal, Model.Site> list = _data[parentID];
				SortedList<decimal, Model.Site> cList = null;
				Model.Site model = null;
				DataRow row = null;
				string[] parts = null;
				string[] ids = null;
				int childCount = 0;
				int count = _data[parentID].Count;
				for(int i = 0; i < count; i++)
				{
					model = list.Values[i];
					if(model.IsOpened == isOpened)
					{
						result.RowsCount += 1;
						if(result.RowsCount > rowNo)
						{
							if(result.Value.Rows.Count < result.PageSize)
							{
								row = result.Value.NewRow();
								row["ID"] = model.ID;
								row["ParentID"] = model.ParentID;
								row["FullName"] = model.FullName;
								row["Mode"] = model.Mode;
								row["NaturalLanguage"] = model.NaturalLanguage;
								row["ICP"] = model.ICP;
								row["Summary"] = model.Summary;
								row["Tags"] = model.Tags;
								row["TopNumber"] = model.TopNumber;
								row["IsOpened"] = model.IsOpened;
								if(!string.IsNullOrEmpty(model.ImageUrl))
								{
									parts = model.ImageUrl.Split(new string[] { "{$file", "}" }, StringSplitOptions.RemoveEmptyEntries);
									ids = parts[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
									int serverSiteID = int.Parse(ids[0]);
									int serverID = int.Parse(ids[1]);
									row["ImageUrl"] = _server.GetUrl(serverSiteID, serverID) + parts[1];
								}
								if(model.IsOpened)
								{
									row["Url"] = GetUrl(model.ID) + _server.GetFileName(model.ID, 1);
									row["WapUrl"] = GetWapUrl(model.ID) + _server.GetFileName(model.ID, 2);
								}
								else
								{
									row["Url"] = "#";
									row["WapUrl"] = "#";
								}
								if(_data.ContainsKey(model.ID))
								{
									cList = _data[model.ID];
									childCount = 0;
									for(int j = 0; j < cList.Count; j++)
									{
										if(cList.Values[j].IsOpened == isOpened)
										{
											childCount++;
										}
									}
									row["ChildCount"] = childCount;
								}
								else
								{
									row["ChildCount"] = 0;
								}
								result.Value.Rows.Add(row);
							}
						}
					}
				}
				if(result.RowsCount > 0)
				{
					result.PageCount = result.RowsCount / result.PageSize;
					if(result.RowsCount % result.PageSize > 0)
					{
						result.PageCount++;
					}
					if(result.PageNo > result.PageCount)
					{
						result.PageNo = result.PageCount;
					}
					if(result.PageNo == 1)
					{
						result.PrevPageNo = 0;
					}
					else
					{
						result.PrevPageNo = result.PageNo - 1;
					}
					if(result.PageNo == result.PageCount)
					{
						result.NextPageNo = 0;
					}
					else
					{
						result.NextPageNo = result.PageNo + 1;
					}
				}
				else
				{
					// When no child matches, the empty table is disposed and null is returned
					// instead of an empty page.
					result.Value.Dispose();
					result = null;
				}
				return result;
			}
			return null;
		}
	}
}
