using System;
using System.Data;

namespace LordaTor
{
	/// <summary>
	/// 数据分页
	/// </summary>
	public class DataPaging : IDisposable
	{
		/// <summary>
		/// Rows of the current page; this object owns the table and disposes it with itself.
		/// </summary>
		public DataTable Value;
		public int RowsCount;
		public int PageSize;
		public int PageCount;
		public int PageNo;
		public int PrevPageNo;
		public int NextPageNo;

		#region 析构函数

		/// <summary>
		/// 无手工调用dispose的析构函数
		/// </summary>
		~DataPaging()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the resources held by the object.
		/// </summary>
		/// <param name="disposing">Indicates whether the method was called by the user.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Runs on both the Dispose and finalizer paths. Clearing the field makes a second call
			// do nothing.
			if (Value != null)
			{
				Value.Dispose();
				Value = null;
			}
		}

		#endregion

		#region IDisposable 成员

		/// <summary>
		/// 实例回收
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
