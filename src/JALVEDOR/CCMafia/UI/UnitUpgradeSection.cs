/*
 * Lists upgrade entries for soldier ids 1 to 12, each built from a prefab under the table and
 * refreshed from the shared training-center data. SetupDialog builds the items and fills them
 * once. It then subscribes so that each later change refreshes all of them, and OnDestroy removes
 * the subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.UI;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI 
{
   public class UnitUpgradeSection : Subsection
   {
       private const string WINDOW_SCENE_NAME = "UnitUpgrade";
       
       public UIScrollView ItemPanel;
       public UITable itemTable;
       public GameObject upgradePrefab;
       private UpgradeUnitItem[] unitItems;
	   private DataContainer<TrainingCenterSharedData> upgradeDataContainer;
		
       public override void SetupDialog( System.Collections.Generic.Dictionary<string, object> parameters, System.Action onSetupDone )
       {
           // The count of 12 appears here and in the loop; ids are i+1, and names use two digits,
           // so id 7 becomes upgradeItem_07.
           unitItems = new UpgradeUnitItem[12];

		   for (int i=0; i < 12; i++) {
			   GameObject itemObj = NGUITools.AddChild(itemTable.gameObject, upgradePrefab);
		       itemObj.name = "upgradeItem_" + (i + 1).ToString("D2");
			   UpgradeUnitItem lItem = itemObj.GetComponent<UpgradeUnitItem>();
			   lItem.soldierID = i+1;
			   unitItems[i] = lItem;
           }
           
            // Arrows are set by position: ArrowSprite2 is turned on for the first three items, and
            // ArrowSprite is turned off for the last four.
            unitItems[0].ArrowSprite2.enabled = true;
            unitItems[1].ArrowSprite2.enabled = true;
            unitItems[2].ArrowSprite2.enabled = true;

            unitItems[8].ArrowSprite.enabled = false;
            unitItems[9].ArrowSprite.enabled = false;
            unitItems[10].ArrowSprite.enabled = false;
            unitItems[11].ArrowSprite.enabled = false;

			upgradeDataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>(TrainingCenterSharedData.DATA_NAME);
			// Called once directly before subscribing, so the items show the current data without
			// waiting for a change.
			UpgradeDataChangeHandler(upgradeDataContainer.Data);
        	upgradeDataContainer.OnDataChanged += UpgradeDataChangeHandler;

           // The scroll view stays hidden until the show animation finishes and is hidden again
           // when the hide animation ends.
           NGUITools.SetActive(ItemPanel.gameObject, false);
           
           SetTitle();
		    base.SetupDialog(parameters, onSetupDone);
	    }
       
       public static void OpenWindow()
       {
    		Dictionary<string, object> lParams = new Dictionary<string, object>();
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), lParams);
		}
       
        protected override void ShowAnimationFinished() 
		{
			NGUITools.SetActive(ItemPanel.gameObject, true);
		}
		
		protected override void HideAnimationFinished() 
		{
			NGUITools.SetActive(ItemPanel.gameObject, false);
		}
		
		private void UpgradeDataChangeHandler(TrainingCenterSharedData pData) {
			foreach(UpgradeUnitItem ui in unitItems) {
				ui.SetData(pData);
			}
		}
		
		void OnDestroy()
		{
			upgradeDataContainer.OnDataChanged -= UpgradeDataChangeHandler;
		}
	}
}
