using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Polls the camera gestures (pinch, tilt, swipe) every frame and processes the detected one with
/// the highest priority. While IgnoreGestures is set, or the component is disabled, no gesture
/// runs.
/// </summary>
public class FingerGesturesController : MonoBehaviour
{
    /// <summary>
    /// Pixels the fingers must move before a gesture counts.
    /// </summary>
    private const float GESTURE_START_TRESHOLD = 10f;

    private static FingerGesturesController instance;

    /// <summary>
    /// Raised when a gesture begins.
    /// </summary>
    public static event Action<GenericGesture> GestureDetected;

    private List<GenericGesture> gestures;
    private GenericGesture currentGesture;

    /// <summary>
    /// Created on first use and kept across scene loads.
    /// </summary>
    public static FingerGesturesController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject controllerObject = new GameObject("_FingerGesturesController");
                DontDestroyOnLoad(controllerObject);
                instance = controllerObject.AddComponent<FingerGesturesController>();
            }
            return instance;
        }
    }

    public bool IgnoreGestures { get; set; }

    /// <summary>
    /// True while a gesture is in progress.
    /// </summary>
    public bool CurrentGestureStatus
    {
        get { return currentGesture != null; }
    }

    private void Awake()
    {
        gestures = new List<GenericGesture>();
        gestures.Add(new PinchGesture(GESTURE_START_TRESHOLD, 2));
        gestures.Add(new TiltGesture(GESTURE_START_TRESHOLD, 1));
        gestures.Add(new SwipeGesture(GESTURE_START_TRESHOLD, 0));
        gestures.Sort((pA, pB) => pB.Priority.CompareTo(pA.Priority));
    }

    private void OnDisable()
    {
        SetCurrentGesture(null);
    }

    private void Update()
    {
        // Every gesture reads the input each frame so that each keeps track of the touches.
        GenericGesture detected = null;
        foreach (GenericGesture gesture in gestures)
        {
            if (gesture.Enabled && gesture.WasDetected() && detected == null && !IgnoreGestures)
            {
                detected = gesture;
            }
        }

        SetCurrentGesture(detected);
        if (currentGesture != null)
        {
            currentGesture.ProcessGesture();
        }
    }

    private void SetCurrentGesture(GenericGesture pGesture)
    {
        if (pGesture == currentGesture)
        {
            return;
        }
        if (currentGesture != null)
        {
            currentGesture.CancelGesture();
        }
        currentGesture = pGesture;
        if (currentGesture != null && GestureDetected != null)
        {
            GestureDetected(currentGesture);
        }
    }
}
