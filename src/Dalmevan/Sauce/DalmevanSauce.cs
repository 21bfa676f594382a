using System;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.IAP;
using UnityEngine;

/// <summary>
/// The SDK's face to the game: ads go to DalmevanAds, purchases to DalmevanIAP. The cohort and the
/// premium flag are kept in PlayerPrefs.
/// </summary>
public static class DalmevanSauce
{
    private const string TAG = "DalmevanSauce";
    private const string kCohort = "DalmevanSauce_Cohort";
    private const string kPremium = "DalmevanSauce_Premium";

    #region Ads
    /// <summary>
    /// A premium player (remove_ads bought) gets no banner.
    /// </summary>
    public static void ShowBanner(Action<float> onBannerDisplayed = null)
    {
        if (IsPremium())
            return;
        DalmevanAds.ShowBanner(onBannerDisplayed);
    }

    public static void HideBanner()
    {
        DalmevanAds.HideBanner();
    }

    public static bool IsRewardedVideoAvailable()
    {
        return DalmevanAds.IsRewardedVideoAvailable();
    }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        DalmevanAds.ShowRewardedVideo(onComplete);
    }

    public static void SetInterstitialAdsDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
    {
        DalmevanAds.SetInterstitialAdsDisplayConditions(delayInSecondsBeforeFirstInterstitialAd, delayInSecondsBetweenInterstitialAds, maxGamesBetweenInterstitialAds);
    }

    public static void SetInterstitialAtLaunchTimeout(float timeout)
    {
        DalmevanAds.SetInterstitialAtLaunchTimeout(timeout);
    }

    /// <summary>
    /// No cross-promotion service here: only logged.
    /// </summary>
    public static void ShowCrossPromo(Action onDisplayed, Action onClosed)
    {
        DalmevanLog.Log(TAG, "ShowCrossPromo");
    }

    public static void HideCrossPromo()
    {
        DalmevanLog.Log(TAG, "HideCrossPromo");
    }
    #endregion

    #region Game events
    public static void OnGameStarted()
    {
        DalmevanLog.Log(TAG, "OnGameStarted");
    }

    public static void OnGameFinished(int score)
    {
        DalmevanLog.Log(TAG, "OnGameFinished: " + score);
        DalmevanAds.OnGamePlayed();
    }

    public static void InvokeAppResumed()
    {
        DalmevanLog.Log(TAG, "InvokeAppResumed");
    }
    #endregion

    #region IAP
    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
    {
        DalmevanIAP.SetPurchaseDelegate(purchaseDelegate);
    }

    public static void Purchase(string productId)
    {
        DalmevanIAP.BuyProduct(productId);
    }

    public static void RestorePurchases()
    {
        DalmevanIAP.RestorePurchases();
    }

    public static string GetLocalizedProductPrice(string productId)
    {
        return DalmevanIAP.GetLocalizedProductPrice(productId);
    }
    #endregion

    #region Player
    /// <summary>
    /// The A/B test cohort, empty when the player is in none.
    /// </summary>
    public static string GetPlayerCohort()
    {
        return PlayerPrefs.GetString(kCohort, "");
    }

    public static bool IsPremium()
    {
        return PlayerPrefs.GetInt(kPremium, 0) == 1;
    }

    /// <summary>
    /// Called by the game only after a remove_ads purchase; banners and interstitials stop.
    /// </summary>
    public static void EnablePremium()
    {
        PlayerPrefs.SetInt(kPremium, 1);
        PlayerPrefs.Save();
        DalmevanAds.DisableBannerAndInterstitial();
    }

    /// <summary>
    /// No consent service here: onClose runs at once.
    /// </summary>
    public static void ShowGDPRSettings(Action onClose)
    {
        DalmevanLog.Log(TAG, "ShowGDPRSettings");
        onClose?.Invoke();
    }
    #endregion
}
