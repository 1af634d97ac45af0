/*
 * Renders an HTML admin page that lists quote records for one site, or for one channel of it, with
 * filters for publish state, type, keyword and creation date, plus paging and per-row actions. The
 * caller fills the public QueryString and Form fields and then calls GenerateActivePage or
 * GenerateStaticPage. Load merges the inputs, prebuilds filter links and updates cookies. It then
 * runs Control1 (caches server URLs in Application state), Control2 (restores the login session),
 * a channel permission gate, Control3 (runs the requested action) and DataRow1 (writes the page).
 * DataRow1 calls DataPaging, which calls GetData, the row renderers and the pager. Every step
 * appends to the shared Result builder and reads shared instance fields, so this call order
 * matters.
 */
using System;
using System.Text;
using System.Web;
using System.IO;
using System.Xml;
using LordaTor.CMS;

namespace LordaTor.CMS.Web.admin
{
/// <summary>
/// One instance serves one page build. The public input fields must be assigned before a Generate
/// method runs, because Load and every renderer read them directly. Load empties Result at its
/// start, so calling a Generate method again rebuilds the same builder object instead of appending
/// to it.
/// </summary>
public class listquote : IDisposable
{
    /// <summary>
    /// Raw query-string values, null when a parameter is absent. siteid goes through int.Parse in
    /// nearly every step, so it must hold a decimal integer. channelid and id are parsed the same
    /// way wherever they are used. _tab and _action are read only by Load and Control3.
    /// </summary>
    public String QueryString_tab;
    public String QueryStringchannelid;
    public String QueryStringsiteid;
    public String QueryString_channelid;
    public String QueryString_action;
    public String QueryStringid;
    public String QueryStringpublishstate;
    public String QueryStringtype;
    public String QueryStringisreadchildchannel;
    public String QueryStringorder;
    public String QueryStringpageno;
    public String QueryStringkeyword;
    public String QueryStringmincreatedate;
    public String QueryStringmaxcreatedate;
    
    /// <summary>
    /// Posted form values, which may repeat. Load joins them with commas and lets them override the
    /// matching query values. Formid holds the checked row ids that the move, elite and delete
    /// actions read through Convert.ToInt.
    /// </summary>
    public String[] Formid;
    public String[] Formkeyword;
    public String[] Formmincreatedate;
    public String[] Formmaxcreatedate;
    public String[] Formpageno;
    
    /// <summary>
    /// Merged values for the search fields and the page number, taken from the query string or,
    /// when posted, from the form. GetBaseUrl, GetUrl, GetData and the search form all read these
    /// instead of the raw inputs, so a posted search carries into every generated link.
    /// </summary>
    private String _requestkeyword;
    private String _requestmincreatedate;
    private String _requestmaxcreatedate;
    private String _requestpageno;
    
    /// <summary>
    /// The single output buffer that all rendering methods append to. The constructor argument only
    /// sets the starting capacity. The same object is returned by both Generate methods, so a
    /// caller that keeps it sees its contents replaced on the next call.
    /// </summary>
    public StringBuilder Result = new StringBuilder(57085);
    
    /// <summary>
    /// Supplied by the constructor. _applicationPath is appended to the derived admin URL in
    /// Control1. _physicalApplicationPath is the folder that holds application.config.
    /// _directoryPath is prefixed to listquote.ashx in every link built by GetBaseUrl.
    /// </summary>
    private String _applicationPath;
    private String _physicalApplicationPath;
    private String _directoryPath;
    /// <summary>
    /// Static-generation settings. The Generate methods set them and only GetUrl reads them. In
    /// static mode, pager links and the returned file name become file names built from the filters
    /// instead of query strings.
    /// </summary>
    private Boolean _isStaticMode;
    private Boolean _hasBaseFileName;
    private String _generateBaseFileName;
    private String _generateFileExtension;
    
    /// <summary>
    /// Only stores the three paths. Nothing is read or rendered until a Generate method runs.
    /// </summary>
    public listquote(String applicationPath,String physicalApplicationPath,String directoryPath)
    {
        _applicationPath = applicationPath;
        _physicalApplicationPath = physicalApplicationPath;
        _directoryPath = directoryPath;
    }
    
    /// <summary>
    /// The finalizer releases the same resources as Dispose, for instances that were never disposed
    /// explicitly.
    /// </summary>
    ~listquote()
    {
        Dispose(false);
    }
    
    /// <summary>
    /// Releases the data tables behind the cached site and channel rows and the paging object, then
    /// nulls each field, so a second call skips everything already released. isDisposing is not
    /// read, so the finalizer and Dispose do the same work.
    /// </summary>
    protected virtual void Dispose(Boolean isDisposing)
    {
        if(_dataRow1 != null)
        {
            // A DataRow has no Dispose of its own, so the table that owns it is disposed instead.
            _dataRow1.Table.Dispose();
            _dataRow1 = null;
        }
        if(_dataPaging != null)
        {
            _dataPaging.Dispose();
            _dataPaging = null;
        }
        if(_dataRow2 != null)
        {
            _dataRow2.Table.Dispose();
            _dataRow2 = null;
        }
        if(_dataRow3 != null)
        {
            _dataRow3.Table.Dispose();
            _dataRow3 = null;
        }
    }
    
    /// <summary>
    /// Standard dispose: release resources now and skip the finalizer, since nothing is left for it
    /// to do.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Dynamic mode: pager links come out as query strings relative to the current handler. The
    /// fileName logic in GetUrl is skipped entirely.
    /// </summary>
    public StringBuilder GenerateActivePage()
    {
        _isStaticMode = false;
        Load();
        return Result;
    }
    
    /// <summary>
    /// Static mode. A null baseFileName makes GetUrl build a name from every active filter,
    /// starting from "listquote". A non-null baseFileName makes GetUrl use that base and add only
    /// the page number. Example with baseFileName null, siteid 3, no other filters and extension
    /// ".html": fileName is "listquotesiteid3.html".
    /// </summary>
    public StringBuilder GenerateStaticPage(out String fileName,String baseFileName,String extension)
    {
        _isStaticMode = true;
        if(baseFileName != null)
        {
            _hasBaseFileName = true;
            _generateBaseFileName = baseFileName;
        }
        else
        {
            _hasBaseFileName = false;
            _generateBaseFileName = "listquote";
        }
        _generateFileExtension = extension;
        Load();
        // Computed after Load, because GetUrl reads the merged _request values that Load fills in.
        // key null asks GetUrl for the name of the page itself, so the extension is always added.
        fileName = GetUrl(null,null);
        return Result;
    }
    
    /// <summary>
    /// Runs the whole page build in a fixed order. Inputs are merged first, then links are built,
    /// then cookies are set, then session and permission checks run, then the action runs, and
    /// rendering comes last. Each later step relies on state set by the earlier ones.
    /// </summary>
    private void Load()
    {
        // For each search field the query value is taken first and the posted value second, so a
        // posted form wins. Example: keyword=a in the query and posted keyword values "b" and "c"
        // give _requestkeyword "b,c". A field that is absent in both places stays null, which
        // means no filter.
        if(QueryStringkeyword != null)
        {
            _requestkeyword = QueryStringkeyword;
        }
        if(Formkeyword != null)
        {
            _requestkeyword = String.Join(",",Formkeyword);
        }
        if(QueryStringmincreatedate != null)
        {
            _requestmincreatedate = QueryStringmincreatedate;
        }
        if(Formmincreatedate != null)
        {
            _requestmincreatedate = String.Join(",",Formmincreatedate);
        }
        if(QueryStringmaxcreatedate != null)
        {
            _requestmaxcreatedate = QueryStringmaxcreatedate;
        }
        if(Formmaxcreatedate != null)
        {
            _requestmaxcreatedate = String.Join(",",Formmaxcreatedate);
        }
        if(QueryStringpageno != null)
        {
            _requestpageno = QueryStringpageno;
        }
        if(Formpageno != null)
        {
            _requestpageno = String.Join(",",Formpageno);
        }
        // Each prebuilt link omits its own parameter and ends with that parameter's name, so
        // templates only append "=value". Example with an empty _directoryPath, siteid 3 and type
        // 1: _publishstateUrl is "listquote.ashx?siteid=3&type=1&publishstate", and the draft link
        // appends "=1". These must be built after the merge above, because they carry keyword, the
        // dates and pageno.
        _Url = GetBaseUrl(null);
        _publishstateUrl = GetBaseUrl("publishstate") + "publishstate";
        _typeUrl = GetBaseUrl("type") + "type";
        _isreadchildchannelUrl = GetBaseUrl("isreadchildchannel") + "isreadchildchannel";
        _idUrl = GetBaseUrl("id") + "id";
        __actionUrl = GetBaseUrl("_action") + "_action";
        // Clears output left by an earlier Generate call on the same instance, so repeated builds
        // do not pile up.
        StringBuilder result = Result;
        if(result.Length > 0)
        {
            result.Remove(0,result.Length);
        }
        // Without _tab, a site-level visit (no channelid) is sent to the article list when the
        // "site" cookie's listtab subkey is "1". Response.Redirect(url) ends the current response,
        // so nothing below runs. With _tab present, the choice is saved in that cookie for 100
        // days and the page renders as usual.
        if(QueryString_tab == null)
        {
            if(QueryStringchannelid == null && LordaTor.WebUtility.CurrentContext.GetCookie("site","listtab") == "1")
            {
                System.Web.HttpContext.Current.Response.Redirect("listarticle.ashx?siteid=" + QueryStringsiteid);
            }
        }
        else
        {
            // The request's existing "site" cookie is reused so that its other subkeys, such as
            // the stored site id and per-site channel ids, are sent back unchanged. Path is the
            // application path, so the cookie applies across the admin pages.
            System.Web.HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
            if(cookie == null)
            {
                cookie = new System.Web.HttpCookie("site");
            }
            cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
            cookie.Expires = System.DateTime.Now.AddDays(100);
            cookie["listtab"] = QueryString_tab;
            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
        }
result.Append(@"
");
        // Control1 must run before Control2, because Control2 decrypts with the adminserverkey and
        // adminservervector values that Control1 caches in Application state.
        Control1(result);
result.Append(@"
");
        // Control2 either leaves a session account id in place or ends the response. The casts of
        // the session value to int below depend on it being non-null.
        Control2(result);
result.Append(@"
");
        // The channel gate applies only when channelid is given. It passes for account id 10001,
        // for a manager of the site, or for an account with permission code 1 on that channel.
        // Otherwise Response.End stops the request before any action runs or any list renders.
        // Site-level pages skip this gate; GetData filters their rows by permission instead.
        if(QueryStringchannelid != null && (int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")) && !LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(byte)1))
        {
result.Append(@"
没有权限
");
            System.Web.HttpContext.Current.Response.End();
result.Append(@"
");
        }
result.Append(@"
");
        // The action runs before rendering, so the listing shows the changed data and DataRow1 can
        // show the message and success flag that Control3 sets.
        Control3(result);
result.Append(@"
");
        // All remaining HTML comes from DataRow1. When the site id does not resolve to a row,
        // nothing more is appended.
        DataRow1(result);
result.Append(@"
");
    }
    
    /// <summary>
    /// Builds a listquote.ashx URL that carries every current filter except key, in a fixed order:
    /// channelid, siteid, id, publishstate, type, isreadchildchannel, order, keyword,
    /// mincreatedate, maxcreatedate, pageno. Null values are left out. segmentIsClosed stays true
    /// until the first pair is written, so that pair gets no leading "&amp;". Example: key "type",
    /// channelid 5, siteid 3, type 1 gives "listquote.ashx?channelid=5&amp;siteid=3&amp;".
    /// </summary>
    private String GetBaseUrl(String key)
    {
        String url = _directoryPath + "listquote.ashx?";
        Boolean segmentIsClosed = true;
        if(key != "channelid" && QueryStringchannelid != null)
        {
            segmentIsClosed = false;
            url += "channelid=" + QueryStringchannelid;
        }
        if(key != "siteid" && QueryStringsiteid != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "siteid=" + QueryStringsiteid;
            }
            else
            {
                url += "&siteid=" + QueryStringsiteid;
            }
        }
        // id is kept in every link except _idUrl. A row link can therefore set its own id, while
        // the other links keep the highlighted row.
        if(key != "id" && QueryStringid != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "id=" + QueryStringid;
            }
            else
            {
                url += "&id=" + QueryStringid;
            }
        }
        if(key != "publishstate" && QueryStringpublishstate != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "publishstate=" + HttpUtility.UrlEncode(QueryStringpublishstate);
            }
            else
            {
                url += "&publishstate=" + HttpUtility.UrlEncode(QueryStringpublishstate);
            }
        }
        if(key != "type" && QueryStringtype != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "type=" + HttpUtility.UrlEncode(QueryStringtype);
            }
            else
            {
                url += "&type=" + HttpUtility.UrlEncode(QueryStringtype);
            }
        }
        if(key != "isreadchildchannel" && QueryStringisreadchildchannel != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "isreadchildchannel=" + QueryStringisreadchildchannel;
            }
            else
            {
                url += "&isreadchildchannel=" + QueryStringisreadchildchannel;
            }
        }
        if(key != "order" && QueryStringorder != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "order=" + HttpUtility.UrlEncode(QueryStringorder);
            }
            else
            {
                url += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
            }
        }
        // From keyword onward the merged _request values are used instead of the raw query fields,
        // so posted search terms carry into every filter link.
        if(key != "keyword" && _requestkeyword != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
            }
            else
            {
                url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
            }
        }
        if(key != "mincreatedate" && _requestmincreatedate != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "mincreatedate=" + HttpUtility.UrlEncode(_requestmincreatedate);
            }
            else
            {
                url += "&mincreatedate=" + HttpUtility.UrlEncode(_requestmincreatedate);
            }
        }
        if(key != "maxcreatedate" && _requestmaxcreatedate != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "maxcreatedate=" + _requestmaxcreatedate;
            }
            else
            {
                url += "&maxcreatedate=" + _requestmaxcreatedate;
            }
        }
        if(key != "pageno" && _requestpageno != null)
        {
            if(segmentIsClosed)
            {
                segmentIsClosed = false;
                url += "pageno=" + HttpUtility.UrlEncode(_requestpageno);
            }
            else
            {
                url += "&pageno=" + HttpUtility.UrlEncode(_requestpageno);
            }
        }
        // A trailing "&" is added when at least one pair was written, so the caller can append the
        // next name directly. With no pairs the result ends in "?", which also accepts a name
        // directly.
        if(!segmentIsClosed)
        {
            url += "&";
        }
        return url;
    }
    
    /// <summary>
    /// Returns the link for the current filters with one key replaced by value. A null key changes
    /// nothing, and a null value drops that key. In dynamic mode this is a relative query string
    /// such as "?siteid=3&amp;pageno=2". In static mode it is a file name as described below.
    /// DataPagingPagingNo1 and GenerateStaticPage are its callers.
    /// </summary>
    private String GetUrl(String key,String value)
    {
        if(_isStaticMode)
        {
            // With a caller-supplied base name, only the page number varies and the other filters
            // are ignored. Example: base "news/", key "pageno", value "2", extension ".html". The
            // base ends in '/', so "index" is added, then "pageno2", then the extension, giving
            // "news/indexpageno2.html".
            String url = _generateBaseFileName;
            if(_hasBaseFileName)
            {
                // Page "1" adds no suffix, so the first page maps to the bare base. Example: base
                // "news/" with value "1" stays "news/", and since it ends in '/', no extension is
                // added below, so page 1 links to the directory.
                if(key == "pageno")
                {
                    if(value != null && value != "1")
                    {
                        if(_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += "pageno" + value;
                    }
                }
                else
                {
                    // For any key other than pageno, the raw QueryStringpageno (not the merged
                    // _requestpageno) decides whether the current page suffix is kept.
                    if(!String.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno != "1")
                    {
                        if(_generateBaseFileName == "" || _generateBaseFileName[_generateBaseFileName.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += "pageno" + QueryStringpageno;
                    }
                }
                // key null is the name of this page itself. A base ending in '/' or an empty base
                // gets "index", and the extension is always added. Example: "news/" with no page
                // number becomes "news/index.html".
                if(key == null)
                {
                    if(url == "" || url[url.Length - 1] == '/')
                    {
                        url += "index";
                    }
                    url += _generateFileExtension;
                }
                else
                {
                    // A named key with a null value gets "index" when needed but no extension. A
                    // non-null value on an empty base becomes "." (the current directory). A base
                    // ending in '/' is left as a directory link. Anything else gets the extension.
                    if(value == null)
                    {
                        if(url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                    }
                    else
                    {
                        if(url == "")
                        {
                            url = ".";
                        }
                        else
                        {
                            if(url[url.Length - 1] != '/')
                            {
                                url += _generateFileExtension;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a base name, every non-empty filter is appended as name followed by
                // value, with no separators, in the same order as GetBaseUrl, and key's value
                // takes the place of the current one. Example: siteid 3, type 1, key "pageno",
                // value "4" gives "listquotesiteid3type1pageno4". Page "1" is never written.
                if(key == "channelid")
                {
                    if(value != null)
                    {
                        url += "channelid" + value;
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(QueryStringchannelid))
                    {
                        url += "channelid" + QueryStringchannelid;
                    }
                }
                if(key == "siteid")
                {
                    if(value != null)
                    {
                        url += "siteid" + value;
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(QueryStringsiteid))
                    {
                        url += "siteid" + QueryStringsiteid;
                    }
                }
                if(key == "id")
                {
                    if(value != null)
                    {
                        url += "id" + value;
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(QueryStringid))
                    {
                        url += "id" + QueryStringid;
                    }
                }
                if(key == "publishstate")
                {
                    if(value != null)
                    {
                        url += "publishstate" + HttpUtility.UrlEncode(value);
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(QueryStringpublishstate))
                    {
                        url += "publishstate" + HttpUtility.UrlEncode(QueryStringpublishstate);
                    }
                }
                if(key == "type")
                {
                    if(value != null)
                    {
                        url += "type" + HttpUtility.UrlEncode(value);
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(QueryStringtype))
                    {
                        url += "type" + HttpUtility.UrlEncode(QueryStringtype);
                    }
                }
                if(key == "isreadchildchannel")
                {
                    if(value != null)
                    {
                        url += "isreadchildchannel" + value;
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(QueryStringisreadchildchannel))
                    {
                        url += "isreadchildchannel" + QueryStringisreadchildchannel;
                    }
                }
                if(key == "order")
                {
                    if(value != null)
                    {
                        url += "order" + HttpUtility.UrlEncode(value);
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(QueryStringorder))
                    {
                        url += "order" + HttpUtility.UrlEncode(QueryStringorder);
                    }
                }
                if(key == "keyword")
                {
                    if(value != null)
                    {
                        url += "keyword" + HttpUtility.UrlEncode(value);
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(_requestkeyword))
                    {
                        url += "keyword" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                }
                if(key == "mincreatedate")
                {
                    if(value != null)
                    {
                        url += "mincreatedate" + value;
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(_requestmincreatedate))
                    {
                        url += "mincreatedate" + _requestmincreatedate;
                    }
                }
                if(key == "maxcreatedate")
                {
                    if(value != null)
                    {
                        url += "maxcreatedate" + value;
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(_requestmaxcreatedate))
                    {
                        url += "maxcreatedate" + _requestmaxcreatedate;
                    }
                }
                if(key == "pageno")
                {
                    if(value != null && value != "1")
                    {
                        url += "pageno" + value;
                    }
                }
                else
                {
                    if(!String.IsNullOrEmpty(_requestpageno) && _requestpageno != "1")
                    {
                        url += "pageno" + _requestpageno;
                    }
                }
                // The extension is added for the page's own name (key null) or when a replacement
                // value is given. A link that only drops a key gets none.
                if(key == null || value != null)
                {
                    url += _generateFileExtension;
                }
            }
            return url;
        }
        else
        {
            // Dynamic mode produces a query string relative to the current handler, with the same
            // parameter order and skip rules as GetBaseUrl. Unlike GetBaseUrl it has no trailing
            // "&", and it substitutes value for key. Example: siteid 3 with key "pageno" and value
            // "2" gives "?siteid=3&pageno=2".
            String url = "?";
            Boolean segmentIsClosed = true;
            // segmentIsClosed works as in GetBaseUrl: the first pair written starts without "&"
            // and every later pair adds one. When no pair is written the result is just "?".
            if(key == "channelid")
            {
                if(value != null)
                {
                    segmentIsClosed = false;
                    url += "channelid=" + value;
                }
            }
            else
            {
                if(QueryStringchannelid != null)
                {
                    segmentIsClosed = false;
                    url += "channelid=" + QueryStringchannelid;
                }
            }
            if(key == "siteid")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "siteid=" + value;
                    }
                    else
                    {
                        url += "&siteid=" + value;
                    }
                }
            }
            else
            {
                if(QueryStringsiteid != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "siteid=" + QueryStringsiteid;
                    }
                    else
                    {
                        url += "&siteid=" + QueryStringsiteid;
                    }
                }
            }
            if(key == "id")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "id=" + value;
                    }
                    else
                    {
                        url += "&id=" + value;
                    }
                }
            }
            else
            {
                if(QueryStringid != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "id=" + QueryStringid;
                    }
                    else
                    {
                        url += "&id=" + QueryStringid;
                    }
                }
            }
            if(key == "publishstate")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "publishstate=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&publishstate=" + HttpUtility.UrlEncode(value);
                    }
                }
            }
            else
            {
                if(QueryStringpublishstate != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "publishstate=" + HttpUtility.UrlEncode(QueryStringpublishstate);
                    }
                    else
                    {
                        url += "&publishstate=" + HttpUtility.UrlEncode(QueryStringpublishstate);
                    }
                }
            }
            if(key == "type")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "type=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&type=" + HttpUtility.UrlEncode(value);
                    }
                }
            }
            else
            {
                if(QueryStringtype != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "type=" + HttpUtility.UrlEncode(QueryStringtype);
                    }
                    else
                    {
                        url += "&type=" + HttpUtility.UrlEncode(QueryStringtype);
                    }
                }
            }
            if(key == "isreadchildchannel")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "isreadchildchannel=" + value;
                    }
                    else
                    {
                        url += "&isreadchildchannel=" + value;
                    }
                }
            }
            else
            {
                if(QueryStringisreadchildchannel != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "isreadchildchannel=" + QueryStringisreadchildchannel;
                    }
                    else
                    {
                        url += "&isreadchildchannel=" + QueryStringisreadchildchannel;
                    }
                }
            }
            if(key == "order")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "order=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&order=" + HttpUtility.UrlEncode(value);
                    }
                }
            }
            else
            {
                if(QueryStringorder != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "order=" + HttpUtility.UrlEncode(QueryStringorder);
                    }
                    else
                    {
                        url += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
                    }
                }
            }
            if(key == "keyword")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "keyword=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&keyword=" + HttpUtility.UrlEncode(value);
                    }
                }
            }
            else
            {
                if(_requestkeyword != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else
                    {
                        url += "&keyword=" + HttpUtility.UrlEncode(_requestkeyword);
                    }
                }
            }
            if(key == "mincreatedate")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "mincreatedate=" + value;
                    }
                    else
                    {
                        url += "&mincreatedate=" + value;
                    }
                }
            }
            else
            {
                if(_requestmincreatedate != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "mincreatedate=" + HttpUtility.UrlEncode(_requestmincreatedate);
                    }
                    else
                    {
                        url += "&mincreatedate=" + HttpUtility.UrlEncode(_requestmincreatedate);
                    }
                }
            }
            if(key == "maxcreatedate")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "maxcreatedate=" + value;
                    }
                    else
                    {
                        url += "&maxcreatedate=" + value;
                    }
                }
            }
            else
            {
                if(_requestmaxcreatedate != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "maxcreatedate=" + _requestmaxcreatedate;
                    }
                    else
                    {
                        url += "&maxcreatedate=" + _requestmaxcreatedate;
                    }
                }
            }
            // Passing "pageno" with a value always writes that value, including "1". Only static
            // mode omits page 1.
            if(key == "pageno")
            {
                if(value != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "pageno=" + value;
                    }
                    else
                    {
                        url += "&pageno=" + value;
                    }
                }
            }
            else
            {
                if(_requestpageno != null)
                {
                    if(segmentIsClosed)
                    {
                        segmentIsClosed = false;
                        url += "pageno=" + HttpUtility.UrlEncode(_requestpageno);
                    }
                    else
                    {
                        url += "&pageno=" + HttpUtility.UrlEncode(_requestpageno);
                    }
                }
            }
            return url;
        }
    }

    /// <summary>
    /// Fills the Application-state cache of URLs and keys that later steps read, then keeps the
    /// "site" cookie in line with the requested site and channel. The cache block runs only while
    /// "cmsadminurl" is unset. It is assigned last, so if anything in between throws, the whole
    /// block is retried on the next request.
    /// </summary>
    private void Control1(StringBuilder result)
    {
        if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
        {
            String cmsadminurl = HttpContext.Current.Request.Url.AbsoluteUri;
            if(cmsadminurl.IndexOf('?') > -1)
            {
                cmsadminurl = cmsadminurl.Substring(0,cmsadminurl.IndexOf('?'));
            }
            cmsadminurl = cmsadminurl.Substring(0,cmsadminurl.LastIndexOf('/') + 1);
            // application.config must contain "adminserver" and "userserver" elements, each with
            // serverurl, key, vector and nextclienturl attributes. A missing element or attribute
            // throws when Item(0) or the attribute lookup returns null.
            XmlDocument xmlDocument = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
            // The next-client URL is reloaded whenever it is unset. The server URL, key and vector
            // are loaded only when the server URL is also unset, so each group is filled once per
            // application.
            if(LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
            {
                if(LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                {
                    String adminserverurl = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                    if(adminserverurl == "")
                    {
                        adminserverurl = cmsadminurl + _applicationPath;
                    }
                    else 
                    {
                        if(adminserverurl[0] == '/')
                        {
                            String hostPart = cmsadminurl.Substring(cmsadminurl.IndexOf("://") + 3);
                            // hostPart is the text after "://"; its first '/' ends the host, and
                            // that '/' always exists because cmsadminurl ends in '/'. The scheme
                            // and "://" come from the left part.
                            adminserverurl = cmsadminurl.Substring(0,cmsadminurl.IndexOf("://") + 3) + hostPart.Substring(0,hostPart.IndexOf('/')) + adminserverurl;
                            
                        }
                        else if(adminserverurl.IndexOf(":") < 0)
                        {
                            adminserverurl = cmsadminurl + _applicationPath + adminserverurl;
                        }
                    }
                    // The key and vector cached here are the ones Control2 passes to
                    // Security.AESDecrypt and AESEncrypt when it restores a session from the
                    // cookie.
                    HttpContext.Current.Application["adminserverurl"] = adminserverurl;
                    HttpContext.Current.Application["adminserverkey"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["adminservervector"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                }
                HttpContext.Current.Application["adminservernextclienturl"] = xmlDocument.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
            }
            // The user-server group follows the same rules as the admin-server block above, using
            // the "userserver" element and the Application keys prefixed "userserver".
            if(LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
            {
                if(LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                {
                    String userserverurl = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                    if(userserverurl == "")
                    {
                        userserverurl = cmsadminurl + _applicationPath;
                    }
                    else 
                    {
                        if(userserverurl[0] == '/')
                        {
                            String hostPart = cmsadminurl.Substring(cmsadminurl.IndexOf("://") + 3);
                            userserverurl = cmsadminurl.Substring(0,cmsadminurl.IndexOf("://") + 3) + hostPart.Substring(0,hostPart.IndexOf('/')) + userserverurl;
                            
                        }
                        else if(userserverurl.IndexOf(":") < 0)
                        {
                            userserverurl = cmsadminurl + _applicationPath + userserverurl;
                        }
                    }
                    HttpContext.Current.Application["userserverurl"] = userserverurl;
                    HttpContext.Current.Application["userserverkey"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                    HttpContext.Current.Application["userservervector"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                }
                HttpContext.Current.Application["userservernextclienturl"] = xmlDocument.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
            }
            // cmsurl is only filled when unset, so a value placed in Application state elsewhere
            // is kept.
            if(LordaTor.WebUtility.CurrentContext.GetApplication("cmsurl") == null)
            {
                HttpContext.Current.Application["cmsurl"] = cmsadminurl + _applicationPath;
            }
            // Written last, so it acts as the marker that the whole cache block finished.
            HttpContext.Current.Application["cmsadminurl"] = cmsadminurl;
        }
result.Append(@"
");
        // Remembers the last site in the cookie's "id" subkey and that site's last channel in a
        // subkey named by the site id. It writes only when a value differs from the request
        // cookie. When both are given, _channelid wins over channelid because it is assigned
        // later. Example: siteid 3 and channelid 7 store id=3 and "3"=7.
        if(QueryStringsiteid != null)
        {
            if(QueryStringsiteid != LordaTor.WebUtility.CurrentContext.GetCookie("site","id") || (QueryStringchannelid != null && QueryStringchannelid != LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)) || (QueryString_channelid != null && QueryString_channelid != LordaTor.WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)))
            {
                System.Web.HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
                if(cookie == null)
                {
                    cookie = new System.Web.HttpCookie("site");
                }
                cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
                cookie.Expires = System.DateTime.Now.AddDays(100);
                if(LordaTor.WebUtility.CurrentContext.GetCookie("site","id") != QueryStringsiteid)
                {
                    cookie["id"] = QueryStringsiteid;
                }
                if(QueryStringchannelid != null)
                {
                    cookie[QueryStringsiteid] = QueryStringchannelid;
                }
                if(QueryString_channelid != null)
                {
                    cookie[QueryStringsiteid] = QueryString_channelid;
                }
                System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
            }
        }
    }
    
    /// <summary>
    /// Makes sure the session holds "adminserveraccountid". If it is missing, the encrypted
    /// "adminserveraccount" cookie is used to log in again against the admin server. When that
    /// fails, or the cookie is absent, the browser's top window is sent to the admin server's login
    /// page with a back URL of index.html and the response ends.
    /// </summary>
    private void Control2(StringBuilder result)
    {
        if(LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == null)
        {
            if(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data") !=  null)
            {
                try
                {
                    // The cookie holds account data encrypted with the Application key and vector.
                    // It is decrypted, the current time is appended after a comma, and the result
                    // is encrypted again (the extra true argument is passed through) to form the
                    // relogin data value.
                    String accountData = LordaTor.Security.AESDecrypt(LordaTor.WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"));
                    String reLoginKey = LordaTor.Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverkey"),LordaTor.WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
                    // Calls login.ashx on the admin server with _action=relogin, passing 10000 and
                    // UTF-8 to Http.Request. An empty reply means the relogin was refused.
                    String response = LordaTor.NetUtility.Http.Request(LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reLoginKey,10000,System.Text.Encoding.UTF8);
                    if(response != "")
                    {
                        // The reply is split on commas with empty parts dropped. Part 0 is parsed
                        // as the integer account id and part 1 is taken as the full name. Example:
                        // "12,,Name" gives 12 and "Name". A reply with a non-numeric first part or
                        // fewer than two parts throws and lands in the catch below.
                        System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(response.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
                        System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = response.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
                    }
                    else
                    {
                        // Clears the stale login cookie by sending an empty cookie with the same
                        // name and path "/". For a DNS host with two or more labels the domain is
                        // "." plus the last two labels, so "a.b.c" gets ".b.c". A one-label host
                        // or an IP address gets an empty domain.
                        System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        String[] hostSplitArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
                        System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                        cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostSplitArray.Length > 1 ? "." + hostSplitArray[hostSplitArray.Length - 2] + "." + hostSplitArray[hostSplitArray.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                        // top.location is used so the whole frame set moves to the login page.
                        // Response.End then stops this request, so no list HTML follows the
                        // script.
                        System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        System.Web.HttpContext.Current.Response.End();
                    }
                }
                catch 
                {
                    // Any failure in the decrypt, encrypt, request or parse steps is handled the
                    // same way as a refused relogin: the cookie is cleared and the browser is sent
                    // to the login page.
                    System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                    String[] hostSplitArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
                    System.Web.HttpCookie cookie = new System.Web.HttpCookie("adminserveraccount");
                    cookie.Domain = System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostSplitArray.Length > 1 ? "." + hostSplitArray[hostSplitArray.Length - 2] + "." + hostSplitArray[hostSplitArray.Length - 1] : "";
                    cookie.Path = "/";
                    cookie.Expires = System.DateTime.Now.AddDays(1);
                    cookie.HttpOnly = true;
                    System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                    System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
            else
            {
                // With no session and no cookie, the browser goes straight to the login page. No
                // cookie is cleared here because there is none to clear.
                System.Web.HttpContext.Current.Response.Write("<script>top.location='" + LordaTor.WebUtility.CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(LordaTor.WebUtility.CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                System.Web.HttpContext.Current.Response.End();
            }
        }
    }
    
    /// <summary>
    /// Runs the _action requested by the query string, then returns. It sets _actionResult and
    /// _message for DataRow1 to report. Single-row actions use siteid and id. Batch actions use
    /// Formid or the selections stored in the session.
    /// </summary>
    private void Control3(StringBuilder result)
    {
result.Append(@"
");
        // When no action is given, _actionResult stays false and _message stays null, so no
        // message area or dialog text is rendered.
        if(QueryString_action != null)
        {
            switch(QueryString_action)
            {
                // The pattern for the single-row actions. Account 10001 or a site manager acts
                // directly. Any other account first gets the site's channel ids for which it holds
                // the stated permission code, and the action runs only if Exists confirms the
                // quote id belongs to one of them. If that check fails, nothing runs and no
                // message is set.
                case "setquotetopnumber":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMSQuote.BLL.Action.SetQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2);
                        if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),channelids,int.Parse(QueryStringid),false,true,true))
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.SetQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                        }
                    }
                    // Each case returns on its own; no code follows the switch, so a return here
                    // ends Control3.
                    return;
                case "cancelquotetopnumber":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMSQuote.BLL.Action.CancelQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2);
                        if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),channelids,int.Parse(QueryStringid),false,true,true))
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.CancelQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                        }
                    }
                    return;
                case "incquotetopnumber":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMSQuote.BLL.Action.IncQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2);
                        if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),channelids,int.Parse(QueryStringid),false,true,true))
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.IncQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                        }
                    }
                    return;
                case "decquotetopnumber":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMSQuote.BLL.Action.DecQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2);
                        if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),channelids,int.Parse(QueryStringid),false,true,true))
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.DecQuoteTopNumber(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                        }
                    }
                    return;
                // Publish and unpublish use the CMS-level Action class instead of the quote one,
                // and check permission codes 4 and 5. These are the same codes DataRow1 uses to
                // decide whether the publish and unpublish columns appear.
                case "publishquote":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMS.BLL.Action.PublishQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)4);
                        if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),channelids,int.Parse(QueryStringid),false,true,true))
                        {
                            _actionResult = LordaTor.CMS.BLL.Action.PublishQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                        }
                    }
                    return;
                case "unpublishquote":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMS.BLL.Action.UnPublishQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)5);
                        if(LordaTor.CMSQuote.BLL.Utility.Exists(int.Parse(QueryStringsiteid),channelids,int.Parse(QueryStringid),false,true,true))
                        {
                            _actionResult = LordaTor.CMS.BLL.Action.UnPublishQuote(ref _message,int.Parse(QueryStringsiteid),int.Parse(QueryStringid));
                        }
                    }
                    return;
                // Stores the checked ids as a pending move in the session, together with this site
                // id and selection type 2. It also clears any pending elite selection, so at most
                // one of the two is pending at a time. If none are checked, only a failure message
                // is set and the session is left unchanged.
                case "movefrom":
                    if(LordaTor.Convert.ToInt(Formid) != null)
                    {
                        System.Web.HttpContext.Current.Session["movefromsiteid"] = int.Parse(QueryStringsiteid);
                        System.Web.HttpContext.Current.Session["movefromtype"] = 2;
                        System.Web.HttpContext.Current.Session["movefromids"] = LordaTor.Convert.ToInt(Formid);
                        System.Web.HttpContext.Current.Session["elitefromsiteid"] = null;
                        System.Web.HttpContext.Current.Session["elitefromtype"] = null;
                        System.Web.HttpContext.Current.Session["elitefromids"] = null;
                        _message = "移动选择成功";
                        _actionResult = true;
                    }
                    else
                    {
                        _message = "请先选择要移动的引用";
                        _actionResult = false;
                    }
                    return;
                // Dropping the pending move needs no permission check, because it only clears
                // session values.
                case "cancelmove":
                    System.Web.HttpContext.Current.Session["movefromsiteid"] = null;
                    System.Web.HttpContext.Current.Session["movefromtype"] = null;
                    System.Web.HttpContext.Current.Session["movefromids"] = null;
                    _message = "取消移动选择成功";
                    _actionResult = true;
                    return;
                // Moves the pending ids into the channel named by channelid. A non-privileged
                // account first has the ids narrowed by GetIDs to those in channels where it holds
                // permission code 2. The pending selection is cleared afterwards whether or not
                // the move succeeded.
                case "move":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMSQuote.BLL.Action.MoveQuote(ref _message,int.Parse(QueryStringsiteid),(int[])LordaTor.WebUtility.CurrentContext.GetSession("movefromids"),int.Parse(QueryStringchannelid));
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)2);
                        int[] ids = LordaTor.CMSQuote.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),channelids,(int[])LordaTor.WebUtility.CurrentContext.GetSession("movefromids"),false,true,true);
                        _actionResult = LordaTor.CMSQuote.BLL.Action.MoveQuote(ref _message,int.Parse(QueryStringsiteid),ids,int.Parse(QueryStringchannelid));
                    }
                    System.Web.HttpContext.Current.Session["movefromsiteid"] = null;
                    System.Web.HttpContext.Current.Session["movefromtype"] = null;
                    System.Web.HttpContext.Current.Session["movefromids"] = null;
                    return;
                // Mirrors movefrom: it records a pending elite selection of type 2 and clears any
                // pending move.
                case "elitefrom":
                    if(LordaTor.Convert.ToInt(Formid) != null)
                    {
                        System.Web.HttpContext.Current.Session["elitefromsiteid"] = int.Parse(QueryStringsiteid);
                        System.Web.HttpContext.Current.Session["elitefromtype"] = 2;
                        System.Web.HttpContext.Current.Session["elitefromids"] = LordaTor.Convert.ToInt(Formid);
                        System.Web.HttpContext.Current.Session["movefromsiteid"] = null;
                        System.Web.HttpContext.Current.Session["movefromtype"] = null;
                        System.Web.HttpContext.Current.Session["movefromids"] = null;
                        _message = "引用选择成功";
                        _actionResult = true;
                    }
                    else
                    {
                        _message = "请先选择要引用的";
                        _actionResult = false;
                    }
                    return;
                case "cancelelite":
                    System.Web.HttpContext.Current.Session["elitefromsiteid"] = null;
                    System.Web.HttpContext.Current.Session["elitefromtype"] = null;
                    System.Web.HttpContext.Current.Session["elitefromids"] = null;
                    _message = "取消引用选择成功";
                    _actionResult = true;
                    return;
                // Copies the pending selection into the current channel. The source site comes
                // from the session, not the query, so it can differ from the current site. Type 2
                // goes to the quote elite action and type 3 to the article elite action. Any other
                // type does nothing. The selection stays in the session afterwards, so it can be
                // applied to more channels.
                case "elite":
                    if(LordaTor.WebUtility.CurrentContext.GetSession("elitefromtype") != null && (int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromtype") == 2)
                    {
                        if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.EliteQuote(ref _message,(int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),(int[])LordaTor.WebUtility.CurrentContext.GetSession("elitefromids"),int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountfullname"));
                        }
                        else
                        {
                            // For a non-privileged account, the permission filter uses code 6 on
                            // the source site, not on the target site.
                            int[] channelids1 = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),(byte)6);
                            int[] ids1 = LordaTor.CMSQuote.BLL.Utility.GetIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),channelids1,(int[])LordaTor.WebUtility.CurrentContext.GetSession("elitefromids"),false,true,true);
                            _actionResult = LordaTor.CMSQuote.BLL.Action.EliteQuote(ref _message,(int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),ids1,int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountfullname"));
                        }
                    }
                    else if(LordaTor.WebUtility.CurrentContext.GetSession("elitefromtype") != null && (int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromtype") == 3)
                    {
                        if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                        {
                            _actionResult = LordaTor.CMSArticle.BLL.Action.EliteArticle(ref _message,(int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),(int[])LordaTor.WebUtility.CurrentContext.GetSession("elitefromids"),int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountfullname"));
                        }
                        else
                        {
                            int[] channelids1 = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),(byte)6);
                            int[] ids1 = LordaTor.CMSArticle.BLL.Utility.GetIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),channelids1,(int[])LordaTor.WebUtility.CurrentContext.GetSession("elitefromids"),false,true,true);
                            _actionResult = LordaTor.CMSArticle.BLL.Action.EliteArticle(ref _message,(int)LordaTor.WebUtility.CurrentContext.GetSession("elitefromsiteid"),ids1,int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountfullname"));
                        }
                    }
                    return;
                // Deletion first unpublishes the checked ids and deletes them only if unpublishing
                // succeeded. A failed unpublish leaves its message in _message and stops there.
                // Non-privileged accounts are limited to ids in channels where they hold
                // permission code 6.
                case "deletedquote":
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
                        _actionResult = LordaTor.CMS.BLL.Action.UnPublishQuote(ref _message,int.Parse(QueryStringsiteid),LordaTor.Convert.ToInt(Formid));
                        if(_actionResult)
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.DeletedQuote(ref _message,int.Parse(QueryStringsiteid),LordaTor.Convert.ToInt(Formid));
                        }
                    }
                    else
                    {
                        int[] channelids = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)6);
                        int[] ids = LordaTor.CMSQuote.BLL.Utility.GetIDs(int.Parse(QueryStringsiteid),channelids,LordaTor.Convert.ToInt(Formid),false,true,true);
                        _actionResult = LordaTor.CMS.BLL.Action.UnPublishQuote(ref _message,int.Parse(QueryStringsiteid),ids);
                        if(_actionResult)
                        {
                            _actionResult = LordaTor.CMSQuote.BLL.Action.DeletedQuote(ref _message,int.Parse(QueryStringsiteid),ids);
                        }
                    }
                    return;
            }
        }
    }
    
    /// <summary>
    /// The site row. It is kept in a field so that HtmlEncode1, HtmlEncode2 and the footer links
    /// inside DataPaging can read it while DataRow1 is running.
    /// </summary>
    private System.Data.DataRow _dataRow1;
    
    
    /// <summary>
    /// Writes the full HTML page, but only when the site exists; an unknown site id gives an empty
    /// body. It sets the site mode and permission flags that DataPaging and the row renderers read,
    /// then writes the heading, the filter links, the list and the message area.
    /// </summary>
    private void DataRow1(StringBuilder result)
    {
        _dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
        if(_dataRow1 != null)
        {
result.Append(@"
");
result.Append(@"
");
            // The site's Mode column decides which visit columns and links appear. 1 shows WEB and
            // WAP, 2 shows WEB only, 3 shows WAP only, and any other value shows neither.
            _siteMode = System.Convert.ToInt32(_dataRow1["Mode"]);
            // Account 10001 and site managers get every flag. On a channel page other accounts get
            // each flag from its own permission code: 2 edit, 4 publish, 5 unpublish, 6 delete, 8
            // channel publish. On a site-level page other accounts keep the default false for all
            // flags, so no action columns or buttons appear.
            if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
            {
                _enableEdit = true;
                _enablePublish = true;
                _enableUnPublish = true;
                _enableDelete = true;
                _enablePublishChannel = true;
            }
            else if(QueryStringchannelid != null)
            {
                _enableEdit = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(byte)2);
                _enablePublish = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(byte)4);
                _enableUnPublish = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(byte)5);
                _enableDelete = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(byte)6);
                _enablePublishChannel = LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),(byte)8);
            }
// The head loads the shared scripts that the generated markup calls, such as SelectAll,
// FormActionConfirm and ShowMessageDialog, and creates the datepicker object that the date inputs'
// onfocus handlers use.
result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""js/utility.js""></script>
<script src=""js/calendar.js""></script>
<script type=""text/javascript"">
var datepicker=new Calendar(""datepicker"");
document.write(datepicker);
</script>
</head>
<body>
<table width=""100%"">
<tr>
<td align=""left"">
<h2>
");
            // The heading shows the site name plain when no search value is set. With any search
            // value, the name becomes a link back to the unfiltered site list, followed by a
            // search-results suffix.
            if(QueryStringchannelid == null)
            {
result.Append(@"
");
                if(String.IsNullOrEmpty(_requestkeyword) && String.IsNullOrEmpty(_requestmincreatedate) && String.IsNullOrEmpty(_requestmaxcreatedate))
                {
result.Append(HtmlEncode1());
                }
result.Append(@"
");
                // This test is the exact negation of the one above, so exactly one of the two
                // heading forms is written.
                if(!String.IsNullOrEmpty(_requestkeyword) || !String.IsNullOrEmpty(_requestmincreatedate) || !String.IsNullOrEmpty(_requestmaxcreatedate))
                {
result.Append(@"<a href=""listquote.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_self"">");
result.Append(HtmlEncode2());
result.Append(@"</a>&gt;&gt;搜索结果");
                }
result.Append(@"
");
            }
result.Append(@"
");
            if(QueryStringchannelid != null)
            {
result.Append(@"
");
                if(String.IsNullOrEmpty(_requestkeyword) && String.IsNullOrEmpty(_requestmincreatedate) && String.IsNullOrEmpty(_requestmaxcreatedate))
                {
result.Append(HtmlEncode3());
                }
result.Append(@"
");
                if(!String.IsNullOrEmpty(_requestkeyword) || !String.IsNullOrEmpty(_requestmincreatedate) || !String.IsNullOrEmpty(_requestmaxcreatedate))
                {
result.Append(@"<a href=""listquote.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_self"">");
result.Append(HtmlEncode4());
result.Append(@"</a>&gt;&gt;搜索结果");
                }
result.Append(@"
");
            }
result.Append(@"
</h2>
</td>
<td align=""right"">
");
            // The switch between articles and quotes appears only at site level; the other list
            // types are written inside an HTML comment. The article link passes _tab=1, which
            // makes that page store the choice in the tab cookie.
            if(QueryStringchannelid == null)
            {
result.Append(@"<label>显示:</label><a href=""listarticle.ashx?_tab=1&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_self"">文章</a>/<b>引用</b><!--/<a href=""listarticlecomment.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_self"">评论</a>/<a href=""listboard.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_self"">贴吧</a>/<a href=""listtopic.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_self"">主题</a>/<a href=""listreply.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_self"">贴子</a>-->&nbsp;");
            }
result.Append(@"
<label>状态:</label>");
            // The three publish-state links. The current state is bold and the other two link
            // through _publishstateUrl. A value other than null, empty, "1" or "2" matches none of
            // the three tests, so no state links are written.
            if(QueryStringpublishstate == null || QueryStringpublishstate == "")
            {
result.Append(@"<b>全部</b>/<a href=""");
result.Append(_publishstateUrl);
result.Append(@"=1"" target=""_self"">草稿</a>/<a href=""");
result.Append(_publishstateUrl);
result.Append(@"=2"" target=""_self"">已发</a>");
            }
            if(QueryStringpublishstate == "1")
            {
result.Append(@"<a href=""");
result.Append(_publishstateUrl);
result.Append(@""" target=""_self"">全部</a>/<b>草稿</b>/<a href=""");
result.Append(_publishstateUrl);
result.Append(@"=2"" target=""_self"">已发</a>");
            }
            if(QueryStringpublishstate == "2")
            {
result.Append(@"<a href=""");
result.Append(_publishstateUrl);
result.Append(@""" target=""_self"">全部</a>/<a href=""");
result.Append(_publishstateUrl);
result.Append(@"=1"" target=""_self"">草稿</a>/<b>已发</b>");
            }
result.Append(@"&nbsp;
<label>类型:</label>");
            // The type filter works the same way with four choices: no filter, 1, 2 and 3. Any
            // other value writes no links.
            if(QueryStringtype == null || QueryStringtype == "")
            {
result.Append(@"<b>不限</b>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=1"" target=""_self"">图片</a>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=2"" target=""_self"">音视频</a>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=3"" target=""_self"">附件</a>");
            }
            if(QueryStringtype == "1")
            {
result.Append(@"<a href=""");
result.Append(_typeUrl);
result.Append(@""" target=""_self"">不限</a>/<b>图片</b>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=2"" target=""_self"">音视频</a>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=3"" target=""_self"">附件</a>");
            }
            if(QueryStringtype == "2")
            {
result.Append(@"<a href=""");
result.Append(_typeUrl);
result.Append(@""" target=""_self"">不限</a>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=1"" target=""_self"">图片</a>/<b>音视频</b>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=3"" target=""_self"">附件</a>");
            }
            if(QueryStringtype == "3")
            {
result.Append(@"<a href=""");
result.Append(_typeUrl);
result.Append(@""" target=""_self"">不限</a>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=1"" target=""_self"">图片</a>/<a href=""");
result.Append(_typeUrl);
result.Append(@"=2"" target=""_self"">音视频</a>/<b>附件</b>");
            }
result.Append(@"&nbsp;
<!--");
            // The child-channel toggle is written only on channel pages and sits inside an HTML
            // comment, so browsers do not display it. GetData still reads isreadchildchannel from
            // the query string.
            if(QueryStringchannelid != null)
            {
result.Append(@"<label>显示子频道:</label>");
                if(QueryStringisreadchildchannel == null || QueryStringisreadchildchannel == "false")
                {
result.Append(@"<a href=""");
result.Append(_isreadchildchannelUrl);
result.Append(@"=true"" target=""_self"">显示</a>/<b>不显示</b>");
                }
                if(QueryStringisreadchildchannel == "true")
                {
result.Append(@"<b>显示</b>/<a href=""");
result.Append(_isreadchildchannelUrl);
result.Append(@"=false"" target=""_self"">不显示</a>");
                }
            }
result.Append(@"-->
</td>
</tr>
</table>
<hr/>

<div class=""datagrid"">
");
            // DataPaging writes the search bar, the list or the empty-state text, the pager and
            // the toolbars, all inside the datagrid div.
            DataPaging(result);
result.Append(@"
</div>

<div id=""message"">
");
            // A successful action's message is shown in the message div. Line breaks (\r\n) become
            // <br/>. The message is inserted without HTML encoding.
            if(_actionResult && !String.IsNullOrEmpty(_message))
            {
result.Append(@"
提示:");
result.Append(_message.Replace("\r\n","<br/>"));
result.Append(@"
");
            }
result.Append(@"
</div>
</body>
</html>
");
            // A failed action's message is shown through a ShowMessageDialog script written after
            // the closing html tag. A failure with no message, such as a denied permission check,
            // shows nothing.
            if(!_actionResult && !String.IsNullOrEmpty(_message))
            {
result.Append(@"
<script>ShowMessageDialog(""提示"",""");
result.Append(_message.Replace("\r\n","<br/>"));
result.Append(@""");</script>
");
            }
result.Append(@"
");
            // The site table is released as soon as rendering ends. Dispose covers the case where
            // rendering throws before reaching this line.
            _dataRow1.Table.Dispose();
            _dataRow1 = null;
        }
    }
    
    /// <summary>
    /// Set by DataRow1 and read by DataPaging, DataRow2, DataRow3 and both row renderers. They keep
    /// their default values (mode 0, all flags false) when no site row is found.
    /// </summary>
    private Int32 _siteMode;
    private Boolean _enableEdit;
    private Boolean _enablePublish;
    private Boolean _enableUnPublish;
    private Boolean _enableDelete;
    private Boolean _enablePublishChannel;
    
    /// <summary>
    /// The links built by Load. _Url carries every filter and is the search form's action and the
    /// back URL for new quotes. The others end with their own parameter name and are used as
    /// prefixes for that parameter.
    /// </summary>
    private String _Url;
    private String _publishstateUrl;
    private String _typeUrl;
    private String _isreadchildchannelUrl;
    private String _idUrl;
    private String __actionUrl;
    
    /// <summary>
    /// The site's full name, HTML-encoded for the site-level heading.
    /// </summary>
    private String HtmlEncode1()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_dataRow1["FullName"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode2()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_dataRow1["FullName"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    /// <summary>
    /// The channel's full name, HTML-encoded for the channel heading. It requires a numeric
    /// channelid.
    /// </summary>
    private String HtmlEncode3()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid)));
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode4()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid)));
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    /// <summary>
    /// The current result page from GetData and the cursor used while its rows are written. The row
    /// renderers and the UrlEncode and HtmlEncode helpers read the row at _dataPagingRows1RowIndex,
    /// so they give correct output only while that index points at the row being written.
    /// </summary>
    public LordaTor.DataPaging _dataPaging;
    private String _dataPagingOrder;
    private Int32 _dataPagingRows1RowIndex;
    /// <summary>
    /// The _choose flags make each conditional group behave as first-match-wins: once one branch
    /// sets its flag, later branches in the same group are skipped. The _dateFormat fields hold the
    /// parsed creation date for whichever branch ran.
    /// </summary>
    private Boolean _choose1IsBreak;
    private Boolean _choose2IsBreak;
    private LordaTor.DateTime _dateFormat1;
    private LordaTor.DateTime _dateFormat2;
    private LordaTor.DateTime _dateFormat3;
    private Boolean _choose3IsBreak;
    private Boolean _choose4IsBreak;
    private LordaTor.DateTime _dateFormat4;
    private LordaTor.DateTime _dateFormat5;
    private LordaTor.DateTime _dateFormat6;
    
    /// <summary>
    /// Fetches the page of quotes and writes either the full list, or an empty-state block when
    /// there are no matching rows. The paging object is released at the end.
    /// </summary>
    private void DataPaging(StringBuilder result)
    {
        _dataPaging = GetData();
        _dataPagingOrder = "";
        // RowsCount is printed in the footer as the total number of matches, while the row loop
        // walks Value.Rows, the rows of this page. A null result from GetData is treated the same
        // as no rows.
        if(_dataPaging != null && _dataPaging.RowsCount > 0)
        {
result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");
result.Append(_Url);
result.Append(@""">
<table>
<tr>
<td>
<label>关键字:</label><input type=""text"" name=""keyword"" value=""");
// The search inputs are filled with the current values, HTML-encoded, so a resubmitted search
// keeps them. Posting the form sends them as Form values, which Load lets override the query
// string.
result.Append(HtmlEncode5());
result.Append(@""" size=""15"" maxlength=""30""/><label>&nbsp;创建日期:</label><input type=""text"" name=""mincreatedate"" value=""");
result.Append(HtmlEncode6());
result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/><label>&nbsp;-&nbsp;</label><input type=""text"" name=""maxcreatedate"" value=""");
result.Append(HtmlEncode7());
result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/>&nbsp;<button type=""submit"">搜索</button>
</td>
</tr>
</table>
</form>
</div>
<form name=""list"" method=""post"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""20""><input type=""checkbox"" onclick=""SelectAll(this,'id')""/></th>
<th><a>标题</a></th>
<th width=""60"">创建时间</th>
<th width=""60"">发稿人</th>
");
            // The header cells must match the cells written by DataPagingRows1Row1 and
            // DataPagingRows1Row2 under the same conditions: the channel column at site level, the
            // two ordering columns on a channel page with edit rights, the publish and unpublish
            // columns by flag, and the visit column by site mode. Change all three places
            // together.
            if(QueryStringchannelid == null)
            {
result.Append(@"<th width=""100"">所属频道</th>");
            }
result.Append(@"
");
            if(QueryStringchannelid != null && _enableEdit)
            {
result.Append(@"
<th width=""40"">置顶</th>
<th width=""90"">调节顺序</th>
");
            }
result.Append(@"
<th width=""26"">状态</th>
");
            if(_enablePublish)
            {
result.Append(@"
<th width=""26"">发布</th>
");
            }
result.Append(@"
");
            if(_enableUnPublish)
            {
result.Append(@"
<th width=""26"">撤稿</th>
");
            }
result.Append(@"
");
            if(_siteMode == 1)
            {
result.Append(@"
<th width=""45"">访问</th>
");
            }
result.Append(@"
");
            if(_siteMode == 2 || _siteMode == 3)
            {
result.Append(@"
<th width=""26"">访问</th>
");
            }
result.Append(@"
</tr>
</thead>
<tbody>
");
            // Each pass writes up to two rows: a plain row, then a striped one. The inner check
            // stops at an odd row count. Example with 5 rows: the passes write rows 0 and 1, then
            // 2 and 3, then 4 alone.
            _dataPagingRows1RowIndex = 0;
            while(_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
            {
result.Append(@"
");
                DataPagingRows1Row1(result);
                _dataPagingRows1RowIndex++;
result.Append(@"
");
                if(_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex)
                {
                    DataPagingRows1Row2(result);
                    _dataPagingRows1RowIndex++;
                }
result.Append(@"
");
            }
result.Append(@"
</tbody>
</table>
</form>
<div class=""footer"">
<div class=""left"">
共有<span class=""red"">");
// RowsCount is the total across all pages, not the length of the current page.
result.Append(_dataPaging.RowsCount.ToString());
result.Append(@"</span>篇引用
");
            // The pager is written only when there is more than one page.
            DataPagingPagingNo1(result);
result.Append(@"
</div>

<div class=""right"">
");
            // Site-level lists show preview and visit links for the site's home page, depending on
            // the site mode. Channel pages show channel links instead, through DataRow2.
            if(QueryStringchannelid == null)
            {
result.Append(@"
");
                if(_siteMode == 1)
                {
result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=1&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
result.Append(_dataRow1["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataRow1["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
                }
result.Append(@"
");
                if(_siteMode == 2)
                {
result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WEB</a>
访问网站首页:<a href=""");
result.Append(_dataRow1["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>
");
                }
result.Append(@"
");
                if(_siteMode == 3)
                {
result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
result.Append(_dataRow1["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
                }
result.Append(@"
");
            }
result.Append(@"

");
            if(QueryStringchannelid != null)
            {
result.Append(@"
");
                DataRow2(result);
result.Append(@"
");
            }
result.Append(@"
</div>

<div class=""toolbar"">
<div class=""left"">
");
            // The new-quote button needs a channel page and edit rights. Its back URL is _Url,
            // URL-encoded, so the user returns to this filtered list.
            if(QueryStringchannelid != null && _enableEdit)
            {
result.Append(@"<button type=""button"" onclick=""window.location='addquote.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@"&backurl=");
result.Append(UrlEncode3());
result.Append(@"'"">新建</button>");
            }
            // The select-for-move and select-for-elite buttons appear only while no selection of
            // either kind is pending. They post the checked ids to the matching _action.
            if(LordaTor.WebUtility.CurrentContext.GetSession("movefromtype") == null && LordaTor.WebUtility.CurrentContext.GetSession("elitefromtype") == null && _enableEdit)
            {
result.Append(@"<button type=""button"" onclick=""document.list.action='");
result.Append(__actionUrl);
result.Append(@"=movefrom';document.list.submit();"">移动选择</button><button type=""button"" onclick=""document.list.action='");
result.Append(__actionUrl);
result.Append(@"=elitefrom';document.list.submit();"">引用选择</button>");
            }
            if(_enableDelete)
            {
result.Append(@"<button type=""button"" onclick=""document.list.action='");
result.Append(__actionUrl);
result.Append(@"=deletedquote';FormActionConfirm('放入回收站');"">删除</button>");
            }
result.Append(@"
");
            // While a move is pending, the move button is active only when the selection came from
            // this site, has type 2, and a channel is open; otherwise a disabled copy is shown.
            // The two tests are exact opposites, so exactly one button is written.
            if(LordaTor.WebUtility.CurrentContext.GetSession("movefromtype") != null && _enableEdit)
            {
                if((int)LordaTor.WebUtility.CurrentContext.GetSession("movefromsiteid") == int.Parse(QueryStringsiteid) && (int)LordaTor.WebUtility.CurrentContext.GetSession("movefromtype") == 2 && QueryStringchannelid != null)
                {
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=move';"">移动到本频道</button>");
                }
                if((int)LordaTor.WebUtility.CurrentContext.GetSession("movefromsiteid") != int.Parse(QueryStringsiteid) || (int)LordaTor.WebUtility.CurrentContext.GetSession("movefromtype") != 2 || QueryStringchannelid == null)
                {
result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=move';"">移动到本频道</button>");
                }
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=cancelmove';"">取消移动选择</button>");
            }
result.Append(@"
");
            // While an elite selection is pending, its button is active only on a channel page. No
            // site or type check is made here, because Control3 takes the source site from the
            // session.
            if(LordaTor.WebUtility.CurrentContext.GetSession("elitefromtype") != null && _enableEdit)
            {
                if(QueryStringchannelid != null)
                {
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=elite';"">引用到本频道</button>");
                }
                if(QueryStringchannelid == null)
                {
result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=elite';"">引用到本频道</button>");
                }
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=cancelelite';"">取消引用选择</button>");
            }
result.Append(@"
</div>
");
            // The channel publish form posts to publish.ashx in a new window. Its sign value is
            // the session account id, an underscore, and the URL-encoded current time string.
            // Site-level forms offer home, channel and content pages, plus child sites for account
            // 10001. Channel forms offer child channels to 10001 and site managers.
            if(_enablePublishChannel)
            {
result.Append(@"
<div class=""right"">
<form name=""publish"" method=""post"" action=""publish.ashx?sign=");
result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountid"));
result.Append(@"_");
result.Append(UrlEncode4());
result.Append(@"&siteid=");
result.Append(QueryStringsiteid);
            if(QueryStringchannelid != null)
            {
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
            }
result.Append(@""" target=""_blank"">
");
                if(QueryStringchannelid == null)
                {
result.Append(@"<input type=""checkbox"" id=""ispublishindex"" name=""ispublishindex"" value=""true"" checked=""checked""/><label for=""ispublishindex"">首页</label><input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001)
                    {
result.Append(@"<input type=""checkbox"" id=""ispublishchildsite"" name=""ispublishchildsite"" value=""true""/><label for=""ispublishchildsite"">发布子站点</label>");
                    }
                }
                if(QueryStringchannelid != null)
                {
result.Append(@"<input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
result.Append(@"<input type=""checkbox"" id=""ispublishchildchannel"" name=""ispublishchildchannel"" value=""true""/><label for=""ispublishchildchannel"">发布子频道</label>");
                    }
                }
result.Append(@"<label>&nbsp;</label><select name=""publishtype""><option value=""1"" selected=""selected"">全部</option><option value=""2"">草稿</option><option value=""3"">已发</option></select><button type=""button"" onclick=""FormActionConfirm('发布','publish');"">发布</button>
</form>
</div>
");
            }
result.Append(@"
</div>

</div>
");
result.Append(@"
");
        }
        else
        {
// Empty-state branch. The search bar reappears only when a search value is set, so the user can
// change a search that matched nothing.
result.Append(@"

");
            if(!String.IsNullOrEmpty(_requestkeyword) || !String.IsNullOrEmpty(_requestmincreatedate) || !String.IsNullOrEmpty(_requestmaxcreatedate))
            {
result.Append(@"
<div class=""searchbar"">
<form name=""search"" method=""post"" action=""");
result.Append(_Url);
result.Append(@""">
<table>
<tr>
<td>
<label>关键字:</label><input type=""text"" name=""keyword"" value=""");
result.Append(HtmlEncode12());
result.Append(@""" size=""15"" maxlength=""30""/><label>&nbsp;创建日期:</label><input type=""text"" name=""mincreatedate"" value=""");
result.Append(HtmlEncode13());
result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/><label>&nbsp;-&nbsp;</label><input type=""text"" name=""maxcreatedate"" value=""");
result.Append(HtmlEncode14());
result.Append(@""" size=""10"" maxlength=""15"" onfocus=""datepicker.showMoreDay=true;datepicker.show(this);""/>&nbsp;<button type=""submit"">搜索</button>
</td>
</tr>
</table>
</form>
</div>
");
            }
result.Append(@"

<p class=""tip"">
");
            // A "no quotes" text when no keyword is given. Otherwise the text quotes the encoded
            // keyword. Only the keyword is checked here, so a search by date alone shows the
            // no-keyword text.
            if(String.IsNullOrEmpty(_requestkeyword))
            {
result.Append(@"没有相关引用");
            }
result.Append(@"
");
            if(!String.IsNullOrEmpty(_requestkeyword))
            {
result.Append(@"没有找到“");
result.Append(HtmlEncode15());
result.Append(@"”相关的引用");
            }
result.Append(@"
<br/>

");
            if(QueryStringchannelid == null)
            {
result.Append(@"
");
                if(_siteMode == 1)
                {
result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=1&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
result.Append(_dataRow1["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataRow1["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
                }
result.Append(@"
");
                if(_siteMode == 2)
                {
result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WEB</a>
访问网站首页:<a href=""");
result.Append(_dataRow1["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>
");
                }
result.Append(@"
");
                if(_siteMode == 3)
                {
result.Append(@"
预览网站首页:<a href=""preview.ashx?type=1&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@""" target=""_blank"">WAP</a>
访问网站首页:<a href=""");
result.Append(_dataRow1["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
                }
result.Append(@"
");
            }
result.Append(@"

");
            // On a channel page the channel's preview and visit links come from DataRow3. It reads
            // its own row field so that Dispose can release it separately from DataRow2's.
            if(QueryStringchannelid != null)
            {
result.Append(@"
");
                DataRow3(result);
result.Append(@"
");
            }
result.Append(@"

</p>
<div class=""toolbar"">
<div class=""left"">
");
            // In the empty state the pending-move buttons appear only inside the channel-and-edit
            // block. The move test here omits the channel check, since this block already requires
            // a channel.
            if(QueryStringchannelid != null && _enableEdit)
            {
result.Append(@"<button type=""button"" onclick=""window.location='addquote.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@"&backurl=");
result.Append(UrlEncode5());
result.Append(@"'"">新建</button>
");
                if(LordaTor.WebUtility.CurrentContext.GetSession("movefromtype") != null && _enableEdit)
                {
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("movefromsiteid") == int.Parse(QueryStringsiteid) && (int)LordaTor.WebUtility.CurrentContext.GetSession("movefromtype") == 2)
                    {
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=move';"">移动到本频道</button>");
                    }
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("movefromsiteid") != int.Parse(QueryStringsiteid) || (int)LordaTor.WebUtility.CurrentContext.GetSession("movefromtype") != 2)
                    {
result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=move';"">移动到本频道</button>");
                    }
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=cancelmove';"">取消移动选择</button>");
                }
            }
result.Append(@"
");
            if(LordaTor.WebUtility.CurrentContext.GetSession("elitefromtype") != null && _enableEdit)
            {
                if(QueryStringchannelid != null)
                {
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=elite';"">引用到本频道</button>");
                }
                if(QueryStringchannelid == null)
                {
result.Append(@"<button type=""button"" disabled=""disabled"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=elite';"">引用到本频道</button>");
                }
result.Append(@"<button type=""button"" onclick=""window.location='");
result.Append(__actionUrl);
result.Append(@"=cancelelite';"">取消引用选择</button>");
            }
result.Append(@"
</div>
");
            if(_enablePublishChannel)
            {
result.Append(@"
<div class=""right"">
<form name=""publish"" method=""post"" action=""publish.ashx?sign=");
result.Append(LordaTor.WebUtility.CurrentContext.GetSessionString("adminserveraccountid"));
result.Append(@"_");
result.Append(UrlEncode6());
result.Append(@"&siteid=");
result.Append(QueryStringsiteid);
            if(QueryStringchannelid != null)
            {
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
            }
result.Append(@""" target=""_blank"">
");
                if(QueryStringchannelid == null)
                {
result.Append(@"<input type=""checkbox"" id=""ispublishindex"" name=""ispublishindex"" value=""true"" checked=""checked""/><label for=""ispublishindex"">首页</label><input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001)
                    {
result.Append(@"<input type=""checkbox"" id=""ispublishchildsite"" name=""ispublishchildsite"" value=""true""/><label for=""ispublishchildsite"">发布子站点</label>");
                    }
                }
                if(QueryStringchannelid != null)
                {
result.Append(@"<input type=""checkbox"" id=""ispublishchannel"" name=""ispublishchannel"" value=""true"" checked=""checked""/><label for=""ispublishchannel"">频道首页</label><input type=""checkbox"" id=""ispublishcontent"" name=""ispublishcontent"" value=""true"" checked=""checked""/><label for=""ispublishcontent"">内容页</label>");
                    if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
                    {
result.Append(@"<input type=""checkbox"" id=""ispublishchildchannel"" name=""ispublishchildchannel"" value=""true""/><label for=""ispublishchildchannel"">发布子频道</label>");
                    }
                }
result.Append(@"<label>&nbsp;</label><select name=""publishtype""><option value=""1"" selected=""selected"">全部</option><option value=""2"">草稿</option><option value=""3"">已发</option></select><button type=""button"" onclick=""FormActionConfirm('发布','publish');"">发布</button>
</form>
</div>
");
            }
result.Append(@"
</div>
");
        }
        // The paging object's tables are released once the list has been written; nothing after
        // this reads _dataPaging.
        if(_dataPaging != null)
        {
            _dataPaging.Dispose();
        }
    }
    
    /// <summary>
    /// These helpers write the current search values back into the search form. A null value
    /// appends nothing, so an unset field renders as an empty input.
    /// </summary>
    private String HtmlEncode5()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_requestkeyword);
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode6()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_requestmincreatedate);
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode7()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_requestmaxcreatedate);
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    /// <summary>
    /// Writes one plain row for the quote at the current index. The row gets the "selected" class
    /// when its ID equals the numeric id query value, so returning from the edit page highlights
    /// the edited quote. A non-numeric id makes int.Parse throw.
    /// </summary>
    private void DataPagingRows1Row1(StringBuilder result)
    {
result.Append(@"
");
        _choose1IsBreak = false;
result.Append(@"
");
        if(!_choose1IsBreak && QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
        {
            _choose1IsBreak = true;
result.Append("<tr class=\"selected\">");
        }
result.Append(@"
");
        if(!_choose1IsBreak)
        {
result.Append("<tr>");
        }
result.Append(@"
");
result.Append(@"
<td><input type=""checkbox"" name=""id"" value=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"""/></td>
<td class=""title""><a href=""updatequote.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&backurl=");
// The back URL is _idUrl plus "=" and this row's id, URL-encoded, so the edit page returns to this
// list with the row highlighted.
result.Append(UrlEncode1());
result.Append(@""" target=""_self"">");
result.Append(HtmlEncode8());
result.Append(@"</a></td>
<td>
");
        // Creation date display is first-match-wins. A date on or after GetToday() shows
        // hour:minute, with two-digit lengths passed to GetHour and GetMinute. A date on or after
        // GetYearStartDate() shows month-day. Anything older shows year-month-day. Month and day
        // are not zero-padded, so March 5 shows "3-5".
        _choose2IsBreak = false;
result.Append(@"
");
        if(!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
        {
            _choose2IsBreak = true;
            _dateFormat1 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
            if(_dateFormat1 != null)
            {
result.Append(_dateFormat1.GetHour(2));
result.Append(":");
result.Append(_dateFormat1.GetMinute(2));
            }
        }
result.Append(@"
");
        if(!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
        {
            _choose2IsBreak = true;
            _dateFormat2 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
            if(_dateFormat2 != null)
            {
result.Append(_dateFormat2.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat2.Value.Day.ToString());
            }
        }
result.Append(@"
");
        if(!_choose2IsBreak)
        {
            _dateFormat3 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
            if(_dateFormat3 != null)
            {
result.Append(_dateFormat3.Value.Year.ToString());
result.Append("-");
result.Append(_dateFormat3.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat3.Value.Day.ToString());
            }
        }
result.Append(@"
");
result.Append(@"
</td>
<td>");
// The author name is HTML-encoded here, as the title is in HtmlEncode8.
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
result.Append(@"</td>
");
        // The channel column appears only at site level, matching the header. HtmlEncode9 looks up
        // the channel name for each row.
        if(QueryStringchannelid == null)
        {
result.Append("<td>");
result.Append(HtmlEncode9());
result.Append("</td>");
        }
result.Append(@"
");
        if(QueryStringchannelid != null && _enableEdit)
        {
result.Append(@"
");
            // Two separate tests on TopNumber. Values up to 2000000000 get a cancel link plus the
            // number with decrement and increment links. Int32.MaxValue gets a set link and an
            // empty second cell. These links go through _idUrl, so Control3 receives the row id
            // and the action.
            if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"]) <= 2000000000)
            {
result.Append(@"
<td class=""yes"">√&nbsp;<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=cancelquotetopnumber"">修改</a></td>
<td>");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"].ToString());
result.Append(@"&nbsp;<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=decquotetopnumber"">上移</a>/<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=incquotetopnumber"">下移</a></td>
");
            }
result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"]) == Int32.MaxValue)
            {
result.Append(@"
<td class=""no"">×&nbsp;<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=setquotetopnumber"">修改</a></td>
<td></td>
");
            }
result.Append(@"
");
        }
result.Append(@"
");
        // IsPublished picks one of two status cells; the two tests are exact opposites, so exactly
        // one is written.
        if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
        {
result.Append(@"<td class=""yes"">已发</td>");
        }
        if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
        {
result.Append(@"<td class=""no"">草稿</td>");
        }
result.Append(@"
");
        if(_enablePublish)
        {
result.Append(@"<td><a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=publishquote"">发布</a></td>");
        }
result.Append(@"
");
        if(_enableUnPublish)
        {
result.Append(@"<td><a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=unpublishquote"">撤稿</a></td>");
        }
result.Append(@"
");
        // The visit cell follows the site mode, like the header: mode 1 links both URLs, 2 only
        // Url, 3 only WapUrl.
        if(_siteMode == 1)
        {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a></td>
");
        }
result.Append(@"
");
        if(_siteMode == 2)
        {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a></td>
");
        }
result.Append(@"
");
        if(_siteMode == 3)
        {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a></td>
");
        }
result.Append(@"
</tr>
");
    }
    
    /// <summary>
    /// The back URL for the edit link. It reads the row at the current index, so it must be called
    /// while that row is being written.
    /// </summary>
    private String UrlEncode1()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_idUrl);
        builder.Append("=");
        builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        return HttpUtility.UrlEncode(builder.ToString());
    }

    /// <summary>
    /// The row title, HTML-encoded for the link text.
    /// </summary>
    private String HtmlEncode8()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    /// <summary>
    /// The channel's full name for the site-level channel column, looked up by the row's ChannelID.
    /// </summary>
    private String HtmlEncode9()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    /// <summary>
    /// The striped twin of DataPagingRows1Row1, which it matches cell for cell. It differs in the
    /// stripe class, its own _choose and _dateFormat fields, and its own helper copies. Any change
    /// to one row layout must be made to both.
    /// </summary>
    private void DataPagingRows1Row2(StringBuilder result)
    {
result.Append(@"
");
        _choose3IsBreak = false;
result.Append(@"
");
        // The selected test matches Row1, but the class string keeps "stripe" so that the
        // alternating look survives the highlight.
        if(!_choose3IsBreak && QueryStringid != null && int.Parse(QueryStringid) == System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
        {
            _choose3IsBreak = true;
result.Append("<tr class=\"stripe selected\">");
        }
result.Append(@"
");
        if(!_choose3IsBreak)
        {
result.Append("<tr class=\"stripe\">");
        }
result.Append(@"
");
result.Append(@"
<td><input type=""checkbox"" name=""id"" value=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"""/></td>
<td class=""title""><a href=""updatequote.ashx?siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&id=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&backurl=");
result.Append(UrlEncode2());
result.Append(@""" target=""_self"">");
result.Append(HtmlEncode10());
result.Append(@"</a></td>
<td>
");
        _choose4IsBreak = false;
result.Append(@"
");
        if(!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
        {
            _choose4IsBreak = true;
            _dateFormat4 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
            if(_dateFormat4 != null)
            {
result.Append(_dateFormat4.GetHour(2));
result.Append(":");
result.Append(_dateFormat4.GetMinute(2));
            }
        }
result.Append(@"
");
        if(!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
        {
            _choose4IsBreak = true;
            _dateFormat5 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
            if(_dateFormat5 != null)
            {
result.Append(_dateFormat5.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat5.Value.Day.ToString());
            }
        }
result.Append(@"
");
        if(!_choose4IsBreak)
        {
            _dateFormat6 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
            if(_dateFormat6 != null)
            {
result.Append(_dateFormat6.Value.Year.ToString());
result.Append("-");
result.Append(_dateFormat6.Value.Month.ToString());
result.Append("-");
result.Append(_dateFormat6.Value.Day.ToString());
            }
        }
result.Append(@"
");
result.Append(@"
</td>
<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateAccountName"].ToString()));
result.Append(@"</td>
");
        if(QueryStringchannelid == null)
        {
result.Append("<td>");
result.Append(HtmlEncode11());
result.Append("</td>");
        }
result.Append(@"
");
        if(QueryStringchannelid != null && _enableEdit)
        {
result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"]) <= 2000000000)
            {
result.Append(@"
<td class=""yes"">√&nbsp;<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=cancelquotetopnumber"">修改</a></td>
<td>");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"].ToString());
result.Append(@"&nbsp;<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=decquotetopnumber"">上移</a>/<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=incquotetopnumber"">下移</a></td>
");
            }
result.Append(@"
");
            if(System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["TopNumber"]) == Int32.MaxValue)
            {
result.Append(@"
<td class=""no"">×&nbsp;<a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=setquotetopnumber"">修改</a></td>
<td></td>
");
            }
result.Append(@"
");
        }
result.Append(@"
");
        if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
        {
result.Append(@"<td class=""yes"">已发</td>");
        }
        if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsPublished"]))
        {
result.Append(@"<td class=""no"">草稿</td>");
        }
result.Append(@"
");
        if(_enablePublish)
        {
result.Append(@"<td><a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=publishquote"">发布</a></td>");
        }
result.Append(@"
");
        if(_enableUnPublish)
        {
result.Append(@"<td><a href=""");
result.Append(_idUrl);
result.Append(@"=");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
result.Append(@"&_action=unpublishquote"">撤稿</a></td>");
        }
result.Append(@"
");
        if(_siteMode == 1)
        {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a></td>
");
        }
result.Append(@"
");
        if(_siteMode == 2)
        {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a></td>
");
        }
result.Append(@"
");
        if(_siteMode == 3)
        {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a></td>
");
        }
result.Append(@"
</tr>
");
    }
    
    /// <summary>
    /// Same as UrlEncode1, for the striped row.
    /// </summary>
    private String UrlEncode2()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_idUrl);
        builder.Append("=");
        builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        return HttpUtility.UrlEncode(builder.ToString());
    }

    private String HtmlEncode10()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Title"].ToString());
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode11()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ChannelID"])));
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    /// <summary>
    /// The window of page numbers shown by the pager, and the two cursors that walk it.
    /// </summary>
    private Int32 _dataPagingPagingNo1BeginNo;
    private Int32 _dataPagingPagingNo1EndNo;
    private Int32 _dataPagingPagingNo1PL1No;
    private Int32 _dataPagingPagingNo1PR1No;
    
    /// <summary>
    /// Works out a window of at most ten page numbers. With ten or fewer pages it shows 1 to
    /// PageCount. Otherwise it shows 1 to 10 while PageNo is 5 or less, PageNo-4 to PageNo+5 in the
    /// middle, and the last ten pages near the end. Examples with 20 pages: page 8 shows 4 to 13;
    /// page 15 (since 20 &lt; 20 is false) shows 11 to 20; page 3 shows 1 to 10.
    /// </summary>
    private void DataPagingPagingNo1(StringBuilder result)
    {
        if(_dataPaging.PageCount > 10)
        {
            if(_dataPaging.PageNo > 5)
            {
                if(_dataPaging.PageNo + 5 < _dataPaging.PageCount)
                {
                    _dataPagingPagingNo1BeginNo = _dataPaging.PageNo - 4;
                    _dataPagingPagingNo1EndNo = _dataPagingPagingNo1BeginNo + 9;
                }
                else
                {
                    _dataPagingPagingNo1EndNo = _dataPaging.PageCount;
                    _dataPagingPagingNo1BeginNo = _dataPagingPagingNo1EndNo - 9;
                }
            }
            else
            {
                _dataPagingPagingNo1BeginNo = 1;
                _dataPagingPagingNo1EndNo = 10;
            }
        }
        else
        {
            _dataPagingPagingNo1BeginNo = 1;
            _dataPagingPagingNo1EndNo = _dataPaging.PageCount;
        }
        // Nothing is written for a single page. The first/previous and next/last links appear only
        // when there are more than ten pages, and only when the current page is not already at
        // that end.
        if(_dataPaging.PageCount > 1)
        {
result.Append(@"
<span class=""pager"">
");
            if(_dataPaging.PageNo != 1 && _dataPaging.PageCount > 10)
            {
result.Append(@"<a href=""");
// Every pager link comes from GetUrl with key "pageno". In active mode it is a query string that
// keeps the other filters; in static mode it is a generated file name.
result.Append(GetUrl("pageno","1"));
result.Append(@""">首页</a><a href=""");
result.Append(GetUrl("pageno",_dataPaging.PrevPageNo.ToString()));
result.Append(@""">上一页</a>");
            }
result.Append(@"
");
            // The links from the window start up to the page before the current one, then the
            // current page as a span, then the links up to the window end.
            _dataPagingPagingNo1PL1No = _dataPagingPagingNo1BeginNo;
            while(_dataPagingPagingNo1PL1No < _dataPaging.PageNo)
            {
result.Append(@"<a href=""");
result.Append(GetUrl("pageno",_dataPagingPagingNo1PL1No.ToString()));
result.Append(@""">");
result.Append(_dataPagingPagingNo1PL1No.ToString());
result.Append("</a>");
                _dataPagingPagingNo1PL1No++;
            }
result.Append("<span class=\"current\">");
result.Append(_dataPaging.PageNo.ToString());
result.Append("</span>");
            _dataPagingPagingNo1PR1No = _dataPaging.PageNo + 1;
            while(_dataPagingPagingNo1PR1No <= _dataPagingPagingNo1EndNo)
            {
result.Append(@"<a href=""");
result.Append(GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString()));
result.Append(@""">");
result.Append(_dataPagingPagingNo1PR1No.ToString());
result.Append("</a>");
                _dataPagingPagingNo1PR1No++;
            }
result.Append(@"
");
            if(_dataPaging.PageCount != _dataPaging.PageNo && _dataPaging.PageCount > 10)
            {
result.Append(@"<a href=""");
result.Append(GetUrl("pageno",_dataPaging.NextPageNo.ToString()));
result.Append(@""">下一页</a><a href=""");
result.Append(GetUrl("pageno",_dataPaging.PageCount.ToString()));
result.Append(@""">尾页</a>");
            }
result.Append(@"
</span >
");
        }
    }
    
    /// <summary>
    /// The channel row used for the channel footer links in the list view. DataRow3 has its own
    /// field for the empty-state view, so Dispose can release each one.
    /// </summary>
    private System.Data.DataRow _dataRow2;
    
    /// <summary>
    /// Writes the preview and visit links for the channel's home page by site mode, then releases
    /// the channel table at once. An unknown channel writes nothing.
    /// </summary>
    private void DataRow2(StringBuilder result)
    {
        _dataRow2 = LordaTor.CMS.BLL.Utility.GetChannel(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid));
        if(_dataRow2 != null)
        {
result.Append(@"
");
            if(_siteMode == 1)
            {
result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=2&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
result.Append(_dataRow2["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataRow2["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
            }
result.Append(@"
");
            if(_siteMode == 2)
            {
result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WEB</a>
访问频道首页:<a href=""");
result.Append(_dataRow2["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>
");
            }
result.Append(@"
");
            if(_siteMode == 3)
            {
result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
result.Append(_dataRow2["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
            }
result.Append(@"
");
            _dataRow2.Table.Dispose();
            _dataRow2 = null;
        }
    }
    
    /// <summary>
    /// The back URL for the new-quote button: _Url, with every filter, URL-encoded.
    /// </summary>
    private String UrlEncode3()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_Url);
        return HttpUtility.UrlEncode(builder.ToString());
    }

    /// <summary>
    /// The time part of the publish form's sign value: the current time in the server culture's
    /// default format, URL-encoded.
    /// </summary>
    private String UrlEncode4()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(System.DateTime.Now.ToString());
        return HttpUtility.UrlEncode(builder.ToString());
    }

    /// <summary>
    /// The same encoding of the search values as HtmlEncode5 to HtmlEncode7, used by the
    /// empty-state search bar. HtmlEncode15 encodes the keyword for the no-match text.
    /// </summary>
    private String HtmlEncode12()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_requestkeyword);
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode13()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_requestmincreatedate);
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode14()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_requestmaxcreatedate);
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    private String HtmlEncode15()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_requestkeyword);
        return HttpUtility.HtmlEncode(builder.ToString());
    }

    /// <summary>
    /// Filled by Control3 and read at the end of DataRow1 to pick an inline note or a dialog. Both
    /// keep their defaults (false and null) when no action ran or a permission check failed.
    /// </summary>
    private System.Data.DataRow _dataRow3;
    private Boolean _actionResult;
    private String _message;
    
    /// <summary>
    /// The empty-state copy of DataRow2, writing the same channel links with its own row field, and
    /// releasing that table at once.
    /// </summary>
    private void DataRow3(StringBuilder result)
    {
        _dataRow3 = LordaTor.CMS.BLL.Utility.GetChannel(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid));
        if(_dataRow3 != null)
        {
result.Append(@"
");
            if(_siteMode == 1)
            {
result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WEB</a>/<a href=""preview.ashx?type=2&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
result.Append(_dataRow3["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataRow3["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
            }
result.Append(@"
");
            if(_siteMode == 2)
            {
result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=false&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WEB</a>
访问频道首页:<a href=""");
result.Append(_dataRow3["Url"].ToString());
result.Append(@""" target=""_blank"">WEB</a>
");
            }
result.Append(@"
");
            if(_siteMode == 3)
            {
result.Append(@"
预览频道首页:<a href=""preview.ashx?type=2&iswap=true&siteid=");
result.Append(QueryStringsiteid);
result.Append(@"&channelid=");
result.Append(QueryStringchannelid);
result.Append(@""" target=""_blank"">WAP</a>
访问频道首页:<a href=""");
result.Append(_dataRow3["WapUrl"].ToString());
result.Append(@""" target=""_blank"">WAP</a>
");
            }
result.Append(@"
");
            _dataRow3.Table.Dispose();
            _dataRow3 = null;
        }
    }
    
    private String UrlEncode5()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(_Url);
        return HttpUtility.UrlEncode(builder.ToString());
    }

    private String UrlEncode6()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(System.DateTime.Now.ToString());
        return HttpUtility.UrlEncode(builder.ToString());
    }

    /// <summary>
    /// Picks one of the quote paging queries. It chooses by type (1 image, 2 media, 3 other,
    /// anything else all), by publish state ("1" passes false, "2" passes true, anything else uses
    /// the overload without that argument), and by scope. Every call passes the keyword, the parsed
    /// minimum date, the maximum date moved to the end of its day, the order, a page size of 10,
    /// and the page number, which defaults to 1 when pageno is absent.
    /// </summary>
    private LordaTor.DataPaging GetData()
    {
        // Parsed from the query, but only the channel-scope queries pass it on. The site-level
        // queries ignore it.
        Boolean isreadchildchannel = false;
        if(QueryStringisreadchildchannel != null)
        {
            isreadchildchannel = LordaTor.Convert.ToBool(QueryStringisreadchildchannel);
        }
        // Site scope. Account 10001 and site managers query the whole site. Other accounts pass
        // the ids of channels where they hold permission code 1, so they see only those channels'
        // quotes.
        if(QueryStringchannelid == null)
        {
            if((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid") == 10001 || LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid")))
            {
                if(QueryStringtype == "1")
                {
                    if(QueryStringpublishstate == "1")
                    {
                        // The maximum date is moved to the last second of its day: a date-only
                        // value D at midnight plus one day minus one second becomes D 23:59:59, so
                        // quotes created any time that day still match. An empty maximum passes
                        // null; the minimum is passed straight through DateTime.Parse.
                        return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
                else if(QueryStringtype == "2")
                {
                    if(QueryStringpublishstate == "1")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
                else if(QueryStringtype == "3")
                {
                    if(QueryStringpublishstate == "1")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
                else
                {
                    if(QueryStringpublishstate == "1")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
            }
            else
            {
                // Fetched once and shared by all twelve restricted calls below. Code 1 is the same
                // code the channel gate in Load checks.
                int[] permissionsChannelIDs = LordaTor.CMS.BLL.Utility.GetPermissionsChannelIDs((int)LordaTor.WebUtility.CurrentContext.GetSession("adminserveraccountid"),int.Parse(QueryStringsiteid),(byte)1);
                if(QueryStringtype == "1")
                {
                    if(QueryStringpublishstate == "1")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
                else if(QueryStringtype == "2")
                {
                    if(QueryStringpublishstate == "1")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
                else if(QueryStringtype == "3")
                {
                    if(QueryStringpublishstate == "1")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
                else
                {
                    if(QueryStringpublishstate == "1")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else if(QueryStringpublishstate == "2")
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                    else
                    {
                        return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),permissionsChannelIDs,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                    }
                }
            }
        }
        else
        {
            // Channel scope. There is no permission filter here, because Load already ended the
            // response for accounts without rights on this channel. isreadchildchannel decides
            // whether quotes from child channels are included.
            if(QueryStringtype == "1")
            {
                if(QueryStringpublishstate == "1")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else if(QueryStringpublishstate == "2")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
            }
            else if(QueryStringtype == "2")
            {
                if(QueryStringpublishstate == "1")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else if(QueryStringpublishstate == "2")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
            }
            else if(QueryStringtype == "3")
            {
                if(QueryStringpublishstate == "1")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else if(QueryStringpublishstate == "2")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
            }
            else
            {
                if(QueryStringpublishstate == "1")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,false,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else if(QueryStringpublishstate == "2")
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
                else
                {
                    return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(QueryStringsiteid),int.Parse(QueryStringchannelid),isreadchildchannel,false,true,true,_requestkeyword,LordaTor.DateTime.Parse(_requestmincreatedate),String.IsNullOrEmpty(_requestmaxcreatedate) ? null : LordaTor.DateTime.Parse(_requestmaxcreatedate).AddDays(1).AddSeconds(-1),QueryStringorder,10,QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno));
                }
            }
        }
    }
}

}
