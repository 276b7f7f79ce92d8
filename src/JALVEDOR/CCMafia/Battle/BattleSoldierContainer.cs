/*
 * Holds the battle's soldiers in one AStarList. It adds soldiers, removes them by unique unit id,
 * exposes the live list rather than a copy, and disposes every unit at teardown.
 */
using System.Collections.Generic;
using JALVEDOR.AI;

namespace JALVEDOR.CCMafia.Battle
{
	public class BattleSoldierContainer
	{
		public BattleSoldierContainer()
		{
			allSoldiers = new AStarList<AbstractBattleMobileUnit>();
		}
		
		public void Dispose()
		{
			foreach (AbstractBattleMobileUnit unit in allSoldiers)
			{
				unit.Dispose();
			}
			allSoldiers.Clear();
			// After Dispose the list field is null, so any later call on this container fails.
			allSoldiers = null;
		}
		
		public ICollection<AbstractBattleMobileUnit> GetAllSoldiers()
		{
			return allSoldiers;
		}

		public void AddSoldier(BattleSoldierMobileUnit pSoldierUnit)
		{
			allSoldiers.Add(pSoldierUnit);
		}

		public bool RemoveSoldier(BattleSoldierMobileUnit pSoldierUnit)
		{
            bool res = false;
			int id = pSoldierUnit.UniqueUnitId;
			// Soldiers are matched by UniqueUnitId rather than by reference. At most one entry is
			// removed, and the method returns false when no soldier has that id.
			for ( int i = 0; i < allSoldiers.Count; ++i )
			{
				if ( allSoldiers[i].UniqueUnitId == id )
				{
                    allSoldiers.RemoveAtIgnoreOrdering(i);
                    res = true;
					break;
				}
			}
            return res;
		}
		
		#region PRIVATE
		private AStarList<AbstractBattleMobileUnit> allSoldiers;
		#endregion
	}
}
