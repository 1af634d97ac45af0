/*
 * Serves the admin page that starts and watches a static-page publishing run for a whole site or
 * for one channel, and it also answers that page's own AJAX calls. A caller fills the public
 * QueryString and Form fields and then calls GenerateActivePage or GenerateStaticPage. Both run
 * Load, which clears Result, requires a sign value, makes sure the session holds an admin account
 * id (logging in again from a cookie through the admin server when needed), checks permissions and
 * dispatches any _action. Each listed action writes a plain reply and ends the response, so only
 * requests without a listed _action reach DataRow1, which renders the HTML and the script that
 * polls this same handler. The sign value ties together the publish, pause, continue, stop,
 * message and end calls of one run, while GetUrl and GetBaseUrl rebuild links from the stored
 * query values.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using LordaTor;
using LordaTor.WebUtility;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    
    /// <summary>
    /// Holds one request's inputs and its output. The mode fields are overwritten by each Generate
    /// call and Result is reused, so one instance serves one render at a time. Dispose releases the
    /// site row's table if rendering did not already do so.
    /// </summary>
    public class publish : IDisposable
    {
        //传入的参数
        public string QueryStringsign;
        /// <summary>
        /// Null makes the page work on the whole site. A value switches Load to the channel
        /// permission check, Control2 to the channel overload of Publish, and the heading to the
        /// channel name. Wherever it is used it goes through int.Parse.
        /// </summary>
        public string QueryStringchannelid;
        /// <summary>
        /// Load, Control2 and DataRow1 all pass this to int.Parse, which throws on null or
        /// non-numeric text, so every request needs it.
        /// </summary>
        public string QueryStringsiteid;
        /// <summary>
        /// Names the AJAX operation for Control2. Null or an unlisted value falls through to
        /// rendering the page.
        /// </summary>
        public string QueryString_action;
        /// <summary>
        /// The publish action parses this with int.Parse, so the request that starts a run must
        /// carry a single integer here.
        /// </summary>
        public string QueryStringpublishtype;
        /// <summary>
        /// The ispublish flags reach the BLL through LordaTor.Convert.ToBool in Control2. Childsite
        /// and index are used only for site runs, and childchannel only for channel runs.
        /// </summary>
        public string QueryStringispublishchildsite;
        public string QueryStringispublishindex;
        public string QueryStringispublishchannel;
        public string QueryStringispublishcontent;
        public string QueryStringispublishchildchannel;

        /// <summary>
        /// Posted form values. When Formpublishtype joins to a non-null string, the rendered script
        /// starts a run at once, using these arrays joined with commas as its query values.
        /// </summary>
        public string[] Formpublishtype;
        public string[] Formispublishchildsite;
        public string[] Formispublishchildchannel;
        public string[] Formispublishindex;
        public string[] Formispublishchannel;
        public string[] Formispublishcontent;


        //变量声明
        public StringBuilder Result = new StringBuilder(5477);
        /// <summary>
        /// Both values come from the constructor. The physical path is handed to Publish, and the
        /// directory path prefixes the link built by GetBaseUrl.
        /// </summary>
        private string _physicalApplicationPath;
        private string _directoryPath;
        /// <summary>
        /// _isStaticMode, _hasBaseFileName, _generateBaseFileName and _generateFileExtension are
        /// set by the Generate methods and read only by GetUrl.
        /// </summary>
        private bool _isStaticMode;
        private bool _hasBaseFileName;
        private string _generateBaseFileName;
        private string _generateFileExtension;

        /// <summary>
        /// Filled by Load with GetBaseUrl(null), which is the handler path plus every current query
        /// value.
        /// </summary>
        private string _Url;

        /// <summary>
        /// Site row loaded by DataRow1. DataRow1 disposes its table and clears the field after
        /// rendering, so Dispose only does work when rendering stopped early.
        /// </summary>
        private DataRow _dataRow1;
        /// <summary>
        /// Outputs of the BLL action calls in Control2, with the message passed by ref. DataRow1
        /// reads both to decide how to show the message.
        /// </summary>
        private bool _actionResult;
        private string _message;

        /// <summary>
        /// No work happens here. The public fields must be assigned before a Generate method runs.
        /// </summary>
        public publish(string physicalApplicationPath, string directoryPath)
        {
            _physicalApplicationPath = physicalApplicationPath;
            _directoryPath = directoryPath;
        }
        /// <summary>
        /// Runs only when Dispose was not called, and releases the same table.
        /// </summary>
        ~publish()
        {
            Dispose(false);
        }
        /// <summary>
        /// Shared by Dispose and the finalizer. It does the same thing for either value of
        /// isDisposing: it disposes the row's table when one is still held and clears the field, so
        /// a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_dataRow1 != null)
            {
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Renders for direct serving. Links from GetUrl then come out as query strings starting
        /// with '?'.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            //方法体开始
            Load();
            //方法体结束
            return Result;
        }
        /// <summary>
        /// Renders for saving to a file. With a null baseFileName, GetUrl builds the name from
        /// "publish" plus the query values. For example, with only siteid 3 set and extension
        /// ".html", fileName is "publishsiteid3.html". fileName is computed after Load, so it uses
        /// the same inputs the page was rendered from.
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            // Any non-null baseFileName counts as supplied, even an empty one. GetUrl then adds
            // "index" to a name that is empty or ends in '/'.
            if (baseFileName != null)
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            else
            {
                _hasBaseFileName = false;
                _generateBaseFileName = "publish";
            }
            _generateFileExtension = extension;
            //方法体开始
            Load();
            //方法体结束
            fileName = GetUrl(null, null);
            return Result;
        }

        /// <summary>
        /// The order matters. Result is cleared first, then sign is checked. Control1 fills the
        /// session before the permission tests cast it. Control2 runs any action before DataRow1,
        /// so action requests end without producing the page.
        /// </summary>
        private void Load()
        {
            _Url = GetBaseUrl(null);
            //方法体开始
            StringBuilder result;
            result = Result;
            // Drops output left from an earlier Generate call on the same instance.
            if (result.Length > 0) result.Remove(0, result.Length);
            if (string.IsNullOrEmpty(QueryStringsign))
            {
                result.Append("\r\n无效请求\r\n");
                // Response.End stops the request, so nothing later in Load runs for a request
                // without sign.
                HttpContext.Current.Response.End();
                result.Append("\r\n");
            }
            result.Append("\r\n");
            Control1(result);
            result.Append("\r\n");
            // Site-level check: account 10001 or a manager of the site passes. Because &&
            // short-circuits, siteid is parsed only when the id comparison fails. The int cast
            // relies on Control1 having left an id in the session or having ended the request.
            if (QueryStringchannelid == null && (int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")))
            {
                result.Append("\r\n没有权限\r\n");
                HttpContext.Current.Response.End();
                result.Append("\r\n");
            }
            result.Append("\r\n");
            // Channel-level check. Besides account 10001 and site managers, an account holding
            // permission 8 on this site and channel passes. For example, a non-manager holding
            // that permission on channel 5 is admitted with channelid=5. Without channelid, the
            // site-level check above never looks at that permission.
            if (QueryStringchannelid != null && (int)CurrentContext.GetSession("adminserveraccountid") != 10001 && !LordaTor.CMS.BLL.Utility.ExistsManager(int.Parse(QueryStringsiteid), (int)CurrentContext.GetSession("adminserveraccountid")) && !LordaTor.CMS.BLL.Utility.ExistsPermissions(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), (int)CurrentContext.GetSession("adminserveraccountid"), 8))
            {
                result.Append("\r\n没有权限\r\n");
                HttpContext.Current.Response.End();
                result.Append("\r\n");
            }
            result.Append("\r\n");
            Control2(result);
            result.Append("\r\n");
            DataRow1(result);
            //方法体结束

        }
        /// <summary>
        /// Rebuilds the handler URL with the current query values, skipping the one named by key.
        /// Only sign is URL-encoded. When anything was added, a trailing '&amp;' is kept so one
        /// more pair can be appended. Example: _directoryPath "/admin/", sign "a b", siteid "3" and
        /// key null give "/admin/publish.ashx?sign=a+b&amp;siteid=3&amp;". With no values set, the
        /// result ends at '?'.
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string result = _directoryPath + "publish.ashx?";
            // isFirst decides whether the next pair needs a leading '&'. Each block below clears
            // it when it writes a pair.
            bool isFirst = true;


            if (key != "sign" && QueryStringsign != null)
            {
                isFirst = false;
                result = result + "sign=" + HttpUtility.UrlEncode(QueryStringsign);
            }

            if (key != "channelid" && QueryStringchannelid != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "channelid=" + QueryStringchannelid;
                }
                else
                {
                    result = result + "&channelid=" + QueryStringchannelid;
                }
            }

            if (key != "siteid" && QueryStringsiteid != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "siteid=" + QueryStringsiteid;
                }
                else
                {
                    result = result + "&siteid=" + QueryStringsiteid;
                }
            }

            if (key != "publishtype" && QueryStringpublishtype != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "publishtype=" + QueryStringpublishtype;
                }
                else
                {
                    result = result + "&publishtype=" + QueryStringpublishtype;
                }
            }

            if (key != "ispublishchildsite" && QueryStringispublishchildsite != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "ispublishchildsite=" + QueryStringispublishchildsite;
                }
                else
                {
                    result = result + "&ispublishchildsite=" + QueryStringispublishchildsite;
                }
            }

            if (key != "ispublishindex" && QueryStringispublishindex != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "ispublishindex=" + QueryStringispublishindex;
                }
                else
                {
                    result = result + "&ispublishindex=" + QueryStringispublishindex;
                }
            }

            if (key != "ispublishchannel" && QueryStringispublishchannel != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "ispublishchannel=" + QueryStringispublishchannel;
                }
                else
                {
                    result = result + "&ispublishchannel=" + QueryStringispublishchannel;
                }
            }

            if (key != "ispublishcontent" && QueryStringispublishcontent != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "ispublishcontent=" + QueryStringispublishcontent;
                }
                else
                {
                    result = result + "&ispublishcontent=" + QueryStringispublishcontent;
                }
            }

            if (key != "ispublishchildchannel" && QueryStringispublishchildchannel != null)
            {
                if (isFirst)
                {
                    isFirst = false;
                    result = result + "ispublishchildchannel=" + QueryStringispublishchildchannel;
                }
                else
                {
                    result = result + "&ispublishchildchannel=" + QueryStringispublishchildchannel;
                }
            }

            if (!isFirst) result = result + "&";
            return result;
        }
        /// <summary>
        /// Returns a link to this page with key set to value and the other stored values kept. A
        /// null value drops that parameter. Static mode builds a file name instead of a query
        /// string.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string result;
            // The mode is the one set by the last Generate call.
            if (_isStaticMode)
            {
                result = _generateBaseFileName;
                // With a caller-supplied base name, query values never become part of the name.
                if (_hasBaseFileName)
                {
                    // A null key asks for the page's own name. An empty or '/'-ending base gets
                    // "index", and then the extension is added, so "news/" with ".html" gives
                    // "news/index.html".
                    if (key == null)
                    {
                        if (result == "" || result[result.Length - 1] == '/')
                        {
                            result = result + "index";
                        }
                        result = result + _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        // A key with a null value gives the index-adjusted name without an
                        // extension.
                        if (result == "" || result[result.Length - 1] == '/')
                        {
                            result = result + "index";
                        }
                    }
                    else if (result == "")
                    {
                        // A key with a value and an empty base gives ".". A base ending in '/' is
                        // left as it is, and any other base gets the extension.
                        result = ".";
                    }
                    else if (result[result.Length - 1] != '/')
                    {
                        result = result + _generateFileExtension;
                    }
                }
                else
                {


                    // Without a base name, the file name is "publish" followed by name-value pairs
                    // with no separators, in a fixed order. Empty values are skipped, and the pair
                    // for key uses value instead. Example: channelid "5", siteid "3", key
                    // "channelid", value "7" and extension ".html" give
                    // "publishchannelid7siteid3.html".
                    if (key == "sign")
                    {
                        if (value != null) result = result + "sign" + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        // sign is URL-encoded even inside a file name, while the other values are
                        // copied as given.
                        if (!string.IsNullOrEmpty(QueryStringsign)) result = result + "sign" + HttpUtility.UrlEncode(QueryStringsign);
                    }


                    if (key == "channelid")
                    {
                        if (value != null) result = result + "channelid" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringchannelid)) result = result + "channelid" + QueryStringchannelid;
                    }

                    if (key == "siteid")
                    {
                        if (value != null) result = result + "siteid" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringsiteid)) result = result + "siteid" + QueryStringsiteid;
                    }

                    if (key == "publishtype")
                    {
                        if (value != null) result = result + "publishtype" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringpublishtype)) result = result + "publishtype" + QueryStringpublishtype;
                    }

                    if (key == "ispublishchildsite")
                    {
                        if (value != null) result = result + "ispublishchildsite" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringispublishchildsite)) result = result + "ispublishchildsite" + QueryStringispublishchildsite;
                    }

                    if (key == "ispublishindex")
                    {
                        if (value != null) result = result + "ispublishindex" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringispublishindex)) result = result + "ispublishindex" + QueryStringispublishindex;
                    }

                    if (key == "ispublishchannel")
                    {
                        if (value != null) result = result + "ispublishchannel" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringispublishchannel)) result = result + "ispublishchannel" + QueryStringispublishchannel;
                    }

                    if (key == "ispublishcontent")
                    {
                        if (value != null) result = result + "ispublishcontent" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringispublishcontent)) result = result + "ispublishcontent" + QueryStringispublishcontent;
                    }

                    if (key == "ispublishchildchannel")
                    {
                        if (value != null) result = result + "ispublishchildchannel" + value;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringispublishchildchannel)) result = result + "ispublishchildchannel" + QueryStringispublishchildchannel;
                    }


                    // The extension is added unless a key came with a null value, which matches
                    // the base-name branch.
                    if (key == null || value != null)
                    {
                        result = result + _generateFileExtension;
                    }
                }
            }
            else
            {
                // Active mode builds a query string relative to the current page, starting with
                // '?' and with no trailing '&'. Values are tested only against null here, so an
                // empty value still appears as "name=". With only siteid 3 set, key "siteid" and
                // value "4" give "?siteid=4".
                result = "?";
                bool isFirst = true;

                if (key == "sign")
                {
                    if (value != null)
                    {
                        isFirst = false;
                        result = result + "sign=" + HttpUtility.UrlEncode(value);
                    }
                }
                else
                {
                    if (QueryStringsign != null)
                    {
                        isFirst = false;
                        result = result + "sign=" + HttpUtility.UrlEncode(QueryStringsign);
                    }
                }


                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "channelid=" + value;
                        }
                        else
                        {
                            result = result + "&channelid=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringchannelid != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "channelid=" + QueryStringchannelid;
                        }
                        else
                        {
                            result = result + "&channelid=" + QueryStringchannelid;
                        }
                    }
                }

                if (key == "siteid")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "siteid=" + value;
                        }
                        else
                        {
                            result = result + "&siteid=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringsiteid != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "siteid=" + QueryStringsiteid;
                        }
                        else
                        {
                            result = result + "&siteid=" + QueryStringsiteid;
                        }
                    }
                }

                if (key == "publishtype")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "publishtype=" + value;
                        }
                        else
                        {
                            result = result + "&publishtype=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringpublishtype != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "publishtype=" + QueryStringpublishtype;
                        }
                        else
                        {
                            result = result + "&publishtype=" + QueryStringpublishtype;
                        }
                    }
                }

                if (key == "ispublishchildsite")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishchildsite=" + value;
                        }
                        else
                        {
                            result = result + "&ispublishchildsite=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringispublishchildsite != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishchildsite=" + QueryStringispublishchildsite;
                        }
                        else
                        {
                            result = result + "&ispublishchildsite=" + QueryStringispublishchildsite;
                        }
                    }
                }

                if (key == "ispublishindex")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishindex=" + value;
                        }
                        else
                        {
                            result = result + "&ispublishindex=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringispublishindex != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishindex=" + QueryStringispublishindex;
                        }
                        else
                        {
                            result = result + "&ispublishindex=" + QueryStringispublishindex;
                        }
                    }
                }

                if (key == "ispublishchannel")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishchannel=" + value;
                        }
                        else
                        {
                            result = result + "&ispublishchannel=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringispublishchannel != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishchannel=" + QueryStringispublishchannel;
                        }
                        else
                        {
                            result = result + "&ispublishchannel=" + QueryStringispublishchannel;
                        }
                    }
                }

                if (key == "ispublishcontent")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishcontent=" + value;
                        }
                        else
                        {
                            result = result + "&ispublishcontent=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringispublishcontent != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishcontent=" + QueryStringispublishcontent;
                        }
                        else
                        {
                            result = result + "&ispublishcontent=" + QueryStringispublishcontent;
                        }
                    }
                }

                if (key == "ispublishchildchannel")
                {
                    if (value != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishchildchannel=" + value;
                        }
                        else
                        {
                            result = result + "&ispublishchildchannel=" + value;
                        }
                    }
                }
                else
                {
                    if (QueryStringispublishchildchannel != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            result = result + "ispublishchildchannel=" + QueryStringispublishchildchannel;
                        }
                        else
                        {
                            result = result + "&ispublishchildchannel=" + QueryStringispublishchildchannel;
                        }
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Makes sure the session holds an admin account id, and skips everything when one is
        /// already there. Otherwise the login cookie is decrypted, re-encrypted with the current
        /// time appended, and sent to the admin server's relogin call, whose non-empty reply fills
        /// the session. An empty reply, any exception, or a missing cookie sends the top window to
        /// the admin login and ends the response. The cookie is cleared first in the first two
        /// cases.
        /// </summary>
        private void Control1(StringBuilder result)
        {
            if (CurrentContext.GetSession("adminserveraccountid") == null)
        {
            if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
            {
                try
                {
                    // The cookie value, key and vector are all fetched by name from the cookie and
                    // the application settings. A decrypt failure lands in the catch.
                    string accountData = Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                    // Appending the current time gives the server a plaintext that records when
                    // the relogin was asked for.
                    string newdata = Security.AESEncrypt(accountData + "," + System.DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);

                    string responseResult;
                    responseResult = LordaTor.NetUtility.Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + newdata, 10000, System.Text.Encoding.UTF8);
                    // An empty reply is treated as a refused login.
                    if (responseResult != "")
                    {
                        // RemoveEmptyEntries drops empty pieces, so a reply of ",5,,Editor" still
                        // yields id 5 and name "Editor". A reply with fewer than two pieces or a
                        // non-numeric id throws, and the catch handles it.
                        HttpContext.Current.Session["adminserveraccountid"] = int.Parse(responseResult.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)[0]);
                        HttpContext.Current.Session["adminserveraccountfullname"] = responseResult.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)[1];
                    }
                    else
                    {
                        HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        // The replacement cookie has no value and the same name, path "/" and
                        // domain rules, so it overwrites the stored login. The domain is the last
                        // two host labels with a leading dot, e.g. "cms.example.com" gives
                        // ".example.com". It is empty when the host has one label or is an
                        // IP address.
                        string[] domainarr = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie adminserveraccount = new HttpCookie("adminserveraccount");
                        adminserveraccount.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && domainarr.Length > 1 ? "." + domainarr[domainarr.Length - 2] + "." + domainarr[domainarr.Length - 1] : "";
                        adminserveraccount.Path = "/";
                        adminserveraccount.Expires = DateTime.Now.AddDays(1);
                        adminserveraccount.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(adminserveraccount);

                         
                         // The script moves the top window, not just this frame, to the admin
                         // login, passing the CMS index page as backurl.
                         HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        HttpContext.Current.Response.End();
                     }
                }
                catch
                {
                    // The same cookie clearing and redirect as the refused-login path, used when
                    // decrypting, the request or the parsing fails.
                    HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] domainarr = HttpContext.Current.Request.Url.Host.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
                        HttpCookie adminserveraccount = new HttpCookie("adminserveraccount");
                        adminserveraccount.Domain = HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && domainarr.Length > 1 ? "." + domainarr[domainarr.Length - 2] + "." + domainarr[domainarr.Length - 1] : "";
                        adminserveraccount.Path = "/";
                        adminserveraccount.Expires = DateTime.Now.AddDays(1);
                        adminserveraccount.HttpOnly = true;
                        HttpContext.Current.Response.Cookies.Add(adminserveraccount);

                         
                         HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        HttpContext.Current.Response.End();
                     }
            }
            else
            {
                // No session and no cookie: the request goes straight to login without touching
                // cookies.
                HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                HttpContext.Current.Response.End();
             }
        }
        }
 
        /// <summary>
        /// Runs the AJAX operation named by _action. Every listed case writes a text reply and ends
        /// the response, so the page is rendered only when _action is null or unlisted. Every case
        /// identifies the run by sign.
        /// </summary>
        private void Control2(StringBuilder result)
        {
            result.Append("\r\n");
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    
                        case ("publish"):

                        string urlpath = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf("/"));
                        urlpath = urlpath.Substring(0, urlpath.LastIndexOf("/") + 1);


                        // A site run can include child sites and the index page, while a channel
                        // run includes child channels instead. Both take the publish type, site
                        // id, channel flag and content flag. int.Parse throws on a missing or
                        // non-numeric value.
                        if (QueryStringchannelid == null)
                        {
                            _actionResult = LordaTor.CMS.BLL.Action.Publish(ref _message, _physicalApplicationPath, urlpath, QueryStringsign, int.Parse(QueryStringpublishtype), int.Parse(QueryStringsiteid), LordaTor.Convert.ToBool(QueryStringispublishchildsite), LordaTor.Convert.ToBool(QueryStringispublishindex), LordaTor.Convert.ToBool(QueryStringispublishchannel), LordaTor.Convert.ToBool(QueryStringispublishcontent));
                        }
                        else
                        {
                            _actionResult = LordaTor.CMS.BLL.Action.Publish(ref _message, _physicalApplicationPath, urlpath, QueryStringsign, int.Parse(QueryStringpublishtype), int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid), LordaTor.Convert.ToBool(QueryStringispublishchildchannel), LordaTor.Convert.ToBool(QueryStringispublishchannel), LordaTor.Convert.ToBool(QueryStringispublishcontent));

                        }

                         
                         // The client's PublishReturn appends this text to the message box.
                         HttpContext.Current.Response.Write(_message);
                        HttpContext.Current.Response.End();
                 
                    break;
                    
                        case ("getpublishmessage"):

                         
                         // Polled by GetPublishMessage in the rendered script. An empty reply
                         // makes the script ask again, and text ending in '-' marks the run as
                         // finished.
                         HttpContext.Current.Response.Write(LordaTor.CMS.BLL.Utility.GetPublishMessage(QueryStringsign));
                        HttpContext.Current.Response.End();
                 
                    break;
                    
                        case ("pausepublish"):

                        // Pause, continue, stop and end pass only sign and reply with the BLL
                        // message. The script sends these requests without a callback, so the
                        // replies go unread.
                        LordaTor.CMS.BLL.Action.PausePublish(ref _message, QueryStringsign);

                         
                         HttpContext.Current.Response.Write(_message);
                        HttpContext.Current.Response.End();
                 
                    break;
                    
                        case ("continuepublish"):

                        LordaTor.CMS.BLL.Action.ContinuePublish(ref _message, QueryStringsign);

                         
                         HttpContext.Current.Response.Write(_message);
                        HttpContext.Current.Response.End();
                 
                    break;
                    
                        case ("stoppublish"):

                        LordaTor.CMS.BLL.Action.StopPublish(ref _message, QueryStringsign);

                         
                         HttpContext.Current.Response.Write(_message);
                        HttpContext.Current.Response.End();
                 
                    break;
                    
                        case ("endpublish"):
 
                        // Sent by the script once it sees the finishing '-' message.
                        LordaTor.CMS.BLL.Action.EndPublish(ref _message, QueryStringsign);

                         
                         HttpContext.Current.Response.Write(_message);
                        HttpContext.Current.Response.End();
                 
                    break;
                    
                }
            }
        }

        /// <summary>
        /// Renders the whole page when the site exists. An unknown site id leaves Result holding
        /// only the blank lines from Load. The script's relative "?..." request URLs resolve
        /// against the page's own address.
        /// </summary>
        private void DataRow1(StringBuilder result)
        {
            _dataRow1 = LordaTor.CMS.BLL.Utility.GetSite(int.Parse(QueryStringsiteid));
            if (_dataRow1 != null)
            {
                result.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n<html>\r\n<head>\r\n<title>静态页发布</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html;charset=utf-8\"/>\r\n<link rel=\"shortcut icon\" href=\"images/logo.ico\"/>\r\n<link rel=\"stylesheet\" href=\"css/utility.css\"/>\r\n<link rel=\"stylesheet\" href=\"css/main.css\"/>\r\n<script src=\"js/utility.js\"></script>\r\n<script>\r\n");
                // A posted form means "start now": the script immediately requests the publish
                // action with the posted arrays. Without a form, the page only watches a run
                // already going under this sign.
                if (LordaTor.Text.Join(Formpublishtype, ",") != null)
                {
		                result.Append("\r\nAjaxRequest(\"?_action=publish&sign=");
	// sign is encoded by the helper, and siteid, channelid and the joined flags are each encoded
	// at their own append.
	result.Append(UrlEncode1());
	result.Append("&publishtype=");
	result.Append(HttpUtility.UrlEncode(LordaTor.Text.Join(Formpublishtype, ",")));
	result.Append("&siteid=");
	result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
	if (QueryStringchannelid != null)
	{
			 result.Append("&channelid=");
	result.Append(HttpUtility.UrlEncode(QueryStringchannelid));
		
	}
	result.Append("&ispublishchildsite=");
	result.Append(HttpUtility.UrlEncode(LordaTor.Text.Join(Formispublishchildsite, ",")));
	result.Append("&ispublishchildchannel=");
	result.Append(HttpUtility.UrlEncode(LordaTor.Text.Join(Formispublishchildchannel, ",")));
	result.Append("&ispublishindex=");
	result.Append(HttpUtility.UrlEncode(LordaTor.Text.Join(Formispublishindex, ",")));
	result.Append("&ispublishchannel=");
	result.Append(HttpUtility.UrlEncode(LordaTor.Text.Join(Formispublishchannel, ",")));
	result.Append("&ispublishcontent=");
	result.Append(HttpUtility.UrlEncode(LordaTor.Text.Join(Formispublishcontent, ",")));
	// PublishReturn appends the start reply. A reply containing the retry-later text disables all
	// three buttons and never starts polling; any other reply starts polling 10 ms later.
	result.Append("\",\"\",PublishReturn,null);\r\nfunction PublishReturn(r){\r\nr=r.trim();\r\n$(\"publishmessage\").value+=r+\"\\r\\n\\r\\n\";\r\nif(r.indexOf(\"请稍后再试\")>-1){\r\n$(\"pausepublish\").disabled=true;\r\n$(\"continuepublish\").disabled=true;\r\n$(\"stoppublish\").disabled=true;\r\n}\r\nelse{\r\nsetTimeout(\"GetPublishMessage();\", 10);\r\n}\r\n}\r\n");
	
                }
                result.Append("\r\n");
                // For a watch-only page, polling starts straight away.
                if (LordaTor.Text.Join(Formpublishtype, ",")==null)
		{
		                result.Append("\r\nsetTimeout(\"GetPublishMessage();\", 10);\r\n");
		
		}
                // Pause and Continue swap which of the two buttons is visible. Each sends its
                // action with sign, siteid and any channelid.
                result.Append("\r\nfunction PausePublish(){\r\n$(\"pausepublish\").style.display=\"none\";\r\n$(\"continuepublish\").style.display=\"\";\r\nAjaxRequest(\"?_action=pausepublish&sign=");
	result.Append(UrlEncode2());
	result.Append("&siteid=");
	result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
	if (QueryStringchannelid != null)
	{
			 result.Append("&channelid=");
	result.Append(HttpUtility.UrlEncode(QueryStringchannelid));
		
	}
	result.Append("\",\"\",null,null);\r\n}\r\nfunction ContinuePublish(){\r\n$(\"continuepublish\").style.display=\"none\";\r\n$(\"pausepublish\").style.display=\"\";\r\nAjaxRequest(\"?_action=continuepublish&sign=");
	result.Append(UrlEncode3());
	result.Append("&siteid=");
	result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
	if (QueryStringchannelid != null)
	{
			 result.Append("&channelid=");
	result.Append(HttpUtility.UrlEncode(QueryStringchannelid));
		
	}
	// Stop disables all three buttons before asking the server to stop. Message polling carries on
	// until the finishing reply arrives.
	result.Append("\",\"\",null,null);\r\n}\r\nfunction StopPublish(){\r\n$(\"pausepublish\").disabled=true;\r\n$(\"continuepublish\").disabled=true;\r\n$(\"stoppublish\").disabled=true;\r\nAjaxRequest(\"?_action=stoppublish&sign=");
	result.Append(UrlEncode4());
	result.Append("&siteid=");
	result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
	if (QueryStringchannelid != null)
	{
			 result.Append("&channelid=");
	result.Append(HttpUtility.UrlEncode(QueryStringchannelid));
		
	}
	result.Append("\",\"\",null,null);\r\n}\r\nfunction GetPublishMessage(){\r\nAjaxRequest(\"?_action=getpublishmessage&sign=");
	result.Append(UrlEncode5());
	result.Append("&siteid=");
	result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
	if (QueryStringchannelid != null)
	{
			 result.Append("&channelid=");
	result.Append(HttpUtility.UrlEncode(QueryStringchannelid));
		
	}
	// GetPublishMessageReturn polls again after 10 ms on an empty reply. A reply ending in '-' is
	// the final status: it is shown in full, the buttons are disabled, endpublish is sent, and
	// polling stops. Any other reply replaces the textarea only when the text changed, and then
	// polls again.
	result.Append("\",\"\",GetPublishMessageReturn,null);\r\n}\r\nfunction GetPublishMessageReturn(r){\r\nvar message=r.trim();\r\nif(message==\"\"){\r\nsetTimeout(\"GetPublishMessage();\", 10);\r\nreturn;\r\n}\r\nif(message.substr(message.length-1,1)==\"-\"){\r\n$(\"publishmessage\").value=message;\r\n$(\"pausepublish\").disabled=true;\r\n$(\"continuepublish\").disabled=true;\r\n$(\"stoppublish\").disabled=true;\r\nAjaxRequest(\"?_action=endpublish&sign=");
	result.Append(UrlEncode6());
	result.Append("&siteid=");
	result.Append(HttpUtility.UrlEncode(QueryStringsiteid));
	if (QueryStringchannelid != null)
	{
			 result.Append("&channelid=");
	result.Append(HttpUtility.UrlEncode(QueryStringchannelid));
		
	}
	result.Append("\",\"\",null,null);\r\n}\r\nelse{\r\nif($(\"publishmessage\").value!=message){\r\n$(\"publishmessage\").value=message;\r\n}\r\nsetTimeout(\"GetPublishMessage();\", 10);\r\n}\r\n}\r\n</script>\r\n</head>\r\n<body>\r\n<table width=\"100%\">\r\n<tr>\r\n<td align=\"left\">\r\n<h2>\r\n");
	// The heading shows the site's full name for a site run or the channel's full name for a
	// channel run, HTML-encoded in both cases.
	if (QueryStringchannelid==null)
	{
			result.Append("\r\n");
	 result.Append(HtmlEncode1());
	 result.Append("\r\n");
		
	}
	result.Append("\r\n");
	if (QueryStringchannelid!=null)
	{
			result.Append("\r\n");
	 result.Append(HtmlEncode2());
	 result.Append("\r\n");
		
	}
	result.Append("\r\n</h2>\r\n</td>\r\n<td align=\"right\">\r\n</td>\r\n</tr>\r\n</table>\r\n<hr/>\r\n\r\n<table width=\"100%\">\r\n<tr><td><textarea id=\"publishmessage\" class=\"publishmessage\"></textarea></td></tr>\r\n<tr><td><button type=\"button\" id=\"pausepublish\" onclick=\"PausePublish();\">暂停</button><button type=\"button\" id=\"continuepublish\" style=\"display:none;\" onclick=\"ContinuePublish();\">继续</button><button type=\"button\" id=\"stoppublish\" onclick=\"StopPublish();\">停止</button></td></tr>\r\n</table>\r\n\r\n<div id=\"message\">\r\n");
                // A message from a successful action is shown inline, with line breaks turned into
                // <br/>. An unsuccessful one is shown through ShowMessageDialog after the closing
                // html tag.
                if (_actionResult && !string.IsNullOrEmpty(_message))
		{
		                result.Append("\r\n提示:");
	result.Append(_message.Replace("\r\n", "<br/>"));
	result.Append("\r\n");
		
		}
                result.Append("\r\n</div>\r\n</body>\r\n</html>\r\n");
                if (!_actionResult && !string.IsNullOrEmpty(_message))
		{
		                result.Append("\r\n<script>ShowMessageDialog(\"提示\",\"");
	result.Append(_message.Replace("\r\n", "<br/>"));
	result.Append("\");</script>\r\n");
		
		}
                result.Append("\r\n");
                // Released here rather than waiting for Dispose. Clearing the field makes a later
                // Dispose do nothing.
                _dataRow1.Table.Dispose();
                _dataRow1 = null;
            }
        }

        

        /// <summary>
        /// UrlEncode1 through UrlEncode6 each return sign URL-encoded for one of the script's
        /// request strings. A null sign appends nothing, so the result is empty.
        /// </summary>
        private string UrlEncode1()
        {
            StringBuilder text = new StringBuilder();
        text.Append(QueryStringsign);
            return HttpUtility.UrlEncode(text.ToString()); 
        }
        private string UrlEncode2()
        {
            StringBuilder text = new StringBuilder();
        text.Append(QueryStringsign);
            return HttpUtility.UrlEncode(text.ToString()); 
        }
        private string UrlEncode3()
        {
            StringBuilder text = new StringBuilder();
        text.Append(QueryStringsign);
            return HttpUtility.UrlEncode(text.ToString()); 
        }
        private string UrlEncode4()
        {
            StringBuilder text = new StringBuilder();
        text.Append(QueryStringsign);
            return HttpUtility.UrlEncode(text.ToString()); 
        }
        private string UrlEncode5()
        {
            StringBuilder text = new StringBuilder();
        text.Append(QueryStringsign);
            return HttpUtility.UrlEncode(text.ToString()); 
        }
        private string UrlEncode6()
        {
            StringBuilder text = new StringBuilder();
        text.Append(QueryStringsign);
            return HttpUtility.UrlEncode(text.ToString()); 
        }

        private string HtmlEncode1()
        {
            StringBuilder text = new StringBuilder();
        text.Append(_dataRow1["FullName"].ToString());
            return HttpUtility.HtmlEncode(text.ToString()); 
        }
        /// <summary>
        /// Looks up the channel's full name by site id and channel id, both of which must parse as
        /// ints.
        /// </summary>
        private string HtmlEncode2()
        {
            StringBuilder text = new StringBuilder();
        text.Append(LordaTor.CMS.BLL.Utility.GetChannelFullName(int.Parse(QueryStringsiteid), int.Parse(QueryStringchannelid)));
            return HttpUtility.HtmlEncode(text.ToString()); 
        }
    }
}
