namespace JALVEDOR.Animation
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Ticks every MeshAnimator once a frame from one updater object, which the static
	/// constructor creates the first time an animator registers.
	/// </summary>
	public class MeshAnimatorController : MonoBehaviour
	{
		private static List<MeshAnimator> animators;

		static MeshAnimatorController()
		{
			animators = new List<MeshAnimator>();
			GameObject updater = new GameObject("_MeshAnimatorUpdater");
			DontDestroyOnLoad(updater);
			updater.AddComponent<MeshAnimatorController>();
		}

		public static void AddAnimator(MeshAnimator pAnimator)
		{
			animators.Add(pAnimator);
		}

		public static void RemoveAnimator(MeshAnimator pAnimator)
		{
			animators.Remove(pAnimator);
		}

		private void Update()
		{
			// Indexed so an animator added while ticking is ticked in the same frame.
			for (int i = 0; i < animators.Count; i++)
			{
				animators[i].UpdateMonoBehaviour();
			}
		}
	}
}
