/*
 * Holds part of the static Action class: updating a channel's settings, updating its template
 * paths, deleting a channel with its content, and rendering preview pages for the site index, a
 * channel index and an article. The three methods that change data give up at once while
 * StaticPage.IsPublishing is set. Every method reports through a bool result plus a ref message.
 * UpdateChannel and DeleteChannel share one random transaction ID between their DAL objects and
 * Utilty's Begin, Commit and Rollback calls. Each preview method records site ID, home path and
 * WAP flag in Site's per-thread collections, renders HTML through the template layer, writes it
 * with VirtualIO and returns the preview URL in message.
 */
using System;
using System.Data;

namespace LordaTor.CMS.BLL
{
    /// <summary>
    /// 系统操作(发布、预览、更新、删除等)业务逻辑类
    /// </summary>
    public partial class Action
    {
        #region 更新频道
        /// <summary>
        /// 更新频道
        /// </summary>
        public static bool UpdateChannel(ref string message, string physicalApplicationPath, int siteID, int id, int parentID, string fullName, byte type, string rootPath, string url, string wapUrl, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, bool isOpened, bool isCheck, bool isShowComment)
        {
            // This check runs before any validation, so nothing is read or written during a
            // publish. The caller gets false and the busy text.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            // The Channel DAL object is built with this ID, and the same ID goes to
            // BeginTransaction, CommitTransaction and RollbackTransaction. Those calls must all
            // use one value to address the same transaction.
            int transactionID = LordaTor.Random.Next(1, int.MaxValue);
            try
            {
                #region 检查

                // Null and whitespace-only names give the same message. Trimming happens before
                // the length test, so "  abc  " counts as 3 characters.
                if (fullName == null)
                {
                    message = "频道名称不能为空";
                    return false;
                }
                fullName = fullName.Trim();
                if (fullName == "")
                {
                    message = "频道名称不能为空";
                    return false;
                }
                if (fullName.Length > 50)
                {
                    message = "频道名称不能超过50个字符";
                    return false;
                }

                if (rootPath == null)
                {
                    message = "根路径不能为空";
                    return false;
                }
                // The trimmed root path must be 1 to 50 characters, must not start with '/' and
                // must end with '/'. For example, "news/" passes, while "/news/", "news" and a
                // lone "/" are all rejected.
                rootPath = rootPath.Trim();
                if (rootPath == "")
                {
                    message = "根路径不能为空";
                    return false;
                }
                if (rootPath.Length > 50)
                {
                    message = "根路径不能超过50个字符";
                    return false;
                }
                if (rootPath[0] == '/')
                {
                    message = "根路径格式不对,不能以 / 符号开头";
                    return false;
                }
                if (rootPath[rootPath.Length - 1] != '/')
                {
                    message = "根路径格式不对,必需以 / 符号结尾";
                    return false;
                }

                // The placeholder "{$firstinfourl}" skips the 255-character limit. It is cleared
                // to null only for the plain Channel type and is kept as-is for the other types.
                // Any other value is trimmed and length-checked.
                if (url != null)
                {
                    url = url.Trim();
                    if (url == "{$firstinfourl}")
                    {
                        if (type == (byte)LordaTor.CMS.Enum.ChannelType.Channel)
                        {
                            url = null;
                        }
                    }
                    else if (url.Length > 255)
                    {
                        message = "跳转网址不能超过255个字符";
                        return false;
                    }
                }

                // The WAP address follows exactly the same placeholder and 255-character rules as
                // url.
                if (wapUrl != null)
                {
                    wapUrl = wapUrl.Trim();
                    if (wapUrl == "{$firstinfourl}")
                    {
                        if (type == (byte)LordaTor.CMS.Enum.ChannelType.Channel)
                        {
                            wapUrl = null;
                        }
                    }
                    else if (wapUrl.Length > 255)
                    {
                        message = "WAP跳转网址不能超过255个字符";
                        return false;
                    }
                }

                // Unlike the neighbouring fields, summary is not trimmed, so leading and trailing
                // spaces count toward its 255 characters.
                if (summary != null && summary.Length > 255)
                {
                    message = "摘要不能超过255个字符";
                    return false;
                }

                // Each optional field is trimmed and capped: image 150, tags 100, SEO title 50,
                // SEO keywords and description 255. A null value passes through unchanged and is
                // handed to Update as null.
                if (imageUrl != null)
                {
                    imageUrl = imageUrl.Trim();
                    if (imageUrl.Length > 150)
                    {
                        message = "封面图片地址不能超过150个字符";
                        return false;
                    }
                }

                if (tags != null)
                {
                    tags = tags.Trim();
                    if (tags.Length > 100)
                    {
                        message = "标签不能超过100个字符";
                        return false;
                    }
                }

                if (seoTitle != null)
                {
                    seoTitle = seoTitle.Trim();
                    if (seoTitle.Length > 50)
                    {
                        message = "SEO标题不能超过50个字符";
                        return false;
                    }
                }
                if (seoKeywords != null)
                {
                    seoKeywords = seoKeywords.Trim();
                    if (seoKeywords.Length > 255)
                    {
                        message = "SEO关键字不能超过255个字符";
                        return false;
                    }
                }
                if (seoDescription != null)
                {
                    seoDescription = seoDescription.Trim();
                    if (seoDescription.Length > 255)
                    {
                        message = "SEO描述不能超过255个字符";
                        return false;
                    }
                }

                #endregion

                LordaTor.CMS.DAL.Channel channel = new LordaTor.CMS.DAL.Channel(transactionID);
                // The name, type and root-path checks below and the write all run while holding
                // the static _addChannelLock. Any other code that takes the same lock cannot claim
                // the same name or root path between the check and the update.
                lock (_addChannelLock)
                {
                    #region 锁内检查

                    // Sibling uniqueness under the requested parentID is tested only when the
                    // trimmed name differs from the stored one. An unchanged name skips the Exists
                    // lookup even when the parent changes.
                    if (fullName != channel.GetFullName(siteID, id))
                    {
                        if (channel.Exists(siteID, parentID, fullName))
                        {
                            message = "频道名称 " + fullName + " 已存在";
                            return false;
                        }
                    }

                    //当修改频道类型时
                    int oldType = channel.GetType(siteID, id);
                    // A type change is refused only when the old type is Quote and quotes exist,
                    // or the old type is Article and articles exist. Any other old type, or an
                    // empty channel, lets the change through.
                    if (type != oldType)
                    {
                        if (oldType != (byte)LordaTor.CMS.Enum.ChannelType.Page)
                        {
                            if (oldType == (byte)LordaTor.CMS.Enum.ChannelType.Quote)
                            {
                                //检查是否有引用
                                LordaTor.CMSQuote.DAL.Quote quote = new LordaTor.CMSQuote.DAL.Quote();
                                if (quote.Exists(siteID, id))
                                {
                                    message = "频道中已经有数据,不能改变频道类型";
                                    return false;
                                }
                            }
                            else if (oldType == (byte)LordaTor.CMS.Enum.ChannelType.Article)
                            {
                                //检查是否有文章
                                LordaTor.CMSArticle.DAL.Article article = new LordaTor.CMSArticle.DAL.Article();
                                if (article.Exists(siteID, id))
                                {
                                    message = "频道中已经有数据,不能改变频道类型";
                                    return false;
                                }
                            }
                        }
                    }

                    //当修改根路径时
                    if (rootPath != channel.GetRootPath(siteID, id))
                    {
                        //判断该路径是否为其它频道在未修改时的默认值,这种情况不允许修改
                        if (rootPath.Length > 8 && rootPath.StartsWith("channel/"))
                        {
                            try
                            {
                                // "channel/<n>/" is treated as the default root path of channel n.
                                // "channel/12/" parses to 12 and is refused unless id is 12. A
                                // suffix that does not parse, such as "channel/news/" or
                                // "channel/1/2/", throws inside the try. The exception is
                                // swallowed, and the path then only faces the ExistsRootPath test.
                                int rootPathChannelID = Int32.Parse(rootPath.Substring(8).TrimEnd('/'));
                                if (rootPathChannelID != id)
                                {
                                    message = "根路径 " + rootPath + " 是其它频道的默认根路径,不允许使用";
                                    return false;
                                }
                            }
                            catch (Exception) { }
                        }
                        //判断该路径是否为其它频道已使用的变更后的根路径
                        if (channel.ExistsRootPath(siteID, rootPath))
                        {
                            message = "根路径 " + rootPath + " 已被其它频道占用";
                            return false;
                        }
                    }

                    //修改跳转地址时,将原站点信息和站点服务器信息都给取出来,用后面的代码检查原URL使用是否正确
                    int[] siteIDs = null;
                    string[] urls = null;
                    string[] wapUrls = null;
                    DataTable[] servers = null;
                    int serverType = 0;
                    string serverUrl = null;
                    string serverRootPath = null;
                    // Site and server data are loaded only if url or wapUrl is a non-empty literal
                    // address, not yet in {$site or {$file form. urls, wapUrls and servers are
                    // parallel to siteIDs: index i always describes site siteIDs[i]. The later
                    // rewrite blocks use the same conditions, so the arrays are never null when
                    // those blocks run.
                    if ((!String.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file"))
                        || (!String.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file")))
                    {
                        LordaTor.CMS.DAL.Site site = new LordaTor.CMS.DAL.Site();
                        LordaTor.FileServer.DAL.Server server = new LordaTor.FileServer.DAL.Server();
                        siteIDs = site.GetIDs(siteID);
                        urls = new string[siteIDs.Length];
                        wapUrls = new string[siteIDs.Length];
                        servers = new DataTable[siteIDs.Length];
                        for (int i = 0; i < siteIDs.Length; i++)
                        {
                            urls[i] = site.GetUrl(siteIDs[i]);
                            wapUrls[i] = site.GetWapUrl(siteIDs[i]);
                            servers[i] = server.GetTop(siteIDs[i], 0);
                        }
                    }

                    //处理Url
                    if (!String.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file"))
                    {
                        //判断是否服务器地址
                        for (int i = 0; i < siteIDs.Length; i++)
                        {
                            // Rows are walked from last to first and sites in siteIDs order. The
                            // first matching rule rewrites url, and goto Url leaves both loops at
                            // once. If several rows match the same address, the later row in the
                            // table wins.
                            for (int j = servers[i].Rows.Count - 1; j > -1; j--)
                            {
                                serverType = System.Convert.ToInt32(servers[i].Rows[j]["Type"]);
                                if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                                {
                                    //判断是否为原服务器上站点目录
                                    if (url.StartsWith(urls[i]) && !(wapUrls[i].Length > urls[i].Length && url.StartsWith(wapUrls[i])))
                                    {
                                        url = "{$site" + siteIDs[i] + "}" + url.Substring(urls[i].Length);

                                        //保存后退出循环
                                        goto Url;
                                    }
                                }
                                else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                                {
                                    //判断是否为原服务器上WAP站点目录
                                    if (url.StartsWith(wapUrls[i]) && !(urls[i].Length > wapUrls[i].Length && url.StartsWith(urls[i])))
                                    {
                                        // This mirrors the Url branch with the roles of the two
                                        // prefixes swapped. The result still uses the {$site<id>}
                                        // form, so a WAP-prefix match and a site-prefix match
                                        // store the same kind of token with different stripped
                                        // prefixes.
                                        url = "{$site" + siteIDs[i] + "}" + url.Substring(wapUrls[i].Length);

                                        //保存后退出循环
                                        goto Url;
                                    }
                                }
                                else
                                {
                                    //判断是否为Html服务器上站点目录
                                    if (System.Convert.ToInt32(servers[i].Rows[j]["Mode"]) == (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot)
                                    {
                                        serverRootPath = servers[i].Rows[j]["RootPath"].ToString();
                                        if (url.StartsWith(urls[i] + serverRootPath))
                                        {
                                            url = "{$file" + siteIDs[i] + "-" + servers[i].Rows[j]["ID"].ToString() + "}" + url.Substring(urls[i].Length + serverRootPath.Length);

                                            //保存后退出循环
                                            goto Url;
                                        }
                                    }
                                    else
                                    {
                                        //判断是否为原服务器根URL
                                        serverUrl = servers[i].Rows[j]["Url"].ToString();
                                        if (url.StartsWith(serverUrl))
                                        {
                                            url = "{$file" + siteIDs[i] + "-" + servers[i].Rows[j]["ID"].ToString() + "}" + url.Substring(serverUrl.Length);

                                            //保存后退出循环
                                            goto Url;
                                        }
                                    }
                                }
                            }
                        }
                    }

                // Control reaches this label after a rewrite or when no row matched. An unmatched
                // literal address is saved exactly as the user typed it, after trimming.
                Url:

                    //处理WapUrl
                    if (!String.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file"))
                    {
                        //判断是否服务器地址
                        for (int i = 0; i < siteIDs.Length; i++)
                        {
                            // WAP address rewriting repeats the url loop rule for rule. It
                            // compares wapUrl against the same site URL, WAP URL and server
                            // prefixes, and exits through goto WapUrl.
                            for (int j = servers[i].Rows.Count - 1; j > -1; j--)
                            {
                                serverType = System.Convert.ToInt32(servers[i].Rows[j]["Type"]);
                                if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                                {
                                    //判断是否为原服务器上站点目录
                                    if (wapUrl.StartsWith(urls[i]) && !(wapUrls[i].Length > urls[i].Length && wapUrl.StartsWith(wapUrls[i])))
                                    {
                                        wapUrl = "{$site" + siteIDs[i] + "}" + wapUrl.Substring(urls[i].Length);

                                        //保存后退出循环
                                        goto WapUrl;
                                    }
                                }
                                else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                                {
                                    //判断是否为原服务器上WAP站点目录
                                    if (wapUrl.StartsWith(wapUrls[i]) && !(urls[i].Length > wapUrls[i].Length && wapUrl.StartsWith(urls[i])))
                                    {
                                        wapUrl = "{$site" + siteIDs[i] + "}" + wapUrl.Substring(wapUrls[i].Length);

                                        //保存后退出循环
                                        goto WapUrl;
                                    }
                                }
                                else
                                {
                                    //判断是否为Html服务器上站点目录
                                    if (System.Convert.ToInt32(servers[i].Rows[j]["Mode"]) == (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot)
                                    {
                                        serverRootPath = servers[i].Rows[j]["RootPath"].ToString();
                                        if (wapUrl.StartsWith(urls[i] + serverRootPath))
                                        {
                                            wapUrl = "{$file" + siteIDs[i] + "-" + servers[i].Rows[j]["ID"].ToString() + "}" + wapUrl.Substring(urls[i].Length + serverRootPath.Length);

                                            //保存后退出循环
                                            goto WapUrl;
                                        }
                                    }
                                    else
                                    {
                                        //判断是否为原服务器根URL
                                        serverUrl = servers[i].Rows[j]["Url"].ToString();
                                        if (wapUrl.StartsWith(serverUrl))
                                        {
                                            wapUrl = "{$file" + siteIDs[i] + "-" + servers[i].Rows[j]["ID"].ToString() + "}" + wapUrl.Substring(serverUrl.Length);

                                            //保存后退出循环
                                            goto WapUrl;
                                        }
                                    }
                                }
                            }
                        }
                    }

                WapUrl:


                    #endregion

                    int oldParentID = channel.GetParentID(siteID, id);
                    bool oldIsOpened = channel.GetIsOpened(siteID, id);

                    #region 提交事务
                    // The transaction opens only after every check has passed, so the validation
                    // returns above leave no open transaction.
                    LordaTor.CMS.DAL.Utilty.BeginTransaction(siteID, transactionID);

                    //如果父栏目和原始置顶排序序号改变则设置置顶排序序号
                    if (oldParentID != parentID)
                    {
                        // The static _setChannelTopNumberLock serialises the read-compute-write of
                        // top numbers. Without it, two moves into one parent could both read the
                        // same maximum.
                        lock (_setChannelTopNumberLock)
                        {
                            #region 调整置顶排序序号

                            // Example: the channel is number 2 among siblings 1..4, and the new
                            // parent's children go up to 5, so currentIndex is 6. ExistsChild and
                            // GetMaxTopNumber are read before Update, so the moving channel is not
                            // yet counted under the new parent. After the move, the old parent's
                            // maximum is read again, and DecTopNumber gets the range 3..4.
                            int originalIndex = channel.GetTopNumber(siteID, id);

                            int currentIndex = 1;
                            if (channel.ExistsChild(siteID, parentID))
                            {
                                currentIndex = channel.GetMaxTopNumber(siteID, parentID) + 1;
                            }

                            // Update must run before the old parent's maximum is read on the
                            // following lines. Otherwise the moved channel would still count among
                            // the old siblings.
                            channel.Update(siteID, id, parentID, fullName, type, rootPath, url, wapUrl, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, isOpened, isCheck, isShowComment);

                            if (channel.ExistsChild(siteID, oldParentID))
                            {
                                channel.DecTopNumber(siteID, oldParentID, originalIndex + 1, channel.GetMaxTopNumber(siteID, oldParentID));
                            }
                            // The moved channel takes the next free number under its new parent,
                            // or 1 when that parent had no children.
                            channel.UpdateTopNumber(siteID, id, currentIndex);
                            
                            #endregion
                        }
                    }
                    else
                    {
                        // With the parent unchanged, the top number is left alone and only the
                        // fields are written.
                        channel.Update(siteID, id, parentID, fullName, type, rootPath, url, wapUrl, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, isOpened, isCheck, isShowComment);
                    }
                    #endregion

                    // Commit happens before UnPublish, so unpublishing runs outside the
                    // transaction. UnPublish's bool result is ignored, and its message is replaced
                    // by the success text below.
                    LordaTor.CMS.DAL.Utilty.CommitTransaction(siteID, transactionID);

                    //关闭频道时取消发布
                    if (!isOpened && oldIsOpened)
                    {
                        // Unpublishing happens only on the change from open to closed. Reopening a
                        // closed channel publishes nothing here.
                        UnPublish(ref message, physicalApplicationPath, siteID, id, false, true, false);
                    }
                }
                message = "保存成功";
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the DAL reads before BeginTransaction, lands
                // here. Unlike the preview methods, the message is only ex.Message, without a
                // stack trace.
                LordaTor.CMS.DAL.Utilty.RollbackTransaction(siteID, transactionID);
                message = ex.Message;
                return false;
            }
        }
        #endregion

        #region 更新频道模板
        /// <summary>
        /// 更新频道模板
        /// </summary>
        public static bool UpdateChannel(ref string message, int siteID, int id, string indexTemplatePath, string contentTemplatePath, string searchTemplatePath, string searchQuoteTemplatePath, string searchArticleTemplatePath, string wapIndexTemplatePath, string wapContentTemplatePath, string wapSearchTemplatePath, string wapSearchQuoteTemplatePath, string wapSearchArticleTemplatePath)
        {
            // This overload uses no transaction and no lock. Each of the ten template paths is
            // trimmed, capped at 50 characters, and passed on as null when null.
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            try
            {
                if (indexTemplatePath != null)
                {
                    indexTemplatePath = indexTemplatePath.Trim();
                    if (indexTemplatePath.Length > 50)
                    {
                        message = "频道首页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (contentTemplatePath != null)
                {
                    contentTemplatePath = contentTemplatePath.Trim();
                    if (contentTemplatePath.Length > 50)
                    {
                        message = "内容页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (searchTemplatePath != null)
                {
                    searchTemplatePath = searchTemplatePath.Trim();
                    if (searchTemplatePath.Length > 50)
                    {
                        message = "搜索页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (searchQuoteTemplatePath != null)
                {
                    searchQuoteTemplatePath = searchQuoteTemplatePath.Trim();
                    if (searchQuoteTemplatePath.Length > 50)
                    {
                        message = "引用搜索页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (searchArticleTemplatePath != null)
                {
                    searchArticleTemplatePath = searchArticleTemplatePath.Trim();
                    if (searchArticleTemplatePath.Length > 50)
                    {
                        message = "文章搜索页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (wapIndexTemplatePath != null)
                {
                    wapIndexTemplatePath = wapIndexTemplatePath.Trim();
                    if (wapIndexTemplatePath.Length > 50)
                    {
                        message = "WAP频道首页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (wapContentTemplatePath != null)
                {
                    wapContentTemplatePath = wapContentTemplatePath.Trim();
                    if (wapContentTemplatePath.Length > 50)
                    {
                        message = "WAP内容页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (wapSearchTemplatePath != null)
                {
                    wapSearchTemplatePath = wapSearchTemplatePath.Trim();
                    if (wapSearchTemplatePath.Length > 50)
                    {
                        message = "WAP搜索页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (wapSearchQuoteTemplatePath != null)
                {
                    wapSearchQuoteTemplatePath = wapSearchQuoteTemplatePath.Trim();
                    if (wapSearchQuoteTemplatePath.Length > 50)
                    {
                        message = "WAP引用搜索页模板路径不能超过50个字符";
                        return false;
                    }
                }
                if (wapSearchArticleTemplatePath != null)
                {
                    wapSearchArticleTemplatePath = wapSearchArticleTemplatePath.Trim();
                    if (wapSearchArticleTemplatePath.Length > 50)
                    {
                        message = "WAP文章搜索页模板路径不能超过50个字符";
                        return false;
                    }
                }

                // The Channel object is built without a transaction ID, so the single Update call
                // stands on its own.
                LordaTor.CMS.DAL.Channel channel = new LordaTor.CMS.DAL.Channel();
                channel.Update(siteID, id, indexTemplatePath, contentTemplatePath, searchTemplatePath, searchQuoteTemplatePath, searchArticleTemplatePath, wapIndexTemplatePath, wapContentTemplatePath, wapSearchTemplatePath, wapSearchQuoteTemplatePath, wapSearchArticleTemplatePath);

                message = " 保存成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        #endregion

        #region 删除频道
        /// <summary>
        /// 删除频道
        /// </summary>
        public static bool DeleteChannel(ref string message, string physicalApplicationPath, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            // The same transaction ID is given to all three DAL objects below, so their deletes
            // commit or roll back together.
            int transactionID = LordaTor.Random.Next(1, int.MaxValue);

            try
            {
                LordaTor.CMSQuote.DAL.Quote quote = new LordaTor.CMSQuote.DAL.Quote(transactionID);
                LordaTor.CMSArticle.DAL.Article article = new LordaTor.CMSArticle.DAL.Article(transactionID);
                LordaTor.CMS.DAL.Channel channel = new LordaTor.CMS.DAL.Channel(transactionID);

                // The IDs from GetChildIDs are the set that quotes, articles and channels are all
                // deleted by.
                int[] ids = channel.GetChildIDs(siteID, id);
                // Published files are removed while the channel and its content still exist, since
                // UnPublish looks them up. Its message is overwritten below.
                UnPublish(ref message, physicalApplicationPath, siteID, id, true, true, true);

                #region 提交事务
                // Quotes and articles are deleted before the channels that hold them, all inside
                // the one transaction.
                LordaTor.CMS.DAL.Utilty.BeginTransaction(siteID, transactionID);
                quote.DeleteByChannelID(siteID, ids);
                article.DeleteByChannelID(siteID, ids);

                // Parent and top number must be read before channel.Delete, because the row is
                // gone afterwards.
                int parentID = channel.GetParentID(siteID, id);
                int originalIndex = channel.GetTopNumber(siteID, id);

                channel.Delete(siteID, ids);
                // Example: siblings numbered 1..5, with number 3 deleted, pass the range 4..5 to
                // DecTopNumber. The check is skipped when the parent has no children left.
                if (channel.ExistsChild(siteID, parentID))
                {
                    channel.DecTopNumber(siteID, parentID, originalIndex + 1, channel.GetMaxTopNumber(siteID, parentID));
                }
                #endregion

                LordaTor.CMS.DAL.Utilty.CommitTransaction(siteID, transactionID);
                message = "删除成功";
                return true;
            }
            catch (Exception ex)
            {
                // The rollback covers the database deletes. The UnPublish call ran before
                // BeginTransaction and is not part of this transaction.
                LordaTor.CMS.DAL.Utilty.RollbackTransaction(siteID, transactionID);

                message = ex.Message;
                return false;
            }
        }
        #endregion

        #region 预览首页
        /// <summary>
        /// 预览首页
        /// </summary>
        public static bool PreviewIndex(ref string message, string physicalApplicationPath, string applicationUrl, int siteID)
        {
            try
            {
                LordaTor.CMS.DAL.Site site = new LordaTor.CMS.DAL.Site();
                // An unknown siteID returns false with a not-found text. The finally block still
                // clears the thread entries.
                if (site.Exists(siteID))
                {
                    //在线程中记录SiteID,HomePath和IsWapPage信息
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(System.Threading.Thread.CurrentThread.ManagedThreadId))
                    {
                        // The three collections are keyed by the current managed thread ID. The
                        // ContainsKey test on CurrentSiteID alone chooses Add or overwrite for all
                        // three, so every add and remove in this file touches all three together.
                        // An empty home path fits a page written at the server root.
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, "");
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, false);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId] = "";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[System.Threading.Thread.CurrentThread.ManagedThreadId] = false;
                    }

                    string fileName = null;
                    int totalPage = 0;

                    // The "index" tag, the site's index template and natural language, and page 1
                    // drive the render. fileName and totalPage come back by ref but are not used
                    // for the index preview.
                    string html = LordaTor.CMS.Template.Site.GenerateStaticPage(ref fileName, ref totalPage, applicationUrl, "index", site.GetIndexTemplatePath(siteID), site.GetNaturalLanguage(siteID), siteID, 1).ToString();

                    // VirtualIO targets the site's HTML server, so the preview lands on the same
                    // server as published pages.
                    LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, site.GetHtmlServerID(siteID));

                    // The fixed name means each index preview overwrites the previous one.
                    io.WriteString("previewindex.shtml", false, html);
                    // The entries are removed here on success and again in finally, which also
                    // covers the not-found and exception paths.
                    LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    // On success, message carries the URL: the site URL plus the file name just
                    // written.
                    message = site.GetUrl(siteID) + "previewindex.shtml";
                    return true;
                }
                else
                {
                    message = "不存在SiteID=" + siteID + "的站点";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Errors return the full exception text, stack trace included, rather than only
                // the message.
                message = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
            }
        }
        #endregion

        #region 预览频道
        /// <summary>
        /// 预览频道
        /// </summary>
        public static bool PreviewChannel(ref string message, string physicalApplicationPath, string applicationUrl, int siteID, int channelID)
        {
            try
            {
                LordaTor.CMS.DAL.Channel channel = new LordaTor.CMS.DAL.Channel();
                if (channel.Exists(siteID, channelID))
                {
                    //计算HomePath
                    string homePath = null;
                    // Each non-empty segment of the root path adds one "../". For example,
                    // "news/sports/" has 2 segments and gives "../../". A path with no segments
                    // would leave homePath null.
                    string rootPath = channel.GetRootPath(siteID, channelID);
                    int level = rootPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
                    for (int i = 0; i < level; i++)
                    {
                        homePath += "../";
                    }
                    //在线程中记录SiteID,HomePath和IsWapPage信息
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(System.Threading.Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, siteID);
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, homePath);
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, false);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId] = homePath;
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[System.Threading.Thread.CurrentThread.ManagedThreadId] = false;
                    }

                    LordaTor.CMS.DAL.Site site = new LordaTor.CMS.DAL.Site();
                    string fileName = null;
                    int totalPage = 0;

                    // The random suffix in "index<channelID>_<random>" makes each preview render's
                    // tag distinct. The generator supplies fileName by ref.
                    string html = LordaTor.CMS.Template.Channel.GenerateStaticPage(ref fileName, ref totalPage, applicationUrl, "index" + channelID + "_" + LordaTor.Random.Next(1, int.MaxValue), channel.GetIndexTemplatePath(siteID, channelID), site.GetNaturalLanguage(siteID), siteID, channelID, 1).ToString();

                    rootPath = channel.GetRootPath(siteID, channelID);
                    // Everything before the first '/' is replaced by "preview", so "news/sports/"
                    // becomes "preview/sports/" and "news/" becomes "preview/". The directory
                    // depth stays the same, which keeps homePath correct. A root path without '/'
                    // makes Substring(-1) throw, which ends in the catch block.
                    rootPath = "preview" + rootPath.Substring(rootPath.IndexOf('/'));

                    LordaTor.FileServer.BLL.VirtualIO io = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, site.GetHtmlServerID(siteID));
                    // The preview directory is created on demand before the write.
                    if (!io.ExistsDirectory(rootPath))
                    {
                        io.CreateDirectory(rootPath);                        
                    }
                    io.WriteString(rootPath + fileName, false, html);

                    LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    // The returned URL is the site URL plus the preview directory plus the
                    // generated file name.
                    message = site.GetUrl(siteID) + rootPath + fileName;
                    return true;
                }
                else
                {
                    message = "不存在ChannelID=" + channelID + "的频道";
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
            }
        }
        #endregion

        #region 预览文章
        /// <summary>
        /// 预览文章
        /// </summary>
        public static bool PreviewArticle(ref string message, string physicalApplicationPath, string applicationUrl, int siteID, int id)
        {
            try
            {
                LordaTor.CMSArticle.DAL.Article article = new LordaTor.CMSArticle.DAL.Article();
                // A null row means no article with this ID in the site, and the method returns
                // false.
                DataRow row = article.GetSimpleRow(siteID, id);
                if (row != null)
                {
                    //在线程中记录SiteID,HomePath和IsWapPage信息
                    if (!LordaTor.CMS.DAL.Site.CurrentSiteID.ContainsKey(System.Threading.Thread.CurrentThread.ManagedThreadId))
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, siteID);
                        // "../../" matches the two-level "preview/<month>-<day>/" folder the pages
                        // are written to.
                        LordaTor.CMS.DAL.Site.CurrentHomePath.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, "../../");
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage.Add(System.Threading.Thread.CurrentThread.ManagedThreadId, false);
                    }
                    else
                    {
                        LordaTor.CMS.DAL.Site.CurrentSiteID[System.Threading.Thread.CurrentThread.ManagedThreadId] = siteID;
                        LordaTor.CMS.DAL.Site.CurrentHomePath[System.Threading.Thread.CurrentThread.ManagedThreadId] = "../../";
                        LordaTor.CMS.DAL.Site.CurrentIsWapPage[System.Threading.Thread.CurrentThread.ManagedThreadId] = false;
                    }

                    // The current time is read once, so every page of a multi-page article goes
                    // into the same folder even if rendering crosses midnight. Example: March 7
                    // gives "preview/3-7/", with no zero padding.
                    System.DateTime date = System.DateTime.Now;
                    string fileName = null, nextFileName = null;
                    int totalPage = 0;
                    int channelID = System.Convert.ToInt32(row["ChannelID"]);
                    //生成年文件需要,必须使用文章的年
                    DateTime? createDate = Convert.ToDateTime(row["CreateDate"]);

                    LordaTor.CMS.DAL.Site site = new LordaTor.CMS.DAL.Site();
                    LordaTor.CMS.DAL.Channel channel = new LordaTor.CMS.DAL.Channel();
                    string naturalLanguage = site.GetNaturalLanguage(siteID);
                    string templatePath = channel.GetContentTemplatePath(siteID, channelID);
                    // Hour, minute and second are joined with no separators. Example: created
                    // 9:05:30, article 42 gives "3_9530_42_<random>". All pages of this preview
                    // share the prefix.
                    string tagPrefix = "3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "_" + LordaTor.Random.Next(1, int.MaxValue);
                    // Rendering page 1 also sets totalPage by ref, which bounds the loop below.
                    string html = LordaTor.CMS.Template.Article.GenerateStaticPage(ref fileName, ref totalPage, applicationUrl, tagPrefix, templatePath, naturalLanguage, siteID, channelID, id, 1).ToString();

                    LordaTor.FileServer.BLL.VirtualIO userIO = new LordaTor.FileServer.BLL.VirtualIO(physicalApplicationPath, siteID, site.GetHtmlServerID(siteID));
                    if (!userIO.ExistsDirectory("preview/" + date.Month + "-" + date.Day + "/"))
                    {
                        userIO.CreateDirectory("preview/" + date.Month + "-" + date.Day + "/");
                    }
                    userIO.WriteString("preview/" + date.Month + "-" + date.Day + "/" + fileName, false, html);

                    // Pages 2..totalPage reuse the same tag prefix and template. Each page is
                    // written under the nextFileName the generator returns. totalPage is passed by
                    // ref and the bound is re-read on every pass.
                    for (int i = 2; i <= totalPage; i++)
                    {
                        html = LordaTor.CMS.Template.Article.GenerateStaticPage(ref nextFileName, ref totalPage, applicationUrl, tagPrefix, templatePath, naturalLanguage, siteID, channelID, id, i).ToString();

                        userIO.WriteString("preview/" + date.Month + "-" + date.Day + "/" + nextFileName, false, html);
                    }

                    LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    // Only the first page's URL is returned; later pages are written beside it in
                    // the same dated folder.
                    message = site.GetUrl(siteID) + "preview/" + date.Month + "-" + date.Day + "/" + fileName;
                    return true;
                }
                else
                {
                    message = "不存在ID=" + id + "的文章";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // As in the other previews, the full exception text is returned, and finally
                // clears this thread's entries.
                message = ex.ToString();
                return false;
            }
            finally
            {
                LordaTor.CMS.DAL.Site.CurrentSiteID.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentHomePath.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
                LordaTor.CMS.DAL.Site.CurrentIsWapPage.Remove(System.Threading.Thread.CurrentThread.ManagedThreadId);
            }
        }
        #endregion
    }
}
