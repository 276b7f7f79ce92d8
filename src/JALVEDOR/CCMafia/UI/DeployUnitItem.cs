/*
 * Shows one deployable unit slot for a mission battle, set up either as a soldier stack or as a
 * hero. The setters store the ID, the count or level, the hero server index and the used-up flag.
 * They also choose the matching icon and backing, grey out the sprites when used up and clear the
 * selection highlight. Select then reports the choice through the notification center, and the
 * getters let callers read back what the slot holds.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using System;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class DeployUnitItem : MonoBehaviour
    {

        public UISprite Icon;
        public UISprite IconHero;

        public UISprite SoldierBacking;
        public UISprite HeroBacking;

        public GameObject SelectSprite;

        public UISprite[] SpriteToGrayscale;

        public UILabel ValueLabel;

        // These are Setup for freeing up the script to be reused elsewhere
        private int unitID = 0;
        /// <summary>
        /// Soldier count for a soldier slot, level for a hero slot.
        /// </summary>
        private int value = 0;
        /// <summary>
        /// -1 marks a soldier; any other value is the hero's server index and makes the slot a
        /// hero.
        /// </summary>
        private int heroServerIndexID = -1;
        private bool isUsedUp = false;

        public void SetSoldier(int pSoldierID, int pSoldierLevel, int pAmount)
        {
            this.name = "1_" + pSoldierID.ToString("D3");

            unitID = pSoldierID;
            value = pAmount;
            heroServerIndexID = -1;
            // A stack of zero or fewer soldiers counts as used up and is greyed out.
            isUsedUp = pAmount <= 0;

            SoldierLevelData soldierData = GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierID, pSoldierLevel - 1);

            NGUITools.SetActive(SoldierBacking.gameObject, true);
            NGUITools.SetActive(HeroBacking.gameObject, false);

            Icon.spriteName = soldierData.Icon_s;
            Icon.MakePixelPerfect();
            SetGrayscale(isUsedUp);

            NGUITools.SetActive(Icon.gameObject, true);
            NGUITools.SetActive(IconHero.gameObject, false);

            NGUITools.SetActive(SelectSprite, false);

            ValueLabel.text = TextHelper.GetFormatedText(1849, new object[] { pAmount });
        }

        public void SetHero(int pHeroID, int pLevel, int pServerIndexId, bool pIsUsedUp)
        {
            this.name = "0_" + pHeroID.ToString("D3");

            unitID = pHeroID;
            value = pLevel;
            heroServerIndexID = pServerIndexId;
            isUsedUp = pIsUsedUp;

            HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroID);

            NGUITools.SetActive(SoldierBacking.gameObject, false);
            NGUITools.SetActive(HeroBacking.gameObject, true);

            IconHero.spriteName = heroData.IconS;
            IconHero.MakePixelPerfect();
            SetGrayscale(isUsedUp);

            NGUITools.SetActive(Icon.gameObject, false);
            NGUITools.SetActive(IconHero.gameObject, true);

            NGUITools.SetActive(SelectSprite, false);

            HeroBacking.spriteName = JALVEDOR.UI.UIUtil.getHeroColorInfoBackingSpriteName(heroData.Quality);

            ValueLabel.text = TextHelper.GetFormatedText(1888, new object[] { pLevel });
        }

        public void Select()
        {
            if (!isUsedUp) // If used up then don't select
            {
                if (heroServerIndexID != -1)
                {
                    // Heroes are reported by server index and soldiers by soldier ID.
                    NotificationCenter.Instance.Notify<Int32>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_HERO", heroServerIndexID);
                }
                else
                {
                    NotificationCenter.Instance.Notify<Int32>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_SOLDIER", unitID);
                }
            }
        }

        void SetGrayscale(bool pIsGrayscaled)
        {
            foreach (UISprite item in SpriteToGrayscale)
            {
                item.IsGrayscaled = pIsGrayscaled;
            }
        }

        public void SetSelected()
        {
            // Only shows the highlight; it stays on until the next SetSoldier or SetHero call
            // hides it.
            NGUITools.SetActive(SelectSprite, true);
        }

        void OnPress(bool isPressed)
        {
            // Gestures are ignored while this slot is held down and resume on release.
            FingerGesturesController.Instance.IgnoreGestures = isPressed;
        }

        public int GetID()
        {
            // Follows the same rule as Select: the server index for a hero, the soldier ID
            // otherwise.
            return heroServerIndexID == -1 ? unitID : heroServerIndexID;
        }

        public int GetValue()
        {
            return value;
        }

        public bool GetIsHero()
        {
            return heroServerIndexID == -1 ? false : true;
        }
    }
}
