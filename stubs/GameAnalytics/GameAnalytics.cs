// Stand-in for the GameAnalytics plug-in: each event is recorded in `events` as one line
// ("Design <id> <value>", "Business <currency> <amount> <type> <id> <cart>", "Progression <status>
// <level> <score>", "Error <severity> <message>") and logged. The platform enums live in src.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GA_Progression
    {
        public enum GAProgressionStatus
        {
            GAProgressionStatusUndefined,
            GAProgressionStatusStart,
            GAProgressionStatusComplete,
            GAProgressionStatusFail
        }
    }

    public class GA_Error
    {
        public enum GAErrorSeverity
        {
            GAErrorSeverityUndefined,
            GAErrorSeverityDebug,
            GAErrorSeverityInfo,
            GAErrorSeverityWarning,
            GAErrorSeverityError,
            GAErrorSeverityCritical
        }
    }

    public static class GameAnalytics
    {
        public static List<string> events = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Record("Design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("Design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Record("Business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Record("Progression " + progressionStatus.ToString().Replace("GAProgressionStatus", string.Empty) + " " + progression01 + " " + score);
        }

        public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message)
        {
            Record("Error " + severity.ToString().Replace("GAErrorSeverity", string.Empty) + " " + message);
        }

        static void Record(string line)
        {
            events.Add(line);
            Debug.Log("GameAnalytics: " + line);
        }
    }
}
