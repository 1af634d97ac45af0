using System;

namespace LordaTor.TieBa.DAL.Model
{
    /// <summary>
    /// Holds only public fields, with no logic or checks; with no access modifier it is internal,
    /// so only its own assembly can use it.
    /// </summary>
    class Board
    {
        public string BoardName;

        /// <summary>
        /// Nothing here derives this from BoardName or keeps the two in step, so callers must set
        /// both.
        /// </summary>
        public string LowerBoardName;

        /// <summary>
        /// Left unset, this stays DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate;

        public int ID;

        /// <summary>
        /// On a new instance every flag below starts false until a caller sets it.
        /// </summary>
        public bool EnableApplyManager;

        public bool EnableGuestAddReply;

        public bool EnableGuestAddTopic;

        public bool EnableGuestUploadFile;

        public bool EnableGuestViewMember;

        public bool EnableGuestViewReply;

        public bool EnableGuestViewTopic;

        public bool EnableMemberAddReply;

        public bool EnableMemberAddTopic;

        public bool EnableMemberUploadFile;

        public bool EnableMemberViewMember;

        public bool EnableMemberViewReply;

        public bool EnableMemberViewTopic;

        public bool EnableUserAddReply;

        public bool EnableUserAddTopic;

        public bool EnableUserUploadFile;

        public bool EnableUserViewMember;

        public bool EnableUserViewReply;

        public bool EnableUserViewTopic;

        public bool IsCheckReply;

        public bool IsCheckTopic;

        public bool IsOpened;

        public bool IsPassed;

        public bool IsRecommended;

        /// <summary>
        /// Both counts start at zero, and nothing stops negative values.
        /// </summary>
        public int ReplyCount;

        public int TopicCount;
    }
}
