using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Effects of a building that a skill can put into a coma: the coma effect plays for as long
	/// as the coma lasts.
	/// </summary>
	public class ComableBuildingEffectsPlayer : BuildingEffectsPlayer
	{
		[SerializeField]
		protected ParticleSystem comaEffect;

		public void OnBuildingReceivedComa(float pDuration)
		{
			PlayEffect(comaEffect, pDuration);
		}
	}
}
