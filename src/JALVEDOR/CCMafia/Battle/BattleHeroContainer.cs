/*
 * Holds the heroes on the ground for one battle. It supports adding heroes, reading the whole
 * list, removing a hero by unique id, and disposing every hero at cleanup.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.AI;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.Util;

namespace JALVEDOR.CCMafia.Battle
{
	//A generic container of OnGround Heroes.
	public class BattleHeroContainer
    {
		//All Heroes
        private AStarList<AbstractBattleMobileUnit> allHeros;
        
        public BattleHeroContainer()
        {
            allHeros = new AStarList<AbstractBattleMobileUnit>();
        }
        
		//Clear everything for cleanup
        public void Dispose()
        {
            // Each hero is disposed before the list is cleared and dropped. After this call the
            // field is null, so no other method of the container can be used.
            foreach (AbstractBattleMobileUnit mobileUnit in allHeros)
            {
                mobileUnit.Dispose();
            }
            allHeros.Clear();
            allHeros = null;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so later adds and removals show through it.
        /// </summary>
        public ICollection<AbstractBattleMobileUnit> GetAllHeros()
        {
            return allHeros;
        }

		//How to add a Hero to the List
        public void AddHero(AbstractBattleMobileUnit pHeroUnit)
        {
            allHeros.Add(pHeroUnit);

        }

        public bool RemoveHero(AbstractBattleMobileUnit pHeroUnit)
        {
            bool removed = false;

            // Matches by UniqueUnitId rather than by reference and stops at the first match. It
            // returns false when no hero has that id, and any later duplicates stay in the list.
            int pUniqueUnitId = pHeroUnit.UniqueUnitId;
            for (int i = 0; i < allHeros.Count; ++i)
            {
                if (allHeros[i].UniqueUnitId == pUniqueUnitId)
                {
                    allHeros.RemoveAtIgnoreOrdering(i);
                    removed = true;

                    break;
                }
            }

            return removed;
        }
    }

}
