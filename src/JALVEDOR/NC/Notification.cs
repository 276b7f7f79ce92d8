namespace JALVEDOR.NC
{
	/// <summary>
	/// A handle on one notification key of the NotificationCenter, got from GetNotification; the
	/// key's entry exists from then on.
	/// </summary>
	public class Notification
	{
		internal Notification(string pKey, NotificationData pData)
		{
		}
	}
}
