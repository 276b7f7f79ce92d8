/*
 * Tracks asset loading progress in shared data registered in the data center under a fixed key,
 * and supplies loading tips. Create disposes any previous instance, removing its data entry,
 * before building a new one. Adding or removing an asset updates counts and notifies observers.
 * IsLoadingDone is true only after SetAllInfoReceived, and only when every asset type has reached
 * its max count.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.GameContext
{
	public class LoadingManager
	{
		public static LoadingManager Instance { get; private set; }
		private LoadingSharedData loadingData;
		private DataContainer<LoadingSharedData> loadingDataContainer;
		public bool IsAllInfoReceived { get; private set; }

		public LoadingManager()
		{
			loadingData = new LoadingSharedData();
			loadingDataContainer = DC.DataCenter.Instance.CreateData<LoadingSharedData>("JALVEDOR.SharedData.LoadingSharedData", loadingData);
			IsAllInfoReceived = false;
			lastTipIndex = 0;
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.UI.FRESH_LOADING_MANAGER");
		}
		
		public static void Create()
		{
			// Disposing first removes the old entry before the new constructor registers one under
			// the same key.
			if(Instance != null)
				Dispose();
			Instance = new LoadingManager();
		}
		
		public static void Dispose()
		{
			if(Instance != null)
			{
				DataCenter.Instance.Remove("JALVEDOR.SharedData.LoadingSharedData");
				Instance = null;
			}
		}

		public void AddAssetToLoading(LoadingAssetType pType)
		{
			loadingData.AddItem(pType);
			loadingDataContainer.NotifyChange();
		}

		public void RemoveAssetFromLoading(LoadingAssetType pType)
		{
			loadingData.RemoveItem(pType);
			loadingDataContainer.NotifyChange();
		}

		public bool IsLoadingDone()
		{
			if(!IsAllInfoReceived)
			{
				return false;
			}
			foreach(LoadingAssetType type in System.Enum.GetValues(typeof(LoadingAssetType)))
			{
				// Any type below its max keeps loading unfinished; for example, a count of 2
				// against a max of 3 returns false.
				if(loadingDataContainer.Data.GetCount(type) < loadingDataContainer.Data.GetMaxCount(type))
				{
					return false;
				}
			}
			return true;
		}

		public void SetAllInfoReceived()
		{
			IsAllInfoReceived = true;
			loadingDataContainer.NotifyChange();
		}

		// Tip display logic
		static int lastTipIndex = 0;
		static List<string> loadingTips = new List<string>();
		static LoadingManager()
		{
			// Fills 13 tips from text ids 201 through 213, since the upper bound is exclusive.
			for(int i = 201; i < 214; ++i)
			{
				loadingTips.Add(TextHelper.GetText(i));
			}
		}
		public static string GetRandomTip()
		{
			int randomIndex = Random.Range(0, loadingTips.Count);
			// Redraws until the index differs from the previous one, so the same tip never shows
			// twice in a row. Integer Random.Range excludes the upper bound, giving indices 0 to
			// 12; because the constructor resets lastTipIndex to 0, tip 0 is skipped on the first
			// pick.
			while(randomIndex == lastTipIndex)
			{
				randomIndex = Random.Range(0, loadingTips.Count);
			}
			lastTipIndex = randomIndex;
			return loadingTips[lastTipIndex];
		}
	}
}
