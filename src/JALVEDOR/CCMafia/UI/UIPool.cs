/*
 * Keeps one GameObject pool for UI objects on a lazily created object that survives scene loads.
 * Spawn and Despawn forward to that pool.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
	public class UIPool : MonoBehaviour
	{
		static UIPool instance;
		public static UIPool Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("_UIPool");
					DontDestroyOnLoad(go);
					// AddComponent runs Awake immediately, so the pool exists before the first
					// Spawn.
					instance = go.AddComponent<UIPool>();
				}
				return instance;
			}
		}


		JALVEDOR.Pool.GameObjectPool gameObjectPool;

		void Awake()
		{
			gameObjectPool = new JALVEDOR.Pool.GameObjectPool(gameObject);
		}

		

		public GameObject Spawn(GameObject pObj)
		{
			return gameObjectPool.Spawn(pObj);
		}


		public void Despawn(GameObject pObj)
		{
			gameObjectPool.Despawn(pObj);
		}

	}
}
