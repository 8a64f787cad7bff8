/*
 * Wraps Unity IAP for the game as a single listener object. Start registers the product catalogue
 * and begins asynchronous initialization. OnInitialized keeps the controller and extensions,
 * rebuilds the hasUser flags from receipts, sets isReady and raises the billing-ready event.
 * Purchases go out through startBilling and return through ProcessPurchase or OnPurchaseFailed,
 * and both report to the PlayByOrder found at Start. The controller and extensions stay null until
 * initialization succeeds, so purchase and restore calls depend on that order.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class BillingManager : MonoBehaviour, IStoreListener
{
    private static BillingManager s_Instance = null;
    /// <summary>
    /// Looks up the scene instance on first access and caches it; while none exists it returns null
    /// and searches again on the next access.
    /// </summary>
    public static BillingManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(BillingManager)) as BillingManager;
            }

            return s_Instance;
        }
    }

    //Internal variable defining if the manager has been correctly initialized
    [HideInInspector]
    public bool isReady = false;
    //Internal variables to assign when the level is unlocked
    [HideInInspector]
    public bool hasUserBoughtMediumLevel = false;
    [HideInInspector]
    public bool hasUserBoughtHardLevel = false;
    [HideInInspector]
    public bool hasUserBoughtExtremeLevel = false;
    [HideInInspector]
    public bool hasUserRemovedAds = false;

    private IStoreController controller;
    private IExtensionProvider extensions;
    private PlayByOrder manager;

    void Start()
    {
        manager = FindObjectOfType<PlayByOrder>();

        // The three level unlocks and ad removal are NonConsumable and are restored from receipts,
        // while the Consumable packs below are only reported on each purchase. For the level
        // unlocks the App Store ID carries a _new suffix, while Google Play uses the catalogue ID
        // itself.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("sp_medium_level", ProductType.NonConsumable, new IDs() {
            { "sp_medium_level", GooglePlay.Name},
            { "sp_medium_level_new", AppleAppStore.Name}
            });
        builder.AddProduct("sp_hard_level", ProductType.NonConsumable, new IDs() {
            { "sp_hard_level", GooglePlay.Name},
            { "sp_hard_level_new", AppleAppStore.Name}
            });
        builder.AddProduct("sp_extreme_level", ProductType.NonConsumable, new IDs() {
            { "sp_extreme_level", GooglePlay.Name},
            { "sp_extreme_level_new", AppleAppStore.Name}
            });
        builder.AddProduct("sp_remove_ads", ProductType.NonConsumable, new IDs() {
            { "sp_remove_ads", GooglePlay.Name},
            { "sp_remove_ads", AppleAppStore.Name}
            }); 

        builder.AddProduct("sp_extra_time", ProductType.Consumable, new IDs() {
            { "sp_extra_time", GooglePlay.Name},
            { "sp_extra_time", AppleAppStore.Name}
            });
        builder.AddProduct("sp_extra_moves", ProductType.Consumable, new IDs() {
            { "sp_extra_moves", GooglePlay.Name},
            { "sp_extra_moves", AppleAppStore.Name}
            });
        builder.AddProduct("sp_small_energy_pack", ProductType.Consumable, new IDs() {
            { "sp_small_energy_pack", GooglePlay.Name},
            { "sp_small_energy_pack", AppleAppStore.Name}
            });
        builder.AddProduct("sp_medium_energy_pack", ProductType.Consumable, new IDs() {
            { "sp_medium_energy_pack", GooglePlay.Name},
            { "sp_medium_energy_pack", AppleAppStore.Name}
            });
        builder.AddProduct("sp_huge_energy_pack", ProductType.Consumable, new IDs() {
            { "sp_huge_energy_pack", GooglePlay.Name},
            { "sp_huge_energy_pack", AppleAppStore.Name}
            });
        // Initialization completes later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        Debug.Log("IAP initialized");

        // Flags are rebuilt before isReady is set and the event fires, because listeners such as
        // removeAdsPlacement read hasUserRemovedAds as soon as the event arrives.
        CheckProducts();
        Debug.Log("hasUserBoughtMediumLevel: " + hasUserBoughtMediumLevel);
        Debug.Log("hasUserBoughtHardLevel: " + hasUserBoughtHardLevel);
        Debug.Log("hasUserBoughtExtremeLevel: " + hasUserBoughtExtremeLevel);
        Debug.Log("hasUserRemovedAds: " + hasUserRemovedAds);

        isReady = true;

        EventManagerScript.TriggerEvent(EventManagerScript.EVENT__BILLING_MANAGER_READY);
    }

    /// <summary>
    /// Sets a flag for each product that has a receipt and whose ID matches one of the
    /// AppConfigurationScript constants. Flags are only ever set to true here and never cleared.
    /// This needs controller, so it works only after OnInitialized.
    /// </summary>
    public void CheckProducts()
    {
        foreach (Product p in controller.products.all)
        {
            if (p.receipt != null)
            {
                Debug.Log("We already have this item!");

                if (p.definition.id == AppConfigurationScript.IN_APP__REMOVE_ADS)
                {
                    hasUserRemovedAds = true;
                }
                else if (p.definition.id == AppConfigurationScript.IN_APP__MEDIUM_LEVEL)
                {
                    hasUserBoughtMediumLevel = true;
                }
                else if (p.definition.id == AppConfigurationScript.IN_APP__HARD_LEVEL)
                {
                    hasUserBoughtHardLevel = true;
                }
                else if (p.definition.id == AppConfigurationScript.IN_APP__EXTREME_LEVEL)
                {
                    hasUserBoughtExtremeLevel = true;
                }
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed (" + error.ToString() + ")");
    }

    /// <summary>
    /// The matching unlock flag is set before the manager is told, so its handler already sees the
    /// new state. Consumables match no branch and are only passed on. Returning Complete tells
    /// Unity IAP that the purchase is finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);

        if (e.purchasedProduct.definition.id == AppConfigurationScript.IN_APP__MEDIUM_LEVEL)
        {
            hasUserBoughtMediumLevel = true;
        }
        else if (e.purchasedProduct.definition.id == AppConfigurationScript.IN_APP__HARD_LEVEL)
        {
            hasUserBoughtHardLevel = true;
        }
        else if (e.purchasedProduct.definition.id == AppConfigurationScript.IN_APP__EXTREME_LEVEL)
        {
            hasUserBoughtExtremeLevel = true;
        }
        else if (e.purchasedProduct.definition.id == AppConfigurationScript.IN_APP__REMOVE_ADS)
        {
            hasUserRemovedAds = true;
        }

        manager.billingResult(true, e.purchasedProduct);

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase failed: " + p.ToString());
        Debug.Log("Purchase failed: " + i.definition.id);

        manager.billingResult(false, i);
    }

    /// <summary>
    /// Expects a catalogue ID registered in Start and should be called only once isReady is true.
    /// The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void startBilling(string productID)
    {
        controller.InitiatePurchase(productID);
    }

    public void restoreTransactions()
    {
        // Asks the Apple store to replay past transactions and re-reads receipts through
        // CheckProducts only on success. The manager is told the result either way.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            Debug.Log("Transactions restored: " + result);

            if (result)
            {
                CheckProducts();
            }

            manager.onTransactionsRestored(result);
        });
    }
}
