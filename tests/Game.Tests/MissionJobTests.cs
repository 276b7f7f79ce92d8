using System;
using System.Linq;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The mission battles, the tutorial battle and the defence reports, started by the
	/// call their button or handler makes.</summary>
	public class MissionJobTests
	{
		public MissionJobTests()
		{
			Boot.Game();
		}

		static MissionSharedData Missions
		{
			get { return DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA).Data; }
		}

		/// <summary>Reads the signed-in user's state on the server.</summary>
		static T OnServer<T>(Func<UserState, T> pRead)
		{
			lock (Boot.Servers.State)
			{
				return pRead(Boot.Servers.State.Users[AuthManager.Instance.UserID]);
			}
		}

		/// <summary>Trains a soldier in the barrack when the player has none, as the battle buttons
		/// require (MainMenu.cs:288).</summary>
		static void HaveFighters()
		{
			if (UIUtil.DoesPlayerHaveFighters())
			{
				return;
			}
			BuildingState barrack = OnServer(u => u.Buildings.First(b => b.BuildingId == 3));
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", barrack.IndexId, 1);
			Frames.UntilLive(() => OnServer(u => barrack.Training.Count > 0));
			Boot.Servers.AdvanceClock(20);
			Frames.UntilLive(UIUtil.DoesPlayerHaveFighters);
		}

		/// <summary>Leaves a battle that is still in preparation: the end button finishes it and the
		/// game returns to the base (BattleMenu.cs:318-322).</summary>
		static void LeaveBattle()
		{
			Object.FindObjectOfType<BattleMenu>().OnEndBattleButtonPress();
			Frames.UntilLive(() => GameContextManager.Instance.GetCurrentContext<GameSceneContext>() != null);
		}

		[Fact]
		public void AMissionBattleOpensFromTheMissionWindowAndTakesAnAttempt()
		{
			HaveFighters();
			int attempts = Missions.MissionCount;
			bool opened = false;
			NotificationCenter.Instance.AddSingleListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", pEnd => opened = true);

			MainMenu.Instance.OnBattleMissionButtonPress();
			MissionRewardDisplay display = null;
			Frames.Until(() => (display = Object.FindObjectOfType<MissionSection>()?.RewardDisplay) != null);
			display.SetData(1, UnityEngine.Vector3.zero);
			Assert.Equal("500", display.MoneyLabel.text);
			display.OnAttackButtonPress();
			Frames.UntilLive(() => opened);

			Assert.Equal(1, GameContextManager.Instance.GetCurrentContext<MissionBattleGameContext>().MissionId);
			Assert.Equal(attempts - 1, Missions.MissionCount);
			Assert.Equal(1, OnServer(u => u.Battle.MissionId));
			LeaveBattle();
			Assert.Null(OnServer(u => u.Battle));
		}
	}
}
