/*
 * Holds an article's data, which here is only its integer ID field.
 */
namespace LordaTor.CMSArticle.DAL.Model
{
    class Article
    {
        public int ID;
    }
}
