/*
 * Popup whose buttons either quit the application or close the popup to continue.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitGamePopup : Popup
{
    public void OnExitButtonClick()
    {
        Application.Quit();
    }

    public void OnContButtonClick()
    {
        SM_ClosePopup();
    }
}
