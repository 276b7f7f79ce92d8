/*
 * Holds the soldier state of one army camp: a set of finished soldiers and an ordered list of
 * soldiers still being made. The static helpers build the data id for a building by appending its
 * id to a fixed prefix, with one id for each collection. The getters hand out the live
 * collections, so changes made through them change the stored state.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
    public class ArmyCampSharedData
    {
        /// <summary>
        /// Equals and GetHashCode use only SoldierId, so the completed set holds at most one entry
        /// per soldier id. For example, adding SoldierId 3 with Quantity 5 while SoldierId 3 with
        /// Quantity 2 is present leaves the Quantity 2 entry in place.
        /// </summary>
        public struct SoldierCompleted
        {
            public int SoldierId { get; private set; }
            public int Quantity { get; private set; }

            /// <summary>
            /// Calling this() zero-fills the struct first, which lets the constructor assign
            /// through the auto-properties.
            /// </summary>
            public SoldierCompleted(int pSoldierId, int pQuantity) : this()
            {
                SoldierId = pSoldierId;
                Quantity = pQuantity;
            }
            public override bool Equals (object obj)
            {
                if(obj is SoldierCompleted)
                {
                    return ((SoldierCompleted)obj).SoldierId == SoldierId;
                }
                return false;
            }
            public override int GetHashCode ()
            {
                return SoldierId;
            }

            public override string ToString ()
            {
                return string.Format ("[ArmyCampSharedData.SoldierCompleted: SoldierId={0}, Quantity={1}]", SoldierId, Quantity);
            }
        }

        /// <summary>
        /// Equality again uses only SoldierId, but these values go into a List, which keeps
        /// duplicates and their order. Equals matters only for lookups such as Contains or Remove.
        /// </summary>
        public struct SoldierCreating    
        {
            public int NextCreationTime { get; private set; }
            public int SoldierId { get; private set; }
            public int Quantity { get; private set; }
            public int SoldierBuildTime { get; private set;}

            public SoldierCreating(int pSoldierId, int pQuantity, int pNextCreationTime, int pSoldierBuildTime) : this()
            {
                NextCreationTime = pNextCreationTime;
                SoldierId = pSoldierId;
                Quantity = pQuantity;
                SoldierBuildTime = pSoldierBuildTime;
            }

            public override bool Equals (object obj)
            {
                if(obj is SoldierCreating)
                {
                    return ((SoldierCreating)obj).SoldierId == SoldierId;
                }
                return false;
            }
            public override int GetHashCode ()
            {
                return SoldierId;
            }

            public override string ToString ()
            {
                return string.Format ("[ArmyCampSharedData.SoldierCreating: NextCreationTime={0}, SoldierId={1}, Quantity={2}, SoldierBuildTime={3}]", NextCreationTime, SoldierId, Quantity, SoldierBuildTime);
            }
        }

        private const string COMPLETED_SOLDIERS = "JALVEDOR.SharedData.ArmyCampSharedData.COMPLETED_SOLDIERS";
        private const string CREATING_SOLDIERS = "JALVEDOR.SharedData.ArmyCampSharedData.CREATING_SOLDIERS";

        private HashSet<SoldierCompleted> soldierCompleteCollection;
        private IList<SoldierCreating> soldierCreatingCollection;

        public ArmyCampSharedData()
        {
            soldierCompleteCollection = new HashSet<SoldierCompleted>();
            soldierCreatingCollection = new List<SoldierCreating>();
        }

        /// <summary>
        /// For building 7, the result is the COMPLETED_SOLDIERS text followed by "7".
        /// </summary>
        public static string GetCompletedSoldierSharedDataId (int pBuildingId)
        {
            return COMPLETED_SOLDIERS + pBuildingId;
        }

        public static string GetCreatingSoldierSharedDataId (int pBuildingId)
        {
            return CREATING_SOLDIERS + pBuildingId;
        }

        /// <summary>
        /// Returns the stored set itself, not a copy.
        /// </summary>
        public ICollection<SoldierCompleted> GetCompletedSoldiers()
        {
            return soldierCompleteCollection;
        }

        public IList<SoldierCreating> GetCreatingSoldiers()
        {
            return soldierCreatingCollection;
        }

        public void ResetCompletedSoldiers()
        {
            soldierCompleteCollection.Clear ();
        }

        public void ResetCreatingSoldiers()
        {
            soldierCreatingCollection.Clear ();
        }

        /// <summary>
        /// The struct is copied into the set despite the ref, and a second soldier with the same id
        /// is not added.
        /// </summary>
        public void AddCompletedSoldier(ref SoldierCompleted pSoldier)
        {
            soldierCompleteCollection.Add (pSoldier);
        }

        /// <summary>
        /// Appends to the end, so the list keeps the order in which soldiers were added.
        /// </summary>
        public void AddCreatingSoldier(ref SoldierCreating pSoldier)
        {
            soldierCreatingCollection.Add (pSoldier);
        }

        /// <summary>
        /// Writes one line per soldier and returns an empty string when there are none; the order
        /// comes from the set and is not defined.
        /// </summary>
        public string GetCompletedDebugString()
        {
            string debugString = string.Empty;

            foreach(SoldierCompleted soldier in soldierCompleteCollection)
            {
                debugString += soldier.ToString() + "\n";
            }

            return debugString;
        }

        public string GetCreatingDebugString()
        {
            string debugString = string.Empty;

            foreach(SoldierCreating soldier in soldierCreatingCollection)
            {
                debugString += soldier.ToString() + "\n";
            }

            return debugString;
        }
    }
}
