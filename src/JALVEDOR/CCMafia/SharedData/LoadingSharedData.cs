using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
    /// <summary>
    /// Shared data of loading process.
    /// The key of the dictionary is the type of loading asset. The value contains the count and the current finished count of the
    /// loading assets.
    /// </summary>
    public class LoadingSharedData
    {
        public const string LOADING_DATA_ID = "JALVEDOR.SharedData.LoadingSharedData";
        private Dictionary<LoadingAssetType, LoadingAssetData> loadingDataDict;

        public LoadingSharedData()
        {
            // One entry per asset type, created lazily by AddItem; an absent type reads as zero
            // for both counts.
            loadingDataDict = new Dictionary<LoadingAssetType, LoadingAssetData>();
        }

        public void Clear()
        {
            loadingDataDict.Clear();
        }

        /// <summary>
        /// Gets the current loading asset count.
        /// </summary>
        /// <returns>The count.</returns>
        /// <param name="pType">P type.</param>
        public int GetCount(LoadingAssetType pType)
        {
            // Unknown types report zero loaded rather than throwing, so progress can be polled
            // before any item is added.
            if (loadingDataDict.ContainsKey(pType))
            {
                return loadingDataDict[pType].currentCount;
            }
            return 0;
        }

        /// <summary>
        /// Gets the max loading asset count.
        /// </summary>
        /// <returns>The max count.</returns>
        /// <param name="pType">P type.</param>
        public int GetMaxCount(LoadingAssetType pType)
        {
            if (loadingDataDict.ContainsKey(pType))
            {
                return loadingDataDict[pType].maxCount;
            }
            return 0;
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="pType">P type.</param>
        public void AddItem(LoadingAssetType pType)
        {
            // The first AddItem for a type creates its entry; each call then raises the expected
            // total by one.
            if (!loadingDataDict.ContainsKey(pType))
            {
                loadingDataDict.Add(pType, new LoadingAssetData(pType));
            }
            loadingDataDict[pType].maxCount++;
        }

        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name="pType">P type.</param>
        public void RemoveItem(LoadingAssetType pType)
        {
            // A RemoveItem for a type that was never added is ignored, so it cannot create an
            // entry with a zero total.
            if (loadingDataDict.ContainsKey(pType))
            {
                loadingDataDict[pType].currentCount++;
                // Clamp so extra completions never push currentCount past maxCount; with maxCount
                // 3, a fourth RemoveItem leaves currentCount at 3.
                if (loadingDataDict[pType].currentCount > loadingDataDict[pType].maxCount)
                {
                    loadingDataDict[pType].currentCount = loadingDataDict[pType].maxCount;
                }
            }
        }

    }

    /// <summary>
    /// Progress counter for one asset type: maxCount is raised by AddItem, currentCount by
    /// RemoveItem, and currentCount stays within 0..maxCount.
    /// </summary>
    public class LoadingAssetData
    {
        public LoadingAssetType type;
        /// <summary>
        /// Count of all assets for each type
        /// </summary>
        public int maxCount;
        /// <summary>
        /// The count of loaded assets.
        /// </summary>
        public int currentCount;

        public LoadingAssetData(LoadingAssetType pType)
        {
            type = pType;
            maxCount = 0;
            currentCount = 0;
        }
    }
}
