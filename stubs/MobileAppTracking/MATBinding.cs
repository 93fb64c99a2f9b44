// Stand-in for the MobileAppTracking plug-in: records and logs each call in `calls`.
using System.Collections.Generic;
using UnityEngine;

namespace MATSDK
{
    public static class MATBinding
    {
        public static List<string> calls = new List<string>();

        public static void Init(string advertiserId, string conversionKey)
        {
            Record("Init " + advertiserId);
        }

        public static void SetPackageName(string packageName)
        {
            Record("SetPackageName " + packageName);
        }

        public static void MeasureSession()
        {
            Record("MeasureSession");
        }

        static void Record(string call)
        {
            calls.Add(call);
            Debug.Log("MAT: " + call);
        }
    }
}
