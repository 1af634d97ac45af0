/*
 * Passes quote queries straight through to the Quote data-access class. Every static method here
 * builds a fresh Quote object, hands it its own arguments in the same order, and returns what
 * comes back unchanged. The class has no fields, so calls share no state and may be made in any
 * order or from any caller. Most of the code is four families of paging overloads, one per Quote
 * paging method, each offered with and without a keyword and creation-date range. Eight of those
 * overloads insert a fixed false argument before forwarding.
 */
using System;
using System.Data;

using LordaTor;
using LordaTor.CMSQuote.DAL;

namespace LordaTor.CMSQuote.BLL
{
    /// <summary>
    /// Holds only static methods and declares no fields, so no Quote instance is ever reused
    /// between calls and no result is cached here; repeated calls with the same arguments go back
    /// to the data layer each time.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Counts quotes by site and creating account, the three flags, and a creation-date window.
        /// C# picks among the three GetCount overloads by argument count and by the type of the
        /// second argument. For example, GetCount(1, 7, false, true, true, from, to) binds here and
        /// calls dal.GetCount(1, 7, false, true, true, from, to). No check that minCreateDate comes
        /// before maxCreateDate is made in this class.
        /// </summary>
        public static int GetCount(int siteID, int createAccountID, bool isDeleted, bool isChecked, bool isPassed, DateTime minCreateDate, DateTime maxCreateDate)
        {
            // A new data-access object is created for this call alone; nothing in this class keeps
            // a reference to it once the method returns.
            Quote dal = new Quote();

            return dal.GetCount(siteID, createAccountID, isDeleted, isChecked, isPassed, minCreateDate, maxCreateDate);
        }

        /// <summary>
        /// Same count without an account filter. With six arguments and a bool second, GetCount(1,
        /// false, true, true, from, to) binds here, and the six values reach the data layer in the
        /// same order.
        /// </summary>
        public static int GetCount(int siteID, bool isDeleted, bool isChecked, bool isPassed, DateTime minCreateDate, DateTime maxCreateDate)
        {
            Quote dal = new Quote();

            return dal.GetCount(siteID, isDeleted, isChecked, isPassed, minCreateDate, maxCreateDate);
        }

        /// <summary>
        /// Channel-restricted count. The caller's channelIDs array reference itself is handed on,
        /// not a copy. A null or empty array reaches the data layer unchanged, so its effect on the
        /// count is decided there.
        /// </summary>
        public static int GetCount(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, DateTime minCreateDate, DateTime maxCreateDate)
        {
            Quote dal = new Quote();

            return dal.GetCount(siteID, channelIDs, isDeleted, isChecked, isPassed, minCreateDate, maxCreateDate);
        }

        /// <summary>
        /// Answers whether one id matches the site, channel list and flags. The data layer's bool
        /// is returned directly, with no extra test or fallback here.
        /// </summary>
        public static bool Exists(int siteID, int[] channelIDs, int id, bool isDeleted, bool isChecked, bool isPassed)
        {
            Quote dal = new Quote();

            return dal.Exists(siteID, channelIDs, id, isDeleted, isChecked, isPassed);
        }

        /// <summary>
        /// Sends the candidate ids and the channel list together in one call. The returned array is
        /// whatever the data layer builds; nothing here filters, sorts or replaces a null result.
        /// </summary>
        public static int[] GetIDs(int siteID, int[] channelIDs, int[] ids, bool isDeleted, bool isChecked, bool isPassed)
        {
            Quote dal = new Quote();

            return dal.GetIDs(siteID, channelIDs, ids, isDeleted, isChecked, isPassed);
        }

        /// <summary>
        /// Fetches one row by site and id through GetSimpleRow. Whatever the data layer returns
        /// when no row matches goes to the caller as is, so callers must handle that case
        /// themselves.
        /// </summary>
        public static DataRow GetSimpleQuote(int siteID, int id)
        {
            Quote dal = new Quote();

            return dal.GetSimpleRow(siteID, id);
        }

        /// <summary>
        /// Same inputs as GetSimpleQuote but calls GetEditRow instead. The only difference between
        /// the two is which data-layer method runs, so the caller's choice of method decides which
        /// row shape it gets.
        /// </summary>
        public static DataRow GetEditQuote(int siteID, int id)
        {
            Quote dal = new Quote();

            return dal.GetEditRow(siteID, id);
        }

        /// <summary>
        /// The updateAccountID value fills GetTop's second slot. The order text and top are
        /// forwarded unchecked, so any limit on top and any meaning of order come from the data
        /// layer, not this class.
        /// </summary>
        public static DataTable GetQuoteTop(int siteID, int updateAccountID, bool isDeleted, bool isChecked, bool isPassed, string order, int top)
        {
            Quote dal = new Quote();

            return dal.GetTop(siteID, updateAccountID, isDeleted, isChecked, isPassed, order, top);
        }

        /// <summary>
        /// First of the fourteen GetQuotePaging overloads, which all call Quote.GetPaging. They
        /// come in pairs: the second of each pair adds keyword, minCreateDate and maxCreateDate
        /// between the filter flags and order. pageSize and pageNo are never validated in this
        /// class, so a zero or negative page reaches the data layer unchanged.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, isDeleted, order, pageSize, pageNo);
        }

        /// <summary>
        /// Keyword form of the site-wide listing. A null keyword is passed on as null, because
        /// nothing here trims, replaces or tests it.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Adds the checked and passed flags to the site-wide listing. Its second parameter is a
        /// bool, so it never competes in overload resolution with the channel forms, whose second
        /// parameter is an int or an int array.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        /// <summary>
        /// Keyword and date form of the flagged site-wide listing. Its ten arguments keep their
        /// positions in the DAL call, with keyword and both dates placed just before order.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Site-wide listing that also takes isPublished. The DAL call below gains a fixed false in
        /// second place, so callers of this overload cannot choose that value.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Worked case: GetQuotePaging(5, true, false, true, true, "x", 20, 1) binds to this
            // overload and calls dal.GetPaging(5, false, true, false, true, true, "x", 20, 1). The
            // inserted false shapes the argument list C# matches against Quote's overloads, so
            // removing it would change which DAL method is bound, or leave none that fits.
            return dal.GetPaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        public static DataPaging GetQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Same fixed false as the overload above. Every caller argument after siteID moves one
            // slot to the right in the DAL call.
            return dal.GetPaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Single-channel forms take a channelID and isReadChildChannel and forward both as given.
        /// How child channels are included is settled entirely in the data layer.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        /// <summary>
        /// Keyword form of the single-channel listing. Its argument order matches the DAL call
        /// exactly, with keyword and the date range after isPassed.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Unlike the site-wide published overloads, the channel published forms insert nothing.
        /// siteID, channelID and isReadChildChannel fill the first three DAL slots directly.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        /// <summary>
        /// Keyword form of the channel published listing, also forwarded without any inserted
        /// value. It has thirteen arguments, the most in this family.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Array forms replace channelID and isReadChildChannel with a single channelIDs array. C#
        /// chooses them over the single-channel forms by the int[] type of the second argument.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        /// <summary>
        /// Keyword form of the array listing. The array reference and the date range are forwarded
        /// in the caller's order.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Array published forms, like the single-channel ones, forward isPublished with no fixed
        /// value added.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        /// <summary>
        /// Last GetQuotePaging overload. It mirrors the one above with the keyword and date range
        /// added before order.
        /// </summary>
        public static DataPaging GetQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// GetImageQuotePaging repeats the GetQuotePaging overload set one for one but calls
        /// Quote.GetImagePaging. A change to one family's argument layout has a matching overload
        /// in the image, media and other families that follows the same pattern.
        /// </summary>
        public static DataPaging GetImageQuotePaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, isDeleted, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Flagged site-wide image listing. It is bound, like its GetQuotePaging twin, by a bool
        /// second argument and seven arguments in all.
        /// </summary>
        public static DataPaging GetImageQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Same fixed false as in the GetQuotePaging published overloads. For example,
            // GetImageQuotePaging(2, false, true, true, false, "o", 10, 3) calls
            // dal.GetImagePaging(2, false, false, true, true, false, "o", 10, 3).
            return dal.GetImagePaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Keyword form with the same inserted false. The keyword and dates therefore sit one
            // slot later in the DAL call than in the caller's list.
            return dal.GetImagePaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Single-channel image forms forward channelID and isReadChildChannel unchanged, exactly
        /// as the GetQuotePaging channel forms do.
        /// </summary>
        public static DataPaging GetImageQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Channel published image form. It inserts no value, so its DAL call has the same length
        /// as its parameter list.
        /// </summary>
        public static DataPaging GetImageQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Array image forms hand the caller's channelIDs reference to GetImagePaging, so a null
        /// array is passed on rather than replaced.
        /// </summary>
        public static DataPaging GetImageQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        public static DataPaging GetImageQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        /// <summary>
        /// Last image overload. It adds the keyword and date range to the array published form.
        /// </summary>
        public static DataPaging GetImageQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetImagePaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// GetMediaQuotePaging repeats the same fourteen-overload layout against
        /// Quote.GetMediaPaging, beginning with the site-wide form that filters only on isDeleted.
        /// </summary>
        public static DataPaging GetMediaQuotePaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, isDeleted, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Flagged site-wide media listing. Its arguments reach GetMediaPaging in the caller's
        /// order.
        /// </summary>
        public static DataPaging GetMediaQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Fixed false inserted second again. For example, GetMediaQuotePaging(9, true, true,
            // false, true, "d", 50, 2) calls dal.GetMediaPaging(9, false, true, true, false, true,
            // "d", 50, 2).
            return dal.GetMediaPaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Keyword form with the same inserted false, so it forwards twelve values from eleven
            // parameters.
            return dal.GetMediaPaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Single-channel media forms pass channelID and isReadChildChannel through untouched.
        /// </summary>
        public static DataPaging GetMediaQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Channel published media form. It inserts nothing, like the other channel and array
        /// published overloads.
        /// </summary>
        public static DataPaging GetMediaQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Array media forms. The int[] second parameter selects them over the single-channel
        /// overloads.
        /// </summary>
        public static DataPaging GetMediaQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        public static DataPaging GetMediaQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        /// <summary>
        /// Last media overload. It forwards all twelve arguments to GetMediaPaging with no value
        /// inserted.
        /// </summary>
        public static DataPaging GetMediaQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetMediaPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// GetOtherQuotePaging completes the fourth family against Quote.GetOtherPaging, with the
        /// same fourteen overloads and argument order as the three families above.
        /// </summary>
        public static DataPaging GetOtherQuotePaging(int siteID, bool isDeleted, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, isDeleted, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, bool isDeleted, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, isDeleted, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Flagged site-wide listing for the other family. It is forwarded unchanged.
        /// </summary>
        public static DataPaging GetOtherQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Fixed false in second place, as in the three other families' published site-wide
            // overloads. For example, GetOtherQuotePaging(3, false, false, false, true, "n", 15,
            // 4) calls dal.GetOtherPaging(3, false, false, false, false, true, "n", 15, 4).
            return dal.GetOtherPaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            // Keyword form with the inserted false. It is the last of the eight overloads that add
            // a value before forwarding.
            return dal.GetOtherPaging(siteID, false, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Single-channel forms for the other family. Both channel arguments go to GetOtherPaging
        /// as given.
        /// </summary>
        public static DataPaging GetOtherQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Channel published form. Its ten arguments map one to one onto the DAL call.
        /// </summary>
        public static DataPaging GetOtherQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, int channelID, bool isReadChildChannel, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelID, isReadChildChannel, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        /// <summary>
        /// Array forms for the other family. The caller's channelIDs reference is passed straight
        /// on.
        /// </summary>
        public static DataPaging GetOtherQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }

        public static DataPaging GetOtherQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, order, pageSize, pageNo);
        }

        /// <summary>
        /// Final overload. It forwards the array, flags, keyword and date range unchanged, so any
        /// paging rules come from GetOtherPaging alone.
        /// </summary>
        public static DataPaging GetOtherQuotePaging(int siteID, int[] channelIDs, bool isDeleted, bool isChecked, bool isPassed, bool isPublished, string keyword, DateTime minCreateDate, DateTime maxCreateDate, string order, int pageSize, int pageNo)
        {
            Quote dal = new Quote();

            return dal.GetOtherPaging(siteID, channelIDs, isDeleted, isChecked, isPassed, isPublished, keyword, minCreateDate, maxCreateDate, order, pageSize, pageNo);
        }
    }
}
