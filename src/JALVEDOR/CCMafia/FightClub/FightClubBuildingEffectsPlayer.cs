/*
 * Swaps a building's intact model for its destroyed one when the building falls, and starts the
 * treasure particle effect if one is assigned. OnStart restores the intact state; both model
 * objects must be assigned, while the treasure effect may be null.
 */
using JALVEDOR.CCMafia.Buildings;
using UnityEngine;

namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubBuildingEffectsPlayer : BuildingEffectsPlayer
	{
		[SerializeField]
		protected GameObject normalBuildingObject;
		
		[SerializeField]
		protected GameObject destroyedBuildingObject;
		
		[SerializeField]
		protected ParticleSystem treasureEffect;
		
		public override void OnBuildingDestroyed()
		{
			base.OnBuildingDestroyed();
			normalBuildingObject.SetActive(false);
			destroyedBuildingObject.SetActive(true);
			
			if (treasureEffect != null)
			{
				treasureEffect.gameObject.SetActive(true);
				treasureEffect.Play();
			}
		}
		
		/**
		 * Initialize the effect player with default state
		 **/
		protected override void OnStart()
		{
			normalBuildingObject.SetActive(true);
			destroyedBuildingObject.SetActive(false);
			
			if (treasureEffect != null)
			{
				treasureEffect.gameObject.SetActive(false);
			}
		}
	}
}
