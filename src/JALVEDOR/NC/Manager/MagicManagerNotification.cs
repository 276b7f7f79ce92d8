/*
 * Key constants for buying a magic, upgrading it and speeding up its upgrade, each formed from a
 * fixed prefix.
 */
using JALVEDOR.Core;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.CCMafia;

namespace JALVEDOR.NC.Manager
{
	public class MagicManagerNotification
	{
		private const string PREFIX = "JALVEDOR.NC.Manager.Magic.";

		public const string MAGIC_BUY_MAGIC = PREFIX + "MAGIC_BUY_MAGIC";
		public const string MAGIC_UPGRADE_MAGIC = PREFIX + "MAGIC_UPGRADE_MAGIC";
		public const string MAGIC_SPEED_UPGRADE_MAGIC = PREFIX + "MAGIC_SPEED_UPGRADE_MAGIC";
	}
}
