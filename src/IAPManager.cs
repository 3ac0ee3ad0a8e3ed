/*
 * Connects the game to Unity IAP by registering three consumable gem packs and a non-consumable ad
 * removal, then showing their localized prices once the store reports ready. The Buy methods and
 * RemoveAds pass a product id to BuyProductID, which starts an asynchronous purchase. The store
 * then calls ProcessPurchase to grant gems or store the ad-removal flag and log analytics, or
 * calls OnPurchaseFailed. The controller and extension provider are static, so they outlive this
 * component and a later instance's Start skips initialization.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

class IAPManager : MonoBehaviour, IStoreListener
{
    private static IStoreController           m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider         m_StoreExtensionProvider;   // The store-specific Purchasing subsystems.

    /// <summary>
    /// Product ids registered with the store and matched in ProcessPurchase; the three gem ids
    /// grant 20, 100 and 400 gems.
    /// </summary>
    public static string gem20 = "com.obnevan.route.gem20",
                         gem100 = "com.obnevan.route.gem100",
                         gem400 = "com.obnevan.route.gem400",
                         removeAds = "com.obnevan.route.removeads";

    private static string kProductNameAppleSubscription = "com.obnevan.route";
    private static string kProductNameGooglePlaySubscription = "com.obnevan.route";

    public static IAPManager manager;

    private void Start()
    {
        manager = this;
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Returns early when already initialized; otherwise it registers all four products and hands
    /// this object to UnityPurchasing.Initialize, which answers through OnInitialized or
    /// OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(gem20,ProductType.Consumable);
        builder.AddProduct(gem100,ProductType.Consumable);
        builder.AddProduct(gem400,ProductType.Consumable);
        builder.AddProduct(removeAds, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are set together only in OnInitialized, so they are either both null or both
    /// set.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void Buy20()
    {
        BuyProductID(gem20);
    }

    public void Buy100()
    {
        BuyProductID(gem100);
    }

    public void Buy400()
    {
        BuyProductID(gem400);
    }

    public void RemoveAds()
    {
        BuyProductID(removeAds);
    }
    
    /// <summary>
    /// Buys only when the store is ready and the product exists and is available; otherwise it
    /// writes a log line and nothing is bought.
    /// </summary>
    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
    

    
    /// <summary>
    /// Restoring runs only on iOS and macOS players, where the Apple extension replays earlier
    /// transactions through ProcessPurchase; the callback only reports whether the request
    /// succeeded.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();
            apple.RestoreTransactions ((result) => {
                Debug.Log ("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        } else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    
    /// <summary>
    /// Prices are shown as store-formatted strings from product metadata, and purchases become
    /// possible only from here, since IsInitialized depends on these two fields.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        UIControl.control.gem20Price.text = m_StoreController.products.WithID(gem20).metadata.localizedPriceString;
        UIControl.control.gem100Price.text = m_StoreController.products.WithID(gem100).metadata.localizedPriceString;
        UIControl.control.gem400Price.text = m_StoreController.products.WithID(gem400).metadata.localizedPriceString;
    }

    
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    
    /// <summary>
    /// Matches the purchased id by exact ordinal comparison, grants the reward, and logs the local
    /// price, cast to float, with its currency code. Returning Complete tells Unity IAP the
    /// purchase is finished so it is not delivered again; unrecognized ids are logged and also
    /// completed.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, gem20, StringComparison.Ordinal))
        {
            UIControl.control.BuyCompleteGem(20);
            AnalyticsManager.LogBuy_20Gem();
            AnalyticsManager.LogPurchased(
                (float) m_StoreController.products.WithID(gem20).metadata.localizedPrice, 
                            m_StoreController.products.WithID(gem20).metadata.isoCurrencyCode);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gem100, StringComparison.Ordinal))
        {
            UIControl.control.BuyCompleteGem(100);
            AnalyticsManager.LogBuy_100Gem();
            AnalyticsManager.LogPurchased(
                (float) m_StoreController.products.WithID(gem100).metadata.localizedPrice, 
                m_StoreController.products.WithID(gem100).metadata.isoCurrencyCode);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gem400, StringComparison.Ordinal))
        {
            UIControl.control.BuyCompleteGem(400);
            AnalyticsManager.LogBuy_400Gem();
            AnalyticsManager.LogPurchased(
                (float) m_StoreController.products.WithID(gem400).metadata.localizedPrice, 
                m_StoreController.products.WithID(gem400).metadata.isoCurrencyCode);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, removeAds, StringComparison.Ordinal))
        {
            // Turns ads off permanently
            PlayerPrefs.SetInt("RemoveAds",1);
            AnalyticsManager.LogRemoveAds();
            AnalyticsManager.LogPurchased(
                (float) m_StoreController.products.WithID(removeAds).metadata.localizedPrice, 
                m_StoreController.products.WithID(removeAds).metadata.isoCurrencyCode);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }

    
    /// <summary>
    /// Only logs the store-specific id and the reason; no gems or flags change.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
    private static Action<bool> restoreCallback;

}
