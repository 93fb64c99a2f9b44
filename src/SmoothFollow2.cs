/*
 * Eases this object each frame toward a point height above and distance behind the target, or in
 * front when followBehind is off. It then turns to face the target using the target's up, either
 * smoothly or at once.
 */
using UnityEngine;

public class SmoothFollow2 : MonoBehaviour {

	public Transform target;
	public float distance = 3.0f;
	public float height = 3.0f;
	public float damping = 5.0f;
	public bool smoothRotation = true;
	public bool followBehind = true;
	public float rotationDamping = 10.0f;

	void Update () {
		Vector3 wantedPosition = new Vector3();
		if( followBehind )
			wantedPosition = target.TransformPoint(0, height, -distance);
		else
			wantedPosition = target.TransformPoint(0, height, distance);
		// Each frame covers deltaTime times damping of the remaining gap; at 60 fps with damping 5
		// that is about 8%.
		transform.position = Vector3.Lerp (transform.position, wantedPosition, Time.deltaTime * damping);

		if (smoothRotation) {
			Quaternion wantedRotation = Quaternion.LookRotation(target.position - transform.position, target.up);
			transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
		}
		else transform.LookAt (target, target.up);
	}
}
