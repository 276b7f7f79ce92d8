/*
 * Plain data holders for an announcement entry, an update or maintenance notice, and a third-party
 * login account. Their constructors leave every field at its default of null or false.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	public class AnnouncementItem
	{
		public string id;
		public string title;
		public string content;
		public string startTime;
		public string endTime;

		public AnnouncementItem()
		{
		}
	}

	public class UpdateNotice
	{
		public bool bIsMaintain;
		public string strTitle;
		public string strContent;
		public string start_time;
		public string end_time;
		public bool isUpdate;
		public string url;
		public bool forceUpdate;
		public bool bShowUpdateWindows;
		public string version;
		public string version_prompt;
		public string size;
		public string UpdateTitle;
		public string UpdateContent;
		public bool CashShowFlag;
		public string Ip;
		public string port;

		public UpdateNotice()
		{
		}
	}

	public class SopLoginData
	{
		/// <summary>
		/// Holds its own key string, distinct from ShopStashData.SHOP_STASH_DATA_ID despite the
		/// shared constant name.
		/// </summary>
		public const string SHOP_STASH_DATA_ID = "JALVEDOR.SharedData.SopLoginData";

		public SopLoginData()
		{
		}
		public string ThirdPartAccountId { get; set; }

		public string ThirdPartAccountName { get; set; }

	}

}
