/*
 * Business-layer actions for articles in a multi-site CMS: creating and editing articles, pinning
 * and reordering pinned articles, moving them between channels, quoting them into other channels,
 * changing their review state, and soft or hard deleting them. Every method is static and reports
 * its outcome through a bool plus the ref message, and any exception becomes a false return
 * carrying the exception text. Add and update share one pipeline: trim and length-check the
 * fields, rewrite absolute site and file-server addresses into {$site…} or {$file…} placeholders,
 * upload embedded images through FileServer, then write through the CMSArticle DAL. Pin numbers
 * change only under one shared static lock, and most of those changes run inside a DAL transaction
 * keyed by a random id. Most mutating actions refuse to run while StaticPage.IsPublishing is set.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using LordaTor.CMS.BLL;
using LordaTor.CMS.DAL;
using LordaTor.CMSArticle.DAL;
using LordaTor.CMSQuote.DAL;
using LordaTor.FileServer.BLL;
using LordaTor.FileServer.DAL;
using LordaTor.NetUtility;

namespace LordaTor.CMSArticle.BLL
{
    /// <summary>
    /// Stateless entry points; the only shared state is the static lock below, so separate calls
    /// meet only in the database and in that lock.
    /// </summary>
    public class Action
    {
        /// <summary>
        /// Serialises every read-modify-write of pin numbers (set, cancel, raise, lower, and the
        /// pin clearing in MoveArticle) within this process, so two callers cannot both read the
        /// same maximum and hand out the same position.
        /// </summary>
        private static object _setArticleTopNumberLock = new object();//置顶设置锁

        #region AddArticle

        /// <summary>
        /// Validates and normalises the fields, rewrites links in the content and in the jump URLs,
        /// uploads images, then inserts the article unpinned. It returns true with a success
        /// message, or false with the first validation failure or exception text.
        /// </summary>
        public static bool AddArticle(ref string message, string physicalApplicationPath, int siteID, int channelID, string title, string titleStyle, bool isImage, bool isMedia, bool isOther, string content, string url, string wapUrl, DateTime createDate, DateTime updateDate, string source, string author, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, int createAccountID, string createAccountName)
        {
            // Checked before anything else, so while pages are being published nothing is
            // validated or written and the caller gets the "publishing in progress" message.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                // Title is required: null, or whitespace that trims to empty, gives the same
                // "title cannot be empty" message, and the trimmed value must be at most 50
                // characters.
                if (title == null)
                {
                    message = @"标题不能为空";
                    return false;
                }
                title = title.Trim();
                if (title == "")
                {
                    message = @"标题不能为空";
                    return false;
                }
                if (title.Length > 50)
                {
                    message = @"标题不能超过50个字符";
                    return false;
                }
                // Optional text fields follow one rule: null is passed through unchanged, and
                // otherwise the value is trimmed before its length is checked, so surrounding
                // spaces never count against the limit.
                if (titleStyle != null)
                {
                    titleStyle = titleStyle.Trim();
                    if (titleStyle.Length > 50)
                    {
                        message = @"标题样式不能超过50个字符";
                        return false;
                    }
                }
                if (source != null)
                {
                    source = source.Trim();
                    if (source.Length > 50)
                    {
                        message = @"来源不能超过50个字符";
                        return false;
                    }
                }
                if (author != null)
                {
                    author = author.Trim();
                    if (author.Length > 50)
                    {
                        message = @"作者不能超过50个字符";
                        return false;
                    }
                }
                // Summary is only length-checked against 255 and is stored untrimmed, unlike the
                // fields around it.
                if (summary != null && summary.Length > 255)
                {
                    message = @"摘要不能超过255个字符";
                    return false;
                }
                if (url != null)
                {
                    url = url.Trim();
                    if (url.Length > 255)
                    {
                        message = @"跳转网址不能超过255个字符";
                        return false;
                    }
                }
                if (wapUrl != null)
                {
                    wapUrl = wapUrl.Trim();
                    if (wapUrl.Length > 255)
                    {
                        message = @"WAP跳转网址不能超过255个字符";
                        return false;
                    }
                }
                // The desktop and WAP jump URLs must be given together or not at all. Empty and
                // null count the same here, so one filled and one blank is rejected whichever side
                // is blank.
                if (string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(wapUrl))
                {
                    message = @"跳转网址不能为空";
                    return false;
                }
                if (string.IsNullOrEmpty(wapUrl) && !string.IsNullOrEmpty(url))
                {
                    message = @"WAP跳转网址不能为空";
                    return false;
                }
                // The cover image URL is trimmed, and anything longer than 150 characters is
                // rejected.
                if (imageUrl != null)
                {
                    imageUrl = imageUrl.Trim();
                    if (imageUrl.Length > 150)
                    {
                        message = @"封面图片地址不能超过255个字符";
                        return false;
                    }
                }
                if (tags != null)
                {
                    tags = tags.Trim();
                    if (tags.Length > 100)
                    {
                        message = @"标签不能超过100个字符";
                        return false;
                    }
                }
                if (seoTitle != null)
                {
                    seoTitle = seoTitle.Trim();
                    if (seoTitle.Length > 50)
                    {
                        message = @"SEO标题不能超过50个字符";
                        return false;
                    }
                }
                if (seoKeywords != null)
                {
                    seoKeywords = seoKeywords.Trim();
                    if (seoKeywords.Length > 255)
                    {
                        message = @"SEO关键字不能超过255个字符";
                        return false;
                    }
                }
                if (seoDescription != null)
                {
                    seoDescription = seoDescription.Trim();
                    if (seoDescription.Length > 255)
                    {
                        message = @"SEO描述不能超过255个字符";
                        return false;
                    }
                }
                // The editor name is required like the title: null or blank after trimming is
                // rejected, and at most 50 characters are allowed.
                if (createAccountName == null)
                {
                    message = @"编辑姓名不能为空";
                    return false;
                }
                createAccountName = createAccountName.Trim();
                if (createAccountName == "")
                {
                    message = @"编辑姓名不能为空";
                    return false;
                }
                if (createAccountName.Length > 50)
                {
                    message = @"编辑姓名不能超过50个字符";
                    return false;
                }
                // Titles must be unique within the same site and channel. The check uses the
                // trimmed title, so two titles that differ only by surrounding spaces collide.
                CMSArticle.DAL.Article dalArticle = new CMSArticle.DAL.Article();
                if (dalArticle.Exists(siteID, channelID, title))
                {
                    message = @"标题 " + title + @" 已存在";
                    return false;
                }
                // Captures, in one pass, every link the content needs rewritten: the page-break
                // tag, any src value in double or single quotes, href values whose path ends in a
                // dated article page or /index.shtml, and CSS url(...) values with or without
                // quotes. Lookarounds keep the quotes and attribute names out of each match, so
                // only the address itself is later replaced.
                Regex r = new Regex(@"\{\$lordator_page_break_tag\}|(?<=src\s*?=\s*?"").*?(?="")|(?<=href\s*?=\s*?"").*?(/\d+?/\d+?\-\d+?/\d+?_\d+?_\d+?\.shtml|/index\.shtml)(?="")|(?<=src\s*?=\s*?').*?(?=')|(?<=href\s*?=\s*?').*?(/\d+?/\d+?\-\d+?/\d+?_\d+?_\d+?\.shtml|/index\.shtml)(?=')|(?<=url\(\s*?"").*?(?=""\s*?\))|(?<=url\(\s*?').*?(?='\s*?\))|(?<=url\(\s*?).*?(?=\s*?\))",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Null content yields no match collection at all, which the later checks treat the
                // same as zero matches.
                var ms = content == null ? null : r.Matches(content);
                int[] siteIDs = null;
                string[] siteUrls = null;
                string[] siteWapUrls = null;
                DataTable[] dts = null;
                var serverType = 0;
                string serverUrl = null;
                string rootPath = null;
                var dalSite = new CMS.DAL.Site();
                // Site addresses and file-server rows are loaded only if something will actually
                // be rewritten: a content match, or a jump URL that is not already a {$site or
                // {$file placeholder. Both rewrite passes below are guarded by the same
                // conditions, so siteIDs, siteUrls, siteWapUrls and dts are always filled whenever
                // they are read.
                if ((ms != null && ms.Count > 0) || (!string.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file")) || (!string.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file")))
                {
                    var dalServer = new FileServer.DAL.Server();
                    // GetIDs is given the current site and returns the list of site ids to try.
                    // Each index i links siteIDs[i] to siteUrls[i], siteWapUrls[i] and dts[i], so
                    // the arrays must stay in step.
                    siteIDs = dalSite.GetIDs(siteID);
                    siteUrls = new string[siteIDs.Length];
                    siteWapUrls = new string[siteIDs.Length];
                    dts = new DataTable[siteIDs.Length];
                    for (var i = 0; i < siteIDs.Length; i++)
                    {
                        siteUrls[i] = dalSite.GetUrl(siteIDs[i]);
                        siteWapUrls[i] = dalSite.GetWapUrl(siteIDs[i]);
                        // Each site's file-server rows are read once here and reused for the jump
                        // URLs and for every content match.
                        dts[i] = dalServer.GetTop(siteIDs[i], 0);
                    }
                }
                // Turns an absolute desktop jump URL into a placeholder. Sites are tried in order
                // and the first matching row wins: once replaced is set, the break leaves the row
                // loop and the site loop condition ends the outer loop.
                if (!string.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file"))
                {
                    var replaced = false;
                    for (var i = 0; i < siteIDs.Length && !replaced; i++)
                    {
                        // Rows are scanned from last to first, so on overlapping prefixes the
                        // later row in GetTop's result takes priority.
                        for (var j = dts[i].Rows.Count - 1; j > -1; j--)
                        {
                            serverType = System.Convert.ToInt32(dts[i].Rows[j]["Type"]);
                            // A row of type Url rewrites the site's own desktop address. For site
                            // 7 with address U, U + "a/b.shtml" becomes {$site7}a/b.shtml. The
                            // second condition handles a WAP address that extends the desktop one:
                            // if the WAP address is U + "wap/" and the link starts with it, this
                            // branch is skipped so that the WAP form can claim the link.
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (url.StartsWith(siteUrls[i]) && (siteWapUrls[i].Length <= siteUrls[i].Length || !url.StartsWith(siteWapUrls[i])))
                                {
                                    url = @"{$site" + siteIDs[i] + @"}" + url.Substring(siteUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                // Mirror of the Url case for a WapUrl-type row. The WAP prefix is
                                // stripped unless a longer desktop address also matches the link,
                                // and the result uses the same {$siteN} placeholder as a desktop
                                // link.
                                if (url.StartsWith(siteWapUrls[i]) && (siteUrls[i].Length <= siteWapUrls[i].Length || !url.StartsWith(siteUrls[i])))
                                {
                                    url = @"{$site" + siteIDs[i] + @"}" + url.Substring(siteWapUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dts[i].Rows[j]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                // A file server in RelativeSiteRoot mode lives under the site
                                // address. If the site address is U and RootPath is R, U + R +
                                // "x.jpg" becomes {$fileN-ID}x.jpg, where N is the site id and ID
                                // is the server row's ID.
                                rootPath = dts[i].Rows[j]["RootPath"].ToString();
                                if (url.StartsWith(siteUrls[i] + rootPath))
                                {
                                    url = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + url.Substring(siteUrls[i].Length + rootPath.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else
                            {
                                // Any other server row is matched against its own absolute Url
                                // column, and that prefix is replaced by the same {$fileN-ID}
                                // placeholder.
                                serverUrl = dts[i].Rows[j]["Url"].ToString();
                                if (url.StartsWith(serverUrl))
                                {
                                    url = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + url.Substring(serverUrl.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // The same matching rules, applied separately to the WAP jump URL so that each
                // address keeps its own placeholder.
                if (!string.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file"))
                {
                    var replaced = false;
                    for (var i = 0; i < siteIDs.Length && !replaced; i++)
                    {
                        for (var j = dts[i].Rows.Count - 1; j > -1; j--)
                        {
                            serverType = System.Convert.ToInt32(dts[i].Rows[j]["Type"]);
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (wapUrl.StartsWith(siteUrls[i]) && (siteWapUrls[i].Length <= siteUrls[i].Length || !wapUrl.StartsWith(siteWapUrls[i])))
                                {
                                    wapUrl = @"{$site" + siteIDs[i] + @"}" + wapUrl.Substring(siteUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                if (wapUrl.StartsWith(siteWapUrls[i]) && (siteUrls[i].Length <= siteWapUrls[i].Length || !wapUrl.StartsWith(siteUrls[i])))
                                {
                                    wapUrl = @"{$site" + siteIDs[i] + @"}" + wapUrl.Substring(siteWapUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dts[i].Rows[j]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                rootPath = dts[i].Rows[j]["RootPath"].ToString();
                                if (wapUrl.StartsWith(siteUrls[i] + rootPath))
                                {
                                    wapUrl = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + wapUrl.Substring(siteUrls[i].Length + rootPath.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else
                            {
                                serverUrl = dts[i].Rows[j]["Url"].ToString();
                                if (wapUrl.StartsWith(serverUrl))
                                {
                                    wapUrl = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + wapUrl.Substring(serverUrl.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Rebuilds the content by copying the text between matches unchanged and appending
                // each match in rewritten form. For content "aXbYc" with matches X and Y, the
                // output is "a" + X' + "b" + Y' + "c".
                if (ms != null && ms.Count > 0)
                {
                    var sb = new StringBuilder();
                    string dir = null;
                    string fileName = null;
                    Stream stream = null;
                    string link = null;
                    string lowerLink = null;
                    // Images are uploaded to the server that the current site names as its image
                    // server, and VirtualIO is bound to that same server for the existence checks
                    // below.
                    int imageServerID = dalSite.GetImageServerID(siteID);
                    var bllIO = new FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, imageServerID);
                    // Text before the first match is copied only if the first match does not start
                    // at index 0.
                    if (ms[0].Index > 0)
                    {
                        sb.Append(content.Substring(0, ms[0].Index));
                    }
                    for (var i = 0; i < ms.Count; i++)
                    {
                        link = ms[i].Value;
                        // The editor's page-break tag becomes the markup element used for page
                        // breaks. It is not a URL, so it bypasses all rewriting.
                        if (link == @"{$lordator_page_break_tag}")//分页
                        {
                            link = @"<eqml:pagebreak></eqml:pagebreak>";
                        }
                        else if (Text.Contains(link, @"js/ueditor/dialogs/emotion/images/"))//内置表情符号,处理方法不同
                        {
                            #region 内置表情符号

                            // Emoticons shipped with the editor are copied once into an
                            // emotion/<set>/ folder on the image server. For a link ending
                            // ".../emotion/images/face/a.gif", dir is "emotion/face/" and fileName
                            // is "a.gif".
                            try
                            {
                                dir = link.Substring(0, link.LastIndexOf('/'));
                                dir = @"emotion/" + dir.Substring(dir.LastIndexOf('/') + 1) + @"/";
                                fileName = link.Substring(link.LastIndexOf('/') + 1);
                                // If the file is already stored there, no download is made and the
                                // link is written directly as
                                // {$fileSite-ImageServer}emotion/face/a.gif. Otherwise it is
                                // fetched with a 5000 timeout and UploadFile returns the new link.
                                if (!bllIO.ExistsFile(dir + fileName))
                                {
                                    stream = Http.Request(link, 5000);
                                    link = FileServer.BLL.Utility.UploadFile(physicalApplicationPath, siteID, imageServerID, dir, fileName, true, false, stream, 0, 0, 1);
                                }
                                else
                                {
                                    link = @"{$file" + siteID + @"-" + imageServerID + @"}" + dir + fileName;
                                }
                            }
                            catch (Exception ex)
                            {
                                // An emoticon failure is rethrown, so it reaches the method's
                                // outer catch and the whole add fails with that exception's
                                // message.
                                throw ex;
                            }

                            #endregion
                        }
                        else
                        {
                            // Ordinary links go through the same site and file-server prefix rules
                            // as the jump URLs, so content links to local pages or stored files
                            // end up as placeholders.
                            var replaced = false;
                            for (var j = 0; j < siteIDs.Length && !replaced; j++)
                            {
                                for (var k = dts[j].Rows.Count - 1; k > -1; k--)
                                {
                                    serverType = System.Convert.ToInt32(dts[j].Rows[k]["Type"]);
                                    if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                                    {
                                        if (link.StartsWith(siteUrls[j]) && (siteWapUrls[j].Length <= siteUrls[j].Length || !link.StartsWith(siteWapUrls[j])))
                                        {
                                            link = @"{$site" + siteIDs[j] + @"}" + link.Substring(siteUrls[j].Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                    else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                                    {
                                        if (link.StartsWith(siteWapUrls[j]) && (siteUrls[j].Length <= siteWapUrls[j].Length || !link.StartsWith(siteUrls[j])))
                                        {
                                            link = @"{$site" + siteIDs[j] + @"}" + link.Substring(siteWapUrls[j].Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                    else if (System.Convert.ToInt32(dts[j].Rows[k]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                                    {
                                        rootPath = dts[j].Rows[k]["RootPath"].ToString();
                                        if (link.StartsWith(siteUrls[j] + rootPath))
                                        {
                                            link = @"{$file" + siteIDs[j] + @"-" + dts[j].Rows[k]["ID"] + @"}" + link.Substring(siteUrls[j].Length + rootPath.Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        serverUrl = dts[j].Rows[k]["Url"].ToString();
                                        if (link.StartsWith(serverUrl))
                                        {
                                            link = @"{$file" + siteIDs[j] + @"-" + dts[j].Rows[k]["ID"] + @"}" + link.Substring(serverUrl.Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Links that end in gif, jpg, jpeg, bmp or png, checked without regard
                            // to case, are fetched and uploaded as new image files. The check is
                            // made after the placeholder rewrite, so it sees the rewritten link.
                            lowerLink = link.ToLower();
                            if (lowerLink.EndsWith(@".gif") || lowerLink.EndsWith(@".jpg") || lowerLink.EndsWith(@".jpeg") || lowerLink.EndsWith(@".bmp") || lowerLink.EndsWith(@".png"))
                            {
                                try
                                {
                                    stream = Http.Request(link, 5000);
                                    // The stored file name is the last path segment of the
                                    // lowercased link, so "A.JPG" is saved as "a.jpg". Any
                                    // exception from the fetch or the upload is swallowed, and the
                                    // link keeps its rewritten value.
                                    link = FileServer.BLL.Utility.UploadFile(physicalApplicationPath, siteID, imageServerID, lowerLink.Substring(lowerLink.LastIndexOf('/') + 1), false, true, stream, 0, 0);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        // After appending the match, the text up to the next match, or to the end
                        // after the last match, is copied so that no original characters are lost.
                        sb.Append(link);
                        if (i == ms.Count - 1)
                        {
                            // Tail text is copied only when characters remain after the last
                            // match. If the match ends exactly at the end of the content, nothing
                            // more is added.
                            if (content.Length > ms[i].Index + ms[i].Value.Length)
                            {
                                sb.Append(content.Substring(ms[i].Index + ms[i].Value.Length));
                            }
                        }
                        else
                        {
                            // The gap length is the next match's start minus the end of the
                            // current match. Matches do not overlap, so this is zero or more.
                            sb.Append(content.Substring(ms[i].Index + ms[i].Value.Length, ms[i + 1].Index - (ms[i].Index + ms[i].Value.Length)));
                        }
                    }
                    content = sb.ToString();
                }
                var dalChannel = new CMS.DAL.Channel();
                // The channel's review setting decides the new article's initial state and which
                // success message is returned.
                bool channelIsCheck = dalChannel.GetIsCheck(siteID, channelID);
                // int.MaxValue is the top number that marks an article as unpinned, so every new
                // article starts outside the pinned order. The two flags after the first false are
                // both true only when the channel does not require review.
                dalArticle.Add(siteID, channelID, title, titleStyle, isImage, isMedia, isOther, content, url, wapUrl, createDate, updateDate, source, author, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, int.MaxValue, false, !channelIsCheck, !channelIsCheck, false, null, createAccountID, createAccountName, createAccountID, createAccountName);
                // Both outcomes return true; the message only tells the caller whether the article
                // now waits in review.
                if (channelIsCheck)
                {
                    message = "创建成功,已转到审核站,处于待审核状态";
                }
                else
                {
                    message = @"创建成功";
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the DAL, a file upload, or a rethrown emoticon failure ends
                // here and is reported through the message only.
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region SetArticleTopNumber
        /// <summary>
        /// 置顶文章
        /// </summary>
        public static bool SetArticleTopNumber(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                // Under the lock the current number is read and the next slot is taken, so two
                // concurrent pins of the same channel cannot take the same position. No
                // transaction is used here, because only a single row is updated.
                lock (_setArticleTopNumberLock)
                {
                    var dalArticle = new CMSArticle.DAL.Article();
                    var topNumber = dalArticle.GetTopNumber(siteID, id);
                    // Only an unpinned article (int.MaxValue) is given a position. An article that
                    // is already pinned keeps its number, and the call still reports success.
                    if (topNumber == int.MaxValue)
                    {
                        var channelID = dalArticle.GetChannelID(siteID, id);
                        // Pinned articles hold numbers 1 to 2000000000 within their channel. When
                        // at least one exists, the new article goes to the end at max + 1. For
                        // example, with 1, 2 and 3 taken it gets 4.
                        if (dalArticle.ExistsTopNumber(siteID, channelID, 2000000000))
                        {
                            var maxTopNumber = dalArticle.GetMaxTopNumber(siteID, channelID, 2000000000);
                            // A maximum equal to 2000000000 means the next number would leave the
                            // pinned range, so pinning is refused.
                            if (maxTopNumber == 2000000000)
                            {
                                message = "站点置顶序号已满,不能再添加置顶";
                                return false;
                            }
                            dalArticle.UpdateTopNumber(siteID, id, maxTopNumber + 1);
                        }
                        else
                        {
                            // When none are pinned, the channel's ordering starts again at 1.
                            dalArticle.UpdateTopNumber(siteID, id, 1);
                        }
                    }
                }
                // This message is also returned when the article was already pinned and nothing
                // changed.
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        #endregion
        #region CancelArticleTopNumber
        /// <summary>
        /// 取消文章置顶
        /// </summary>
        public static bool CancelArticleTopNumber(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            // The random id ties the DAL instance and the Begin, Commit and Rollback calls to the
            // same transaction. It is created before the lock, and the catch rolls back under it
            // whether or not the transaction was begun.
            var transactionID = Random.Next(1, int.MaxValue);
            // Taken outside the try, so the catch and rollback also run while the lock is held.
            lock (_setArticleTopNumberLock)
            {
                try
                {
                    var dalArticle = new CMSArticle.DAL.Article(transactionID);
                    // The number is read before the transaction begins, through the DAL bound to
                    // transactionID.
                    var topNumber = dalArticle.GetTopNumber(siteID, id);
                    // Any value up to 2000000000 counts as pinned. Unpinned articles need no
                    // change and simply get the success message.
                    if (topNumber <= 2000000000)
                    {
                        var channelID = dalArticle.GetChannelID(siteID, id);
                        CMSArticle.DAL.Utilty.BeginTransaction(siteID, transactionID);//事务开始
                        // The article is unpinned first, so the gap-closing step below no longer
                        // counts it.
                        dalArticle.UpdateTopNumber(siteID, id, int.MaxValue);
                        if (dalArticle.ExistsTopNumber(siteID, channelID, 2000000000))
                        {
                            // Closes the gap by decrementing every pinned number from the old
                            // position + 1 up to the channel's current maximum. For example, with
                            // 1, 2 and 3 pinned and 2 cancelled, 3 becomes 2. The step is skipped
                            // when no pinned articles remain.
                            dalArticle.DecTopNumber(siteID, channelID, topNumber + 1, dalArticle.GetMaxTopNumber(siteID, channelID, 2000000000));
                        }
                        CMSArticle.DAL.Utilty.CommitTransaction(siteID, transactionID);//事务提交
                    }
                    message = @"操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    // On any failure the pin change and the renumbering are rolled back together,
                    // so the channel never keeps a hole or a duplicate number.
                    CMSArticle.DAL.Utilty.RollbackTransaction(siteID, transactionID);//事务回滚
                    message = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 取消文章置顶
        /// </summary>
        public static bool CancelArticleTopNumber(ref string message, int siteID, int[] ids)
        {
            // Batch form of the cancel. All ids are handled in one transaction and under one lock
            // hold, so either every pin is removed and renumbered or none are.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            // Only a null array is rejected. An empty array begins and commits an empty
            // transaction and reports success.
            if (ids == null)
            {
                message = @"请先选择要取消置顶的文章";
                return false;
            }
            var transactionID = Random.Next(1, int.MaxValue);
            lock (_setArticleTopNumberLock)
            {
                try
                {
                    var dalArticle = new CMSArticle.DAL.Article(transactionID);
                    CMSArticle.DAL.Utilty.BeginTransaction(siteID, transactionID);//事务开始
                    // Each id is re-read inside the loop, because renumbering after an earlier id
                    // may already have shifted this article's position.
                    for (var i = 0; i < ids.Length; i++)
                    {
                        var id = ids[i];
                        var topNumber = dalArticle.GetTopNumber(siteID, id);
                        if (topNumber <= 2000000000)
                        {
                            var channelID = dalArticle.GetChannelID(siteID, id);
                            dalArticle.UpdateTopNumber(siteID, id, int.MaxValue);
                            if (dalArticle.ExistsTopNumber(siteID, channelID, 2000000000))
                            {
                                // Uses the article's own channel, so ids from different channels
                                // each close the gap in their own channel.
                                dalArticle.DecTopNumber(siteID, channelID, topNumber + 1, dalArticle.GetMaxTopNumber(siteID, channelID, 2000000000));
                            }
                        }
                    }
                    CMSArticle.DAL.Utilty.CommitTransaction(siteID, transactionID);//事务提交
                    message = @"操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    CMSArticle.DAL.Utilty.RollbackTransaction(siteID, transactionID);//事务回滚
                    message = ex.Message;
                    return false;
                }
            }
        }
        #endregion

        #region IncArticleTopNumber

        /// <summary>
        /// Moves a pinned article one place later (its number + 1) by swapping it with its
        /// neighbour. It does nothing, and reports success, when the article is not pinned.
        /// </summary>
        public static bool IncArticleTopNumber(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            var transactionID = Random.Next(1, int.MaxValue);
            lock (_setArticleTopNumberLock)
            {
                try
                {
                    var dalArticle = new CMSArticle.DAL.Article(transactionID);
                    var topNumber = dalArticle.GetTopNumber(siteID, id);
                    if (topNumber <= 2000000000)
                    {
                        var channelID = dalArticle.GetChannelID(siteID, id);
                        if (dalArticle.ExistsTopNumber(siteID, channelID, 2000000000))
                        {
                            var maxTopNumber = dalArticle.GetMaxTopNumber(siteID, channelID, 2000000000);
                            // The article that already holds the largest number cannot move later,
                            // so the "already at the end" message is returned as a failure.
                            if (topNumber == maxTopNumber)
                            {
                                message = @"已经到达最后面";
                                return false;
                            }
                            // The swap is done as two writes in one transaction, so a failure
                            // between them cannot leave two articles with the same number.
                            CMSArticle.DAL.Utilty.BeginTransaction(siteID, transactionID);//事务开始
                            // The neighbour at number + 1 is found by GetID and decremented into
                            // this article's slot, then this article is incremented. For example,
                            // with the article at 2 and its neighbour at 3, they become 3 and 2.
                            dalArticle.DecTopNumber(siteID, dalArticle.GetID(siteID, channelID, topNumber + 1));
                            dalArticle.IncTopNumber(siteID, id);
                            CMSArticle.DAL.Utilty.CommitTransaction(siteID, transactionID);//事务提交
                        }
                    }
                    message = @"操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    CMSArticle.DAL.Utilty.RollbackTransaction(siteID, transactionID);//事务回滚
                    message = ex.Message;
                    return false;
                }
            }
        }

        #endregion

        #region DecArticleTopNumber

        /// <summary>
        /// Moves a pinned article one place earlier by swapping it with the holder of number − 1,
        /// the mirror of IncArticleTopNumber.
        /// </summary>
        public static bool DecArticleTopNumber(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            var transactionID = Random.Next(1, int.MaxValue);
            lock (_setArticleTopNumberLock)
            {
                try
                {
                    var dalArticle = new CMSArticle.DAL.Article(transactionID);
                    var topNumber = dalArticle.GetTopNumber(siteID, id);
                    // Checked before the pinned test: position 1 is already first, so the "already
                    // at the front" message is returned as a failure.
                    if (topNumber == 1)
                    {
                        message = @"已经到达最前面";
                        return false;
                    }
                    // Unpinned articles fall through without change and get the success message.
                    if (topNumber <= 2000000000)
                    {
                        CMSArticle.DAL.Utilty.BeginTransaction(siteID, transactionID);//事务开始
                        var channelID = dalArticle.GetChannelID(siteID, id);
                        // The neighbour at number − 1 moves up into this slot, then this article's
                        // number is decremented. For example, 3 and 2 become 2 and 3.
                        dalArticle.IncTopNumber(siteID, dalArticle.GetID(siteID, channelID, topNumber - 1));
                        dalArticle.DecTopNumber(siteID, id);
                        CMSArticle.DAL.Utilty.CommitTransaction(siteID, transactionID);//事务提交
                    }
                    message = @"操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    CMSArticle.DAL.Utilty.RollbackTransaction(siteID, transactionID);//事务回滚
                    message = ex.Message;
                    return false;
                }
            }
        }

        #endregion

        #region UpdateArticle

        /// <summary>
        /// Same validation, link rewriting and image upload as AddArticle, applied to an existing
        /// article. It then writes new review flags based on the channel's and the article's
        /// current state, and pushes the changes out to every quote that points at this article's
        /// page.
        /// </summary>
        public static bool UpdateArticle(ref string message, string physicalApplicationPath, int siteID, int id
            , string title, string titleStyle, bool isImage, bool isMedia, bool isOther, string content, string url
            , string wapUrl, DateTime updateDate, string source, string author, string summary, string imageUrl
            , string tags, string seoTitle, string seoKeywords, string seoDescription, int updateAccountID
            , string updateAccountName)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (title == null)
                {
                    message = @"标题不能为空";
                    return false;
                }
                title = title.Trim();
                if (title == "")
                {
                    message = @"标题不能为空";
                    return false;
                }
                if (title.Length > 50)
                {
                    message = @"标题不能超过50个字符";
                    return false;
                }
                if (titleStyle != null)
                {
                    titleStyle = titleStyle.Trim();
                    if (titleStyle.Length > 50)
                    {
                        message = @"标题样式不能超过50个字符";
                        return false;
                    }
                }
                if (source != null)
                {
                    source = source.Trim();
                    if (source.Length > 50)
                    {
                        message = @"来源不能超过50个字符";
                        return false;
                    }
                }
                if (author != null)
                {
                    author = author.Trim();
                    if (author.Length > 50)
                    {
                        message = @"作者不能超过50个字符";
                        return false;
                    }
                }
                if (summary != null && summary.Length > 255)
                {
                    message = @"摘要不能超过255个字符";
                    return false;
                }
                if (url != null)
                {
                    url = url.Trim();
                    if (url.Length > 255)
                    {
                        message = @"跳转网址不能超过255个字符";
                        return false;
                    }
                }
                if (wapUrl != null)
                {
                    wapUrl = wapUrl.Trim();
                    if (wapUrl.Length > 255)
                    {
                        message = @"WAP跳转网址不能超过255个字符";
                        return false;
                    }
                }
                if (string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(wapUrl))
                {
                    message = @"跳转网址不能为空";
                    return false;
                }
                if (string.IsNullOrEmpty(wapUrl) && !string.IsNullOrEmpty(url))
                {
                    message = @"WAP跳转网址不能为空";
                    return false;
                }
                if (imageUrl != null)
                {
                    imageUrl = imageUrl.Trim();
                    if (imageUrl.Length > 150)
                    {
                        message = @"封面图片地址不能超过255个字符";
                        return false;
                    }
                }
                if (tags != null)
                {
                    tags = tags.Trim();
                    if (tags.Length > 100)
                    {
                        message = @"标签不能超过100个字符";
                        return false;
                    }
                }
                if (seoTitle != null)
                {
                    seoTitle = seoTitle.Trim();
                    if (seoTitle.Length > 50)
                    {
                        message = @"SEO标题不能超过50个字符";
                        return false;
                    }
                }
                if (seoKeywords != null)
                {
                    seoKeywords = seoKeywords.Trim();
                    if (seoKeywords.Length > 255)
                    {
                        message = @"SEO关键字不能超过255个字符";
                        return false;
                    }
                }
                if (seoDescription != null)
                {
                    seoDescription = seoDescription.Trim();
                    if (seoDescription.Length > 255)
                    {
                        message = @"SEO描述不能超过255个字符";
                        return false;
                    }
                }
                if (updateAccountName == null)
                {
                    message = @"编辑姓名不能为空";
                    return false;
                }
                updateAccountName = updateAccountName.Trim();
                if (updateAccountName == "")
                {
                    message = @"编辑姓名不能为空";
                    return false;
                }
                if (updateAccountName.Length > 50)
                {
                    message = @"编辑姓名不能超过50个字符";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article();
                var dalQuote = new Quote();
                // The stored row supplies the channel, the old field values used when comparing
                // quotes, the review flags, and the creation date used to build the page path.
                var dr = dalArticle.GetSimpleRow(siteID, id);
                var channelID = System.Convert.ToInt32(dr["ChannelID"]);
                // Uniqueness is checked only when the title actually changed, so saving an article
                // under its own title is not seen as a duplicate.
                if (title != dr["Title"].ToString() && dalArticle.Exists(siteID, channelID, title))
                {
                    message = @"标题 " + title + @" 已存在";
                    return false;
                }
                var r = new Regex(@"\{\$lordator_page_break_tag\}|(?<=src\s*?=\s*?"").*?(?="")|(?<=href\s*?=\s*?"").*?(/\d+?/\d+?\-\d+?/\d+?_\d+?_\d+?\.shtml|/index\.shtml)(?="")|(?<=src\s*?=\s*?').*?(?=')|(?<=href\s*?=\s*?').*?(/\d+?/\d+?\-\d+?/\d+?_\d+?_\d+?\.shtml|/index\.shtml)(?=')|(?<=url\(\s*?"").*?(?=""\s*?\))|(?<=url\(\s*?').*?(?='\s*?\))|(?<=url\(\s*?).*?(?=\s*?\))",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                var ms = content == null ? null : r.Matches(content);
                string[] siteUrls = null;
                string[] siteWapUrls = null;
                DataTable[] dts = null;
                var serverType = 0;
                string serverUrl = null;
                string rootPath = null;
                var dalSite = new CMS.DAL.Site();
                // Loaded unconditionally, unlike in AddArticle, because the quote update at the
                // end loops over these site ids even when no link needs rewriting.
                var siteIDs = dalSite.GetIDs(siteID);
                // The address and server tables are loaded under the same conditions as in
                // AddArticle. The rewrite passes that follow rely on them only when those
                // conditions hold.
                if ((ms != null && ms.Count > 0) || (!string.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file")) || (!string.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file")))
                {
                    var dalServer = new FileServer.DAL.Server();
                    siteUrls = new string[siteIDs.Length];
                    siteWapUrls = new string[siteIDs.Length];
                    dts = new DataTable[siteIDs.Length];
                    for (var i = 0; i < siteIDs.Length; i++)
                    {
                        siteUrls[i] = dalSite.GetUrl(siteIDs[i]);
                        siteWapUrls[i] = dalSite.GetWapUrl(siteIDs[i]);
                        dts[i] = dalServer.GetTop(siteIDs[i], 0);
                    }
                }
                if (!string.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file"))
                {
                    var replaced = false;
                    for (var i = 0; i < siteIDs.Length && !replaced; i++)
                    {
                        for (var j = dts[i].Rows.Count - 1; j > -1; j--)
                        {
                            serverType = System.Convert.ToInt32(dts[i].Rows[j]["Type"]);
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (url.StartsWith(siteUrls[i]) && (siteWapUrls[i].Length <= siteUrls[i].Length || !url.StartsWith(siteWapUrls[i])))
                                {
                                    url = @"{$site" + siteIDs[i] + @"}" + url.Substring(siteUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                if (url.StartsWith(siteWapUrls[i]) && (siteUrls[i].Length <= siteWapUrls[i].Length || !url.StartsWith(siteUrls[i])))
                                {
                                    url = @"{$site" + siteIDs[i] + @"}" + url.Substring(siteWapUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dts[i].Rows[j]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                rootPath = dts[i].Rows[j]["RootPath"].ToString();
                                if (url.StartsWith(siteUrls[i] + rootPath))
                                {
                                    url = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + url.Substring(siteUrls[i].Length + rootPath.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else
                            {
                                serverUrl = dts[i].Rows[j]["Url"].ToString();
                                if (url.StartsWith(serverUrl))
                                {
                                    url = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + url.Substring(serverUrl.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file"))
                {
                    var replaced = false;
                    for (var i = 0; i < siteIDs.Length && !replaced; i++)
                    {
                        for (var j = dts[i].Rows.Count - 1; j > -1; j--)
                        {
                            serverType = System.Convert.ToInt32(dts[i].Rows[j]["Type"]);
                            if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                            {
                                if (wapUrl.StartsWith(siteUrls[i]) && (siteWapUrls[i].Length <= siteUrls[i].Length || !wapUrl.StartsWith(siteWapUrls[i])))
                                {
                                    wapUrl = @"{$site" + siteIDs[i] + @"}" + wapUrl.Substring(siteUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                            {
                                if (wapUrl.StartsWith(siteWapUrls[i]) && (siteUrls[i].Length <= siteWapUrls[i].Length || !wapUrl.StartsWith(siteUrls[i])))
                                {
                                    wapUrl = @"{$site" + siteIDs[i] + @"}" + wapUrl.Substring(siteWapUrls[i].Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else if (System.Convert.ToInt32(dts[i].Rows[j]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                            {
                                rootPath = dts[i].Rows[j]["RootPath"].ToString();
                                if (wapUrl.StartsWith(siteUrls[i] + rootPath))
                                {
                                    wapUrl = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + wapUrl.Substring(siteUrls[i].Length + rootPath.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                            else
                            {
                                serverUrl = dts[i].Rows[j]["Url"].ToString();
                                if (wapUrl.StartsWith(serverUrl))
                                {
                                    wapUrl = @"{$file" + siteIDs[i] + @"-" + dts[i].Rows[j]["ID"] + @"}" + wapUrl.Substring(serverUrl.Length);
                                    replaced = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Content rebuild identical to AddArticle's: the text between matches is kept, and
                // each match is replaced by its placeholder, re-hosted image, emoticon copy or
                // page-break element.
                if (ms != null && ms.Count > 0)
                {
                    var sb = new StringBuilder();
                    string dir = null;
                    string fileName = null;
                    Stream stream = null;
                    string link = null;
                    string lowerLink = null;
                    int imageServerID = dalSite.GetImageServerID(siteID);
                    var bllIO = new FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, imageServerID);
                    if (ms[0].Index > 0)
                    {
                        sb.Append(content.Substring(0, ms[0].Index));
                    }
                    for (var i = 0; i < ms.Count; i++)
                    {
                        link = ms[i].Value;
                        if (link == @"{$lordator_page_break_tag}")//分页
                        {
                            link = @"<eqml:pagebreak></eqml:pagebreak>";
                        }
                        else if (Text.Contains(link, @"js/ueditor/dialogs/emotion/images/"))//内置表情符号,处理方法不同
                        {
                            #region 内置表情符号

                            try
                            {
                                dir = link.Substring(0, link.LastIndexOf('/'));
                                dir = @"emotion/" + dir.Substring(dir.LastIndexOf('/') + 1) + @"/";
                                fileName = link.Substring(link.LastIndexOf('/') + 1);
                                if (!bllIO.ExistsFile(dir + fileName))
                                {
                                    stream = Http.Request(link, 5000);
                                    link = FileServer.BLL.Utility.UploadFile(physicalApplicationPath, siteID, imageServerID, dir, fileName, true, false, stream, 0, 0, 1);
                                }
                                else
                                {
                                    link = @"{$file" + siteID + @"-" + imageServerID + @"}" + dir + fileName;
                                }
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }

                            #endregion
                        }
                        else
                        {
                            var replaced = false;
                            for (var j = 0; j < siteIDs.Length && !replaced; j++)
                            {
                                for (var k = dts[j].Rows.Count - 1; k > -1; k--)
                                {
                                    serverType = System.Convert.ToInt32(dts[j].Rows[k]["Type"]);
                                    if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                                    {
                                        if (link.StartsWith(siteUrls[j]) && (siteWapUrls[j].Length <= siteUrls[j].Length || !link.StartsWith(siteWapUrls[j])))
                                        {
                                            link = @"{$site" + siteIDs[j] + @"}" + link.Substring(siteUrls[j].Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                    else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                                    {
                                        if (link.StartsWith(siteWapUrls[j]) && (siteUrls[j].Length <= siteWapUrls[j].Length || !link.StartsWith(siteUrls[j])))
                                        {
                                            link = @"{$site" + siteIDs[j] + @"}" + link.Substring(siteWapUrls[j].Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                    else if (System.Convert.ToInt32(dts[j].Rows[k]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                                    {
                                        rootPath = dts[j].Rows[k]["RootPath"].ToString();
                                        if (link.StartsWith(siteUrls[j] + rootPath))
                                        {
                                            link = @"{$file" + siteIDs[j] + @"-" + dts[j].Rows[k]["ID"] + @"}" + link.Substring(siteUrls[j].Length + rootPath.Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        serverUrl = dts[j].Rows[k]["Url"].ToString();
                                        if (link.StartsWith(serverUrl))
                                        {
                                            link = @"{$file" + siteIDs[j] + @"-" + dts[j].Rows[k]["ID"] + @"}" + link.Substring(serverUrl.Length);
                                            replaced = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            lowerLink = link.ToLower();
                            if (lowerLink.EndsWith(@".gif") || lowerLink.EndsWith(@".jpg") || lowerLink.EndsWith(@".jpeg") || lowerLink.EndsWith(@".bmp") || lowerLink.EndsWith(@".png"))
                            {
                                try
                                {
                                    stream = Http.Request(link, 5000);
                                    link = FileServer.BLL.Utility.UploadFile(physicalApplicationPath, siteID, imageServerID, lowerLink.Substring(lowerLink.LastIndexOf('/') + 1), false, true, stream, 0, 0);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        sb.Append(link);
                        if (i == ms.Count - 1)
                        {
                            if (content.Length > ms[i].Index + ms[i].Value.Length)
                            {
                                sb.Append(content.Substring(ms[i].Index + ms[i].Value.Length));
                            }
                        }
                        else
                        {
                            sb.Append(content.Substring(ms[i].Index + ms[i].Value.Length, ms[i + 1].Index - (ms[i].Index + ms[i].Value.Length)));
                        }
                    }
                    content = sb.ToString();
                }
                var dalChannel = new CMS.DAL.Channel();
                // When an article that had no jump URL gets one, its published page is unpublished
                // first. Any message set by that call is overwritten by the save message below.
                if (!string.IsNullOrEmpty(url) && string.IsNullOrEmpty(dr["Url"].ToString()))//非外链转外链
                {
                    CMS.BLL.Action.UnPublishArticle(ref message, physicalApplicationPath, siteID, id);
                }
                // The article's current passed and deleted flags, together with the channel's
                // review setting, decide the three flags written by Update.
                bool channelIsCheck = dalChannel.GetIsCheck(siteID, channelID);
                bool articleIsPassed = Convert.ToBool(dr["IsPassed"]);
                bool articleIsDeleted = Convert.ToBool(dr["IsDeleted"]);
                // Review applies when the channel requires it, or when the article has not yet
                // passed. Otherwise the else branch saves it as already passed.
                if (channelIsCheck || !articleIsPassed)
                {
                    if (articleIsPassed)
                    {
                        if (articleIsDeleted)
                        {
                            // A passed article that sits in the recycle bin is saved with all
                            // three flags false and gets a plain save message.
                            dalArticle.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, content, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, false, false, false, updateAccountID, updateAccountName);
                            message = "保存成功";
                        }
                        else
                        {
                            // A passed, live article in a review channel gets the same all-false
                            // flags, and the message tells the editor that it has gone back to
                            // review.
                            dalArticle.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, content, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, false, false, false, updateAccountID, updateAccountName);
                            message = "保存成功,已转到审核站,处于待审核状态";
                        }
                    }
                    else
                    {
                        // An article that has not passed is saved with only the first flag set,
                        // and the message does not mention review.
                        dalArticle.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, content, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, true, false, false, updateAccountID, updateAccountName);
                        message = "保存成功";
                    }
                }
                else//无需审核
                {
                    // A channel without review and an already passed article: the first two flags
                    // are set, so the article stays passed after the edit.
                    dalArticle.Update(siteID, id, title, titleStyle, isImage, isMedia, isOther, content, url, wapUrl, updateDate, source, author, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, true, true, false, updateAccountID, updateAccountName);
                    message = "保存成功";
                }

                #region 更新引用

                // turl and twapUrl default to the new jump URLs. They are replaced per quote below
                // only when the article has no jump URL.
                string turl = url;
                string twapUrl = wapUrl;
                var tcreateDate = Convert.ToDateTime(dr["CreateDate"]);
                DataTable dtQuote = null;
                int tid;
                string ttitle;
                string ttitleStyle;
                string tsummary;
                string timageUrl;
                bool tisChecked;
                bool tisPassed;
                for (var i = 0; i < siteIDs.Length; i++)
                {
                    // Quotes are found by the article's generated page path, built from the
                    // creation date without zero padding, "/3_", and the id. With hour 9, minute 5
                    // and second 30 the time part is "9530". Each site in siteIDs is searched, and
                    // a null table is skipped.
                    dtQuote = dalQuote.GetTop(siteIDs[i], @"{$site" + siteID + @"}" + tcreateDate.Value.Year + @"/" + tcreateDate.Value.Month + @"-" + tcreateDate.Value.Day + @"/3_" + tcreateDate.Value.Hour + tcreateDate.Value.Minute + tcreateDate.Value.Second + @"_" + id + @".shtml");
                    if (dtQuote != null)
                    {
                        for (var j = 0; j < dtQuote.Rows.Count; j++)
                        {
                            tid = System.Convert.ToInt32(dtQuote.Rows[j]["ID"]);
                            ttitle = dtQuote.Rows[j]["Title"].ToString();
                            // A quote field is overwritten only if it still equals the article's
                            // old value, so titles, styles, summaries or images that were edited
                            // on the quote itself are kept.
                            if (ttitle == dr["Title"].ToString())
                            {
                                ttitle = title;
                            }
                            ttitleStyle = dtQuote.Rows[j]["TitleStyle"].ToString();
                            if (ttitleStyle == dr["TitleStyle"].ToString())
                            {
                                ttitleStyle = titleStyle;
                            }
                            // Without a jump URL the quote keeps its own stored URLs. With one,
                            // every quote is pointed at the new jump URLs.
                            if (string.IsNullOrEmpty(url))
                            {
                                turl = dtQuote.Rows[j]["Url"].ToString();
                                twapUrl = dtQuote.Rows[j]["WapUrl"].ToString();
                            }
                            tsummary = dtQuote.Rows[j]["Summary"].ToString();
                            if (tsummary == dr["Summary"].ToString())
                            {
                                tsummary = summary;
                            }
                            timageUrl = dtQuote.Rows[j]["ImageUrl"].ToString();
                            if (timageUrl == dr["ImageUrl"].ToString())
                            {
                                timageUrl = imageUrl;
                            }
                            // The quote's review flags are kept unless its own channel requires
                            // review.
                            tisChecked = Convert.ToBool(dtQuote.Rows[j]["IsChecked"]);
                            tisPassed = Convert.ToBool(dtQuote.Rows[j]["IsPassed"]);
                            // In a reviewing channel a passed quote is reset to both flags false,
                            // while an unpassed one is set to checked but not passed.
                            if (dalChannel.GetIsCheck(siteIDs[i], System.Convert.ToInt32(dtQuote.Rows[j]["ChannelID"])))
                            {
                                if (tisPassed)
                                {
                                    tisChecked = false;
                                    tisPassed = false;
                                }
                                else
                                {
                                    tisChecked = true;
                                    tisPassed = false;
                                }
                            }
                            // Fields that the code never compares, such as source, author, tags
                            // and the image, media and other flags, are always copied from the
                            // article.
                            dalQuote.Update(siteIDs[i], tid, ttitle, ttitleStyle, isImage, isMedia, isOther, turl, twapUrl, updateDate, source, author, tsummary, timageUrl, tags, tisChecked, tisPassed, false, updateAccountID, updateAccountName);
                        }
                    }
                }

                #endregion

                // A true return keeps the message chosen by the review branch above.
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        #endregion

        #region MoveArticle

        /// <summary>
        /// Moves one article to another channel inside a transaction. Because pin numbers are kept
        /// per channel, its old pin is removed and the old channel's numbers are closed up before
        /// the move.
        /// </summary>
        public static bool MoveArticle(ref string message, int siteID, int id, int channelID)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            // Created before the try, so the catch can roll back with the same id.
            var transactionID = Random.Next(1, int.MaxValue);
            try
            {
                var dalArticle = new CMSArticle.DAL.Article(transactionID);
                var oldChannelID = dalArticle.GetChannelID(siteID, id);
                // The transaction begins before the lock, so the pin removal and the channel
                // update commit or roll back as one unit.
                CMSArticle.DAL.Utilty.BeginTransaction(siteID, transactionID);//事务开始
                // Moving an article to the channel it is already in leaves its pin alone. Update
                // still runs, and success is reported.
                if (oldChannelID != channelID)
                {
                    lock (_setArticleTopNumberLock)
                    {
                        //转移之前清除原有的置顶
                        var topNumber = dalArticle.GetTopNumber(siteID, id);
                        // Same unpin-and-renumber steps as CancelArticleTopNumber, but against the
                        // old channel. The article then arrives in the new channel unpinned.
                        if (topNumber <= 2000000000)
                        {
                            dalArticle.UpdateTopNumber(siteID, id, int.MaxValue);
                            if (dalArticle.ExistsTopNumber(siteID, oldChannelID, 2000000000))
                            {
                                dalArticle.DecTopNumber(siteID, oldChannelID, topNumber + 1, dalArticle.GetMaxTopNumber(siteID, oldChannelID, 2000000000));
                            }
                        }
                    }
                }
                // The channel is changed last, after the old channel's numbering has been
                // repaired.
                dalArticle.Update(siteID, id, channelID);
                CMSArticle.DAL.Utilty.CommitTransaction(siteID, transactionID);//事务提交
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                CMSArticle.DAL.Utilty.RollbackTransaction(siteID, transactionID);//事务回滚
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch move in one transaction. Each article's pin is cleared in its own old channel,
        /// then every id is moved with a single Update.
        /// </summary>
        public static bool MoveArticle(ref string message, int siteID, int[] ids, int channelID)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            var transactionID = Random.Next(1, int.MaxValue);
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要移动的文章";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article(transactionID);
                CMSArticle.DAL.Utilty.BeginTransaction(siteID, transactionID);//事务开始
                // The lock is taken and released per id. Reading the old channel per id allows a
                // batch that mixes source channels.
                for (var i = 0; i < ids.Length; i++)
                {
                    int id = ids[i];
                    int oldChannelID = dalArticle.GetChannelID(siteID, id);
                    if (oldChannelID != channelID)
                    {
                        lock (_setArticleTopNumberLock)
                        {
                            //转移之前清除原有的置顶
                            int topNumber = dalArticle.GetTopNumber(siteID, id);
                            if (topNumber <= 2000000000)
                            {
                                dalArticle.UpdateTopNumber(siteID, id, int.MaxValue);
                                if (dalArticle.ExistsTopNumber(siteID, oldChannelID, 2000000000))
                                {
                                    dalArticle.DecTopNumber(siteID, oldChannelID, topNumber + 1, dalArticle.GetMaxTopNumber(siteID, oldChannelID, 2000000000));
                                }
                            }
                        }
                    }
                }
                // Ids already in the target channel are passed to Update as well. Only their pins
                // were left alone.
                dalArticle.Update(siteID, ids, channelID);
                CMSArticle.DAL.Utilty.CommitTransaction(siteID, transactionID);//事务提交
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                CMSArticle.DAL.Utilty.RollbackTransaction(siteID, transactionID);//事务回滚
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region EliteArticle

        /// <summary>
        /// Quotes an article into another site and channel by adding a Quote row that copies its
        /// display fields and points at its jump URL, or at its generated static page.
        /// </summary>
        public static bool EliteArticle(ref string message, int siteID, int id, int toSiteID, int toChannelID, int createAccountID, string createAccountName)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                var dalChannel = new CMS.DAL.Channel();
                var dalArticle = new CMSArticle.DAL.Article();
                var dalQuote = new Quote();
                var dr = dalArticle.GetSimpleRow(siteID, id);
                // Duplicates are checked by title in the target channel, not by source article, so
                // a different article with the same title also blocks the quote.
                if (dalQuote.Exists(toSiteID, toChannelID, dr["Title"].ToString()))
                {
                    message = @"标题 " + dr["Title"] + @" 已存在";
                    return false;
                }
                var url = dr["Url"].ToString();
                var wapUrl = dr["WapUrl"].ToString();
                // Without a jump URL the quote links to the article's generated page, built from
                // the creation date and the id in the same format the quote search in
                // UpdateArticle uses, and the WAP link is set to the same value.
                if (string.IsNullOrEmpty(url))
                {
                    var createDate = Convert.ToDateTime(dr["CreateDate"]);
                    url = @"{$site" + siteID + @"}" + createDate.Value.Year + @"/" + createDate.Value.Month + @"-" + createDate.Value.Day + @"/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + @"_" + id + @".shtml";
                    wapUrl = url;
                }
                // isCheck is true when the target channel needs no review. It fills both review
                // flags, so the quote is live at once or waits for review.
                var isCheck = !dalChannel.GetIsCheck(toSiteID, toChannelID);
                dalQuote.Add(toSiteID, toChannelID, dr["Title"].ToString(), dr["TitleStyle"].ToString(), Convert.ToBool(dr["IsImage"]), Convert.ToBool(dr["IsMedia"]), Convert.ToBool(dr["IsOther"]), url, wapUrl, new DateTime(System.DateTime.Now), new DateTime(System.DateTime.Now), dr["Source"].ToString(), dr["Author"].ToString(), dr["Summary"].ToString(), dr["ImageUrl"].ToString(), dr["Tags"].ToString(), int.MaxValue, false, isCheck, isCheck, false, null, createAccountID, createAccountName, createAccountID, createAccountName);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch quoting. Each duplicate title is skipped and added to the message, and the rest
        /// are still added.
        /// </summary>
        public static bool EliteArticle(ref string message, int siteID, int[] ids, int toSiteID, int toChannelID, int createAccountID, string createAccountName)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要引用的对象";
                    return false;
                }
                var dalChannel = new CMS.DAL.Channel();
                var dalArticle = new CMSArticle.DAL.Article();
                var dalQuote = new Quote();
                DataRow dr = null;
                string url = null;
                string wapUrl = null;
                DateTime createDate = null;
                int i;
                for (i = 0; i < ids.Length; i++)
                {
                    dr = dalArticle.GetSimpleRow(siteID, ids[i]);
                    if (dalQuote.Exists(toSiteID, toChannelID, dr["Title"].ToString()))
                    {
                        // Duplicate notices are joined with <br/>. The method relies on message
                        // arriving empty: any text that is already there, or any duplicate, makes
                        // it return false even though the other quotes were added.
                        if (string.IsNullOrEmpty(message))
                        {
                            message += @"标题 " + dr["Title"] + @" 已存在";
                        }
                        else
                        {
                            message += @"<br/>标题 " + dr["Title"] + @" 已存在";
                        }
                        continue;
                    }
                    url = dr["Url"].ToString();
                    wapUrl = dr["WapUrl"].ToString();
                    if (string.IsNullOrEmpty(url))
                    {
                        createDate = Convert.ToDateTime(dr["CreateDate"]);
                        url = @"{$site" + siteID + @"}" + createDate.Value.Year + @"/" + createDate.Value.Month + @"-" + createDate.Value.Day + @"/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + @"_" + ids[i] + @".shtml";
                        wapUrl = url;
                    }
                    var isCheck = !dalChannel.GetIsCheck(toSiteID, toChannelID);
                    dalQuote.Add(toSiteID, toChannelID, dr["Title"].ToString(), dr["TitleStyle"].ToString(), Convert.ToBool(dr["IsImage"]), Convert.ToBool(dr["IsMedia"]), Convert.ToBool(dr["IsOther"]), url, wapUrl, new DateTime(System.DateTime.Now), new DateTime(System.DateTime.Now), dr["Source"].ToString(), dr["Author"].ToString(), dr["Summary"].ToString(), dr["ImageUrl"].ToString(), dr["Tags"].ToString(), int.MaxValue, false, isCheck, isCheck, false, null, createAccountID, createAccountName, createAccountID, createAccountName);
                }
                // True only when no duplicate was found. Otherwise the accumulated list is
                // returned as the failure message.
                if (string.IsNullOrEmpty(message))
                {
                    message = @"操作成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region PassArticle

        /// <summary>
        /// Marks an article as checked and passed, and clears any rejection reason by passing null.
        /// </summary>
        public static bool PassArticle(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsChecked(siteID, id, true);
                dalArticle.UpdateIsPassed(siteID, id, true, null);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch approval. Both flag updates run over the whole id array, and only a null array is
        /// rejected.
        /// </summary>
        public static bool PassArticle(ref string message, int siteID, int[] ids)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要审核的文章";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsChecked(siteID, ids, true);
                dalArticle.UpdateIsPassed(siteID, ids, true, null);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region UnPassArticle

        /// <summary>
        /// Rejects an article: it is marked checked but not passed, and noPassedReason is stored.
        /// No publishing-state test is made before the writes.
        /// </summary>
        public static bool UnPassArticle(ref string message, int siteID, int id, string noPassedReason)
        {
            try
            {
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsChecked(siteID, id, true);
                dalArticle.UpdateIsPassed(siteID, id, false, noPassedReason);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch rejection with one shared reason for all ids.
        /// </summary>
        public static bool UnPassArticle(ref string message, int siteID, int[] ids, string noPassedReason)
        {
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要退稿的文章";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsChecked(siteID, ids, true);
                dalArticle.UpdateIsPassed(siteID, ids, false, noPassedReason);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region ReCheckArticle

        /// <summary>
        /// Sends an article back for review by clearing only its checked flag, so its passed flag
        /// keeps its current value.
        /// </summary>
        public static bool ReCheckArticle(ref string message, int siteID, int id)
        {
            try
            {
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsChecked(siteID, id, false);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch form of the resubmission, with the same single-flag update.
        /// </summary>
        public static bool ReCheckArticle(ref string message, int siteID, int[] ids)
        {
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要提交的文章";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsChecked(siteID, ids, false);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region DeletedArticle

        /// <summary>
        /// Soft delete: the article is first unpinned through CancelArticleTopNumber, so the
        /// channel's pin numbers close up, and it is then flagged as deleted.
        /// </summary>
        public static bool DeletedArticle(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                var dalArticle = new CMSArticle.DAL.Article();
                // If the cancel fails, its own message is returned unchanged and the article is
                // not flagged.
                if (CancelArticleTopNumber(ref message, siteID, id))
                {
                    dalArticle.UpdateIsDeleted(siteID, id, true);
                    message = @"删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch soft delete. The batch cancel runs in its own transaction, and the deleted flags
        /// are set only after it commits.
        /// </summary>
        public static bool DeletedArticle(ref string message, int siteID, int[] ids)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要放入回收站的文章";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article();
                if (CancelArticleTopNumber(ref message, siteID, ids))
                {
                    dalArticle.UpdateIsDeleted(siteID, ids, true);
                    message = @"删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region UnDeletedArticle

        /// <summary>
        /// Restores an article by clearing its deleted flag. Its pin was removed on deletion, so it
        /// comes back unpinned.
        /// </summary>
        public static bool UnDeletedArticle(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsDeleted(siteID, id, false);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch restore; only a null array is rejected.
        /// </summary>
        public static bool UnDeletedArticle(ref string message, int siteID, int[] ids)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要还原的文章";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article();
                dalArticle.UpdateIsDeleted(siteID, ids, false);
                message = @"操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region DeleteArticle

        /// <summary>
        /// Permanent delete. There is no direct publishing test, but CancelArticleTopNumber makes
        /// one, so during publishing this still returns false with that message.
        /// </summary>
        public static bool DeleteArticle(ref string message, int siteID, int id)
        {
            try
            {
                var dalArticle = new CMSArticle.DAL.Article();
                // The pin is removed and the channel renumbered before the row is deleted, so no
                // gap is left in the pinned order.
                if (CancelArticleTopNumber(ref message, siteID, id))
                {
                    dalArticle.Delete(siteID, id);
                    message = @"删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Batch permanent delete. The pins are cancelled in one transaction first, and the rows
        /// are deleted only when that succeeds.
        /// </summary>
        public static bool DeleteArticle(ref string message, int siteID, int[] ids)
        {
            try
            {
                if (ids == null)
                {
                    message = @"请先选择要删除的文章";
                    return false;
                }
                var dalArticle = new CMSArticle.DAL.Article();
                if (CancelArticleTopNumber(ref message, siteID, ids))
                {
                    dalArticle.Delete(siteID, ids);
                    message = @"删除成功";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion
    }
}
