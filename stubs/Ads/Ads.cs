// Stand-in for the ad networks' plug-ins (Unity Ads, AdColony, Vungle): the only ad ever offered is a reward video the host makes available.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    // Unity Ads supports the game's platform (Android) but never has a video to show here.
    public static class Advertisement
    {
        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isShowing
        {
            get { return false; }
        }

        public static void Initialize(string appId, bool testMode)
        {
        }

        public static bool IsReady()
        {
            return false;
        }

        public static void Show()
        {
        }
    }
}

public static class AdColony
{
    public delegate void AdColonyV4VCResultDelegate(bool success, string zoneId, int amount);

    public static event AdColonyV4VCResultDelegate OnV4VCResult;

    private static string[] _zoneIds = new string[0];

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        _zoneIds = zoneIds;
    }

    // Interstitial videos are never available; only the host's reward video (V4VC) is.
    public static bool IsVideoAvailable(string zoneId)
    {
        return false;
    }

    public static bool ShowVideoAd(string zoneId)
    {
        return false;
    }

    public static bool IsV4VCAvailable(string zoneId)
    {
        return AdsHost.RewardAvailable && Array.IndexOf(_zoneIds, zoneId) >= 0;
    }

    public static bool ShowV4VC(bool showPopup, string zoneId)
    {
        if (!IsV4VCAvailable(zoneId))
            return false;
        AdsHost.RewardAvailable = false;
        Engine.Record((AdsHost.RewardWatched ? "ad reward " : "ad skipped ") + zoneId + " +" + AdsHost.RewardAmount);
        // The result is raised at once, inside ShowV4VC, whereas AdColony raises it only after the
        // video closes.
        if (OnV4VCResult != null)
            OnV4VCResult(AdsHost.RewardWatched, zoneId, AdsHost.RewardAmount);
        return true;
    }

    internal static void Reset()
    {
        OnV4VCResult = null;
        _zoneIds = new string[0];
    }
}

// Vungle never has an advert to play here.
public static class Vungle
{
    public static void init(string androidAppId, string iosAppId, string windowsAppId)
    {
    }

    public static bool isAdvertAvailable()
    {
        return false;
    }

    public static void playAdWithOptions(Dictionary<string, object> options)
    {
    }
}

// The other side of the ad networks.
public static class AdsHost
{
    internal static bool RewardAvailable;
    internal static int RewardAmount;
    internal static bool RewardWatched;

    public static void Reset()
    {
        RewardAvailable = false;
        RewardAmount = 0;
        AdColony.Reset();
    }

    // The viewer watches the video to its end, or skips it.
    public static void MakeRewardAvailable(int amount, bool watched = true)
    {
        RewardAvailable = true;
        RewardAmount = amount;
        RewardWatched = watched;
    }
}
