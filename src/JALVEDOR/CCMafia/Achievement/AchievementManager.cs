/*
 * Keeps the client's achievement state in a shared data container and in sync with the server.
 * Full lists and single updates from the server are written into AchievementSharedData, then
 * NotifyChange is called so observers of the container see them. A reward notification carrying an
 * achievement id is turned into a request message to the server. Create must run before Instance
 * is read, since Instance never builds the object itself.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.Achievement
{
	public class AchievementManager
	{
		/// <summary>
		/// Stays null until Create runs.
		/// </summary>
		private static AchievementManager instance;

		private AchievementSharedData sharedData;
		private JALVEDOR.DC.DataContainer<AchievementSharedData> sharedDataContainer;		

		private AchievementManager()
		{
			// create share data
			sharedData = new AchievementSharedData();
			sharedDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<AchievementSharedData>("JALVEDOR.SharedData.AchievementSharedData.Data", sharedData);
			
			// register to network
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ACHIEVEMENTINFO>(
				OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO, CCMafiaServerConnection.StateGame);
			
			// Both server handlers are registered for StateGame only.
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPDATEACHIEVEMENT>(
				OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT, CCMafiaServerConnection.StateGame);

			NotificationCenter.Instance.AddListener<int>(
				"JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", GainRewardNotificationHandler);
		}

		public static AchievementManager Instance
		{ 
			get
			{
				return instance;
			}
		}
		
		public static void Create()
		{
			// Repeated calls keep the first instance, so the constructor's registrations happen
			// once.
			if(instance == null)
			{
				instance = new AchievementManager();
			}
		}

		public void Clear()
		{
			sharedData.Clear();
			sharedDataContainer.NotifyChange();
		}

		private void GainRewardNotificationHandler(int pAchievementID)
		{
			MSG_REQUEST_GAINACHIEVEMENTAWARD msg	= MsgFactory.Create<MSG_REQUEST_GAINACHIEVEMENTAWARD>();
			msg.TaskId								= pAchievementID;
			
			CCMafiaServerConnection.Instance.SendMessage(msg);
		}
		
		private void OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_ACHIEVEMENTINFO msg = NetMsg.Cast<MSG_RESP_ACHIEVEMENTINFO>(pMsg);
			// Lists for other users are ignored. ResetData runs first, so achievements missing
			// from the new list do not survive.
			if(msg.UserId == Authentication.AuthManager.Instance.UserID)
			{
				sharedData.ResetData();
				
				for(int i = 0; i < msg.DataLen; ++i)
				{
					sharedData.SetAchievementInfo(msg.Data[i].TaskId, msg.Data[i]);
				}
				sharedDataContainer.NotifyChange();
			}
		}
		
		private void OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_UPDATEACHIEVEMENT msg = NetMsg.Cast<MSG_RESP_UPDATEACHIEVEMENT>(pMsg);
			// Unlike the full list, a single update has no user check and overwrites only the
			// entry keyed by its TaskId.
			sharedData.SetAchievementInfo(msg.Data.TaskId, msg.Data);
			sharedDataContainer.NotifyChange();
		}
	}
}
