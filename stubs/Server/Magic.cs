// Stand-in for the game server: magic research and buying magics into the relic hall's slots.
using System;
using System.Linq;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.UI;

namespace Server
{
	/// <summary>
	/// The magics of Magic.xml (ids from 0) open as the relic hall reaches their BuildLevel; a
	/// magic at level L (L + 1 to the player) researches for its row's UpgradeGold and
	/// UpgradeTime, one at a time, and is bought into a slot for its row's Gold, as many as the
	/// hall's MaxBuyMagicKind. The gold lacking is paid in gems, as the client sends the same
	/// request after its gem prompt.
	/// </summary>
	public class Magic
	{
		#region Constants

		/// <summary>
		/// The client's slots (MagicSharedData.MAX_OWNED_SLOTS).
		/// </summary>
		public const int MAX_SLOTS = 4;

		#endregion

		#region Variables

		private readonly GameServer server;
		private readonly GameState state;

		#endregion

		#region Public Methods

		public Magic(GameServer pServer)
		{
			server = pServer;
			state = pServer.State;
			pServer.On<MSG_REQUEST_UPGRADEMAGIC>(OnUpgradeMagic);
			pServer.On<MSG_REQUEST_SPEEDUPGRADEMAGIC>(OnSpeedUpgradeMagic);
			pServer.On<MSG_REQUEST_BUYMAGICPROPS>(OnBuyMagicProps);
			pServer.OnTick(CompleteEndedUpgrade);
			pServer.OnInitOver(SendMagicInfo);
			pServer.BuildingCompleted += (UserState pUser, BuildingState pBuilding) =>
			{
				if (pBuilding.BuildingId == (int)BuildingDataBag.BuildingType.RelicHall)
				{
					SendMagicInfo(pUser);
				}
			};
		}

		#endregion

		#region Handlers

		/// <summary>
		/// 1600: researches the magic's next level. Answer 1601 with the time, then the money.
		/// </summary>
		private void OnUpgradeMagic(UserState pUser, MSG_REQUEST_UPGRADEMAGIC pRequest)
		{
			MagicData aMagic = Available(pUser, pRequest.magicID);
			int aLevel = Level(pUser, pRequest.magicID);
			if (aMagic == null || pUser.UpgradingMagicId != -1 || aLevel + 2 > aMagic.Items.Length)
			{
				return;
			}
			MagicDataItem aItem = aMagic.GetItemByLevel(aLevel + 1);
			if (aItem.HasAttribute(MagicDataItem.MagicAttribute.UpgradeBuildLevel) && aItem.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeBuildLevel) > RelicHallLevel(pUser) + 1
				|| !state.Pay(pUser, BuildingUpgradeCost.CurrencyType.Gold, aItem.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeGold), true))
			{
				return;
			}
			int aTime = aItem.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeTime);
			pUser.UpgradingMagicId = pRequest.magicID;
			pUser.MagicUpgradeEnd = state.Clock + aTime;
			MSG_RESP_UPGRADEMAGIC aAnswer = MsgFactory.Create<MSG_RESP_UPGRADEMAGIC>();
			aAnswer.magicID = pRequest.magicID;
			aAnswer.needTime = aTime;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gold, MoneyType.Gems);
			CompleteEndedUpgrade(pUser);
		}

		/// <summary>
		/// 1607: the running research ends now for the gems its time is worth; 1602 follows, then
		/// the gems.
		/// </summary>
		private void OnSpeedUpgradeMagic(UserState pUser, MSG_REQUEST_SPEEDUPGRADEMAGIC pRequest)
		{
			if (pUser.UpgradingMagicId == -1 || !state.PayGems(pUser, UIUtil.ConvertSoldierTimeToGems((int)(pUser.MagicUpgradeEnd - state.Clock))))
			{
				return;
			}
			pUser.MagicUpgradeEnd = state.Clock;
			CompleteEndedUpgrade(pUser);
			server.Money(pUser, MoneyType.Gems);
		}

		/// <summary>
		/// 1605: the magic goes into a free slot. Answer 1606, then the money; refused, the slots
		/// as they are (1604).
		/// </summary>
		private void OnBuyMagicProps(UserState pUser, MSG_REQUEST_BUYMAGICPROPS pRequest)
		{
			MagicData aMagic = Available(pUser, pRequest.magicID);
			MagicStoreBuildingLevelData aHall = RelicHall(pUser);
			if (aMagic == null || aHall == null || pUser.MagicSlots.Count >= Math.Min(MAX_SLOTS, aHall.MaxBuyMagicKind)
				|| !state.Pay(pUser, BuildingUpgradeCost.CurrencyType.Gold, aMagic.GetItemByLevel(Level(pUser, pRequest.magicID) + 1).GetAttribute<int>(MagicDataItem.MagicAttribute.Gold), true))
			{
				SendMagicInfo(pUser);
				return;
			}
			pUser.MagicSlots.Add(pRequest.magicID);
			MSG_RESP_BUYMAGICPROPS aAnswer = MsgFactory.Create<MSG_RESP_BUYMAGICPROPS>();
			aAnswer.magicID = pRequest.magicID;
			server.Send(pUser, aAnswer);
			server.Money(pUser, MoneyType.Gold, MoneyType.Gems);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The open magics with their levels, the slots and the running research (1604).
		/// </summary>
		private void SendMagicInfo(UserState pUser)
		{
			MSG_RESP_MAGICINFO aMessage = MsgFactory.Create<MSG_RESP_MAGICINFO>();
			aMessage.UserId = pUser.UserId;
			aMessage.UpgradeMagicId = pUser.UpgradingMagicId;
			aMessage.NeedTime = (int)Math.Max(0, pUser.MagicUpgradeEnd - state.Clock);
			foreach (int aSlot in pUser.MagicSlots)
			{
				aMessage.CompleteMagic[aMessage.CompleteMagicLen++] = aSlot;
			}
			for (int aId = 0; state.MagicData.GetMagicData(aId) != null && aMessage.DataLen < aMessage.Data.Length; aId++)
			{
				if (Available(pUser, aId) != null)
				{
					aMessage.Data[aMessage.DataLen].MagicId = (ushort)aId;
					aMessage.Data[aMessage.DataLen].LevelId = (ushort)Level(pUser, aId);
					aMessage.DataLen++;
				}
			}
			server.Send(pUser, aMessage);
		}

		private void CompleteEndedUpgrade(UserState pUser)
		{
			if (pUser.UpgradingMagicId == -1 || pUser.MagicUpgradeEnd > state.Clock)
			{
				return;
			}
			pUser.MagicLevels[pUser.UpgradingMagicId] = Level(pUser, pUser.UpgradingMagicId) + 1;
			MSG_RESP_UPGRADEMAGICCOMPLETE aComplete = MsgFactory.Create<MSG_RESP_UPGRADEMAGICCOMPLETE>();
			aComplete.magicID = pUser.UpgradingMagicId;
			pUser.UpgradingMagicId = -1;
			server.Send(pUser, aComplete);
		}

		/// <summary>
		/// The magic when the user's relic hall has opened it, else null.
		/// </summary>
		private MagicData Available(UserState pUser, int pMagicId)
		{
			MagicData aMagic = state.MagicData.GetMagicData(pMagicId);
			return aMagic != null && aMagic.BuildLevel <= RelicHallLevel(pUser) + 1 ? aMagic : null;
		}

		private static int Level(UserState pUser, int pMagicId)
		{
			int aLevel;
			pUser.MagicLevels.TryGetValue(pMagicId, out aLevel);
			return aLevel;
		}

		/// <summary>
		/// The highest built relic hall's level; -1 without one.
		/// </summary>
		private static int RelicHallLevel(UserState pUser)
		{
			return pUser.Buildings.Where(b => b.BuildingId == (int)BuildingDataBag.BuildingType.RelicHall).Select(b => b.Level).DefaultIfEmpty(-1).Max();
		}

		private MagicStoreBuildingLevelData RelicHall(UserState pUser)
		{
			return state.LevelData((int)BuildingDataBag.BuildingType.RelicHall, RelicHallLevel(pUser)) as MagicStoreBuildingLevelData;
		}

		#endregion
	}
}
