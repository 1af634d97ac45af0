/*
 * Renders the admin recycle-bin page for one site's deleted quotes and writes the whole HTML into
 * the shared Result buffer, after first carrying out any restore or permanent-delete request. The
 * caller fills the public QueryString* and Form* fields, then calls GenerateActivePage for
 * query-string links or GenerateStaticPage for file-name links; both run load. load records the
 * page number, builds the link prefixes and handles the tab cookie. It then runs control1, which
 * caches server URLs in application state and updates the site cookie, then control2 for login,
 * then a permission check, then datarow1. datarow1 loads the site row, runs the action in control3
 * and draws the grid through dataPaging. The per-row renderers and their encode helpers all read
 * the current row through the shared _datapaging_rows1_rowindex field, so they only work inside
 * the paging loop.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using LordaTor;
using LordaTor.CMS;
using LordaTor.WebUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.CMS.BLL;
using LordaTor.CMSQuote.BLL;
using LordaTor.AdminServer.BLL;
using LordaTor.FileServer.BLL;

namespace LordaTor.CMS.Web.admin
{
    /// <summary>
    /// Holds all request state in fields, so it is built and used once per request. Dispose and the
    /// finalizer both go through Dispose(bool), which releases the site row's table and the paging
    /// object if they are still held.
    /// </summary>
    public class listdeletedquote : IDisposable
    {
        /// <summary>
        /// Tab selector. When it is set, load stores it as the "listtab" value of the "site"
        /// cookie. When it is absent, a stored "1" sends the browser to the article list instead.
        /// </summary>
        public string QueryString_tab;
        public string QueryStringchannelid;
        public string QueryStringsiteid;
        /// <summary>
        /// Second channel id, read only when control1 updates the "site" cookie. When both channel
        /// ids are given, this one is written last and wins.
        /// </summary>
        public string QueryString_channelid;
        /// <summary>
        /// Only "undeletedquote" and "deletequote" trigger work in control3; any other value is
        /// ignored.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// Single quote id. When it is null, control3 acts on the posted Formid values instead.
        /// When it is set, the row with a matching ID is drawn with the "selected" class.
        /// </summary>
        public string QueryStringid;
        /// <summary>
        /// "1", "2" and "3" select the image, audio/video and attachment quote queries in getdata;
        /// null or any other value lists all quotes.
        /// </summary>
        public string QueryStringtype;
        public string QueryStringorder;
        /// <summary>
        /// Page number from the query string. getdata parses it with int.Parse, and static-mode
        /// file names use it when a base file name is given.
        /// </summary>
        public string QueryStringpageno;
        /// <summary>
        /// Values of the posted checkboxes named "id", used for batch restore or delete when
        /// QueryStringid is null.
        /// </summary>
        public string[] Formid;
        /// <summary>
        /// Posted page numbers. When present, load joins them with commas and they replace the
        /// query-string value in _requestpageno.
        /// </summary>
        public string[] Formpageno;

        /// <summary>
        /// Page number carried into generated links by getbaseurl and geturl; it stays null when
        /// neither the query string nor the form supplies one.
        /// </summary>
        private string _requestpageno;


        private string _applicationpath;
        private string _physicalapplicationpath;
        private string _directorypath;
        /// <summary>
        /// True while GenerateStaticPage runs; geturl then builds file names instead of query
        /// strings.
        /// </summary>
        private bool _isstaticmode;
        /// <summary>
        /// True only when GenerateStaticPage received a base file name. In that case static names
        /// depend on the page number alone, not on the other parameters.
        /// </summary>
        private bool _hasbasefilename;
        private string _generatebasefilename;
        private string _generatefileextension;

        private string _url;
        /// <summary>
        /// _type, _action and _id are listing URLs that end in their parameter name, so markup
        /// appends "=value". For example, with channelid=2 and siteid=5, _type is the directory
        /// path plus "listdeletedquote.ashx?channelid=2&amp;siteid=5&amp;type".
        /// </summary>
        private string _type;
        private string _id;
        private string _action;
        /// <summary>
        /// Site row from GetSite. datarow1 releases its table when it finishes; Dispose covers the
        /// case where rendering stops earlier.
        /// </summary>
        private DataRow _datarow1;
        public LordaTor.DataPaging _dataPaging;
        private string _datapaging_order;
            /// <summary>
            /// Index of the row being drawn. The row methods and the urlencode and htmlencode
            /// helpers all read the row at this index, so it must point at the current row while
            /// they run.
            /// </summary>
            private int _datapaging_rows1_rowindex;
            /// <summary>
            /// Set when a branch of the row-class choice has already written the opening tr, so
            /// later branches skip.
            /// </summary>
            private bool _choose1_isbreak;
            private bool _choose2_isbreak;
            /// <summary>
            /// Parsed CreateDate values for the three date styles in the first-row layout; 59 to 61
            /// do the same for the striped row.
            /// </summary>
            private LordaTor.DateTime _dateformat1;
            private LordaTor.DateTime _dateformat2;
            private LordaTor.DateTime _dateformat3;
        private bool _choose3_isbreak;
        private bool _choose4_isbreak;
        private LordaTor.DateTime _dateformat4;
        private LordaTor.DateTime _dateformat5;
        private LordaTor.DateTime _dateformat6;
            /// <summary>
            /// First and last page numbers of the visible pager window, set by datapaging_pagingno1
            /// before the links are drawn.
            /// </summary>
            private int _datapaging_pagingno1_beginno;
            private int _datapaging_pagingno1_endno;
            private int _datapaging_pagingno1_pl1_no;
            private int _datapaging_pagingno1_pr1_no;

        /// <summary>
        /// Site "Mode" column. 1 shows WEB and WAP visit links, 2 shows WEB only and 3 shows WAP
        /// only; any other value shows no visit column.
        /// </summary>
        private int _sitemode;
        /// <summary>
        /// Outcome of control3. A success with a message prints the message inside the #message
        /// div. A failure with a message emits a ShowMessageDialog script after the closing html
        /// tag.
        /// </summary>
        private bool _actionresult;
        private string _message;
        /// <summary>
        /// Output buffer returned by both Generate methods; load empties it at the start of each
        /// run, so the same instance can be run again.
        /// </summary>
        public StringBuilder Result = new StringBuilder(17732);

        /// <summary>
        /// _directorypath prefixes the listing links in getbaseurl, _physicalapplicationpath
        /// locates application.config, and _applicationpath is appended to the page's directory URL
        /// when server URLs are resolved.
        /// </summary>
        public listdeletedquote(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            _applicationpath = applicationPath;
            _physicalapplicationpath = physicalApplicationPath;
            _directorypath = directoryPath;
        }

        ~listdeletedquote()
        {
            Dispose(false);
        }

        /// <summary>
        /// Runs the same way from the finalizer and from Dispose. Each field is nulled after
        /// release, so a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_datarow1 != null)
            {
                _datarow1.Table.Dispose();
                _datarow1 = null;
            }
            if (_dataPaging != null)
            {
                _dataPaging.Dispose();
                _dataPaging = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer has nothing left to release once Dispose has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dynamic mode: geturl returns query strings that start with "?".
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isstaticmode = false;
            load();
            return Result;
        }

        /// <summary>
        /// Example: with base "list/", no page number and extension ".html", fileName becomes
        /// "list/index.html". With a null base and siteid=5, it becomes
        /// "listdeletedquotesiteid5.html", because every parameter is folded into the name.
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension) // extension是文件的扩展名，如html
        {
            _isstaticmode = true;
            if (baseFileName != null)
            {
                _hasbasefilename = true;
                _generatebasefilename = baseFileName;
            }
            else
            {
                _hasbasefilename = false;
                _generatebasefilename = "listdeletedquote";
            }
            _generatefileextension = extension;
            load();
            // The name is computed after load, so _requestpageno already holds the requested page.
            fileName = geturl(null, null); // 生成的文件名
            return Result;
        }


        private void load()
        {
            // 如果有pageno变量，则取变量传递到此
            if (this.QueryStringpageno != null)
            {
                _requestpageno = this.QueryStringpageno;
            }
            if (this.Formpageno != null)
            {
                // Example: posted values "2" and "3" give "2,3"; this replaces any query-string
                // page number.
                _requestpageno = string.Join(",", this.Formpageno);
            }
            // 设置_url

            _url = getbaseurl(null);
            _type = getbaseurl("type") + "type";
            _action = getbaseurl("_action") + "_action";
            _id = getbaseurl("id") + "id";
            StringBuilder result = this.Result;
            // Without this, a second run would append a second page to the output left by the
            // first.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            
            // 标签页判断与写入

            if (this.QueryString_tab == null)
            {
                // This only applies when neither a tab nor a channel was requested, so an explicit
                // request still shows the quote list.
                if (this.QueryStringchannelid == null && CurrentContext.GetCookie("site","listtab") == "1")
                {
                    HttpContext.Current.Response.Redirect("listdeletedarticle.ashx?siteid=" + this.QueryStringsiteid);
                }
            }
            else
            {
                // 标签页切换时，写cookie，下次打开定位此标签页
                HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
                if (cookie == null)
                {
                    cookie = new HttpCookie("site");
                }
                // The cookie is scoped to the application path and kept for 100 days.
                cookie.Path = HttpContext.Current.Request.ApplicationPath;
                cookie.Expires = System.DateTime.Now.AddDays(100);
                cookie["listtab"] = this.QueryString_tab;
                HttpContext.Current.Response.Cookies.Add(cookie);
            }
    
            result.Append(@"
");
            // control1 must run before control2, because control2 reads adminserverurl,
            // adminserverkey and adminservervector from application state, and control1 fills them
            // on the first request.
            control1(result);
            
            result.Append(@"
");
            control2(result);

            result.Append(@"
");
            // The casts assume control2 has put an account id in the session or has ended the
            // response. Account 10001, or any account that is a manager of the site, passes; every
            // other account has its response ended here.
            if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")))
            {
                result.Append(@"
没有权限
");
                HttpContext.Current.Response.End();
                result.Append(@"
");
            }

            result.Append(@"
");
            // Everything from the DOCTYPE onward is written by datarow1, and only when the site
            // row exists.
            datarow1(result);

            result.Append(@"
");
        }

        /// <summary>
        /// Builds this page's URL with every current parameter except key, in the order channelid,
        /// siteid, id, type, order, pageno. When at least one parameter was added, a trailing
        /// "&amp;" is appended so the caller can add key directly. With no parameters, the URL ends
        /// at "?".
        /// </summary>
        private string getbaseurl(string key)
        {
            string url = _directorypath + "listdeletedquote.ashx?";
            bool url_isfirst = true;

            if (key != "channelid"  && QueryStringchannelid != null)
            {
                url_isfirst = false;
                url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
            }
            if (key != "siteid"  && QueryStringsiteid != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "siteid=" + QueryStringsiteid;
                }
                else
                {
                    url += "&siteid=" + QueryStringsiteid;
                }
            }
            if (key != "id"  && QueryStringid != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "id=" + HttpUtility.UrlEncode(QueryStringid);
                }
                else
                {
                    url += "&id=" + HttpUtility.UrlEncode(QueryStringid);
                }
            }
            if (key != "type"  && QueryStringtype != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "type=" + HttpUtility.UrlEncode(QueryStringtype);
                }
                else
                {
                    url += "&type=" + HttpUtility.UrlEncode(QueryStringtype);
                }
            }
            if (key != "order"  && QueryStringorder != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "order=" + HttpUtility.UrlEncode(QueryStringorder);
                }
                else
                {
                    url += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
                }
            }
            // This uses _requestpageno, so a page number that arrived by form post is carried into
            // the links.
            if (key != "pageno" && _requestpageno != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "pageno=" + HttpUtility.UrlEncode(_requestpageno);
                }
                else
                {
                    url += "&pageno=" + HttpUtility.UrlEncode(_requestpageno);
                }
            }
            if (!url_isfirst)
            {
                url += "&";
            }
            return url;
        }

        /// <summary>
        /// Returns either a static file name or a query string for the current parameters, with key
        /// replaced by value. In both modes a null value drops that parameter, and a pageno of "1"
        /// is omitted from static names.
        /// </summary>
        private string geturl(string key, string value) // key是变化的，value是变化的值
        {
            string url;
            if (_isstaticmode)
            {
                url = _generatebasefilename;
                if (_hasbasefilename)
                {
                    // With a base file name, only the page number changes the name. Example: base
                    // "quotes/" with pageno "3" gives "quotes/indexpageno3.html", while pageno "1"
                    // gives just "quotes/".
                    if (key == "pageno") // 拿新值
                    {
                        if (value != null && value != "1")
                        {
                            // A base that is empty or ends in '/' names a directory, so "index" is
                            // inserted before the page suffix.
                            if (_generatebasefilename == "" || _generatebasefilename[_generatebasefilename.Length - 1] == '/')
                            {
                                url += "index";
                            }
                            url += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno != "1") // 拿询问值
                    {
                        if (_generatebasefilename == "" || _generatebasefilename[_generatebasefilename.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += "pageno" + QueryStringpageno;
                    }
                    // A null key asks for the file name of the page being generated, so the
                    // extension is always added.
                    if (key == null) // 总是拿终值，设置为文件名
                    {
                        if (url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += _generatefileextension;
                    }
                    else if (value == null) // 给前面生成的分支凑文件名
                    {
                        if (url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                    }
                    else // 给后面生成的数据行链接凑文件名
                    {
                        // A link that comes out empty becomes "." to point at the current
                        // directory. A name that ends in '/' is left as a directory link with no
                        // extension.
                        if (url == "")
                        {
                            url = ".";
                        }
                        else if (url[url.Length - 1] != '/')
                        {
                            url += _generatefileextension;
                        }
                    }
                }
                else
                {
                    // Without a base file name, every parameter is folded into the name as
                    // name+value pairs with no separator. Example: siteid 5, type 2, pageno 3
                    // gives "listdeletedquotesiteid5type2pageno3" plus the extension.
                    if (key == "channelid") // 拿新值
                    {
                        if (value != null)
                        {
                            url += "channelid" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringchannelid)) // 拿询问值
                    {
                        url += "channelid" + HttpUtility.UrlEncode(QueryStringchannelid);
                    }

                    if (key == "siteid") // 拿新值
                    {
                        if (value != null)
                        {
                            url += "siteid" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringsiteid)) // 拿询问值
                    {
                        url += "siteid" + QueryStringsiteid;
                    }

                    if (key == "id") // 拿新值
                    {
                        if (value != null)
                        {
                            url += "id" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringid)) // 拿询问值
                    {
                        url += "id" + QueryStringid;
                    }

                    if (key == "type") // 拿新值
                    {
                        if (value != null)
                        {
                            url += "type" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringtype)) // 拿询问值
                    {
                        url += "type" + HttpUtility.UrlEncode(QueryStringtype);
                    }

                    if (key == "order") // 拿新值
                    {
                        if (value != null)
                        {
                            url += "order" + HttpUtility.UrlEncode(value);
                        }
                    }
                    else if (!string.IsNullOrEmpty(QueryStringorder)) // 拿询问值
                    {
                        url += "order" + HttpUtility.UrlEncode(QueryStringorder);
                    }

                    if (key == "pageno") // 拿新值
                    {
                        if (value != null && value != "1")
                        {
                            url += "pageno" + value;
                        }
                    }
                    else if (!string.IsNullOrEmpty(_requestpageno) && _requestpageno != "1") // 拿询问值
                    {
                        url += "pageno" + _requestpageno;
                    }
                    // The extension is added for the generated file itself and for links that
                    // carry a value.
                    if (key == null || value != null) // 总是拿终值，设置为文件名
                    {
                        url += _generatefileextension;
                    }
                }
                return url;
            }
            // Dynamic mode: a query string that starts at "?" and holds the current parameters,
            // with key's value swapped in. Example: siteid=5 and _requestpageno "2" with
            // geturl("pageno","3") give "?siteid=5&pageno=3".
            url = "?";
            bool url_isfirst = true;
            if (key == "channelid")
            {
                if (value != null)
                {
                    url_isfirst = false;
                    url += "channelid=" + HttpUtility.UrlEncode(value);
                }
            }
            else if (QueryStringchannelid != null)
            {
                url_isfirst = false;
                url += "channelid=" + HttpUtility.UrlEncode(QueryStringchannelid);
            }
            if (key == "siteid")
            {
                if (value != null)
                {
                    if (url_isfirst)
                    {
                        url_isfirst = false;
                        url += "siteid=" + value;
                    }
                    else
                    {
                        url += "&siteid=" + value;
                    }
                }
            }
            else if (QueryStringsiteid != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "siteid=" + QueryStringsiteid;
                }
                else
                {
                    url += "&siteid=" + QueryStringsiteid;
                }
            }
            if (key == "id")
            {
                if (value != null)
                {
                    if (url_isfirst)
                    {
                        url_isfirst = false;
                        url += "id=" + value;
                    }
                    else
                    {
                        url += "&id=" + value;
                    }
                }
            }
            else if (QueryStringid != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "id=" + QueryStringid;
                }
                else
                {
                    url += "&id=" + QueryStringid;
                }
            }
            if (key == "type")
            {
                if (value != null)
                {
                    if (url_isfirst)
                    {
                        url_isfirst = false;
                        url += "type=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&type=" + HttpUtility.UrlEncode(value);
                    }
                }
            }
            else if (QueryStringtype != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "type=" + HttpUtility.UrlEncode(QueryStringtype);
                }
                else
                {
                    url += "&type=" + HttpUtility.UrlEncode(QueryStringtype);
                }
            }
            if (key == "order")
            {
                if (value != null)
                {
                    if (url_isfirst)
                    {
                        url_isfirst = false;
                        url += "order=" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        url += "&order=" + HttpUtility.UrlEncode(value);
                    }
                }
            }
            else if (QueryStringorder != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "order=" + HttpUtility.UrlEncode(QueryStringorder);
                }
                else
                {
                    url += "&order=" + HttpUtility.UrlEncode(QueryStringorder);
                }
            }
            if (key == "pageno")
            {
                if (value != null)
                {
                    if (url_isfirst)
                    {
                        url_isfirst = false;
                        url += "pageno=" + value;
                    }
                    else
                    {
                        url += "&pageno=" + value;
                    }
                }
            }
            else if (_requestpageno != null)
            {
                if (url_isfirst)
                {
                    url_isfirst = false;
                    url += "pageno=" + HttpUtility.UrlEncode(_requestpageno);
                }
                else
                {
                    url += "&pageno=" + HttpUtility.UrlEncode(_requestpageno);
                }
            }
            return url;
        }


    /// <summary>
    /// The first block runs only until "cmsadminurl" is in application state. It reads
    /// application.config once and caches the admin and user server URL, key, vector and
    /// next-client URL, plus the CMS URLs. The cookie block below runs on every request.
    /// </summary>
    private void control1(StringBuilder result)
    {
    if (CurrentContext.GetApplication("cmsadminurl") == null)
    {
        // 地址字符串保存到application

        string thepath = HttpContext.Current.Request.Url.AbsoluteUri;
        if (thepath.IndexOf('?') > -1)
        {
            thepath = thepath.Substring(0, thepath.IndexOf('?'));
        }
        thepath = thepath.Substring(0, thepath.LastIndexOf('/') + 1);

        // 从配置文件取值

        XmlDocument xmldoc = ConfigFile.Read(_physicalapplicationpath + "application.config");
        // The URL, key and vector are read only when adminserverurl is missing. nextclienturl has
        // its own guard, so it is filled even when the URL was already cached.
        if (CurrentContext.GetApplication("adminservernextclienturl") == null)
        {
            if (CurrentContext.GetApplication("adminserverurl") == null)
            {
                string adminserverurl = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value; // 取后台服务地址
                // An empty setting resolves to the directory URL plus the application path. A
                // setting that starts with '/' is rooted at the current scheme and host. A setting
                // with no ':' is taken relative to the directory URL plus the application path.
                // Anything else is used as an absolute URL.
                if (adminserverurl == "")
                {
                    adminserverurl = thepath + _applicationpath;
                }
                else if (adminserverurl[0] == '/')
                {
                    string host = thepath.Substring(thepath.IndexOf("://") + 3); // 去掉协议名部分，剩下主机部分
                    adminserverurl = thepath.Substring(0, thepath.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + adminserverurl;
                }
                else if (adminserverurl.IndexOf(":") < 0)
                {
                    adminserverurl = thepath + _applicationpath + adminserverurl;
                }
                HttpContext.Current.Application["adminserverurl"] = adminserverurl;
                HttpContext.Current.Application["adminserverkey"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                HttpContext.Current.Application["adminservervector"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
            }
            HttpContext.Current.Application["adminservernextclienturl"] = xmldoc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
        }
        // Resolves the user server URL with the same rules as the admin server.
        if (CurrentContext.GetApplication("userservernextclienturl") == null)
        {
            if (CurrentContext.GetApplication("userserverurl") == null)
            {
                string userserverurl = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value; // 取后台服务地址

                if (userserverurl == "")
                {
                    userserverurl = thepath + _applicationpath;
                }
                else if (userserverurl[0] == '/')
                {
                    string host = thepath.Substring(thepath.IndexOf("://") + 3); // 去掉协议名部分，剩下主机部分
                    userserverurl = thepath.Substring(0, thepath.IndexOf("://") + 3) + host.Substring(0, host.IndexOf('/')) + userserverurl;
                }
                else if (userserverurl.IndexOf(":") < 0)
                {
                    userserverurl = thepath + _applicationpath + userserverurl;
                }
                HttpContext.Current.Application["userserverurl"] = userserverurl;
                HttpContext.Current.Application["userserverkey"] = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                HttpContext.Current.Application["userservervector"] = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
            }
            HttpContext.Current.Application["userservernextclienturl"] = xmldoc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
        }
        if (CurrentContext.GetApplication("cmsurl") == null)
        {
            HttpContext.Current.Application["cmsurl"] = thepath + _applicationpath;
        }
        // This is written last and is the guard checked at the top, so a request that fails
        // partway through the setup reruns the whole block next time.
        HttpContext.Current.Application["cmsadminurl"] = thepath;
    }
result.Append(@"
");
        // cookie判断处理与写入，用于显示时展开树、显示常用链接，没有cookie的情况下第一个进来的显示展开。
        if (this.QueryStringsiteid != null)
        {
            // The cookie is rewritten only when the site differs from the stored "id", or when a
            // given channel differs from the channel stored under that site's id.
            if (this.QueryStringsiteid != CurrentContext.GetCookie("site", "id") || (this.QueryStringchannelid != null && this.QueryStringchannelid != CurrentContext.GetCookie("site", this.QueryStringsiteid)) || (this.QueryString_channelid != null && this.QueryString_channelid != CurrentContext.GetCookie("site", this.QueryStringsiteid)))
            {
                HttpCookie cookie = HttpContext.Current.Request.Cookies["site"];
                if (cookie == null)
                {
                    cookie = new HttpCookie("site");
                }
                cookie.Path = HttpContext.Current.Request.ApplicationPath;
                cookie.Expires = System.DateTime.Now.AddDays(100);

                if (CurrentContext.GetCookie("site", "id") != this.QueryStringsiteid)
                {
                    // The cookie keeps the last site under "id" and one channel per site, keyed by
                    // the site id.
                    cookie["id"] = this.QueryStringsiteid;
                }
                if (this.QueryStringchannelid != null)
                {
                    cookie[this.QueryStringsiteid] = this.QueryStringchannelid;
                }
                if (this.QueryString_channelid != null)
                {
                    cookie[this.QueryStringsiteid] = this.QueryString_channelid;
                }

                HttpContext.Current.Response.Cookies.Add(cookie);
            }
        }
    }
        /// <summary>
        /// Restores a login when the session has no account id. It decrypts the
        /// "adminserveraccount" cookie data with the cached key and vector, appends "," and the
        /// current time, re-encrypts it and sends it to the admin server's relogin URL with a
        /// timeout argument of 10000. Any failure clears the cookie and redirects the top window to
        /// the login page.
        /// </summary>
        private void control2(StringBuilder result)
        {
            // 判断登录，转登录页

            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        string data = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"));
                        string reloginData = LordaTor.Security.AESEncrypt(data + "," + System.DateTime.Now.ToString(),CurrentContext.GetApplicationString("adminserverkey"),CurrentContext.GetApplicationString("adminservervector"),true);
                        string returnvalue;
                        returnvalue = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + reloginData, 10000, System.Text.Encoding.UTF8);
                        // A non-empty reply is read as "id,fullname". An empty reply counts as a
                        // rejected login.
                        if (returnvalue != "")
                        {
                            // Empty entries are removed before indexing, so a reply with extra
                            // commas still yields id and name from its first two non-empty fields.
                            HttpContext.Current.Session["adminserveraccountid"] = int.Parse(returnvalue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            HttpContext.Current.Session["adminserveraccountfullname"] = returnvalue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // Clears the cookie by removing it from the response and then adding
                            // an empty one with the same name, path and domain.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hostnamearray = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie cookie = new HttpCookie("adminserveraccount");
                            // On a DNS host name the domain is the last two labels, so
                            // "cms.example.org" gives ".example.org". IP addresses and
                            // single-label hosts get "".
                            cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostnamearray.Length > 1 ? "." + hostnamearray[hostnamearray.Length - 2] + "." + hostnamearray[hostnamearray.Length - 1] : "";
                            cookie.Path = "/";
                            cookie.Expires = System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly = true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // Any exception, from decryption, the HTTP call or parsing, takes the same
                        // clear-and-redirect path as a rejected relogin.
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hostnamearray = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && hostnamearray.Length > 1 ? "." + hostnamearray[hostnamearray.Length - 2] + "." + hostnamearray[hostnamearray.Length - 1] : "";
                        cookie.Path = "/";
                        cookie.Expires = System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // Without a session or a cookie, the browser goes straight to the login page,
                    // with backurl set to the admin index.
                    HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    HttpContext.Current.Response.End();
                }
            }
        }

    /// <summary>
    /// If no site row matches the id, nothing after the leading newlines is written. The page is
    /// built only from a found row.
    /// </summary>
    private void datarow1(StringBuilder result)
    {
        _datarow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(this.QueryStringsiteid));
        if (_datarow1 != null)
        {
result.Append(@"

");
            // The mode must be read before the header and rows are drawn, because both choose the
            // visit column from it.
            _sitemode = System.Convert.ToInt32(_datarow1["Mode"]);
result.Append(@"
");
            // The action runs before dataPaging queries the data, so a restored or deleted quote
            // is already gone from the list that follows.
            control3(result);
result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""js/utility.js""></script>
</head>
<body>
<table width=""100%"">
<tr>
<td align=""left""><h2>");
result.Append(htmlencode1());
result.Append(@"</h2></td>
<td align=""right"">
<label>显示:</label><a href=""listdeletedarticle.ashx?_tab=1&siteid=");
result.Append(this.QueryStringsiteid);
result.Append(@""" target=""_self"">文章</a>/<b>引用</b>&nbsp;
<label>类型:</label>");
// The current type is shown in bold and the others become links. The "不限" (all) link uses _type
// with no "=value", so type is passed empty and getdata falls back to the full list.
if (this.QueryStringtype == null || this.QueryStringtype == "")
{
result.Append(@"<b>不限</b>/<a href=""");
result.Append(_type);
result.Append(@"=1"" target=""_self"">图片</a>/<a href=""");
result.Append(_type);
result.Append(@"=2"" target=""_self"">音视频</a>/<a href=""");
result.Append(_type);
result.Append(@"=3"" target=""_self"">附件</a>");
}
if (this.QueryStringtype == "1")
{
result.Append(@"<a href=""");
result.Append(_type);
result.Append(@""" target=""_self"">不限</a>/<b>图片</b>/<a href=""");
result.Append(_type);
result.Append(@"=2"" target=""_self"">音视频</a>/<a href=""");
result.Append(_type);
result.Append(@"=3"" target=""_self"">附件</a>");
}
if (this.QueryStringtype == "2")
{
result.Append(@"<a href=""");
result.Append(_type);
result.Append(@""" target=""_self"">不限</a>/<a href=""");
result.Append(_type);
result.Append(@"=1"" target=""_self"">图片</a>/<b>音视频</b>/<a href=""");
result.Append(_type);
result.Append(@"=3"" target=""_self"">附件</a>");
}
if (this.QueryStringtype == "3")
{
result.Append(@"<a href=""");
result.Append(_type);
result.Append(@""" target=""_self"">不限</a>/<a href=""");
result.Append(_type);
result.Append(@"=1"" target=""_self"">图片</a>/<a href=""");
result.Append(_type);
result.Append(@"=2"" target=""_self"">音视频</a>/<b>附件</b>");
}
result.Append(@"&nbsp;
</td>
</tr>
</table>
<hr/>

<div class=""datagrid"">
");
            dataPaging(result);
result.Append(@"
</div>

<div id=""message"">
");
            // The message arrives from the business layer through the ref parameter. Its line
            // breaks are turned into br tags before output.
            if (_actionresult && !string.IsNullOrEmpty(_message))
            {
                result.Append(@"
提示:");
            result.Append(_message.Replace(@"
", "<br/>"));
result.Append(@"
");
            }
result.Append(@"
</div>
</body>
</html>
");
            // A failure message is placed after the closing html tag as a dialog script, so it
            // appears over the page instead of in the #message div.
            if (!_actionresult && !string.IsNullOrEmpty(_message))
            {
                result.Append(@"
<script>ShowMessageDialog(""提示"",""");
result.Append(_message.Replace(@"
", "<br/>"));
result.Append("\");</script>\r\n");
            }
result.Append(@"
");
            // Releases the site table as soon as the page is drawn; Dispose then has nothing left
            // to do for it.
            _datarow1.Table.Dispose();
            _datarow1 = null;
        }
    }

    /// <summary>
    /// Carries out the requested action with QueryStringid when given, or else with the posted
    /// Formid values, and stores the outcome and message in _actionresult and _message.
    /// </summary>
    private void control3(StringBuilder result)
    {
result.Append(@"
");
        if (this.QueryString_action != null)
        {
            switch (this.QueryString_action)
            {
                case "undeletedquote":
                    if (this.QueryStringid != null)
                    {
                        _actionresult = LordaTor.CMSQuote.BLL.Action.UnDeletedQuote(ref _message, int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringid));
                    }
                    else
                    {
                        _actionresult = LordaTor.CMSQuote.BLL.Action.UnDeletedQuote(ref _message, int.Parse(this.QueryStringsiteid), LordaTor.Convert.ToInt(this.Formid));
                    }
                    break;
                // Unpublishing must succeed before the quote is deleted for good. If it fails, the
                // delete is not tried and _message keeps the unpublish message.
                case "deletequote":
                    if (this.QueryStringid != null)
                    {
                        _actionresult = LordaTor.CMS.BLL.Action.UnPublishQuote(ref _message, int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringid));
                        if (_actionresult)
                        {
                            _actionresult = LordaTor.CMSQuote.BLL.Action.DeleteQuote(ref _message, int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringid));
                        }
                    }
                    else
                    {
                        _actionresult = LordaTor.CMS.BLL.Action.UnPublishQuote(ref _message, int.Parse(this.QueryStringsiteid), LordaTor.Convert.ToInt(this.Formid));
                        if (_actionresult)
                        {
                            _actionresult = LordaTor.CMSQuote.BLL.Action.DeleteQuote(ref _message, int.Parse(this.QueryStringsiteid), LordaTor.Convert.ToInt(this.Formid));
                        }
                    }
                    break;
            }
        }
result.Append(@"
");
    }

        /// <summary>
        /// Returns the site's FullName, HTML-encoded, as the page heading.
        /// </summary>
        private string htmlencode1()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_datarow1["FullName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Runs the query, then draws the table, the total count, the pager and the restore and
        /// delete toolbar, or a "no quotes in the recycle bin" tip when nothing is found.
        /// </summary>
        private void dataPaging(StringBuilder result)
        {
            _dataPaging = getdata();
            _datapaging_order = "";

            // RowsCount is the total across all pages, so the table is drawn only when the
            // filtered recycle bin is not empty.
            if (_dataPaging != null && _dataPaging.RowsCount > 0)
            {
result.Append(@"
<form name=""list"" method=""post"" action=""");
result.Append(_action);
result.Append(@"=deletetopic"">
<table width=""100%"" cellspacing=""0"">
<thead>
<tr>
<th width=""20""><input type=""checkbox"" onclick=""SelectAll(this,'id')""/></th>
<th><a>标题</a></th>
<th width=""60"">创建时间</th>
<th width=""60"">发稿人</th>
<th width=""100"">所属频道</th>
<th width=""26"">还原</th>
<th width=""26"">删除</th>
");
                // The header's visit column matches the cells the row methods emit for each mode.
                // Mode 1 gets a wider column to fit two links.
                if (_sitemode == 1 )
                {
result.Append(@"
<th width=""45"">访问</th>
");
                }
result.Append(@"
");
                if ( _sitemode == 2 || _sitemode == 3 )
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

                _datapaging_rows1_rowindex = 0;
                // Draws two rows per pass, a plain row then a striped one, and advances the shared
                // index after each. Example: 5 rows are drawn as 0/1, 2/3 and 4.
                while (_dataPaging.Value.Rows.Count > _datapaging_rows1_rowindex)
                {
result.Append(@"
");
                    datapaging_rows1_row1(result);
                    _datapaging_rows1_rowindex++;
result.Append(@"
");
                        // Handles an odd row count by skipping the striped row when the page runs
                        // out.
                        if (_dataPaging.Value.Rows.Count > _datapaging_rows1_rowindex)
                        {
datapaging_rows1_row2(result);
                            _datapaging_rows1_rowindex++;
                        }
result.Append(@"
");
                }
result.Append(@"
</tbody>
</table>
</form>
<div class=""footer"">

共有<span class=""red"">");
// Shows the total across all pages, not the count on this page.
result.Append(_dataPaging.RowsCount);
result.Append(@"</span>篇引用
");
            datapaging_pagingno1(result);
result.Append(@"

<div class=""toolbar"">
<button type=""button"" onclick=""document.list.action='");
// Each toolbar button points the form's action at the matching _action URL and then calls
// FormActionConfirm, so the checked ids are posted as Formid.
result.Append(_action);
result.Append(@"=undeletedquote';FormActionConfirm('还原');"">还原</button><button type=""button"" onclick=""document.list.action='");
result.Append(_action);
result.Append(@"=deletequote';FormActionConfirm('删除');"">删除</button>
</div>

</div>
");
result.Append(@"
");
            }
            else
            {
result.Append(@"
<p class=""tip"">
回收站中没有引用
</p>
");
            }

            // Released here as well as in Dispose; Dispose nulls the field after releasing it.
            if (_dataPaging != null)
            {
                _dataPaging.Dispose();
            }
        }

    /// <summary>
    /// Draws the plain-class row at the current index. Each row gets a checkbox, an edit link, the
    /// creation date, the creator, the channel, restore and delete links, and the visit links for
    /// the site mode.
    /// </summary>
    private void datapaging_rows1_row1(StringBuilder result)
    {
result.Append(@"
");
        // 颜色间隔
        _choose1_isbreak = false;
result.Append(@"
");
                // A row whose ID equals the requested id gets the "selected" class. QueryStringid
                // is parsed again for every row.
                if (!_choose1_isbreak && this.QueryStringid != null && int.Parse(this.QueryStringid) == System.Convert.ToInt32(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]))
                {
                    _choose1_isbreak = true;
result.Append(@"<tr class=""selected"">");
                }
result.Append(@"
");
                if (!_choose1_isbreak)
                {
result.Append(@"<tr>");
                }
result.Append(@"
");

result.Append(@"
<td><input type=""checkbox"" name=""id"" value=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"""/></td>
<td class=""title""><a href=""updatequote.ashx?siteid=");
result.Append(this.QueryStringsiteid);
result.Append(@"&id=");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"&backurl=");
// The backurl is _id followed by "=ID", URL-encoded so it survives as one parameter. Coming back
// to that URL highlights the row again.
result.Append(urlencode1());
result.Append(@""" target=""_self"">");
result.Append(htmlencode2());
result.Append(@"</a></td>
<td>
");
                _choose2_isbreak = false;
result.Append(@"
");
                // Dates from today show as hour and minute through GetHour(2) and GetMinute(2).
                // Earlier dates in this year show as month-day without padding, e.g. "3-7". Older
                // dates show year, month and day joined by "-".
                if (!_choose2_isbreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
                {
                    _choose2_isbreak = true;
                    _dateformat1 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]);
                    if (_dateformat1 != null)
                    {
result.Append(_dateformat1.GetHour(2));
result.Append(":");
result.Append(_dateformat1.GetMinute(2));
                    }
                }
result.Append(@"
");
                if (!_choose2_isbreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
                {
                    _choose2_isbreak = true;
                    _dateformat2 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]);
                    if (_dateformat2 != null)
                    {
result.Append(_dateformat2.Value.Month);
result.Append("-");
result.Append(_dateformat2.Value.Day);
                    }
                }
result.Append(@"
");
                if (!_choose2_isbreak)
                {
                    _dateformat3 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]);
                    if (_dateformat3 != null)
                    {
result.Append(_dateformat3.Value.Year);
result.Append("-");
result.Append(_dateformat3.Value.Month);
result.Append("-");
result.Append(_dateformat3.Value.Day);
                    }
                }
result.Append(@"
");
result.Append(@"
</td>
<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateAccountName"].ToString()));
result.Append(@"</td>
<td>");
result.Append(htmlencode3());
result.Append(@"</td>
<td><a href=""#"" onclick=""UrlActionConfirm('还原','");
// Passes the listing URL with "id=ID&_action=..." to UrlActionConfirm, so a confirmed click
// reloads this page and control3 acts on that one quote.
result.Append(_id);
result.Append("=");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"&_action=undeletedquote')"">还原</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
result.Append(_id);
result.Append("=");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"&_action=deletequote')"">删除</a></td>
");
                // Mode 1 shows both WEB and WAP links, taken from the row's Url and WapUrl
                // columns.
                if (_sitemode == 1 )
                {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["Url"]);
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["WapUrl"]);
result.Append(@""" target=""_blank"">WAP</a></td>
");
                }
result.Append(@"
");
                if ( _sitemode == 2 )
                {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["Url"]);
result.Append(@""" target=""_blank"">WEB</a></td>
");
                }
result.Append(@"
");
                if ( _sitemode == 3 )
                {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["WapUrl"]);
result.Append(@""" target=""_blank"">WAP</a></td>
");
                }
result.Append(@"
</tr>
");
    }
        /// <summary>
        /// URL-encodes the backurl value for the current row.
        /// </summary>
        private string urlencode1()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_id);
            result.Append("=");
            result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
            return HttpUtility.UrlEncode(result.ToString());
        }

        /// <summary>
        /// HTML-encodes the current row's Title for the edit link.
        /// </summary>
        private string htmlencode2()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["Title"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// Looks up the channel's full name for each row, using the site id and the row's
        /// ChannelID, then HTML-encodes it.
        /// </summary>
        private string htmlencode3()
        {
            StringBuilder result = new StringBuilder();
            result.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(this.QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ChannelID"])));
            return HttpUtility.HtmlEncode(result.ToString());
        }



    /// <summary>
    /// Draws the striped row at the current index, the same way as datapaging_rows1_row1 apart from
    /// the "stripe" class and the title link's target.
    /// </summary>
    private void datapaging_rows1_row2(StringBuilder result)
    {
result.Append(@"
");
        // 颜色间隔
        _choose3_isbreak = false;
result.Append(@"
");
                // The selected striped row keeps the "stripe" class and adds "selected".
                if (!_choose3_isbreak && this.QueryStringid != null && int.Parse(this.QueryStringid) == System.Convert.ToInt32(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]))
                {
                    _choose3_isbreak = true;
result.Append(@"<tr class=""stripe selected"">");
                }
result.Append(@"
");
                if (!_choose3_isbreak)
                {
result.Append(@"<tr class=""stripe"">");
                }
result.Append(@"
");

result.Append(@"
<td><input type=""checkbox"" name=""id"" value=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"""/></td>
<td class=""title""><a href=""updatequote.ashx?siteid=");
result.Append(this.QueryStringsiteid);
result.Append(@"&id=");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"&backurl=");
result.Append(urlencode2());
result.Append(@""" target=""_blank"">");
result.Append(htmlencode4());
result.Append(@"</a></td>
<td>
");
                _choose4_isbreak = false;
result.Append(@"
");
                // Uses the same three date styles as the plain row.
                if (!_choose4_isbreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]) >= LordaTor.DateTime.GetToday())
                {
                    _choose4_isbreak = true;
                    _dateformat4 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]);
                    if (_dateformat4 != null)
                    {
result.Append(_dateformat4.GetHour(2));
result.Append(":");
result.Append(_dateformat4.GetMinute(2));
                    }
                }
result.Append(@"
");
                if (!_choose4_isbreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]) >= LordaTor.DateTime.GetYearStartDate())
                {
                    _choose4_isbreak = true;
                    _dateformat5 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]);
                    if (_dateformat5 != null)
                    {
result.Append(_dateformat5.Value.Month);
result.Append("-");
result.Append(_dateformat5.Value.Day);
                    }
                }
result.Append(@"
");
                if (!_choose4_isbreak)
                {
                    _dateformat6 = LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateDate"]);
                    if (_dateformat6 != null)
                    {
result.Append(_dateformat6.Value.Year);
result.Append("-");
result.Append(_dateformat6.Value.Month);
result.Append("-");
result.Append(_dateformat6.Value.Day);
                    }
                }
result.Append(@"
");
result.Append(@"
</td>
<td>");
result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["CreateAccountName"].ToString()));
result.Append(@"</td>
<td>");
result.Append(htmlencode5());
result.Append(@"</td>
<td><a href=""#"" onclick=""UrlActionConfirm('还原','");
result.Append(_id);
result.Append("=");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"&_action=undeletedquote')"">还原</a></td>
<td><a href=""#"" onclick=""UrlActionConfirm('删除','");
result.Append(_id);
result.Append("=");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
result.Append(@"&_action=deletequote')"">删除</a></td>
");
                if (_sitemode == 1 )
                {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["Url"]);
result.Append(@""" target=""_blank"">WEB</a>/<a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["WapUrl"]);
result.Append(@""" target=""_blank"">WAP</a></td>
");
                }
result.Append(@"
");
                if ( _sitemode == 2 )
                {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["Url"]);
result.Append(@""" target=""_blank"">WEB</a></td>
");
                }
result.Append(@"
");
                if ( _sitemode == 3 )
                {
result.Append(@"
<td><a href=""");
result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["WapUrl"]);
result.Append(@""" target=""_blank"">WAP</a></td>
");
                }
result.Append(@"
</tr>
");
    }
        /// <summary>
        /// The striped row's copy of urlencode1.
        /// </summary>
        private string urlencode2()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_id);
            result.Append("=");
            result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ID"]);
            return HttpUtility.UrlEncode(result.ToString());
        }

        /// <summary>
        /// The striped row's copy of the title encoder.
        /// </summary>
        private string htmlencode4()
        {
            StringBuilder result = new StringBuilder();
            result.Append(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["Title"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }

        /// <summary>
        /// The striped row's copy of the channel-name lookup.
        /// </summary>
        private string htmlencode5()
        {
            StringBuilder result = new StringBuilder();
            result.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(this.QueryStringsiteid),System.Convert.ToInt32(_dataPaging.Value.Rows[_datapaging_rows1_rowindex]["ChannelID"])));
            return HttpUtility.HtmlEncode(result.ToString());
        }



    /// <summary>
    /// Picks a window of at most 10 page links around the current page. The pager is drawn only
    /// when there is more than one page.
    /// </summary>
    private void datapaging_pagingno1(StringBuilder result)
    {
        if (_dataPaging.PageCount > 10) // 总页数大于页数
        {
            // Examples with 30 pages: page 12 shows 8 to 17. Page 27 fails the +5 test, so the
            // window is pinned to 21 to 30. Page 3 shows 1 to 10.
            if (_dataPaging.PageNo > 5) // 当前页大于5
            {
                if (_dataPaging.PageNo + 5 < _dataPaging.PageCount) // 当前页加5
                {
                    _datapaging_pagingno1_beginno = _dataPaging.PageNo - 4;
                    _datapaging_pagingno1_endno = _datapaging_pagingno1_beginno + 9;
                }
                else
                {
                    _datapaging_pagingno1_endno = _dataPaging.PageCount;
                    _datapaging_pagingno1_beginno = _datapaging_pagingno1_endno - 9;
                }
            }
            else
            {
                _datapaging_pagingno1_beginno = 1;
                _datapaging_pagingno1_endno = 10;
            }
        }
        else
        {
            // With 10 pages or fewer, every page is listed, e.g. 1 to 4 for four pages.
            _datapaging_pagingno1_beginno = 1;
            _datapaging_pagingno1_endno = _dataPaging.PageCount;
        }

        if (_dataPaging.PageCount > 1) // 有大于一页的数据才显示分页
        {
result.Append(@"
<span class=""pager"">
");
            // First and previous links appear only when there are more than 10 pages and the
            // current page is not the first.
            if (_dataPaging.PageNo != 1 && _dataPaging.PageCount > 10)
            {
result.Append(@"<a href=""");
result.Append(geturl("pageno", "1"));
result.Append(@""">首页</a><a href=""");
result.Append(geturl("pageno", _dataPaging.PrevPageNo.ToString()));
result.Append(@""">上一页</a>");
            }
result.Append(@"
");
                _datapaging_pagingno1_pl1_no = _datapaging_pagingno1_beginno;
                // Writes links from the window start up to just before the current page. The
                // current page is then written as a plain span.
                while (_datapaging_pagingno1_pl1_no < _dataPaging.PageNo)
                {
result.Append(@"<a href=""");
result.Append(geturl("pageno", _datapaging_pagingno1_pl1_no.ToString()));
result.Append(@""">");
result.Append(_datapaging_pagingno1_pl1_no);
result.Append(@"</a>");
                    _datapaging_pagingno1_pl1_no++;
                }
result.Append(@"<span class=""current"">");
result.Append(_dataPaging.PageNo);
result.Append(@"</span>");
                // Writes links from the page after the current one to the end of the window.
                _datapaging_pagingno1_pr1_no = _dataPaging.PageNo + 1;
                while (_datapaging_pagingno1_pr1_no <= _datapaging_pagingno1_endno)
                {
result.Append(@"<a href=""");
result.Append(geturl("pageno", _datapaging_pagingno1_pr1_no.ToString()));
result.Append(@""">");
result.Append(_datapaging_pagingno1_pr1_no);
result.Append(@"</a>");
                    _datapaging_pagingno1_pr1_no++;
                }
result.Append(@"
");
            // Next and last links appear only when there are more than 10 pages and the current
            // page is not the last.
            if (_dataPaging.PageCount != _dataPaging.PageNo && _dataPaging.PageCount > 10)
            {
result.Append(@"<a href=""");
result.Append(geturl("pageno", _dataPaging.NextPageNo.ToString()));
result.Append(@""">下一页</a><a href=""");
result.Append(geturl("pageno", _dataPaging.PageCount.ToString()));
result.Append(@""">尾页</a>");
            }
result.Append(@"
</span >
");
        }
    }

        #region 获取数据 ///////////////////////////////////////////////////

        /// <summary>
        /// Chooses the query by type and passes the site id, true, the order, a page size of 10 and
        /// the page number from QueryStringpageno (1 when absent).
        /// </summary>
        private LordaTor.DataPaging getdata()
        {
            if (this.QueryStringtype == "1")
            {
                return LordaTor.CMSQuote.BLL.Utility.GetImageQuotePaging(int.Parse(this.QueryStringsiteid), true, this.QueryStringorder, 10, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
            }
            if (this.QueryStringtype == "2")
            {
                return LordaTor.CMSQuote.BLL.Utility.GetMediaQuotePaging(int.Parse(this.QueryStringsiteid), true, this.QueryStringorder, 10, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
            }
            if (this.QueryStringtype == "3")
            {
                return LordaTor.CMSQuote.BLL.Utility.GetOtherQuotePaging(int.Parse(this.QueryStringsiteid), true, this.QueryStringorder, 10, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
            }
            return LordaTor.CMSQuote.BLL.Utility.GetQuotePaging(int.Parse(this.QueryStringsiteid), true, this.QueryStringorder, 10, this.QueryStringpageno == null ? 1 : int.Parse(this.QueryStringpageno));
        }

        #endregion
    }
}
