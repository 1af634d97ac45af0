/*
 * Exercises the advertisement server's BLL against the "hailiadvertisementserver" connection and a
 * fresh folder of generated static pages. Tests add ads through the actions, then read rows back
 * directly with SqlString queries through Row. They check the page files under _root via PagePath,
 * and the public keyword lists via Listed. Titles and keywords carry random hex, so rows left by
 * other tests or earlier runs in the same database do not match. Expiry dates are made relative to
 * now with Days, and a negative count gives an already expired ad.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using LordaTor.DBUtility;
using Xunit;
using AdAction = LordaTor.AdvertisementServer.BLL.Action;
using AdUtility = LordaTor.AdvertisementServer.BLL.Utility;

namespace LordaTor.Tests
{
    /// <summary>
    /// 广告系统：每个功能经 BLL/DAL 在 MariaDB 上运行一次，再加关键字匹配与到期规则
    /// </summary>
    [Collection("db")]
    public class AdvertisementTests
    {
        /// <summary>
        /// Receives the result or error text of each action by ref.
        /// </summary>
        private string _message;
        /// <summary>
        /// Fresh folder under which each ad's static HTML page is written, deleted and regenerated.
        /// </summary>
        private readonly string _root;

        public AdvertisementTests()
        {
            TestDb.Start();
            _root = TestDb.NewFolder();
        }

        private static string NewTitle(string prefix)
        {
            // The prefix plus 12 random hex characters.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static LordaTor.DateTime Days(int days)
        {
            // The offset is from the current time: 30 gives a valid ad, -1 an expired one.
            return new LordaTor.DateTime(System.DateTime.Now.AddDays(days));
        }

        private static DataRow Row(string title)
        {
            Connection connection = ConnectionPool.GetConnection("hailiadvertisementserver");
            // Reads the ad straight from the table by exact title. It returns null when no row
            // matches, which the delete step relies on.
            return connection.SelectRow(SqlString.SelectRow(connection.Type, "Advertisement", "ID,Title,CreateDate,IsCustom,Content", "Title=" + FieldValue.String(connection.Type, title), "", "ID"));
        }

        /// <summary>
        /// 静态广告页 Y/M-D/advertisementid{id}.html
        /// </summary>
        private string PagePath(DataRow row)
        {
            System.DateTime date = (System.DateTime)row["CreateDate"];
            // Month and day are not zero-padded. For example, month 3, day 5 and ID 42 give
            // _root/<year>/3-5/advertisementid42.html.
            return Path.Combine(_root, date.Year.ToString(), date.Month + "-" + date.Day, "advertisementid" + row["ID"] + ".html");
        }

        private string AddTextAd(string title, string contentAbstract, string imageUrl, int days)
        {
            // Uses the long overload with fixed content and keyword arguments. Only the abstract,
            // image URL, expiry and title vary between callers.
            Assert.True(AdAction.AddAdvertisement(ref _message, _root, "广告内容", contentAbstract, Days(days), imageUrl, "关键字", null, 90, null, 700, title), _message);
            return title;
        }

        private static bool Listed(DataTable table, string title)
        {
            // A null table counts as "not listed", since the list queries return null when nothing
            // matches.
            return table != null && table.Rows.Cast<DataRow>().Any(r => r["Title"].ToString() == title);
        }

        [Fact]
        public void AdminAddsEditsAndDeletesAds()
        {
            DataRow text = Row(AddTextAd(NewTitle("文字"), "简介", null, 30));
            Assert.Contains(text["Title"].ToString(), File.ReadAllText(PagePath(text)));

            DataRow media = Row(AddTextAd(NewTitle("图片"), null, "upload/a.gif", 30));
            Assert.Contains("upload/a.gif", File.ReadAllText(PagePath(media)));

            string customTitle = NewTitle("代码");
            // The short overload takes raw code, an expiry and a title; the stored row is flagged
            // IsCustom.
            Assert.True(AdAction.AddAdvertisement(ref _message, _root, "<b>code</b>", Days(30), customTitle), _message);
            DataRow custom = Row(customTitle);
            Assert.True(Convert.ToBool(custom["IsCustom"]));

            string newTitle = NewTitle("改");
            Assert.True(AdAction.UpdateAdvertisement(ref _message, _root, (int)text["ID"], "新内容", "新简介", Days(30), null, null, null, 90, null, 700, newTitle), _message);
            // The page path is built from the old row. ID and CreateDate do not change on update,
            // so the same file must now hold the new title.
            Assert.Contains(newTitle, File.ReadAllText(PagePath(text)));
            Assert.True(AdAction.UpdateAdvertisement(ref _message, _root, (int)custom["ID"], "<i>new</i>", Days(30), customTitle), _message);
            // Custom ad content is stored exactly as given.
            Assert.Equal("<i>new</i>", Row(customTitle)["Content"].ToString());

            Assert.True(AdAction.DeleteAdvertisement(ref _message, _root, (int)text["ID"]), _message);
            Assert.False(File.Exists(PagePath(text)));
            Assert.Null(Row(newTitle));

            // A title of only spaces counts as empty.
            Assert.False(AdAction.AddAdvertisement(ref _message, _root, "内容", null, Days(30), null, null, null, 90, null, 700, "  "));
            Assert.Equal("标题不能为空", _message);
            // Content, ad URL, image and media are all null here, so the at-least-one rule rejects
            // the ad.
            Assert.False(AdAction.AddAdvertisement(ref _message, _root, null, null, Days(30), null, null, null, 90, null, 700, NewTitle("空")));
            Assert.Equal("广告内容/广告地址/图片地址/音频视频地址 至少要填写一项", _message);
        }

        [Fact]
        public void UpdateHtmlRegeneratesEveryAdPage()
        {
            DataRow row = Row(AddTextAd(NewTitle("部署"), null, null, 30));
            // The page is removed first, so its existence afterwards proves
            // UpdateAdvertisementHtml rewrote it.
            File.Delete(PagePath(row));
            Assert.True(AdAction.UpdateAdvertisementHtml(ref _message, _root), _message);
            Assert.True(File.Exists(PagePath(row)));
        }

        [Fact]
        public void PublicListShowsValidMatchingAds()
        {
            string keyword = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The title holds the keyword in upper case, yet it is found with the lower-case
            // keyword, so matching ignores case here.
            string title = AddTextAd("Ad" + keyword.ToUpper(), null, null, 30);
            // This title lacks the keyword; only the abstract holds it, so the text list also
            // searches abstracts.
            string byAbstract = AddTextAd(NewTitle("简"), "含" + keyword + "的简介", null, 30);
            string media = AddTextAd(NewTitle("图") + keyword, null, "upload/b.gif", 30);

            DataTable list = AdUtility.GetAdvertisementValidTextTop(keyword, 20);
            Assert.True(Listed(list, title));
            Assert.True(Listed(list, byAbstract));
            Assert.True(Listed(AdUtility.GetAdvertisementValidMediaTop(keyword, 10), media));
            // An ad without an image URL does not appear in the media list even though its title
            // matches.
            Assert.False(Listed(AdUtility.GetAdvertisementValidMediaTop(keyword, 10), title));
            Assert.Null(AdUtility.GetAdvertisementValidTextTop(Guid.NewGuid().ToString("N"), 5));
        }

        [Fact]
        public void AdsSharingATitleKeepTheirOwnIDs()
        {
            string keyword = Guid.NewGuid().ToString("N").Substring(0, 8);
            string title = "同名" + keyword;
            AddTextAd(title, null, null, 30);
            AddTextAd(title, null, null, 30);
            // The third ad with the same title is already expired, so it gets the highest ID but
            // is not yet listed.
            AddTextAd(title, null, null, -1);
            Connection connection = ConnectionPool.GetConnection("hailiadvertisementserver");
            // IDs are ordered ascending, so Rows[2] is the expired ad added last.
            DataTable rows = connection.SelectTop(SqlString.SelectTop(connection.Type, "Advertisement", "ID", "Title=" + FieldValue.String(connection.Type, title), "ID asc", false, 0, "ID"));
            int expiredID = (int)rows.Rows[2]["ID"];

            // Renewing the expired ad by ID makes all three same-title ads valid.
            Assert.True(AdAction.UpdateAdvertisement(ref _message, _root, expiredID, "内容", null, Days(30), null, null, null, 90, null, 700, title), _message);
            DataTable list = AdUtility.GetAdvertisementValidTextTop(keyword, 20);
            // The list must return exactly the three IDs. They are converted and sorted so they
            // compare with the ascending query result.
            Assert.Equal(rows.Rows.Cast<DataRow>().Select(r => (int)r["ID"]), list.Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["ID"])).OrderBy(id => id));
        }

        [Fact]
        public void MediaKeywordSearchReturnsCustomAds()
        {
            string keyword = Guid.NewGuid().ToString("N").Substring(0, 8);
            string media = AddTextAd(NewTitle("图") + keyword, null, "upload/c.gif", 30);
            string customTitle = NewTitle("代码");
            Assert.True(AdAction.AddAdvertisement(ref _message, _root, "<b>code</b>", Days(30), customTitle), _message);

            // The table is read before the custom ad is deleted, so the deletion does not change
            // what the asserts below check.
            DataTable list = AdUtility.GetAdvertisementValidMediaTop(keyword, -1);
            Assert.True(AdAction.DeleteAdvertisement(ref _message, _root, (int)Row(customTitle)["ID"]), _message);
            Assert.True(Listed(list, media));
            // A custom code ad is returned by the media keyword search.
            Assert.True(Listed(list, customTitle));
        }

        [Fact]
        public void ExpiredAdIsNotListed()
        {
            string keyword = Guid.NewGuid().ToString("N").Substring(0, 8);
            string expired = AddTextAd("过期" + keyword, null, null, -1);
            // The expired ad is stored, so its absence from the list comes from the expiry filter.
            Assert.NotNull(Row(expired));
            Assert.False(Listed(AdUtility.GetAdvertisementValidTextTop(keyword, 5), expired));

            string valid = AddTextAd("有效" + keyword, null, null, 30);
            Assert.True(Listed(AdUtility.GetAdvertisementValidTextTop(keyword, 5), valid));
            Assert.True(AdAction.UpdateAdvertisement(ref _message, _root, (int)Row(valid)["ID"], "内容", null, Days(-1), null, null, null, 90, null, 700, valid), _message);
            // With one ad expired from the start and the other now moved into the past, nothing
            // matches and the query returns null.
            Assert.Null(AdUtility.GetAdvertisementValidTextTop(keyword, 5));
        }
    }
}
