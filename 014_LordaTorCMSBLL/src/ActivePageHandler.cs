/*
 * Serves the public site's dynamic pages, for both web and WAP. The page name in the request path
 * chooses a template column. That column is read from the site row, or from the channel row when
 * `channelid` is given. The template path and the site's `NaturalLanguage` go to
 * `ActivePage.GenerateActivePage`, and any non-null result is written to the response.
 */
using System;
using System.Data;
using System.IO;
using System.Web;

namespace LordaTor.CMS.BLL
{
	/// <summary>
	/// 公开站点的动态页(站点根目录下的 index、search、searcharticle、searchquote、searchchannelarticle、articlechannel 等 .ashx,以及 wap 前缀的同名页):
	/// 按页名取站点(有 channelid 时取频道)绑定的模板,交给 LordaTor.CMS.Template.ActivePage 生成
	/// </summary>
	public class ActivePageHandler : IHttpHandler
	{
		public bool IsReusable
		{
			// The handler keeps no instance state, so ASP.NET may reuse one instance across
			// requests.
			get { return true; }
		}

		public void ProcessRequest(HttpContext context)
		{
			HttpRequest request = context.Request;
			//页名:wap 前缀为 WAP 页;search[article|quote] 取对应的搜索模板,其它取首页模板
			string name = Path.GetFileNameWithoutExtension(request.Path).ToLower();
			bool isWap = name.StartsWith("wap");
			name = (isWap ? name.Substring(3) : name).Replace("channel", "");
			// Example: "wapsearchchannelarticle" drops "wap" to give "searchchannelarticle", then
			// drops "channel" to give "searcharticle", so the column is
			// "WapSearchArticleTemplatePath". "articlechannel" becomes "article", which does not
			// start with "search", so the column is "IndexTemplatePath".
			string column = (isWap ? "Wap" : "") + (name.StartsWith("search") ? "Search" + (name == "searcharticle" ? "Article" : name == "searchquote" ? "Quote" : "") : "Index") + "TemplatePath";

			// A missing or non-numeric `siteid` throws here.
			int siteID = int.Parse(request.QueryString["siteid"]);
			DataRow site = Utility.GetEditSite(siteID);
			DataRow row = request.QueryString["channelid"] == null ? site : Utility.GetEditChannel(siteID, int.Parse(request.QueryString["channelid"]));
			System.Text.StringBuilder result = LordaTor.CMS.Template.ActivePage.GenerateActivePage("", row[column].ToString(), site["NaturalLanguage"].ToString(), isWap);
			if (result != null)
			{
				context.Response.Write(result.ToString());
			}
		}
	}
}
