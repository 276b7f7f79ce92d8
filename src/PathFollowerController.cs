/*
 * Owns one shared update group for every PathFollower and ticks it from the Update of a hidden,
 * scene-persistent object. The static constructor runs on first use, such as the first follower's
 * Awake, and builds both the group and the object.
 */
using UnityEngine;

using JALVEDOR.Util;

public class PathFollowerController : MonoBehaviour
{
	#region Fields

	private static FrameRateBasedUpdateGroup<PathFollower> updateGroup;

	#endregion


	#region Constructors

	static PathFollowerController()
	{
		// The group is constructed with 1/25, that is 0.04.
		updateGroup = new FrameRateBasedUpdateGroup<PathFollower>(1.0f / 25.0f);

		GameObject go = new GameObject("_PathFolowerUpdater");

		GameObject.DontDestroyOnLoad(go);

		go.AddComponent<PathFollowerController>();
	}

	public static void AddPathFollower(PathFollower pFollower)
	{
		updateGroup.AddMonoBehaviour(pFollower);
	}

	public static void RemovePathFollower(PathFollower pFollower)
	{
		updateGroup.RemoveMonoBehaviour(pFollower);
	}

	#endregion


	#region MonoBehaviour

	private void Update()
	{
		updateGroup.Update();
	}
	#endregion
}
