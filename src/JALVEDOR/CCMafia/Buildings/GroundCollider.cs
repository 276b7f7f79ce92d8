/*
 * Forwards press and click notifications received by this ground object to subscribers through two
 * events, and finds the point where a ray through the centre of the main camera's view hits this
 * object.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings {
	public class GroundCollider : MonoBehaviour {
		
		public delegate void GroundPressed(bool pIsDown);
		public delegate void GroundTouched();
		
		public event GroundTouched GroundClickedCallback;
		public event GroundPressed GroundPressedCallback;
		
		/* Methods */
		
		private void OnPress(bool isDown) {
			if (GroundPressedCallback != null) {
				GroundPressedCallback(isDown);
			}
		}


		private void OnClick() {
			if (GroundClickedCallback != null) {
				GroundClickedCallback();
			}
		}

		/// <summary>
		/// Casts a ray through viewport (0.5, 0.5). It returns the hit point only when the first
		/// collider hit belongs to this GameObject. A miss, or a hit on another object, gives
		/// Vector3.zero.
		/// </summary>
		public Vector3 GetCameraCenterHitPoint() {
			Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f,0.5f,0));
			RaycastHit hitRaycast;
			if (Physics.Raycast(ray, out hitRaycast)) {
				if (hitRaycast.collider.gameObject == gameObject) {
					return hitRaycast.point;
				}
			}
			return Vector3.zero;
		}
	}
}
