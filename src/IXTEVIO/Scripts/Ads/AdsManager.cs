/*
 * Sets up Unity Ads, AdColony and Vungle once in Start and exposes static calls that try the
 * networks in a fixed order. Interstitials go to Unity Ads first and fall back to Vungle, while
 * reward videos go to AdColony's reward zone first and fall back to Unity Ads.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using IXTEVIO.Managers;

public class AdsManager : MonoBehaviour
{
    public string UnityAdsId;
    public string AdColonyAdsId;
    public string VungleAdsId;
    public string[] AdColonyZoneIds;

    /// <summary>
    /// Set in Start; the static helpers fall back to FindObjectOfType while it is still unset.
    /// </summary>
    private static AdsManager _instance;
    private DXPopupManager _popupManager;

    public string gameVersion = "1.0";

    void Start()
    {
        if (Advertisement.isSupported)
        {
            // The second argument is test mode, which is on in debug builds.
            Advertisement.Initialize(UnityAdsId, Debug.isDebugBuild);
        }
        AdColony.Configure(gameVersion,
                   AdColonyAdsId,
                   AdColonyZoneIds);

        // Only the Vungle id is passed, in the androidAd slot; the other two arguments are empty.
        var iOSAd = string.Empty;
        var androidAd = this.VungleAdsId;
        Vungle.init(androidAd, iOSAd, string.Empty);

        _instance = this;
    }

    private static bool ShowUnityAds()
    {
        if (!Advertisement.isSupported)
            return false;
        else if (Advertisement.isShowing)
            return true;
        else if (Advertisement.IsReady())
        {
            Advertisement.Show();
            return true;
        }
        return false;
    }

    private static bool ShowAdColony()
    {
        var _self = _instance;
        if (!_instance)
            _self = FindObjectOfType<AdsManager>();
        // Zone 0 is the plain video zone, and zone 1 is the reward zone used below.
        var predefine_zone = _self.AdColonyZoneIds[0];
        if (!AdColony.IsVideoAvailable(predefine_zone))
            return false;
        AdColony.ShowVideoAd(predefine_zone);
        return true;
    }

    private static bool ShowVungleAds()
    {
        if (!Vungle.isAdvertAvailable())
            return false;
        Vungle.playAdWithOptions(new Dictionary<string, object>{ { "incentivized", false } });
        return true;
    }


    public static void ShowAds()
    {
        if (ShowUnityAds())
            return;

        ShowVungleAds();
    }
    
    public static bool HasRewardVideo()
    {
        var _self = _instance;
        if (!_instance)
            _self = FindObjectOfType<AdsManager>();
        // Needs at least two entries in AdColonyZoneIds, because index 1 is the V4VC reward zone.
        var v4vc_zone = _self.AdColonyZoneIds[1];
        return AdColony.IsV4VCAvailable(v4vc_zone)
            || Advertisement.IsReady();
    }
    
    public static void ShowRewardVideo()
    {
        var _self = _instance;
        if (!_instance)
            _self = FindObjectOfType<AdsManager>();
        var v4vc_zone = _self.AdColonyZoneIds[1];
        // Tries AdColony first; Unity Ads plays only when no AdColony reward video is available.
        if (AdColony.IsV4VCAvailable(v4vc_zone))
            AdColony.ShowV4VC(false, v4vc_zone);
        else if (Advertisement.IsReady())
            Advertisement.Show();
    }
}
