/*
 * Shifts the camera by the raw input on each update, mapping input X to world X and input Y to
 * world Z, then zeroes any input axis whose move MovementLimitCheck cancelled.
 */
using UnityEngine;

public class FightClubCameraController : WorldCameraController 
{
	protected override void UpdateCameraMove()
	{
		float movementVector_X = movementInputX;
		float movementVector_Y = movementInputY;

		Vector3 movementVector = new Vector3 (movementVector_X, 0, movementVector_Y);

		TransformMovement.position += movementVector;

		bool isMovementCancelledX = false;
		bool isMovementCancelledY = false;
		MovementLimitCheck(out isMovementCancelledX, out isMovementCancelledY);

		if (isMovementCancelledX)
			movementInputX = 0.0f;
		if (isMovementCancelledY)
			movementInputY = 0.0f;
	}
}
