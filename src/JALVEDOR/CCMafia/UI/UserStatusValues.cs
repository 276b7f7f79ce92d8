namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Values of the status the server sends with a ranked player.
	/// </summary>
	public enum UserStatusValues
	{
		USER_STATUS_OFFLINE = 0
	}
}
