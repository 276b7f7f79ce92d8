// Stand-in for the game server: viewing another player's base, attacking one (PVP) or a mission,
// what the attacker's client reports during the fight, and the finish.
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Mission;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.PVP;

namespace Server
{
	/// <summary>
	/// An attack keeps what the client reports (buildings destroyed, loot, units lost, heroes
	/// put in) and settles it on MSG_REQUEST_FINISHBATTLE, or once the clock passes its
	/// preparation and battle time (the client's total battle duration): WinFlag is the share of
	/// buildings destroyed (walls not counted) in percent, plus 128 when the town hall fell, which
	/// the client turns into stars; the loot moves from the defender to the attacker; a PVP
	/// defender finds a report in the mailbox; each hero put in gains its Hero.xml Exp.
	/// </summary>
	public class Battles
	{
		#region Constants

		/// <summary>
		/// The most honor a win against a random opponent brings (as the client shows it).
		/// </summary>
		public const int MAX_WIN_HONOR = 20;

		#endregion

		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Battles(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_CHOOSEPLAYER>(OnChoosePlayer);
			pServer.On<MSG_REQUEST_BATTLEPLAYER>(OnBattlePlayer);
			pServer.On<MSG_REQUEST_ECTYPEINFO>(OnEctypeInfo);
			pServer.On<MSG_REQUEST_ADDECTYPENUM>(OnAddEctypeNum);
			pServer.On<MSG_REQUEST_BEGINBATTLE>(OnBeginBattle);
			pServer.On<MSG_REQUEST_BATTLELAYHERO>(OnBattleLayHero);
			pServer.On<MSG_REQUEST_ATTACKERBATTLELOSING>(OnAttackerBattleLosing);
			pServer.On<MSG_REQUEST_DEFENDERBATTLELOSING>(OnDefenderBattleLosing);
			pServer.On<MSG_REQUEST_GETBATTLERESOURCE>(OnGetBattleResource);
			pServer.On<MSG_REQUEST_FINISHBATTLE>(OnFinishBattle);
			pServer.OnTick(RefillMissions);
			pServer.OnTick(EndAtTimeLimit);
			pServer.OnInitOver(SendMissionStars);
		}

		/// <summary>
		/// Stars from a WinFlag, as the client's UIUtil.GetFlameCount counts them.
		/// </summary>
		public static int Stars(int pWinFlag)
		{
			int aPercent = pWinFlag % 128;
			if (aPercent <= 50)
			{
				return 0;
			}
			return aPercent == 100 ? 3 : aPercent >= 90 || pWinFlag >= 128 ? 2 : 1;
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1015: that user's base, the role last.
		/// </summary>
		private void OnChoosePlayer(UserState pUser, MSG_REQUEST_CHOOSEPLAYER pRequest)
		{
			UserState aViewed;
			if (state.Users.TryGetValue(pRequest.UserId, out aViewed))
			{
				SendAll(pUser, BaseMessages.OtherBase(state, aViewed));
			}
		}

		/// <summary>
		/// 1017: ObjUserId -1 asks for a random opponent (an offline user without shield, or a
		/// generated one when there is none). An attack costs the gold the client asks
		/// (PlayerData.PvpBattleCost; what is lacking in gems) and the attacker's shield. Answer
		/// 1018 (ErrorCode 1 no such user, 2 online or under attack, 3 shielded), then the money
		/// and the opponent's base, its role last.
		/// </summary>
		private void OnBattlePlayer(UserState pUser, MSG_REQUEST_BATTLEPLAYER pRequest)
		{
			MSG_RESP_BATTLEPLAYER aAnswer = MsgFactory.Create<MSG_RESP_BATTLEPLAYER>();
			aAnswer.UserId = pUser.UserId;
			aAnswer.ObjUserId = pRequest.ObjUserId;
			UserState aDefender = null;
			if (pRequest.ObjUserId == -1)
			{
				List<UserState> aOpponents = state.Users.Values.Where(u => u != pUser && Attackable(u) == 0).ToList();
				aDefender = aOpponents.Count > 0 ? aOpponents[state.Random.Next(aOpponents.Count)] : state.GenerateUser();
			}
			else if (!state.Users.TryGetValue(pRequest.ObjUserId, out aDefender) || aDefender == pUser)
			{
				aAnswer.ErrorCode = 1;
			}
			else
			{
				aAnswer.ErrorCode = Attackable(aDefender);
			}
			if (aAnswer.ErrorCode != 0 || !state.Pay(pUser, BuildingUpgradeCost.CurrencyType.Gold, (int)Math.Min(500, state.Might(pUser) / 100.0 + 50.0), true))
			{
				server.Send(pUser, aAnswer);
				return;
			}
			pUser.ProtectEnd = 0;
			pUser.Battle = new BattleState { ReportId = state.NextReportId(), Start = state.Clock, Defender = aDefender, RandomOpponent = pRequest.ObjUserId == -1, Buildings = aDefender.Buildings.Where(b => b.Level >= 0).ToList() };
			aAnswer.ObjUserId = aDefender.UserId;
			aAnswer.ReportId = pUser.Battle.ReportId;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gold, MoneyType.Gems);
			SendAll(pUser, BaseMessages.OtherBase(state, aDefender));
		}

		/// <summary>
		/// 1800: a mission takes one of the missions left (the refill starting Dungen.xml's CD),
		/// the tutorial battle none;
		/// answer 1808 with the count, then the mission's base (1804), its soldiers (1805) and
		/// heroes (1806), and 1801 last.
		/// </summary>
		private void OnEctypeInfo(UserState pUser, MSG_REQUEST_ECTYPEINFO pRequest)
		{
			List<BuildingState> aBase;
			bool aTutorial = pRequest.EctypeId == GameState.TUTORIAL_MISSION;
			if (!state.MissionBases.TryGetValue(pRequest.EctypeId, out aBase) || aBase.Count == 0 || pUser.MissionCount <= 0 && !aTutorial)
			{
				return;
			}
			if (!aTutorial)
			{
				pUser.MissionCount--;
				if (pUser.MissionRefreshEnd == 0)
				{
					pUser.MissionRefreshEnd = state.Clock + state.DungenData.CD;
				}
			}
			pUser.Battle = new BattleState { ReportId = state.NextReportId(), Start = state.Clock, MissionId = pRequest.EctypeId, Buildings = aBase };
			server.Send(pUser, MissionCount(pUser));
			for (int aStart = 0; aStart < aBase.Count; )
			{
				MSG_RESP_ECTYPEBUILDING aPart = (MSG_RESP_ECTYPEBUILDING)Activator.CreateInstance(typeof(MSG_RESP_ECTYPEBUILDING), true);
				for (; aPart.DataLen < aPart.Data.Length && aStart < aBase.Count; aPart.DataLen++, aStart++)
				{
					BuildingState aBuilding = aBase[aStart];
					aPart.Data[aPart.DataLen].Storage = aBuilding.Storage;
					aPart.Data[aPart.DataLen].IndexId = (ushort)aBuilding.IndexId;
					aPart.Data[aPart.DataLen].PosX = (ushort)aBuilding.PosX;
					aPart.Data[aPart.DataLen].PosY = (ushort)aBuilding.PosY;
					aPart.Data[aPart.DataLen].Level = (byte)aBuilding.Level;
					aPart.Data[aPart.DataLen].BuildingId = (byte)aBuilding.BuildingId;
				}
				aPart.EndFlag = (ushort)(aStart >= aBase.Count ? 1 : 0);
				server.Send(pUser, aPart);
			}
			server.Send(pUser, MsgFactory.Create<MSG_RESP_ECTYPESOLDIER>());
			server.Send(pUser, MsgFactory.Create<MSG_RESP_ECTYPEHERO>());
			MSG_RESP_ECTYPEINFO aInfo = MsgFactory.Create<MSG_RESP_ECTYPEINFO>();
			aInfo.EctypeId = pRequest.EctypeId;
			server.Send(pUser, aInfo);
		}

		/// <summary>
		/// 1807: the missions are full again for Dungen.xml's Cash in gems. Answer 1808, then the
		/// gems.
		/// </summary>
		private void OnAddEctypeNum(UserState pUser, MSG_REQUEST_ADDECTYPENUM pRequest)
		{
			if (!state.PayGems(pUser, state.DungenData.Cash))
			{
				return;
			}
			pUser.MissionCount = state.DungenData.DungenNum;
			pUser.MissionRefreshEnd = 0;
			server.Send(pUser, MissionCount(pUser));
			server.Money(pUser, MoneyType.Gems);
		}

		/// <summary>
		/// 2009: the preparation is over; the fight counts from now. No answer.
		/// </summary>
		private void OnBeginBattle(UserState pUser, MSG_REQUEST_BEGINBATTLE pRequest)
		{
			if (pUser.Battle != null)
			{
				pUser.Battle.Begun = true;
			}
		}

		/// <summary>
		/// 2007: the attacker put a hero into the fight. No answer.
		/// </summary>
		private void OnBattleLayHero(UserState pUser, MSG_REQUEST_BATTLELAYHERO pRequest)
		{
			if (pUser.Battle != null && pUser.Hero(pRequest.HeroIndexId) != null && !pUser.Battle.LaidHeroes.Contains(pRequest.HeroIndexId))
			{
				pUser.Battle.LaidHeroes.Add(pRequest.HeroIndexId);
			}
		}

		/// <summary>
		/// 2000: the attacker lost a soldier of the barrack BuildingIndexId (Type 0) or the hero Id
		/// (Type 1, down for its death time). No answer.
		/// </summary>
		private void OnAttackerBattleLosing(UserState pUser, MSG_REQUEST_ATTACKERBATTLELOSING pRequest)
		{
			if (pUser.Battle != null)
			{
				Lose(pUser, pUser.Battle.AttackerLosses, pRequest.Type, pRequest.BuildingIndexId, pRequest.Id);
			}
		}

		/// <summary>
		/// 2001: the defender lost a soldier (Type 0) or hero (Type 1), or the building
		/// BuildingIndexId was destroyed (Type 2). No answer.
		/// </summary>
		private void OnDefenderBattleLosing(UserState pUser, MSG_REQUEST_DEFENDERBATTLELOSING pRequest)
		{
			BattleState aBattle = pUser.Battle;
			if (aBattle == null)
			{
				return;
			}
			if (pRequest.Type == (int)MSG_DEFENDERBATTLELOSING_TYPE.BUILDING)
			{
				aBattle.Destroyed.Add(pRequest.BuildingIndexId);
			}
			else if (aBattle.Defender != null)
			{
				Lose(aBattle.Defender, aBattle.DefenderLosses, pRequest.Type, pRequest.BuildingIndexId, pRequest.Id);
			}
		}

		/// <summary>
		/// 2008: loot taken from defending buildings since the last report. No answer.
		/// </summary>
		private void OnGetBattleResource(UserState pUser, MSG_REQUEST_GETBATTLERESOURCE pRequest)
		{
			if (pUser.Battle == null)
			{
				return;
			}
			for (int i = 0; i < Math.Min(pRequest.DataLen, pRequest.Data.Length); i++)
			{
				int aLoot;
				pUser.Battle.Loot.TryGetValue(pRequest.Data[i].BuildingIndexId, out aLoot);
				pUser.Battle.Loot[pRequest.Data[i].BuildingIndexId] = aLoot + Math.Max(0, pRequest.Data[i].Value);
			}
		}

		/// <summary>
		/// 1019: settles the attack.
		/// </summary>
		private void OnFinishBattle(UserState pUser, MSG_REQUEST_FINISHBATTLE pRequest)
		{
			Finish(pUser);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Settles the user's attack. Answer 1020 with the result, then the attacker's money; an
		/// online defender gets the money and the new report count.
		/// </summary>
		private void Finish(UserState pUser)
		{
			BattleState aBattle = pUser.Battle;
			if (aBattle == null)
			{
				return;
			}
			pUser.Battle = null;
			UserState aDefender = aBattle.Defender;
			List<BuildingState> aCounted = aBattle.Buildings.Where(b => b.BuildingId != (int)BuildingDataBag.BuildingType.Wall).ToList();
			List<BuildingState> aDestroyed = aCounted.Where(b => aBattle.Destroyed.Contains(b.IndexId)).ToList();
			byte aWinFlag = (byte)((aCounted.Count == 0 ? 0 : aDestroyed.Count * 100 / aCounted.Count)
				| (aDestroyed.Any(b => b.BuildingId == (int)BuildingDataBag.BuildingType.TownHall) ? 128 : 0));
			int aStars = Stars(aWinFlag);

			int aGold = Loot(aBattle, BuildingDataBag.BuildingType.GoldMine, BuildingDataBag.BuildingType.GoldVault);
			int aMana = Loot(aBattle, BuildingDataBag.BuildingType.ManaMine, BuildingDataBag.BuildingType.ManaVault);
			int aHonor = 0;
			int aShards = 0;
			if (aDefender != null)
			{
				TakeLoot(aDefender, aBattle);
				if (aStars > 0 && aBattle.RandomOpponent)
				{
					uint aMight = Math.Max(1, state.Might(pUser));
					aHonor = Math.Min(MAX_WIN_HONOR, (int)(state.Might(aDefender) * 5 / aMight));
				}
				aHonor = Math.Min(aHonor, aDefender.Honor);
				aDefender.Honor -= aHonor;
			}
			else if (aStars > 0 && aBattle.MissionId != GameState.TUTORIAL_MISSION)
			{
				EctypeItemData aMission = state.DungenData.GetDungeonBattle(aBattle.MissionId);
				aHonor = aMission.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Honor);
				aShards = state.Random.NextDouble() < aMission.GetAttribute<float>(EctypeItemData.EctypeItemAttribute.ProbabilityChip) ? aMission.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.HeroChip) : 0;
				int aBest;
				pUser.MissionStars.TryGetValue(aBattle.MissionId, out aBest);
				pUser.MissionStars[aBattle.MissionId] = Math.Max(aBest, aStars);
			}
			state.Give(pUser, BuildingUpgradeCost.CurrencyType.Gold, aGold);
			state.Give(pUser, BuildingUpgradeCost.CurrencyType.Crystal, aMana);
			pUser.Honor += aHonor;
			pUser.Shards += aShards;

			string aContent = Content(aBattle.DefenderLosses) + ";" + Content(aBattle.AttackerLosses) + ";;;";
			MSG_RESP_FINISHBATTLE aAnswer = MsgFactory.Create<MSG_RESP_FINISHBATTLE>();
			aAnswer.WinFlag = aWinFlag;
			aAnswer.ReportId = aBattle.ReportId;
			aAnswer.HeroChip = aShards;
			aAnswer.Money = aGold;
			aAnswer.Crystal = aMana;
			aAnswer.AttackerWinPoint = aHonor;
			for (int i = 0; i < aContent.Length && i < aAnswer.Content.Length - 1; i++)
			{
				aAnswer.Content[i] = (sbyte)aContent[i];
			}
			foreach (HeroState aHero in aBattle.LaidHeroes.Select(pUser.Hero).Where(h => h != null).Take(aAnswer.LayHeroIndexId.Length))
			{
				int aExp = state.HeroData.GetHeroData(aHero.HeroId).Exp;
				aHero.Exp += (uint)aExp;
				aAnswer.HeroExp += aExp;
				aAnswer.LayHeroIndexId[aAnswer.LayHeroLen] = (byte)aHero.IndexId;
				aAnswer.LayHeroExp[aAnswer.LayHeroLen++] = aHero.Exp;
			}
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gold, MoneyType.Mana, MoneyType.Honor, MoneyType.Shards, MoneyType.Might);
			if (aDefender != null && aBattle.Begun)
			{
				Report(pUser, aDefender, aBattle, aWinFlag, aGold, aMana, aHonor, aContent);
			}
			server.OnBattleFinished(pUser, aDefender, aStars);
		}

		/// <summary>
		/// Settles an attack whose preparation and battle time (counted from its base being sent,
		/// as the client counts its total duration from its opening) has passed.
		/// </summary>
		private void EndAtTimeLimit(UserState pUser)
		{
			if (pUser.Battle != null && state.Clock >= pUser.Battle.Start + (pUser.Battle.MissionId == -1 ? PVPConsts.PVP_BATTLE_TOTAL_DURATION : MissionBattleManager.MISSION_BATTLE_TOTAL_DURATION))
			{
				Finish(pUser);
			}
		}

		/// <summary>
		/// 0 when pUser can be attacked; 2 while online or under attack, 3 while shielded.
		/// </summary>
		private int Attackable(UserState pUser)
		{
			if (state.SessionOf(pUser.UserId) != null || state.Users.Values.Any(u => u.Battle != null && u.Battle.Defender == pUser))
			{
				return 2;
			}
			return pUser.ProtectEnd > state.Clock ? 3 : 0;
		}

		/// <summary>
		/// A soldier (pType 0) of the barrack pBarrack leaves the owner's army; a hero (pType 1,
		/// pId its IndexId) falls for its death time.
		/// </summary>
		private void Lose(UserState pOwner, Dictionary<int, int> pLosses, int pType, int pBarrack, int pId)
		{
			int aUnit;
			if (pType == 0)
			{
				BuildingState aBarrack = pOwner.Building(pBarrack);
				if (aBarrack == null || !Army.Remove(aBarrack, pId))
				{
					return;
				}
				aUnit = pId;
			}
			else
			{
				HeroState aHero = pOwner.Hero(pId);
				if (aHero == null)
				{
					return;
				}
				aHero.DeathEnd = state.Clock + state.DeathTime(pOwner, aHero);
				aUnit = aHero.HeroId;
			}
			int aCount;
			pLosses.TryGetValue(aUnit, out aCount);
			pLosses[aUnit] = aCount + 1;
		}

		private static int Loot(BattleState pBattle, BuildingDataBag.BuildingType pMine, BuildingDataBag.BuildingType pVault)
		{
			return pBattle.Buildings.Where(b => b.BuildingId == (int)pMine || b.BuildingId == (int)pVault).Sum(b => pBattle.Loot.TryGetValue(b.IndexId, out int aLoot) ? aLoot : 0);
		}

		/// <summary>
		/// Takes the loot from the defender: out of the mines it came from, and out of the gold
		/// and mana for the vaults.
		/// </summary>
		private void TakeLoot(UserState pDefender, BattleState pBattle)
		{
			foreach (KeyValuePair<int, int> aLoot in pBattle.Loot)
			{
				BuildingState aBuilding = pDefender.Building(aLoot.Key);
				switch (aBuilding == null ? BuildingDataBag.BuildingType.Unkown : (BuildingDataBag.BuildingType)aBuilding.BuildingId)
				{
					case BuildingDataBag.BuildingType.GoldMine:
					case BuildingDataBag.BuildingType.ManaMine:
						aBuilding.Storage = Math.Max(0, state.Produced(aBuilding, state.Clock) - aLoot.Value);
						aBuilding.StorageTime = state.Clock;
						break;
					case BuildingDataBag.BuildingType.GoldVault:
						pDefender.Gold = Math.Max(0, pDefender.Gold - aLoot.Value);
						break;
					case BuildingDataBag.BuildingType.ManaVault:
						pDefender.Mana = Math.Max(0, pDefender.Mana - aLoot.Value);
						break;
				}
			}
		}

		/// <summary>
		/// The defender's report of the attack (its mail), sent on at once when online (1112 with
		/// the unread count, and the money).
		/// </summary>
		private void Report(UserState pAttacker, UserState pDefender, BattleState pBattle, byte pWinFlag, int pGold, int pMana, int pHonor, string pContent)
		{
			Mail aMail = new Mail();
			aMail.Info.Init();
			aMail.Info.AutoId = (int)pBattle.ReportId;
			aMail.Info.SrcUserId = pAttacker.UserId;
			BaseMessages.Text(pAttacker.Name, aMail.Info.Name);
			aMail.Info.DateTime = (uint)state.Clock;
			aMail.Info.WinFlag = pWinFlag;
			aMail.Info.Money = pGold;
			aMail.Info.Crystal = pMana;
			aMail.Info.HonorPoint = pHonor;
			aMail.Content = pContent;
			pDefender.Mails.Add(aMail);
			server.Send(pDefender, Social.NewMailNotice(pDefender));
			server.Money(pDefender, MoneyType.Gold, MoneyType.Mana, MoneyType.Honor, MoneyType.Might);
		}

		/// <summary>
		/// Losses as the client's BattleResultData reads a field: "id,count" entries joined by #.
		/// </summary>
		private static string Content(Dictionary<int, int> pLosses)
		{
			return string.Join("#", pLosses.Select(l => l.Key + "," + l.Value));
		}

		private void RefillMissions(UserState pUser)
		{
			if (pUser.MissionRefreshEnd != 0 && pUser.MissionRefreshEnd <= state.Clock)
			{
				pUser.MissionCount = state.DungenData.DungenNum;
				pUser.MissionRefreshEnd = 0;
				server.Send(pUser, MissionCount(pUser));
			}
		}

		private MSG_RESP_ADDECTYPENUM MissionCount(UserState pUser)
		{
			MSG_RESP_ADDECTYPENUM aMessage = MsgFactory.Create<MSG_RESP_ADDECTYPENUM>();
			aMessage.EctypeNum = pUser.MissionCount;
			aMessage.EctypeRefreshTime = (uint)Math.Max(0, pUser.MissionRefreshEnd - state.Clock);
			return aMessage;
		}

		/// <summary>
		/// The missions won with their stars (1803).
		/// </summary>
		private void SendMissionStars(UserState pUser)
		{
			MSG_RESP_PASSECTYPE aMessage = MsgFactory.Create<MSG_RESP_PASSECTYPE>();
			aMessage.UserId = pUser.UserId;
			foreach (KeyValuePair<int, int> aMission in pUser.MissionStars.Take(aMessage.Data.Length))
			{
				aMessage.Data[aMessage.DataLen].EctypeId = (ushort)aMission.Key;
				aMessage.Data[aMessage.DataLen++].Star = (byte)aMission.Value;
			}
			server.Send(pUser, aMessage);
		}

		private void SendAll(UserState pUser, List<BaseMsg> pMessages)
		{
			foreach (BaseMsg aMessage in pMessages)
			{
				server.Send(pUser, aMessage);
			}
		}

		#endregion
	}
}
