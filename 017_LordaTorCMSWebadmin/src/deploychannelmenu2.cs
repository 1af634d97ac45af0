/*
 * Builds a site's channel-tree admin page, or a bracketed list for one of two AJAX actions, into
 * the reusable Result buffer. GenerateActivePage or GenerateStaticPage sets the link mode, then
 * Load clears the buffer and runs four steps in order. Control1 caches server URLs at application
 * level and syncs the "site" cookie. Control2 makes sure the session holds an admin account. The
 * account check follows, then DataRow1 picks the output from QueryString_action. Callers must fill
 * the public QueryString fields first, and each DataTable is held in a field only while its rows
 * are written.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using LordaTor;
using LordaTor.CMS.BLL;
using LordaTor.CMS.Web;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
  using DateTime = System.DateTime;
  using Convert = System.Convert;
  public class deploychannelmenu2 : IDisposable
  {
    /// <summary>
    /// Reused across generations because Load empties it first; 3818 is only the starting capacity
    /// and the builder grows past it.
    /// </summary>
    public StringBuilder Result = new StringBuilder(3818);
    public string QueryStringsiteid;
    /// <summary>
    /// Both this and QueryString_channelid can write the current site's entry in the "site" cookie;
    /// when both are set, Control1 writes QueryString_channelid last, so it wins.
    /// </summary>
    public string QueryStringchannelid;
    public string QueryString_channelid;
    public string QueryString_action;
    public string QueryString_parentid;
    public string QueryString_id;
    /// <summary>
    /// When this parses as an integer it becomes the tree's selectedID; when it is null, the
    /// channel remembered in the cookie for this site is opened instead.
    /// </summary>
    public string QueryStringselectedid;
    private string _applicationPath;
    private string _physicalApplicationPath;
    private string _directoryPath;
    private bool _isStaticMode;
    private bool _hasBaseFileName;
    private string _generateBaseFileName;
    private string _generateFileExtension;
    /// <summary>
    /// Built in Load by GetBaseUrl(null) and emitted as the script's baseurl, ending in "&amp;"
    /// when any parameter was added.
    /// </summary>
    private string _Url;
    /// <summary>
    /// A single site row; disposing it means disposing the row's whole Table.
    /// </summary>
    private DataRow _dataRow1;
    private DataTable _dataTable1;
    private string _dataTable1Order;
    /// <summary>
    /// Shared cursor: the row helpers read the current row through this index, so it must point at
    /// the intended row before each helper call.
    /// </summary>
    private int _dataTable1Rows1RowIndex;
    private DataTable _dataTable2;
    private string _dataTable2Order;
    private int _dataTable2Rows1RowIndex;
    private DataTable _dataTable3;
    private string _dataTable3Order;
    private int _dataTable3Rows1RowIndex;

    /// <summary>
    /// directoryPath prefixes the page link in GetBaseUrl, physicalApplicationPath locates
    /// application.config, and applicationPath is appended to the request's directory URL when
    /// server URLs are resolved.
    /// </summary>
    public deploychannelmenu2(string applicationPath, string physicalApplicationPath, string directoryPath)
    {
      this._applicationPath = applicationPath;
      this._physicalApplicationPath = physicalApplicationPath;
      this._directoryPath = directoryPath;
    }

    ~deploychannelmenu2()
    {
      this.Dispose(false);
    }

    /// <summary>
    /// Releases any table still held when generation stops early, for example when Response.End
    /// ends the request partway through a loop; each field is nulled so a second call does nothing.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      if (this._dataRow1 != null)
      {
        this._dataRow1.Table.Dispose();
        this._dataRow1 = null;
      }
      if (this._dataTable1 != null)
      {
        this._dataTable1.Dispose();
        this._dataTable1 = null;
      }
      if (this._dataTable2 != null)
      {
        this._dataTable2.Dispose();
        this._dataTable2 = null;
      }
      if (this._dataTable3 == null)
        return;
      this._dataTable3.Dispose();
      this._dataTable3 = null;
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Live mode: GetUrl will produce "?name=value" query links instead of file names.
    /// </summary>
    public StringBuilder GenerateActivePage()
    {
      this._isStaticMode = false;
      this.Load();
      return this.Result;
    }

    /// <summary>
    /// Static mode: fileName comes from GetUrl(null, null). With baseFileName null, siteid "3",
    /// channelid and selectedid empty, and extension ".html", it traces to
    /// "deploychannelmenu2siteid3.html". With baseFileName "pages/" it becomes "pages/index.html".
    /// </summary>
    public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
    {
      this._isStaticMode = true;
      if (baseFileName != null)
      {
        this._hasBaseFileName = true;
        this._generateBaseFileName = baseFileName;
      }
      else
      {
        this._hasBaseFileName = false;
        this._generateBaseFileName = "deploychannelmenu2";
      }
      this._generateFileExtension = extension;
      this.Load();
      fileName = this.GetUrl(null, null);
      return this.Result;
    }

    private void Load()
    {
      // Computed before any output, so the link reflects the query fields as they were set by the
      // caller.
      this._Url = this.GetBaseUrl(null);
      StringBuilder stringBuilder = this.Result;
      // Result is shared across calls, so earlier output is cleared before anything is appended.
      if (stringBuilder.Length > 0)
        stringBuilder.Remove(0, stringBuilder.Length);
      this.Control1(stringBuilder);
      stringBuilder.Append("\r\n");
      this.Control2(stringBuilder);
      stringBuilder.Append("\r\n");
      // Control2 must run first: it either fills the session account or ends the response, so the
      // cast here has a value to read. Any account other than 10001 gets a fixed message and the
      // response ends.
      if ((int) CurrentContext.GetSession("adminserveraccountid") != 10001)
      {
        stringBuilder.Append("\r\n没有权限\r\n");
        HttpContext.Current.Response.End();
        stringBuilder.Append("\r\n");
      }
      stringBuilder.Append("\r\n");
      this.DataRow1(stringBuilder);
      stringBuilder.Append("\r\n");
    }

    /// <summary>
    /// Returns "&lt;directoryPath&gt;deploychannelmenu2.ashx?" followed by every set parameter
    /// except key. For example, siteid "3", selectedid "7" and key null give
    /// "...ashx?siteid=3&amp;selectedid=7&amp;". The trailing "&amp;" lets script code append
    /// further parameters directly.
    /// </summary>
    private string GetBaseUrl(string key)
    {
      string url = this._directoryPath + "deploychannelmenu2.ashx?";
      bool isFirst = true;
      if (key != "siteid" && this.QueryStringsiteid != null)
      {
        isFirst = false;
        url = url + "siteid=" + this.QueryStringsiteid;
      }
      if (key != "channelid" && this.QueryStringchannelid != null)
      {
        if (isFirst)
        {
          isFirst = false;
          url = url + "channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
        }
        else
          url = url + "&channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
      }
      if (key != "selectedid" && this.QueryStringselectedid != null)
      {
        if (isFirst)
        {
          isFirst = false;
          url = url + "selectedid=" + HttpUtility.UrlEncode(this.QueryStringselectedid);
        }
        else
          url = url + "&selectedid=" + HttpUtility.UrlEncode(this.QueryStringselectedid);
      }
      if (!isFirst)
        url += "&";
      return url;
    }

    /// <summary>
    /// Returns a link to this page with the parameter named key replaced by value; a null value
    /// drops that parameter. In live mode, siteid "3", channelid "5", key "channelid" and value "9"
    /// give "?siteid=3&amp;channelid=9".
    /// </summary>
    private string GetUrl(string key, string value)
    {
      if (this._isStaticMode)
      {
        string fileName = this._generateBaseFileName;
        // With an explicit base name, query values never enter the file name. Key null gives the
        // base plus extension, with "index" inserted after a trailing '/'. A key with null value
        // gives the base without extension. A key with a value gives "." for an empty base, or the
        // base plus extension unless it ends in '/'.
        if (this._hasBaseFileName)
        {
          if (key == null)
          {
            if (fileName == "" || fileName[fileName.Length - 1] == '/')
              fileName += "index";
            fileName += this._generateFileExtension;
          }
          else if (value == null)
          {
            if (fileName == "" || fileName[fileName.Length - 1] == '/')
              fileName += "index";
          }
          else if (fileName == "")
          {
            fileName = ".";
          }
          else
          {
            if (fileName[fileName.Length - 1] != '/')
              fileName += this._generateFileExtension;
          }
        }
        else
        {
          // Without a base name, each non-empty parameter is glued on as its name followed by its
          // value, with no separators, e.g. "deploychannelmenu2siteid3channelid5".
          if (key == "siteid")
          {
            if (value != null)
              fileName = fileName + "siteid" + value;
          }
          else if (!string.IsNullOrEmpty(this.QueryStringsiteid))
            fileName = fileName + "siteid" + this.QueryStringsiteid;
          if (key == "channelid")
          {
            if (value != null)
              fileName = fileName + "channelid" + HttpUtility.UrlEncode(value);
          }
          else if (!string.IsNullOrEmpty(this.QueryStringchannelid))
            fileName = fileName + "channelid" + HttpUtility.UrlEncode(this.QueryStringchannelid);
          if (key == "selectedid")
          {
            if (value != null)
              fileName = fileName + "selectedid" + HttpUtility.UrlEncode(value);
          }
          else if (!string.IsNullOrEmpty(this.QueryStringselectedid))
            fileName = fileName + "selectedid" + HttpUtility.UrlEncode(this.QueryStringselectedid);
          // The extension is left off only when a key is given with a null value.
          if (key == null || value != null)
            fileName += this._generateFileExtension;
        }
        return fileName;
      }
      string url = "?";
      bool isFirst = true;
      if (key == "siteid")
      {
        if (value != null)
        {
          isFirst = false;
          url = url + "siteid=" + value;
        }
      }
      else if (this.QueryStringsiteid != null)
      {
        isFirst = false;
        url = url + "siteid=" + this.QueryStringsiteid;
      }
      if (key == "channelid")
      {
        if (value != null)
        {
          if (isFirst)
          {
            isFirst = false;
            url = url + "channelid=" + HttpUtility.UrlEncode(value);
          }
          else
            url = url + "&channelid=" + HttpUtility.UrlEncode(value);
        }
      }
      else if (this.QueryStringchannelid != null)
      {
        if (isFirst)
        {
          isFirst = false;
          url = url + "channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
        }
        else
          url = url + "&channelid=" + HttpUtility.UrlEncode(this.QueryStringchannelid);
      }
      if (key == "selectedid")
      {
        if (value != null)
        {
          if (isFirst)
          {
            isFirst = false;
            url = url + "selectedid=" + HttpUtility.UrlEncode(value);
          }
          else
            url = url + "&selectedid=" + HttpUtility.UrlEncode(value);
        }
      }
      else if (this.QueryStringselectedid != null)
      {
        if (isFirst)
        {
          isFirst = false;
          url = url + "selectedid=" + HttpUtility.UrlEncode(this.QueryStringselectedid);
        }
        else
          url = url + "&selectedid=" + HttpUtility.UrlEncode(this.QueryStringselectedid);
      }
      return url;
    }

    private void Control1(StringBuilder result)
    {
      if (CurrentContext.GetApplication("cmsadminurl") == null)
      {
        string absoluteUri = HttpContext.Current.Request.Url.AbsoluteUri;
        if (absoluteUri.IndexOf('?') > -1)
          absoluteUri = absoluteUri.Substring(0, absoluteUri.IndexOf('?'));
        string url = absoluteUri.Substring(0, absoluteUri.LastIndexOf('/') + 1);
        XmlDocument document = ConfigFile.Read(this._physicalApplicationPath + "application.config");
        if (CurrentContext.GetApplication("adminservernextclienturl") == null)
        {
          if (CurrentContext.GetApplication("adminserverurl") == null)
          {
            string serverurl = document.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
            if (serverurl == "")
              serverurl = url + this._applicationPath;
            else if (serverurl[0] == '/')
            {
              string host = url.Substring(url.IndexOf("://") + 3);
              serverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
            }
            else if (serverurl.IndexOf(":") < 0)
              serverurl = url + this._applicationPath + serverurl;
            HttpContext.Current.Application["adminserverurl"] = serverurl;
            // Key and vector are cached only together with serverurl, while nextclienturl is
            // refreshed whenever it alone is missing.
            HttpContext.Current.Application["adminserverkey"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
            HttpContext.Current.Application["adminservervector"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
          }
          HttpContext.Current.Application["adminservernextclienturl"] = document.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
        }
        if (CurrentContext.GetApplication("userservernextclienturl") == null)
        {
          if (CurrentContext.GetApplication("userserverurl") == null)
          {
            string serverurl = document.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
            if (serverurl == "")
              serverurl = url + this._applicationPath;
            else if (serverurl[0] == '/')
            {
              string host = url.Substring(url.IndexOf("://") + 3);
              serverurl = url.Substring(0, url.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + serverurl;
            }
            else if (serverurl.IndexOf(":") < 0)
              serverurl = url + this._applicationPath + serverurl;
            HttpContext.Current.Application["userserverurl"] = serverurl;
            HttpContext.Current.Application["userserverkey"] = document.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
            HttpContext.Current.Application["userservervector"] = document.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
          }
          HttpContext.Current.Application["userservernextclienturl"] = document.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
        }
        if (CurrentContext.GetApplication("cmsurl") == null)
          HttpContext.Current.Application["cmsurl"] = url + this._applicationPath;
        HttpContext.Current.Application["cmsadminurl"] = url;
      }
      result.Append("\r\n");
      // Cookie sync needs a siteid.
      if (this.QueryStringsiteid == null)
        return;
      // Returns when nothing would change: the cookie's id equals siteid, and each channel
      // parameter is either null or equal to the cookie entry for this site.
      if (!(this.QueryStringsiteid != CurrentContext.GetCookie("site", "id")) && (this.QueryStringchannelid == null || !(this.QueryStringchannelid != CurrentContext.GetCookie("site", this.QueryStringsiteid))) && (this.QueryString_channelid == null || !(this.QueryString_channelid != CurrentContext.GetCookie("site", this.QueryStringsiteid))))
        return;
      // The request's existing cookie is reused, so entries stored for other sites survive the
      // rewrite. It is scoped to the application path and lasts 100 days.
      HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
      if (cookie == null)
        cookie = new HttpCookie("site");
      cookie.Path = HttpContext.Current.Request.ApplicationPath;
      cookie.Expires = DateTime.Now.AddDays(100.0);
      if (CurrentContext.GetCookie("site", "id") != this.QueryStringsiteid)
        cookie["id"] = this.QueryStringsiteid;
      if (this.QueryStringchannelid != null)
        cookie[this.QueryStringsiteid] = this.QueryStringchannelid;
      if (this.QueryString_channelid != null)
        cookie[this.QueryStringsiteid] = this.QueryString_channelid;
      HttpContext.Current.Response.Cookies.Add(cookie);
    }

    /// <summary>
    /// An account already in the session means nothing to do. With no "adminserveraccount" cookie,
    /// a script sends the top window to the admin server's login page, with backurl set to
    /// cmsadminurl plus "index.html", and the response ends.
    /// </summary>
    private void Control2(StringBuilder result)
    {
      if (CurrentContext.GetSession("adminserveraccountid") != null)
        return;
      if (CurrentContext.GetCookie("adminserveraccount", "data") == null)
      {
        HttpContext.Current.Response.Write(string.Concat(new string[5]{ "<script>top.location='", CurrentContext.GetApplicationString("adminserverurl"), "login.ashx?backurl=", HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html"), "';</script>" }));
        HttpContext.Current.Response.End();
      }
      else
      {
        try
        {
          // The cookie data is decrypted, then re-encrypted with ",<current time>" appended, using
          // the application-level key and vector. The result is sent to the login page's relogin
          // action.
          string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
          string encryptedData = LordaTor.Security.AESEncrypt(data + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
          string reloginResult;
          reloginResult = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + encryptedData, 10000, Encoding.UTF8);
          // A non-empty reply is read as "id,fullname", e.g. "10001,Admin" stores 10001 and
          // "Admin" in the session. Empty fields are removed before indexing.
          if (reloginResult != "")
          {
            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(reloginResult.Split(new char[1]
            {
              ','
            }, StringSplitOptions.RemoveEmptyEntries)[0]);
            HttpContext.Current.Session["adminserveraccountfullname"] = reloginResult.Split(new char[1]
            {
              ','
            }, StringSplitOptions.RemoveEmptyEntries)[1];
          }
          else
          {
            // An empty reply overwrites the account cookie with an empty, HttpOnly one and then
            // redirects to login. For a DNS host with at least two labels, the domain becomes its
            // last two labels, so "cms.example.org" gives ".example.org". IP hosts and
            // single-label hosts get "".
            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
            string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new string[1]
            {
              "."
            }, StringSplitOptions.RemoveEmptyEntries);
            HttpCookie httpCookie = new HttpCookie("adminserveraccount");
            httpCookie.Domain = !(HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) || hostLabels.Length <= 1 ? "" : "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1];
            httpCookie.Path = "/";
            httpCookie.Expires = DateTime.Now.AddDays(1.0);
            httpCookie.HttpOnly = true;
            HttpContext.Current.Response.Cookies.Add(httpCookie);
            HttpContext.Current.Response.Write(string.Concat(new string[5]{ "<script>top.location='", CurrentContext.GetApplicationString("adminserverurl"), "login.ashx?backurl=", HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html"), "';</script>" }));
            HttpContext.Current.Response.End();
          }
        }
        catch
        {
          // Any exception from decrypting, requesting or parsing takes the same path as an empty
          // relogin reply: empty cookie, then redirect to login.
          HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
          string[] hostLabels = HttpContext.Current.Request.Url.Host.Split(new string[1]
          {
            "."
          }, StringSplitOptions.RemoveEmptyEntries);
          HttpCookie httpCookie = new HttpCookie("adminserveraccount");
          httpCookie.Domain = !(HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns) || hostLabels.Length <= 1 ? "" : "." + hostLabels[hostLabels.Length - 2] + "." + hostLabels[hostLabels.Length - 1];
          httpCookie.Path = "/";
          httpCookie.Expires = DateTime.Now.AddDays(1.0);
          httpCookie.HttpOnly = true;
          HttpContext.Current.Response.Cookies.Add(httpCookie);
          HttpContext.Current.Response.Write(string.Concat(new string[5]{ "<script>top.location='", CurrentContext.GetApplicationString("adminserverurl"), "login.ashx?backurl=", HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html"), "';</script>" }));
          HttpContext.Current.Response.End();
        }
      }
    }

    /// <summary>
    /// siteid must parse as an integer. When no site row is found, nothing more is appended after
    /// the earlier line breaks.
    /// </summary>
    private void DataRow1(StringBuilder result)
    {
      this._dataRow1 = Utility.GetSite(int.Parse(this.QueryStringsiteid));
      if (this._dataRow1 == null)
        return;
      result.Append("\r\n");
      // The AJAX actions emit only a bracketed list and end the response, so the HTML page below
      // is never written for them.
      if (this.QueryString_action == "getchildren")
      {
        result.Append("\r\n[\r\n");
        this.DataTable1(result);
        result.Append("\r\n]\r\n");
        HttpContext.Current.Response.End();
        result.Append("\r\n");
      }
      result.Append("\r\n");
      if (this.QueryString_action == "getlocation")
      {
        result.Append("\r\n[\r\n");
        this.DataTable2(result);
        result.Append("\r\n]\r\n");
        HttpContext.Current.Response.End();
        result.Append("\r\n");
      }
      result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<link rel=\"stylesheet\" href=\"css/tree.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script src=\"js/tree.js\"></script>\r\n<script>IsRely=false;</script>\r\n</head>\r\n<body>\r\n");
      this.DataTable3(result);
      result.Append("\r\n<div id=\"dtree\" class=\"dtree\">\r\n<script type=\"text/javascript\">\r\nbaseurl = \"");
      result.Append(this._Url);
      result.Append("\";\r\nmenu = new dTree(\"menu\",\"dtree\",\"goods\");\r\nmenu.config.target=\"main\";\r\n");
      int openedId;
      // The remembered channel from the cookie is opened only when no selectedid was given, and
      // only if that cookie value parses as an integer.
      if (this.QueryStringselectedid == null && CurrentContext.GetCookie("site", this.QueryStringsiteid) != null && int.TryParse(CurrentContext.GetCookie("site", this.QueryStringsiteid), out openedId))
      {
        result.Append("\r\nmenu.config.openedID=");
        result.Append(openedId);
        result.Append(";\r\n");
      }
      result.Append("\r\n");
      int selectedId;
      if (this.QueryStringselectedid != null && int.TryParse(this.QueryStringselectedid, out selectedId))
      {
        result.Append("\r\nmenu.config.selectedID=");
        result.Append(selectedId);
        result.Append(";\r\n");
      }
      // Root node 0 with parent -1 shows the site name, HTML-encoded and then
      // JavaScript-string-encoded so it fits inside the double-quoted literal. Its link adds a
      // top-level channel (parentid=0).
      result.Append("\r\nmenu.add(0,-1,\"");
      result.Append(HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(this._dataRow1["FullName"].ToString())));
      result.Append("\",false,\"addchannel.ashx?siteid=");
      result.Append(this.QueryStringsiteid);
      result.Append("&parentid=0&_id=0\");\r\nmenu.show();\r\nmenu.getChildren(0);\r\n</script>\r\n</div>\r\n</body>\r\n</html>\r\n");
      // Released here as soon as its name has been written, rather than waiting for Dispose.
      this._dataRow1.Table.Dispose();
      this._dataRow1 = null;
    }

    /// <summary>
    /// Lists the child channels under QueryString_parentid for the session account as
    /// "[id,'name',childCount,'link',icons]" items. The first item has no leading comma and each
    /// later item gets one. The inner bound, index + Count - 1 capped at Count, writes all
    /// remaining rows in one pass, so the outer loop runs once. With 3 rows, row 0 uses Row1, then
    /// rows 1 and 2 use Row2.
    /// </summary>
    private void DataTable1(StringBuilder result)
    {
      this._dataTable1Order = "";
      this._dataTable1 = Utility.GetEditorChannelTop((int) CurrentContext.GetSession("adminserveraccountid"), int.Parse(this.QueryStringsiteid), int.Parse(this.QueryString_parentid), (byte) 1);
      if (this._dataTable1 != null && this._dataTable1.Rows.Count > 0)
      {
        result.Append("\r\n");
        this._dataTable1Rows1RowIndex = 0;
        while (this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
        {
          result.Append("\r\n");
          this.DataTable1Rows1Row1(result);
          ++this._dataTable1Rows1RowIndex;
          result.Append("\r\n");
          int num = this._dataTable1Rows1RowIndex + (this._dataTable1.Rows.Count - 1);
          if (num > this._dataTable1.Rows.Count)
            num = this._dataTable1.Rows.Count;
          while (this._dataTable1Rows1RowIndex < num)
          {
            this.DataTable1Rows1Row2(result);
            ++this._dataTable1Rows1RowIndex;
          }
          result.Append("\r\n");
        }
        result.Append("\r\n");
      }
      if (this._dataTable1 == null)
        return;
      this._dataTable1.Dispose();
      this._dataTable1 = null;
    }

    /// <summary>
    /// Type 1, 2 and 3 each append one icon pair. For any other Type nothing follows the last comma
    /// before "]".
    /// </summary>
    private void DataTable1Rows1Row1(StringBuilder result)
    {
      result.Append("[");
      result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
      result.Append(",'");
      result.Append(this.HtmlEncode1());
      result.Append("',");
      result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ChildCount"].ToString());
      result.Append(",'updatechannel.ashx?siteid=");
      result.Append(this.QueryStringsiteid);
      result.Append("&id=");
      result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
      result.Append("',");
      if (Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) == 1)
        result.Append("'null.gif','null.gif'");
      if (Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) == 2)
        result.Append("'quote.gif','quote.gif'");
      if (Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) == 3)
        result.Append("'article.gif','article.gif'");
      result.Append("]");
    }

    /// <summary>
    /// Reads FullName from the row at the shared cursor and HTML-encodes it.
    /// </summary>
    private string HtmlEncode1()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["FullName"].ToString());
      return HttpUtility.HtmlEncode(stringBuilder.ToString());
    }

    /// <summary>
    /// Same item as DataTable1Rows1Row1 but prefixed with "," as a separator.
    /// </summary>
    private void DataTable1Rows1Row2(StringBuilder result)
    {
      result.Append(",[");
      result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
      result.Append(",'");
      result.Append(this.HtmlEncode2());
      result.Append("',");
      result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ChildCount"].ToString());
      result.Append(",'updatechannel.ashx?siteid=");
      result.Append(this.QueryStringsiteid);
      result.Append("&id=");
      result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["ID"].ToString());
      result.Append("',");
      if (Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) == 1)
        result.Append("'null.gif','null.gif'");
      if (Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) == 2)
        result.Append("'quote.gif','quote.gif'");
      if (Convert.ToInt32(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["Type"]) == 3)
        result.Append("'article.gif','article.gif'");
      result.Append("]");
    }

    private string HtmlEncode2()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["FullName"].ToString());
      return HttpUtility.HtmlEncode(stringBuilder.ToString());
    }

    /// <summary>
    /// Writes the IDs returned for QueryString_id as a comma-separated list in table row order,
    /// e.g. rows 1, 4, 9 give "1,4,9". The loop follows the same single-pass pattern as DataTable1.
    /// </summary>
    private void DataTable2(StringBuilder result)
    {
      this._dataTable2Order = "";
      this._dataTable2 = Utility.GetChannelPath(int.Parse(this.QueryStringsiteid), int.Parse(this.QueryString_id));
      if (this._dataTable2 != null && this._dataTable2.Rows.Count > 0)
      {
        result.Append("\r\n");
        this._dataTable2Rows1RowIndex = 0;
        while (this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex)
        {
          result.Append("\r\n");
          this.DataTable2Rows1Row1(result);
          ++this._dataTable2Rows1RowIndex;
          result.Append("\r\n");
          int num = this._dataTable2Rows1RowIndex + (this._dataTable2.Rows.Count - 1);
          if (num > this._dataTable2.Rows.Count)
            num = this._dataTable2.Rows.Count;
          while (this._dataTable2Rows1RowIndex < num)
          {
            this.DataTable2Rows1Row2(result);
            ++this._dataTable2Rows1RowIndex;
          }
          result.Append("\r\n");
        }
        result.Append("\r\n");
      }
      if (this._dataTable2 == null)
        return;
      this._dataTable2.Dispose();
      this._dataTable2 = null;
    }

    private void DataTable2Rows1Row1(StringBuilder result)
    {
      result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
    }

    private void DataTable2Rows1Row2(StringBuilder result)
    {
      result.Append(",");
      result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["ID"].ToString());
    }

    /// <summary>
    /// Site rows for the session account are used only to decide whether the collapse image is
    /// shown. With the same loop pattern, only the first row reaches DataTable3Rows1Row1.
    /// </summary>
    private void DataTable3(StringBuilder result)
    {
      this._dataTable3Order = "";
      this._dataTable3 = Utility.GetEditorSiteTop((int) CurrentContext.GetSession("adminserveraccountid"), 0, (byte) 1);
      if (this._dataTable3 != null && this._dataTable3.Rows.Count > 0)
      {
        result.Append("\r\n");
        this._dataTable3Rows1RowIndex = 0;
        while (this._dataTable3.Rows.Count > this._dataTable3Rows1RowIndex)
        {
          this.DataTable3Rows1Row1(result);
          ++this._dataTable3Rows1RowIndex;
          int num = this._dataTable3Rows1RowIndex + (this._dataTable3.Rows.Count - 1);
          if (num > this._dataTable3.Rows.Count)
            num = this._dataTable3.Rows.Count;
          while (this._dataTable3Rows1RowIndex < num)
          {
            this.DataTable3Rows1Row2(result);
            ++this._dataTable3Rows1RowIndex;
          }
        }
        result.Append("\r\n");
      }
      if (this._dataTable3 == null)
        return;
      this._dataTable3.Dispose();
      this._dataTable3 = null;
    }

    /// <summary>
    /// The image is skipped only when the table has at most one row and that row's ChildCount is
    /// zero or less. More than one site, or a first site with children, shows it.
    /// </summary>
    private void DataTable3Rows1Row1(StringBuilder result)
    {
      if (this._dataTable3.Rows.Count <= 1 && Convert.ToInt32(this._dataTable3.Rows[this._dataTable3Rows1RowIndex]["ChildCount"]) <= 0)
        return;
      result.Append("<img src=\"images/closemenu.gif\" class=\"rely\" onclick=\"Rely(this);return false;\"/>");
    }

    /// <summary>
    /// Writes nothing: the remaining rows only advance the shared index.
    /// </summary>
    private void DataTable3Rows1Row2(StringBuilder result)
    {
    }
  }
}
