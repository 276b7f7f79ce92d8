// Stand-in for the game server: training, cancelling, finishing now and dismissing soldiers in
// the barracks, and soldier upgrades in the training centre.
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.UI;

namespace Server
{
	/// <summary>
	/// A barrack trains its queue one unit after another, each taking its level's BuildTime and
	/// costing its BuildCrystal in mana; every unit done is pushed (MSG_RESP_SOLDIERCOMPLETE). An
	/// upgrade costs the soldier's current level's UpgradeMoney in gold and takes its UpgradeTime.
	/// </summary>
	public class Army
	{
		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Army(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_CREATESOLDIER>(OnCreateSoldier);
			pServer.On<MSG_REQUEST_CANCELSOLDIER>(OnCancelSoldier);
			pServer.On<MSG_REQUEST_SPEEDSOLDIER>(OnSpeedSoldier);
			pServer.On<MSG_REQUEST_DELETESOLDIER>(OnDeleteSoldier);
			pServer.On<MSG_REQUEST_UPGRADESOLDIER>(OnUpgradeSoldier);
			pServer.On<MSG_REQUEST_SPEEDUPGRADESOLDIER>(OnSpeedUpgradeSoldier);
			pServer.OnTick(CompleteEndedTraining);
			pServer.OnInitOver(SendTrainingQueues);
		}

		/// <summary>
		/// Takes one trained soldier of the kind out of the barrack; false when there is none.
		/// </summary>
		public static bool Remove(BuildingState pBarrack, int pSoldierId)
		{
			int aNum;
			if (!pBarrack.Soldiers.TryGetValue(pSoldierId, out aNum))
			{
				return false;
			}
			if (aNum <= 1)
			{
				pBarrack.Soldiers.Remove(pSoldierId);
			}
			else
			{
				pBarrack.Soldiers[pSoldierId] = aNum - 1;
			}
			return true;
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1403: SoldierNum soldiers join the barrack's queue (with those of their kind already
		/// waiting); CreditFlag 1 pays the mana lacking in gems. Answer 1404 with their time, then
		/// the money; past the barrack's troop space, refused with the queue (1409) and the mana
		/// as they are.
		/// </summary>
		private void OnCreateSoldier(UserState pUser, MSG_REQUEST_CREATESOLDIER pRequest)
		{
			BuildingState aBarrack = Barrack(pUser, pRequest.BuildingIndexId);
			SoldierData aSoldier = state.SoldierData.GetSoldierData(pRequest.SoldierId);
			if (aBarrack == null || pRequest.SoldierNum <= 0 || aSoldier == null)
			{
				return;
			}
			if (Space(aBarrack) + aSoldier.Space * pRequest.SoldierNum > ((BarrackBuildingLevelData)state.LevelData(aBarrack.BuildingId, aBarrack.Level)).SoldiersTotalNumber)
			{
				SendTrainingQueue(pUser, aBarrack);
				server.Money(pUser, MoneyType.Mana);
				return;
			}
			SoldierLevelData aData = state.SoldierLevelData(pUser, pRequest.SoldierId);
			if (!state.Pay(pUser, BuildingUpgradeCost.CurrencyType.Crystal, aData.BuildCrystal * pRequest.SoldierNum, pRequest.CreditFlag == 1))
			{
				return;
			}
			if (aBarrack.Training.Count == 0)
			{
				aBarrack.TrainingStart = state.Clock;
			}
			SoldierGroup aGroup = aBarrack.Training.Find(g => g.SoldierId == pRequest.SoldierId);
			if (aGroup == null)
			{
				aGroup = new SoldierGroup { SoldierId = pRequest.SoldierId };
				aBarrack.Training.Add(aGroup);
			}
			aGroup.Num += pRequest.SoldierNum;

			MSG_RESP_CREATESOLDIER aAnswer = MsgFactory.Create<MSG_RESP_CREATESOLDIER>();
			aAnswer.BuildingIndexId = aBarrack.IndexId;
			aAnswer.SoldierId = pRequest.SoldierId;
			aAnswer.SoldierNum = pRequest.SoldierNum;
			aAnswer.NeedTime = aData.BuildTime * pRequest.SoldierNum;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Mana, MoneyType.Gems);
		}

		/// <summary>
		/// 1405: one waiting soldier of the kind leaves the queue and its mana comes back (when it
		/// was the one in training, the next starts now). Answer 1406 with the kind's time left,
		/// then the mana.
		/// </summary>
		private void OnCancelSoldier(UserState pUser, MSG_REQUEST_CANCELSOLDIER pRequest)
		{
			BuildingState aBarrack = Barrack(pUser, pRequest.BuildingIndexId);
			SoldierGroup aGroup = aBarrack == null ? null : aBarrack.Training.Find(g => g.SoldierId == pRequest.SoldierId);
			if (aGroup == null)
			{
				return;
			}
			SoldierLevelData aData = state.SoldierLevelData(pUser, pRequest.SoldierId);
			state.Give(pUser, BuildingUpgradeCost.CurrencyType.Crystal, aData.BuildCrystal, true);
			if (--aGroup.Num == 0)
			{
				if (aBarrack.Training.IndexOf(aGroup) == 0)
				{
					aBarrack.TrainingStart = state.Clock;
				}
				aBarrack.Training.Remove(aGroup);
			}
			MSG_RESP_CANCELSOLDIER aAnswer = MsgFactory.Create<MSG_RESP_CANCELSOLDIER>();
			aAnswer.BuildingIndexId = aBarrack.IndexId;
			aAnswer.SoldierId = pRequest.SoldierId;
			aAnswer.NeedTime = aData.BuildTime * aGroup.Num;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Mana);
		}

		/// <summary>
		/// 1414: the barrack's whole queue is trained now for the gems its time is worth. Answer
		/// 1401 Type 1 with the soldiers done, then the money.
		/// </summary>
		private void OnSpeedSoldier(UserState pUser, MSG_REQUEST_SPEEDSOLDIER pRequest)
		{
			BuildingState aBarrack = Barrack(pUser, pRequest.BuildingIndexId);
			if (aBarrack == null || aBarrack.Training.Count == 0 || !state.PayGems(pUser, UIUtil.ConvertSoldierTimeToGems((int)aBarrack.Training.Sum(g => NeedTime(pUser, aBarrack, g)))))
			{
				return;
			}
			Dictionary<int, int> aDone = new Dictionary<int, int>();
			foreach (SoldierGroup aGroup in aBarrack.Training)
			{
				aDone[aGroup.SoldierId] = aGroup.Num;
				Add(aBarrack, aGroup.SoldierId, aGroup.Num);
			}
			aBarrack.Training.Clear();
			server.Send(pUser, BaseMessages.SoldierInfo(pUser, aBarrack.IndexId, 1, aDone));
			server.Money(pUser, MoneyType.Gems, MoneyType.Might);
		}

		/// <summary>
		/// 1416: one trained soldier leaves the barrack. Answer 1417, then the might.
		/// </summary>
		private void OnDeleteSoldier(UserState pUser, MSG_REQUEST_DELETESOLDIER pRequest)
		{
			BuildingState aBarrack = Barrack(pUser, pRequest.BuildingIndexId);
			if (aBarrack == null || !Remove(aBarrack, pRequest.SoldierId))
			{
				return;
			}
			MSG_RESP_DELETESOLDIER aAnswer = MsgFactory.Create<MSG_RESP_DELETESOLDIER>();
			aAnswer.BuildingIndexId = aBarrack.IndexId;
			aAnswer.SoldierId = pRequest.SoldierId;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Might);
		}

		/// <summary>
		/// 1411: one soldier kind at a time goes up a level; the gold lacking is paid in gems, as
		/// the client sends the same request after its gem prompt. Answer 1412 with the time, then
		/// the money.
		/// </summary>
		private void OnUpgradeSoldier(UserState pUser, MSG_REQUEST_UPGRADESOLDIER pRequest)
		{
			SoldierData aSoldier = state.SoldierData.GetSoldierData(pRequest.SoldierId);
			int aLevel;
			pUser.SoldierLevels.TryGetValue(pRequest.SoldierId, out aLevel);
			if (pUser.UpgradingSoldierId != -1 || aSoldier == null || aLevel + 1 >= aSoldier.LevelData.Length)
			{
				return;
			}
			SoldierLevelData aData = aSoldier.LevelData[aLevel];
			if (!state.Pay(pUser, BuildingUpgradeCost.CurrencyType.Gold, aData.UpgradeMoney, true))
			{
				return;
			}
			pUser.UpgradingSoldierId = pRequest.SoldierId;
			pUser.SoldierUpgradeEnd = state.Clock + aData.UpgradeTime;
			MSG_RESP_UPGRADESOLDIER aAnswer = MsgFactory.Create<MSG_RESP_UPGRADESOLDIER>();
			aAnswer.SoldierId = pRequest.SoldierId;
			aAnswer.NeedTime = aData.UpgradeTime;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gold, MoneyType.Gems);
			CompleteEndedTraining(pUser);
		}

		/// <summary>
		/// 1415: the running soldier upgrade ends now for the gems its time is worth; 1413
		/// follows, then the gems.
		/// </summary>
		private void OnSpeedUpgradeSoldier(UserState pUser, MSG_REQUEST_SPEEDUPGRADESOLDIER pRequest)
		{
			if (pUser.UpgradingSoldierId == -1 || !state.PayGems(pUser, UIUtil.ConvertSoldierTimeToGems((int)(pUser.SoldierUpgradeEnd - state.Clock))))
			{
				return;
			}
			pUser.SoldierUpgradeEnd = state.Clock;
			CompleteEndedTraining(pUser);
			server.Money(pUser, MoneyType.Gems);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Each barrack's queue that holds soldiers (1409).
		/// </summary>
		private void SendTrainingQueues(UserState pUser)
		{
			foreach (BuildingState aBarrack in pUser.Buildings.Where(b => b.Training.Count > 0))
			{
				SendTrainingQueue(pUser, aBarrack);
			}
		}

		/// <summary>
		/// The barrack's queue (1409), the first kind's time counting from its unit in training.
		/// </summary>
		private void SendTrainingQueue(UserState pUser, BuildingState pBarrack)
		{
			MSG_RESP_BUILDSOLDIERINFO aMessage = MsgFactory.Create<MSG_RESP_BUILDSOLDIERINFO>();
			aMessage.BuildingIndexId = pBarrack.IndexId;
			foreach (SoldierGroup aGroup in pBarrack.Training.Take(aMessage.Data.Length))
			{
				aMessage.Data[aMessage.DataLen].Id = (ushort)aGroup.SoldierId;
				aMessage.Data[aMessage.DataLen].Num = (ushort)aGroup.Num;
				aMessage.Data[aMessage.DataLen].NeedTime = (int)NeedTime(pUser, pBarrack, aGroup);
				aMessage.DataLen++;
			}
			server.Send(pUser, aMessage);
		}

		/// <summary>
		/// The troop space the barrack's soldiers take, trained and queued: each one's Soldier.xml
		/// Space, as the client's camp meter counts it.
		/// </summary>
		private int Space(BuildingState pBarrack)
		{
			return pBarrack.Soldiers.Sum(s => state.SoldierData.GetSoldierData(s.Key).Space * s.Value)
				+ pBarrack.Training.Sum(g => state.SoldierData.GetSoldierData(g.SoldierId).Space * g.Num);
		}

		/// <summary>
		/// Trains what has had its time in every barrack (1407 per unit) and ends a soldier upgrade
		/// whose time is up (1413); the might follows.
		/// </summary>
		private void CompleteEndedTraining(UserState pUser)
		{
			bool aChanged = false;
			foreach (BuildingState aBarrack in pUser.Buildings)
			{
				while (aBarrack.Training.Count > 0)
				{
					SoldierGroup aGroup = aBarrack.Training[0];
					int aTime = state.SoldierLevelData(pUser, aGroup.SoldierId).BuildTime;
					if (aBarrack.TrainingStart + aTime > state.Clock)
					{
						break;
					}
					aBarrack.TrainingStart += aTime;
					if (--aGroup.Num == 0)
					{
						aBarrack.Training.RemoveAt(0);
					}
					Add(aBarrack, aGroup.SoldierId, 1);
					MSG_RESP_SOLDIERCOMPLETE aComplete = MsgFactory.Create<MSG_RESP_SOLDIERCOMPLETE>();
					aComplete.BuildingIndexId = aBarrack.IndexId;
					aComplete.SoldierId = aGroup.SoldierId;
					server.Send(pUser, aComplete);
					aChanged = true;
				}
			}
			if (pUser.UpgradingSoldierId != -1 && pUser.SoldierUpgradeEnd <= state.Clock)
			{
				int aLevel;
				pUser.SoldierLevels.TryGetValue(pUser.UpgradingSoldierId, out aLevel);
				pUser.SoldierLevels[pUser.UpgradingSoldierId] = aLevel + 1;
				MSG_RESP_UPGRADESOLDIERCOMPLETE aComplete = MsgFactory.Create<MSG_RESP_UPGRADESOLDIERCOMPLETE>();
				aComplete.SoldierId = pUser.UpgradingSoldierId;
				pUser.UpgradingSoldierId = -1;
				server.Send(pUser, aComplete);
				aChanged = true;
			}
			if (aChanged)
			{
				server.Money(pUser, MoneyType.Might);
			}
		}

		/// <summary>
		/// Seconds until a queued kind is all trained; the first kind's unit in training counts
		/// from TrainingStart.
		/// </summary>
		private long NeedTime(UserState pUser, BuildingState pBarrack, SoldierGroup pGroup)
		{
			long aTime = (long)state.SoldierLevelData(pUser, pGroup.SoldierId).BuildTime * pGroup.Num;
			return pBarrack.Training[0] == pGroup ? aTime - (state.Clock - pBarrack.TrainingStart) : aTime;
		}

		private static BuildingState Barrack(UserState pUser, int pIndexId)
		{
			BuildingState aBuilding = pUser.Building(pIndexId);
			return aBuilding != null && aBuilding.BuildingId == (int)BuildingDataBag.BuildingType.Barrack && aBuilding.Level >= 0 ? aBuilding : null;
		}

		private static void Add(BuildingState pBarrack, int pSoldierId, int pNum)
		{
			int aNum;
			pBarrack.Soldiers.TryGetValue(pSoldierId, out aNum);
			pBarrack.Soldiers[pSoldierId] = aNum + pNum;
		}

		#endregion
	}
}
