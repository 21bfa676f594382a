using Dalmevan.Sauce.Internal.IAP;

/// <summary>
/// The SDK's settings for this game: the products sold in the store, with their prices in USD.
/// </summary>
public class DalmevanSettings
{
    public ProductDescriptor[] Products = new ProductDescriptor[]
    {
        new ProductDescriptor("com.evtator.colorroad.remove_ads", 2.99f),
        new ProductDescriptor("com.evtator.colorroad.buy_revive_life", 0.99f),
        new ProductDescriptor("com.evtator.colorroad.buy_coins", 0.99f),
        new ProductDescriptor("com.evtator.colorroad.coin1", 0.99f),
        new ProductDescriptor("com.evtator.colorroad.coin2", 1.99f),
        new ProductDescriptor("com.evtator.colorroad.coin3", 2.99f),
    };
}
