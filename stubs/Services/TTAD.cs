// Stand-in for the rewarded-ad service: no ad without network (false at once); otherwise the ad "plays" (printed) for
// AD_SECONDS of unscaled play time and its reward is called back from the engine's frame loop when it ends, as a
// real ad's is.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TTAD
{
    public const float AD_SECONDS = 2f;

    public static readonly TTAD instance = new TTAD();

    // Ads still playing: when each ends, the frame it began (an engine reset drops them with their scene), its reward.
    static readonly List<(float end, int frame, Action rewarded)> s_playing = new List<(float, int, Action)>();

    static TTAD() => Engine.FrameHooks += () =>
    {
        foreach (var ad in s_playing.ToArray())
        {
            bool reset = Time.frameCount < ad.frame;
            if (!reset && Time.unscaledTime < ad.end)
            {
                continue;
            }
            s_playing.Remove(ad);
            if (!reset)
            {
                Console.WriteLine("Ad: rewarded ad played");
                ad.rewarded?.Invoke();
            }
        }
    };

    // closed: called when the viewer shuts the ad before its reward; the stand-in's viewer always watches to the end.
    public bool ShowRewardAd(Action rewarded, Action closed)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Console.WriteLine("Ad: no rewarded ad (no network)");
            return false;
        }
        Console.WriteLine("Ad: rewarded ad playing");
        s_playing.Add((Time.unscaledTime + AD_SECONDS, Time.frameCount, rewarded));
        return true;
    }
}
