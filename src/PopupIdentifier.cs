/*
 * Tags a popup object with a PopupType, which stays Unknown unless set.
 */
using UnityEngine;

public class PopupIdentifier : MonoBehaviour {

	
	public enum PopupType
	{
	    Unknown = 0,
	    Crash = 1
	}
	public PopupType popupType;
}
