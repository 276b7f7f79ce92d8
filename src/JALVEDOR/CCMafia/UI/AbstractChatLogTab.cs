/*
 * Base behaviour for a chat log window, shared by the world and private chats. It builds a fixed
 * pool of 16 chat rows, fills them from the shared chat log data when that data changes or the
 * window is enabled, and gates the send button behind a cooldown. Subclasses must assign
 * chatContainer before Start runs, because Start subscribes to it. They supply OnSendMessage and
 * may react to row clicks. Muting toggles the user in the shared data and then raises a change
 * notification, so every listener re-renders, this tab included.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;

namespace JALVEDOR.CCMafia.UI
{
    /// <summary>
    /// abstract chat log window shared functionality of world and private chats.
    /// </summary>
    public abstract class AbstractChatLogTab : MonoBehaviour
    {
        public GameObject chatItemPrefab;
        public UIGrid ItemRoot;
        public UIButton sendButton;
        public UISprite sendSprite;
        public UILabel chatCoolLabel;
        /// <summary>
        /// Last whole second written to the cooldown label, so the label is only rewritten when the
        /// shown number changes.
        /// </summary>
        private int displayTime;
        /// <summary>
        /// Starts in the past so that the first Update after Awake finds the cooldown already over.
        /// With ChatCoolTime 10 at Time.time 0, timeLeft is -40 and the button is enabled at once.
        /// </summary>
        private float lastSendTime = -50f;

        public List<ChatItem> Items { get; private set; }

        public DataContainer<ChatLogSharedData> chatContainer { get; protected set; }

        public virtual void Awake()
        {
            // The send button starts disabled. Update enables it once ChatEnabled is true and the
            // cooldown has run out.
            SetChatEnabled(false);
            Items = new List<ChatItem>();
        }
        
        protected virtual void OnChatItemClick(ChatItem item)
        {
        }

        protected virtual void OnChatItemMute(ChatItem item)
        {
            chatContainer.Data.ToggleMute(item.ChatData.UserId);
            // notify change to update mute items
            chatContainer.NotifyChange();
        }

        protected virtual void Start()
        {
            chatContainer.OnDataChanged += RefreshChatLogUi;

            // populate chat log ui with empties
            for (int ei = 0; ei < 16; ei++)
            {
                GameObject go = NGUITools.AddChild(ItemRoot.gameObject, chatItemPrefab);
                // Rows are named 01ChatItem through 16ChatItem, zero-padded to two digits.
                go.name = (ei + 1).ToString("d2") + "ChatItem";
                ChatItem item = go.GetComponent<ChatItem>();
                item.OnItemClick += OnChatItemClick;
                item.OnMute += OnChatItemMute;
                Items.Add(item);
            }
            ItemRoot.Reposition();

            // Fills the rows now, because OnDataChanged only fires on later changes.
            RefreshChatLogUi(chatContainer.Data);
        }

        protected virtual void RefreshChatLogUi(ChatLogSharedData data)
        {
            // Row i shows log entry i. Rows past the log length get null, which hides them. The
            // rows read chatContainer.Data rather than the passed data.
            for (int i = 0; i < Items.Count; i++)
            {
                if (i < chatContainer.Data.ChatLog.Length)
                {
                    ChatData chatData = chatContainer.Data.ChatLog.GetItem(i);
                    bool own = PlayerManager.Instance.PlayerId == chatData.UserId;
                    bool mute = chatContainer.Data.IsMuted(chatData.UserId);
                    Items[i].SetChat(chatData, own, mute);
                }
                else
                {
                    Items[i].SetChat(null, false, false);
                }
            }
            ItemRoot.Reposition();
            // The unread count is cleared only while this tab is active, so messages that arrive
            // while it is hidden keep counting.
            if (gameObject.activeSelf)
            {
                data.UnreadMessageCount = 0;
            }
        }
       
        protected virtual void OnSendMessage()
        {
        }

        /// <summary>
        /// Disables sending and stamps the send time. Update re-enables the button ChatCoolTime
        /// seconds later.
        /// </summary>
        public void OnSendClick()
        {
            OnSendMessage();
            SetChatEnabled(false);
            lastSendTime = Time.time;
        }

        public int ChatCoolTime { get; set; }

        public bool ChatEnabled { get; set; }

        public virtual void Update()
        {
            // The countdown runs only while the button is disabled and ChatEnabled is true. While
            // ChatEnabled is false the button stays disabled.
            if (!sendButton.enabled && ChatEnabled)
            {
                // Example: ChatCoolTime 10, sent at 100. At 103.4 timeLeft is 6.6 and the label
                // shows 6. At 110 the button is enabled and the label is cleared.
                float timeLeft = (lastSendTime + ChatCoolTime - Time.time);
                if (timeLeft <= 0f)
                {
                    SetChatEnabled(true);
                    chatCoolLabel.text = string.Empty;
                }
                else
                {
                    // The cast truncates, so the last half second still shows 0.
                    int tt = (int)timeLeft;
                    if (displayTime != tt)
                    {
                        displayTime = tt;
                        chatCoolLabel.text = displayTime.ToString();
                    }
                }
            }
        }

        private void SetChatEnabled(bool value)
        {
            sendButton.enabled = value;
            sendSprite.IsGrayscaled = !value;
        }

        protected virtual void OnDestroy()
        {
            // Unsubscribes so the shared container no longer calls into a destroyed tab.
            chatContainer.OnDataChanged -= RefreshChatLogUi;
        }

        void OnEnable()
        {
            // OnEnable runs before Start on the first enable, so the container may not be assigned
            // yet.
            if (chatContainer != null)
            {
                RefreshChatLogUi(chatContainer.Data);
            }
        }
    }
}
