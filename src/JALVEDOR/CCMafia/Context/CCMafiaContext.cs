/*
 * Serves as the base for game contexts: it records the scene lightmaps and puts them back when the
 * context finishes.
 */
using UnityEngine;
using JALVEDOR.GameContext;

namespace JALVEDOR.CCMafia.Context
{
    public class CCMafiaContext : BasicContext
    {
        #region constructors and initializers
        public CCMafiaContext()
        {
            // The snapshot is taken at construction, so lightmaps set by scenes loaded later are
            // undone at finish unless OnLoaded retakes it.
            lightMapsAtStart = LightmapSettings.lightmaps;
        }
        #endregion

        #region Public members
        public GameObject ParentObject { get; protected set; }
        #endregion

        #region Private members
        LightmapData[] lightMapsAtStart;
        #endregion

        #region Public Methods
        protected void OnLoaded()
        {
            lightMapsAtStart = LightmapSettings.lightmaps;
        }
        #endregion

        #region Implementation of IContext
        protected override void OnFinish()
        {
            // Restored before base.OnFinish, so the finish callback already sees the earlier
            // lightmaps.
            LightmapSettings.lightmaps = lightMapsAtStart;
            base.OnFinish();
        }
        #endregion

    }
}
