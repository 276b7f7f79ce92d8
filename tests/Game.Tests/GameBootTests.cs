using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.GameContext;
using Xunit;

namespace Game.Tests
{
	public class GameBootTests
	{
		[Fact]
		public void TheStarterSignsInAndLoadsTheServersBase()
		{
			Boot.Game();
			GameSceneContext scene = GameContextManager.Instance.GetCurrentContext<GameSceneContext>();
			Assert.NotNull(scene);
		}
	}
}
