// Stand-in for NGUI's UIEventListener: hands the click message of its object to a delegate.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	/// <summary>A handler that receives the clicked object.</summary>
	public delegate void VoidDelegate(GameObject pGameObject);

	/// <summary>Run on each click.</summary>
	public VoidDelegate onClick;

	/// <summary>The listener of pGameObject, added when it has none.</summary>
	public static UIEventListener Get(GameObject pGameObject)
	{
		UIEventListener aListener = pGameObject.GetComponent<UIEventListener>();
		if (aListener == null)
		{
			aListener = pGameObject.AddComponent<UIEventListener>();
		}
		return aListener;
	}

	void OnClick()
	{
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}
}
