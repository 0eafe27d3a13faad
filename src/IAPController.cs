using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store controller and extension provider are static, so they outlive this instance. Start
/// skips initialization once they are set.
/// </summary>
public class IAPController : MonoBehaviour, IStoreListener
{
    private static IStoreController _StoreController; // The Unity Purchasing system.
    private static IExtensionProvider _StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public List<FireworksStoreItem> StoreItems;

    public static IAPController Instance { get; private set; }

    public IEnumerable<FireworksStoreItem> AvailableStoreItems
    {
        get
        {
            return this.StoreItems.Where(cur => cur.FoundInStore && cur.IsAvailableToPurchase);
        }
    }

    public bool InitializationFailed { get; private set; }

    public bool IsInitialized
    {
        get
        {
            // This is true only after OnInitialized has stored both objects.
            return _StoreController != null && _StoreExtensionProvider != null;
        }
    }

    void Awake()
    {
        Instance = this;
        // Runs in Awake so that local unlock state is known before any Start runs.
        InitLocallyUnlockedItems();
    }

    void Start()
    {
        if (_StoreController == null)
        {
            this.InitializePurchasing();
        }
    }

    private void InitLocallyUnlockedItems()
    {
        foreach (FireworksStoreItem cur in this.StoreItems)
        {
            // Every item counts as missing from the store until OnInitialized reports otherwise.
            cur.FoundInStore = false;
        }

        string[] localItems = this.GetUnlockedLocalItems();
        foreach (FireworksStoreItem item in this.StoreItems)
        {
            // Matching is an exact, case-sensitive comparison on GeneralID.
            item.IsUnlockedLocally = localItems.Contains(item.GeneralID);
        }
    }

    public void UnlockLocal(FireworksStoreItem item)
    {
        // Already available items are ignored, and no event is raised for them.
        if (item.IsAvailable)
        {
            return;
        }

        item.IsUnlockedLocally = true;
        var localItems = this.GetUnlockedLocalItems().ToList();

        // IDs are stored as one '|'-joined string, for example "a|b", so a GeneralID must not
        // contain '|'. The event below is raised even if the ID was already saved.
        if (!localItems.Contains(item.GeneralID))
        {
            localItems.Add(item.GeneralID);
            PlayerPrefs.SetString("UnlockedFireworksItems", string.Join("|", localItems.ToArray()));
            PlayerPrefs.Save();
        }

        EventManager.ItemPurchased.Raise(this, new StoreItemEventArgs
        {
            StoreItem = item,
            IsLocalUnlock = true
        });
    }

    private string[] GetUnlockedLocalItems()
    {
        string localItemsString = PlayerPrefs.GetString("UnlockedFireworksItems", string.Empty);
        // RemoveEmptyEntries makes a missing key yield an empty array.
        return localItemsString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (this.IsInitialized)
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        foreach (var item in this.StoreItems)
        {
            // This throws before UnityPurchasing.Initialize is called, so one bad item stops every
            // product from being registered.
            if (string.IsNullOrEmpty(item.GooglePlayID))
            {
                throw new ArgumentNullException(string.Format("GooglePlayID must not be empty: {0}", item.GeneralID));
            }

            // Products are non-consumable: they are bought once, and their receipt marks them
            // purchased on later launches.
            builder.AddProduct(item.GeneralID, ProductType.NonConsumable, new IDs()
            {
                { item.GooglePlayID, "GooglePlay" }                
            });
        }

        // The result arrives asynchronously in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProduct(FireworksStoreItem item)
    {
        if (item != null)
        {
            BuyProductID(item.GeneralID);
        }
    }

    private void BuyProductID(string productId)
    {
        // If the stores throw an unexpected exception, use try..catch to protect my logic here.
        try
        {
            // If Purchasing has been initialized ...
            if (this.IsInitialized)
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = _StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    _StoreController.InitiatePurchase(product);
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
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        if (!this.IsInitialized)
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = _StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Clears a failure recorded by an earlier attempt.
        this.InitializationFailed = false;

        // Overall Purchasing system, configured with products for this application.
        _StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _StoreExtensionProvider = extensions;

        // Items are updated before the event is raised, so handlers see current prices and flags.
        UpdateToLatestStoreData();

        EventManager.StoreItemsInitialized.Raise(this, new StoreItemsInitializedEventArgs
        {
            Items = this.StoreItems
        });
    }

    private void UpdateToLatestStoreData()
    {
        foreach (FireworksStoreItem item in this.StoreItems)
        {
            // Products the store no longer returns are marked missing again.
            item.FoundInStore = false;
        }

        foreach (Product product in _StoreController.products.all)
        {
            FireworksStoreItem item = this.StoreItems.FirstOrDefault(cur => cur.GeneralID == product.definition.id);
            if (item == null)
            {
                Debug.Log(string.Format("Unknown store product with ID '{0}' found.", product.definition.id));
                continue;
            }

            item.FoundInStore = true;
            item.ItemNameInStore = this.ExtractTitle(product);
            // The store reports a decimal, which is narrowed to float here.
            item.LocalizedPrice = (float)product.metadata.localizedPrice;
            item.LocalizedPriceString = product.metadata.localizedPriceString;
            item.IsoCurrencyCode = product.metadata.isoCurrencyCode;
            item.IsAvailableToPurchase = product.availableToPurchase;
            // This overwrites the flag, so a product without a receipt resets IsPurchased to
            // false.
            item.IsPurchased = product.hasReceipt;
        }

        Debug.Log("IAP Store Items Initialized");
    }

    private string ExtractTitle(Product product)
    {
        string title = product.metadata.localizedTitle;
        // The title is cut at the first '('. For example, "Gold Rain (Fireworks)" gives "Gold
        // Rain". A title starting with '(' becomes empty, and ItemName then falls back to
        // DefaultName.
        if (title.Contains("("))
        {
            return title.Substring(0, title.IndexOf("(")).Trim();
        }

        return title;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // The store controller reads this flag and then lists all items.
        this.InitializationFailed = true;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var item = this.StoreItems.FirstOrDefault(cur => cur.GeneralID == args.purchasedProduct.definition.id);
        if (item != null)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // The flag is set in memory only. On the next initialization, IsPurchased is taken
            // from hasReceipt.
            item.IsPurchased = true;
            EventManager.ItemPurchased.Raise(this, new StoreItemEventArgs
            {
                StoreItem = item
            });
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when that save is delayed.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
