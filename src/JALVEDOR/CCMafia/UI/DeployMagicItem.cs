/*
 * Shows one slot in a magic selection list: it displays a magic icon for an ID, tints its back
 * green when selected and returns the stored ID.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.UI
{
    public class DeployMagicItem : MonoBehaviour
    {
        public UISprite MagicIcon;
        public UISprite BackSlot;

        private int magicID = 0;

        public void SetData(int pMagicID)
        {
            magicID = pMagicID;
            // A negative ID hides the whole slot, though the ID is still stored and returned by
            // GetID.
            if (pMagicID >= 0)
            {
                NGUITools.SetActive(gameObject, true);
                BackSlot.color = Color.white;
                MagicData data = GameData.Instance.MagicData.GetMagicData(magicID);
                MagicIcon.spriteName = data.ImageIcon;
            }
            else
            {
                NGUITools.SetActive(gameObject, false);
            }

        }

        public void SetState(bool pIsSelected)
        {
            if (pIsSelected)
            {
                BackSlot.color = Color.green;
            }
            else
            {
                BackSlot.color = Color.white;
            }
        }

        public int GetID()
        {
            return magicID;
        }
    }
}
