namespace JALVEDOR.CCMafia.SharedData
{
    /// <summary>
    /// Cash Reward SharedData class
    /// </summary>
    public class CashRewardSharedData : GiftBoxBaseData
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="CashRewardSharedData" /> class.
        /// </summary>
        public CashRewardSharedData()
        {
            // Every string field starts as an empty string rather than null, so callers can read
            // them without a null check; Id and RewardAmount come from GiftBoxBaseData.
            CompletedLabel = string.Empty;
            RewardImage = string.Empty;
            RewardLabel = string.Empty;
            Id = 0;
            Comment = string.Empty;
            RewardAmount = 0;
            ImageIcon = string.Empty;
            NameID = 0;
        }

        #region public field
        public string Comment;
        public string ImageIcon;
        public int NameID;
        public string CompletedLabel;
        public string RewardImage;
        public string RewardLabel;
        #endregion
    }
}
