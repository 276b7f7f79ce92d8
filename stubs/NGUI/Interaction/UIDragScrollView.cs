// Stand-in for NGUI's UIDragScrollView: passes drags on a widget to its scroll view. There is no
// input, so there is no drag.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
