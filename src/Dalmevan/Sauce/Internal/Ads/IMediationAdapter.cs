namespace Dalmevan.Sauce.Internal.Ads
{
    /// <summary>
    /// An ad network behind DalmevanAds. None is used here.
    /// </summary>
    public interface IMediationAdapter
    {
    }
}
