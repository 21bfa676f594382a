// Stands in for the MoPub ads SDK (MoPubAndroid, MoPubBase, MoPubManager): calls are logged; no ad network, so no ad ever loads and no event is raised.
using System;

public class MoPubBase
{
    public enum AdPosition { BottomCenter }
}

public class MoPubAndroid : MoPubBase
{
    static void Keep(string call) { StandIn.Engine.Log("MoPub " + call); }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) => Keep("LoadBannerPluginsForAdUnits " + string.Join(",", adUnitIds));
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) => Keep("LoadInterstitialPluginsForAdUnits " + string.Join(",", adUnitIds));
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) => Keep("LoadRewardedVideoPluginsForAdUnits " + string.Join(",", adUnitIds));
    public static void CreateBanner(string adUnitId, AdPosition position) => Keep($"CreateBanner {adUnitId} {position}");
    public static void ShowBanner(string adUnitId, bool shouldShow) => Keep($"ShowBanner {adUnitId} {shouldShow}");
    public static void DestroyBanner(string adUnitId) => Keep("DestroyBanner " + adUnitId);
    /// <summary>
    /// In this stub, keywords and userDataKeywords are dropped and only the ad unit is logged.
    /// MoPub sends them with the ad request for targeting.
    /// </summary>
    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "") => Keep("RequestInterstitialAd " + adUnitId);
    public static void ShowInterstitialAd(string adUnitId) => Keep("ShowInterstitialAd " + adUnitId);

    internal static void Reset() { }
}

public class MoPubManager
{
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    internal static void Reset()
    {
        OnAdLoadedEvent = null; OnAdFailedEvent = null; OnAdClickedEvent = null;
        OnInterstitialLoadedEvent = null; OnInterstitialFailedEvent = null; OnInterstitialShownEvent = null;
        OnInterstitialClickedEvent = null; OnInterstitialDismissedEvent = null; OnInterstitialExpiredEvent = null;
    }
}
