/*
 * Turns its object from mouse movement every frame. MouseX yaws it with Rotate, MouseY keeps a
 * clamped pitch in rotationY and writes it into the local Euler angles while keeping the yaw, and
 * MouseXAndY does both. Mouse deltas are multiplied by Time.timeScale, so a time scale of 0
 * freezes the view.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : UnityEngine.MonoBehaviour
{
    public enum RotationAxes
    {
        MouseXAndY,
        MouseX,
        MouseY
    }

    public RotationAxes axes;
    public float sensitivityX = 10f;
    public float sensitivityY = 10f;
    public float minimumX = -360f;
    public float maximumX = 360f;
    public float minimumY = -60f;
    public float maximumY = 60f;
    /// <summary>
    /// The accumulated pitch in degrees, clamped to minimumY..maximumY (-60 to 60 by default). It
    /// is negated when applied because a positive X Euler angle tilts the view down.
    /// </summary>
    private float rotationY;

    void Update()
    {
        if (axes == RotationAxes.MouseXAndY)
        {
            float num = base.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX* Time.timeScale;
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY* Time.timeScale;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            base.transform.localEulerAngles = new Vector3(- rotationY, num, 0f);
        }
        else if (axes == RotationAxes.MouseX)
        {
            base.transform.Rotate(0f, Input.GetAxis("Mouse X") * sensitivityX*
            Time.timeScale, 0f);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY* Time.timeScale;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            base.transform.localEulerAngles = new Vector3(-rotationY, base.transform.localEulerAngles.y, 0f);
        }
    }
}
