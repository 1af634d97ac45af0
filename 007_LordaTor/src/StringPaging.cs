/*
 * Holds a text value with its page length, page count and current, previous and next page numbers.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace LordaTor
{
    public class StringPaging
    {
        public string Value;
        public int PageLength;
        public int PageCount;
        public int PageNo;
        public int PrevPageNo;
        public int NextPageNo;
    }
}
