/*
 * Binds one gift-box row to a GiftBoxBaseData record: InitData stores the record and redraws
 * through UpdateUI, which sets the claim button and claimed marker and then passes the record, by
 * Type, to the cash-reward or extended-task layout. ButtonGetClick sends the stored Id through
 * NotificationCenter, so InitData must run before the button is used.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;

public class GiftBoxItem : MonoBehaviour {

	private GiftBoxBaseData Data;
	
	public UISprite spriteItemIcon;
	public UISprite spriteHeroIcon;
	
	public UILabel lableTitle;
	public UILabel labelCompletelyLabel;
	public UILabel lableCash;
	
	public UISprite spriteCash;
	
	public UILabel labelButtonTitle;
	
	public GameObject objectCashReward;
	public GameObject objectAchievementTask;
	
	public UIButton ButtonReward;
	public UISprite SpriteReward;
	
	public GameObject objectCompletely;
	public void ButtonGetClick()
	{
		NotificationCenter.Instance.Notify<int> ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD", Data.Id);
	}


	public void InitData(GiftBoxBaseData pData)
	{
		if (Data == null) {
			if (pData.Type == GiftBoxDataType.CashReward) {
				Data = new CashRewardSharedData ();
			} else if (pData.Type == GiftBoxDataType.AchievementTask) {
				Data = new ExtendTaskSharedData ();
			}
		}
		// pData replaces whatever Data held, so a second call with newer data simply redraws the
		// row.
		Data = pData;
		UpdateUI ();
	}

	void UpdateUI()
	{
		ButtonReward.isEnabled = Data.IsEnable;
		SpriteReward.IsGrayscaled = !Data.IsEnable;
		labelButtonTitle.text = Data.ButtonTitle;

		// Only a claimed record changes these two objects; other statuses leave the marker and the
		// button's parent as they were.
		if (Data.Status == GiftBoxDataStatus.Claimed) {
			NGUITools.SetActive (objectCompletely, true);
			NGUITools.SetActive (ButtonReward.transform.parent.gameObject, false);
		}

		if (Data.Type == GiftBoxDataType.CashReward) {
			UpdateCashRewardUI ((CashRewardSharedData)Data);
		} else {
			UpdateExtendTaskUI ((ExtendTaskSharedData)Data);
		}
	}

	void UpdateCashRewardUI(CashRewardSharedData pData)
	{
		objectAchievementTask.SetActive (false);

		lableTitle.text = pData.Comment;
		spriteItemIcon.spriteName = pData.ImageIcon;
		spriteItemIcon.MakePixelPerfect ();
		labelCompletelyLabel.text = pData.CompletedLabel;
		lableCash.text = pData.RewardAmount.ToString ();
	
		// A zero reward hides the cash block and blanks the completed label that was set just
		// above.
		if (pData.RewardAmount == 0) {
			objectCashReward.SetActive (false);
			labelCompletelyLabel.text = string.Empty;
		}
	}

	void UpdateExtendTaskUI(ExtendTaskSharedData pData)
	{
		objectAchievementTask.SetActive (true);

		TaskLevelInfo info = pData.GetCurrentLevelInfo ();
		// With no current level info the task panel is shown, but the title, progress and icons
		// keep their previous values.
		if (info == null) {
			return;
		}
		lableTitle.text = info.Comment;

		// Progress is capped at the level maximum, so Num 1500 with MaxNum 1000 shows 1000 on both
		// sides, each formatted with N0 group separators.
		int num = Mathf.Min (pData.Num, info.MaxNum);

		labelCompletelyLabel.text = JALVEDOR.CCMafia.UI.TextHelper.GetDividedText(num.ToString("N0"), info.MaxNum.ToString("N0"));
		spriteCash.spriteName = info.RewardIcon;
		spriteCash.MakePixelPerfect ();

		spriteItemIcon.spriteName = pData.Icon;
		spriteItemIcon.MakePixelPerfect ();

		// A hero reward shows the hero icon and hides the cash block; otherwise the cash block
		// appears only for a positive amount.
		if (info.IsShowHero) {
		
			spriteHeroIcon.spriteName = info.Icon;
			spriteHeroIcon.MakePixelPerfect ();
			spriteHeroIcon.gameObject.SetActive (true);
			objectCashReward.SetActive (false);
		} 
		else 
		{
			spriteHeroIcon.gameObject.SetActive (false);
			if(info.RewardAmount>0)
			{
				objectCashReward.SetActive (true);
				lableCash.text = info.RewardAmount.ToString ();
			}
			else
			{
				objectCashReward.SetActive (false);
			}
		}
	}

}
