/*
 * Friends list tab backed by shared friend data. Awake fetches the data container and creates one
 * hidden remove-confirmation popup. Start builds a pool of 30 hidden rows, fills them, and then
 * subscribes to data changes. The rows' view and chat events are relayed outward, while a remove
 * tap opens the popup beside the row and confirmation sends the remove-friend notification. Each
 * enable asks the chat manager to check which friends are online, and each disable hides the
 * popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
    public class FriendsTab : MonoBehaviour
    {
        public GameObject removeConfirmPrefab;
        private RemoveFriendConfirm removeConfirm;
        public GameObject friendItem;
        public UIGrid grid;
        private DataContainer<ChatFriendSharedData> chatFriendsDataContainer;

        private List<FriendItem> friendItems = new List<FriendItem>();

        public event Action<long, string> OnPrivateChat;

        public event Action<long, string> OnViewPlayerBase;


        void Awake()
        {
            chatFriendsDataContainer =
                DataCenter.Instance.GetData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data");

            // A single popup is shared by all rows. It starts inactive and is only moved and shown
            // on a remove tap.
            GameObject popup = NGUITools.AddChild(grid.gameObject, removeConfirmPrefab);
            NGUITools.SetActive(popup, false);
            removeConfirm = popup.GetComponent<RemoveFriendConfirm>();
            removeConfirm.OnRemoveConfirm += OnRemoveFriendConfirmed;
        }

        void Start()
        {
            // populate friend list ui with empties
            for (int ei = 0; ei < 30; ei++)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, friendItem);
                NGUITools.SetActive(go, false);
                go.name = (ei + 1).ToString("d2") + "_fid";
                FriendItem item = go.GetComponent<FriendItem>();
                friendItems.Add(item);
                item.OnViewPlayerBase += OnViewPlayerBase_Relay;
                item.OnPrivateChat += OnPrivateChat_Relay;
                item.OnRemoveFriend += OnTryRemoveFriend;
            }

            // Fills the rows once before subscribing, because the data may already be present.
            RefreshLog(chatFriendsDataContainer.Data);

            chatFriendsDataContainer.OnDataChanged += RefreshLog;
        }

        void OnEnable()
        {
            // Requests fresh online states every time the tab is shown.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_CHECKFRIENDSONLINE");
        }

        void OnDisable()
        {
            NGUITools.SetActive(removeConfirm.gameObject, false);
        }

        void OnViewPlayerBase_Relay(long id, string name)
        {
            if (OnViewPlayerBase != null)
            {
                OnViewPlayerBase(id, name);
            }
        }

        void OnPrivateChat_Relay(long id, string name)
        {
            if (OnPrivateChat != null)
            {
                OnPrivateChat(id, name);
            }
        }

        void OnTryRemoveFriend(FriendItem fi)
        {
            // Places the popup one world unit to the right of the tapped row and loads that row's
            // friend into it.
            removeConfirm.transform.position = fi.transform.position + Vector3.right * 1f;
            removeConfirm.SetRemoveUser(fi.FriendId,fi.FriendName);
            NGUITools.SetActive(removeConfirm.gameObject, true);
        }

        void OnRemoveFriendConfirmed(long id,string name)
        {
            // Only the id is sent. The popup is hidden right away, and the list updates through
            // the data change event.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_RemoveFriend", id);
            NGUITools.SetActive(removeConfirm.gameObject, false);
        }

        void RefreshLog(ChatFriendSharedData data)
        {
            // Hides every row first, so rows of removed friends disappear.
            foreach (var item in friendItems)
            {
                NGUITools.SetActive(item.gameObject, false);
            }

            int i = 0;
            // Rows are filled in the order Values enumerates. Once 30 rows are used, the remaining
            // entries are skipped.
            foreach (FriendData friendData in data.Friends.Values)
            {
                if (i < 30)
                {
                    FriendItem v = friendItems[i];
                    v.SetFriend(friendData.Id, friendData.Name, friendData.Online);
                    i++;
                    NGUITools.SetActive(v.gameObject, true);
                }
            }
            // Repositions the grid after rows were shown or hidden.
            grid.Reposition();

        }
        void OnDestroy()
        {
            // Unsubscribes so the shared container stops calling into a destroyed tab.
            chatFriendsDataContainer.OnDataChanged -= RefreshLog;
        }
    }
}
