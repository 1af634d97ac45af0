/*
 * Turns a bound template file name into rendered page content for the current ASP.NET request. The
 * switch picks one generated template class per known ".esp" name and first resolves a site URL
 * from the "siteid" query value. It then copies the relevant query-string and form values onto
 * that object and asks it for its page, so each template gets its inputs set before its generate
 * call. An empty name and an unrecognised name each return a fixed message instead of a page. A
 * ThreadAbortException from generation is handled by writing the template's Result straight to the
 * response.
 */
using System.Text;
using System.Web;
using System.Threading;
using LordaTor.CMS.BLL;

namespace LordaTor.CMS.Template
{
    /// <summary>
    /// Holds only a static entry point and no state, so concurrent requests share nothing here
    /// beyond HttpContext.Current, which is per request.
    /// </summary>
    public class ActivePage
    {
        /// <summary>
        /// Returns the page built by the chosen template, a fixed message for an empty or unknown
        /// templatePath, or null when generation ends with a ThreadAbortException. Request data is
        /// read from HttpContext.Current rather than passed in, so this must run on a thread that
        /// has a current HTTP context.
        /// </summary>
        public static StringBuilder GenerateActivePage(string applicationPath, string templatePath, string language, bool isWap)
        {
            // Left null until a case assigns it; the ThreadAbortException paths return it before
            // any assignment, which is how a caller gets null back.
            StringBuilder sb = null;

            // C# string switches compare ordinally and case-sensitively, so "Index.esp" or a name
            // with a leading folder reaches the default message; a null templatePath matches no
            // case and also lands in default.
            switch (templatePath)
            {
                // The empty name is told apart from unknown names so the caller sees that no
                // template is bound yet, not that a bound one is wrong.
                case "":
                    sb = new StringBuilder("还没有绑定模板");
                    break;
                // Every template case below follows this shape: resolve siteUrl, construct the
                // template with siteUrl and applicationPath, copy request inputs onto it, then
                // call GenerateActivePage inside a ThreadAbortException guard.
                case "articlechannel.esp":
                    // Declared once here, but switch sections share one scope in C#, so every
                    // later case reuses this variable; deleting or moving this case would break
                    // compilation of the others.
                    string siteUrl;
                    // QueryString returns null only when the key is absent; "?siteid=" yields an
                    // empty string, passes this check and then fails in int.Parse.
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        // The URL flavour follows the isWap argument, not the template name, so a
                        // non-wap template can get a WAP site URL and the reverse.
                        if (isWap)
                        {
                            // For "?siteid=3" this parses 3 and looks up that site's WAP URL; a
                            // non-numeric or out-of-range value throws from int.Parse, which the
                            // catch below does not handle, so it reaches the caller.
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            // Same parse as the WAP branch, but asks for the site's ordinary URL.
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        // Without a siteid the template is given the root path as its site URL.
                        siteUrl = "/";
                    }
                    // The template receives the resolved URL and the application path through its
                    // constructor; per-request inputs are set afterwards through its properties.
                    LordaTor.CMSTemplate.Web.articlechannel tp4 = new LordaTor.CMSTemplate.Web.articlechannel(siteUrl, applicationPath);
                    // Raw strings are passed on unparsed and may be null when a key is missing, so
                    // any checking or defaulting is up to the template.
                    tp4.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp4.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp4.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    // GetValues returns every posted "pageno" value as an array, or null when the
                    // form has no such field; both this and the query-string page number are
                    // handed over together.
                    tp4.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");

                    // Only ThreadAbortException is caught here; any other exception from
                    // generation propagates unchanged.
                    try
                    {
                        // The template's return value becomes this method's result on the normal
                        // path.
                        sb = tp4.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // In ASP.NET, Response.End and Response.Redirect end the request by
                        // throwing ThreadAbortException, so whatever the template had gathered in
                        // Result is written out directly rather than returned.
                        HttpContext.Current.Response.Write(tp4.Result);
                        // sb has not been assigned on this path, so the value returned is null.
                        return sb;
                    }
                    break;
                // The index template takes only site and page inputs: no channelid and no form
                // values.
                case "index.esp":
                    // siteUrl is assigned on both branches, which satisfies definite assignment
                    // before it is passed to the constructor below.
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Same construction contract as the other templates: site URL and application
                    // path first, inputs afterwards.
                    LordaTor.CMSTemplate.Web.index tt2 = new LordaTor.CMSTemplate.Web.index(siteUrl, applicationPath);
                    tt2.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    // Only the query-string page number is given here; a posted "pageno" is not
                    // read for this template.
                    tt2.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    
                    try
                    {
                        // Generation runs after both properties are set, so their values are
                        // available to it.
                        sb = tt2.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Writes whatever the index template had gathered before the abort.
                        HttpContext.Current.Response.Write(tt2.Result);
                        return sb;
                    }
                    break;
                // Takes the same inputs as the article channel case: site, channel and page from
                // the query string plus posted page numbers.
                case "quotechannel.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Built with the siteUrl resolved just above, so the isWap flag decides which
                    // URL this template sees.
                    LordaTor.CMSTemplate.Web.quotechannel tp6 = new LordaTor.CMSTemplate.Web.quotechannel(siteUrl, applicationPath);
                    tp6.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp6.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp6.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp6.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Result of the quote channel template becomes the returned builder.
                        sb = tp6.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // On an abort the partial output goes straight to the response and null is
                        // returned.
                        HttpContext.Current.Response.Write(tp6.Result);
                        return sb;
                    }
                    break;

                // Search templates add a keyword, taken both from the query string and from every
                // posted "keyword" value.
                case "searcharticle.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Constructed only after siteUrl is settled, since the constructor needs it.
                    LordaTor.CMSTemplate.Web.searcharticle tp15 = new LordaTor.CMSTemplate.Web.searcharticle(siteUrl, applicationPath);
                    tp15.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp15.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp15.QueryStringkeyword = HttpContext.Current.Request.QueryString["keyword"];
                    // Posted keywords come as an array or null, so a form with two keyword fields
                    // passes both.
                    tp15.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");
                    tp15.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // The keyword and page values above must be set before this call for the
                        // template to see them.
                        sb = tp15.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // The abort path writes the template's Result directly.
                        HttpContext.Current.Response.Write(tp15.Result);
                        return sb;
                    }
                    break;
                // Adds channelid to the search inputs, so the search can be scoped by channel as
                // well as site.
                case "searchchannelarticle.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Same constructor contract; siteUrl comes from the branch above.
                    LordaTor.CMSTemplate.Web.searchchannelarticle tp20 = new LordaTor.CMSTemplate.Web.searchchannelarticle(siteUrl, applicationPath);
                    tp20.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp20.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp20.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp20.QueryStringkeyword = HttpContext.Current.Request.QueryString["keyword"];
                    // Form keyword values are copied alongside the query-string keyword; which one
                    // is used is up to the template.
                    tp20.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");
                    tp20.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Normal result path for the channel article search.
                        sb = tp20.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path: partial output written, null returned.
                        HttpContext.Current.Response.Write(tp20.Result);
                        return sb;
                    }
                    break;
                // Quote counterpart of the channel article search, with the same six inputs.
                case "searchchannelquote.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Constructed with the URL chosen by isWap.
                    LordaTor.CMSTemplate.Web.searchchannelquote tp22 = new LordaTor.CMSTemplate.Web.searchchannelquote(siteUrl, applicationPath);
                    tp22.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp22.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp22.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp22.QueryStringkeyword = HttpContext.Current.Request.QueryString["keyword"];
                    // Posted keywords and page numbers are copied as arrays, possibly null.
                    tp22.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");
                    tp22.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Returns this template's built page on success.
                        sb = tp22.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // On abort, Result is written to the response instead.
                        HttpContext.Current.Response.Write(tp22.Result);
                        return sb;
                    }
                    break;
                // Site-wide quote search: site, page and keyword, with no channelid.
                case "searchquote.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Same construction as the other search templates.
                    LordaTor.CMSTemplate.Web.searchquote tp27 = new LordaTor.CMSTemplate.Web.searchquote(siteUrl, applicationPath);
                    tp27.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp27.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp27.QueryStringkeyword = HttpContext.Current.Request.QueryString["keyword"];
                    tp27.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");
                    // Posted page numbers are passed even when the query string also carries one.
                    tp27.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Normal result path for the quote search.
                        sb = tp27.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path writes Result and returns null.
                        HttpContext.Current.Response.Write(tp27.Result);
                        return sb;
                    }
                    break;
                // WAP template names are dispatched the same way; nothing in this case forces the
                // WAP URL unless isWap is true.
                case "waparticlechannel.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Receives the same inputs as the non-WAP article channel template.
                    LordaTor.CMSTemplate.Web.waparticlechannel tp1 = new LordaTor.CMSTemplate.Web.waparticlechannel(siteUrl, applicationPath);
                    tp1.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp1.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp1.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp1.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Returns the WAP channel page on success.
                        sb = tp1.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path for the WAP channel template.
                        HttpContext.Current.Response.Write(tp1.Result);
                        return sb;
                    }
                    break;
                // Mirrors the index case: only siteid and the query-string pageno are passed on.
                case "wapindex.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Uses the siteUrl resolved just above, like every other case.
                    LordaTor.CMSTemplate.Web.wapindex tt = new LordaTor.CMSTemplate.Web.wapindex(siteUrl, applicationPath);
                    tt.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tt.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    try
                    {
                        // Returns the WAP index page on success.
                        sb = tt.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path for the WAP index.
                        HttpContext.Current.Response.Write(tt.Result);
                        return sb;
                    }
                    break;
                // Mirrors the quote channel case with a WAP template class.
                case "wapquotechannel.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Constructed with the URL chosen by isWap.
                    LordaTor.CMSTemplate.Web.wapquotechannel tp7 = new LordaTor.CMSTemplate.Web.wapquotechannel(siteUrl, applicationPath);
                    tp7.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp7.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp7.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp7.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Returns the WAP quote channel page.
                        sb = tp7.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path for the WAP quote channel.
                        HttpContext.Current.Response.Write(tp7.Result);
                        return sb;
                    }
                    break;

                // Mirrors the article search case, keyword included.
                case "wapsearcharticle.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Same constructor contract as its non-WAP counterpart.
                    LordaTor.CMSTemplate.Web.wapsearcharticle tp16 = new LordaTor.CMSTemplate.Web.wapsearcharticle(siteUrl, applicationPath);
                    tp16.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp16.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp16.QueryStringkeyword = HttpContext.Current.Request.QueryString["keyword"];
                    tp16.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");

                    tp16.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Returns the WAP article search page.
                        sb = tp16.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path for the WAP article search.
                        HttpContext.Current.Response.Write(tp16.Result);
                        return sb;
                    }
                    break;
                // Mirrors the channel article search, passing all six inputs.
                case "wapsearchchannelarticle.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Constructed with the resolved siteUrl and applicationPath.
                    LordaTor.CMSTemplate.Web.wapsearchchannelarticle tp21 = new LordaTor.CMSTemplate.Web.wapsearchchannelarticle(siteUrl, applicationPath);
                    tp21.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp21.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp21.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp21.QueryStringkeyword = HttpContext.Current.Request.QueryString["keyword"];
                    tp21.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");
                    tp21.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Returns the WAP channel article search page.
                        sb = tp21.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path for the WAP channel article search.
                        HttpContext.Current.Response.Write(tp21.Result);
                        return sb;
                    }
                    break;
                // Mirrors the channel quote search for WAP.
                case "wapsearchchannelquote.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Same construction as the other channel search templates.
                    LordaTor.CMSTemplate.Web.wapsearchchannelquote tp23 = new LordaTor.CMSTemplate.Web.wapsearchchannelquote(siteUrl, applicationPath);
                    tp23.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp23.QueryStringchannelid = HttpContext.Current.Request.QueryString["channelid"];
                    tp23.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp23.QueryStringkeyword =HttpContext.Current.Request.QueryString["keyword"];
                    tp23.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");
                    tp23.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Returns the WAP channel quote search page.
                        sb = tp23.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path for the WAP channel quote search.
                        HttpContext.Current.Response.Write(tp23.Result);
                        return sb;
                    }
                    break;
                // Mirrors the site-wide quote search for WAP.
                case "wapsearchquote.esp":
                    if (HttpContext.Current.Request.QueryString["siteid"] != null)
                    {
                        if (isWap)
                        {
                            siteUrl = Utility.GetSiteWapUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                        else
                        {
                            siteUrl = Utility.GetSiteUrl(int.Parse(HttpContext.Current.Request.QueryString["siteid"].ToString()));
                        }
                    }
                    else
                    {
                        siteUrl = "/";
                    }
                    // Constructed with the URL chosen by isWap.
                    LordaTor.CMSTemplate.Web.wapsearchquote tp28 = new LordaTor.CMSTemplate.Web.wapsearchquote(siteUrl, applicationPath);
                    tp28.QueryStringsiteid = HttpContext.Current.Request.QueryString["siteid"];
                    tp28.QueryStringpageno = HttpContext.Current.Request.QueryString["pageno"];
                    tp28.QueryStringkeyword = HttpContext.Current.Request.QueryString["keyword"];
                    tp28.Formkeyword = HttpContext.Current.Request.Form.GetValues("keyword");
                    tp28.Formpageno = HttpContext.Current.Request.Form.GetValues("pageno");
                    try
                    {
                        // Returns the WAP quote search page.
                        sb = tp28.GenerateActivePage();
                    }
                    catch (ThreadAbortException)
                    {
                        // Abort path for the WAP quote search.
                        HttpContext.Current.Response.Write(tp28.Result);
                        return sb;
                    }
                    break;
                // Reached by any non-empty name not listed above, including differently cased
                // names and a null templatePath; no template object is built and no request values
                // are read.
                default:
                    // The message uses &nbsp; entities, so it assumes the builder is written out
                    // as HTML.
                    sb = new StringBuilder("绑定的模板不存在&nbsp;或&nbsp;绑定的模板类型不正确");
                    break;
            }

            // Holds the template's page, one of the two fixed messages, or null if a template call
            // returned null.
            return sb;
        }
    }
}
