// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): no ad network here. After
// Initialize an ad is ready in every zone while `fill` holds; Show records the zone in `shown`,
// logs it and answers the result callback at once with Finished, as a watched ad would.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isSupported = true;
        public static bool allowPrecache;
        public static bool isInitialized;
        // Whether the network has an ad to serve; a test may clear it.
        public static bool fill = true;
        public static List<string> shown = new List<string>();

        public static void Initialize(string appId, bool testMode = false)
        {
            isInitialized = true;
            Debug.Log("UnityAds: initialize " + appId + (testMode ? " (test mode)" : string.Empty));
        }

        public static bool isReady(string zoneId = null)
        {
            return isInitialized && fill;
        }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            bool ready = isReady(zoneId);
            if (ready)
            {
                shown.Add(zoneId);
            }
            Debug.Log("UnityAds: show " + (zoneId ?? "default") + (ready ? string.Empty : " (not ready)"));
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(ready ? ShowResult.Finished : ShowResult.Failed);
            }
        }
    }
}
