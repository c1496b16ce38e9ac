// Stand-in for the rewarded-ad service: no ad without network; otherwise the ad "plays" (printed) and rewards at once.
using System;
using UnityEngine;

public class TTAD
{
    public static readonly TTAD instance = new TTAD();

    // closed: called when the viewer shuts the ad before its reward; the stand-in's viewer always watches to the end.
    public bool ShowRewardAd(Action rewarded, Action closed)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Console.WriteLine("Ad: no rewarded ad (no network)");
            return false;
        }
        Console.WriteLine("Ad: rewarded ad played");
        rewarded?.Invoke();
        return true;
    }
}
