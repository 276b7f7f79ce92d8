using System;
using System.Collections.Generic;
using UnityEngine;

using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// An army camp's hiring window, opened from the camp's menu with the camp's id and level: the
	/// soldiers the training center has unlocked, each trained by its item; the camp's training
	/// queue, each row cancelling one soldier; and finish-now for the whole queue.
	/// </summary>
	public class HireUnitSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "HireUnit";

		private const string PARAM_BUILDING_ID		= "__building_id__";
		private const string PARAM_BUILDING_LEVEL	= "__building_level__";

		public UIGrid UnitItemRoot;
		public GameObject HireUnitItemPrefab;
		public UIGrid QueueItemRoot;
		public GameObject CreatingUnitItemPrefab;

		private int buildingID;
		private List<HireUnitItem> unitList = new List<HireUnitItem>();
		private List<CreatingUnitItem> queueList = new List<CreatingUnitItem>();
		private DataContainer<ArmyCampSharedData> queueDataContainer;

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			buildingID = (int)parameters[PARAM_BUILDING_ID];

			TrainingCenterSharedData levels = DataCenter.Instance.GetData<TrainingCenterSharedData>(TrainingCenterSharedData.DATA_NAME).Data;
			foreach (SoldierData soldier in GameData.Instance.SoldierData.SoldierData)
			{
				if (levels.IsSoldierAvailable(soldier.Id))
				{
					UIUtil.GetItem(unitList, unitList.Count, UnitItemRoot.gameObject, HireUnitItemPrefab).SetData(soldier.Id, levels.GetLevelForSoldier(soldier.Id), buildingID);
				}
			}
			UnitItemRoot.Reposition();

			queueDataContainer = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(buildingID));
			queueDataContainer.OnDataChanged += QueueDataChangeHandler;
			// Called once directly so the queue shows before any change arrives.
			QueueDataChangeHandler(queueDataContainer.Data);

			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(int pBuildingID, int pLevel)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_ID] = pBuildingID;
			parameters[PARAM_BUILDING_LEVEL] = pLevel;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		private void QueueDataChangeHandler(ArmyCampSharedData pCampData)
		{
			IList<ArmyCampSharedData.SoldierCreating> queue = pCampData.GetCreatingSoldiers();
			TrainingCenterSharedData levels = DataCenter.Instance.GetData<TrainingCenterSharedData>(TrainingCenterSharedData.DATA_NAME).Data;

			UIUtil.TrimList(queueList, queue.Count);
			for (int i = 0; i < queue.Count; i++)
			{
				UIUtil.GetItem(queueList, i, QueueItemRoot.gameObject, CreatingUnitItemPrefab).SetData(queue[i], levels.GetLevelForSoldier(queue[i].SoldierId), buildingID);
			}
			QueueItemRoot.Reposition();
		}

		/// <summary>
		/// Asks to finish the whole queue now for the gems its time left is worth.
		/// </summary>
		public void OnFinishNowButtonPress()
		{
			IList<ArmyCampSharedData.SoldierCreating> queue = queueDataContainer.Data.GetCreatingSoldiers();
			if (queue.Count == 0)
			{
				return;
			}

			// The soldier in training ends at its NextCreationTime, each one after it a build time
			// later.
			int timeLeft = queue[0].NextCreationTime - Time.GetCurrentTimeStampSec() - queue[0].SoldierBuildTime;
			foreach (ArmyCampSharedData.SoldierCreating soldier in queue)
			{
				timeLeft += soldier.SoldierBuildTime * soldier.Quantity;
			}

			CostPromptPopup.OpenSpeedUpHireWindow(buildingID, UIUtil.ConvertSoldierTimeToGems(timeLeft));
		}

		void OnDestroy()
		{
			queueDataContainer.OnDataChanged -= QueueDataChangeHandler;
		}
	}
}
