/*
 * Copies rows from a DataTable into a new table with the same schema. It returns either the first
 * N rows that match a filter and sort order, or one page of them wrapped in a DataPaging together
 * with the page count and the numbers of the neighbouring pages. Both methods return null for a
 * null or empty source. Results are built with Clone and ItemArray copies, so the returned rows
 * are new and the source table is not changed.
 */
using System;
using System.Data;

namespace LordaTor
{
	/// <summary>
	/// DataTable 工具
	/// </summary>
	public class DataTableTool
	{
		/// <summary>
		/// 从 DataTable 选出符合查询条件和排序条件，指定数量的数据
		/// </summary>
		/// <param name="value">DataTable 对象</param>
		/// <param name="where">查询条件</param>
		/// <param name="order">排序条件</param>
		/// <param name="top">指定返回数量</param>
		/// <returns>新的 DataTable 对象</returns>
		public static DataTable SelectTop(DataTable value, string where, string order, int top)
		{
			if (value == null)
				return null;
			if (value.Rows.Count == 0)
				return null;

			var rows = value.Select(where, order);
			if (rows != null)
			{
				var result = value.Clone();
				// A top of zero or less, or one larger than the match count, means all matching
				// rows are copied. For example, 5 matches with top 0 or top 8 copy all 5 rows.
				if (top <= 0 || top > rows.Length)
					top = rows.Length;

				for (var i = 0; i < top; i++)
				{
					result.Rows.Add(rows[i].ItemArray);
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从 DataTable 选出符合查询条件和排序条件，指定数量的数据
		/// </summary>
		/// <param name="value">DataTable 对象</param>
		/// <param name="where">查询条件</param>
		/// <param name="order">排序条件</param>
		/// <param name="pageSize">每页数量</param>
		/// <param name="pageNo">当前页索引</param>
		/// <returns>新的 DataTable 对象</returns>
		public static DataPaging SelectPaging(DataTable value, string where, string order, int pageSize, int pageNo)
		{
			if (value == null)
				return null;
			if (value.Rows.Count == 0)
				return null;
			if (pageSize == 0)
				pageSize = 10;

			// With no filter and no sort, the source rows are paged in their stored order and
			// Select is skipped.
			if (string.IsNullOrEmpty(where) && string.IsNullOrEmpty(order))
			{
				var result = new DataPaging();
				result.PageSize = pageSize;
				result.RowsCount = value.Rows.Count;
				// Ceiling division: 25 rows at 10 per page give 2 full pages plus 1 page for the 5
				// rows left over, so PageCount is 3.
				result.PageCount = result.RowsCount / pageSize;
				if (result.RowsCount % pageSize > 0)
					result.PageCount++;

				// Page 0, or a page past the end, selects the last page. A negative page draws its
				// number from Random.Next with bounds 1 and PageCount + 1, or uses page 1 when
				// there is at most one page.
				if (pageNo == 0 || pageNo > result.PageCount)
					pageNo = result.PageCount;
				else if (pageNo < 0)
				{
					if (result.PageCount > 1)
						pageNo = Random.Next(1, result.PageCount + 1);
					else
						pageNo = 1;
				}
				result.PageNo = pageNo;
				// For page 3 of 25 rows at size 10, startIndex is 20 and endIndex is 30, clamped
				// to 25, so 5 rows are copied.
				int startIndex = pageSize * (pageNo - 1), endIndex = startIndex + pageSize;
				if (endIndex > result.RowsCount)
					endIndex = result.RowsCount;

				result.Value = value.Clone();
				for (var i = startIndex; i < endIndex; i++)
				{
					result.Value.Rows.Add(value.Rows[i].ItemArray);
				}
				// A value of 0 in PrevPageNo or NextPageNo means there is no such page.
				if (pageNo == 1)
					result.PrevPageNo = 0;
				else
					result.PrevPageNo = pageNo - 1;
				if (pageNo == result.PageCount)
					result.NextPageNo = 0;
				else
					result.NextPageNo = pageNo + 1;

				return result;
			}

			var rows = value.Select(where, order);
			if (rows != null)
			{
				var result = new DataPaging();
				result.PageSize = pageSize;
				result.RowsCount = rows.Length;
				result.PageCount = result.RowsCount / pageSize;
				if (result.RowsCount % pageSize > 0)
					result.PageCount++;

				if (pageNo == 0 || pageNo > result.PageCount)
					pageNo = result.PageCount;
				else if (pageNo < 0)
				{
					if (result.PageCount > 1)
						pageNo = Random.Next(1, result.PageCount + 1);
					else
						pageNo = 1;
				}
				result.PageNo = pageNo;
				// When the filter matches nothing, PageCount and pageNo are both 0, so the raw
				// start would be -pageSize. Math.Max holds it at 0 and endIndex is clamped to 0,
				// which gives an empty page with both neighbours set to 0.
				int startIndex = Math.Max(0, pageSize * (pageNo - 1)), endIndex = startIndex + pageSize;
				if (endIndex > result.RowsCount)
					endIndex = result.RowsCount;

				result.Value = value.Clone();
				for (var i = startIndex; i < endIndex; i++)
				{
					result.Value.Rows.Add(rows[i].ItemArray);
				}
				if (pageNo <= 1)
					result.PrevPageNo = 0;
				else
					result.PrevPageNo = pageNo - 1;
				if (pageNo == result.PageCount)
					result.NextPageNo = 0;
				else
					result.NextPageNo = pageNo + 1;

				return result;
			}
			return null;
		}
	}
}
