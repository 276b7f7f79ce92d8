/*
 * Fills one casualty entry as a soldier, a hero or a magic item. Each setter switches on the
 * sprite group for that kind and sets the icon, backing and label from game data. Each setter also
 * renames the object to a kind prefix plus the ID.
 */
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class CasualtyItem : MonoBehaviour
    {
        public GameObject UnitSpritesRoot;
        public GameObject MagicSpritesRoot;

        public UISprite Icon;

        public UISprite IconHero;


        public UISprite UnitBacking;

        public UISprite HeroBacking;

        public UILabel ValueLabel;

        public UISprite MagicIcon;

        public void SetSoldier(int pSoldierID, int pLevel, int pAmount)
        {
            // "D3" zero-pads to three digits, so soldier 7 becomes "1_007". Heroes use "0_" and
            // magic "2_", so names of one kind compare in ID order up to 999.
            this.name = "1_" + pSoldierID.ToString("D3");
            NGUITools.SetActive(UnitSpritesRoot, true);
            NGUITools.SetActive(MagicSpritesRoot, false);
            // Level data is looked up with a zero-based index, so level 1 reads entry 0.
            SoldierLevelData soldierData = GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierID, pLevel - 1);

            NGUITools.SetActive(UnitBacking.gameObject, true);
            NGUITools.SetActive(HeroBacking.gameObject, false);

            Icon.spriteName = soldierData.Icon_s;
            Icon.MakePixelPerfect();

            NGUITools.SetActive(Icon.gameObject, true);
            NGUITools.SetActive(IconHero.gameObject, false);

            // Text entry 1849 is formatted with the casualty count.
            ValueLabel.text = TextHelper.GetFormatedText(1849, new object[] { pAmount });
        }

        public void SetHero(int pHeroID, int pLevel)
        {
            this.name = "0_" + pHeroID.ToString("D3");
            NGUITools.SetActive(UnitSpritesRoot, true);
            NGUITools.SetActive(MagicSpritesRoot, false);
            HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroID);

            NGUITools.SetActive(UnitBacking.gameObject, false);
            NGUITools.SetActive(HeroBacking.gameObject, true);

            IconHero.spriteName = heroData.IconS;
            IconHero.MakePixelPerfect();

            NGUITools.SetActive(Icon.gameObject, false);
            NGUITools.SetActive(IconHero.gameObject, true);

            // The hero backing sprite is chosen from the hero's quality.
            HeroBacking.spriteName = JALVEDOR.UI.UIUtil.getHeroColorInfoBackingSpriteName(heroData.Quality);

            ValueLabel.text = TextHelper.GetFormatedText(1888, new object[] { pLevel });
        }

        public void SetMagic(int pMagicID)
        {
            this.name = "2_" + pMagicID.ToString("D3");
            // Magic uses its own sprite group, so the unit icons and backings are hidden together
            // through their root.
            NGUITools.SetActive(UnitSpritesRoot, false);
            NGUITools.SetActive(MagicSpritesRoot, true);
            MagicData data = GameData.Instance.MagicData.GetMagicData(pMagicID);

            MagicIcon.spriteName = data.ImageIcon;
        } 

        void OnPress(bool isPressed)
        {
        }
    }
}
