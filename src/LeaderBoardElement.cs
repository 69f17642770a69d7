/*
 * Fills one leaderboard row with an entry's rank, player name and earnings, and marks rank 1 with
 * a special icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardElement : MonoBehaviour
{
    public Sprite TopRankIcon;

    public Image RankIcon;
    public Text Rank;
    public Text PlayerName;
    public Text Earned;

    public void UpdateUI(LeaderBoardEntry entry)
    {
        Rank.text = entry.Rank.ToString();

        if(entry.Rank==1)
        {
            RankIcon.overrideSprite = TopRankIcon;
        }
        else
        {
            // Clearing the override makes the Image fall back to its own sprite, so a row that no
            // longer shows rank 1 loses the top icon.
            RankIcon.overrideSprite = null;
        }

        PlayerName.text = entry.PlayerName;
        Earned.text = entry.Earned.ToString();
    }
}
