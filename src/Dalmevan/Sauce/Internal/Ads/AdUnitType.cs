/*
 * The three kinds of ad unit: banner, interstitial and rewarded video.
 */
namespace Dalmevan.Sauce.Internal.Ads
{
    public enum AdUnitType
    {
        Banner,
        Interstitial,
        RewardedVideo
    }
}
