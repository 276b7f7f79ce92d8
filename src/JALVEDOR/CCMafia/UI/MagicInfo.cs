/*
 * Drives the detail panel for one magic. SetInfo looks up the magic's data by ID and fills the
 * name, level, description and the paired attribute title and value columns. It then shows either
 * an upgrade offer or a max-level view with no upgrade controls. SetInfoUpgradeInProgress layers a
 * running-upgrade state on top of SetInfo: it swaps the upgrade button for a finish button and
 * stores a finish timestamp that Update counts down each frame. The Reset methods re-read the
 * current level from MagicManager for the stored ID and rebuild the panel. The button handlers use
 * the gold cost cached by SetUpgradeInfo.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.UI;
using JALVEDOR.CCMafia.Magic;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI
{
	public class MagicInfo : MonoBehaviour
	{
		public UILabel NameLabel;
		public UILabel LevelLabel;
		public UILabel DescriptionLabel;
		public UILabel AttributesTitleLabel;
		public UILabel AttributesLabel;

		public UILabel UpgradeTitleLabel;
		public UILabel UpgradeTimeLabel;
		public GameObject UpgradeButtonRoot;
		public UISprite UpgradeButtonSprite;
		public Collider UpgradeButtonCollider;
		public UILabel UpgradeCostLabel;
		public UILabel NeedLabel;

		public GameObject FinishButtonRoot;
		public UILabel FinishCostLabel;

		[SerializeField]
		private UITexture MagicProfileImage;

		/// <summary>
		/// Seconds timestamp, in the units of Time.GetCurrentTimeStampSec, at which the shown
		/// upgrade ends; 0 means no countdown, and Update skips all work in that case.
		/// </summary>
		private int upgradingTimeStamp;

		private int magicID;
		private int magicLevel;
		/// <summary>
		/// Gold price of the next level, cached by SetUpgradeInfo(MagicDataItem) and compared with
		/// the player's gold in OnUpgradeButtonPress.
		/// </summary>
		private int upgradeCost;
		/// <summary>
		/// Set through SetBuildingLevel; SetUpgradeInfo reads it, so it has to be set before
		/// SetInfo for the requirement check to use the right level.
		/// </summary>
		private int buildingLevel;

		private void Update ()
		{
			if (upgradingTimeStamp != 0)
			{
				// Example: a stamp of 1000 at time 990 shows 10 seconds. Once the stamp has
				// passed, the label shows zero once and the stamp is cleared, so later frames stop
				// updating.
				int remainingTime = upgradingTimeStamp-Time.GetCurrentTimeStampSec();
				if (remainingTime > 0)
				{
					SetUpgradeProgressInfo(remainingTime);
				}
				else
				{
					SetUpgradeProgressInfo(0);
					upgradingTimeStamp = 0;
				}
			}
		}

		public void SetBuildingLevel (int pLevel)
		{
			buildingLevel = pLevel;
		}

		public void SetInfo (int pMagicID, int pLevel)
		{
			magicID = pMagicID;
			magicLevel = pLevel;

			MagicData theMagicData = GameData.Instance.MagicData.GetMagicData(pMagicID);
			// Levels below 1, or at or above the item count, get the no-upgrade view with the
			// level clamped into 1..Items.Length. With 5 items, level 5 or 9 both show level 5,
			// and level 0 shows level 1; there is no next item and the upgrade controls are
			// hidden.
			if (pLevel < 1 || pLevel >= theMagicData.Items.Length)
			{
				pLevel = Mathf.Max(1, Mathf.Min(pLevel, theMagicData.Items.Length));
				MagicDataItem theDataItem = theMagicData.GetItemByLevel(pLevel);

				SetBasicInfo(theDataItem, pLevel, false);
				SetAttributesInfo(theDataItem, null);
				SetUpgradeInfo();
			}
			else
			{
				MagicDataItem theDataItem = theMagicData.GetItemByLevel(pLevel);
				// Inside the range, pLevel+1 is at most Items.Length, so this next item exists; it
				// feeds the attribute increases and the level arrow.
				MagicDataItem theNextDataItem = theMagicData.GetItemByLevel(pLevel+1);

				SetBasicInfo(theDataItem, pLevel, true);
				SetAttributesInfo(theDataItem, theNextDataItem);
				SetUpgradeInfo(theDataItem);
			}

			SetProfileImage(ref MagicProfileImage, theMagicData.FullImage);
			// Cleared last, so any earlier countdown stops. SetInfoUpgradeInProgress depends on
			// this order and sets its own stamp after calling SetInfo.
			this.upgradingTimeStamp = 0;
		}

		/// <summary>
		/// Loads the texture by resource name and sizes the widget from a per-image table, falling
		/// back to 500 by 500 for any name not listed.
		/// </summary>
		void SetProfileImage(ref UITexture rTexture, string pImageName)
		{
			rTexture.mainTexture = Resources.Load<Texture>(pImageName);

			switch(pImageName)
			{
			case "000_driveby_icon":
			{
				rTexture.width = 1155;
				rTexture.height = 557;
			}break;
			case "001_nursepatch_icon":
			{
				rTexture.width = 1362;
				rTexture.height = 590;
			}break;
			case "002_roidrage_icon":
			{
				rTexture.width = 1201;
				rTexture.height = 547;
			}break;
			case "003_riotstorm_icon":
			{
				rTexture.width = 1063;
				rTexture.height = 547;
			}break;
			case "004_bulletproof_icon":
			{
				rTexture.width = 1175;
				rTexture.height = 559;
			}break;
			case "005_airassault_icon":
			{
				rTexture.width = 937;
				rTexture.height = 504;
			}break;
			case "006_tankassault_icon":
			{
				rTexture.width = 731;
				rTexture.height = 516;
			}break;
			case "007_adrenaline_icon":
			{
				rTexture.width = 1359;
				rTexture.height = 552;
			}break;
			case "008_emt_icon":
			{
				rTexture.width = 1361;
				rTexture.height = 657;
			}break;
			case "009_angelmist_icon":
			{
				rTexture.width = 1359;
				rTexture.height = 559;
			}break;
			default:
			{
				rTexture.width = 500;
				rTexture.height = 500;
			}break;

			}
		}

		public void ResetInfo ()
		{
			this.magicLevel = MagicManager.Instance.GetMagicLevel(magicID);
			SetInfo(this.magicID, this.magicLevel);
		}

		/// <summary>
		/// pUpgradingID is the magic whose upgrade is running. If it is this panel's magic, the
		/// finish button replaces the upgrade button and the countdown starts. Otherwise the
		/// upgrade button stays visible but grayed and unclickable.
		/// </summary>
		public void SetInfoUpgradeInProgress (int pMagicID, int pLevel, int pUpgradingID, int pTimeStamp)
		{
			SetInfo(pMagicID, pLevel);

			if (pMagicID == pUpgradingID)
			{
				NGUITools.SetActive(FinishButtonRoot, true);
				NGUITools.SetActive(UpgradeButtonRoot, false);

				upgradingTimeStamp = pTimeStamp;
				int timeRemaining = Mathf.Max(0, upgradingTimeStamp-Time.GetCurrentTimeStampSec());
				SetUpgradeProgressInfo(timeRemaining);
			}
			else
			{
				UpgradeButtonSprite.IsGrayscaled = true;
				UpgradeButtonCollider.enabled = false;
			}
		}

		public void ResetInfoUpgradeInProgress (int pUpgradingID, int pTimeStamp)
		{
			this.magicLevel = MagicManager.Instance.GetMagicLevel(magicID);
			SetInfoUpgradeInProgress(this.magicID, this.magicLevel, pUpgradingID, pTimeStamp);
		}

		/// <summary>
		/// pIsUpgrade chooses between a current-to-next arrow text for the level and the bare level
		/// number.
		/// </summary>
		void SetBasicInfo (MagicDataItem pData, int pLevel, bool pIsUpgrade)
		{
			NameLabel.text = GameData.Instance.Textdata.GetTextEntry(pData.GetAttribute<int>(MagicDataItem.MagicAttribute.NameId)).Text;

			if (pIsUpgrade)
			{
				LevelLabel.text = TextHelper.GetText(1804) + " " + TextHelper.GetNextTextArrow(pLevel, pLevel+1);
			}
			else
			{
				LevelLabel.text = TextHelper.GetText(1804) + " " + pLevel;
			}

			DescriptionLabel.text = GameData.Instance.Textdata.GetTextEntry(pData.GetAttribute<int>(MagicDataItem.MagicAttribute.TextId)).Text;
		}

		/// <summary>
		/// Builds the two columns in step: each attribute present on pData appends a title line to
		/// AttributesTitleLabel and a value line to AttributesLabel, both ending in a newline. Rows
		/// only line up while the title and value calls cover the same attributes in the same
		/// order. Absent attributes add nothing to either column, and the formatter passed with
		/// each attribute chooses integer or percent display.
		/// </summary>
		void SetAttributesInfo(MagicDataItem pData, MagicDataItem pNextData)
		{
			AttributesTitleLabel.text = GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.FixedAssault);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.Assault);

			AttributesLabel.text = GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.FixedAssault, GetIntAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.Assault, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.FixedBlood);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.RestorationBlood);

			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.FixedBlood, GetIntAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.RestorationBlood, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.FixedBuildAssault);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.BuildAssault);

			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.FixedBuildAssault, GetIntAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.BuildAssault, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.Invincible);

			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.Invincible, GetIntAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.DOT);

			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.DOT, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.ReduceAttack);

			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.ReduceAttack, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.ResurrectionNum);

			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.ResurrectionNum, GetIntAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.AddSpeed);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.AddMove);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.AddAttack);

			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.AddSpeed, GetFloatAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.AddMove, GetFloatAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.AddAttack, GetFloatAttributeString);

			// EffectTime is listed only for magics whose data also has Freeze.
			if (pData.HasAttribute(MagicDataItem.MagicAttribute.Freeze))
			{
				AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.EffectTime);

				AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.EffectTime, GetIntAttributeString);
			}

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, MagicDataItem.MagicAttribute.Num);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, MagicDataItem.MagicAttribute.Num, GetIntAttributeString);
		}

		/// <summary>
		/// Max-level view: hides both buttons and the upgrade title, and blanks the time and
		/// requirement texts.
		/// </summary>
		void SetUpgradeInfo ()
		{
			NGUITools.SetActive(FinishButtonRoot, false);
			NGUITools.SetActive(UpgradeButtonRoot, false);
			NGUITools.SetActive(UpgradeTitleLabel.gameObject, false);
			UpgradeTimeLabel.text = string.Empty;
			NeedLabel.text = string.Empty;
		}

		void SetUpgradeInfo (MagicDataItem pData)
		{
			bool canUpgrade = true;
			int buildingLevelNeeded = 0;

			// With UpgradeBuildLevel present, upgrading is allowed when that value is at most
			// buildingLevel+1; for example, building level 3 allows a requirement of 4 but not 5.
			// Without the attribute, upgrading is always allowed.
			if (pData.HasAttribute(MagicDataItem.MagicAttribute.UpgradeBuildLevel))
			{
				buildingLevelNeeded = pData.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeBuildLevel);
				canUpgrade = (buildingLevelNeeded <= (this.buildingLevel+1));
			}

			NGUITools.SetActive(FinishButtonRoot, false);
			NGUITools.SetActive(UpgradeButtonRoot, true);
			UpgradeButtonSprite.IsGrayscaled = !canUpgrade;
			UpgradeButtonCollider.enabled = canUpgrade;

			upgradeCost = pData.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeGold);
			UpgradeCostLabel.text = upgradeCost.ToString("N0");

			NGUITools.SetActive(UpgradeTitleLabel.gameObject, true);
			UpgradeTimeLabel.text = UIUtil.GetTimeString(pData.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeTime));

			// The requirement text appears only when the upgrade is blocked, formatted with the
			// needed building level.
			NeedLabel.text = !canUpgrade ? TextHelper.GetFormatedText(34016, new object[] { buildingLevelNeeded }) : string.Empty;
		}

		/// <summary>
		/// pTime is seconds left. The time text is wrapped in an NGUI color tag closed by [-], and
		/// the finish price is the gem cost UIUtil derives from the same seconds.
		/// </summary>
		void SetUpgradeProgressInfo (int pTime)
		{
			this.UpgradeTimeLabel.text = "[00FF00]"+UIUtil.GetTimeString(pTime)+"[-]";
			FinishCostLabel.text = UIUtil.ConvertSoldierTimeToGems(pTime).ToString("N0");
		}

		/// <summary>
		/// Formatter signature shared by GetIntAttributeString and GetFloatAttributeString, so
		/// GetIndividualAttributeString can skip absent attributes before any formatting.
		/// </summary>
		delegate string GetValueAction (MagicDataItem pData, MagicDataItem pNextData, MagicDataItem.MagicAttribute pAttribute);
		string GetIndividualAttributeString (MagicDataItem pData, MagicDataItem pNextData, MagicDataItem.MagicAttribute pAttribute, GetValueAction pGetFunction)
		{
			if (pData.HasAttribute(pAttribute))
			{
				return pGetFunction(pData, pNextData, pAttribute);
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Shows the value with thousands grouping, plus the increase when a next level exists and
		/// raises it. Example: 1200 now and 1500 next gives 1,200 with an added 300. An equal or
		/// lower next value shows the current value alone.
		/// </summary>
		string GetIntAttributeString (MagicDataItem pData, MagicDataItem pNextData, MagicDataItem.MagicAttribute pAttribute)
		{
			string attributeValue = pData.GetAttribute<int>(pAttribute).ToString("N0");

			if (pNextData != null)
			{
				int next = pNextData.GetAttribute<int>(pAttribute) - pData.GetAttribute<int>(pAttribute);
				if (next > 0)
				{
					attributeValue = TextHelper.GetNextTextAdd(attributeValue, next.ToString("N0"));
				}
			}

			attributeValue += '\n';
			return attributeValue;
		}

		/// <summary>
		/// Stored values are fractions shown as percentages with one decimal. Example: 0.25 now and
		/// 0.3 next shows 25.0% with an added 5.0%; no increase part appears when the difference is
		/// not positive.
		/// </summary>
		string GetFloatAttributeString (MagicDataItem pData, MagicDataItem pNextData, MagicDataItem.MagicAttribute pAttribute)
		{
			string attributeValue = TextHelper.AddPercentSign((pData.GetAttribute<float>(pAttribute)*100).ToString("N1")); // the redundant sign function is to make the format easier to edit

			if (pNextData != null)
			{
				float next = (pNextData.GetAttribute<float>(pAttribute) - pData.GetAttribute<float>(pAttribute))*100;
				if (next > 0)
				{
					attributeValue = TextHelper.GetNextTextAdd(attributeValue, TextHelper.AddPercentSign(next.ToString("N1")));
				}
			}

			attributeValue += '\n';
			return attributeValue;
		}

		/// <summary>
		/// The attribute's enum value doubles as the text entry ID for its title.
		/// </summary>
		string GetIndividualAttributeTitleString (MagicDataItem pData, MagicDataItem.MagicAttribute pAttribute)
		{
			if (pData.HasAttribute(pAttribute))
			{
				return GameData.Instance.Textdata.GetTextEntry((int)pAttribute).Text + '\n';
			}
			else
			{
				return string.Empty;
			}
		}

		#region OnClick
		/// <summary>
		/// With enough gold, the upgrade is requested through NotificationCenter. Otherwise the
		/// popup gets the shortfall (a cost of 5,000 with 3,200 gold passes 1,800) and is handed
		/// OnUpgradeWithGemsConfirm, which sends the same notification for the ID it receives.
		/// </summary>
		public void OnUpgradeButtonPress ()
		{
			if (upgradeCost <= UIUtil.getPlayerGold())
				{
				NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_UPGRADE_MAGIC", magicID);
				}
			else
				{
				CostPromptPopup.OpenBuildNeedResourcesWindow(magicID, (upgradeCost - UIUtil.getPlayerGold()), BuildingUpgradeCost.CurrencyType.Gold, OnUpgradeWithGemsConfirm, false);
				}
		}

		void OnUpgradeWithGemsConfirm (int pMagicID)
		{
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_UPGRADE_MAGIC", pMagicID);
		}

		public void OnFinishButtonPress ()
		{
			// The remaining time is clamped at zero, so a stamp of 0 or one in the past gives
			// zero.
			int remainingTime = Mathf.Max(0, upgradingTimeStamp-Time.GetCurrentTimeStampSec());
			// The gem price uses the same time-to-gems conversion as the countdown label in
			// SetUpgradeProgressInfo.
			CostPromptPopup.OpenFinishMagicUpgradeWindow(UIUtil.ConvertSoldierTimeToGems(remainingTime));
		}
		#endregion
	}
}
