/*
 * Drives a camera rig of four nested parent transforms for movement, perspective offset, rotation
 * and zoom from swipe, pinch and tilt gestures. Update applies friction to swipe momentum, springs
 * zoom back inside soft limits, derives pitch from zoom plus tilt, shifts the perspective offset,
 * and then moves the rig within a zoom-dependent square. WorldCameraSetup snapshots can be copied
 * out, applied instantly, or tweened to by a coroutine that pauses Update's input handling while
 * IsTweening is set. Gesture handlers subscribe to static callbacks and are removed in OnDestroy.
 */
using System.Collections;
using JALVEDOR.Util;
using UnityEngine;

public class WorldCameraController : MonoBehaviour
{
    #region Data Member
    [SerializeField]
    private float movementSpeed = 0.001f;

    [SerializeField]
    private float zoomSmoothTime = 0.1f;

    [SerializeField]
    private float cameraTiltTime = 0.1f;

    /// <summary>
    /// Zoom z is negative, and "far" is the more negative value; the soft limits are where zoom
    /// springs back to, and the hard limits are an absolute clamp.
    /// </summary>
    [SerializeField]
    private float cameraSoftLimitFar = -75.5f;
    [SerializeField] 
    private float cameraSoftLimitNear = -25;

    [SerializeField]
    private float cameraHardLimitFar = -80;
    [SerializeField]
    private float cameraHardLimitNear = -20;

    [SerializeField]
    private float cameraHorizontalRotation;

    [SerializeField]
    private float MouseRotationParameter = 0.823f;
    [SerializeField]
    private float MousePerspectiveOffsetParameter = 0.043f;

    [SerializeField]
    private float CameraMovementAreaSizeParameter = 0.45f;

    [SerializeField]
    private float CameraTiltMax = 45.0f;
    [SerializeField]
    private float CameraTiltMin; 
    [SerializeField] 
    private float CameraTiltFactor = 75.0f;
    /// <summary>
    /// Tilt is scaled by 0.3 at the soft far limit, rising linearly to 1 at the soft near limit.
    /// </summary>
    private float CameraTiltInterpolationZoomOut = 0.3f;
    private float CameraTiltInterpolationZoomIn = 1f;

    private float cameraTiltCurrentValue = 0.0f;
    private float cameraTiltTargetValue = 0.0f;
    private float cameraTiltVelocity = 0.0f;

    protected Transform TransformZoom;
    protected Transform TransformRotation;
    protected Transform TransformMovement;
    protected Transform TransformPerspectiveOffset;

    protected float movementFriction = 2.0f;
    protected float movementInputMax = 30f;
    protected float movementInputMin = 1.5f;
    protected float movementInputX;
    protected float movementInputY;
    
    protected Vector3 zoomVelocity = Vector3.zero;
    protected float zoomInput = 0.0f;
    protected float zoomInputAccumulated = 0.0f;
    protected float zoomCooldownTimer = 0.0f;

    protected bool IsListeningToGestures;

    protected float MovementX;
    protected float MovementZ;

    [SerializeField]
    private WorldCameraSetup cameraSetup;

    /// <summary>
    /// Awake is also called directly by SetupCamera and CopyCameraSetup, so this flag makes
    /// initialisation run only once.
    /// </summary>
    private bool wasCameraAwakened = false;

    public bool IsTweening
    {
        get;
        private set;
    }
    #endregion

    #region Event Handlers
    private void Awake()
    {
        if (!wasCameraAwakened)
        {
            FingerGesturesController.Instance.IgnoreGestures = false;
            SetGestureHandlerActive(true);
            // The camera must sit at least four levels deep in the rig for these parent lookups.
            TransformMovement = transform.parent.parent.parent.parent;
            TransformPerspectiveOffset = transform.parent.parent.parent;
            TransformRotation = transform.parent.parent;
            TransformZoom = transform.parent;
            zoomInputAccumulated = TransformZoom.localPosition.z;
            wasCameraAwakened = true;
            if (cameraSetup != null)
            {
                SetupCamera(cameraSetup);
            }
        }
    }

    #region CameraTween
    public void TweenTo(WorldCameraSetup pSetup, float pDuration, System.Action<WorldCameraController> pCallback)
    {
        if (!IsTweening)
        {
            // The coroutine runs on MonoBehaviourUtility.Instance rather than on this component.
            MonoBehaviourUtility.Instance.StartCoroutine(TweenCameraTo(pSetup, pDuration, pCallback));
        }
    }

    private IEnumerator TweenCameraTo(WorldCameraSetup pSetup, float pSmoothTime, System.Action<WorldCameraController> pCallback)
    {
        // A fresh ScriptableObject holds the starting state that every frame interpolates from.
        var originalSetup = ScriptableObject.CreateInstance<WorldCameraSetup>();
        float startTime = Time.time;
        IsTweening = true;
        movementInputX = 0f;
        movementInputY = 0f;
        zoomInput = 0f;
        this.CopyCameraSetup(originalSetup);
        Vector3 positionVelocity = Vector3.zero;

        // Lerp clamps t to 1, so zoom, tilt and rotation reach their targets after pSmoothTime;
        // position follows by SmoothDamp, and IsCameraSetup clamps the target so an unreachable
        // position cannot stall the loop.
        while (!IsCameraSetup(pSetup))
        {
            var lerpTime = (Time.time - startTime) / pSmoothTime;
            
            zoomInputAccumulated = Mathf.Lerp(originalSetup.zoomInputAccumulated, pSetup.zoomInputAccumulated, lerpTime);
            var newZoomPosition = new Vector3(0, 0, zoomInputAccumulated);
            TransformZoom.localPosition = newZoomPosition;

            cameraTiltCurrentValue = Mathf.Lerp(originalSetup.cameraTiltCurrentValue, pSetup.cameraTiltCurrentValue, lerpTime);
            // Setting the target equal to the current value stops UpdateCameraRotate's SmoothDamp
            // from pulling tilt elsewhere.
            cameraTiltTargetValue = cameraTiltCurrentValue;
            cameraHorizontalRotation = Mathf.Lerp(originalSetup.cameraHorizontalRotation, pSetup.cameraHorizontalRotation, lerpTime);
            this.UpdateCameraRotate();

            this.UpdateCameraPerspectiveOffset();

            this.TransformMovement.position = Vector3.SmoothDamp(this.TransformMovement.position, pSetup.transformMovementPosition, ref positionVelocity, pSmoothTime * 0.5f);

            bool clampX, clampY;
            this.MovementLimitCheck(out clampX, out clampY);

            yield return null;
        }

        IsTweening = false;

        if (pCallback != null)
        {
            pCallback(this);
        }
    }

    private bool IsCameraSetup(WorldCameraSetup pSetup)
    {
        // Target position is held to the same zoom-dependent area that MovementLimitCheck applies.
        var limit = Mathf.Max(0.0f, TransformZoom.localPosition.z - cameraSoftLimitFar) * CameraMovementAreaSizeParameter;
        var targetPosition = pSetup.transformMovementPosition;
        targetPosition.x = Mathf.Clamp(targetPosition.x, -limit, limit);
        targetPosition.z = Mathf.Clamp(targetPosition.z, -limit, limit);
        return (Mathf.Abs(pSetup.cameraTiltCurrentValue - cameraTiltCurrentValue) < 0.001f &&
            ((targetPosition - TransformMovement.position).sqrMagnitude < 0.01f &&
            (Mathf.Abs(pSetup.zoomInputAccumulated - zoomInputAccumulated) < 0.001f &&
            Mathf.Abs(pSetup.cameraHorizontalRotation - cameraHorizontalRotation) < 0.001f)));
    }

    public void SetupCamera(WorldCameraSetup pSetup)
    {
        // Resolves the rig transforms if this is called before Unity's own Awake.
        Awake();
        movementInputX = 0f;
        movementInputY = 0f;
        zoomInput = 0f;
        zoomInputAccumulated = pSetup.zoomInputAccumulated;
        var newZoomPosition = new Vector3(0, 0, zoomInputAccumulated);
        TransformZoom.localPosition = newZoomPosition;

        cameraTiltCurrentValue = pSetup.cameraTiltCurrentValue;
        cameraTiltTargetValue = cameraTiltCurrentValue;
        cameraHorizontalRotation = pSetup.cameraHorizontalRotation;
        this.UpdateCameraRotate();

        this.UpdateCameraPerspectiveOffset();

        this.TransformMovement.position = pSetup.transformMovementPosition;
        bool clampX, clampY;
        this.MovementLimitCheck(out clampX, out clampY);
    }

    public void CopyCameraSetup(WorldCameraSetup pSetup)
    {
        Awake();
        pSetup.zoomInputAccumulated = zoomInputAccumulated;
        pSetup.transformMovementPosition = this.TransformMovement.position;
        pSetup.cameraTiltCurrentValue = cameraTiltCurrentValue;
        pSetup.cameraHorizontalRotation = cameraHorizontalRotation;
    }
    #endregion


    void Update()
    {
        // Holding F freezes all camera updates.
        if (!IsTweening && !Input.GetKey(KeyCode.F))
        {
            // Screen movement
            // -----
            this.ApplyFriction();

            // Camera zoom
            // -----
            this.UpdateCameraZoomSpring();

            // Camera Rotate
            // -----
            this.UpdateCameraRotate();

            // Camera perspective offset
            // -----
            this.UpdateCameraPerspectiveOffset();

            // Camera Move
            // -----
            this.UpdateCameraMove(); 
        } 
    }

    void OnDestroy()
    {
        // Unhooks from the static gesture callbacks, which would otherwise keep calling into this
        // destroyed object.
        SetGestureHandlerActive(false);
    }
    #endregion

    #region Gesture Methods
    public void SetGestureHandlerActive(bool pIsActive)
    {
        // The flag blocks double subscription, which would make each gesture apply twice.
        if (IsListeningToGestures != pIsActive)
        {
            if (pIsActive)
            {
                SwipeGesture.SwipeDetectedCallback += SwipeGestureDetectedHandler;
                PinchGesture.PinchDetectedCallback += PinchGestureDetectedHandler;
                TiltGesture.TiltDetectedCallback += TiltGestureDetectedHandler;
            }
            else
            {
                SwipeGesture.SwipeDetectedCallback -= SwipeGestureDetectedHandler;
                PinchGesture.PinchDetectedCallback -= PinchGestureDetectedHandler;
                TiltGesture.TiltDetectedCallback -= TiltGestureDetectedHandler;
            }

            IsListeningToGestures = pIsActive;
        }
    }

    private void SwipeGestureDetectedHandler(Vector2 swipe) {
        Vector2 clampedSwipe = swipe;

        float originalMagnitude = swipe.magnitude;
        
        // Swipe length is capped at 30, and anything under 1.5 is dropped as noise. Scaling by the
        // negative zoom z flips the sign and makes zoomed-out swipes move further: swipe (10, 0)
        // at z = -50 gives movementInputX = 10 × 0.001 × −50 = −0.5.
        if (originalMagnitude > movementInputMax) {
            clampedSwipe = clampedSwipe.normalized * movementInputMax;
        }
        else if (originalMagnitude < movementInputMin) {
            clampedSwipe = Vector2.zero;
        }

        movementInputX = clampedSwipe.x * movementSpeed * TransformZoom.localPosition.z;
        movementInputY = clampedSwipe.y * movementSpeed * TransformZoom.localPosition.z;
    }

    private void TiltGestureDetectedHandler(float amount) {
        cameraTiltTargetValue += amount * CameraTiltFactor;
        
        // Tilt accumulates across gestures but stays within CameraTiltMin to CameraTiltMax.
        cameraTiltTargetValue = Mathf.Clamp(cameraTiltTargetValue, CameraTiltMin, CameraTiltMax);
    }

    private void PinchGestureDetectedHandler(float amount)
    {
        zoomInput = amount;
        // For 0.1 s after a pinch, UpdateCameraZoomSpring skips its soft-limit spring, so pinching
        // can push past the soft limits until input stops.
        zoomCooldownTimer = 0.1f;
    }

    private void ApplyFriction()
    {
        if (movementInputX != 0.0f)
        {
            SpringDampen(ref movementInputX, movementFriction, Time.deltaTime);
            // Small residual momentum snaps to zero so movement actually stops.
            if (Mathf.Abs(movementInputX) <= 0.0075f)
            {
                movementInputX = 0f;
            }
        }
        if (movementInputY != 0.0f)
        {
            SpringDampen(ref movementInputY, movementFriction, Time.deltaTime);
            if (Mathf.Abs(movementInputY) <= 0.0075f)
            {
                movementInputY = 0f;
            }
        }
    }

    public static float SpringDampen(ref float velocity, float strength, float deltaTime)
    {
        // Decays velocity by (1 − strength/1000) per whole millisecond, with deltaTime capped at
        // one second. With strength 2 and 16 ms, velocity becomes 0.998^16 ≈ 0.9685 of itself. The
        // return value scales the integrated decay by 0.06, and ApplyFriction ignores it.
        if (deltaTime > 1f) deltaTime = 1f;
        
        float dampeningFactor = 1f - strength * 0.001f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float totalDampening = Mathf.Pow(dampeningFactor, ms);

        float totalDagamepningCompensation = velocity * ((totalDampening - 1f) / Mathf.Log(dampeningFactor));
        velocity = velocity * totalDampening;

        return totalDagamepningCompensation * 0.06f;
    }

    #endregion

    #region Camera update methods

    protected virtual void UpdateCameraMove()
    {
        var inputX = movementInputX;
        var inputY = movementInputY;

        // Input is mapped onto world diagonals: x moves along (1, 0, 1) and y along (−1, 0, 1), so
        // input (0.5, 0) shifts the rig by (0.5, 0, 0.5).
        var newTransformPosition = new Vector3(inputX - inputY, 0.0f, inputX + inputY);
        this.TransformMovement.position += newTransformPosition;

        bool clampedOnAxisX;
        bool clampedOnAxisZ;
        this.MovementLimitCheck(out clampedOnAxisX, out clampedOnAxisZ);
        // Momentum is killed on an axis that hit the edge, so it does not keep pushing against the
        // limit.
        if (clampedOnAxisX) movementInputX = 0f;
        if (clampedOnAxisZ) movementInputY = 0f;
    }

    protected void MovementLimitCheck(out bool clampOnX, out bool clampOnZ)
    {
        // The allowed square grows as the camera zooms in; at or beyond the soft far limit it is
        // 0, pinning the rig to the origin.
        var limit = Mathf.Max(0.0f, TransformZoom.localPosition.z - cameraSoftLimitFar) * CameraMovementAreaSizeParameter;
        var clampedPosX = Mathf.Clamp(TransformMovement.position.x, -limit, limit);
        var clampedPosZ = Mathf.Clamp(TransformMovement.position.z, -limit, limit);

        clampOnX = !(TransformMovement.position.x == clampedPosX);
        clampOnZ = !(TransformMovement.position.z == clampedPosZ);

        this.TransformMovement.position = new Vector3(clampedPosX, this.TransformMovement.position.y, clampedPosZ);
    }

    private void UpdateCameraZoomSpring()
    {
        zoomInputAccumulated += zoomInput;
        zoomInputAccumulated = Mathf.Clamp(zoomInputAccumulated, cameraHardLimitFar, cameraHardLimitNear);
        zoomInput = 0;

        zoomCooldownTimer = Mathf.Max(zoomCooldownTimer - Time.deltaTime, 0.0f);
        if (zoomCooldownTimer <= 0)
        {
            // Outside the soft range, zoom springs toward the nearer soft limit after the hard
            // clamp above.
            if (zoomInputAccumulated < cameraSoftLimitFar)
            {
                zoomInputAccumulated = NGUIMath.SpringLerp(zoomInputAccumulated, cameraSoftLimitFar, 16.0f, Time.deltaTime);
            }
            else if (zoomInputAccumulated > cameraSoftLimitNear)
            {
                zoomInputAccumulated = NGUIMath.SpringLerp(zoomInputAccumulated, cameraSoftLimitNear, 16.0f, Time.deltaTime);
            }
        }

        var targetPosition = new Vector3(0, 0, zoomInputAccumulated);
        // The transform eases toward the accumulated zoom, so TransformZoom z lags
        // zoomInputAccumulated.
        TransformZoom.localPosition = Vector3.SmoothDamp(TransformZoom.localPosition, targetPosition, ref this.zoomVelocity, zoomSmoothTime);       
    }

    private void UpdateCameraRotate()
    {       
        cameraTiltCurrentValue = Mathf.SmoothDamp(cameraTiltCurrentValue, cameraTiltTargetValue, ref cameraTiltVelocity, cameraTiltTime);
        
        // Base pitch comes from the smoothed zoom position, while the tilt weighting uses the
        // accumulated zoom. At z = -50, pitch is 50 × 0.823 = 41.15°, and the weight is (25.5 × 1
        // + 25 × 0.3) / 50.5 ≈ 0.653.
        var newValue = -TransformZoom.localPosition.z * MouseRotationParameter;
        var clampedZoom = Mathf.Clamp(zoomInputAccumulated, cameraSoftLimitFar, cameraSoftLimitNear);
        var rotationInterpolation = ((clampedZoom - cameraSoftLimitFar) * CameraTiltInterpolationZoomIn + (cameraSoftLimitNear - clampedZoom) * CameraTiltInterpolationZoomOut) / (cameraSoftLimitNear - cameraSoftLimitFar);

        newValue += cameraTiltCurrentValue * rotationInterpolation;
        TransformRotation.localEulerAngles = new Vector3(newValue, cameraHorizontalRotation, TransformRotation.localEulerAngles.z);
    }

    private void UpdateCameraPerspectiveOffset()
    {
        // At z = -50 the offset is −2.15, placing the rig at local (−2.15, 0, 2.15).
        var perspectiveOffset = TransformZoom.localPosition.z * MousePerspectiveOffsetParameter;
        TransformPerspectiveOffset.localPosition = new Vector3(perspectiveOffset, 0.0f, -perspectiveOffset);
    }     
    #endregion
}
