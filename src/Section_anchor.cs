/*
 * Draws a half-transparent red unit cube at this object in the editor scene view.
 */
using UnityEngine;

public class Section_anchor : MonoBehaviour 
{
	void OnDrawGizmos()
	{
		Gizmos.color = new Color (1, 0, 0, 0.5f);
		Gizmos.DrawCube (transform.position, new Vector3 (1,1,1));
	}
}
