/*
 * Forces the localization language to English when this object wakes.
 */
using UnityEngine;

public class LocalizationShow : MonoBehaviour 
{
	void Awake()
	{
		Localization.language = "English";
	}
}
