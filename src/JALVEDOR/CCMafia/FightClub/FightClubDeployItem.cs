/*
 * Shows one hero in the defense deployment grid. InitData stores the entity and redraws it. A
 * click on a hero that is not yet deployed posts the deploy command with its Id. Pressing disables
 * FingerGesturesController for as long as the press is held.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.CCMafia.UI;
namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubDeployItem : MonoBehaviour 
	{
		private const string DEPLOY_ITEM_COMMAND = "JALVEDOR.NC.Context.FightClubContext.DEPLOY_ITEM";
		private const int RANK_NAME_TEXT_ID = 1888;
		FightClubBattleHeroEntity Data;
		public UILabel labelLevel;
		public UISprite spriteHero;
		public GameObject objectSelected;
		
		public void InitData(FightClubBattleHeroEntity pData)
		{
			this.Data = pData;
			UpdateUI();
		}
		
		void OnClick()
		{
            if (!this.Data.Deployed)
            {
                // Deployed heroes ignore clicks; the receiver gets the hero Id and true.
                NotificationCenter.Instance.Notify<int, bool>(DEPLOY_ITEM_COMMAND, this.Data.Id, true);
            }
		}
		
		void UpdateUI()
		{
           
            // Deployed heroes are grayed out and never show the selection marker, whatever
            // Selected holds.
            if (!this.Data.Deployed)
            {
                NGUITools.SetActive(objectSelected, this.Data.Selected); 
                spriteHero.IsGrayscaled = false;
            }
            else
            {
                spriteHero.IsGrayscaled = true;
                NGUITools.SetActive(objectSelected, false);
            
            }

			labelLevel.text = TextHelper.GetFormatedText(RANK_NAME_TEXT_ID,this.Data.Level);
			spriteHero.spriteName = this.Data.Icon;
			spriteHero.MakePixelPerfect();
		}
		
		void OnPress(bool bPress)
		{
			FingerGesturesController.Instance.enabled = !bPress;
		}
	}
}
