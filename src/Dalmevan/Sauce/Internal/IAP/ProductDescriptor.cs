namespace Dalmevan.Sauce.Internal.IAP
{
    /// <summary>
    /// A product that can be bought in the game, with its price in USD for analytics.
    /// </summary>
    public class ProductDescriptor
    {
        public string ProductId;
        public float PriceInUSD;

        public ProductDescriptor(string productId, float priceInUSD)
        {
            ProductId = productId;
            PriceInUSD = priceInUSD;
        }
    }
}
