/*
 * The developer log: between ShowLog and HideLog it collects every line the game logs into
 * LogView.logs (newest last, at most maxLines), which the logs view shows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only collects while ShowLog is active. The lines already collected stay after HideLog, so
/// showing the log again continues the same list.
/// </summary>
public class Logger : MonoBehaviour
{
    public int maxLines = 200;

    private List<string> lines = new List<string>();
    /// <summary>
    /// This guard keeps the handler subscribed at most once, however often ShowLog or HideLog are
    /// called.
    /// </summary>
    private bool collecting;

    private static Logger _instance;
    public static Logger Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(Logger)) as Logger;
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so the static log event stops calling a destroyed logger.
        HideLog();
    }

    public void ShowLog()
    {
        if (!collecting)
        {
            collecting = true;
            Application.logMessageReceived += OnLogMessage;
        }
    }

    public void HideLog()
    {
        if (collecting)
        {
            collecting = false;
            Application.logMessageReceived -= OnLogMessage;
        }
    }

    private void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        // Only the type and message are kept, for example "Warning: text". The stack trace is
        // dropped.
        lines.Add(type + ": " + condition);
        if (lines.Count > maxLines)
        {
            // Only one line is removed per message, so the count stays at maxLines once it is
            // reached.
            lines.RemoveAt(0);
        }
        // The whole text is rebuilt on every message.
        LogView.logs = string.Join("\n", lines.ToArray());
    }
}
