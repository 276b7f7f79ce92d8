using UnityEngine;

/// <summary>
/// Two fingers moving apart or together by more than the threshold; each frame after that reports
/// the change of their distance as a zoom amount.
/// </summary>
public class PinchGesture : GenericGesture
{
    public delegate void PinchGestureDelegate(float amount);
    /// <summary>
    /// Starts as a no-op, so invoking it needs no null check.
    /// </summary>
    public static PinchGestureDelegate PinchDetectedCallback = delegate(float amount) { };

    /// <summary>
    /// Zoom for fingers spreading by the screen's height: the camera's whole zoom range.
    /// </summary>
    private const float ZOOM_PER_SCREEN_HEIGHT = 60f;

    private float pinchStartTreshold;
    private bool isTouching;
    private bool isPinching;
    private float startDistance;
    private float lastDistance;

    public PinchGesture(float pPinchTreshold, int priority = 0)
    {
        pinchStartTreshold = pPinchTreshold;
        _priority = priority;

        Enabled = true;
    }

    public override void CancelGesture()
    {
        isPinching = false;
        startDistance = lastDistance;
    }

    public override bool WasDetected()
    {
        if (Input.touchCount != 2)
        {
            isTouching = false;
            isPinching = false;
            return false;
        }

        float distance = GetTouchesDistance();
        if (!isTouching)
        {
            isTouching = true;
            startDistance = distance;
            lastDistance = distance;
        }
        if (!isPinching && Mathf.Abs(distance - startDistance) > pinchStartTreshold)
        {
            isPinching = true;
        }
        return isPinching;
    }

    /// <summary>
    /// Spreading the fingers gives a positive amount, which zooms in.
    /// </summary>
    public override bool ProcessGesture()
    {
        float distance = GetTouchesDistance();
        PinchDetectedCallback((distance - lastDistance) / Screen.height * ZOOM_PER_SCREEN_HEIGHT);
        lastDistance = distance;

        return true;
    }

    private float GetTouchesDistance()
    {
        return (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
    }
}
