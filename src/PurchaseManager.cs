/*
 * Sells coin packs through the app store and has the game server confirm each purchase. Init
 * registers six fixed products with the store wrapper. PurchaseProduct remembers the chosen item
 * on the listener and starts the store purchase, and the listener's success callback posts the
 * store receipt to the server. When the server accepts it, the new coin total is stored on the
 * player, the sale is logged and a reward popup shows the pack's coin amount. Store and server
 * failures both end in PurchaseFail, and Init must run before GetItem or PurchaseProduct, since
 * the product table is created there.
 */
using System.Collections.Generic;
using SimpleJSON;

public class PurchaseManager
{
	private const string IOS_PURCHASE_HANDLER = "/purchase/ios";
	private const string GP_PURCHASE_HANDLER = "/purchase/google";

	private const string COINS_100 = "prod100coin";
	private const string COINS_500 = "prod500coin";
	private const string COINS_1050 = "prod1000coin";
	private const string COINS_2200 = "prod2000coin";
	private const string COINS_4600 = "prod4000coin";
	private const string COINS_12000 = "prod10000coin";

    private static PurchaseManager instance;

    /// <summary>
    /// One listener is shared by every purchase and holds only one pending item at a time.
    /// </summary>
    private PurchaseListener listener;

    private Dictionary<string, PurchaseItem> products;

    private PurchaseManager()
    {
        this.listener = new PurchaseListener();
    }

    public static PurchaseManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PurchaseManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// Each entry carries the store id, coin amount, price and a fixed price label used until the
    /// store supplies a localized one.
    /// </summary>
    public void Init()
    {
        this.products = new Dictionary<string, PurchaseItem>();

        this.products.Add(COINS_100, new PurchaseItem(COINS_100, 100, 0.99, "$ 0.99"));
        this.products.Add(COINS_500, new PurchaseItem(COINS_500, 500, 4.99, "$ 4.99"));
        this.products.Add(COINS_1050, new PurchaseItem(COINS_1050, 1050, 9.99, "$ 9.99"));
        this.products.Add(COINS_2200, new PurchaseItem(COINS_2200, 2200, 19.99, "$ 19.99"));
        this.products.Add(COINS_4600, new PurchaseItem(COINS_4600, 4600, 39.99, "$ 39.99"));
        this.products.Add(COINS_12000, new PurchaseItem(COINS_12000, 12000, 99.99, "$ 99.99"));

        UnityPurchaseManager.Instance.InitializePurchasing(listener, products);
    }

    /// <summary>
    /// An unknown id throws from the dictionary indexer. A non-empty localized price is written
    /// onto the shared item, so later calls keep it even if the store lookup comes back empty.
    /// </summary>
    public PurchaseItem GetItem(string itemId)
    {
        PurchaseItem item = this.products[itemId];

        string localizedPrice = UnityPurchaseManager.Instance.GetLocalizedPrice(item);
        if (!string.IsNullOrEmpty(localizedPrice))
        {
            item.LocalizedPrice = localizedPrice;
        }

        return item;
    }

    public void PurchaseProduct(PurchaseItem item)
    {
        GlobalEventManager.Broadcast(GlobalEvent.SHOW_LOADING);
        // Must be set before the store call, because the listener reads this item in both its
        // success and failure callbacks. A second purchase started before the first finishes
        // replaces it.
        this.listener.Item = item;
        UnityPurchaseManager.Instance.PurchaseItemFromStore(item);
    }

    public void HandleGPPaymentSuccess(PurchaseItem item, string receipt)
    {
		Dictionary<string, string> receiptDict = new Dictionary<string, string>();
		receiptDict.Add("receipt", receipt);

		// Any server error is passed on as code 500 with the server's message.
		ServerManager.Instance.DoPost (GP_PURCHASE_HANDLER, receiptDict, 
			(data) => {HandleGPPaymentResponseSuccess(data, item);}, 
			(errorCode, error) => { this.listener.PurchaseFail(500, error); }
		);
    }

    private void HandleGPPaymentResponseSuccess(JSONNode node, PurchaseItem item)
    {
        HandlePurchaseSuccess(node, item);
    }

	public void HandleIOSPaymentSuccess (PurchaseItem item, string receipt)
    {
		Dictionary<string, string> receiptDict = new Dictionary<string, string>();
		receiptDict.Add("receipt", receipt);

		ServerManager.Instance.DoPost (IOS_PURCHASE_HANDLER, receiptDict, 
			(data) => {HandleIOSPaymentResponseSuccess(data, item);}, 
			(errorCode, error) => { this.listener.PurchaseFail(500, error); }
		);
    }

    private void HandleIOSPaymentResponseSuccess(JSONNode node, PurchaseItem item)
    {
        HandlePurchaseSuccess(node, item);
    }

    /// <summary>
    /// pinchCoins in the response is the full new balance, and it is stored without a coin event.
    /// The reward popup shown last carries the pack's coin count.
    /// </summary>
    private static void HandlePurchaseSuccess(JSONNode data, PurchaseItem item)
    {
        GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
        double playerCoins = data["pinchCoins"].AsDouble;
        PlayerManager.Instance.UpdatePlayerCoins (playerCoins, false, false);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("id", item.ItemId);
        parameters.Add("price", item.Price);
        parameters.Add("value", item.Value);
        KPIManager.LogEvent(KPIManager.PURCHASE_SUCCESS, parameters);
        KPIManager.LogRevenue(item.Price, 1, item.ItemId, "Coins");
        GlobalEventManager.Broadcast<double>(GlobalEvent.SHOW_REWARD_COLLECT_POPUP, item.Value);
    }

    private class PurchaseListener : IUnityPurchaseListener
    {
        public PurchaseItem Item;

        public PurchaseListener()
        {

        }

        public void PurchaseSuccess(string productId, string receipt)
        {
            // productId is not used, and the receipt is sent for the item stored by
            // PurchaseProduct.
            PurchaseManager.Instance.HandleGPPaymentSuccess(this.Item, receipt);
        }

        public void PurchaseFail(int errorCode, string error)
        {
            // Reads Item, so it relies on PurchaseProduct having set it.
            GlobalEventManager.Broadcast(GlobalEvent.HIDE_LOADING);
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_MESSAGE, "An error occurred while completing your purchase, please try again later ");
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("msg", error);
            parameters.Add("id", this.Item.ItemId);
            parameters.Add("value", this.Item.Value);
            KPIManager.LogEvent(KPIManager.PURCHASE_FAIL, parameters);

        }
    }
}
