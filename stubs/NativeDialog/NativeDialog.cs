// Stand-in for the device's native alert and share dialogs (the OS side of NativePluginManager):
// keeps the alert that is open and a record of every dialog shown, logging each as the screen
// would show it; Press and Cancel answer the open alert as the user would, through
// NativePluginManager's answer methods.
using System.Collections.Generic;
using UnityEngine;

public static class NativeDialog
{
    public class Dialog
    {
        public string tag;
        public string title;
        public string message;
        public string url;
        public string[] buttons; // positive, neutral, negative; null where left out
        public bool cancelable;
    }

    public static Dialog Current;
    public static readonly List<Dialog> Shown = new List<Dialog>();

    public static void ShowAlert(string tag, string title, string message, string positive, string neutral, string negative, bool cancelable)
    {
        Current = new Dialog { tag = tag, title = title, message = message, buttons = new[] { positive, neutral, negative }, cancelable = cancelable };
        Shown.Add(Current);
        Debug.Log("NativeDialog: alert " + tag + " \"" + title + "\" \"" + message + "\" [" + string.Join(", ", System.Array.FindAll(Current.buttons, b => b != null)) + "]");
    }

    // The share sheet hands the text to another app and answers nothing.
    public static void ShowShareDialog(string title, string text, string url)
    {
        Shown.Add(new Dialog { title = title, message = text, url = url });
        Debug.Log("NativeDialog: share \"" + title + "\" \"" + text + "\" " + url);
    }

    // button: 0 positive, 1 neutral, 2 negative; a button the alert left out does nothing.
    public static void Press(int button)
    {
        if (Current == null || Current.buttons[button] == null)
        {
            return;
        }
        string tag = Current.tag;
        Current = null;
        if (button == 0) NativePluginManager.OnPositiveButtonClick(tag);
        else if (button == 1) NativePluginManager.OnNeutralButtonClick(tag);
        else NativePluginManager.OnNegativeButtonClick(tag);
    }

    public static void Cancel()
    {
        if (Current == null || !Current.cancelable)
        {
            return;
        }
        string tag = Current.tag;
        Current = null;
        NativePluginManager.OnDialogCancel(tag);
    }
}
