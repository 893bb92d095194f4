/*
 * Wraps Unity IAP for two non-consumable remove-ads products. InitializePurchasing registers both
 * products and starts Unity Purchasing with this object as listener. OnInitialized stores the
 * controller and extension provider in static fields, reads the localized prices and applies an
 * existing receipt. Buy calls start a purchase only once both references are set, and results
 * arrive later in ProcessPurchase or OnPurchaseFailed. The success and duplicate-transaction paths
 * end in PurchasedNoADS, which saves the flag once.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Store product identifiers registered in InitializePurchasing and matched in ProcessPurchase;
    /// the price fields stay empty until OnInitialized fills them.
    /// </summary>
    public static string productNoADS = "noads_special";
    public static string productNoADSSpecial = "noads";
    public static string priceNoADS = String.Empty;
    public static string priceNoADSSpecial = String.Empty;

    // Unity IAP objects
    private static IStoreController m_StoreController;   // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Returns early once initialized, so products are registered with the store only once.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        builder.AddProduct(productNoADS, ProductType.NonConsumable);
        builder.AddProduct(productNoADSSpecial, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public static bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    public void BuyNoADS()
    {
        BuyProductID(productNoADS);
    }
    public void BuyNoADSSpecial()
    {
        BuyProductID(productNoADSSpecial);
    }

    /// <summary>
    /// Every failure here is only logged; the caller gets no result.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        { 
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            { 
                Debug.Log(string.Format("Purchaser: Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("Purchaser: BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        { 
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initialization.
            Debug.Log("Purchaser: BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Restoring is only attempted on iPhone and macOS players; elsewhere it just logs.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("Purchaser: RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("Purchaser: RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("Purchaser: RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("Purchaser: RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("Purchaser: OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // поиск цены
        if (m_StoreController.products.WithID(productNoADS) != null)
        {
            // Localized price text from store metadata; it stays empty if the store does not know
            // the product.
            priceNoADS = m_StoreController.products.WithID(productNoADS).metadata.localizedPriceString;
        }
        if (m_StoreController.products.WithID(productNoADSSpecial) != null)
        {
            priceNoADSSpecial = m_StoreController.products.WithID(productNoADSSpecial).metadata.localizedPriceString;
        }
        
        // проверка куплено ли
        if (m_StoreController.products.WithID(productNoADS).hasReceipt) {
            // A receipt for productNoADS found at startup restores the remove-ads state without a
            // new purchase.
            PurchasedNoADS();
        }

        // Raised only after the prices and receipt state are set, so listeners can read them.
        GameEvents.PurchasesInitialized();

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("Purchaser: OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Each known id enables no-ads and sends its own analytics event. Any id still reaches
    /// GameEvents.Purchase and BelraLor. Returning Complete tells Unity IAP the purchase is
    /// finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Test for specific product ID and reward the player.
        if (String.Equals(args.purchasedProduct.definition.id, productNoADS, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Purchaser: ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            PurchasedNoADS();

            GameEvent.DefaultCommit("purchased_noads", String.Empty);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, productNoADSSpecial, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Purchaser: ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            PurchasedNoADS();

            GameEvent.DefaultCommit("purchased_noads_special", String.Empty);
        }


        GameEvents.Purchase();
        BelraLor.OnProcessPurchase(args);

        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("Purchaser: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // если не получилось - то возможно ранее было приобретено
        if (String.Equals(product.definition.id, productNoADS, StringComparison.Ordinal) && failureReason == PurchaseFailureReason.DuplicateTransaction)
        {
            // A duplicate transaction for this product is taken to mean it is already owned.
            PurchasedNoADS();
        }

    }

    /// <summary>
    /// Only the first call saves and refreshes the no-ads state; repeat calls do nothing.
    /// </summary>
    public void PurchasedNoADS()
    {
        if (!GameState.instance.storage.noAdsEnabled)
        {
            GameState.instance.storage.noAdsEnabled = true;
            GameState.instance.storage.Save();
            GameState.instance.UpdateNoAdsState();
        }
    }

}
