/*
 * The Action class handles news writes (add, update, delete) and static page generation. Each of
 * its methods reports the outcome through a ref message string and a bool result, and catches
 * exceptions to copy their message out. Add and Update reject an empty title or content first,
 * then HTML-encode both before passing them to DAL.News. Utility is a thin read layer that creates
 * a new DAL.News per call. GenerateHtml uses Utility.GetNewsTop to fetch rows, then writes one
 * static page per row under the given application path.
 */
using System;

using System.Data;

using System.Web;
using System.Text;

namespace LordaTor.EasyDemo.BLL
{

    /// <summary>
    /// Each public method returns true on success and false otherwise; message holds either a fixed
    /// status text or the caught exception's message.
    /// </summary>
    public class Action
    {
        public static bool AddNews(ref string message, string content, int star, string title)
        {
            try
            {
                // The title is checked before the content, so when both are empty only the title
                // message is reported; null and "" are rejected, but whitespace-only strings pass.
                if (string.IsNullOrEmpty(title))
                {
                    message = "标题不能为空";
                    return false;
                }

                if (string.IsNullOrEmpty(content))
                {
                    message = "内容不能为空";
                    return false;
                }

                // Encoding runs after validation and before storage, so the stored text is
                // HTML-encoded, e.g. "<b>" is saved as "&lt;b&gt;".
                title = HttpUtility.HtmlEncode(title);
                content = HttpUtility.HtmlEncode(content);

                DAL.News new2 = new DAL.News();
                new2.Add(content, new DateTime(System.DateTime.Now), 0, star, title);

                message = "保存成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Uses the same validation and encoding as AddNews; id reaches DAL.News.Update without any
        /// check here.
        /// </summary>
        public static bool UpdateNews(ref string message, int id, string content, int star, string title)
        {
            try
            {
                if (string.IsNullOrEmpty(title))
                {
                    message = "标题不能为空";
                    return false;
                }

                if (string.IsNullOrEmpty(content))
                {
                    message = "内容不能为空";
                    return false;
                }

 
                title = HttpUtility.HtmlEncode(title);
                content = HttpUtility.HtmlEncode(content);
            

                DAL.News new2 = new DAL.News();
                new2.Update(id, content, star, title);

                message = "保存成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }

        }

        public static bool DeleteNews(ref string message, int[] ids)
        {
            try
            {
                // Only a null array is rejected here; an empty array still reaches Delete.
                if (ids == null)
                {
                    message = "请先选择要删除的新闻";
                    return false;
                }

                DAL.News new2 = new DAL.News();
              
                new2.Delete(ids);

                message = "删除成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }

        }
  

        //生成静态页
        public static bool GenerateHtml(ref string message, string physicalApplicationPath)
        {
            
            // Declared outside the try so the finally block can dispose it even when the query or
            // page writing throws.
            DataTable allNews=null;
            myproject.rmsl._6clzfc.pageurlbq.demo2 pageurl = new myproject.rmsl._6clzfc.pageurlbq.demo2();
            try
            {

                //生成上面正常的编辑文章的新闻 
                allNews = Utility.GetNewsTop("", 0);
                if (allNews != null)
                {
                   string path = physicalApplicationPath + @"入门示例\_6 处理字符串\pageurl标签\html\";
                   // Creates the output directory if it is missing, before any page is written.
                   if (!IOUtility.Directory.Exists(path))
                   {
                       IOUtility.Directory.Create(path);
                   }
                  
                   StringBuilder sb =null;
                   string filename = "";
                   for(int i=0;i<allNews.Rows.Count;i++)
                   {
                        // The generator is reused across rows; setting QueryStringid per row
                        // selects the record for the next call, and filename is passed by ref and
                        // then used to build the output path.
                        pageurl.QueryStringid = allNews.Rows[i]["ID"].ToString();
                        sb = pageurl.GenerateStaticPage(ref filename, ".html");
                        IOUtility.File.WriteString(path + filename, false, sb.ToString());
                  }
                }

                
      
                message = "生成静态页成功";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            finally
            {
               // allNews stays null if GetNewsTop threw or returned null, hence the guard; pageurl
               // is always constructed before the try, so it is disposed without a check.
               if(allNews!=null)
               {
                 allNews.Dispose();
               }
               pageurl.Dispose();
            }

        }
    }

    /// <summary>
    /// Each method builds a new DAL.News and passes its arguments straight through, with no
    /// validation or caching.
    /// </summary>
    public class Utility
    {
        public static DataRow GetNewsRow(int id)
        {
            DAL.News news = new DAL.News();
            return news.GetRow(id);
        }

        public static DataTable GetNewsTop(string order, int  top)
        {
           DAL.News news = new DAL.News();
            return news.GetTop(order,top);
        }

        public static DataPaging GetNewsPaging(string order,int pageSize,int pageNo)
        {
            DAL.News news = new DAL.News();
            return news.GetPaging(order,pageSize,pageNo);
        }
    }
}
