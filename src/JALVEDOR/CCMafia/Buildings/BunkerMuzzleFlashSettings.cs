/*
 * Inspector data for the bunker tower's muzzle flash: the anchor transform, the perimeter shape to
 * place flashes on, and yaw wedges where flashes must not appear.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.Buildings
{
    public class BunkerMuzzleFlashSettings : MonoBehaviour
	{
        [SerializeField]
        protected Transform zFacingMuzzleFlashPosition;
        public Transform MuzzleFlashPosition
        {
            get { return zFacingMuzzleFlashPosition; }
        }

        [SerializeField]
        protected BunkerFXPerimeterShape approximateBuildingShape;
        public BunkerFXPerimeterShape EffectPlacementPerimeterShape
        {
            get { return approximateBuildingShape; }
        }

        /// <summary>
        /// Each entry's Yaw and WedgeSize are in degrees, matching the bunker's clamp.
        /// </summary>
        [SerializeField]
        protected List<InvalidFiringAngle> invalidFiringAngles = new List<InvalidFiringAngle>();
        public List<InvalidFiringAngle> InvalidFiringAngles
        {
            get { return invalidFiringAngles; }
        }
	}
}
