/*
 * Integration tests for the TieBa business layer and some of its web pages, run against the
 * hailitieba database. Helpers create uniquely named boards and topics through TAction and read
 * rows back with SQL built by SqlString. Each test that needs its own user picks a random ID from
 * its own range, so per-user lists from different tests stay apart. Page builds an HttpContext
 * with an in-process session, so page classes can render as a signed-in account, and then clears
 * that context.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using LordaTor.DBUtility;
using Xunit;
using TAction = LordaTor.TieBa.BLL.Action;
using TUtility = LordaTor.TieBa.BLL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// 贴吧：每个功能经 BLL/DAL 在 MariaDB 上运行一次，再加权限范围与计数规则
    /// </summary>
    [Collection("db")]
    public class TieBaTests
    {
        /// <summary>
        /// Receives the error text from the TAction calls through ref; asserts pass it as their
        /// failure message.
        /// </summary>
        private string _message;

        public TieBaTests()
        {
            TestDb.Start();
        }

        private static string NewName(string prefix)
        {
            // Prefix plus ten hex characters from a new GUID, e.g. "吧3f2a9c01b7".
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// 管理员创建的贴吧，返回 ID
        /// </summary>
        private int NewBoard()
        {
            string name = NewName("吧");
            // Created by "admin", so the board is usable right away; user-created boards start
            // unpassed in later tests.
            Assert.True(TAction.AddBoard(ref _message, "admin", name), _message);
            return (int)TUtility.GetBoard(name)["ID"];
        }

        private int NewTopic(int boardID, string title, string imageUrl, int userID)
        {
            Assert.True(TAction.AddTopic(ref _message, userID == 0 ? "127.0.0.1" : "u" + userID, boardID, "正文" + title, imageUrl, null, null, title, userID), _message);
            return (int)Row("Topic", "ID", "Title=" + FieldValue.String(ConnectionType.MySql, title))["ID"];
        }

        private static DataRow Row(string table, string columns, string where)
        {
            Connection connection = ConnectionPool.GetConnection("hailitieba");
            // First matching row ordered by ID, or null when nothing matches.
            return connection.SelectRow(SqlString.SelectRow(connection.Type, table, columns, where, "", "ID"));
        }

        private static bool Contains(DataPaging paging, int id)
        {
            return paging != null && paging.Value.Rows.Cast<DataRow>().Any(r => (int)r["ID"] == id);
        }

        [Fact]
        public void HomeDirectoryAndEnterBoard()
        {
            int boardID = NewBoard();
            DataRow board = TUtility.GetBoard(boardID);
            Assert.True(Contains(TUtility.GetOpenedBoardPaging("ID desc", 10, 1), boardID));
            // Looking up the name in upper case still finds the board, because the hex letters in
            // the name are the only characters that change.
            Assert.Equal(boardID, (int)TUtility.GetBoard(board["BoardName"].ToString().ToUpper())["ID"]);
            // Characters 1–6, the hex right after the one-character prefix, find the board by
            // partial name.
            Assert.True(Contains(TUtility.GetOpenedBoardPaging(board["BoardName"].ToString().Substring(1, 6), "ID desc", 10, 1), boardID));
            Assert.False(TAction.AddBoard(ref _message, "admin", board["BoardName"].ToString()));
            Assert.Contains("已存在", _message);
        }

        [Fact]
        public void PostTopicUpdatesBoardCountersAndKindLists()
        {
            int boardID = NewBoard();
            // A user ID in 900001–999998, so this user's topic list holds only this test's topics.
            int userID = 900000 + new System.Random().Next(1, 99999);
            int topicID = NewTopic(boardID, NewName("图"), "http://127.0.0.1/a.jpg", userID);
            Assert.True(Contains(TUtility.GetTopicPaging(boardID, true, 50, 1), topicID));
            Assert.True(Contains(TUtility.GetImageTopicPaging(boardID, true, 50, 1), topicID));
            Assert.False(Contains(TUtility.GetEliteTopicPaging(boardID, true, 50, 1), topicID));
            Assert.True(TAction.EliteTopic(ref _message, topicID), _message);
            Assert.True(Contains(TUtility.GetEliteTopicPaging(boardID, true, 50, 1), topicID));
            Assert.True(Contains(TUtility.GetUserTopicPaging(userID, true, 50, 1), topicID));
            DataRow board = Row("Board", "TopicCount,ReplyCount", "ID=" + boardID);
            // The new topic counts as one topic and also as one reply, its own first post.
            Assert.Equal(1, (int)board["TopicCount"]);
            Assert.Equal(1, (int)board["ReplyCount"]);
            Assert.False(TAction.AddTopic(ref _message, "x", boardID, "c", null, null, null, "  ", 0));
            Assert.Equal("标题不能为空", _message);
        }

        [Fact]
        public void ReplyUpdatesTopicAndBoardCounters()
        {
            int boardID = NewBoard();
            int topicID = NewTopic(boardID, NewName("贴"), null, 0);
            // Reply by user 77 becomes floor 2 of the topic.
            Assert.True(TAction.AddReply(ref _message, "回复者", "第二楼", null, null, null, topicID, 77), _message);
            TUtility.UpdateTopicHitCount(topicID);
            DataPaging replies = TUtility.GetReplyPaging(topicID, true, 30, 1);
            // Two rows: the opening post at floor 1 and the reply at floor 2.
            Assert.Equal(2, replies.RowsCount);
            Assert.Equal(2, (int)replies.Value.Rows[1]["Floor"]);
            DataRow topic = Row("Topic", "ReplyCount,HitCount,LastReplyAuthor,LastReplyUserID", "ID=" + topicID);
            // The topic counts one reply, while the board's ReplyCount is 2 because it includes
            // the opening post.
            Assert.Equal(1, (int)topic["ReplyCount"]);
            Assert.Equal(1, (int)topic["HitCount"]);
            Assert.Equal("回复者", topic["LastReplyAuthor"]);
            Assert.Equal(2, (int)Row("Board", "ReplyCount", "ID=" + boardID)["ReplyCount"]);
            // Whitespace-only content is refused and the reply count stays at 2.
            Assert.False(TAction.AddReply(ref _message, "回复者", " ", "", "", "", topicID, 77));
            Assert.Equal(2, TUtility.GetReplyPaging(topicID, true, 30, 1).RowsCount);
        }

        [Fact]
        public void SearchRepliesInBoardAndSiteWide()
        {
            int boardID = NewBoard();
            int otherBoardID = NewBoard();
            string keyword = NewName("kw");
            int topicID = NewTopic(boardID, NewName("贴"), null, 0);
            // The reply holds the keyword in upper case, while searches use the lower-case form
            // and still find it.
            Assert.True(TAction.AddReply(ref _message, "a", "含有 " + keyword.ToUpper() + " 的回复", null, null, null, topicID, 0), _message);
            Assert.Equal(1, TUtility.GetReplyPaging(boardID, true, keyword, 30, 1).RowsCount);
            // The other board has no matching reply, so its paging is null.
            Assert.Null(TUtility.GetReplyPaging(otherBoardID, true, keyword, 30, 1));
            Assert.Equal(1, TUtility.GetReplyPaging(true, keyword, 30, 1, 0).RowsCount);
        }

        [Fact]
        public void ApplyBoardMembershipAndManagementThenApprove()
        {
            string name = NewName("申");
            int userID = 800000 + new System.Random().Next(1, 99999);
            // A board created by a user starts unpassed and stays off the open list until
            // PassBoard.
            Assert.True(TAction.AddBoard(ref _message, "user", name, userID), _message);
            DataRow board = TUtility.GetBoard(name);
            int boardID = (int)board["ID"];
            Assert.False((bool)LordaTor.Convert.ToBool(board["IsPassed"]));
            Assert.False(Contains(TUtility.GetOpenedBoardPaging("ID desc", 10, 1), boardID));
            Assert.True(TAction.PassBoard(ref _message, boardID), _message);
            Assert.True(LordaTor.Convert.ToBool(TUtility.GetBoard(boardID)["IsPassed"]));

            Assert.True(TAction.ApplyBoardMember(ref _message, boardID, "加入", userID, "user"), _message);
            // Membership starts as an unpassed application and becomes passed after
            // PassBoardMember.
            Assert.False(LordaTor.Convert.ToBool(TUtility.GetBoardMember(boardID, userID)["IsPassed"]));
            Assert.True(TAction.PassBoardMember(ref _message, (int)TUtility.GetBoardMember(boardID, userID)["ID"]), _message);
            Assert.True(LordaTor.Convert.ToBool(TUtility.GetBoardMember(boardID, userID)["IsPassed"]));

            Assert.True(TAction.ApplyBoardManager(ref _message, boardID, "管理", userID, "user"), _message);
            // A pending manager application grants nothing: the list of manageable boards is null
            // until the application is passed.
            Assert.Null(TUtility.GetEnableManageBoardIDs(userID));
            Assert.True(TAction.PassBoardManager(ref _message, (int)TUtility.GetBoardManager(boardID, userID)["ID"]), _message);
            Assert.Contains(boardID, TUtility.GetEnableManageBoardIDs(userID));
        }

        [Fact]
        public void BoardFilesUploadListDelete()
        {
            string root = TestDb.NewFolder();
            int boardID = NewBoard();
            Assert.True(TAction.UploadBoardFile(ref _message, root, boardID, "", "a.txt", true, false, new MemoryStream(Encoding.UTF8.GetBytes("hello"))), _message);
            // The upload lands somewhere under root, so it is found by a recursive search and the
            // path is kept for the delete check.
            string[] files = System.IO.Directory.GetFiles(root, "a.txt", SearchOption.AllDirectories);
            Assert.Single(files);
            // An .exe upload is refused with the wrong-file-type message.
            Assert.False(TAction.UploadBoardFile(ref _message, root, boardID, "", "a.exe", true, false, new MemoryStream(new byte[] { 1 })));
            Assert.Equal("上传失败,请选择类型正确的文件", _message);
            Assert.True(TAction.DeleteBoardFile(ref _message, root, boardID, "", new string[] { "a.txt" }), _message);
            Assert.False(System.IO.File.Exists(files[0]));
        }

        [Fact]
        public void BoardManagerScopeAndTopicReview()
        {
            int boardID = NewBoard();
            int otherBoardID = NewBoard();
            int managerID = 700000 + new System.Random().Next(1, 99999);
            Assert.True(TAction.AddBoardManager(ref _message, boardID, managerID, "manager"), _message);
            // With topic review on, a guest topic stays hidden until it is passed, while the
            // manager's own topic is listed at once.
            Assert.True(TAction.OpenBoardCheckTopic(ref _message, boardID), _message);
            int[] managed = TUtility.GetEnableManageBoardIDs(managerID);
            Assert.Equal(new[] { boardID }, managed);

            int pendingID = NewTopic(boardID, NewName("待"), null, 0);
            int managerTopicID = NewTopic(boardID, NewName("主"), null, managerID);
            int otherID = NewTopic(otherBoardID, NewName("他"), null, 0);
            Assert.False(Contains(TUtility.GetTopicPaging(boardID, true, 50, 1), pendingID));
            Assert.True(Contains(TUtility.GetTopicPaging(boardID, true, 50, 1), managerTopicID));

            // GetEnableManageTopicIDs keeps only topics on the managed boards: here the pending
            // topic and not the one on the other board.
            Assert.Equal(new[] { pendingID }, TUtility.GetEnableManageTopicIDs(new[] { pendingID, otherID }, managed));
            Assert.False(TUtility.ExistEnableManageTopicID(otherID, managed));
            Assert.True(TAction.PassTopic(ref _message, pendingID), _message);
            Assert.True(Contains(TUtility.GetTopicPaging(boardID, true, 50, 1), pendingID));
            // After the pass the board counts two topics: the manager's topic and the newly
            // approved one.
            Assert.Equal(2, (int)Row("Board", "TopicCount", "ID=" + boardID)["TopicCount"]);
        }

        [Fact]
        public void SiteAdminCuratesBoardsAndSettings()
        {
            int boardID = NewBoard();
            Assert.True(TAction.RecommendBoard(ref _message, boardID), _message);
            Assert.Contains(TUtility.GetRecommendedBoardTop().Rows.Cast<DataRow>(), r => (int)r["ID"] == boardID);
            // Closing guest posting leaves user posting enabled.
            Assert.True(TAction.CloseBoardGuestAddTopic(ref _message, boardID), _message);
            Assert.False(LordaTor.Convert.ToBool(TUtility.GetBoard(boardID)["EnableGuestAddTopic"]));
            Assert.True(LordaTor.Convert.ToBool(TUtility.GetBoard(boardID)["EnableUserAddTopic"]));
            Assert.True(TAction.CloseBoard(ref _message, boardID), _message);
            Assert.False(Contains(TUtility.GetOpenedBoardPaging("ID desc", 10, 1), boardID));
            // A topic is added to the closed board before the delete, so DeleteBoard can be seen
            // to remove the board's topics too.
            int topicID = NewTopic(boardID, NewName("删"), null, 0);
            Assert.True(TAction.DeleteBoard(ref _message, boardID), _message);
            Assert.Null(TUtility.GetBoard(boardID));
            Assert.Null(Row("Topic", "ID", "ID=" + topicID));

            DataRow setting = TUtility.GetSetting();
            string siteName = setting["SiteName"].ToString();
            // Passing false closes the site with the given reason; the existing site name is sent
            // back unchanged so the settings stay valid.
            Assert.True(TAction.UpdateSetting(ref _message, TestDb.NewFolder(), "", 100, "维护中", "", "", true, true, "", false, "", null, 1024, 10240, 1024, siteName, siteName, ""), _message);
            Assert.False(LordaTor.Convert.ToBool(TUtility.GetSetting()["IsOpened"]));
            Assert.Equal("维护中", TUtility.GetSetting()["CloseReason"]);
            // A whitespace-only site name is refused; the next call reopens the site.
            Assert.False(TAction.UpdateSetting(ref _message, TestDb.NewFolder(), "", 100, "", "", "", true, true, "", true, "", null, 1024, 10240, 1024, " ", "", ""));
            Assert.True(TAction.UpdateSetting(ref _message, TestDb.NewFolder(), "", 100, "", "", "", true, true, "", true, "", null, 1024, 10240, 1024, siteName, siteName, ""), _message);
        }

        [Fact]
        public void ClosedBoardStaysOffOpenAndRecommendedListsUntilOpened()
        {
            string name = NewName("关");
            // A user-created board is closed, recommended and passed, and must still stay off the
            // open and recommended lists while closed.
            Assert.True(TAction.AddBoard(ref _message, "user", name, 600001), _message);
            int boardID = (int)TUtility.GetBoard(name)["ID"];
            Assert.True(TAction.CloseBoard(ref _message, boardID), _message);
            Assert.True(TAction.RecommendBoard(ref _message, boardID), _message);
            Assert.True(TAction.PassBoard(ref _message, boardID), _message);
            Assert.False(Contains(TUtility.GetOpenedBoardPaging("ID desc", 10, 1), boardID));
            DataTable recommended = TUtility.GetRecommendedBoardTop();
            // GetRecommendedBoardTop may return null when no board qualifies, so both null and a
            // list without this board are accepted.
            Assert.True(recommended == null || !recommended.Rows.Cast<DataRow>().Any(r => (int)r["ID"] == boardID));
            Assert.True(TAction.OpenBoard(ref _message, boardID), _message);
            Assert.True(Contains(TUtility.GetOpenedBoardPaging("ID desc", 10, 1), boardID));
            Assert.Contains(TUtility.GetRecommendedBoardTop().Rows.Cast<DataRow>(), r => (int)r["ID"] == boardID);
        }

        [Fact]
        public void RejectedReplyLeavesTheTopicsPendingList()
        {
            int boardID = NewBoard();
            // With reply review on, the new reply waits for approval.
            Assert.True(TAction.OpenBoardCheckReply(ref _message, boardID), _message);
            int topicID = NewTopic(boardID, NewName("审"), null, 0);
            Assert.True(TAction.AddReply(ref _message, "a", "待审回复", null, null, null, topicID, 0), _message);
            // With the flag false, the paging lists the one reply awaiting review; after
            // UnPassReply the same call returns null.
            Assert.Equal(1, TUtility.GetReplyPaging(topicID, false, 30, 1).RowsCount);
            Assert.True(TAction.UnPassReply(ref _message, (int)Row("Reply", "ID", "TopicID=" + topicID + " and Floor=2")["ID"]), _message);
            Assert.Null(TUtility.GetReplyPaging(topicID, false, 30, 1));
        }

        /// <summary>
        /// 吧主审核会员申请页(user/checkboardmember.ashx?id=)只显示本吧申请的附言
        /// </summary>
        [Fact]
        public void ManagerReadsApplicationTextOfOwnBoardsOnly()
        {
            int boardID = NewBoard();
            int otherBoardID = NewBoard();
            // The manager's ID comes from 600001–699998; managerID + 1 is the applicant, who
            // applies to both boards.
            int managerID = 600000 + new System.Random().Next(1, 99999);
            Assert.True(TAction.AddBoardManager(ref _message, boardID, managerID, "manager"), _message);
            Assert.True(TAction.ApplyBoardMember(ref _message, boardID, "本吧的申请附言", managerID + 1, "user"), _message);
            Assert.True(TAction.ApplyBoardMember(ref _message, otherBoardID, "他吧的申请附言", managerID + 1, "user"), _message);
            // Renders the member-review page as the manager, signed in through the
            // "userserveraccountid" session key, for the given application ID.
            Func<int, string> detail = id => Page("userserveraccountid", managerID, () =>
            {
                using (LordaTor.TieBa.Web.user.checkboardmember page = new LordaTor.TieBa.Web.user.checkboardmember(TestDb.Root, ""))
                {
                    page.QueryStringid = id.ToString();
                    return page.GenerateActivePage().ToString();
                }
            });
            Assert.Contains("本吧的申请附言", detail((int)TUtility.GetBoardMember(boardID, managerID + 1)["ID"]));
            // The application to a board the manager does not run must not reveal its text.
            Assert.DoesNotContain("他吧的申请附言", detail((int)TUtility.GetBoardMember(otherBoardID, managerID + 1)["ID"]));
        }

        /// <summary>
        /// 后台权限设置页:吧名带撇号时,打开主题对话框的脚本字符串仍然完整
        /// </summary>
        [Fact]
        public void AdminBoardListKeepsApostropheOfBoardNameInsideScriptString()
        {
            // With an empty prefix the name is bare hex, so the keyword below matches only this
            // board.
            string key = NewName("");
            Assert.True(TAction.AddBoard(ref _message, "admin", "Bob's " + key), _message);
            int boardID = (int)TUtility.GetBoard("Bob's " + key)["ID"];
            NewTopic(boardID, NewName("题"), null, 0);
            string html = Page("adminserveraccountid", 10002, () =>
            {
                using (LordaTor.TieBa.Web.admin.listboard page = new LordaTor.TieBa.Web.admin.listboard(TestDb.Root, ""))
                {
                    page.QueryStringkeyword = key;
                    return page.GenerateActivePage().ToString();
                }
            });
            // 浏览器先解开属性里的 HTML 编码,再运行脚本
            html = System.Web.HttpUtility.HtmlDecode(html);
            // The dialog call must open with the board ID and a quoted argument, and the raw name
            // must not appear unescaped inside single quotes.
            Assert.Contains("ListTopic(" + boardID + ",'", html);
            Assert.DoesNotContain(",'Bob's " + key + "'", html);
        }

        /// <summary>
        /// 以已登录的会话生成一个贴吧页面
        /// </summary>
        private static string Page(string sessionName, int accountID, Func<string> generate)
        {
            // The response writes to a StringWriter, so pages render without a server.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tieba/page.ashx", ""), new System.Web.HttpResponse(new StringWriter()));
            try
            {
                // Attaches an in-process session, so pages can read Session.
                System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(System.Web.HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("tieba", new System.Web.SessionState.SessionStateItemCollection(), new System.Web.HttpStaticObjectsCollection(), 20, true, System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
                // Storing the account ID under the session key counts as signed in for the page.
                System.Web.HttpContext.Current.Session[sessionName] = accountID;
                // Base URLs the pages read from Application.
                System.Web.HttpContext.Current.Application["htiebaurl"] = "http://127.0.0.1/tieba/";
                System.Web.HttpContext.Current.Application["htiebaadminurl"] = "http://127.0.0.1/tieba/admin/";
                return generate();
            }
            finally
            {
                // Cleared in finally, so no later test sees this context.
                System.Web.HttpContext.Current = null;
            }
        }

        [Fact]
        public void SignedOutApplySubmitShowsLoginPrompt()
        {
            int boardID = NewBoard();
            // Points at the TieBa web folder relative to the test output, where these pages expect
            // their files.
            string root = TestDb.Root + "../../046_LordaTorTieBaWeb/web/";
            foreach (string page in new[] { "applyboardmanager", "applyboardmember" })
            {
                StringWriter output = new StringWriter();
                // The query string carries the board ID and the submit action, and the session
                // holds no account, so the submitted application must show the login prompt.
                System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest(page + ".ashx", "http://127.0.0.1/tieba/" + page + ".ashx", "boardid=" + boardID + "&_action=" + page), new System.Web.HttpResponse(output));
                System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(System.Web.HttpContext.Current, new System.Web.SessionState.HttpSessionStateContainer("s", new System.Web.SessionState.SessionStateItemCollection(), new System.Web.HttpStaticObjectsCollection(), 20, true, System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
                string html = page == "applyboardmanager"
                    ? new LordaTor.TieBa.Web.applyboardmanager(root, "") { QueryStringboardid = boardID.ToString(), QueryString_action = page, Formcontent = new[] { "申请" } }.GenerateActivePage().ToString()
                    : new LordaTor.TieBa.Web.applyboardmember(root, "") { QueryStringboardid = boardID.ToString(), QueryString_action = page, Formcontent = new[] { "申请" } }.GenerateActivePage().ToString();
                System.Web.HttpContext.Current = null;
                Assert.Contains("您需要先登录", html);
            }
        }

        [Fact]
        public void EliteTopicAwaitingReviewIsListedOnlyOncePassed()
        {
            int boardID = NewBoard();
            Assert.True(TAction.OpenBoardCheckTopic(ref _message, boardID), _message);
            int topicID = NewTopic(boardID, NewName("精"), null, 0);
            // Marked elite while still awaiting review, so the topic stays off the elite list
            // until PassTopic.
            Assert.True(TAction.EliteTopic(ref _message, topicID), _message);
            Assert.False(Contains(TUtility.GetEliteTopicPaging(boardID, true, 50, 1), topicID));
            Assert.True(TAction.PassTopic(ref _message, topicID), _message);
            Assert.True(LordaTor.Convert.ToBool(Row("Topic", "IsPassed", "ID=" + topicID)["IsPassed"]));
            Assert.True(Contains(TUtility.GetEliteTopicPaging(boardID, true, 50, 1), topicID));
        }

        [Fact]
        public void UnPassedTopicLeavesBoardAndUserLists()
        {
            int boardID = NewBoard();
            Assert.True(TAction.OpenBoardCheckTopic(ref _message, boardID), _message);
            int userID = 500000 + new System.Random().Next(1, 99999);
            // One topic carries an image and the other gets pinned on the board, so hiding can be
            // checked on the image, elite and pinned paths.
            int topicID = NewTopic(boardID, NewName("撤"), "http://127.0.0.1/a.jpg", userID);
            int pinnedID = NewTopic(boardID, NewName("撤"), null, userID);
            Assert.True(TAction.PassTopic(ref _message, new[] { topicID, pinnedID }), _message);
            Assert.True(TAction.EliteTopic(ref _message, topicID), _message);
            Assert.True(TAction.SetTopicBoardTopNumber(ref _message, pinnedID), _message);
            Assert.True(Contains(TUtility.GetTopicPaging(boardID, true, 50, 1), pinnedID));
            LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
            // Both the single and the array form of UpdateIsPassed return 1, the number of rows
            // changed.
            Assert.Equal(1, topic.UpdateIsPassed(topicID, false));
            Assert.Equal(1, topic.UpdateIsPassed(new[] { pinnedID }, false));
            foreach (int id in new[] { topicID, pinnedID })
            {
                Assert.False(Contains(TUtility.GetTopicPaging(boardID, true, 50, 1), id));
                Assert.False(Contains(TUtility.GetUserTopicPaging(userID, true, 50, 1), id));
            }
            Assert.False(Contains(TUtility.GetEliteTopicPaging(boardID, true, 50, 1), topicID));
            Assert.False(Contains(TUtility.GetImageTopicPaging(boardID, true, 50, 1), topicID));
            // Passing again brings both topics back onto the board and user lists.
            Assert.True(TAction.PassTopic(ref _message, new[] { topicID, pinnedID }), _message);
            Assert.True(Contains(TUtility.GetTopicPaging(boardID, true, 50, 1), topicID));
            Assert.True(Contains(TUtility.GetUserTopicPaging(userID, true, 50, 1), pinnedID));
        }

        [Fact]
        public void FlagsSetWhileAwaitingReviewShowOnlyOncePassed()
        {
            int boardID = NewBoard();
            Assert.True(TAction.OpenBoardCheckTopic(ref _message, boardID), _message);
            int topicID = NewTopic(boardID, NewName("链"), null, 0);
            LordaTor.TieBa.DAL.Topic topic = new LordaTor.TieBa.DAL.Topic();
            // Link and image flags set through the DAL while the topic is pending must not list it
            // yet.
            topic.UpdateContainLinkUrl(topicID, true);
            topic.UpdateImageUrl(topicID, "http://127.0.0.1/a.jpg");
            Assert.False(Contains(TUtility.GetLinkTopicPaging(boardID, true, 50, 1), topicID));
            Assert.False(Contains(TUtility.GetImageTopicPaging(boardID, true, 50, 1), topicID));
            // A plain pending topic is passed in the same call as the flagged one.
            int plainID = NewTopic(boardID, NewName("链"), null, 0);
            Assert.True(TAction.SetTopicBoardTopNumber(ref _message, topicID), _message);
            Assert.True(TAction.SetTopicTopNumber(ref _message, topicID), _message);
            Assert.True(TAction.PassTopic(ref _message, new[] { plainID, topicID }), _message);
            Assert.True(Contains(TUtility.GetLinkTopicPaging(boardID, true, 50, 1), topicID));
            Assert.True(Contains(TUtility.GetImageTopicPaging(boardID, true, 50, 1), topicID));
            // The pinned topic is first on the board list after passing.
            Assert.Equal(topicID, (int)TUtility.GetTopicPaging(boardID, true, 50, 1).Value.Rows[0]["ID"]);
            Assert.Contains(TUtility.GetIndexTopicTop(0, 0).Rows.Cast<DataRow>(), r => (int)r["ID"] == topicID);
        }
    }
}
