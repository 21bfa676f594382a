/*
 * Wraps Unity IAP behind static calls: games register one or more purchase delegates, pass the
 * product list to Init, then buy, restore, or query prices and subscriptions. Init keeps the
 * products for USD price lookups and creates a StoreListener that does the store work. The
 * internal callbacks relay initialization and purchase outcomes to every registered delegate in
 * registration order. Delegates must be registered before Init, and the price and subscription
 * queries throw until Init has created the listener.
 */
using System;
using System.Collections.Generic;
using Dalmevan.Sauce.Internal.Analytics;
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce.Internal.IAP
{
    internal class DalmevanIAP
    {   
        /// <summary>
        /// Created by the first SetPurchaseDelegate call and null until then, which is what Init,
        /// BuyProduct and RestorePurchases check.
        /// </summary>
        private static List<IPurchaseDelegate> _purchaseDelegate;
        private static ProductDescriptor[] _products;
        private static StoreListener _storeListener;

        /// <summary>
        /// Thrown by the price and subscription queries while no StoreListener exists, that is,
        /// before an Init call with at least one product.
        /// </summary>
        private const string _exceptionMessage = "Method called in Awake/OnEnable or your code’s Unity Execution Order is set to a number lower than DalmevanSauceBehaviour’s number.";


        /// <summary>
        /// Required to receive the purchase event
        /// </summary>
        public static void SetPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
        {
            if (_purchaseDelegate == null)
            {
                _purchaseDelegate = new List<IPurchaseDelegate>();
            }

            // There is no duplicate check: registering the same delegate twice makes it receive
            // every event twice, and nothing here removes entries.
            _purchaseDelegate.Add(purchaseDelegate);
        }

        /// <summary>
        /// Initializes the Unity Purchasing system
        /// </summary>
        /// <param name='products'>
        /// All products that can be bought in the game.
        /// <example>
        /// The product identifier will be sent to OnPurchase()
        /// <code>
        /// ProductDescriptor inAppIAPSoftSauceLvl1 = new ProductDescriptor("iap_SoftSauceLvl1", 0.99f);
        /// ProductDescriptor inAppIAPSoftSauceLvl2 = new ProductDescriptor("iap_SoftSauceLvl2", 1.99f);
        /// 
        /// ProductDescriptor[] iAPProducts = new ProductDescriptor[] { inAppIAPSoftSauceLvl1, inAppIAPSoftSauceLvl2 };
        /// DalmevanIAP.Init(iAPProducts);
        /// </code>
        /// </example>
        /// </param>
        public static void Init(ProductDescriptor[] products)
        {
            // A null array returns silently before logging, and an empty array is logged and then
            // returns; in both cases no listener is created, so later queries throw.
            if (products == null)
                return;

            DalmevanLog.Log("DalmevanIAP", "Intializing IAP system with " + products.Length + " products ...");
            
            if (products.Length == 0)
                return;

            // The delegate check comes after the empty-list return, so an app that passes no
            // products need not register a delegate.
            if (_purchaseDelegate == null)
            {
                throw new Exception("No purchase delegate registered! You have to register one at the startup of your app!");
            }

            // Calling Init again replaces the product list and creates a new listener, leaving the
            // old one unreferenced here.
            _products = products;
            _storeListener = new StoreListener();
            _storeListener.Init(products);

            DalmevanSauce.InvokeAppResumed();
        }

        /// <summary>
        /// Launch the purchase of a product.
        /// </summary>
        /// <returns>
        /// This method return nothing, call SetPurchaseDelegate before the purchase, then catch OnPurchase() event.
        /// </returns>
        /// <param name='productId'>
        /// Product identifier as define in init.
        /// </param>
        public static void BuyProduct(string productId)
        {
            if (_purchaseDelegate == null)
            {
                throw new Exception("No registered purchase delegate!");
            }

            _storeListener.BuyProduct(productId);
        }

        /// <summary>
        /// Restores the purchases.
        /// </summary>
        public static void RestorePurchases()
        {
            if (_purchaseDelegate == null)
            {
                throw new Exception("No registered purchase delegate!");
            }

            _storeListener.RestorePurchases();
        }

        internal static void OnInitializeFailed(InitializationFailureReason reason)
        {
            for (int i = 0; i < _purchaseDelegate.Count; ++i)
            {
                _purchaseDelegate[i].OnInitializeFailure(reason);
            }
        }

        internal static void OnInitializeSuccess()
        {
            for (int i = 0; i < _purchaseDelegate.Count; ++i)
            {
                _purchaseDelegate[i].OnInitializeSuccess();
            }
            DalmevanSauce.InvokeAppResumed();
        }

        /// <summary>
        /// Delegates are told of every completed purchase, restored or new, by product id.
        /// </summary>
        internal static void ProcessPurchase(Product product, bool isPurchaseRestored)
        {
            for (int i = 0; i < _purchaseDelegate.Count; ++i)
            {
                _purchaseDelegate[i].OnPurchaseComplete(product.definition.id);
            }

            // Only new purchases go to analytics, so a restore is not counted again. The price
            // sent is the USD price given to Init, and the lookup throws for an id not among those
            // products.
            if (!isPurchaseRestored)
            {
                DalmevanAnalytics.TrackPurchase(
                    product, 
                    GetProductPriceInUSD(product.definition.id)
                );
            }
        }

        internal static void OnPurchaseFailed(string productId, PurchaseFailureReason reason)
        {
            for (int i = 0; i < _purchaseDelegate.Count; ++i)
            {
                _purchaseDelegate[i].OnPurchaseFailure(productId, reason);
            }
        }
        
        /// <summary>
        /// Linear search by exact, case-sensitive id. If ids repeat, the first match wins, and an
        /// unknown id throws.
        /// </summary>
        internal static float GetProductPriceInUSD(string productId)
        {
            for (int i = 0; i < _products.Length; i++)
            {
                if (_products[i].ProductId.Equals(productId))
                {
                    return _products[i].PriceInUSD;
                }
            }

            throw new Exception("Unknown product : " + productId);
        }
        
        internal static string GetLocalizedProductPrice(string productId)
        {
            if (_storeListener == null)
                throw new Exception(_exceptionMessage);
                
            string localizedPrice = _storeListener.GetLocalizedProductPrice(productId);
            // Falls back to the configured USD price when the store gives no localized string,
            // formatted with the current culture. For example, 0.99f gives "$0.99" under an
            // English culture; an id unknown to Init throws here instead.
            if (string.IsNullOrEmpty(localizedPrice))
            {
                return String.Format("${0}", GetProductPriceInUSD(productId));
            }
            return localizedPrice;
        }
        
        #region Subscription
        internal static SubscriptionInfoContainer GetSubscriptionInfo(string productId)
        {
            if (_storeListener == null)
                throw new Exception(_exceptionMessage);
                
            return _storeListener.GetSubscriptionInfo(productId);
        }
        
        internal static bool IsSubscribed()
        {
            if (_storeListener == null)
                throw new Exception(_exceptionMessage);
                
            return _storeListener.IsSubscribed();
        }
        
        internal static bool IsSubscribed(string productId)
        {
            if (_storeListener == null)
                throw new Exception(_exceptionMessage);
                
            return _storeListener.IsSubscribed(productId);
        }

        /// <summary>
        /// Re-fetch all achieved subscription info data
        /// </summary>
        internal static void RefreshSubscriptionInfo()
        {
            if (_storeListener == null)
                throw new Exception(_exceptionMessage);
                
            _storeListener.RefreshSubscriptionInfo();
        }
        #endregion
    }    
}
