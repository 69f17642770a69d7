/// <summary>
/// Told by UnityPurchaseManager how a store purchase ended.
/// </summary>
public interface IUnityPurchaseListener
{
    void PurchaseSuccess(string productId, string receipt);

    void PurchaseFail(int errorCode, string error);
}
