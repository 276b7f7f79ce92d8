/*
 * Keys for gift box reward flows: a base reward request, and requests needing more hero room, for
 * more events, for linking a Google account, for free gold and for five stars, plus one five-star
 * response.
 */
using JALVEDOR.NC.Manager;

namespace JALVEDOR.NC.Manager
{
    public static class GiftBoxManagerNotification
    {
        #region Contants
        /// <summary>
        /// Each key is this prefix plus the constant's own name.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Manager.GiftBox.";
        /**
         * request
         * param0: giftBoxData 
        */
        public const string GIFTBOX_REQUEST_REWARD = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD";

       
        /**
         * request
         * param0: giftBoxData 
        */
        public const string GIFTBOX_REQUEST_REWARD_HERO_NEED_MOREROOM = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_HERO_NEED_MOREROOM";

        /// <summary>
        /// This key, the account-link key and both five-star keys carry no role or parameter note.
        /// </summary>
        public const string GIFTBOX_REQUEST_REWARD_MORE_EVENTS = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_MORE_EVENTS";

        public const string GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT";

        /**
         * Press "Get your free gold" button 
        */
        public const string GIFTBOX_REQUEST_REWARD_FREE_GOLD = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FREE_GOLD";

        public const string GIFTBOX_REQUEST_REWARD_FIVE_STAR = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FIVE_STAR";

        /// <summary>
        /// The only response key in this class, answering the five-star request.
        /// </summary>
        public const string GIFTBOX_RESPONSE_REWARD_FIVE_STAR = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_RESPONSE_REWARD_FIVE_STAR";
        #endregion
    }
}
