using JALVEDOR.CCMafia.Data;
using System;
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.FightClub;

namespace JALVEDOR.CCMafia.Battle
{
    public static class BattleUtils
    {
        #region Damage coefficient matrix

        /// <summary>
        /// Multiplier table indexed by attack type, then defense type; every attack type has an
        /// entry for all five defense types.
        /// </summary>
        private static Dictionary<AttackType, Dictionary<DefenseType, float>> damageCoefficient;

        static BattleUtils()
        {
            damageCoefficient = new Dictionary<AttackType, Dictionary<DefenseType, float>>();
            damageCoefficient[AttackType.Melee] = new Dictionary<DefenseType, float>();
            damageCoefficient[AttackType.Ranged] = new Dictionary<DefenseType, float>();
            damageCoefficient[AttackType.Magic] = new Dictionary<DefenseType, float>();
            damageCoefficient[AttackType.Destructive] = new Dictionary<DefenseType, float>();
            damageCoefficient[AttackType.Hero] = new Dictionary<DefenseType, float>();

            // Melee, ranged and magic form a cycle: each deals 1.5 against one soft armour and
            // 0.75 against another, e.g. melee 1.5 on Medium, ranged 1.5 on Thin, magic 1.5 on
            // Heavy.
            damageCoefficient[AttackType.Melee][DefenseType.Thin] = 1.0f;
            damageCoefficient[AttackType.Melee][DefenseType.Medium] = 1.5f;
            damageCoefficient[AttackType.Melee][DefenseType.Heavy] = 0.75f;
            damageCoefficient[AttackType.Melee][DefenseType.BuildingArmor] = 0.7f;
            damageCoefficient[AttackType.Melee][DefenseType.Hero] = 0.65f;

            damageCoefficient[AttackType.Ranged][DefenseType.Thin] = 1.5f;
            damageCoefficient[AttackType.Ranged][DefenseType.Medium] = 0.75f;
            damageCoefficient[AttackType.Ranged][DefenseType.Heavy] = 1f;
            damageCoefficient[AttackType.Ranged][DefenseType.BuildingArmor] = 0.7f;
            damageCoefficient[AttackType.Ranged][DefenseType.Hero] = 0.65f;

            damageCoefficient[AttackType.Magic][DefenseType.Thin] = 0.75f;
            damageCoefficient[AttackType.Magic][DefenseType.Medium] = 1f;
            damageCoefficient[AttackType.Magic][DefenseType.Heavy] = 1.5f;
            damageCoefficient[AttackType.Magic][DefenseType.BuildingArmor] = 0.7f;
            damageCoefficient[AttackType.Magic][DefenseType.Hero] = 0.65f;

            // Destructive attacks are halved against units but deal 2.5 against building armour.
            damageCoefficient[AttackType.Destructive][DefenseType.Thin] = 0.5f;
            damageCoefficient[AttackType.Destructive][DefenseType.Medium] = 0.5f;
            damageCoefficient[AttackType.Destructive][DefenseType.Heavy] = 0.5f;
            damageCoefficient[AttackType.Destructive][DefenseType.BuildingArmor] = 2.5f;
            damageCoefficient[AttackType.Destructive][DefenseType.Hero] = 0.65f;

            // Hero attacks deal a flat 1.25 to all unit armours and 1.0 to buildings and heroes.
            damageCoefficient[AttackType.Hero][DefenseType.Thin] = 1.25f;
            damageCoefficient[AttackType.Hero][DefenseType.Medium] = 1.25f;
            damageCoefficient[AttackType.Hero][DefenseType.Heavy] = 1.25f;
            damageCoefficient[AttackType.Hero][DefenseType.BuildingArmor] = 1f;
            damageCoefficient[AttackType.Hero][DefenseType.Hero] = 1f;
        }
        #endregion

        public static float GetDamageCoefficient(AttackType attackType, DefenseType defType)
        {
            // Throws KeyNotFoundException for any attack or defense type not filled in by the
            // static constructor.
            return damageCoefficient[attackType][defType];
        }

        /// <summary>
        /// Determines which corner of a rectangle is closest to a point
        /// </summary>
        public static Point2D GetClosestCorner(Point2D pPoint, Rectangle pArea, out int pSquaredDistanceResult)
        {
            var retVal = new Point2D();
            // Starting at Int32.MaxValue guarantees the first corner is taken; ties keep the
            // earlier corner in TopLeft, TopRight, BottomLeft, BottomRight order.
            pSquaredDistanceResult = Int32.MaxValue;

            var diff = pArea.TopLeft - pPoint;
            var sqDist = diff.MagnitudeSquared;

            if (sqDist < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = sqDist;
                retVal = pArea.TopLeft;
            }

            diff = pArea.TopRight - pPoint;
            sqDist = diff.MagnitudeSquared;

            if (sqDist < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = sqDist;
                retVal = pArea.TopRight;
            }

            diff = pArea.BottomLeft - pPoint;
            sqDist = diff.MagnitudeSquared;

            if (sqDist < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = sqDist;
                retVal = pArea.BottomLeft;
            }

            diff = pArea.BottomRight - pPoint;
            sqDist = diff.MagnitudeSquared;

            if (sqDist < pSquaredDistanceResult)
            {
                pSquaredDistanceResult = sqDist;
                retVal = pArea.BottomRight;
            }

            return retVal;
        }

        /// <summary>
        /// Determines the closes two corners of a rectangle relative to a point
        /// and returns a random point on the connection between the 2 corners
        /// </summary>
        public static Point2D GetRandomTargetOnClosestSide(Point2D pPoint, Rectangle pArea)
        {
            var closestCorner = new Point2D();
            var secondClosestCorner = new Point2D();

            int distA = Int32.MaxValue;
            int distB = Int32.MaxValue;

            Point2D[] corners = { pArea.TopLeft, pArea.TopRight, pArea.BottomLeft, pArea.BottomRight };

            Point2D diff = new Point2D();
            foreach (var c in corners)
            {
                diff = c - pPoint;
                var sqDist = diff.MagnitudeSquared;
                // A new nearest corner pushes the previous nearest down to second place, so the
                // two best are kept in one pass.
                if (sqDist < distA)
                {
                    secondClosestCorner = closestCorner;
                    distB = distA;

                    distA = sqDist;
                    closestCorner = c;
                }
                else if (sqDist < distB)
                {
                    distB = sqDist;
                    secondClosestCorner = c;
                }
            }

            Point2D diffVec = new Point2D();
            Point2D target = new Point2D();

            // The two nearest corners of a rectangle share a side, so this vector is axis-aligned
            // unless the point is equidistant to diagonal corners.
            diffVec = secondClosestCorner - closestCorner;

            // the diff must either be horizontal or vertical (so that we can use
            // tiles).
            if (diffVec.x != 0)
            {
                var sign = diffVec.x < 0 ? -1 : 1;
                // Integer Random.Range excludes the upper bound, so the far corner is never
                // chosen; e.g. a side of length 4 yields offsets 0 to 3 from the nearest corner.
                target.x = sign * UnityEngine.Random.Range(0, Mathf.Abs(diffVec.x));
            }
            // must be y
            else
            {
                var sign = diffVec.y < 0 ? -1 : 1;
                target.y = sign * UnityEngine.Random.Range(0, Mathf.Abs(diffVec.y));
            }

            target = target + closestCorner;

            return target;
        }

        /// <summary>
        /// Returns the closest point surrounding a given point, relative to a given origin
        /// </summary>
        /// <param name="pPoint">The point around which the nearest is queried </param>
        /// <param name="pOrigin">The origin relative to which the distance is calculated</param>
        /// <param name="pDistance">The distance between the resulting point and the origin</param>
        /// <returns>The closest surrounding point, the original pPoint if it is closer than any of its surroundings</returns>
        public static Point2D GetClosestSurroundingPoint(Point2D pPoint, Point2D pOrigin, out float pDistance)
        {
            // If no neighbour is closer than float.MaxValue the input point is returned; in
            // practice a neighbour always wins here.
            var result = pPoint;
            pDistance = float.MaxValue;

            // Bottom right
            var point = new Point2D(pPoint.x + 1, pPoint.y);
            // All eight neighbours are tested; ties keep the first one tested in this order.
            TestPoint(point, pOrigin, ref pDistance, ref result);

            // Top right
            point = new Point2D(pPoint.x, pPoint.y + 1);
            TestPoint(point, pOrigin, ref pDistance, ref result);

            // Top
            point = new Point2D(pPoint.x + 1, pPoint.y + 1);
            TestPoint(point, pOrigin, ref pDistance, ref result);

            // Bottom left 
            point = new Point2D(pPoint.x - 1, pPoint.y);
            TestPoint(point, pOrigin, ref pDistance, ref result);

            // Top left
            point = new Point2D(pPoint.x, pPoint.y - 1);
            TestPoint(point, pOrigin, ref pDistance, ref result);

            // Left
            point = new Point2D(pPoint.x - 1, pPoint.y - 1);
            TestPoint(point, pOrigin, ref pDistance, ref result);

            // Bottom
            point = new Point2D(pPoint.x + 1, pPoint.y - 1);
            TestPoint(point, pOrigin, ref pDistance, ref result);

            // Right 
            point = new Point2D(pPoint.x - 1, pPoint.y + 1);
            TestPoint(point, pOrigin, ref pDistance, ref result);

            return result;
        }

        /// <summary>
        /// Takes the test point as result if its squared distance to the origin is below the current distance
        /// </summary>
        private static void TestPoint(Point2D pTestPoint, Point2D pOrigin, ref float pDistance, ref Point2D pResult)
        {
            // Squared distance is compared, so pDistance returns a squared value despite the
            // parameter name.
            var dist = (pTestPoint - pOrigin).MagnitudeSquared;

            if (dist < pDistance)
            {
                pResult = pTestPoint;
                pDistance = dist;
            }
        }

        /// <summary>
        /// Returns the closest walkable point surrounding a given point, relative to a given origin
        /// </summary>
        /// <param name="pPoint">The point around which the nearest is queried </param>
        /// <param name="pOrigin">The origin relative to which the distance is calculated</param>
        /// <param name="pDistance">The distance between the resulting point and the origin</param>
        /// <returns>The closest walkable surrounding point, if any; otherwise the original pPoint</returns>
        public static Point2D GetClosestWalkableSurroundingPoint(Point2D pPoint, Point2D pOrigin, Grid pGrid, out float pDistance)
        {
            // When no neighbour is walkable the original point is returned and pDistance stays
            // float.MaxValue, which callers can use to detect the failure.
            var result = pPoint;
            pDistance = float.MaxValue;

            // we check the points clockwise
            // Important: we need to test for Walkable tiles so that our characters do not get stuck

            // Bottom right
            var point = new Point2D(pPoint.x + 1, pPoint.y);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            // Top right
            point = new Point2D(pPoint.x, pPoint.y + 1);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            // Top
            point = new Point2D(pPoint.x + 1, pPoint.y + 1);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            // Bottom left 
            point = new Point2D(pPoint.x - 1, pPoint.y);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            // Top left
            point = new Point2D(pPoint.x, pPoint.y - 1);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            // Left
            point = new Point2D(pPoint.x - 1, pPoint.y - 1);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            // Bottom
            point = new Point2D(pPoint.x + 1, pPoint.y - 1);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            // Right 
            point = new Point2D(pPoint.x - 1, pPoint.y + 1);
            if (pGrid.IsTileWalkable(point))
            {
                TestPoint(point, pOrigin, ref pDistance, ref result);
            }

            return result;
        }
        /// <summary>
        /// Compares the two move types if they are matching
        /// </summary>
        /// <param name="pMoveType1">Move type to compare</param>
        /// <param name="pMoveType2">Move type to compare with</param>
        /// <returns>Returns true, if at least one type was matching, otherwise false</returns>
        public static bool IsMatchingMoveType(UnitType pMoveType1, UnitType pMoveType2)
        {
            // Flag test: true when the two types share any bit, so Any matches every non-zero
            // type.
            return ((int)(pMoveType1 & pMoveType2) != 0);
        }

        /// <summary>
        /// Compares 2 units based on their distance to a given point
        /// </summary>
        public class SortUnitsByDistance : Comparer<AbstractBattleMobileUnit>
        {
            Point2D origin;

            public SortUnitsByDistance(Point2D pOrigin)
            {
                origin = pOrigin;
            }

            public override int Compare(AbstractBattleMobileUnit pA, AbstractBattleMobileUnit pB)
            {
                // Orders by squared distance, which gives the same order as true distance without
                // a square root.
                var diffA = (pA.CurrentPosition - origin).MagnitudeSquared;
                var diffB = (pB.CurrentPosition - origin).MagnitudeSquared;

                return diffA.CompareTo(diffB);
            }
        }

        #region Units To Attack

        /// <summary>
        /// Given a list of units, find a specified number of closest units to a point
        /// </summary>
        /// <param name="pUnits">The list of Units to filter out</param>
        /// <param name="pNumberOfUnits">The number of closest units to return</param>
        /// <param name="pPosition">The 2D position of the checking point</param>
        /// <param name="pMoveType">The MoveType of the Units (Air/Ground/Any)</param>
        /// <param name="pMaxRange">The maximum range/radius at which Units may be considered</param>
        /// <param name="pMinRange">The minimum range/radius at which Units may be considerd</param>
        /// <returns>The number of units that was found and put into the output list</returns>
        public static int GetClosestUnits(ICollection<AbstractBattleMobileUnit> pUnits, IList<AbstractBattleMobileUnit> pOutputResults, int pNumberOfUnits, Point2D pPosition, UnitType pMoveType = UnitType.Any, float pMaxRange = float.PositiveInfinity, float pMinRange = -1.0f)
        {
            var foundUnits = 0;

            // adjusted min range for more efficient calculations later on
            float adjustedMinRange = pMinRange;

            // Each pass finds the nearest unit strictly farther than the previous hit, giving
            // results in increasing distance; units tied at the same distance are skipped after
            // the first.
            for (foundUnits = 0; foundUnits < pNumberOfUnits; foundUnits++)
            {
                var foundUnit = GetClosestUnit(pUnits, pPosition, pMoveType, adjustedMinRange);

                if (foundUnit == null)
                {
                    // unable to find any more units
                    break;
                }

                // adapt the next range by the distance to the now found unit
                adjustedMinRange = (foundUnit.CurrentPosition - pPosition).Magnitude;

                // Results are appended, so the caller must clear the list before calling if it
                // wants only this query's units.
                pOutputResults.Add(foundUnit);
            }

            return foundUnits;
        }

        /// <summary>
        /// Given a list of units, find the closest unit to a point
        /// </summary>
        /// <param name="pUnits">The list of Units to filter out</param>
        /// <param name="pPosition">The 2D position of the checking point</param>
        /// <param name="pMoveType">The MoveType of the Units (Air/Ground/Any)</param>
        /// <param name="pMinDistance">The minimum distance of the closest unit from the checking point (requires that a unit is at least x units away)</param>
        /// <returns>The closest found unit (distance >= <see cref="pMinDistance"/>)</returns>
        public static AbstractBattleMobileUnit GetClosestUnit(ICollection<AbstractBattleMobileUnit> pUnits, Point2D pPosition, UnitType pMoveType = UnitType.Any, float pMinDistance = -1.0f)
        {
            // calc this sqaure distance to avoid unnecessary squares inside the distance checks
            float squareMinDist = pMinDistance < 0.0f ? -1.0f : pMinDistance * pMinDistance;

            var foundUnit = null as AbstractBattleMobileUnit;
            float closestDistance = Single.MaxValue;

            foreach (var unit in pUnits)
            {
                // check if the type is matching
                if (pMoveType == unit.MoveType
                    || pMoveType == UnitType.Any)
                {
                    // Determine the distance
                    var dist = unit.CurrentPosition - pPosition;
                    var sqrDistance = dist.MagnitudeSquared;

                    if (sqrDistance < closestDistance
                        && sqrDistance > squareMinDist)
                    {
                        closestDistance = sqrDistance;
                        foundUnit = unit;
                    }
                }
            }

            return foundUnit;
        }

        /// <summary>
        /// Applies an action to a given number of the most attacks.
        /// Only units that are of a valid type are considered
        /// </summary>
        /// <param name="pPotentialTargets">The candidate targets, in order</param>
        /// <param name="maxTargetCount">The maximum amount of targets to affect</param>
        /// <param name="pValidTargetTypes">The units that should be affected</param>
        /// <param name="pAction">The action that is applied on all targets</param>
        public static void AffectFirstMatchingTargets(List<AbstractBattleMobileUnit> pPotentialTargets, int maxTargetCount, UnitType pValidTargetTypes, Action<AbstractBattleMobileUnit> pAction)
        {
            // Every skipped target raises the limit by one, so up to maxTargetCount matching units
            // in list order are affected, bounded by the list length.
            for (int count = 0, invalid = 0;
                 count < maxTargetCount + invalid && count < pPotentialTargets.Count;
                 count++)
            {
                var doTransferDamage = IsMatchingMoveType(pPotentialTargets[count].MoveType, pValidTargetTypes);

                if (doTransferDamage)
                {
                    pAction(pPotentialTargets[count]);
                }
                else
                {
                    invalid++;
                }
            }
        }
        #endregion

        #region Range

        /// <summary>
        /// Determines whether a target is within the range of an attacker
        /// </summary>
        public static bool IsInRange(AbstractBattleMobileUnit pAttacker, AbstractBattleMobileUnit pTarget)
        {
            // Strict less-than: a target exactly at Range is out of range.
            return (pAttacker.CurrentPosition - pTarget.CurrentPosition).MagnitudeSquared < pAttacker.Range * pAttacker.Range;
        }

        /// <summary>
        /// Determines whether a point is in range of an attacker
        /// </summary>
        public static bool IsInRange(AbstractBattleMobileUnit pAttacker, Point2D pTarget)
        {
            return (pAttacker.CurrentPosition - pTarget).MagnitudeSquared < pAttacker.Range * pAttacker.Range;
        }
        #endregion

        #region Destructability

        /// <summary>
        /// Allows determining whether a building is destroyable
        /// </summary>
        public static bool IsDestroyable(BuildingEntity pBuilding)
        {
            // Only if it's either normal or defend, we can attack it
            return pBuilding.EntityData.ClassType == BaseBuildingData.BuildingClass.BC_NORMAL
                || pBuilding.EntityData.ClassType == BaseBuildingData.BuildingClass.BC_DEFEND;
        }

        #endregion

        public static float NormalizeAngleDegrees(float pAngle)
        {
            return NormalizeAngleDegrees(pAngle, 0.0f);
        }

        public static float NormalizeAngleDegrees(float pAngle, float neutralAngle)
        {
            // Result lies in [neutral - 180, neutral + 180); e.g. 270 with neutral 0 gives -90. C#
            // % keeps the sign, so inputs beyond ±540 may fall outside this range.
            pAngle = (pAngle - neutralAngle) % 360.0f;
            if (pAngle >= 180.0f)
            {
                pAngle -= 360.0f;
            }
            else if (pAngle < -180.0f)
            {
                pAngle += 360.0f;
            }

            return (pAngle + neutralAngle);
        }

        #region Flying Units And Targeting
        public static Transform GetChildTransform(IAttackableEntity pTarget, string ptransformName)
        {
            Transform tmTransform = null;
            var mobileUnit = pTarget as AbstractBattleMobileUnit;
            if (mobileUnit != null)
            {
                // Transform.Find only looks up a direct child path by name, not a deep search.
                tmTransform = mobileUnit.SceneObject.transform.Find(ptransformName);
            }
            else
            {
                var building = pTarget as BattleBuildingEntity;
                if (building != null)
                {
                    tmTransform = building.SceneObject.transform.Find(ptransformName);
                }
            }
            return tmTransform;
        }

        public static bool IsFlyingUnit(IAttackableEntity pEntity)
        {
            var mobileUnit = pEntity as AbstractBattleMobileUnit;

            return mobileUnit != null && mobileUnit.MoveType == UnitType.Air;
        }

        public static string GetFlyingUnitVisuallyCorrectTransformName()
        {
            return "VisualCenter";
        }

        public static Transform GetVisuallyCorrectUnitTransform(AbstractBattleMobileUnit mobileUnit)
        {
            if (mobileUnit.MoveType == UnitType.Air)
            {
                // Flying units are aimed at their VisualCenter child if present, otherwise at the
                // root transform.
                return (GetChildTransform(mobileUnit, GetFlyingUnitVisuallyCorrectTransformName()) ?? mobileUnit.SceneObject.transform);
            }
            else
            {
                return mobileUnit.SceneObject.transform;
            }
        }

        public static Vector3 GetAimVector(Vector3 pWeaponTipLocation, AbstractBattleMobileUnit target)
        {
            return GetVisuallyCorrectUnitTransform(target).position - pWeaponTipLocation;
        }

        public static Vector3 GetTargetingPoint(BuildingEntity pBuilding)
        {
            // in contrast to MOBILE UNITS, BUILDINGS are targeted little bit differently. Instead of using transform.position
            // as a target point, a location inside building's boundaries is used as a target. Also this location has a bit of randomness 
            // added to avoid straight aiming bullets
            Vector3 result = pBuilding.SceneObject.transform.position;
            // Height is raised 0 to 1 above the base so shots hit the body, not the ground.
            result.y += UnityEngine.Random.Range(0f, 1.0f);
            result.x += UnityEngine.Random.Range(-0.5f, 0.5f); // 1 tile == 1 meter, hence subtracting 0.5 to randomize within tile's borders
            result.z += UnityEngine.Random.Range(-0.5f, 0.5f);

            return result;
        }

        public static Vector3 GetAimVector(Vector3 pWeaponTipLocation, BuildingEntity target)
        {
            return GetTargetingPoint(target) - pWeaponTipLocation;
        }
        #endregion

        public static Transform GetTransform(IAttackableEntity pTarget)
        {
            Transform target = null;
            var mobileUnit = pTarget as AbstractBattleMobileUnit;
            if (mobileUnit != null)
            {
                target = GetVisuallyCorrectUnitTransform(mobileUnit);
            }
            else
            {
                var building = pTarget as BattleBuildingEntity;
                if (building != null)
                {
                    target = building.SceneObject.transform;
                }
            }
            return target;
        }

        public static string GetAttackableEntityDebugName(IAttackableEntity pEntity)
        {
            var battleMobileUnit = pEntity as AbstractBattleMobileUnit;
            if (battleMobileUnit != null)
            {
                return battleMobileUnit.DebugName;
            }

            var buildingEntity = pEntity as BattleBuildingEntity;
            if (buildingEntity != null)
            {
                return buildingEntity.EntityData.Name;
            }

            // Fallback for entities that are neither mobile units nor battle buildings.
            return "Unknown";
        }

        /// <summary>
        /// Retrieves the underlying gameobject from an AttackableEntity or null if it isn't available.
        /// </summary>
        public static GameObject GetGameObject(IAttackableEntity pEntity)
        {
            var battleMobileUnit = pEntity as AbstractBattleMobileUnit;
            if (battleMobileUnit != null)
            {
                return battleMobileUnit.SceneObject;
 
            }
            var buildingEntity = pEntity as BattleBuildingEntity;
            if (buildingEntity != null)
            {
                return buildingEntity.SceneObject;
            }

            return null;
        }
    }
}
