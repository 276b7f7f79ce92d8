/*
 * Draws one battle entry of a dungeon's battle set: an icon by battle type, one flame per earned
 * star, a lock when the battle is locked, and a selection highlight. OnEnable rereads the shared
 * mission data, so reactivating the set refreshes the entry. A static field tracks the one
 * selected item across all entries. Select moves the highlight and feeds the battle to
 * MissionRewardDisplay, and Deselect, called from the reward display's Clear, removes it.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;

using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI {
	
	public class MissionSelectBattleItem : MonoBehaviour
	{
		const string REGULAR_BATTLE_ICON = "icon_mission_normal";
		const string BOSS_BATTLE_ICON = "icon_mission_elite";
		
		public GameObject LockSprite;
		public GameObject SelectSprite;
		public GameObject[] FlameSprites;
		
		public UISprite IconSprite;
		
		public int MissionBattleID;
		
		bool isUnlocked;
		
		static MissionSelectBattleItem selectedItem;

        public BoxCollider itemCollider;
		
		void Start(){
			// Remaps local y linearly, so y 154 becomes 200 and y 489 becomes 450. Every 335 units
			// of original spacing shrink to 250.
			float t = (transform.localPosition.y - 154f)/335f;
			int scrollPos = Mathf.FloorToInt(t*250f + 200f);

			transform.localPosition = new Vector3(transform.localPosition.x, scrollPos, transform.localPosition.z);
		}
		
		void OnEnable(){

            MissionSharedData pMissionData = DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA).Data;
            EctypeItemData pBattleData = GameData.Instance.DungenData.GetDungeonBattle(MissionBattleID);
            this.isUnlocked = UIUtil.isMissionBattleUnlocked(pMissionData, MissionBattleID);
            int starCount = pMissionData.GetStarCount(MissionBattleID);
			
			// Type 0 gets the regular icon, and any other type gets the elite icon.
			if(pBattleData.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Type) == 0){
                IconSprite.spriteName = REGULAR_BATTLE_ICON;
			}else{
                IconSprite.spriteName = BOSS_BATTLE_ICON;
			}

            // Flames beyond the star count are hidden, so 2 stars with 3 sprites shows the first
            // two.
            for (int i = 0; i < FlameSprites.Length; i++)
            {
                NGUITools.SetActive(FlameSprites[i], i < starCount);
            }
			
			NGUITools.SetActive(LockSprite, !isUnlocked);

		    // Locked items have their collider off, so they receive no clicks.
		    collider.enabled = isUnlocked;
		}
		
		public static void Deselect(){
			if(selectedItem == null){
				return;
			}
			NGUITools.SetActive(selectedItem.SelectSprite, false);
			
			selectedItem = null;
		}
		
		public void Select(){
			// Clicks on locked items do nothing and leave the current selection as it is.
			if(isUnlocked){
				
				if(selectedItem != null){
					NGUITools.SetActive(selectedItem.SelectSprite, false);
				}
				
				NGUITools.SetActive(SelectSprite, true);
				
				MissionRewardDisplay rewardDisplay = MissionRewardDisplay.GetDisplay();
				if(rewardDisplay != null){
					rewardDisplay.SetData(MissionBattleID, this.gameObject.transform.position);
				}
				
				selectedItem = this;
			}
		}
		
	}
	
}
