/*
 * Defense setup HUD. On Start it creates the fight club data manager, subscribes to the battle HUD
 * data container and draws the current data once. Each data change updates the player name. For
 * every hero entity, it either refreshes the deploy item already stored under that hero Id or
 * instantiates a new one in the grid. The edit and OK buttons only post the clear and save
 * deployment commands, and the exit button pops the game context.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.GameContext;
using JALVEDOR.CCMafia.FightClub;
namespace JALVEDOR.CCMafia.UI
{
	public class FightClubDefenseHud : MonoBehaviour {
		private const string CLEAR_DEPLOYMENT_COMMAND = "JALVEDOR.NC.Context.FightClubContext.CLEAR_DEPLOYMENT";
		private const string SAVE_DEPLOYMENT_COMMAND = "JALVEDOR.NC.Context.FightClubContext.SAVE_DEPLOYMENT";
		
		DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
		/// <summary>
		/// Maps each hero Id to its FightClubDeployItem, so later data changes reuse existing items
		/// instead of creating duplicates.
		/// </summary>
		Hashtable hashtableObject;
		
		public GameObject objectBattleHeroPrefab;
		public UIGrid gridPanel;
		
		public UILabel labelPlayerName;
		
		// Use this for initialization
		void Start () {
			FightClubDataManager.Create();
			hashtableObject = new Hashtable();
			
			fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			fightClubBattleHudDataContainer.OnDataChanged += FightClubHudDataGetChanged;
			FightClubHudDataGetChanged(fightClubBattleHudDataContainer.Data);
		}
		
		void OnDestroy()
		{
			hashtableObject.Clear();
			hashtableObject = null;
			// Unsubscribing stops the container from calling back into this destroyed HUD.
			fightClubBattleHudDataContainer.OnDataChanged -= FightClubHudDataGetChanged;
			fightClubBattleHudDataContainer = null;
		}
		
		private void FightClubHudDataGetChanged(FightClubBattleHudData pData)
		{
			UpdateUserInformation(pData);
			Dictionary<int, FightClubBattleHeroEntity> pEntity = pData.GetHeroEntityMap();
			
			foreach(FightClubBattleHeroEntity data in pEntity.Values)
			{
				InstantiateObject(data);
			}
			
			gridPanel.Reposition();
		}
		
		private void InstantiateObject(FightClubBattleHeroEntity pData)
		{
			if (hashtableObject.Contains(pData.Id) == true)
			{
				FightClubDeployItem tBattleHeroItem = hashtableObject[pData.Id] as FightClubDeployItem;
				if (tBattleHeroItem != null)
				{
					tBattleHeroItem.InitData(pData);
				}
			}
			else
			{
				if (objectBattleHeroPrefab == null)
				{
					// Without a prefab the hero is skipped and not recorded, so it is tried again
					// on the next data change.
					return ;
				}
				
				GameObject tObject = Object.Instantiate(objectBattleHeroPrefab) as GameObject;
				tObject.transform.parent = gridPanel.transform;
				tObject.transform.localPosition = Vector3.zero;
				tObject.transform.localScale = Vector3.one;
				
				// Position indices are zero-padded to two digits, so 3 gives 03_Item and 12 gives
				// 12_Item. This keeps name order matching position order up to 99.
				if(pData.PositionIndex < 10)
				{
					tObject.name = "0" + pData.PositionIndex.ToString()+"_Item";
				}
				else
				{
					tObject.name = pData.PositionIndex.ToString()+"_Item";
				}
				
				FightClubDeployItem tBattleHeroItem = tObject.GetComponent<FightClubDeployItem>();
				if (tBattleHeroItem != null)
				{
					tBattleHeroItem.InitData(pData);
					
					// Only objects that carry a FightClubDeployItem are recorded; for any other
					// object, a new one is created on every change.
					hashtableObject[pData.Id] = tBattleHeroItem;
				}
			}
		}
		
		
		private void UpdateUserInformation(FightClubBattleHudData pData)
		{
			labelPlayerName.text = pData.PlayerName;
		}
		
		public void ButtonExitGetClick()
		{
			GameContextManager.Instance.PopContext(); 
		}
		
		public void ButtonEditSetupGetClick()
		{
			NotificationCenter.Instance.Notify(CLEAR_DEPLOYMENT_COMMAND);
		}
		public void ButtonOKGetClick()
		{
			NotificationCenter.Instance.Notify(SAVE_DEPLOYMENT_COMMAND);
		}
	}
}
