/*
 * Validates and carries out the administrative operations of the search site: saving site settings
 * and the logo, adding, editing, approving, deleting and blacklisting listing entries, reordering
 * pinned entries, bulk importing entries from numbered archives, and managing an upload folder.
 * Every public method reports through a ref message string and a bool result; exceptions are
 * caught and their text copied into message. Pinned entries carry top numbers 1, 2, 3 and so on,
 * while unpinned ones hold int.MaxValue, and the methods that pin, unpin, reorder or delete shift
 * neighbouring numbers to keep that run unbroken. Reordering runs under one static lock and
 * importing under another. File operations pass names through IsUnderPath so they stay inside the
 * given folder.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using LordaTor.Region.DAL;
using LordaTor.SearchEngine.DAL;
using LordaTor.DrawingUtility;
using LordaTor.IOUtility;
using LordaTor.Zip;
using Directory = LordaTor.IOUtility.Directory;
using File = LordaTor.IOUtility.File;
using Image = LordaTor.DrawingUtility.Image;

namespace LordaTor.SearchEngine.BLL
{
    #region Action

    /// <summary>
    /// 执行操作类
    /// </summary>
    public class Action
    {
        #region UpdateSetting

        /// <summary>
        /// 修改设置
        /// </summary>
        public static bool UpdateSetting(
            ref string message,
            string physicalApplicationPath,            
            string about,
            string closeReason,
            string copyright,
            string description,
            string filterKeywords,
            string hotKeywords,
            string icp,
            bool isOpened,
            string keywords,
            Stream logoStream,
            string menu,
            string siteName,
            string title,
            string trackingCodes)
        {
            // Validation failures return early, but the finally block below still runs, so
            // logoStream is disposed on every path, including rejected input; callers must not
            // reuse the stream after this call.
            try
            {
                #region Checking

                // 站点名称
                if (siteName == null)
                {
                    message = "站点名称不能为空";
                    return false;
                }
                // Site name is required: null and whitespace-only both fail, and the trimmed
                // value, which is also what gets stored, must be at most 30 characters.
                siteName = siteName.Trim();
                if (siteName == "")
                {
                    message = "站点名称不能为空";
                    return false;
                }
                if (siteName.Length > 30)
                {
                    message = "站点名称不能超过30个字符";
                    return false;
                }

                // 标题
                if (title == null)
                {
                    message = "首页标题不能为空";
                    return false;
                }
                title = title.Trim();
                if (title == "")
                {
                    message = "首页标题不能为空";
                    return false;
                }
                if (title.Length > 100)
                {
                    message = "首页标题不能超过100个字符";
                    return false;
                }

                // 关键字
                if (keywords != null)
                {
                    keywords = keywords.Trim();
                    if (keywords != "")
                    {
                        if (keywords.Length > 255)
                        {
                            message = "首页关键字不能超过255个字符";
                            return false;
                        }
                    }
                    else
                    {
                        keywords = null;
                    }
                }
                
                // 描述
                if (description != null)
                {
                    description = description.Trim();
                    if (description != "")
                    {
                        if (description.Length > 255)
                        {
                            message = "首页描述不能超过255个字符";
                            return false;
                        }
                    }
                    else
                    {
                        description = null;
                    }
                }
                
                //备案信息
                if (icp != null)
                {
                    icp = icp.Trim();
                    if (icp != "")
                    {
                        if (icp.Length > 20)
                        {
                            message = "备案信息不能超过20个字符";
                            return false;
                        }
                    }
                    else
                    {
                        icp = null;
                    }
                }
                
                // 版权
                if (copyright != null)
                {
                    copyright = copyright.Trim();
                    if (copyright != "")
                    {
                        if (copyright.Length > 255)
                        {
                            message = "版权信息代码不能超过255个字符";
                            return false;
                        }
                    }
                    else
                    {
                        copyright = null;
                    }
                }
                
                // 关闭的原因
                if (closeReason == "")
                {
                    // Unlike the other fields, the close reason is not trimmed: only an exact
                    // empty string becomes null, so a string of spaces is kept and counts toward
                    // the 255 limit.
                    closeReason = null;
                }
                if (closeReason != null && closeReason.Length > 255)
                {
                    message = "关闭的原因不能超过255个字符";
                    return false;
                }

                if (trackingCodes != null)
                {
                    // Tracking code has no length limit; it is only trimmed and blanked to null.
                    trackingCodes = trackingCodes.Trim();
                    if (trackingCodes == "")
                    {
                        trackingCodes = null;
                    }
                }

                #endregion

                // Settings are written to the row with key 1, the same row Utility.GetSetting
                // reads back; about, filterKeywords, hotKeywords and menu are passed through
                // without validation.
                Setting setting = new Setting();
                setting.Update(1, about, closeReason, copyright, description, filterKeywords, hotKeywords, icp, isOpened, keywords, menu, siteName, title, trackingCodes);

                // A logo is processed only when a non-empty stream is supplied, so omitting it
                // leaves the existing file alone. physicalApplicationPath must end with a
                // directory separator because the folder name is appended directly.
                if (logoStream != null && logoStream.Length > 0)
                {
                    string physicalPathLogo = physicalApplicationPath + "images\\";

                    if (!Directory.Exists(physicalPathLogo))
                    {
                        Directory.Create(physicalPathLogo);
                    }

                    // The upload goes through Image.DownSize with 200 and 60 and is saved under
                    // the fixed name logo.gif in the images folder.
                    Image.Save(physicalPathLogo + "logo.gif", Image.DownSize(logoStream, 200, 60));
                }

                message = "修改成功";
                return true;
            }
            catch (Exception e)
            {
                // The settings update above has already run if the logo step fails; nothing here
                // undoes it, so false can be returned after the settings were saved.
                message = e.Message;
                return false;
            }
            finally
            {
                if (logoStream != null)
                {
                    logoStream.Dispose();
                }
            }
        }

        #endregion

        #region AddInfo

        /// <summary>
        /// 添加信息
        /// </summary>
        public static bool AddInfo(
            ref string message,
            string additional,
            string author,
            short cityID,
            string content,
            DateTime createDate,
            string imageUrl,
            string linkUrl,
            byte provinceID,
            string title)
        {
            #region Checking

            // 标题
            if (title == null)
            {
                message = "标题不能为空";
                return false;
            }
            // Title is required after trimming and limited to 100 characters, the same limit as
            // the home-page title in UpdateSetting.
            title = title.Trim();
            if (title == "")
            {
                message = "标题不能为空";
                return false;
            }
            if (title.Length > 100)
            {
                message = "标题不能超过100个字符";
                return false;
            }

            // 来源网站
            if (author != null)
            {
                // Author and summary are optional: blank becomes null; otherwise they are limited
                // to 20 and 255 characters.
                author = author.Trim();
                if (author != "")
                {
                    if (author.Length > 20)
                    {
                        message = "来源网站名称不能超过20个字符";
                        return false;
                    }                       
                }
                else
                {
                    author = null;
                }
            }
            
            // 简介
            if (content != null)
            {
                content = content.Trim();
                if (content != "")
                {
                    if (content.Length > 255)
                    {
                        message = "简介不能超过255个字符";
                        return false;
                    }                        
                }
                else
                {
                    content = null;
                }
            }

            // 网页地址
            if (linkUrl == null)
            {
                message = "网页地址不能为空";
                return false;
            }
            linkUrl = linkUrl.Trim();
            if (linkUrl == "")
            {
                message = "网页地址不能为空";
                return false;
            }
            if (linkUrl.Length > 255)
            {
                message = "网页地址不能超过255个字符";
                return false;
            }
            // The link must be non-empty, at most 255 characters, and accepted by at least one of
            // Validator.IsUrl and Validator.IsPath.
            if (!Validator.IsUrl(linkUrl)&&!Validator.IsPath(linkUrl))
            {
                message = "网页地址含有非法字符";
                return false;
            }

            // 图片地址
            if (imageUrl != null)
            {
                imageUrl = imageUrl.Trim();
                if (imageUrl != "")
                {
                    if (imageUrl.Length > 255)
                    {
                        message = "图片地址不能超过255个字符";
                        return false;
                    }
                    // A non-blank image address gets the same length and IsUrl-or-IsPath check as
                    // the link.
                    if (!Validator.IsUrl(imageUrl)&&!Validator.IsPath(imageUrl))
                    {
                        message = "图片地址含有非法字符";
                        return false;
                    }
                }
                else
                {
                    imageUrl = null;
                }
            }

            #endregion

            Info info = new Info();
            City city = new City();
            try
            {
                // Two duplicate checks guard the insert: the link must not already exist, and no
                // existing entry may have the same summary and title pair.
                if (info.Exists(linkUrl))
                {
                    message = "网页地址“" + linkUrl + "”已存在";
                    return false;
                }  
                if (info.Exists(content, title))
                {
                    message = "不允许发内容重复的信息";
                    return false;
                }
                // New entries get top number int.MaxValue, so they start unpinned until
                // SetInfoTopNumber assigns a position.
                info.Add(additional, author, cityID, content, createDate, imageUrl, true, linkUrl, provinceID, title, int.MaxValue);

                message = "添加成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region SetInfoTopNumber

        /// <summary>
        /// 设置信息看点, 使其排在最前面
        /// </summary>
        public static bool SetInfoTopNumber(ref string message, int id)
        {
            // The shared lock serialises changes to the pinned order in this process, so two
            // requests cannot both read the same maximum and hand out the same position.
            lock (_setTopNumberLock)
            {
                try
                {
                    Info info = new Info();
                    int numTop = info.GetTopNumber(id);

                    // Only unpinned entries (int.MaxValue) are changed; calling this for an entry
                    // that is already pinned leaves its position as it is and still reports
                    // success.
                    if (numTop == int.MaxValue)
                    {
                        // The entry is placed after the current last pinned one, using 2000000000
                        // as the ceiling that separates pinned positions from int.MaxValue.
                        // Example: pinned 1, 2, 3 give a maximum of 3, so this entry becomes 4;
                        // with nothing pinned it becomes 1. A maximum already at 2000000000 means
                        // the pinned range is used up, and the request is refused.
                        if(info.ExistsTopNumber(2000000000))
                        {
                            int maxTopNumber=info.GetMaxTopNumber(2000000000);
                            if (maxTopNumber == 2000000000)
                            {
                                message = "贴吧看点序号已满,不能再添加看点";
                                return false;
                            }
                            info.UpdateTopNumber(id, maxTopNumber + 1);
                        }
                        else
                        {
                            info.UpdateTopNumber(id, 1);
                        }                 
                    }
                    
                    message = "操作成功";
                    return true;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return false;
                }
            }
        }

        #endregion

        #region CancelInfoTopNumber

        /// <summary>
        /// 设置信息不看点, 不让它置于前面
        /// </summary>
        public static bool CancelInfoTopNumber(ref string message, int id)
        { 
            // The random ID is handed both to the Info instance and to the Utilty Begin, Commit
            // and Rollback calls, tying the updates below to one transaction that the catch rolls
            // back.
            int transactionID=Random.Next(1, int.MaxValue);
            lock (_setTopNumberLock)
            {
                try
                {
                    Info info = new Info(transactionID);
                    int numTop = info.GetTopNumber(id);

                    // Any value up to 2000000000 is a pinned position. The entry is first set back
                    // to int.MaxValue, then numbers numTop + 1 through the maximum are passed to
                    // DecTopNumber to close the gap. Example: with pinned 1 to 5, cancelling 3
                    // gives the former 4 and 5 the positions 3 and 4. The maximum is read after
                    // the unpin, so it refers to the last remaining pinned entry.
                    if (numTop <= 2000000000)
                    {
                        SearchEngine.DAL.Utilty.BeginTransaction(transactionID);
                        info.UpdateTopNumber(id, int.MaxValue);
                        if (info.ExistsTopNumber(2000000000))
                        {
                            info.DecTopNumber(numTop + 1, info.GetMaxTopNumber(2000000000));
                        }
                        SearchEngine.DAL.Utilty.CommitTransaction(transactionID);
                    }

                    message = "操作成功";
                    return true;
                }
                catch (Exception e)
                {
                    SearchEngine.DAL.Utilty.RollbackTransaction(transactionID);
                    message = e.Message;
                    return false;
                }
            }
        }

        #endregion

        #region IncInfoTopNumber

        /// <summary>
        /// 增加置顶数目, 让该条信息往上移动
        /// </summary>
        public static bool IncInfoTopNumber(ref string message, int id)
        {
            int transactionID=Random.Next(1, int.MaxValue);
            lock (_setTopNumberLock)
            {
                try
                {
                    Info info = new Info(transactionID);
                    // Moves an entry one place toward the end by swapping numbers with its
                    // successor. Example: an entry at 2 with a neighbour at 3 ends at 3, and the
                    // neighbour at 2.
                    int numTop = info.GetTopNumber(id);

                    if (numTop <= 2000000000&&info.ExistsTopNumber(2000000000))
                    {
                        int maxTopNumber = info.GetMaxTopNumber(2000000000);
                        // The last pinned entry has no successor, so the move is refused; unpinned
                        // entries skip the whole block and report success without any change.
                        if (numTop==maxTopNumber)
                        {
                            message = "已经到达最后面";
                            return false;
                        }

                        SearchEngine.DAL.Utilty.BeginTransaction(transactionID);
                        // GetID must run before IncTopNumber, because afterwards two entries would
                        // share numTop + 1. Both updates sit inside the transaction, so the catch
                        // rolls back both if either fails.
                        info.DecTopNumber(info.GetID(numTop + 1));
                        info.IncTopNumber(id);
                        SearchEngine.DAL.Utilty.CommitTransaction(transactionID);
                    }

                    message = "操作成功";
                    return true;
                }
                catch (Exception e)
                {
                    SearchEngine.DAL.Utilty.RollbackTransaction(transactionID);
                    message = e.Message;
                    return false;
                }
            }
        }

        #endregion

        #region DecInfoTopNumber

        /// <summary>
        /// 减少置顶数目, 让该条信息往下移动
        /// </summary>
        public static bool DecInfoTopNumber(ref string message, int id)
        {
            int transactionID = Random.Next(1, int.MaxValue);
            lock (_setTopNumberLock)
            {
                try
                {
                    Info info = new Info(transactionID);
                    int numTop = info.GetTopNumber(id);

                    // Position 1 is already first. An unpinned entry (int.MaxValue) passes this
                    // check, fails the next one and returns success without change.
                    if (numTop == 1)
                    {
                        message = "已经到达最前面";
                        return false;
                    }

                    if (numTop <= 2000000000)
                    {
                        SearchEngine.DAL.Utilty.BeginTransaction(transactionID);
                        // This mirrors IncInfoTopNumber: the predecessor at numTop - 1 is
                        // incremented and this entry decremented. Example: an entry at 4 becomes
                        // 3, and the entry that was at 3 becomes 4.
                        info.IncTopNumber(info.GetID(numTop - 1));
                        info.DecTopNumber(id);
                        SearchEngine.DAL.Utilty.CommitTransaction(transactionID);
                    }

                    message = "操作成功";
                    return true;
                }
                catch (Exception e)
                {
                    SearchEngine.DAL.Utilty.RollbackTransaction(transactionID);
                    message = e.Message;
                    return false;
                }
            }
        }

        #endregion

        #region UpdateInfo

        /// <summary>
        /// 修改信息
        /// </summary>
        public static bool UpdateInfo(
            ref string message,
            int id,
            string additional,
            string author,
            short cityID,
            string content,
            DateTime createDate,
            string imageUrl,
            string linkUrl,
            byte provinceID,
            string title)
        {
            #region Checking

            // 标题
            if (title == null)
            {
                message = "标题不能为空";
                return false;
            }
            // Validation repeats AddInfo's rules field by field.
            title = title.Trim();
            if (title == "")
            {
                message = "标题不能为空";
                return false;
            }
            if (title.Length > 100)
            {
                message = "标题不能超过100个字符";
                return false;
            }

            // 来源网站
            if (author != null)
            {
                author = author.Trim();
                if (author != "")
                {
                    if (author.Length > 20)
                    {
                        message = "来源网站名称不能超过20个字符";
                        return false;
                    }
                }
                else
                {
                    author = null;
                }
            }

            // 简介
            if (content != null)
            {
                content = content.Trim();
                if (content != "")
                {
                    if (content.Length > 255)
                    {
                        message = "简介不能超过255个字符";
                        return false;
                    }
                }
                else
                {
                    content = null;
                }
            }

            // 网页地址
            if (linkUrl == null)
            {
                message = "网页地址不能为空";
                return false;
            }
            linkUrl = linkUrl.Trim();
            if (linkUrl == "")
            {
                message = "网页地址不能为空";
                return false;
            }
            if (linkUrl.Length > 255)
            {
                message = "网页地址不能超过255个字符";
                return false;
            }
            if (!Validator.IsUrl(linkUrl) && !Validator.IsPath(linkUrl))
            {
                message = "网页地址含有非法字符";
                return false;
            }

            // 图片地址
            if (imageUrl != null)
            {
                imageUrl = imageUrl.Trim();
                if (imageUrl != "")
                {
                    if (imageUrl.Length > 255)
                    {
                        message = "图片地址不能超过255个字符";
                        return false;
                    }
                    if (!Validator.IsUrl(imageUrl) && !Validator.IsPath(imageUrl))
                    {
                        message = "图片地址含有非法字符";
                        return false;
                    }
                }
                else
                {
                    imageUrl = null;
                }
            }

            #endregion

            Info info = new Info();
            City city = new City();
            try
            {
                // Link uniqueness is checked only when the link actually changes, compared
                // case-insensitively, so saving an entry with its own link, or changing only its
                // letter case, is not rejected. Unlike AddInfo, no summary-and-title duplicate
                // check is made here.
                if (info.GetLinkUrl(id).ToLower() != linkUrl.ToLower())
                {
                    if (info.Exists(linkUrl))
                    {
                        message = "网页地址“" + linkUrl + "”已存在";
                        return false;
                    }
                }

                // No top number is passed; pinning is changed through the TopNumber methods above.
                info.Update(id, additional, author, cityID, content, createDate, imageUrl, linkUrl, provinceID, title);

                message = "修改成功";
                return true;

            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region PassInfo

        /// <summary>
        /// 审核通过信息（审核不通过的信息删除：DeleteInfo）
        /// </summary>
        public static bool PassInfo(ref string message, int id)
        {
            try
            {
                new Info().UpdateIsPassed(id, true);
                message = "操作成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region DeleteInfo

        public static bool DeleteInfo(ref string message, int id)
        {
            int transactionID = Random.Next(1, int.MaxValue);
            try
            {
                Info info = new Info();
                // Before a pinned entry is removed, later pinned positions are lowered by one to
                // keep the sequence contiguous. Example: deleting the entry at 2 of 1 to 4 turns 3
                // and 4 into 2 and 3. Unpinned entries are deleted with no renumbering.
                int numTop = info.GetTopNumber(id);
                if (numTop <= 2000000000)
                {
                    if(info.ExistsTopNumber(2000000000))
                    {
                        info.DecTopNumber(numTop + 1, info.GetMaxTopNumber(2000000000));
                    }
                }
                info.Delete(id);
                SearchEngine.DAL.Utilty.CommitTransaction(transactionID);

                message = "删除成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region DeleteInfo

        /// <summary>
        /// 删除信息
        /// </summary>
        public static bool DeleteInfo(ref string message, int[] ids)
        {
            int transactionID = Random.Next(1, int.MaxValue);
            try
            {
                Info info = new Info();
                for (int i = 0; i < ids.Length; i++)
                {
                    // Each number is re-read after earlier shifts, so every gap is closed against
                    // the current order. Example: with pinned 1 to 4, deleting the entries at 1
                    // and 3: the first pass lowers 2 to 4 into 1 to 3 (the first doomed entry
                    // keeps 1), the second finds the other doomed entry now at 2 and lowers the
                    // former 4 to 2; after Delete the survivors hold 1 and 2.
                    int numTop = info.GetTopNumber(ids[i]);
                    if (numTop <= 2000000000)
                    {
                        if(info.ExistsTopNumber(2000000000))
                        {
                            info.DecTopNumber(numTop + 1, info.GetMaxTopNumber(2000000000));
                        }
                    }  
                }
                info.Delete(ids);
                SearchEngine.DAL.Utilty.CommitTransaction(transactionID);

                message = "删除成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region DeleteInfo

        /// <summary>
        /// 删除指定来源网站的信息
        /// </summary>
        public static bool DeleteInfo(ref string message, string author)
        {
            Info info = new Info();
            try
            {
                // Removes every entry with this source name in one call; no pinned-position
                // renumbering is done here.
                info.DeleteByAuthor(author);

                message = "清空成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region ToBlackList

        /// <summary>
        /// 将指定的信息加入黑名单
        /// </summary>
        public static bool ToBlackList(ref string message, int id)
        {
            int transactionID=Random.Next(1, int.MaxValue);
            try
            {
                Info info = new Info();
                // The link is read before the delete because the row is gone afterwards. It is
                // then added to the blacklist, which ImportInfo checks so that this link is
                // skipped in later imports; AddInfo and UpdateInfo do not check it.
                string linkUrl=info.GetLinkUrl(id);
                int numTop = info.GetTopNumber(id);
                if (numTop <= 2000000000)
                {
                    if (info.ExistsTopNumber(2000000000))
                    {
                        info.DecTopNumber(numTop + 1, info.GetMaxTopNumber(2000000000));
                    }
                }

                info.Delete(id);

                BlackList blackList = new BlackList();
                blackList.Add(linkUrl);
                SearchEngine.DAL.Utilty.CommitTransaction(transactionID);

                message = "加入黑名单成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        #region FilterInfo

        /// <summary>
        /// 过滤指定的信息
        /// </summary>
        public static bool FilterInfo(ref string message)
        {            
            Info info = new Info();
            DataTable dt=null;
            try
            {
                // Scans the rows returned by GetTopTitle and deletes each entry whose Title
                // contains any of three listed spellings of one filtered word, including variants
                // split by a space or a symbol.
                dt=info.GetTopTitle();

                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string title = dt.Rows[i]["Title"].ToString();
                        if(Text.Contains(title,"发票")||Text.Contains(title,"发 票")||Text.Contains(title,"发♂票"))
                        {
                            info.Delete(System.Convert.ToInt32(dt.Rows[i]["ID"]));                            
                        }
                    }
                    // The table is disposed and nulled here so the finally block does not dispose
                    // it again; if an exception occurs first, the finally block disposes it
                    // instead.
                    dt.Dispose();
                    dt=null;
                }

                message = "过滤完毕";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
            finally
            {
                if (dt!=null)
                {
                    dt.Dispose();
                }
                // ReLoad runs after the deletions on success and failure alike.
                info.ReLoad();
            }
        }

        #endregion

        #region ImportInfo

        /// <summary>
        /// 导入信息
        /// </summary>
        public static bool ImportInfo(ref string message, string physicalApplicationPath)
        {
            // Only one import runs at a time; this lock is separate from the one that guards
            // pinned positions.
            lock (_importLock)
            {
                Info info = new Info();
                BlackList blackList = new BlackList();

                string author = "";
                short cityID = 0;
                string content = "";
                DateTime createDate = null;
                string imageUrl = "";
                string linkUrl = "";
                byte provinceID = 0;
                string title = "";

                // Archives are numbered from 1 and processed in order. The loop stops at the first
                // missing number, so with files 1, 2 and 4 present, only 1 and 2 are handled.
                int i = 1;

                try
                {
                    while (File.Exists(physicalApplicationPath + "\\database\\searchengineimport" + i + ".zip"))
                    {
                        // Each archive file is deleted right after this call and before its rows
                        // are read, so a later failure does not cause the same archive to be
                        // processed again.
                        Command.X(physicalApplicationPath + "\\database\\searchengineimport" + i + ".zip", physicalApplicationPath);
                        File.Delete(physicalApplicationPath + "\\database\\searchengineimport" + i + ".zip");

                        LordaTor.SearchEngineImport.DAL.Info infoImport = new LordaTor.SearchEngineImport.DAL.Info();
                        DataTable dt = null;

                        try
                        {
                            dt = infoImport.GetTop();
                            if (dt != null)
                            {
                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    author = dt.Rows[j]["Author"].ToString();
                                    // CityID and ProvinceID are converted to short and byte. A
                                    // null cell or an out-of-range value throws, which ends the
                                    // whole import with that message; rows added before it stay
                                    // added.
                                    cityID = System.Convert.ToInt16(dt.Rows[j]["CityID"]);
                                    content = dt.Rows[j]["Content"].ToString();
                                    createDate = Convert.ToDateTime(dt.Rows[j]["CreateDate"]);
                                    imageUrl = dt.Rows[j]["ImageUrl"].ToString();
                                    linkUrl = dt.Rows[j]["LinkUrl"].ToString();
                                    provinceID = System.Convert.ToByte(dt.Rows[j]["ProvinceID"]);
                                    title = dt.Rows[j]["Title"].ToString();

                                    // A row is skipped when its link is blacklisted, when the link
                                    // already exists, or when an entry with the same summary and
                                    // title exists. Skipped rows leave no message.
                                    if (blackList.Exist(linkUrl))
                                    {
                                        continue;
                                    }

                                    if (info.Exists(linkUrl))
                                    {
                                        continue;
                                    }

                                    if (info.Exists(content, title))
                                    {
                                        continue;
                                    }
                                    
                                    try
                                    {
                                        // Imported rows are added unpinned with empty additional
                                        // text, and a failing insert is swallowed so one bad row
                                        // does not stop the rest.
                                        info.Add("", author, cityID, content, createDate, imageUrl, true, linkUrl, provinceID, title, int.MaxValue);
                                    }
                                    catch { }
                                }
                                dt.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            // Returning here leaves any higher-numbered archives for a later run;
                            // the outer finally still calls ReLoad.
                            message = e.Message;
                            return false;
                        }

                        // The fixed-name mdb file is deleted once this archive's rows are done,
                        // then i advances to the next archive number.
                        File.Delete(physicalApplicationPath + "\\database\\searchengineimport.mdb");
                        i++;
                    }

                    message = "导入成功";
                    return true;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return false;
                }
                finally
                {
                    // ReLoad runs once at the end, whether the import finished, failed or returned
                    // early.
                    info.ReLoad();
                }
            }
        }

        #endregion

        #region AddDirectory

        /// <summary>
        /// 添加目录
        /// </summary>
        public static bool AddDirectory(
            ref string message,
            string physicalPath,
            string directoryName)
        {
            try
            {
                #region Checking

                if (directoryName == null)
                {
                    message = "目录名称不能为空";
                    return true;
                }
                directoryName = directoryName.Trim();
                if (directoryName == "")
                {
                    message = "目录名称不能为空";
                    return true;
                }
                // The name icon is reserved because UploadFile keeps image thumbnails in an icon
                // subfolder and DeleteFile removes them from there; the comparison ignores case.
                if (directoryName.ToLower() == "icon")
                {
                    message = "icon是系统关键字,不允许使用";
                    return false;
                }
                // IsUnderPath rejects names that resolve outside physicalPath, such as ..\other,
                // and the name '.', which resolves to the folder itself.
                if (!IsUnderPath(physicalPath, directoryName))
                {
                    message = "目录名称含有非法字符";
                    return false;
                }

                #endregion
      
                // physicalPath must end with a directory separator because names are appended
                // directly. A directory that already exists is reported in message but still
                // returns true.
                if (Directory.Exists(physicalPath + directoryName))
                {
                    message = "目录 " + directoryName + " 已存在";
                    return true;
                }

                if (!Directory.Exists(physicalPath))
                {
                    Directory.Create(physicalPath);
                }
                Directory.Create(physicalPath + directoryName);

                message = "新建目录成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            } 
        }

        #endregion

        #region UploadFile

        /// <summary>
        /// 上传文件
        /// </summary>
        public static bool UploadFile(
            ref string message,
            string physicalPath,
            string fileName,
            bool isKeepOriginalName,
            bool enableRewrite,
            Stream stream)
        {
            try
            {
                // A missing or empty stream is rejected; the finally block disposes the stream on
                // every path, including this one.
                if (stream == null || stream.Length == 0)
                {
                    message = "请先选择要上传的文件";
                    return false;
                }

                if (!Directory.Exists(physicalPath))
                {
                    Directory.Create(physicalPath);
                }

                // The name is lowercased first, so the existence check, the stored name and the
                // extension checks all work on lowercase.
                fileName = fileName.ToLower();

                if (isKeepOriginalName)
                {
                    if (File.Exists(physicalPath + fileName))
                    {
                        message = "文件 " + fileName + " 已存在";
                        return false;
                    }
                }
                else
                {
                    DateTime now = DateTime.GetNow();
                    // A generated name is a timestamp built from the date and time getters with
                    // the widths passed to them (4 + 2 × 5 + 3 = 17 digits), an underscore, a
                    // random number and the original extension. Example: photo.jpg becomes <17
                    // digits>_<number>.jpg. A name with no dot makes Substring(-1) throw, and the
                    // catch reports that as the message.
                    fileName = now.GetYear(4) + now.GetMonth(2) + now.GetDay(2)
                          + now.GetHour(2) + now.GetMinute(2) + now.GetSecond(2) + now.GetMillisecond(3)
                          + "_" + Random.Next(1, int.MaxValue) + fileName.Substring(fileName.LastIndexOf("."));
                }

                // The containment check runs after any renaming, so it sees the final name; a kept
                // name such as ..\x.txt is refused.
                if (!IsUnderPath(physicalPath, fileName))
                {
                    message = "文件名含有非法字符";
                    return false;
                }

                // The whole name must contain no semicolon and must end in one of the listed
                // extensions. Because the name is already lowercase, PHOTO.PNG passes as
                // photo.png, while page.aspx fails.
                if (!System.Text.RegularExpressions.Regex.IsMatch(fileName, @"^[^;]*\.(gif|jpg|jpeg|bmp|png|swf|asf|wmv|mpeg|wma|mp3|zip|rar|shtml|html|htm|txt|doc|xls)$"))
                {
                    message = "上传失败,请选择类型正确的文件";
                    return false;
                }

                // Image uploads also get a copy in the icon folder under the same name, produced
                // by Image.DownSize with 100 and 100; DeleteFile removes it together with the main
                // file.
                if (fileName.EndsWith(".gif") || fileName.EndsWith(".jpg") || fileName.EndsWith(".jpeg") || fileName.EndsWith(".bmp") || fileName.EndsWith(".png"))
                {
                    if (!Directory.Exists(physicalPath + "icon\\"))
                    {
                        Directory.Create(physicalPath + "icon\\");
                    }
                    
                    Image.Save(physicalPath + "icon\\" + fileName, Image.DownSize(stream, 100, 100));
                }

                File.Write(physicalPath + fileName, false, stream);

                message = "上传成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        #endregion

        #region DeleteFile

        /// <summary>
        /// 删除文件或目录
        /// </summary>
        public static bool DeleteFile(ref string message, string physicalPath, string[] names)
        {
            try
            {
                // A null array fails. An empty array, or a physicalPath that does not exist,
                // deletes nothing and still reports success.
                if (names == null)
                {
                    message = "请先选择要删除的文件或目录";
                    return false;
                }

                if (Directory.Exists(physicalPath) && names != null)
                {
                    for (int i = 0; i <= names.Length - 1; i++)
                    {
                        if (!IsUnderPath(physicalPath, names[i].Replace("/", "\\")))
                        {
                            message = "文件或目录名称含有非法字符";
                            return false;
                        }

                        // A trailing '/' marks a directory. An empty name never reaches this index
                        // because IsUnderPath rejects it first.
                        if (names[i][names[i].Length - 1] == '/')
                        {
                            Directory.Delete(physicalPath + names[i].Replace("/", "\\"));
                        }
                        else
                        {
                            string nameLower = names[i].ToLower();
                            if (nameLower.EndsWith(".gif") || nameLower.EndsWith(".jpg") || nameLower.EndsWith(".jpeg") || nameLower.EndsWith(".bmp") || nameLower.EndsWith(".png"))
                            {
                                // For image names, the thumbnail in the icon folder is removed
                                // first if it exists, matching what UploadFile creates.
                                if (File.Exists(physicalPath + "icon\\" + names[i]))
                                {
                                    File.Delete(physicalPath + "icon\\" + names[i]);
                                }
                            }

                            File.Delete(physicalPath + names[i]);
                        }
                    }
                }

                message = "删除成功";
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Returns true only when physicalPath + name resolves to something strictly inside
        /// physicalPath. Appending '.' normalises the base through GetFullPath, and adding a
        /// separator stops a sibling such as files2 from matching files. Example with base
        /// C:\site\files\: a.txt resolves to C:\site\files\a.txt and is accepted; ..\web.config
        /// resolves to C:\site\web.config and is rejected. The comparison ignores case, and a null
        /// physicalPath counts as empty, so it resolves against the current directory.
        /// </summary>
        private static bool IsUnderPath(string physicalPath, string name)
        {
            string basePath = System.IO.Path.GetFullPath((physicalPath ?? "") + ".");
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath((physicalPath ?? "") + name);
            return fullPath.Length > basePath.Length
                && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Guards the read-modify-write sequences in SetInfoTopNumber, CancelInfoTopNumber,
        /// IncInfoTopNumber and DecInfoTopNumber.
        /// </summary>
        private static object _setTopNumberLock = new object();
        /// <summary>
        /// Serialises ImportInfo calls within the process.
        /// </summary>
        private static object _importLock = new object();
    }

    #endregion
}
