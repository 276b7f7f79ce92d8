using System;
using JALVEDOR.CCMafia.Asset;
using UnityEngine;

namespace JALVEDOR.CCMafia
{
	/// <summary>
	/// Puts the large pictures of heroes, soldiers and buildings into UI textures. The textures are
	/// loaded through the asset managers, which keep them, so a texture is only detached when
	/// its window goes. Instance stays null until Create is called.
	/// </summary>
	public class TextureImageManager
	{
		private static TextureImageManager instance;

		public static TextureImageManager Instance
		{
			get { return instance; }
		}

		public static void Create()
		{
			if (instance == null)
			{
				instance = new TextureImageManager();
			}
		}

		/// <summary>
		/// Detaches the picture from a texture whose window is closing.
		/// </summary>
		public static void DisposeStreamedTexture(UITexture pTarget)
		{
			if (pTarget != null)
			{
				pTarget.mainTexture = null;
			}
		}

		/// <summary>
		/// The hero's portrait in the hero info window.
		/// </summary>
		public void SetHeroInfoPose(int pHeroId, UITexture pTarget)
		{
			HeroAssetManager.Instance.GetHeroIcon(pHeroId, (pTexture) => SetTexture(pTarget, pTexture));
		}

		/// <summary>
		/// The hero's portrait in the hero upgrade window.
		/// </summary>
		public void SetHeroUpgradePose(int pHeroId, UITexture pTarget)
		{
			HeroAssetManager.Instance.GetHeroIcon(pHeroId, (pTexture) => SetTexture(pTarget, pTexture));
		}

		/// <summary>
		/// The hero's portrait on a hire card; pLoaded runs once the texture is set.
		/// </summary>
		public void SetHeroHirePose(int pHeroId, UITexture pTarget, Action<int, UITexture> pLoaded)
		{
			HeroAssetManager.Instance.GetHeroIcon(pHeroId, (pTexture) =>
			{
				if (SetTexture(pTarget, pTexture) && pLoaded != null)
				{
					pLoaded(pHeroId, pTarget);
				}
			});
		}

		/// <summary>
		/// The picture of a building at a level (from 0).
		/// </summary>
		public void SetBuildingInfoIcon(int pBuildingId, int pLevel, UITexture pTarget)
		{
			BuildingAssetManager.Instance.GetBuildingIcon(pBuildingId, pLevel, (pTexture) => SetTexture(pTarget, pTexture));
		}

		/// <summary>
		/// The full picture of a soldier at a level (from 0).
		/// </summary>
		public void SetSoldierPose(int pSoldierId, int pLevel, UITexture pTarget)
		{
			SoldierAssetManager.Instance.GetSoldierIcon(pSoldierId, pLevel, (pTexture) => SetTexture(pTarget, pTexture));
		}

		/// <summary>
		/// False when the texture's window has gone before the picture arrived.
		/// </summary>
		private bool SetTexture(UITexture pTarget, Texture2D pTexture)
		{
			if (pTarget == null)
			{
				return false;
			}
			pTarget.mainTexture = pTexture;
			return true;
		}
	}
}
