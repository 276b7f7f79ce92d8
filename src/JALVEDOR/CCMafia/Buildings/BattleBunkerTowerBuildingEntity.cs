/*
 * Places a bunker tower's muzzle flash on the building's outline, on the side facing each target
 * it shoots. SetSceneObject caches the scene transform and two components. HitTarget measures the
 * flash anchor's height and horizontal distance from the building and turns that offset toward the
 * target. It then pushes the yaw out of any forbidden wedges and projects the point onto a circle
 * or square around the building before playing the flash. Without both components the flash is
 * skipped and only the base hit runs.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using UnityEngine;
using Random = UnityEngine.Random;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BattleBunkerTowerBuildingEntity : BattleTowerBuildingEntity
	{
        private Transform cachedSceneObjectTransform = null;
        private BunkerMuzzleFlashSettings muzzleFlashSettings = null;
        private TowerBuildingEffectsPlayer effectsPlayer = null;

		public BattleBunkerTowerBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
            : base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
        }

        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);
            // Either component may be missing; HitTarget checks both for null and leaves out the
            // flash if one is absent.
            this.muzzleFlashSettings = this.SceneObject.GetComponent<BunkerMuzzleFlashSettings>();
            this.cachedSceneObjectTransform = this.SceneObject.transform;
            this.effectsPlayer = this.SceneObject.GetComponent<TowerBuildingEffectsPlayer>();
        }

        /// <summary>
        /// Pushes an angle that lies strictly inside center ± wedge out to the nearer edge.
        /// Example: center 90, wedge 30, normalized input 100 gives distance 10, sign +1, result
        /// 120. Input 50 gives distance -40, which is outside the wedge, so the original input is
        /// returned rather than its normalized form.
        /// </summary>
        private float clampToNearestValidRotation(float inputAngle, float invalidAngleCenter, float invalidAngleWedgeSize)
        {
            float angle = BattleUtils.NormalizeAngleDegrees(inputAngle, invalidAngleCenter);

            float distanceToInvalidCenter = angle - invalidAngleCenter;
            
            bool isInvalidAngle = Mathf.Abs(distanceToInvalidCenter) < invalidAngleWedgeSize;
            if(isInvalidAngle)
            {
                // An angle exactly at the center has distance 0, and Mathf.Sign returns 1 for
                // zero, so it moves to the upper edge.
                float offsetSign = Mathf.Sign(distanceToInvalidCenter);
                return invalidAngleCenter + offsetSign * invalidAngleWedgeSize;
            }

            return inputAngle;
        }

        /// <summary>
        /// Turns the anchor into a yaw-free offset: its height above the building pivot, with its
        /// horizontal distance placed along +z. Rotating this offset by any yaw swings it around
        /// the building at the same radius. With no anchor set, the building transform is used and
        /// the offset is zero.
        /// </summary>
        private Vector3 GetBaseMuzzleFlashOffset()
        {
            Transform muzzleFlashTransform = this.muzzleFlashSettings.MuzzleFlashPosition ?? this.cachedSceneObjectTransform;
            float height = muzzleFlashTransform.position.y - this.cachedSceneObjectTransform.position.y;
            Vector2 xzDifference = new Vector2(muzzleFlashTransform.position.x - this.cachedSceneObjectTransform.position.x,
                                               muzzleFlashTransform.position.z - this.cachedSceneObjectTransform.position.z);
            float horizontalDistance = xzDifference.magnitude;
            return new Vector3(0, height, horizontalDistance);
        }

        private Vector3 CalculateFiringPositionCircular(Vector3 pEffectLocalOffset, float pYawDegrees)
        {
            Quaternion yawRotation = Quaternion.Euler(0, pYawDegrees, 0);
            Vector3 effectLocalPosition = yawRotation * pEffectLocalOffset;
            return effectLocalPosition + this.cachedSceneObjectTransform.position;
        }

        /// <summary>
        /// Stretches the offset by 1/cos of the yaw measured from the nearest axis, so the point
        /// lands on a square's edge. Example: yaw 30 keeps relativeYaw 30, giving a scale of about
        /// 1.155. Yaw 45 gives (90 % 90) - 45 = -45, a scale of about 1.414, which is the corner.
        /// The whole rotated offset is scaled, height included.
        /// </summary>
        private Vector3 CalculateFiringPositionSquare(Vector3 pEffectLocalOffset, float pYawDegrees)
        {
            Quaternion yawRotation = Quaternion.Euler(0, pYawDegrees, 0);
            
            float relativeYaw = (pYawDegrees + 45) % 90 - 45;
            float scaling = 1 / Mathf.Cos(relativeYaw * Mathf.Deg2Rad);
            
            Vector3 effectLocalPosition = yawRotation * pEffectLocalOffset * scaling;
            return effectLocalPosition + this.cachedSceneObjectTransform.position;
        }

        /// <summary>
        /// Wedges are applied in list order, each to the previous result, so a clamped angle is not
        /// rechecked against earlier wedges.
        /// </summary>
        private float FindValidFiringPositionAngle(float pYawDegrees)
        {
            foreach(InvalidFiringAngle invalidRotation in this.muzzleFlashSettings.InvalidFiringAngles)
            {
                pYawDegrees = clampToNearestValidRotation(pYawDegrees, invalidRotation.Yaw, invalidRotation.WedgeSize);
            }

            return pYawDegrees;
        }

        public override void HitTarget(IAttackableEntity pMobileEntity)
        {
            if(this.effectsPlayer != null && this.muzzleFlashSettings != null)
            {
                AbstractBattleMobileUnit mobileUnit = pMobileEntity as AbstractBattleMobileUnit;
                Vector3 baseMuzzleFlashOffset = GetBaseMuzzleFlashOffset();

                Transform targetTransform = mobileUnit.SceneObject.transform;
                Quaternion initialYaw = Quaternion.LookRotation(targetTransform.position - this.SceneObject.transform.position, Vector3.up);
                float initialYawDegrees = initialYaw.eulerAngles.y;

                float yawDegrees = FindValidFiringPositionAngle(initialYawDegrees);

                // Place the hit effect on a perimeter. In this case, a perfect square or circle based on the setting
                Vector3 effectPosition = this.muzzleFlashSettings.EffectPlacementPerimeterShape == BunkerFXPerimeterShape.Circle ?
                CalculateFiringPositionCircular(baseMuzzleFlashOffset, yawDegrees)
                : CalculateFiringPositionSquare(baseMuzzleFlashOffset, yawDegrees);

                Quaternion effectRotation = Quaternion.LookRotation(targetTransform.position - effectPosition, Vector3.up);
                this.effectsPlayer.OnTowerAttackPlayMuzzleFlash(effectPosition, effectRotation);
            }

            // Call this last due to the fact that the BaseEffectsPlayer has its settings cleared AFTER the internal event triggers are invoked, and calls can come in out of order
            base.HitTarget(pMobileEntity);
        }
	}
}
