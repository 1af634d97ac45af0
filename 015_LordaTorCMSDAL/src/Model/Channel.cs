namespace LordaTor.CMS.DAL.Model
{
    /// <summary>
    /// 栏目数据
    /// </summary>
    internal class Channel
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
        /// 类型
        /// </summary>
        public byte Type;

        /// <summary>
        /// 页面存放根目录
        /// </summary>
        public string RootPath;

        /// <summary>
        /// 表示地址
        /// </summary>
        public string Url;

        /// <summary>
        /// Wap表示地址
        /// </summary>
        public string WapUrl;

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
        /// 热门Top标签数目
        /// </summary>
        public int TopNumber;

        /// <summary>
        /// 开启栏目
        /// </summary>
        public bool IsOpened;

        /// <summary>
        /// 文章审核后发布
        /// </summary>
        public bool IsCheck;

        /// <summary>
        /// 允许评论
        /// </summary>
        public bool IsShowComment;

        /// <summary>
        /// 首页模板路径
        /// </summary>
        public string IndexTemplatePath;

        /// <summary>
        /// 内容页模板路径
        /// </summary>
        public string ContentTemplatePath;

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
        /// Wap内容页模板路径
        /// </summary>
        public string WapContentTemplatePath;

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
        /// Plain record of one channel's settings; ParentID links it to a parent, and Wap fields
        /// mirror the normal page paths.
        /// </summary>
        public Channel()
        {

        }
    }
}
