using System;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using UnityEngine;

namespace JALVEDOR.CCMafia.Units
{
	/// <summary>
	/// Shows the hero assigned to a hero base in the player's base, wandering inside the building.
	/// The base holds one hero unit at a time.
	/// </summary>
	public class HeroBaseUnitSpawner
	{
		/// <summary>
		/// Raised when the hero's asset has loaded and its unit stands in the base.
		/// </summary>
		public event Action<BuildingBoundMobileUnit> HeroSpawned;

		private PlayerHeroBaseBuildingEntity heroBase;
		private BuildingBoundMobileUnit heroUnit;
		private bool isDisposed;

		public HeroBaseUnitSpawner(PlayerHeroBaseBuildingEntity pHeroBase)
		{
			heroBase = pHeroBase;
		}

		/// <summary>
		/// Loads the hero on a random walkable tile of the base. Heroes are shown at level 1, whose
		/// model every level shares.
		/// </summary>
		public void SpawnNewUnit(int pHeroId)
		{
			Vector3 worldPos = GridUtil.TileCoordToWorldPoint(GridUtil.GetRandomBuildingWalkableTile(heroBase), heroBase.CurrentGrid, false, Vector3.zero);
			HeroAssetManager.Instance.GetHero(pHeroId, 1, GameAssetContext.Base, (pResult, pInfo) =>
			{
				// A base disposed while loading keeps no hero.
				if (isDisposed)
				{
					UnityEngine.Object.Destroy(pResult);
					return;
				}
				pResult.transform.position = worldPos;
				pResult.transform.parent = heroBase.Manager.ParentObject.transform;

				HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
				heroUnit = new BuildingBoundMobileUnit(pResult, heroBase.CurrentGrid, heroBase, heroData.MoveSpeed, heroData.MoveType);

				if (HeroSpawned != null)
				{
					HeroSpawned(heroUnit);
				}
			});
		}

		/// <summary>
		/// Removes the hero unit shown in the base, if any.
		/// </summary>
		public void DespawnHero()
		{
			if (heroUnit != null)
			{
				heroUnit.Dispose();
				heroUnit = null;
			}
		}

		public void Dispose()
		{
			DespawnHero();
			HeroSpawned = null;
			isDisposed = true;
		}
	}
}
