/*
 * World chat tab. It reads the world chat log and the friend list, and clicking another player's
 * message opens an info box beside the message. The box's view-base, private-chat and add-friend
 * choices are relayed through this tab's events, and each relay hides the box first. Messages are
 * chosen from a popup list of four fixed texts instead of being typed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.Authentication;

namespace JALVEDOR.CCMafia.UI
{
    public class WorldChatTab : AbstractChatLogTab
    {
        public UIPopupList chatList;
        public GameObject  chatInfoBoxPrefab;
        public UIScrollView scrollView;

        private ChatUserInfo chatInfoBox;
        private DataContainer<ChatFriendSharedData> chatFriendsDataContainer;

        /// <summary>
        /// Raised only through the relays below. With no subscriber, the click does nothing and the
        /// box stays open.
        /// </summary>
        public event Action<long, string> OnPrivateChat;
        public event Action<long, string> OnViewPlayerBase;
        public event Action<long, string> OnAddFriend;

        public override void Awake()
        {
            base.Awake();

            ChatCoolTime = 15;
            ChatEnabled  = true;

            chatContainer = DataCenter.Instance.GetData<ChatLogSharedData>("JALVEDOR.SharedData.ChatLogSharedData.DataWorld");
            chatFriendsDataContainer = DataCenter.Instance.GetData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data");
        }

        /// <summary>
        /// Hides the info box so it does not reappear when the tab is shown again.
        /// </summary>
        private void OnDisable()
        {
            if (chatInfoBox != null)
                NGUITools.SetActive(chatInfoBox.gameObject, false);
        }


        protected override void OnChatItemClick(ChatItem item)
        {
            base.OnChatItemClick(item);

            long userId = item.ChatData.UserId;

            // Clicking one's own message hides the box instead of showing it. The add-friend
            // choice is offered only when the player is not already a friend.
            if (userId != AuthManager.Instance.UserID)
            {
                bool canAddFriend = !chatFriendsDataContainer.Data.IsFriend(userId) && !(AuthManager.Instance.UserID == userId);

                // Placed one world unit to the right of the clicked message.
                chatInfoBox.SetItem(item.transform.position + (Vector3.right * 1f), item.ChatData, canAddFriend);
                NGUITools.SetActive(chatInfoBox.gameObject, true);
                ItemRoot.Reposition();
            }
            else
                NGUITools.SetActive(chatInfoBox.gameObject, false);

        }

        protected override void Start()
        {
            base.Start();

            // The box is created in Start, so OnChatItemClick and the relays expect Start to have
            // run.
            GameObject box = NGUITools.AddChild(ItemRoot.transform.parent.gameObject, chatInfoBoxPrefab);
            NGUITools.SetActive(box, false);

            chatInfoBox = box.GetComponent<ChatUserInfo>();
            chatInfoBox.OnViewPlayerBase += OnViewPlayerBase_Relay;
            chatInfoBox.OnPrivateChat    += OnPrivateChat_Relay;
            chatInfoBox.OnAddFriend      += OnAddFriend_Relay;

            string[] infoText = new string[]
            {
                TextHelper.GetText(160),
                TextHelper.GetText(161),
                TextHelper.GetText(162),
                TextHelper.GetText(163),
            };

            // The popup's selected entry is what OnSendMessage sends.
            chatList.items = new List<string>(infoText);
        }

        private void OnViewPlayerBase_Relay(long id, string name)
        {
            if (OnViewPlayerBase != null)
            {
                NGUITools.SetActive(chatInfoBox.gameObject, false);
                OnViewPlayerBase(id, name);
            }
        }

        private void OnPrivateChat_Relay(long id, string name)
        {
            if (OnPrivateChat != null)
            { 
                NGUITools.SetActive(chatInfoBox.gameObject, false);
                OnPrivateChat(id, name);
            }
        }

        private void OnAddFriend_Relay(long id, string name)
        {
            if (OnAddFriend != null)
            { 
                NGUITools.SetActive(chatInfoBox.gameObject, false);
                OnAddFriend(id, name);
            }
        }

        protected override void OnSendMessage()
        {
            base.OnSendMessage();

            string str = chatList.value;
            // An empty selection sends nothing.
            if (str.Length > 0)
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_SEND_WORL", str);
        }
    }
}
