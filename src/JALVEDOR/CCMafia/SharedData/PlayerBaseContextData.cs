/*
 * Defines a prefixed string key for the player base camera; instances hold no state.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	public class PlayerBaseContextData
	{
		private const string PREFIX = "JALVEDOR.CCMafia.SharedData.PlayerBaseContextData.";

		public const string PLAYER_BASE_CAMERA = PREFIX + "PLAYER_BASE_CAMERA";

		public PlayerBaseContextData()
		{
		}
	}
}
