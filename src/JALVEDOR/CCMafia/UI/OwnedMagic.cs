using UnityEngine;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// Shows one owned-magic slot and reports whether it is free. The slot unlocks once
	/// pBuildingLevel+1 reaches UnlockLevel; with UnlockLevel 3, that is building level 2.
	/// Unlocked, it shows the magic's icon, or nothing for a negative ID, and then counts as free.
	/// Locked, it shows the unlock level.
	/// </summary>
	public class OwnedMagic : MonoBehaviour
	{
		public UISprite IconSprite;
		public GameObject LevelTitleLabel;
		public UILabel LevelLabel;
		public ParticleSystem UIFX;
		public int UnlockLevel;

		private bool isFree;
		private bool playFX;

		public void SetData (int pMagicID, int pBuildingLevel)
		{
			if (pBuildingLevel+1 >= UnlockLevel)
			{
				NGUITools.SetActive(LevelTitleLabel, false);
				LevelLabel.text = string.Empty;

				playFX = true;
				
				if (pMagicID >= 0)
				{
					NGUITools.SetActive(IconSprite.gameObject, true);
					IconSprite.spriteName = GameData.Instance.MagicData.GetMagicData(pMagicID).ImageIcon; 
					isFree = false;
				}
				else
				{
					NGUITools.SetActive(IconSprite.gameObject, false);
					isFree = true;
				}
			}
			else
			{
				NGUITools.SetActive(IconSprite.gameObject, false);
				NGUITools.SetActive(LevelTitleLabel, true);
				LevelLabel.text = UnlockLevel.ToString();
				isFree = false;
			}
		}
		/// <summary>
		/// Starts the effect on enable once SetData has unlocked the slot, unless it is already
		/// playing.
		/// </summary>
		void OnEnable ()
		{
			if(!UIFX.isPlaying && playFX) 
				UIFX.Play(true);
		}
		
		public bool GetIsFree ()
		{
			return isFree;
		}
	}
}
