/*
 * Forwards a state name to GotoAnimState on this object and all its children.
 */
using UnityEngine;

public class ShipPathController : MonoBehaviour 
{	
	public void TriggerState(string s)
	{
		BroadcastMessage("GotoAnimState", s);
	}
}
