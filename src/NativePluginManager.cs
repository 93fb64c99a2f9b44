/*
 * The game's side of the device's native dialogs: opens an alert (up to three buttons, tagged so
 * the answer can be matched) or the share sheet, and raises the event of the button the user
 * chose, or the cancel event, with the dialog's tag.
 */
using System;

public static class NativePluginManager
{
    public static event Action<string> OnPositiveButtonClickEvent;
    public static event Action<string> OnNeutralButtonClickEvent;
    public static event Action<string> OnNegativeButtonClickEvent;
    public static event Action<string> OnDialogCancelEvent;

    // A null button text leaves that button out.
    public static void ShowAlert(string tag, string title, string message, string positiveButton, string neutralButton, string negativeButton, bool cancelable)
    {
        NativeDialog.ShowAlert(tag, title, message, positiveButton, neutralButton, negativeButton, cancelable);
    }

    public static void ShowShareDialog(string title, string text, string url)
    {
        NativeDialog.ShowShareDialog(title, text, url);
    }

    // Answers from the device.
    public static void OnPositiveButtonClick(string tag)
    {
        if (OnPositiveButtonClickEvent != null) OnPositiveButtonClickEvent(tag);
    }

    public static void OnNeutralButtonClick(string tag)
    {
        if (OnNeutralButtonClickEvent != null) OnNeutralButtonClickEvent(tag);
    }

    public static void OnNegativeButtonClick(string tag)
    {
        if (OnNegativeButtonClickEvent != null) OnNegativeButtonClickEvent(tag);
    }

    public static void OnDialogCancel(string tag)
    {
        if (OnDialogCancelEvent != null) OnDialogCancelEvent(tag);
    }
}
