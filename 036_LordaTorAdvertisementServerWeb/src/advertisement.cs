/*
 * Builds one advertisement's HTML page into a shared StringBuilder, either for a live handler
 * request or as the text of a static file. A caller sets QueryStringid and then calls
 * GenerateActivePage or GenerateStaticPage. Both clear Result and run Load, which asks
 * BeginSelectRow1 for the row with that ID and, if one comes back, has SelectRow1 append the page
 * from its columns. The row is held in _selectRow1 while the page is built, and its table is
 * disposed afterwards or by Dispose. GetUrl produces the matching link or file name for the same
 * ID.
 */
using System;
using System.Web;
using LordaTor;
using LordaTor.DBUtility;

namespace LordaTor.AdvertisementServer.Web
{
    public class advertisement : IDisposable
    {
        /// <summary>
        /// Reused across calls: Load empties it first, so a builder returned earlier is overwritten
        /// by the next generate call on the same instance. The capacity is only a starting size.
        /// </summary>
        public System.Text.StringBuilder Result = new System.Text.StringBuilder(1796);
        /// <summary>
        /// Must hold integer text before generating. BeginSelectRow1 parses it with int.Parse, so
        /// null or non-numeric input throws instead of yielding an empty page.
        /// </summary>
        public string QueryStringid;
        
        private string _applicationPath;
        private string _directoryPath;
        /// <summary>
        /// Set by whichever Generate method ran. GetUrl reads it to choose between the file-name
        /// form and the query-string form.
        /// </summary>
        private bool _isStaticMode;
        private string _generateFileExtension;
        private Connection _connectionhailiadvertisementserver;
        private System.Data.DataRow _selectRow1;
        /// <summary>
        /// Reset at the start of the image (choose1) or media (choose2) block, so that only the
        /// first matching branch in that block emits a tag.
        /// </summary>
        private bool _choose1IsBreak;
        private bool _choose2IsBreak;

        /// <summary>
        /// The pooled connection is fetched once here and reused by every BeginSelectRow1 call on
        /// this instance.
        /// </summary>
        public advertisement(string applicationPath, string directoryPath)
        {
            this._applicationPath = applicationPath;
            this._directoryPath = directoryPath;
            this._connectionhailiadvertisementserver = ConnectionPool.GetConnection("hailiadvertisementserver");
        }
        
        ~advertisement()
        {
            this.Dispose(false);
        }
        
        protected virtual void Dispose(bool isDisposing)
        {
            if (this._selectRow1 != null)
            {
                this._selectRow1.Table.Dispose();
                this._selectRow1 = null;
            }
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public System.Text.StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }

        /// <summary>
        /// fileName is set after Load from GetUrl with no key, so it takes the QueryStringid form.
        /// For ID 5 and extension ".html" it becomes "advertisementid5.html".
        /// </summary>
        public System.Text.StringBuilder GenerateStaticPage(ref string fileName, string extension)
        {
            this._isStaticMode = true;
            this._generateFileExtension = extension;
            this.Load();
            fileName = this.GetUrl(null, null);
            return this.Result;
        }
        
        private void Load()
        {
            System.Text.StringBuilder result = this.Result;
            // Clearing keeps output from an earlier call on this instance out of the new page.
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            SelectRow1(result);
        }

        /// <summary>
        /// A key of "id" puts the given value in the link. Any other key, null included, falls back
        /// to QueryStringid, and with neither the bare prefix is returned. For example, dynamic
        /// mode with QueryStringid "7" gives "advertisement.ashx?id=7".
        /// </summary>
        private string GetUrl(string key, string value)
        {
            string url;
            if (this._isStaticMode)
            {
                url = @"advertisement";
                if (key == "id")
                {
                    url += "id" + value;
                }
                else if (!string.IsNullOrEmpty(this.QueryStringid))
                {
                    url += "id" + this.QueryStringid;
                }
                url += this._generateFileExtension;
            }
            else
            {
                url = @"advertisement.ashx?";
                if (key == "id")
                {
                    url += "id=" + value;
                }
                else if (!string.IsNullOrEmpty(this.QueryStringid))
                {
                    url += "id=" + this.QueryStringid;
                }
            }
            return url;
        }

        private void SelectRow1(System.Text.StringBuilder result)
        {
            // When no row matches, nothing is appended and Result stays empty.
            if (this.BeginSelectRow1())
            {
                result.Append(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html>
<head>
<title>");
result.Append(this.HtmlEncode1());
result.Append(@"</title>
<meta name=""keywords"" content=""");
result.Append(this.HtmlEncode2());
result.Append(@"""/>
<meta name=""description"" content=""");
result.Append(this.HtmlEncode3());
result.Append(@"""/>
<meta http-equiv=""content-type"" content=""text/html;charset=utf-8""/>
<link rel=""stylesheet"" href=""");
// _directoryPath is inserted as given, so it needs a trailing separator. For example, "/site/"
// gives "/site/css/simple.css".
result.Append(this._directoryPath);
result.Append(@"css/simple.css""/>
</head>
<body>
<div id=""header"">
");
result.Append(HttpUtility.HtmlEncode(this._selectRow1["Title"].ToString()));
result.Append(@"
</div>
<div class=""container"">
");
                // An empty ImageUrl skips the whole image block, including its trailing line
                // breaks.
                if (this._selectRow1["ImageUrl"].ToString() != "")
                {
                    result.Append(@"
");
                    this._choose1IsBreak = false;
                    result.Append(@"
");
                    // Values starting with "upload/" get _applicationPath in front, so "/app/"
                    // plus "upload/a.png" gives "/app/upload/a.png". Any other value is written as
                    // given by the fallback branch below.
                    if (!this._choose1IsBreak && this._selectRow1["ImageUrl"].ToString().StartsWith(@"upload/"))
                    {
                        this._choose1IsBreak = true;
                        result.Append(@"<img src=""");
                        result.Append(this._applicationPath);
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["ImageUrl"].ToString()));
                        result.Append(@"""/>");
                    }
                    result.Append(@"
");
                    if (!this._choose1IsBreak)
                    {
                        result.Append(@"<img src=""");
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["ImageUrl"].ToString()));
                        result.Append(@"""/>");
                    }
                    result.Append(@"
");
                    result.Append(@"
<br/><br/>
");
                }
                result.Append(@"
");
                // Makes the same choice as the image block, adding width and height from their own
                // columns, each attribute-encoded.
                if (this._selectRow1["MediaUrl"].ToString() != "")
                {
                    result.Append(@"
");
                    this._choose2IsBreak = false;
                    result.Append(@"
");
                    if (!this._choose2IsBreak && this._selectRow1["MediaUrl"].ToString().StartsWith(@"upload/"))
                    {
                        this._choose2IsBreak = true;
                        result.Append(@"<embed src=""");
                        result.Append(this._applicationPath);
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["MediaUrl"].ToString()));
                        result.Append(@""" width=""");
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["MediaWidth"].ToString()));
                        result.Append(@""" height=""");
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["MediaHeight"].ToString()));
                        result.Append(@""" allowfullscreen=""true"" allowscriptaccess=""always"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>");
                    }
                    result.Append(@"
");
                    if (!this._choose2IsBreak)
                    {
                        result.Append(@"<embed src=""");
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["MediaUrl"].ToString()));
                        result.Append(@""" width=""");
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["MediaWidth"].ToString()));
                        result.Append(@""" height=""");
                        result.Append(HttpUtility.HtmlAttributeEncode(this._selectRow1["MediaHeight"].ToString()));
                        result.Append(@""" allowfullscreen=""true"" allowscriptaccess=""always"" pluginspage=""http://www.macromedia.com/go/getflashplayer""></embed>");
                    }
                    result.Append(@"
");
                    result.Append(@"
<br/><br/>
");
                }
                result.Append(@"
");
// The text is encoded before the replacements, so the inserted <br/> and &nbsp; are not escaped
// themselves. For example, "a b\r\nc" becomes "a&nbsp;b<br/>c". Only "\r\n" pairs become breaks; a
// lone "\n" is left as it is.
result.Append(HttpUtility.HtmlEncode(this._selectRow1["Content"].ToString()).Replace("\r\n", @"<br/>").Replace(" ", "&nbsp;"));
result.Append(@"
</div>
</body>
</html>
");
                // Once the page is written, the table is released and the field cleared, so a
                // later Dispose finds nothing left to free.
                this._selectRow1.Table.Dispose();
                this._selectRow1 = null;
            }
        }

        private bool BeginSelectRow1()
        {
            Connection connection = _connectionhailiadvertisementserver;
            string table = "Advertisement";
            string columns = "title,imageurl,mediaurl,mediawidth,mediaheight,content";
            // The ID is parsed before FieldValue.Int formats it for the connection's database
            // type, so only an integer reaches the WHERE text.
            string where = "ID=" + FieldValue.Int(connection.Type, int.Parse(this.QueryStringid));
            string order = "";
            string keyColumnName = "ID";
            string cmdText = SqlString.SelectRow(connection.Type, table, columns, where, order, keyColumnName);
            // The row stays in _selectRow1 for SelectRow1 and the HtmlEncode methods, which read
            // its columns by name.
            this._selectRow1 = connection.SelectRow(cmdText);
            return (this._selectRow1 != null);
        }

        /// <summary>
        /// Each of the three encoders reads the Title column of the held row and HTML-encodes it.
        /// Their results fill the head's title, keywords and description.
        /// </summary>
        private string HtmlEncode1()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(this._selectRow1["Title"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }

        private string HtmlEncode2()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(this._selectRow1["Title"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }

        private string HtmlEncode3()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append(this._selectRow1["Title"].ToString());
            return System.Web.HttpUtility.HtmlEncode(result.ToString());
        }
    }
}
