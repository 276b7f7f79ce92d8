/*
 * Hides and locks the cursor on Start, then moves its object with WASD along its own facing at
 * Speed units per second.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float Speed = 5f;

    // Use this for initialization
    void Start()
    {
        Screen.showCursor = false;
        Screen.lockCursor = true;
    }
	
    // Update is called once per frame
    void Update()
    {
        Vector3 movementDirection = Vector3.zero;
        // W wins over S, and A over D, when both keys of a pair are held, because of the else-if
        // chains.
        if (Input.GetKey(KeyCode.W))
        {
            movementDirection.z = 1f;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            movementDirection.z = -1f;
        }
        if (Input.GetKey(KeyCode.A))
        {
            movementDirection.x = -1f;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            movementDirection.x = 1f;
        }

        // Normalising keeps diagonals at Speed: W plus D gives (1, 0, 1) with length about 1.41,
        // which is scaled back to 1.
        if (movementDirection.magnitude > 0.1f)
        {
            movementDirection.Normalize();
            transform.position += (transform.rotation * movementDirection) * Speed * Time.deltaTime;
        }
    }
}
