/*
 * Device queries: whether the device can reach the network at all (any carrier or local network).
 */
using UnityEngine;

public static class DeviceUtils
{
    public static bool IsNetworkReachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
