/*
 * Holds a player's account data read from JSON: id, name, coin balance, optional settings, and
 * bets and favourites indexed by key. The notification and tutorial queries return false when no
 * settings were loaded, so callers do not need to check Settings for null first.
 */
using System.Collections.Generic;
using SimpleJSON;

public class Player  
{
    public int Id;
    public string UserName;
    public double Coins;
    public PlayerSettings Settings;
    public Dictionary<string, Bet> Bets;
    public Dictionary<string, Favourite> Favourites;

    public Player(JSONNode player, JSONNode settings, JSONArray bets, JSONArray favs)
    {
        Id = player["id"].AsInt;
        UserName = player["userName"];
        Coins = player["pinchCoins"].AsDouble;
        CreateSettings(settings);

        Bets = new Dictionary<string, Bet>();
        if (bets != null)
        {
            foreach(JSONNode betData in bets)
            {
                Bet bet = new Bet(betData);
                // Keyed by match id; Dictionary.Add throws if two bets share a match id.
                Bets.Add(bet.MatchId, bet);
            }            
        }

		Favourites = new Dictionary<string, Favourite>();
        if (favs != null)
        {
            foreach (JSONNode itemData in favs)
            {
                Favourite fav = new Favourite(itemData);
                // Keyed by favourite item id; a duplicate id throws in the same way.
                Favourites.Add(fav.FavItemId, fav);
            }
        }
    }

    /// <summary>
    /// A null node leaves Settings null, which HasSettings reports; because the method is public,
    /// it can also replace the settings of an existing player.
    /// </summary>
    public void CreateSettings(JSONNode settings)
    {
        if (settings != null)
        {
            Settings = new PlayerSettings(settings);
        }
        else
        {
            Settings = null;
        }
    }

	public bool IsFavTeamNotificationEnabled()
    {
        return HasSettings() && Settings.TeamNotificationEnabled;
    }

    public bool IsFavLeagueNotificationEnabled()
    {
        return HasSettings() && Settings.LeagueNotificationEnabled;
    }

    public bool IsChallengeNotificationEnabled()
    {
        return HasSettings() && Settings.ChallengeNotificationEnabled;
    }

    public bool IsTutorialSeen()
    {
        return HasSettings() &&  Settings.TutorialSeen;
    }    

    public bool HasSettings()
    {
        return Settings != null;
    }
}
