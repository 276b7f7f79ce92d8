/*
 * Detects a two-finger vertical drag, or a held right mouse button, and reports vertical movement
 * through the static TiltDetectedCallback. WasDetected advances a three-state machine each call:
 * two touches move it to TwoTouchesDown, both fingers moving vertically in the same direction move
 * it to GestureDetected, and opposite motion drops it back. ProcessGesture then reports the change
 * in average finger height since the last report, normalised by screen height.
 */
using UnityEngine;

public class TiltGesture : GenericGesture
{
    public delegate void TiltGestureDelegate(float amount);
    public static TiltGestureDelegate TiltDetectedCallback = delegate(float amount) { };  //empty implementation to avoid null checks

    private enum InternalState
    {
        WaitingTwoTouches,
        TwoTouchesDown,
        GestureDetected,
    }

    private float tiltStartTreshold; 

    InternalState state;
    float lastYCoord;

	public TiltGesture(float pTiltTreshold, int priority = 0)
    {
        tiltStartTreshold = pTiltTreshold;
        state = InternalState.WaitingTwoTouches;
        _priority = priority;

        Enabled = true;
    }

    public override void CancelGesture()
    {
        state = InternalState.WaitingTwoTouches;
    }

    public override bool WasDetected()
    {
        // A held right mouse button stands in for two touches, and IsTouchInSameDirection always
        // treats it as agreeing.
        bool hasTwoTouches = (Input.multiTouchEnabled && Input.touchCount > 1) || (Input.mousePresent && Input.GetMouseButton(1));

        if (!hasTwoTouches)
        {
            state = InternalState.WaitingTwoTouches;
        }

        if (hasTwoTouches && state == InternalState.WaitingTwoTouches)
        {
            state = InternalState.TwoTouchesDown;
            // Records the starting height so the first ProcessGesture delta is measured from
            // touchdown.
            lastYCoord = GetTouchesAvgYCoord();
        }

        if (state == InternalState.TwoTouchesDown)
        {
            bool isInSameDirection = IsTouchInSameDirection(false);

            if (isInSameDirection)
            {
                var currentCoord = GetTouchesAvgYCoord();
                lastYCoord = currentCoord;
                state = InternalState.GestureDetected;
            }
        }

        if (state == InternalState.GestureDetected)
        {
			// Passing true lets a stationary finger keep an active gesture alive, while false on
			// the earlier check means the gesture cannot start until both fingers move.
			bool isInSameDirection = IsTouchInSameDirection(true);
			
            if(!isInSameDirection)
            {
                state = InternalState.TwoTouchesDown;
            }
        }

        return state == InternalState.GestureDetected;
    }

    bool IsTouchInSameDirection(bool bCountStationaryAsTrue)
    {
        if(Input.mousePresent && Input.GetMouseButton(1))
        {
            return true;
        }
        if(Input.multiTouchEnabled && Input.touchCount < 2)
        {
            return false;
        }

        Touch touchOne = Input.GetTouch(0);
        Touch touchTwo = Input.GetTouch(1);

        var touchOneDelta = touchOne.deltaPosition;
        var touchTwoDelta = touchTwo.deltaPosition;

        if(Mathf.Approximately(touchOneDelta.y, 0f) || Mathf.Approximately(touchTwoDelta.y, 0f))
        {
            return bCountStationaryAsTrue;
        }

        bool isInSameDirection = Mathf.Sign(touchOneDelta.y) == Mathf.Sign(touchTwoDelta.y);
        return isInSameDirection;
    }

    float GetTouchesAvgYCoord() 
    {
        // Both points default to the mouse position, so with a mouse the average is simply the
        // mouse's y.
        Vector2 touchOneCoord = Input.mousePosition;
        Vector2 touchTwoCoord = Input.mousePosition;

        if(Input.multiTouchEnabled && Input.touchCount > 1)
        {
            touchOneCoord = Input.GetTouch(0).position;
            touchTwoCoord = Input.GetTouch(1).position;
        }

        return (touchOneCoord.y + touchTwoCoord.y) * 0.5f;
    }

    public override bool ProcessGesture()
    {
        var touchCoord = GetTouchesAvgYCoord();
        
        // Moves of one pixel or less are ignored; dragging up 108 pixels on a 1080-high screen
        // reports -0.1.
        if( Mathf.Abs(touchCoord - lastYCoord) > 1.0f)
        {
            float gestureAmount = -(touchCoord - lastYCoord) / Screen.height;
            TiltDetectedCallback(gestureAmount);
            lastYCoord = touchCoord;
        }

        return true;
    }
}
