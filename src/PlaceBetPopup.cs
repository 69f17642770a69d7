/*
 * Lets the player place a new bet on a match or change an existing one, in response to
 * SHOW_PLACE_BET_POPUP. Show builds a three-entry odds list in fixed order: home, draw, away.
 * selectedOddIndex points into that list and drives the disabled button, the selection label and
 * the shown return. The odd buttons (SelectOdd) and the selection menu (SelectTeam) both end in
 * ApplySelectOdd. PlaceBet closes the popup and sends the stake and bet type to PlayerManager, as
 * a new bet when none was passed in, otherwise as an update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class PlaceBetPopup : BasePopup
{
    public RectTransform Container;
    public Image HomeTeamLogo;
    public Text HomeTeamName;
    public Image AwayTeamLogo;
    public Text AwayTeamName;
    public Button HomeButton;
    public Text HomeOdd;
    public GameObject HomeUpArrow;
    public GameObject HomeDownArrow;
    public Button DrawButton;
    public Text DrawOdd;
    public GameObject DrawUpArrow;
    public GameObject DrawDownArrow;
    public Button AwayButton;
    public Text AwayOdd;
    public GameObject AwayUpArrow;
    public GameObject AwayDownArrow;
    public Text SelectedMenuItem;
    public SetValueComponent SetBetPanel;
    public Text ReturnValue;
    public GameObject ReturnUpArrow;
    public GameObject ReturnDownArrow;

    private Match match;
    private Bet bet;
    private List<Odd> odds;
    /// <summary>
    /// Index into odds: 0 is home, 1 is draw, 2 is away.
    /// </summary>
    private int selectedOddIndex;
    /// <summary>
    /// The container's designed vertical anchors, captured in Awake before Hide moves the
    /// container. Show and hide animations use them to restore or offset the container.
    /// </summary>
    private float initalMinYAnchor;
    private float initalMaxYAnchor;

    private class Odd
    {
        public string Id;
        public string Name;
        public string Abbreviation;
        public double Value;
        public string Type;
        public Sprite Icon;

        public Odd (string id, string name, string abbreviation, double value, string type, Sprite icon)
        {
            Id = id;
            Name = name;
            Abbreviation = abbreviation;
            Value = value;
            Type = type;
            Icon = icon;
        }
    }

    private void Awake ()
    {
        // Must run before Hide, because Hide overwrites the anchors these values are read from.
        initalMinYAnchor = Container.anchorMin.y;
        initalMaxYAnchor = Container.anchorMax.y;
        Hide ();
        GlobalEventManager.AddListener<Match, Bet, int> (GlobalEvent.SHOW_PLACE_BET_POPUP, Show);
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<Match, Bet, int> (GlobalEvent.SHOW_PLACE_BET_POPUP, Show);
    }

    private void Show (Match match, Bet bet, int selectedOdd)
    {
        this.match = match;
        this.bet = bet;

        // Rebuilt on every Show, so the list order always matches the 0/1/2 indices used by
        // ApplySelectOdd and GetSelectedIndex.
        odds = new List<Odd> ();
        odds.Add (new Odd (match.HomeId, TeamUtils.GetTeamName(match.HomeId), match.HomeName, match.HomeOdd, Bet.BET_ON_HOME, TeamUtils.GetTeamLogo (match.HomeId)));
        odds.Add (new Odd ("Draw", "Draw", "Draw", match.DrawOdd, Bet.BET_ON_DRAW, null));
        odds.Add (new Odd (match.AwayId, TeamUtils.GetTeamName(match.AwayId), match.AwayName, match.AwayOdd, Bet.BET_ON_AWAY, TeamUtils.GetTeamLogo (match.AwayId)));

        if (bet == null)
        {
            HomeUpArrow.SetActive (false);
            HomeDownArrow.SetActive (false);
            DrawUpArrow.SetActive (false);
            DrawDownArrow.SetActive (false);
            AwayUpArrow.SetActive (false);
            AwayDownArrow.SetActive (false);
            double maxBetValue = PlayerManager.Instance.Player.Coins;
            // With less than one coin a new bet is refused. A message is broadcast and the popup
            // is never opened, although match and odds are already replaced.
            if (maxBetValue < 1)
            {
                GlobalEventManager.Broadcast<string> (GlobalEvent.SHOW_MESSAGE, "You don't have any coins to place a bet");
                return;
            }
            SetBetPanel.InitiateValue (GameConstants.DEFAULT_BET_VALUE, maxBetValue);
            ApplySelectOdd (selectedOdd);

        }
        else
        {
            // Arrows compare the odds saved with the existing bet against the match's current
            // odds. A lower saved odd means the odd went up.
            HomeDownArrow.SetActive (bet.HomeOdd > match.HomeOdd);
            HomeUpArrow.SetActive (bet.HomeOdd < match.HomeOdd);
            DrawDownArrow.SetActive (bet.DrawOdd > match.DrawOdd);
            DrawUpArrow.SetActive (bet.DrawOdd < match.DrawOdd);
            AwayDownArrow.SetActive (bet.AwayOdd > match.AwayOdd);
            AwayUpArrow.SetActive (bet.AwayOdd < match.AwayOdd);
            // The maximum counts the current stake as available. For example, 500 coins plus a 100
            // stake allows up to 600.
            SetBetPanel.InitiateValue (bet.BetValue, PlayerManager.Instance.Player.Coins + bet.BetValue);
            ApplySelectOdd (GetSelectedIndex (bet.SelectedOdd));
            // Set after ApplySelectOdd because its CalculateReturn hides both return arrows. Both
            // returns use the saved stake, so only the odd change moves them.
            double oldReturn = bet.GetOdd () * bet.BetValue;
            double newReturn = odds [selectedOddIndex].Value * bet.BetValue;
            ReturnUpArrow.SetActive (newReturn > oldReturn);
            ReturnDownArrow.SetActive (newReturn < oldReturn);
        }

        HomeOdd.text = NumberUtils.FormatOdd (this.match.HomeOdd);
        DrawOdd.text = NumberUtils.FormatOdd (this.match.DrawOdd);
        AwayOdd.text = NumberUtils.FormatOdd (this.match.AwayOdd);
        HomeTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (match.HomeId);
        AwayTeamLogo.overrideSprite = TeamUtils.GetTeamLogo (match.AwayId);
        HomeTeamName.text = this.match.HomeName;
        AwayTeamName.text = this.match.AwayName;
        ShowAnimated ();
    }

    /// <summary>
    /// Slides the container down from its parked position above the top edge to its captured
    /// anchors.
    /// </summary>
    protected override void ShowAnimated ()
    {
        base.ShowAnimated ();
        TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation (Container, new Vector2 (0, initalMinYAnchor),
            new Vector2 (1, initalMaxYAnchor), POPUP_ANIMATION_TIME));
    }

    public override void HideAnimated ()
    {
        base.HideAnimated ();
        // Parks the container just above the screen while keeping its height. For example, anchors
        // 0.3 to 0.7 become 1 to 1.4.
        TweenAnimator.Instance.AddAnimation (new AnchorsTweenAnimation (Container, new Vector2 (0, 1),
            new Vector2 (1, 1 + initalMaxYAnchor - initalMinYAnchor), POPUP_ANIMATION_TIME));
    }

    protected override void Hide ()
    {
        Container.anchorMin = new Vector2 (0, 1);
        Container.anchorMax = new Vector2 (1, 1 + initalMaxYAnchor - initalMinYAnchor);
        base.Hide ();
    }

    /// <summary>
    /// Home maps to 0 and away to 2. Anything else, including draw or an unknown value, maps to 1.
    /// </summary>
    private int GetSelectedIndex (string selectedOdd)
    {
        switch (selectedOdd)
        {
            case Bet.BET_ON_HOME:
                return 0;
            case Bet.BET_ON_AWAY:
                return 2;
            default:
                return 1;
        }
    }

    public void Cancel ()
    {
        Close ();
    }

    public void PlaceBet ()
    {
        // Closes before submitting. The stake is read from SetBetPanel, which Close does not reset
        // here.
        Close ();
        if (bet == null)
        {
            PlayerManager.Instance.PlaceBet (match, SetBetPanel.GetCurrentValue (), odds [selectedOddIndex].Type);
        }
        else
        {
            PlayerManager.Instance.UpdateBet (bet, SetBetPanel.GetCurrentValue (), odds [selectedOddIndex].Type);
        }
    }

    public void SelectTeam ()
    {
        // Menu items follow odds order, so the index returned to ApplySelectOdd lines up with the
        // list.
        List<MenuItemData> options = new List<MenuItemData> ();
        foreach (Odd option in odds)
        {
            options.Add (new MenuItemData (option.Name, option.Icon));
        }
        GlobalEventManager.Broadcast<List<MenuItemData>, int, System.Action<int>> (GlobalEvent.SHOW_SELECTION_MENU, options, selectedOddIndex, ApplySelectOdd);
    }

    /// <summary>
    /// selectedOdd must be 0 to 2, or the odds lookup throws. The selected odd's button is disabled
    /// and the other two are enabled.
    /// </summary>
    private void ApplySelectOdd (int selectedOdd)
    {
        selectedOddIndex = selectedOdd;
        SelectedMenuItem.text = odds [selectedOddIndex].Abbreviation;
        switch (selectedOddIndex)
        {
            case 0:
                HomeButton.interactable = false;
                DrawButton.interactable = true;
                AwayButton.interactable = true;
                break;
            case 2:
                HomeButton.interactable = true;
                DrawButton.interactable = true;
                AwayButton.interactable = false;
                break;
            default:
                HomeButton.interactable = true;
                DrawButton.interactable = false;
                AwayButton.interactable = true;
                break;
        }

        CalculateReturn (SetBetPanel.GetCurrentValue ());
    }

    public void SelectOdd (int selectedOdd)
    {
        GlobalEventManager.Broadcast (GlobalEvent.PLAY_CLICK_SOUND);
        ApplySelectOdd (selectedOdd);
    }

    /// <summary>
    /// Return is the selected odd times the stake. For example, odd 1.8 and stake 50 give 90. Both
    /// change arrows are hidden because they only describe the odds change shown on open.
    /// </summary>
    public void CalculateReturn (System.Double betValue)
    {
        ReturnUpArrow.SetActive (false);
        ReturnDownArrow.SetActive (false);
        ReturnValue.text = NumberUtils.FormatNumber (odds [selectedOddIndex].Value * betValue);
    }

    protected override GlobalEvent GetToggleSound ()
    {
        return GlobalEvent.PLAY_TOGGLE_POPUP_SLIDE_SOUND;
    }

}
