namespace Dalmevan.Sauce.Internal.Ads
{
    /// <summary>
    /// Counts the games played, which the interstitial conditions are measured against.
    /// </summary>
    public class InterstitialAdDisplayConditions
    {
        private int _gamesPlayed = 0;

        public void GamePlayed()
        {
            _gamesPlayed++;
        }
    }
}
