/*
 * Chat window scene with world, private and friends tabs, each created from a prefab under
 * TabPoint. At most one tab is active at a time. lastSetTabAction records the mode method that ran
 * last, and serves both as the current-tab state and as the way to reapply it. During SetupDialog
 * all tabs are hidden and toggle callbacks are ignored. When the show animation ends, the toggles
 * are synced to the remembered tab and that tab is activated. Viewing a player's base stores the
 * tab in a static field, closes every dialog and leaves a callback that reopens the window later
 * on the same tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.UI
{

    public class ChatSection : SlidingWindowSceneController
    {

        private const string WINDOW_SCENE_NAME = "Chat";

        private enum Tab
        {
            World, Private, Friends
        }

        public UIToggle worldTaggle;
        public UIToggle privateTaggle;
        public UIToggle friendsTaggle;
        public GameObject worldChatPrefab;
        public GameObject privateChatPrefab;
        public GameObject friendsListPrefab;
        public GameObject TabPoint;
        private WorldChatTab worldChatTab;
        private PrivateChatTab privateChatTab;
        private FriendsTab friendsTab;

        /// <summary>
        /// Holds OnWorldMode, OnPrivateMode or OnFriendsMode. GetCurrentTab compares against these
        /// to recover the tab.
        /// </summary>
        private Action lastSetTabAction;

        //use to prevent messagging or other con
        private bool ignoreTabs = false;

        /// <summary>
        /// Static, so it outlives the window instance that is closed when a player base is viewed.
        /// SetupDialog reads it once and then resets it to World.
        /// </summary>
        private static Tab previousInstanceTab = Tab.World;

        private T CreatePrefab<T>(GameObject prefab, GameObject parent) where T : Component
        {
            GameObject value = NGUITools.AddChild(parent, prefab);
            return value.GetComponent<T>();
        }

        private void Init()
        {
            worldChatTab = CreatePrefab<WorldChatTab>(worldChatPrefab, TabPoint);
            privateChatTab = CreatePrefab<PrivateChatTab>(privateChatPrefab, TabPoint);
            friendsTab = CreatePrefab<FriendsTab>(friendsListPrefab, TabPoint);
            worldChatTab.OnViewPlayerBase += OnView;
            friendsTab.OnViewPlayerBase += OnView;
            worldChatTab.OnPrivateChat += OnBeginPrivateChat;
            friendsTab.OnPrivateChat += OnBeginPrivateChat;
            worldChatTab.OnAddFriend += OnAddFriend;
            OnWorldMode();
        }


        public void OnWorldMode_NGUI()
        {
            // Toggles fire when they are switched off as well as on, so only the toggle being
            // switched on acts. ignoreTabs blocks these callbacks while setup and the show
            // animation change the toggles.
            if (UIToggle.current.value && !ignoreTabs)
            {
                OnWorldMode();
            }
        }

        public void OnPrivateMode_NGUI()
        {
            if (UIToggle.current.value && !ignoreTabs)
            {
                OnPrivateMode();
            }
        }

        public void OnFriendsMode_NGUI()
        {
            if (UIToggle.current.value && !ignoreTabs)
            {
                OnFriendsMode();
            }
        }

        public void OnBeginPrivateChat(long id, string name)
        {
            // Sets the chat target before the private tab is shown, so it opens on that user.
            privateChatTab.SetChatTarget(id, name);
            worldTaggle.value = false;
            privateTaggle.value = true;
            friendsTaggle.value = false;
            OnPrivateMode();
        }

        private void OnAddFriend(long id, string name)
        {
            // Builds friend data from the id and name, asks the chat manager to add the friend,
            // then switches to the friends tab.
            var fd = new SharedData.FriendData(){Id = id, Name = name};
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_AddFriend", fd);

            worldTaggle.value = false;
            privateTaggle.value = false;
            friendsTaggle.value = true;
            OnFriendsMode();
        }

        public void OnWorldMode()
        {
            NGUITools.SetActive(worldChatTab.gameObject, true);
            NGUITools.SetActive(privateChatTab.gameObject, false);
			NGUITools.SetActive(friendsTab.gameObject, false);
            // Recording the method here is what GetCurrentTab and ShowAnimationFinished later rely
            // on.
            lastSetTabAction = OnWorldMode;
        }

        public void OnPrivateMode()
        {
            NGUITools.SetActive(privateChatTab.gameObject, true);
            NGUITools.SetActive(worldChatTab.gameObject, false);
			NGUITools.SetActive(friendsTab.gameObject, false);
            lastSetTabAction = OnPrivateMode;
        }

        public void OnFriendsMode()
        {
            NGUITools.SetActive(worldChatTab.gameObject, false);
            NGUITools.SetActive(privateChatTab.gameObject, false);
            NGUITools.SetActive(friendsTab.gameObject, true);
            lastSetTabAction = OnFriendsMode;
        }

        /// <summary>
        /// Hides all three tabs without touching lastSetTabAction, so the remembered tab survives.
        /// </summary>
        private void OnNoneMode()
        {
            NGUITools.SetActive(worldChatTab.gameObject, false);
            NGUITools.SetActive(privateChatTab.gameObject, false);
			NGUITools.SetActive(friendsTab.gameObject, false);
        }

        private Tab GetCurrentTab()
        {
            // Falls back to World when no mode has run yet.
            Tab readout = Tab.World;
            // Delegate equality compares method and target, so a cast of this instance's method
            // matches the stored delegate.
            if (lastSetTabAction == (Action)OnWorldMode)
            {
                readout = Tab.World;
            }
            else if (lastSetTabAction == (Action)OnPrivateMode)
            {
                readout = Tab.Private;
            }
            else if (lastSetTabAction == (Action)OnFriendsMode)
            {
                readout = Tab.Friends;
            }
            return readout;
        }

        private Action GetSetupActionForTab(Tab pTab)
        {
            Action readout = OnWorldMode;
            if (pTab == Tab.World)
            {
                readout = OnWorldMode;
            }
            else if (pTab == Tab.Private)
            {
                readout = OnPrivateMode;
            }
            else if (pTab == Tab.Friends)
            {
                readout = OnFriendsMode;
            }

            return readout;
        }

        public void OnView(long id, string name)
        {
            // The tab must be saved before OnClose, because closing tears down this window.
            previousInstanceTab = GetCurrentTab();

            OnClose();

            // Hands the scene a restore callback before requesting the base view. The callback is
            // static because this instance will be gone by then.
            NotificationCenter.Instance.Notify(
                "JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE",
                new Action(OnWindowRestored));
            NotificationCenter.Instance.Notify(
                "JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE",
                id);
        }

        private static void OnWindowRestored()
        {
            OpenWindow();
        }

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            // Creates and wires the tabs for each setup. Init ends by calling OnWorldMode, which
            // the next line overrides with the remembered tab.
            Init();

            ignoreTabs = true;

            lastSetTabAction = GetSetupActionForTab(previousInstanceTab);
            previousInstanceTab = Tab.World;

            // Keeps every tab hidden until the show animation finishes.
            OnNoneMode();

            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow()
        {
            var param = new Dictionary<string, object>();
            // The window slides in from the left.
            param[PARAM_SLIDE_START] = SlidingWindowSceneController.SlidePosition.Left;

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), param);
        }

        protected override void HideAnimationFinished()
        {
            // Hides the tabs at the end of the hide animation; lastSetTabAction is left as it is.
            OnNoneMode();
            base.HideAnimationFinished();
        }

        protected override void ShowAnimationFinished()
        {
            Tab currentTab = GetCurrentTab();
            // The toggles are set while ignoreTabs is still true, so their callbacks do not switch
            // tabs. Exactly one toggle is switched on.
            worldTaggle.value = currentTab == Tab.World;
            privateTaggle.value = currentTab == Tab.Private;
            friendsTaggle.value = currentTab == Tab.Friends;
            if (lastSetTabAction != null)
            {
                lastSetTabAction();
            }
            // Tab toggles react again only once the window is fully shown.
            ignoreTabs = false;
            base.ShowAnimationFinished();
        }

        public void OnClose()
        {
            WindowManager.Instance.PopAllDialogs();
        }

        void OnDestroy()
        {
            // Unsubscribes from the child tabs' events.
            worldChatTab.OnViewPlayerBase -= OnView;
            friendsTab.OnViewPlayerBase -= OnView;
            worldChatTab.OnPrivateChat -= OnBeginPrivateChat;
            friendsTab.OnPrivateChat -= OnBeginPrivateChat;
            worldChatTab.OnAddFriend -= OnAddFriend;

        }
    }
}
