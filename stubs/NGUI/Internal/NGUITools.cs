// Stand-in for NGUI's NGUITools: activation, child creation, destruction and look-ups for the
// interface. SetActive and Destroy ignore null; AddChild makes or instantiates the child under the
// parent, on the parent's layer.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Activates or deactivates pGameObject; null is ignored.</summary>
	public static void SetActive(GameObject pGameObject, bool pState)
	{
		if (pGameObject != null)
		{
			pGameObject.SetActive(pState);
		}
	}

	/// <summary>A new empty child of pParent (a root object when pParent is null).</summary>
	public static GameObject AddChild(GameObject pParent)
	{
		return AddChild(pParent, true);
	}

	/// <summary>A new empty child of pParent (a root object when pParent is null); pUndo is an
	/// editor option.</summary>
	public static GameObject AddChild(GameObject pParent, bool pUndo)
	{
		GameObject aChild = new GameObject();
		Attach(aChild, pParent);
		return aChild;
	}

	/// <summary>An instance of pPrefab placed under pParent at its local origin.</summary>
	public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
	{
		GameObject aChild = Object.Instantiate(pPrefab);
		aChild.name = pPrefab.name;
		Attach(aChild, pParent);
		return aChild;
	}

	/// <summary>A new child of pParent, named after T, carrying a new T.</summary>
	public static T AddChild<T>(GameObject pParent, bool pUndo) where T : Component
	{
		GameObject aChild = AddChild(pParent, pUndo);
		aChild.name = typeof(T).Name;
		return aChild.AddComponent<T>();
	}

	static void Attach(GameObject pChild, GameObject pParent)
	{
		if (pParent == null)
		{
			return;
		}
		Transform aTransform = pChild.transform;
		aTransform.parent = pParent.transform;
		aTransform.localPosition = Vector3.zero;
		aTransform.localRotation = Quaternion.identity;
		aTransform.localScale = Vector3.one;
		pChild.layer = pParent.layer;
	}

	/// <summary>Destroys pObject at the end of the frame; a GameObject leaves its parent at once, so
	/// grids and tables no longer count it. Null is ignored.</summary>
	public static void Destroy(Object pObject)
	{
		if (pObject == null)
		{
			return;
		}
		GameObject aGameObject = pObject as GameObject;
		if (aGameObject != null)
		{
			aGameObject.transform.parent = null;
		}
		Object.Destroy(pObject);
	}

	/// <summary>Every component of type T on an active object.</summary>
	public static T[] FindActive<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>();
	}

	/// <summary>Sizes the BoxCollider of pGameObject (added when missing) to the widgets under it.</summary>
	public static BoxCollider AddWidgetCollider(GameObject pGameObject)
	{
		BoxCollider aCollider = pGameObject.GetComponent<BoxCollider>();
		if (aCollider == null)
		{
			aCollider = pGameObject.AddComponent<BoxCollider>();
		}
		Bounds aBounds = WidgetBounds(pGameObject.transform);
		aCollider.center = aBounds.center;
		aCollider.size = new Vector3(aBounds.size.x, aBounds.size.y, 0f);
		return aCollider;
	}

	static Bounds WidgetBounds(Transform pRoot)
	{
		UIWidget[] aWidgets = pRoot.GetComponentsInChildren<UIWidget>();
		if (aWidgets.Length == 0)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Bounds aBounds = new Bounds(pRoot.InverseTransformPoint(aWidgets[0].transform.position), Vector3.zero);
		foreach (UIWidget aWidget in aWidgets)
		{
			Rect aRect = aWidget.localRect;
			Transform aTransform = aWidget.transform;
			aBounds.Encapsulate(pRoot.InverseTransformPoint(aTransform.TransformPoint(new Vector3(aRect.xMin, aRect.yMin, 0f))));
			aBounds.Encapsulate(pRoot.InverseTransformPoint(aTransform.TransformPoint(new Vector3(aRect.xMax, aRect.yMax, 0f))));
		}
		return aBounds;
	}
}
