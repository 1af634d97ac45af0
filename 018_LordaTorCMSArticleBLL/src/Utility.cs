/*
 * Gives the business layer static entry points for reading article data: counts, existence and ID
 * checks, single rows for display or editing, a top-N list, and paged listings. Every method
 * creates a new DAL.Article and returns its result unchanged, so the class shares no state between
 * calls and needs no call order. The paged listings come in four families: general, image, media
 * and other. Each family offers three channel scopes: no channel, one channel with a child-channel
 * flag, or an array of channels. Within each scope, overloads add a keyword with a creation-date
 * range, and the isChecked, isPassed and isPublished filters.
 */
using System;
using System.Data;

/// <summary>
///说明：信息管理的工具类
/// </summary>
namespace LordaTor.CMSArticle.BLL {
    /// <summary>
    /// The class has no fields, and every method is a pass-through. Argument checking is not done
    /// here: a null keyword or channel array, page values, reversed date ranges and the order text
    /// all go down as given. Any exception DAL.Article throws reaches the caller directly, since
    /// nothing is caught. Overloads differ only by parameter types and counts, so the type of the
    /// second argument (int, int[] or bool) picks the channel scope at compile time.
    /// </summary>
    public class Utility {
        #region GetCount
        /// <summary>
        /// Count filtered by one creating account. An int as the second argument picks this
        /// overload over the bool-led one below, because C# does not convert int to bool. For
        /// example, GetCount(1, 7, false, true, true, from, to) forwards account 7 to
        /// DAL.Article.GetCount.
        /// </summary>
        public static int GetCount( int siteID, int createAccountID, bool isDeleted, bool isChecked, bool isPassed,
                                    DateTime minCreateDate, DateTime maxCreateDate ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetCount( siteID, createAccountID, isDeleted, isChecked, isPassed, minCreateDate, maxCreateDate );
        }

        /// <summary>
        /// Count without the account filter, picked when a bool follows siteID. There are no
        /// optional parameters, so every flag and both date bounds must be supplied by the caller.
        /// </summary>
        public static int GetCount( int siteID, bool isDeleted, bool isChecked, bool isPassed,
                                    DateTime minCreateDate, DateTime maxCreateDate ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetCount( siteID, isDeleted, isChecked, isPassed, minCreateDate, maxCreateDate );
        }

        /// <summary>
        /// Count over a set of channels, picked when the second argument is an int[]. The array
        /// reference goes straight to the DAL, so what a null or empty array means is decided by
        /// DAL.Article.GetCount.
        /// </summary>
        public static int GetCount( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed,
                                    DateTime minCreateDate, DateTime maxCreateDate ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetCount( siteID, channelIDs, isDeleted, isChecked, isPassed, minCreateDate, maxCreateDate );
        }
        #endregion GetCount

        #region Exists & GetIDs
        /// <summary>
        /// Returns the DAL's bool for a single id, checked within the given channels and status
        /// flags, without any adjustment here.
        /// </summary>
        public static bool Exists( int siteID, int[] channelIDs, int id, bool isDeleted, bool isChecked, bool isPassed ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.Exists( siteID, channelIDs, id, isDeleted, isChecked, isPassed );
        }

        /// <summary>
        /// Sends a candidate id array together with the channel and status filters, and returns the
        /// DAL's int array as is. Its contents on no match are decided by DAL.Article.GetIDs.
        /// </summary>
        public static int[] GetIDs( int siteID, int[] channelIDs, int[] ids, bool isDeleted, bool isChecked, bool isPassed ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetIDs( siteID, channelIDs, ids, isDeleted, isChecked, isPassed );
        }
        #endregion Exists & GetIDs

        #region GetSimpleArticle
        /// <summary>
        /// Returns one DataRow from DAL.Article.GetSimpleRow, keyed by site and id. No null check
        /// is made here, so callers must handle whatever the DAL returns for an id it cannot find.
        /// </summary>
        public static DataRow GetSimpleArticle( int siteID, int id ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetSimpleRow( siteID, id );
        }
        #endregion GetSimpleArticle

        #region GetEditArticle
        /// <summary>
        /// Same shape as GetSimpleArticle, but calls GetEditRow instead of GetSimpleRow. Any
        /// difference in columns between the two rows comes from those DAL methods, not from this
        /// layer.
        /// </summary>
        public static DataRow GetEditArticle( int siteID, int id ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetEditRow( siteID, id );
        }
        #endregion GetEditArticle

        #region GetArticleTop
        /// <summary>
        /// updateAccountID is passed in the DAL's second position. The raw order string and the top
        /// count are forwarded unchanged with no range or content check; for example, top = 0 or a
        /// negative value reaches GetTop as given.
        /// </summary>
        public static DataTable GetArticleTop( int siteID, int updateAccountID, bool isDeleted, bool isChecked, bool isPassed, string order, int top ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetTop( siteID, updateAccountID, isDeleted, isChecked, isPassed, order, top );
        }
        #endregion GetArticleTop

        #region No ChannelID GetPaging
        /// <summary>
        /// The simplest paged listing filters only by isDeleted. order, pageSize and pageNo go
        /// unchanged to DAL.Article.GetPaging, and its DataPaging is returned directly; whether
        /// pageNo starts at 0 or 1 is not fixed here.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, bool isDeleted, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, isDeleted, order, pageSize, pageNo );
        }

        /// <summary>
        /// Adds a keyword and creation-date bounds. Overload choice rests on argument count and
        /// types: (1, false, "news", from, to, "id", 20, 1) lands here, while (1, false, "id", 20,
        /// 1) lands on the overload above.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate,
                                                   string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Adds the isChecked and isPassed flags. Three bools after siteID pick this overload; a
        /// fourth bool moves the call to the isPublished variant further down.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed,
                                                   string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Combines the check flags with keyword and date bounds. Arguments match the DAL call one
        /// for one, so reordering parameters here would quietly swap values of the same type, such
        /// as the two DateTimes or the bool flags.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                   DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Adds isPublished. Unlike the overloads above, it inserts a literal false as the DAL's
        /// second argument, ahead of isDeleted. This selects the GetPaging overload that takes that
        /// extra leading bool, and callers cannot set that value through this method.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                   string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// Keyword and date-range form of the previous overload. It keeps the same literal false in
        /// the DAL's second position, and all other arguments stay in their declared order.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                   string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion No ChannelID GetPaging

        #region One ChannelID GetPaging
        /// <summary>
        /// Single-channel listing, picked by an int channelID in the second position.
        /// isReadChildChannel is forwarded as given, so whether child channels are included is
        /// decided by GetPaging. For example, (1, 5, true, false, true, true, "id", 20, 1) lands
        /// here with channel 5 and the child flag set.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed,
                                                   string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Single-channel listing with a keyword and creation-date bounds. Every value reaches the
        /// DAL unchanged, including an empty or null keyword.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                   DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Single-channel listing with isPublished. Unlike the no-channel isPublished overloads, no
        /// literal is inserted: the channel id and child flag take the DAL's leading positions.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                   string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// The fullest single-channel form: child flag, four status flags, keyword, date range,
        /// order and paging. All are forwarded by position in the order they are declared.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                   string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion One ChannelID GetPaging

        #region Any ChannelID GetPaging
        /// <summary>
        /// Multi-channel listing, picked by an int[] second argument. This group has no
        /// child-channel flag, and the array goes to the DAL as is.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed,
                                                   string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Multi-channel listing with keyword and date bounds. It has the same filters as the
        /// single-channel keyword form except isReadChildChannel.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                   DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Multi-channel listing with isPublished. As in the single-channel group, and unlike the
        /// no-channel group, no leading literal is added before the DAL call.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                   string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }
        
        /// <summary>
        /// The fullest multi-channel form. minCreateDate and maxCreateDate sit next to each other
        /// and share a type, so a call that swaps them still compiles and is passed on without any
        /// check here.
        /// </summary>
        public static DataPaging GetArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword,
                                                   DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion Any ChannelID GetPaging

        #region GetImgArticlePaging
        #region No ChannelID GetPaging
        /// <summary>
        /// Image-article counterpart of the simplest general listing. It mirrors GetArticlePaging
        /// overload for overload but calls DAL.Article.GetImagePaging, which alone decides which
        /// rows count as image articles.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, bool isDeleted, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, isDeleted, order, pageSize, pageNo );
        }

        /// <summary>
        /// Keyword and date-range form for image articles. It is told apart from the five-argument
        /// form above by argument count and by the DateTime parameters.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Image listing with isChecked and isPassed. As in the general listing, the number of
        /// bools after siteID decides between this overload and the isPublished one.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Image listing with the check flags, keyword and date bounds, all forwarded to
        /// GetImagePaging by position.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed,
                                                        string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Like its general counterpart, inserts a literal false as the second argument to
        /// GetImagePaging, ahead of isDeleted. That value is therefore fixed for every caller of
        /// this overload.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// Keyword and date form of the previous overload, keeping the same literal false before
        /// isDeleted.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        #endregion No ChannelID GetPaging

        #region One ChannelID GetPaging
        /// <summary>
        /// One image channel with the child-channel flag. An int in the second position picks this
        /// overload over the no-channel image forms.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// One-channel image listing with a keyword and creation-date bounds, forwarded with no
        /// trimming or range check.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// One-channel image listing with isPublished. No literal is inserted, so the DAL's
        /// argument list matches this signature directly.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// The fullest one-channel image form. Its thirteen parameters are passed to GetImagePaging
        /// in exactly the order declared.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion One ChannelID GetPaging

        #region Any ChannelID GetPaging
        /// <summary>
        /// Image listing over a channel array, with no child-channel flag. The array reference is
        /// passed on without copying or checking.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Image listing over a channel array with a keyword and date range. The filter set matches
        /// the general multi-channel keyword form.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Image listing over a channel array with isPublished, forwarded without any inserted
        /// literal.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// The fullest multi-channel image form, forwarded one for one to GetImagePaging.
        /// </summary>
        public static DataPaging GetImageArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetImagePaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion Any ChannelID GetPaging
        #endregion GetImgArticlePaging

        #region GetMediaArticlePaging
        #region No ChannelID GetPaging
        /// <summary>
        /// Media family: mirrors the general listing overload for overload but calls
        /// DAL.Article.GetMediaPaging, which alone decides what counts as a media article.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, bool isDeleted, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, isDeleted, order, pageSize, pageNo );
        }

        /// <summary>
        /// Media listing with a keyword and creation-date bounds. Argument count separates it from
        /// the five-argument form above.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Media listing with the isChecked and isPassed flags; a fourth bool after siteID would
        /// pick the isPublished variant instead.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Media listing with the check flags plus keyword and date bounds, all passed by position.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Inserts a literal false as GetMediaPaging's second argument, ahead of isDeleted,
        /// matching the no-channel isPublished forms of the other families.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// Keyword and date form of the previous overload, with the same fixed false before
        /// isDeleted.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        #endregion No ChannelID GetPaging

        #region One ChannelID GetPaging
        /// <summary>
        /// One media channel with the child-channel flag, picked by an int second argument. The
        /// flag is forwarded unchanged.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// One-channel media listing with keyword and creation-date bounds, sent to GetMediaPaging
        /// unchanged.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// One-channel media listing with isPublished and no inserted literal.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// The fullest one-channel media form, forwarded in declaration order.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion One ChannelID GetPaging

        #region Any ChannelID GetPaging
        /// <summary>
        /// Media listing over a channel array; an int[] second argument selects this group, which
        /// has no child-channel flag.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Media listing over a channel array with a keyword and date range.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Media listing over a channel array with isPublished, forwarded without any leading
        /// literal.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// The fullest multi-channel media form. Its two same-typed date bounds are passed in
        /// declared order with no check here.
        /// </summary>
        public static DataPaging GetMediaArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetMediaPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion Any ChannelID GetPaging
        #endregion GetMediaArticlePaging

        #region GetOtherArticlePaging
        #region No ChannelID GetPaging
        /// <summary>
        /// Other family: mirrors the general listing overload for overload but calls
        /// DAL.Article.GetOtherPaging, which decides which rows belong to it.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, bool isDeleted, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, isDeleted, order, pageSize, pageNo );
        }

        /// <summary>
        /// Keyword and creation-date form for the other family, picked over the five-argument form
        /// by argument count.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Other-family listing with isChecked and isPassed. The bool count after siteID separates
        /// it from the isPublished form.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Other-family listing with the check flags, keyword and date bounds, passed on by
        /// position.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// As in the general, image and media families, inserts a literal false as GetOtherPaging's
        /// second argument, ahead of isDeleted, so callers cannot set that value here.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// Keyword and date form of the previous overload, keeping the literal false before
        /// isDeleted.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        #endregion No ChannelID GetPaging

        #region One ChannelID GetPaging
        /// <summary>
        /// One channel in the other family with the child-channel flag. An int in the second
        /// position selects this group.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// One-channel other-family listing with keyword and date bounds, forwarded without change.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// One-channel other-family listing with isPublished and no inserted literal.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// The fullest one-channel other-family form, forwarded one for one.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion One ChannelID GetPaging

        #region Any ChannelID GetPaging
        /// <summary>
        /// Other-family listing over a channel array, with no child-channel flag. The array
        /// reference is passed through unchanged.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo );
        }

        /// <summary>
        /// Other-family listing over a channel array with a keyword and creation-date range.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }

        /// <summary>
        /// Other-family listing over a channel array with isPublished, forwarded without any
        /// leading literal.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished,
                                                        string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo );
        }

        /// <summary>
        /// The fullest multi-channel other-family form. Like every method here, it returns the
        /// DAL's DataPaging untouched and lets any exception from GetOtherPaging reach the caller.
        /// </summary>
        public static DataPaging GetOtherArticlePaging( int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword,
                                                        DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo ) {
            DAL.Article dalArticle = new DAL.Article();
            return dalArticle.GetOtherPaging( siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo );
        }
        #endregion Any ChannelID GetPaging
        #endregion GetOtherArticlePaging
    }
}
