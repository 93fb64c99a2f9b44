/*
 * Copies the camera transform's position and rotation onto this object every frame.
 */
using UnityEngine;

public class FollowCamera: MonoBehaviour {
	public Transform camera;

	private void Update() {
		this.transform.position = this.camera.position;
		this.transform.rotation = this.camera.rotation;
	}
}
