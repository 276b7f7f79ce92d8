// Stand-in for the game server: building, upgrading, cancelling, finishing now, removing and
// moving buildings, tower swaps and walls, collecting from mines, and the shop's resources,
// builders and shields.
using System;
using System.Linq;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.UI;

namespace Server
{
	/// <summary>
	/// Work takes one builder and ends by the clock (MSG_RESP_BUILDCOMPLETE, MSG_RESP_DELBUILDCOMPLETE).
	/// A request flagged to use gems pays in gems what the player lacks of the price and, with
	/// no builder free, frees the one whose work ends first by finishing it; a request with no
	/// flag that the client also sends after its gem prompt (tower swap, walls) pays the lack in
	/// gems too. What cannot be paid gets no answer, as the client has no refusal for it; work
	/// whose level row's Upgrade_Condition is unmet is refused with the money as it is.
	/// </summary>
	public class Buildings
	{
		#region Constants

		/// <summary>
		/// The most builders a player can have (the shop's "n/5").
		/// </summary>
		public const int MAX_WORKERS = 5;

		#endregion

		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Buildings(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_CREATEBUILD>(OnCreateBuild);
			pServer.On<MSG_REQUEST_CANCELBUILD>(OnCancelBuild);
			pServer.On<MSG_REQUEST_SPEEDBUILDING>(OnSpeedBuilding);
			pServer.On<MSG_REQUEST_DELETEBUILDING>(OnDeleteBuilding);
			pServer.On<MSG_REQUEST_MOVEBUILD>(OnMoveBuild);
			pServer.On<MSG_REQUEST_CHANGEBUILDING>(OnChangeBuilding);
			pServer.On<MSG_REQUEST_UPGRADEWALL>(OnUpgradeWall);
			pServer.On<MSG_REQUEST_GAINRESBUILDING>(OnGainResBuilding);
			pServer.On<MSG_REQUEST_FILLSTORAGECREDIT>(OnFillStorageCredit);
			pServer.On<MSG_REQUEST_ADDBUILDINGQUEUE>(OnAddBuildingQueue);
			pServer.On<MSG_REQUEST_BUILDINGSHOPING>(OnBuildingShopping);
			pServer.OnTick(CompleteEndedWork);
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1300: IndexId -1 builds BuildingId at PosX/PosY (level -1 until done), any other
		/// upgrades that building; the price, time and condition are the next level row's. Answer
		/// 1301 with the time, then the money left.
		/// </summary>
		private void OnCreateBuild(UserState pUser, MSG_REQUEST_CREATEBUILD pRequest)
		{
			BuildingState aBuilding = pRequest.IndexId == -1 ? null : pUser.Building(pRequest.IndexId);
			if (pRequest.IndexId != -1 && (aBuilding == null || aBuilding.WorkEnd > 0))
			{
				return;
			}
			GeneralBuildingLevelData aData = aBuilding == null ? state.LevelData(pRequest.BuildingId, 0) : state.LevelData(aBuilding.BuildingId, aBuilding.Level + 1);
			if (aData != null && !state.ConditionMet(pUser, aData))
			{
				server.Money(pUser, GameState.MoneyOf(aData.UpgradeCost.Currency), MoneyType.Gems);
				return;
			}
			if (aData == null || !PayWork(pUser, aData.UpgradeCost, pRequest.QueueCreditFlag == 1))
			{
				return;
			}
			if (aBuilding == null)
			{
				aBuilding = new BuildingState();
				aBuilding.IndexId = pUser.NextIndexId();
				aBuilding.BuildingId = pRequest.BuildingId;
				aBuilding.Level = -1;
				aBuilding.PosX = pRequest.PosX;
				aBuilding.PosY = pRequest.PosY;
				pUser.Buildings.Add(aBuilding);
			}
			aBuilding.WorkEnd = state.Clock + aData.UpgradeTime;

			MSG_RESP_CREATEBUILD aAnswer = MsgFactory.Create<MSG_RESP_CREATEBUILD>();
			aAnswer.IndexId = aBuilding.IndexId;
			aAnswer.BuildingId = aBuilding.BuildingId;
			aAnswer.LevelId = aBuilding.Level;
			aAnswer.NeedTime = aData.UpgradeTime;
			aAnswer.PosX = (ushort)aBuilding.PosX;
			aAnswer.PosY = (ushort)aBuilding.PosY;
			server.Send(pUser, aAnswer);
			server.Money(pUser, GameState.MoneyOf(aData.UpgradeCost.Currency), MoneyType.Gems);
			if (aData.UpgradeTime == 0)
			{
				Complete(pUser, aBuilding);
			}
		}

		/// <summary>
		/// 1305: stops a build, upgrade or removal and pays its price back; a building never
		/// finished goes. Answer 1306 (ErrorCode 1 when nothing runs there), then the money.
		/// </summary>
		private void OnCancelBuild(UserState pUser, MSG_REQUEST_CANCELBUILD pRequest)
		{
			BuildingState aBuilding = pUser.Building(pRequest.IndexId);
			MSG_RESP_CANCELBUILD aAnswer = MsgFactory.Create<MSG_RESP_CANCELBUILD>();
			aAnswer.IndexId = pRequest.IndexId;
			if (aBuilding == null || aBuilding.WorkEnd == 0)
			{
				aAnswer.ErrorCode = 1;
				server.Send(pUser, aAnswer);
				return;
			}
			BuildingUpgradeCost aCost = state.LevelData(aBuilding.BuildingId, aBuilding.Removing ? aBuilding.Level : aBuilding.Level + 1).UpgradeCost;
			state.Give(pUser, aCost.Currency, aCost.Amount, true);
			aBuilding.WorkEnd = 0;
			aBuilding.Removing = false;
			if (aBuilding.Level == -1)
			{
				pUser.Buildings.Remove(aBuilding);
			}
			server.Send(pUser, aAnswer);
			server.Money(pUser, GameState.MoneyOf(aCost.Currency));
		}

		/// <summary>
		/// 1311: finishes the running work now for the gems its time is worth; the completion
		/// message follows, then the gems left.
		/// </summary>
		private void OnSpeedBuilding(UserState pUser, MSG_REQUEST_SPEEDBUILDING pRequest)
		{
			BuildingState aBuilding = pUser.Building(pRequest.IndexId);
			if (aBuilding == null || aBuilding.WorkEnd == 0 || !state.PayGems(pUser, UIUtil.ConvertBuildingTimeToGems((int)(aBuilding.WorkEnd - state.Clock))))
			{
				return;
			}
			Complete(pUser, aBuilding);
			server.Money(pUser, MoneyType.Gems);
		}

		/// <summary>
		/// 1325: removing a building costs its current level's price and takes its time. Answer
		/// 1326 with the time and the money; the building goes when it ends (1327).
		/// </summary>
		private void OnDeleteBuilding(UserState pUser, MSG_REQUEST_DELETEBUILDING pRequest)
		{
			BuildingState aBuilding = pUser.Building(pRequest.IndexId);
			GeneralBuildingLevelData aData = aBuilding == null || aBuilding.WorkEnd > 0 ? null : state.LevelData(aBuilding.BuildingId, aBuilding.Level);
			if (aData == null || !PayWork(pUser, aData.UpgradeCost, pRequest.QueueCreditFlag == 1))
			{
				return;
			}
			aBuilding.Removing = true;
			aBuilding.WorkEnd = state.Clock + aData.UpgradeTime;
			MSG_RESP_DELETEBUILDING aAnswer = MsgFactory.Create<MSG_RESP_DELETEBUILDING>();
			aAnswer.IndexId = aBuilding.IndexId;
			aAnswer.NeedTime = aData.UpgradeTime;
			server.Send(pUser, aAnswer);
			server.Money(pUser, GameState.MoneyOf(aData.UpgradeCost.Currency), MoneyType.Gems);
			if (aData.UpgradeTime == 0)
			{
				Complete(pUser, aBuilding);
			}
		}

		/// <summary>
		/// 1313: the building's new centre tile. Answer 1314.
		/// </summary>
		private void OnMoveBuild(UserState pUser, MSG_REQUEST_MOVEBUILD pRequest)
		{
			BuildingState aBuilding = pUser.Building(pRequest.IndexId);
			if (aBuilding == null)
			{
				return;
			}
			aBuilding.PosX = pRequest.PosX;
			aBuilding.PosY = pRequest.PosY;
			MSG_RESP_MOVEBUILD aAnswer = MsgFactory.Create<MSG_RESP_MOVEBUILD>();
			aAnswer.IndexId = aBuilding.IndexId;
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1321: a tower becomes another kind of tower at the same level, for that kind's price at
		/// that level. Answer 1322, then the money.
		/// </summary>
		private void OnChangeBuilding(UserState pUser, MSG_REQUEST_CHANGEBUILDING pRequest)
		{
			BuildingState aBuilding = pUser.Building(pRequest.InstanceIndexId);
			GeneralBuildingLevelData aData = aBuilding == null || aBuilding.WorkEnd > 0 ? null : state.LevelData(pRequest.BuildingTypeId, aBuilding.Level);
			if (!(aData is TowerBuildingLevelData) || !state.Pay(pUser, aData.UpgradeCost.Currency, aData.UpgradeCost.Amount, true))
			{
				return;
			}
			aBuilding.BuildingId = pRequest.BuildingTypeId;
			MSG_RESP_CHANGEBUILDING aAnswer = MsgFactory.Create<MSG_RESP_CHANGEBUILDING>();
			aAnswer.InstanceIndexId = aBuilding.IndexId;
			aAnswer.BuildingTypeId = aBuilding.BuildingId;
			aAnswer.LevelId = aBuilding.Level;
			server.Send(pUser, aAnswer);
			server.Money(pUser, GameState.MoneyOf(aData.UpgradeCost.Currency), MoneyType.Gems, MoneyType.Might);
		}

		/// <summary>
		/// 1333: a row of walls goes up one level at once, for the sum of their next levels'
		/// prices, each wall whose next level's condition is met. Answer 1334 with the walls
		/// raised, then the money; with none raised, only the money as it is.
		/// </summary>
		private void OnUpgradeWall(UserState pUser, MSG_REQUEST_UPGRADEWALL pRequest)
		{
			BuildingState[] aWalls = pRequest.Data.Take(pRequest.DataLen).Select(i => pUser.Building(i))
				.Where(b => b != null && b.BuildingId == (int)BuildingDataBag.BuildingType.Wall && b.WorkEnd == 0 && state.LevelData(b.BuildingId, b.Level + 1) != null
					&& state.ConditionMet(pUser, state.LevelData(b.BuildingId, b.Level + 1))).ToArray();
			if (aWalls.Length == 0)
			{
				server.Money(pUser, MoneyType.Gold, MoneyType.Gems);
				return;
			}
			BuildingUpgradeCost aCost = state.LevelData(aWalls[0].BuildingId, aWalls[0].Level + 1).UpgradeCost;
			int aPrice = aWalls.Sum(b => state.LevelData(b.BuildingId, b.Level + 1).UpgradeCost.Amount);
			if (!state.Pay(pUser, aCost.Currency, aPrice, true))
			{
				return;
			}
			MSG_RESP_UPGRADEWALL aAnswer = MsgFactory.Create<MSG_RESP_UPGRADEWALL>();
			foreach (BuildingState aWall in aWalls)
			{
				aWall.Level++;
				aAnswer.Data[aAnswer.DataLen++] = (ushort)aWall.IndexId;
			}
			server.Send(pUser, aAnswer);
			server.Money(pUser, GameState.MoneyOf(aCost.Currency), MoneyType.Gems, MoneyType.Might);
		}

		/// <summary>
		/// 1319: a mine's production goes into the vaults as far as they have room. Answer 1320
		/// with what stays in the mine, then the gold or mana.
		/// </summary>
		private void OnGainResBuilding(UserState pUser, MSG_REQUEST_GAINRESBUILDING pRequest)
		{
			BuildingState aMine = pUser.Building(pRequest.IndexId);
			if (aMine == null || !(state.LevelData(aMine.BuildingId, aMine.Level) is MineBuildingLevelData))
			{
				return;
			}
			bool aGold = aMine.BuildingId == (int)BuildingDataBag.BuildingType.GoldMine;
			int aHeld = aGold ? pUser.Gold : pUser.Mana;
			int aRoom = Math.Max(0, state.MaxStorage(pUser, aGold ? BuildingDataBag.BuildingType.GoldVault : BuildingDataBag.BuildingType.ManaVault) - aHeld);
			int aProduced = state.Produced(aMine, state.Clock);
			int aTaken = Math.Min(aProduced, aRoom);
			state.Give(pUser, aGold ? BuildingUpgradeCost.CurrencyType.Gold : BuildingUpgradeCost.CurrencyType.Crystal, aTaken);
			aMine.Storage = aProduced - aTaken;
			aMine.StorageTime = state.Clock;

			MSG_RESP_GAINRESBUILDING aAnswer = MsgFactory.Create<MSG_RESP_GAINRESBUILDING>();
			aAnswer.IndexId = aMine.IndexId;
			aAnswer.Storage = aMine.Storage;
			server.Send(pUser, aAnswer);
			server.Money(pUser, aGold ? MoneyType.Gold : MoneyType.Mana);
		}

		/// <summary>
		/// 1323: buys Value gold (Type 0) or mana (Type 1) for the gems the client priced it at;
		/// the money follows.
		/// </summary>
		private void OnFillStorageCredit(UserState pUser, MSG_REQUEST_FILLSTORAGECREDIT pRequest)
		{
			bool aGold = pRequest.Type == 0;
			int aMax = state.MaxStorage(pUser, aGold ? BuildingDataBag.BuildingType.GoldVault : BuildingDataBag.BuildingType.ManaVault);
			if (pRequest.Value <= 0 || !state.PayGems(pUser, UIUtil.ConvertResourceToGems(pRequest.Value, aMax)))
			{
				return;
			}
			state.Give(pUser, aGold ? BuildingUpgradeCost.CurrencyType.Gold : BuildingUpgradeCost.CurrencyType.Crystal, pRequest.Value);
			server.Money(pUser, MoneyType.Gems, aGold ? MoneyType.Gold : MoneyType.Mana);
		}

		/// <summary>
		/// 1328: one more builder, for 500 gems doubled for each builder past the second (the
		/// shop's price). Answer 1329 with the builders, then the gems.
		/// </summary>
		private void OnAddBuildingQueue(UserState pUser, MSG_REQUEST_ADDBUILDINGQUEUE pRequest)
		{
			if (pUser.Workers >= MAX_WORKERS || !state.PayGems(pUser, (int)(500 * Math.Pow(2, pUser.Workers - 2))))
			{
				return;
			}
			pUser.Workers++;
			MSG_RESP_ADDBUILDINGQUEUE aAnswer = MsgFactory.Create<MSG_RESP_ADDBUILDINGQUEUE>();
			aAnswer.QueueCount = pUser.Workers;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gems);
		}

		/// <summary>
		/// 1331, Type 0: the shield Id of the shop's shield list, its hours added to the
		/// protection for its gems. Answer 1332 with the protection left, then the gems.
		/// </summary>
		private void OnBuildingShopping(UserState pUser, MSG_REQUEST_BUILDINGSHOPING pRequest)
		{
			PurchaseShopDataItem aShield = pRequest.Type != 0 ? null : state.ShopData.getPurchaseShieldShopData().ShopItems.FirstOrDefault(i => i.Id == pRequest.Id);
			if (aShield == null || !state.PayGems(pUser, (int)aShield.Cost))
			{
				return;
			}
			pUser.ProtectEnd = Math.Max(pUser.ProtectEnd, state.Clock) + (long)(aShield.Amount * 3600);
			MSG_RESP_BUILDINGSHOPING aAnswer = MsgFactory.Create<MSG_RESP_BUILDINGSHOPING>();
			aAnswer.ProtectTime = (int)(pUser.ProtectEnd - state.Clock);
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gems);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Pays the price of new work; with no builder free, pGems frees the one whose work ends
		/// first for the gems its time is worth.
		/// </summary>
		private bool PayWork(UserState pUser, BuildingUpgradeCost pCost, bool pGems)
		{
			BuildingState aBusy = null;
			if (pUser.Buildings.Count(b => b.WorkEnd > 0) >= pUser.Workers)
			{
				aBusy = pUser.Buildings.Where(b => b.WorkEnd > 0).OrderBy(b => b.WorkEnd).FirstOrDefault();
				if (aBusy == null || !pGems)
				{
					return false;
				}
			}
			int aBuilderGems = aBusy == null ? 0 : UIUtil.ConvertBuildingTimeToGems((int)(aBusy.WorkEnd - state.Clock));
			if (!state.PayGems(pUser, aBuilderGems))
			{
				return false;
			}
			if (!state.Pay(pUser, pCost.Currency, pCost.Amount, pGems))
			{
				pUser.Gems += aBuilderGems;
				return false;
			}
			if (aBusy != null)
			{
				Complete(pUser, aBusy);
			}
			return true;
		}

		private void CompleteEndedWork(UserState pUser)
		{
			foreach (BuildingState aBuilding in pUser.Buildings.Where(b => b.WorkEnd > 0 && b.WorkEnd <= state.Clock).ToList())
			{
				Complete(pUser, aBuilding);
			}
		}

		/// <summary>
		/// Ends a building's work: a removed building goes (1327); a built or upgraded one goes up
		/// a level (1304, then the might), a mine keeping what it made at the old level.
		/// </summary>
		private void Complete(UserState pUser, BuildingState pBuilding)
		{
			pBuilding.WorkEnd = 0;
			if (pBuilding.Removing)
			{
				pUser.Buildings.Remove(pBuilding);
				MSG_RESP_DELBUILDCOMPLETE aDeleted = MsgFactory.Create<MSG_RESP_DELBUILDCOMPLETE>();
				aDeleted.IndexId = pBuilding.IndexId;
				server.Send(pUser, aDeleted);
				return;
			}
			pBuilding.Storage = state.StoredIn(pUser, pBuilding, state.Clock);
			pBuilding.StorageTime = state.Clock;
			pBuilding.Level++;
			MSG_RESP_BUILDCOMPLETE aComplete = MsgFactory.Create<MSG_RESP_BUILDCOMPLETE>();
			aComplete.IndexId = pBuilding.IndexId;
			server.Send(pUser, aComplete);
			server.Money(pUser, MoneyType.Might);
			server.OnBuildingCompleted(pUser, pBuilding);
		}

		#endregion
	}
}
