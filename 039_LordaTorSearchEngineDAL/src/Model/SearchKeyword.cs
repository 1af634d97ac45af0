/*
 * Keyword with a row count and index range; new instances start busy, beginning at 1.
 */
namespace LordaTor.SearchEngine.DAL.Model
{
    public class SearchKeyword
    {
        public string Keyword;
        public int RowsCount;
        public int EndIndex;
        public bool IsBusy = true;
        public int BeginIndex = 1;
    }
}
