using System;
using System.Collections.Generic;
using System.Threading;
namespace LordaTor.CMS.DAL
{
	public partial class Site
	{
		/// <summary>
		/// 是否存在
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public bool Exists(int id)
		{
			Load();
			return _dataIndex.ContainsKey(id);
		}
		/// <summary>
		/// 是否存在
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="fullName">网站名称(允许为null)</param>
		/// <returns></returns>
		public bool Exists(int parentID, string fullName)
		{
			// An empty or null name matches the first opened child. Otherwise the FullName must
			// match exactly, case included.
			Load();
			if(_data.ContainsKey(parentID))
			{
				SortedList<decimal, Model.Site> t = _data[parentID];
				int count = t.Count;
				if(string.IsNullOrEmpty(fullName))
				{
					// Values are scanned in pin order, so the lowest pinned opened child is the
					// one that counts.
					for(int i = 0; i < count; i++)
					{
						if(t.Values[i].IsOpened)
						{
							return true;
						}
					}
				}
				else
				{
					for(int i = 0; i < count; i++)
					{
						if(t.Values[i].FullName == fullName)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// 是否存在子项
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <returns></returns>
		public bool ExistsChild(int parentID)
		{
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// 获取唯一编号
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="fullName">网站名称(允许为null)</param>
		/// <returns></returns>
		public int GetIDByFullName(int parentID, string fullName)
		{
			Load();
			if(_data.ContainsKey(parentID))
			{
				SortedList<decimal, Model.Site> t = _data[parentID];
				int count = t.Count;
				if(string.IsNullOrEmpty(fullName))
				{
					for(int i = 0; i < count; i++)
					{
						if(t.Values[i].IsOpened)
						{
							return t.Values[i].ID;
						}
					}
				}
				else
				{
					for(int i = 0; i < count; i++)
					{
						if(t.Values[i].FullName == fullName)
						{
							return t.Values[i].ID;
						}
					}
				}
			}
			throw new Exception("不存在 ParentID=" + parentID + ",网站名称为 " + fullName + " 的记录");
		}
		/// <summary>
		/// 获取唯一编号
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <param name="topNumber">置顶编号</param>
		/// <returns></returns>
		public int GetIDByTopNumber(int parentID, int topNumber)
		{
			Load();
			// The key of a site pinned n lies strictly between n and n + 1, because the ID
			// fraction is positive. Example: for n = 4, the key 4.0000000007 matches.
			int range = topNumber + 1;
			if(_data.ContainsKey(parentID))
			{
				SortedList<decimal, Model.Site> t = _data[parentID];
				int count = t.Count;
				for(int i = 0; i < count; i++)
				{
					if(t.Keys[i] > topNumber && t.Keys[i] < range)
					{
						return t.Values[i].ID;
					}
				}
			}
			throw new Exception("不存在 ParentID=" + parentID + ",TopNumber=" + topNumber + " 的记录");
		}
		/// <summary>
		/// 获取唯一编号
		/// </summary>
		/// <param name="id">编号</param>
		/// <param name="depth">深度,从1开始</param>
		/// <returns></returns>
		public int GetIDByDepth(int id, int depth)
		{

			if(depth <= 0)
			{
				return 0;
			}
			Load();
			if(_dataIndex.ContainsKey(id))
			{
				List<int> path = new List<int>();
				Model.Site current = _dataIndex[id];
				while(current != null)
				{
					// Builds the chain root first. Example: for site 9 under 5 under 2, the path
					// is [2, 5, 9], and depth 2 returns 5.
					path.Insert(0, current.ID);
					// A ParentID of 0 or less ends the walk. Each parent on the way must be
					// cached, or the indexer throws.
					if(current.ParentID > 0)
					{
						current = _dataIndex[current.ParentID];
					}
					else
					{
						current = null;
					}
				}
				if(path.Count >= depth)
				{
					return path[depth - 1];
				}
				return 0;
			}
			return 0;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetParentID(int id)
		{
			Load();
			return _dataIndex[id].ParentID;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetFullName(int id)
		{
			Load();
			return _dataIndex[id].FullName;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetMode(int id)
		{
			Load();
			return _dataIndex[id].Mode;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetNaturalLanguage(int id)
		{
			Load();
			return _dataIndex[id].NaturalLanguage;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetHtmlServerID(int id)
		{
			Load();
			return _dataIndex[id].HtmlServerID;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetWapHtmlServerID(int id)
		{
			Load();
			return _dataIndex[id].WapHtmlServerID;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetImageServerID(int id)
		{
			Load();
			return _dataIndex[id].ImageServerID;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetMediaServerID(int id)
		{
			Load();
			return _dataIndex[id].MediaServerID;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetOtherServerID(int id)
		{
			Load();
			return _dataIndex[id].OtherServerID;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public int GetTopNumber(int id)
		{
			Load();
			return _dataIndex[id].TopNumber;
		}
		/// <summary>
		/// 获取置顶编号
		/// </summary>
		/// <param name="parentID">父级编号</param>
		/// <returns></returns>
		public int GetMaxTopNumber(int parentID)
		{
			Load();
			if(_data.ContainsKey(parentID) && _data[parentID].Count > 0)
			{
				// Example: a last key of 7.0000000012 returns 7.
				return (int)_data[parentID].Keys[_data[parentID].Count - 1];
			}
			throw new Exception("不存在 ParentID=" + parentID + " 的记录");
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetConnectionName(int id)
		{
			Load();
			return _dataIndex[id].ConnectionName;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public bool GetIsOpened(int id)
		{
			Load();
			return _dataIndex[id].IsOpened;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetIndexTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].IndexTemplatePath;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetSearchTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].SearchTemplatePath;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetSearchQuoteTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].SearchQuoteTemplatePath;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetSearchArticleTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].SearchArticleTemplatePath;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetWapIndexTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].WapIndexTemplatePath;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetWapSearchTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].WapSearchTemplatePath;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetWapSearchQuoteTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].WapSearchQuoteTemplatePath;
		}
		/// <summary>
		/// 获取详细
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetWapSearchArticleTemplatePath(int id)
		{
			Load();
			return _dataIndex[id].WapSearchArticleTemplatePath;
		}
		/// <summary>
		/// 获取路径
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetUrl(int id)
		{
			Load();
			// When the thread is rendering this very site as a normal page, the home path set for
			// the request is returned instead of a server URL.
			if(CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId) && id == CurrentSiteID[Thread.CurrentThread.ManagedThreadId] && !CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId])
			{
				return CurrentHomePath[Thread.CurrentThread.ManagedThreadId];
			}
			// While a current site is set on the thread, a site with Mode 3 resolves its normal
			// URL through its WAP HTML server.
			if(CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId) && _dataIndex[id].Mode == 3)
			{
				return _server.GetUrl(id, _dataIndex[id].WapHtmlServerID);
			}
			return _server.GetUrl(id, _dataIndex[id].HtmlServerID);
		}
		/// <summary>
		/// 获取WAP路径
		/// </summary>
		/// <param name="id">编号</param>
		/// <returns></returns>
		public string GetWapUrl(int id)
		{
			Load();
			// Mirror of GetUrl for WAP pages: a Mode 2 site resolves its WAP URL through its
			// normal HTML server while a current site is set.
			if(CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId) && id == CurrentSiteID[Thread.CurrentThread.ManagedThreadId] && CurrentIsWapPage[Thread.CurrentThread.ManagedThreadId])
			{
				return CurrentHomePath[Thread.CurrentThread.ManagedThreadId];
			}
			if(CurrentSiteID.ContainsKey(Thread.CurrentThread.ManagedThreadId) && _dataIndex[id].Mode == 2)
			{
				return _server.GetUrl(id, _dataIndex[id].HtmlServerID);
			}
			return _server.GetUrl(id, _dataIndex[id].WapHtmlServerID);
		}
	}
}
