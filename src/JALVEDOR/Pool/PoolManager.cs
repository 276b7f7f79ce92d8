using UnityEngine;

namespace JALVEDOR.Pool
{
	/// <summary>
	/// A behaviour that pools prefab copies under its own GameObject.
	/// </summary>
	public class PoolManager : MonoBehaviour
	{
		private GameObjectPool pool;

		private GameObjectPool Pool
		{
			get
			{
				if (pool == null)
				{
					pool = new GameObjectPool(gameObject);
				}
				return pool;
			}
		}

		/// <summary>
		/// Makes pCount copies of pPrefab ready before they are needed.
		/// </summary>
		public void RegisterPrefab(GameObject pPrefab, int pCount)
		{
			Pool.Preload(pPrefab, pCount);
		}

		/// <summary>
		/// A free copy of pPrefab, or a new one. The caller places and activates it.
		/// </summary>
		public GameObject Spawn(GameObject pPrefab)
		{
			return Pool.Spawn(pPrefab);
		}

		/// <summary>
		/// Deactivates pObject and keeps it for reuse.
		/// </summary>
		public void Despawn(GameObject pObject)
		{
			Pool.Despawn(pObject);
		}

		/// <summary>
		/// Destroys the waiting copies and forgets all copies.
		/// </summary>
		public void CleanAll()
		{
			Pool.Clear();
		}
	}
}
