namespace LordaTor.CMS.DAL.Model
{
    /// <summary>
    /// 站点数据
    /// </summary>
    internal class Site
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;

        /// <summary>
        /// 上级ID
        /// </summary>
        public int ParentID;

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName;

        /// <summary>
        /// 链接方式
        /// </summary>
        public byte Mode;

        /// <summary>
        /// 本地语言代码
        /// </summary>
        public string NaturalLanguage;

        /// <summary>
        /// 版权信息
        /// </summary>
        public string CopyRight;

        /// <summary>
        /// ICP备案号
        /// </summary>
        public string ICP;

        /// <summary>
        /// 介绍
        /// </summary>
        public string Summary;

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageUrl;

        /// <summary>
        /// 标签
        /// </summary>
        public string Tags;

        /// <summary>
        /// 标题
        /// </summary>
        public string SeoTitle;

        /// <summary>
        /// 关键字
        /// </summary>
        public string SeoKeywords;

        /// <summary>
        /// 描述
        /// </summary>
        public string SeoDescription;

        /// <summary>
        /// 跟踪代码
        /// </summary>
        public string TrackingCodes;

        /// <summary>
        /// 热门Top标签数目
        /// </summary>
        public int TopNumber;

        /// <summary>
        /// 开启站点
        /// </summary>
        public bool IsOpened;

        /// <summary>
        /// 数据库连接字符串名称
        /// </summary>
        public string ConnectionName;

        /// <summary>
        /// 静态页面服务器ID
        /// </summary>
        public int HtmlServerID;

        /// <summary>
        /// Wap静态页面服务器ID
        /// </summary>
        public int WapHtmlServerID;

        /// <summary>
        /// 图片服务器ID
        /// </summary>
        public int ImageServerID;

        /// <summary>
        /// 多媒体服务器ID
        /// </summary>
        public int MediaServerID;

        /// <summary>
        /// 其他服务器ID
        /// </summary>
        public int OtherServerID;

        /// <summary>
        /// 首页模板路径
        /// </summary>
        public string IndexTemplatePath;

        /// <summary>
        /// 搜索页模板路径
        /// </summary>
        public string SearchTemplatePath;

        /// <summary>
        /// 引用搜索页模板路径
        /// </summary>
        public string SearchQuoteTemplatePath;

        /// <summary>
        /// 文章搜索页模板路径
        /// </summary>
        public string SearchArticleTemplatePath;

        /// <summary>
        /// Wap首页模板路径
        /// </summary>
        public string WapIndexTemplatePath;

        /// <summary>
        /// Wap搜索页模板路径
        /// </summary>
        public string WapSearchTemplatePath;

        /// <summary>
        /// Wap引用搜索页模板路径
        /// </summary>
        public string WapSearchQuoteTemplatePath;

        /// <summary>
        /// Wap文章搜索页模板路径
        /// </summary>
        public string WapSearchArticleTemplatePath;

        /// <summary>
        /// Plain record of one site's settings; all fields are public and start at their default
        /// values.
        /// </summary>
        public Site()
        {

        }
    }
}
