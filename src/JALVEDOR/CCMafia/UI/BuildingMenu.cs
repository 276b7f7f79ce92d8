/*
 * Builds the row of action buttons shown under a selected wall row. It listens on the notification
 * center: selecting or upgrading a row rebuilds the buttons, while deselecting the row or a game
 * reload removes them. A rebuild always adds a rotate button. It adds a level-up button only when
 * some segment of the row can still be upgraded, priced at the sum of those next-level costs. The
 * buttons are then centred horizontally around this object.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.UI
{
    public class BuildingMenu : MonoBehaviour
    {
        #region Constants
        private const int BUTTON_WIDTH = 154;
        private const int BUTTON_SPACE = 20;
        #endregion

        #region Fields
        public GameObject MenuButtonPrefab;

        /// <summary>
        /// Holds only the buttons created by AddButton since the last Clear; Clear destroys them
        /// and swaps in a new list.
        /// </summary>
        private List<BuildingMenuButton> mActiveButtonList = new List<BuildingMenuButton>();
        #endregion

        #region Event Handlers
        private void Awake()
        {
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", GameReloadHandler);

            NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", WallRowSelectHandler);
            // Upgrading reuses the select handler so the level-up price is recalculated from the
            // new levels.
            NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", WallRowSelectHandler);
            NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", WallRowDeselectHandler);
        }

        private void GameReloadHandler()
        {
            Clear();
        }

        private void WallRowSelectHandler(WallRowManagerNotification.WallRowInfo pInfo)
        {
            Clear();

            int totalUpgradeCost = 0;
            BuildingData<DefendableBuildingLevelData> wallData = GameData.Instance.BuildingData.GetWallData();

            // Each entry is a current level used as an index, and the next level's cost counts
            // only if that level exists. With 3 levels, a segment at 0 adds the cost of Levels[1]
            // and one at 2 adds nothing.
            foreach (int level in pInfo.wallRowLevels)
            {
                if (level + 1 < wallData.Levels.Length)
                {
                    totalUpgradeCost += wallData.Levels[level + 1].UpgradeCost.Amount;
                }
            }

            AddButton(mActiveButtonList).SetToRotate();

            // A row whose segments are all at the top level totals zero, so only the rotate button
            // is shown.
            if (totalUpgradeCost > 0)
                AddButton(mActiveButtonList).SetToRowLevelUp(totalUpgradeCost);

            SetPositions(mActiveButtonList);
        }

        private void WallRowDeselectHandler(WallRowManagerNotification.WallRowInfo pInfo)
        {
            Clear();
        }
        #endregion

        #region Logic
        private void SetPositions(List<BuildingMenuButton> pActiveButtonList)
        {
            // Integer halves give 77 + 10 = 87 per step away from the centre. Two buttons start at
            // -87 and sit 174 apart, ending at 87; a single button sits at 0.
            int initialX = -(((pActiveButtonList.Count - 1) * (BUTTON_WIDTH / 2 + BUTTON_SPACE / 2)));

            for (int i = 0; i < pActiveButtonList.Count; i++)
            {
                NGUITools.SetActive(pActiveButtonList[i].gameObject, true);
                pActiveButtonList[i].gameObject.transform.localPosition = new Vector3(initialX + (i * (BUTTON_WIDTH + BUTTON_SPACE)) , 0, 0);
            }
        }
        
        private BuildingMenuButton AddButton(List<BuildingMenuButton> pActiveButtonList)
        {
            // AddChild instantiates the prefab under this object; the prefab must carry a
            // BuildingMenuButton, or GetComponent returns null and null is added to the list.
            GameObject button = NGUITools.AddChild(gameObject, MenuButtonPrefab);
            BuildingMenuButton buttonScript = button.GetComponent<BuildingMenuButton>();
            pActiveButtonList.Add(buttonScript);
            return buttonScript;
        }

        private void Clear()
        {
            for (int i = 0; i < mActiveButtonList.Count; i++)
            {
                Destroy(mActiveButtonList[i].gameObject);
            }
            mActiveButtonList = new List<BuildingMenuButton>();
        }

        /// <summary>
        /// Removes the same four listeners registered in Awake so the notification center keeps no
        /// handler pointing at a destroyed menu.
        /// </summary>
        private void OnDestroy()
        {
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", GameReloadHandler);

            NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", WallRowSelectHandler);
            NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", WallRowSelectHandler);
            NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", WallRowDeselectHandler);
        }
        #endregion
    }
}
