// Stand-in for NGUI's UIButtonScale: scales a button while pressed. There is no input, so it never
// changes anything.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
}
