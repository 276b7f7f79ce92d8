using UnityEngine;

/// <summary>
/// Base class for client objects that react to "fullness" of a resource building.
/// </summary>
public abstract class ResourceBuildingFullnessVisualization : MonoBehaviour 
{
	/// <summary>
	/// How full the building is
	/// </summary>
	/// <param name="pFullnessFraction">Fullness fraction; a number between 0 and 1</param>
	public abstract void NotifyFullnessChanged(float pFullnessFraction);
}
