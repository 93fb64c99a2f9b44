/*
 * A component whose Start and Update methods are empty, so attaching it has no effect.
 */
using UnityEngine;

public class Test : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
