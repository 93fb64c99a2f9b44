/*
 * A component whose Start and Update methods are empty.
 */
using UnityEngine;

public class TileConfig : MonoBehaviour
{

	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}
}
