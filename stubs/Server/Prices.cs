// Stand-in for the game's servers: the gem prices the client shows before it sends a request
// paid in gems (the formulas of the client's JALVEDOR.UI.UIUtil), so the server charges what the
// player was shown.
namespace Server
{
	public static class Prices
	{
		/// <summary>
		/// Finishing a building's work now (UIUtil.ConvertBuildingTimeToGems).
		/// </summary>
		public static int BuildingTimeToGems(long pSeconds)
		{
			float aHours = pSeconds * 1f / (60 * 60);
			return (int)(aHours * 10 * (1 - ((aHours * 10 / (aHours * 10 + 500))) * 0.5f) + 1);
		}

		/// <summary>
		/// Finishing soldier training, a soldier upgrade or a magic upgrade now
		/// (UIUtil.ConvertSoldierTimeToGems).
		/// </summary>
		public static int SoldierTimeToGems(long pSeconds)
		{
			float aHours = pSeconds * 1f / (60 * 60);
			return (int)(aHours * 20 * (1 - ((aHours * 10 / (aHours * 10 + 500))) * 0.5f) + 1);
		}

		/// <summary>
		/// Gold or mana bought with gems, priced against the storage it fills
		/// (UIUtil.ConvertResourceToGems).
		/// </summary>
		public static int ResourceToGems(int pAmount, int pMaxStorage)
		{
			float aPercentage = pAmount * 1f / pMaxStorage;
			int aGems = 0;
			if (aPercentage != 0)
			{
				if (aPercentage > 1)
				{
					aGems = (int)(pAmount * 1f / 2000 * 0.6f * 1.5f);
					aGems = (int)(aGems * aPercentage + 1);
				}
				else
				{
					aGems = (int)(pAmount * 1f / 2000 * (1 - (aPercentage * 0.4f)) * 1.5f + 1);
				}
			}
			return aGems == 0 ? 1 : aGems;
		}
	}
}
