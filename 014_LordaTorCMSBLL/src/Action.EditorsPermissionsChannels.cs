/*
 * Editor, permission and channel business operations for the CMS. Every method reports its result
 * as a bool plus a message passed back by ref, and turns any exception into that message instead
 * of rethrowing it. Writes are serialized by static lock objects shared across the partial class.
 * Operations that change several rows together take a random transaction id, which is given both
 * to the DAL constructors and to the Utilty Begin, Commit and Rollback calls. Permission grants
 * and revokes keep dependent operations in step. Channel creation and reordering are refused while
 * StaticPage.IsPublishing is set. Channel creation validates and trims its inputs, rewrites
 * absolute links into {$site} and {$file} placeholders, picks a sort number and templates, inserts
 * the row, then copies the parent's permissions.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using LordaTor.CMS.DAL;
using LordaTor.CMS.Template;
using LordaTor.FileServer.DAL;
using Channel = LordaTor.CMS.DAL.Channel;
using Utilty = LordaTor.CMS.DAL.Utilty;

namespace LordaTor.CMS.BLL
{
    /// <summary>
    /// Action操作业务逻辑类
    /// </summary>
    public partial class Action
    {
        #region 编辑人员管理

        /// <summary>
        /// 删除编辑人员
        /// </summary>
        /// <param name="message">操作结果信息</param>
        /// <param name="siteID">站点ID</param>
        /// <param name="accountID">账号ID</param>
        /// <returns>是否成功</returns>		
        public static bool DeleteEditor(ref string message, int siteID, int accountID)
        {
            // A random transactionID ties the editor and permission DAL objects to one shared
            // transaction. A commit or rollback on this id covers both deletes together.
            int transactionID = Random.Next(1, Int32.MaxValue);

            Editor editor = null;
            Permissions permissions = null;
            try
            {
                editor = new Editor(transactionID);
                permissions = new Permissions(transactionID);
                //开始
                lock (_addEditorLock)
                {
                    // The DAL objects are built before the lock. Only Begin, the two deletes and
                    // Commit are serialized against other editor changes.
                    Utilty.BeginTransaction(transactionID);
                    //删除编辑人员信息
                    editor.Delete(siteID, accountID);
                    //删除编辑人员权限
                    permissions.DeleteByAccountID(siteID, accountID);
                    // The commit happens inside the lock, so another editor change cannot
                    // interleave between the two deletes and the commit.
                    Utilty.CommitTransaction(transactionID);
                }
                // Success is reported only after the commit has returned, so a failed commit goes
                // to the catch and rolls back.
                message = "删除成功";
                return true;
            }
            catch (Exception ex)
            {
                // The rollback also runs when the failure happened in a constructor. In that case
                // nothing has been written under this id.
                Utilty.RollbackTransaction(transactionID);
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region 权限管理

        /// <summary>
        /// 添加权限
        /// </summary>
        /// <param name="message">操作结果信息</param>
        /// <param name="siteID">站点ID</param>
        /// <param name="channelID">频道ID</param>
        /// <param name="accountID">账号ID</param>
        /// <param name="operation">操作编号</param>
        /// <returns>是否成功</returns>		
        public static bool AddPermissions(ref string message, int siteID, int channelID, int accountID, byte operation)
        {
            try
            {
                // No transaction id is passed here and no Begin or Commit is called. The existence
                // checks and adds below are therefore not grouped under one Utilty transaction,
                // and are serialized only by the lock.
                Editor editor = new Editor();
                Permissions permissions = new Permissions();

                //开始
                lock (_addPermissionsLock)
                {
                    //账户是否存在
                    if (!editor.Exists(siteID, accountID))
                    {
                        // The editor must already exist for this site. The check sits inside the
                        // lock so it sees the same state as the adds that follow it.
                        message = "编辑人员账号 " + accountID + " 不存在";
                        return false;
                    }

                    //添加权限信息
                    if (!permissions.Exists(siteID, channelID, accountID, operation))
                    {
                        // An operation that is already granted skips this whole block, including
                        // its implied permissions, and the method still reports success.
                        permissions.Add(siteID, channelID, accountID, operation);

                        //添加管理频道权限信息
                        if (operation == (byte)Operations.AddInfo ||
                            operation == (byte)Operations.DeleteInfo || operation == (byte)Operations.EditInfo || operation == (byte)Operations.SetTopNumber || operation == (byte)Operations.CheckInfo)
                        {
                            // Every content operation here implies ManageChannel. ManageChannel is
                            // added only if it is missing, so granting several content operations
                            // in a row never duplicates it. Revoking ManageChannel removes all of
                            // these dependants again.
                            if (!permissions.Exists(siteID, channelID, accountID, (byte)Operations.ManageChannel))
                            {
                                permissions.Add(siteID, channelID, accountID, (byte)Operations.ManageChannel);
                            }
                        }
                        else if (operation == (byte)Operations.Move)
                        {
                            // Example: granting Move to an account that has nothing on the channel
                            // leaves three rows, for Move, ManageChannel and SetTopNumber.
                            if (!permissions.Exists(siteID, channelID, accountID, (byte)Operations.ManageChannel))
                            {
                                permissions.Add(siteID, channelID, accountID, (byte)Operations.ManageChannel);
                            }
                            // Move also implies SetTopNumber, because moving a channel is only
                            // granted together with the right to reorder it. Revoking SetTopNumber
                            // later removes Move as well.
                            if (!permissions.Exists(siteID, channelID, accountID, (byte)Operations.SetTopNumber))
                            {
                                permissions.Add(siteID, channelID, accountID, (byte)Operations.SetTopNumber);
                            }
                        }
                        else if (operation == (byte)Operations.PublishInfo)
                        {
                            // Example: granting PublishInfo to an account with nothing leaves
                            // PublishInfo, ManageChannel and EditInfo. EditInfo does not add
                            // ManageChannel a second time here, because that was just checked.
                            if (!permissions.Exists(siteID, channelID, accountID, (byte)Operations.ManageChannel))
                            {
                                permissions.Add(siteID, channelID, accountID, (byte)Operations.ManageChannel);
                            }
                            // Publish also implies EditInfo, so an account that can publish a
                            // channel can always edit its content. Revoking EditInfo removes
                            // PublishInfo again, keeping the pair consistent in both directions.
                            if (!permissions.Exists(siteID, channelID, accountID, (byte)Operations.EditInfo))
                            {
                                permissions.Add(siteID, channelID, accountID, (byte)Operations.EditInfo);
                            }
                        }
                    }
                }
                // The same success text is returned whether rows were added or the grant was
                // already present.
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 删除权限
        /// </summary>
        /// <param name="message">操作结果信息</param>
        /// <param name="siteID">站点ID</param>
        /// <param name="channelID">频道ID</param>
        /// <param name="accountID">账号ID</param>
        /// <param name="operation">操作编号</param>
        /// <returns>是否成功</returns>		
        public static bool DeletePermissions(ref string message, int siteID, int channelID, int accountID, byte operation)
        {
            try
            {
                // This method shares _addPermissionsLock with AddPermissions, so a grant and its
                // dependants cannot interleave with a revoke cascade in this process.
                Permissions permissions = new Permissions();

                //开始
                lock (_addPermissionsLock)
                {
                    //删除编辑人员权限
                    if (permissions.Exists(siteID, channelID, accountID, operation))
                    {
                        // Cascades run only when the revoked operation was actually present.
                        // Revoking an absent ManageChannel leaves any AddInfo or other dependant
                        // rows in place.
                        permissions.Delete(siteID, channelID, accountID, operation);

                        //删除管理频道权限信息
                        if (operation == (byte)Operations.ManageChannel)
                        {
                            // Revoking ManageChannel cascades to every operation that depends on
                            // it, including PublishInfo. Each one is checked before deleting, so a
                            // missing dependant is simply skipped.
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.AddInfo))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.AddInfo);
                            }
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.DeleteInfo))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.DeleteInfo);
                            }
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.EditInfo))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.EditInfo);
                            }
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.SetTopNumber))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.SetTopNumber);
                            }
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.Move))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.Move);
                            }
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.CheckInfo))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.CheckInfo);
                            }
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.PublishInfo))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.PublishInfo);
                            }
                        }
                        else if (operation == (byte)Operations.SetTopNumber)
                        {
                            // Move depends on SetTopNumber, so it cannot outlive it. The reverse
                            // cascade is not applied: revoking Move leaves SetTopNumber in place.
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.Move))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.Move);
                            }
                        }
                        else if (operation == (byte)Operations.EditInfo)
                        {
                            // PublishInfo depends on EditInfo and is removed with it. Revoking
                            // PublishInfo alone leaves EditInfo untouched.
                            if (permissions.Exists(siteID, channelID, accountID, (byte)Operations.PublishInfo))
                            {
                                permissions.Delete(siteID, channelID, accountID, (byte)Operations.PublishInfo);
                            }
                        }
                    }
                }
                // Success is reported even when nothing matched and no row was removed.
                message = "操作成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region 频道管理

        /// <summary>
        /// 创建频道
        /// </summary>
        /// <param name="message">操作结果信息</param>
        /// <param name="siteID">站点ID</param>
        /// <param name="parentID">上级ID</param>
        /// <param name="fullName">名称</param>
        /// <param name="type">类型</param>
        /// <param name="rootPath">根路径,为空则系统自动生成</param>
        /// <param name="url">跳转网址</param>
        /// <param name="wapUrl">WAP跳转网址</param>
        /// <param name="summary">摘要</param>
        /// <param name="imageUrl">封面图片地址</param>
        /// <param name="tags">标签</param>
        /// <param name="seoTitle">SEO标题</param>
        /// <param name="seoKeywords">SEO关键字</param>
        /// <param name="seoDescription">SEO描述</param>
        /// <param name="isOpened">是否开放投稿</param>
        /// <param name="isCheck">是否需要审核</param>
        /// <param name="isShowComment">是否显示评论</param>
        /// <param name="indexTemplatePath">封面模板地址</param>
        /// <param name="contentTemplatePath">内容页模板地址</param>
        /// <param name="searchTemplatePath">搜索频道模板地址</param>
        /// <param name="searchQuoteTemplatePath">搜索引用频道模板地址</param>
        /// <param name="searchArticleTemplatePath">搜索文章频道模板地址</param>
        /// <param name="wapIndexTemplatePath">封面模板地址</param>
        /// <param name="wapContentTemplatePath">内容页模板地址</param>
        /// <param name="wapSearchTemplatePath">搜索频道模板地址</param>
        /// <param name="wapSearchQuoteTemplatePath">搜索引用频道模板地址</param>
        /// <param name="wapSearchArticleTemplatePath">搜索文章频道模板地址</param>
        /// <returns>是否成功</returns>		
        public static bool AddChannel(ref string message, int siteID, int parentID,
            string fullName, byte type, string rootPath, string url, string wapUrl,
            string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription,
            bool isOpened, bool isCheck, bool isShowComment, string indexTemplatePath, string contentTemplatePath,
            string searchTemplatePath, string searchQuoteTemplatePath, string searchArticleTemplatePath,
            string wapIndexTemplatePath, string wapContentTemplatePath,
            string wapSearchTemplatePath, string wapSearchQuoteTemplatePath, string wapSearchArticleTemplatePath)
        {
            // Channel creation is refused during a publishing run, because the run could read a
            // channel tree that is half built.
            if (StaticPage.IsPublishing)
            {
                // This check runs before the try, so no validation or database work happens during
                // publishing.
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            try
            {
                //检验真实性
                if (fullName == null)
                {
                    // The null check comes before Trim, which would throw on null. Whitespace is
                    // then caught by the empty test after trimming.
                    message = "频道名称不能为空";
                    return false;
                }
                fullName = fullName.Trim();
                if (fullName == "")
                {
                    message = "频道名称不能为空";
                    return false;
                }
                // The 50-character limit counts the trimmed name, so leading and trailing spaces
                // do not count against it.
                if (fullName.Length > 50)
                {
                    message = "频道名称不能超过50个字符";
                    return false;
                }
                if (rootPath != null)
                {
                    // A whitespace-only root path trims to "". Later, IsNullOrEmpty treats "" like
                    // null, so such a channel gets the generated channel/<id>/ path.
                    rootPath = rootPath.Trim();
                    if (rootPath.Length > 50)
                    {
                        message = "根路径不能超过50个字符";
                        return false;
                    }
                }
                if (url != null)
                {
                    url = url.Trim();
                    // The {$firstinfourl} placeholder is kept for Quote and Article channels. For
                    // an ordinary Channel it is dropped, and url becomes null. The placeholder
                    // also skips the 255-character limit.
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
                if (wapUrl != null)
                {
                    wapUrl = wapUrl.Trim();
                    // This applies the same placeholder rule to the WAP link.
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
                if (summary != null)
                {
                    // Unlike the other fields, the summary is checked for length but not trimmed.
                    if (summary.Length > 255)
                    {
                        message = "摘要不能超过255个字符";
                        return false;
                    }
                }
                // Image URLs allow 150 characters, fewer than the 255 allowed for links.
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

                // This DAL object has no transaction id. The insert, the root path update and the
                // permission copies below run as separate steps under the lock.
                Channel channel = new Channel();

                //开始
                lock (_addChannelLock)
                {
                    // Names must be unique among the children of one parent in a site. The same
                    // name under a different parent is accepted. Checking inside the lock stops
                    // two concurrent calls from both passing.
                    if (channel.Exists(siteID, parentID, fullName))
                    {
                        message = "频道名称 " + fullName + " 已存在";
                        return false;
                    }

                    if (!String.IsNullOrEmpty(rootPath))
                    {
                        // This rejects paths of the form channel/<number>/, which is the pattern
                        // given to channels that have no explicit root path. For example,
                        // "channel/12/" parses 12 and is refused. The parse throws on a
                        // non-number, which is how the check passes. "channel/news/" is therefore
                        // allowed, then checked against existing root paths.
                        if (rootPath.Length > 8 && rootPath.StartsWith("channel/"))
                        {
                            try
                            {
                                // Substring(8) drops the "channel/" prefix, and TrimEnd removes
                                // every trailing slash. So "channel/12//" is refused as well, and
                                // "channel/-3/" parses to -3 and is refused.
                                int.Parse(rootPath.Substring(8).TrimEnd('/'));
                                message = "根路径 " + rootPath + " 是其它频道的默认根路径,不允许使用";
                                return false;
                            }
                            catch (Exception) { }
                        }
                        // Root paths are unique per site, across every parent.
                        if (channel.ExistsRootPath(siteID, rootPath))
                        {
                            message = "根路径 " + rootPath + " 已被其它频道占用";
                            return false;
                        }
                    }

                    //取得所有站点URL信息
                    int[] siteIDs = null;
                    string[] siteUrls = null;
                    string[] siteWapUrls = null;
                    DataTable[] fileSystems = null;
                    int serverType = 0;
                    string fullUrl = null;
                    string localUrl = null;
                    // Site and file-server data is loaded only when at least one link is absolute.
                    // If it is not loaded, siteIDs stays null, and each later block guards itself
                    // with the same condition before reading it.
                    if ((!String.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file")) ||
                        (!String.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file")))
                    {
                        CMS.DAL.Site site = new CMS.DAL.Site();
                        FileServer.DAL.Server file = new FileServer.DAL.Server();
                        // The three arrays are filled in parallel. siteUrls[i], siteWapUrls[i] and
                        // fileSystems[i] all belong to siteIDs[i].
                        siteIDs = site.GetIDs(siteID);
                        siteUrls = new string[siteIDs.Length];
                        siteWapUrls = new string[siteIDs.Length];
                        fileSystems = new DataTable[siteIDs.Length];
                        for (int i = 0; i < siteIDs.Length; i++)
                        {
                            siteUrls[i] = site.GetUrl(siteIDs[i]);
                            siteWapUrls[i] = site.GetWapUrl(siteIDs[i]);
                            // Each row of this table supplies the Type, Mode, RootPath, Url and ID
                            // columns that the link matching reads.
                            fileSystems[i] = file.GetTop(siteIDs[i], 0);
                        }
                    }
                    //跳转网址
                    if (!String.IsNullOrEmpty(url) && !url.StartsWith("{$site") && !url.StartsWith("{$file"))
                    {
                        // Sites are tried in order, and each site's rows from last to first. The
                        // first row whose prefix fits rewrites the link and stops both loops. If
                        // no row fits, the link stays absolute. Example: for site 3, the site url
                        // followed by news/a.html becomes {$site3}news/a.html.
                        bool matched = false;
                        for (int i = 0; i < siteIDs.Length && !matched; i++)
                        {
                            for (int j = fileSystems[i].Rows.Count - 1; j > -1; j--)
                            {
                                serverType = System.Convert.ToInt32(fileSystems[i].Rows[j]["Type"]);
                                if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                                {
                                    if (!url.StartsWith(siteUrls[i]))
                                    {
                                        continue;
                                    }
                                    // When the WAP url is longer than the main url and also a
                                    // prefix of the link, the Url row is skipped. A WapUrl row can
                                    // then claim the more specific prefix. For example, with main
                                    // url S/ and WAP url S/wap/, the link S/wap/x is not rewritten
                                    // by this row.
                                    if (siteWapUrls[i].Length > siteUrls[i].Length && url.StartsWith(siteWapUrls[i]))
                                    {
                                        continue;
                                    }
                                    url = "{$site" + siteIDs[i] + "}" + url.Substring(siteUrls[i].Length);
                                    matched = true;
                                    break;
                                }
                                else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                                {
                                    if (!url.StartsWith(siteWapUrls[i]))
                                    {
                                        continue;
                                    }
                                    // This is the mirror case: a main url that extends the WAP url
                                    // takes precedence over it.
                                    if (siteUrls[i].Length > siteWapUrls[i].Length && url.StartsWith(siteUrls[i]))
                                    {
                                        continue;
                                    }
                                    url = "{$site" + siteIDs[i] + "}" + url.Substring(siteWapUrls[i].Length);
                                    matched = true;
                                    break;
                                }
                                else
                                {
                                    // A local file store is served under the site url plus its
                                    // RootPath, so both prefixes are stripped. A remote store is
                                    // matched against its own full Url.
                                    if (System.Convert.ToInt32(fileSystems[i].Rows[j]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                                    {
                                        localUrl = fileSystems[i].Rows[j]["RootPath"].ToString();
                                        if (!url.StartsWith(siteUrls[i] + localUrl))
                                        {
                                            continue;
                                        }
                                        // Both the site url and RootPath are removed. Example:
                                        // site 3, row ID 7, RootPath upload/, and a link of site
                                        // url + upload/img.png gives {$file3-7}img.png.
                                        url = "{$file" + siteIDs[i] + "-" + fileSystems[i].Rows[j]["ID"].ToString() + "}" + url.Substring(siteUrls[i].Length + localUrl.Length);
                                        matched = true;
                                        break;
                                    }
                                    else
                                    {
                                        fullUrl = fileSystems[i].Rows[j]["Url"].ToString();
                                        if (url.StartsWith(fullUrl))
                                        {
                                            // A remote store has no RootPath step. Only its own
                                            // Url prefix is removed, with the same
                                            // {$file<site>-<row>} form.
                                            url = "{$file" + siteIDs[i] + "-" + fileSystems[i].Rows[j]["ID"].ToString() + "}" + url.Substring(fullUrl.Length);
                                            matched = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //WAP跳转网址
                    if (!String.IsNullOrEmpty(wapUrl) && !wapUrl.StartsWith("{$site") && !wapUrl.StartsWith("{$file"))
                    {
                        // This mirrors the url block with its own matched flag. A WAP link can
                        // still be matched against the main site url, or against a file store.
                        bool matched = false;
                        // The loading condition above includes this same wapUrl test, so siteIDs
                        // is set whenever this loop runs.
                        for (int i = 0; i < siteIDs.Length && !matched; i++)
                        {
                            for (int j = fileSystems[i].Rows.Count - 1; j > -1; j--)
                            {
                                serverType = System.Convert.ToInt32(fileSystems[i].Rows[j]["Type"]);
                                if (serverType == (int)FileServer.DAL.SiteTypes.Url)
                                {
                                    if (!wapUrl.StartsWith(siteUrls[i]))
                                    {
                                        continue;
                                    }
                                    if (siteWapUrls[i].Length > siteUrls[i].Length && wapUrl.StartsWith(siteWapUrls[i]))
                                    {
                                        continue;
                                    }
                                    wapUrl = "{$site" + siteIDs[i] + "}" + wapUrl.Substring(siteUrls[i].Length);
                                    matched = true;
                                    break;
                                }
                                else if (serverType == (int)FileServer.DAL.SiteTypes.WapUrl)
                                {
                                    if (!wapUrl.StartsWith(siteWapUrls[i]))
                                    {
                                        continue;
                                    }
                                    if (siteUrls[i].Length > siteWapUrls[i].Length && wapUrl.StartsWith(siteUrls[i]))
                                    {
                                        continue;
                                    }
                                    wapUrl = "{$site" + siteIDs[i] + "}" + wapUrl.Substring(siteWapUrls[i].Length);
                                    matched = true;
                                    break;
                                }
                                else
                                {
                                    if (System.Convert.ToInt32(fileSystems[i].Rows[j]["Mode"]) == (int)FileServer.Enum.ServerMode.RelativeSiteRoot)
                                    {
                                        localUrl = fileSystems[i].Rows[j]["RootPath"].ToString();
                                        if (!wapUrl.StartsWith(siteUrls[i] + localUrl))
                                        {
                                            continue;
                                        }
                                        wapUrl = "{$file" + siteIDs[i] + "-" + fileSystems[i].Rows[j]["ID"].ToString() + "}" + wapUrl.Substring(siteUrls[i].Length + localUrl.Length);
                                        matched = true;
                                        break;
                                    }
                                    else
                                    {
                                        fullUrl = fileSystems[i].Rows[j]["Url"].ToString();
                                        if (wapUrl.StartsWith(fullUrl))
                                        {
                                            wapUrl = "{$file" + siteIDs[i] + "-" + fileSystems[i].Rows[j]["ID"].ToString() + "}" + wapUrl.Substring(fullUrl.Length);
                                            matched = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //已有兄弟频道的最大排序号,不含本身
                    int topNumber = 1;
                    // The first child of a parent gets 1. Otherwise the new channel goes after the
                    // largest existing number. With siblings at 1, 2 and 5 it gets 6.
                    if (channel.ExistsChild(siteID, parentID))
                    {
                        topNumber = channel.GetMaxTopNumber(siteID, parentID) + 1;
                    }

                    //是否存在相同类型兄弟频道
                    int templateChannelID = parentID;
                    if (channel.Exists(siteID, parentID, type))
                    {
                        // A sibling of the same type is preferred as the template source over the
                        // parent.
                        templateChannelID = channel.GetIDByType(siteID, parentID, type);
                    }
                    // When no same-typed sibling exists, templateChannelID is the parent itself, so the
                    // parent's templates are used only if the parent has this same type. A
                    // parentID of 0 always falls through to the defaults.
                    if (templateChannelID > 0 && type == channel.GetType(siteID, templateChannelID))
                    {
                        // Only empty template arguments are filled. Paths that the caller passed
                        // are always kept.
                        if (String.IsNullOrEmpty(indexTemplatePath))
                        {
                            indexTemplatePath = channel.GetIndexTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(contentTemplatePath))
                        {
                            contentTemplatePath = channel.GetContentTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(searchTemplatePath))
                        {
                            searchTemplatePath = channel.GetSearchTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(searchQuoteTemplatePath))
                        {
                            searchQuoteTemplatePath = channel.GetSearchQuoteTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(searchArticleTemplatePath))
                        {
                            searchArticleTemplatePath = channel.GetSearchArticleTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(wapIndexTemplatePath))
                        {
                            wapIndexTemplatePath = channel.GetWapIndexTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(wapContentTemplatePath))
                        {
                            wapContentTemplatePath = channel.GetWapContentTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(wapSearchTemplatePath))
                        {
                            wapSearchTemplatePath = channel.GetWapSearchTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(wapSearchQuoteTemplatePath))
                        {
                            wapSearchQuoteTemplatePath = channel.GetWapSearchQuoteTemplatePath(siteID, templateChannelID);
                        }
                        if (String.IsNullOrEmpty(wapSearchArticleTemplatePath))
                        {
                            wapSearchArticleTemplatePath = channel.GetWapSearchArticleTemplatePath(siteID, templateChannelID);
                        }
                    }
                    else
                    {
                        // Search templates get defaults for every type. Index and content defaults
                        // depend on the type below.
                        if (String.IsNullOrEmpty(searchTemplatePath))
                        {
                            searchTemplatePath = "searchchannel.esp";
                        }
                        if (String.IsNullOrEmpty(searchQuoteTemplatePath))
                        {
                            searchQuoteTemplatePath = "searchchannelquote.esp";
                        }
                        if (String.IsNullOrEmpty(searchArticleTemplatePath))
                        {
                            searchArticleTemplatePath = "searchchannelarticle.esp";
                        }
                        if (String.IsNullOrEmpty(wapSearchTemplatePath))
                        {
                            wapSearchTemplatePath = "wapsearchchannel.esp";
                        }
                        if (String.IsNullOrEmpty(wapSearchQuoteTemplatePath))
                        {
                            wapSearchQuoteTemplatePath = "wapsearchchannelquote.esp";
                        }
                        if (String.IsNullOrEmpty(wapSearchArticleTemplatePath))
                        {
                            wapSearchArticleTemplatePath = "wapsearchchannelarticle.esp";
                        }

                        // Types other than Channel, Quote and Article get search templates only.
                        // Their index and content paths stay as passed.
                        if (type == (int)LordaTor.CMS.Enum.ChannelType.Channel)
                        {
                            if (String.IsNullOrEmpty(indexTemplatePath))
                            {
                                indexTemplatePath = "channel.esp";
                            }
                            if (String.IsNullOrEmpty(contentTemplatePath))
                            {
                                contentTemplatePath = "article.esp";
                            }
                            if (String.IsNullOrEmpty(wapIndexTemplatePath))
                            {
                                wapIndexTemplatePath = "wapchannel.esp";
                            }
                            if (String.IsNullOrEmpty(wapContentTemplatePath))
                            {
                                wapContentTemplatePath = "waparticle.esp";
                            }
                        }
                        else if (type == (int)LordaTor.CMS.Enum.ChannelType.Quote)
                        {
                            if (String.IsNullOrEmpty(indexTemplatePath))
                            {
                                indexTemplatePath = "quotechannel.esp";
                            }
                            if (String.IsNullOrEmpty(contentTemplatePath))
                            {
                                contentTemplatePath = "article.esp";
                            }
                            if (String.IsNullOrEmpty(wapIndexTemplatePath))
                            {
                                wapIndexTemplatePath = "wapquotechannel.esp";
                            }
                            if (String.IsNullOrEmpty(wapContentTemplatePath))
                            {
                                wapContentTemplatePath = "waparticle.esp";
                            }
                        }
                        else if (type == (int)LordaTor.CMS.Enum.ChannelType.Article)
                        {
                            if (String.IsNullOrEmpty(indexTemplatePath))
                            {
                                indexTemplatePath = "articlechannel.esp";
                            }
                            if (String.IsNullOrEmpty(contentTemplatePath))
                            {
                                contentTemplatePath = "article.esp";
                            }
                            if (String.IsNullOrEmpty(wapIndexTemplatePath))
                            {
                                wapIndexTemplatePath = "waparticlechannel.esp";
                            }
                            if (String.IsNullOrEmpty(wapContentTemplatePath))
                            {
                                wapContentTemplatePath = "waparticle.esp";
                            }
                        }
                    }

                    //新增
                    int id = channel.Add(siteID, parentID, fullName, type, rootPath, url, wapUrl,
                        summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, topNumber, isOpened, isCheck,
                        isShowComment, indexTemplatePath, contentTemplatePath, searchTemplatePath, searchQuoteTemplatePath, searchArticleTemplatePath,
                        wapIndexTemplatePath, wapContentTemplatePath, wapSearchTemplatePath, wapSearchQuoteTemplatePath, wapSearchArticleTemplatePath);
                    // A channel created without a root path receives channel/<id>/, which is the
                    // reserved pattern rejected above. The new id is needed first, so this is a
                    // second update after the insert.
                    if (String.IsNullOrEmpty(rootPath))
                    {
                        // Example: a new channel with id 42 and no root path is stored with
                        // channel/42/.
                        channel.UpdateRootPath(siteID, id, "channel/" + id + "/");
                    }

                    //拷贝父频道权限设置
                    Permissions permissions = new Permissions();
                    // The new channel inherits every account's permissions on its parent, one row
                    // per account and operation. A null result copies nothing.
                    SortedList<int, List<byte>> operations = permissions.GetOperations(siteID, parentID);
                    if (operations != null)
                    {
                        for (int i = 0; i < operations.Count; i++)
                        {
                            for (int j = 0; j < operations.Values[i].Count; j++)
                            {
                                // Keys are account ids, and Values are the operation bytes each
                                // account holds on the parent. If account 5 has ManageChannel and
                                // AddInfo on the parent, two rows are added for account 5 on the
                                // new channel.
                                permissions.Add(siteID, id, operations.Keys[i], operations.Values[i][j]);
                            }
                        }
                    }
                }

                // Success is reported only after the insert, any root path update and all
                // permission copies have returned. A failure among these reaches the catch with
                // the earlier steps already written.
                message = "创建成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion


        #region 排序号管理

        /// <summary>
        /// 频道层级下移
        /// </summary>
        /// <param name="message">操作结果信息</param>
        /// <param name="id">频道ID</param>
        /// <param name="siteID">站点ID</param>
        /// <returns>是否成功</returns>		
        public static bool IncChannelTopNumber(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            // This id scopes the two sort-number updates to one transaction, so a swap is never
            // half applied.
            int transactionID = Random.Next(1, Int32.MaxValue);

            // The reads and the swap run under the same lock as DecChannelTopNumber, so two moves
            // cannot read the same neighbour.
            lock (_setSiteTopNumberLock)
            {
                try
                {
                    Channel channel = new Channel(transactionID);
                    // Example: a channel at 3 among siblings 1 to 5 ends at 4, and the sibling
                    // that was at 4 drops to 3.
                    int topNumber = channel.GetTopNumber(siteID, id);
                    int parentID = channel.GetParentID(siteID, id);
                    //已有兄弟频道的最大排序号
                    if (channel.ExistsChild(siteID, parentID))
                    {
                        // Already being last is checked before any transaction starts, so this
                        // early return leaves nothing open.
                        int maxTopNumber = channel.GetMaxTopNumber(siteID, parentID);
                        if (topNumber == maxTopNumber)
                        {
                            message = "已经到达最后面";
                            return false;
                        }

                        // Begin is called only when there is a swap to make. When ExistsChild
                        // reports no children, nothing changes and success is still returned.
                        Utilty.BeginTransaction(siteID, transactionID);

                        //顺序颠倒
                        channel.DecTopNumber(siteID, channel.GetIDByTopNumber(siteID, parentID, topNumber + 1));
                        channel.IncTopNumber(siteID, id);

                        Utilty.CommitTransaction(siteID, transactionID);
                    }

                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    Utilty.RollbackTransaction(siteID, transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 频道层级上移
        /// </summary>
        /// <param name="message">操作结果信息</param>
        /// <param name="id">频道ID</param>
        /// <param name="siteID">站点ID</param>
        /// <returns>是否成功</returns>		
        public static bool DecChannelTopNumber(ref string message, int siteID, int id)
        {
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            int transactionID = Random.Next(1, Int32.MaxValue);

            lock (_setSiteTopNumberLock)
            {
                try
                {
                    Channel channel = new Channel(transactionID);
                    // Unlike IncChannelTopNumber, there is no ExistsChild check. Only the lower
                    // bound of 1 is tested.
                    int topNumber = channel.GetTopNumber(siteID, id);
                    // Sort numbers start at 1, so 1 is already first.
                    if (topNumber == 1)
                    {
                        message = "已经到达最前面";
                        return false;
                    }

                    Utilty.BeginTransaction(siteID, transactionID);

                    //顺序颠倒
                    int parentID = channel.GetParentID(siteID, id);
                    // This swaps with the previous sibling at topNumber-1. The neighbour moves
                    // down and this channel moves up.
                    channel.IncTopNumber(siteID, channel.GetIDByTopNumber(siteID, parentID, topNumber - 1));
                    channel.DecTopNumber(siteID, id);

                    Utilty.CommitTransaction(siteID, transactionID);

                    // The success message is set only after the commit has returned.
                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    // This rollback also runs when the failure came before BeginTransaction, for
                    // example when reading the sort number fails.
                    Utilty.RollbackTransaction(siteID, transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }

        #endregion
    }
}
