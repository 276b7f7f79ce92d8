/*
 * Fills one row of a ranking list in one of two layouts. As an individual ranking row it shows
 * battle power, stars and attack/view buttons, and as an arena row it shows a formatted reward and
 * a view button. InitRankingData and InitArenaData store the player record and rank, set DataType
 * and draw the matching layout. Button presses are passed to the view and attack delegates set by
 * the owning list, which OnDestroy drops.
 */
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.UI;
using UnityEngine;
using System.Text;

namespace JALVEDOR.CCMafia.UI
{
    public class RankingItem : MonoBehaviour
    {
        #region Public Attributes
        public MSG_RANKUSERINFO Data;

        private int rankingID;
        /// <summary>
        /// Only InitArenaData sets this, and only the arena layout shows it.
        /// </summary>
        private int rewardValue;

        public UILabel NameLabel;
        public UILabel BattlePowerLabel;
        public UILabel FiresLabel;
        public UILabel RankingIDLabel;
        public UILabel ArenaRewardLabel;

        public GameObject AttackButtonRoot;
        public UISprite AttackButton;
        public GameObject ViewButtonRoot;
        public GameObject ViewArenaButtonRoot;

        public GameObject ArenaRankingUIRoot;
        public GameObject IndividualRankingUIRoot;
        #endregion


        #region Private Attributes

        public delegate void DelegateRankingItemViewPlayer(RankingItem pRankingItem);
        public delegate void DelegateRankingItemAttackPlayer(RankingItem pRankingItem);
        public DelegateRankingItemViewPlayer delegateViewPlayer;
        public DelegateRankingItemViewPlayer delegateAttackPlayer;

        public RankingDataType DataType;
        #endregion


        #region Public Methods
        public void InitArenaData(MSG_RANKUSERINFO db, int RankingID, int RewardValue)
        {
            this.Data = db;
            DataType = RankingDataType.Arena;
            rankingID = RankingID;
            rewardValue = RewardValue;
            UpdateArenaUI();
        }
        #endregion


        #region MonoBehaviors
        void OnDestroy()
        {
            delegateViewPlayer = null;
            // Dropping the handlers releases this row's references to whatever set them.
            delegateAttackPlayer = null;
        }
        #endregion


        #region Public Methods
        public void InitRankingData(MSG_RANKUSERINFO db, int RankingID)
        {
            this.Data = db;
            DataType = RankingDataType.Ranking;
            rankingID = RankingID;
            UpdateRankingUI();
        }
        #endregion


        #region Private Methods
        void UpdateRankingUI()
        {
            NGUITools.SetActive(this.IndividualRankingUIRoot, true);
            NGUITools.SetActive(this.ArenaRankingUIRoot, false);
            // Name is a byte buffer, and only the bytes up to the size that Text.GetCStringSize
            // returns are decoded as UTF-8.
            this.NameLabel.text = Encoding.UTF8.GetString(this.Data.Name, 0, Text.GetCStringSize(this.Data.Name));
            this.RankingIDLabel.text = rankingID.ToString();
            this.BattlePowerLabel.text = this.Data.BattlePower.ToString();
            this.FiresLabel.text = this.Data.EctypeStar.ToString();
            // The player's own row, identified by a positive user ID matching the logged-in user,
            // shows neither the attack nor the view button.
            if (AuthManager.Instance.UserID == Data.UserId && Data.UserId > 0)
            {
                NGUITools.SetActive(AttackButtonRoot, false);
                NGUITools.SetActive(ViewButtonRoot, false);
            }
            else
            {
                NGUITools.SetActive(AttackButtonRoot, true);
                NGUITools.SetActive(ViewButtonRoot, true);
                // Attack is enabled only while the other player's status is offline.
                UIUtil.SetButtonEnabled(this.AttackButton, Data.Status == (int)UserStatusValues.USER_STATUS_OFFLINE);
            }
        }

        void UpdateArenaUI()
        {
            this.IndividualRankingUIRoot.SetActive(false);
            this.ArenaRankingUIRoot.SetActive(true);

            // && binds tighter than ||, so the view button is hidden for the own row or for any
            // negative user ID. For example, -5 hides it whoever is logged in.
            if(AuthManager.Instance.UserID == Data.UserId && Data.UserId > 0 || Data.UserId < 0)
            {
                this.ViewArenaButtonRoot.SetActive(false);
            }
            else
            {
                this.ViewArenaButtonRoot.SetActive(true);
            }

            // The reward uses group separators of the current culture, so 12500 becomes 12,500
            // under an English culture.
            ArenaRewardLabel.text = TextHelper.GetFormatedText(1857, rewardValue.ToString("N0"));

            this.RankingIDLabel.text = rankingID.ToString();
            this.NameLabel.text = Encoding.UTF8.GetString(this.Data.Name, 0, Text.GetCStringSize(this.Data.Name));
        }

        public void OnButtonViewGetClick()
        {
            if (delegateViewPlayer != null)
            {
                delegateViewPlayer(this);
            }
        }

        public void OnButtonAttackGetClick()
        {
            if (delegateAttackPlayer != null)
            {
                delegateAttackPlayer(this);
            }
        }
        #endregion
    }
}
