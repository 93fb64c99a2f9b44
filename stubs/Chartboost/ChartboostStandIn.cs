// Stand-in for the Chartboost plug-in's interstitial calls: caching makes an interstitial ready at
// a location, showing one records the location in `shown`, logs it and uses the cached ad up.
// The SDK's enums live in src/ChartboostSDK.
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        public CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class Chartboost
    {
        public static List<string> shown = new List<string>();
        static HashSet<string> cached = new HashSet<string>();

        public static void cacheInterstitial(CBLocation location)
        {
            cached.Add(location.ToString());
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return cached.Contains(location.ToString());
        }

        public static void showInterstitial(CBLocation location)
        {
            if (cached.Remove(location.ToString()))
            {
                shown.Add(location.ToString());
                Debug.Log("Chartboost: interstitial at " + location);
            }
        }
    }
}
