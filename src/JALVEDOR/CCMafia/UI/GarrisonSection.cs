/*
 * Shows a tower's garrison: up to three heroes bound to one building, plus a scrollable list of
 * heroes that are free to bind. OpenWindow packs the building's id, type and level into a
 * parameter dictionary, SetupDialog unpacks them, and Start subscribes to the hero and
 * building-binding data containers before it draws the header, the candidate list and the bound
 * slots. A click on a candidate or on a bound slot changes no local state; it sends the building's
 * full desired bind list through NotificationCenter. The data-change events that follow redraw the
 * bound slots or update the candidate list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
namespace JALVEDOR.CCMafia.UI{
	
	public class GarrisonSection : Subsection {

		const string WINDOW_SCENE_NAME = "TowerGarrison";


		/// <summary>
		/// Scratch buffer for bind requests with room for three ids; each request fills only its
		/// first BindHeroNumber entries.
		/// </summary>
		private int[] BindHeroID = new int[3];
		private int BindHeroNumber = 0;
		DataContainer<PlayerHeroData> playerHeroDataContainer;
		DataContainer<BuildingBindHeroesData> buildingBindHeroDataContainer;
		
		const string PARAM_BUILDING_ID 	   = "__building_id__";
		const string PARAM_BUILDING_TYPE   = "__building_type__";
		const string PARAM_BUILDING_LEVEL  = "__building_level__";

		int pBuildingID;
		int pBuildingLevel;
		/// <summary>
		/// The values match the integers passed as the building type; any other value leaves the
		/// building name label unchanged.
		/// </summary>
		public enum BuildingGarrisonType 
		{
			ArrowTower 	= 9,
			CannonTower = 18,
			MagicTower 	= 10,
		}
		BuildingGarrisonType pBuildingType;
		public GameObject gameObjectHeroItemPrefab;
		public UIGrid gridUIPanel;
		public GameObject gameObjectHeroListPanel;
		public UILabel labelBuildingLevel;
		public UILabel labelBuildingName;
		public HeroConsumeItem[] pHeroBindingItem;
		public UILabel labelBindingExperienceGreen;
		public UILabel labelBindingExperienceBlue;
		public UILabel labelBindingExperiencePurple;

		/// <summary>
		/// Maps a hero's ServerIndexId to the HeroConsumeItem row made for it, so that updates can
		/// add or remove single rows.
		/// </summary>
		Hashtable hashtableHeroCanBeBinded = new Hashtable();


		// Use this for initialization
		public override void SetupDialog (Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			// The values are unboxed as int, so callers must store plain ints under these keys, as
			// OpenWindow does; a missing key throws KeyNotFoundException.
			pBuildingID = (int)parameters[PARAM_BUILDING_ID];
			pBuildingLevel = (int)parameters[PARAM_BUILDING_LEVEL];
			pBuildingType = (BuildingGarrisonType)(int)parameters[PARAM_BUILDING_TYPE];
			base.SetupDialog( parameters, onSetupDone );
		}

		public static void OpenWindow(int pBuildingID, int pBuildingType, int pLevel)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_BUILDING_ID] = pBuildingID;
			parameters[PARAM_BUILDING_LEVEL] = pLevel;
			parameters[PARAM_BUILDING_TYPE] = pBuildingType;
			
			WindowManager.Instance.PushDialog(
				WindowSceneLoader.Loader(WINDOW_SCENE_NAME),
				parameters);
		}

		void Start () {
			playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			playerHeroDataContainer.OnDataChanged += OnHeroMapDataChangleHandler;

			buildingBindHeroDataContainer = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.CCMafia.SharedData.BuildingBindHerosData.BUILDING_BIND_HERO");
			buildingBindHeroDataContainer.OnDataChanged += OnBuildingBindHeroesDataChangleHandler;
			
			// The three fixed binding slots go to the unbind handler, so pHeroBindingItem must
			// hold at least three entries.
			for (int i = 0; i < 3; i++) {
				pHeroBindingItem [i].DelegateGetClick = DelegateHeroItemBingdedGetClick;
			}

			// The header comes first, then the candidates, then the bound slots; all of them read
			// the containers fetched above.
			UpdateBuildingInformation ();
			InitHeroBindingItemList ();
			InitHeroBindedListInformation ();
		}

		void UpdateBuildingInformation()
		{
			labelBuildingLevel.text = "(lv " + pBuildingLevel.ToString () + ")";
			switch(pBuildingType)
			{
				case BuildingGarrisonType.ArrowTower:
					labelBuildingName.text = "ArrowTower";
					break;
				case BuildingGarrisonType.CannonTower:
					labelBuildingName.text = "CannonTower";
					break;
				case BuildingGarrisonType.MagicTower:
					labelBuildingName.text = "MagicTower";
					break;
			}
		}

		void InitHeroBindedListInformation()
		{
			MSG_BUILDINGBINDHERO pMSG_BUILDINGBINDHERO = buildingBindHeroDataContainer.Data.GetBuildingBindHeroInfoByID (pBuildingID);
			int greenExperience = 0;
			int blueExperience = 0;
			int purpleExperience = 0;

			if ( pMSG_BUILDINGBINDHERO .BuildingIndexId== 0)//未获取到数据
			{
				for (int i = 0; i < 3; i++) 
				{
					pHeroBindingItem [i].gameObject.SetActive (false);
				}
			} 
			else 
			{
				// With a record found, only slots below HeroLen whose hero still exists in the
				// hero map are shown; the others are hidden.
				for (int i = 0; i < 3; i++) 
				{
					if(i >= pMSG_BUILDINGBINDHERO.HeroLen)
					{
						pHeroBindingItem [i].gameObject.SetActive (false);
					}
					else
					{
						HeroEntity pHeroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(pMSG_BUILDINGBINDHERO.HeroIndexId[i]);
						if(pHeroEntity == null)
						{
							pHeroBindingItem [i].gameObject.SetActive (false);
						}
						else
						{
							pHeroBindingItem [i].gameObject.SetActive (true);
							// Each shown hero's binding experience is summed by quality; for
							// example, two green heroes with 120 and 80 give 200.
							pHeroBindingItem [i].InitHeroDataInTower (pHeroEntity, HeroConsumeItem.HeroItemType.BindingTower);

							// Green-quality heroes add to the total shown on the green label.
							if (pHeroBindingItem [i].pMainHeroData.Quality == HeroQuality.Green) {
								greenExperience = greenExperience + pHeroBindingItem [i].GetHeroBindedExperience();
							} 

							if (pHeroBindingItem [i].pMainHeroData.Quality == HeroQuality.Blue) {
								blueExperience = blueExperience + pHeroBindingItem [i].GetHeroBindedExperience();
							} 

							if (pHeroBindingItem [i].pMainHeroData.Quality == HeroQuality.Purple) {
								purpleExperience = purpleExperience + pHeroBindingItem [i].GetHeroBindedExperience();
							} 

						}
					}
				}
			}

			// Each label reads "sum/target", where the target is the Exp of the level entry that
			// GetBuildingBindHeroLevelInfoNext returns for that sum; a quality with no bound hero
			// shows 0 against the target for 0.
			labelBindingExperienceGreen.text = greenExperience.ToString () + "/" + GameData.Instance.BuildingBindHeroData.GetBuildingBindHeroLevelInfoNext(0,0,greenExperience).Exp;
			labelBindingExperienceBlue.text = blueExperience.ToString () + "/" + GameData.Instance.BuildingBindHeroData.GetBuildingBindHeroLevelInfoNext(0,0,blueExperience).Exp;
			labelBindingExperiencePurple.text = purpleExperience.ToString () + "/" + GameData.Instance.BuildingBindHeroData.GetBuildingBindHeroLevelInfoNext(0,0,purpleExperience).Exp;

		}

		void OnBuildingBindHeroesDataChangleHandler(BuildingBindHeroesData pPlayerHeroData)
		{
			InitHeroBindedListInformation ();
		}

		void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
		{
			// A change to the hero map updates the candidate list row by row instead of rebuilding
			// it, so existing rows survive.
			CheckHeroBindingItemList ();
		}

		void CheckHeroBindingItemList()
		{
			// A hero is a candidate only if it has no site, no tower and a HeroData.UnFight other
			// than 1; InitHeroBindingItemList uses the same filter, and both must stay in step.
			Dictionary<int, HeroEntity>.Enumerator pEnumerator = playerHeroDataContainer.Data.GetHeroMap().GetEnumerator();
			Hashtable tempHashtable = new Hashtable();
			HeroData pData = null;
			while(pEnumerator.MoveNext())
			{
				HeroEntity pHeroEntity = pEnumerator.Current.Value;
				if(pHeroEntity.HeroSiteID != 0)
				{
					continue;
				}
				if(pHeroEntity.HeroTowerID != 0)
				{
					continue;
				}

				pData = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
				if(pData.UnFight == 1)
				{
					continue;
				}

				// tempHashtable collects this pass's candidates; a candidate without a row gets a
				// new one.
				tempHashtable[pHeroEntity.ServerIndexId] = pHeroEntity;
				if(hashtableHeroCanBeBinded.ContainsKey(pHeroEntity.ServerIndexId))
				{}
				else
				{
					InstantiateHeroItem(pHeroEntity);
				}
			}
			
			// The keys are copied to an ArrayList first, because removing entries from a Hashtable
			// while enumerating its Keys would throw.
			ArrayList pArrayList = new ArrayList (hashtableHeroCanBeBinded.Keys);
			for (int i = 0; i < pArrayList.Count; i++) {
				int key = (int)pArrayList [i];
				// Rows whose hero is no longer a candidate are taken out of the map, hidden and
				// destroyed.
				if(!tempHashtable.ContainsKey(key))
				{
					if(!hashtableHeroCanBeBinded.ContainsKey(key))
					{
						continue;
					}
					HeroConsumeItem pHeroConsumeItem = hashtableHeroCanBeBinded [key] as HeroConsumeItem;
					if(pHeroConsumeItem != null)
					{
						hashtableHeroCanBeBinded.Remove(key);
						pHeroConsumeItem.gameObject.SetActive(false);
						Destroy(pHeroConsumeItem.gameObject);
					}
				}
			}
			
			UpdateUIGridPanel ();
		}

		void InitHeroBindingItemList()
		{
			Dictionary<int, HeroEntity>.Enumerator pEnumerator = playerHeroDataContainer.Data.GetHeroMap().GetEnumerator();
			HeroData pData = null;
			while(pEnumerator.MoveNext())
			{
				HeroEntity pHeroEntity = pEnumerator.Current.Value;
				if(pHeroEntity.HeroSiteID != 0)
				{
					continue;
				}
				if(pHeroEntity.HeroTowerID != 0)
				{
					continue;
				}
				
				pData = GameData.Instance.HeroData.GetHeroData(pHeroEntity.HeroID);
				if(pData.UnFight == 1)
				{
					continue;
				}
				InstantiateHeroItem(pHeroEntity);
			}
			
			UpdateUIGridPanel ();
		}

		void UpdateUIGridPanel ()
		{
			if (gridUIPanel != null) {
				// sorted makes the grid order its children by name, and GetHeroItemName builds
				// those names.
				gridUIPanel.sorted = true;
				gridUIPanel.repositionNow = true;
				gridUIPanel.Reposition ();
			}
		}

		void InstantiateHeroItem(HeroEntity pHeroEntity)
		{
			GameObject pGameObject = NGUITools.AddChild (gameObjectHeroListPanel, gameObjectHeroItemPrefab);
			pGameObject.name = GetHeroItemName (pHeroEntity);
			HeroConsumeItem pHeroConsumeItem = pGameObject.GetComponent<HeroConsumeItem> ();
			// Candidate rows go to the bind handler, unlike the three fixed slots that Start wires
			// to the unbind handler.
			pHeroConsumeItem.DelegateGetClick = DelegateHeroItemBingdingGetClick;
			pHeroConsumeItem.InitHeroDataInTower (pHeroEntity, HeroConsumeItem.HeroItemType.BindingTower);
			hashtableHeroCanBeBinded[pHeroEntity.ServerIndexId] = pHeroConsumeItem;
		}

		/// <summary>
		/// Builds a sortable name from a prefix ("1" when UnFight is 1, else "2"), then "heroItem",
		/// then 100000 minus the hero's Exp. Exp 2500 gives "2heroItem97500" and Exp 500 gives
		/// "2heroItem99500", so when the suffixes have equal digit counts, higher Exp sorts first.
		/// </summary>
		string GetHeroItemName(HeroEntity pHeroEntity)
		{
			string heroRequestToBottom = "1";
			string heroNotRequestToBottom = "2";
			string heroResult = string.Empty;
			HeroData pHeroData = GameData.Instance.HeroData.GetHeroData (pHeroEntity.HeroID);
			if(pHeroData.UnFight != 1) 
			{
				heroResult = heroNotRequestToBottom;
			} 
			else 
			{
				heroResult = heroRequestToBottom;
			}
			
			heroResult+="heroItem";
			heroResult+=(100000 - pHeroData.Exp);
			return heroResult;
		}

		/// <summary>
		/// Rebuilds the building's currently bound ids and appends the clicked hero. With a and b
		/// bound, clicking c sends [a, b, c] and a count of 3; when three heroes are already bound,
		/// nothing is sent.
		/// </summary>
		void DelegateHeroItemBingdingGetClick(HeroConsumeItem pHeroConsumeItem)
		{
			HeroData pHeroData = GameData.Instance.HeroData.GetHeroData (pHeroConsumeItem.pMainHeroEntity.HeroID);
			if (pHeroData == null) {
				return;
			}
			MSG_BUILDINGBINDHERO pMSG_BUILDINGBINDHERO = buildingBindHeroDataContainer.Data.GetBuildingBindHeroInfoByID (pBuildingID);
			BindHeroNumber = 0;
			

			for (int i = 0; i < pMSG_BUILDINGBINDHERO.HeroLen; i++) {
				BindHeroID [BindHeroNumber] = pMSG_BUILDINGBINDHERO.HeroIndexId [i];
				BindHeroNumber++;
			}
			
			if(BindHeroNumber >= 3)
			{
				return;
			}
			BindHeroID [BindHeroNumber] = pHeroConsumeItem.pMainHeroEntity.ServerIndexId;
			BindHeroNumber++;
			NotificationCenter.Instance.Notify<int,int[],int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_BUILDING_BIND_HERO",pBuildingID,BindHeroID,BindHeroNumber);
		}
		/// <summary>
		/// Rebuilds the bound ids without the clicked hero. With [a, b, c] bound, clicking b sends
		/// [a, c] and a count of 2, and the third slot of BindHeroID keeps its earlier value
		/// outside that count.
		/// </summary>
		void DelegateHeroItemBingdedGetClick(HeroConsumeItem pHeroConsumeItem)
		{
			HeroData pHeroData = GameData.Instance.HeroData.GetHeroData (pHeroConsumeItem.pMainHeroEntity.HeroID);
			if (pHeroData == null) {
				return;
			}

			MSG_BUILDINGBINDHERO pMSG_BUILDINGBINDHERO = buildingBindHeroDataContainer.Data.GetBuildingBindHeroInfoByID (pBuildingID);
			BindHeroNumber = 0;

			for (int i = 0; i < pMSG_BUILDINGBINDHERO.HeroLen; i++) {
				if(pMSG_BUILDINGBINDHERO.HeroIndexId[i] != pHeroConsumeItem.pMainHeroEntity.ServerIndexId)
				{
					BindHeroID [BindHeroNumber] = pMSG_BUILDINGBINDHERO.HeroIndexId [i];
					BindHeroNumber++;
				}
			}
			NotificationCenter.Instance.Notify<int,int[],int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_BUILDING_BIND_HERO",pBuildingID,BindHeroID,BindHeroNumber);
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		void OnDestroy () {
			// The null checks cover an object destroyed before Start ran.
			if (playerHeroDataContainer != null) {
				playerHeroDataContainer.OnDataChanged -= OnHeroMapDataChangleHandler;
			}
			if (buildingBindHeroDataContainer != null) {
				buildingBindHeroDataContainer.OnDataChanged -= OnBuildingBindHeroesDataChangleHandler;
			}
		}

		public void OnButtonCloseGetClick()
		{
			// Close pops every dialog, while Return below pops only this one.
			WindowManager.Instance.PopAllDialogs ();
		}
		
		public void OnButtonReturnGetClick()
		{
			WindowManager.Instance.PopDialog ();
		}
	}
}
