// Stand-in for the Tapjoy plug-in: Connect succeeds on the next frame (the plug-in answers
// asynchronously), ActionComplete and ShowOffers are recorded in `calls` and logged, and the
// offer wall pays nothing, so the balance stays 0.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action OnOffersResponse;
        public static event Action<string> OnOffersResponseFailure;
        public static event Action<string, int> OnEarnedCurrency;
        public static event Action<string, int> OnAwardCurrencyResponse;
        public static event Action<string> OnAwardCurrencyResponseFailure;
        public static event Action OnVideoComplete;
        public static event Action<int> OnViewDidClose;

        public static List<string> calls = new List<string>();
        static bool connected;

        public static bool IsConnected
        {
            get { return connected; }
        }

        public static void Connect()
        {
            Record("Connect");
            new GameObject("TapjoyConnection").AddComponent<TapjoyConnection>();
        }

        internal static void Connected()
        {
            connected = true;
            if (OnConnectSuccess != null)
            {
                OnConnectSuccess();
            }
        }

        public static void ShowOffers()
        {
            Record("ShowOffers");
            if (OnOffersResponse != null)
            {
                OnOffersResponse();
            }
        }

        public static void GetCurrencyBalance()
        {
            // Answers during the call with the fixed currency name "points" and a balance of 0.
            // The Tapjoy plug-in instead asks its server and raises this event later.
            if (OnGetCurrencyBalanceResponse != null)
            {
                OnGetCurrencyBalanceResponse("points", 0);
            }
        }

        public static void ShowDefaultEarnedCurrencyAlert()
        {
            Record("ShowDefaultEarnedCurrencyAlert");
        }

        public static void ActionComplete(string actionId)
        {
            Record("ActionComplete " + actionId);
        }

        static void Record(string call)
        {
            calls.Add(call);
            Debug.Log("Tapjoy: " + call);
        }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnContentReady;

        public bool IsContentReady()
        {
            return false;
        }
    }

    // Answers a Connect one frame later and goes away.
    public class TapjoyConnection : MonoBehaviour
    {
        void Update()
        {
            Tapjoy.Connected();
            Destroy(gameObject);
        }
    }
}
