// Stand-in for the game server: hiring heroes, exchanging shards for them, consuming heroes,
// star upgrades, talent rerolls, reviving, hero bases, binding heroes to buildings and hero places.
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;

namespace Server
{
	/// <summary>
	/// Prices come from Hero.xml (NeedCash per hero hired with gems, TakeHeroCash per hero place,
	/// NeedGold/NeedHonor/DungeonStar and NextID for a star), HeroHonorLottery.xml (the honor
	/// price by the day's honor hires), ExchangeChip.xml (shards) and Talent.xml (Cash per
	/// reroll); hired heroes are drawn by Hero.xml's probability (gems) or probability2 (honor).
	/// </summary>
	public class Heroes
	{
		#region Constants

		/// <summary>
		/// The client's revive price (CostPromptPopup.OpenReviveWindow).
		/// </summary>
		public const int REVIVE_GEMS = 10;

		#endregion

		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Heroes(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_HEROINFO>(OnHeroInfo);
			pServer.On<MSG_REQUEST_CREATEHERO>(OnCreateHero);
			pServer.On<MSG_REQUEST_EXCHANGEHEROCHIP>(OnExchangeHeroChip);
			pServer.On<MSG_REQUEST_UPGRADEHERO>(OnUpgradeHero);
			pServer.On<MSG_REQUEST_UPGRADEHEROSTAR>(OnUpgradeHeroStar);
			pServer.On<MSG_REQUEST_REFRESHHEROTALENT2>(OnRefreshHeroTalent);
			pServer.On<MSG_REQUEST_RELIVEHERO>(OnReliveHero);
			pServer.On<MSG_REQUEST_SETHEROBASE>(OnSetHeroBase);
			pServer.On<MSG_REQUEST_BUILDINGBINDHERO>(OnBuildingBindHero);
			pServer.On<MSG_REQUEST_ADDHEROGRID>(OnAddHeroGrid);
			pServer.OnInitOver(SendBindings);
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1500: the user's heroes (1501).
		/// </summary>
		private void OnHeroInfo(UserState pUser, MSG_REQUEST_HEROINFO pRequest)
		{
			server.Send(pUser, BaseMessages.HeroInfo(state, pUser));
		}

		/// <summary>
		/// 1502: Type 0 hires Num heroes for gems, Type 1 one hero for honor. Answer 1503 (Type 1
		/// or 3 as the client tells gems from honor) with the heroes, then the money.
		/// </summary>
		private void OnCreateHero(UserState pUser, MSG_REQUEST_CREATEHERO pRequest)
		{
			bool aHonor = pRequest.Type == 1;
			int aNum = aHonor ? 1 : pRequest.Num;
			if (pUser.HonorHireDay != state.Day)
			{
				pUser.HonorHireDay = state.Day;
				pUser.HonorHeroNum = 0;
			}
			int aHonorPrice = state.HeroHonorLotteryData.GetHireHonorCost(pUser.HonorHeroNum);
			MSG_RESP_CREATEHERO aAnswer = MsgFactory.Create<MSG_RESP_CREATEHERO>();
			if (aNum <= 0 || aNum > aAnswer.Data.Length
				|| (aHonor ? pUser.Honor < aHonorPrice : !state.PayGems(pUser, state.HeroData.NeedCash * aNum)))
			{
				return;
			}
			if (aHonor)
			{
				pUser.Honor -= aHonorPrice;
				pUser.HonorHeroNum++;
			}
			List<HeroData> aTypes = state.HeroData.GetHeroData().ToList();
			aAnswer.Type = aHonor ? 3 : 1;
			aAnswer.typeId = aAnswer.Type + 1;
			for (; aAnswer.DataLen < aNum; aAnswer.DataLen++)
			{
				HeroData aType = state.Draw(aTypes, h => aHonor ? h.Probability2 : h.Probability);
				aAnswer.Data[aAnswer.DataLen] = BaseMessages.Hero(state, state.AddHero(pUser, aType.Id));
			}
			server.Send(pUser, aAnswer);
			server.Money(pUser, aHonor ? MoneyType.Honor : MoneyType.Gems);
		}

		/// <summary>
		/// 1510: a hero of ExchangeChip.xml for its shards. Answer 1511, then the shards; refused,
		/// only the shards the user holds.
		/// </summary>
		private void OnExchangeHeroChip(UserState pUser, MSG_REQUEST_EXCHANGEHEROCHIP pRequest)
		{
			ExchangeChipData aData = state.ExchangeChipData.GetExchangeChipDataByID(pRequest.HeroId);
			if (aData == null || !state.HeroData.HeroExists(pRequest.HeroId) || pUser.Shards < aData.HeroChipNum)
			{
				server.Money(pUser, MoneyType.Shards);
				return;
			}
			pUser.Shards -= aData.HeroChipNum;
			HeroState aHero = state.AddHero(pUser, pRequest.HeroId);
			MSG_RESP_EXCHANGEHEROCHIP aAnswer = MsgFactory.Create<MSG_RESP_EXCHANGEHEROCHIP>();
			aAnswer.HeroId = aHero.HeroId;
			aAnswer.HeroIndexId = aHero.IndexId;
			aAnswer.TalentId = aHero.TalentId;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Shards);
		}

		/// <summary>
		/// 1506: the heroes listed are consumed; each gives the hero its Exp as skill experience,
		/// twice that when they share a Mark (as the client shows it). Answer 1507 with the hero
		/// and the heroes gone.
		/// </summary>
		private void OnUpgradeHero(UserState pUser, MSG_REQUEST_UPGRADEHERO pRequest)
		{
			HeroState aHero = pUser.Hero(pRequest.HeroIndexId);
			if (aHero == null)
			{
				return;
			}
			MSG_RESP_UPGRADEHERO aAnswer = MsgFactory.Create<MSG_RESP_UPGRADEHERO>();
			int aMark = state.HeroData.GetHeroData(aHero.HeroId).Mark;
			foreach (int aIndexId in pRequest.DelHeroIndexId.Take((int)Math.Min(pRequest.DelHeroLen, (uint)pRequest.DelHeroIndexId.Length)))
			{
				HeroState aFood = pUser.Hero(aIndexId);
				if (aFood == null || aFood == aHero)
				{
					continue;
				}
				HeroData aFoodData = state.HeroData.GetHeroData(aFood.HeroId);
				aHero.SkillExp += (uint)(aFoodData.Mark == aMark ? aFoodData.Exp * 2 : aFoodData.Exp);
				RemoveHero(pUser, aFood);
				aAnswer.DelHeroIndexId[aAnswer.DelHeroLen++] = aIndexId;
			}
			aAnswer.Data = BaseMessages.Hero(state, aHero);
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1508: a hero at its NeedLvl becomes its NextID for NeedGold and NeedHonor, given
		/// DungeonStar mission stars. Answer 1509 with the hero's type (unchanged when refused),
		/// then the money.
		/// </summary>
		private void OnUpgradeHeroStar(UserState pUser, MSG_REQUEST_UPGRADEHEROSTAR pRequest)
		{
			HeroState aHero = pUser.Hero(pRequest.HeroIndexId);
			if (aHero == null)
			{
				return;
			}
			HeroData aData = state.HeroData.GetHeroData(aHero.HeroId);
			if (state.HeroData.HeroExists(aData.NextId) && state.HeroLevel(aHero) == aData.NeedLvl && pUser.Gold >= aData.NeedGold
				&& pUser.Honor >= aData.NeedHonor && pUser.MissionStars.Values.Sum() >= aData.DungeonStar)
			{
				pUser.Gold -= aData.NeedGold;
				pUser.Honor -= aData.NeedHonor;
				aHero.HeroId = aData.NextId;
			}
			MSG_RESP_UPGRADEHEROSTAR aAnswer = MsgFactory.Create<MSG_RESP_UPGRADEHEROSTAR>();
			aAnswer.HeroIndexId = aHero.IndexId;
			aAnswer.HeroId = aHero.HeroId;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gold, MoneyType.Honor);
		}

		/// <summary>
		/// 1520: Type 0 rolls a new talent for Talent.xml's Cash in gems, Type 1 keeps the one
		/// rolled. Answer 1521 with the talent, then the gems.
		/// </summary>
		private void OnRefreshHeroTalent(UserState pUser, MSG_REQUEST_REFRESHHEROTALENT2 pRequest)
		{
			HeroState aHero = pUser.Hero(pRequest.HeroIndexId);
			if (aHero == null || (pRequest.Type == 0 ? !state.PayGems(pUser, state.TalentData.Cash) : aHero.NewTalentId == 0))
			{
				return;
			}
			if (pRequest.Type == 0)
			{
				aHero.NewTalentId = state.RollTalent(aHero.HeroId);
			}
			else
			{
				aHero.TalentId = aHero.NewTalentId;
				aHero.NewTalentId = 0;
			}
			MSG_RESP_REFRESHHEROTALENT2 aAnswer = MsgFactory.Create<MSG_RESP_REFRESHHEROTALENT2>();
			aAnswer.Type = pRequest.Type;
			aAnswer.HeroIndexId = aHero.IndexId;
			aAnswer.TalentId = (byte)(pRequest.Type == 0 ? aHero.NewTalentId : aHero.TalentId);
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gems);
		}

		/// <summary>
		/// 1518: a fallen hero is back at once for REVIVE_GEMS. Answer 1519, then the gems.
		/// </summary>
		private void OnReliveHero(UserState pUser, MSG_REQUEST_RELIVEHERO pRequest)
		{
			HeroState aHero = pUser.Hero(pRequest.HeroIndexId);
			if (aHero == null || aHero.DeathEnd <= state.Clock || !state.PayGems(pUser, REVIVE_GEMS))
			{
				return;
			}
			aHero.DeathEnd = 0;
			MSG_RESP_RELIVEHERO aAnswer = MsgFactory.Create<MSG_RESP_RELIVEHERO>();
			aAnswer.HeroIndexId = aHero.IndexId;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gems);
		}

		/// <summary>
		/// 1504: the hero (-1: none) stands in the hero base, leaving any other base. Answer 1505.
		/// </summary>
		private void OnSetHeroBase(UserState pUser, MSG_REQUEST_SETHEROBASE pRequest)
		{
			BuildingState aBase = pUser.Building(pRequest.BuildingIndexId);
			if (aBase == null || aBase.BuildingId != (int)BuildingDataBag.BuildingType.HeroBase || (pRequest.HeroIndexId != -1 && pUser.Hero(pRequest.HeroIndexId) == null))
			{
				return;
			}
			foreach (BuildingState aOther in pUser.Buildings.Where(b => b.BuildingId == aBase.BuildingId && b.Storage == pRequest.HeroIndexId))
			{
				aOther.Storage = 0;
			}
			aBase.Storage = Math.Max(0, pRequest.HeroIndexId);
			MSG_RESP_SETHEROBASE aAnswer = MsgFactory.Create<MSG_RESP_SETHEROBASE>();
			aAnswer.BuildingIndexId = aBase.IndexId;
			aAnswer.HeroIndexId = pRequest.HeroIndexId;
			server.Send(pUser, aAnswer);
		}

		/// <summary>
		/// 1335: the heroes listed are bound to the building, leaving any other. Answer 1336 with
		/// every building whose heroes changed.
		/// </summary>
		private void OnBuildingBindHero(UserState pUser, MSG_REQUEST_BUILDINGBINDHERO pRequest)
		{
			if (pUser.Building(pRequest.Data.BuildingIndexId) == null)
			{
				return;
			}
			List<int> aHeroes = pRequest.Data.HeroIndexId.Take(pRequest.Data.HeroLen).Select(i => (int)i).Where(i => pUser.Hero(i) != null).Distinct().ToList();
			List<int> aChanged = pUser.BoundHeroes.Where(b => b.Key != pRequest.Data.BuildingIndexId && b.Value.Intersect(aHeroes).Any()).Select(b => b.Key).ToList();
			foreach (int aBuilding in aChanged)
			{
				pUser.BoundHeroes[aBuilding].RemoveAll(aHeroes.Contains);
			}
			pUser.BoundHeroes[pRequest.Data.BuildingIndexId] = aHeroes;
			aChanged.Add(pRequest.Data.BuildingIndexId);
			server.Send(pUser, Bindings(pUser, aChanged));
		}

		/// <summary>
		/// 1512: one more hero place for Hero.xml's TakeHeroCash in gems, up to MaxChargeHeroNum.
		/// Answer 1513 with the places bought (as many as before when refused), then the gems.
		/// </summary>
		private void OnAddHeroGrid(UserState pUser, MSG_REQUEST_ADDHEROGRID pRequest)
		{
			if (pUser.ChargeHeroNum < state.HeroData.MaxChargeHeroNum && state.PayGems(pUser, state.HeroData.TakeHeroCash))
			{
				pUser.ChargeHeroNum++;
			}
			MSG_RESP_ADDHEROGRID aAnswer = MsgFactory.Create<MSG_RESP_ADDHEROGRID>();
			aAnswer.ChargeHeroNum = pUser.ChargeHeroNum;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gems);
		}

		#endregion

		#region Private Methods

		private void SendBindings(UserState pUser)
		{
			if (pUser.BoundHeroes.Count > 0)
			{
				server.Send(pUser, Bindings(pUser, pUser.BoundHeroes.Keys.ToList()));
			}
		}

		private static MSG_RESP_BUILDINGBINDHERO Bindings(UserState pUser, List<int> pBuildings)
		{
			MSG_RESP_BUILDINGBINDHERO aMessage = MsgFactory.Create<MSG_RESP_BUILDINGBINDHERO>();
			aMessage.UserId = pUser.UserId;
			foreach (int aBuilding in pBuildings.Take(aMessage.Data.Length))
			{
				List<int> aHeroes = pUser.BoundHeroes[aBuilding];
				aMessage.Data[aMessage.DataLen].BuildingIndexId = (ushort)aBuilding;
				aMessage.Data[aMessage.DataLen].HeroLen = (byte)aHeroes.Count;
				for (int i = 0; i < aHeroes.Count; i++)
				{
					aMessage.Data[aMessage.DataLen].HeroIndexId[i] = (byte)aHeroes[i];
				}
				aMessage.DataLen++;
			}
			return aMessage;
		}

		/// <summary>
		/// Takes a hero away with its places: hero base, bindings and arena defence.
		/// </summary>
		private static void RemoveHero(UserState pUser, HeroState pHero)
		{
			pUser.Heroes.Remove(pHero);
			foreach (BuildingState aBase in pUser.Buildings.Where(b => b.BuildingId == (int)BuildingDataBag.BuildingType.HeroBase && b.Storage == pHero.IndexId))
			{
				aBase.Storage = 0;
			}
			foreach (List<int> aBound in pUser.BoundHeroes.Values)
			{
				aBound.Remove(pHero.IndexId);
			}
			pUser.ArenaDefense.RemoveAll(h => h.HeroId == pHero.IndexId);
		}

		#endregion
	}
}
