namespace LordaTor.CMSTemplate.Web
{
    public class wapchannel : System.IDisposable
    {
        public System.Text.StringBuilder Result = new System.Text.StringBuilder(1390);
        public string QueryStringsiteid;
        public string QueryStringchannelid;
        private string _applicationPath;
        private bool _isStaticMode;
        private string _generateBaseFileName;
        private bool _hasBaseFileName;
        private string _generateFileExtension;
        private System.Data.DataRow _dataRow1;
        private System.Data.DataTable _dataTable1;
        private string _dataTable1Order;
        private int _dataTable1Rows1RowIndex;
        private System.Data.DataRow _dataRow2;
        private System.Data.DataTable _dataTable2;
        private string _dataTable2Order;
        private int _dataTable2Rows1RowIndex;

        public wapchannel(string applicationPath)
        {
            this._applicationPath = applicationPath;
        }

        ~wapchannel()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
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
            if (this._dataRow2 != null)
            {
                this._dataRow2.Table.Dispose();
                this._dataRow2 = null;
            }
            if (this._dataTable2 != null)
            {
                this._dataTable2.Dispose();
                this._dataTable2 = null;
            }
            }
        }

        public System.Text.StringBuilder GenerateActivePage()
        {
            this._isStaticMode = false;
            this.Load();
            return this.Result;
        }

        public System.Text.StringBuilder GenerateStaticPage(out string fileName, string baseFileName, string extension)
        {
            this._isStaticMode = true;
            this._hasBaseFileName = baseFileName != null;
            this._generateBaseFileName = baseFileName == null ? "wapchannel.esp" : baseFileName;
            this._generateFileExtension = extension;
            this.Load();
            fileName = this.GetUrl(null, null);
            return this.Result;
        }

        private void Load()
        {
            System.Text.StringBuilder result = this.Result;
            if (result.Length > 0)
            {
                result.Remove(0, result.Length);
            }
            this.DataRow1(result);
            result.Append("\n");
            this.DataTable1(result);
            result.Append("\n");
            this.DataRow2(result);
            result.Append("\n<ul>");
            this.DataTable2(result);
            result.Append("</ul>\n</body></html>\n");
        }

        private string GetBaseUrl(string key)
        {
            string url = "wapchannel.esp.ashx?";
            if (key != "siteid" && !string.IsNullOrEmpty(this.QueryStringsiteid))
            {
                url += "siteid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringsiteid) + "&";
            }
            if (key != "channelid" && !string.IsNullOrEmpty(this.QueryStringchannelid))
            {
                url += "channelid=" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid) + "&";
            }
            return url;
        }

        private string GetUrl(string key, string value)
        {
            if (this._isStaticMode)
            {
                string fileName = this._generateBaseFileName;
                if (this._hasBaseFileName)
                {
                    string pageNo = key == "pageno" ? value : null;
                    if (!string.IsNullOrEmpty(pageNo) && pageNo != "1")
                    {
                        fileName += (fileName == "" || fileName.EndsWith("/") ? "index" : "") + "pageno" + pageNo;
                    }
                    if (key == null || value == null)
                    {
                        fileName += fileName == "" || fileName.EndsWith("/") ? "index" : "";
                    }
                    else if (fileName == "")
                    {
                        return ".";
                    }
                    return key != null && value == null || fileName.EndsWith("/") ? fileName : fileName + this._generateFileExtension;
                }
                if (key != "siteid" && !string.IsNullOrEmpty(this.QueryStringsiteid))
                {
                    fileName += "siteid" + System.Web.HttpUtility.UrlEncode(this.QueryStringsiteid);
                }
                if (key != "channelid" && !string.IsNullOrEmpty(this.QueryStringchannelid))
                {
                    fileName += "channelid" + System.Web.HttpUtility.UrlEncode(this.QueryStringchannelid);
                }
                if (key != null && value != null)
                {
                    fileName += key + System.Web.HttpUtility.UrlEncode(value);
                }
                return fileName + this._generateFileExtension;
            }
            string url = this.GetBaseUrl(key);
            if (key == null)
            {
                return url.TrimEnd('?', '&');
            }
            return url + key + "=" + (value == null ? "" : System.Web.HttpUtility.UrlEncode(value));
        }

        private void DataRow1(System.Text.StringBuilder result)
        {
            this._dataRow1 = LordaTor.CMS.Data.GetSite(int.Parse(this.QueryStringsiteid));
            if (this._dataRow1 != null)
            {
            result.Append("<html><head><title>");
            result.Append(this._dataRow1["FullName"].ToString());
            result.Append("</title></head><body><h1>");
            result.Append(this._dataRow1["FullName"].ToString());
            result.Append("</h1>\n<form method=\"post\" action=\"");
            result.Append(this._applicationPath);
            result.Append("wapsearcharticle.ashx?siteid=");
            result.Append(this.QueryStringsiteid);
            result.Append("\"><input type=\"text\" name=\"keyword\"/><button type=\"submit\">搜索</button></form>");
            this._dataRow1.Table.Dispose();
            this._dataRow1 = null;
            }
        }

        private void DataTable1(System.Text.StringBuilder result)
        {
            this._dataTable1Order = "";
            this._dataTable1 = LordaTor.CMS.Data.GetChannelTop(int.Parse(this.QueryStringsiteid), 0, true, 0);
            if (this._dataTable1 != null && this._dataTable1.Rows.Count > 0)
            {
            result.Append("");
            this._dataTable1Rows1RowIndex = 0;
            while (this._dataTable1.Rows.Count > this._dataTable1Rows1RowIndex)
            {
            result.Append("");
            this.DataTable1Rows1Row1(result);
            ++this._dataTable1Rows1RowIndex;
            result.Append("");
            }
            result.Append("");
            }
            if (this._dataTable1 != null)
            {
            this._dataTable1.Dispose();
            this._dataTable1 = null;
            }
        }

        private void DataTable1Rows1Row1(System.Text.StringBuilder result)
        {
            result.Append("<a href=\"");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["WapUrl"].ToString());
            result.Append("\">");
            result.Append(this._dataTable1.Rows[this._dataTable1Rows1RowIndex]["FullName"].ToString());
            result.Append("</a> ");
        }

        private void DataRow2(System.Text.StringBuilder result)
        {
            this._dataRow2 = LordaTor.CMS.Data.GetChannel(int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringchannelid));
            if (this._dataRow2 != null)
            {
            result.Append("<h2>");
            result.Append(this._dataRow2["FullName"].ToString());
            result.Append("</h2>");
            this._dataRow2.Table.Dispose();
            this._dataRow2 = null;
            }
        }

        private void DataTable2(System.Text.StringBuilder result)
        {
            this._dataTable2Order = "";
            this._dataTable2 = LordaTor.CMS.Data.GetChannelTop(int.Parse(this.QueryStringsiteid), int.Parse(this.QueryStringchannelid), true, 0);
            if (this._dataTable2 != null && this._dataTable2.Rows.Count > 0)
            {
            result.Append("");
            this._dataTable2Rows1RowIndex = 0;
            while (this._dataTable2.Rows.Count > this._dataTable2Rows1RowIndex)
            {
            result.Append("");
            this.DataTable2Rows1Row1(result);
            ++this._dataTable2Rows1RowIndex;
            result.Append("");
            }
            result.Append("");
            result.Append("");
            }
            else
            {
            result.Append("<li>没有子频道</li>");
            }
            if (this._dataTable2 != null)
            {
            this._dataTable2.Dispose();
            this._dataTable2 = null;
            }
        }

        private void DataTable2Rows1Row1(System.Text.StringBuilder result)
        {
            result.Append("<li><a href=\"");
            result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["WapUrl"].ToString());
            result.Append("\">");
            result.Append(this._dataTable2.Rows[this._dataTable2Rows1RowIndex]["FullName"].ToString());
            result.Append("</a></li>");
        }

    }
}
