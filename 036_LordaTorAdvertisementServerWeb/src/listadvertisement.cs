/*
 * Renders an HTML fragment that lists advertisements, using the type, keyword and count fields the
 * caller must set before calling either generate method. Load first runs Control1, which on first
 * use reads application.config and stores the admin, user and advertisement server URLs in
 * application state; the row renderers later read those URLs back. Exactly one of three renderers
 * then runs: title text ads, media ads, or by default text ads with abstract and host. Each
 * renderer fills a shared DataTable field, walks it with a row-index field that its row method
 * reads, and disposes the table afterward.
 */
using System;
using System.Text;
using System.Xml;
using System.Web;

namespace LordaTor.AdvertisementServer.Web
{
  /// <summary>
  /// 页面:listadvertisement
  /// </summary>
  public class listadvertisement : System.IDisposable
  {
    /// <summary>
    /// 获取或设置浏览器地址栏参数“type”。
    /// </summary>
    public string QueryStringtype;
    /// <summary>
    /// 获取或设置浏览器地址栏参数“keyword”。
    /// </summary>
    public string QueryStringkeyword;
    /// <summary>
    /// 获取或设置浏览器地址栏参数“count”。
    /// </summary>
    public string QueryStringcount;

    /// <summary>
    /// Root folder on disk; Control1 appends application.config to it directly, so it needs a
    /// trailing separator.
    /// </summary>
    private string _physicalApplicationPath = null;
    /// <summary>
    /// Prefix for generated detail-page links; the row renderers put it before the year/month-day
    /// folder of each link.
    /// </summary>
    private string _directoryPath = null;
    /// <summary>
    /// Set by the generate methods and read only by GetUrl, to choose between a flat file name and
    /// an .ashx query string.
    /// </summary>
    private bool _isStaticMode = false;
    private string _generateFileExtension = null;

    /// <summary>
    /// Each chooseN flag emulates a first-match choice: the first branch whose test passes sets it,
    /// and every later branch in the same group checks it and is skipped.
    /// </summary>
    private bool _choose1IsBreak = false;
    private System.Data.DataTable _dataTable1 = null;
    private string _dataTable1Order = null;
    /// <summary>
    /// Row index shared by the loop in DataTable1 and read by DataTable1Rows1Row1, because the row
    /// method takes no row argument; tables 2 and 3 follow the same pattern.
    /// </summary>
    private int _dataTable1Rows1RowIndex;
    /// <summary>
    /// Per-row scratch for the detail-page link, overwritten for each row that has an empty
    /// LinkUrl.
    /// </summary>
    private DateTime? _dateFormat1;
    private string _pageUrl1 = null;
    private bool _choose2IsBreak = false;
    private System.Data.DataTable _dataTable2 = null;
    private string _dataTable2Order = null;
    private int _dataTable2Rows1RowIndex;
    private DateTime? _dateFormat2;
    private string _pageUrl2 = null;
    private bool _choose3IsBreak = false;
    private bool _choose4IsBreak = false;
    private bool _choose5IsBreak = false;
    private bool _choose6IsBreak = false;
    private bool _choose7IsBreak = false;
    private System.Data.DataTable _dataTable3 = null;
    private string _dataTable3Order = null;
    private int _dataTable3Rows1RowIndex;
    private DateTime? _dateFormat3;
    private string _pageUrl3 = null;
    private bool _choose8IsBreak = false;
    private bool _choose9IsBreak = false;

    /// <summary>
    /// 获取生成的代码。
    /// </summary>
    public StringBuilder Result = new StringBuilder(7687);

    /// <summary>
    /// Stores the two paths only; nothing is read until a generate method runs, and the
    /// query-string fields stay null unless the caller sets them.
    /// </summary>
    public listadvertisement(string physicalApplicationPath, string directoryPath)
    {
      _physicalApplicationPath = physicalApplicationPath;
      _directoryPath = directoryPath;
    }

    /// <summary>
    /// The finalizer path releases any table still held, for example when rendering threw before a
    /// renderer disposed its own table.
    /// </summary>
    ~listadvertisement()
    {
      Dispose(false);
    }
    /// <summary>
    /// Releases whichever tables are still held; each renderer nulls its own table when it
    /// finishes, so after a full render this finds nothing.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      if (_dataTable1 != null) { _dataTable1.Dispose(); _dataTable1 = null; }
      if (_dataTable2 != null) { _dataTable2.Dispose(); _dataTable2 = null; }
      if (_dataTable3 != null) { _dataTable3.Dispose(); _dataTable3 = null; }
    }
    /// <summary>
    /// Finalization is suppressed after the tables are released so cleanup does not run a second
    /// time.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// 获取生成的代码。
    /// </summary>
    public StringBuilder GenerateActivePage()
    {
      _isStaticMode = false;
      this.Load();
      return Result;
    }

    /// <summary>
    /// 获取生成的代码。
    /// </summary>
    public StringBuilder GenerateStaticPage(out string fileName, string extension)
    {
      // The extension must be stored before GetUrl runs because the static file name ends with it;
      // Load itself does not use it.
      _isStaticMode = true;
      _generateFileExtension = extension;
      this.Load();
      // With no override key, the name comes from the current query fields: type "media", count
      // "3" and extension ".html" give listadvertisementtypemediacount3.html.
      fileName = this.GetUrl(null,null);
      return Result;
    }

    /// <summary>
    /// Order matters: Control1 must run before any renderer, because the rows read the
    /// application-level URLs it stores.
    /// </summary>
    private void Load()
    {
      StringBuilder result = Result;
      // Result is reused across calls, so it is emptied before rendering.
      if (result.Length > 0) { result.Remove(0, result.Length); }

      Control1(result);
      result.Append("\r\n");
      // Reset so the type branches below start fresh on each Load; the first match sets it and
      // blocks the rest.
      _choose1IsBreak = false;
      result.Append("\r\n");
      // The comparison is exact and case-sensitive, so a type of "Title" falls through to the
      // default branch.
      if(!_choose1IsBreak && QueryStringtype == "title")
      {
        _choose1IsBreak = true;
        result.Append("\r\n");
        DataTable1(result);
        result.Append("\r\n");
      }
      result.Append("\r\n");
      if(!_choose1IsBreak && QueryStringtype == "media")
      {
        _choose1IsBreak = true;
        result.Append("\r\n");
        DataTable2(result);
        result.Append("\r\n");
      }
      result.Append("\r\n");
      // Default branch: runs for a null type or any value other than title and media.
      if(!_choose1IsBreak)
      {
        result.Append("\r\n");
        DataTable3(result);
        result.Append("\r\n");
      }
      result.Append("\r\n");
      result.Append("\r\n");
    }

    /// <summary>
    /// Builds a link to this page that keeps the current type, keyword and count, with key and
    /// value replacing the current value of that one parameter; a null key keeps all current
    /// values.
    /// </summary>
    private string GetUrl(string key,string value)
    {
      // Static names join parameter names and values with no separators, so type "a" with keyword
      // "b" gives listadvertisementtypeakeywordb followed by the extension.
      if (_isStaticMode)
      {
        string url = "listadvertisement";
        if (key == "type") { url += "type" + HttpUtility.UrlEncode(value); }
        else if (!string.IsNullOrEmpty(QueryStringtype)) { url += "type" + HttpUtility.UrlEncode(QueryStringtype); }
        if (key == "keyword") { url += "keyword" + HttpUtility.UrlEncode(value); }
        else if (!string.IsNullOrEmpty(QueryStringkeyword)) { url += "keyword" + HttpUtility.UrlEncode(QueryStringkeyword); }
        // Count is appended without URL encoding, unlike type and keyword.
        if (key == "count") { url += "count" + value; }
        else if (!string.IsNullOrEmpty(QueryStringcount)) { url += "count" + QueryStringcount; }
        url += _generateFileExtension;
        return url;
      }
      else
      {
        // With no parameter set the result is listadvertisement.ashx? with a trailing question
        // mark.
        string url = "listadvertisement.ashx?";
        // Tracks whether any parameter has been written yet, so only the first one gets no leading
        // ampersand; type title and count 5 give listadvertisement.ashx?type=title&count=5.
        bool isfirst = true;
        if (key == "type") { isfirst = false; url += "type=" + HttpUtility.UrlEncode(value); }
        else if (!string.IsNullOrEmpty(QueryStringtype)) { isfirst = false; url += "type=" + HttpUtility.UrlEncode(QueryStringtype); }
        if (key == "keyword")
        {
          if (isfirst) { isfirst = false; url += "keyword=" + HttpUtility.UrlEncode(value); }
          else { url += "&keyword=" + HttpUtility.UrlEncode(value); }
        }
        else if (!string.IsNullOrEmpty(QueryStringkeyword))
        {
          if (isfirst) { isfirst = false; url += "keyword=" + HttpUtility.UrlEncode(QueryStringkeyword); }
          else { url += "&keyword=" + HttpUtility.UrlEncode(QueryStringkeyword); }
        }
        if (key == "count")
        {
          if (isfirst) { isfirst = false; url += "count=" + value; }
          else { url += "&count=" + value; }
        }
        else if (!string.IsNullOrEmpty(QueryStringcount))
        {
          if (isfirst) { isfirst = false; url += "count=" + QueryStringcount; }
          else { url += "&count=" + QueryStringcount; }
        }
        return url;
      }
    }

    /// <summary>
    /// 控件:Control1
    /// </summary>
    private void Control1(StringBuilder result)
    {
      // Runs the configuration load only while the application value advertisementurl is null; the
      // values below go into application state, which all requests share.
      if (LordaTor.WebUtility.CurrentContext.GetApplication("advertisementurl") == null)
      {
        string serverurl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
        if (serverurl.IndexOf('?') > -1) { serverurl = serverurl.Substring(0, serverurl.IndexOf('?')); }
        serverurl = serverurl.Substring(0, serverurl.LastIndexOf('/') + 1);

        // Requires application.config to contain adminserver, userserver and advertisementserver
        // elements with the attributes read below; a missing element or attribute makes the
        // indexing throw.
        XmlDocument xmlDoc = LordaTor.IOUtility.ConfigFile.Read(_physicalApplicationPath + "application.config");
        // nextclienturl is read whenever it is absent, but the server url, key and vector are read
        // only when serverurl itself is absent, so those three are always set together.
        if (LordaTor.WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
        {
          if (LordaTor.WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
          {
            string url = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
            if (url == "") { url = serverurl; }
            else if (url[0] == '/')
            {
              // The host is cut at its first slash; serverurl always ends with a slash after the
              // host, so IndexOf finds one.
              string host = serverurl.Substring(serverurl.IndexOf("://") + 3);
              url = (serverurl.Substring(0, serverurl.IndexOf("://") + 3)) + (host.Substring(0, host.IndexOf('/'))) + url;
            }
            else if (url.IndexOf("://") < 0) { url = serverurl + url; }
            /* 应用程序级变量赋值 */
            HttpContext.Current.Application["adminserverurl"] = url;
            HttpContext.Current.Application["adminserverkey"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
            HttpContext.Current.Application["adminservervector"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
          }
          /* 应用程序级变量赋值 */
          HttpContext.Current.Application["adminservernextclienturl"] = xmlDoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
        }
        // Same resolution rules as the admin server block, applied to the userserver element.
        if (LordaTor.WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
        {
          if (LordaTor.WebUtility.CurrentContext.GetApplication("userserverurl") == null)
          {
            string url = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
            if (url == "") { url = serverurl; }
            else if (url[0] == '/')
            {
              string host = serverurl.Substring(serverurl.IndexOf("://") + 3);
              url = (serverurl.Substring(0, serverurl.IndexOf("://") + 3)) + (host.Substring(0, host.IndexOf('/'))) + url;
            }
            else if (url.IndexOf("://") < 0) { url = serverurl + url; }
            /* 应用程序级变量赋值 */
            HttpContext.Current.Application["userserverurl"] = url;
            HttpContext.Current.Application["userserverkey"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
            HttpContext.Current.Application["userservervector"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
          }
          /* 应用程序级变量赋值 */
          HttpContext.Current.Application["userservernextclienturl"] = xmlDoc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
        }

        /* 应用程序级变量赋值 */
        HttpContext.Current.Application["advertisementserverurl"] = serverurl;
        // An empty advertisementserver serverurl falls back to this server's directory; the text
        // lists use this base URL to prefix upload/ links.
        string baseurl = xmlDoc.GetElementsByTagName("advertisementserver").Item(0).Attributes["serverurl"].Value;
        HttpContext.Current.Application["advertisementserverbaseurl"] = baseurl == "" ? serverurl : baseurl;
      }
    }

    /// <summary>
    /// 表格:DataTable1
    /// </summary>
    private void DataTable1(StringBuilder result)
    {
      _dataTable1Order = "";
      // The keyword is trimmed. Count defaults to 5 and is capped at 20, so "50" gives 20 and "7"
      // gives 7. Values at or below 20, zero and negatives included, pass unchanged, and a
      // non-numeric count makes int.Parse throw.
      _dataTable1 = LordaTor.AdvertisementServer.BLL.Utility.GetAdvertisementValidTextTop(QueryStringkeyword == null ? null : QueryStringkeyword.Trim(), QueryStringcount == null ? 5 : (int.Parse(QueryStringcount) > 20 ? 20 : int.Parse(QueryStringcount)));
      // A null or empty table adds nothing for this section.
      if (_dataTable1 != null && _dataTable1.Rows.Count > 0)
      {
        result.Append("\r\n");
        for (_dataTable1Rows1RowIndex = 0; _dataTable1Rows1RowIndex < _dataTable1.Rows.Count; _dataTable1Rows1RowIndex++)
        {
          DataTable1Rows1Row1(result);
        }
        result.Append("\r\n");
      }
      // Disposed and nulled right away so the Dispose method does not release it a second time.
      if (_dataTable1 != null) { _dataTable1.Dispose(); _dataTable1 = null; }
    }
    /// <summary>
    /// 表格:DataTable1 行循环:Rows1 的行显示:Row1
    /// </summary>
    private void DataTable1Rows1Row1(StringBuilder result)
    {
      result.Append("\r\n<div>\r\n");
      // A row with an empty LinkUrl links to its generated detail page and any other row links to
      // its own LinkUrl, so exactly one of the two blocks below runs.
      if(_dataTable1.Rows[_dataTable1Rows1RowIndex]["LinkUrl"].ToString() == "")
      {
        result.Append("\r\n");
        _dateFormat1 = Convert.ToDateTime(_dataTable1.Rows[_dataTable1Rows1RowIndex]["CreateDate"]);
        if(_dateFormat1 != null)
        {
          result.Append("\r\n");
          // The link is advertisementserverurl, then directoryPath, then
          // Year/Month-Day/advertisement, then id and the ID, then .html, with month and day
          // unpadded. For ID 42 created on day 5 of month 3 in year Y the tail is
          // Y/3-5/advertisementid42.html, and an empty ID drops the id part.
          _pageUrl1 = _directoryPath;
          _pageUrl1 += _dateFormat1.Value.Year + "/" + _dateFormat1.Value.Month + "-" + _dateFormat1.Value.Day + "/";
          _pageUrl1 += "advertisement";
          if(!string.IsNullOrEmpty(_dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString())) { _pageUrl1 += "id" + _dataTable1.Rows[_dataTable1Rows1RowIndex]["ID"].ToString(); }
          _pageUrl1 += ".html";
          result.Append("\r\n<a href=\"");
          result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
          result.Append(_pageUrl1);
          result.Append("\" target=\"_blank\">");
          // The title is HTML-encoded before it goes to Text.HighlightSubstring, and the keyword
          // is encoded the same way so both arrive in the same form.
          result.Append(Text.HighlightSubstring(HttpUtility.HtmlEncode(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Title"].ToString()),HttpUtility.HtmlEncode(QueryStringkeyword),0,""));
          result.Append("</a>\r\n");
          result.Append("\r\n");
        }
        result.Append("\r\n");
      }
      result.Append("\r\n");
      if(_dataTable1.Rows[_dataTable1Rows1RowIndex]["LinkUrl"].ToString() != "")
      {
        result.Append("\r\n");
        _choose2IsBreak = false;
        result.Append("\r\n");
        // Links under upload/ are prefixed with advertisementserverbaseurl; any other LinkUrl is
        // written as is, attribute-encoded.
        if(!_choose2IsBreak && _dataTable1.Rows[_dataTable1Rows1RowIndex]["LinkUrl"].ToString().StartsWith("upload/"))
        {
          _choose2IsBreak = true;
          result.Append("<a href=\"");
          result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverbaseurl"));
          result.Append(HttpUtility.HtmlAttributeEncode(_dataTable1.Rows[_dataTable1Rows1RowIndex]["LinkUrl"].ToString()));
          result.Append("\" target=\"_blank\">");
        }
        result.Append("\r\n");
        if(!_choose2IsBreak)
        {
          result.Append("<a href=\"");
          result.Append(HttpUtility.HtmlAttributeEncode(_dataTable1.Rows[_dataTable1Rows1RowIndex]["LinkUrl"].ToString()));
          result.Append("\" target=\"_blank\">");
        }
        result.Append("\r\n");
        result.Append("\r\n");
        result.Append(Text.HighlightSubstring(HttpUtility.HtmlEncode(_dataTable1.Rows[_dataTable1Rows1RowIndex]["Title"].ToString()),HttpUtility.HtmlEncode(QueryStringkeyword),0,""));
        result.Append("\r\n</a>\r\n");
      }
      result.Append("\r\n</div>\r\n");
    }
    /// <summary>
    /// 表格:DataTable2
    /// </summary>
    private void DataTable2(StringBuilder result)
    {
      _dataTable2Order = "";
      // Media list: count defaults to 1 and is capped at 10, so "4" gives 4 and "30" gives 10; a
      // non-numeric count makes int.Parse throw.
      _dataTable2 = LordaTor.AdvertisementServer.BLL.Utility.GetAdvertisementValidMediaTop(QueryStringkeyword == null ? null : QueryStringkeyword.Trim(), QueryStringcount == null ? 1 : (int.Parse(QueryStringcount) > 10 ? 10 : int.Parse(QueryStringcount)));
      if (_dataTable2 != null && _dataTable2.Rows.Count > 0)
      {
        result.Append("\r\n");
        for (_dataTable2Rows1RowIndex = 0; _dataTable2Rows1RowIndex < _dataTable2.Rows.Count; _dataTable2Rows1RowIndex++)
        {
          DataTable2Rows1Row1(result);
        }
        result.Append("\r\n");
      }
      if (_dataTable2 != null) { _dataTable2.Dispose(); _dataTable2 = null; }
    }
    /// <summary>
    /// 表格:DataTable2 行循环:Rows1 的行显示:Row1
    /// </summary>
    private void DataTable2Rows1Row1(StringBuilder result)
    {
      result.Append("\r\n");
      // IsCustom selects between two layouts. False builds a localadvertisement div from the URL
      // columns, and true writes the Content column into a codeadvertisement div; the two tests
      // are complementary.
      if(!System.Convert.ToBoolean(_dataTable2.Rows[_dataTable2Rows1RowIndex]["IsCustom"]))
      {
        result.Append("\r\n<div class=\"localadvertisement\">\r\n");
        if(_dataTable2.Rows[_dataTable2Rows1RowIndex]["LinkUrl"].ToString() == "")
        {
          result.Append("\r\n");
          // Same detail-page link format as the title list, built from this row's CreateDate and
          // ID.
          _dateFormat2 = Convert.ToDateTime(_dataTable2.Rows[_dataTable2Rows1RowIndex]["CreateDate"]);
          if(_dateFormat2 != null)
          {
            result.Append("\r\n");
            _pageUrl2 = _directoryPath;
            _pageUrl2 += _dateFormat2.Value.Year + "/" + _dateFormat2.Value.Month + "-" + _dateFormat2.Value.Day + "/";
            _pageUrl2 += "advertisement";
            if(!string.IsNullOrEmpty(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString())) { _pageUrl2 += "id" + _dataTable2.Rows[_dataTable2Rows1RowIndex]["ID"].ToString(); }
            _pageUrl2 += ".html";
            result.Append("\r\n<a href=\"");
            result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
            result.Append(_pageUrl2);
            result.Append("\" target=\"_blank\">\r\n");
            // Inside the link, a non-empty ImageUrl gives an img; only when ImageUrl is empty is
            // MediaUrl written as an embed sized by MediaWidth and MediaHeight.
            if(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString() != "")
            {
              result.Append("\r\n");
              _choose3IsBreak = false;
              result.Append("\r\n");
              // Here upload/ paths are prefixed with advertisementserverurl, not with the base URL
              // the text lists use for their links.
              if(!_choose3IsBreak && _dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString().StartsWith("upload/"))
              {
                _choose3IsBreak = true;
                result.Append("<img src=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
                result.Append("\"/>");
              }
              result.Append("\r\n");
              if(!_choose3IsBreak)
              {
                result.Append("<img src=\"");
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
                result.Append("\"/>");
              }
              result.Append("\r\n");
              result.Append("\r\n");
            }
            result.Append("\r\n");
            if(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString() == "")
            {
              result.Append("\r\n");
              _choose4IsBreak = false;
              result.Append("\r\n");
              if(!_choose4IsBreak && _dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaUrl"].ToString().StartsWith("upload/"))
              {
                _choose4IsBreak = true;
                result.Append("<embed src=\"");
                result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaUrl"].ToString()));
                result.Append("\" width=\"");
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaWidth"].ToString()));
                result.Append("\" height=\"");
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaHeight"].ToString()));
                result.Append("\" wmode=\"transparent\" allowfullscreen=\"true\" allowscriptaccess=\"always\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
              }
              result.Append("\r\n");
              if(!_choose4IsBreak)
              {
                result.Append("<embed src=\"");
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaUrl"].ToString()));
                result.Append("\" width=\"");
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaWidth"].ToString()));
                result.Append("\" height=\"");
                result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaHeight"].ToString()));
                result.Append("\" wmode=\"transparent\" allowfullscreen=\"true\" allowscriptaccess=\"always\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
              }
              result.Append("\r\n");
              result.Append("\r\n");
            }
            result.Append("\r\n</a>\r\n");
            result.Append("\r\n");
          }
          result.Append("\r\n");
        }
        result.Append("\r\n");
        // External-link layout: the same image-or-embed choice as above, wrapped in the row's own
        // LinkUrl instead of the detail page.
        if(_dataTable2.Rows[_dataTable2Rows1RowIndex]["LinkUrl"].ToString() != "")
        {
          result.Append("\r\n");
          _choose5IsBreak = false;
          result.Append("\r\n");
          // Here too an upload/ LinkUrl gets advertisementserverurl as its prefix.
          if(!_choose5IsBreak && _dataTable2.Rows[_dataTable2Rows1RowIndex]["LinkUrl"].ToString().StartsWith("upload/"))
          {
            _choose5IsBreak = true;
            result.Append("<a href=\"");
            result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
            result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["LinkUrl"].ToString()));
            result.Append("\" target=\"_blank\">");
          }
          result.Append("\r\n");
          if(!_choose5IsBreak)
          {
            result.Append("<a href=\"");
            result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["LinkUrl"].ToString()));
            result.Append("\" target=\"_blank\">");
          }
          result.Append("\r\n");
          result.Append("\r\n");
          if(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString() != "")
          {
            result.Append("\r\n");
            _choose6IsBreak = false;
            result.Append("\r\n");
            if(!_choose6IsBreak && _dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString().StartsWith("upload/"))
            {
              _choose6IsBreak = true;
              result.Append("<img src=\"");
              result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
              result.Append("\"/>");
            }
            result.Append("\r\n");
            if(!_choose6IsBreak)
            {
              result.Append("<img src=\"");
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString()));
              result.Append("\"/>");
            }
            result.Append("\r\n");
            result.Append("\r\n");
          }
          result.Append("\r\n");
          if(_dataTable2.Rows[_dataTable2Rows1RowIndex]["ImageUrl"].ToString() == "")
          {
            result.Append("\r\n");
            _choose7IsBreak = false;
            result.Append("\r\n");
            if(!_choose7IsBreak && _dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaUrl"].ToString().StartsWith("upload/"))
            {
              _choose7IsBreak = true;
              result.Append("<embed src=\"");
              result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaUrl"].ToString()));
              result.Append("\" width=\"");
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaWidth"].ToString()));
              result.Append("\" height=\"");
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaHeight"].ToString()));
              result.Append("\" wmode=\"transparent\" allowfullscreen=\"true\" allowscriptaccess=\"always\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
            }
            result.Append("\r\n");
            if(!_choose7IsBreak)
            {
              result.Append("<embed src=\"");
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaUrl"].ToString()));
              result.Append("\" width=\"");
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaWidth"].ToString()));
              result.Append("\" height=\"");
              result.Append(HttpUtility.HtmlAttributeEncode(_dataTable2.Rows[_dataTable2Rows1RowIndex]["MediaHeight"].ToString()));
              result.Append("\" wmode=\"transparent\" allowfullscreen=\"true\" allowscriptaccess=\"always\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
            }
            result.Append("\r\n");
            result.Append("\r\n");
          }
          result.Append("\r\n</a>\r\n");
        }
        result.Append("\r\n</div>\r\n");
      }
      result.Append("\r\n");
      if(System.Convert.ToBoolean(_dataTable2.Rows[_dataTable2Rows1RowIndex]["IsCustom"]))
      {
        result.Append("<div class=\"codeadvertisement\">");
        // Content is appended without encoding, so its markup is emitted exactly as stored.
        result.Append(_dataTable2.Rows[_dataTable2Rows1RowIndex]["Content"].ToString());
        result.Append("</div>");
      }
      result.Append("\r\n");
    }
    /// <summary>
    /// 表格:DataTable3
    /// </summary>
    private void DataTable3(StringBuilder result)
    {
      _dataTable3Order = "";
      // Default list: the same text query as the title list, but the count cap is 10 rather than
      // 20; count still defaults to 5.
      _dataTable3 = LordaTor.AdvertisementServer.BLL.Utility.GetAdvertisementValidTextTop(QueryStringkeyword == null ? null : QueryStringkeyword.Trim(), QueryStringcount == null ? 5 : (int.Parse(QueryStringcount) > 10 ? 10 : int.Parse(QueryStringcount)));
      if (_dataTable3 != null && _dataTable3.Rows.Count > 0)
      {
        result.Append("\r\n");
        for (_dataTable3Rows1RowIndex = 0; _dataTable3Rows1RowIndex < _dataTable3.Rows.Count; _dataTable3Rows1RowIndex++)
        {
          DataTable3Rows1Row1(result);
        }
        result.Append("\r\n");
      }
      if (_dataTable3 != null) { _dataTable3.Dispose(); _dataTable3 = null; }
    }
    /// <summary>
    /// 表格:DataTable3 行循环:Rows1 的行显示:Row1
    /// </summary>
    private void DataTable3Rows1Row1(StringBuilder result)
    {
      result.Append("\r\n<div>\r\n");
      // Renders a title, an abstract and a host line for each row; the detail-page branch and the
      // LinkUrl branch are complementary.
      if(_dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString() == "")
      {
        result.Append("\r\n");
        _dateFormat3 = Convert.ToDateTime(_dataTable3.Rows[_dataTable3Rows1RowIndex]["CreateDate"]);
        if(_dateFormat3 != null)
        {
          result.Append("\r\n");
          _pageUrl3 = _directoryPath;
          _pageUrl3 += _dateFormat3.Value.Year + "/" + _dateFormat3.Value.Month + "-" + _dateFormat3.Value.Day + "/";
          _pageUrl3 += "advertisement";
          if(!string.IsNullOrEmpty(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ID"].ToString())) { _pageUrl3 += "id" + _dataTable3.Rows[_dataTable3Rows1RowIndex]["ID"].ToString(); }
          _pageUrl3 += ".html";
          result.Append("\r\n<a href=\"");
          result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
          result.Append(_pageUrl3);
          // The title and the abstract each get their own anchor to the same detail page.
          result.Append("\" target=\"_blank\"><font class=\"title\">");
          result.Append(Text.HighlightSubstring(HttpUtility.HtmlEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["Title"].ToString()),HttpUtility.HtmlEncode(QueryStringkeyword),0,""));
          result.Append("</font></a><br/>\r\n<a href=\"");
          result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverurl"));
          result.Append(_pageUrl3);
          result.Append("\" target=\"_blank\">\r\n<font class=\"content\">");
          result.Append(Text.HighlightSubstring(HttpUtility.HtmlEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ContentAbstract"].ToString()),HttpUtility.HtmlEncode(QueryStringkeyword),0,""));
          result.Append("</font><br/>\r\n<font class=\"url\">");
          // For detail pages the host line comes from the current request URL, so every such row
          // shows this server's host.
          result.Append(GetShortUrl(HttpContext.Current.Request.Url.ToString()));
          result.Append("</font>\r\n</a>\r\n");
          result.Append("\r\n");
        }
        result.Append("\r\n");
      }
      result.Append("\r\n");
      if(_dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString() != "")
      {
        result.Append("\r\n");
        _choose8IsBreak = false;
        result.Append("\r\n");
        // Chooses the prefix for the title anchor; the abstract anchor below repeats the same test
        // with a separate flag.
        if(!_choose8IsBreak && _dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString().StartsWith("upload/"))
        {
          _choose8IsBreak = true;
          result.Append("<a href=\"");
          result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverbaseurl"));
          result.Append(HttpUtility.HtmlAttributeEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString()));
          result.Append("\" target=\"_blank\">");
        }
        result.Append("\r\n");
        if(!_choose8IsBreak)
        {
          result.Append("<a href=\"");
          result.Append(HttpUtility.HtmlAttributeEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString()));
          result.Append("\" target=\"_blank\">");
        }
        result.Append("\r\n");
        result.Append("\r\n<font class=\"title\">");
        result.Append(Text.HighlightSubstring(HttpUtility.HtmlEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["Title"].ToString()),HttpUtility.HtmlEncode(QueryStringkeyword),0,""));
        result.Append("</font>\r\n</a><br/>\r\n");
        _choose9IsBreak = false;
        result.Append("\r\n");
        if(!_choose9IsBreak && _dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString().StartsWith("upload/"))
        {
          _choose9IsBreak = true;
          result.Append("<a href=\"");
          result.Append(LordaTor.WebUtility.CurrentContext.GetApplicationString("advertisementserverbaseurl"));
          result.Append(HttpUtility.HtmlAttributeEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString()));
          result.Append("\" target=\"_blank\">");
        }
        result.Append("\r\n");
        if(!_choose9IsBreak)
        {
          result.Append("<a href=\"");
          result.Append(HttpUtility.HtmlAttributeEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString()));
          result.Append("\" target=\"_blank\">");
        }
        result.Append("\r\n");
        result.Append("\r\n<font class=\"content\">");
        result.Append(Text.HighlightSubstring(HttpUtility.HtmlEncode(_dataTable3.Rows[_dataTable3Rows1RowIndex]["ContentAbstract"].ToString()),HttpUtility.HtmlEncode(QueryStringkeyword),0,""));
        result.Append("</font><br/>\r\n<font class=\"url\">");
        // For external links the host line is derived from LinkUrl and HTML-encoded.
        result.Append(HttpUtility.HtmlEncode(GetShortUrl(_dataTable3.Rows[_dataTable3Rows1RowIndex]["LinkUrl"].ToString())));
        result.Append("</font>\r\n</a>\r\n");
      }
      result.Append("\r\n</div>\r\n");
    }

    private string GetShortUrl(string url)
    {
      if (url == "") { return url; }
      url = url.ToLower();
      url = url.Replace("http://", "");
      if (url.Contains("/")) { url = url.Substring(0, url.IndexOf('/')); }

      return url;
    }
  }
}
