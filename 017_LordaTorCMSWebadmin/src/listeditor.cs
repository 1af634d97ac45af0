/*
 * Builds, as one HTML string, an admin page that lists the editor accounts of one site, with
 * sorting, keyword search and paging, and lets the administrator add, edit, open, close, reset or
 * delete those accounts. A caller fills the public QueryString and Form fields, then calls
 * GenerateActivePage or GenerateStaticPage, and both of them run Load. Load stores site and tab
 * choices in the "site" cookie and caches server settings from application.config at application
 * level. It restores the admin session through a relogin request, enforces the single permitted
 * account, runs any requested action, and then renders the header, grid, pager and account form
 * into Result. GetUrl and GetBaseUrl rebuild links from the current request values with one
 * parameter replaced, either as query strings or as flat file names in static mode.
 */
namespace LordaTor.CMS.Web.admin {
  using System;
  using System.Data;
  using System.Text;
  using System.Web;
  using System.Xml;
  using LordaTor.IOUtility;
  using LordaTor.NetUtility;
  using LordaTor.WebUtility;
  using Convert = System.Convert;

  /// <summary>
  /// Request inputs arrive through public fields that must be set before a Generate call, and
  /// output collects in Result. IDisposable is implemented because the instance can hold DataTables
  /// and a paging object from the data layer while it renders.
  /// </summary>
  public class listeditor : IDisposable {
    /// <summary>
    /// Raw query-string values. Null means the parameter was absent, and that null test decides
    /// throughout whether a parameter is carried into generated links.
    /// </summary>
    public string QueryStringid;
    public string QueryString_tab;
    public string QueryStringsiteid;
    public string QueryStringchannelid;
    /// <summary>
    /// A second channel key. When both this and QueryStringchannelid are given, Control1 writes
    /// this one to the cookie last, so it wins.
    /// </summary>
    public string QueryString_channelid;
    /// <summary>
    /// Selects the operation that Control3 runs. Values it does not list do nothing.
    /// </summary>
    public string QueryString_action;
    public string QueryStringorder;
    public string QueryStringisopened;
    /// <summary>
    /// Page number as text. GetData parses it with int.Parse, so a non-numeric value throws there.
    /// </summary>
    public string QueryStringpageno;
    public string QueryStringkeyword;
    /// <summary>
    /// Form arrays hold every posted value for a field. Load and Control3 join them with commas, so
    /// two posted "keyword" inputs "a" and "b" become "a,b".
    /// </summary>
    public string[] Formfullname;
    public string[] Formemail;
    public string[] Formkeyword;
    public string[] Formpageno;
    /// <summary>
    /// Output buffer returned by both Generate methods. The capacity argument only presizes it.
    /// </summary>
    public System.Text.StringBuilder Result = new System.Text.StringBuilder(20907);
    /// <summary>
    /// Merged keyword and page number: Load assigns the query value first and the posted value
    /// second, so a posted value overrides the query string.
    /// </summary>
    private string _requestkeyword;
    private string _requestpageno;
    private string _applicationPath;
    private string _physicalApplicationPath;
    private string _directoryPath;
    /// <summary>
    /// True only during GenerateStaticPage, and it switches GetUrl from query strings to file
    /// names.
    /// </summary>
    private bool _isStaticMode;
    /// <summary>
    /// Set when the caller gave a base file name. GetUrl then encodes only the page number into
    /// file names.
    /// </summary>
    private bool _hasBaseFileName;
    private string _generateBaseFileName;
    private string _generateFileExtension;
    /// <summary>
    /// One page of account rows plus paging counters, filled by GetData inside DataPaging.
    /// </summary>
    public LordaTor.DataPaging _dataPaging;
    /// <summary>
    /// Sort text in the form "Column [asc|desc]". The lowercased column name and the direction flag
    /// are parsed from its first comma-separated part.
    /// </summary>
    private string _dataPagingOrder;
    private string _dataPagingOrderColumnName;
    private bool _dataPagingOrderIsAsc;
    /// <summary>
    /// Link prefixes computed once per Load. __actionUrl and _idUrl end with the key name, so
    /// callers append "=value". _Url keeps every current parameter.
    /// </summary>
    private string __actionUrl;
    private string _idUrl;
    private string _Url;
    private System.Data.DataRow _dataRow1;
    /// <summary>
    /// Index into the current page's rows, shared by DataPaging and both row renderers and advanced
    /// after each row is written.
    /// </summary>
    private int _dataPagingRows1RowIndex;
    /// <summary>
    /// Each _chooseNIsBreak flag makes a group of branches first-match-wins: the branch that writes
    /// output sets it, so later branches in the same group are skipped.
    /// </summary>
    private bool _choose1IsBreak;
    private bool _choose2IsBreak;
    /// <summary>
    /// Holders for converted date values, one per formatting branch, reused from row to row.
    /// </summary>
    private LordaTor.DateTime _dateFormat1;
    private LordaTor.DateTime _dateFormat2;
    private LordaTor.DateTime _dateFormat3;
    private bool _choose3IsBreak;
    private LordaTor.DateTime _dateFormat4;
    private LordaTor.DateTime _dateFormat5;
    private LordaTor.DateTime _dateFormat6;
    private bool _choose4IsBreak;
    private bool _choose5IsBreak;
    private LordaTor.DateTime _dateFormat7;
    private LordaTor.DateTime _dateFormat8;
    private LordaTor.DateTime _dateFormat9;
    private bool _choose6IsBreak;
    private LordaTor.DateTime _dateFormat10;
    private LordaTor.DateTime _dateFormat11;
    private LordaTor.DateTime _dateFormat12;
    /// <summary>
    /// Pager window bounds, and the loop counters for page links before and after the current page.
    /// </summary>
    private int _dataPagingPagingNo1BeginNo;
    private int _dataPagingPagingNo1EndNo;
    private int _dataPagingPagingNo1PL1No;
    private int _dataPagingPagingNo1PR1No;
    private System.Data.DataRow _dataRow2;
    /// <summary>
    /// Outcome of the action run by Control3. Load shows a successful message inline and a failed
    /// one in a dialog script.
    /// </summary>
    private bool _actionResult;
    private string _message;

    /// <summary>
    /// Stores paths only. directoryPath prefixes listeditor.ashx in GetBaseUrl,
    /// physicalApplicationPath locates application.config and is passed to some actions, and
    /// applicationPath is appended to request-derived URLs in Control1.
    /// </summary>
    public listeditor(string applicationPath, string physicalApplicationPath, string directoryPath) {
      _applicationPath = applicationPath;
      _physicalApplicationPath = physicalApplicationPath;
      _directoryPath = directoryPath;
    }

    /// <summary>
    /// Runs the same release steps as Dispose when the object is collected without an explicit
    /// Dispose call.
    /// </summary>
    ~listeditor() {
      this.Dispose(false);
    }

    /// <summary>
    /// Releases the DataTable behind any held row and the paging object, then nulls each reference
    /// so a repeated call finds nothing left to release. isDisposing is not consulted, so the
    /// finalizer and Dispose() perform identical steps.
    /// </summary>
    protected virtual void Dispose(bool isDisposing) {
      if (_dataRow1 != null) {
        // Disposing the row's Table releases the whole result set that the row came from.
        _dataRow1.Table.Dispose();
        _dataRow1 = null;
      }
      if (_dataPaging != null) {
        _dataPaging.Dispose();
        _dataPaging = null;
      }
      if (_dataRow2 != null) {
        _dataRow2.Table.Dispose();
        _dataRow2 = null;
      }
    }

    public void Dispose() {
      this.Dispose(true);
      // Cleanup has already run, so the finalizer is suppressed.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Renders for a live request: GetUrl produces relative query-string links.
    /// </summary>
    public System.Text.StringBuilder GenerateActivePage() {
      _isStaticMode = false;
      Load();
      return Result;
    }

    /// <summary>
    /// Renders for file output. Static mode makes GetUrl build file names, and fileName receives
    /// this page's own name. A null baseFileName falls back to "listeditor" and turns on the branch
    /// that writes every parameter into the name. Example: no base name, siteid "5", pageno "2",
    /// extension ".html" gives "listeditorsiteid5pageno2.html".
    /// </summary>
    public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension) {
      _isStaticMode = true;
      if (baseFileName != null) {
        _hasBaseFileName = true;
        _generateBaseFileName = baseFileName;
      }
      else {
        _hasBaseFileName = false;
        _generateBaseFileName = "listeditor";
      }
      _generateFileExtension = extension;
      Load();
      // Computed after Load so that the merged keyword and page values are already set when GetUrl
      // reads them.
      fileName = GetUrl(null, null);
      return Result;
    }

    /// <summary>
    /// The order of steps matters. The request values are merged first because GetBaseUrl reads
    /// them. Control1 must cache the server URLs and keys before Control2 uses them to relogin. The
    /// permission check follows Control2 because it reads the session value Control2 may set.
    /// Control3 runs the action before DataRow1 queries the data, so the grid reflects the change.
    /// </summary>
    private void Load() {
      if (QueryStringkeyword != null) {
        _requestkeyword = QueryStringkeyword;
      }
      // The posted keyword replaces the query keyword, and several posted values are joined with
      // commas.
      if (Formkeyword != null) {
        _requestkeyword = string.Join(",", Formkeyword);
      }
      if (QueryStringpageno != null) {
        _requestpageno = QueryStringpageno;
      }
      if (Formpageno != null) {
        _requestpageno = string.Join(",", Formpageno);
      }
      // For example, siteid "5" with id "7" and an empty directoryPath gives _Url
      // "listeditor.ashx?id=7&siteid=5&" and _idUrl "listeditor.ashx?siteid=5&id".
      _Url = GetBaseUrl(null);
      _idUrl = GetBaseUrl("id") + "id";
      __actionUrl = GetBaseUrl("_action") + "_action";
      StringBuilder result = Result;
      // Clears output from any earlier call on this instance, so a second generation does not
      // append to old HTML.
      if (result.Length > 0) {
        result.Remove(0, result.Length);
      }
      // Records the requested site as the current one. The incoming "site" cookie is reused, so
      // its other subkeys, such as per-site channels and the tab, are kept. The cookie is scoped
      // to the application path and lasts 100 days.
      if ((QueryStringsiteid != null) && (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)) {
        HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
        if (cookie == null) {
          cookie = new HttpCookie("site");
        }
        cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
        cookie.Expires = System.DateTime.Now.AddDays(100d);
        cookie["id"] = QueryStringsiteid;
        System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
      }
      result.Append("\r\n");
      // Without a _tab parameter, the browser is sent to the tab last recorded in the cookie: "1",
      // "2" and "3" go to updatesite, updatesitetemplate and listmanager. Any other value, or no
      // value, stays on this page. Response.Redirect ends the response by default, so the steps
      // below do not run after a redirect.
      if (QueryString_tab == null) {
        if (CurrentContext.GetCookie("site", "updatesitetab") == "1") {
          System.Web.HttpContext.Current.Response.Redirect("updatesite.ashx?id=" + QueryStringsiteid);
        }
        else if (CurrentContext.GetCookie("site", "updatesitetab") == "2") {
          System.Web.HttpContext.Current.Response.Redirect("updatesitetemplate.ashx?id=" + QueryStringsiteid);
        }
        else if (CurrentContext.GetCookie("site", "updatesitetab") == "3") {
          System.Web.HttpContext.Current.Response.Redirect("listmanager.ashx?siteid=" + QueryStringsiteid);
        }
      }
      else {
        // With _tab present, that tab is saved in the same cookie for the next visit that arrives
        // without it.
        HttpCookie obj = System.Web.HttpContext.Current.Request.Cookies["site"];
        if (obj == null) {
          obj = new HttpCookie("site");
        }
        obj.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
        obj.Expires = System.DateTime.Now.AddDays(100d);
        obj["updatesitetab"] = QueryString_tab;
        System.Web.HttpContext.Current.Response.Cookies.Add(obj);
      }
      result.Append("\r\n");
      Control1(result);
      result.Append("\r\n");
      Control2(result);
      result.Append("\r\n");
      // Only session account 10001 may use this page. Any other account gets a notice and
      // Response.End stops the request. The cast needs the session value to be an int, which is
      // the type Control2 stores.
      if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001) {
        result.Append("\r\n没有权限\r\n");
        System.Web.HttpContext.Current.Response.End();
        result.Append("\r\n");
      }
      result.Append("\r\n");
      // The action runs before any listing is rendered, so added, changed or deleted accounts
      // appear in this response.
      Control3(result);
      // Markup starts only after the cookie, redirect, session, permission and action steps, any
      // of which can end the response first.
      result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/account.js\"></script>\r\n</head>\r\n<body>\r\n");
      DataRow1(result);
      result.Append("\r\n\r\n<div id=\"message\">\r\n");
      // A successful action's message appears inside the message div, with CRLF line breaks turned
      // into br tags. With no action, _message stays null and neither message block is written.
      if (_actionResult && (!string.IsNullOrEmpty(_message))) {
        result.Append("\r\n提示:");
        result.Append(_message.Replace("\r\n", "<br/>"));
        result.Append("\r\n");
      }
      result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
      // A failed action with a message is shown through a client-side ShowMessageDialog call
      // placed after the closing html tag.
      if ((!_actionResult) && (!string.IsNullOrEmpty(_message))) {
        result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
        result.Append(_message.Replace("\r\n", "<br/>"));
        result.Append("\");</script>\r\n");
      }
      result.Append("\r\n");
    }

    /// <summary>
    /// Builds "listeditor.ashx?" with every present request parameter except key, always in the
    /// order id, siteid, channelid, order, isopened, keyword, pageno. It ends with "&amp;" when at
    /// least one parameter was added, so callers can append another pair, and with no parameters it
    /// ends at "?". Example: key null, siteid "5", keyword "a b" gives
    /// "listeditor.ashx?siteid=5&amp;keyword=a+b&amp;".
    /// </summary>
    private string GetBaseUrl(string key) {
      string url = _directoryPath + "listeditor.ashx?";
      bool urlIsFirst = true;
      // urlIsFirst chooses between a bare "name=" for the first pair and "&name=" for later ones.
      if ((key != "id") && (QueryStringid != null)) {
        urlIsFirst = false;
        url += "id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
      }
      // siteid is appended as given. The other values pass through HttpUtility.UrlEncode.
      if ((key != "siteid") && (QueryStringsiteid != null)) {
        if (urlIsFirst) {
          urlIsFirst = false;
          url += "siteid=" + QueryStringsiteid;
        }
        else {
          url += "&siteid=" + QueryStringsiteid;
        }
      }
      if ((key != "channelid") && (QueryStringchannelid != null)) {
        if (urlIsFirst) {
          urlIsFirst = false;
          url += "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
        }
        else {
          url += "&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
        }
      }
      if ((key != "order") && (QueryStringorder != null)) {
        if (urlIsFirst) {
          urlIsFirst = false;
          url += "order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
        }
        else {
          url += "&order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
        }
      }
      if ((key != "isopened") && (QueryStringisopened != null)) {
        if (urlIsFirst) {
          urlIsFirst = false;
          url += "isopened=" + System.Web.HttpUtility.UrlEncode(QueryStringisopened);
        }
        else {
          url += "&isopened=" + System.Web.HttpUtility.UrlEncode(QueryStringisopened);
        }
      }
      // keyword and pageno use the merged request values, so posted values are carried into links.
      if ((key != "keyword") && (_requestkeyword != null)) {
        if (urlIsFirst) {
          urlIsFirst = false;
          url += "keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
        }
        else {
          url += "&keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
        }
      }
      if ((key != "pageno") && (_requestpageno != null)) {
        if (urlIsFirst) {
          urlIsFirst = false;
          url += "pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
        }
        else {
          url += "&pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
        }
      }
      // The trailing "&" is added only when some pair was written, which keeps "listeditor.ashx?"
      // valid when the caller appends "id".
      if (!urlIsFirst) {
        url += "&";
      }
      return url;
    }

    /// <summary>
    /// Returns a link to this page with parameter key set to value and all other current parameters
    /// kept. A null value drops key, and a null key means the current page itself. Static mode
    /// yields a file name. Otherwise the result is a relative query string starting with "?".
    /// </summary>
    private string GetUrl(string key, string value) {
      if (_isStaticMode) {
        string url = _generateBaseFileName;
        // With a caller-supplied base name, only the page number goes into the name and every
        // other parameter is dropped. Page "1" adds nothing, so the first page shares the bare
        // base name.
        if (_hasBaseFileName) {
          if (key == "pageno") {
            if ((value != null) && (value != "1")) {
              // A base that is empty or ends in "/" names a directory, so "index" is inserted
              // first. Example: base "list/", page "3", extension ".html" gives
              // "list/indexpageno3" here and "list/indexpageno3.html" after the branch below.
              if ((_generateBaseFileName == "") || (_generateBaseFileName[_generateBaseFileName.Length - 1] == '/')) {
                url += "index";
              }
              url += "pageno" + value;
            }
          }
          else if ((!string.IsNullOrEmpty(QueryStringpageno)) && (QueryStringpageno != "1")) {
            if ((_generateBaseFileName == "") || (_generateBaseFileName[_generateBaseFileName.Length - 1] == '/')) {
              url += "index";
            }
            url += "pageno" + QueryStringpageno;
          }
          // The page's own name always gets the extension, with "index" added for a directory
          // base. Example: base "list/" on page 1 gives "list/index.html".
          if (key == null) {
            if ((url == "") || (url[url.Length - 1] == '/')) {
              url += "index";
            }
            url += _generateFileExtension;
          }
          else if (value == null) {
            if ((url == "") || (url[url.Length - 1] == '/')) {
              url += "index";
            }
          }
          else if (url == "") {
            url = ".";
          }
          else if (url[url.Length - 1] != '/') {
            url += _generateFileExtension;
          }
        }
        else {
          // Without a base name, every parameter is appended as its name followed directly by its
          // value, with no separator, in the same order as the query form. Example: siteid "5",
          // keyword "ab" gives "listeditorsiteid5keywordab".
          if (key == "id") {
            if (value != null) {
              url += "id" + value;
            }
          }
          else if (!string.IsNullOrEmpty(QueryStringid)) {
            url += "id" + QueryStringid;
          }
          if (key == "siteid") {
            if (value != null) {
              url += "siteid" + value;
            }
          }
          else if (!string.IsNullOrEmpty(QueryStringsiteid)) {
            url += "siteid" + QueryStringsiteid;
          }
          if (key == "channelid") {
            if (value != null) {
              url += "channelid" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
          else if (!string.IsNullOrEmpty(QueryStringchannelid)) {
            url += "channelid" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
          }
          if (key == "order") {
            if (value != null) {
              url += "order" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
          else if (!string.IsNullOrEmpty(QueryStringorder)) {
            url += "order" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
          }
          if (key == "isopened") {
            if (value != null) {
              url += "isopened" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
          else if (!string.IsNullOrEmpty(QueryStringisopened)) {
            url += "isopened" + System.Web.HttpUtility.UrlEncode(QueryStringisopened);
          }
          if (key == "keyword") {
            if (value != null) {
              url += "keyword" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
          else if (!string.IsNullOrEmpty(_requestkeyword)) {
            url += "keyword" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
          }
          // Page "1" is omitted here too, so page 1 of a listing maps to the name without a page
          // suffix.
          if (key == "pageno") {
            if ((value != null) && (value != "1")) {
              url += "pageno" + value;
            }
          }
          else if ((!string.IsNullOrEmpty(_requestpageno)) && (_requestpageno != "1")) {
            url += "pageno" + _requestpageno;
          }
          // The extension is added for the page itself or when a value is set. Dropping a
          // parameter leaves the name without one.
          if ((key == null) || (value != null)) {
            url += _generateFileExtension;
          }
        }
        return url;
      }
      else {
        // Starts with "?" so the link is relative to the current page, and with no parameters the
        // result is just "?". Replacement values for id, siteid and pageno are written unencoded,
        // and the other values are URL-encoded. Example: siteid "5", pageno "2", GetUrl("order",
        // "ID desc") gives "?siteid=5&order=ID+desc&pageno=2".
        string url = "?";
        bool urlIsFirst = true;
        // When key matches, the passed value replaces the request value, and a null value omits
        // the pair entirely.
        if (key == "id") {
          if (value != null) {
            urlIsFirst = false;
            url += "id=" + value;
          }
        }
        else if (QueryStringid != null) {
          urlIsFirst = false;
          url += "id=" + System.Web.HttpUtility.UrlEncode(QueryStringid);
        }
        if (key == "siteid") {
          if (value != null) {
            if (urlIsFirst) {
              urlIsFirst = false;
              url += "siteid=" + value;
            }
            else {
              url += "&siteid=" + value;
            }
          }
        }
        else if (QueryStringsiteid != null) {
          if (urlIsFirst) {
            urlIsFirst = false;
            url += "siteid=" + QueryStringsiteid;
          }
          else {
            url += "&siteid=" + QueryStringsiteid;
          }
        }
        if (key == "channelid") {
          if (value != null) {
            if (urlIsFirst) {
              urlIsFirst = false;
              url += "channelid=" + System.Web.HttpUtility.UrlEncode(value);
            }
            else {
              url += "&channelid=" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
        }
        else if (QueryStringchannelid != null) {
          if (urlIsFirst) {
            urlIsFirst = false;
            url += "channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
          }
          else {
            url += "&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
          }
        }
        if (key == "order") {
          if (value != null) {
            if (urlIsFirst) {
              urlIsFirst = false;
              url += "order=" + System.Web.HttpUtility.UrlEncode(value);
            }
            else {
              url += "&order=" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
        }
        else if (QueryStringorder != null) {
          if (urlIsFirst) {
            urlIsFirst = false;
            url += "order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
          }
          else {
            url += "&order=" + System.Web.HttpUtility.UrlEncode(QueryStringorder);
          }
        }
        if (key == "isopened") {
          if (value != null) {
            if (urlIsFirst) {
              urlIsFirst = false;
              url += "isopened=" + System.Web.HttpUtility.UrlEncode(value);
            }
            else {
              url += "&isopened=" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
        }
        else if (QueryStringisopened != null) {
          if (urlIsFirst) {
            urlIsFirst = false;
            url += "isopened=" + System.Web.HttpUtility.UrlEncode(QueryStringisopened);
          }
          else {
            url += "&isopened=" + System.Web.HttpUtility.UrlEncode(QueryStringisopened);
          }
        }
        if (key == "keyword") {
          if (value != null) {
            if (urlIsFirst) {
              urlIsFirst = false;
              url += "keyword=" + System.Web.HttpUtility.UrlEncode(value);
            }
            else {
              url += "&keyword=" + System.Web.HttpUtility.UrlEncode(value);
            }
          }
        }
        else if (_requestkeyword != null) {
          if (urlIsFirst) {
            urlIsFirst = false;
            url += "keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
          }
          else {
            url += "&keyword=" + System.Web.HttpUtility.UrlEncode(_requestkeyword);
          }
        }
        if (key == "pageno") {
          if (value != null) {
            if (urlIsFirst) {
              urlIsFirst = false;
              url += "pageno=" + value;
            }
            else {
              url += "&pageno=" + value;
            }
          }
        }
        else if (_requestpageno != null) {
          if (urlIsFirst) {
            urlIsFirst = false;
            url += "pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
          }
          else {
            url += "&pageno=" + System.Web.HttpUtility.UrlEncode(_requestpageno);
          }
        }
        return url;
      }
    }

    /// <summary>
    /// Caches application-wide settings once per application, then syncs the site cookie. The
    /// settings are the admin and user server URLs, keys, vectors and next-client URLs from
    /// application.config, plus the CMS root and this admin folder URL. The cmsadminurl entry is
    /// set last and guards the block, so the config file is read only until that entry exists.
    /// </summary>
    private void Control1(System.Text.StringBuilder result) {
      if (CurrentContext.GetApplication("cmsadminurl") == null) {
        string applicationUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
        if (applicationUrl.IndexOf('?') > -1) {
          applicationUrl = applicationUrl.Substring(0, applicationUrl.IndexOf('?'));
        }
        applicationUrl = applicationUrl.Substring(0, applicationUrl.LastIndexOf('/') + 1);
        // The config needs an adminserver and a userserver element with serverurl, key, vector and
        // nextclienturl attributes. If one is missing, the lookups below throw.
        XmlDocument config = ConfigFile.Read(_physicalApplicationPath + "application.config");
        if (CurrentContext.GetApplication("adminservernextclienturl") == null) {
          if (CurrentContext.GetApplication("adminserverurl") == null) {
            string url = config.GetElementsByTagName("adminserver")[0].Attributes["serverurl"].Value;
            if (url == "") {
              url = applicationUrl + _applicationPath;
            }
            else if (url[0] == '/') {
              string hostPart = applicationUrl.Substring(applicationUrl.IndexOf("://") + 3);
              url = applicationUrl.Substring(0, applicationUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
            }
            else if (url.IndexOf(":") < 0) {
              url = applicationUrl + _applicationPath + url;
            }
            System.Web.HttpContext.Current.Application["adminserverurl"] = url;
            // The key and vector are cached next to the URL because Control2 passes them to the
            // AES helpers for the account cookie.
            System.Web.HttpContext.Current.Application["adminserverkey"] = config.GetElementsByTagName("adminserver")[0].Attributes["key"].Value;
            System.Web.HttpContext.Current.Application["adminservervector"] = config.GetElementsByTagName("adminserver")[0].Attributes["vector"].Value;
          }
          // nextclienturl is cached even when the server URL was already present, so each entry is
          // filled independently.
          System.Web.HttpContext.Current.Application["adminservernextclienturl"] = config.GetElementsByTagName("adminserver")[0].Attributes["nextclienturl"].Value;
        }
        // Resolves the user server by the same rules as the admin server above.
        if (CurrentContext.GetApplication("userservernextclienturl") == null) {
          if (CurrentContext.GetApplication("userserverurl") == null) {
            string url = config.GetElementsByTagName("userserver")[0].Attributes["serverurl"].Value;
            if (url == "") {
              url = applicationUrl + _applicationPath;
            }
            else if (url[0] == '/') {
              string hostPart = applicationUrl.Substring(applicationUrl.IndexOf("://") + 3);
              url = applicationUrl.Substring(0, applicationUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + url;
            }
            else if (url.IndexOf(":") < 0) {
              url = applicationUrl + _applicationPath + url;
            }
            System.Web.HttpContext.Current.Application["userserverurl"] = url;
            System.Web.HttpContext.Current.Application["userserverkey"] = config.GetElementsByTagName("userserver")[0].Attributes["key"].Value;
            System.Web.HttpContext.Current.Application["userservervector"] = config.GetElementsByTagName("userserver")[0].Attributes["vector"].Value;
          }
          System.Web.HttpContext.Current.Application["userservernextclienturl"] = config.GetElementsByTagName("userserver")[0].Attributes["nextclienturl"].Value;
        }
        // The CMS root is applicationUrl plus the application path, unless it is already cached.
        if (CurrentContext.GetApplication("cmsurl") == null) {
          System.Web.HttpContext.Current.Application["cmsurl"] = applicationUrl + _applicationPath;
        }
        // Set last, so a config read that throws leaves the entry empty and the block is retried
        // on the next request.
        System.Web.HttpContext.Current.Application["cmsadminurl"] = applicationUrl;
      }
      result.Append("\r\n");
      if (QueryStringsiteid != null) {
        // Rewrites the cookie when the site differs from the stored one, or when a given channelid
        // or _channelid differs from the channel stored under this site. Channels are kept per
        // site, with the site id string used as the cookie subkey.
        if (((QueryStringsiteid != CurrentContext.GetCookie("site", "id")) || ((QueryStringchannelid != null) && (QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)))) || ((QueryString_channelid != null) && (QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid)))) {
          HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
          if (cookie == null) {
            cookie = new HttpCookie("site");
          }
          cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
          cookie.Expires = System.DateTime.Now.AddDays(100d);
          if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid) {
            cookie["id"] = QueryStringsiteid;
          }
          if ((QueryStringchannelid != null)) {
            cookie[QueryStringsiteid] = QueryStringchannelid;
          }
          // Written after channelid, so _channelid wins when both are present.
          if ((QueryString_channelid != null)) {
            cookie[QueryStringsiteid] = QueryString_channelid;
          }
          System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
        }
      }
    }

    /// <summary>
    /// Ensures an admin session. If the session has no account id and the account cookie exists,
    /// the cookie is decrypted, re-encrypted with the current time appended, and sent to the admin
    /// server's relogin action. A non-empty reply fills the session. An empty reply or any
    /// exception clears the cookie and sends the top window to the admin login page. A missing
    /// cookie goes straight to the login page.
    /// </summary>
    private void Control2(System.Text.StringBuilder result) {
      if (CurrentContext.GetSession("adminserveraccountid") == null) {
        if (CurrentContext.GetCookie("adminserveraccount", "data") != null) {
          try {
            string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
            // Appending the current time changes the encrypted parameter on every call.
            string param = LordaTor.Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
            string loginResult = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + param, 10000, System.Text.Encoding.UTF8);
            if (loginResult != "") {
              // The reply is split on commas with empty parts dropped: "123,Name" stores 123 as an
              // int and "Name" as the full name. A reply whose first part is not numeric, or that
              // has no second part, throws and lands in the catch.
              System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(loginResult.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)[0]);
              System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = loginResult.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)[1];
            }
            else {
              // Remove only drops a cookie already queued in this response. The new empty cookie
              // with the same name, path "/" and matching domain replaces the browser's copy.
              System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
              string[] domain = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
              HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
              // For DNS host names the domain is the last two labels with a leading dot, so
              // "x.y.z" gives ".y.z". IP addresses and single-label hosts get an empty domain.
              adminserveraccountCookie.Domain = ((System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (domain.Length > 1)) ? "." + domain[domain.Length - 2] + "." + domain[domain.Length - 1] : "";
              adminserveraccountCookie.Path = "/";
              adminserveraccountCookie.Expires = System.DateTime.Now.AddDays(1d);
              adminserveraccountCookie.HttpOnly = true;
              System.Web.HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
              // A script sets top.location, so the outermost window navigates, with a back URL to
              // the admin index. Response.End then stops the request.
              System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
              System.Web.HttpContext.Current.Response.End();
            }
          }
          catch {
            System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
            string[] domain = System.Web.HttpContext.Current.Request.Url.Host.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
            HttpCookie adminserveraccountCookie = new HttpCookie("adminserveraccount");
            adminserveraccountCookie.Domain = ((System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) && (domain.Length > 1)) ? "." + domain[domain.Length - 2] + "." + domain[domain.Length - 1] : "";
            adminserveraccountCookie.Path = "/";
            adminserveraccountCookie.Expires = System.DateTime.Now.AddDays(1d);
            adminserveraccountCookie.HttpOnly = true;
            System.Web.HttpContext.Current.Response.Cookies.Add(adminserveraccountCookie);
            System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
            System.Web.HttpContext.Current.Response.End();
          }
        }
        else {
          System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
          System.Web.HttpContext.Current.Response.End();
        }
      }
    }

    /// <summary>
    /// Dispatches the _action parameter to the business layer, recording success in _actionResult
    /// and the text in _message for Load. addeditor and updateaccount take the joined posted
    /// fullname and email. The other four actions also require the "token" query value to match the
    /// session token "listeditortoken", which the grid embeds in their links. On a mismatch nothing
    /// runs and _actionResult stays false.
    /// </summary>
    private void Control3(System.Text.StringBuilder result) {
      result.Append("\r\n");
      if (QueryString_action != null) {
        switch (QueryString_action) {
          case "addeditor":
            // Creates an editor on the site from siteid. int.Parse throws if siteid is missing or
            // not numeric.
            _actionResult = CMS.BLL.Action.AddEditor(ref _message, _physicalApplicationPath, int.Parse(QueryStringsiteid), LordaTor.Text.Join(Formfullname, ","), LordaTor.Text.Join(Formemail, ","));
            break;
          case "updateaccount":
            // Updates the account named by id. DataRow2 builds the form that posts here and keeps
            // id in its action URL.
            _actionResult = AdminServer.BLL.Action.UpdateAccount(ref _message, int.Parse(QueryStringid), LordaTor.Text.Join(Formfullname, ","), LordaTor.Text.Join(Formemail, ","));
            break;
          case "openaccount":
            // GET links from the grid carry the token. A request without a matching token is
            // ignored.
            if (System.Web.HttpContext.Current.Request.QueryString["token"] == CurrentContext.GetSessionToken("listeditortoken")) {
              _actionResult = AdminServer.BLL.Action.OpenAccount(ref _message, int.Parse(QueryStringid));
            }
            break;
          case "closeaccount":
            if (System.Web.HttpContext.Current.Request.QueryString["token"] == CurrentContext.GetSessionToken("listeditortoken")) {
              _actionResult = AdminServer.BLL.Action.CloseAccount(ref _message, int.Parse(QueryStringid));
            }
            break;
          case "resetloginpassword":
            if (System.Web.HttpContext.Current.Request.QueryString["token"] == CurrentContext.GetSessionToken("listeditortoken")) {
              _actionResult = AdminServer.BLL.Action.ResetLoginPassword(ref _message, _physicalApplicationPath, int.Parse(QueryStringid));
            }
            break;
          case "deleteeditor":
            if (System.Web.HttpContext.Current.Request.QueryString["token"] == CurrentContext.GetSessionToken("listeditortoken")) {
              // Deletion needs both the site and the account id, because it works on the site's
              // editor list.
              _actionResult = CMS.BLL.Action.DeleteEditor(ref _message, int.Parse(QueryStringsiteid), int.Parse(QueryStringid));
            }
            break;
        }
      }
    }

    /// <summary>
    /// Loads the site row for siteid. If the row exists, this renders the heading, the tab links,
    /// the paged grid and then the add form or the edit form. If no row is returned, nothing is
    /// written. The row's table is released here once rendering is done, instead of waiting for
    /// Dispose.
    /// </summary>
    private void DataRow1(System.Text.StringBuilder result) {
      _dataRow1 = CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
      if (_dataRow1 != null) {
        result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\">\r\n<h2>\r\n");
        // Without a keyword, the heading is the site name. With a keyword, it links back to
        // listmanager for the site, followed by a search-result label.
        if (string.IsNullOrEmpty(_requestkeyword)) {
          result.Append(HtmlEncode1());
        }
        result.Append("\r\n");
        if (!string.IsNullOrEmpty(_requestkeyword)) {
          result.Append("<a href=\"listmanager.ashx?siteid=");
          result.Append(QueryStringsiteid);
          result.Append("\" target=\"_self\">");
          result.Append(HtmlEncode2());
          result.Append("</a>&gt;&gt;搜索结果");
        }
        result.Append("\r\n</h2>\r\n</td>\r\n<td align=\"right\"><label>显示:</label><a href=\"updatesite.ashx?_tab=1&id=");
        // The tab links carry _tab, so the target pages record the tab in the cookie in the same
        // way Load does here.
        result.Append(_dataRow1["ID"].ToString());
        result.Append("\" target=\"_self\">基本信息</a>/<a href=\"updatesitetemplate.ashx?_tab=2&id=");
        result.Append(_dataRow1["ID"].ToString());
        result.Append("\" target=\"_self\">模板绑定</a>/<a href=\"listmanager.ashx?_tab=3&siteid=");
        result.Append(_dataRow1["ID"].ToString());
        result.Append("\" target=\"_self\">管理员设置</a>/<b>编辑人员设置</b></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<div class=\"datagrid\">\r\n");
        DataPaging(result);
        result.Append("\r\n</div>\r\n<hr/>\r\n\r\n");
        // Without id, the add form posts to this page with siteid, _action=addeditor and pageno=0.
        // CheckAccount on the client runs before submit.
        if (QueryStringid == null) {
          result.Append("\r\n<form name=\"account\" method=\"post\" action=\"?siteid=");
          result.Append(QueryStringsiteid);
          result.Append("&_action=addeditor&pageno=0\" onsubmit=\"return CheckAccount();\">\r\n<table>\r\n<tr><td width=\"50\">姓名:</td><td><input type=\"text\" name=\"fullname\" maxlength=\"50\" class=\"textbox\"/></td></tr>\r\n<tr><td>邮箱:</td><td><input type=\"text\" name=\"email\" maxlength=\"50\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">创建</button></td></tr>\r\n</table>\r\n</form>\r\n");
        }
        result.Append("\r\n\r\n");
        // With id, DataRow2 decides between the edit form and the add form.
        if (QueryStringid != null) {
          result.Append("\r\n");
          DataRow2(result);
          result.Append("\r\n");
        }
        result.Append("\r\n\r\n");
        _dataRow1.Table.Dispose();
        _dataRow1 = null;
      }
    }

    /// <summary>
    /// Returns the site's FullName HTML-encoded. It reads _dataRow1, so it works only while
    /// DataRow1 holds the row.
    /// </summary>
    private string HtmlEncode1() {
      System.Text.StringBuilder result = new System.Text.StringBuilder();
      result.Append(_dataRow1["FullName"].ToString());
      return System.Web.HttpUtility.HtmlEncode(result.ToString());
    }
    /// <summary>
    /// Identical to HtmlEncode1, used in the keyword heading link.
    /// </summary>
    private string HtmlEncode2() {
      System.Text.StringBuilder result = new System.Text.StringBuilder();
      result.Append(_dataRow1["FullName"].ToString());
      return System.Web.HttpUtility.HtmlEncode(result.ToString());
    }
    /// <summary>
    /// Fetches one page of editor accounts and works out the sort column and direction. It then
    /// renders either the search bar, sortable header, rows and pager, or an empty-state message
    /// that keeps the search bar when a keyword is active. The default order is "CreateDate asc",
    /// and a given order is URL-decoded before it is parsed.
    /// </summary>
    private void DataPaging(System.Text.StringBuilder result) {
      _dataPaging = GetData();
      _dataPagingOrder = "CreateDate asc";
      if (QueryStringorder != null) {
        _dataPagingOrder = QueryStringorder.ToString();
        _dataPagingOrder = System.Web.HttpUtility.UrlDecode(_dataPagingOrder);
      }
      if (!string.IsNullOrEmpty(_dataPagingOrder)) {
        // Only the first comma part is parsed, and its first word is the column. Direction is
        // ascending unless a second word other than "asc" follows. Example: "Email desc,ID" gives
        // column "email", descending.
        string[] order = _dataPagingOrder.Split(new char[] { ',' })[0].Split(new char[] { ' ' });
        _dataPagingOrderColumnName = order[0].ToLower();
        _dataPagingOrderIsAsc = (order.Length == 1) || (order[1] == "asc");
      }
      // A null result and zero rows both fall to the empty-state branch.
      if ((_dataPaging != null) && (_dataPaging.RowsCount > 0)) {
        result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
        result.Append(_Url);
        result.Append("\">\r\n<table>\r\n<tr>\r\n<td><input type=\"text\" name=\"keyword\" value=\"");
        result.Append(HtmlEncode3());
        result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button></td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"50\">");
        // Each header cycles the sort. The active ascending column links to its descending order,
        // the active descending column links to the bare name, which parses as ascending, and any
        // other column links to ascending. The arrow marks the current direction.
        if ((_dataPagingOrderColumnName == "id") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "ID desc"));
          result.Append("\">账号▲</a>");
        }
        if ((_dataPagingOrderColumnName == "id") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "ID"));
          result.Append("\">账号▼</a>");
        }
        if (_dataPagingOrderColumnName != "id") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "ID asc"));
          result.Append("\">账号</a>");
        }
        result.Append("</th>\r\n<th width=\"60\">");
        if ((_dataPagingOrderColumnName == "fullname") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "FullName desc"));
          result.Append("\">姓名▲</a>");
        }
        if ((_dataPagingOrderColumnName == "fullname") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "FullName"));
          result.Append("\">姓名▼</a>");
        }
        if (_dataPagingOrderColumnName != "fullname") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "FullName asc"));
          result.Append("\">姓名</a>");
        }
        result.Append("</th>\r\n<th>");
        if ((_dataPagingOrderColumnName == "email") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "Email desc"));
          result.Append("\">邮箱▲</a>");
        }
        if ((_dataPagingOrderColumnName == "email") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "Email"));
          result.Append("\">邮箱▼</a>");
        }
        if (_dataPagingOrderColumnName != "email") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "Email asc"));
          result.Append("\">邮箱</a>");
        }
        result.Append("</th>\r\n<th width=\"60\">");
        if ((_dataPagingOrderColumnName == "createdate") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "CreateDate desc"));
          result.Append("\">创建时间▲</a>");
        }
        if ((_dataPagingOrderColumnName == "createdate") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "CreateDate"));
          result.Append("\">创建时间▼</a>");
        }
        if (_dataPagingOrderColumnName != "createdate") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "CreateDate asc"));
          result.Append("\">创建时间</a>");
        }
        result.Append("</th>\r\n<th width=\"60\">");
        if ((_dataPagingOrderColumnName == "logincount") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LoginCount desc"));
          result.Append("\">登录次数▲</a>");
        }
        if ((_dataPagingOrderColumnName == "logincount") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LoginCount"));
          result.Append("\">登录次数▼</a>");
        }
        if (_dataPagingOrderColumnName != "logincount") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LoginCount asc"));
          result.Append("\">登录次数</a>");
        }
        result.Append("</th>\r\n<th width=\"60\">");
        if ((_dataPagingOrderColumnName == "lastlogindate") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LastLoginDate desc"));
          result.Append("\">最后登录▲</a>");
        }
        if ((_dataPagingOrderColumnName == "lastlogindate") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LastLoginDate"));
          result.Append("\">最后登录▼</a>");
        }
        if (_dataPagingOrderColumnName != "lastlogindate") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LastLoginDate asc"));
          result.Append("\">最后登录</a>");
        }
        result.Append("</th>\r\n<th width=\"100\">");
        if ((_dataPagingOrderColumnName == "lastloginip") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LastLoginIP desc"));
          result.Append("\">最后登录IP▲</a>");
        }
        if ((_dataPagingOrderColumnName == "lastloginip") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LastLoginIP"));
          result.Append("\">最后登录IP▼</a>");
        }
        if (_dataPagingOrderColumnName != "lastloginip") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "LastLoginIP asc"));
          result.Append("\">最后登录IP</a>");
        }
        result.Append("</th>\r\n<th width=\"40\">");
        if ((_dataPagingOrderColumnName == "isopened") && _dataPagingOrderIsAsc) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "IsOpened desc"));
          result.Append("\">开通▲</a>");
        }
        if ((_dataPagingOrderColumnName == "isopened") && (!_dataPagingOrderIsAsc)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "IsOpened"));
          result.Append("\">开通▼</a>");
        }
        if (_dataPagingOrderColumnName != "isopened") {
          result.Append("<a href=\"");
          result.Append(GetUrl("order", "IsOpened asc"));
          result.Append("\">开通</a>");
        }
        result.Append("</th>\r\n<th width=\"50\">重置密码</th>\r\n<th width=\"30\">删除</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
        // Rows are written in pairs, so Row1 and Row2 alternate plain and striped rows. Both read
        // the shared index, which is advanced after each call. With 3 rows: Row1(0), Row2(1),
        // Row1(2).
        _dataPagingRows1RowIndex = 0;
        while (_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex) {
          result.Append("\r\n");
          DataPagingRows1Row1(result);
          _dataPagingRows1RowIndex++;
          result.Append("\r\n");
          if (_dataPaging.Value.Rows.Count > _dataPagingRows1RowIndex) {
            DataPagingRows1Row2(result);
            _dataPagingRows1RowIndex++;
          }
          result.Append("\r\n");
        }
        result.Append("\r\n<tbody>\r\n</table>\r\n");
        // Pager links reuse every current parameter through GetUrl, so sort, keyword and filters
        // survive page changes.
        DataPagingPagingNo1(result);
        result.Append("\r\n\r\n");
        result.Append("\r\n\r\n");
      }
      else {
        result.Append("\r\n");
        // The search bar is kept only for a keyword search that found nothing, so the user can
        // change the term.
        if (!string.IsNullOrEmpty(_requestkeyword)) {
          result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
          result.Append(_Url);
          result.Append("\">\r\n<table>\r\n<tr>\r\n<td>\r\n<input type=\"text\" name=\"keyword\" value=\"");
          result.Append(HtmlEncode4());
          result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button>\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n");
        }
        result.Append("\r\n<p class=\"tip\">\r\n");
        if (string.IsNullOrEmpty(_requestkeyword)) {
          result.Append("暂时还没有编辑人员");
        }
        result.Append("\r\n");
        if (!string.IsNullOrEmpty(_requestkeyword)) {
          result.Append("没有找到“");
          result.Append(HtmlEncode5());
          result.Append("”相关的编辑人员");
        }
        result.Append("\r\n</p>\r\n");
      }
      // Released once the grid and pager are written, since nothing later in the page reads it.
      if (_dataPaging != null) {
        _dataPaging.Dispose();
      }
    }

    /// <summary>
    /// HTML-encodes the merged keyword for the search box value.
    /// </summary>
    private string HtmlEncode3() {
      System.Text.StringBuilder result = new System.Text.StringBuilder();
      result.Append(_requestkeyword);
      return System.Web.HttpUtility.HtmlEncode(result.ToString());
    }
    /// <summary>
    /// Writes one unstriped row for the record at the shared index. It is highlighted when its ID
    /// equals the id parameter. The cells are the ID as an edit link, the encoded name and email,
    /// creation time, login count, last login time, the encoded IP, the open state with a toggle
    /// link, reset password, and delete.
    /// </summary>
    private void DataPagingRows1Row1(System.Text.StringBuilder result) {
      result.Append("\r\n");
      _choose1IsBreak = false;
      result.Append("\r\n");
      // int.Parse(QueryStringid) runs only when id is present, because the && short-circuits.
      if ((!_choose1IsBreak) && ((QueryStringid != null) && (int.Parse(QueryStringid) == Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])))) {
        _choose1IsBreak = true;
        result.Append("<tr class=\"selected\">");
      }
      result.Append("\r\n");
      if (!_choose1IsBreak) {
        result.Append("<tr>");
      }
      result.Append("\r\n");
      result.Append("\r\n<td class=\"title\"><a href=\"");
      result.Append(_idUrl);
      result.Append("=");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
      result.Append("\">");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
      result.Append("</a></td>\r\n<td>");
      result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
      result.Append("</td>\r\n<td>");
      result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
      result.Append("</td>\r\n<td>\r\n");
      _choose2IsBreak = false;
      result.Append("\r\n");
      // Dates are shown by recency. Today's shows hour and minute, earlier this year shows
      // month-day, and older shows year-month-day, with month and day unpadded, so March 2 of an
      // earlier year ends in "-3-2".
      if ((!_choose2IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())) {
        _choose2IsBreak = true;
        _dateFormat1 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
        // A null conversion result leaves the cell empty.
        if (_dateFormat1 != null) {
          result.Append(_dateFormat1.GetHour(2));
          result.Append(":");
          result.Append(_dateFormat1.GetMinute(2));
        }
      }
      result.Append("\r\n");
      if ((!_choose2IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())) {
        _choose2IsBreak = true;
        _dateFormat2 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
        if (_dateFormat2 != null) {
          result.Append(_dateFormat2.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat2.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      if (!_choose2IsBreak) {
        _dateFormat3 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
        if (_dateFormat3 != null) {
          result.Append(_dateFormat3.Value.Year.ToString());
          result.Append("-");
          result.Append(_dateFormat3.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat3.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      result.Append("\r\n</td>\r\n<td>");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LoginCount"].ToString());
      result.Append("</td>\r\n<td>\r\n");
      _choose3IsBreak = false;
      result.Append("\r\n");
      // Last login uses the same three-way recency format as the creation date.
      if ((!_choose3IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]) >= LordaTor.DateTime.GetToday())) {
        _choose3IsBreak = true;
        _dateFormat4 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
        if (_dateFormat4 != null) {
          result.Append(_dateFormat4.GetHour(2));
          result.Append(":");
          result.Append(_dateFormat4.GetMinute(2));
        }
      }
      result.Append("\r\n");
      if ((!_choose3IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]) >= LordaTor.DateTime.GetYearStartDate())) {
        _choose3IsBreak = true;
        _dateFormat5 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
        if (_dateFormat5 != null) {
          result.Append(_dateFormat5.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat5.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      if (!_choose3IsBreak) {
        _dateFormat6 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
        if (_dateFormat6 != null) {
          result.Append(_dateFormat6.Value.Year.ToString());
          result.Append("-");
          result.Append(_dateFormat6.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat6.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      result.Append("\r\n</td>\r\n<td>");
      result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginIP"].ToString()));
      result.Append("</td>\r\n");
      // An open account shows a check and, unless its ID is 10001, a link that closes it. A closed
      // account shows a cross and a link that opens it. Both links carry the session token that
      // Control3 checks.
      if (LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])) {
        result.Append("<td class=\"yes\">√");
        if (Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]) != 10001) {
          result.Append("&nbsp;<a href=\"");
          result.Append(_idUrl);
          result.Append("=");
          result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
          result.Append("&_action=closeaccount&token=" + CurrentContext.GetSessionToken("listeditortoken") + "\">修改</a>");
        }
        result.Append("</td>");
      }
      result.Append("\r\n");
      if (!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])) {
        result.Append("<td class=\"no\">×&nbsp;<a href=\"");
        result.Append(_idUrl);
        result.Append("=");
        result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        result.Append("&_action=openaccount&token=" + CurrentContext.GetSessionToken("listeditortoken") + "\">修改</a></td>");
      }
      // Reset password passes its link to the client UrlActionConfirm call for confirmation and is
      // offered for every account, including 10001.
      result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('重置密码','");
      result.Append(_idUrl);
      result.Append("=");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
      result.Append("&_action=resetloginpassword&token=" + CurrentContext.GetSessionToken("listeditortoken") + "')\">重置密码</a></td>\r\n<td>");
      // Delete is not offered for account 10001, so that row's last cell stays empty.
      if (Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]) != 10001) {
        result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('删除','");
        result.Append(_idUrl);
        result.Append("=");
        result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        result.Append("&_action=deleteeditor&token=" + CurrentContext.GetSessionToken("listeditortoken") + "')\">删除</a>");
      }
      result.Append("</td>\r\n</tr>\r\n");
    }

    /// <summary>
    /// Produces the same cells as DataPagingRows1Row1, but adds the "stripe" class for alternate
    /// shading and uses its own choose and date fields. Any change to row content must be made in
    /// both methods.
    /// </summary>
    private void DataPagingRows1Row2(System.Text.StringBuilder result) {
      result.Append("\r\n");
      _choose4IsBreak = false;
      result.Append("\r\n");
      // A matching ID gives "stripe selected", so the highlight combines with the shading.
      if ((!_choose4IsBreak) && ((QueryStringid != null) && (int.Parse(QueryStringid) == Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"])))) {
        _choose4IsBreak = true;
        result.Append("<tr class=\"stripe selected\">");
      }
      result.Append("\r\n");
      if (!_choose4IsBreak) {
        result.Append("<tr class=\"stripe\">");
      }
      result.Append("\r\n");
      result.Append("\r\n<td class=\"title\"><a href=\"");
      result.Append(_idUrl);
      result.Append("=");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
      result.Append("\">");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
      result.Append("</a></td>\r\n<td>");
      result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
      result.Append("</td>\r\n<td>");
      result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
      result.Append("</td>\r\n<td>\r\n");
      _choose5IsBreak = false;
      result.Append("\r\n");
      if ((!_choose5IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetToday())) {
        _choose5IsBreak = true;
        _dateFormat7 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
        if (_dateFormat7 != null) {
          result.Append(_dateFormat7.GetHour(2));
          result.Append(":");
          result.Append(_dateFormat7.GetMinute(2));
        }
      }
      result.Append("\r\n");
      if ((!_choose5IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())) {
        _choose5IsBreak = true;
        _dateFormat8 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
        if (_dateFormat8 != null) {
          result.Append(_dateFormat8.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat8.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      if (!_choose5IsBreak) {
        _dateFormat9 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
        if (_dateFormat9 != null) {
          result.Append(_dateFormat9.Value.Year.ToString());
          result.Append("-");
          result.Append(_dateFormat9.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat9.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      result.Append("\r\n</td>\r\n<td>");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LoginCount"].ToString());
      result.Append("</td>\r\n<td>\r\n");
      _choose6IsBreak = false;
      result.Append("\r\n");
      if ((!_choose6IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]) >= LordaTor.DateTime.GetToday())) {
        _choose6IsBreak = true;
        _dateFormat10 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
        if (_dateFormat10 != null) {
          result.Append(_dateFormat10.GetHour(2));
          result.Append(":");
          result.Append(_dateFormat10.GetMinute(2));
        }
      }
      result.Append("\r\n");
      if ((!_choose6IsBreak) && (LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]) >= LordaTor.DateTime.GetYearStartDate())) {
        _choose6IsBreak = true;
        _dateFormat11 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
        if (_dateFormat11 != null) {
          result.Append(_dateFormat11.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat11.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      if (!_choose6IsBreak) {
        _dateFormat12 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginDate"]);
        if (_dateFormat12 != null) {
          result.Append(_dateFormat12.Value.Year.ToString());
          result.Append("-");
          result.Append(_dateFormat12.Value.Month.ToString());
          result.Append("-");
          result.Append(_dateFormat12.Value.Day.ToString());
        }
      }
      result.Append("\r\n");
      result.Append("\r\n</td>\r\n<td>");
      result.Append(System.Web.HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["LastLoginIP"].ToString()));
      result.Append("</td>\r\n");
      if (LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])) {
        result.Append("<td class=\"yes\">√");
        if (Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]) != 10001) {
          result.Append("&nbsp;<a href=\"");
          result.Append(_idUrl);
          result.Append("=");
          result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
          result.Append("&_action=closeaccount&token=" + CurrentContext.GetSessionToken("listeditortoken") + "\">修改</a>");
        }
        result.Append("</td>");
      }
      result.Append("\r\n");
      if (!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"])) {
        result.Append("<td class=\"no\">×&nbsp;<a href=\"");
        result.Append(_idUrl);
        result.Append("=");
        result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        result.Append("&_action=openaccount&token=" + CurrentContext.GetSessionToken("listeditortoken") + "\">修改</a></td>");
      }
      result.Append("\r\n<td><a href=\"#\" onclick=\"UrlActionConfirm('重置密码','");
      result.Append(_idUrl);
      result.Append("=");
      result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
      result.Append("&_action=resetloginpassword&token=" + CurrentContext.GetSessionToken("listeditortoken") + "')\">重置密码</a></td>\r\n<td>");
      if (Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]) != 10001) {
        result.Append("<a href=\"#\" onclick=\"UrlActionConfirm('删除','");
        result.Append(_idUrl);
        result.Append("=");
        result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
        result.Append("&_action=deleteeditor&token=" + CurrentContext.GetSessionToken("listeditortoken") + "')\">删除</a>");
      }
      result.Append("</td>\r\n</tr>\r\n");
    }

    /// <summary>
    /// Builds a window of at most ten page numbers and writes first and previous links, the numbers
    /// before the current page, the current page as a span, the numbers after, and next and last
    /// links. Example with 20 pages: page 8 gives 3 to 12 because 8+4&lt;20, page 18 gives 11 to
    /// 20, and page 4 gives 1 to 10.
    /// </summary>
    private void DataPagingPagingNo1(System.Text.StringBuilder result) {
      if (_dataPaging.PageCount > 10) {
        if (_dataPaging.PageNo > 6) {
          if ((_dataPaging.PageNo + 4) < _dataPaging.PageCount) {
            _dataPagingPagingNo1BeginNo = _dataPaging.PageNo - 5;
            _dataPagingPagingNo1EndNo = _dataPagingPagingNo1BeginNo + 9;
          }
          else {
            _dataPagingPagingNo1EndNo = _dataPaging.PageCount;
            _dataPagingPagingNo1BeginNo = _dataPagingPagingNo1EndNo - 9;
          }
        }
        else {
          _dataPagingPagingNo1BeginNo = 1;
          _dataPagingPagingNo1EndNo = 10;
        }
      }
      else {
        // Ten or fewer pages are all listed.
        _dataPagingPagingNo1BeginNo = 1;
        _dataPagingPagingNo1EndNo = _dataPaging.PageCount;
      }
      // With a single page, no pager is written.
      if (_dataPaging.PageCount > 1) {
        result.Append("\r\n<div class=\"pager\">\r\n");
        // First, previous, next and last links appear only when there are more than ten pages and
        // the current page is not already at that end.
        if ((_dataPaging.PageNo != 1) && (_dataPaging.PageCount > 10)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("pageno", "1"));
          result.Append("\">首页</a><a href=\"");
          result.Append(GetUrl("pageno", _dataPaging.PrevPageNo.ToString()));
          result.Append("\">上一页</a>");
        }
        result.Append("\r\n");
        _dataPagingPagingNo1PL1No = _dataPagingPagingNo1BeginNo;
        // Links run from the window start up to the page before the current one. If the current
        // page is the window start, none are written.
        while (_dataPagingPagingNo1PL1No < _dataPaging.PageNo) {
          result.Append("<a href=\"");
          result.Append(GetUrl("pageno", _dataPagingPagingNo1PL1No.ToString()));
          result.Append("\">");
          result.Append(_dataPagingPagingNo1PL1No.ToString());
          result.Append("</a>");
          _dataPagingPagingNo1PL1No++;
        }
        result.Append("<span class=\"current\">");
        result.Append(_dataPaging.PageNo.ToString());
        result.Append("</span>");
        _dataPagingPagingNo1PR1No = _dataPaging.PageNo + 1;
        // Links continue after the current page up to the window end.
        while (_dataPagingPagingNo1PR1No <= _dataPagingPagingNo1EndNo) {
          result.Append("<a href=\"");
          result.Append(GetUrl("pageno", _dataPagingPagingNo1PR1No.ToString()));
          result.Append("\">");
          result.Append(_dataPagingPagingNo1PR1No.ToString());
          result.Append("</a>");
          _dataPagingPagingNo1PR1No++;
        }
        result.Append("\r\n");
        if ((_dataPaging.PageCount != _dataPaging.PageNo) && (_dataPaging.PageCount > 10)) {
          result.Append("<a href=\"");
          result.Append(GetUrl("pageno", _dataPaging.NextPageNo.ToString()));
          result.Append("\">下一页</a><a href=\"");
          result.Append(GetUrl("pageno", _dataPaging.PageCount.ToString()));
          result.Append("\">尾页</a>");
        }
        result.Append("\r\n</div>\r\n");
      }
    }

    /// <summary>
    /// HTML-encodes the merged keyword for the search box in the empty-state branch.
    /// </summary>
    private string HtmlEncode4() {
      System.Text.StringBuilder result = new System.Text.StringBuilder();
      result.Append(_requestkeyword);
      return System.Web.HttpUtility.HtmlEncode(result.ToString());
    }
    /// <summary>
    /// HTML-encodes the merged keyword inside the "not found" message.
    /// </summary>
    private string HtmlEncode5() {
      System.Text.StringBuilder result = new System.Text.StringBuilder();
      result.Append(_requestkeyword);
      return System.Web.HttpUtility.HtmlEncode(result.ToString());
    }
    /// <summary>
    /// Loads the account named by id. If it is found, this renders an edit form pre-filled with the
    /// attribute-encoded name and email, plus a link back to the add form. If it is not found, the
    /// add form is written instead.
    /// </summary>
    private void DataRow2(System.Text.StringBuilder result) {
      _dataRow2 = AdminServer.BLL.Utility.GetAccount(int.Parse(QueryStringid));
      if (_dataRow2 != null) {
        result.Append("\r\n<form name=\"account\" method=\"post\" action=\"");
        // __actionUrl keeps every current parameter except _action and ends with "_action", so
        // "=updateaccount" completes the pair.
        result.Append(__actionUrl);
        result.Append("=updateaccount\" onsubmit=\"return CheckAccount();\">\r\n<table>\r\n<tr><td width=\"50\">姓名:</td><td><input type=\"text\" name=\"fullname\" value=\"");
        result.Append(System.Web.HttpUtility.HtmlAttributeEncode(_dataRow2["FullName"].ToString()));
        result.Append("\" maxlength=\"50\" class=\"textbox\"/></td></tr>\r\n<tr><td>邮箱:</td><td><input type=\"text\" name=\"email\" value=\"");
        result.Append(System.Web.HttpUtility.HtmlAttributeEncode(_dataRow2["Email"].ToString()));
        result.Append("\" maxlength=\"50\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">保存修改</button>&nbsp;<a href=\"?siteid=");
        result.Append(QueryStringsiteid);
        result.Append("&pageno=0\" target=\"_self\">新建账号</a></td></tr>\r\n</table>\r\n</form>\r\n");
        result.Append("\r\n");
        // The account table is released as soon as its values are written.
        _dataRow2.Table.Dispose();
        _dataRow2 = null;
        // The early return keeps the fallback add form below from also being written.
        return;
      }
      result.Append("\r\n<form name=\"account\" method=\"post\" action=\"?siteid=");
      result.Append(QueryStringsiteid);
      result.Append("&_action=addeditor&pageno=0\" onsubmit=\"return CheckAccount();\">\r\n<table>\r\n<tr><td width=\"50\">姓名:</td><td><input type=\"text\" name=\"fullname\" maxlength=\"50\" class=\"textbox\"/></td></tr>\r\n<tr><td>邮箱:</td><td><input type=\"text\" name=\"email\" maxlength=\"50\" class=\"textbox\"/></td></tr>\r\n<tr><td></td><td><button type=\"submit\">创建</button></td></tr>\r\n</table>\r\n</form>\r\n");
    }

    /// <summary>
    /// Queries one page of ten accounts from the site's editor account IDs, filtered by keyword and
    /// ordered by the raw order parameter. isopened "true" or "false" adds an open-state filter,
    /// and any other value uses the overload without it. The page comes from the query string only,
    /// defaulting to 1, so a posted pageno changes links but not the fetched page.
    /// </summary>
    private LordaTor.DataPaging GetData() {
      if (QueryStringisopened == "true") {
        return AdminServer.BLL.Utility.GetAccountPaging(CMS.BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)), true, _requestkeyword, QueryStringorder, 10, (QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno)));
      }
      if (QueryStringisopened == "false") {
        return AdminServer.BLL.Utility.GetAccountPaging(CMS.BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)), false, _requestkeyword, QueryStringorder, 10, (QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno)));
      }
      return AdminServer.BLL.Utility.GetAccountPaging(CMS.BLL.Utility.GetEditorAccountIDs(int.Parse(QueryStringsiteid)), _requestkeyword, QueryStringorder, 10, (QueryStringpageno == null ? 1 : int.Parse(QueryStringpageno)));
    }
  }
}
