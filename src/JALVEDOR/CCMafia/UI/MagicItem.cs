/*
 * Renders one magic entry in the shop grid and forwards its button presses. SetData fills the
 * icon, level, name and buy cost from the magic data and resets any countdown. SetUpgradingData
 * may then start a countdown that Update refreshes each frame, until SetTime finds it expired and
 * swaps the timer back for the cost. OnBodyButtonPress checks the flags from SetBuyingFlags
 * together with the level before buying.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.UI;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI
{
	public class MagicItem : MonoBehaviour
	{
		public UISprite MagicIcon;
		public UISprite BackingSprite;
		public UILabel LevelLabel;
		public UILabel NameLabel;
		public GameObject CostRoot;
		public GameObject TimeRoot;
		public UILabel CostLabel;
		public UILabel TimeLabel;
		public UILabel NeedLabel;

		public delegate void InfoButtonCallback (int pMagicID, int pMagicLevel);

		int magicID;
		int magicLevel;
		int buyCost;
		/// <summary>
		/// Set by SetBuyingFlags. isOwned is true when this magic already sits in a slot, and
		/// hasSpace when some slot is free.
		/// </summary>
		bool isOwned;
		bool hasSpace;

		InfoButtonCallback infoCallback;
		/// <summary>
		/// Seconds timestamp at which the upgrade ends; 0 means no countdown, which Update checks.
		/// </summary>
		int finishTimeStamp;

		private void Update ()
		{
			if (finishTimeStamp > 0)
			{
				SetTime(finishTimeStamp - Time.GetCurrentTimeStampSec());
			}
		}

		public void SetData (int pMagicID, int pMagicLevel, InfoButtonCallback pCallback)
		{
			this.magicID = pMagicID;
			this.magicLevel = pMagicLevel;
			this.infoCallback = pCallback;
			NGUITools.SetActive(this.TimeRoot, false);
			this.finishTimeStamp = 0;
			
			MagicData theData = GameData.Instance.MagicData.GetMagicData(pMagicID);
			// A level of 0 or below still reads level 1's data for display, and the level label
			// never shows less than 1.
			MagicDataItem theDataItem = theData.GetItemByLevel(Mathf.Max(1, pMagicLevel));

			this.MagicIcon.spriteName = theData.ImageIcon;
			this.LevelLabel.text = TextHelper.GetText(1804) + Mathf.Max(1, pMagicLevel);
			this.NameLabel.text = TextHelper.GetText(theDataItem.GetAttribute<int>(MagicDataItem.MagicAttribute.NameId));
			NeedLabel.text = TextHelper.GetText(1859);

			// A positive level shows its gold price on a normal backing. Otherwise the entry is
			// grayed with no cost, and the need text is formatted with UpgradeBuildLevel when that
			// attribute exists or else keeps text entry 1859.
			if (pMagicLevel > 0)
			{
				NGUITools.SetActive(this.CostRoot, true);
				this.buyCost = theDataItem.GetAttribute<int>(MagicDataItem.MagicAttribute.Gold);
				this.CostLabel.text = this.buyCost.ToString("N0");

				this.BackingSprite.IsGrayscaled = false;
				this.NeedLabel.text = string.Empty;
			}
			else
			{
				NGUITools.SetActive(CostRoot, false);
				this.BackingSprite.IsGrayscaled = true;

				if (theDataItem.HasAttribute(MagicDataItem.MagicAttribute.UpgradeBuildLevel))
				{
					this.NeedLabel.text = TextHelper.GetFormatedText(34016, new object[] { theDataItem.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeBuildLevel) });
				}
			}

			// GameObject name with zero padding; for example, ID 3 at level 2 becomes
			// 03_<name>_02.
			name = magicID.ToString("D2")+"_"+NameLabel.text+"_"+magicLevel.ToString("D2");
		}

		public void SetUpgradingData (int pTimeStamp)
		{
			this.finishTimeStamp = pTimeStamp;
			SetTime(this.finishTimeStamp - Time.GetCurrentTimeStampSec());
			NGUITools.SetActive(this.TimeRoot, true);
			NGUITools.SetActive(this.CostRoot, false);
		}

		public void SetBuyingFlags (bool pIsOwned, bool pHasSpace)
		{
			this.isOwned = pIsOwned;
			this.hasSpace = pHasSpace;
		}

		/// <summary>
		/// A non-positive remainder ends the countdown here: the stamp is cleared, so Update stops
		/// calling, and the cost row returns.
		/// </summary>
		private void SetTime (int pTime)
		{
			if (pTime > 0)
			{
				this.TimeLabel.text = UIUtil.GetTimeString(pTime);
			}
			else
			{
				this.finishTimeStamp = 0;
				NGUITools.SetActive(this.TimeRoot, false);
				NGUITools.SetActive(this.CostRoot, true);
			}
		}

		#region Interface
		public int GetID ()
		{
			return this.magicID;
		}
		#endregion

		#region events
		public void OnTopButtonPress ()
		{
			if (this.infoCallback != null)
			{
				this.infoCallback(this.magicID, this.magicLevel);
			}
		}

		public void OnBodyButtonPress ()
		{
			// Buying needs a positive level, the magic not already slotted, and a free slot. The
			// gold-shortfall path works like MagicInfo's upgrade button.
			if (this.magicLevel > 0 && !this.isOwned && this.hasSpace)
			{
				if (buyCost <= UIUtil.getPlayerGold())
				{
					NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", magicID);
				}
				else
				{
					CostPromptPopup.OpenBuildNeedResourcesWindow(magicID, (buyCost - UIUtil.getPlayerGold()), BuildingUpgradeCost.CurrencyType.Gold, OnBuyWithGemsConfirm, false);
				}
			}
		}

		void OnBuyWithGemsConfirm (int pMagicID)
		{
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", pMagicID);
		}
		#endregion
	}
}
