using UnityEngine;

namespace JALVEDOR.Util
{
	/// <summary>
	/// A behaviour with no logic of its own, added to a throwaway object so coroutines can run on
	/// it; the base MonoBehaviour itself cannot be added.
	/// </summary>
	public class CoroutineHost : MonoBehaviour
	{
	}
}
