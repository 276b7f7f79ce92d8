/*
 * A single shared instance loads every game table from streaming assets and exposes each one as a
 * property. LoadAsynchronous creates a GameObject that survives scene loads and hosts a coroutine.
 * The first Load runs ReadStreamedAssetData, which reads each file in turn through one reused
 * StringBuilder into a new bag and then sets IsLoaded; later calls just wait for IsLoaded, run
 * their callback and destroy their host. ReloadLanguageAsynchronous follows the same pattern for
 * the text table alone. If a read throws, the busy flag stays true and IsLoaded stays false, so
 * any waiting Load coroutine keeps yielding.
 */
using JALVEDOR.Asset;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.Util;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace JALVEDOR.CCMafia.Data
{
	public class GameData
	{
		/// <summary>
		/// Created on first access to Instance; the constructor is private, so this is the only way
		/// to get one.
		/// </summary>
		private static GameData instance;

		/// <summary>
		/// True only while ReadStreamedAssetData is running, so a second full load does not start
		/// while one is already in progress.
		/// </summary>
		private bool isLoadingStreamedAssets = false;

		/// <summary>
		/// Same role as isLoadingStreamedAssets, but for the language-only reload.
		/// </summary>
		private bool isReloadingStreamedAssets = false;

		private GameData()
		{
			IsLoaded = false;
		}

		public bool IsLoaded { get;  private set; }

		/// <summary>
		/// Unlike IsLoaded, this is cleared by every ReloadLanguageAsynchronous call, so each
		/// reload reads the language file again.
		/// </summary>
		private bool isReloaded = false;

		/// <summary>
		/// Reports whether a load is running right now; it turns false again once loading finishes,
		/// at the same moment IsLoaded becomes true.
		/// </summary>
		public bool HasLoadingStarted { get { return isLoadingStreamedAssets; } }

		public static GameData Instance {
			get {
				if (instance == null) {
					instance = new GameData();
				}
				return instance;
			}
		}

		public AchievementDataBag AchievementData { get; protected set; }

		public ArenaRoadDataBag ArenaRoadData { get; protected set; }

		public AttackRatioTable AttackRatio { get; protected set; }

		public BuildingBindHeroDataBag BuildingBindHeroData { get; protected set; }

		public BuildingDataBag BuildingData { get; protected set; }

		public CashRewardDataBag CashRewardData { get; protected set; }

		public CorpsDataBag CorpsData { get; protected set; }

		public DungenDataBag DungenData { get; protected set; }

		public ExchangeChipDataBag ExchangeChipData { get; protected set; }

		public HeroDataBag HeroData { get; protected set; }

		public HeroHonorLotteryDataBag HeroHonorLotteryData { get; protected set; }

		public HeroLevelsDataBag HeroLevelsData { get; protected set; }

		public HeroSkillLevelsDataBag HeroSkillLevelsData { get; protected set; }

		public MagicDataBag MagicData { get; protected set; }

		public NewGuideDataBag NewGuideData { get; protected set; }

		public RacingRewardDataBag RacingRewardData { get; protected set; }

		public ShopDataBag ShopData { get; protected set; }

		public HeroSkillDataBag HeroSkillData { get; protected set; }

		public HeroTalentDataBag HeroTalentData { get; protected set; }

		public SoldierDataBag SoldierData { get; protected set; }

		public TipsDataBag TipsData { get; protected set; }

		public TalentIndexingDataBag TalentIndexingData { get; protected set; }

		public TextDataBag Textdata { get; protected set; }

public AssetPathsDataBag AssetPathsData { get; protected set; }

public SoundFXChannelDataBag soundFXChannelData { get; protected set; }

public DestroyedBuildingBag DestroyedBuildingdata { get; protected set; }

		/* Public Methods ********************************************************* */

		public void LoadAsynchronous(Action pOnLoadedCallback = null)
		{
			// DontDestroyOnLoad keeps the host alive through scene changes so the load is not cut
			// off partway; Load destroys the host when it is done.
			GameObject loaderGameObject = new GameObject("_gameDataLoader");
			GameObject.DontDestroyOnLoad(loaderGameObject);
			MonoBehaviour behaviour = loaderGameObject.AddComponent<CoroutineHost>();

			behaviour.StartCoroutine(Load(behaviour, pOnLoadedCallback));
		}

		private IEnumerator Load(MonoBehaviour pBehaviour, Action pOnLoadedCallback)
		{
			// Only the first caller reads the files. A second LoadAsynchronous made during that
			// read skips to the wait loop, and one made after IsLoaded is set goes straight to the
			// callback.
			if (!IsLoaded && !isLoadingStreamedAssets) {
				isLoadingStreamedAssets = true;
				yield return pBehaviour.StartCoroutine(ReadStreamedAssetData(pBehaviour));
			}
			// Polls once per frame until the reading coroutine sets IsLoaded.
			while (!IsLoaded) {
				yield return null;
			}
			GameObject.Destroy(pBehaviour.gameObject);
			if (pOnLoadedCallback != null) {
				pOnLoadedCallback();
			}
			yield return null;
		}
		
		private WWW GetXmlFileWWW(string pXmlFile)
		{
			// Get complete container path
			string path = null;
			// Builds the path under /GameData/Xmls/ in streaming assets and starts a WWW request
			// for it.
			path = AssetManagerUtils.GetStreamingAssetFilePath("/GameData/Xmls/", pXmlFile);
			return new WWW(path);
		}

		private WWW GetJsonFileWWW(string pJsonFile)
		{
			// Get complete container path
			string path = null;
			path = AssetManagerUtils.GetStreamingAssetFilePath("/GameData/Json/", pJsonFile);
			return new WWW(path);
		}
		

		private IEnumerator ReadStreamedAssetData(MonoBehaviour pBehaviour)
		{
			// One buffer serves every file; each read clears it before appending, so right after
			// each yield it holds only that file's text.
			StringBuilder outputText = new StringBuilder();

			// Each bag is assigned to its property before its file is read, so while loading runs
			// a property can hold a bag that has not been filled yet; the files load one after
			// another, each waiting for the previous one.
			BuildingData = new BuildingDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Building.xml"), outputText));
			BuildingData.LoadFromXML(outputText.ToString());

			AchievementData = new AchievementDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Achievement.xml"), outputText));
			AchievementData.LoadFromXML(outputText.ToString());

			ArenaRoadData = new ArenaRoadDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("ArenaRoad.xml"), outputText));
			ArenaRoadData.LoadFromXML(outputText.ToString());

			AttackRatio = new AttackRatioTable();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("AttackRatio.xml"), outputText));
			AttackRatio.LoadFromXML(outputText.ToString());

			BuildingBindHeroData = new BuildingBindHeroDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("BuildingBindHero.xml"), outputText));
			BuildingBindHeroData.LoadFromXML(outputText.ToString());

			CashRewardData = new CashRewardDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("CashReward.xml"), outputText));
			CashRewardData.LoadFromXML(outputText.ToString());

			CorpsData = new CorpsDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Corps.xml"), outputText));
			CorpsData.LoadFromXML(outputText.ToString());

			DungenData = new DungenDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Dungen.xml"), outputText));
			DungenData.LoadFromXML(outputText.ToString());

			ExchangeChipData = new ExchangeChipDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("ExchangeChip.xml"), outputText));
			ExchangeChipData.LoadFromXML(outputText.ToString());

			HeroData = new HeroDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Hero.xml"), outputText));
			HeroData.LoadFromXML(outputText.ToString());

			HeroHonorLotteryData = new HeroHonorLotteryDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("HeroHonorLottery.xml"), outputText));
			HeroHonorLotteryData.LoadFromXML(outputText.ToString());

			HeroLevelsData = new HeroLevelsDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("HeroLevels.xml"), outputText));
			HeroLevelsData.LoadFromXML(outputText.ToString());

			HeroSkillLevelsData = new HeroSkillLevelsDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("HeroSkillLevels.xml"), outputText));
			HeroSkillLevelsData.LoadFromXML(outputText.ToString());

			MagicData = new MagicDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Magic.xml"), outputText));
			MagicData.LoadFromXML(outputText.ToString());

			NewGuideData = new NewGuideDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("NewGuide.xml"), outputText));
			NewGuideData.LoadFromXML(outputText.ToString());

			RacingRewardData = new RacingRewardDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("RacingReward.xml"), outputText));
			RacingRewardData.LoadFromXML(outputText.ToString());

			ShopData = new ShopDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Shop_config.xml"), outputText));
			ShopData.LoadFromXML(outputText.ToString());

			HeroSkillData = new HeroSkillDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("HeroSkills.xml"), outputText));
			HeroSkillData.LoadFromXML(outputText.ToString());

			HeroTalentData = new HeroTalentDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("HeroTalents.xml"), outputText));
			HeroTalentData.LoadFromXML(outputText.ToString());

			SoldierData = new SoldierDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Soldier.xml"), outputText));
			SoldierData.LoadFromXML(outputText.ToString());

			TipsData = new TipsDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Tips.xml"), outputText));
			TipsData.LoadFromXML(outputText.ToString());

			TalentIndexingData = new TalentIndexingDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("Talent.xml"), outputText));
			TalentIndexingData.LoadFromXML(outputText.ToString());

			// This step is skipped whenever Textdata already holds a table, for example one
			// installed by a language reload; the file name comes from
			// SettingServices.Instance.LanguageXML at the moment this step runs.
			if (Textdata == null) {
				Textdata = new TextDataBag();
				//each time we enter scene, we doesn't load textdata again
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile((SettingServices.Instance.LanguageXML), outputText));
				Textdata.LoadFromXML(outputText.ToString());
			}

			AssetPathsData = new AssetPathsDataBag();
			// The next two tables come from JSON files through the JSON reader and LoadFromJSON;
			// DestroyedBuilding.xml afterwards goes back to the XML path.
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetJsonFile(("AssetPathsData.json"), outputText));
			AssetPathsData.LoadFromJSON(outputText.ToString());

			soundFXChannelData = new SoundFXChannelDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetJsonFile(("SoundFXChannel.json"), outputText));
			soundFXChannelData.LoadFromJSON(outputText.ToString());

			DestroyedBuildingdata = new DestroyedBuildingBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile(("DestroyedBuilding.xml"), outputText));
			DestroyedBuildingdata.LoadFromXML(outputText.ToString());

			// Clearing the busy flag and setting IsLoaded together release every Load coroutine
			// waiting in its loop.
			isLoadingStreamedAssets = false;
			IsLoaded = true;
			yield return null;
		}

		private IEnumerator ReadStreamingAssetXmlFile(string pXmlName, StringBuilder pData)
		{
			WWW www = GetXmlFileWWW(pXmlName);

			// Suspends this coroutine until the download finishes or fails.
			yield return www;

			// The exception is thrown before the buffer is touched, so pData still holds the
			// previous file's text.
			if (!string.IsNullOrEmpty(www.error)) {
				throw new Exception("Could not read the XML file "
					+ www.url + ". " + www.error);
			}
			
			pData.Remove(0, pData.Length);
			// Decodes the downloaded bytes as UTF-8 text.
			pData.Append(Encoding.UTF8.GetString(www.bytes));
			www.Dispose();
			
			yield return null;
		}

		private IEnumerator ReadStreamingAssetJsonFile(string pJsonName, StringBuilder pData)
		{
			// Works the same way as the XML reader, but resolves the file under /GameData/Json/.
			WWW www = GetJsonFileWWW(pJsonName);
			
			yield return www;
			
			if (!string.IsNullOrEmpty(www.error)) {
				throw new Exception("Could not read the Json file "
					+ www.url + ". " + www.error);
			}
			
			pData.Remove(0, pData.Length);
			pData.Append(Encoding.UTF8.GetString(www.bytes));
			www.Dispose();
			
			yield return null;
		}

public void ReloadLanguageAsynchronous(Action pOnLoadedCallback = null)
		{
			// Both flags are reset on every call, so a call made while a reload is still running
			// starts another read instead of waiting on the first; each read assigns Textdata when
			// it finishes.
			isReloadingStreamedAssets = false;
			isReloaded = false;
			GameObject loaderGameObject = new GameObject("_languageDataLoader");
			GameObject.DontDestroyOnLoad(loaderGameObject);
			MonoBehaviour behaviour = loaderGameObject.AddComponent<CoroutineHost>();
			behaviour.StartCoroutine(ReloadLanguage(behaviour, pOnLoadedCallback));
		}

		private IEnumerator ReloadLanguage(MonoBehaviour pBehaviour, Action pOnLoadedCallback)
		{
			if (!isReloaded && !isReloadingStreamedAssets) {
				isReloadingStreamedAssets = true;
				yield return pBehaviour.StartCoroutine(ReadLanguageStreamedAssetData(pBehaviour));
			}
			// Polls each frame until ReadLanguageStreamedAssetData sets isReloaded.
			while (!isReloaded) {
				yield return null;
			}
			GameObject.Destroy(pBehaviour.gameObject);
			if (pOnLoadedCallback != null) {
				pOnLoadedCallback();
			}
			yield return null;
		}

		
		private IEnumerator ReadLanguageStreamedAssetData(MonoBehaviour pBehaviour)
		{
			StringBuilder outputText = new StringBuilder();

			// Parses into a new bag and swaps it in only when parsing is complete, so readers of
			// Textdata keep seeing the old table until then.
			TextDataBag newTextdata = new TextDataBag();
			yield return pBehaviour.StartCoroutine(ReadStreamingAssetXmlFile((SettingServices.Instance.LanguageXML), outputText));
			newTextdata.LoadFromXML(outputText.ToString());

			Textdata = newTextdata;

			isReloadingStreamedAssets = false;
			// Releases the wait loop in ReloadLanguage.
			isReloaded = true;
			yield return null;
		}


	}
}
