/*
 * Drives one hero cell on the consume screen, which can be the main hero, an entry in the
 * consumable list, a chosen slot, or a tower-binding entry. Each entry point first runs InitCommon
 * to load the HeroData and fill the shared labels and sprites. InitHeroData and
 * InitHeroDataInTower then switch the extra label to consume or binding experience, while
 * SetHeroData copies an already computed experience value. The selected flag and the experience
 * value are the state that the owning screen reads back. SetSelected greys the cell out.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using UnityEngine;
using System.Collections;
using JALVEDOR.UI;
namespace JALVEDOR.CCMafia.UI
{
	public class HeroConsumeItem : MonoBehaviour
	{
		/// <summary>
		/// Click get delegate define
		/// </summary>
		///
		public delegate void DelegateHeroConsumeItemClick(HeroConsumeItem pHeroConsumeItem);
		
		public enum HeroItemType
		{
			None,
			Consumed,
			BindingTower
		}
		
		public HeroEntity pMainHeroEntity;
		public HeroData pMainHeroData;
		
		/// <summary>
		/// Set only by InitHeroData. For list entries this holds the main hero's HeroID, which
		/// UpdateConsumedHeroUI uses to compare marks.
		/// </summary>
		private int HeroIndexID;
		
		public UILabel labelHeroStart;
		public UILabel labelHeroLevel;
		public UISprite spriteHeroIcon;
		public UILabel labelHeroConsumedExperience;
		public HeroConsumeItem.DelegateHeroConsumeItemClick DelegateGetClick;
		public UISprite spriteBackground;
		public UISprite spriteBackgroundStar;
		public UISprite WeaponSprite;
		public UITexture fullProfile;
		
		public UISprite coloredFrame;
		
		public UISprite lockedSprite;
		public UISprite brickSprite;
		
		
		/// <summary>
		/// Read through IsSelected and changed only by SetSelected or InitHeroData; a true value
		/// goes with the greyscale look.
		/// </summary>
		private bool HeroIsSelected = false;
		public HeroItemType pMainHeroItemType = HeroItemType.None;
		/// <summary>
		/// Experience this hero gives if consumed. It is computed by UpdateConsumedHeroUI or copied
		/// in by SetHeroData, and read through GetExperienceIfBeConsumed.
		/// </summary>
		public int HeroExperiecedIsConsumed = 0;
		
		
		public UILabel labelBindingExperience;
		/// <summary>
		/// Maps skill level keys 0 to 8 to a base binding value. It is filled in Awake and read
		/// only by GetHeroBindBuildingExp.
		/// </summary>
		Hashtable hashtableBindingExperience;
		private int HeroBindedExperience = 0;
		
		/// <summary>
		/// Puts placeholder entity and data objects in place before any Init call, and fills the
		/// binding table with nine entries keyed 0, 1, 2 and so on up to 8.
		/// </summary>
		private void Awake()
		{
			pMainHeroEntity = new HeroEntity();
			pMainHeroData = new HeroData();
			hashtableBindingExperience = new Hashtable();
			HeroIsSelected = false;
			int num = 0;
			this.hashtableBindingExperience.Add(num,1);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,36);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,90);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,183);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,356);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,629);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,1060);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,2095);
			num = num + 1;
			this.hashtableBindingExperience.Add(num,3728);
		}

		/// <summary>
		/// NGUI click hook that forwards the click to whichever handler the owner assigned, if any.
		/// </summary>
		private void OnClick ()
		{
			if (DelegateGetClick != null) {
				this.DelegateGetClick(this);
			}
		}
		
		/// <summary>
		/// Used for the main hero (type None) and for list entries (type Consumed). It clears
		/// selection and fills the common UI, then the consume label, and for the main hero only
		/// also the lock marker and full-profile texture.
		/// </summary>
		public void InitHeroData (HeroEntity pHeroEntity, int pHeroIndexID, HeroConsumeItem.HeroItemType pHeroItemType)
		{
			HeroIndexID = pHeroIndexID;
			HeroIsSelected = false;
			pMainHeroItemType = pHeroItemType;
			InitCommon (pHeroEntity);
			UpdateConsumedHeroUI ();
			if (pHeroItemType == HeroConsumeItem.HeroItemType.None) {
				NGUITools.SetActive (lockedSprite.gameObject, pHeroEntity.Lock);
				TextureImageManager.Instance.SetHeroInfoPose(pMainHeroData.Id, fullProfile);
			}
		}
		
		/// <summary>
		/// Fills a selection slot without recomputing experience: the caller passes the list
		/// entry's value so the slot subtracts exactly what was added.
		/// </summary>
		public void SetHeroData (HeroEntity pHeroEntity, int pExperience)
		{
			HeroExperiecedIsConsumed = pExperience;
			InitCommon (pHeroEntity);
		}
		
		/// <summary>
		/// Shows the binding-experience label instead of the consume label.
		/// </summary>
		public void InitHeroDataInTower(HeroEntity pHeroEntity, HeroConsumeItem.HeroItemType pHeroItemType)
		{
			pMainHeroItemType = pHeroItemType;
			this.InitCommon (pHeroEntity);
			this.UpdateBindingHeroUI ();
		}
		
		/// <summary>
		/// Looks up the static HeroData by the entity's HeroID and fills star, level and sprites.
		/// It always ends by clearing greyscale, so a reused cell starts un-dimmed.
		/// </summary>
		private void InitCommon(HeroEntity pHeroEntity)
		{
			pMainHeroEntity = pHeroEntity;
			pMainHeroData = GameData.Instance.HeroData.GetHeroData(this.pMainHeroEntity.HeroID);
			labelHeroStart.text = this.pMainHeroData.Star.ToString();
			// Level text comes from text entry 1888 formatted with the entity's level.
			labelHeroLevel.text = TextHelper.GetFormatedText(1888, new object[]{ this.pMainHeroEntity.Lvl});
			if (spriteHeroIcon != null) {
				spriteHeroIcon.spriteName = pMainHeroData.IconS;
				this.spriteHeroIcon.MakePixelPerfect();
			}
			spriteBackground.spriteName = UIUtil.getHeroColorInfoBackingSpriteName (this.pMainHeroData.Quality);
			if (coloredFrame != null) {
				coloredFrame.spriteName = UIUtil.getHeroColorBackingSpriteName(this.pMainHeroData.Quality);
			}
			if (WeaponSprite != null) {
				WeaponSprite.spriteName = UIUtil.GetHeroCareerSpriteName(this.pMainHeroData.Career);
			}
			SetHeroItemDisableColor (false);
			
		}
		
		private void UpdateBindingHeroUI()
		{
			this.labelBindingExperience.gameObject.SetActive(true);
			// Example: skill level 3 and hero level 20 give table value 183 plus 20, shown as
			// "+203".
			this.HeroBindedExperience = this.GetHeroBindBuildingExp(this.pMainHeroEntity.CalculateSkillLevel(), this.pMainHeroEntity.Lvl);
			this.labelBindingExperience.text = "+" + this.HeroBindedExperience;
			switch (this.pMainHeroData.Quality)
			{
				
			case (HeroQuality.Green):
				this.labelBindingExperience.color = Color.green;
				break;
			case (HeroQuality.Blue):
				this.labelBindingExperience.color = Color.blue;
				break;
			case (HeroQuality.Purple):
				// Purple is shown in magenta (red plus blue); qualities other than Green, Blue or
				// Purple fall to white.
				this.labelBindingExperience.color = new Color(1f, 0f, 1f);
				break;
			default:
				this.labelBindingExperience.color = Color.white;
				break;
			}
			if (this.labelHeroConsumedExperience != null)
			{
				this.labelHeroConsumedExperience.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Hides the binding label. For Consumed items it computes and shows the consume
		/// experience; for any other type it hides the consume label.
		/// </summary>
		private void UpdateConsumedHeroUI()
		{
			if (this.labelBindingExperience != null)
			{
				this.labelBindingExperience.gameObject.SetActive(false);
			}
			if (pMainHeroItemType == HeroItemType.Consumed)
			{
				HeroData lMainHeroData = GameData.Instance.HeroData.GetHeroData(this.HeroIndexID);
				if (this.labelHeroConsumedExperience != null)
				{
					// A hero sharing the main hero's Mark is worth double. Example: Exp 150 gives
					// "+300" with the same Mark and "+150" otherwise.
					if (lMainHeroData.Mark == pMainHeroData.Mark)
					{
						this.HeroExperiecedIsConsumed = pMainHeroData.Exp * 2;
					} 
					else
					{
						this.HeroExperiecedIsConsumed = pMainHeroData.Exp;
					}
					this.labelHeroConsumedExperience.text = "+" + HeroExperiecedIsConsumed;
				}
			} 
			else if (this.labelHeroConsumedExperience != null)
			{
				this.labelHeroConsumedExperience.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Greys or restores every optional sprite that is present. Missing ones are skipped, and
		/// the labels are never changed.
		/// </summary>
		private void SetHeroItemDisableColor(bool pTrue)
		{
			if (spriteHeroIcon != null)
			{
				spriteHeroIcon.IsGrayscaled = pTrue;
			}
			if (spriteBackground != null)
			{
				spriteBackground.IsGrayscaled = pTrue;
			}
			if (spriteBackgroundStar != null)
			{
				spriteBackgroundStar.IsGrayscaled = pTrue;
			}
			if (WeaponSprite != null)
			{
				WeaponSprite.IsGrayscaled = pTrue;
			}
			if(brickSprite != null)
			{
				brickSprite.IsGrayscaled = pTrue;
			}
		}
		
		public int GetHeroBindedExperience()
		{
			return this.HeroBindedExperience;
		}
		
		public bool IsSelected()
		{
			return this.HeroIsSelected;
		}
		
		public int GetExperienceIfBeConsumed()
		{
			return this.HeroExperiecedIsConsumed;
		}
		
		/// <summary>
		/// Selected list entries are shown greyed to mark them as already placed in a slot.
		/// </summary>
		public void SetSelected(bool bSelected)
		{
			this.HeroIsSelected = bSelected;
			this.SetHeroItemDisableColor(this.HeroIsSelected);
		}
		
		/// <summary>
		/// Uses the skill level as a table key. Levels at or above the table size clamp to the last
		/// entry (key 8), then the hero level is added. Example: skill level 12 and hero level 5
		/// give 3728 plus 5, which is 3733.
		/// </summary>
		private int GetHeroBindBuildingExp(int skillLvl, int heroLvl)
		{
			int bindedExp = 0;
			if (skillLvl >= this.hashtableBindingExperience.Count)
			{
				bindedExp = (int)this.hashtableBindingExperience[this.hashtableBindingExperience.Count - 1];
			}
			else
			{
				bindedExp = (int)this.hashtableBindingExperience[skillLvl];
			}
			return bindedExp + heroLvl;
		}
		
		/// <summary>
		/// Drops the click handler so the destroyed cell no longer holds a reference to the owner's
		/// method.
		/// </summary>
		private void OnDestroy()
		{
			this.DelegateGetClick = null;
		}
		
		
	}
}
