using UnityEngine;

public class GameObjectRotation : MonoBehaviour {

	public bool 	XAxis					= true;
	public bool 	YAxis;
	public bool 	ZAxis;			
	public float 	RotationSpeed 			= 10.0f;
	public bool 	Pingpang;
	public float 	Distance				= 1;
	public float 	Timing					= 0.5f;
	private float 	Yposition;
	private Vector3 initialEuler;


	private Transform cachedTransform;

	// Use this for initialization
	void Start () {
		// store my initial y position
		Yposition = transform.position.y;
		cachedTransform = transform;
		initialEuler = cachedTransform.rotation.eulerAngles;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// The angle comes from absolute time, not accumulated steps. RotationSpeed 10 at Time.time
		// 3 gives 30 degrees.
		float Angle = Time.time * RotationSpeed;
		// Only the first enabled axis is applied; X wins over Y, and Y over Z.
		if ( XAxis ) {
			cachedTransform.Rotate(Vector3.right * Time.deltaTime * RotationSpeed);
			// now set to axis 
			cachedTransform.rotation =	Quaternion.Euler(new Vector3(Angle,initialEuler.y, initialEuler.z));
		} else if ( YAxis ) {
			cachedTransform.rotation =	Quaternion.Euler(new Vector3(cachedTransform.rotation.eulerAngles.x,Angle, cachedTransform.rotation.eulerAngles.z));
		} else if ( ZAxis ) {
			cachedTransform.rotation =	Quaternion.Euler(new Vector3(cachedTransform.rotation.eulerAngles.x,cachedTransform.rotation.eulerAngles.y, Angle));
		}

		if ( Pingpang ) {
			// Bobs between Yposition and Yposition + Distance. With Timing 0.5 and Distance 1, the
			// top is reached after 2 seconds.
			cachedTransform.position = 	new Vector3(cachedTransform.position.x, Yposition + Mathf.PingPong(Time.time*Timing, Distance),cachedTransform.position.z);
		}
	}
}
