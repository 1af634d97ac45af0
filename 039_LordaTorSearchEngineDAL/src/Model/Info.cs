/*
 * Plain data holder pairing a numeric ID with title and content text.
 */
namespace LordaTor.SearchEngine.DAL.Model
{
    public class Info
    {
        public int ID;
        public string Content;
        public string Title;
    }
}
