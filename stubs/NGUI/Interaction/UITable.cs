// Stand-in for NGUI's UITable: lays its active children out in name order, one under the other,
// each as high as its widget, on Start and whenever its children change.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	int laidOutCount = -1;

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (transform.childCount != laidOutCount)
		{
			Reposition();
		}
	}

	void Reposition()
	{
		laidOutCount = transform.childCount;
		List<Transform> aChildren = ActiveChildren();
		aChildren.Sort((pA, pB) => string.CompareOrdinal(pA.name, pB.name));
		float aY = 0f;
		foreach (Transform aChild in aChildren)
		{
			aChild.localPosition = new Vector3(0f, aY, aChild.localPosition.z);
			UIWidget aWidget = aChild.GetComponent<UIWidget>();
			aY -= aWidget != null ? aWidget.height : 0f;
		}
	}
}
