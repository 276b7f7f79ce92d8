/*
 * Runs a hero recruitment dialog with three hire modes: gem-priced hires of one or three heroes,
 * honor-priced single hires whose cost depends on how many were hired today, and a shard-exchange
 * list split into tabs. SetupDialog reads the bag capacity that OpenWindow packed into the
 * parameters. It then builds the place and mode lookup tables, shows only the stored mode's view
 * and button, and subscribes to player data and the hire-response notification. Hire buttons check
 * currency and bag room, hide the result cards and post a create-hero request. ResponseHireHero
 * later fills the left, center and right cards from the returned ids, and OnDestroy removes the
 * subscriptions.
 */
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Hero;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.Log;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class HeroHireSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "BossRecruit";

        /// <summary>
        /// Key under which OpenWindow stores the bag capacity and SetupDialog reads it back; the
        /// value is unboxed with an int cast, so a missing key or a non-int value throws in
        /// SetupDialog.
        /// </summary>
        private const string PARAM_BAG_CAPACITY = "__param_bag_capacity__";

        public HeroHireItem leftHireHeroItem;

        public HeroHireItem centerHireHeroItem;

        public HeroHireItem rightHireHeroItem;

        private DummyLogger Logger;

        /// <summary>
        /// Maps each result card place to its card; ResponseHireHero casts loop indexes to
        /// HireHeroItemPlace, so every such value it produces must be a key here or the lookup
        /// throws.
        /// </summary>
        private Dictionary<HireHeroItemPlace, HeroHireItem> PlaceHireHeroItemMap;

        /// <summary>
        /// Hire mode read from the hero data in InitData; SetupDialog shows only this mode's view
        /// and button.
        /// </summary>
        private HeroConsts.Hero_Hire_Model hireModel;

        public GameObject GoldModelViewObject;

        public GameObject CredModelViewObject;

        public GameObject CoinModelViewObject;

        public GameObject GoldModelButtonObject;

        public GameObject CredModelButtonObject;

        public GameObject CoinModelButtonObject;

        public GameObject ObjectHeroHireItemPrefabObject;

        public UIScrollView DragPanel;

        public UIGrid HeroHireUIGrid;

        public UILabel PlayerCoinNumber;

        [SerializeField]
        private UITexture BackgroundImage;

        [SerializeField]
        private UILabel HonorCostLabel;

        [SerializeField]
        private UILabel StimulantsLabel;

        [SerializeField]
        private UILabel OrdinaryLabel;

        [SerializeField]
        private UILabel EliteLabel;

        [SerializeField]
        private UILabel LegendaryLabel;

        [SerializeField]
        private string HireSuccessSoundFxId;

        /// <summary>
        /// Exchange items created under the grid, reused and trimmed by ShowChangeHeroByType rather
        /// than rebuilt on every tab switch.
        /// </summary>
        private List<HeroExchangeItem> HeroExchangeList = new List<HeroExchangeItem>();

        /// <summary>
        /// Per-mode view object, filled in InitData; SwitchViewByModel skips entries that are null.
        /// </summary>
        private Dictionary<HeroConsts.Hero_Hire_Model, GameObject> ModelViewObjectDictionary;

        private Dictionary<HeroConsts.Hero_Hire_Model, GameObject> ModelButtonObjectDictionary;

        private DataContainer<PlayerData> playerDataContainer;

        private DataContainer<PlayerData> playerDataContainerHonorHeros;

        private DataContainer<PlayerHeroData> heroDataContainer;

        private int bagCapacity;

        /// <summary>
        /// Last shard count seen by OnPlayerDataChange, passed to every exchange item when the list
        /// is built.
        /// </summary>
        private int shardCount;

        private int honorHerosHiredToday;

        /// <summary>
        /// Remembered exchange tab, starting at Boost; ShowChangeHeroByType overwrites it, so
        /// OnEnable and Coin mode reopen the last tab shown.
        /// </summary>
        private ExchangeChipDataBag.ExchangeType initialCoinTab = ExchangeChipDataBag.ExchangeType.Boost;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            Logger = new DummyLogger(uint.MaxValue, WINDOW_SCENE_NAME, 1);
            // bagCapacity must be set before SwitchViewByModel, because Coin mode builds the
            // exchange list there using it.
            bagCapacity = (int)parameters[PARAM_BAG_CAPACITY];
            // InitData builds the dictionaries that HiddenAllViewModel and SwitchViewByModel read,
            // so it has to run first.
            InitData();
            HiddenAllViewModel();
            Logger.Log(new string[1] { hireModel.ToString() });
            // After everything is hidden, only the stored mode's view and button are switched back
            // on.
            SwitchViewByModel(hireModel, true);
            playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            playerDataContainer.OnDataChanged += OnPlayerDataChange;
            // Calling the handler once right away fills the shard label with the current value
            // instead of waiting for the first change.
            OnPlayerDataChange(playerDataContainer.Data);
            playerDataContainerHonorHeros = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PPLAYER_HONOR_HIRE");
            playerDataContainerHonorHeros.OnDataChanged += OnPlayerDataHonorHerosChange;
            OnPlayerDataHonorHerosChange(playerDataContainer.Data);
            NotificationCenter.Instance.AddListener<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", ResponseHireHero);
            // The scroll panel stays inactive during the show animation; ShowAnimationFinished
            // turns it back on.
            NGUITools.SetActive(DragPanel.gameObject, false);
            SetTitle();
            base.SetupDialog(parameters, onSetupDone);
        }

        /// <summary>
        /// Static entry point: packs the capacity under the parameter key and pushes the
        /// scene-loaded dialog, which later receives this dictionary in SetupDialog.
        /// </summary>
        public static void OpenWindow(int pBagCapacity)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary[PARAM_BAG_CAPACITY] = pBagCapacity;
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), dictionary, null);
        }

        protected override void ShowAnimationFinished()
        {
            NGUITools.SetActive(DragPanel.gameObject, true);
            // The grid is laid out again once its panel is active so the exchange items get their
            // positions.
            HeroHireUIGrid.Reposition();
        }

        protected override void HideAnimationFinished()
        {
            NGUITools.SetActive(DragPanel.gameObject, false);
        }

        private void OnPlayerDataChange(PlayerData pData)
        {
            shardCount = pData.Shards;
            // "N0" adds group separators and no decimals, so 12345 shows as "12,345" under an
            // en-US culture.
            PlayerCoinNumber.text = shardCount.ToString("N0");
        }

        private void OnPlayerDataHonorHerosChange(PlayerData pData)
        {
            honorHerosHiredToday = pData.HonorHeroHireCount;
            // The label shows the honor price of the next hire, looked up from today's hire count.
            HonorCostLabel.text = GetCredCostToRecruit(honorHerosHiredToday).ToString("N0");
        }

        private void OnEnable()
        {
            // Unity calls OnEnable whenever the object becomes active, so the exchange list is
            // rebuilt for the remembered tab each time the section reappears.
            ShowChangeHeroByType(initialCoinTab);
        }

        private void InitData()
        {
            PlaceHireHeroItemMap = new Dictionary<HireHeroItemPlace, HeroHireItem>();
            PlaceHireHeroItemMap[HireHeroItemPlace.left] = leftHireHeroItem;
            PlaceHireHeroItemMap[HireHeroItemPlace.right] = rightHireHeroItem;
            PlaceHireHeroItemMap[HireHeroItemPlace.center] = centerHireHeroItem;
            ModelViewObjectDictionary = new Dictionary<HeroConsts.Hero_Hire_Model, GameObject>();
            ModelViewObjectDictionary[HeroConsts.Hero_Hire_Model.Gold] = GoldModelViewObject;
            ModelViewObjectDictionary[HeroConsts.Hero_Hire_Model.Cred] = CredModelViewObject;
            ModelViewObjectDictionary[HeroConsts.Hero_Hire_Model.Coin] = CoinModelViewObject;
            ModelButtonObjectDictionary = new Dictionary<HeroConsts.Hero_Hire_Model, GameObject>();
            ModelButtonObjectDictionary[HeroConsts.Hero_Hire_Model.Gold] = GoldModelButtonObject;
            ModelButtonObjectDictionary[HeroConsts.Hero_Hire_Model.Cred] = CredModelButtonObject;
            ModelButtonObjectDictionary[HeroConsts.Hero_Hire_Model.Coin] = CoinModelButtonObject;
            heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
            // The stored hire model is taken from the shared hero data, not from the dialog
            // parameters.
            hireModel = heroDataContainer.Data.hireModel;
        }

        /// <summary>
        /// Shows or hides one mode's view and button, each only when its dictionary exists and its
        /// entry is non-null. Coin mode also rebuilds the exchange list even when hiding, so
        /// HiddenAllViewModel rebuilds it once.
        /// </summary>
        private void SwitchViewByModel(HeroConsts.Hero_Hire_Model pModel, bool bShow)
        {
            bool flag = ModelViewObjectDictionary != null;
            if (flag && ModelViewObjectDictionary.ContainsKey(pModel))
            {
                flag = (ModelViewObjectDictionary[pModel] != null);
                if (flag)
                {
                    ModelViewObjectDictionary[pModel].SetActive(bShow);
                }
            }

            flag = (ModelButtonObjectDictionary != null);
            if (flag && ModelButtonObjectDictionary.ContainsKey(pModel))
            {
                flag = (ModelButtonObjectDictionary[pModel] != null);
                if (flag)
                {
                    ModelButtonObjectDictionary[pModel].SetActive(bShow);
                }
            }

            if (pModel == HeroConsts.Hero_Hire_Model.Coin)
            {
                Logger.Log(new string[1] { "pModel == HeroConsts.Hero_Hire_Model.Coin" });
                ShowChangeHeroByType(initialCoinTab);
            }
        }

        private void HiddenAllViewModel()
        {
            SwitchViewByModel(HeroConsts.Hero_Hire_Model.Gold, false);
            SwitchViewByModel(HeroConsts.Hero_Hire_Model.Cred, false);
            SwitchViewByModel(HeroConsts.Hero_Hire_Model.Coin, false);
        }

        /// <summary>
        /// Toggles the gold view and button together, and only when both references are set; if
        /// either is null, neither changes.
        /// </summary>
        private void ShowGoldHireView(bool bShow)
        {
            if (GoldModelViewObject != null && GoldModelButtonObject != null)
            {
                GoldModelViewObject.SetActive(bShow);
                GoldModelButtonObject.SetActive(bShow);
            }
        }

        /// <summary>
        /// Handles the create-hero response; a null or empty id list does nothing, and every
        /// non-empty result plays the success sound when an id is set. In Coin mode only a
        /// single-id result is shown, as a popup naming the hero. Other modes fill the cards from
        /// the ids.
        /// </summary>
        public void ResponseHireHero(HeroConsts.Hero_Hire_Model iModel, List<int> lHireHeroList)
        {
            Logger.Log(new string[1] { "############ Response Hire Hero!" });
            if (lHireHeroList != null && lHireHeroList.Count > 0)
            {
                int count = lHireHeroList.Count;
                if (!string.IsNullOrEmpty(HireSuccessSoundFxId))
                {
                    SoundFXManager.Instance.PlaySoundFX(HireSuccessSoundFxId, 0f);
                }
                int pHeroId;
                if (iModel == HeroConsts.Hero_Hire_Model.Coin)
                {
                    // A Coin result with more than one id produces no popup, and a hero or hero
                    // data that can't be found is skipped silently.
                    if (count == 1)
                    {
                        pHeroId = lHireHeroList[0];
                        HeroEntity heroEntity = heroDataContainer.Data.GetHeroInfoByID(pHeroId);
                        if (heroEntity != null)
                        {
                            HeroData heroData = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID);
                            if (heroData != null)
                            {
                                PromptPopup.OpenWindow(TextHelper.GetText(1815), TextHelper.GetFormatedText(1850, heroData.Name), TextHelper.GetText(1));
                            }
                        }
                    }
                }
                else
                {
                    if (count == 1)
                    {
                        // A single hired hero always goes to the center card.
                        HireHeroItemPlace ePlace = HireHeroItemPlace.center;
                        pHeroId = lHireHeroList[0];
                        HeroEntity heroEntity = heroDataContainer.Data.GetHeroInfoByID(pHeroId);
                        UpdateHireHeroItem(heroEntity, ePlace);
                        return;
                    }
                    // The first Purple-quality hero found at an index other than 1 is swapped into
                    // index 1 and the search stops. For example, ids [a, b, c] with c Purple
                    // become [a, c, b], so c lands at position 1.
                    for (int i = 0; i < count; i++)
                    {
                        pHeroId = lHireHeroList[i];
                        HeroEntity heroEntity = heroDataContainer.Data.GetHeroInfoByID(pHeroId);
                        HeroQuality quality = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID).Quality;
                        if (quality == HeroQuality.Purple && i != 1)
                        {
                            lHireHeroList[i] = lHireHeroList[1];
                            lHireHeroList[1] = pHeroId;
                            break;
                        }
                    }
                    for (int j = 0; j < count; j++)
                    {
                        pHeroId = lHireHeroList[j];
                        HeroEntity heroEntity = heroDataContainer.Data.GetHeroInfoByID(pHeroId);
                        HireHeroItemPlace ePlace = HireHeroItemPlace.center;
                        // Each list index is cast straight to a place, so index j fills the card
                        // whose place value equals j.
                        ePlace = (HireHeroItemPlace)j;
                        UpdateHireHeroItem(heroEntity, ePlace);
                    }
                }
            }
        }

        private void UpdateHireHeroItem(HeroEntity pEntity, HireHeroItemPlace ePlace)
        {
            // Throws KeyNotFoundException if the place is not one of the three keys added in
            // InitData.
            HeroHireItem heroHireItem = PlaceHireHeroItemMap[ePlace];
            heroHireItem.UpdateUI(pEntity);
        }

        /// <summary>
        /// Called just before each hire request: hides every result card and dims the background to
        /// 30% grey so earlier results disappear while the response is pending.
        /// </summary>
        private void HiddenAllHeroHireItem()
        {
            if (PlaceHireHeroItemMap != null && PlaceHireHeroItemMap.Count > 0)
            {
                Dictionary<HireHeroItemPlace, HeroHireItem>.Enumerator enumerator = PlaceHireHeroItemMap.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Value.gameObject.SetActive(false);
                }
            }
            BackgroundImage.color = new Color(0.3f, 0.3f, 0.3f);
        }

        /// <summary>
        /// Reads the current hero count fresh on each call. With capacity 50 and 48 heroes,
        /// HasRoomFor(1) is true (49 ≤ 50) but HasRoomFor(3) is false (51 &gt; 50).
        /// </summary>
        private bool HasRoomFor(int pAdd)
        {
            int heroCount = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST").Data.GetHeroCount();
            return heroCount + pAdd <= bagCapacity;
        }

        /// <summary>
        /// The gem price is 150 for one hero and 450 for three, compared against the player's
        /// current Gems.
        /// </summary>
        private bool CheckIfPlayerHaveEnoughGemForHiring(bool pHireOne)
        {
            bool result = true;
            int num = 150;
            if (!pHireOne)
            {
                num = 450;
            }
            if (playerDataContainer.Data.Gems < num)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Gems are checked before bag room; either failure stops the card effects and opens a
        /// popup. On success the cards are hidden and a Gold-mode request for 1 hero is posted,
        /// with 0 as its last argument.
        /// </summary>
        public void OnButtonHireOneHeroGetClick()
        {
            if (!CheckIfPlayerHaveEnoughGemForHiring(true))
            {
                StopUIFXs();
                PromptPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1630), TextHelper.GetText(1));
            }
            else if (HasRoomFor(1))
            {
                HiddenAllHeroHireItem();
                NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Gold, 1, 0);
            }
            else
            {
                StopUIFXs();
                PromptPopup.OpenHeroBagIsFullWindow();
            }
        }

        /// <summary>
        /// Same flow as the single hire, but it needs 450 gems and room for 3 heroes, and it
        /// requests 3 heroes.
        /// </summary>
        public void OnButtonHireThreeHeroGetClick()
        {
            if (!CheckIfPlayerHaveEnoughGemForHiring(false))
            {
                StopUIFXs();
                PromptPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(1630), TextHelper.GetText(1));
            }
            else if (HasRoomFor(3))
            {
                HiddenAllHeroHireItem();
                NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Gold, 3, 0);
            }
            else
            {
                StopUIFXs();
                PromptPopup.OpenHeroBagIsFullWindow();
            }
        }

        /// <summary>
        /// The honor price comes from a game data table keyed by how many honor hires were made
        /// today.
        /// </summary>
        private int GetCredCostToRecruit(int pHonorHerosHiredToday)
        {
            return GameData.Instance.HeroHonorLotteryData.GetHireHonorCost(pHonorHerosHiredToday);
        }

        /// <summary>
        /// Honor is checked before bag room. Too little honor only pushes floating text and leaves
        /// card effects running, while a full bag stops the effects and opens the bag-full popup.
        /// </summary>
        public void OnButtonHireHeroByCredGetClick()
        {
            if (playerDataContainer.Data.Honor >= GetCredCostToRecruit(honorHerosHiredToday))
            {
                if (HasRoomFor(1))
                {
                    HiddenAllHeroHireItem();
                    NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Cred, 1, 0);
                }
                else
                {
                    StopUIFXs();
                    PromptPopup.OpenHeroBagIsFullWindow();
                }
            }
            else
            {
                OverScreenText.Push(TextHelper.GetText(166));
            }
        }

        public void OnButtonHireHeroByCoinBoostGetClick()
        {
            Logger.Log(new string[1] { " ### OnButtonHireHeroByCoinBoostGetClick" });
            // Each coin tab button only switches the exchange list; it sends no hire request.
            ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Boost);
        }

        public void OnButtonHireHeroByCoinCommonGetClick()
        {
            Logger.Log(new string[1] { " ### OnButtonHireHeroByCoinCommonGetClick" });
            ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Common);
        }

        public void OnButtonHireHeroByCoinEliteGetClick()
        {
            Logger.Log(new string[1] { " ### OnButtonHireHeroByCoinEliteGetClick" });
            ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Elite);
        }

        public void OnButtonHireHeroByCoinLegendGetClick()
        {
            Logger.Log(new string[1] { " ### OnButtonHireHeroByCoinlegendGetClick" });
            ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Legend);
        }

        /// <summary>
        /// Rebuilds the exchange list for a tab. It stores the tab, trims the item list to the
        /// number of chip entries, then fills each index. Only the selected tab's label is colored
        /// orange (1, 0.4, 0); an unmatched type leaves all four labels white.
        /// </summary>
        private void ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType pType)
        {
            initialCoinTab = pType;
            List<ExchangeChipData> exchangeChipDataByType = GameData.Instance.ExchangeChipData.GetExchangeChipDataByType(pType);
            UIUtil.TrimList(HeroExchangeList, exchangeChipDataByType.Count);
            for (int i = 0; i < exchangeChipDataByType.Count; i++)
            {
                SetHeroExchangeItem(exchangeChipDataByType[i], bagCapacity, shardCount, i, HeroExchangeList, HeroHireUIGrid.gameObject, ObjectHeroHireItemPrefabObject);
            }
            StimulantsLabel.color = Color.white;
            OrdinaryLabel.color = Color.white;
            EliteLabel.color = Color.white;
            LegendaryLabel.color = Color.white;
            Color color = new Color(1f, 0.4f, 0f);
            switch (pType)
            {
                case ExchangeChipDataBag.ExchangeType.Boost:
                    StimulantsLabel.color = color;
                    break;
                case ExchangeChipDataBag.ExchangeType.Common:
                    OrdinaryLabel.color = color;
                    break;
                case ExchangeChipDataBag.ExchangeType.Elite:
                    EliteLabel.color = color;
                    break;
                case ExchangeChipDataBag.ExchangeType.Legend:
                    LegendaryLabel.color = color;
                    break;
            }
            // After the items change, the grid is laid out again and the scroll view is reset so
            // the list starts from its beginning.
            HeroHireUIGrid.Reposition();
            DragPanel.ResetPosition();
        }

        private void SetHeroExchangeItem(ExchangeChipData pHeroExchangeChipData, int pBagCapacity, int pShardCount, int pIndex, List<HeroExchangeItem> pList, GameObject pItemRoot, GameObject pPrefab)
        {
            // Gets the item for this index from UIUtil.GetItem, passing the list, grid root and
            // prefab, and initializes it with the chip data, bag capacity and shard count.
            UIUtil.GetItem(pList, pIndex, pItemRoot, pPrefab).InitItemData(pHeroExchangeChipData, pBagCapacity, pShardCount);
        }

        /// <summary>
        /// Stops the effects on all three result cards; called on every failed hire attempt except
        /// the honor shortfall.
        /// </summary>
        private void StopUIFXs()
        {
            centerHireHeroItem.StopUIFXs();
            leftHireHeroItem.StopUIFXs();
            rightHireHeroItem.StopUIFXs();
        }

        /// <summary>
        /// Removes the same three handlers that SetupDialog added, so no data change or hire
        /// response reaches the destroyed section.
        /// </summary>
        private void OnDestroy()
        {
            playerDataContainer.OnDataChanged -= OnPlayerDataChange;
            playerDataContainerHonorHeros.OnDataChanged -= OnPlayerDataHonorHerosChange;
            NotificationCenter.Instance.RemoveListener<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", ResponseHireHero);
        }
    }
}
