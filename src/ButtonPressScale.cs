/*
 * Enlarges the target by PRESS_SCALE on each axis while pressed, so (2, 2, 1) becomes (2.2, 2.2,
 * 1.1), and restores the scale read in Awake on release or on disable.
 */
using UnityEngine;

public class ButtonPressScale : MonoBehaviour
{
    private const float PRESS_SCALE = 1.1f;

    public Transform target;

    private Vector3 originalScale;

    private void Awake()
    {
        originalScale = target.localScale;
    }

    private void OnPress(bool isPress)
    {
        if (isPress)
        {
            target.localScale = new Vector3(originalScale.x * PRESS_SCALE, originalScale.y * PRESS_SCALE, originalScale.z * PRESS_SCALE);
        }
        else
        {
            target.localScale = originalScale;
        }
    }

    private void OnDisable()
    {
        if (originalScale != Vector3.zero)
        {
            target.localScale = originalScale;
        }
    }
}
