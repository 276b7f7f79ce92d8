/*
 * Turns presses on the battle ground collider into tile events. A short tap fires
 * GroundTouchedEvent once on release. A press held longer than 0.2 seconds fires it at that point
 * and then repeatedly every 0.1 seconds until release. A small state machine is advanced both by
 * the collider's press callback and by a per-frame Update, and an active finger gesture cancels a
 * pending press. OnBattleOver stops all further events.
 */
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.CCMafia.Battle
{
    public class BattleGroundInputController
    {
        public delegate void GroundTouched(Point2D pPoint);

        public event GroundTouched GroundTouchedEvent;

        private const float FIRST_EVENT_DURATION = 0.2f;

        private const float SUBSEQUENTIAL_EVENT_DURATION = 0.1f;

        private GroundCollider groundCollider;

        public BattleGroundInputController(Grid pWorldGrid)
        {
            this.WorldGrid = pWorldGrid;

            MonoBehaviourUtility.Instance.OnUpdateEvent += Update;
            this.state = InternalState.WaitingPressDown;
        }

        public Grid WorldGrid { get; private set; }

        private void DebugTouch(Point2D pPt)
        {
            Debug.Log(string.Concat(new object[] { "Ground Touched at point ", pPt }));
        }

        public void Dispose()
        {
            MonoBehaviourUtility.Instance.OnUpdateEvent -= Update;
        }
        
        public void OnBattleOver()
        {
            state = InternalState.BattleOver;
            // Dropping every subscriber, together with the BattleOver state that the press
            // callback checks, ends all ground events.
            GroundTouchedEvent = null;
        }
        
        /// <summary>
        /// The previous collider, if any, is unhooked first so presses are not handled twice. The
        /// argument must be non-null, since its callback is subscribed right away.
        /// </summary>
        public void UpdateGroundCollider(GroundCollider pGroundCollider)
        {
            DisposeCollider();
            
            groundCollider = pGroundCollider;
            groundCollider.GroundPressedCallback += OnGroundGridPressed;
        }

        private void DisposeCollider()
        {
            if (groundCollider != null)
            {
                groundCollider.GroundPressedCallback -= OnGroundGridPressed;

                groundCollider = null;
            }
        }

        private void OnGroundGridPressed(bool pIsDown)
        {
            if (state != InternalState.BattleOver)
            {
                // A press is ignored while a gesture is in progress; otherwise the hold timer
                // starts from now.
                if (state == InternalState.WaitingPressDown && pIsDown)
                {
                    if (!FingerGesturesController.Instance.CurrentGestureStatus)
                    {
                        state = InternalState.WaitingFirstEvent;
                        timestamp = CurrentTime();
                    }
                }
                else if (!pIsDown)
                {
                    // Released before the 0.2-second hold threshold, this is a tap and fires once.
                    // A release after repeats began fires nothing extra.
                    if (state == InternalState.WaitingFirstEvent)
                    {
                        OnTouchEvent();
                    }
                    state = InternalState.WaitingPressDown;
                    // Re-enables gestures that a long hold disabled.
                    FingerGesturesController.Instance.IgnoreGestures = false;
                }
            }
        }

        private void OnTouchEvent()
        {
            if (GroundTouchedEvent != null)
            {
                Vector3 worldPt = UICamera.lastHit.point;
                Point2D pt = GridUtil.WorldPointToTileCoord(worldPt, WorldGrid, false, Vector3.zero);
                // Events fire only for walkable tiles under the last UI camera hit.
                if (WorldGrid.IsTileWalkable(pt))
                {
                    GroundTouchedEvent(pt);
                }
            }
        }

        private void Update()
        {
            if (FingerGesturesController.Instance.CurrentGestureStatus)
            {
                if (state != InternalState.BattleOver)
                {
                    state = InternalState.WaitingPressDown;
                }
            }
            else
            {
                if (state == InternalState.WaitingFirstEvent)
                {
                    if (CurrentTime() - timestamp > FIRST_EVENT_DURATION)
                    {
                        OnTouchEvent();
                        // Gesture recognition is suppressed while holding, so the hold is not also
                        // read as a gesture.
                        FingerGesturesController.Instance.IgnoreGestures = true;
                        state = InternalState.WaitingSubsequentialEvent;
                        // The timestamp advances by a fixed step instead of resetting to now. This
                        // keeps repeats on a 0.1-second grid that does not drift with frame
                        // timing, and at most one event fires per frame.
                        timestamp += SUBSEQUENTIAL_EVENT_DURATION;
                    }
                }
                else if (state == InternalState.WaitingSubsequentialEvent)
                {
                    if (CurrentTime() - timestamp > SUBSEQUENTIAL_EVENT_DURATION)
                    {
                        OnTouchEvent();
                        timestamp += SUBSEQUENTIAL_EVENT_DURATION;
                    }
                }
            }
        }

        private float CurrentTime()
        {
            // Real time is unaffected by Time.timeScale, so hold timing does not change with game
            // speed.
            return Time.realtimeSinceStartup;
        }

        private enum InternalState
        {
            WaitingPressDown = 0,
            WaitingFirstEvent = 1,
            WaitingSubsequentialEvent = 2,
            BattleOver = 3
        }

        private InternalState state;

        private float timestamp;
    }
}
