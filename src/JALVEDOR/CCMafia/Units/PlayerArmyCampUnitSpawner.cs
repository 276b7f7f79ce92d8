using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Soldier;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using UnityEngine;

namespace JALVEDOR.CCMafia.Units
{
	/// <summary>
	/// Shows an army camp's completed soldiers in the player's base, one unit per soldier, each
	/// wandering inside the camp.
	/// </summary>
	public class PlayerArmyCampUnitSpawner
	{
		/// <summary>
		/// Raised once per unit, when its asset has loaded and it stands in the camp.
		/// </summary>
		public event Action<BuildingBoundMobileUnit> MobileUnitSpawned;

		private PlayerArmyCampBuildingEntity armyCamp;
		private Dictionary<int, List<BuildingBoundMobileUnit>> unitsBySoldierId;
		private bool isDisposed;
		private bool isHidden;

		public PlayerArmyCampUnitSpawner(PlayerArmyCampBuildingEntity pArmyCamp)
		{
			armyCamp = pArmyCamp;
			unitsBySoldierId = new Dictionary<int, List<BuildingBoundMobileUnit>>();
			NotificationCenter.Instance.AddListener(ArmyCampManagerNotification.ARMY_CAMP_HIDE_SOLDIER, ToggleUnitsHidden);
		}

		/// <summary>
		/// Loads pCount units of the soldier at the player's trained level, each on a random
		/// walkable tile of the camp.
		/// </summary>
		public void SpawnNewUnit(int pSoldierId, int pCount)
		{
			int level = 1;
			if (TrainingCenterManager.Instance.IsSoldierAvailable(pSoldierId))
			{
				level += TrainingCenterManager.Instance.GetSoldierLevel(pSoldierId);
			}

			for (int i = 0; i < pCount; ++i)
			{
				Vector3 worldPos = GridUtil.TileCoordToWorldPoint(GridUtil.GetRandomBuildingWalkableTile(armyCamp), armyCamp.CurrentGrid, false, Vector3.zero);
				SoldierAssetManager.Instance.GetSoldier(pSoldierId, level, GameAssetContext.Base, (pResult, pInfo) =>
				{
					// A camp disposed while loading keeps no units.
					if (isDisposed)
					{
						UnityEngine.Object.Destroy(pResult);
						return;
					}
					pResult.transform.position = worldPos;

					// The unit finds its parts before it joins the base, which is inactive while
					// a battle is on.
					SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
					BuildingBoundMobileUnit unit = new BuildingBoundMobileUnit(pResult, armyCamp.CurrentGrid, armyCamp, soldierData.Move_Speed, soldierData.Move_Type);
					pResult.transform.parent = armyCamp.Manager.ParentObject.transform;
					if (!unitsBySoldierId.ContainsKey(pSoldierId))
					{
						unitsBySoldierId[pSoldierId] = new List<BuildingBoundMobileUnit>();
					}
					unitsBySoldierId[pSoldierId].Add(unit);
					if (isHidden)
					{
						ShowUnit(unit);
					}

					if (MobileUnitSpawned != null)
					{
						MobileUnitSpawned(unit);
					}
				});
			}
		}

		/// <summary>
		/// Removes one unit of the soldier, the one spawned last.
		/// </summary>
		public void DespawnUnit(int pSoldierId)
		{
			List<BuildingBoundMobileUnit> units;
			if (unitsBySoldierId.TryGetValue(pSoldierId, out units) && units.Count > 0)
			{
				units[units.Count - 1].Dispose();
				units.RemoveAt(units.Count - 1);
			}
		}

		/// <summary>
		/// After a building was placed: if it was this camp, its units move with it; otherwise they
		/// look for new paths around the changed grid.
		/// </summary>
		public void NotifyBuildingReplaced(bool pIsThisBuilding)
		{
			foreach (List<BuildingBoundMobileUnit> units in unitsBySoldierId.Values)
			{
				foreach (BuildingBoundMobileUnit unit in units)
				{
					if (pIsThisBuilding)
					{
						unit.UpdateGridEntity(armyCamp);
					}
					else
					{
						unit.UpdatePath();
					}
				}
			}
		}

		/// <summary>
		/// The HUD's hide-soldiers button (MainMenu.OnHideUnitButtonPress): each press hides the
		/// camp's units, or shows them again walking.
		/// </summary>
		private void ToggleUnitsHidden()
		{
			isHidden = !isHidden;
			foreach (List<BuildingBoundMobileUnit> units in unitsBySoldierId.Values)
			{
				foreach (BuildingBoundMobileUnit unit in units)
				{
					ShowUnit(unit);
				}
			}
		}

		private void ShowUnit(BuildingBoundMobileUnit pUnit)
		{
			pUnit.Activate(false);
			pUnit.SceneObject.SetActive(!isHidden);
			pUnit.Activate(!isHidden);
		}

		public void Dispose()
		{
			NotificationCenter.Instance.RemoveListener(ArmyCampManagerNotification.ARMY_CAMP_HIDE_SOLDIER, ToggleUnitsHidden);
			foreach (List<BuildingBoundMobileUnit> units in unitsBySoldierId.Values)
			{
				foreach (BuildingBoundMobileUnit unit in units)
				{
					unit.Dispose();
				}
			}
			unitsBySoldierId.Clear();
			MobileUnitSpawned = null;
			isDisposed = true;
		}
	}
}
