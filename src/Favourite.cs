/*
 * Holds a favourite team or league entry parsed from JSON, plus a combined key built from its type
 * and item ID.
 */
using SimpleJSON;

public class Favourite
{
    public const string TYPE_TEAM = "TEAM";
    public const string TYPE_LEAGUE = "LEAGUE";
    public int Id;
    public int PlayerId;
    public string ItemId;
    public string ItemType;
    public string FavItemId;

    public Favourite(JSONNode data)
    {
        Id = data["id"].AsInt;
        PlayerId = data["playerId"].AsInt;
        ItemId = data["itemId"];
        ItemType = data["itemType"];
        FavItemId = GetFavItemId(ItemType, ItemId);
    }

    /// <summary>
    /// Being static, it builds the same key without an instance; for example, "TEAM" and "42" give
    /// "TEAM_42".
    /// </summary>
    public static string GetFavItemId(string itemType, string itemId)
    {
        return itemType + "_" + itemId;
    }
}
