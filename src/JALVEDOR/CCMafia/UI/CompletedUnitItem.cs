/*
 * One trained-unit entry in an army camp list. It shows the unit's icon, level and count. While
 * held down, it sends a delete-soldier notification once every half second of real time. OnPress
 * stamps the time, so the first delete fires only after a full tick. Dragging cancels the hold.
 */
using UnityEngine;
using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

using JALVEDOR.UI;


namespace JALVEDOR.CCMafia.UI
{
    public class CompletedUnitItem : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel StarLabel;
        public UILabel CountLabel;
        public UILabel TempInfoLabel;

        int soldierID;
        int armyCampID;

        bool isPressed;
        float lastSpawnTime;
        /// <summary>
        /// Seconds between repeated deletes while the entry is held.
        /// </summary>
        float spawnTickTime = .5f;

        void Update()
        {
            if (isPressed)
            {
                // Uses real time, so a changed time scale does not alter the rate. Example:
                // pressed at 10.0, deletes fire at 10.5, 11.0 and so on.
                if (UnityEngine.Time.realtimeSinceStartup >= lastSpawnTime + spawnTickTime)
                {
                    OnDeleteUnitButtonPress();
                    // The repeat time restarts from the moment the delete fires, not from the
                    // scheduled tick.
                    lastSpawnTime = UnityEngine.Time.realtimeSinceStartup;
                }
            }
        }

        void OnDrag(Vector2 pDelta)
        {
            // Just let it be false.
            isPressed = false;
        }

        public void OnPress(bool pIsPressed)
        {
            isPressed = pIsPressed;
            // Releasing also stamps the time, but with isPressed false, Update stops sending.
            lastSpawnTime = Time.realtimeSinceStartup;
        }

        public void SetData(SoldierData pSoldierData, int pLevel, int pCount, int pArmyCampID)
        {
            soldierID = pSoldierData.Id;
            armyCampID = pArmyCampID;

            SoldierLevelData dataLevel = GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierData.Id, pLevel);

            Icon.spriteName = dataLevel.Icon_s;
            Icon.MakePixelPerfect();
            TempInfoLabel.text = string.Empty;
            CountLabel.text = TextHelper.GetFormatedText(1849, pCount);
            // Levels are shown one-based: pLevel 0 displays as 1.
            StarLabel.text = (pLevel + 1).ToString();
            // The object is renamed to the soldier id padded to two digits, such as 07.
            name = soldierID.ToString("D2");
        }

        public void OnDeleteUnitButtonPress()
        {
            // Sends the camp id and the soldier id.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_DELETE_SOLDIER", armyCampID, soldierID);
            
        }
    }
}
