using System;
using System.Collections.Generic;
using UnityEngine;

using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// The hero altar's window, opened from the altar's menu with the altar's level: the player's
	/// heroes, each opening its info window; the hire buttons, each opening the hire window in its
	/// mode; and the button that buys one more hero slot.
	/// </summary>
	public class HeroBagSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "HeroBag";

		private const string PARAM_BUILDING_LEVEL = "__building_level__";

		public UIGrid HeroItemRoot;
		public GameObject HeroItemPrefab;
		/// <summary>
		/// The heroes held over the slots there are, e.g. "2/4".
		/// </summary>
		public UILabel HeroCountLabel;

		private List<HeroConsumeItem> heroList = new List<HeroConsumeItem>();
		private DataContainer<PlayerHeroData> heroDataContainer;
		private DataContainer<PlayerData> playerDataContainer;

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>(PlayerHeroData.HERO_INFO_LIST);
			heroDataContainer.OnDataChanged += HeroDataChangeHandler;
			// Called once directly so the heroes show before any change arrives.
			HeroDataChangeHandler(heroDataContainer.Data);
			// A bought slot arrives in the player's data.
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);
			playerDataContainer.OnDataChanged += PlayerDataChangeHandler;

			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(int pLevel)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_LEVEL] = pLevel;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		private void HeroDataChangeHandler(PlayerHeroData pData)
		{
			UIUtil.TrimList(heroList, pData.GetHeroCount());
			int index = 0;
			foreach (HeroEntity hero in pData.GetHeroMap().Values)
			{
				HeroConsumeItem item = UIUtil.GetItem(heroList, index++, HeroItemRoot.gameObject, HeroItemPrefab);
				item.DelegateGetClick = HeroItemClick;
				item.InitHeroData(hero, hero.ServerIndexId, HeroConsumeItem.HeroItemType.None);
			}
			HeroItemRoot.Reposition();
			UpdateHeroCount();
		}

		private void PlayerDataChangeHandler(PlayerData pData)
		{
			UpdateHeroCount();
		}

		private void UpdateHeroCount()
		{
			HeroCountLabel.text = TextHelper.GetDividedText(heroDataContainer.Data.GetHeroCount(), HeroManager.Instance.GetHeroGridNumber());
		}

		private void HeroItemClick(HeroConsumeItem pItem)
		{
			HeroInfoSection.OpenWindow(pItem.pMainHeroEntity.ServerIndexId);
		}

		/// <summary>
		/// Opens the hire window at its gem hires.
		/// </summary>
		public void OnHireWithGemsButtonPress()
		{
			OpenHireWindow(HeroConsts.Hero_Hire_Model.Gold);
		}

		/// <summary>
		/// Opens the hire window at its honor hire.
		/// </summary>
		public void OnHireWithHonorButtonPress()
		{
			OpenHireWindow(HeroConsts.Hero_Hire_Model.Cred);
		}

		/// <summary>
		/// Opens the hire window at its shard exchange.
		/// </summary>
		public void OnExchangeShardsButtonPress()
		{
			OpenHireWindow(HeroConsts.Hero_Hire_Model.Coin);
		}

		/// <summary>
		/// The hire window shows the mode the player's hero data holds (HeroHireSection.InitData),
		/// and takes the slots there are as its capacity.
		/// </summary>
		private void OpenHireWindow(HeroConsts.Hero_Hire_Model pModel)
		{
			heroDataContainer.Data.hireModel = pModel;
			HeroHireSection.OpenWindow(HeroManager.Instance.GetHeroGridNumber());
		}

		/// <summary>
		/// Buys one more hero slot for gems (Hero.xml's TakeHeroCash).
		/// </summary>
		public void OnBuySlotButtonPress()
		{
			NotificationCenter.Instance.Notify(HeroManagerNotification.HERO_REQUEST_ADD_NEW_HERO_GRID);
		}

		void OnDestroy()
		{
			heroDataContainer.OnDataChanged -= HeroDataChangeHandler;
			playerDataContainer.OnDataChanged -= PlayerDataChangeHandler;
		}
	}
}
