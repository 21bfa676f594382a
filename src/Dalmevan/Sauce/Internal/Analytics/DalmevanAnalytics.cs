/*
 * Logs each purchase and sends it to GameAnalytics as a design event "purchase:id:price". The
 * float is formatted with the current culture, so the price separator can vary by locale.
 */
using GameAnalyticsSDK;
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.Analytics
{
    /// <summary>
    /// Hands the SDK's events on to GameAnalytics.
    /// </summary>
    internal static class DalmevanAnalytics
    {
        private const string TAG = "DalmevanAnalytics";

        public static void TrackPurchase(Product product, float priceInUSD)
        {
            DalmevanLog.Log(TAG, $"Purchase of {product.definition.id} for {priceInUSD} USD");
            GameAnalytics.NewDesignEvent($"purchase:{product.definition.id}:{priceInUSD}");
        }
    }
}
