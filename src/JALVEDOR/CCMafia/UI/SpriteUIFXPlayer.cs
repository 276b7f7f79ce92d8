using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
	/// <summary>
	/// A sprite effect that shows while it plays.
	/// </summary>
	public class SpriteUIFXPlayer : MonoBehaviour
	{
		public void Play()
		{
			NGUITools.SetActive(gameObject, true);
		}

		public void Stop()
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}
