/*
 * Handles one preview request entirely inside the constructor. It turns the two virtual paths into
 * physical folders, loads language files and starts the connection pool, then either generates
 * preview code from posted content or reuses code kept in session. That code goes through
 * BLL.Action.PreviewActivePage, and the constructor writes either the output or an error block to
 * the response. The finally block recycles this thread's pooled connections however the
 * constructor exits.
 */
using System;
using System.Web;
using System.Text;
using LordaTor;
using LordaTor.WebUtility;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.BSDevelop.BLL;

namespace LordaTor.BSDevelop.Web
{
	public class PreviewPage
	{
        /// <summary>
        /// Physical folders resolved once in the constructor; the language folder and
        /// application.config are located under _physicalApplicationPath.
        /// </summary>
        private string _physicalApplicationPath;
        private string _physicalTemplatePath;
        private string _physicalBinPath;

		public PreviewPage(string applicationPath, string templatePath)
		{
            try
            {
                // Adds a trailing slash so later concatenation forms a folder path, e.g. "admin"
                // becomes "admin/"; the empty check also keeps the indexer from reading position
                // -1.
                if (applicationPath != "" && applicationPath[applicationPath.Length - 1] != '/')
                {
                    applicationPath += "/";
                }
                if (templatePath != "" && templatePath[templatePath.Length - 1] != '/')
                {
                    templatePath += "/";
                }
                // For an empty path a backslash is appended by hand, so the result can serve as a
                // folder prefix like the non-empty case.
                _physicalApplicationPath = (applicationPath == "" ? HttpContext.Current.Request.MapPath(applicationPath) + @"\" : HttpContext.Current.Request.MapPath(applicationPath));
                _physicalTemplatePath = (templatePath == "" ? HttpContext.Current.Request.MapPath(templatePath) + @"\" : HttpContext.Current.Request.MapPath(templatePath));
                _physicalBinPath = HttpContext.Current.Request.PhysicalApplicationPath + @"bin\";
                // Language files and the connection pool are set up before any BLL call, and the
                // pool is what the finally block later recycles.
                Language.Load(_physicalApplicationPath + @"language\");
                ConnectionPool.StartService(_physicalApplicationPath, _physicalApplicationPath + @"application.config");

                string code = "";
                string previewCode = "";
                string error = "";
                string detailError = "";
                StringBuilder executeOut = null;
                string currentPath = "";
                CurrentContext.GetForm(ref currentPath, "BSDevelopPath2");

                // A post carrying BSDevelopContent generates fresh code; otherwise code stored by
                // an earlier post is rerun, e.g. on a refresh. With neither, nothing is written.
                if (CurrentContext.GetForm(ref code, "BSDevelopContent"))
                {
                    string name = "";
                    string extension = "";
                    string BSDevelopAttributes = "";
                    string[] BSDevelopAttributeName = null;
                    string[] BSDevelopAttributeType = null;
                    string[] BSDevelopAttributeTitle = null;
                    string[] BSDevelopAttributeDefaultValue = null;
                    string[] BSDevelopAttributeIsRequired = null;

                    CurrentContext.GetRequest(ref name, "BSDevelopName");
                    CurrentContext.GetRequest(ref extension, "BSDevelopExtension");
                    CurrentContext.GetRequest(ref BSDevelopAttributes, "BSDevelopAttributes");

                    // The five attribute arrays come from the form and are handed to GetCode
                    // together with the content and the attribute string.
                    CurrentContext.GetForm(ref BSDevelopAttributeName, "BSDevelopAttributeName");
                    CurrentContext.GetForm(ref BSDevelopAttributeType, "BSDevelopAttributeType");
                    CurrentContext.GetForm(ref BSDevelopAttributeTitle, "BSDevelopAttributeTitle");
                    CurrentContext.GetForm(ref BSDevelopAttributeDefaultValue, "BSDevelopAttributeDefaultValue");
                    CurrentContext.GetForm(ref BSDevelopAttributeIsRequired, "BSDevelopAttributeIsRequired");

                    // GetCode reports through its ref parameters: previewCode on success, error
                    // and detailError on failure.
                    if (BLL.Action.GetCode(ref error, ref detailError, ref previewCode, true, _physicalTemplatePath, currentPath, "previewpage", "LordaTor.BSDevelop.Web", "PreviewPage1", extension, BSDevelopAttributeName, BSDevelopAttributeType, BSDevelopAttributeTitle, BSDevelopAttributeIsRequired, BSDevelopAttributeDefaultValue, code, BSDevelopAttributes))
                    {
                        // Stored before running, so the session branch can replay it even if this
                        // run fails.
                        CurrentContext.WriteSession("PreviewCode", previewCode);

                        // The virtual root always gets one trailing slash: "/" stays "/", "/app"
                        // becomes "/app/". Output is collected in executeOut and written only on
                        // success.
                        if (BLL.Action.PreviewActivePage(ref error, ref detailError, ref executeOut, _physicalBinPath, previewCode, "/", HttpContext.Current.Request.PhysicalApplicationPath, HttpContext.Current.Request.ApplicationPath == "/" ? "/" : HttpContext.Current.Request.ApplicationPath + "/", HttpContext.Current.Request.PhysicalApplicationPath, applicationPath, _physicalApplicationPath, "", HttpContext.Current.Server.MapPath(".") + "\\\\"))
                        {
                            HttpContext.Current.Response.Write(executeOut);
                        }
                        else
                        {
                            HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + error + "<br/><br/>" + "<b>详细：</b><br/>" + detailError);
                            // Stops the request after the error block; the finally block below
                            // still runs.
                            HttpContext.Current.Response.End();
                        }
                    }
                    else
                    {
                        HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + error + "<br/><br/>" + "<b>详细：</b><br/>" + detailError);
                        HttpContext.Current.Response.End();
                    }
                }
                else if (CurrentContext.GetSession(ref previewCode, "PreviewCode"))
                {
                    // Same call as the posted branch, applied to the code saved in session.
                    if (BLL.Action.PreviewActivePage(ref error, ref detailError, ref executeOut, _physicalBinPath, previewCode, "/", HttpContext.Current.Request.PhysicalApplicationPath, HttpContext.Current.Request.ApplicationPath == "/" ? "/" : HttpContext.Current.Request.ApplicationPath + "/", HttpContext.Current.Request.PhysicalApplicationPath, applicationPath, _physicalApplicationPath, "", HttpContext.Current.Server.MapPath(".") + "\\\\"))
                    {
                        HttpContext.Current.Response.Write(executeOut);
                    }
                    else
                    {
                        HttpContext.Current.Response.Write("<b>错误源：</b><br/>" + error + "<br/><br/>" + "<b>详细：</b><br/>" + detailError);
                        HttpContext.Current.Response.End();
                    }
                }
            }
            finally
            {
                // Runs on every exit, including exceptions and Response.End, so connections this
                // thread took from ConnectionPool are recycled.
                ConnectionPool.RecycleCurentThreadConnections();
            }
        }
	}
}
