using JALVEDOR.CCMafia.Data;
using UnityEngine;
using JALVEDOR.Core;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Class that takes care of building's graphics, effects and sound FX. Also may act as a container to the scene object that holds these stuff together.
	/// Generally handles the stuff that the building object needs after building type is known.
	/// Allow building entity to update its graphics and position.
	/// Allow to control optional stuff in the main object's scene, i.e. ground plane,  building effect player and the sound fx player.
	/// </summary>
	public class BuildingEntityGraphics : MonoBehaviour
	{
		/// <summary>
		/// A handy set of accessors for the transform, almost always used in child update methods
		/// </summary>
		#region cached_transform
		/// <summary>
		/// The deal with this cached transform stuff is that the compiler won't allow the 
		/// "automatic cached value with initializer" in this case, due the initialization order issue
		/// </summary>
		private Transform cachedTransform;
		/// <summary>
		/// Caches the transform on first use so later accesses skip the component lookup.
		/// </summary>
		public Transform CachedTransform
		{
			get
			{
				if (cachedTransform == null)
					cachedTransform = transform; // cache if first accessed

				return cachedTransform;
			}
		}
		#endregion
		
		#region properties

		public Point2D Size
		{
			get;
			private set;
		}

		public Grid Grid
		{
			get;
			private set;
		}

		public GroundPlaneGraphic GroundPlane
		{
			get;
			private set;
		}

		// A player that handles the effects
		public BuildingEffectsPlayer EffectPlayer
		{
			get;
			private set;
		}

		public BuildingSoundFXPlayer SoundFXPlayer
		{
			get;
			private set;
		}
		#endregion
		
		// The position offset of the top left corner from the center of the whole building
		private Vector3 topLeftOffset;
		private Vector3 worldOrigin;

		/// <summary>
		/// The grid coordinates are in half-unit tiles, so a tile position of (6, 4) moves the
		/// building 3 units in x and 2 in z from the world origin plus the top-left offset. The y
		/// position is kept as it is.
		/// </summary>
		public void UpdatePosition(Point2D pGridPosition)
		{
			// NOTE: this supposes rotations are meaningless
			Vector3 transformPosition = CachedTransform.position;
			transformPosition.x =  worldOrigin.x + topLeftOffset.x + pGridPosition.x * 0.5f;
			transformPosition.z = worldOrigin.z + topLeftOffset.z + pGridPosition.y * 0.5f;
			CachedTransform.position = transformPosition;
		}

		public void UpdateGroundPlane(bool pIsPicked, bool pIsValidPosition)
		{
			if (GroundPlane != null)
				GroundPlane.HightLightGroundPlane(pIsPicked, pIsValidPosition);
		}

		/// <summary>
		/// Must run before UpdatePosition, because it sets the origin and offset that method uses.
		/// The ground plane, effect and sound components are optional and may be null.
		/// </summary>
		public void Init(Point2D pSize, Grid pGrid)
		{
			this.Size = pSize;

			topLeftOffset = GridUtil.TopLeftOffsetFromCenter(Vector3.zero, Size.x, Size.y, 0.5f, 0.5f);
			
			worldOrigin = pGrid.WorldOrigin;
			
			this.Grid = pGrid;

			// GroundPlane is initialised here because it looks up its renderer child only in Init.
			GroundPlane = gameObject.GetComponent<GroundPlaneGraphic>();
			if (GroundPlane != null)
				GroundPlane.Init(this);

			EffectPlayer = gameObject.GetComponent<BuildingEffectsPlayer>();
			SoundFXPlayer = gameObject.GetComponent<BuildingSoundFXPlayer>();
		}
	}
}
