/*
 * Loads a town hall level and reads Number_Of_Buildings as pairs of building ID and allowed count.
 * The pairs are kept both as an array in file order and in a map that GetBuildingQuantity reads.
 */
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Data
{
	public class TownHallBuildingLevelData: DefendableBuildingLevelData
	{
		public BuildingQuantity[] BuildingQty
		{
			get;
			protected set;
		}
		
		public override void Load (XmlElement pElem)
		{
			base.Load(pElem);
			// The map is rebuilt on every Load, so counts from an earlier load are dropped.
			this.buildingQuantityMap = new Dictionary<int, int>();
			int[,] buildingQty = XmlHelper.ReadInteger2DArrayAttribute(pElem, "Number_Of_Buildings", 2);
			if (buildingQty == null)
			{
				this.BuildingQty = new BuildingQuantity[0];
			}
			else
			{
				int n = buildingQty.GetLength(0);
				this.BuildingQty = new BuildingQuantity[n];
				for (int i = 0; i < n; i++)
				{
					var bq = new BuildingQuantity();
					bq.BuildingId = buildingQty[i, 0];
					bq.Amount = buildingQty[i, 1];
					this.BuildingQty[i] = bq;
					// A repeated building ID appears twice in the array, but the map keeps only
					// the later amount.
					this.buildingQuantityMap[bq.BuildingId] = bq.Amount;
				}
			}
		}

		/// <summary>
		/// 
		/// Returns the quantity of buildings specified by [pBuildingId].
		/// 
		/// </summary>
		public int GetBuildingQuantity(int pBuildingId)
		{
			// Buildings that are not listed give 0; before Load the map is null and this throws.
			if (this.buildingQuantityMap.ContainsKey(pBuildingId))
			{
				return this.buildingQuantityMap[pBuildingId];
			}
			return 0;
		}
		
		#region private implementation
		
		private Dictionary<int,int> buildingQuantityMap;
		
		#endregion // privat implementation
	}
}
