/*
 * Shows one hero that can be bought with shards: portrait, cost, career, quality backing and a
 * toggleable panel with the level-1 skill. InitItemData stores whether the player's shards cover
 * the cost and the bag capacity. Clicking either closes the info panel, or checks the shards and
 * bag room before asking for confirmation. On confirmation, callBackForExchangeHero sends a
 * create-hero request for this HeroID.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.CCMafia.Hero;

namespace JALVEDOR.CCMafia.UI {
	public class HeroExchangeItem : MonoBehaviour {
		
		
		public UISprite WeaponIcon;
		public UISprite HeroIcon;
		public UILabel NameLabel;
		public UILabel CoinNumberLabel;
		public UISprite ColoredBacking;

		public GameObject infoRoot;
		public UISprite ColoredInfoBacking;
		public UILabel SkillNameLabel;
		public UILabel SkillDescriptionLabel;



		string HeroName;
		int HeroID;
		int HeroChipNum;
		/// <summary>
		/// Bag size passed in at init; HasRoom compares the current hero count against it.
		/// </summary>
		int bagCapacity;
		bool hasEnough;
		bool isShowingInfo;

		public HeroExchangeItem () {
		}

		public void InitItemData(ExchangeChipData data, int pBagCapacity, int pPlayerShards)
		{
			bagCapacity = pBagCapacity;
			HeroData mData = GameData.Instance.HeroData.GetHeroData(data.ID);

			HeroSkillData skillData1 = GameData.Instance.HeroSkillData.GetSkillData(GameData.Instance.HeroSkillData.GetSkillIDByMarkAndLevel(mData.Skill1, 1));
			SkillNameLabel.text = TextHelper.GetText(skillData1.NameId);
			SkillDescriptionLabel.text = TextHelper.GetText(skillData1.TextId);

	

			HeroID = data.ID;
			HeroChipNum = data.HeroChipNum;
			HeroName = GameData.Instance.Textdata.GetTextEntry(mData.NameId).Text;
			// Equal counts are enough: a cost of 50 with 50 shards sets hasEnough to true.
			hasEnough = HeroChipNum <= pPlayerShards;

			HeroIcon.spriteName = mData.IconS;
			HeroIcon.MakePixelPerfect();
			NameLabel.text = HeroName;
			// If shards are short, the cost is wrapped in NGUI colour markup to show it in red.
			CoinNumberLabel.text = hasEnough ? HeroChipNum.ToString() : "[FF0000]"+HeroChipNum+"[-]";
			WeaponIcon.spriteName = UIUtil.GetHeroCareerSpriteName(mData.Career);
			ColoredBacking.spriteName = UIUtil.getHeroColorBackingSpriteName(mData.Quality);
			ColoredInfoBacking.spriteName = UIUtil.getHeroColorBackingSpriteName(mData.Quality);
			// The cost is zero-padded to ten digits, so 50 becomes "0000000050_" plus the name,
			// and name order follows numeric cost.
			this.name = HeroChipNum.ToString("D10")+"_" + HeroName;

			// A reused cell that had its info panel open is closed again.
			if (isShowingInfo) ToggleInfo();

		}




		/// <summary>
		/// When the info panel is open, a click only closes it. Otherwise the click leads to a
		/// confirm popup, the bag-full popup, or a floating message when shards are short.
		/// </summary>
		void OnClick () {
			if (isShowingInfo) {
				ToggleInfo();
				return;
			}


			if (hasEnough) {
				if (HasRoom()) {
					PromptPopup.OpenWindow(TextHelper.GetText(34056), 
					                       TextHelper.GetFormatedText(34057, HeroChipNum, HeroName), 
					                       TextHelper.GetText(1), 
					                       callBackForExchangeHero);
				} else {
					PromptPopup.OpenHeroBagIsFullWindow();
				}
			} else {
				OverScreenText.Push(TextHelper.GetText(165), true, false);
			}
		}

		void callBackForExchangeHero()
		{
			// Sends Coin hire mode, the value 1 and this item's HeroID to the hero manager.
			NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", 
			                                                                         HeroConsts.Hero_Hire_Model.Coin, 
			                                                                         1, 
			                                                                         HeroID);
		}

		public void InfoClick()
		{
			ToggleInfo();
		}

		void ToggleInfo()
		{
			isShowingInfo = !isShowingInfo;
			NGUITools.SetActive(infoRoot, isShowingInfo);
		}

		/// <summary>
		/// Reads the live hero count each time, so heroes gained after init are taken into account.
		/// </summary>
		bool HasRoom()
		{

			int num = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST").Data.GetHeroCount();
			return num < bagCapacity;
		}

	}
}
