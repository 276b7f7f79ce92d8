using UnityEngine;

namespace JALVEDOR.SOP
{
	/// <summary>
	/// Fetches the platform's promotion cards and hands them on as the shop promotion response.
	/// </summary>
	public class SopAppPromotionManager
	{
		private SopJsonObject request;

		/// <summary>
		/// Starts the request on pBehaviour; the answer, or an empty text on failure, is posted
		/// as MSG_RESPONSE_SHOPPROMOTION.
		/// </summary>
		public void InitData(MonoBehaviour pBehaviour)
		{
			request = new SopJsonObject();
			request.InitData(SopUrlHelper.getInstance().getPromotionInfoUrl(), new System.Action<string>(OnResponsePromotionInfo), pBehaviour);
		}

		private void OnResponsePromotionInfo(string pResponse)
		{
			request = null;
			JALVEDOR.NC.NotificationCenter.Instance.Notify<string>(SopManagerNotification.MSG_RESPONSE_SHOPPROMOTION, pResponse);
		}
	}
}
