// Stands in for the game's plugin helpers Initiate (scene fade), VibrationManager (device vibration), MyAdvertisementManager (ad media flag), and resets the stand-ins' static state.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
    // No fade is drawn: the scene loads straight away.
    public static void Fade(string scene, Color col, float multiplier) => SceneManager.LoadScene(scene);
}

public static class VibrationManager
{
    public static int Count { get; private set; }
    public static void Vibrate(long milliseconds) { Count++; Debug.Log($"vibrate {milliseconds} ms"); }
    internal static void Reset() => Count = 0;
}

public static class MyAdvertisementManager
{
    // 1: ads are on for this media channel.
    public static int OnGetMediaFlag() { StandIn.Engine.Log("MyAdvertisementManager.OnGetMediaFlag: 1"); return 1; }
}

namespace StandIn
{
    internal static class StandInState
    {
        internal static void ResetAll()
        {
            Social.Reset();
            UnityEngine.Purchasing.UnityPurchasing.Reset();
            AndroidJavaClass.Reset();
            Facebook.Unity.FB.Reset();
            GameAnalyticsSDK.GameAnalytics.Reset();
            MoPubAndroid.Reset();
            MoPubManager.Reset();
            VibrationManager.Reset();
        }
    }
}
