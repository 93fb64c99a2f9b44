/*
 * Base of the analytics services the game reports to: design events with their parameters and
 * business events for purchases. AnaliticsManager fans each event out to every one of them.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AnalyticsInterface : MonoBehaviour
{
    public abstract void LogEvent(string eventName, Dictionary<string, string> parameters);

    public abstract void GA_BusinessEvent(string eventName, string currency, int amount, string cartType = "Shop");
}
