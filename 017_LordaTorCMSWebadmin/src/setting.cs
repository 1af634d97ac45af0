/*
 * Renders the settings page of the CMS admin area as HTML into a StringBuilder, and handles two
 * actions on it: testing a database connection and saving the settings. The caller fills the
 * public QueryString and Form fields, then calls GenerateActivePage or GenerateStaticPage, and
 * both run Load. Load calls Control1 to cache server URLs and keys in Application state and sync
 * the site cookie, and Control2 to restore the login session from a cookie or send the browser to
 * the login server. It then checks the session account and calls Control3 to run the requested
 * action. Finally it reads develop.config and application.config and writes the form with the
 * current connections and upload limits. GetBaseUrl and GetUrl build links that carry the current
 * query values forward, GetUrl either as a query string or as a static file name.
 */
using LordaTor;
using LordaTor.DBUtility;
using LordaTor.IOUtility;
using LordaTor.NetUtility;
using LordaTor.WebUtility;
using LordaTor.CMS.BLL;
using LordaTor.BSDevelop.BLL;
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;

namespace LordaTor.CMS.Web.admin
{
    using DateTime = System.DateTime;
    /// <summary>
    /// Holds the state of one render: callers set the public input fields, then call a Generate
    /// method, and Load overwrites the private fields on each call.
    /// </summary>
    public class setting
    {
        #region 接收参数

        /// <summary>
        /// Raw query values set by the caller before a Generate call; null means the parameter is
        /// absent. GetBaseUrl and GetUrl copy them into the links they build, and Control1 writes
        /// siteid and the channel values into the site cookie.
        /// </summary>
        public string QueryStringsiteid;

        public string QueryStringchannelid;

        /// <summary>
        /// Stored in the site cookie like channelid, and when both are given it overwrites
        /// channelid there; it is never carried into the links GetBaseUrl and GetUrl build.
        /// </summary>
        public string QueryString_channelid;

        /// <summary>
        /// Selects the action Control3 runs, testconnection or updatesetting; any other value just
        /// renders the page.
        /// </summary>
        public string QueryString_action;

        /// <summary>
        /// Read by the testconnection action and passed through into links.
        /// </summary>
        public string QueryStringconnectiontype;

        public string QueryStringconnectionstring;

        /// <summary>
        /// The page output; Load clears and refills this same builder, so each Generate call
        /// returns this one instance holding only the latest page.
        /// </summary>
        public StringBuilder Result = new StringBuilder(9276);

        /// <summary>
        /// Posted form values, one element per occurrence of the field. The four connection arrays
        /// are parallel, one element per table row in row order; the upload and image fields are
        /// read only at index 0 by the updatesetting action.
        /// </summary>
        public string[] Formconnectionname;
        public string[] Formconnectionmaxpoolsize;
        public string[] Formconnectiontype;
        public string[] Formconnectionstring;
        public string[] Formuploadmaximagefilesize;
        public string[] Formuploadmaxmediafilesize;
        public string[] Formuploadmaxotherfilesize;
        public string[] Formdefaultmaximagewidth;
        public string[] Formdefaultmaximageheight;
        public string[] Formdefaultwatermarkmode;
        #endregion

        #region 构造函数

        /// <summary>
        /// _applicationPath is appended as-is to the admin directory URL to form the CMS and
        /// default server URLs, _physicalApplicationPath locates application.config, and
        /// _directoryPath prefixes the handler URL from GetBaseUrl.
        /// </summary>
        private string _applicationPath;
        private string _physicalApplicationPath;
        private string _directoryPath;

        /// <summary>
        /// Only stores the paths; nothing is read until a Generate method runs Load.
        /// </summary>
        public setting(string applicationPath, string physicalApplicationPath, string directoryPath)
        {
            _applicationPath = applicationPath;
            _physicalApplicationPath = physicalApplicationPath;

            _directoryPath = directoryPath;
        }

        #endregion

        #region GenerateActive

        /// <summary>
        /// Renders the page for a live request, so links from GetUrl come out as query strings.
        /// </summary>
        public StringBuilder GenerateActivePage()
        {
            _isStaticMode = false;
            Load();
            return Result;
        }

        #endregion

        #region GenerateStatic

        /// <summary>
        /// Rendering mode shared with GetUrl: the Generate methods set it before Load runs, so
        /// links built while rendering use the matching form.
        /// </summary>
        private bool _isStaticMode = false;
        private bool _hasBaseFileName = false;
        private string _generateBaseFileName;
        private string _generateFileExtension;

        /// <summary>
        /// Renders the page for saving as a file and returns in fileName the name GetUrl gives with
        /// no key. With a null base, extension ".html" and siteid "2", that is
        /// "settingsiteid2.html"; a given base of "pages/" gives "pages/index.html". A null base
        /// falls back to "setting" and switches GetUrl to folding query values into the name.
        /// </summary>
        public StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            _isStaticMode = true;
            if (baseFileName != null)
            {
                _hasBaseFileName = true;
                _generateBaseFileName = baseFileName;
            }
            else
            {
                _hasBaseFileName = false;
                _generateBaseFileName = "setting";
            }
            _generateFileExtension = extension;
            Load();
            // Computed after Load, from the mode fields set above.
            fileName = GetUrl(null, null);
            return Result;
        }

        #endregion

        #region Load

        /// <summary>
        /// Link targets computed at the start of Load from the current query values; __actionUrl
        /// already ends in "_action", so the form only appends "=updatesetting".
        /// </summary>
        private string __actionUrl;
        private string _Url;

        /// <summary>
        /// _actionResult is set only by the updatesetting action; _message is filled by the action
        /// calls, and the two together decide where Load shows the message.
        /// </summary>
        private bool _actionResult;
        private string _message;

        /// <summary>
        /// Values read from the configuration files on each Load; the four connection arrays come
        /// from ConnectionPool.ReadConnectionConfigFile and are indexed together, one position per
        /// row.
        /// </summary>
        private int _compleMode;
        private string[] _connectionNames;
        private int[] _connectionMaxPoolSizes;
        private string[] _connectionTypes;
        private string[] _connectionStrings;
        private double _uploadMaxImageFileSize;
        private double _uploadMaxMediaFileSize;
        private double _uploadMaxOtherFileSize;
        private int _defaultMaxImageWidth;
        private int _defaultMaxImageHeight;
        private int _defaultWatermarkMode;

        /// <summary>
        /// Builds the whole page into Result, and the order of steps matters. Control1 caches the
        /// server URLs and keys that Control2 needs to log in. Control2 either leaves an account id
        /// in the session or ends the response, so the permission check only ever sees a set value.
        /// Control3 runs any action before the configuration files are read, so the form shows the
        /// files as they stand after it.
        /// </summary>
        private void Load()
        {
            _Url = GetBaseUrl(null);
            // GetBaseUrl ends in "&" once it has added any value, so this gives for example
            // "admin/setting.ashx?siteid=3&_action", or "admin/setting.ashx?_action" with no
            // values. The key "_action" matches none of the names GetBaseUrl skips, so every
            // non-null query value is kept.
            __actionUrl = GetBaseUrl("_action") + "_action";

            StringBuilder result = Result;
            // Clears output left by an earlier call on this instance.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            #region #region import file

            Control1(result);

            result.Append(@"
");

            Control2(result);

            result.Append(@"
");

            // Any session account id other than 10001 ends the response here, before any action or
            // configuration read runs. The unboxing cast needs the session value to be an int,
            // which is what Control2 stores.
            if ((int)CurrentContext.GetSession("adminserveraccountid") != 10001)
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

            Control3(result);

            result.Append(@"
");

            result.Append(@"
");
            // The BSDevelop folder beside the requested file: a request for
            // C:\site\admin\setting.ashx gives C:\site\admin\BSDevelop\. Control3 builds the same
            // path for the update.
            string executablePath = System.Web.HttpContext.Current.Request.PhysicalPath.Substring(0, System.Web.HttpContext.Current.Request.PhysicalPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1) + "BSDevelop\\";

            // The first compile element must carry an integer mode attribute, or int.Parse throws
            // and the page fails.
            XmlDocument doc = ConfigFile.Read(executablePath + "develop.config");
            _compleMode = int.Parse(doc.GetElementsByTagName("compile").Item(0).Attributes["mode"].Value);

            // Fills the four parallel connection arrays by ref; the row loop below is skipped when
            // _connectionNames comes back null.
            ConnectionPool.ReadConnectionConfigFile(_physicalApplicationPath + "application.config", ref _connectionNames, ref _connectionMaxPoolSizes, ref _connectionTypes, ref _connectionStrings);

            // Every attribute below comes from the first upload element and must be present and
            // parse, or the page fails; double.Parse and int.Parse use the current culture.
            doc = ConfigFile.Read(_physicalApplicationPath + "application.config");
            _uploadMaxImageFileSize = double.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["maximagefilesize"].Value);
            _uploadMaxMediaFileSize = double.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["maxmediafilesize"].Value);
            _uploadMaxOtherFileSize = double.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["maxotherfilesize"].Value);
            _defaultMaxImageWidth = int.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
            _defaultMaxImageHeight = int.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);
            _defaultWatermarkMode = int.Parse(doc.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);

            #endregion
            result.Append(@"

<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""shortcut icon"" href=""images/logo.ico""/>
<link rel=""stylesheet"" href=""css/utility.css""/>
<link rel=""stylesheet"" href=""css/main.css""/>
<script src=""js/utility.js""></script>
<script src=""js/setting.js""></script>
</head>
<body>
<table width=""100%"">
<tr>
<td align=""left""><h2>设置</h2></td>
<td align=""right""></td>
</tr>
</table>
<hr/>
<form name=""setting"" method=""post"" enctype=""multipart/form-data"" action=""");

            // With the "=updatesetting" that follows, the form posts back to the same handler with
            // _action=updatesetting, keeping the current query values, and Control3 handles it on
            // that request.
            result.Append(__actionUrl);

            result.Append(@"=updatesetting"" onsubmit=""return CheckSetting();"" style=""float:left"">
<table style=""width:100%;"" class=""attribtes"" id=""connections""><thead><tr><th width=""80""><button type=""button"" onclick=""ListAdd()"">新建配置</button></th><th width=""155"">数据库连接名称(英文名)</th><th width=""65"">最大连接数</th><th width=""100"">数据库类型</th><th>连接字符串</th><th width=""115"">生成连接字符串</th><th width=""50"">测试</th></tr></thead><tbody>
");

            // One table row per configured connection. The other three arrays are read at the same
            // position, so each must be at least as long as _connectionNames.
            if (_connectionNames != null)
            {
                for (int connectionListIndex = 0; connectionListIndex < _connectionNames.Length; connectionListIndex++)
                {
                    result.Append("<tr>");
                    // The first two connections can't be removed or renamed: their remove button
                    // is disabled and their name box is read-only, while their pool size stays
                    // editable.
                    if (connectionListIndex == 0 || connectionListIndex == 1)
                    {
                        result.Append("<td><button type=\"button\" disabled=\"disabled\" onclick=\"ListRemove(this)\">移除配置</button></td>");
                        result.Append("<td><input id=\"connectionname" + connectionListIndex + "\" name=\"connectionname\" maxlength=\"30\" value=\"" + System.Web.HttpUtility.HtmlEncode(_connectionNames[connectionListIndex]) + "\" readonly=\"readonly\" style=\"width:150px\"/></td><td><input id=\"connectionmaxpoolsize" + connectionListIndex + "\" name=\"connectionmaxpoolsize\" maxlength=\"5\" value=\"" + _connectionMaxPoolSizes[connectionListIndex] + "\" style=\"width:60px\"/></td>");
                    }
                    else
                    {
                        result.Append("<td><button type=\"button\" onclick=\"ListRemove(this)\">移除配置</button></td>");
                        result.Append("<td><input id=\"connectionname" + connectionListIndex + "\" name=\"connectionname\" maxlength=\"30\" value=\"" + System.Web.HttpUtility.HtmlEncode(_connectionNames[connectionListIndex]) + "\" style=\"width:150px\"/></td><td><input id=\"connectionmaxpoolsize" + connectionListIndex + "\" name=\"connectionmaxpoolsize\" maxlength=\"5\" value=\"" + _connectionMaxPoolSizes[connectionListIndex] + "\" style=\"width:60px\"/></td>");
                    }
                    // Writes the type list with the stored type preselected. A stored type that
                    // matches none of the five strings, compared case-sensitively, writes no type
                    // cell for that row.
                    if (_connectionTypes[connectionListIndex] == "excel")
                    {
                        result.Append("<td><select id=\"connectiontype" + connectionListIndex + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\" selected>Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (_connectionTypes[connectionListIndex] == "access")
                    {
                        result.Append("<td><select id=\"connectiontype" + connectionListIndex + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\" selected>Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (_connectionTypes[connectionListIndex] == "sqlserver")
                    {
                        result.Append("<td><select id=\"connectiontype" + connectionListIndex + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\" selected>SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (_connectionTypes[connectionListIndex] == "mysql")
                    {
                        result.Append("<td><select id=\"connectiontype" + connectionListIndex + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\" selected>MySql</option><option value=\"oracle\">Oracle</option></select></td>");
                    }
                    else if (_connectionTypes[connectionListIndex] == "oracle")
                    {
                        result.Append("<td><select id=\"connectiontype" + connectionListIndex + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\">MySql</option><option value=\"oracle\" selected>Oracle</option></select></td>");
                    }
                    // Names and connection strings are HTML-encoded so that quotes and angle
                    // brackets in them stay inside the value attribute.
                    result.Append("<td><input id=\"connectionstring" + connectionListIndex + "\" name=\"connectionstring\" maxlength=\"500\" value=\"" + System.Web.HttpUtility.HtmlEncode(_connectionStrings[connectionListIndex]) + "\" style=\"width:99%;\"/></td>");
                    // The row index passed to the script is the same number that suffixes this
                    // row's element ids.
                    result.Append("<td><button type=\"button\" onclick=\"SetConnectionString(" + connectionListIndex + ")\">生成连接字符串</button></td>");
                    result.Append("<td><button type=\"button\" onclick=\"TestConnection(" + connectionListIndex + ")\">测试</button></td>");
                    result.Append("</tr>");
                }
            }

            result.Append(@"
</tbody></table>

<table>
<tr><td>上传的图片最大几K:</td><td><input name=""uploadmaximagefilesize"" maxlength=""10"" value=""");
            // Append(double) formats with the current culture, the same culture double.Parse uses
            // when these values are read and saved.
            result.Append(_uploadMaxImageFileSize);
            result.Append(@""" class=""textbox""/></td></tr>
<tr><td>上传的音视频最大几K:</td><td><input name=""uploadmaxmediafilesize"" maxlength=""10"" value=""");
            result.Append(_uploadMaxMediaFileSize);
            result.Append(@""" class=""textbox""/></td></tr>
<tr><td>上传的其它文件最大几K:</td><td><input name=""uploadmaxotherfilesize"" maxlength=""10"" value=""");
            result.Append(_uploadMaxOtherFileSize);
            result.Append(@""" class=""textbox""/></td></tr>
<tr><td>封面图片默认压缩宽度:</td><td><input name=""defaultmaximagewidth"" maxlength=""4"" value=""");
            result.Append(_defaultMaxImageWidth);
            result.Append(@""" class=""textbox""/></td></tr>
<tr><td>封面图片默认压缩高度:</td><td><input name=""defaultmaximageheight"" maxlength=""4"" value=""");
            result.Append(_defaultMaxImageHeight);
            result.Append(@""" class=""textbox""/></td></tr>
<tr>
<td>默认水印模式:</td>
<td>
<select name=""defaultwatermarkmode"">
<option value=""1""");

        // Marks the stored watermark mode as selected among options 1 to 6. A stored value outside
        // that range selects none, and the browser then shows the first option.
        if (_defaultWatermarkMode == 1)
        {
            result.Append(" selected=\"selected\"");
        }

        result.Append(@">不加水印</option>
<option value=""2""");
        if (_defaultWatermarkMode == 2)
        {
            result.Append(" selected=\"selected\"");
        }

        result.Append(@">左上角水印</option>
<option value=""3""");
        if (_defaultWatermarkMode == 3)
        {
            result.Append(" selected=\"selected\"");
        }

        result.Append(@">左下角水印</option>
<option value=""4""");
        if (_defaultWatermarkMode == 4)
        {
            result.Append(" selected=\"selected\"");
        }

        result.Append(@">居中水印</option>
<option value=""5""");
        if (_defaultWatermarkMode == 5)
        {
            result.Append(" selected=\"selected\"");
        }

        result.Append(@">右上角水印</option>
<option value=""6""");
        if (_defaultWatermarkMode == 6)
        {
            result.Append(" selected=\"selected\"");
        }

        result.Append(@">右下角水印</option>
</select>
</td>
</tr>
<tr><td></td><td><button type=""submit"">保存修改</button></td></tr>
</table>
</form>

<div id=""message"">
");
            // After a successful update, the message is shown inline in the message div,
            // HTML-encoded and with line breaks turned into <br/>.
            if (_actionResult && !string.IsNullOrEmpty(_message))
            {
                result.Append(@"
提示:" + System.Web.HttpUtility.HtmlEncode(_message).Replace("\r\n", "<br/>") + @"
");
            }
            result.Append(@"
</div>
</body>
</html>
");
            // After a failed update, the message goes into a dialog through a script placed after
            // the closing html tag. It is HTML-encoded, then encoded as a JavaScript string so it
            // fits inside the quoted argument. On a plain request _message stays null, so neither
            // branch writes anything.
            if (!_actionResult && !string.IsNullOrEmpty(_message))
            {
                result.Append(@"
<script>ShowMessageDialog(""提示"",""" + System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpUtility.HtmlEncode(_message).Replace("\r\n", "<br/>")) + @""");</script>
");
            }

        }

        #endregion

        #region GetBaseUrl

        /// <summary>
        /// Returns _directoryPath + "setting.ashx?" followed by each non-null query value except
        /// the one named by key, joined with "&amp;". For example, siteid "1" and channelid "5"
        /// with key "siteid" give "setting.ashx?channelid=5&amp;". An empty value still counts and
        /// gives a bare "siteid=".
        /// </summary>
        private string GetBaseUrl(string key)
        {
            string url = _directoryPath + @"setting.ashx?";
            bool isUrlEmpty = true;

            if (key != "siteid" && QueryStringsiteid != null)
            {
                isUrlEmpty = false;

                url += @"siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
            }
            if (key != "channelid" && QueryStringchannelid != null)
            {
                if (isUrlEmpty)
                {
                    isUrlEmpty = false;

                    url += @"channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
                }
                else
                {
                    url += @"&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
                }
            }
            if (key != "connectiontype" && QueryStringconnectiontype != null)
            {
                if (isUrlEmpty)
                {
                    isUrlEmpty = false;

                    url += @"connectiontype=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectiontype);
                }
                else
                {
                    url += @"&connectiontype=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectiontype);
                }
            }
            if (key != "connectionstring" && QueryStringconnectionstring != null)
            {
                if (isUrlEmpty)
                {
                    isUrlEmpty = false;

                    url += @"connectionstring=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectionstring);
                }
                else
                {
                    url += @"&connectionstring=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectionstring);
                }
            }

            // The trailing "&" lets the caller append one more name=value without checking whether
            // a parameter came before.
            if (isUrlEmpty == false)
            {
                url += @"&";
            }
            return url;
        }

        #endregion

        #region GetUrl

        /// <summary>
        /// Builds a link to this page with key set to value and the other current query values
        /// kept; live mode gives a query string and static mode a file name. A null key keeps all
        /// current values, and a null value drops that key.
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            if (_isStaticMode)
            {
                url = _generateBaseFileName;
                // With a caller-given base name, the query values are ignored and only the shape
                // of the name changes. A key with a null value gives a name without extension, so
                // "pages/" becomes "pages/index". A key with a value adds the extension unless the
                // base ends in '/', and an empty base becomes ".".
                if (_hasBaseFileName)
                {
                    if (key == null)
                    {
                        if (url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                        url += _generateFileExtension;
                    }
                    else if (value == null)
                    {
                        if (url == "" || url[url.Length - 1] == '/')
                        {
                            url += "index";
                        }
                    }
                    else
                    {
                        if (url == "")
                        {
                            url = ".";
                        }
                        else if (url[url.Length - 1] != '/')
                        {
                            url += _generateFileExtension;
                        }
                    }

                }
                else
                {
                    // Without a base name, values are folded into the name with no separators,
                    // each as its parameter name followed by the encoded value, in the fixed order
                    // siteid, channelid, connectiontype, connectionstring. Empty current values
                    // are skipped here, unlike in live mode.
                    if (key == "siteid")
                    {
                        if (value != null)
                        {
                            url += @"siteid" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringsiteid))
                        {
                            url += @"siteid" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
                        }
                    }
                    if (key == "channelid")
                    {
                        if (value != null)
                        {
                            url += @"channelid" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringchannelid))
                        {
                            url += @"channelid" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
                        }
                    }
                    if (key == "connectiontype")
                    {
                        if (value != null)
                        {
                            url += @"connectiontype" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringconnectiontype))
                        {
                            url += @"connectiontype" + System.Web.HttpUtility.UrlEncode(QueryStringconnectiontype);
                        }
                    }
                    if (key == "connectionstring")
                    {
                        if (value != null)
                        {
                            url += @"connectionstring" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(QueryStringconnectionstring))
                        {
                            url += @"connectionstring" + System.Web.HttpUtility.UrlEncode(QueryStringconnectionstring);
                        }
                    }

                    // The extension is left off only when a key is given with a null value: key
                    // "siteid", value null and channelid "7" give "settingchannelid7".
                    if (key == null || value != null)
                    {
                        url += _generateFileExtension;
                    }
                }
            }
            else
            {
                // Live mode starts with "?" and joins name=value pairs with "&", with no trailing
                // separator. With siteid "2", key "channelid" and value "9" it gives
                // "?siteid=2&channelid=9", and with no values at all just "?". Empty current
                // values are kept, as in "siteid=".
                url = @"?";
                // Tracks whether a pair has been written yet, which decides whether the next one
                // needs a leading "&".
                bool isUrlEmpty = true;

                if (key == "siteid")
                {
                    if (value != null)
                    {
                        isUrlEmpty = false;
                        url += @"siteid=" + System.Web.HttpUtility.UrlEncode(value);
                    }
                }
                else
                {
                    if (QueryStringsiteid != null)
                    {
                        isUrlEmpty = false;

                        url += @"siteid=" + System.Web.HttpUtility.UrlEncode(QueryStringsiteid);
                    }
                }
                if (key == "channelid")
                {
                    if (value != null)
                    {
                        if (isUrlEmpty)
                        {
                            isUrlEmpty = false;

                            url += @"channelid=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url += @"&channelid=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else
                {
                    if (QueryStringchannelid != null)
                    {
                        if (isUrlEmpty)
                        {
                            isUrlEmpty = false;

                            url += @"channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
                        }
                        else
                        {
                            url += @"&channelid=" + System.Web.HttpUtility.UrlEncode(QueryStringchannelid);
                        }
                    }
                }
                if (key == "connectiontype")
                {
                    if (value != null)
                    {
                        if (isUrlEmpty)
                        {
                            isUrlEmpty = false;

                            url += @"connectiontype=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url += @"&connectiontype=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else
                {
                    if (QueryStringconnectiontype != null)
                    {
                        if (isUrlEmpty)
                        {
                            isUrlEmpty = false;

                            url += @"connectiontype=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectiontype);
                        }
                        else
                        {
                            url += @"&connectiontype=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectiontype);
                        }
                    }
                }
                if (key == "connectionstring")
                {
                    if (value != null)
                    {
                        if (isUrlEmpty)
                        {
                            isUrlEmpty = false;

                            url += @"connectionstring=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                        else
                        {
                            url += @"&connectionstring=" + System.Web.HttpUtility.UrlEncode(value);
                        }
                    }
                }
                else
                {
                    if (QueryStringconnectionstring != null)
                    {
                        if (isUrlEmpty)
                        {
                            isUrlEmpty = false;

                            url += @"connectionstring=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectionstring);
                        }
                        else
                        {
                            url += @"&connectionstring=" + System.Web.HttpUtility.UrlEncode(QueryStringconnectionstring);
                        }
                    }
                }

            }
            return url;
        }

        #endregion

        /// <summary>
        /// Caches in Application state the URLs, keys and vectors for the admin and user servers
        /// and the CMS URLs, then records the chosen site and channel in the site cookie. The
        /// caching is skipped whenever "cmsadminurl" is already set, and that entry is stored last,
        /// after the others in the same pass.
        /// </summary>
        private void Control1(System.Text.StringBuilder result)
        {
            if (CurrentContext.GetApplication("cmsadminurl") == null)
            {
                string localUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;

                if (localUrl.IndexOf('?') > -1)
                {
                    localUrl = localUrl.Substring(0, localUrl.IndexOf('?'));
                }
                localUrl = localUrl.Substring(0, localUrl.LastIndexOf('/') + 1);

                XmlDocument doc = ConfigFile.Read(_physicalApplicationPath + "application.config");

                // Each server block runs only while its nextclienturl is unset, and the URL, key
                // and vector are set only while its serverurl is unset, so entries already in
                // Application state are not overwritten here.
                if (CurrentContext.GetApplication("adminservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("adminserverurl") == null)
                    {
                        string serverUrl = doc.GetElementsByTagName("adminserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = localUrl + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string hostPart = localUrl.Substring(localUrl.IndexOf("://") + 3);
                            // localUrl always ends in '/', so hostPart contains a '/' after the
                            // host and IndexOf finds it.
                            serverUrl = localUrl.Substring(0, localUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = localUrl + _applicationPath + serverUrl;
                        }

                        System.Web.HttpContext.Current.Application["adminserverurl"] = serverUrl;
                        System.Web.HttpContext.Current.Application["adminserverkey"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["adminservervector"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["adminservernextclienturl"] = doc.GetElementsByTagName("adminserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("userservernextclienturl") == null)
                {
                    if (CurrentContext.GetApplication("userserverurl") == null)
                    {
                        // Same resolution as for the admin server above, applied to the user
                        // server.
                        string serverUrl = doc.GetElementsByTagName("userserver").Item(0).Attributes["serverurl"].Value;
                        if (serverUrl == "")
                        {
                            serverUrl = localUrl + _applicationPath;
                        }
                        else if (serverUrl[0] == '/')
                        {
                            string hostPart = localUrl.Substring(localUrl.IndexOf("://") + 3);
                            serverUrl = localUrl.Substring(0, localUrl.IndexOf("://") + 3) + hostPart.Substring(0, hostPart.IndexOf('/')) + serverUrl;
                        }
                        else if (serverUrl.IndexOf(":") < 0)
                        {
                            serverUrl = localUrl + _applicationPath + serverUrl;
                        }

                        System.Web.HttpContext.Current.Application["userserverurl"] = serverUrl;
                        System.Web.HttpContext.Current.Application["userserverkey"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["key"].Value;
                        System.Web.HttpContext.Current.Application["userservervector"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["vector"].Value;
                    }
                    System.Web.HttpContext.Current.Application["userservernextclienturl"] = doc.GetElementsByTagName("userserver").Item(0).Attributes["nextclienturl"].Value;
                }
                if (CurrentContext.GetApplication("cmsurl") == null)
                {
                    System.Web.HttpContext.Current.Application["cmsurl"] = localUrl + _applicationPath;
                }

                // Stored last, because this entry is what stops the caching on later requests.
                System.Web.HttpContext.Current.Application["cmsadminurl"] = localUrl;
            }

            result.Append(@"
");

            // Rewrites the site cookie only when the site id or a channel id in the query differs
            // from what the cookie already holds, so repeated visits with the same values send no
            // cookie.
            if (QueryStringsiteid != null)
            {
                if (QueryStringsiteid != CurrentContext.GetCookie("site", "id") || ((QueryStringchannelid != null && QueryStringchannelid != CurrentContext.GetCookie("site", QueryStringsiteid)) || (QueryString_channelid != null && QueryString_channelid != CurrentContext.GetCookie("site", QueryStringsiteid))))
                {
                    HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies["site"];
                    if (cookie == null)
                    {
                        cookie = new HttpCookie("site");
                    }
                    // The cookie is scoped to this application's path and kept for 100 days. The
                    // channel is stored under the site id as its key, so each site keeps its own
                    // channel.
                    cookie.Path = System.Web.HttpContext.Current.Request.ApplicationPath;
                    cookie.Expires = DateTime.Now.AddDays(100.0);
                    if (CurrentContext.GetCookie("site", "id") != QueryStringsiteid)
                    {
                        cookie["id"] = QueryStringsiteid;
                    }
                    if (QueryStringchannelid != null)
                    {
                        cookie[QueryStringsiteid] = QueryStringchannelid;
                    }

                    // Assigned after channelid, so _channelid wins when both are given.
                    if (QueryString_channelid != null)
                    {
                        cookie[QueryStringsiteid] = QueryString_channelid;
                    }

                    System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
        }
        /// <summary>
        /// Makes sure the session holds an admin account id. Without one, it logs in again through
        /// the admin server's login.ashx using the adminserveraccount cookie. If there is no
        /// cookie, the server replies with an empty string, or any step throws, it writes a script
        /// that sends the top window to the login page and ends the response.
        /// </summary>
        private void Control2(System.Text.StringBuilder result)
        {
            if (CurrentContext.GetSession("adminserveraccountid") == null)
            {
                if (CurrentContext.GetCookie("adminserveraccount", "data") != null)
                {
                    try
                    {
                        // Decrypts the cookie data with the key and vector Control1 cached, then
                        // re-encrypts it with the current time appended after a comma, to send as
                        // the relogin data.
                        string accountData = LordaTor.Security.AESDecrypt(CurrentContext.GetCookie("adminserveraccount", "data"), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"));
                        string data = LordaTor.Security.AESEncrypt(accountData + "," + DateTime.Now.ToString(), CurrentContext.GetApplicationString("adminserverkey"), CurrentContext.GetApplicationString("adminservervector"), true);
                        string loginResult;
                        loginResult = Http.Request(CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?_action=relogin&data=" + data, 10000, Encoding.UTF8);
                        // A non-empty reply is read as comma-separated fields: the first must be
                        // an integer account id and the second the full name. Fewer than two
                        // non-empty fields, or a non-integer id, throws into the catch below.
                        if (loginResult != "")
                        {
                            System.Web.HttpContext.Current.Session["adminserveraccountid"] = int.Parse(loginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0]);
                            System.Web.HttpContext.Current.Session["adminserveraccountfullname"] = loginResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        }
                        else
                        {
                            // Sends an empty, HttpOnly adminserveraccount cookie in place of the
                            // one that failed, overwriting the stored data where the browser's
                            // cookie has this domain and path.
                            System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                            string[] nameArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);


                            var cookie = new HttpCookie("adminserveraccount");
                            // The cookie domain is the last two host labels, so "a.b.example.com"
                            // gives ".example.com". It stays empty when the host is an IP
                            // address or has only one label.
                            cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && nameArray.Length > 1 ? "." + nameArray[nameArray.Length - 2] + "." + nameArray[nameArray.Length - 1] : "");
                            cookie.Path = "/";
                            cookie.Expires = DateTime.Now.AddDays(1.0);
                            cookie.HttpOnly = true;
                            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);

                            // Uses top.location so the top-level window navigates even when this
                            // page sits in a frame. The backurl points to this admin's index.html
                            // and is URL-encoded.
                            System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                            System.Web.HttpContext.Current.Response.End();
                        }
                    }
                    catch
                    {
                        // Any exception from decryption, the request or parsing ends the same way
                        // as an empty reply.
                        System.Web.HttpContext.Current.Response.Cookies.Remove("adminserveraccount");
                        string[] nameArray = System.Web.HttpContext.Current.Request.Url.Host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);


                        var cookie = new HttpCookie("adminserveraccount");
                        cookie.Domain = (System.Web.HttpContext.Current.Request.Url.HostNameType == UriHostNameType.Dns && nameArray.Length > 1 ? "." + nameArray[nameArray.Length - 2] + "." + nameArray[nameArray.Length - 1] : "");
                        cookie.Path = "/";
                        cookie.Expires = DateTime.Now.AddDays(1.0);
                        cookie.HttpOnly = true;
                        System.Web.HttpContext.Current.Response.Cookies.Add(cookie);

                        System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                        System.Web.HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    // No session and no cookie: go straight to the login page.
                    System.Web.HttpContext.Current.Response.Write("<script>top.location='" + CurrentContext.GetApplicationString("adminserverurl") + "login.ashx?backurl=" + System.Web.HttpUtility.UrlEncode(CurrentContext.GetApplicationString("cmsadminurl") + "index.html") + "';</script>");
                    System.Web.HttpContext.Current.Response.End();
                }
            }
        }
        /// <summary>
        /// Runs the action named in _action. testconnection writes only the test result and ends
        /// the response, so no page is rendered. updatesetting saves the posted values and lets
        /// Load render the page with the outcome in _message.
        /// </summary>
        private void Control3(System.Text.StringBuilder result)
        {
            result.Append(@"
");
            if (QueryString_action != null)
            {
                switch (QueryString_action)
                {
                    case "testconnection":
                        if (LordaTor.BSDevelop.BLL.Action.TestConnection(ref _message, System.Web.HttpContext.Current.Request.PhysicalApplicationPath, QueryStringconnectiontype, QueryStringconnectionstring))
                        {
                            // A successful test's message is sent with a leading space, which is
                            // the only thing that sets it apart from a failure message.
                            CurrentContext.WriteResponse(" " + _message);
                        }
                        else
                        {
                            CurrentContext.WriteResponse(_message);
                        }
                        System.Web.HttpContext.Current.Response.End();
                        return;
                    case "updatesetting":
                        // The same BSDevelop path that Load computes.
                        string executablePath = System.Web.HttpContext.Current.Request.PhysicalPath.Substring(0, System.Web.HttpContext.Current.Request.PhysicalPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1) + "BSDevelop\\";
                        // The connection arrays are passed whole, and each scalar field uses its
                        // first posted value. A missing or non-numeric value throws before
                        // UpdateSetting runs.
                        _actionResult = LordaTor.CMS.BLL.Action.UpdateSetting(ref _message, executablePath, _physicalApplicationPath, Formconnectionname, LordaTor.Convert.ToInt(Formconnectionmaxpoolsize), Formconnectiontype, Formconnectionstring, double.Parse(Formuploadmaximagefilesize[0]), double.Parse(Formuploadmaxmediafilesize[0]), double.Parse(Formuploadmaxotherfilesize[0]), int.Parse(Formdefaultmaximagewidth[0]), int.Parse(Formdefaultmaximageheight[0]), int.Parse(Formdefaultwatermarkmode[0]));
                        if (_actionResult)
                        {
                            // The connection pool is filled at application start: restart to load
                            // the saved connections, as BSDevelop does after its settings.
                            CurrentContext.RestartApplication();
                        }
                        break;
                }
            }
        }
    }
}
