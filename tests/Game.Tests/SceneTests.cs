/*
 * Smoke tests of the booted scene. A window opened from the main menu shows its title and contents
 * texts and is destroyed within two frames of closing. A PVP battle entered from the base opens a
 * PVP context and a server battle, and ending it returns to the base with no BattleMenu left.
 */
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.PVP;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class SceneTests : BootedGame
	{
		[Fact]
		public void AWindowOpensFromTheBaseWithItsParametersAndClosesAgain()
		{
			MainMenu.Instance.OnReputationButtonPress();
			InfoPopup popup = Window<InfoPopup>();

			Assert.Equal(TextHelper.GetText(164), popup.PopupFrame.TitleLabel.text);
			Assert.Equal(TextHelper.GetText(117), popup.ContentsLabel.text);

			popup.PopupFrame.OnCloseButton();
			Frames.Run(2);

			// popup == null uses Unity's overloaded equality, which is true for a destroyed
			// object, where Assert.Null would not see it.
			Assert.True(popup == null);
		}

		[Fact]
		public void APvpBattleIsEnteredFromTheBaseAndLeftBackToIt()
		{
			UserState user = Boot.Servers.State.Users[AuthManager.Instance.UserID];
			HaveFighters();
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
			UntilBaseShown();

			Assert.Null(Object.FindObjectOfType<BattleMenu>());
		}
	}
}
