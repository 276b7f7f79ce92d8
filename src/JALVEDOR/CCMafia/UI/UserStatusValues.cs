namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Values of the Status a ranking row carries for its player.
	/// </summary>
	public enum UserStatusValues
	{
		USER_STATUS_OFFLINE = 0
	}
}
