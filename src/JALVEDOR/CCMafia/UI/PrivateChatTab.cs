/*
 * Chat tab for one-to-one messages. SetChatTarget enables chat and shows the chosen recipient.
 * When no recipient is chosen yet, a refresh picks the sender of the first logged message unless
 * that sender is the local user. Sending reads and clears the input, then notifies the chat
 * manager with the text and the recipient id.
 */
using UnityEngine;

using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.Authentication;

namespace JALVEDOR.CCMafia.UI
{
    public class PrivateChatTab : AbstractChatLogTab
    {
        public UIInput inputLabel;
        public UILabel chatToLabel;

        /// <summary>
        /// A value of 0 means no recipient has been chosen yet.
        /// </summary>
        public long SelectedId { get; private set; }
        public string SelectedName { get; private set; }

        public void SetChatTarget(long id, string name)
        {
            ChatEnabled = true;

            SelectedId = id;
            SelectedName = name;
            chatToLabel.text = TextHelper.GetFormatedText(1865, new object[] { name });
        }

        protected override void RefreshChatLogUi(ChatLogSharedData data)
        {
            base.RefreshChatLogUi(data);

            if (SelectedId == 0 && data.ChatLog.Length > 0)
            {
                ChatData senderData = data.ChatLog.GetItem(0);
                if (senderData.UserId != AuthManager.Instance.JalvedorId)
                    SetChatTarget(senderData.UserId, senderData.PlayerName);
            }
        }

        public override void Awake()
        {
            base.Awake();

            // Chat stays disabled here until SetChatTarget runs.
            ChatCoolTime = 4;
            chatContainer = DataCenter.Instance.GetData<ChatLogSharedData>("JALVEDOR.SharedData.ChatLogSharedData.DataPrivate");
        }

        protected override void OnSendMessage()
        {
            base.OnSendMessage();

            // Read before clearing, because the next line empties the field.
            string chatMessage = inputLabel.value;
            inputLabel.value = string.Empty;
            NotificationCenter.Instance.Notify<string, long>("JALVEDOR.NC.Manager.Chat.CHAT_SEND_PRIVATE", chatMessage, SelectedId);
        }
    }
}
