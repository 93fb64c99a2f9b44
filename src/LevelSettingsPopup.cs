/*
 * Provides a button handler that closes a popup through PopupStack.
 */
using UnityEngine;

public class LevelSettingsPopup : MonoBehaviour
{
	public void OnCloseEvent()
    {
        PopupStack.Instance.ClosePopup();
    }
}
