/*
 * Renders a preview of template code for the current HTTP request, and constructing PreviewPage
 * does all the work. The constructor first resolves the given application and template paths into
 * physical folders and an absolute base URL. It then takes the code from the posted form, where it
 * is converted into preview code and stored in session, or else reuses that stored session value.
 * The preview type from the query string picks an index, channel or article preview, each with a
 * WAP variant, which redirects the browser to the generated page; any other type renders the code
 * in-process and writes it out. Every failure writes an HTML error built from the returned message
 * and details, then ends the response.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Security;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;
using LordaTor.BSDevelop.BLL;

namespace LordaTor.CMSBSDevelop.Web
{
    /// <summary>
    /// The constructor is the only member, and creating an instance runs the whole preview and
    /// writes to HttpContext.Current.Response. It must therefore be created while a current HTTP
    /// context exists.
    /// </summary>
    public class PreviewPage
    {
        #region 变量
               
        /// <summary>
        /// Physical folder that applicationPath maps to. It is passed to every CMS preview call and
        /// to PreviewActivePage.
        /// </summary>
        private string _physicalApplicationPath = "";
        /// <summary>
        /// Physical folder that templatePath maps to, resolved the same way as the application
        /// folder.
        /// </summary>
        private string _physicalTemplatePath = "";
        /// <summary>
        /// Physical bin folder of the running web application, built by appending bin\\ directly to
        /// the request's physical application root.
        /// </summary>
        private string _physicalBinPath = "";
        /// <summary>
        /// Absolute URL of the folder that applicationPath points to, derived from the current
        /// request URL. The CMS preview calls receive it as their base URL.
        /// </summary>
        private string _applicationUrl = "";

        #endregion

        #region 预览
             
        /// <summary>
        /// applicationPath and templatePath are virtual paths relative to the current request and
        /// may start with .. segments. Neither may be null, because the trailing-character check
        /// would then throw. The constructor reads the form, query string and session of the
        /// current request, and on every path that finds code it redirects, writes output or writes
        /// an error.
        /// </summary>
        public PreviewPage(string applicationPath, string templatePath)
        {
            #region 初始化

            // Adds a trailing slash so that MapPath and the .. count below see a folder path. The
            // empty-string test comes first because indexing Length - 1 of an empty string would
            // throw.
            if (applicationPath != "" && applicationPath[applicationPath.Length - 1] != '/')
            {
                applicationPath += "/";
            }

            if (templatePath != "" && templatePath[templatePath.Length - 1] != '/')
            {
                templatePath += "/";
            }
            
            // An empty path maps to the directory of the current request, and a backslash is
            // appended explicitly. A non-empty path is mapped as given.
            _physicalApplicationPath = applicationPath == "" ? HttpContext.Current.Request.MapPath(applicationPath) + "\\" : HttpContext.Current.Request.MapPath(applicationPath);
            _physicalTemplatePath = templatePath == "" ? HttpContext.Current.Request.MapPath(templatePath) + "\\" : HttpContext.Current.Request.MapPath(templatePath);          
            _physicalBinPath = HttpContext.Current.Request.PhysicalApplicationPath + "bin\\";
            _applicationUrl = HttpContext.Current.Request.Url.AbsoluteUri;
            //去掉URL参数
            if (_applicationUrl.IndexOf('?') > -1)
            {
                _applicationUrl = _applicationUrl.Substring(0, _applicationUrl.IndexOf('?'));
            }
            _applicationUrl = _applicationUrl.Substring(0, _applicationUrl.LastIndexOf('/') + 1);
            if (!string.IsNullOrEmpty(applicationPath))
            {
                // Splitting on .. with empty entries removed yields one piece per level to climb.
                // For example, ../../ becomes two pieces, / and /, so the loop runs twice.
                string[] tempArray = applicationPath.Split(new string[] { ".." }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tempArray.Length; i++)
                {
                    _applicationUrl = _applicationUrl.TrimEnd('/');
                    _applicationUrl = _applicationUrl.Substring(0, _applicationUrl.LastIndexOf('/') + 1);
                }
            }
            
            #endregion

            #region 取得需要预览的页面

            // These locals are shared by the form branch and the session branch. The BLL calls
            // fill message and allMessage; after a successful CMS preview, message holds the URL
            // to redirect to.
            string currentPath = "";
            string activePage = "";
            string code = "";
            string previewCode = "";
            string message = "";
            string allMessage = "";
            // Stays null until PreviewActivePage fills it with the rendered page.
            StringBuilder output = null;
            // A bsdevelopType of 1, 2 or 3 selects index, channel or content preview. Any other
            // value, including 0, falls through to the in-process page preview.
            int bsdevelopType = 0;
            bool bsdevelopIsWap = false;
            int siteID = 0;
            int channelID = 0;
            int id = 0;

            // The source path comes from the posted form. The preview type, WAP flag, and site,
            // channel and content ids come from the query string.
            CurrentContext.GetForm(ref currentPath, "BSDevelopPath2");
            CurrentContext.GetQueryString(ref bsdevelopType, "BSDevelopType");
            CurrentContext.GetQueryString(ref bsdevelopIsWap, "BSDevelopIsWap");
            CurrentContext.GetQueryString(ref siteID, "siteid");
            CurrentContext.GetQueryString(ref channelID, "channelid");
            CurrentContext.GetQueryString(ref id, "id");

            #region 读取表单形式的代码

            // A posted BSDevelopContent field takes precedence. The code stored in session is
            // reused only when GetForm reports this field absent.
            if (CurrentContext.GetForm(ref code, "BSDevelopContent"))
            {
                string name = "";
                string extension = "";
                string attributes = "";
                string[] attributeName = null;
                string[] attributeType = null;
                string[] attributeTitle = null;
                string[] attributeDefaultValue = null;
                string[] attributeIsRequired = null;

                CurrentContext.GetForm(ref name, "BSDevelopName");
                CurrentContext.GetForm(ref extension, "BSDevelopExtension");
                CurrentContext.GetForm(ref attributes, "BSDevelopAttributes");
                // Attribute definitions arrive as parallel arrays, with one entry per attribute
                // across name, type, title, default value and required flag. They are handed to
                // GetCode in that shape.
                CurrentContext.GetForm(ref attributeName, "BSDevelopAttributeName");
                CurrentContext.GetForm(ref attributeType, "BSDevelopAttributeType");
                CurrentContext.GetForm(ref attributeTitle, "BSDevelopAttributeTitle");
                CurrentContext.GetForm(ref attributeDefaultValue, "BSDevelopAttributeDefaultValue");
                CurrentContext.GetForm(ref attributeIsRequired, "BSDevelopAttributeIsRequired");

                // Converts the posted code into preview code in previewCode, locating the source
                // through currentPath and the physical application root. If it returns false,
                // message and allMessage carry the error source and details.
                if (LordaTor.BSDevelop.BLL.Action.GetCode(ref message, ref allMessage, ref previewCode, true, HttpContext.Current.Request.PhysicalApplicationPath, currentPath, "preview", "LordaTor.BSDevelop.Web", "PreviewPage1", extension, attributeName, attributeType, attributeTitle, attributeIsRequired, attributeDefaultValue, code, attributes))
                {
                    //存储预览中的代码到session中，以便重新打开代码编辑对话框时使用
                    CurrentContext.WriteSession("PreviewCode", previewCode);
                    //页面预览
                    if (bsdevelopType == 1)
                    {
                        // The WAP and normal variants take identical arguments; only the CMS call
                        // differs.
                        if(bsdevelopIsWap)
                        {
                            // Index preview needs only siteID. On success, Response.Redirect sends
                            // the browser to the URL returned in message and ends the response.
                            if (LordaTor.CMS.BLL.Action.PreviewWapIndex(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID))
                            {
                                //输出页面
                                HttpContext.Current.Response.Redirect(message);
                            }
                            else
                            {
                                // The error page shows message as the source and allMessage as the
                                // details. End stops the request so nothing more is written after
                                // the error.
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                        else
                        {
                            if (LordaTor.CMS.BLL.Action.PreviewIndex(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID))
                            {
                                //输出页面
                                HttpContext.Current.Response.Redirect(message);
                            }
                            else
                            {
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                    }
                    //栏目预览
                    else if (bsdevelopType == 2)
                    {
                        // Channel preview also passes channelID from the query string.
                        if (bsdevelopIsWap)
                        {
                            if (LordaTor.CMS.BLL.Action.PreviewWapChannel(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, channelID))
                            {
                                //输出页面
                                HttpContext.Current.Response.Redirect(message);
                            }
                            else
                            {
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                        else
                        {
                            if (LordaTor.CMS.BLL.Action.PreviewChannel(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, channelID))
                            {
                                //输出页面
                                HttpContext.Current.Response.Redirect(message);
                            }
                            else
                            {
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                    }
                    //内容预览
                    else if (bsdevelopType == 3)
                    {
                        // Content preview passes id from the query string to identify the item.
                        if (bsdevelopIsWap)
                        {
                            if (LordaTor.CMS.BLL.Action.PreviewWapArticle(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, id))
                            {
                                //输出页面
                                HttpContext.Current.Response.Redirect(message);
                            }
                            else
                            {
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                        else
                        {
                            if (LordaTor.CMS.BLL.Action.PreviewArticle(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, id))
                            {
                                //输出页面
                                HttpContext.Current.Response.Redirect(message);
                            }
                            else
                            {
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                    }
                    else
                    {
                        //如果是站点属性编辑预览
                        if (siteID > 0)
                        {
                            //预览
                            if (LordaTor.BSDevelop.BLL.Action.PreviewActivePage(ref message, ref allMessage, ref output, _physicalBinPath, previewCode, bsdevelopIsWap ? LordaTor.CMS.BLL.Utility.GetSiteWapUrl(siteID) : LordaTor.CMS.BLL.Utility.GetSiteUrl(siteID), "", HttpContext.Current.Request.ApplicationPath == "/" ? "/" : HttpContext.Current.Request.ApplicationPath + "/", HttpContext.Current.Request.PhysicalApplicationPath, applicationPath, _physicalApplicationPath, "", HttpContext.Current.Server.MapPath("") + "\\\\"))
                            {
                                // In this branch the code is executed in-process instead of
                                // redirected to. PreviewActivePage fills output, which is written
                                // directly, using the site's WAP or normal URL (chosen by
                                // bsdevelopIsWap) as the base. Unlike the failure paths, success
                                // does not end the response.
                                HttpContext.Current.Response.Write(output);
                            }
                            else
                            {
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                        else
                        {
                            //预览
                            if (LordaTor.BSDevelop.BLL.Action.PreviewActivePage(ref message, ref allMessage, ref output, _physicalBinPath, previewCode, "/", HttpContext.Current.Server.MapPath("/"), HttpContext.Current.Request.ApplicationPath == "/" ? "/" : HttpContext.Current.Request.ApplicationPath + "/", HttpContext.Current.Request.PhysicalApplicationPath, applicationPath, _physicalApplicationPath, "", HttpContext.Current.Server.MapPath("") + "\\\\"))
                            {
                                // Without a positive site id, the base URL is the server root /
                                // and the root's physical path from MapPath("/") is also passed.
                                // All other arguments match the site branch.
                                HttpContext.Current.Response.Write(output);
                            }
                            else
                            {
                                HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                                HttpContext.Current.Response.End();
                            }
                        }
                    }
                }
                else
                {                    
                    // GetCode failed, so nothing is written to session and no preview is
                    // attempted.
                    HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                    HttpContext.Current.Response.End();
                }
            }

            #endregion

            #region 读取session，如果上面的都没有，就读取session中保存的代码

            else if (CurrentContext.GetSession(ref previewCode, "PreviewCode"))
            {
                // Session fallback: previewCode was stored by an earlier successful form post and
                // is not regenerated. The same type and WAP dispatch follows, using the ids from
                // this request's query string.
                if (bsdevelopType == 1)
                {
                    if (bsdevelopIsWap)
                    {
                        // Same call as in the form branch; only the source of previewCode differs.
                        if (LordaTor.CMS.BLL.Action.PreviewWapIndex(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID))
                        {
                            //输出页面
                            HttpContext.Current.Response.Redirect(message);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                    else
                    {
                        if (LordaTor.CMS.BLL.Action.PreviewIndex(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID))
                        {
                            //输出页面
                            HttpContext.Current.Response.Redirect(message);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                }
                else if (bsdevelopType == 2)
                {
                    if (bsdevelopIsWap)
                    {
                        // The channelID comes from the current query string, not from the request
                        // that stored the code.
                        if (LordaTor.CMS.BLL.Action.PreviewWapChannel(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, channelID))
                        {
                            //输出页面
                            HttpContext.Current.Response.Redirect(message);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                    else
                    {
                        if (LordaTor.CMS.BLL.Action.PreviewChannel(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, channelID))
                        {
                            //输出页面
                            HttpContext.Current.Response.Redirect(message);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                }
                else if (bsdevelopType == 3)
                {
                    if (bsdevelopIsWap)
                    {
                        if (LordaTor.CMS.BLL.Action.PreviewWapArticle(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, id))
                        {
                            //输出页面
                            HttpContext.Current.Response.Redirect(message);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                    else
                    {
                        // Content preview from stored code uses this request's id, which may
                        // differ from the one in effect when the code was stored.
                        if (LordaTor.CMS.BLL.Action.PreviewArticle(ref message, ref allMessage, _physicalApplicationPath, _physicalBinPath, _applicationUrl, previewCode, siteID, id))
                        {
                            //输出页面
                            HttpContext.Current.Response.Redirect(message);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                }
                else
                {
                    //如果是站点属性编辑预览
                    if (siteID > 0)
                    {
                        //预览
                        if (LordaTor.BSDevelop.BLL.Action.PreviewActivePage(ref message, ref allMessage, ref output, _physicalBinPath, previewCode, bsdevelopIsWap ? LordaTor.CMS.BLL.Utility.GetSiteWapUrl(siteID) : LordaTor.CMS.BLL.Utility.GetSiteUrl(siteID), "", HttpContext.Current.Request.ApplicationPath == "/" ? "/" : HttpContext.Current.Request.ApplicationPath + "/", HttpContext.Current.Request.PhysicalApplicationPath, applicationPath, _physicalApplicationPath, "", HttpContext.Current.Server.MapPath("") + "\\\\"))
                        {
                            // Site-level preview from stored code, written out exactly as in the
                            // form branch.
                            HttpContext.Current.Response.Write(output);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                    else
                    {
                        //预览
                        if (LordaTor.BSDevelop.BLL.Action.PreviewActivePage(ref message, ref allMessage, ref output, _physicalBinPath, previewCode, "/", HttpContext.Current.Server.MapPath("/"), HttpContext.Current.Request.ApplicationPath == "/" ? "/" : HttpContext.Current.Request.ApplicationPath + "/", HttpContext.Current.Request.PhysicalApplicationPath, applicationPath, _physicalApplicationPath, "", HttpContext.Current.Server.MapPath("") + "\\\\"))
                        {
                            HttpContext.Current.Response.Write(output);
                        }
                        else
                        {
                            // Reached when the stored code fails to render. If neither the form
                            // field nor the session value exists, the constructor writes nothing
                            // at all.
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + message + "<br/><br/><b>详细：</b><br/>" + allMessage);
                            HttpContext.Current.Response.End();
                        }
                    }
                }
            }

            #endregion

            #endregion

            
        }
                        
        #endregion
    }
}
