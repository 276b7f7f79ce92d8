/// <summary>
/// One input gesture that FingerGesturesController polls every frame. Of the gestures detected in
/// a frame, the one with the highest priority is processed.
/// </summary>
public abstract class GenericGesture
{
    protected int _priority;

    public bool Enabled { get; set; }

    public int Priority
    {
        get { return _priority; }
    }

    /// <summary>
    /// Reads this frame's input and tells whether it makes up the gesture.
    /// </summary>
    public abstract bool WasDetected();

    /// <summary>
    /// Reports the gesture's movement since the last frame to its listeners.
    /// </summary>
    public abstract bool ProcessGesture();

    /// <summary>
    /// Drops the gesture's tracking, so it must be detected anew.
    /// </summary>
    public abstract void CancelGesture();
}
