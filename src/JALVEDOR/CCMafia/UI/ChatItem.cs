/*
 * One row of a chat log. SetChat hides the row when given no message. Otherwise it shows the
 * message, choosing the own-name label and right alignment for the player's own messages, and the
 * other-name label, left alignment and a mute state icon for everyone else. Row clicks and mute
 * taps are raised as events carrying the row itself, which the owning log handles. The row starts
 * hidden in Awake until it receives data.
 */
using System;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{
    public class ChatItem : MonoBehaviour
    {
        public UILabel OwnNameLabel;
        public UILabel NameLabel;
        public UILabel TextLabel;
        public UISprite muteOnSprite;
        public UISprite muteOffSprite;

        public event Action<ChatItem> OnMute;
        public event Action<ChatItem> OnItemClick;

        private int id;

        public ChatData ChatData { get; private set; }

        void Awake()
        {
            NGUITools.SetActive(gameObject, false);
        }

        public void SetChat(ChatData cd, bool ownChat, bool mute)
        {
            ChatData = cd;

            // A null message hides the whole row. This is how unused pool rows stay invisible.
            if (ChatData == null)
            {
                NGUITools.SetActive(gameObject, false);
            }
            else
            {
                NGUITools.SetActive(gameObject, true);
                // Both name labels get the same text; only which one is visible differs.
                OwnNameLabel.text = TextHelper.GetFormatedText(1864, ChatData.PlayerName);
                NameLabel.text = TextHelper.GetFormatedText(1864, ChatData.PlayerName);
                TextLabel.text = ChatData.Message;

                NGUITools.SetActive(NameLabel.gameObject, !ownChat);
                NGUITools.SetActive(OwnNameLabel.gameObject, ownChat);
                // Own messages hide both mute icons, so the player cannot mute themselves.
                if (ownChat)
                {
                    TextLabel.pivot = UIWidget.Pivot.Right;
                    NGUITools.SetActive(muteOnSprite.gameObject, false);
                    NGUITools.SetActive(muteOffSprite.gameObject, false);
                }
                else
                {
                    TextLabel.pivot = UIWidget.Pivot.Left;
                    // Exactly one of the two mute icons shows, reflecting the current mute state.
                    NGUITools.SetActive(muteOnSprite.gameObject, mute);
                    NGUITools.SetActive(muteOffSprite.gameObject, !mute);
                }
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // Renames the object only when the id changes. Example: 42 gives 00042item.
                // Because id starts at 0, setting 0 never renames.
                if (value != id)
                {
                    id = value;
                    gameObject.name = id.ToString("D5") + "item";
                }
            }
        }

        public void OnMuteClick()
        {
            if (OnMute != null)
            {
                OnMute(this);
            }
        }

        public void OnClick()
        {
            if (OnItemClick != null)
            {
                OnItemClick(this);
            }
        }

    }
}
