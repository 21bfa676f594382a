/*
 * Sits between Unity IAP and DalmevanIAP. Init registers the products and starts UnityPurchasing
 * with this listener as receiver. OnInitialized stores the controller and extensions that
 * BuyProduct, RestorePurchases and price lookup need. Every purchase Unity IAP reports, bought or
 * restored, goes to DalmevanIAP.ProcessPurchase with the restoring flag and is marked Complete at
 * once. The subscription queries give fixed empty or false answers.
 */
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.IAP
{
    /// <summary>
    /// Listens to Unity IAP and hands its answers to DalmevanIAP.
    /// </summary>
    internal class StoreListener : IStoreListener
    {
        private const string TAG = "StoreListener";
        private const string RemoveAdsProductId = "com.evtator.colorroad.remove_ads";

        private IStoreController _controller;
        private IExtensionProvider _extensions;
        /// <summary>
        /// True from RestorePurchases until Apple's restore callback runs, so purchases reported in
        /// between reach DalmevanIAP flagged as restored.
        /// </summary>
        private bool _restoring;

        public StoreListener()
        {
        }

        /// <summary>
        /// Registers every product as consumable, except remove_ads, which is bought once.
        /// </summary>
        public void Init(ProductDescriptor[] products)
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for (int i = 0; i < products.Length; i++)
            {
                string id = products[i].ProductId;
                // Only the exact remove_ads id is NonConsumable; any other id, even one that
                // differs only slightly, is consumable.
                builder.AddProduct(id, id == RemoveAdsProductId ? ProductType.NonConsumable : ProductType.Consumable);
            }

            // Initialization finishes later, through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            DalmevanLog.Log(TAG, "OnInitialized");
            _controller = controller;
            _extensions = extensions;
            DalmevanIAP.OnInitializeSuccess();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DalmevanLog.Log(TAG, "OnInitializeFailed: " + error);
            DalmevanIAP.OnInitializeFailed(error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            DalmevanLog.Log(TAG, "ProcessPurchase: " + e.purchasedProduct.definition.id);
            DalmevanIAP.ProcessPurchase(e.purchasedProduct, _restoring);
            // Complete is returned right after the purchase is handed on, so Unity IAP keeps no
            // pending transaction for it.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            DalmevanLog.Log(TAG, "OnPurchaseFailed: " + product.definition.id + " " + failureReason);
            DalmevanIAP.OnPurchaseFailed(product.definition.id, failureReason);
        }

        public void BuyProduct(string productId)
        {
            // Before OnInitialized has run, _controller is null and this throws
            // NullReferenceException.
            _controller.InitiatePurchase(productId);
        }

        /// <summary>
        /// Restored purchases come back through ProcessPurchase.
        /// </summary>
        public void RestorePurchases()
        {
            _restoring = true;
            _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(ok =>
            {
                _restoring = false;
                DalmevanLog.Log(TAG, "RestoreTransactions: " + ok);
            });
        }

        /// <summary>
        /// Empty when the store is not initialised or does not know the product.
        /// </summary>
        public string GetLocalizedProductPrice(string productId)
        {
            if (_controller == null)
                return "";

            Product product = _controller.products.WithID(productId);
            if (product == null || product.metadata == null)
                return "";

            return product.metadata.localizedPriceString;
        }

        /// <summary>
        /// This and the methods below ignore the product id: an empty container, false, and a
        /// refresh that does nothing.
        /// </summary>
        public SubscriptionInfoContainer GetSubscriptionInfo(string productId)
        {
            return new SubscriptionInfoContainer();
        }

        public bool IsSubscribed()
        {
            return false;
        }

        public bool IsSubscribed(string productId)
        {
            return false;
        }

        public void RefreshSubscriptionInfo()
        {
        }
    }
}
