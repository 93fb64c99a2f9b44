/*
 * Slides the background sideways as the camera yaws. The yaw is brought into the range -180 to 180
 * and clamped to the min and max rotation. It is then mapped to an offset of up to
 * backgroundMaxOffset along world left; with the defaults, a yaw of 45 gives 0.6.
 */
using UnityEngine;

public class PlanetRotateBackground : MonoBehaviour 
{
	public Camera camera;

	public float minCameraRotation = -90;
	public float maxCameraRotation = 90;
	
	public float backgroundMaxOffset = 1.2f;

	private Vector3 originalPosition;

	void Start()
	{
		originalPosition = transform.position;
	}

	void Update ()
	{
		float eul = camera.transform.eulerAngles.y;
		if(eul > 180) eul -= 360;
		eul = Mathf.Clamp(eul, minCameraRotation, maxCameraRotation);
		float value = Mathf.InverseLerp(minCameraRotation, maxCameraRotation, eul);
		transform.position = originalPosition + Vector3.left * Mathf.Lerp(-backgroundMaxOffset, backgroundMaxOffset, value);
	}
}
