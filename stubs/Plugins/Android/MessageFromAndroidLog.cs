// Stand-in for the Android log bridge component, which receives the native side's log lines.
// There is no native side, so nothing arrives.
using UnityEngine;

public class MessageFromAndroidLog : MonoBehaviour
{
}
