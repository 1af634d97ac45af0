/*
 * Builds an admin HTML page for one site, with a search box, sortable column headers, striped
 * rows, relative dates and a numbered pager, and writes it into the shared Result buffer. The
 * caller sets the public QueryString* and Form* fields and then calls GenerateActivePage or
 * GenerateStaticPage. Both run Load, which merges form values over query values, sets up
 * application URLs and the site cookie, makes sure the session has an admin account, checks site
 * permission, then writes the document and the grid. GetUrl builds every link, either as a query
 * string or as a static file name. Row, date and pager state pass between the rendering methods
 * through fields, not parameters.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using LordaTor;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;


namespace LordaTor.CMS.Web.admin
{
/// <summary>
/// Disposable because rendering can leave a site DataRow and a DataPaging result in fields.
/// Dispose(bool) releases whichever of them is still set.
/// </summary>
public class listlog:IDisposable 
    {
    /// <summary>
    /// One buffer is reused for every render. Load clears it first, and both Generate methods
    /// return this same instance, so a builder returned earlier is overwritten by the next Generate
    /// call.
    /// </summary>
    public StringBuilder Result=new StringBuilder(13836);
    //QueryStrings

        public string QueryStringsiteid;

        /// <summary>
        /// Carried into generated links. Control1 also stores it in the site cookie under a key
        /// equal to the site id, so each site keeps its own channel.
        /// </summary>
        public string QueryStringchannelid;

        /// <summary>
        /// Stored in the same cookie slot as QueryStringchannelid. Control1 writes it second, so it
        /// wins when both are set.
        /// </summary>
        public string QueryString_channelid;

        /// <summary>
        /// Sort text such as "ID desc". DataPaging URL-decodes it and reads only the column and
        /// direction of the first comma-separated term.
        /// </summary>
        public string QueryStringorder;

        /// <summary>
        /// When set, it must parse as an int. The row whose ID column equals it is rendered with
        /// the "selected" class.
        /// </summary>
        public string QueryStringid;

        /// <summary>
        /// Query-string keyword. Load replaces it with the joined form values when the form
        /// supplies any.
        /// </summary>
        public string QueryStringkeyword;

        /// <summary>
        /// Query-string page number. The static base-name branch of GetUrl reads this raw value,
        /// while the other branches read _requestpageno.
        /// </summary>
        public string QueryStringpageno;
    //Forms

        public string[] Formkeyword;

        /// <summary>
        /// Posted page number values. Load joins several values with commas, so two fields "2" and
        /// "3" give "2,3".
        /// </summary>
        public string[] Formpageno;

        /// <summary>
        /// Effective keyword after Load merges the query string and the form. Null removes the
        /// parameter from generated URLs, and null or empty selects the non-search heading and
        /// messages.
        /// </summary>
        private string _requestkeyword;

        /// <summary>
        /// Effective page number after Load merges the query string and the form. It is carried
        /// into query-mode links and into file names built without a base name.
        /// </summary>
        private string _requestpageno;

        /// <summary>
        /// Appended to the request directory URL to resolve the cmsurl and server URLs in Control1.
        /// </summary>
        private string _applicationPath;

        /// <summary>
        /// Prefix for reading application.config from disk in Control1.
        /// </summary>
        private string _physicalApplicationPath;

        /// <summary>
        /// Prefix for listlog.ashx in GetBaseUrl, so the search form posts back to this handler.
        /// </summary>
        private string _directoryPath;

        /// <summary>
        /// Chooses the branch of GetUrl: file names when true, "?"-led query strings when false.
        /// </summary>
        private bool _isStaticMode;

        /// <summary>
        /// True only when GenerateStaticPage got a base name. In that case GetUrl puts only the
        /// page number into file names, not every parameter.
        /// </summary>
        private bool _hasBaseFileName;

        /// <summary>
        /// File-name prefix for static mode. It is the caller's base name, or "listlog" when none
        /// was given.
        /// </summary>
        private string _generateBaseFileName;

        /// <summary>
        /// Suffix that GetUrl appends to complete static file names.
        /// </summary>
        private string _generateFileExtension;

        /// <summary>
        /// Action URL for the search forms. It is built with no excluded key, so it carries every
        /// current parameter and ends with "&amp;" when any exist.
        /// </summary>
        private string _Url;
    //Tables

        private DataRow _dataRow1;
    //DataPaging Controls

        public DataPaging _dataPaging;

        /// <summary>
        /// Sort expression used for the header arrows. It defaults to "CreateDate asc" and is
        /// replaced by the decoded order parameter.
        /// </summary>
        private string _dataPagingOrder;

        /// <summary>
        /// Lower-cased column of the first sort term, compared against "id", "fullname", "email",
        /// "createdate" and "isopened".
        /// </summary>
        private string _dataPagingOrderColumnName;

        /// <summary>
        /// True when the first sort term has no direction or its direction is exactly "asc". The
        /// comparison is case-sensitive, so "ASC" counts as descending.
        /// </summary>
        private bool _dataPagingOrderIsAsc;

        /// <summary>
        /// Index of the row being rendered. The grid loop advances it, and both row renderers read
        /// it instead of taking a parameter.
        /// </summary>
        private int _dataPagingRows1RowIndex;

        /// <summary>
        /// The choose flags give first-match-wins behaviour. Once one branch renders, the later
        /// alternatives in the same group are skipped.
        /// </summary>
        private bool _choose1IsBreak;

        private bool _choose2IsBreak;

        /// <summary>
        /// Holders for CreateDate in its three display forms. The 1-3 set serves plain rows and the
        /// 4-6 set serves striped rows.
        /// </summary>
        private LordaTor.DateTime _dateFormat1;

        private LordaTor.DateTime _dateFormat2;

        private LordaTor.DateTime _dateFormat3;

        private bool _choose3IsBreak;

        private bool _choose4IsBreak;

        private LordaTor.DateTime _dateFormat4;

        private LordaTor.DateTime _dateFormat5;

        private LordaTor.DateTime _dateFormat6;

        /// <summary>
        /// First and last page numbers of the pager window, computed in DataPagingPagingNo1.
        /// </summary>
        private int _dataPagingPagingNo1BeginNo;

        private int _dataPagingPagingNo1EndNo;

        /// <summary>
        /// Loop counters for the page links before and after the current page.
        /// </summary>
        private int _dataPagingPagingNo1PL1No;

        private int _dataPagingPagingNo1PR1No;

        /// <summary>
        /// Only stores the paths. The request values are set through the public fields before a
        /// Generate call.
        /// </summary>
        public listlog(string applicationPath,string physicalApplicationPath,string directoryPath)
        {
            _applicationPath=applicationPath;
            _physicalApplicationPath=physicalApplicationPath;
            _directoryPath=directoryPath;
        }

//Destructors
        ~listlog()
        {
            // The finalizer releases the same fields through the shared Dispose path.
            Dispose(false);
        }

        /// <summary>
        /// Clearing each field after disposing it means a second call finds nothing left to
        /// release.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if(_dataRow1!=null)
            {
                // Disposes the whole DataTable that owns the row, not just the row.
                _dataRow1.Table.Dispose();
                _dataRow1=null;
            }
            //DataPaging Controls
            if(_dataPaging!=null)
            {
                _dataPaging.Dispose();
                _dataPaging=null;
            }
        }//Dispose

        public void Dispose()
        {
            Dispose(true);
            // After explicit disposal the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }//Dispose

//Page Events
//GenerateActivePage
        public StringBuilder GenerateActivePage()
        {
            // Query mode: links become "?name=value" strings relative to the current handler.
            _isStaticMode=false;
            Load();
            return Result;
        }//GenerateActivePage

//GenerateStaticPage
        public StringBuilder GenerateStaticPage(out string fileName,string baseFileName,string extension)
        {
            // Static mode: links become file names. The out fileName is this page's own name.
            _isStaticMode=true;
            if(baseFileName!=null)
            {
                // With a caller-supplied base name, GetUrl varies only the page-number part of
                // file names.
                _hasBaseFileName=true;
                _generateBaseFileName=baseFileName;
            }
            else
            {
                _hasBaseFileName=false;
                // Without a base name, GetUrl appends every parameter name and value to "listlog".
                _generateBaseFileName="listlog";
            }
            _generateFileExtension=extension;
            Load();
            // Called after Load so the merged keyword and page number are already set. With no
            // key, the name ends with the extension. Example: no base name, siteid "3", pageno
            // "2", extension ".html" gives "listlogsiteid3pageno2.html".
            fileName=GetUrl(null,null);
            return Result;
        }//GenerateStaticPage

//Load
        private void Load()
        {
            //QuerystringsOrForms
            if(QueryStringkeyword!=null)
            {
                // Form values are read after query values, so a posted keyword or page number
                // overrides the query string. Example: Formkeyword ["a","b"] gives "a,b".
                _requestkeyword=QueryStringkeyword;
            }
            if(Formkeyword!=null)
            {
                _requestkeyword=string.Join(",",Formkeyword);
            }
            if(QueryStringpageno!=null)
            {
                _requestpageno=QueryStringpageno;
            }
            if(Formpageno!=null)
            {
                _requestpageno=string.Join(",",Formpageno);
            }
            //Url
            _Url=GetBaseUrl(null);
            // Renders into the shared buffer and clears anything left from an earlier call first.
            StringBuilder result=this.Result;
            if(result.Length>0)
            {
                result.Remove(0,result.Length);
            }
            // Control1 must run before Control2, because Control2 reads the adminserverkey,
            // adminservervector, adminserverurl and cmsadminurl application values that Control1
            // fills on first use.
            Control1(result);
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            // Relies on Control2 having put the account id into the session, or having ended the
            // response. Account id 10001 skips the ExistsManager lookup. Any other account needs a
            // manager entry for the site, and QueryStringsiteid must parse as an int.
            if((int)WebUtility.CurrentContext.GetSession("adminserveraccountid")!=10001 && !Utility.ExistsManager(int.Parse(QueryStringsiteid),(int)WebUtility.CurrentContext.GetSession("adminserveraccountid")))
            {
            result.Append("\r\n没有权限\r\n");

            // Stops the request, so accounts without permission get the message and no page body.
            HttpContext.Current.Response.End();
            result.Append("\r\n");
            }
            result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n</head>\r\n<body>\r\n");
            // Writes the heading and grid only when the site row exists. Otherwise the body stays
            // empty.
            DataRow1(result);
            result.Append("\r\n</body>\r\n</html>\r\n");
        }//Load

//GetBaseUrl
        private string GetBaseUrl(string key)
        {
            // Builds "directory + listlog.ashx?" plus every known parameter except key, each
            // URL-encoded, and adds a trailing "&" when any were added so a caller can append
            // "name=value". Example: directory "/admin/", siteid "3", keyword "a b" gives
            // "/admin/listlog.ashx?siteid=3&keyword=a+b&".
            string result=_directoryPath+"listlog.ashx?";
            // Tracks whether a separator is needed. Only the first parameter is written without a
            // leading "&".
            bool isFirst=true;
            if(key!="siteid" && QueryStringsiteid!=null)
            {
                isFirst=false;
                result=result+"siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
            }
            if(key!="channelid" && QueryStringchannelid!=null)
            {
                if(isFirst)
                {
                    isFirst=false;
                    result=result+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
                }
                else
                {
                    result=result+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
                }
            }
            if(key!="order" && QueryStringorder!=null)
            {
                if(isFirst)
                {
                    isFirst=false;
                    result=result+"order="+HttpUtility.UrlEncode(QueryStringorder);
                }
                else
                {
                    result=result+"&order="+HttpUtility.UrlEncode(QueryStringorder);
                }
            }
            if(key!="id" && QueryStringid!=null)
            {
                if(isFirst)
                {
                    isFirst=false;
                    result=result+"id="+HttpUtility.UrlEncode(QueryStringid);
                }
                else
                {
                    result=result+"&id="+HttpUtility.UrlEncode(QueryStringid);
                }
            }
            // Keyword and page number use the merged request values, so a posted keyword stays in
            // the form action.
            if(key!="keyword" && _requestkeyword!=null)
            {
                if(isFirst)
                {
                    isFirst=false;
                    result=result+"keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
                else
                {
                    result=result+"&keyword="+HttpUtility.UrlEncode(_requestkeyword);
                }
            }
            if(key!="pageno" && _requestpageno!=null)
            {
                if(isFirst)
                {
                    isFirst=false;
                    result=result+"pageno="+HttpUtility.UrlEncode(_requestpageno);
                }
                else
                {
                    result=result+"&pageno="+HttpUtility.UrlEncode(_requestpageno);
                }
            }
            // With no parameters the result ends at "?" and has no "&".
            if(!isFirst)
            {
                result+="&";
            }
            return result;
        }//GetBaseUrl

//GetUrl
        private string GetUrl(string key,string value)
        {
            // Returns a link with the parameter named by key set to value. In query mode a null
            // value removes that parameter. With key null, the current parameters are kept as they
            // are.
            if(_isStaticMode)
            {
                string result=_generateBaseFileName;
                if(_hasBaseFileName)
                {
                    // Only the page number is part of the name in this branch, and page 1 is left
                    // out so the first page keeps the bare base name.
                    if(key=="pageno")
                    {
                        if(value!=null && value!="1")
                        {
                            // A base name that is empty or ends in "/" gets "index" first.
                            // Example: "news/" with page 2 gives "news/indexpageno2".
                            if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/')
                            {
                                result+="index";
                            }
                            result=result+"pageno"+value;
                        }
                    }
                    else
                    {
                        // Keys other than pageno keep the current page from the raw query string,
                        // so a page number posted in a form does not change these names.
                        if(!String.IsNullOrEmpty(QueryStringpageno) && QueryStringpageno!="1")
                        {
                            if(_generateBaseFileName==""||_generateBaseFileName[_generateBaseFileName.Length-1]=='/')
                            {
                                result+="index";
                            }
                            result=result+"pageno"+QueryStringpageno;
                        }
                    }
                    // With no key the result is a complete file name. Example: base "news/" on
                    // page 1 gives "news/index" and then the extension. On page 3 it gives
                    // "news/indexpageno3" plus the extension.
                    if(key==null)
                    {
                        if(result==""||result[result.Length-1]=='/')
                        {
                            result+="index";
                        }
                        result+=_generateFileExtension;
                    }
                    else if(value==null)
                    {
                        if(result==""||result[result.Length-1]=='/')
                        {
                            result+="index";
                        }
                    }
                    else
                    {
                        // An empty name becomes "." and a name ending in "/" stays a directory.
                        // Any other name gets the extension.
                        if(result=="")
                        {
                            result=".";
                        }
                        else if(result[result.Length-1]!='/')
                        {
                            result+=_generateFileExtension;
                        }
                    }
                }
                else
                {
                    // Without a base name, every parameter is written as its name followed
                    // directly by its value, with no separators, in a fixed order.
                    if(key=="siteid")
                    {
                        if(value!=null)
                        {
                            // Site id and id values are written unencoded. Channel, order and
                            // keyword values go through UrlEncode.
                            result=result+"siteid"+value;
                        }
                    }
                    else 
                    {
                        if(!String.IsNullOrEmpty(QueryStringsiteid))
                        {
                            result=result+"siteid"+QueryStringsiteid;
                        }
                    }
                    if(key=="channelid")
                    {
                        if(value!=null)
                        {
                            result=result+"channelid"+HttpUtility.UrlEncode(value);
                        }
                    }
                    else 
                    {
                        if(!String.IsNullOrEmpty(QueryStringchannelid))
                        {
                            result=result+"channelid"+HttpUtility.UrlEncode(QueryStringchannelid);
                        }
                    }
                    if(key=="order")
                    {
                        if(value!=null)
                        {
                            result=result+"order"+HttpUtility.UrlEncode(value);
                        }
                    }
                    else 
                    {
                        if(!String.IsNullOrEmpty(QueryStringorder))
                        {
                            result=result+"order"+HttpUtility.UrlEncode(QueryStringorder);
                        }
                    }
                    if(key=="id")
                    {
                        if(value!=null)
                        {
                            result=result+"id"+value;
                        }
                    }
                    else 
                    {
                        if(!String.IsNullOrEmpty(QueryStringid))
                        {
                            result=result+"id"+QueryStringid;
                        }
                    }
                    if(key=="keyword")
                    {
                        if(value!=null)
                        {
                            result=result+"keyword"+HttpUtility.UrlEncode(value);
                        }
                    }
                    else 
                    {
                        if(!String.IsNullOrEmpty(_requestkeyword))
                        {
                            result=result+"keyword"+HttpUtility.UrlEncode(_requestkeyword);
                        }
                    }
                    if(key=="pageno")
                    {
                        // Page 1 is left out of the name, so the first page and the unpaged page
                        // share one file.
                        if(value!=null && value!="1")
                        {
                            result=result+"pageno"+value;
                        }
                    }
                    else 
                    {
                        if(!String.IsNullOrEmpty(_requestpageno) && _requestpageno!="1")
                        {
                            result=result+"pageno"+_requestpageno;
                        }
                    }
                    // The extension is added unless a key was given with a null value, which
                    // leaves a name prefix.
                    if(key==null || value!=null)
                    {
                        result+=_generateFileExtension;
                    }
                }
                return result;
            }
            else
            {
                // Query mode writes siteid, channelid, order, id, keyword and pageno in that
                // order. Example: key "order", value "ID desc", siteid "3", pageno "2" gives
                // "?siteid=3&order=ID+desc&pageno=2".
                string result="?";
                bool isFirst=true;
                if(key=="siteid")
                {
                    if(value!=null)
                    {
                        isFirst=false;
                        // Override values for siteid, id and pageno are written unencoded. Values
                        // taken from the current request are encoded.
                        result=result+"siteid="+value;
                    }
                }
                else if(QueryStringsiteid!=null)
                {
                    isFirst=false;
                    result=result+"siteid="+HttpUtility.UrlEncode(QueryStringsiteid);
                }
                if(key=="channelid")
                {
                    if(value!=null)
                    {
                        if(isFirst)
                        {
                            isFirst=false;
                            result=result+"channelid="+HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            result=result+"&channelid="+HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if(QueryStringchannelid!=null)
                {
                    if(isFirst)
                    {
                        isFirst=false;
                        result=result+"channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                    else
                    {
                        result=result+"&channelid="+HttpUtility.UrlEncode(QueryStringchannelid);
                    }
                }
                if(key=="order")
                {
                    if(value!=null)
                    {
                        if(isFirst)
                        {
                            isFirst=false;
                            result=result+"order="+HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            result=result+"&order="+HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if(QueryStringorder!=null)
                {
                    if(isFirst)
                    {
                        isFirst=false;
                        result=result+"order="+HttpUtility.UrlEncode(QueryStringorder);
                    }
                    else
                    {
                        result=result+"&order="+HttpUtility.UrlEncode(QueryStringorder);
                    }
                }
                if(key=="id")
                {
                    if(value!=null)
                    {
                        if(isFirst)
                        {
                            isFirst=false;
                            result=result+"id="+value;
                        }
                        else
                        {
                            result=result+"&id="+value;
                        }
                    }
                }
                else if(QueryStringid!=null)
                {
                    if(isFirst)
                    {
                        isFirst=false;
                        result=result+"id="+HttpUtility.UrlEncode(QueryStringid);
                    }
                    else
                    {
                        result=result+"&id="+HttpUtility.UrlEncode(QueryStringid);
                    }
                }
                if(key=="keyword")
                {
                    if(value!=null)
                    {
                        if(isFirst)
                        {
                            isFirst=false;
                            result=result+"keyword="+HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            result=result+"&keyword="+HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else if(_requestkeyword!=null)
                {
                    if(isFirst)
                    {
                        isFirst=false;
                        result=result+"keyword="+HttpUtility.UrlEncode(_requestkeyword);
                    }
                    else
                    {
                        result=result+"&keyword="+HttpUtility.UrlEncode(_requestkeyword);
                    }
                }
                if(key=="pageno")
                {
                    if(value!=null)
                    {
                        if(isFirst)
                        {
                            isFirst=false;
                            result=result+"pageno="+value;
                        }
                        else
                        {
                            result=result+"&pageno="+value;
                        }
                    }
                }
                else if(_requestpageno!=null)
                {
                    if(isFirst)
                    {
                        isFirst=false;
                        result=result+"pageno="+HttpUtility.UrlEncode(_requestpageno);
                    }
                    else
                    {
                        result=result+"&pageno="+HttpUtility.UrlEncode(_requestpageno);
                    }
                }
                return result;
            }
        }//GetUrl

//Control1
        private void Control1(StringBuilder result)
        {
            // The application-wide URLs are set up once. cmsadminurl is written last, so if setup
            // fails partway the next request runs it again.
            if(WebUtility.CurrentContext.GetApplication("cmsadminurl") == null)
            {
                string url=HttpContext.Current.Request.Url.AbsoluteUri;
                if(url.IndexOf('?')>-1)
                {
                    url=url.Substring(0,url.IndexOf('?'));
                }
                url=url.Substring(0,url.LastIndexOf('/')+1);
                // The config file is read only on this setup path, not on every request.
                XmlDocument applicationConfig=ConfigFile.Read(_physicalApplicationPath+"application.config");
                // Next-client URLs are guarded separately. The server URL, key and vector are
                // loaded only when the server URL itself is missing.
                if(WebUtility.CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if(WebUtility.CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string adminserverurl=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if(adminserverurl=="")
                        {
                            adminserverurl=url+_applicationPath;
                        }
                        else if(adminserverurl[0]=='/')
                        {
                        // The part after "://" is cut at its first "/" to get the host and port.
                        string hostPart=url.Substring(url.IndexOf("://")+3);
                        adminserverurl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+adminserverurl;
                        }
                        else if(adminserverurl.IndexOf(":")<0)
                        {
                            adminserverurl=url+_applicationPath+adminserverurl;
                        }
                        HttpContext.Current.Application["adminserverurl"]=adminserverurl;
                        // Key and vector are kept in application state for Control2, which uses
                        // them to decrypt the account cookie and encrypt the relogin data.
                        HttpContext.Current.Application["adminserverkey"]=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["adminservervector"]=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["adminservernextclienturl"]=applicationConfig.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if(WebUtility.CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if(WebUtility.CurrentContext.GetApplication("userserverurl") == null)
                    {
                        // The user server URL is resolved by the same rules as the admin server
                        // URL.
                        string userserverurl=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if(userserverurl=="")
                        {
                            userserverurl=url+_applicationPath;
                        }
                        else if(userserverurl[0]=='/')
                        {
                        string hostPart=url.Substring(url.IndexOf("://")+3);
                        userserverurl=url.Substring(0,url.IndexOf("://")+3)+hostPart.Substring(0,hostPart.IndexOf('/'))+userserverurl;
                        }
                        else if(userserverurl.IndexOf(":")<0)
                        {
                            userserverurl=url+_applicationPath+userserverurl;
                        }
                        HttpContext.Current.Application["userserverurl"]=userserverurl;
                        HttpContext.Current.Application["userserverkey"]=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        HttpContext.Current.Application["userservervector"]=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    HttpContext.Current.Application["userservernextclienturl"]=applicationConfig.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if(WebUtility.CurrentContext.GetApplication("cmsurl") == null)
                {
                    // cmsurl is set only when absent, so an existing value is not overwritten.
                    HttpContext.Current.Application["cmsurl"]=url+_applicationPath;
                }
                // Marks setup as done. It is written after all the other values on purpose.
                HttpContext.Current.Application["cmsadminurl"]=url;
            }
            result.Append("\r\n");
            if(QueryStringsiteid!=null)
            {
                // The cookie is rewritten only when the site id, or a supplied channel, differs
                // from what is already stored, which avoids resending it on every request.
                if(QueryStringsiteid!=WebUtility.CurrentContext.GetCookie("site","id") || (QueryStringchannelid!=null && QueryStringchannelid!=WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)) || (QueryString_channelid!=null && QueryString_channelid!=WebUtility.CurrentContext.GetCookie("site",QueryStringsiteid)))
                {
                    // The existing cookie is reused so channel entries for other sites are kept
                    // when one entry changes.
                    HttpCookie cookie=HttpContext.Current.Request.Cookies["site"];
                    if(cookie==null)
                    {
                        cookie=new HttpCookie("site");
                    }
                    cookie.Path=HttpContext.Current.Request.ApplicationPath;
                    // Each rewrite sets the path to the application path and pushes expiry out 100
                    // days.
                    cookie.Expires=System.DateTime.Now.AddDays(100);
                    if(WebUtility.CurrentContext.GetCookie("site","id")!=QueryStringsiteid)
                    {
                        cookie["id"]=QueryStringsiteid;
                    }
                    if(QueryStringchannelid!=null)
                    {
                        cookie[QueryStringsiteid]=QueryStringchannelid;
                    }
                    if(QueryString_channelid!=null)
                    {
                        // Applied after QueryStringchannelid, so this value is the one stored when
                        // both are present.
                        cookie[QueryStringsiteid]=QueryString_channelid;
                    }
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
        }//Control1

//Control2
        private void Control2(StringBuilder result)
        {
            // Runs only when the session has no account. A logged-in session skips every check
            // here.
            if(WebUtility.CurrentContext.GetSession("adminserveraccountid")==null)
            {
                if(WebUtility.CurrentContext.GetCookie("adminserveraccount","data")!=null)
                {
                    try
                    {
                        // Decrypts the account cookie, appends the current time, re-encrypts it
                        // and sends it to the admin server's relogin action. Any exception here
                        // goes to the catch, which logs the user out.
                        string accountString=LordaTor.Security.AESDecrypt(WebUtility.CurrentContext.GetCookie("adminserveraccount","data"),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"));
                        string reloginData=LordaTor.Security.AESEncrypt(accountString+","+System.DateTime.Now.ToString(),WebUtility.CurrentContext.GetApplicationString("adminserverkey"),WebUtility.CurrentContext.GetApplicationString("adminservervector"),true);
                        string reloginResult=Http.Request(WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?_action=relogin&data="+reloginData,10000,Encoding.UTF8);
                        // A non-empty reply is split on commas with empty entries dropped. The
                        // first field must parse as the int account id and the second is the full
                        // name. Example: "25,x" gives id 25 and name "x".
                        if(reloginResult!="")
                        {
                            HttpContext.Current.Session["adminserveraccountid"]=int.Parse(reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[0]);
                            HttpContext.Current.Session["adminserveraccountfullname"]=reloginResult.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // An empty reply clears the account cookie and redirects to login, the
                            // same as the failure path in the catch.
                            HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
                            HttpCookie cookie=new HttpCookie("adminserveraccount");
                            // The replacement cookie is scoped to the last two host labels.
                            // Example: "admin.example.com" gives ".example.com". An IP host or a
                            // single-label host gets an empty domain.
                            cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
                            cookie.Path="/";
                            cookie.Expires=System.DateTime.Now.AddDays(1);
                            cookie.HttpOnly=true;
                            HttpContext.Current.Response.Cookies.Add(cookie);
                            // The redirect goes through script on the top window so a framed page
                            // sends the whole window to login. backurl points back at index.html
                            // under cmsadminurl.
                            HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
                            HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // Decrypt, request or parse failures end the same way as an empty reply:
                        // an empty account cookie and a redirect to login.
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] hostLabels=HttpContext.Current.Request.Url.Host.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie cookie=new HttpCookie("adminserveraccount");
                        cookie.Domain=HttpContext.Current.Request.Url.HostNameType==UriHostNameType.Dns && hostLabels.Length>1?"."+hostLabels[hostLabels.Length-2]+"."+hostLabels[hostLabels.Length-1]:"";
                        cookie.Path="/";
                        cookie.Expires=System.DateTime.Now.AddDays(1);
                        cookie.HttpOnly=true;
                        HttpContext.Current.Response.Cookies.Add(cookie);
                        HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
                        HttpContext.Current.Response.End();
                    }
                }
                else 
                {
                    // With no account cookie at all, the user is sent straight to login.
                    HttpContext.Current.Response.Write("<script>top.location='"+WebUtility.CurrentContext.GetApplicationString("adminserverurl")+"login.ashx?backurl="+HttpUtility.UrlEncode(WebUtility.CurrentContext.GetApplicationString("cmsadminurl")+"index.html")+"';</script>");
                    HttpContext.Current.Response.End();
                }
            }
        }//Control2

//DataRow1
        private void DataRow1(StringBuilder result)
        {
            // QueryStringsiteid must parse as an int. A null site row leaves the body empty.
            _dataRow1=Utility.GetSite(int.Parse(QueryStringsiteid));
            if(_dataRow1!=null)
            {
                result.Append("\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\">\r\n<h2>\r\n");
                // Without a keyword the heading is the site name. With one, it links back to
                // listmanager.ashx for the site and adds a search-results suffix.
                if(String.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append(HtmlEncode1());
                }
                result.Append("\r\n");
                if(!String.IsNullOrEmpty(_requestkeyword))
                {
                result.Append("<a href=\"listmanager.ashx?siteid=");
                // The raw site id goes into the href. It already parsed as an int above.
                result.Append(QueryStringsiteid);
                result.Append("\" target=\"_self\">");
                result.Append(HtmlEncode2());
                result.Append("</a>&gt;&gt;搜索结果");
                }
                result.Append("\r\n</h2>\r\n</td>\r\n<td align=\"right\"></td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<div class=\"datagrid\">\r\n");
                DataPaging(result);
                result.Append("\r\n</div>\r\n");
                // The table is released right after rendering, and the field is cleared so
                // Dispose(bool) skips it.
                _dataRow1.Table.Dispose();
                _dataRow1=null;
            }
        }//DataRow1

//HtmlEncode1
        private string HtmlEncode1()
        {
            // Returns the site's FullName, HTML-encoded for the heading.
            StringBuilder result=new StringBuilder();
            result.Append(_dataRow1["FullName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }//HtmlEncode1

//HtmlEncode2
        private string HtmlEncode2()
        {
            // Same value as HtmlEncode1, used as the text of the link back to listmanager.ashx.
            StringBuilder result=new StringBuilder();
            result.Append(_dataRow1["FullName"].ToString());
            return HttpUtility.HtmlEncode(result.ToString());
        }//HtmlEncode2

//Controls
//DataPaging
        private void DataPaging(StringBuilder result)
        {
            // A null result, or one with no rows, takes the empty branch below.
            _dataPaging=GetData();
            _dataPagingOrder="CreateDate asc";
            if(QueryStringorder!=null)
            {
                _dataPagingOrder=QueryStringorder.ToString();	
                // The order value is URL-decoded again here, so a doubly encoded sort expression
                // arrives as plain text.
                _dataPagingOrder=HttpUtility.UrlDecode(_dataPagingOrder);
            }
            if(!String.IsNullOrEmpty(_dataPagingOrder))
            {
                // Reads only the first term. Example: "FullName desc,ID" gives column "fullname"
                // with ascending false, and "ID" alone counts as ascending.
                string[] tempOrder=_dataPagingOrder.Split(new char[]{','},StringSplitOptions.None)[0].Split(new char[]{' '},StringSplitOptions.None);
                _dataPagingOrderColumnName=tempOrder[0].ToLower();
                _dataPagingOrderIsAsc=(tempOrder.Length==1 || tempOrder[1]=="asc");
            }
            if(_dataPaging!=null && _dataPaging.RowsCount>0)
            {
                // The search form posts back to _Url, and Load lets a posted keyword override the
                // query value.
                result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
                result.Append(_Url);
                result.Append("\">\r\n<table>\r\n<tr>\r\n<td><input type=\"text\" name=\"keyword\" value=\"");
                result.Append(HtmlEncode3());
                result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button></td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n\r\n<table width=\"100%\" cellspacing=\"0\">\r\n<thead>\r\n<tr>\r\n<th width=\"50\">");
                // Each sortable header has three exclusive cases. If it is the current ascending
                // column, it links to descending and shows "▲". If it is the current descending
                // column, it links to the bare column name, which counts as ascending, and shows
                // "▼". Otherwise it links to ascending with no arrow.
                if(_dataPagingOrderColumnName=="id" && _dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","ID desc"));
                    result.Append("\">账号▲</a>");
                }
                if(_dataPagingOrderColumnName=="id" && !_dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","ID"));
                    result.Append("\">账号▼</a>");
                }
                if(_dataPagingOrderColumnName!="id")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","ID asc"));
                    result.Append("\">账号</a>");
                }
                result.Append("</th>\r\n<th width=\"60\">");
                if(_dataPagingOrderColumnName=="fullname" && _dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","FullName desc"));
                    result.Append("\">姓名▲</a>");
                }
                if(_dataPagingOrderColumnName=="fullname" && !_dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","FullName"));
                    result.Append("\">姓名▼</a>");
                }
                if(_dataPagingOrderColumnName!="fullname")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","FullName asc"));
                    result.Append("\">姓名</a>");
                }
                result.Append("</th>\r\n<th>");
                if(_dataPagingOrderColumnName=="email" && _dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","Email desc"));
                    result.Append("\">Email▲</a>");
                }
                if(_dataPagingOrderColumnName=="email" && !_dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","Email"));
                    result.Append("\">Email▼</a>");
                }
                if(_dataPagingOrderColumnName!="email")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","Email asc"));
                    result.Append("\">Email</a>");
                }
                result.Append("</th>\r\n<th width=\"60\">");
                if(_dataPagingOrderColumnName=="createdate" && _dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","CreateDate desc"));
                    result.Append("\">创建时间▲</a>");
                }
                if(_dataPagingOrderColumnName=="createdate" && !_dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","CreateDate"));
                    result.Append("\">创建时间▼</a>");
                }
                if(_dataPagingOrderColumnName!="createdate")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","CreateDate asc"));
                    result.Append("\">创建时间</a>");
                }
                result.Append("</th>\r\n<th width=\"40\">");
                if(_dataPagingOrderColumnName=="isopened" && _dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","IsOpened desc"));
                    result.Append("\">状态▲</a>");
                }
                if(_dataPagingOrderColumnName=="isopened" && !_dataPagingOrderIsAsc)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","IsOpened"));
                    result.Append("\">状态▼</a>");
                }
                if(_dataPagingOrderColumnName!="isopened")
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("order","IsOpened asc"));
                    result.Append("\">状态</a>");
                }
                // The six count columns have no sort links. The row renderers fill them with empty
                // cells.
                result.Append("</th>\r\n<th width=\"60\">今天发稿量</th>\r\n<th width=\"60\">昨日发稿量</th>\r\n<th width=\"60\">本周发稿量</th>\r\n<th width=\"60\">本月发稿量</th>\r\n<th width=\"60\">本年发稿量</th>\r\n<th width=\"50\">总发稿量</th>\r\n</tr>\r\n</thead>\r\n<tbody>\r\n");
                // Each pass renders up to two rows, a plain one and then a striped one if rows
                // remain. Example: 5 rows render as 0-1, 2-3, then 4 alone.
                _dataPagingRows1RowIndex=0;
                while(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex) 
                {
                    result.Append("\r\n");
                    DataPagingRows1Row1(result);
                    _dataPagingRows1RowIndex++;
                    result.Append("\r\n");
                    if(_dataPaging.Value.Rows.Count>_dataPagingRows1RowIndex)
                    {
                        DataPagingRows1Row2(result);
                        _dataPagingRows1RowIndex++;
                    }
                    result.Append("\r\n");
                }
                result.Append("\r\n</tbody>\r\n</table>\r\n");
                // The pager comes after the table and reads PageNo and PageCount from the same
                // result.
                DataPagingPagingNo1(result);
                result.Append("\r\n");
            result.Append("\r\n");
            }
            else
            {
            result.Append("\r\n\r\n");
                // On an empty result the search box is still shown when a keyword was given, so
                // the search can be changed.
                if(!String.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("\r\n<div class=\"searchbar\">\r\n<form name=\"search\" method=\"post\" action=\"");
                    result.Append(_Url);
                    result.Append("\">\r\n<table>\r\n<tr>\r\n<td>\r\n<input type=\"text\" name=\"keyword\" value=\"");
                    result.Append(HtmlEncode4());
                    result.Append("\" size=\"15\" maxlength=\"30\"/><button type=\"submit\">搜索</button>\r\n</td>\r\n</tr>\r\n</table>\r\n</form>\r\n</div>\r\n");
                }
                result.Append("\r\n<p class=\"tip\">\r\n");
                // The message depends on whether a keyword was given. With a keyword it repeats
                // that keyword, HTML-encoded.
                if(String.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("暂时还没有日志");}
                result.Append("\r\n");
                if(!String.IsNullOrEmpty(_requestkeyword))
                {
                    result.Append("没有找到“");
                result.Append(HtmlEncode5());
                result.Append("”相关的日志");
                }
                result.Append("\r\n</p>\r\n");
            }
            if(_dataPaging!=null)
            {
                // The paged data is released once its markup is built.
                _dataPaging.Dispose();
            }
        }//DataPaging

//HtmlEncode3
        private string HtmlEncode3()
        {
            // Gives the keyword HTML-encoded for the input value attribute. A null keyword adds
            // nothing, which gives an empty string.
            StringBuilder result=new StringBuilder();
            result.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }//HtmlEncode3

        /// <summary>
        /// Renders a plain row at _dataPagingRows1RowIndex. DataPagingRows1Row2 repeats this markup
        /// with stripe classes, so a change here needs the same change there.
        /// </summary>
        private void DataPagingRows1Row1(StringBuilder result) 
        {
            result.Append("\r\n");
            // The flag is reset for every row, so one row's choice does not carry into the next.
            _choose1IsBreak=false;
            result.Append("\r\n");
            // QueryStringid is parsed again for each row. A row whose ID equals it is marked
            // selected and the plain <tr> is skipped.
            if(!_choose1IsBreak && QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
            {
                _choose1IsBreak=true;
                result.Append("<tr class=\"selected\">");
            }
            result.Append("\r\n");
            if(!_choose1IsBreak)
            {
                result.Append("<tr>");
            }
            result.Append("\r\n");
            result.Append("\r\n<td class=\"title\">");
            // ID goes out unencoded. FullName and Email are HTML-encoded because they are free
            // text.
            result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
            result.Append("</td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
            result.Append("</td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
            result.Append("</td>\r\n<td>\r\n");
            _choose2IsBreak=false;
            result.Append("\r\n");
            // Dates from today show hour and minute via GetHour(2) and GetMinute(2). Dates from
            // earlier this year show month-day with no zero padding. Older dates show
            // year-month-day.
            if(!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday())
            {
                _choose2IsBreak=true;
                // The value is converted again here and written only when the converter returns
                // non-null.
                _dateFormat1=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
                if(_dateFormat1!=null)
                {
                    result.Append(_dateFormat1.GetHour(2));
                result.Append(":");
                result.Append(_dateFormat1.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if(!_choose2IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate())
            {
                _choose2IsBreak=true;
                _dateFormat2=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
                if(_dateFormat2!=null)
                {
                    result.Append(_dateFormat2.Value.Month.ToString());
                result.Append("-");
                result.Append(_dateFormat2.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if(!_choose2IsBreak)
            {
                _dateFormat3=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
                if(_dateFormat3!=null)
                {
                    result.Append(_dateFormat3.Value.Year.ToString());
                result.Append("-");
                result.Append(_dateFormat3.Value.Month.ToString());
                result.Append("-");
                result.Append(_dateFormat3.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</td>\r\n");
            // The two complementary checks write exactly one status cell per row.
            if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"yes\">开通</td>");
            }
            result.Append("\r\n");
            if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"no\">冻结</td>");
            }
            // Six empty cells line up with the six count headers.
            result.Append("\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n</tr>\r\n");
        }
        /// <summary>
        /// Striped twin of DataPagingRows1Row1, using the "stripe" and "stripe selected" row
        /// classes and its own choose flag and date holders.
        /// </summary>
        private void DataPagingRows1Row2(StringBuilder result) 
        {
            result.Append("\r\n");
            _choose3IsBreak=false;
            result.Append("\r\n");
            // Same selection rule as the plain row: the row whose ID equals QueryStringid gets the
            // selected class.
            if(!_choose3IsBreak && QueryStringid!=null && int.Parse(QueryStringid)==System.Convert.ToInt32(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"]))
            {
                _choose3IsBreak=true;
                result.Append("<tr class=\"stripe selected\">");
            }
            result.Append("\r\n");
            if(!_choose3IsBreak)
            {
                result.Append("<tr class=\"stripe\">");
            }
            result.Append("\r\n");
            result.Append("\r\n<td class=\"title\">");
            result.Append(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["ID"].ToString());
            result.Append("</td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["FullName"].ToString()));
            result.Append("</td>\r\n<td>");
            result.Append(HttpUtility.HtmlEncode(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["Email"].ToString()));
            result.Append("</td>\r\n<td>\r\n");
            _choose4IsBreak=false;
            result.Append("\r\n");
            // Same three-way date choice as the plain row: time for today, month-day for this
            // year, year-month-day otherwise.
            if(!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetToday())
            {
                _choose4IsBreak=true;
                _dateFormat4=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
                if(_dateFormat4!=null)
                {
                    result.Append(_dateFormat4.GetHour(2));
                result.Append(":");
                result.Append(_dateFormat4.GetMinute(2));
                }
            }
            result.Append("\r\n");
            if(!_choose4IsBreak && LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"])>=LordaTor.DateTime.GetYearStartDate())
            {
                _choose4IsBreak=true;
                _dateFormat5=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
                if(_dateFormat5!=null)
                {
                    result.Append(_dateFormat5.Value.Month.ToString());
                result.Append("-");
                result.Append(_dateFormat5.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            if(!_choose4IsBreak)
            {
                _dateFormat6=LordaTor.Convert.ToDateTime(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["CreateDate"]);
                if(_dateFormat6!=null)
                {
                    result.Append(_dateFormat6.Value.Year.ToString());
                result.Append("-");
                result.Append(_dateFormat6.Value.Month.ToString());
                result.Append("-");
                result.Append(_dateFormat6.Value.Day.ToString());
                }
            }
            result.Append("\r\n");
            result.Append("\r\n</td>\r\n");
            // Writes exactly one status cell, as in the plain row.
            if(LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"yes\">开通</td>");
            }
            result.Append("\r\n");
            if(!LordaTor.Convert.ToBool(_dataPaging.Value.Rows[_dataPagingRows1RowIndex]["IsOpened"]))
            {
                result.Append("<td class=\"no\">冻结</td>");
            }
            result.Append("\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n</tr>\r\n");
        }
        /// <summary>
        /// Works out a window of at most ten page numbers around the current page. Example with 30
        /// pages: page 12 gives 7-16, page 28 gives 21-30, page 4 gives 1-10. With 7 pages in total
        /// the window is 1-7.
        /// </summary>
        private void DataPagingPagingNo1(StringBuilder result)
        {
            if(_dataPaging.PageCount>10)
            {
                if(_dataPaging.PageNo>6)
                {
                    // The window is centred, five pages before, while at least five pages remain
                    // after the current one. Otherwise it is pinned to the last ten.
                    if(_dataPaging.PageNo+4<_dataPaging.PageCount)
                    {
                        _dataPagingPagingNo1BeginNo=_dataPaging.PageNo-5;
                        _dataPagingPagingNo1EndNo=_dataPagingPagingNo1BeginNo+9;
                    }
                    else
                    {
                        _dataPagingPagingNo1EndNo=_dataPaging.PageCount;
                        _dataPagingPagingNo1BeginNo=_dataPagingPagingNo1EndNo-9;
                    }
                }
                else
                {
                    _dataPagingPagingNo1BeginNo=1;
                    _dataPagingPagingNo1EndNo=10;
                }
            }
            else 
            {
                _dataPagingPagingNo1BeginNo=1;
                _dataPagingPagingNo1EndNo=_dataPaging.PageCount;
            }
            // No pager is written for a single page.
            if(_dataPaging.PageCount>1)
            {
                result.Append("\r\n<div class=\"pager\">\r\n");
                // First and previous links appear only with more than ten pages and when not on
                // page 1.
                if(_dataPaging.PageNo!=1 && _dataPaging.PageCount>10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno","1"));
                    result.Append("\">首页</a><a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging.PrevPageNo.ToString()));
                    result.Append("\">上一页</a>");
                }
                result.Append("\r\n");
                _dataPagingPagingNo1PL1No=_dataPagingPagingNo1BeginNo;
                // Links from the window start up to, but not including, the current page, which is
                // shown as plain text.
                while(_dataPagingPagingNo1PL1No<_dataPaging.PageNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno",_dataPagingPagingNo1PL1No.ToString()));
                    result.Append("\">");
                    result.Append(_dataPagingPagingNo1PL1No.ToString());
                    result.Append("</a>");
                    _dataPagingPagingNo1PL1No++;
                }
                result.Append("<span class=\"current\">");
                result.Append(_dataPaging.PageNo.ToString());
                result.Append("</span>");
                _dataPagingPagingNo1PR1No=_dataPaging.PageNo+1;
                // Links from the page after the current one to the window end.
                while(_dataPagingPagingNo1PR1No<=_dataPagingPagingNo1EndNo)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno",_dataPagingPagingNo1PR1No.ToString()));
                    result.Append("\">");
                    result.Append(_dataPagingPagingNo1PR1No.ToString());
                    result.Append("</a>");
                    _dataPagingPagingNo1PR1No++;
                }
                result.Append("\r\n");
                // Next and last links appear only with more than ten pages and when not on the
                // last page.
                if(_dataPaging.PageCount!=_dataPaging.PageNo && _dataPaging.PageCount>10)
                {
                    result.Append("<a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging.NextPageNo.ToString()));
                    result.Append("\">下一页</a><a href=\"");
                    result.Append(GetUrl("pageno",_dataPaging.PageCount.ToString()));
                    result.Append("\">尾页</a>");
                }
                result.Append("\r\n</div>\r\n");
            }
        }
//HtmlEncode4
        private string HtmlEncode4()
        {
            // Gives the keyword HTML-encoded for the search box on the no-results branch.
            StringBuilder result=new StringBuilder();
            result.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }//HtmlEncode4

//HtmlEncode5
        private string HtmlEncode5()
        {
            // Gives the keyword HTML-encoded inside the no-results message.
            StringBuilder result=new StringBuilder();
            result.Append(_requestkeyword);
            return HttpUtility.HtmlEncode(result.ToString());
        }//HtmlEncode5

        private DataPaging GetData()
        {
            return null;
        }
    }//Page Class
}//Namespace
