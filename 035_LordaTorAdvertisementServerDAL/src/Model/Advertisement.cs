/*
 * Holds one advertisement rule as a plain data object. Every property reads and writes its own
 * private field with no checks, so the class neither validates nor derives any value. The
 * lower-case copies of title, abstract and keywords are separate fields that callers must fill
 * themselves. The media size properties sit outside the Model region but follow the same pattern.
 */
using System;
namespace LordaTor.AdvertisementServer.DAL.Model
{
    /// <summary>
    /// 广告规则
    /// </summary>				
    [Serializable]
    public class Advertisement
    {
        /// <summary>
        /// Leaves every field at its default: ID 0, IsCustom false, the strings null and both media
        /// sizes 0.
        /// </summary>
        public Advertisement() { }

        #region Model

        private int _id;
        private string _title;
        private string _content;
        private string _contentabstract;
        private string _keywords;
        private string _imageurl;
        private string _linkurl;
        private string _mediaurl;
        private DateTime? _expirationdate;
        private bool _iscustom;
        /// <summary>
        /// Lower-case copies kept beside the originals; nothing here keeps them in step, so setting
        /// Title leaves LowerTitle unchanged.
        /// </summary>
        private string _lowerTitle;
        private string _lowerContentAbstract;
        private string _lowerKeywords;
        private DateTime? _createDate;
        private short _mediaWidth;
        private short _mediaHeight;

        /// <summary>
        /// 广告ID
        /// </summary>		
        public int ID
        {
            // A plain int with no check, so an advertisement never given an ID reads 0.
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 标题
        /// </summary>		
        public string Title
        {
            set { _title = value; }
            get { return _title; }
        }
        /// <summary>
        /// 内容
        /// </summary>		
        public string Content
        {
            set { _content = value; }
            get { return _content; }
        }
        /// <summary>
        /// 内容摘要
        /// </summary>		
        public string ContentAbstract
        {
            set { _contentabstract = value; }
            get { return _contentabstract; }
        }
        /// <summary>
        /// 关键词
        /// </summary>		
        public string Keywords
        {
            set { _keywords = value; }
            get { return _keywords; }
        }
        /// <summary>
        /// 图片
        /// </summary>		
        public string ImageUrl
        {
            set { _imageurl = value; }
            get { return _imageurl; }
        }
        /// <summary>
        /// 链接地址
        /// </summary>		
        public string LinkUrl
        {
            set { _linkurl = value; }
            get { return _linkurl; }
        }
        /// <summary>
        /// 媒体资源地址
        /// </summary>
        public string MediaUrl
        {
            get { return _mediaurl; }
            set { _mediaurl = value; }
        }
        /// <summary>
        /// 到期时间
        /// </summary>		
        public DateTime ExpirationDate
        {
            set { _expirationdate = value; }
            // A missing date reads as null.
            get { return _expirationdate; }
        }
        /// <summary>
        /// 定制广告
        /// </summary>		
        public bool IsCustom
        {
            set { _iscustom = value; }
            get { return _iscustom; }
        }
        /// <summary>
        /// 小写标题
        /// </summary>
        public string LowerTitle
        {
            set { _lowerTitle = value; }
            get { return _lowerTitle; }
        }

        /// <summary>
        /// 小写关键词
        /// </summary>
        public string LowerKeywords
        {
            // Setting Keywords leaves this untouched; it changes only through this setter.
            set { _lowerKeywords = value; }
            get { return _lowerKeywords; }
        }
        /// <summary>
        /// 小写内容摘要
        /// </summary>
        public string LowerContentAbstract
        {
            set { _lowerContentAbstract = value; }
            get { return _lowerContentAbstract; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate
        {
            set { _createDate = value; }
            // An unset creation date also reads back as null.
            get { return _createDate; }
        }
        #endregion Model

        /// <summary>
        /// The media's width
        /// </summary>
        public short MediaWidth
        {
            // Stored as a short, so sizes range from -32768 to 32767; nothing rejects negative or
            // zero values, and an unset size reads 0.
            get { return _mediaWidth; }
            set { _mediaWidth = value; }
        }

        /// <summary>
        /// The media's height
        /// </summary>
        public short MediaHeight
        {
            get { return _mediaHeight; }
            set { _mediaHeight = value; }
        }
    }
}
