/*
 * Reports whether Unity sees any carrier or local network, which shows the available network type
 * rather than whether a server can be reached.
 */
using UnityEngine;

public static class NetworkUtils
{
    public static bool IsConnectionReachable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
