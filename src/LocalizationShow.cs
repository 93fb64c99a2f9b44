using UnityEngine;

public class LocalizationShow : MonoBehaviour 
{
	void OnAwake()
	{
		Localization.language = "English";
	}
}
