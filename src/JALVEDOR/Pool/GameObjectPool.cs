using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Pool
{
	/// <summary>
	/// Reuses copies of prefabs. A despawned copy is deactivated and parked under the pool's root
	/// until a Spawn of the same prefab takes it again.
	/// </summary>
	public class GameObjectPool
	{
		#region Fields

		private readonly Transform root;
		private readonly Dictionary<GameObject, Stack<GameObject>> freeCopies = new Dictionary<GameObject, Stack<GameObject>>();
		private readonly Dictionary<GameObject, GameObject> prefabOfCopy = new Dictionary<GameObject, GameObject>();

		#endregion


		#region Constructors

		public GameObjectPool(GameObject pRoot)
		{
			root = pRoot.transform;
		}

		#endregion


		#region Methods

		/// <summary>
		/// A free copy of pPrefab, or a new one. The caller places and activates it.
		/// </summary>
		public GameObject Spawn(GameObject pPrefab)
		{
			Stack<GameObject> free = GetFreeCopies(pPrefab);
			while (free.Count > 0)
			{
				GameObject copy = free.Pop();
				// A parked copy can be lost with a scene it was moved into.
				if (copy != null)
				{
					return copy;
				}
			}
			return CreateCopy(pPrefab);
		}

		/// <summary>
		/// Deactivates pObject at once and keeps it for reuse; an object the pool did not make is
		/// destroyed.
		/// </summary>
		public void Despawn(GameObject pObject)
		{
			GameObject prefab;
			if (!prefabOfCopy.TryGetValue(pObject, out prefab))
			{
				Object.Destroy(pObject);
				return;
			}

			pObject.SetActive(false);
			pObject.transform.parent = root;
			Stack<GameObject> free = GetFreeCopies(prefab);
			if (!free.Contains(pObject))
			{
				free.Push(pObject);
			}
		}

		/// <summary>
		/// Makes free copies of pPrefab until pCount are waiting.
		/// </summary>
		public void Preload(GameObject pPrefab, int pCount)
		{
			Stack<GameObject> free = GetFreeCopies(pPrefab);
			while (free.Count < pCount)
			{
				GameObject copy = CreateCopy(pPrefab);
				copy.SetActive(false);
				copy.transform.parent = root;
				free.Push(copy);
			}
		}

		/// <summary>
		/// Destroys the free copies and forgets every copy and prefab.
		/// </summary>
		public void Clear()
		{
			foreach (Stack<GameObject> free in freeCopies.Values)
			{
				foreach (GameObject copy in free)
				{
					if (copy != null)
					{
						Object.Destroy(copy);
					}
				}
			}
			freeCopies.Clear();
			prefabOfCopy.Clear();
		}

		private Stack<GameObject> GetFreeCopies(GameObject pPrefab)
		{
			Stack<GameObject> free;
			if (!freeCopies.TryGetValue(pPrefab, out free))
			{
				free = new Stack<GameObject>();
				freeCopies[pPrefab] = free;
			}
			return free;
		}

		private GameObject CreateCopy(GameObject pPrefab)
		{
			GameObject copy = Object.Instantiate(pPrefab);
			prefabOfCopy[copy] = pPrefab;
			return copy;
		}

		#endregion
	}
}
