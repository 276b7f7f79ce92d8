using UnityEngine;

/// <summary>
/// One finger, or the left mouse button, dragged further than the threshold; each frame after
/// that reports the drag in pixels.
/// </summary>
public class SwipeGesture : GenericGesture
{
    public delegate void SwipeGestureDelegate(Vector2 swipe);
    /// <summary>
    /// Starts as a no-op, so invoking it needs no null check.
    /// </summary>
    public static SwipeGestureDelegate SwipeDetectedCallback = delegate(Vector2 swipe) { };

    private float swipeStartTreshold;
    private bool isTouching;
    private bool isSwiping;
    private Vector2 startPosition;
    private Vector2 lastPosition;

    public SwipeGesture(float pSwipeTreshold, int priority = 0)
    {
        swipeStartTreshold = pSwipeTreshold;
        _priority = priority;

        Enabled = true;
    }

    public override void CancelGesture()
    {
        isSwiping = false;
        startPosition = lastPosition;
    }

    public override bool WasDetected()
    {
        bool hasOneTouch = Input.touchCount == 1 || (Input.touchCount == 0 && Input.mousePresent && Input.GetMouseButton(0));
        if (!hasOneTouch)
        {
            isTouching = false;
            isSwiping = false;
            return false;
        }

        Vector2 position = GetTouchPosition();
        if (!isTouching)
        {
            isTouching = true;
            startPosition = position;
            lastPosition = position;
        }
        if (!isSwiping && (position - startPosition).magnitude > swipeStartTreshold)
        {
            isSwiping = true;
        }
        return isSwiping;
    }

    public override bool ProcessGesture()
    {
        Vector2 position = GetTouchPosition();
        SwipeDetectedCallback(position - lastPosition);
        lastPosition = position;

        return true;
    }

    private Vector2 GetTouchPosition()
    {
        return Input.touchCount == 1 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
    }
}
