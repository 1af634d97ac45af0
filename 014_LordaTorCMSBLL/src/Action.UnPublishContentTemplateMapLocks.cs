/*
 * Unpublishes content and reports the outcome through a bool result plus a ref message, catching
 * every exception instead of throwing. For articles it looks up the row, builds each static page
 * path from the row's CreateDate and id, deletes the main page and its numbered continuation pages
 * from both the HTML and WAP output stores, and then clears the published flag. Quotes only have
 * their published flag cleared, with no files touched. The class also wraps template map DLL
 * generation and holds static lock objects for the shared partial class.
 */
using System;
using System.Data;

using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.AdminServer.DAL;
using LordaTor.AdminServer.BLL;
using LordaTor.FileServer.BLL;
using LordaTor.CMS.DAL;
using LordaTor.CMSArticle.DAL;
using LordaTor.CMSQuote.DAL;

using LordaTor.CMS.Template;
using Site = LordaTor.CMS.DAL.Site;
using Article = LordaTor.CMSArticle.DAL.Article;
namespace LordaTor.CMS.BLL
{
    /// <summary>
    /// 数据操作工具类，本类封装了站点对数据库操作需要的所有方法
    /// </summary>
    public partial class Action
    {
        #region 开启/撤消发布信息

        /// <summary>
        /// 撤消发布信息
        /// </summary>
        public static bool UnPublishArticle(ref string message, string physicalApplicationPath, int siteID, int id)
        {
            try
            {
                Article article = new Article();
                // A null row means the article does not exist for this site; nothing is deleted or
                // updated, yet the method still reports success below.
                DataRow row = article.GetSimpleRow(siteID, id);
                if (row != null)
                {
                    Site site = new Site();

                    // Two separate stores are opened because the site may use different servers
                    // for HTML and WAP output, and the same relative path is checked in each.
                    VirtualIO htmlIO = new VirtualIO(physicalApplicationPath, siteID,
                        site.GetHtmlServerID(siteID));
                    VirtualIO wapIO = new VirtualIO(physicalApplicationPath, siteID,
                        site.GetWapHtmlServerID(siteID));

                    // Every page path derives from CreateDate with no zero padding: month 3, day
                    // 5, time 9:07:04 and id 42 give "<year>/3-5/3_974_42.shtml".
                    DateTime? createDate = Convert.ToDateTime(row["CreateDate"]);
                    // Continuation pages are only searched for when the main page exists, so
                    // orphaned "pageno" files without a main page are left in place.
                    if (htmlIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml"))
                    {
                        htmlIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml");

                        // Extra pages are named "..._42pageno2.shtml", "pageno3" and so on;
                        // numbering starts at 2 and the loop stops at the first missing number, so
                        // a gap leaves later pages behind.
                        int i = 2;
                        while (htmlIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml"))
                        {
                            htmlIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml");
                            i++;
                        }
                    }

                    // The WAP copy is handled independently of the HTML result, so an article
                    // published to only one store is still cleaned up there.
                    if (wapIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml"))
                        {
                            wapIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml");
                            int i = 2;
                            while (wapIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml"))
                            {
                                wapIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml");
                                i++;
                            }
                    }

                    // The flag is cleared only after all deletions succeed; if a delete throws,
                    // the article stays marked published and the exception text becomes the
                    // message.
                    article.UpdateIsPublished(siteID, id, false);
                }

                // This success message is set both when files were removed and when no row was
                // found.
                message = "撤稿成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 撤消发布信息
        /// </summary>
        public static bool UnPublishArticle(ref string message, string physicalApplicationPath,int siteID, int[] ids)
        {
            try
            {
                // A null array returns true without assigning message, so the caller's previous
                // value is kept; an empty array instead reaches the success message.
                if (ids == null)
                {
                    return true;
                }

                int id = 0;
                int i = 1;
                DateTime? createDate = null;
                DataRow row = null;
                Site site = new Site();
                Article article = new Article();
                // The site lookups and both stores are created once and reused for every id, since
                // all ids belong to the same site.
                VirtualIO htmlIO = new VirtualIO(physicalApplicationPath, siteID,
                    site.GetHtmlServerID(siteID));
                VirtualIO wapIO = new VirtualIO(physicalApplicationPath, siteID,
                    site.GetWapHtmlServerID(siteID));

                // Ids are processed in order with no rollback; if one throws, earlier ids remain
                // unpublished and their files deleted while later ones are untouched.
                for (int j = 0; j < ids.Length; j++)
                {
                    id = ids[j];
                    row = article.GetSimpleRow(siteID, id);
                    if (row != null)
                    {
                        createDate = Convert.ToDateTime(row["CreateDate"]);

                        if (htmlIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml"))
                        {
                            htmlIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml");

                            // The page counter is reset for each id and each store, because it is
                            // shared across iterations and would otherwise start past the first
                            // continuation page.
                            i = 2;
                            while (htmlIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml"))
                            {
                                htmlIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml");
                                i++;
                            }
                        }

                        if (wapIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml"))
                        {
                            wapIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + ".shtml");
                            
                            i = 2;
                            while (wapIO.ExistsFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml"))
                            {
                                wapIO.DeleteFile(createDate.Value.Year + "/" + createDate.Value.Month + "-" + createDate.Value.Day + "/3_" + createDate.Value.Hour + createDate.Value.Minute + createDate.Value.Second + "_" + id + "pageno" + i + ".shtml");
                                i++;
                            }
                        }

                        // Each article's flag is cleared right after its own files, not in one
                        // batch at the end.
                        article.UpdateIsPublished(siteID, id, false);
                    }
                }

                message = "撤稿成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 撤消发布图片
        /// </summary>
        public static bool UnPublishQuote(ref string message, int siteID, int id)
        {
            try
            {
                // Quotes have no generated files here, so unpublishing only updates the stored
                // flag.
                Quote quote = new Quote();
                quote.UpdateIsPublished(siteID, id, false);

                message = "撤稿成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 撤消发布图片
        /// </summary>
        public static bool UnPublishQuote(ref string message, int siteID, int[] ids)
        {
            try
            {
                // As with articles, a null array returns true and leaves message unchanged.
                if (ids == null)
                {
                    return true;
                }

                Quote quote = new Quote();
                // The whole array goes to a single update call rather than one call per id.
                quote.UpdateIsPublished(siteID, ids, false);

                message = "撤稿成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 生成模板映射dll
        /// </summary>
        public static bool GenerateTemplateMapDll(
            ref string message, string physicalApplicationPath,
            string physicalTemplatePath, string physicalBinPath)
        {
            try
            {
                // On success the message carries whatever text the utility returns rather than a
                // fixed string, so callers can show its report directly.
                message = Utility.GenerateTemplateMapDll(
                    physicalApplicationPath, physicalTemplatePath, physicalBinPath);
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #region 锁对象
        /// <summary>
        /// These locks are private static, so one instance is shared by every caller and thread in
        /// the application domain, and other parts of the partial Action class can lock on them to
        /// serialize the matching add and top-number operations.
        /// </summary>
        private static object _addSiteLock = new object();
        private static object _addChannelLock = new object();
        private static object _addManagerLock = new object();
        private static object _addEditorLock = new object();
        private static object _addPermissionsLock = new object();
        private static object _setSiteTopNumberLock = new object();
        private static object _setChannelTopNumberLock = new object();
        #endregion
    }
}
