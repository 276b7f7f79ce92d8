/*
 * Runs in-game chat and friend tracking as a lazily created singleton, linking notification-center
 * commands, game-server messages and three shared data objects published through the data center.
 * Commands build and send requests to the server. The registered response handlers decode UTF-8
 * names and texts through ChatCoder, update the world chat, private chat or friend data, and call
 * NotifyChange on the matching container. Friend-status replies are read according to currentMode,
 * which the most recent status request sets.
 */
using System;
using UnityEngine;

using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.Chat
{
    /// <summary>
    /// 
    /// Chat Manager handles all details of in-game chat communication
    /// 
    /// </summary>
    public class ChatManager
    {
        /// <summary>
        /// Which kind of status request was sent last; it decides how the next
        /// MSG_RESP_FRIENDSTATUS is read.
        /// </summary>
        private enum Response_FriendStatus_Mode
        {
            None = 0,
            SingleId,
            FriendsList
        }

        public static ChatManager Instance
        {
            get
            {
                return ChatManager.instance;
            }
        }

        /// <summary>
        /// Instance stays null until this is called; repeated calls keep the first instance.
        /// </summary>
        public static void Create()
        {
            if (instance == null)
            {
                instance = new ChatManager();
            }
        }

        /// <summary>
        /// Empties the friends, private chat and world chat data, notifying each container so its
        /// listeners see the empty state.
        /// </summary>
        public void Clear()
        {
            sharedFriendData.Clear();
            sharedFriendDataContainer.NotifyChange();

            sharedPrivateChatData.Clear();
            sharedPrivateChatDataContainer.NotifyChange();

            sharedWorldChatData.Clear();
            sharedWorldChatDataContainer.NotifyChange();
        }
        /// <summary>
        /// Constructor, initializes all shared data and registers event listeners
        /// </summary>
        private ChatManager()
        {
            //
            // Chat Log Data
            //

            sharedWorldChatData = new ChatLogSharedData(16);
            // Publishes the data object in the data center under this key and keeps the returned
            // container for change notifications.
            sharedWorldChatDataContainer = DC.DataCenter.Instance.CreateData<ChatLogSharedData>("JALVEDOR.SharedData.ChatLogSharedData.DataWorld", sharedWorldChatData);

            sharedPrivateChatData = new ChatLogSharedData(16);
            sharedPrivateChatDataContainer = DC.DataCenter.Instance.CreateData<ChatLogSharedData>("JALVEDOR.SharedData.ChatLogSharedData.DataPrivate", sharedPrivateChatData);

            //
            // Friends Data
            //

            sharedFriendData = new ChatFriendSharedData();
            sharedFriendDataContainer = DC.DataCenter.Instance.CreateData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data", sharedFriendData);

            // create any manager to handle chat encoding/decoding for chat
            chatCoder = new ChatCoder();

            //
            // Event Listeners - from Core Loop
            //

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Chat.CHAT_POLL", this.OnChatPoll);
            NotificationCenter.Instance.AddListener<string>("JALVEDOR.NC.Manager.Chat.CHAT_SEND_WORL", this.SendWorldChat);
            NotificationCenter.Instance.AddListener<string, long>("JALVEDOR.NC.Manager.Chat.CHAT_SEND_PRIVATE", this.SendPrivateChat);

            
            NotificationCenter.Instance.AddListener<FriendData>("JALVEDOR.NC.Manager.Chat.CHAT_AddFriend", this.RequestAddFriend);
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.Chat.CHAT_RemoveFriend", this.RequestRemoveFriend);

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Chat.CHAT_CHECKFRIENDSONLINE", this.CheckFriendsListStatus);
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.Chat.CHECK_ID_ONLINE", this.CheckUserStatus);

            //
            // Registration - register for messages incoming from Game server
            //

            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_GETWORLDCHAT>(this.OnMessageReceived_MSG_RESP_GETWORLDCHAT, CCMafiaServerConnection.StateGame);            
            // Each server handler is registered for the connection's game state.
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESPONSE_CHAT>(this.OnMessageReceived_MSG_RESPONSE_CHAT, CCMafiaServerConnection.StateGame);            
            
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FRIENDLIST>(this.OnMessageReceived_MSG_RESP_FRIENDLIST, CCMafiaServerConnection.StateGame);

            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FRIENDSTATUS>(this.OnMessageReceived_MSG_RESP_FRIENDSTATUS, CCMafiaServerConnection.StateGame);
        
        }

        /// <summary>
        /// Logs the label, "Byte[] ", the length and each value; for {7, 8} with label "x" it logs
        /// "xByte[] 2, 7, 8".
        /// </summary>
        private void logBa(string lbl, byte[] b)
        {
            string full = string.Empty;
            full += "Byte[] " + b.Length;
            for (int i = 0; i < b.Length; ++i)
            {
                full += ", " + b[i];
            }
            Debug.Log(lbl + full);
        }

        #region Event Listeners
        /// <summary>
        /// Only sends the request; the reply is handled by OnMessageReceived_MSG_RESP_GETWORLDCHAT.
        /// </summary>
        public void OnChatPoll()
        {
			MSG_REQUEST_GETWORLDCHAT getWorldRequest = MsgFactory.Create<MSG_REQUEST_GETWORLDCHAT>();
			CCMafiaServerConnection.Instance.SendMessage(getWorldRequest);
        }

        /// <summary>
        /// Rejects, with a warning, an id already in the friend list or the player's own id. The
        /// friend is not stored here; friends enter sharedFriendData only through the friend-list
        /// response.
        /// </summary>
        private void RequestAddFriend(FriendData fd)
        {
            if (sharedFriendData.IsFriend(fd.Id))
            {
                Debug.LogWarning("ID [" + fd.Id + "] is already friend");
                return;
            }
            if (fd.Id == JALVEDOR.CCMafia.Authentication.AuthManager.Instance.UserID)
            {
                Debug.LogWarning("can't friend you own id");
                return;
            }

            MSG_REQUEST_ADDFRIEND request = MsgFactory.Create<MSG_REQUEST_ADDFRIEND>();
            request.ObjUserId = fd.Id;
            CCMafiaServerConnection.Instance.SendMessage(request);
        }

        /// <summary>
        /// Reuses the add-friend message with Type set to 1, then drops the friend locally at once
        /// without waiting for a reply.
        /// </summary>
        private void RequestRemoveFriend(long id)
        {
            MSG_REQUEST_ADDFRIEND request = MsgFactory.Create<MSG_REQUEST_ADDFRIEND>();
            request.ObjUserId = id;
            request.Type = 1;
            CCMafiaServerConnection.Instance.SendMessage(request);

            sharedFriendData.RemoveFriend(id);
            sharedFriendDataContainer.NotifyChange();
        }

        /// <summary>
        /// Adds every entry of the response with its decoded name, and notifies listeners once
        /// after the loop.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_FRIENDLIST(JALVEDOR.Network.IMessage pMsg)
        {
            MSG_RESP_FRIENDLIST friend_list_resp = NetMsg.Cast<MSG_RESP_FRIENDLIST>(pMsg);
            
            for(int i = 0; i < friend_list_resp.DataLen; ++i)
            {
                FriendChatUserInfo info = friend_list_resp.Data[i];

                string name = chatCoder.DecodeString(info.Name);
                FriendData fd = new FriendData() { Id = info.UserId, Name = name };
                sharedFriendData.AddFriend(fd);
            }
            
            sharedFriendDataContainer.NotifyChange();
        }
        #endregion Event Listeners
        #region Friends Status Check

        
        /// <summary>
        /// Asks about one id; the reply is forwarded as a RESPONSE_ID_ONLINE notification and not
        /// stored.
        /// </summary>
        private void CheckUserStatus(long id)
        {
            currentMode = ChatManager.Response_FriendStatus_Mode.SingleId;

            MSG_REQUEST_FRIENDSTATUS request = MsgFactory.Create<MSG_REQUEST_FRIENDSTATUS>();
            request.FriendLen = 1;
            request.Friend[0] = id;
            CCMafiaServerConnection.Instance.SendMessage(request);
        }

        /// <summary>
        /// Sends every stored friend id in the dictionary's enumeration order; replies are matched
        /// back by id, so that order does not matter.
        /// </summary>
        private void CheckFriendsListStatus()
        {
            currentMode = ChatManager.Response_FriendStatus_Mode.FriendsList;

            MSG_REQUEST_FRIENDSTATUS request = MsgFactory.Create<MSG_REQUEST_FRIENDSTATUS>();
            request.FriendLen = sharedFriendData.Friends.Count;
            int i = 0;
            foreach (FriendData fd in sharedFriendData.Friends.Values)
            {
                request.Friend[i] = fd.Id;
                ++i;
            }
            CCMafiaServerConnection.Instance.SendMessage(request);
        }

        /// <summary>
        /// A GameServerId of 255 is taken as offline and any other value as online. If no request
        /// has been sent yet, the mode is still None and the reply is only logged as an error.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_FRIENDSTATUS(JALVEDOR.Network.IMessage pMsg)
        {
            MSG_RESP_FRIENDSTATUS friend_status_resp = NetMsg.Cast<MSG_RESP_FRIENDSTATUS>(pMsg);

            if (currentMode == ChatManager.Response_FriendStatus_Mode.FriendsList)
            {
                for (int i = 0; i < friend_status_resp.FriendLen; ++i)
                {
                    MSG_RESP_FRIENDSTATUS_TEMP friend_status_temp = friend_status_resp.Friend[i];

                    FriendData fd = null;
                    // Ids no longer in the friend list are ignored.
                    sharedFriendData.Friends.TryGetValue(friend_status_temp.Friend, out fd);
                    if (fd != null)
                    {
                        fd.Online = !(friend_status_temp.GameServerId == 255);
                    }
                }
                sharedFriendDataContainer.NotifyChange();
            }
            else if (currentMode == ChatManager.Response_FriendStatus_Mode.SingleId)
            {
                // Only the first entry is read in single-id mode.
                MSG_RESP_FRIENDSTATUS_TEMP friend_status_temp = friend_status_resp.Friend[0];
                NotificationCenter.Instance.Notify<long, bool>("JALVEDOR.NC.Manager.Chat.RESPONSE_ID_ONLINE", friend_status_temp.Friend, !(friend_status_temp.GameServerId == 255));
            }
            else
            {
                Debug.LogError("OnMessageReceived_MSG_RESP_FRIENDSTATUS: Invalid Response_FriendStatus_Mode");
            }
        }
        #endregion Friends Status Check


        #region World and Private Chat
        /// <summary>
        /// Reads no more than Data.Length entries even if DataLen is larger, and appends them from
        /// last to first: with three entries, index 2 is appended first and index 0 last. A single
        /// NotifyChange follows all the appends.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_GETWORLDCHAT(JALVEDOR.Network.IMessage pMsg)
        {
            MSG_RESP_GETWORLDCHAT c = NetMsg.Cast<MSG_RESP_GETWORLDCHAT>(pMsg);

            int dataLength = Math.Min(c.DataLen, c.Data.Length);
            for (int i = dataLength - 1; i >= 0; --i)
            {
                MSG_RESP_GETWORLDCHAT_TEMP val = c.Data[i];
                 
                string name = chatCoder.DecodeString(val.Name);
                string chatText = chatCoder.DecodeString(val.Content);

                sharedWorldChatData.Append(val.UserId, name, chatText); 

            }
			
			sharedWorldChatDataContainer.NotifyChange();
        }


        /// <summary>
        /// Appends one private message, with its name and content decoded, to the private log.
        /// </summary>
        private void OnMessageReceived_MSG_RESPONSE_CHAT(JALVEDOR.Network.IMessage pMsg)
        {
            MSG_RESPONSE_CHAT c = NetMsg.Cast<MSG_RESPONSE_CHAT>(pMsg);

            string name = chatCoder.DecodeString(c.Name);
            string chatText = chatCoder.DecodeString(c.Content);

            sharedPrivateChatData.Append(c.UserId, name, chatText);
            sharedPrivateChatDataContainer.NotifyChange();
        }

        /// <summary>
        /// EncodeString cuts the text to the size of the Content buffer, but the local log gets the
        /// full text at once, under the player's own id and name.
        /// </summary>
        public void SendPrivateChat(string chatText, long targetUserId)
        {
            MSG_REQUEST_CHAT chat = MsgFactory.Create<MSG_REQUEST_CHAT>();
            chat.Type = 1; // 0: world, 1: pvt
            chat.ObjUserId = targetUserId;
            chatCoder.EncodeString(chatText, chat.Content);

            CCMafiaServerConnection.Instance.SendMessage(chat);

            sharedPrivateChatData.Append(PlayerManager.Instance.PlayerId, PlayerManager.Instance.PlayerName, chatText);
            sharedPrivateChatDataContainer.NotifyChange();
        }

        /// <summary>
        /// Type is left as MsgFactory created it, and unlike private chat nothing is added to the
        /// local log; the world log is filled only from polled responses.
        /// </summary>
        public void SendWorldChat(string chatText)
        {
            MSG_REQUEST_CHAT chat = MsgFactory.Create<MSG_REQUEST_CHAT>();             
            chatCoder.EncodeString(chatText, chat.Content);
            CCMafiaServerConnection.Instance.SendMessage(chat);
        }
        #endregion World and Private Chat


        #region Members
        private static ChatManager instance;

        // world chat
        private JALVEDOR.CCMafia.SharedData.ChatLogSharedData sharedWorldChatData;
        /// <summary>
        /// Each data object is paired with the container it was published in, and every change in
        /// this class is followed by NotifyChange on that container.
        /// </summary>
        private JALVEDOR.DC.DataContainer<JALVEDOR.CCMafia.SharedData.ChatLogSharedData> sharedWorldChatDataContainer;

        // private chat
        private JALVEDOR.CCMafia.SharedData.ChatLogSharedData sharedPrivateChatData;
        private JALVEDOR.DC.DataContainer<JALVEDOR.CCMafia.SharedData.ChatLogSharedData> sharedPrivateChatDataContainer;

        // chat friends
        private JALVEDOR.CCMafia.SharedData.ChatFriendSharedData sharedFriendData;
        private JALVEDOR.DC.DataContainer<JALVEDOR.CCMafia.SharedData.ChatFriendSharedData> sharedFriendDataContainer;

        private ChatCoder chatCoder;

        /// <summary>
        /// Starts as None and is overwritten by each status request.
        /// </summary>
        private ChatManager.Response_FriendStatus_Mode currentMode;
        #endregion Members
    }
}
