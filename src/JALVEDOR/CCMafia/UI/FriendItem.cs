/*
 * One row in the friends list. SetFriend stores the friend's id and name, shows the name, and
 * enables private chat only when the friend is online. View, private chat and remove taps are
 * raised as events for the friends tab to handle. The first two carry the stored id and name;
 * remove carries the row itself.
 */
using System;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
    public class FriendItem : MonoBehaviour
    {
        public UILabel nameLabel;
        public UISprite privateChatSprite;
        public UIButton privateChatButton;

        public event Action<long, string> OnPrivateChat;
        public event Action<long, string> OnViewPlayerBase;
        public event Action<FriendItem> OnRemoveFriend;

        /// <summary>
        /// Reads the button's enabled state. Setting it also greys the chat sprite whenever chat is
        /// disabled.
        /// </summary>
        public bool ChatEnabled
        {
            get
            {
                return privateChatButton.enabled;
            }
            set
            {
                privateChatButton.enabled = value;
                privateChatSprite.IsGrayscaled = !value;
            }
        }

        public long FriendId { get; private set; }

        public string FriendName { get; private set; }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void OnView_NGUI()
        {
            if (OnViewPlayerBase != null)
            {
                OnViewPlayerBase(FriendId, FriendName);
            }
        }

        public void OnPrivateChat_NGUI()
        {
            if (OnPrivateChat != null)
            {
                OnPrivateChat(FriendId, FriendName);
            }
        }

        public void OnRemove_NGUI()
        {
            if (OnRemoveFriend != null)
            {
                // Passes the row itself so the handler can position a popup at it and read its id
                // and name.
                OnRemoveFriend(this);
            }
        }

        public void SetFriend(long id, string name, bool online)
        {
            FriendId = id;
            FriendName = name;
            ChatEnabled = online;
            nameLabel.text = FriendName;
        }
    }
}
