/*
 * Shows how many gift-box items can be gained on a label with a background, updating on gift-box
 * data changes and tutorial completion; both handlers set the same background, so the latest event
 * decides whether it shows.
 */
using UnityEngine;
using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;

public class AwailableReward : MonoBehaviour {

	public UILabel labelNumber;

	public GameObject pObjectBackground;

	DataContainer<GiftBoxData> giftBoxDataContainer;

	void Start()
	{
		TutorialManager.Instance.TutorialCompletely += OnTutorialCompletely;
		giftBoxDataContainer = DataCenter.Instance.GetData<GiftBoxData>("JALVEDOR.SharedData.GiftBoxData");
		giftBoxDataContainer.OnDataChanged += OnGiftBoxDataGetChanged;
	}

	void OnGiftBoxDataGetChanged(GiftBoxData pData)
	{
		// For example, a count of 3 shows "3" with the background; zero or less clears the label
		// and hides it.
		if (pData.DataCountCanBeGained>0) {
			labelNumber.text = pData.DataCountCanBeGained.ToString();
			NGUITools.SetActive (pObjectBackground, true);
		} else {
			labelNumber.text = string.Empty;
			NGUITools.SetActive (pObjectBackground, false);
		}
	}

	void OnTutorialCompletely(bool pCompletely)
	{
		if (pCompletely) {
			NGUITools.SetActive (pObjectBackground, true);
		} else {
			NGUITools.SetActive (pObjectBackground, false);
		}
	}

	void OnDestroy()
	{
		
		TutorialManager.Instance.TutorialCompletely -= OnTutorialCompletely;
		// Stays null if Start never ran.
		if (null!=giftBoxDataContainer)
			giftBoxDataContainer.OnDataChanged -= OnGiftBoxDataGetChanged;
	}
}
