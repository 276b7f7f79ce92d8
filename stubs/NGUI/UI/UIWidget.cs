// Stand-in for NGUI's UIWidget: a drawn rectangle of the interface. Nothing is drawn; the widget
// keeps its colour, size, pivot and depth, and keeps its BoxCollider fitted when asked to.
using UnityEngine;

public class UIWidget : UIRect
{
	/// <summary>The point of the rectangle that sits on the widget's position.</summary>
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	int widgetWidth = 100;
	int widgetHeight = 100;

	/// <summary>Tint of the widget; its alpha is the widget's opacity.</summary>
	public Color color = Color.white;

	/// <summary>Draw order among the widgets of a panel.</summary>
	public int depth;

	/// <summary>Where the rectangle sits relative to the position.</summary>
	public Pivot pivot = Pivot.Center;

	/// <summary>When set, a BoxCollider on the widget follows the widget's size.</summary>
	public bool autoResizeBoxCollider;

	/// <summary>Opacity, the alpha of color.</summary>
	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Width in pixels.</summary>
	public int width
	{
		get { return widgetWidth; }
		set
		{
			widgetWidth = value;
			FitCollider();
		}
	}

	/// <summary>Height in pixels.</summary>
	public int height
	{
		get { return widgetHeight; }
		set
		{
			widgetHeight = value;
			FitCollider();
		}
	}

	/// <summary>The nearest panel at or above the widget.</summary>
	public UIPanel panel
	{
		get { return GetComponentInParent<UIPanel>(); }
	}

	/// <summary>True while the widget is enabled, active and not transparent.</summary>
	public bool isVisible
	{
		get { return isActiveAndEnabled && color.a > 0.001f; }
	}

	/// <summary>The rectangle in the widget's own space, placed by the pivot.</summary>
	internal Rect localRect
	{
		get
		{
			int aColumn = (int)pivot % 3, aRow = (int)pivot / 3;
			return new Rect(-0.5f * aColumn * widgetWidth, -0.5f * (2 - aRow) * widgetHeight, widgetWidth, widgetHeight);
		}
	}

	/// <summary>Puts the widget on whole pixels: the position is rounded and the scale made one
	/// (keeping its sign).</summary>
	public void MakePixelPerfect()
	{
		Vector3 aPosition = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(aPosition.x), Mathf.Round(aPosition.y), Mathf.Round(aPosition.z));
		Vector3 aScale = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(aScale.x), Mathf.Sign(aScale.y), 1f);
	}

	void FitCollider()
	{
		if (!autoResizeBoxCollider || gameObject == null)
		{
			return;
		}
		BoxCollider aCollider = GetComponent<BoxCollider>();
		if (aCollider != null)
		{
			Rect aRect = localRect;
			aCollider.center = new Vector3(aRect.center.x, aRect.center.y, aCollider.center.z);
			aCollider.size = new Vector3(aRect.width, aRect.height, 0f);
		}
	}
}
