/// <summary>
/// The vector a turret joint aims along, from the joint at pFrom to the target at pTo.
/// </summary>
public delegate UnityEngine.Vector3 AimingAlgorithm(UnityEngine.Vector3 pFrom, UnityEngine.Vector3 pTo);
