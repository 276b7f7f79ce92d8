namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// Ids of the cash rewards (CashReward.xml ID, 0 to 15: the bit of the reward in the player's
	/// CashRewardInfo).
	/// </summary>
	public enum ItemProductId
	{
		ErrorId = 0,
		Login = 1,
		FiveStar = 2,
		Email = 3,
		Facebook = 4,
		GoogleAccountId = 5,
		DownloadApp = 6,
		SpeendUpTour = 7
	}
}
