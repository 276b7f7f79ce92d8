/*
 * Shows the portrait of a newly hired hero, with a per-quality effect object. Start makes private
 * copies of the effect materials and assigns them to two particle groups. When the portrait
 * texture arrives, Purple heroes hide the flat texture and feed it into those copies instead.
 * Every quality switches on only the effect object whose index equals the quality value.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.UI
{
	public class HeroHireItem : MonoBehaviour 
	{
		public UITexture HeroTexture;

		/// <summary>
		/// Runtime copies of UIFXMaterial, owned by this object and destroyed in OnDestroy. Index 0
		/// goes to iconMaterialParticles and index 1 to iconAdditiveMaterialParticles.
		/// </summary>
		private Material[] legendaryPortraitMaterial;
		[SerializeField] private ParticleSystem[] iconMaterialParticles;	// Default material, to be colour changed if required.
		[SerializeField] private ParticleSystem[] iconAdditiveMaterialParticles;	// Additive shader particles to not be colour changed
		[SerializeField] private GameObject[] HireUIFX;
		[SerializeField] private Material[] UIFXMaterial;


		/// <summary>
		/// Materials created with new Material are not freed with the object, so each copy is
		/// destroyed here.
		/// </summary>
		void OnDestroy()
		{
			if (legendaryPortraitMaterial != null)
			{
				for (int i = 0; i < legendaryPortraitMaterial.Length; i++)
				{
					Destroy(legendaryPortraitMaterial[i]);
					legendaryPortraitMaterial[i] = null;
				}
			}
		}

		public void UpdateUI(HeroEntity pEntity)
		{
			TextureImageManager.Instance.SetHeroHirePose(pEntity.HeroID, HeroTexture, OnUpdatedTextureLoad);
		}

		/// <summary>
		/// Copies are made only once; the null check lets OnUpdatedTextureLoad call this early
		/// without making them twice.
		/// </summary>
		void Start()
		{
			if (legendaryPortraitMaterial == null)
			{
				legendaryPortraitMaterial = new Material[UIFXMaterial.Length];
				for (int i = 0; i < legendaryPortraitMaterial.Length; i++)
				{
					legendaryPortraitMaterial[i] = new Material(UIFXMaterial[i]);
				}
			}

			SetParticleRendererMaterials(iconMaterialParticles,			legendaryPortraitMaterial[0]);
			SetParticleRendererMaterials(iconAdditiveMaterialParticles, legendaryPortraitMaterial[1]);
		}

		private void SetParticleRendererMaterials(ParticleSystem[] pEmitters, Material pMaterial)
		{
			for (int i = 0; i < pEmitters.Length; i++)
			{
				// Emitters without a renderer are skipped.
				Renderer renderer = pEmitters[i].renderer;
				if (renderer)
				{
					renderer.sharedMaterial = pMaterial;
				}
			}
		}

		/// <summary>
		/// Callback from TextureImageManager once the portrait is loaded into pTarget; it makes the
		/// whole item active at the end.
		/// </summary>
		private void OnUpdatedTextureLoad(int pHeroId, UITexture pTarget)
		{
			HeroQuality lQuality = GameData.Instance.HeroData.GetHeroData(pHeroId).Quality;
			if(lQuality == HeroQuality.Purple)
			{
				NGUITools.SetActive(HeroTexture.gameObject, false);

				// The texture can arrive before Unity has run Start, so the copies are created
				// here on demand.
				if (legendaryPortraitMaterial == null)
				{
					Start();
				}

				// Each material copy gets the loaded portrait as its main texture, so the
				// particles draw the hero image.
				for (int i = 0; i < legendaryPortraitMaterial.Length; i++)
				{
					legendaryPortraitMaterial[i].mainTexture = pTarget.mainTexture;
				}

				// Stopping and clearing both particle groups drops any particles left from the
				// previous hero.
				for (int i = 0; i < iconMaterialParticles.Length; i++)
				{
					iconMaterialParticles[i].Stop();
					iconMaterialParticles[i].Clear();
				}

				for (int i = 0; i < iconAdditiveMaterialParticles.Length; i++)
				{
					iconAdditiveMaterialParticles[i].Stop();
					iconAdditiveMaterialParticles[i].Clear();
				}
			}
			else
			{
				NGUITools.SetActive(HeroTexture.gameObject, true);
			}

			for(int i = 0; i < HireUIFX.Length; i++)
			{
				// Only the effect whose array index equals the quality's integer value stays
				// active. A quality value beyond the array leaves all of them off.
				NGUITools.SetActive(HireUIFX[i], i == (int)lQuality);
			}

			this.gameObject.SetActive(true);
		}

		/// <summary>
		/// Turns off every quality effect; the portrait and particles are left as they are.
		/// </summary>
		public void StopUIFXs()
		{
			for (int i = 0; i < HireUIFX.Length; i++)
			{
				NGUITools.SetActive(HireUIFX[i], false);
			}
		}
	}
}
