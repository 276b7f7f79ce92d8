/*
 * Builds the building entities of a viewed player's base, registers them with the BuildingManager
 * base class and loads their scene objects asynchronously. Once the pending count reaches zero, it
 * merges all their scene objects for static batching. BuildingCreatedCount is the shared counter:
 * PrepareToLoadBuildings raises it, each finished asset load lowers it, and FinishBuildingLoading
 * lowers it once more. Only an asset callback that brings the counter to zero or below starts the
 * batching.
 */
using UnityEngine;

using JALVEDOR;

namespace JALVEDOR.CCMafia.Buildings
{
	public class PlayerViewBuildingManager : BuildingManager
	{
		public int BuildingCreatedCount { get; private set; }

	    public WallManager wallManager;

		public PlayerViewBuildingManager(Grid pGrid, GameObject pParent) : base(pGrid, pParent)
		{
			this.wallManager = new WallManager(this);
		    this.wallManager.Init();
		    // Starting at 1 keeps load callbacks from reaching zero before FinishBuildingLoading
		    // runs; e.g. Prepare(3) gives 4, Finish gives 3, and the third load callback reaches 0
		    // and batches.
		    this.BuildingCreatedCount = 1;
		}
		public void PrepareToLoadBuildings(int pAmount)
		{
			BuildingCreatedCount += pAmount;
		}
		public void FinishBuildingLoading()
		{
			BuildingCreatedCount--;
		}
		#region IDisposable implementation

		public override void Dispose ()
		{
			base.Dispose ();
		    this.wallManager.Dispose();
		    this.wallManager = null;
		}

		#endregion

		public BuildingEntity InstantiateBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
		{
			Data.BaseBuildingData buildingData = Data.GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
			GameObject buildingContractInstance = null;

			JALVEDOR.CCMafia.Data.BuildingDataBag.BuildingType buildingType = Data.BuildingDataBag.GetBuildingType(pBuildingId);

			BuildingEntity gridEntity = null;
			// Shifts both coordinates by the building's Lattice2 value; e.g. pPosX 10 with
			// Lattice2 2 gives x 8.
			Point2D lattice = new Point2D((pPosX - buildingData.Lattice2), (pPosY - buildingData.Lattice2));

			switch (buildingType)
			{
			case Data.BuildingDataBag.BuildingType.GoldVault:
			case Data.BuildingDataBag.BuildingType.ManaVault:
				gridEntity = new PlayerViewedResourceVaultBuildingEntity(pIndexId, this, buildingData, pLevel, pStorage, lattice, buildingContractInstance);
				break;
			default:
				gridEntity = new BuildingEntity(pIndexId, this, buildingData, pLevel, lattice, buildingContractInstance);
				break;
			}

			// Registered before the asset load so the entity is already in buildingsTable, which
			// StaticBatchBuildings walks; its SceneObject is set only in the callback below.
			this.RegisterBuildingEntity(gridEntity);

            CCMafia.Asset.BuildingAssetManager.Instance.GetBuilding(pBuildingId, pLevel, Asset.GameAssetContext.Base, (GameObject result)=>
            {
                gridEntity.SetSceneObject(result);
                gridEntity.SceneObject.transform.parent = this.ParentObject.transform; 

                this.OnBuildingCreated(gridEntity);

                BuildingCreatedCount--;

                if (BuildingCreatedCount <= 0)
                {
                    StaticBatchBuildings();
                }
            });

			return gridEntity;
		}

	    private void StaticBatchBuildings()
	    {
	        GameObject[] gameObjectsForBatching = new GameObject[this.buildingsTable.Count];
	        int counter = 0;
	        foreach (var keyAndValue in this.buildingsTable)
	        {
	            gameObjectsForBatching[counter] = keyAndValue.Value.SceneObject;
	            counter++;
	        }
	        // Every entry in buildingsTable contributes its SceneObject, and ParentObject is
	        // passed as the static batching root.
	        StaticBatchingUtility.Combine(gameObjectsForBatching, this.ParentObject);
	    }
	}
}
