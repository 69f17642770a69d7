/*
 * A shop entry that looks up the purchase item named by ItemId in Start and shows its localized
 * price; Buy purchases that stored item, not its argument.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class ShoppingCell : MonoBehaviour {
	
	public Text CoinsValue;
	public Text Price;

	public string ItemId;

	PurchaseItem item;

	void Start () {
		item = PurchaseManager.Instance.GetItem (ItemId);
		Price.text = item.LocalizedPrice;
	}

	public void Buy(string itemId){
		PurchaseManager.Instance.PurchaseProduct (item);
	}
}
