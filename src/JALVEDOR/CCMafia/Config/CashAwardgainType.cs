namespace JALVEDOR.CCMafia.Config
{
	/// <summary>
	/// The Type of MSG_REQUEST_GAINCASHAWARD: mark a cash reward done, or pay it out.
	/// </summary>
	public enum CashAwardgainType
	{
		Completed = 0,
		HasGained = 1
	}
}
