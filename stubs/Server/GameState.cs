// Stand-in for the game's servers: the game server's memory of all users, the open sessions and
// its clock, the game's own data tables (src/StreamingAssets/GameData/Xmls, read by the game's own
// parsers) and the rules computed from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using JALVEDOR.CCMafia.Config;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.UI;

namespace Server
{
	/// <summary>
	/// Users by id; a user signing in for the first time gets the starter base.
	/// </summary>
	public class GameState
	{
		#region Constants

		/// <summary>
		/// The base grid's side in tiles, as the client's Grid has it.
		/// </summary>
		public const int GRID_SIZE = 84;

		public const int DAY = 24 * 60 * 60;

		/// <summary>
		/// The starter base's buildings, in the order they are laid out from the left: the row is
		/// centred on the town hall, barrack, gold mine and gold vault, and the mana vault, which
		/// stores the starter mana, stands at its right end.
		/// </summary>
		private static readonly BuildingDataBag.BuildingType[] STARTER_BUILDINGS =
		{
			BuildingDataBag.BuildingType.TownHall,
			BuildingDataBag.BuildingType.Barrack,
			BuildingDataBag.BuildingType.GoldMine,
			BuildingDataBag.BuildingType.GoldVault,
			BuildingDataBag.BuildingType.ManaVault,
		};

		public const int STARTER_GOLD = 1000;
		public const int STARTER_MANA = 1000;
		public const int STARTER_GEMS = 100;
		public const int STARTER_WORKERS = 2;

		/// <summary>
		/// The tutorial battle's mission id (the client's MissionBattleGameContext(0)).
		/// </summary>
		public const int TUTORIAL_MISSION = 0;

		/// <summary>
		/// Generated users' ids count up from here, far above the platform's.
		/// </summary>
		private const long GENERATED_USER_IDS = 1000000000;

		#endregion

		#region Variables

		public readonly BuildingDataBag BuildingData = new BuildingDataBag();
		public readonly DungenDataBag DungenData = new DungenDataBag();
		public readonly SoldierDataBag SoldierData = new SoldierDataBag();
		public readonly MagicDataBag MagicData = new MagicDataBag();
		public readonly HeroDataBag HeroData = new HeroDataBag();
		public readonly HeroLevelsDataBag HeroLevelsData = new HeroLevelsDataBag();
		public readonly HeroHonorLotteryDataBag HeroHonorLotteryData = new HeroHonorLotteryDataBag();
		public readonly ExchangeChipDataBag ExchangeChipData = new ExchangeChipDataBag();
		public readonly TalentIndexingDataBag TalentData = new TalentIndexingDataBag();
		public readonly ShopDataBag ShopData = new ShopDataBag();
		public readonly CashRewardDataBag CashRewardData = new CashRewardDataBag();
		public readonly AchievementDataBag AchievementData = new AchievementDataBag();
		public readonly ArenaRoadDataBag ArenaRoadData = new ArenaRoadDataBag();
		/// <summary>
		/// Each mission's defending base, by mission id: the building rows Dungen.xml holds in
		/// a mission (BuildingID, Level, PosX, PosY, Storage, as the client's mission editor
		/// writes them), numbered from 1 in their order; the tutorial battle's base is the starter
		/// base.
		/// </summary>
		public readonly Dictionary<int, List<BuildingState>> MissionBases = new Dictionary<int, List<BuildingState>>();
		public readonly Dictionary<long, UserState> Users = new Dictionary<long, UserState>();
		/// <summary>
		/// The world chat, oldest first.
		/// </summary>
		public readonly List<MSG_RESP_GETWORLDCHAT_TEMP> WorldChat = new List<MSG_RESP_GETWORLDCHAT_TEMP>();
		public readonly Random Random = new Random();

		/// <summary>
		/// The session key the login server accepted for each user, which the game login must
		/// repeat.
		/// </summary>
		private readonly Dictionary<long, string> sessionKeys = new Dictionary<long, string>();
		private readonly Dictionary<long, Session> sessions = new Dictionary<long, Session>();
		private uint lastReportId;
		private long lastGeneratedUserId = GENERATED_USER_IDS;

		#endregion

		#region Properties

		/// <summary>
		/// The game server's time in whole seconds since 1970 (UTC): real time when the state is
		/// made, then moved on by Advance.
		/// </summary>
		public long Clock { get; private set; }

		public long Day
		{
			get { return Clock / DAY; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the tables from pTableFolder.
		/// </summary>
		public GameState(string pTableFolder)
		{
			Clock = Now();
			Func<string, string> aTable = (string pName) => File.ReadAllText(Path.Combine(pTableFolder, pName));
			BuildingData.LoadFromXML(aTable("Building.xml"));
			DungenData.LoadFromXML(aTable("Dungen.xml"));
			LoadMissionBases(aTable("Dungen.xml"));
			MissionBases[TUTORIAL_MISSION] = CreateUser(TUTORIAL_MISSION).Buildings;
			SoldierData.LoadFromXML(aTable("Soldier.xml"));
			MagicData.LoadFromXML(aTable("Magic.xml"));
			HeroData.LoadFromXML(aTable("Hero.xml"));
			HeroLevelsData.LoadFromXML(aTable("HeroLevels.xml"));
			HeroHonorLotteryData.LoadFromXML(aTable("HeroHonorLottery.xml"));
			ExchangeChipData.LoadFromXML(aTable("ExchangeChip.xml"));
			TalentData.LoadFromXML(aTable("Talent.xml"));
			ShopData.LoadFromXML(aTable("Shop_config.xml"));
			CashRewardData.LoadFromXML(aTable("CashReward.xml"));
			AchievementData.LoadFromXML(aTable("Achievement.xml"));
			ArenaRoadData.LoadFromXML(aTable("ArenaRoad.xml"));
		}

		/// <summary>
		/// Real time: whole seconds since 1970 (UTC).
		/// </summary>
		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// Moves the game server's clock on by pSeconds.
		/// </summary>
		public void Advance(long pSeconds)
		{
			Clock += pSeconds;
		}

		public uint NextReportId()
		{
			return ++lastReportId;
		}

		public void OpenSession(long pUserId, string pSessionKey)
		{
			sessionKeys[pUserId] = pSessionKey;
		}

		public bool IsSessionOpen(long pUserId, string pSessionKey)
		{
			string aKey;
			return sessionKeys.TryGetValue(pUserId, out aKey) && aKey == pSessionKey;
		}

		/// <summary>
		/// Notes pSession as the connection pushes to pUserId go to.
		/// </summary>
		public void SignIn(long pUserId, Session pSession)
		{
			sessions[pUserId] = pSession;
		}

		/// <summary>
		/// The user's open game connection, or null while offline.
		/// </summary>
		public Session SessionOf(long pUserId)
		{
			Session aSession;
			return sessions.TryGetValue(pUserId, out aSession) && !aSession.Closed ? aSession : null;
		}

		/// <summary>
		/// The user, made with the starter base if new.
		/// </summary>
		public UserState GetOrCreateUser(long pUserId)
		{
			UserState aUser;
			if (!Users.TryGetValue(pUserId, out aUser))
			{
				aUser = CreateUser(pUserId);
				Users[pUserId] = aUser;
			}
			return aUser;
		}

		/// <summary>
		/// A new user with the starter base, an id no sign-in uses and a name of its own.
		/// </summary>
		public UserState GenerateUser()
		{
			UserState aUser = GetOrCreateUser(++lastGeneratedUserId);
			aUser.Name = "Rival " + (lastGeneratedUserId - GENERATED_USER_IDS);
			return aUser;
		}

		#endregion

		#region Rules

		/// <summary>
		/// The level row of a building (levels from 0), or null when the table has none.
		/// </summary>
		public GeneralBuildingLevelData LevelData(int pBuildingId, int pLevel)
		{
			if (!BuildingData.GetBuildingIds().Contains(pBuildingId) || pLevel < 0 || pLevel >= BuildingData.GetBuildingLevelCount(pBuildingId))
			{
				return null;
			}
			return BuildingData.GetBuildingLevelData(pBuildingId, pLevel);
		}

		/// <summary>
		/// Whether the user meets a level row's Upgrade_Condition: a building of its kind at its
		/// level or above (as the client's UIUtil.CheckBuildingUpgradeConditions reads it).
		/// </summary>
		public bool ConditionMet(UserState pUser, GeneralBuildingLevelData pData)
		{
			BuildingUpgradeCondition aCondition = pData.UpgradeCondition;
			return aCondition == null || pUser.Buildings.Any(b => b.BuildingId == aCondition.BuildingId && b.Level >= aCondition.BuildingLevel);
		}

		/// <summary>
		/// What the user's built vaults of pVaultType hold at most.
		/// </summary>
		public int MaxStorage(UserState pUser, BuildingDataBag.BuildingType pVaultType)
		{
			int aTotal = 0;
			foreach (BuildingState aBuilding in pUser.Buildings)
			{
				StorageBuildingLevelData aData = aBuilding.BuildingId == (int)pVaultType ? LevelData(aBuilding.BuildingId, aBuilding.Level) as StorageBuildingLevelData : null;
				aTotal += aData == null ? 0 : aData.StorageAmount;
			}
			return aTotal;
		}

		/// <summary>
		/// What a built mine holds at pNow: its productivity per hour since StorageTime, up to its
		/// storage (as the client's PlayerResourceFactoryBuildingEntity counts it).
		/// </summary>
		public int Produced(BuildingState pMine, long pNow)
		{
			MineBuildingLevelData aData = LevelData(pMine.BuildingId, pMine.Level) as MineBuildingLevelData;
			if (aData == null)
			{
				return pMine.Storage;
			}
			return (int)Math.Min(aData.StorageAmount, pMine.Storage + (long)aData.Productivity * (pNow - pMine.StorageTime) / 3600);
		}

		/// <summary>
		/// The Storage a building is sent with: a mine's production, a vault's share of the user's
		/// gold or mana (filling the vaults in order), a hero base's hero.
		/// </summary>
		public int StoredIn(UserState pUser, BuildingState pBuilding, long pNow)
		{
			switch ((BuildingDataBag.BuildingType)pBuilding.BuildingId)
			{
				case BuildingDataBag.BuildingType.GoldMine:
				case BuildingDataBag.BuildingType.ManaMine:
					return Produced(pBuilding, pNow);
				case BuildingDataBag.BuildingType.HeroBase:
					return pBuilding.Storage;
				case BuildingDataBag.BuildingType.GoldVault:
				case BuildingDataBag.BuildingType.ManaVault:
					int aLeft = pBuilding.BuildingId == (int)BuildingDataBag.BuildingType.GoldVault ? pUser.Gold : pUser.Mana;
					foreach (BuildingState aVault in pUser.Buildings)
					{
						StorageBuildingLevelData aData = aVault.BuildingId == pBuilding.BuildingId ? LevelData(aVault.BuildingId, aVault.Level) as StorageBuildingLevelData : null;
						if (aData == null)
						{
							continue;
						}
						int aIn = Math.Min(aLeft, aData.StorageAmount);
						if (aVault == pBuilding)
						{
							return aIn;
						}
						aLeft -= aIn;
					}
					return 0;
			}
			return 0;
		}

		/// <summary>
		/// The user's might: the fighting power of the built buildings and of the trained soldiers
		/// at their levels.
		/// </summary>
		public uint Might(UserState pUser)
		{
			long aMight = 0;
			foreach (BuildingState aBuilding in pUser.Buildings)
			{
				DefendableBuildingLevelData aData = LevelData(aBuilding.BuildingId, aBuilding.Level) as DefendableBuildingLevelData;
				aMight += aData == null ? 0 : aData.Defense.FightingPower;
				foreach (KeyValuePair<int, int> aSoldiers in aBuilding.Soldiers)
				{
					aMight += (long)SoldierLevelData(pUser, aSoldiers.Key).FightingPower * aSoldiers.Value;
				}
			}
			return (uint)aMight;
		}

		public SoldierLevelData SoldierLevelData(UserState pUser, int pSoldierId)
		{
			int aLevel;
			pUser.SoldierLevels.TryGetValue(pSoldierId, out aLevel);
			return SoldierData.GetSoldierLevelData(pSoldierId, aLevel);
		}

		/// <summary>
		/// A hero's level from its experience, as the client's HeroManager.GetHeroLevel counts it.
		/// </summary>
		public int HeroLevel(HeroState pHero)
		{
			int aLevel = 1;
			for (int i = 1; i < HeroLevelsData.GetHeroLevelsCount(); i++)
			{
				if (pHero.Exp >= HeroLevelsData.GetHeroLevelsData(i).Exp)
				{
					aLevel += 1;
				}
			}
			return Math.Min(HeroData.GetHeroData(pHero.HeroId).MaxLvl, aLevel);
		}

		/// <summary>
		/// Seconds a fallen hero stays down, as the client's PlayerBaseHeroBaseManager counts them:
		/// level times 10 (15 from level 40), less the altars' best resurrection percentage.
		/// </summary>
		public long DeathTime(UserState pUser, HeroState pHero)
		{
			int aResurrection = 0;
			foreach (BuildingState aBuilding in pUser.Buildings)
			{
				HeroAltarBuildingLevelData aData = LevelData(aBuilding.BuildingId, aBuilding.Level) as HeroAltarBuildingLevelData;
				aResurrection = aData == null ? aResurrection : Math.Max(aResurrection, aData.Resurrection);
			}
			int aLevel = HeroLevel(pHero);
			return (long)(aLevel * (aLevel < 40 ? 10 : 15) * (1.0f - aResurrection / 100.0f));
		}

		/// <summary>
		/// A new hero of type pHeroId for the user, with a talent rolled for its quality.
		/// </summary>
		public HeroState AddHero(UserState pUser, int pHeroId)
		{
			HeroState aHero = new HeroState();
			aHero.IndexId = pUser.NextHeroIndexId();
			aHero.HeroId = pHeroId;
			aHero.TalentId = RollTalent(pHeroId);
			pUser.Heroes.Add(aHero);
			return aHero;
		}

		/// <summary>
		/// A talent id of Talent.xml, drawn by the talents' chances for the hero's quality (all
		/// alike when none has a chance).
		/// </summary>
		public int RollTalent(int pHeroId)
		{
			HeroQuality aQuality = HeroData.GetHeroData(pHeroId).Quality;
			return Draw(TalentData.TalentData, t => aQuality == HeroQuality.Green ? t.ChanceGreen : aQuality == HeroQuality.Blue ? t.ChanceBlue : t.ChancePurple).Id;
		}

		/// <summary>
		/// One of pItems at random, each as likely as its weight (all alike when no weight is
		/// positive).
		/// </summary>
		public T Draw<T>(IList<T> pItems, Func<T, int> pWeight)
		{
			int aTotal = 0;
			foreach (T aItem in pItems)
			{
				aTotal += Math.Max(0, pWeight(aItem));
			}
			if (aTotal == 0)
			{
				return pItems[Random.Next(pItems.Count)];
			}
			int aPick = Random.Next(aTotal);
			foreach (T aItem in pItems)
			{
				aPick -= Math.Max(0, pWeight(aItem));
				if (aPick < 0)
				{
					return aItem;
				}
			}
			return pItems[pItems.Count - 1];
		}

		/// <summary>
		/// Takes pAmount of a currency; with pGems, what the user lacks of gold or mana is paid in
		/// gems at the client's price. False, with nothing taken, when it cannot be paid.
		/// </summary>
		public bool Pay(UserState pUser, BuildingUpgradeCost.CurrencyType pCurrency, int pAmount, bool pGems)
		{
			if (pCurrency == BuildingUpgradeCost.CurrencyType.Point)
			{
				return PayGems(pUser, pAmount);
			}
			if (pCurrency == BuildingUpgradeCost.CurrencyType.None || pAmount <= 0)
			{
				return true;
			}
			bool aGold = pCurrency == BuildingUpgradeCost.CurrencyType.Gold;
			int aHeld = aGold ? pUser.Gold : pUser.Mana;
			if (aHeld < pAmount)
			{
				BuildingDataBag.BuildingType aVault = aGold ? BuildingDataBag.BuildingType.GoldVault : BuildingDataBag.BuildingType.ManaVault;
				if (!pGems || !PayGems(pUser, UIUtil.ConvertResourceToGems(pAmount - aHeld, MaxStorage(pUser, aVault))))
				{
					return false;
				}
				pAmount = aHeld;
			}
			if (aGold)
			{
				pUser.Gold -= pAmount;
			}
			else
			{
				pUser.Mana -= pAmount;
			}
			return true;
		}

		public bool PayGems(UserState pUser, int pGems)
		{
			if (pUser.Gems < pGems)
			{
				return false;
			}
			pUser.Gems -= pGems;
			return true;
		}

		/// <summary>
		/// Adds gold, mana or gems; gold and mana only up to what the user's vaults hold (what is
		/// already above stays) unless pBack, a price paid back.
		/// </summary>
		public void Give(UserState pUser, BuildingUpgradeCost.CurrencyType pCurrency, int pAmount, bool pBack = false)
		{
			if (pCurrency == BuildingUpgradeCost.CurrencyType.Gold)
			{
				pUser.Gold = pBack ? pUser.Gold + pAmount : Math.Max(pUser.Gold, Math.Min(pUser.Gold + pAmount, MaxStorage(pUser, BuildingDataBag.BuildingType.GoldVault)));
			}
			else if (pCurrency == BuildingUpgradeCost.CurrencyType.Crystal)
			{
				pUser.Mana = pBack ? pUser.Mana + pAmount : Math.Max(pUser.Mana, Math.Min(pUser.Mana + pAmount, MaxStorage(pUser, BuildingDataBag.BuildingType.ManaVault)));
			}
			else if (pCurrency == BuildingUpgradeCost.CurrencyType.Point)
			{
				pUser.Gems += pAmount;
			}
		}

		/// <summary>
		/// The money type of MSG_RESP_UPDATE_MONEY that shows a currency.
		/// </summary>
		public static MoneyType MoneyOf(BuildingUpgradeCost.CurrencyType pCurrency)
		{
			return pCurrency == BuildingUpgradeCost.CurrencyType.Gold ? MoneyType.Gold
				: pCurrency == BuildingUpgradeCost.CurrencyType.Crystal ? MoneyType.Mana : MoneyType.Gems;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A new user: starter resources, a full mission count, the tutorial not started, and the
		/// starter buildings finished at their first level, side by side in a row across the middle
		/// of the grid.
		/// </summary>
		private UserState CreateUser(long pUserId)
		{
			UserState aUser = new UserState();
			aUser.UserId = pUserId;
			aUser.Gold = STARTER_GOLD;
			aUser.Mana = STARTER_MANA;
			aUser.Gems = STARTER_GEMS;
			aUser.Workers = STARTER_WORKERS;
			aUser.MissionCount = DungenData.DungenNum;

			int aRowWidth = 0;
			foreach (BuildingDataBag.BuildingType aType in STARTER_BUILDINGS.Take(STARTER_BUILDINGS.Length - 1))
			{
				aRowWidth += Footprint(BuildingData.GetBaseBuildingDataById((int)aType)) + 1;
			}
			int aLeft = (GRID_SIZE - aRowWidth) / 2;
			foreach (BuildingDataBag.BuildingType aType in STARTER_BUILDINGS)
			{
				BaseBuildingData aData = BuildingData.GetBaseBuildingDataById((int)aType);
				int aTop = (GRID_SIZE - Footprint(aData)) / 2;

				BuildingState aBuilding = new BuildingState();
				aBuilding.IndexId = aUser.NextIndexId();
				aBuilding.BuildingId = aData.ID;
				aBuilding.PosX = aLeft + aData.Lattice2;
				aBuilding.PosY = aTop + aData.Lattice2;
				aBuilding.StorageTime = Clock;
				aUser.Buildings.Add(aBuilding);
				aLeft += Footprint(aData) + 1;
			}
			return aUser;
		}

		private void LoadMissionBases(string pXml)
		{
			XmlDocument aDocument = new XmlDocument();
			aDocument.LoadXml(pXml);
			foreach (XmlElement aMission in aDocument.SelectNodes("/*/*[starts-with(name(), 'Ectype')]/*[starts-with(name(), 'List')]"))
			{
				List<BuildingState> aBase = new List<BuildingState>();
				foreach (XmlElement aRow in aMission.SelectNodes("*[starts-with(name(), 'List')]"))
				{
					BuildingState aBuilding = new BuildingState();
					aBuilding.IndexId = aBase.Count + 1;
					aBuilding.BuildingId = XmlHelper.ReadIntegerAttribute(aRow, "BuildingID");
					aBuilding.Level = XmlHelper.ReadIntegerAttribute(aRow, "Level") - 1;
					aBuilding.PosX = XmlHelper.ReadIntegerAttribute(aRow, "PosX");
					aBuilding.PosY = XmlHelper.ReadIntegerAttribute(aRow, "PosY");
					aBuilding.Storage = XmlHelper.ReadIntegerAttribute(aRow, "Storage", 0);
					aBase.Add(aBuilding);
				}
				MissionBases[XmlHelper.ReadIntegerAttribute(aMission, "ID")] = aBase;
			}
		}

		/// <summary>
		/// A building's side in tiles, as the client's BuildingEntity computes it.
		/// </summary>
		private static int Footprint(BaseBuildingData pData)
		{
			return pData.Lattice2 * 2 + pData.Lattice1;
		}

		#endregion
	}
}
