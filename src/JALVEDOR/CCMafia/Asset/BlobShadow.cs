using System;
using UnityEngine;

namespace JALVEDOR.CCMafia.Asset
{
	/// <summary>
	/// The round shadow under a unit: a renderer made from the shadow prefab of the unit's kind and
	/// kept as a child at the unit's feet.
	/// </summary>
	public class BlobShadow : MonoBehaviour
	{
		public enum ShadowType
		{
			SoldierShadow,
			OrdinaryHeroShadow,
			EliteHeroShadow,
			LegendaryHeroShadow
		}

		private const string SHADOW_PREFAB_PATH = "Prefabs/Shadows/";

		public GameObject ShadowObject { get; private set; }

		/// <summary>
		/// Creates the shadow under pParent, then calls pCallback with pParent.
		/// </summary>
		public void Init(GameObject pParent, ShadowType pShadowType, Action<GameObject> pCallback)
		{
			Renderer shadowPrefab = Resources.Load<Renderer>(SHADOW_PREFAB_PATH + pShadowType);
			ShadowObject = Instantiate(shadowPrefab).gameObject;
			ShadowObject.transform.parent = pParent.transform;
			ShadowObject.transform.localPosition = Vector3.zero;

			pCallback(pParent);
		}
	}
}
