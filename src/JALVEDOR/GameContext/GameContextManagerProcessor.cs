/*
 * Creates a persistent object whose LateUpdate advances GameContextManager's state machine once
 * per frame.
 */
using UnityEngine;

namespace JALVEDOR.GameContext
{
	internal class GameContextManagerProcessor : MonoBehaviour
	{
		public static void Create()
		{
			GameObject temp = new GameObject("_GameContextManager");
			temp.AddComponent<GameContextManagerProcessor>();
			DontDestroyOnLoad(temp);
		}
		
		void LateUpdate()
		{
			GameContextManager.Instance.Update();
		}
	}
}
