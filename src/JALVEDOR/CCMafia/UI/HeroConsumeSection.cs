/*
 * Screen where the player picks other heroes to feed into a main hero's skill experience.
 * SetupDialog reads the main hero's server index, subscribes to the player hero data and builds
 * the list at once; any later data change rebuilds everything and clears the current picks.
 * Clicking a list cell fills or frees a slot in DevourHeroIDs, with 0 meaning empty, and keeps a
 * running experience total. Clicking a slot cell frees that slot again. The consume button sends
 * the whole slot array with the count of filled slots to the hero manager, and asks for
 * confirmation first if any pick has been levelled, has a raised skill or is Purple.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;

using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;


using System;
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.UI
{
	public class HeroConsumeSection : Subsection
	{

		private const string WINDOW_SCENE_NAME = "HeroConsume";
		private const string PARAM_HERO_INDEX_ID = "__param_hero_index_id__";

		private int HeroIndexID;
		//吞噬武将的容器
		private int[] DevourHeroIDs = new int[HeroConsts.MAX_DEVOURS_HERO_NUM];
		/// <summary>
		/// Running sum of the consume experience of the filled slots. It is never allowed below 0
		/// and is reset on every data change.
		/// </summary>
		private int DevourHeroExperience;

		//监听武将数据变化
		private DataContainer<PlayerHeroData> playerHeroDataContainer;

		//主武将 吞噬技能名称 吞噬技能显示经验    吞噬技能的等级  技能的图标
		//三个吞噬武将    可以吞噬武将的列表
		//主武将信息      吞噬武将经验加成  吞噬滚动条

		public UILabel HeroSkillName;
		public UILabel HeroSkillExperience;
		public UILabel HeroSkillLevel;
		public UISprite HeroSkillIcon;
		public HeroConsumeItem[] HeroBeConsumedList;
		public HeroConsumeItem HeroItemMain;
		public HeroEntity pMainHeroEntity;
		public GameObject gameObjectHeroItemPrefab;
		//吞噬的经验
		public UILabel labelConsumeHeroExperience;
		//滚动层
		public UIScrollView heroConsumeItemPanel;
		//滚动部分的grid
		public UIGrid consumeItemroot;
		//吞噬滚动条
		public UIProgressBar skillProgress;

		/// <summary>
		/// Pooled list cells, reused or trimmed by UIUtil on each rebuild.
		/// </summary>
		private List<HeroConsumeItem> consumeItemList = new List<HeroConsumeItem>();

		[SerializeField] private ParticleSystem UIFX;

		/// <summary>
		/// Set when the consume request goes through the confirmation popup, so the effect plays on
		/// the next ShowAnimationFinished instead of right away.
		/// </summary>
		private bool playUIFXonShow = false;

		/// <summary>
		/// Expects the hero index under PARAM_HERO_INDEX_ID, as OpenWindow supplies it. Slot cells
		/// get the deselect handler, and the data handler is called once by hand so the screen is
		/// filled before the first change event.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			HeroIndexID = (int)parameters[PARAM_HERO_INDEX_ID];
			for (int i = 0; i < HeroBeConsumedList.Length; i++) 
			{
				this.HeroBeConsumedList[i].DelegateGetClick = DelegateHeroItemSelectedGetClick;
			}

			playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			playerHeroDataContainer.OnDataChanged += OnHeroMapDataChangleHandler;
			OnHeroMapDataChangleHandler(playerHeroDataContainer.Data);

			// The scroll panel stays hidden until the show animation ends.
			NGUITools.SetActive(heroConsumeItemPanel.gameObject, false);

			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		public static void OpenWindow(int pHeroIndexID)
		{
			Dictionary<string, object> windowParams = new Dictionary<string, object>();
			windowParams[PARAM_HERO_INDEX_ID] = pHeroIndexID;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), 
			                                  windowParams);
		}

		protected override void ShowAnimationFinished()
		{
			NGUITools.SetActive(heroConsumeItemPanel.gameObject, true);
			// The grid is laid out again after activation because the list may have been rebuilt
			// while the panel was hidden.
			consumeItemroot.Reposition();

			if (playUIFXonShow)
			{
				// Stopping and clearing before Play restarts the effect from an empty state even
				// if it was still running.
				if (UIFX.isPlaying)
				{
					UIFX.Stop();
				}
				
				UIFX.Clear();
				UIFX.Play();
				playUIFXonShow = false;
			}
		}

		protected override void HideAnimationFinished()
		{
			NGUITools.SetActive(heroConsumeItemPanel.gameObject, false);
		}

		/// <summary>
		/// Hides every slot and clears every pick and the total before rebuilding. The list then
		/// keeps only heroes that are not the main hero, not locked, have HeroSiteID of 0 or less
		/// and have HeroTowerID of 0.
		/// </summary>
		private void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
		{

			for (int i = 0; i < HeroBeConsumedList.Length; i++) {
				NGUITools.SetActive(HeroBeConsumedList [i].gameObject, false);
			}
			for (int i = 0; i < DevourHeroIDs.Length; i++) {
				DevourHeroIDs [i] = 0;
			}
			DevourHeroExperience = 0;
			pMainHeroEntity = pPlayerHeroData.GetHeroInfoByID (this.HeroIndexID);
			if (pMainHeroEntity != null) {
				// The main cell's index argument is the main hero's own HeroID, so its experience
				// label is hidden by type None.
				this.HeroItemMain.InitHeroData(pMainHeroEntity, pMainHeroEntity.HeroID, HeroConsumeItem.HeroItemType.None);
				this.UpdateHeroItemMainInfo(pMainHeroEntity);
			}
			this.labelConsumeHeroExperience.text = "+0";
			List<HeroEntity> pConsumableHeroList = new List<HeroEntity>();
			foreach (KeyValuePair<int, HeroEntity> k in pPlayerHeroData.GetHeroMap()) {
				if (k.Value.ServerIndexId != this.HeroIndexID && !k.Value.Lock && k.Value.HeroSiteID <= 0 && k.Value.HeroTowerID == 0) {
					pConsumableHeroList.Add(k.Value);
				}
			}
			this.BuildConsumableHeroList (pConsumableHeroList);


		}

		private void BuildConsumableHeroList(List<HeroEntity> pConsumableList)
		{
			// Cuts the pool down to the new count; GetItem then reuses the cell at each index or
			// creates one from the prefab.
			UIUtil.TrimList<HeroConsumeItem> (this.consumeItemList, pConsumableList.Count);
			for (int i = 0; i < pConsumableList.Count; i++) {
				this.SetConsumeItem(pConsumableList[i], i, this.consumeItemList, consumeItemroot.gameObject, this.gameObjectHeroItemPrefab);
			}
			// Scroll position is reset and the grid repositioned so the rebuilt list starts from
			// the top.
			heroConsumeItemPanel.ResetPosition();
			consumeItemroot.Reposition();
		}

		private void SetConsumeItem(HeroEntity pHeroEntity, int pIndex, List<HeroConsumeItem> pList, GameObject pItemRoot, GameObject pPrefab)
		{
			HeroConsumeItem lItem = UIUtil.GetItem<HeroConsumeItem>(pList, pIndex, pItemRoot, pPrefab);
			// The object name acts as a sort key; see GetHeroItemName.
			lItem.name = GetHeroItemName(pHeroEntity);
			lItem.DelegateGetClick = DelegateHeroItemConsumedGetClick;
			// Passing the main hero's HeroID lets the cell double the experience of heroes with
			// the same Mark.
			lItem.InitHeroData (pHeroEntity, this.pMainHeroEntity.HeroID, HeroConsumeItem.HeroItemType.Consumed);
		}

		private void UpdateHeroItemMainInfo(HeroEntity pHeroEntity)
		{
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
			int lSkillLvel = pHeroEntity.CalculateSkillLevel();
			int lMaxSkillExp = 0;
			int lSkillExp = 0;

			// Both values go through the display conversions for this quality. Example: 30 of 120
			// shows "30/120" and fills the bar to 0.25.
			lMaxSkillExp = UIUtil.GetSkillDisplayMaxXP(lSkillLvel, heroData.Quality);
			lSkillExp = UIUtil.GetSkillDisplayXP(pHeroEntity.SkillExp, heroData.Quality);
			HeroSkillExperience.text = TextHelper.GetDividedText(lSkillExp, lMaxSkillExp);
			skillProgress.value = (float)lSkillExp / (float)lMaxSkillExp;

			int skillID = GameData.Instance.HeroSkillData.GetSkillIDByMarkAndLevel (heroData.Skill1, lSkillLvel);
			HeroSkillData skilldata = GameData.Instance.HeroSkillData.GetSkillData (skillID);
			
			// Without skill data the bar is still updated, but the name, icon and level labels
			// keep their earlier contents.
			if (skilldata == null)
				return;
			this.HeroSkillName.text = TextHelper.GetText (skilldata.NameId);
			this.HeroSkillIcon.spriteName = skilldata.Icon;
			this.HeroSkillLevel.text = TextHelper.GetDividedText (lSkillLvel, GameData.Instance.HeroSkillData.GetSkillLevelCountForMark (skilldata.Mark));

		}

		/// <summary>
		/// Builds "1" or "2" plus "heroItem" plus 100000 minus Exp. Example: a hero with UnFight
		/// other than 1 and Exp 300 gives "2heroItem99700"; with UnFight 1 it starts with "1".
		/// Higher Exp gives a smaller number.
		/// </summary>
		private string GetHeroItemName(HeroEntity pHeroEntity)
		{
			string unconsumableSort = "1";
			string consumableSort = "2";
			string sortString = string.Empty;
			
			HeroData heroData = GameData.Instance.HeroData.GetHeroData (pHeroEntity.HeroID);
			
			if (heroData.UnFight != 1)
			{
				sortString = consumableSort;
			}
			else
			{
				sortString = unconsumableSort;
			}
			sortString += "heroItem";
		
			sortString += (100000 - heroData.Exp); 
			return sortString;		                	
		}

		/// <summary>
		/// Handler for the slot cells. It finds the slot holding this hero, frees it, lowers the
		/// total (never below 0) and un-greys the matching list cell if one is still present. Only
		/// the first matching slot is cleared.
		/// </summary>
		private void DelegateHeroItemSelectedGetClick(HeroConsumeItem pHeroConsumeItem)
		{
			for (int i = 0; i < HeroConsts.MAX_DEVOURS_HERO_NUM; i++) 
			{
				if (this.DevourHeroIDs [i] == pHeroConsumeItem.pMainHeroEntity.ServerIndexId) 
				{
					this.DevourHeroIDs [i] = 0;
					NGUITools.SetActive (this.HeroBeConsumedList [i].gameObject, false);
					this.DevourHeroExperience = Mathf.Max (0, this.DevourHeroExperience - pHeroConsumeItem.GetExperienceIfBeConsumed ());
					this.labelConsumeHeroExperience.text = "+" + this.DevourHeroExperience;
					if (consumeItemList.Exists(x => x.pMainHeroEntity.ServerIndexId == pHeroConsumeItem.pMainHeroEntity.ServerIndexId))
					{
						consumeItemList.Find(x => x.pMainHeroEntity.ServerIndexId == pHeroConsumeItem.pMainHeroEntity.ServerIndexId).SetSelected(false);
					}
					return;
				}
			}
		}

		/// <summary>
		/// Handler for list cells, working as a toggle. A selected cell frees its slot and
		/// subtracts its experience. An unselected cell takes the first empty slot; if none is free
		/// nothing changes and the cell stays unselected. Example: picking cells worth 100 and 200
		/// shows "+300", and unpicking the first then shows "+200".
		/// </summary>
		private void DelegateHeroItemConsumedGetClick(HeroConsumeItem pHeroConsumeItem)
		{
			if (pHeroConsumeItem.IsSelected()) 
			{
				for (int i = 0; i < HeroConsts.MAX_DEVOURS_HERO_NUM; i++) 
				{
					if (this.DevourHeroIDs [i] == pHeroConsumeItem.pMainHeroEntity.ServerIndexId) 
					{
						this.DevourHeroIDs [i] = 0;
						this.HeroBeConsumedList [i].gameObject.SetActive (false);
						this.DevourHeroExperience -= pHeroConsumeItem.GetExperienceIfBeConsumed ();
						if (this.DevourHeroExperience < 0) {
							this.DevourHeroExperience = 0;
						}
						this.labelConsumeHeroExperience.text = "+" + this.DevourHeroExperience;
						pHeroConsumeItem.SetSelected (false);
						return;
					}
				}
			} 
			else 
			{
				for (int i = 0; i < HeroConsts.MAX_DEVOURS_HERO_NUM; i++) 
				{
					if (this.DevourHeroIDs [i] == 0) 
					{
						this.DevourHeroIDs [i] = pHeroConsumeItem.pMainHeroEntity.ServerIndexId;
						this.HeroBeConsumedList [i].gameObject.SetActive (true);
						// The slot receives the list cell's computed experience, so removing via
						// the slot later subtracts the same amount.
						HeroBeConsumedList [i].SetHeroData (pHeroConsumeItem.pMainHeroEntity, pHeroConsumeItem.GetExperienceIfBeConsumed ());
						this.DevourHeroExperience += pHeroConsumeItem.GetExperienceIfBeConsumed ();
						this.labelConsumeHeroExperience.text = "+" + DevourHeroExperience;
						pHeroConsumeItem.SetSelected (true);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Confirm callback of the warning popup. It counts filled slots, marks the effect for the
		/// next show and sends the request with the full slot array, zeros included.
		/// </summary>
		private void callbackForConsumeHero()
		{
			int num = 0;
			for (int i = 0; i < HeroConsts.MAX_DEVOURS_HERO_NUM; i++)
			{
				if (this.DevourHeroIDs[i] != 0)
				{
					num++;
				}
			}
			
			playUIFXonShow = true;
			NotificationCenter.Instance.Notify<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", this.HeroIndexID, this.DevourHeroIDs, num);
		}

		//消耗武将
		public void OnButtonConsumeGetClick()
		{
			for (int i = 0; i < HeroConsts.MAX_DEVOURS_HERO_NUM; i++) {
				HeroEntity lHeroEntity = playerHeroDataContainer.Data.GetHeroInfoByID (this.DevourHeroIDs [i]);
				if (lHeroEntity == null)
				{
					// Empty slots (ID 0) and heroes no longer in the player data are passed over.
					continue;
				}
				if (lHeroEntity.Lvl > 1 || lHeroEntity.CalculateSkillLevel() > 1)
				{
					PromptPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1821), TextHelper.GetText(1), this.callbackForConsumeHero);
					return;
				}
				HeroData lHeroData = GameData.Instance.HeroData.GetHeroData (lHeroEntity.HeroID);
				if (lHeroData != null && lHeroData.Quality == HeroQuality.Purple) 
				{
					PromptPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1821), TextHelper.GetText(1), this.callbackForConsumeHero);
					return;
				}
			}
			int num = 0;
			for (int i = 0; i < HeroConsts.MAX_DEVOURS_HERO_NUM; i++) {
				if (this.DevourHeroIDs [i] != 0) {
					num++;
				}
			}
			if (num > 0) {
				if (UIFX.isPlaying)
				{
					UIFX.Stop();
				}
				
				UIFX.Clear();
				UIFX.Play();
				NotificationCenter.Instance.Notify<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", this.HeroIndexID, this.DevourHeroIDs, num);
			}
		}

		/// <summary>
		/// Unsubscribes so the data container stops calling into the destroyed screen.
		/// </summary>
		void OnDestroy()
		{
			playerHeroDataContainer.OnDataChanged -= this.OnHeroMapDataChangleHandler;
		}
	}
}
