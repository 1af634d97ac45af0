/*
 * Exposes the forum's data-access classes (Topic, Board, BoardManager, BoardMember, Reply,
 * Setting) to callers through static methods. Each method creates a fresh data-access object,
 * forwards its arguments unchanged, and returns that object's DataRow, DataTable, DataPaging,
 * count, id array or flag. Nothing is cached or shared between calls, so calls can come in any
 * order. The one exception is CreateBoardDirectory, which builds an upload folder path from a date
 * and board id and creates it on disk.
 */
using System;
using System.Data;
using LordaTor.IOUtility;
using LordaTor.DrawingUtility;
using LordaTor.TieBa.DAL;

namespace LordaTor.TieBa.BLL
{
    /// <summary>
    /// Holds no fields, so every member is static and independent of the others; adding state here
    /// would make it shared by all callers at once.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Builds a new Topic for this one call and asks it to raise the hit counter of topic id;
        /// any check that the id exists is left to Topic.IncHitCount.
        /// </summary>
        public static void UpdateTopicHitCount(int id)
        {
            Topic topic = new Topic();

            topic.IncHitCount(id);
        }

        /// <summary>
        /// Builds the path physicalApplicationPath + upload\year\month-day\boardID\ and creates
        /// that folder only if it is missing, so calling it again for the same board and date does
        /// nothing. Reading createDate.Value throws InvalidOperationException when createDate is
        /// null, so callers must pass a date. Month and day are not zero-padded: month 3, day 5 and
        /// board 7 give the segment upload\&lt;year&gt;\3-5\7\.
        /// </summary>
        public static void CreateBoardDirectory(string physicalApplicationPath, int boardID, DateTime? createDate)
        {
            string path;
            int year, month, day;

            year = createDate.Value.Year;
            month = createDate.Value.Month;
            day = createDate.Value.Day;

            // physicalApplicationPath is joined without adding a separator, so it must already end
            // with a backslash or the upload folder name runs into the last folder name.
            path = physicalApplicationPath + "upload\\" + year + "\\" + month + "-" + day + "\\" + boardID + "\\";
            // The Directory used here is whichever type the using directives bring into scope; its
            // Exists and Create calls are what touch the file system.
            if (!Directory.Exists(path))
            {
                Directory.Create(path);
            }
        }

        /// <summary>
        /// Always asks Setting for the row with id 1, so the settings are read from that single
        /// row.
        /// </summary>
        public static DataRow GetSetting()
        {
            Setting setting = new Setting();

            return setting.GetRow(1);
        }

        /// <summary>
        /// This overload and the next one differ only in looking a board up by numeric id or by its
        /// name.
        /// </summary>
        public static DataRow GetBoard(int id)
        {
            Board board = new Board();

            return board.GetRow(id);
        }

        public static DataRow GetBoard(string boardName)
        {
            Board board = new Board();

            return board.GetRow(boardName);
        }

        public static DataTable GetOpenedBoardTop(int top)
        {
            Board board = new Board();

            return board.GetOpenedTop(top);
        }

        public static DataTable GetRandomBoardTop(int top)
        {
            Board board = new Board();

            return board.GetRandomTop(top);
        }

        public static DataTable GetRecommendedBoardTop()
        {
            Board board = new Board();

            return board.GetRecommendedTop();
        }

        /// <summary>
        /// Both GetBoardPaging overloads filter on isPassed; the second also passes a keyword.
        /// order is handed to Board as it is, so its accepted values are decided there.
        /// </summary>
        public static DataPaging GetBoardPaging(bool isPassed, string order, int pageSize, int pageNo)
        {
            Board board = new Board();

            return board.GetPaging(isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetBoardPaging(bool isPassed, string keyword, string order, int pageSize, int pageNo)
        {
            Board board = new Board();

            return board.GetPaging(isPassed, keyword, order, pageSize, pageNo);
        }

        /// <summary>
        /// Same pair as GetBoardPaging but calls Board.GetOpenedPaging, so it has no isPassed flag.
        /// </summary>
        public static DataPaging GetOpenedBoardPaging(string order, int pageSize, int pageNo)
        {
            Board board = new Board();

            return board.GetOpenedPaging(order, pageSize, pageNo);
        }

        public static DataPaging GetOpenedBoardPaging(string keyword, string order, int pageSize, int pageNo)
        {
            Board board = new Board();

            return board.GetOpenedPaging(keyword, order, pageSize, pageNo);
        }

        public static DataRow GetBoardManager(int boardID, int userID)
        {
            BoardManager boardManager = new BoardManager();

            return boardManager.GetRow(boardID, userID);
        }

        /// <summary>
        /// The two GetBoardManagerTop overloads are told apart only by how many arguments are
        /// passed. With three, the first int is a board id and top limits the rows. With two, the
        /// first int is a user id.
        /// </summary>
        public static DataTable GetBoardManagerTop(int boardID, bool isPassed, int top)
        {
            BoardManager boardManager = new BoardManager();

            return boardManager.GetTop(boardID, isPassed, top);
        }

        public static DataTable GetBoardManagerTop(int userID, bool isPassed)
        {
            BoardManager boardManager = new BoardManager();

            return boardManager.GetTop(userID, isPassed);
        }

        public static DataPaging GetBoardManagerPaging(int boardID, bool isPassed, string order, int pageSize, int pageNo)
        {
            BoardManager boardManager = new BoardManager();

            return boardManager.GetPaging(boardID, isPassed, order, pageSize, pageNo);
        }

        public static DataRow GetBoardMember(int boardID, int userID)
        {
            BoardMember boardMember = new BoardMember();

            return boardMember.GetRow(boardID, userID);
        }

        /// <summary>
        /// Returns the count from BoardMember as it is; no default or cache is used here.
        /// </summary>
        public static int GetBoardMemberCount(int boardID, bool isPassed)
        {
            BoardMember boardMember = new BoardMember();

            return boardMember.GetCount(boardID, isPassed);
        }

        public static DataPaging GetBoardMemberPaging(int boardID, bool isPassed, string order, int pageSize, int pageNo)
        {
            BoardMember boardMember = new BoardMember();

            return boardMember.GetPaging(boardID, isPassed, order, pageSize, pageNo);
        }

        /// <summary>
        /// Reads through Topic.GetSimpleRow rather than a plain GetRow, so the columns come from
        /// that method.
        /// </summary>
        public static DataRow GetTopic(int id)
        {
            Topic topic = new Topic();

            return topic.GetSimpleRow(id);
        }

        /// <summary>
        /// imageUrlCount is passed through to Topic.GetIndexTop together with the row limit top.
        /// </summary>
        public static DataTable GetIndexTopicTop(int top, int imageUrlCount)
        {
            Topic topic = new Topic();

            return topic.GetIndexTop(top, imageUrlCount);
        }

        public static DataTable GetIndexImageTopicTop(int top)
        {
            Topic topic = new Topic();

            return topic.GetIndexImageTop(top);
        }

        public static DataTable GetRecommendedImageTopicTop(int boardID, int top)
        {
            Topic topic = new Topic();

            return topic.GetRecommendedImageTop(boardID, top);
        }

        public static DataTable GetIndexRecommendedTopicTop(int boardID, int top, int imageUrlCount)
        {
            Topic topic = new Topic();

            return topic.GetIndexRecommendedTop(boardID, top, imageUrlCount);
        }

        public static DataTable GetIndexRecommendedImageTopicTop(int boardID, int top)
        {
            Topic topic = new Topic();

            return topic.GetIndexRecommendedImageTop(boardID, top);
        }

        /// <summary>
        /// Each Get*TopicPaging pair below has one overload without a keyword and one with a
        /// keyword placed after isPassed. All of them forward pageSize and pageNo unchanged.
        /// </summary>
        public static DataPaging GetTopicPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetPaging(boardID, isPassed, pageSize, pageNo);
        }

        public static DataPaging GetTopicPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetPaging(boardID, isPassed, keyword, pageSize, pageNo);
        }

        public static DataPaging GetRecommendedTopicPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetRecommendedPaging(boardID, isPassed, pageSize, pageNo);
        }

        public static DataPaging GetRecommendedTopicPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetRecommendedPaging(boardID, isPassed, keyword, pageSize, pageNo);
        }

        public static DataPaging GetEliteTopicPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetElitePaging(boardID, isPassed, pageSize, pageNo);
        }

        public static DataPaging GetEliteTopicPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetElitePaging(boardID, isPassed, keyword, pageSize, pageNo);
        }

        public static DataPaging GetLinkTopicPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetLinkPaging(boardID, isPassed, pageSize, pageNo);
        }

        public static DataPaging GetLinkTopicPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetLinkPaging(boardID, isPassed, keyword, pageSize, pageNo);
        }

        public static DataPaging GetImageTopicPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetImagePaging(boardID, isPassed, pageSize, pageNo);
        }

        public static DataPaging GetImageTopicPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetImagePaging(boardID, isPassed, keyword, pageSize, pageNo);
        }

        public static DataPaging GetMediaTopicPaging(int boardID, bool isPassed, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetMediaPaging(boardID, isPassed, pageSize, pageNo);
        }

        public static DataPaging GetMediaTopicPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetMediaPaging(boardID, isPassed, keyword, pageSize, pageNo);
        }

        /// <summary>
        /// Pages a user's topics by userID instead of boardID and has no keyword overload.
        /// </summary>
        public static DataPaging GetUserTopicPaging(int userID, bool isPassed, int pageSize, int pageNo)
        {
            Topic topic = new Topic();

            return topic.GetUserPaging(userID, isPassed, pageSize, pageNo);
        }

        /// <summary>
        /// maxID and isPassed are forwarded to Reply.GetCount along with the topic id.
        /// </summary>
        public static int GetReplyCount(int topicID, int maxID, bool isPassed)
        {
            Reply reply = new Reply();

            return reply.GetCount(topicID, maxID, isPassed);
        }

        /// <summary>
        /// The four GetReplyPaging overloads are chosen by the types and order of their arguments.
        /// One is (bool, string, int, int, int) with the user id last. One is (int boardID, bool,
        /// string, int, int). One is (int topicID, bool, int, int). One is (int userID, int, int).
        /// Passing a topic id where a board id was meant picks a different query without any
        /// compile error.
        /// </summary>
        public static DataPaging GetReplyPaging(bool isPassed, string keyword, int pageSize, int pageNo, int userID)
        {
            Reply reply = new Reply();

            return reply.GetPaging(isPassed, keyword, pageSize, pageNo, userID);
        }

        public static DataPaging GetReplyPaging(int boardID, bool isPassed, string keyword, int pageSize, int pageNo)
        {
            Reply reply = new Reply();

            return reply.GetPaging(boardID, isPassed, keyword, pageSize, pageNo);
        }

        public static DataPaging GetReplyPaging(int topicID, bool isPassed, int pageSize, int pageNo)
        {
            Reply reply = new Reply();

            return reply.GetPaging(topicID, isPassed, pageSize, pageNo);
        }

        public static DataPaging GetReplyPaging(int userID, int pageSize, int pageNo)
        {
            Reply reply = new Reply();

            return reply.GetPaging(userID, pageSize, pageNo);
        }

        /// <summary>
        /// Returns the member user ids of one board filtered by isPassed, as an int array from
        /// BoardMember.
        /// </summary>
        public static int[] GetMemberUserIDs(int boardID, bool isPassed)
        {
            BoardMember boardMember = new BoardMember();

            return boardMember.GetUserIDs(boardID, isPassed);
        }

        /// <summary>
        /// Passes the candidate member ids and the board ids to BoardMember.GetIDs and returns its
        /// array. The next two methods do the same with Topic and Reply, so which ids come back is
        /// decided there.
        /// </summary>
        public static int[] GetEnableManageMemberIDs(int[] ids, int[] boardIDs)
        {
            BoardMember boardMember = new BoardMember();

            return boardMember.GetIDs(ids, boardIDs);
        }

        public static int[] GetEnableManageTopicIDs(int[] ids, int[] boardIDs)
        {
            Topic topic = new Topic();

            return topic.GetIDs(ids, boardIDs);
        }

        public static int[] GetEnableManageReplyIDs(int[] ids, int[] boardIDs)
        {
            Reply reply = new Reply();

            return reply.GetIDs(ids, boardIDs);
        }

        /// <summary>
        /// Always passes true as the second argument to BoardManager.GetBoardIDs; only the user id
        /// varies. The resulting board ids are the kind of array the GetEnableManage* and
        /// ExistEnableManage* methods take.
        /// </summary>
        public static int[] GetEnableManageBoardIDs(int userID)
        {
            BoardManager boardManager = new BoardManager();

            return boardManager.GetBoardIDs(userID, true);
        }

        /// <summary>
        /// Forwards a single id and the board ids to BoardMember.Exists. The topic and reply
        /// versions below forward to Topic.Exists and Reply.Exists the same way.
        /// </summary>
        public static bool ExistEnableManageMemberID(int id, int[] boardIDs)
        {
            BoardMember boardMember = new BoardMember();

            return boardMember.Exists(id, boardIDs);
        }

        public static bool ExistEnableManageTopicID(int id, int[] boardIDs)
        {
            Topic topic = new Topic();

            return topic.Exists(id, boardIDs);
        }

        public static bool ExistEnableManageReplyID(int id, int[] boardIDs)
        {
            Reply reply = new Reply();

            return reply.Exists(id, boardIDs);
        }
    }
}
