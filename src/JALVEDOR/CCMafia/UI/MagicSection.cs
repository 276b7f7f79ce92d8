/*
 * Hosts the magic shop dialog: the owned slots in OwnedMagicArray, a grid of ten MagicItem entries
 * and the MagicInfo detail panel, all rebuilt from MagicSharedData. SetupDialog reads the building
 * level passed by OpenWindow, subscribes MagicChangeHandler to the shared data and calls it once
 * at once; OnDestroy unsubscribes. An item's top button opens the detail panel in place of the
 * main UI, and the back button swaps them back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.UI;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Magic;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.UI
{
	public class MagicSection : Subsection
	{
		const string WINDOW_SCENE_NAME = "Magic";
		/// <summary>
		/// Key shared by OpenWindow and SetupDialog for the building level; SetupDialog casts the
		/// stored value to int.
		/// </summary>
		const string PARAM_BUILDING_LEVEL = "__building_level__";

		public GameObject MainUIRoot;
		public OwnedMagic[] OwnedMagicArray;
		public UIScrollView MagicScrollView;
		public UIGrid ItemRoot;
		public MagicInfo MagicInfoUI;
		public GameObject MagicItemPrefab;
		public SubsectionBackButton BackButton;

		int magicShopLevel;
		int upgradingMagicTimeStamp;

		List<MagicItem> itemList = new List<MagicItem>();

		/// <summary>
		/// -1 means no magic is upgrading, matching the &gt;= 0 checks below; reassigned from the
		/// shared data on each change.
		/// </summary>
		int upgradingMagic = -1;
		DataContainer<MagicSharedData> magicDataContainer;

		public override void SetupDialog (Dictionary<string, object> parameters, Action onSetupDone)
		{
			magicShopLevel = (int)parameters[PARAM_BUILDING_LEVEL];
			// Handed to MagicInfo before any info is filled, so its upgrade requirement check uses
			// this level.
			MagicInfoUI.SetBuildingLevel(magicShopLevel);

			BackButton.SetCallback(OnInfoBackButtonClick);

			magicDataContainer = DataCenter.Instance.GetData<MagicSharedData>("JALVEDOR.SharedData.MagicSharedData.Data");
			magicDataContainer.OnDataChanged += MagicChangeHandler;

			MagicChangeHandler(magicDataContainer.Data);


			// Kept hidden while the show animation runs; ShowAnimationFinished enables it.
			NGUITools.SetActive(this.MagicScrollView.gameObject, false);

			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow (int pLevel)
		{
			Dictionary<string, object> dialogParameters = new Dictionary<string, object>();
			dialogParameters[PARAM_BUILDING_LEVEL] = pLevel;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), dialogParameters, null);
		}

		protected override void ShowAnimationFinished ()
		{
			NGUITools.SetActive(this.MagicScrollView.gameObject, true);
		}

		protected override void HideAnimationFinished ()
		{
			NGUITools.SetActive(this.MagicScrollView.gameObject, false);
		}

		void MagicChangeHandler (MagicSharedData pNewData)
		{
			upgradingMagic = pNewData.MagicBeingUpgraded;
			upgradingMagicTimeStamp = pNewData.MagicUpgradedTimestamp;

			List<int> slottedList = new List<int>();

            bool hasFreeMagic = false;
			// Records the ID in each slot, which is negative for an empty slot, and notes whether
			// any unlocked slot is free; a locked slot never counts as free.
			for (int i = 0; i < OwnedMagicArray.Length; i++)
			{
				OwnedMagicArray[i].SetData(pNewData.GetSlotMagic(i), magicShopLevel);
				slottedList.Add(pNewData.GetSlotMagic(i));
				hasFreeMagic = hasFreeMagic || OwnedMagicArray[i].GetIsFree();
			}

			//resest the item grid
			UIUtil.TrimList<MagicItem>(itemList, 10);
			
			// Index i serves as both the magic ID and the position in itemList, so IDs 0 to 9 fill
			// the grid in order.
			for (int i = 0; i < 10; ++i)
			{
				SetMagicItem(i, pNewData.GetMagicLevel(i), OnMagicInfoClick, itemList, i, ItemRoot.gameObject, MagicItemPrefab);
			}
			ItemRoot.Reposition();

			foreach (MagicItem item in itemList)
			{
				int itemID = item.GetID();
				item.SetBuyingFlags(slottedList.Exists(x => x == itemID), hasFreeMagic);

				// Only an upgrade whose end still lies in the future gets a countdown on its item.
				if (itemID == upgradingMagic && upgradingMagicTimeStamp > Time.GetCurrentTimeStampSec())
				{
					item.SetUpgradingData(upgradingMagicTimeStamp);
				}
			}

			//update info if info is active
			if (this.MagicInfoUI.gameObject.activeSelf)
			{
				// Here the in-progress form is chosen by upgradingMagic alone. OnMagicInfoClick
				// also requires the end time to lie ahead.
				if (upgradingMagic >= 0)
				{
					this.MagicInfoUI.ResetInfoUpgradeInProgress(this.upgradingMagic, this.upgradingMagicTimeStamp);
				}
				else
				{
					this.MagicInfoUI.ResetInfo();
				}
			}
		}

		#region events
		void OnMagicInfoClick (int pMagicID, int pLevel)
		{
			if (upgradingMagic >= 0 && upgradingMagicTimeStamp > Time.GetCurrentTimeStampSec())
			{
				MagicInfoUI.SetInfoUpgradeInProgress(pMagicID, pLevel, this.upgradingMagic, this.upgradingMagicTimeStamp);
			}
			else
			{
				MagicInfoUI.SetInfo(pMagicID, pLevel);
			}

			NGUITools.SetActive(this.MainUIRoot, false);
			NGUITools.SetActive(this.MagicInfoUI.gameObject, true);
		}

		void OnInfoBackButtonClick ()
		{
			NGUITools.SetActive(this.MainUIRoot, true);
			NGUITools.SetActive(this.MagicInfoUI.gameObject, false);
		}
		#endregion

		void SetMagicItem (int pMagicID, int pLevel, MagicItem.InfoButtonCallback pCallback, List<MagicItem> pList, int pIndex, GameObject itemRoot, GameObject prefab)
		{
			MagicItem theItem = UIUtil.GetItem<MagicItem>(pList, pIndex, itemRoot, prefab);
			theItem.SetData(pMagicID, pLevel, pCallback);
		}
		
		void OnDestroy ()
		{
			magicDataContainer.OnDataChanged -= MagicChangeHandler;
		}
	}
}
