/*
 * Shows one dungeon entry with its name, completed/total battle count and unlock state. Clicks on
 * unlocked entries go to the callback given in SetData, together with the label texts. A
 * new-mission effect is spawned once the name label becomes visible, but only for unlocked entries
 * with no completed battles.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.UI {
	
	public class MissionSelectItem : MonoBehaviour
	{
		public delegate void SelectMission(int pMissionID, string pName, string pCompletedString);
		
		public GameObject UnlockedSprite;
		public UILabel CompletedCountLabel;
		public UILabel NameLabel;
		
		[SerializeField] private GameObject NewMissionUIFX;
		
		int missionID, completedBattles, maxBattles;
		bool isUnlocked;
		
		SelectMission callback;
		
		[SerializeField]
		bool showUIFX;
        /// <summary>
        /// This is shared by all entries, and the effect spawns only for an ID higher than any
        /// shown before. For example, after ID 3 it won't appear for ID 2.
        /// </summary>
        static int shownUIFXforID = -1;
		
		public void SetData(int pMissionID, int pNameID, int pCompletedBattles, int pMaxBattles, bool pIsUnlocked, SelectMission pCallback){
			missionID = pMissionID;
			NameLabel.text = GameData.Instance.Textdata.GetTextEntry(pNameID).Text;
			CompletedCountLabel.text = TextHelper.GetDividedText(pCompletedBattles + " ", " " + pMaxBattles);
			isUnlocked = pIsUnlocked;
            NGUITools.SetActive(UnlockedSprite, isUnlocked);
			
			showUIFX = isUnlocked && pCompletedBattles == 0;
			
			callback = pCallback;
		}
		
		void Update(){
			if(showUIFX && NameLabel.isVisible){
                if (shownUIFXforID < missionID)
                {
                    NGUITools.AddChild(this.gameObject, NewMissionUIFX);
                    shownUIFXforID = missionID;
                }
				// The flag is cleared even when the ID check fails, so the check runs at most once
				// per SetData.
				showUIFX = false;
			}
		}
		
		void OnClick(){
			if(callback != null && isUnlocked){
				callback(this.missionID, this.NameLabel.text, this.CompletedCountLabel.text);
			}
		}
		
	}
	
}
