/*
 * Validates and stores records describing source websites and their extraction patterns, and
 * starts background collection runs. Each public method returns success as a bool and passes a
 * user-facing message back through a ref parameter. Data-access exceptions are caught and their
 * text becomes that message. Add and Update run the same checks in the same order before any
 * data-access object is created. CollectInfos coordinates with shared static state on Utility: a
 * collecting flag, a transaction ID, the province and city, and a message buffer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LordaTor;

namespace LordaTor.SearchEngineRobot.BLL
{
    public class Action
    {
        /// <summary>
        /// Shared across calls and used only in CollectInfos after the collecting flag has been
        /// claimed. Next(1, int.MaxValue) excludes the upper bound, so IDs fall in 1 to
        /// int.MaxValue minus one.
        /// </summary>
        private static System.Random _transactionIDRandom = new System.Random();

        /// <summary>
        /// Makes the check and the set of Utility.IsCollecting one step, so two concurrent callers
        /// cannot both see false and both start a run.
        /// </summary>
        private static object _collectInfosLock = new object();

        /// <summary>
        /// Checks run top to bottom and the first failure decides the message. No check covers
        /// imageUrlRegex or the numeric arguments such as page counts, timeout and validity days;
        /// they pass straight to the data layer.
        /// </summary>
        public static bool AddInfoSource(ref string message, string author, short cityID, string contentRegex, string createDateRegex, string imageUrlRegex, bool isOpened, string linkUrl, string linkUrlRegex, int maxSearchPageCount, int minSearchPageCount, string pageCountRegex, byte provinceID, int timeout, string titleRegex, int validityDays)
        {
            if (author == null)
            {
                message = "来源网站名称不能为空";

                return false;
            }

            // The trimmed author replaces the argument, so "  abc  " is stored as "abc" and the
            // 20-character limit counts only the trimmed text.
            author = author.Trim();

            if (author == "")
            {
                message = "来源网站名称不能为空";

                return false;
            }

            if (author.Length > 20)
            {
                message = "来源网站名称不能超过20个字符";

                return false;
            }

            if (linkUrl == null)
            {
                message = "来源地址不能为空";

                return false;
            }

            // Whitespace-only input is rejected, but the untrimmed string is what gets measured
            // and stored. A 995-character URL with 10 trailing spaces therefore fails the 1000
            // limit at 1005.
            if (linkUrl.Trim() == "")
            {
                message = "来源地址不能为空";

                return false;
            }

            if (linkUrl.Length > 1000)
            {
                message = "来源地址不能超过1000个字符";

                return false;
            }

            // Runs only after the null, blank and length checks, so Validator.IsUrl never receives
            // null from here.
            if (!Validator.IsUrl(linkUrl))
            {
                message = "来源地址含有非法字符";
                
                return false;
            }

            if (pageCountRegex == null)
            {
                message = "页数正则表达式不能为空";

                return false;
            }

            if (pageCountRegex.Trim() == "")
            {
                message = "页数正则表达式不能为空";

                return false;
            }

            if (pageCountRegex.Length > 255)
            {
                message = "页数正则表达式不能超过255个字符";

                return false;
            }            
           
            if (linkUrlRegex == null)
            {
                message = "页面链接正则表达式不能为空";

                return false;
            }

            if (linkUrlRegex.Trim() == "")
            {
                message = "页面链接正则表达式不能为空";

                return false;
            }

            if (linkUrlRegex.Length > 255)
            {
                message = "页面链接正则表达式不能超过255个字符";

                return false;
            }

            if (titleRegex == null)
            {
                message = "标题正则表达式不能为空";

                return false;
            }

            if (titleRegex.Trim() == "")
            {
                message = "标题正则表达式不能为空";

                return false;
            }

            if (titleRegex.Length > 255)
            {
                message = "标题正则表达式不能超过255个字符";

                return false;
            }

            if (contentRegex == null)
            {
                message = "内容简介正则表达式不能为空";

                return false;
            }

            if (contentRegex.Trim() == "")
            {
                message = "内容简介正则表达式不能为空";

                return false;
            }

            if (contentRegex.Length > 255)
            {
                message = "内容简介正则表达式不能超过255个字符";

                return false;
            }

            // The publish-date pattern is optional: null or blank passes. Only length is checked
            // when it has content, so a string of 300 spaces also passes because its trimmed form
            // is empty.
            if (createDateRegex != null)
            {
                if (createDateRegex.Trim() != "" && createDateRegex.Length > 255)
                {
                    message = "发布日期正则表达式不能超过255个字符";

                    return false;
                }
            }

            // Created only after every check has passed, so invalid input never reaches the data
            // layer.
            DAL.InfoSource infoSource = new DAL.InfoSource();

            try
            {
                // Any exception from Add ends in the catch below, and its Message becomes the text
                // returned to the caller.
                infoSource.Add(author, cityID, contentRegex, createDateRegex, imageUrlRegex, isOpened, linkUrl, linkUrlRegex, maxSearchPageCount, minSearchPageCount, pageCountRegex, provinceID, timeout, titleRegex, validityDays);
                
                message = "添加成功";
                
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;

                return false;
            }
        }

        /// <summary>
        /// Uses the same validation as AddInfoSource. The id itself is not checked here; an unknown
        /// id surfaces only through whatever the data layer does.
        /// </summary>
        public static bool UpdateInfoSource(ref string message, int id, string author, short cityID, string contentRegex, string createDateRegex, string imageUrlRegex, bool isOpened, string linkUrl, string linkUrlRegex, int maxSearchPageCount, int minSearchPageCount, string pageCountRegex, byte provinceID, int timeout, string titleRegex, int validityDays)
        {
            if (author == null)
            {
                message = "来源网站名称不能为空";

                return false;
            }

            author = author.Trim();

            if (author == "")
            {
                message = "来源网站名称不能为空";

                return false;
            }

            if (author.Length > 20)
            {
                message = "来源网站名称不能超过20个字符";

                return false;
            }

            if (linkUrl == null)
            {
                message = "来源地址不能为空";

                return false;
            }

            if (linkUrl.Trim() == "")
            {
                message = "来源地址不能为空";

                return false;
            }

            if (linkUrl.Length > 1000)
            {
                message = "来源地址不能超过1000个字符";

                return false;
            }

            if (!Validator.IsUrl(linkUrl))
            {
                message = "来源地址含有非法字符";

                return false;
            }

            if (pageCountRegex == null)
            {
                message = "页数正则表达式不能为空";

                return false;
            }

            if (pageCountRegex.Trim() == "")
            {
                message = "页数正则表达式不能为空";

                return false;
            }

            if (pageCountRegex.Length > 255)
            {
                message = "页数正则表达式不能超过255个字符";

                return false;
            }

            if (linkUrlRegex == null)
            {
                message = "页面链接正则表达式不能为空";

                return false;
            }

            if (linkUrlRegex.Trim() == "")
            {
                message = "页面链接正则表达式不能为空";

                return false;
            }

            if (linkUrlRegex.Length > 255)
            {
                message = "页面链接正则表达式不能超过255个字符";

                return false;
            }

            if (titleRegex == null)
            {
                message = "标题正则表达式不能为空";

                return false;
            }

            if (titleRegex.Trim() == "")
            {
                message = "标题正则表达式不能为空";

                return false;
            }

            if (titleRegex.Length > 255)
            {
                message = "标题正则表达式不能超过255个字符";

                return false;
            }

            if (contentRegex == null)
            {
                message = "内容简介正则表达式不能为空";

                return false;
            }

            if (contentRegex.Trim() == "")
            {
                message = "内容简介正则表达式不能为空";

                return false;
            }

            if (contentRegex.Length > 255)
            {
                message = "内容简介正则表达式不能超过255个字符";

                return false;
            }

            if (createDateRegex != null)
            {
                if (createDateRegex.Trim() != "" && createDateRegex.Length > 255)
                {
                    message = "发布日期正则表达式不能超过255个字符";

                    return false;
                }
            }

            DAL.InfoSource infoSource = new DAL.InfoSource();
            SearchEngine.DAL.Info info = new SearchEngine.DAL.Info();

            try
            {
                // The stored author is read before the record changes because existing info rows
                // are keyed by that old name. When the name differs, those rows are renamed first.
                // If the rename throws, the record update below is skipped.
                string oldAuthor = infoSource.GetAuthor(id);

                if (oldAuthor != author)
                {
                    info.UpdateAuthor(oldAuthor, author, cityID);
                }

                infoSource.Update(id, author, cityID, contentRegex, createDateRegex, imageUrlRegex, isOpened, linkUrl, linkUrlRegex, maxSearchPageCount, minSearchPageCount, pageCountRegex, provinceID, timeout, titleRegex, validityDays);
                
                message = "修改成功";
                
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;

                return false;
            }
        }        

        /// <summary>
        /// Performs no validation of id. Success or the exception text comes back through message.
        /// </summary>
        public static bool DeleteInfoSource(ref string message, int id)
        {
            DAL.InfoSource infoSource = new DAL.InfoSource();

            try
            {
                infoSource.Delete(id);

                message = "删除成功";

                return true;
            }
            catch (Exception e)
            {
                message = e.Message;

                return false;
            }
        }

        /// <summary>
        /// Returns true as soon as the collection thread starts, not when collection finishes.
        /// Progress is written to Utility.Message.
        /// </summary>
        public static bool CollectInfos(ref string message, short cityID, byte provinceID)
        {
            lock (_collectInfosLock)
            {
                // Refuses a second run while one is marked active; the caller gets false and the
                // busy message.
                if (Utility.IsCollecting)
                {
                    message = "已经有一个线程在采集数据";

                    return false;
                }

                // Set inside the lock so the flag is claimed before any other caller can test it.
                Utility.IsCollecting = true;
            }

            // Each run gets a fresh ID. It is handed to the Info instance below and kept in shared
            // state for the rest of the run.
            Utility.TransactionID = _transactionIDRandom.Next(1, int.MaxValue);

            SearchEngine.DAL.Info info = new SearchEngine.DAL.Info(Utility.TransactionID);

            try
            {
                // The preparatory Delete(-1) runs through the transaction-bound Info before any
                // collection starts.
                info.Delete(-1);
            }
            catch (Exception e)
            {
                // The flag must be cleared on this failure path. Otherwise every later call would
                // be refused as already collecting.
                Utility.IsCollecting = false;

                message = e.Message;

                return false;
            }

            // Province and city go into shared static state before the thread starts, since the
            // thread entry point takes no arguments.
            Utility.ProvinceID = provinceID;
            Utility.CityID = cityID;

            // The thread is started and not awaited or joined. On this success path the method
            // itself leaves IsCollecting set.
            new Thread(new ThreadStart(Utility.CollectInfos)).Start();

            // Empties the shared message buffer with Remove(0, Length) and then appends the
            // opening progress line.
            Utility.Message.Remove(0, Utility.Message.Length);
            Utility.Message.Append("采集数据...<br/>");

            return true;
        }
    }
}
