using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Persistent singleton over the store. The weapon upgrades are non-consumables; a purchase counts
/// only once the store confirms it through ProcessPurchase, and is then recorded through
/// GameSettings so it survives a restart.
/// </summary>
public class InAppPurchaser : MonoBehaviour, IStoreListener
{
    public static InAppPurchaser inst = null;

    public static string IAP_GuidedBomb = "guided_bombs";
    public static string IAP_GuidedMissile = "guided_missiles";
    public static string IAP_Targeting = "targeting";
    /// <summary>
    /// In the order of the upgrades panel's slots; at most 5, the number of slots.
    /// </summary>
    public static string[] IAP_Items = { IAP_GuidedBomb, IAP_GuidedMissile, IAP_Targeting };

    private IStoreController mStoreController;
    private IExtensionProvider mStoreExtensions;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (inst != this || IsInitialized())
        {
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in IAP_Items)
        {
            builder.AddProduct(id, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return mStoreController != null;
    }

    public void BuyProductID(string id)
    {
        if (!IsInitialized())
        {
            Debug.Log("BuyProductID: store not initialised, " + id + " not bought");
            return;
        }
        Product product = mStoreController.products.WithID(id);
        if (product == null || !product.availableToPurchase)
        {
            Debug.Log("BuyProductID: " + id + " is not for sale");
            return;
        }
        // The answer comes back through ProcessPurchase or OnPurchaseFailed.
        mStoreController.InitiatePurchase(product);
    }

    /// <summary>
    /// The store's localised price, or "NA" while the store is not available.
    /// </summary>
    public string GetProductCost(string id)
    {
        if (!IsInitialized())
        {
            return "NA";
        }
        Product product = mStoreController.products.WithID(id);
        if (product == null)
        {
            return "NA";
        }
        return product.metadata.localizedPriceString;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mStoreController = controller;
        mStoreExtensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store initialisation failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        foreach (string item in IAP_Items)
        {
            if (item.Equals(id))
            {
                GameSettings.SetProductPurchased(id);
            }
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }
}
