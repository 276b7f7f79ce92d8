/*
 * Popup shown for a clicked chat entry, offering view, private message and add-friend actions.
 * SetItem places it at the entry, shows the name, enables the friend button as the caller decides,
 * and disables private messaging until an online check answers. The check is sent as a
 * notification. The response listener stays registered for the popup's lifetime and enables
 * messaging only when the reply is for the current user and that user is online. The action
 * buttons raise events with the stored user's id and name.
 */
using System;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.UI
{
    /// <summary>
    /// after clicking chat item in the world and private chat this dialog pops up to show the user 
    /// name at the item's location, with add friend, private message and view buttons.
    /// </summary>
    public class ChatUserInfo : MonoBehaviour
    {
        public UILabel NameLabel;
        public UISprite friendButtonSprite;
        public GameObject priavteMessageButton;
        private ChatData chatData;

        public event Action<long, string> OnPrivateChat;
        public event Action<long, string> OnViewPlayerBase;
        public event Action<long, string> OnAddFriend;

        void Awake()
        {
            NotificationCenter.Instance.AddListener<long, bool>(
                "JALVEDOR.NC.Manager.Chat.RESPONSE_ID_ONLINE", OnResponseOnline);
        }

        void OnDestroy()
        {
            NotificationCenter.Instance.RemoveListener<long, bool>(
                "JALVEDOR.NC.Manager.Chat.RESPONSE_ID_ONLINE",
                OnResponseOnline);
        }
        
        public void SetItem(Vector3 pos, ChatData chatData, bool friendable)
        {
            this.chatData = chatData;
            transform.position = pos;
            // The position is set in world space, then nudged 16 units up in local space so the
            // popup sits above the entry.
            transform.localPosition += new Vector3(0f, 16f, 0f);
            NameLabel.text = this.chatData.PlayerName;
            UIUtil.SetButtonEnabled(friendButtonSprite, friendable);
            // Private messaging stays disabled until a positive online response arrives.
            UIUtil.SetButtonEnabled(priavteMessageButton, false);
            NotificationCenter.Instance.Notify(
                "JALVEDOR.NC.Manager.Chat.CHECK_ID_ONLINE", chatData.UserId);
        }

        private void OnResponseOnline(long id, bool online)
        {
            // Replies for other ids, such as the previously shown user, are ignored. An offline
            // reply leaves the button disabled.
            if (online && id == chatData.UserId)
            {
                UIUtil.SetButtonEnabled(priavteMessageButton, true);
            }
        }

        public void OnView_NGUI()
        {
            if (OnViewPlayerBase != null)
            {
                OnViewPlayerBase(chatData.UserId, chatData.PlayerName);
            }
        }

        public void OnPrivateChat_NGUI()
        {
            if (OnPrivateChat != null)
            {
                OnPrivateChat(chatData.UserId, chatData.PlayerName);
            }
        }

        public void OnAddFriend_NGUI()
        {
            if (OnAddFriend != null)
            {
                OnAddFriend(chatData.UserId, chatData.PlayerName);
            }
        }
    }

}
