/*
 * Holds a camera snapshot that WorldCameraController copies into, restores and tweens toward.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WorldCameraSetup : ScriptableObject
{
    public Vector3 transformMovementPosition;
    public float cameraTiltCurrentValue;
    public float zoomInputAccumulated;
	public float cameraHorizontalRotation;
}
