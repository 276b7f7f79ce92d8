// Stand-in for NGUI's UIScrollView: a panel whose content is dragged. There is no input, so the
// content only moves back to its start when reset.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	/// <summary>The directions the content can be dragged in.</summary>
	public enum Movement
	{
		Horizontal,
		Vertical
	}

	Vector3 startPosition;

	/// <summary>The directions the content can be dragged in.</summary>
	public Movement movement = Movement.Horizontal;

	/// <summary>The panel that clips the content.</summary>
	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	void Awake()
	{
		startPosition = transform.localPosition;
	}

	/// <summary>Moves the content back to where it started.</summary>
	public void ResetPosition()
	{
		transform.localPosition = startPosition;
	}
}
