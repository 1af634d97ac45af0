/*
 * Plain data holder with public fields for a reply's IDs, floor, pass flag and the LowerTitle and
 * LowerContent strings; it has no behavior.
 */
using LordaTor.DBUtility;
using LordaTor.TieBa.DAL.Model;

namespace LordaTor.TieBa.DAL.Model
{
    class Reply
    {
        #region Public fields

        public int BoardID;
        public string LowerContent;
        public int Floor;
        public int ID;
        public bool IsPassed;
        public string LowerTitle;
        public int TopicID;
        public int UserID;

        #endregion
    }
}
