/*
 * Keeps the local player's magic state in a MagicSharedData object and publishes it through a
 * DataCenter container. It also links UI notifications to the game server. Create must run once
 * before Instance returns anything, and its private constructor registers the server response
 * handlers and the notification listeners. The notification handlers only send upgrade, speed-up
 * and buy requests. Changes to state arrive later through the response handlers, which write to
 * sharedData and then call NotifyChange so that observers of the container see the new values.
 */
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.Network;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.Magic
{
	/// <summary>
	/// Magic manager.
	/// </summary>
	public class MagicManager
	{
        /// <summary>
        /// Stays null until Create runs, and Instance returns it as is, so reading Instance before
        /// Create gives null.
        /// </summary>
        private static MagicManager instance;   // sigleton
        private MagicSharedData sharedData;
        /// <summary>
        /// Wraps sharedData under the DataCenter key; each change to sharedData here is followed by
        /// NotifyChange on this container so observers pick it up.
        /// </summary>
        private DataContainer<MagicSharedData> sharedDataContainer;

        private MagicManager()
        {
            sharedData = new MagicSharedData();
            sharedDataContainer = DataCenter.Instance.CreateData<MagicSharedData>("JALVEDOR.SharedData.MagicSharedData.Data", sharedData);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MAGICINFO>(OnMessageReceived_MSG_RESP_MAGICINFO, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEMAGIC>(OnMessageReceived_MSG_RESP_UPGRADEMAGIC, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEMAGICCOMPLETE>(OnMessageReceived_MSG_RESP_UPGRADEMAGICCOMPLETE, CCMafiaServerConnection.StateGame);
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BUYMAGICPROPS>(OnMessageReceived_MSG_RESP_BUYMAGICPROPS, CCMafiaServerConnection.StateGame);

            // UI code triggers requests by posting these notifications: the upgrade and buy
            // notifications carry the magic ID as an int, while the speed-up notification carries
            // no argument.
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Magic.MAGIC_UPGRADE_MAGIC", this.UpgradeMagicNotificationHandler);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Magic.MAGIC_SPEED_UPGRADE_MAGIC", this.SpeedUpgradeMagicNotificationHandler);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", this.BuyMagicNotificationHandler);
        }

        public static MagicManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Create Singleton
        /// </summary>
        public static void Create()
        {
            // Repeated calls keep the first instance, so the handlers and listeners are registered
            // only once.
            if (instance == null)
            {
                instance = new MagicManager();
            }
        }

        /// <summary>
        /// Clear this instance.
        /// </summary>
        public void Clear()
        {
            // Observers are notified after the data is emptied so they can drop what they display.
            sharedData.Clear();
            sharedDataContainer.NotifyChange();
        }

        #region Notification response

        private void UpgradeMagicNotificationHandler(int pMagicId)
        {
            var requestMsg = MsgFactory.Create<MSG_REQUEST_UPGRADEMAGIC>();
            requestMsg.magicID = pMagicId;
            CCMafiaServerConnection.Instance.SendMessage(requestMsg);
        }

        private void SpeedUpgradeMagicNotificationHandler()
        {
            // Unlike the other two requests, this one is sent without a magic ID.
            var requestMsg = MsgFactory.Create<MSG_REQUEST_SPEEDUPGRADEMAGIC>();
            CCMafiaServerConnection.Instance.SendMessage(requestMsg);
        }

        private void BuyMagicNotificationHandler(int pMagicId)
        {
            var requestMsg = MsgFactory.Create<MSG_REQUEST_BUYMAGICPROPS>();
            requestMsg.magicID = pMagicId;
            CCMafiaServerConnection.Instance.SendMessage(requestMsg);
        }

        #endregion

        #region Helper

        // Get the magic level
        public int GetMagicLevel(int pMagicID)
        {
            return this.sharedData.GetMagicLevel(pMagicID);
        }

        #endregion

        private void OnMessageReceived_MSG_RESP_MAGICINFO(IMessage pMsg)
        {
            var message = NetMsg.Cast<MSG_RESP_MAGICINFO>(pMsg);
            // Messages whose UserId differs from the logged-in user leave sharedData untouched.
            if (message.UserId == AuthManager.Instance.UserID)
            {
                // Resetting first makes the message a full snapshot: magic missing from Data does
                // not keep an earlier level.
                sharedData.ResetData();
                for (int i = 0; i < message.DataLen; i++)
                {
                    sharedData.SetMagicLevel(message.Data[i].MagicId, message.Data[i].LevelId);
                }
                for(int nSlotId = 0; nSlotId < message.CompleteMagicLen; ++nSlotId)
                {
                    // The slot index is the array position, so CompleteMagic[0] goes to slot 0,
                    // and so on up to CompleteMagicLen - 1.
                    sharedData.SetMagicSlot(nSlotId, message.CompleteMagic[nSlotId]);
                }

                // upgrading magic info
                if(message.UpgradeMagicId >= 0)
                {
                    // NeedTime is seconds remaining, and adding the current timestamp stores an
                    // absolute end time: NeedTime 120 at timestamp 1000 stores 1120. A negative
                    // UpgradeMagicId is recorded as (-1, 0), meaning no upgrade is in progress.
                    sharedData.SetMagicUpgradingInfo(message.UpgradeMagicId, message.NeedTime + Time.GetCurrentTimeStampSec());
                }
                else
                {
                    sharedData.SetMagicUpgradingInfo(-1, 0);
                }

                sharedDataContainer.NotifyChange();
            }
        }

        private void OnMessageReceived_MSG_RESP_BUYMAGICPROPS(IMessage pMsg)
        {
            var message = NetMsg.Cast<MSG_RESP_BUYMAGICPROPS>(pMsg);
            // The bought magic goes into whichever slot sharedData reports as the next empty one;
            // only magicID is read from the response.
            int pSlotId = sharedData.GetNextEmptySlotID();
            sharedData.SetMagicSlot(pSlotId, message.magicID);
            sharedDataContainer.NotifyChange();
        }

        private void OnMessageReceived_MSG_RESP_UPGRADEMAGIC(IMessage pMsg)
        {
            var message = NetMsg.Cast<MSG_RESP_UPGRADEMAGIC>(pMsg);
            // Converts the relative needTime into an absolute end time, just as the info response
            // does.
            this.sharedData.SetMagicUpgradingInfo(message.magicID, message.needTime + Time.GetCurrentTimeStampSec());
            sharedDataContainer.NotifyChange();
        }

        private void OnMessageReceived_MSG_RESP_UPGRADEMAGICCOMPLETE(IMessage pMsg)
        {
            var message = NetMsg.Cast<MSG_RESP_UPGRADEMAGICCOMPLETE>(pMsg);
            // Clears the upgrading marker with the same (-1, 0) pair that the info response uses
            // when nothing is upgrading.
            this.sharedData.SetMagicUpgradingInfo(-1, 0);

            // update magic level
            int nLevel = this.sharedData.GetMagicLevel(message.magicID);
            this.sharedData.SetMagicLevel(message.magicID, nLevel);

            sharedDataContainer.NotifyChange();
        }
	}
}
