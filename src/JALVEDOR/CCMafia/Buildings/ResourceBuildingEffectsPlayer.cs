using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Effects of a resource building: besides the building effects, one for each loot taken from
	/// it in battle.
	/// </summary>
	public class ResourceBuildingEffectsPlayer : BuildingEffectsPlayer
	{
		[SerializeField]
		protected ParticleSystem resourceStolenEffect;

		/// <summary>
		/// A hit that takes nothing plays no effect.
		/// </summary>
		public void OnResourceStolen(int pStolenAmount, int pMaxLootableAmount)
		{
			if (pStolenAmount > 0)
			{
				PlayEffect(resourceStolenEffect);
			}
		}
	}
}
