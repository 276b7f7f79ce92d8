/*
 * Base component for UI that tracks a scene target. It keeps the target, cameras and offsets in a
 * TargetFollowingUIData and leaves positioning to its manager. SetToStageTarget fills that data,
 * picks up an optional zoom component and asks the manager for an immediate update. After that,
 * Update queues the data for the manager's group update whenever the target or its camera has
 * moved, and then calls OnUpdate for subclasses.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingUI : MonoBehaviour
    {
        protected TargetFollowingUIManagerBase manager;
        protected float SpaceOffsetX = 0;
        protected float SpaceOffsetY = 0;
        protected float SpaceOffsetZ = 0;
        protected float ScreenOffsetX = 0;
        protected float ScreenOffsetY = 0;

        /// <summary>
        /// When cleared, position updates stop being queued, but OnUpdate still runs.
        /// </summary>
        protected bool isUpdatingPosition = true;

        protected TargetFollowingUIData followingData = new TargetFollowingUIData();

        public void SetToStageTarget(Transform pTarget, Camera pTargetsCamera, Camera pUICamera, float pUIScale, TargetFollowingUIManagerBase pManager)
        {
            manager = pManager;

            followingData.SetData(pTargetsCamera, pUICamera, pTarget, transform, pUIScale);
            followingData.SetOffsets(SpaceOffsetX, SpaceOffsetY, SpaceOffsetZ, ScreenOffsetX, ScreenOffsetY);
            // GetComponent returns null when there is no zoom component, so zoomProperties may be
            // null.
            followingData.zoomProperties = gameObject.GetComponent<TargetFollowingZoomProperties>();

            manager.UpdateSingleItem(followingData);
        }

        public void SetScale(float pUIScale)
        {
            transform.localScale = new Vector3(pUIScale, pUIScale, pUIScale);
        }

        protected void Update()
        {
            // HasTarget comes first because HasChanged reads target, which Dispose sets to null.
            if (isUpdatingPosition && followingData.HasTarget() && followingData.HasChanged())
            {
                manager.RegisterForGroupUpdate(followingData);
            }

            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnDestroy()
        {
            followingData.Dispose();
        }

        public class TargetFollowingUIData
        {
            public Camera targetsCamera;
            public Transform target;
            public Transform cachedTransform;

            public float hudWidth;
            public float hudHeight;
            public Vector3 spaceOffsets;
            public Vector2 screenOffsets;
            public TargetFollowingZoomProperties zoomProperties;
            public bool isDisposed;

            public void SetData(Camera pTargetsCamera, Camera pUICamera, Transform pTarget, Transform pCacheTransform, float pUIScale)
            {
                targetsCamera = pTargetsCamera;
                target = pTarget;
                cachedTransform = pCacheTransform;

                // Height is twice the UI scale; width follows from it and the UI camera's aspect.
                hudHeight = pUIScale * 2;
                // Both pixel sizes are ints, so one is cast to float and the aspect keeps its
                // fraction, e.g. 1920/1080 gives about 1.78.
                hudWidth = hudHeight * ((float)pUICamera.pixelWidth / pUICamera.pixelHeight);
            }

            public void SetOffsets(float pX3D, float pY3D, float pZ3d, float pX2D, float pY2D)
            {
                spaceOffsets = new Vector3(pX3D, pY3D, pZ3d);
                // The Vector3 converts implicitly to Vector2, keeping only x and y.
                screenOffsets = new Vector3(pX2D, pY2D);
            }

            public bool HasTarget()
            {
                return target != null;
            }

            public bool IsTargetEnabled()
            {
                return HasTarget() && target.gameObject.activeInHierarchy;
            }

            public bool HasChanged()
            {
                // Transform.hasChanged stays true until cleared, so this keeps reporting true
                // until ResetChanged runs.
                return target.hasChanged || targetsCamera.transform.hasChanged;
            }

            public void ResetChanged()
            {
                targetsCamera.transform.hasChanged = false;
                target.hasChanged = false;
            }

            public void Dispose()
            {
                targetsCamera = null;
                target = null;
                cachedTransform = null;
                // After this, HasTarget returns false, so Update stops queuing this data.
                isDisposed = true;
            }
        }
    }
}
