/*
 * Static administrative actions for the CMS: rewriting upload and connection settings in the
 * config files, creating, reordering, editing and deleting sites, and granting manager or editor
 * roles on a site. Every public method reports its outcome as a bool and writes readable text into
 * the ref message parameter. Exceptions are caught and their Message is returned instead of being
 * thrown. Most site actions refuse to run while StaticPage.IsPublishing is set. Shared static lock
 * objects serialize duplicate checks and sibling-order changes, and a random transaction ID given
 * to several DAL objects ties their calls to the transaction that LordaTor.CMS.DAL.Utilty begins,
 * commits or rolls back with that same ID.
 */
using System;
using System.Xml;
using LordaTor.IOUtility;
using LordaTor.DBUtility;

namespace LordaTor.CMS.BLL
{
    /// <summary>
    /// 动作类
    /// </summary>
    public partial class Action
    {
        #region 登录动作

        #region UpdateSetting 更改基本设置

        /// <summary>
        /// 更改基本设置
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="physicalBSDevelopPath">二次开发包物理物理路径</param>
        /// <param name="physicalApplicationPath">CMS物理路径</param>
        /// <param name="connectionNames">连接名字</param>
        /// <param name="connectionMaxPoolSizes">连接最大池大小</param>
        /// <param name="connectionTypes">连接类型</param>
        /// <param name="connectionStrings">连接字符串</param>
        /// <param name="uploadMaxImageFileSize">上传图片文件最大的大小</param>
        /// <param name="uploadMaxMediaFileSize">上传媒体文件最大的大小</param>
        /// <param name="uploadMaxOtherFileSize">上传其它文件最大的大小</param>
        /// <param name="defaultMaxImageWidth">默认图片上传最大的宽度</param>
        /// <param name="defaultMaxImageHeight">默认图片上传最大的高度</param>
        /// <param name="defaultWatermarkMode">默认水印模式(0不上传水印;1文字水印;2图片水印)</param>
        /// <returns>调用是否成功</returns>
        public static bool UpdateSetting(ref string message, string physicalBSDevelopPath, string physicalApplicationPath, string[] connectionNames, int[] connectionMaxPoolSizes, string[] connectionTypes, string[] connectionStrings, double uploadMaxImageFileSize, double uploadMaxMediaFileSize, double uploadMaxOtherFileSize, int defaultMaxImageWidth, int defaultMaxImageHeight, int defaultWatermarkMode)
        {
            //当服务器处于发布状态的时候不能操作不然可能会导致数据一致性的问题。
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            //调用DAL
            XmlTextReader xtrApp = null;
            // The settings are written in two stages. First the upload limits go straight into
            // application.config through XmlDocument. Then the connection list is compared with
            // the one stored in develop.config and, only when it differs, rewritten into both
            // develop.config and application.config. Any exception from reading, parsing, a
            // missing element or writing ends in the catch, so the caller gets false and the
            // exception text.
            try
            {
                // The reader is declared outside the try so the finally block can still close it
                // when Load or anything after it throws.
                xtrApp = new XmlTextReader(physicalApplicationPath + "application.config");
                // Setting XmlResolver to null stops the reader from resolving external DTDs or
                // entities referenced by the file while it is parsed.
                xtrApp.XmlResolver = null;
                XmlDocument xdocApp = new XmlDocument();
                xdocApp.Load(xtrApp);
                // The reader is closed right after loading because the same file is saved again
                // below, and an open reader would still hold the file while Save tries to
                // overwrite it.
                xtrApp.Close();

                // Each attribute is looked up on the first upload element. If that element or
                // attribute is absent, Item(0) or the attribute indexer yields null, and the
                // resulting NullReferenceException becomes the returned message. The doubles are
                // written with ToString, so their format follows the current culture.
                xdocApp.GetElementsByTagName("upload").Item(0).Attributes["maximagefilesize"].Value = uploadMaxImageFileSize.ToString();
                xdocApp.GetElementsByTagName("upload").Item(0).Attributes["maxmediafilesize"].Value = uploadMaxMediaFileSize.ToString();
                xdocApp.GetElementsByTagName("upload").Item(0).Attributes["maxotherfilesize"].Value = uploadMaxOtherFileSize.ToString();

                xdocApp.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value = defaultMaxImageWidth.ToString();
                xdocApp.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value = defaultMaxImageHeight.ToString();
                xdocApp.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value = defaultWatermarkMode.ToString();

                // The save comes before the connection section. If it came after, writing this
                // document, which was loaded before the connection write, would replace the
                // connections that WriteConnectionConfigFile puts into application.config.
                xdocApp.Save(physicalApplicationPath + "application.config");

                #region 更改连接

                // The connection files are rewritten only when the submitted connections differ
                // from what develop.config already holds, so an unchanged list leaves both files'
                // connection sections untouched.
                bool isValueChanged = false;
                string[] connectionNames2 = null;
                int[] connectionMaxPoolSizes2 = null;
                string[] connectionTypes2 = null;
                string[] connectionStrings2 = null;
                // The four arrays are filled from develop.config alone; the application.config
                // copy is not read for the comparison, so develop.config is the reference for what
                // is current.
                ConnectionPool.ReadConnectionConfigFile(physicalBSDevelopPath + "develop.config", ref connectionNames2, ref connectionMaxPoolSizes2, ref connectionTypes2, ref connectionStrings2);
                if (connectionNames.Length == connectionNames2.Length)
                {
                    for (int i = 0; i < connectionNames.Length; i++)
                    {
                        // The arrays are compared position by position, so the same connections in
                        // a different order count as a change; for example, names {"a","b"}
                        // against stored {"b","a"} set the flag at i = 0. The other submitted
                        // arrays are indexed up to the length of connectionNames, so a shorter one
                        // throws IndexOutOfRangeException, which the catch returns as the message.
                        if (connectionNames[i] != connectionNames2[i] || connectionMaxPoolSizes[i] != connectionMaxPoolSizes2[i] || connectionTypes[i] != connectionTypes2[i] || connectionStrings[i] != connectionStrings2[i])
                        {
                            isValueChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    // A different count, such as two submitted connections against three stored,
                    // always counts as a change without comparing any element.
                    isValueChanged = true;
                }

                if (isValueChanged)
                {
                    ConnectionPool.WriteConnectionConfigFile(physicalBSDevelopPath + "develop.config", connectionNames, connectionMaxPoolSizes, connectionTypes, connectionStrings);
                    // Both files receive the same four arrays, so the development package and the
                    // CMS application end up with identical connection lists.
                    ConnectionPool.WriteConnectionConfigFile(physicalApplicationPath + "application.config", connectionNames, connectionMaxPoolSizes, connectionTypes, connectionStrings);
                }
                #endregion
                // This runs after the file writes above, whether or not the connection lists were
                // rewritten.
                ConfigFile.ClearCache();
                #region 更新模板文件

                // Both calls receive the temp\ folder under the development package path, Create
                // first and Delete second, on every successful save.
                Directory.Create(physicalBSDevelopPath + "temp\\");
                Directory.Delete(physicalBSDevelopPath + "temp\\");
                #endregion

                message = "保存成功";
                return true;
            }
            catch (Exception ex)
            {
                // On failure the message carries only the exception text. application.config may
                // already hold the new upload values if the error came from the connection step.
                message = ex.Message;
                return false;
            }
            finally
            {
                // Close is reached on success and failure alike. When the constructor threw, the
                // reader is still null and this step is skipped.
                if (xtrApp != null)
                {
                    xtrApp.Close();
                }
            }
        }

        #endregion
        #endregion

        #region 站点动作

        #region AddSite 添加站点

        /// <summary>
        ///  添加站点
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="applicationUrl">引用的CMS系统Url</param>
        /// <param name="parentID">站点父级ID</param>
        /// <param name="fullName">站点名称</param>
        /// <param name="mode">站点模式(0只有Html没有动态页;1有动态页运用于动态网站)</param>
        /// <param name="naturalLanguage">站点语言</param>
        /// <param name="copyRight">版权信息代码</param>
        /// <param name="icp">备案信息</param>
        /// <param name="summary">摘要</param>
        /// <param name="imageUrl">封面图片</param>
        /// <param name="tags">Tags标签</param>
        /// <param name="seoTitle">SEO标题</param>
        /// <param name="seoKeywords">SEO关键字</param>
        /// <param name="seoDescription">SEO描述</param>
        /// <param name="trackingCodes">站点统计代码</param>
        /// <param name="connectionName">连接名称</param>
        /// <param name="htmlServerID">HTML服务器ID</param>
        /// <param name="wapHtmlServerID">Wap HTML服务器ID</param>
        /// <param name="imageServerID">图片服务器ID</param>
        /// <param name="mediaServerID">媒体服务器ID</param>
        /// <param name="otherServerID">附件服务器ID</param>
        /// <param name="isOpened">是否开放站点</param>
        /// <param name="indexTemplatePath">站点首页模板路径</param>
        /// <param name="searchTemplatePath">搜索页模板路径</param>
        /// <param name="searchQuoteTemplatePath">引用搜索页模板路径</param>
        /// <param name="searchArticleTemplatePath">文章搜索页模板路径</param>
        /// <param name="wapIndexTemplatePath">WAP站点首页模板路径</param>
        /// <param name="wapSearchTemplatePath">WAP搜索页模板路径</param>
        /// <param name="wapSearchQuoteTemplatePath">WAP引用搜索页模板路径</param>
        /// <param name="wapSearchArticleTemplatePath">WAP文章搜索页模板路径</param>
        /// <returns>是否成功添加</returns>
        public static bool AddSite(ref string message, string applicationUrl, int parentID, string fullName, byte mode, string naturalLanguage, string copyRight, string icp, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, string trackingCodes, string connectionName, int htmlServerID, int wapHtmlServerID, int imageServerID, int mediaServerID, int otherServerID, bool isOpened, string indexTemplatePath, string searchTemplatePath, string searchQuoteTemplatePath, string searchArticleTemplatePath, string wapIndexTemplatePath, string wapSearchTemplatePath, string wapSearchQuoteTemplatePath, string wapSearchArticleTemplatePath)
        {

            //当服务器处于发布状态的时候不能操作不然可能会导致数据一致性的问题。
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            //调用DAL
            LordaTor.CMS.DAL.Site dalSite;
            // The method validates and trims the text fields. Then, holding _addSiteLock, it
            // rejects a duplicate name under the same parent, fills blank template paths, assigns
            // the next sibling position, inserts the site row and adds its five default
            // file-server rows. The DAL objects here are built without a transaction ID and no
            // transaction is begun, unlike the reordering and update methods.
            LordaTor.FileServer.DAL.Server dalServer;
            int templateSiteID;
            int topNumber;
            int id;
            try
            {
                // Required fields follow one pattern: null is refused, then the value is trimmed
                // and refused when empty, then the length is checked on the trimmed text. For
                // example, "  News  " becomes "News" and passes the 50-character limit.
                if (fullName == null)
                {
                    message = "站点名称不能为空";
                    return false;
                }
                fullName = fullName.Trim();
                if (fullName == "")
                {
                    message = "站点名称不能为空";
                    return false;
                }
                if (fullName.Length > 50)
                {
                    message = "站点名称不能超过50个字符";
                    return false;
                }
                if (naturalLanguage == null)
                {
                    message = "站点语言不能为空";
                    return false;
                }
                naturalLanguage = naturalLanguage.Trim();
                if (naturalLanguage == "")
                {
                    message = "站点语言不能为空";
                    return false;
                }
                if (naturalLanguage.Length > 30)
                {
                    message = "站点语言不能超过50个字符";
                    return false;
                }
                // Optional fields may be null, in which case they skip trimming and checking and
                // reach dalSite.Add as null. Only a non-null value is trimmed and limited, and
                // trackingCodes is passed through with no check at all.
                if (copyRight != null)
                {
                    copyRight = copyRight.Trim();
                    if (copyRight.Length > 255)
                    {
                        message = "版权信息代码不能超过255个字符";
                        return false;
                    }
                }
                if (icp != null)
                {
                    icp = icp.Trim();
                    if (icp.Length > 20)
                    {
                        message = "备案信息不能超过20个字符";
                        return false;
                    }
                }
                // The summary is measured as given and is not trimmed, so leading and trailing
                // spaces count toward its 255 characters and are stored.
                if (summary != null)
                {
                    if (summary.Length > 255)
                    {
                        message = "摘要不能超过255个字符";
                        return false;
                    }
                }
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
                // The connection name is required like the site name and language; it is trimmed,
                // limited to 30 characters and stored in the new site row.
                if (connectionName == null)
                {
                    message = "数据库连接名称不能为空";
                    return false;
                }
                connectionName = connectionName.Trim();
                if (connectionName == "")
                {
                    message = "数据库连接名称不能为空";
                    return false;
                }
                if (connectionName.Length > 30)
                {
                    message = "数据库连接名称不能超过50个字符";
                    return false;
                }

                // Servers are written through the file-server DAL, so the site row and its server
                // rows come from two different DAL classes called one after the other.
                dalSite = new LordaTor.CMS.DAL.Site();
                dalServer = new LordaTor.FileServer.DAL.Server();
                // The duplicate check, the choice of template site, the top-number calculation and
                // the inserts all run inside one lock. Two concurrent calls therefore cannot both
                // pass the name check or both receive the same position under a parent.
                lock (_addSiteLock)
                {
                    // Names only have to be unique among sites with the same parent; equal names
                    // under different parents are allowed.
                    if (dalSite.Exists(parentID, fullName))
                    {
                        message = "站点名称 " + fullName + " 已存在";
                        return false;
                    }
                    #region 模板处理
                    // The template source starts as the parent itself. When Exists(parentID, null)
                    // reports a match, GetIDByFullName(parentID, null) supplies the ID used
                    // instead. A result of zero or less, as with parentID 0 and no match, falls
                    // through to the built-in file names.
                    templateSiteID = parentID;
                    if (dalSite.Exists(parentID, null))
                    {
                        templateSiteID = dalSite.GetIDByFullName(parentID, null);
                    }
                    // With a template site, only blank or null paths are filled, each from the
                    // matching path of that site; any path passed in by the caller is kept.
                    if (templateSiteID > 0)
                    {
                        if (string.IsNullOrEmpty(indexTemplatePath))
                        {
                            indexTemplatePath = dalSite.GetIndexTemplatePath(templateSiteID);
                        }
                        if (string.IsNullOrEmpty(searchTemplatePath))
                        {
                            searchTemplatePath = dalSite.GetSearchTemplatePath(templateSiteID);
                        }
                        if (string.IsNullOrEmpty(searchQuoteTemplatePath))
                        {
                            searchQuoteTemplatePath = dalSite.GetSearchQuoteTemplatePath(templateSiteID);
                        }
                        if (string.IsNullOrEmpty(searchArticleTemplatePath))
                        {
                            searchArticleTemplatePath = dalSite.GetSearchArticleTemplatePath(templateSiteID);
                        }
                        if (string.IsNullOrEmpty(wapIndexTemplatePath))
                        {
                            wapIndexTemplatePath = dalSite.GetWapIndexTemplatePath(templateSiteID);
                        }
                        if (string.IsNullOrEmpty(wapSearchTemplatePath))
                        {
                            wapSearchTemplatePath = dalSite.GetWapSearchTemplatePath(templateSiteID);
                        }
                        if (string.IsNullOrEmpty(wapSearchQuoteTemplatePath))
                        {
                            wapSearchQuoteTemplatePath = dalSite.GetWapSearchQuoteTemplatePath(templateSiteID);
                        }
                        if (string.IsNullOrEmpty(wapSearchArticleTemplatePath))
                        {
                            wapSearchArticleTemplatePath = dalSite.GetWapSearchArticleTemplatePath(templateSiteID);
                        }
                    }
                    else
                    {
                        // Without a template site, each blank path gets a fixed .esp file name,
                        // one per page kind for both web and WAP.
                        if (string.IsNullOrEmpty(indexTemplatePath))
                        {
                            indexTemplatePath = "index.esp";
                        }
                        if (string.IsNullOrEmpty(searchTemplatePath))
                        {
                            searchTemplatePath = "search.esp";
                        }
                        if (string.IsNullOrEmpty(searchQuoteTemplatePath))
                        {
                            searchQuoteTemplatePath = "searchquote.esp";
                        }
                        if (string.IsNullOrEmpty(searchArticleTemplatePath))
                        {
                            searchArticleTemplatePath = "searcharticle.esp";
                        }
                        if (string.IsNullOrEmpty(wapIndexTemplatePath))
                        {
                            wapIndexTemplatePath = "wapindex.esp";
                        }
                        if (string.IsNullOrEmpty(wapSearchTemplatePath))
                        {
                            wapSearchTemplatePath = "wapsearch.esp";
                        }
                        if (string.IsNullOrEmpty(wapSearchQuoteTemplatePath))
                        {
                            wapSearchQuoteTemplatePath = "wapsearchquote.esp";
                        }
                        if (string.IsNullOrEmpty(wapSearchArticleTemplatePath))
                        {
                            wapSearchArticleTemplatePath = "wapsearcharticle.esp";
                        }
                    }
                    #endregion

                    // The new site goes after its existing siblings: if the parent already has
                    // children whose highest top number is 4, the site gets 5; with no children it
                    // gets 1.
                    topNumber = 1;
                    if (dalSite.ExistsChild(parentID))
                    {
                        topNumber = dalSite.GetMaxTopNumber(parentID) + 1;
                    }
                    // The server layout depends on whether any site with parent 0 exists yet,
                    // checked before this site is inserted. When one does, the new site's pages
                    // live under a folder named by its ID. When none does, such as for the first
                    // top-level site, the application root is used instead.
                    if (dalSite.ExistsChild(0))
                    {
                        id = dalSite.Add(parentID, fullName, mode, naturalLanguage, copyRight, icp, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, trackingCodes, topNumber, connectionName, htmlServerID, wapHtmlServerID, imageServerID, mediaServerID, otherServerID, isOpened, indexTemplatePath, searchTemplatePath, searchQuoteTemplatePath, searchArticleTemplatePath, wapIndexTemplatePath, wapSearchTemplatePath, wapSearchQuoteTemplatePath, wapSearchArticleTemplatePath);
                        // With ID 7, the web server path is site/7/ and its URL is applicationUrl
                        // followed by site/7/; the WAP server adds wap/ to both. The ID must come
                        // from Add first because these paths embed it.
                        dalServer.Add(id, "默认网页服务器", (byte)LordaTor.FileServer.DAL.SiteTypes.Url, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeApplication, null, null, null, "site/" + id.ToString() + "/", 6, applicationUrl + "site/" + id.ToString() + "/");
                        dalServer.Add(id, "默认WAP网页服务器", (byte)LordaTor.FileServer.DAL.SiteTypes.WapUrl, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeApplication, null, null, null, "site/" + id.ToString() + "/wap/", 6, applicationUrl + "site/" + id.ToString() + "/wap/");
                        // The image, media and other-file servers are the same in both branches:
                        // paths upload/image/, upload/media/ and upload/other/ relative to the
                        // site root, with no URL.
                        dalServer.Add(id, "默认图片服务器", 3, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot, null, null, null, "upload/image/", 5, null);
                        dalServer.Add(id, "默认音视频服务器", 4, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot, null, null, null, "upload/media/", 5, null);
                        dalServer.Add(id, "默认其它文件服务器", 5, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot, null, null, null, "upload/other/", 5, null);
                    }
                    else
                    {
                        id = dalSite.Add(parentID, fullName, mode, naturalLanguage, copyRight, icp, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, trackingCodes, topNumber, connectionName, htmlServerID, wapHtmlServerID, imageServerID, mediaServerID, otherServerID, isOpened, indexTemplatePath, searchTemplatePath, searchQuoteTemplatePath, searchArticleTemplatePath, wapIndexTemplatePath, wapSearchTemplatePath, wapSearchQuoteTemplatePath, wapSearchArticleTemplatePath);
                        //添加网页,WAP服务器
                        dalServer.Add(id, "默认网页服务器", (byte)LordaTor.FileServer.DAL.SiteTypes.Url, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeApplication, null, null, null, "", 6, applicationUrl);
                        // In this branch, the web server path is empty and its URL is
                        // applicationUrl itself, while the WAP server uses wap/ and applicationUrl
                        // followed by wap/.
                        dalServer.Add(id, "默认WAP网页服务器", (byte)LordaTor.FileServer.DAL.SiteTypes.WapUrl, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeApplication, null, null, null, "wap/", 6, applicationUrl + "wap/");
                        dalServer.Add(id, "默认图片服务器", 3, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot, null, null, null, "upload/image/", 5, null);
                        dalServer.Add(id, "默认音视频服务器", 4, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot, null, null, null, "upload/media/", 5, null);
                        dalServer.Add(id, "默认其它文件服务器", 5, (byte)LordaTor.FileServer.Enum.ServerMode.RelativeSiteRoot, null, null, null, "upload/other/", 5, null);
                    }

                }

                message = "创建成功";
                return true;
            }
            catch (Exception ex)
            {
                // Site and server rows inserted before an exception are not rolled back here; the
                // caller only receives the exception text.
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region IncSiteTopNumber 从后往前,下移一位

        /// <summary>
        /// 从后往前,下移一位
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="id">CMS编号</param>
        /// <returns>是否设置成功</returns>
        public static bool IncSiteTopNumber(ref string message, int id)
        {

            //当服务器处于发布状态的时候不能操作不然可能会导致数据一致性的问题。
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            // The site moves one position later among its siblings by swapping top numbers with
            // the next sibling. The random ID is given both to the DAL object and to Utilty, so
            // the updates below belong to the transaction begun with it.
            int transactionID = Random.Next(1, Int32.MaxValue);
            //调用DAL
            LordaTor.CMS.DAL.Site dalSite;
            int topNumber;
            int parentID;
            int maxTopNumber;
            // _setSiteTopNumberLock is also taken by DecSiteTopNumber and by UpdateSite when a
            // site changes parent, so only one of them rearranges top numbers at a time.
            lock (_setSiteTopNumberLock)
            {
                try
                {
                    dalSite = new LordaTor.CMS.DAL.Site(transactionID);
                    topNumber = dalSite.GetTopNumber(id);
                    // Sites whose top number is above 2000000000 skip the whole swap and still
                    // reach the success message.
                    if (topNumber <= 2000000000)
                    {
                        parentID = dalSite.GetParentID(id);
                        maxTopNumber = dalSite.GetMaxTopNumber(parentID);
                        // The last sibling cannot move further: with siblings numbered 1 to 5, a
                        // site at 5 is refused. Otherwise, for a site at 3, the sibling at 4 is
                        // decremented to 3 first and the site is then incremented to 4, so the two
                        // exchange places inside one transaction. The sibling's ID is looked up
                        // before the site's own number changes, while 4 still belongs to only one
                        // site.
                        if (topNumber == maxTopNumber)
                        {
                            message = "已经到达最后面";
                            return false;
                        }
                        //开始事务
                        LordaTor.CMS.DAL.Utilty.BeginTransaction(transactionID);

                        //编号+1
                        dalSite.DecTopNumber(dalSite.GetIDByTopNumber(parentID, topNumber + 1));
                        //编号下移
                        dalSite.IncTopNumber(id);

                        //提交事务
                        LordaTor.CMS.DAL.Utilty.CommitTransaction(transactionID);
                    }
                    // This is reached both after a committed swap and when the top-number guard
                    // above skipped the swap.
                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure, including one in the reads before the transaction begins, rolls
                    // back under the same ID and reports the exception text.
                    LordaTor.CMS.DAL.Utilty.RollbackTransaction(transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }
        #endregion

        #region DecSiteTopNumber 从前往后,上移一位

        /// <summary>
        /// 从前往后,上移一位
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="id">CMS编号</param>
        /// <returns>是否设置成功</returns>
        public static bool DecSiteTopNumber(ref string message, int id)
        {
            //当服务器处于发布状态的时候不能操作不然可能会导致数据一致性的问题。
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            // This mirrors IncSiteTopNumber: the site swaps places with the sibling just before
            // it, under the same lock and with its own random transaction ID.
            int transactionID = Random.Next(1, Int32.MaxValue);
            //调用DAL
            LordaTor.CMS.DAL.Site dalSite;
            int topNumber;
            lock (_setSiteTopNumberLock)
            {
                try
                {
                    dalSite = new LordaTor.CMS.DAL.Site(transactionID);
                    topNumber = dalSite.GetTopNumber(id);
                    // Position 1 is the first place under a parent, so a site there cannot move
                    // earlier. Unlike IncSiteTopNumber, there is no upper guard on the number
                    // here.
                    if (topNumber == 1)
                    {
                        message = "已经到达最前面";
                        return false;
                    }
                    //开始事务
                    LordaTor.CMS.DAL.Utilty.BeginTransaction(transactionID);

                    //编号+1
                    int parentID = dalSite.GetParentID(id);
                    // For a site at 3, the sibling at 2 is found and raised to 3 before the site
                    // itself is lowered to 2. Lowering the site first would leave two sites at 2
                    // when the sibling is looked up. The parent ID is read after BeginTransaction
                    // here, whereas IncSiteTopNumber reads it before.
                    dalSite.IncTopNumber(dalSite.GetIDByTopNumber(parentID, topNumber - 1));
                    //编号下移
                    dalSite.DecTopNumber(id);

                    //提交事务
                    LordaTor.CMS.DAL.Utilty.CommitTransaction(transactionID);
                    message = "操作成功";
                    return true;
                }
                catch (Exception ex)
                {
                    // Failure handling matches IncSiteTopNumber: rollback by transaction ID, then
                    // the exception text as the message.
                    LordaTor.CMS.DAL.Utilty.RollbackTransaction(transactionID);
                    message = ex.Message;
                    return false;
                }
            }
        }

        #endregion

        #region UpdateSite 修改站点信息

        /// <summary>
        /// 修改站点信息
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="physicalApplicationPath">CMS物理路径</param>
        /// <param name="id">CMS编号</param>
        /// <param name="parentID">站点父级ID</param>
        /// <param name="fullName">站点名称</param>
        /// <param name="mode">站点模式(0只有Html没有动态页;1有动态页运用于动态网站)</param>
        /// <param name="naturalLanguage">站点语言</param>
        /// <param name="copyRight">版权信息代码</param>
        /// <param name="icp">备案信息</param>
        /// <param name="summary">摘要</param>
        /// <param name="imageUrl">封面图片</param>
        /// <param name="tags">Tags标签</param>
        /// <param name="seoTitle">SEO标题</param>
        /// <param name="seoKeywords">SEO关键字</param>
        /// <param name="seoDescription">SEO描述</param>
        /// <param name="trackingCodes">站点统计代码</param>
        /// <param name="htmlServerID">HTML服务器ID</param>
        /// <param name="wapHtmlServerID">Wap HTML服务器ID</param>
        /// <param name="imageServerID">图片服务器ID</param>
        /// <param name="mediaServerID">媒体服务器ID</param>
        /// <param name="otherServerID">附件服务器ID</param>
        /// <param name="isOpened">是否开放站点</param>
        /// <returns>是否成功修改</returns>
        public static bool UpdateSite(ref string message, string physicalApplicationPath, int id, int parentID, string fullName, byte mode, string naturalLanguage, string copyRight, string icp, string summary, string imageUrl, string tags, string seoTitle, string seoKeywords, string seoDescription, string trackingCodes, int htmlServerID, int wapHtmlServerID, int imageServerID, int mediaServerID, int otherServerID, bool isOpened)
        {
            //当服务器处于发布状态的时候不能操作不然可能会导致数据一致性的问题。
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            // The method validates the same text fields as AddSite, then, under _addSiteLock,
            // checks the name and updates the row. When the parent changes, it moves the site to
            // the end of its new sibling list and closes the gap the site leaves behind. Closing a
            // previously open site also unpublishes it after the commit.
            int transactionID = Random.Next(1, Int32.MaxValue);
            //调用DAL
            LordaTor.CMS.DAL.Site dalSite;
            int oldParentID;
            int oldTopNumber;
            int topNumber;
            try
            {
                // The checks and limits match AddSite; the connection name and template paths are
                // not part of this overload.
                if (fullName == null)
                {
                    message = "站点名称不能为空";
                    return false;
                }
                fullName = fullName.Trim();
                if (fullName == "")
                {
                    message = "站点名称不能为空";
                    return false;
                }
                if (fullName.Length > 50)
                {
                    message = "站点名称不能超过50个字符";
                    return false;
                }
                if (naturalLanguage == null)
                {
                    message = "站点语言不能为空";
                    return false;
                }
                naturalLanguage = naturalLanguage.Trim();
                if (naturalLanguage == "")
                {
                    message = "站点语言不能为空";
                    return false;
                }
                if (naturalLanguage.Length > 30)
                {
                    message = "站点语言不能超过50个字符";
                    return false;
                }
                if (copyRight != null)
                {
                    copyRight = copyRight.Trim();
                    if (copyRight.Length > 255)
                    {
                        message = "版权信息代码不能超过255个字符";
                        return false;
                    }
                }
                if (icp != null)
                {
                    icp = icp.Trim();
                    if (icp.Length > 20)
                    {
                        message = "备案信息不能超过20个字符";
                        return false;
                    }
                }
                if (summary != null)
                {
                    if (summary.Length > 255)
                    {
                        message = "摘要不能超过255个字符";
                        return false;
                    }
                }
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

                // The single DAL object carries the transaction ID, so the reads before
                // BeginTransaction and the updates after it all go through the same ID.
                dalSite = new LordaTor.CMS.DAL.Site(transactionID);
                lock (_addSiteLock)
                {
                    // The duplicate check runs only when the name actually changes, so saving a
                    // site under its current name is not refused for matching itself.
                    if (fullName != dalSite.GetFullName(id))
                    {
                        if (dalSite.Exists(parentID, fullName))
                        {
                            message = "站点名称 " + fullName + " 已存在";
                            return false;
                        }
                    }
                    // The parent and open state are read before any change, because Update below
                    // overwrites both and they decide the reordering and unpublishing steps.
                    oldParentID = dalSite.GetParentID(id);
                    bool oldIsOpened = dalSite.GetIsOpened(id);
                    //开始事务
                    LordaTor.CMS.DAL.Utilty.BeginTransaction(transactionID);
                    // A parent change is also handled under _setSiteTopNumberLock, nested inside
                    // _addSiteLock, so it cannot interleave with IncSiteTopNumber or
                    // DecSiteTopNumber rearranging the same numbers.
                    if (oldParentID != parentID)
                    {
                        lock (_setSiteTopNumberLock)
                        {
                            oldTopNumber = dalSite.GetTopNumber(id);
                            // The new position is computed before Update moves the site, so the
                            // site itself is not counted among the new parent's children: if the
                            // new parent's highest number is 3, the site gets 4; with no children,
                            // it gets 1.
                            topNumber = 1;
                            if (dalSite.ExistsChild(parentID))
                            {
                                topNumber = dalSite.GetMaxTopNumber(parentID) + 1;
                            }
                            dalSite.Update(id, parentID, fullName, mode, naturalLanguage, copyRight, icp, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, trackingCodes, htmlServerID, wapHtmlServerID, imageServerID, mediaServerID, otherServerID, isOpened);
                            // After the move, the old parent's later siblings shift down by one to
                            // close the gap: with the site formerly at 2 and remaining siblings up
                            // to 5, positions 3 through 5 become 2 through 4. This step is skipped
                            // when the old parent has no children left.
                            if (dalSite.ExistsChild(oldParentID))
                            {
                                dalSite.DecTopNumber(oldParentID, oldTopNumber + 1, dalSite.GetMaxTopNumber(oldParentID));
                            }
                            // The number computed before the move is written last, placing the
                            // site after its new siblings.
                            dalSite.UpdateTopNumber(id, topNumber);
                        }
                    }
                    else
                    {
                        // With the same parent, only the row's fields change and the site keeps
                        // its current top number.
                        dalSite.Update(id, parentID, fullName, mode, naturalLanguage, copyRight, icp, summary, imageUrl, tags, seoTitle, seoKeywords, seoDescription, trackingCodes, htmlServerID, wapHtmlServerID, imageServerID, mediaServerID, otherServerID, isOpened);
                    }

                    //提交事务
                    LordaTor.CMS.DAL.Utilty.CommitTransaction(transactionID);

                    // Unpublishing happens only on a change from open to closed, and only after
                    // the commit, so the closed state is already saved. Its return value is
                    // ignored, and the message it sets is replaced by the success text that
                    // follows.
                    if (!isOpened && isOpened != oldIsOpened)
                    {
                        UnPublish(ref message, physicalApplicationPath, id, false, true, false, false);
                    }
                }
                message = "保存成功";
                return true;
            }
            catch (Exception ex)
            {
                // The rollback uses the same transaction ID whether or not BeginTransaction was
                // reached; the exception text becomes the message.
                LordaTor.CMS.DAL.Utilty.RollbackTransaction(transactionID);
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region UpdateSite 修改站点信息

        /// <summary>
        /// 修改站点信息
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="id">站点ID</param>
        /// <param name="indexTemplatePath">站点首页模板路径</param>
        /// <param name="searchTemplatePath">搜索页模板路径</param>
        /// <param name="searchQuoteTemplatePath">引用搜索页模板路径</param>
        /// <param name="searchArticleTemplatePath">文章搜索页模板路径</param>
        /// <param name="wapIndexTemplatePath">WAP站点首页模板路径</param>
        /// <param name="wapSearchTemplatePath">WAP搜索页模板路径</param>
        /// <param name="wapSearchQuoteTemplatePath">WAP引用搜索页模板路径</param>
        /// <param name="wapSearchArticleTemplatePath">WAP文章搜索页模板路径</param>
        /// <returns>是否修改成功</returns>
        public static bool UpdateSite(ref string message, int id, string indexTemplatePath, string searchTemplatePath, string searchQuoteTemplatePath, string searchArticleTemplatePath, string wapIndexTemplatePath, string wapSearchTemplatePath, string wapSearchQuoteTemplatePath, string wapSearchArticleTemplatePath)
        {
            //当服务器处于发布状态的时候不能操作不然可能会导致数据一致性的问题。
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            //调用DAL
            LordaTor.CMS.DAL.Site dalSite;
            try
            {

                // This overload changes only the eight template paths. Each non-null path is
                // trimmed and limited to 50 characters; a null path skips the check and is passed
                // to the DAL as null.
                if (indexTemplatePath != null)
                {
                    indexTemplatePath = indexTemplatePath.Trim();
                    if (indexTemplatePath.Length > 50)
                    {
                        message = "站点首页模板路径不能超过50个字符";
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
                        message = "WAP站点首页模板路径不能超过50个字符";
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
                // A single Update call without a transaction ID writes all eight paths. Unlike
                // AddSite, blank paths are not replaced with template or default names here.
                dalSite = new LordaTor.CMS.DAL.Site();
                dalSite.Update(id, indexTemplatePath, searchTemplatePath, searchQuoteTemplatePath, searchArticleTemplatePath, wapIndexTemplatePath, wapSearchTemplatePath, wapSearchQuoteTemplatePath, wapSearchArticleTemplatePath);

                message = "保存成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        #region DeleteSite 删除站点

        /// <summary>
        /// 删除站点
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="physicalApplicationPath">CMS物理路径</param>
        /// <param name="id">CMS编号</param>
        /// <returns>是否成功删除</returns>
        public static bool DeleteSite(ref string message, string physicalApplicationPath, int id)
        {
            //当服务器处于发布状态的时候不能操作不然可能会导致数据一致性的问题。
            if (StaticPage.IsPublishing)
            {
                message = "当前服务器正处于发布状态,暂时不允许相关操作,请稍后再试";
                return false;
            }

            // Two transaction IDs are used: one for the rows that hang off each site (quotes,
            // articles, permissions, editors, managers, servers, channels) and one for the site
            // rows themselves, committed in that order.
            int transactionID = Random.Next(1, Int32.MaxValue);
            int siteRowsTransactionID = Random.Next(1, Int32.MaxValue);
            //调用Dal
            try
            {
                // Every DAL object except the site one shares transactionID, so all per-site
                // deletions in the loop below commit or roll back together.
                LordaTor.CMSQuote.DAL.Quote dalQuote = new LordaTor.CMSQuote.DAL.Quote(transactionID);
                LordaTor.CMSArticle.DAL.Article dalArticle = new LordaTor.CMSArticle.DAL.Article(transactionID);

                LordaTor.CMS.DAL.Permissions dalPermissions = new LordaTor.CMS.DAL.Permissions(transactionID);
                LordaTor.CMS.DAL.Editor dalEditor = new LordaTor.CMS.DAL.Editor(transactionID);
                LordaTor.CMS.DAL.Manager dalManager = new LordaTor.CMS.DAL.Manager(transactionID);

                LordaTor.FileServer.DAL.Server dalServer = new LordaTor.FileServer.DAL.Server(transactionID);
                LordaTor.CMS.DAL.Channel dalChannel = new LordaTor.CMS.DAL.Channel(transactionID);

                LordaTor.CMS.DAL.Site dalSite = new LordaTor.CMS.DAL.Site(siteRowsTransactionID);
                // The child IDs, parent and top number are read before anything is deleted,
                // because the rows they come from are gone after dalSite.Delete.
                int[] ids = dalSite.GetChildIDs(id);
                int parentID = dalSite.GetParentID(id);
                int topNumber = dalSite.GetTopNumber(id);
                //取消发布(站点和服务器记录删除之前)
                UnPublish(ref message, physicalApplicationPath, id, true, true, false, false);

                // This overload of BeginTransaction also receives the site ID, and the matching
                // CommitTransaction and RollbackTransaction calls pass the same pair. For each ID
                // from GetChildIDs, quotes and articles are removed first, then permissions,
                // editors and managers, then servers and channels.
                LordaTor.CMS.DAL.Utilty.BeginTransaction(id, transactionID);
                for (int i = 0; i < ids.Length; i++)
                {
                    dalQuote.DeleteBySiteID(ids[i]);
                    dalArticle.DeleteBySiteID(ids[i]);

                    dalPermissions.DeleteBySiteID(ids[i]);
                    dalEditor.DeleteBySiteID(ids[i]);
                    dalManager.DeleteBySiteID(ids[i]);

                    dalServer.DeleteBySiteID(ids[i]);
                    dalChannel.DeleteBySiteID(ids[i]);
                }
                // The dependent rows are committed before the site rows are deleted in the second
                // transaction, so a failure in the second step leaves the sites in place without
                // their dependent rows.
                LordaTor.CMS.DAL.Utilty.CommitTransaction(id, transactionID);

                // The second transaction deletes every ID returned by GetChildIDs in one call and
                // then renumbers the remaining siblings.
                LordaTor.CMS.DAL.Utilty.BeginTransaction(siteRowsTransactionID);
                dalSite.Delete(ids);
                // If the deleted site had siblings, those after it move up: a site removed from
                // position 2, with remaining siblings up to 5, turns positions 3 through 5 into 2
                // through 4.
                if (dalSite.ExistsChild(parentID))
                {
                    dalSite.DecTopNumber(parentID, topNumber + 1, dalSite.GetMaxTopNumber(parentID));
                }
                LordaTor.CMS.DAL.Utilty.CommitTransaction(siteRowsTransactionID);


                message = "删除成功";
                return true;
            }
            catch (Exception ex)
            {
                // Both transactions are rolled back by ID, the site-row one first, and the
                // exception text becomes the message.
                LordaTor.CMS.DAL.Utilty.RollbackTransaction(siteRowsTransactionID);
                LordaTor.CMS.DAL.Utilty.RollbackTransaction(id, transactionID);
                message = ex.Message;
                return false;
            }
        }
        #endregion

        #endregion

        #region 站点权限管理员动作(仅admin的uid=10001可操作)

        #region AddManager 添加管理员(已有账号)

        /// <summary>
        /// 添加管理员(已有账号)
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="physicalApplicationPath">CMS物理路径</param>
        /// <param name="siteID">CMS编号</param>
        /// <param name="fullName">账号名称</param>
        /// <param name="email">账号邮箱</param>
        /// <returns>是否添加成功</returns>
        public static bool AddManager(ref string message, string physicalApplicationPath, int siteID, string fullName, string email)
        {
            // The method makes an account a manager of a site, creating the account first when the
            // email is unknown. An existing editor on the same site is converted: its editor row
            // and permissions are removed and the manager row is added within one transaction.
            int transactionID = Random.Next(1, Int32.MaxValue);
            //调用DAL
            LordaTor.AdminServer.DAL.Account dalAccount;
            LordaTor.CMS.DAL.Manager dalManager;
            LordaTor.CMS.DAL.Editor dalEditor;
            LordaTor.CMS.DAL.Permissions dalPermissions;
            int accountID;
            try
            {
                dalAccount = new LordaTor.AdminServer.DAL.Account();
                dalManager = new LordaTor.CMS.DAL.Manager(transactionID);
                dalEditor = new LordaTor.CMS.DAL.Editor(transactionID);
                dalPermissions = new LordaTor.CMS.DAL.Permissions(transactionID);
                // _addManagerLock is also held by DeleteManager, so adding and removing managers
                // never interleave, and two adds for the same email cannot both pass the existence
                // checks.
                lock (_addManagerLock)
                {
                    accountID = 0;
                    if (!dalAccount.Exists(email))
                    {
                        // On this branch, the account is created through the AdminServer action
                        // with the given name and email, and if that fails its message is returned
                        // unchanged. On success, the message it set is also what the caller
                        // receives, since this branch never assigns one.
                        if (!LordaTor.AdminServer.BLL.Action.AddAccount(ref message, physicalApplicationPath, fullName, email))
                        {
                            return false;
                        }
                        // The new account's ID is read back by email after creation, and then the
                        // manager row is added inside the transaction.
                        accountID = dalAccount.GetID(email);
                        LordaTor.CMS.DAL.Utilty.BeginTransaction(transactionID);
                        dalManager.Add(siteID, accountID);
                    }
                    else
                    {
                        accountID = dalAccount.GetID(email);
                        // Account ID 10001 is refused outright, so it never gets a manager row on
                        // any site.
                        if (accountID == 10001)
                        {
                            message = email + " 对应的账号是超级管理员,不能被添加";
                            return false;
                        }
                        // A duplicate is refused before any transaction begins, so this early
                        // return and the ones above leave nothing open.
                        if (dalManager.Exists(siteID, accountID))
                        {
                            message = email + " 对应的账号已经是该站管理员,不能重复添加";
                            return false;
                        }
                        LordaTor.CMS.DAL.Utilty.BeginTransaction(transactionID);
                        //edior->manager  
                        if (dalEditor.Exists(siteID, accountID))
                        {
                            // A site's editor becomes its manager: the editor row is deleted
                            // together with that account's permissions on this site before the
                            // manager row is added, all under one transaction.
                            dalEditor.Delete(siteID, accountID);
                            dalPermissions.DeleteByAccountID(siteID, accountID);
                        }
                        dalManager.Add(siteID, accountID);
                        message = "创建成功";
                    }

                    // One commit serves both branches, since each began the transaction before
                    // adding the manager row.
                    LordaTor.CMS.DAL.Utilty.CommitTransaction(transactionID);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The transaction is rolled back by ID and the exception text is returned as the
                // message.
                LordaTor.CMS.DAL.Utilty.RollbackTransaction(transactionID);
                message = ex.Message;
                return false;
            }
        }
        #endregion

        #region DeleteManager 删除管理员

        /// <summary>
        /// 删除管理员
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="siteID">CMS编号</param>
        /// <param name="accountID">账号编号</param>
        /// <returns>是否成功删除</returns>
        public static bool DeleteManager(ref string message, int siteID, int accountID)
        {
            //调用DAL
            LordaTor.CMS.DAL.Manager dalManager;
            try
            {
                // Only the Manager DAL is called, so the account record itself is not touched
                // here.
                dalManager = new LordaTor.CMS.DAL.Manager();

                // The delete runs under _addManagerLock so it cannot slip between AddManager's
                // checks and its insert.
                lock (_addManagerLock)
                {
                    dalManager.Delete(siteID, accountID);
                }

                message = "删除成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        #endregion
        #endregion

        #region 站点编星动作(仅manager可操作)

        #region AddEditor 添加编辑(已有账号)

        /// <summary>
        ///  添加编辑(已有账号)
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="physicalApplicationPath">CMS物理路径</param>
        /// <param name="siteID">CMS编号</param>
        /// <param name="fullName">账号名称</param>
        /// <param name="email">账号邮箱</param>
        /// <returns>是否添加成功</returns>
        public static bool AddEditor(ref string message, string physicalApplicationPath, int siteID, string fullName, string email)
        {
            //调用DAL            
            LordaTor.AdminServer.DAL.Account dalAccount;
            LordaTor.CMS.DAL.Manager dalManager;
            LordaTor.CMS.DAL.Editor dalEditor;
            int accountID;
            try
            {
                // The method makes an account an editor of a site, creating the account when the
                // email is unknown. Unlike AddManager, no transaction ID is used and no
                // transaction is begun.
                dalAccount = new LordaTor.AdminServer.DAL.Account();
                dalManager = new LordaTor.CMS.DAL.Manager();
                dalEditor = new LordaTor.CMS.DAL.Editor();
                // _addEditorLock serializes the existence checks and the insert, so two adds for
                // the same account and site cannot both pass the duplicate check.
                lock (_addEditorLock)
                {
                    accountID = 0;
                    if (!dalAccount.Exists(email))
                    {
                        // As in AddManager, a failed account creation returns AddAccount's
                        // message, and on success that message is also what the caller sees.
                        if (!LordaTor.AdminServer.BLL.Action.AddAccount(ref message, physicalApplicationPath, fullName, email))
                        {
                            return false;
                        }
                        accountID = dalAccount.GetID(email);
                        dalEditor.Add(siteID, accountID);
                    }
                    else
                    {
                        accountID = dalAccount.GetID(email);
                        if (accountID == 10001)
                        {
                            message = email + " 对应的账号是超级管理员,不能被添加";
                            return false;
                        }
                        // An account that already manages the site is refused as an editor; the
                        // reverse case is handled in AddManager by converting the editor into a
                        // manager.
                        if (dalManager.Exists(siteID, accountID))
                        {
                            message = email + " 对应的账号是该站管理员,不能成为编辑";
                            return false;
                        }
                        if (dalEditor.Exists(siteID, accountID))
                        {
                            message = email + " 对应的账号已经是该站编辑,不能重复添加";
                            return false;
                        }
                        dalEditor.Add(siteID, accountID);
                        message = "创建成功";
                    }
                }
                // Both branches reach this only after the editor row has been added.
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }

        }

        #endregion
        #endregion
    }
}
