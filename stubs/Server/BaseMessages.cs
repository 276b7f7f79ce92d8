// Stand-in for the game's servers: the messages that describe a user and the base, as the client
// loads its own base, views another's or attacks it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;

namespace Server
{
	/// <summary>
	/// Builds each message from the user's state; durations go out as seconds from pNow.
	/// </summary>
	public static class BaseMessages
	{
		/// <summary>
		/// The share of a base's gold and mana an attacker can take, in 1/10000 (BattleResPer).
		/// </summary>
		public const int BATTLE_RES_PER = 2000;

		public static MSG_DBSERVER_ROLEINFO RoleInfo(GameState pState, UserState pUser)
		{
			long aNow = pState.Clock;
			MSG_DBSERVER_ROLEINFO aMessage = MsgFactory.Create<MSG_DBSERVER_ROLEINFO>();
			aMessage.UserId = pUser.UserId;
			Text(pUser.Name, aMessage.Name);
			aMessage.Credit = pUser.Gems;
			aMessage.Money = pUser.Gold;
			aMessage.HonorPoint = pUser.Honor;
			aMessage.Crystal = pUser.Mana;
			aMessage.BattlePower = pState.Might(pUser);
			aMessage.HeroChip = pUser.Shards;
			aMessage.ProtectEndTime = (uint)Math.Max(0, pUser.ProtectEnd - aNow);
			aMessage.BuildingQueue = pUser.Workers;
			aMessage.ChargeHeroNum = pUser.ChargeHeroNum;
			aMessage.CashRewardInfo = pUser.CashRewardInfo;
			aMessage.HonorHeroNum = pUser.HonorHireDay == pState.Day ? pUser.HonorHeroNum : 0;
			aMessage.EctypeNum = pUser.MissionCount;
			aMessage.EctypeRefreshTime = (uint)Math.Max(0, pUser.MissionRefreshEnd - aNow);
			aMessage.BattleResPer = BATTLE_RES_PER;
			aMessage.ServerTime = (uint)aNow;
			aMessage.Guide = pUser.Guide;
			return aMessage;
		}

		public static MSG_RESP_HEROINFO HeroInfo(GameState pState, UserState pUser)
		{
			MSG_RESP_HEROINFO aMessage = MsgFactory.Create<MSG_RESP_HEROINFO>();
			aMessage.UserId = pUser.UserId;
			aMessage.DataLen = pUser.Heroes.Count;
			for (int i = 0; i < pUser.Heroes.Count; ++i)
			{
				aMessage.Data[i] = Hero(pState, pUser.Heroes[i]);
			}
			return aMessage;
		}

		public static MSG_RESP_HEROINFO_TEMP Hero(GameState pState, HeroState pHero)
		{
			MSG_RESP_HEROINFO_TEMP aHero = new MSG_RESP_HEROINFO_TEMP();
			aHero.Exp = pHero.Exp;
			aHero.SkillExp = pHero.SkillExp;
			aHero.DeathEndTime = (uint)Math.Max(0, pHero.DeathEnd - pState.Clock);
			aHero.HeroId = (short)pHero.HeroId;
			aHero.IndexId = (byte)pHero.IndexId;
			aHero.TalentId = (byte)pHero.TalentId;
			return aHero;
		}

		/// <summary>
		/// The buildings in parts of as many as a message holds, the last part marked by EndFlag;
		/// the town hall, built first, leads the first part. A building still being built (level -1)
		/// goes only to its owner (pOwner); another player's view or attack leaves it out until done.
		/// </summary>
		public static List<MSG_RESP_BUILDINFO> BuildInfo(GameState pState, UserState pUser, bool pOwner)
		{
			long aNow = pState.Clock;
			List<BuildingState> aBuildings = pUser.Buildings.Where(b => pOwner || b.Level >= 0).ToList();
			List<MSG_RESP_BUILDINFO> aParts = new List<MSG_RESP_BUILDINFO>();
			int aStart = 0;
			do
			{
				MSG_RESP_BUILDINFO aMessage = MsgFactory.Create<MSG_RESP_BUILDINFO>();
				aMessage.UserId = pUser.UserId;
				aMessage.DataLen = Math.Min(aMessage.Data.Length, aBuildings.Count - aStart);
				for (int i = 0; i < aMessage.DataLen; ++i)
				{
					BuildingState aBuilding = aBuildings[aStart + i];
					aMessage.Data[i].SpareTime = (int)Math.Max(0, aBuilding.WorkEnd - aNow);
					aMessage.Data[i].Storage = pState.StoredIn(pUser, aBuilding, aNow);
					aMessage.Data[i].PosX = (ushort)aBuilding.PosX;
					aMessage.Data[i].PosY = (ushort)aBuilding.PosY;
					aMessage.Data[i].IndexId = (ushort)aBuilding.IndexId;
					aMessage.Data[i].BuildingId = (byte)aBuilding.BuildingId;
					aMessage.Data[i].LevelId = (sbyte)aBuilding.Level;
				}
				aStart += aMessage.DataLen;
				aMessage.EndFlag = aStart >= aBuildings.Count ? 1 : 0;
				aParts.Add(aMessage);
			}
			while (aStart < aBuildings.Count);
			return aParts;
		}

		/// <summary>
		/// A barrack's soldiers: Type 0 for its whole list of trained soldiers, Type 1 for
		/// soldiers that have just finished training at once.
		/// </summary>
		public static MSG_RESP_SOLDIERINFO SoldierInfo(UserState pUser, int pBarrackIndexId, int pType, Dictionary<int, int> pSoldiers)
		{
			MSG_RESP_SOLDIERINFO aMessage = MsgFactory.Create<MSG_RESP_SOLDIERINFO>();
			aMessage.UserId = pUser.UserId;
			aMessage.BuildingIndexId = pBarrackIndexId;
			aMessage.Type = pType;
			foreach (KeyValuePair<int, int> aSoldier in pSoldiers)
			{
				aMessage.Data[aMessage.DataLen].Id = (ushort)aSoldier.Key;
				aMessage.Data[aMessage.DataLen].Num = (ushort)aSoldier.Value;
				++aMessage.DataLen;
			}
			return aMessage;
		}

		/// <summary>
		/// The soldier levels and the running soldier upgrade (-1 for none).
		/// </summary>
		public static MSG_RESP_SOLDIERLEVEL SoldierLevel(GameState pState, UserState pUser)
		{
			MSG_RESP_SOLDIERLEVEL aMessage = MsgFactory.Create<MSG_RESP_SOLDIERLEVEL>();
			aMessage.UserId = pUser.UserId;
			aMessage.UpgradeSoldierId = pUser.UpgradingSoldierId;
			aMessage.NeedTime = (uint)Math.Max(0, pUser.SoldierUpgradeEnd - pState.Clock);
			foreach (KeyValuePair<int, int> aLevel in pUser.SoldierLevels)
			{
				aMessage.Data[aMessage.DataLen].SoldierId = (ushort)aLevel.Key;
				aMessage.Data[aMessage.DataLen].Level = (byte)aLevel.Value;
				++aMessage.DataLen;
			}
			return aMessage;
		}

		/// <summary>
		/// A user's base for another player to see or attack: heroes, buildings, soldier levels,
		/// each barrack's soldiers, and the role last, which tells the client all has arrived.
		/// </summary>
		public static List<BaseMsg> OtherBase(GameState pState, UserState pUser)
		{
			List<BaseMsg> aMessages = new List<BaseMsg>();
			aMessages.Add(HeroInfo(pState, pUser));
			aMessages.AddRange(BuildInfo(pState, pUser, false));
			aMessages.Add(SoldierLevel(pState, pUser));
			foreach (BuildingState aBuilding in pUser.Buildings)
			{
				if (aBuilding.BuildingId == (int)BuildingDataBag.BuildingType.Barrack)
				{
					aMessages.Add(SoldierInfo(pUser, aBuilding.IndexId, 0, aBuilding.Soldiers));
				}
			}
			aMessages.Add(RoleInfo(pState, pUser));
			return aMessages;
		}

		public static MSG_RESP_UPDATE_MONEY Money(GameState pState, UserState pUser, MoneyType pType)
		{
			MSG_RESP_UPDATE_MONEY aMessage = MsgFactory.Create<MSG_RESP_UPDATE_MONEY>();
			aMessage.btMoneyType = (byte)pType;
			switch (pType)
			{
				case MoneyType.Gold: aMessage.dwMoney = (uint)pUser.Gold; break;
				case MoneyType.Honor: aMessage.dwMoney = (uint)pUser.Honor; break;
				case MoneyType.Mana: aMessage.dwMoney = (uint)pUser.Mana; break;
				case MoneyType.Gems: aMessage.dwMoney = (uint)pUser.Gems; break;
				case MoneyType.Might: aMessage.dwMoney = pState.Might(pUser); break;
				case MoneyType.Shards: aMessage.dwMoney = (uint)pUser.Shards; break;
			}
			return aMessage;
		}

		/// <summary>
		/// Writes pText into a zero-padded byte field, cut to fit.
		/// </summary>
		public static void Text(string pText, byte[] pField)
		{
			byte[] aBytes = Encoding.UTF8.GetBytes(pText);
			Array.Copy(aBytes, pField, Math.Min(aBytes.Length, pField.Length));
		}
	}
}
