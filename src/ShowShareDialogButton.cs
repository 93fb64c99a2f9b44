/*
 * Opens native dialogs through NativePluginManager and logs which button was chosen. Awake
 * subscribes four handlers to the manager's static events, and each handler receives a dialog tag
 * and only prints it.
 */
using UnityEngine;

public class ShowShareDialogButton : MonoBehaviour
{
    void Awake()
    {
        NativePluginManager.OnPositiveButtonClickEvent += OnPositiveButtonClick;
        NativePluginManager.OnNeutralButtonClickEvent += OnNeutralButtonClick;
        NativePluginManager.OnNegativeButtonClickEvent += OnNegativeButtonClick;
        NativePluginManager.OnDialogCancelEvent += OnDialogCancel;
    }

    void OnDestroy()
    {
        NativePluginManager.OnPositiveButtonClickEvent -= OnPositiveButtonClick;
        NativePluginManager.OnNeutralButtonClickEvent -= OnNeutralButtonClick;
        NativePluginManager.OnNegativeButtonClickEvent -= OnNegativeButtonClick;
        NativePluginManager.OnDialogCancelEvent -= OnDialogCancel;
    }

    public void ShowShareDialog_1()
    {
        // The tag comes back in the click and cancel handlers, so they can tell which dialog
        // answered.
        NativePluginManager.ShowAlert("Dialog Tag 1",
            "Dialog Title 1",
            "Dialog Message 1",
            "OK",
            "Later",
            null, // pass null to hide the button
            true); // to make the dialog cancelable
    }

    public void ShowShareDialog_2()
    {
        NativePluginManager.ShowShareDialog("Dialog Title",
            "Dialog Text",
            "http://google.com");
    }
    void OnPositiveButtonClick(string dialogTag)
    {
        print("OnPositiveButtonClick: " + dialogTag);
    }
    void OnNeutralButtonClick(string dialogTag)
    {
        print("OnNeutralButtonClick: " + dialogTag);
    }
    void OnNegativeButtonClick(string dialogTag)
    {
        print("OnNegativeButtonClick: " + dialogTag);
    }
    void OnDialogCancel(string dialogTag)
    {
        print("OnDialogCancel: " + dialogTag);
    }
}
