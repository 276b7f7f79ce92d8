// Stand-in for NGUI's UIWidgetContainer: the base of controls made of several widgets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
	/// <summary>The active children, in order.</summary>
	protected List<Transform> ActiveChildren()
	{
		return transform.Cast<Transform>().Where(pChild => pChild.gameObject.activeSelf).ToList();
	}
}
