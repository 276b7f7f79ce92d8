/*
 * Abstract base for horizontal joint rotators that adds no members; the attribute stops one
 * GameObject from holding two of these components.
 */
using UnityEngine;

[DisallowMultipleComponent]
public abstract class TurretHorizontalJointRotator : TurretJointRotator {
	
}
