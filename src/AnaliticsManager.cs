/*
 * Hands game events to every analytics service (AnalyticsInterface) on the manager's own object:
 * design events from the AnaliticsEventTriggers and a business event for each granted purchase.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnaliticsManager : MonoBehaviour
{
    private static AnaliticsManager _instance;

    public static AnaliticsManager Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        if (_instance)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        foreach (AnalyticsInterface analytics in GetComponents<AnalyticsInterface>())
        {
            analytics.LogEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// The price is in cents of the given currency.
    /// </summary>
    public void LogGA_BusinessEvent(string sku, string currency, int cents)
    {
        foreach (AnalyticsInterface analytics in GetComponents<AnalyticsInterface>())
        {
            analytics.GA_BusinessEvent(sku, currency, cents);
        }
    }
}
