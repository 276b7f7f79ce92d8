using System.Linq;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.PVP;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class SceneTests
	{
		[Fact]
		public void AWindowOpensFromTheBaseWithItsParametersAndClosesAgain()
		{
			Boot.Game();

			MainMenu.Instance.OnReputationButtonPress();
			InfoPopup popup = null;
			Frames.Until(() => (popup = Object.FindObjectOfType<InfoPopup>()) != null);

			Assert.Equal(TextHelper.GetText(164), popup.PopupFrame.TitleLabel.text);
			Assert.Equal(TextHelper.GetText(117), popup.ContentsLabel.text);

			popup.PopupFrame.OnCloseButton();
			Frames.Run(2);

			Assert.True(popup == null);
		}

		[Fact]
		public void APvpBattleIsEnteredFromTheBaseAndLeftBackToIt()
		{
			Boot.Game();
			UserState user = Boot.Servers.State.Users[AuthManager.Instance.UserID];
			BuildingState barrack;
			lock (Boot.Servers.State)
			{
				barrack = user.Buildings.First(b => b.BuildingId == 3);
			}
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", barrack.IndexId, 1);
			Frames.UntilLive(() => { lock (Boot.Servers.State) { return barrack.Training.Count > 0; } });
			Boot.Servers.AdvanceClock(20);
			Frames.UntilLive(UIUtil.DoesPlayerHaveFighters);
			bool opened = false;
			NotificationCenter.Instance.AddSingleListener<int, string, bool>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", (pStart, pName, pChosen) => opened = true);

			MainMenu.Instance.OnBattleFightPlayerButtonPress();
			Frames.UntilLive(() => opened);

			Assert.NotNull(GameContextManager.Instance.GetCurrentContext<PVPBattleContext>());
			lock (Boot.Servers.State)
			{
				Assert.NotNull(user.Battle);
			}

			Object.FindObjectOfType<BattleMenu>().OnEndBattleButtonPress();
			Frames.UntilLive(() => GameContextManager.Instance.GetCurrentContext<GameSceneContext>() != null);

			Assert.Null(Object.FindObjectOfType<BattleMenu>());
		}
	}
}
