// Stand-in for NGUI's UIWidgetContainer: the base of controls made of several widgets.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
