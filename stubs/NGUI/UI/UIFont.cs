// Stand-in for NGUI's UIFont: a bitmap font asset. Art is not in the repository, so none is loaded.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
