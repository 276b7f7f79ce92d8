/*
 * Plays a burst of resource pickups that fly from a building to a HUD icon. SetData must run
 * first: it hides every template prefab, picks the money or booze icon as the flight target by
 * building type, and selects the matching CollectionAnimUnit of settings. StartAnim then starts
 * one coroutine per item. Each coroutine waits a staggered delay, spawns a copy of the template
 * from UIPool under this object and hands the unit's settings to HudResourcesCollectionAnimItem.
 * Each item is pulled toward the icon by an inverse-square force, grows as it nears, triggers the
 * icon's Pop animation and sound on arrival and goes back to the pool. After the last item spawns,
 * this object destroys itself five seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.Core;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.UI
{
    /// <summary>
    /// Settings for one building type, chosen by SetData. Speeds are in world units per second, and
    /// an item's scale moves between MinScale and MaxScale with its distance to the target.
    /// </summary>
    [System.Serializable]
    public class CollectionAnimUnit
    {
        public BuildingDataBag.BuildingType BuildingType;
        /// <summary>
        /// Template object. SetData deactivates it, and each spawned copy takes its local position,
        /// rotation and scale.
        /// </summary>
        public GameObject AnimPrefab;
        /// <summary>
        /// Played once by StartAnim when the burst begins.
        /// </summary>
        public string CollectionStartSFX_ID;
        /// <summary>
        /// Passed to each item and played when it arrives; a null or empty ID skips the sound.
        /// </summary>
        public string CollectionPopSFX_ID;
        //initial setting
        public float InitExplosionSpeedRange = 1.6f;
        /// <summary>
        /// Strength of the inverse-square pull: each item's acceleration is this value divided by
        /// its squared distance to the target.
        /// </summary>
        public float MagnetSpeed = 4.92f; //to target speed
        public float MaxSpeed = 1.96f; //to target max speed
        public int SpawnCount = 10; //item spawn count
        public float SpawnInterval = 0.1f;
        public Vector3 RotationRange = new Vector3(15f, 15f, -20f); //item self rotation (unity per seconds)
        public float MinScale = 0.8f;
        public float MaxScale = 1.5f;
    }

    /// <summary>
    /// made from NGUITargetFollower
    /// create resource gain, such as:
    /// 1. gain sparks from building
    /// 2. money, liquor
    /// </summary>
    public class HudResourcesCollectionAnim : TargetFollowingUI
    {
        /// <summary>
        /// Searched by BuildingType. With duplicate entries the first match wins, and with no match
        /// targetUnit becomes null.
        /// </summary>
        public List<CollectionAnimUnit> animUnits;

        private CollectionAnimUnit targetUnit;
        /// <summary>
        /// HUD icon the items fly to. Only the GoldMine and ManaMine ids set it; any other id keeps
        /// the previous value.
        /// </summary>
        private GameObject durationObj;

        private int buildingId = (int)BuildingDataBag.BuildingType.GoldMine;

        /// <summary>
        /// Counts the items whose coroutine has not spawned yet. The coroutine that brings it to
        /// zero schedules this object's destruction.
        /// </summary>
        private int spawnedAnimCount;

        private void Awake()
        {
            SpaceOffsetY = 2.0f;
        }

        /// <summary>
        /// call by manual and load resource anim settings
        /// </summary>
        /// <param name="pID"></param>
        public void SetData(int pID)
        {
            foreach (CollectionAnimUnit _unit in animUnits)
            {
                // Templates are hidden so they never show on their own. CleanUp relies on this,
                // because it destroys only active children.
                _unit.AnimPrefab.SetActive(false); //disable 0
            }

            buildingId = pID;
            if (buildingId == (int)BuildingDataBag.BuildingType.GoldMine)
            {
                durationObj = MainMenu.Instance.ResourcesMenu.MoneyIcon;
            }
            else if (buildingId == (int)BuildingDataBag.BuildingType.ManaMine)
            {
                durationObj = MainMenu.Instance.ResourcesMenu.BoozeIcon;
            }

            // Runs after durationObj is chosen; StartAnim and SingleProcess read both results.
            targetUnit = animUnits.Find(u => (int) u.BuildingType == buildingId);
        }

        /// <summary>
        /// manual play
        /// </summary>
        public void StartAnim()
        {
            manager.UpdateSingleItem(followingData);
            
            SoundFXManager.Instance.PlaySoundFX(targetUnit.CollectionStartSFX_ID);
            spawnedAnimCount = 0;

            // All coroutines start in the same frame, so the counter reaches SpawnCount before any
            // coroutine decrements it.
            for (int _i = 0; _i < targetUnit.SpawnCount; _i++)
            {
                spawnedAnimCount++;
                StartCoroutine(SingleProcess(_i));
            }
        }

        /// <summary>
        /// E.G. when building is moving
        /// </summary>
        public void CleanUp()
        {
            // Only active children are destroyed, so the deactivated templates survive for later
            // bursts while in-flight items are removed.
            foreach (Transform _t in transform)
            {
                if (_t.gameObject.activeSelf)
                {
                    Destroy(_t.gameObject);
                }
            }
        }

        /// <summary>
        /// a instant process
        /// </summary>
        /// <param name="pSpawnIndex"></param>
        /// <returns></returns>
        IEnumerator SingleProcess(int pSpawnIndex)
        {
            // Item i waits SpawnInterval × (i + 1). With 0.1 s and 10 items, the spawns land at
            // 0.1, 0.2 … 1.0 s, so even the first one is delayed.
            yield return new WaitForSeconds(targetUnit.SpawnInterval + targetUnit.SpawnInterval * pSpawnIndex);
            GameObject _newAnimObj = UIPool.Instance.Spawn(targetUnit.AnimPrefab);
            _newAnimObj.transform.parent = transform;
            // Position, rotation and scale are copied from the template, so every copy starts from
            // the template's local pose whatever state it was spawned in.
            _newAnimObj.transform.localPosition = targetUnit.AnimPrefab.transform.localPosition;
            _newAnimObj.transform.localEulerAngles = targetUnit.AnimPrefab.transform.localEulerAngles;
            _newAnimObj.transform.localScale = targetUnit.AnimPrefab.transform.localScale;
            _newAnimObj.SetActive(true);

            HudResourcesCollectionAnimItem _item = _newAnimObj.GetComponent<HudResourcesCollectionAnimItem>();
            // The flight target and the sound ID come from SetData; the motion values come from
            // the selected unit.
            _item.Init(durationObj,
                GetRandomVector2(targetUnit.InitExplosionSpeedRange), 
                targetUnit.MaxSpeed, 
                targetUnit.MagnetSpeed,
                targetUnit.RotationRange,
                targetUnit.MinScale,
                targetUnit.MaxScale,
                targetUnit.CollectionPopSFX_ID);

            spawnedAnimCount--;
            if (spawnedAnimCount <= 0)
            {
                // The five-second delay lets the last spawned items keep flying under this parent
                // for that long before it is destroyed.
                Destroy(this.gameObject, 5.0f);
                //discard this object
            }
        }

        /// <summary>
        /// for explosion
        /// </summary>
        /// <param name="pFloat"></param>
        /// <returns></returns>
        public Vector3 GetRandomVector2(float pFloat)
        {
            // Each component is uniform in [-pFloat, pFloat]. The Vector2 becomes a Vector3 with z
            // = 0, and Init takes it back as a Vector2.
            return new Vector2(Random.Range(-pFloat, pFloat), Random.Range(-pFloat, pFloat));
        }
    }

    /// <summary>
    /// for spawn collectionAnimUnit items
    /// </summary>
    public class HudResourcesCollectionAnimItem : MonoBehaviour
    {
        /// <summary>
        /// Distance at which an item counts as arrived. It is also the point where the scale
        /// interpolation starts.
        /// </summary>
        const float ELIMINATE_DISTANCE = 0.1f;

        Transform cachedTransform;
        // cached transform component
        public Transform CachedTransform { get { return cachedTransform; } }

        GameObject targetObject;
        /// <summary>
        /// Captured once in Init, so the item flies to where the target was then, even if the
        /// target moves later.
        /// </summary>
        Vector2 targetPosition;

        /// <summary>
        /// Velocity in the x/y plane in units per second; the z position is never changed.
        /// </summary>
        Vector2 currentSpeed;
        float force;
        float maxSpeed;

        Vector3 rotationRange;

        float minScale;
        float maxScale;

        /// <summary>
        /// variation for diferrent type, e.g. gold and liquor sound
        /// </summary>
        private string ItemPopSFX_ID;
        /// <summary>
        /// Init character
        /// </summary>
        /// <param name="pTarget">character target (must contains transfrom)</param>
        /// <param name="pInitSpeed">init speed (unit/sec)</param>
        /// <param name="pForce">character force (unit/sec)</param>
        public void Init(GameObject pTarget, Vector2 pInitSpeed, float pMaxSpeed, float pForce, Vector3 pRotationRange, float pMinScale, float pMaxScale, string PopSFX_ID)
        {
            // Cached on the first Init so that reuse from the pool keeps the same reference.
            if (cachedTransform == null)
            {
                // cached transform
                cachedTransform = transform;
            }

            targetObject = pTarget;
            targetPosition = GetVector2Position(pTarget.transform.position);

            force = pForce;
            maxSpeed = pMaxSpeed;
            rotationRange = pRotationRange;

            minScale = pMinScale;
            maxScale = pMaxScale;

            // calc init speed
            Vector2 targetVector = targetPosition - GetVector2Position(CachedTransform.position);
            // Adds the direction to the target to the random burst.
            Vector2 speed = pInitSpeed + targetVector;
            var dot = Vector2.Dot(targetVector.normalized, speed.normalized);
            // The speed is scaled by how well it lines up with the target direction. For example,
            // with targetVector (1,0) and pInitSpeed (0,1), speed is (1,1), dot ≈ 0.707, and
            // currentSpeed ≈ (0.707, 0.707).
            currentSpeed = Mathf.Abs(dot) * speed;

            ItemPopSFX_ID = PopSFX_ID;

            // Applied once here so the item is already rotated and sized before its first Update.
            UpdateRotation();
            UpdateScale();
        }

        void Update()
        {
            Vector2 currentPosition = GetVector2Position(CachedTransform.position);
            // move to target
            if (GetDistance() < ELIMINATE_DISTANCE)
            {
                // too close
                PopEffect();
                // Arrival pops the icon first, then returns this object to the pool instead of
                // destroying it.
                UIPool.Instance.Despawn(this.gameObject);
            }
            else
            {
                Vector2 targetVector = targetPosition - currentPosition;
                // calc field (add speed)
                float length = targetVector.magnitude;
                // Inverse-square pull toward the target. For example, with force 4.92 and length
                // 2, the velocity gains 1.23 units/s² along the unit vector to the target.
                currentSpeed += (force / (length * length)) * (targetVector / length) * Time.deltaTime;

                // Compares squared values, which avoids a square root. For example, maxSpeed 1.96
                // caps the speed at 1.96 units per second.
                if (currentSpeed.sqrMagnitude > maxSpeed * maxSpeed)
                {
                    // limit speed
                    currentSpeed = currentSpeed.normalized * maxSpeed;
                }

                // add speed
                CachedTransform.position += new Vector3(currentSpeed.x, currentSpeed.y) * Time.deltaTime;
                // Rotation and scale are refreshed every frame while the item moves.
                UpdateRotation();
                UpdateScale();
            }
        }

        Vector2 GetVector2Position(Vector3 pPosition)
        {
            return new Vector2(pPosition.x, pPosition.y);
        }

        float GetDistance()
        {
            // Measures only x and y, matching the 2D movement.
            return Vector2.Distance(targetPosition, GetVector2Position(CachedTransform.position));
        }

        void UpdateRotation()
        {
            // Each call adds a random rotation of 0 up to each range component in degrees. It runs
            // once per frame without scaling by deltaTime.
            CachedTransform.Rotate(new Vector3(Random.Range(0, rotationRange.x), Random.Range(0, rotationRange.y), Random.Range(0, rotationRange.z)));
        }

        void UpdateScale()
        {
            // With the defaults 1.5 and 0.8, a distance of 0.1 gives t = 0, and a distance of 0.8
            // or more gives t = 1.
            float _t = (GetDistance() - ELIMINATE_DISTANCE) / (maxScale - minScale);
            // SmoothStep clamps t to 0..1, so the item stays at minScale when far away and grows
            // smoothly to maxScale as it reaches the icon.
            float _val = Mathf.SmoothStep(maxScale, minScale, _t);
            CachedTransform.localScale = new Vector3(_val, _val, _val);        
        }

        private void PopEffect()
        {
            Animator _animator = targetObject.GetComponent<Animator>();
            // Restarts the target's Pop state from the beginning, so each arriving item retriggers
            // it. The target therefore needs an Animator with a state named Pop.
            _animator.Play("Pop", -1, 0.0f);

            if (!string.IsNullOrEmpty(ItemPopSFX_ID))
            {
                SoundFXManager.Instance.PlaySoundFX(ItemPopSFX_ID);
            }
        }
    }
}
