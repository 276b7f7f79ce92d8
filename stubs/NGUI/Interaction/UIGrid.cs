// Stand-in for NGUI's UIGrid: lays its active children out in a row of cells, on Start and
// whenever asked, then runs onReposition.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	/// <summary>Called after the children have been laid out.</summary>
	public delegate void OnReposition();

	/// <summary>Width of one cell.</summary>
	public float cellWidth = 200f;

	/// <summary>When set, the children are laid out in the order of their names.</summary>
	public bool sorted;

	/// <summary>When set, the grid lays its children out on the next frame.</summary>
	public bool repositionNow;

	/// <summary>Called after the children have been laid out.</summary>
	public OnReposition onReposition;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Puts each active child in its cell, one cell width after the other.</summary>
	public void Reposition()
	{
		List<Transform> aChildren = ActiveChildren();
		if (sorted)
		{
			aChildren.Sort((pA, pB) => string.CompareOrdinal(pA.name, pB.name));
		}
		for (int i = 0; i < aChildren.Count; i++)
		{
			aChildren[i].localPosition = new Vector3(i * cellWidth, 0f, aChildren[i].localPosition.z);
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}
}
