using JALVEDOR.CCMafia.Battle;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Effects of a defence tower: besides the building and coma effects, a muzzle flash for each
	/// shot, taken from the battle pool.
	/// </summary>
	public class TowerBuildingEffectsPlayer : ComableBuildingEffectsPlayer
	{
		[SerializeField]
		protected ParticleSystem muzzleFlashEffect;

		public void OnTowerAttackPlayMuzzleFlash(Vector3 pPosition, Quaternion pRotation)
		{
			if (muzzleFlashEffect != null && BattlePool.Instance != null)
			{
				BattlePool.Instance.SpawnAndPlayEmitter(muzzleFlashEffect, pPosition, pRotation);
			}
		}
	}
}
