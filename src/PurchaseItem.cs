/// <summary>
/// Holds a purchasable item's id, an amount Value, a numeric Price and a preformatted
/// LocalizedPrice string, all set by the constructor.
/// </summary>
public class PurchaseItem 
{
    public string ItemId;
    public double Value;
    public double Price;
    public string LocalizedPrice;

    public PurchaseItem (string itemId, double value, double price, string localizedPrice)
    {
        ItemId = itemId;
        Value = value;
        Price = price;
        LocalizedPrice = localizedPrice;
    }
}
