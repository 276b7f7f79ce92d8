using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Util
{
	/// <summary>
	/// Updates a group of behaviours through UpdateMonoBehaviour at a fixed rate instead of every
	/// frame. Only active and enabled members are updated.
	/// </summary>
	public class FrameRateBasedUpdateGroup<T> where T : MonoBehaviour, IUpdatableMonoBehaviour
	{
		#region Fields

		private readonly float updateInterval;
		private readonly List<T> members = new List<T>();
		private readonly List<T> updating = new List<T>();
		private float timeSinceUpdate;

		#endregion


		#region Constructors

		/// <summary>
		/// Members are updated once every pUpdateInterval seconds at most.
		/// </summary>
		public FrameRateBasedUpdateGroup(float pUpdateInterval)
		{
			updateInterval = pUpdateInterval;
		}

		#endregion


		#region Methods

		public void AddMonoBehaviour(T pMember)
		{
			members.Add(pMember);
		}

		public void RemoveMonoBehaviour(T pMember)
		{
			members.Remove(pMember);
		}

		/// <summary>
		/// Called every frame; updates the members when the interval has passed.
		/// </summary>
		public void Update()
		{
			timeSinceUpdate += Time.deltaTime;
			if (timeSinceUpdate < updateInterval)
			{
				return;
			}
			timeSinceUpdate = 0f;

			// A member may add or remove members while it updates.
			updating.Clear();
			updating.AddRange(members);
			foreach (T member in updating)
			{
				if (member != null && member.enabled && member.gameObject.activeInHierarchy)
				{
					member.UpdateMonoBehaviour();
				}
			}
		}

		#endregion
	}
}
