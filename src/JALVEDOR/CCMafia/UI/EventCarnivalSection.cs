/// <summary>
/// EventCarnival section.
/// </summary>

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.SOP;
using JALVEDOR.Network;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.UI
{
    public class EventCarnivalSection : Subsection
    {
        /// <summary>
        /// Scene name handed to WindowSceneLoader when the dialog is pushed.
        /// </summary>
        private const string WINDOW_SCENE_NAME      = "EventCarnival";

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null whenever no section is alive.
        /// </summary>
        public static EventCarnivalSection         Instance;

        /// <summary>
        /// Subscribed in Start and unsubscribed in OnDestroy, so the data center stops calling back
        /// into a destroyed section.
        /// </summary>
        private DataContainer<EventCarnivalData>    eventCarnivalDataContainer;

        public GameObject                                      gameObjectEventCarnivalItemPrefab;

        public UIGrid                                          pEventCarnivalGrid;


        /// <summary>
        /// Hashtable to store EventCarnivalItem (EventCarnivalItem.cs).
        /// </summary>
        public Hashtable                                        pHashtableObject = null;



        /// <summary>
        /// Returns without opening anything while a tutorial runs, when the shared data is missing,
        /// or when IsOpen is false. Only after all three checks pass is the dialog pushed.
        /// </summary>
        public static void OpenWindow()
        {
            if (Tutorial.TutorialManager.Instance.IsTutorialInProgress())
            {
                return;
            }

            DataContainer<EventCarnivalData> eventData = DataCenter.Instance.GetData<EventCarnivalData>("JALVEDOR.SharedData.EventCarnivalData");

            if (eventData.Data != null)
            {
                if (eventData.Data.IsOpen == false)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // No parameters are passed; the section reads its data itself in Start.
            Dictionary<string, object> parameter = new Dictionary<string, object>();

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameter);
        }

        public override void Awake()
        {
            base.Awake();

            Instance = this;
        }

        #region DataContainer EventProccess
        /// <summary>
        /// Clears the item table and detaches the change handler. This relies on Start having
        /// created the table and fetched the container.
        /// </summary>
        private void OnDestroy()
        {
            Instance = null;
            pHashtableObject.Clear();
            pHashtableObject = null;

            eventCarnivalDataContainer.OnDataChanged -= OnEventCarnivalDataGetChanged;
        }
        #endregion


        private void Start()
        {
            // The table must exist before the first call below, because InstantiateItem looks
            // items up in it.
            pHashtableObject = new Hashtable();

            eventCarnivalDataContainer = DataCenter.Instance.GetData<EventCarnivalData>("JALVEDOR.SharedData.EventCarnivalData");
            eventCarnivalDataContainer.OnDataChanged += OnEventCarnivalDataGetChanged;

            // Runs the handler once with the current data, so the list fills without waiting for a
            // change event.
            OnEventCarnivalDataGetChanged(eventCarnivalDataContainer.Data);

            SetTitle();
        }



        /// <summary>
        /// Items are keyed by list position, so a later call refreshes the item at each index in
        /// place. Items beyond the new list's length are left as they were. For example, a first
        /// list of 3 creates indices 0 to 2; a later list of 2 refreshes 0 and 1 and keeps item 2
        /// unchanged.
        /// </summary>
        private void OnEventCarnivalDataGetChanged(EventCarnivalData pData)
        {
            if (pData == null)
            {
                return;
            }

            List<EventCarnivalItemData> foundList = pData.GetList();

            if (foundList != null)
            {
                for (int i = 0; i < foundList.Count; i++)
                {
                    EventCarnivalItemData findItemData = foundList[i];

                    InstantiateItem(findItemData, i);
                }
            }
        }

        void OnRequestGoToPageEvents()
        {
        }


        void OnRequestRewardFreeGold()
        {
            SopManager.Instance.LaunchTapjoyOfferWall();
        }


        /// <summary>
        /// Shows a prompt whose message index comes from UIUtil; the reward id is not read.
        /// </summary>
        void OnRequestRewardHeroNeedMoreRoom(int pRewardId)
        {
            int textIndex = UIUtil.GetTextIndexForNotEnoughHeroSlots();

            PromptPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(textIndex), TextHelper.GetText(1) );
        }


        void DebugLog(string pStr)
        {
            SopDebugLog.Log(pStr);
        }



        /// <summary>
        /// Instantiate EventCarnivalItem(EventCarnivalItem.cs).
        /// </summary>
        /// <param name="pData"></param>
        private void InstantiateItem(EventCarnivalItemData pData, int pIndex)
        {
            // With no prefab assigned, nothing is created and existing items are not refreshed
            // either.
            if (gameObjectEventCarnivalItemPrefab == null)
            {
                return;
            }

            if (pHashtableObject.Contains(pIndex))
            {
                // The as-cast yields null when the entry holds no EventCarnivalItem, and then the
                // refresh is skipped.
                EventCarnivalItem findItem = pHashtableObject[pIndex] as EventCarnivalItem;


                if (findItem != null)
                {
                    findItem.InitData(pData);
                }

                UIGridResetPosition();

                return;
            }            

            GameObject findItemObject = GameObject.Instantiate(gameObjectEventCarnivalItemPrefab) as GameObject;
 
            // Named by index, for example "EventCarnival_3" for the fourth entry.
            findItemObject.name = "EventCarnival_" + pIndex.ToString();
            findItemObject.transform.parent = pEventCarnivalGrid.gameObject.transform;
            // Setting parent keeps the world transform, so the local position and scale are reset
            // to let the grid place the item.
            findItemObject.transform.localPosition = Vector3.zero;
            findItemObject.transform.localScale = Vector3.one;

            EventCarnivalItem newItem = findItemObject.GetComponent<EventCarnivalItem>();

            if (newItem != null)
            {
                newItem.InitData(pData);
            }

            // Stored even when the component is missing. A null entry then makes later calls for
            // this index take the reuse path and skip creation.
            pHashtableObject[pIndex] = newItem;

            UIGridResetPosition();
        }

        private void UIGridResetPosition()
        {
            if (pEventCarnivalGrid != null)
            {
                pEventCarnivalGrid.Reposition();
            }
        }


        /// <summary>
        /// A TitleTextID of 0 means the literal TitleName is used; any other value is looked up as
        /// a text entry. Nothing happens when no section window is attached.
        /// </summary>
        protected override void SetTitle()
        {
            if (mSectionWindow != null)
            {
                if (TitleTextID == 0)
                    mSectionWindow.SetTitle(TitleName);
                else
                    mSectionWindow.SetTitleToTextEntry(TitleTextID);
            }
        }
    }



}
