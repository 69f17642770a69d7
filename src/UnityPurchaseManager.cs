/*
 * Wraps Unity IAP for consumable products behind one lazily created instance. InitializePurchasing
 * registers every key of the product dictionary, prefixed with a fixed string, under the same ID
 * for Google Play and the Apple store, and Unity IAP then calls OnInitialized with the controller
 * and extensions. Until both are stored, price lookups return an empty string and purchase
 * requests report code 100 to the listener. A purchase goes through BuyProductID to the store,
 * which answers asynchronously. ProcessPurchase extracts a product ID and receipt for
 * PurchaseSuccess, and OnPurchaseFailed reports code 102.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using MiniJSON;
using SimpleJSON;

public class UnityPurchaseManager : IStoreListener
{
    /// <summary>
    /// Prepended to every item key or ItemId, so registration, price lookup and purchase must all
    /// use the same concatenation; for key "gems" the store ID is this prefix followed by "gems".
    /// </summary>
    private const string extensionPackageName = "me.quaridex.fvb." ;

    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;
    private IUnityPurchaseListener m_listener;

    private static UnityPurchaseManager instance;
    public static UnityPurchaseManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UnityPurchaseManager();
            }
            return instance;
        }
    }

    private ConfigurationBuilder builder;

    public void InitializePurchasing(IUnityPurchaseListener listener, Dictionary<string, PurchaseItem> products)
    {
        // Returns early once OnInitialized has run, so a later call neither replaces the listener
        // nor registers new products.
        if (IsInitialized())
        {
            return;
        }

        m_listener = listener;
        builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (KeyValuePair<string, PurchaseItem> item in products)
        {
            string productId = extensionPackageName + item.Key;
            // Every product is registered as consumable, so each one can be bought repeatedly.
            builder.AddProduct(productId, ProductType.Consumable,
                new IDs()
                {
                    { productId, GooglePlay.Name },
                    { productId, AppleAppStore.Name },
                });
        }

        // Initialization is asynchronous, and its result arrives through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize (this, builder);
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
        Debug.Log ("Unity purchase manager initialized successfully");
        this.m_StoreController = controller;
        this.m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    ///
    /// Note that this will not be called if Internet is unavailable; Unity IAP
    /// will attempt initialization until it becomes available.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
		Debug.LogError ("Unity purchase manager failed to initialize: " + error);
    }

    private bool IsInitialized()
    {
        // Both fields are set only in OnInitialized, so this stays false until Unity IAP has
        // finished initializing.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public string GetLocalizedPrice(PurchaseItem item)
    {
        if (!IsInitialized())
        {
            // Before initialization, callers get an empty string instead of a price.
            return string.Empty;
        }

        string productId = extensionPackageName + item.ItemId;
        return m_StoreController.products.WithID(productId).metadata.localizedPriceString;
    }

    public void PurchaseItemFromStore(PurchaseItem item)
    {
        if (!IsInitialized())
        {
            m_listener.PurchaseFail(100, "Purchase manager not initialized");
            return;
        }

        string productId = extensionPackageName + item.ItemId;
        BuyProductID (productId);
    }

    /// <summary>
    /// Buy the specified product with specified product id.
    /// </summary>
    private void BuyProductID(string productId)
    {
        Debug.Log ("Buying product with id: " + productId);
        Product product = m_StoreController.products.WithID(productId);
        // A missing product, or one the store marks unavailable, is reported with code 101 and no
        // store call is made.
        if (product != null && product.availableToPurchase)
        {
            Debug.Log(string.Format("Purchasing product: '{0}'", product.definition.id));
            // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
            m_StoreController.InitiatePurchase(product);
        }
        else
        {
            // ... report the product look-up failure situation  
            m_listener.PurchaseFail(101, "Product unavailable");
            Debug.LogError ("Buy product fail. Not purchasing product, either is not found or is not available for purchase, id: " + productId);
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Code 102 carries the enum name of the failure reason as its message.
        m_listener.PurchaseFail(102, failureReason.ToString ());
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions->
        Debug.Log(string.Format("Purchase failed. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string productId = string.Empty;
        string receiptInfo = GetReceiptInfo (e, out productId);

        m_listener.PurchaseSuccess (productId, receiptInfo);
        // Complete tells Unity IAP the purchase is finished right after the listener is called, so
        // it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }


    private string GetReceiptInfo(PurchaseEventArgs purchaseEventArgs, out string productId)
    {
        productId = null;
        // The receipt is a JSON object whose Payload field holds the store-specific data.
        Dictionary<string, object> apiPayload = (Dictionary<string, object>)Json.Deserialize(purchaseEventArgs.purchasedProduct.receipt);
        if (apiPayload == null)
        {
            // If the receipt does not parse to an object, the listener gets an empty receipt and a
            // null product ID.
            return string.Empty;
        }

        string payload = (string)apiPayload["Payload"];
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the Payload is itself JSON whose json field holds the purchase data as a
            // string. productId is read from that inner JSON, and the inner JSON is returned as a
            // string under a signedData key.
            Dictionary<string, object> apiPayloadJson = Json.Deserialize(payload) as Dictionary<string, object>; // Parse externally json to internally json
            string json = (string)apiPayloadJson["json"];
            productId = (string)(Json.Deserialize(json) as Dictionary<string, object>)["productId"];

            var details = JSONNode.Parse(json);
            var data = new JSONClass();
            data["signedData"] = details.ToString();

            return data.ToString();
        }
        else
        {
            // On other platforms the Payload string is returned unchanged and productId stays
            // null.
            return payload.ToString();
        }
    }
}
