/*
 * Generates and shows a page preview, all from the constructor. It starts the connection pool,
 * then either builds code from posted content and attribute fields or reuses content kept in
 * session, and passes the result to Action.Preview. On failure it writes the HTML-encoded code and
 * error detail, then ends the response.
 */
using System.IO;
using System.Web;
using LordaTor.WebUtility;
using LordaTor.DBUtility;
using LordaTor.BSDevelop.BLL;
namespace LordaTor.BSDevelop.Web
{
	public class Preview
	{
		public Preview()
		{
			try
			{
				// The pool is started and the config is loaded from the same develop.config, and
				// both happen before any Action call.
				ConnectionPool.StartService(HttpContext.Current.Request.PhysicalApplicationPath,HttpContext.Current.Request.PhysicalApplicationPath+"BSDevelop\\develop.config");
				Config.Load(HttpContext.Current.Request.PhysicalApplicationPath+"BSDevelop\\develop.config");
				string content="";
				string code="";
				string errorDetail="";
				if(CurrentContext.GetForm(ref content,"BSDevelopContent"))
				{
					string title=HttpContext.Current.Request.Path.ToLower();
					// Keeps the path up to and including the slash before previewpage.ashx, e.g.
					// "/app/sub/previewpage.ashx" gives "/app/sub/". If that name is absent,
					// LastIndexOf returns -1, so the result is empty.
					title=title.Substring(0,title.LastIndexOf("/previewpage.ashx")+1);
					// Drops as many leading characters as Index.ApplicationPath holds, e.g.
					// "/app/" turns "/app/sub/" into "sub/".
					title=title.Remove(0,Index.ApplicationPath.Length);
					string name="";
					string extension="";
					string attributes="";
					string[] attributeNames=null;
					string[] attributeTypes=null;
					string[] attributeTitles=null;
					string[] attributeDefaultValues=null;
					string[] attributeIsRequireds=null;
					string previewContent="";
					CurrentContext.GetRequest(ref name,"BSDevelopName");
					CurrentContext.GetRequest(ref extension,"BSDevelopExtension");
					CurrentContext.GetRequest(ref attributes,"BSDevelopAttributes");
					CurrentContext.GetForm(ref attributeNames,"BSDevelopAttributeName");
					CurrentContext.GetForm(ref attributeTypes,"BSDevelopAttributeType");
					CurrentContext.GetForm(ref attributeTitles,"BSDevelopAttributeTitle");
					CurrentContext.GetForm(ref attributeDefaultValues,"BSDevelopAttributeDefaultValue");
					CurrentContext.GetForm(ref attributeIsRequireds,"BSDevelopAttributeIsRequired");
					if(Action.GetCode(ref code,ref errorDetail,ref previewContent,true,HttpContext.Current.Request.PhysicalApplicationPath,title,"LordaTor.BSDevelop.Web","PreviewPage",extension,attributeNames,attributeTypes,attributeTitles,attributeIsRequireds,attributeDefaultValues,content,attributes))
					{
						// Saved before previewing, so a later request without posted content can
						// preview it again from session.
						CurrentContext.WriteSession("PreviewContent",previewContent);
						if(!Action.Preview(ref code,ref errorDetail,HttpContext.Current.Request.PhysicalApplicationPath,previewContent))
						{
							HttpContext.Current.Response.Write("<b>错误源：</b><br/>"+HttpUtility.HtmlEncode(code)+"<br/><br/><b>详细：</b><br/>"+HttpUtility.HtmlEncode(errorDetail));
							HttpContext.Current.Response.End();
							return;
						}
					}
					else
					{
						HttpContext.Current.Response.Write("<b>错误源：</b><br/>"+HttpUtility.HtmlEncode(code)+"<br/><br/><b>详细：</b><br/>"+HttpUtility.HtmlEncode(errorDetail));
						HttpContext.Current.Response.End();
						return;
					}
				}
				else if(CurrentContext.GetSession(ref content,"PreviewContent"))
				{
					if(!Action.Preview(ref code,ref errorDetail,HttpContext.Current.Request.PhysicalApplicationPath,content))
					{
						HttpContext.Current.Response.Write("<b>错误源：</b><br/>"+HttpUtility.HtmlEncode(code)+"<br/><br/><b>详细：</b><br/>"+HttpUtility.HtmlEncode(errorDetail));
						HttpContext.Current.Response.End();
						return;
					}
				}
			}
			finally
			{
				// Runs on every exit, including after Response.End.
				ConnectionPool.RecycleCurentThreadConnections();
			}
		}
	}
}
