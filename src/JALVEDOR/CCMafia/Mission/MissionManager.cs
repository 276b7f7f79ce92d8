/*
 * Keeps the player's mission progress in one shared data object that the data center publishes:
 * stars for each passed mission, the remaining mission count and when that count refreshes. Server
 * responses for passed missions and mission counts overwrite this data, and observers are notified
 * after each change. Role info is applied only when it belongs to the logged-in user. Create must
 * run before Instance is used; until then Instance is null. Create also registers the server
 * handlers and a reset notification that asks the server for a fresh count.
 */
using System.Linq;

using UnityEngine;

using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;

using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.UI;


namespace JALVEDOR.CCMafia.Mission
{
	public class MissionManager
	{
		private static MissionManager instance;

		private MissionSharedData sharedData;
		private DataContainer<MissionSharedData> sharedDataContainer;
		
		private MissionManager()
		{
			sharedData = new MissionSharedData();
			
			// The container publishes sharedData, so each change below ends with NotifyChange for
			// observers to see it.
			sharedDataContainer = DataCenter.Instance.CreateData<MissionSharedData>("JALVEDOR.SharedData.MissionSharedData.Data", sharedData);
			
			// Server Message Registration
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_PASSECTYPE>(OnMessageReceived_MSG_RESP_PASSECTYPE, CCMafiaServerConnection.StateGame);
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ADDECTYPENUM>(OnMessageReceived_MSG_RESP_ADDECTYPENUM, CCMafiaServerConnection.StateGame);
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, CCMafiaServerConnection.StateGame);
			
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.MissionManager.MISSION_MANAGER_RESET_MISSION_COUNT", OnRequestToResetMissionCounterReceived);
		}
		
		public static void Create()
		{
			if(instance == null)
			{
				instance = new MissionManager();
			}
		}
		
		public static MissionManager Instance
		{
			get
			{
				return instance;
			}
		}
		
		public void Clear()
		{
			sharedData.Clear();
			sharedDataContainer.NotifyChange();
		}
		
		private void OnRequestToResetMissionCounterReceived()
		{
			MSG_REQUEST_ADDECTYPENUM request = MsgFactory.Create<MSG_REQUEST_ADDECTYPENUM>();

			CCMafiaServerConnection.Instance.SendMessage(request);
		}
		
		private void OnMessageReceived_MSG_RESP_PASSECTYPE(JALVEDOR.Network.IMessage pMesssage)
		{

			MSG_RESP_PASSECTYPE response = NetMsg.Cast<MSG_RESP_PASSECTYPE>(pMesssage);
			
			// Resetting first drops missions that are missing from this response instead of
			// leaving their old stars in place.
			sharedData.ResetPassedMissionInfo();
			
			for(int i = 0; i < response.DataLen; i++)
			{
				sharedData.SetPassedMissionInfo(response.Data[i].EctypeId, response.Data[i].Star);				
			}
			
			sharedDataContainer.NotifyChange();
		}
		
		public void UpdateMissionProgress(int pMissionID, byte pWinFlag)
		{
			int flameCount = UIUtil.GetFlameCount(pWinFlag);

			// Stars only go up: with 2 stored, a flameCount of 3 is saved and announced, while 1
			// leaves 2 and sends nothing.
			if(flameCount > sharedData.GetStarCount(pMissionID))
			{
				sharedData.SetPassedMissionInfo(pMissionID, flameCount);
				
				sharedDataContainer.NotifyChange();
			}
		}
		
		private void OnMessageReceived_MSG_RESP_ADDECTYPENUM(JALVEDOR.Network.IMessage pMesssage)
		{
			MSG_RESP_ADDECTYPENUM response = NetMsg.Cast<MSG_RESP_ADDECTYPENUM>(pMesssage);

			// The refresh is stored as absolute seconds, so a current time of 1000 plus a refresh
			// of 60 gives 1060.
			sharedData.SetMissionCountInfo (response.EctypeNum, Time.GetCurrentTimeStampSec() + (int)response.EctypeRefreshTime);
			
			sharedDataContainer.NotifyChange();
		}
		
		private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(JALVEDOR.Network.IMessage pMesssage)
		{
			MSG_DBSERVER_ROLEINFO response = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMesssage);
			
			if(response.UserId != JALVEDOR.CCMafia.Authentication.AuthManager.Instance.UserID)
			{
				return;
			}
			
			sharedData.SetMissionCountInfo (response.EctypeNum, Time.GetCurrentTimeStampSec() + (int)response.EctypeRefreshTime);
			
			sharedDataContainer.NotifyChange();
		}
	}
}
