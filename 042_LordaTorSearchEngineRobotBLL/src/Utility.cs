/*
 * Crawls configured listing pages, pulls article links and fields out of them with per-source
 * regular expressions, and stores new items through the Info data layer. It also keeps a running
 * HTML-style log in Message. CollectInfos reads the open sources for the current CityID and
 * ProvinceID and calls CollectInfo for each row. It then deletes items older than each source's
 * ValidityDays, and in its finally block recycles the transaction, reloads _info and clears
 * IsCollecting. CollectInfo resolves the page-number template and the text encoding, walks the
 * listing pages, and passes each absolute link to one of two AddInfo overloads: one stores fields
 * matched on the listing page, the other fetches the article through GetHtmlInfo. _blackList and
 * _info are assigned only in CollectInfos, so the other methods depend on it having run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LordaTor.NetUtility;
using System.Text.RegularExpressions;
using System.Data;
using System.Web;
using LordaTor.SearchEngine.DAL;
using LordaTor.DBUtility;

namespace LordaTor.SearchEngineRobot.BLL
{
    using DateTime = System.DateTime;
    using Convert = System.Convert;

    public class Utility
    {
        /// <summary>
        /// Link blacklist, rebuilt for the current TransactionID at the start of each run; both
        /// AddInfo overloads check it before storing anything.
        /// </summary>
        private static BlackList _blackList;
        /// <summary>
        /// Data-layer object used for existence checks, inserts and expiry deletes, and reloaded
        /// when a run ends.
        /// </summary>
        private static Info _info;
        /// <summary>
        /// Only cleared here, in the finally of CollectInfos; this class never sets it to true.
        /// </summary>
        public static bool IsCollecting = false;
        /// <summary>
        /// Transaction key given to both data objects and released by RecycleTransaction at the end
        /// of a run.
        /// </summary>
        public static int TransactionID = 0;
        /// <summary>
        /// Province and city filters that CollectInfos passes to GetOpenedTop; both start at zero.
        /// </summary>
        public static byte ProvinceID = 0;
        public static short CityID = 0;
        /// <summary>
        /// Shared log, never cleared here. Author names are wrapped in "||" so that Text.Contains
        /// checks can keep each source from being reported more than once.
        /// </summary>
        public static StringBuilder Message = new StringBuilder();

        /// <summary>
        /// Downloads one article and fills only those ref values that are still empty, using the
        /// first match of each pattern. Values already found on the listing page are kept. The
        /// method returns early, leaving the later fields untouched, when the download is empty or
        /// a date pattern is set but finds nothing.
        /// </summary>
        internal static void GetHtmlInfo(ref string content, ref DateTime? createDate, ref string imageUrl, ref string title
            , string author, Encoding encoding, string linkUrl, int timeout
            , string contentRegex, string createDateRegex, string imageUrlRegex, string titleRegex)
        {
            string html = Http.Request(linkUrl, timeout, encoding);
            if (string.IsNullOrEmpty(html))
                return;

            Regex r = null;
            MatchCollection mc = null;

            if (string.IsNullOrEmpty(content))
            {
                // Singleline lets "." cross newlines, so one pattern can capture a whole
                // multi-line block.
                r = new Regex(contentRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mc = r.Matches(html);
                if (mc.Count >= 1)
                {
                    // Entities are decoded first, then any leftover "&nbsp" text becomes a space,
                    // and only after that are the tags stripped and the result trimmed.
                    content = HttpUtility.HtmlDecode(mc[0].Value);
                    content = Regex.Replace(content, @"&nbsp", @" ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    content = Text.HtmlToText(content).Trim();
                }
            }

            if (createDate == null && !string.IsNullOrEmpty(createDateRegex))
            {
                r = new Regex(createDateRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mc = r.Matches(html);
                if (mc.Count >= 1)
                {
                    string dateText = mc[0].Value;
                    // Normalises separators for DateTime.Parse. For example, "05月06日" becomes
                    // "05-06-" after the "月" step and then "05-06 " after the "日" step. That
                    // splits into two parts, so the current year is put in front.
                    dateText = dateText.Replace("/","-").Replace(".","-");
                    dateText = dateText.Replace("年","-").Replace("月","-").Replace("日 ","日").Replace("日"," ");
                    dateText = dateText.Replace("&nbsp;", " ");
                    dateText = dateText.Replace(",", " ");

                    if (dateText.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries).Length == 2)
                        dateText = DateTime.Now.Year + "-" + dateText;

                    // DateTime.Parse throws on text it cannot read; the exception leaves this
                    // method and is caught by AddInfo, which returns true.
                    createDate = DateTime.Parse(dateText);
                    DateTime? now = new DateTime?(DateTime.Now);
                    // A date later than now is taken to belong to the previous year: the year
                    // drops by one and month, day and time are kept. This covers a yearless date
                    // that got the current year prepended.
                    if (createDate > now)
                        createDate = new DateTime(now.Value.Year - 1, createDate.Value.Month, createDate.Value.Day, createDate.Value.Hour, createDate.Value.Minute, createDate.Value.Second);
                }
                else
                {
                    // The log entry is written once per author, and the return skips image and
                    // title extraction for this article.
                    if(!Text.Contains(Message.ToString()
                        ,"||" + author + "||"))
                        Message.Append("<br/>时间匹配错误||" + author + "||(" + linkUrl + ")<br/>");

                    return;
                }
            }

            if (string.IsNullOrEmpty(imageUrl))
            {
                // Unlike the content and title patterns, the image pattern is optional and is
                // checked for emptiness before use.
                if (!string.IsNullOrEmpty(imageUrlRegex))
                {
                    r = new Regex(imageUrlRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    mc = r.Matches(html);
                    if (mc.Count >= 1)
                    {
                        // After HtmlDecode, a double-encoded "&amp;amp;" is left as "&amp;", and
                        // the Replace reduces it to "&".
                        imageUrl = HttpUtility.HtmlDecode(mc[0].Value).Trim().Replace("&amp;","&");
                    }
                }
            }

            if (string.IsNullOrEmpty(title))
            {
                // The title pattern is compiled without an emptiness check, so every source needs
                // one.
                r = new Regex(titleRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mc = r.Matches(html);
                if (mc.Count >= 1)
                {
                    title = HttpUtility.HtmlDecode(mc[0].Value).Trim();
                }
                else if (!Text.Contains(Message.ToString()
                        , "||" + author + "||"))
                    Message.Append("<br/>标题匹配错误||" + author + "||(" + linkUrl + ")<br/>");
            }
        }

        /// <summary>
        /// Runs one full collection pass. First it collects every source, then it expires old items
        /// per source, and finally it cleans up whether or not anything failed.
        /// </summary>
        public static void CollectInfos()
        {
            // Both objects are bound to the current TransactionID, and every later AddInfo,
            // InsertInfo and DeleteBefore call uses them.
            _blackList = new BlackList(TransactionID);
            _info = new Info(TransactionID);

            DataTable dt = null;

            try
            {
                DAL.InfoSource infoSource = new LordaTor.SearchEngineRobot.DAL.InfoSource();
                // Each row needs the columns read below; a missing or non-numeric value throws
                // inside that row's try and is logged against that row.
                dt = infoSource.GetOpenedTop(CityID, ProvinceID);
                // Releases this thread's connections right after the read; the finally block does
                // it again after the writes.
                ConnectionPool.RecycleCurentThreadConnections();
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each source has its own try, so one failing source is logged with its
                        // author and URL and the loop moves on.
                        try
                        {
                            CollectInfo(dt.Rows[i]["Author"].ToString()
                            , Convert.ToInt16(dt.Rows[i]["CityID"])
                            , dt.Rows[i]["ContentRegex"].ToString()
                            , dt.Rows[i]["CreateDateRegex"].ToString()
                            , dt.Rows[i]["ImageUrlRegex"].ToString()
                            , dt.Rows[i]["LinkUrl"].ToString()
                            , dt.Rows[i]["LinkUrlRegex"].ToString()
                            , Convert.ToInt32(dt.Rows[i]["MaxSearchPageCount"])
                            , Convert.ToInt32(dt.Rows[i]["MinSearchPageCount"])
                            , dt.Rows[i]["PageCountRegex"].ToString()
                            , Convert.ToByte(dt.Rows[i]["ProvinceID"])
                            , Convert.ToInt32(dt.Rows[i]["Timeout"])
                            , dt.Rows[i]["TitleRegex"].ToString()
                            , Convert.ToInt32(dt.Rows[i]["ValidityDays"]));
                        }
                        catch (Exception ex)
                        {
                            Message.Append(dt.Rows[i]["Author"].ToString() + "(" + dt.Rows[i]["LinkUrl"].ToString() + "):" + ex.Message + "<br/>");
                        }
                    }

                    // Expiry runs only after all sources are collected, and only for sources with
                    // a date pattern and ValidityDays above zero. For example, ValidityDays 30
                    // deletes that author's items in that city and province created more than 30
                    // days before now.
                    string createDateRegex = null;
                    int validityDays = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            createDateRegex = dt.Rows[i]["CreateDateRegex"].ToString();
                            validityDays = Convert.ToInt32(dt.Rows[i]["ValidityDays"]);
                            if (!string.IsNullOrEmpty(createDateRegex) && validityDays > 0)
                            {
                                DateTime? dtValidity = new DateTime?(DateTime.Now.AddDays(-validityDays));
                                _info.DeleteBefore(dt.Rows[i]["Author"].ToString()
                                , new LordaTor.DateTime(dtValidity.Value), Convert.ToInt16(dt.Rows[i]["CityID"]), Convert.ToByte(dt.Rows[i]["ProvinceID"]));
                            }
                        }
                        catch (Exception ex)
                        {
                            Message.Append(dt.Rows[i]["Author"].ToString() + "(" + dt.Rows[i]["LinkUrl"].ToString() + "):" + ex.Message + "<br/>");
                        }
                    }
                    // dt is set to null so the finally block does not dispose it a second time.
                    dt.Dispose();
                    dt = null;
                }

                // The completion note is appended even when some sources logged errors along the
                // way.
                Message.Append("采集数据完毕");
            }
            catch (Exception ex)
            {
                Message.Append("采集数据中断" + ex.Message);
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                }

                // This cleanup runs even when the run is cut short: the transaction is released,
                // the info cache reloaded, connections recycled, and the flag cleared so a new run
                // can start.
                Utilty.RecycleTransaction(TransactionID);
                _info.ReLoad();
                ConnectionPool.RecycleCurentThreadConnections();
                IsCollecting = false;
            }
        }

        /// <summary>
        /// Crawls one source. It fetches the first listing page, detects its charset, and decides
        /// how relative links become absolute. It then walks pages from pageGap to the page limit,
        /// sending each link to AddInfo. The crawl stops early on an empty page, too many rejected
        /// links, or a missing date.
        /// </summary>
        internal static void CollectInfo(string author, short cityID, string contentRegex, string createDateRegex, string imageUrlRegex, string linkUrl, string linkUrlRegex, int maxSearchPageCount, int minSearchPageCount, string pageCountRegex, byte provinceID, int timeout, string titleRegex, int validityDays)
        {
            string baseUrl = null;
            string html = null;
            string htmlBaseUrl = null;
            // pageGap is the first page index (1, or 0 for zero-based or stepped templates), and
            // the loop reuses the already-fetched html for that index. linkUrlGap, when non-zero,
            // multiplies the index to form the page number put into the URL.
            int pageGap = 1;
                 //页数间隔
            int linkUrlGap = 0;
                //超链接间隔

            Encoding encoding = Encoding.UTF8;
            // A URL suffix chooses the encoding; without one, UTF-8 is used and may be replaced
            // later by charset detection.
            if (linkUrl.EndsWith("gb2312"))
                encoding = Encoding.GetEncoding("GB2312");
            else if (linkUrl.EndsWith("gbk"))
                encoding = Encoding.GetEncoding("GBK");

            //移除新闻
            Regex r = new Regex(@"\{\$remove(\S*?)\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // A "{$remove…}" marker is removed from the URL template. Its captured text, if any,
            // is then deleted from the template to form the first page's URL.
            MatchCollection mc = r.Matches(linkUrl);
            if(mc.Count>0) {
                string removeExpr = mc[0].Groups[1].Value;
                linkUrl = linkUrl.Replace(mc[0].Value, "");
                if (string.IsNullOrEmpty(removeExpr)) {
                    htmlBaseUrl = linkUrl.TrimEnd('/');
                    htmlBaseUrl = htmlBaseUrl.Substring(0, htmlBaseUrl.LastIndexOf('/') + 1);
                }
                else {
                    htmlBaseUrl = linkUrl.Replace(removeExpr, "");
                }

                // In the marker branch, the first page is always htmlBaseUrl; the placeholder is
                // only rewritten to "{$no}" for the later pages.
                if (Text.Contains(linkUrl,"{$no0}")) {//新闻分页索引起始为0
                    pageGap = 0;
                    linkUrl = linkUrl.Replace("{$no0}", "{$no}");
                    html = Http.Request(htmlBaseUrl, timeout, encoding);
                }
                else if (Text.Contains(linkUrl, "{$no1}")) {//新闻分页索引起始为1
                    linkUrl = linkUrl.Replace("{$no1}", "{$no}");
                    html = Http.Request(htmlBaseUrl, timeout, encoding);
                }
                else if (Text.Contains(linkUrl, "{$no")) {//新闻分页有间隔
                    // Here the digits are anything other than the single digits 0 or 1, which the
                    // earlier branches already caught. "{$no20}" makes later page j request number
                    // 20*j, starting from index 0.
                    Regex rGap = new Regex(@"\{\$no(\d+?)\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    MatchCollection mcGap = rGap.Matches(linkUrl);
                    if (mcGap.Count > 0) {//新闻分页间隔正确
                        pageGap = 0;
                        linkUrlGap = int.Parse(mcGap[0].Groups[1].Value);
                        linkUrl = linkUrl.Replace(mcGap[0].Value, "{$no}");
                        html = Http.Request(htmlBaseUrl, timeout, encoding);
                    }
                    else {
                        // A "{$no" without digits ends the source silently, with no log entry.
                        return;//分页占位符格式错误
                    }
                }
                else {//新闻分页默认为1
                    // With no placeholder, the whole template is the first page's URL and no later
                    // page differs from it.
                    htmlBaseUrl = linkUrl;
                    html = Http.Request(htmlBaseUrl, timeout, encoding);
                }
            }
            else if (Text.Contains(linkUrl, "{$no0}")) {//新闻分页索引起始为0
                pageGap = 0;
                linkUrl = linkUrl.Replace("{$no0}", "{$no}");
                // Without the marker, the first page is the template with its starting index
                // filled in.
                htmlBaseUrl = linkUrl.Replace("{$no}", "0");
                html = Http.Request(htmlBaseUrl, timeout, encoding);
            }
            else if (Text.Contains(linkUrl, "{$no1}")) {//新闻分页索引起始为1
                linkUrl = linkUrl.Replace("{$no1}", "{$no}");
                htmlBaseUrl = linkUrl.Replace("{$no}", "1");
                html = Http.Request(htmlBaseUrl, timeout, encoding);
            }
            else if (Text.Contains(linkUrl, "{$no")) {//新闻分页有间隔
                Regex rGap = new Regex(@"\{\$no(\d+?)\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                MatchCollection mcGap = rGap.Matches(linkUrl);
                if (mcGap.Count > 0) {//新闻分页间隔正确
                    pageGap = 0;
                    linkUrlGap = int.Parse(mcGap[0].Groups[1].Value);
                    linkUrl = linkUrl.Replace(mcGap[0].Value, "{$no}");
                    htmlBaseUrl = linkUrl.Replace("{$no}", "0");
                    html = Http.Request(htmlBaseUrl, timeout, encoding);
                }
                else {
                    return;//分页占位符格式错误
                }
            }
            else {//新闻分页默认为1
                htmlBaseUrl = linkUrl;
                html = Http.Request(htmlBaseUrl, timeout, encoding);
            }

            // An empty first page ends the source without any log entry.
            if (string.IsNullOrEmpty(html))
                return;

            // Charset sniffing happens only when the URL names no encoding. The lowercased text
            // before the first "</head>" is searched, and a GB2312 or GBK declaration causes a
            // refetch, because the first download was decoded as UTF-8.
            if (!linkUrl.EndsWith("gb2312") && !linkUrl.EndsWith("gbk") && !linkUrl.EndsWith("utf8")) {
                string head = html.Split(new string[] { "</head>" }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower();
                if (Text.Contains(head, "charset=gb2312") || Text.Contains(head, "charset=\"gb2312\"") || Text.Contains(head, "charset='gb2312'")) {
                    encoding = Encoding.GetEncoding("GB2312");
                    html = Http.Request(htmlBaseUrl, timeout, encoding);
                }
                else if (Text.Contains(head, "charset=gbk") || Text.Contains(head, "charset=\"gbk\"") || Text.Contains(head, "charset='gbk'")) {
                    encoding = Encoding.GetEncoding("GBK");
                    html = Http.Request(htmlBaseUrl, timeout, encoding);
                }
            }

            // All patterns are matched against the first page. A non-null mcDate or mcImageUrl
            // later signals that its pattern is configured, and the title and content regexes are
            // compiled once and reused for every page.
            r = new Regex(linkUrlRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            mc = r.Matches(html);
            MatchCollection mcDate = null;
            if (!string.IsNullOrEmpty(createDateRegex)) {
                r = new Regex(createDateRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mcDate = r.Matches(html);
            }

            MatchCollection mcImageUrl = null;
            if (!string.IsNullOrEmpty(imageUrlRegex)) {
                r = new Regex(imageUrlRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mcImageUrl = r.Matches(html);
            }

            Regex rTitle = new Regex(titleRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection mcTitle = rTitle.Matches(html);

            Regex rContent = new Regex(contentRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection mcContent = rContent.Matches(html);

            // If the first page has no link matches, nothing is crawled and the source is logged
            // at the bottom.
            if (mc.Count > 0)
            {
                int errCount = 0;
                string content = null;
                string imageUrl = null;
                DateTime? createDate = null;
                string baseLinkUrl = null;
                string title = null;

                // The form of the first link decides how every link on every page is resolved, so
                // all links are assumed to share that form.
                string firstLink = mc[0].Value.ToLower();
                // A maximum below 1 means a cap of 1000 pages.
                if (maxSearchPageCount < 1)
                {
                    maxSearchPageCount = 1000;
                }
                int maxTestPageCount = maxSearchPageCount;

                r = new Regex(pageCountRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                mc = r.Matches(html);
                if (mc.Count > 0)
                {
                    // The first page-count match must be digits only for int.Parse. For example,
                    // with a maximum of 50 and a page count of 12, the limit is 12. With pageGap 0
                    // it becomes 11, so indices 0 to 11 still cover 12 pages.
                    int pageCount = int.Parse(mc[0].Value);
                    if (maxSearchPageCount > pageCount)
                    {
                        maxTestPageCount = pageCount;
                    }
                }

                if (pageGap == 0)
                    maxTestPageCount = maxTestPageCount - 1;

                int parentLevelCount = 0;
                // Absolute links need no prefix.
                if (firstLink.StartsWith("http://") || firstLink.StartsWith("https://")) {
                    baseUrl = "";
                } 
                else if (firstLink.StartsWith("/")) {
                    baseUrl = linkUrl.Remove(0, linkUrl.IndexOf("://") + 3);
                    baseUrl = linkUrl.Substring(0, linkUrl.IndexOf("://") + 3) + baseUrl.Substring(0, baseUrl.IndexOf('/'));
                }
                else if (firstLink.StartsWith("../")) {
                    // Counts "../" segments. For "../../n.html", splitting on ".." gives 3 parts,
                    // so parentLevelCount is 2, and 6 characters are removed from each link later.
                    parentLevelCount = firstLink.Split(new string[] { ".." }, StringSplitOptions.None).Length - 1;
                    if (linkUrl[linkUrl.Length - 1] == '/') {
                        baseUrl = linkUrl;
                        for (int i = 0; i < parentLevelCount; i++) {
                            baseUrl = baseUrl.Substring(0, (baseUrl.TrimEnd('/')).LastIndexOf('/') + 1);
                        }
                    }
                    else {
                        baseUrl = linkUrl.Substring(0, linkUrl.LastIndexOf('/') + 1);
                        for (int i = 0; i < parentLevelCount; i++) {
                            baseUrl = baseUrl.Substring(0, (baseUrl.TrimEnd('/')).LastIndexOf('/') + 1);
                        }
                    }
                }
                else if (linkUrl[linkUrl.Length - 1] == '/') {
                    baseUrl = linkUrl;
                }
                else {
                    baseUrl = linkUrl.Substring(0, linkUrl.LastIndexOf('/') + 1);
                }

                // The limit is inclusive. When j equals pageGap, the first page already held in
                // html is processed without another request.
                for (int j = pageGap; j <= maxTestPageCount; j++)
                {
                    try
                    {
                        if (j > pageGap)
                        {
                            // For example, with linkUrlGap 20, page j = 3 requests number 60;
                            // without a gap, it requests 3.
                            if (linkUrlGap == 0)
                                html = Http.Request(linkUrl.Replace("{$no}", j.ToString()), timeout, encoding);
                            else
                                html = Http.Request(linkUrl.Replace("{$no}", (linkUrlGap * j).ToString()), timeout, encoding);
                        }
                        // An empty page ends the whole source, not just the current page.
                        if (string.IsNullOrEmpty(html))
                            return;

                        try
                        {
                            // The directory gets j itself, even when the URL uses linkUrlGap * j.
                            string baseUrlEach = baseUrl.Replace("{$no}", j.ToString());

                            // Links and listing fields are re-matched on each page and paired with
                            // the links by position.
                            r = new Regex(linkUrlRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                            mc = r.Matches(html);
                            //列表页上的内容、日期、图片、标题按本页匹配
                            mcContent = rContent.Matches(html);
                            mcTitle = rTitle.Matches(html);
                            if (mcDate != null)
                                mcDate = Regex.Matches(html, createDateRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                            if (mcImageUrl != null)
                                mcImageUrl = Regex.Matches(html, imageUrlRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                            if (mc.Count > 0)
                            {
                                for (int i = 0; i < mc.Count; i++)
                                {
                                    baseLinkUrl = mc[i].Value;
                                    if (!string.IsNullOrEmpty(baseLinkUrl))
                                    {                                        
                                        if (parentLevelCount == 0) {
                                            baseLinkUrl = baseUrlEach + baseLinkUrl.Replace("&amp;", "&");
                                        }
                                        else {
                                            // This removes one "../" (3 characters) per parent
                                            // level counted from the first link. For the
                                            // "../../x.html" example, "x.html" is what remains to
                                            // append.
                                            baseLinkUrl = baseUrlEach + baseLinkUrl.Remove(0,parentLevelCount*3).Replace("&amp;", "&");
                                        }

                                        // A listing field is used only when its match count equals
                                        // the link count. Otherwise the variable keeps its value
                                        // from an earlier link, or stays null.
                                        if (mcContent != null && mcContent.Count == mc.Count)
                                            content = Text.HtmlToText(mcContent[i].Value).Trim();

                                        if (mcDate != null && mcDate.Count == mc.Count)
                                        {
                                            // Listing-page dates are parsed without GetHtmlInfo's
                                            // normalisation. If one fails, the inner catch skips
                                            // the rest of this page and moves to the next one.
                                            createDate = DateTime.Parse(mcDate[i].Value);
                                            DateTime? now = new DateTime?(DateTime.Now);
                                            if (createDate > now)
                                                createDate = new DateTime(now.Value.Year - 1, createDate.Value.Month, createDate.Value.Day, createDate.Value.Hour, createDate.Value.Minute, createDate.Value.Second);
                                        }

                                        if (mcImageUrl != null && mcImageUrl.Count == mc.Count)
                                            imageUrl = mcImageUrl[i].Value.Trim().Replace("&amp;", "&");

                                        if (mcTitle != null && mcTitle.Count == mc.Count)
                                            title = mcTitle[i].Value.Trim();

                                        // When the listing page supplied both title and content,
                                        // the overload that stores without fetching the article is
                                        // used.
                                        if (title != null && content != null)
                                        {
                                            if (!string.IsNullOrEmpty(createDateRegex))
                                            {
                                                // If a date pattern is configured but found nothing
                                                // on this page, the source is logged and stopped.
                                                if(mcDate==null || mcDate.Count==0)
                                                {
                                                    Message.Append("<br/>时间匹配错误||" + author + "||(" + linkUrl + ")<br/>");
                                                    return;
                                                }
                                            }

                                            // False means the link is blacklisted, already stored
                                            // or too old. Past minSearchPageCount, the first false
                                            // ends the source. On earlier pages up to 10 are
                                            // tolerated, and the 11th ends it.
                                            if (!AddInfo(author, baseUrlEach, cityID, content, createDate, imageUrl, baseLinkUrl, provinceID, title, validityDays))
                                            {
                                                if (j > minSearchPageCount)
                                                {
                                                    return;
                                                }
                                                errCount += 1;
                                                if (errCount > 10)
                                                {
                                                    return;
                                                }
                                            }

                                            // Skips the article-fetching call below, because this
                                            // link has already been handled.
                                            continue;
                                        }

                                        // This overload fetches the article page to fill whatever
                                        // the listing page did not supply, and counts a false
                                        // result the same way as above.
                                        if (!AddInfo(author, baseUrlEach, cityID, content, contentRegex, createDate, createDateRegex, imageUrl, imageUrlRegex, encoding, baseLinkUrl, provinceID, timeout, title, titleRegex, validityDays))
                                        {
                                            if (j > minSearchPageCount)
                                            {
                                                return;
                                            }
                                            errCount += 1;
                                            if (errCount > 10)
                                            {
                                                return;
                                            }
                                        }
                                        
                                    }
                                }
                                
                            }
                            else
                                return;
                        }
                        catch
                        {
                            // Any exception while handling a page's links skips the rest of that
                            // page and continues with the next.
                            continue;
                        }
                    
                    }
                    catch
                    {
                        // A failure in the request step ends this source.
                        return;
                    }
                }

                // Returning here means the log line below is written only for sources whose first
                // page had no links.
                return;
            }

            // Records the source and its URL once, using the same "||author||" marker that the
            // other log entries check for.
            if(!Text.Contains(Message.ToString()
                    ,"||" + author + "||"))
                Message.Append("<br/>||" + author + "||" + linkUrl + "<br/>");
        }

        /// <summary>
        /// Fetches the article and decides whether to store it. It returns false only for the
        /// "stop" signals: blacklisted, too old, or link already stored. Every other outcome
        /// returns true, including skipped items and swallowed exceptions, so that the caller's
        /// error count is not raised.
        /// </summary>
        internal static bool AddInfo(string author, string baseUrl, short cityID, string content, string contentRegex
            , DateTime? createDate, string createDateRegex, string imageUrl, string imageUrlRegex, Encoding encoding
            , string linkUrl, byte provinceID, int timeout, string title, string titleRegex, int validityDays)
        {
            try
            {
                // The blacklist is checked before the article is downloaded.
                if (_blackList.Exist(linkUrl))
                {
                    return false;
                }

                // Values already found on the listing page are passed in and are not overwritten.
                GetHtmlInfo(ref content, ref createDate, ref imageUrl, ref title
                    , author, encoding, linkUrl, timeout
                    , contentRegex, createDateRegex, imageUrlRegex, titleRegex);

                // If a date pattern is set but no date was found, the item is skipped, and true is
                // returned so the skip does not count toward stopping.
                if (!string.IsNullOrEmpty(createDateRegex))
                {
                    if (createDate == null)
                    {
                        return true;
                    }

                    if (validityDays > 0)
                    {
                        // For example, with validityDays 7, an item dated 10 days ago returns
                        // false.
                        if (createDate < DateTime.Now.AddDays(-validityDays))
                        {
                            return false;
                        }
                    }
                }

                if (string.IsNullOrEmpty(title))
                    return true;

                // Titles containing any of these three strings are dropped and reported as true.
                if (Text.Contains(title, "发票") || Text.Contains(title, "发 票") || Text.Contains(title,"发♂票"))
                    return true;

                // A link that is already stored returns false. The same content and title under a
                // different link returns true instead, so it does not stop the crawl.
                if (_info.Exists(linkUrl))
                {
                    return false;
                }

                if (_info.Exists(content, title))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(imageUrl))
                {
                    // baseUrl is put in front of the image value without checking whether that
                    // value is already absolute.
                    InsertInfo(author, cityID, content, createDate, baseUrl + imageUrl, linkUrl, provinceID, title);
                }
                else
                {
                    InsertInfo(author, cityID, content, createDate, null, linkUrl, provinceID, title);
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, including a date that GetHtmlInfo could not parse, is reported as
                // true.
                return true;
            }
        }

        /// <summary>
        /// Stores an item using only the values taken from the listing page. The filtering is the
        /// same as in the other overload, except that nothing is fetched. The title and age checks
        /// happen before the try, and the age check comes before the title filter.
        /// </summary>
        internal static bool AddInfo(string author, string baseUrl, short cityID, string content
           , DateTime? createDate, string imageUrl
            , string linkUrl, byte provinceID, string title, int validityDays)
        {
            if (string.IsNullOrEmpty(title))
                return true;

            if (validityDays > 0)
            {
                // When createDate is null, the lifted comparison is false, so undated items are
                // never rejected as too old.
                if (createDate < DateTime.Now.AddDays(-validityDays))
                {
                    return false;
                }
            }

            if (Text.Contains(title, "发票") || Text.Contains(title, "发 票") || Text.Contains(title, "发♂票"))
                return true;
            
            try
            {

                // Blacklisted links and links already stored return false; the same content and
                // title under a different link returns true.
                if (_blackList.Exist(linkUrl))
                {
                    return false;
                }

                if (_info.Exists(linkUrl))
                {
                    return false;
                }

                if (_info.Exists(content, title))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(imageUrl))
                {
                    // As in the other overload, the page-specific baseUrl is put in front of any
                    // matched image value.
                    InsertInfo(author, cityID, content, createDate, baseUrl + imageUrl, linkUrl, provinceID, title);
                }
                else
                {
                    InsertInfo(author, cityID, content, createDate, null, linkUrl, provinceID, title);
                }
                return true;
            }
            catch (Exception)
            {
                // Exceptions from the blacklist, existence checks or insert are reported as true,
                // so they do not count toward stopping.
                return true;
            }
        }

        /// <summary>
        /// Cuts the title to 100 characters and non-empty content to 255, then writes the row.
        /// title must not be null; both AddInfo overloads return before calling this when it is
        /// empty.
        /// </summary>
        internal static void InsertInfo(string author, short cityID, string content, DateTime? createDate, string imageUrl, string linkUrl, byte provinceID, string title)
        {
            if (title.Length > 100)
                title = title.Substring(0, 100);

            if (!string.IsNullOrEmpty(content) && content.Length > 255)
                content = content.Substring(0,255);

            // A null date is passed as null; any other date is wrapped in LordaTor.DateTime.
            _info.Add(null, author, cityID, content, createDate == null ? null : new LordaTor.DateTime(createDate.Value), imageUrl, true, linkUrl, provinceID, title, int.MaxValue);
        }
    }
}
