namespace Dalmevan.Sauce.Internal.IAP
{
    /// <summary>
    /// Subscription data of a product. The game sells no subscriptions, so it stays empty.
    /// </summary>
    public class SubscriptionInfoContainer
    {
    }
}
