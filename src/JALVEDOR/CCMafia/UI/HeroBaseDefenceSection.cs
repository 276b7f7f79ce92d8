using System;
using System.Collections.Generic;
using UnityEngine;

using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// A hero base's defence window, opened from the base's menu with the base's id: the player's
	/// heroes, the one chosen set on this base.
	/// </summary>
	public class HeroBaseDefenceSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "HeroBaseDefence";

		private const string PARAM_BUILDING_ID = "__building_id__";

		public UIGrid HeroItemRoot;
		public GameObject HeroItemPrefab;

		private int buildingID;

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			buildingID = (int)parameters[PARAM_BUILDING_ID];

			foreach (HeroEntity hero in DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST).Data.GetHeroMap().Values)
			{
				HeroConsumeItem item = NGUITools.AddChild(HeroItemRoot.gameObject, HeroItemPrefab).GetComponent<HeroConsumeItem>();
				item.DelegateGetClick = HeroItemClick;
				item.InitHeroData(hero, hero.ServerIndexId, HeroConsumeItem.HeroItemType.None);
			}
			HeroItemRoot.Reposition();

			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(int pBuildingID)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_ID] = pBuildingID;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		/// <summary>
		/// Sets the chosen hero on this base and closes the window.
		/// </summary>
		private void HeroItemClick(HeroConsumeItem pItem)
		{
			NotificationCenter.Instance.Notify<int, int>(HeroManagerNotification.HERO_REQUEST_SET_BASE, buildingID, pItem.pMainHeroEntity.ServerIndexId);
			WindowManager.Instance.PopDialog();
		}
	}
}
