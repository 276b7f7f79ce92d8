namespace JALVEDOR.CCMafia.SharedData
{
	public class PlayerViewData
	{
		public const string	PLAYER_VIEWED_DATA_ID = "JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID";

		/// <summary>
		/// The viewed user identifier.
		/// </summary>
		public long ViewedUserId;

		/// <summary>
		/// The resources of the player.
		/// </summary>
		public int Gold, Mana, Honor;

		/// <summary>
		/// The name of the player.
		/// </summary>
		public string PlayerName;

		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.CCMafia.SharedData.PlayerViewData"/> class.
		/// </summary>
		/// <param name="pViewedUserID">Viewed user identifier.</param>
		public PlayerViewData(long pViewedUserID)
		{
			// Resources start at zero and the name empty until UpdatePlayerInfo supplies the
			// viewed player's data.
			ViewedUserId 	= pViewedUserID;
			PlayerName 		= string.Empty;
			Gold 			= 0;
			Mana 			= 0;
			Honor 			= 0;
		}

		public void UpdatePlayerInfo(string pPlayerName, int pGold, int pMana, int pHonor)
		{
			PlayerName	= pPlayerName;
			Gold 		= pGold;
			Mana 		= pMana;
			Honor 		= pHonor;
		}
	}
}
