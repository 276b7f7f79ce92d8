using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
    public class MagicSharedData
    {
        public const string SHARED_DATA = "JALVEDOR.SharedData.MagicSharedData.Data";

        /// <summary>
        /// Slot ids checked by GetNextEmptySlotID run from 0 to MAX_OWNED_SLOTS - 1.
        /// </summary>
        public const int MAX_OWNED_SLOTS = 4;

        /*-----------------------------DATA-------------------------------------*/
        /// <summary>
        /// The available Magics dictionary
        /// </summary>
        private Dictionary<int, int> availableMagicsLevel;

        /// <summary>
        /// The owned magics dictionary. The key is the Id of the slot, the value is the Id of the Magic
        /// </summary>
        private Dictionary<int, int> ownedMagicSlots;

        /// <summary>
        /// Gets the magic id which is being upgraded, -1 if nothing is being upgraded.
        /// </summary>
        /// <value>The magic being upgraded.</value>
        public int MagicBeingUpgraded { get; private set; }

        /// <summary>
        /// Gets the timestamp when the current magic being upgraded will be finished.
        /// </summary>
        /// <value>The magic upgraded timestamp.</value>
        public int MagicUpgradedTimestamp { get; private set; }
        /*----------------------------------------------------------------------*/

        public MagicSharedData()
        {
            availableMagicsLevel = new Dictionary<int, int>();
            ownedMagicSlots = new Dictionary<int, int>();
            // -1 means no magic is being upgraded; GetDebugString prints upgrade info only when
            // this is 0 or more.
            MagicBeingUpgraded = -1;
            MagicUpgradedTimestamp = 0;
        }

        public void Clear()
        {
            // ResetData clears levels and slots only; the upgrade state has to be reset here as
            // well.
            ResetData();
            MagicBeingUpgraded = -1;
            MagicUpgradedTimestamp = 0;
        }

        public void ResetData()
        {
            availableMagicsLevel.Clear();
            ownedMagicSlots.Clear();
        }

        public void ResetMagicLevelData()
        {
            availableMagicsLevel.Clear();
        }

        public void ResetMagicSlotData()
        {
            ownedMagicSlots.Clear();
        }

        public void SetMagicLevel(int pMagicId, int pLevel)
        {
            availableMagicsLevel[pMagicId] = pLevel;
        }

        /// <summary>
        /// Sets the magic slot mapping between slotId and magicId.
        /// </summary>
        /// <param name="pSlotId">Magic slot identifier. Available Id values: [0, 1, 2, 3]</param>
        /// <param name="pMagicId">Magic identifier. Available Id value: >= 0.</param>
        public void SetMagicSlot(int pSlotId, int pMagicId)
        {
            ownedMagicSlots[pSlotId] = pMagicId;
        }

        /// <summary>
        /// Gets the magic level.
        /// </summary>
        /// <returns>The magic level.</returns>
        /// <param name="pMagicId">The magic identifier.</param>
        /// <remarks>
        /// Current server's implementation of getting magic level is the returned Level + 1.
        /// </remarks>
        public int GetMagicLevel(int pMagicId)
        {
            if (availableMagicsLevel.ContainsKey(pMagicId))
            {
                // The stored level is the server value, which is one lower than the displayed
                // level: a stored 0 returns 1. A magic that is not known returns 0.
                return availableMagicsLevel[pMagicId] + 1;
            }
            return 0;
        }

        /// <summary>
        /// Gets the magic id of the specified slot id.
        /// </summary>
        /// <returns>The magic in slots with index. Returns -1 if doesn't exist any.</returns>
        /// <param name="pSlotId">Slot index, range from 0 to 3.</param>
        public int GetSlotMagic(int pSlotId)
        {
            if (ownedMagicSlots.ContainsKey(pSlotId))
            {
                return ownedMagicSlots[pSlotId];
            }
            return -1;
        }

        /// <summary>
        /// Gets the next empty slot ID.
        /// </summary>
        /// <returns>The next empty slot ID. if value &lt; 0, then no empty slot found.</returns>
        public int GetNextEmptySlotID()
        {
            for (int i = 0; i < MAX_OWNED_SLOTS; i++)
            {
                // A slot counts as empty if it has no entry or holds a negative magic id, so
                // assigning -1 frees a slot without removing it.
                if (!ownedMagicSlots.ContainsKey(i) || ownedMagicSlots[i] < 0)
                {
                    return i;
                }
            }
            // -1 means all MAX_OWNED_SLOTS slots hold a magic.
            return -1;
        }

        /// <summary>
        /// Sets the magic upgrading information.
        /// </summary>
        /// <param name="pMagicId">Magic identifier.</param>
        /// <param name="pUpgradeTimestamp">The timestamp when the magic being upgraded will be finished.</param>
        public void SetMagicUpgradingInfo(int pMagicId, int pUpgradeTimestamp)
        {
            MagicBeingUpgraded = pMagicId;
            MagicUpgradedTimestamp = pUpgradeTimestamp;
        }

        public string GetDebugString()
        {
            string ret = "Magic [Id, Level]: ";
            foreach (KeyValuePair<int, int> kvp in availableMagicsLevel)
            {
                ret += "[" + kvp.Key + ", " + kvp.Value + "], ";
            }
            ret += "\n Magic Owned[SlotId, MagicId]: ";
            foreach (KeyValuePair<int, int> kvp in ownedMagicSlots)
            {
                ret += "[" + kvp.Key + ", " + kvp.Value + "], ";
            }
            if (MagicBeingUpgraded >= 0)
            {
                ret += "\n Upgrading: " + MagicBeingUpgraded + ". Finished at timestamp " + MagicUpgradedTimestamp;
            }
            return ret;
        }
    }
}
