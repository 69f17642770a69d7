// Main-scene jobs J9-J20 (header coins, tabs, favourites, matches, cells, bets, search, match info, updates).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class MatchTests : GameTest
{
    /// <summary>
    /// Flags for reading and writing private instance fields by reflection below: a cell's match, a
    /// match's lastDate and the manager's latestMatchListUpdate.
    /// </summary>
    const BindingFlags Priv = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Takes the components that Commands.Active reports for type T and casts them. Indexes taken
    /// from this list therefore line up with the "Type#n" paths used in Do commands.
    /// </summary>
    static List<T> All<T>() where T : Component => Commands.Active(typeof(T)).Cast<T>().ToList();
    /// <summary>
    /// Gives the position in All&lt;T&gt;() of the first component that passes the filter, or -1
    /// from FindIndex when none does. Callers splice it into command paths such as "MatchCell#3".
    /// </summary>
    static int Idx<T>(Func<T, bool> f) where T : Component => All<T>().FindIndex(x => f(x));
    static bool Active(Component c) => c.gameObject.activeInHierarchy;
    static PlayerManager PM => PlayerManager.Instance;
    static MatchesManager MM => MatchesManager.Instance;

    // Picks a date in the Matches tab's strip (0 = today) and waits for the list.
    void Day(int offset)
    {
        // Finds the strip item whose Date equals today plus the offset and clicks its clickable
        // area; an offset of -7 picks the item a week back.
        Do("click DateItem#" + Idx<DateItem>(d => d.Date == DateTime.Today.AddDays(offset)) + ".ClickableArea");
        Run(2);
    }

    /// <summary>
    /// Matches a cell to a match by home and away display names. If two cells show the same
    /// pairing, the first one wins.
    /// </summary>
    static int CellOf(Match m) => Idx<MatchCell>(c => c.HomeTeamName.text == m.HomeName && c.AwayTeamName.text == m.AwayName);
    static MatchCell Cell(Match m) => All<MatchCell>()[CellOf(m)];
    /// <summary>
    /// Reads the cell's private "match" field, which gives the model behind the cell rather than
    /// its displayed text.
    /// </summary>
    static Match MatchOf(MatchCell c) => (Match)typeof(MatchCell).GetField("match", Priv).GetValue(c);
    /// <summary>
    /// Checks only the direct children of the transform. Children without a T are dropped, so
    /// non-cell rows between cells do not count.
    /// </summary>
    static IEnumerable<T> Kids<T>(Component p) where T : Component =>
        Enumerable.Range(0, p.transform.childCount).Select(i => p.transform.GetChild(i).GetComponent<T>()).Where(c => c != null);
    /// <summary>
    /// Returns the first match of the next-week list. Several tests bet on it so that a pending bet
    /// stays in the Bets list.
    /// </summary>
    static Match Upcoming => MM.GetNextWeekMatches()[0];

    [Fact]
    public void J9HeaderCoinsFollowCoinEvents()
    {
        Main();
        // A new player's starting balance is shown with a thousands separator.
        Assert.Contains("HeaderPanel/CoinsValue: 1,000", Screen);
        PM.Player.Coins = 1234;
        // PLAYER_COINS_CHANGED sets the label at once, so it is checked without running any time.
        GlobalEventManager.Broadcast(GlobalEvent.PLAYER_COINS_CHANGED);
        Assert.Equal("1,234", Coins);
        PM.Player.Coins = 2234;
        // INCREASE_PLAYER_COINS instead counts from the old value toward the new one over time.
        GlobalEventManager.Broadcast(GlobalEvent.INCREASE_PLAYER_COINS);
        Run(1.25);
        // Partway through the count, the shown value must lie between 1300 and 2200.
        // NumberStyles.Any with the invariant culture reads "1,500" as 1500, taking the comma as a
        // thousands separator.
        Assert.InRange(double.Parse(Coins, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture), 1300, 2200);
        Run(1.5);
        // After a further 1.5 the count has ended exactly on the new balance.
        Assert.Equal("2,234", Coins);
    }

    /// <summary>
    /// A tab counts as shown when its body object is active itself, whatever its parents are.
    /// </summary>
    static bool Shown(string tab) => All<TabButton>().First(t => t.Id == tab).body.gameObject.activeSelf;

    [Fact]
    public void J10TabsSwitchPagesAndCloseOpenOnes()
    {
        LaunchToMain();
        Do("tap TutorialManager SkipTutorial");
        // Skipping the tutorial leaves the favourites page up with exactly one daily challenge
        // popup over it.
        Assert.True(Shown("FAVS") && All<DailyChallengePopup>().Count == 1);
        foreach (var id in new[] { "MATCHES", "BETS", "SHOP" })
        {
            Tab(id);
            Assert.True(Shown(id));
            // Exactly one tab body may be active after each switch.
            Assert.Single(All<TabButton>(), t => t.body.gameObject.activeSelf);
        }
        // Switching tabs has closed the daily challenge popup.
        Assert.Empty(All<DailyChallengePopup>());
        // The GO_TO_MAIN_TAB event carries a tab id and switches tabs the way a tap would, hiding
        // the shop.
        GlobalEventManager.Broadcast(GlobalEvent.GO_TO_MAIN_TAB, "FAVS");
        Assert.True(Shown("FAVS") && !Shown("SHOP"));
        Do("tap FavsPage ManageFavourites");
        Assert.Single(All<ManageFavsPage>());
        Tab("FAVS");
        // Tapping the FAVS tab while it is already open still closes the manage page on top of it.
        Assert.Empty(All<ManageFavsPage>());
        Do("tap FavsPage ManageFavourites");
        Tab("MATCHES");
        Assert.Empty(All<ManageFavsPage>());

        var more = Find<MoreTabsButton>();
        Do("click MoreTabsButton");
        (bool, float, string) Panel() { Run(0.5); return (more.MoreTabsPanel.IsMoreTabsPanelOpened(), more.MoreTabsPanel.Group.alpha, more.OnLabel.text); }
        Assert.Equal((true, 1f, "LESS"), Panel());
        Do("click MoreTabsButton");
        Assert.Equal((false, 0f, "MORE"), Panel());
        Do("click MoreTabsButton");
        // Clicking elsewhere, here the header coins, while the panel is open closes it just as the
        // button does.
        Do("click HeaderPanel.CoinsValue");
        Assert.Equal((false, 0f, "MORE"), Panel());
        foreach (var id in new[] { "SETTINGS", "LEADERBOARD" })
        {
            Tab(id);
            Assert.True(Shown(id) && !Shown("MATCHES"));
            // Choosing a tab from the more panel leaves the panel closed afterwards.
            Assert.False(more.MoreTabsPanel.IsMoreTabsPanelOpened());
        }
    }

    void Pick(string title)
    {
        // Clicks the selectable area of the list item with this title, then runs 0.6 so the next
        // page can appear.
        Do("click SelectFavItem#" + Idx<SelectFavItem>(i => i.Title.text == title) + ".Selectable");
        Run(0.6);
    }

    /// <summary>
    /// Lists the favourites the server returns on login, each as type plus id; league 1 becomes
    /// "LEAGUE1". Sorting lets the comparisons ignore server order.
    /// </summary>
    string[] ServerFavs() => ServerLogin()["favourites"].AsArray().Select(f => (string)f["itemType"] + (string)f["itemId"]).OrderBy(x => x).ToArray();

    [Fact]
    public void J11FavsPageListsFavouriteMatchesAndRefreshes()
    {
        Main();
        // Checks that the three accordion sections come in this order. Each must list exactly the
        // favourite matches of its period, in the manager's order.
        void Check()
        {
            var acc = All<Accordion>();
            Assert.Equal(new[] { "Previous Matches", "Today's Matches", "Upcoming Matches" }, acc.Select(a => a.header.label.text));
            var lists = new[] { MM.GetPrevWeekMatches(), MM.GetTodayMatches(), MM.GetNextWeekMatches() };
            for (int i = 0; i < 3; i++)
                Assert.Equal(lists[i].Where(FavouritesManager.Instance.IsFavouriteMatch).Select(m => m.HomeName + m.AwayName),
                    Kids<MatchCell>(acc[i].content).Select(c => c.HomeTeamName.text + c.AwayTeamName.text));
        }
        Check();
        // A new player favours only league "1", so no other league's match may appear yet.
        Assert.DoesNotContain(All<MatchCell>(), c => MatchOf(c).LeagueId != "1");
        Do("tap FavsPage ManageFavourites");
        Assert.Single(All<ManageFavsPage>());
        Do("tap ManageFavsPage SelectLeague");
        Pick("Eastern Cup");
        Do("tap SelectFavPage AddLeagueFavourite");
        // Settle lets the add request finish before the page is checked again.
        Settle();
        Check();
        // Without a manual refresh, the page now includes league "3" matches.
        Assert.Contains(All<MatchCell>(), c => MatchOf(c).LeagueId == "3");
    }

    [Fact]
    public void J17ManageFavsAddsAndRemovesFavourites()
    {
        Main();
        Do("tap FavsPage ManageFavourites");
        var page = Find<ManageFavsPage>();
        Assert.Equal(new[] { "Northern League" }, All<FavouriteListItem>().Select(f => f.Title.text));
        // With a league favourite but no team, the teams empty view shows and the leagues empty
        // view does not.
        Assert.True(Active(page.TeamsEmptyView.transform) && !Active(page.LeaguesEmptyView.transform));
        Do("tap ManageFavsPage SelectTeam");
        // Picking a team starts from a league list.
        Assert.Equal("Choose a league", Find<SelectFavPage>().Title.text);
        Pick("Southern Premier");
        Do("tap SelectFavPage PickTeam");
        Run(0.6);
        Pick("Port Solana");
        Do("tap SelectFavPage AddTeamFavourite");
        Settle();
        Assert.Empty(All<SelectFavPage>());
        // A team favourite is titled with its short code, here "SOL", and comes after the league
        // entry.
        Assert.Equal(new[] { "Northern League", "SOL" }, All<FavouriteListItem>().Select(f => f.Title.text));
        Assert.False(Active(page.TeamsEmptyView.transform));
        // On the server, Port Solana is team 201.
        Assert.Equal(new[] { "LEAGUE1", "TEAM201" }, ServerFavs());

        // The list holds exactly two items, so the league is at the other index: if SOL is at 1,
        // the league is at 0.
        int sol = Idx<FavouriteListItem>(f => f.Title.text == "SOL"), league = 1 - sol;
        Do("click FavouriteListItem#" + sol + ".FavToggle");
        Assert.Equal("Are you sure you want to remove this team from your favourites?", Find<ConfirmationPopup>().Message.text);
        // Closing the confirmation must leave the favourite and its toggle on.
        Do("tap ConfirmationPopup Close");
        Settle();
        Assert.True(All<FavouriteListItem>()[sol].FavToggle.isOn);
        Do("click FavouriteListItem#" + sol + ".FavToggle");
        Do("tap ConfirmationPopup Confirm");
        Settle();
        Assert.False(All<FavouriteListItem>()[sol].FavToggle.isOn);
        Assert.Equal(new[] { "LEAGUE1" }, ServerFavs());
        // The league is now the only favourite. Removing it is refused with a message instead of a
        // confirmation, and its toggle is set back on.
        Do("click FavouriteListItem#" + league + ".FavToggle");
        Settle();
        Assert.Equal("You must have at least one favourite team or league", Message);
        Assert.True(All<FavouriteListItem>()[league].FavToggle.isOn);
        Assert.Equal(new[] { "LEAGUE1" }, ServerFavs());
    }

    static string[] Leagues() => All<Accordion>().Select(a => a.header.label.text).ToArray();
    /// <summary>
    /// The expected ids are every match of leagues 1, 2 and 3 on that day. Both sides are sorted,
    /// so section order does not matter.
    /// </summary>
    static void ShowsDay(DateTime day) =>
        Assert.Equal(new[] { "1", "2", "3" }.SelectMany(l => MM.GetLeagueMatches(l, day)).Select(m => m.Id).OrderBy(x => x), All<MatchCell>().Select(c => MatchOf(c).Id).OrderBy(x => x));

    [Fact]
    public void J12MatchesPageDateStripLeaguesAndStars()
    {
        Main();
        Tab("MATCHES");
        // Items whose month label has a red channel other than 0.52 are taken as enabled.
        var enabled = All<DateItem>().Where(d => d.MonthDate.color.r != 0.52f).Select(d => d.Date).ToList();
        // The enabled range is 22 days, from 7 days back to 14 days ahead.
        Assert.Equal(Enumerable.Range(-7, 22).Select(i => DateTime.Today.AddDays(i)), enabled);
        // On a new day (DATE_CHANGED) today's item shows yesterday in the plain color.
        var today = All<DateItem>().First(d => d.Date == DateTime.Today);
        var plain = All<DateItem>().First(d => d.Date == DateTime.Today.AddDays(1));
        Assert.NotEqual(plain.MonthDate.color, today.MonthDate.color);
        today.UpdateUI(DateTime.Today.AddDays(-1));
        Assert.Equal((plain.MonthDate.color, plain.Day.color), (today.MonthDate.color, today.Day.color));
        // Puts the item back to today so later steps see the usual strip.
        today.UpdateUI(DateTime.Today);
        Assert.Equal(new[] { "Northern League", "Southern Premier", "Eastern Cup" }, Leagues());
        // Only the favourite league's star is on.
        Assert.Equal(new[] { true, false, false }, All<Accordion>().Select(a => a.header.extraToggle.isOn));
        ShowsDay(DateTime.Today);
        Assert.NotEmpty(All<MatchCell>());
        Day(-7);
        ShowsDay(DateTime.Today.AddDays(-7));
        Assert.NotEmpty(All<MatchCell>());
        Day(14);
        ShowsDay(DateTime.Today.AddDays(14));
        // Picking day 15, past the enabled range, leaves the list on day 14.
        Day(15);
        ShowsDay(DateTime.Today.AddDays(14));

        // Starring the third section adds league 3 as a favourite on the server.
        Do("click Accordion#2.header.extraToggle");
        Settle();
        Assert.Equal(new[] { "LEAGUE1", "LEAGUE3" }, ServerFavs());
        Tab("FAVS");
        Tab("MATCHES");
        // After leaving the tab and coming back, favourite leagues are listed first, so Eastern
        // Cup moves ahead of Southern Premier.
        Assert.Equal(new[] { "Northern League", "Eastern Cup", "Southern Premier" }, Leagues());
        // Accordion#1 is now Eastern Cup. Unstarring it asks for confirmation first.
        Do("click Accordion#1.header.extraToggle");
        Assert.Equal("Are you sure you want to remove this league from your favourites?", Find<ConfirmationPopup>().Message.text);
        Do("tap ConfirmationPopup Confirm");
        Settle();
        Assert.False(All<Accordion>()[1].header.extraToggle.isOn);
        Assert.Equal(new[] { "LEAGUE1" }, ServerFavs());
        Do("tap MatchesPage Search");
        Assert.Single(All<SearchComponent>());
    }

    // Which panel of the cell's bet panel shows.
    static string BetState(MatchCell c)
    {
        var p = c.BetPanel;
        // Pairs each subpanel with the short name that the tests expect.
        var on = new (GameObject, string)[] { (p.PlaceNewBetPanel, "odds"), (p.BetStatusPanel, "bet"), (p.BetUnavailablePanel, "no odds"),
            (p.BettingClosedPanel, "closed"), (p.BetCollectedPanel, "collected"), (p.GameEndedPanel, "ended") }.Where(x => x.Item1.activeSelf).Select(x => x.Item2);
        // Joins every active name with commas, so an overlap shows as, for example, "bet,closed"
        // and fails the exact comparisons.
        return string.Join(",", on);
    }

    [Fact]
    public void J13MatchCellShowsMatchAndTogglesTeamFavourite()
    {
        Main();
        Tab("MATCHES");
        // Tomorrow and yesterday are picked in the strip; today is already shown when the tab
        // opens.
        foreach (var (day, label) in new[] { (0, "Today"), (1, "Tomorrow"), (-1, "Yesterday") })
        {
            if (day != 0) Day(day);
            Assert.NotEmpty(All<MatchCell>());
            foreach (var c in All<MatchCell>())
            {
                var m = MatchOf(c);
                var bet = PM.GetMatchBet(m.Id);
                // The day word is a quoted literal in the format string and hh is the 12-hour
                // hour, so the text reads like "Tomorrow 03:30".
                Assert.Equal(m.MatchDate.ToString("'" + label + "' hh:mm"), c.MatchDate.text);
                Assert.Equal(m.HomeName, c.HomeTeamName.text);
                Assert.Equal(m.MatchState == "LIVE", c.LiveIndicator.activeSelf);
                Assert.Equal(m.MatchState != "NON_STARTED", c.ScorePanel.activeSelf);
                Assert.Equal(m.MatchState == "NON_STARTED", c.VSText.activeSelf);
                if (m.MatchState != "NON_STARTED")
                    Assert.Equal((m.MatchState == "LIVE" ? m.HomeScore : m.HomeFTScore).ToString(), c.HomeTeamScore.text);
                // An existing bet takes precedence. Otherwise a non-started match shows odds, a
                // live one shows betting closed, and any other state shows game ended.
                Assert.Equal(bet != null ? "bet" : m.MatchState == "NON_STARTED" ? "odds" : m.MatchState == "LIVE" ? "closed" : "ended", BetState(c));
                if (bet == null && m.MatchState == "NON_STARTED") Assert.Equal(NumberUtils.FormatOdd(m.AwayOdd), c.BetPanel.AwayOdd.text);
                // On a finished match with a bet, the collect button shows only when the bet is
                // won.
                if (bet != null && m.MatchState == "FINISHED") Assert.Equal(bet.Status == "WON", c.BetPanel.CollectButton.gameObject.activeSelf);
            }
        }

        Day(0);
        // Picks a league 2 match, whose home team is not yet a favourite.
        int i = Idx<MatchCell>(c => MatchOf(c).LeagueId == "2");
        string team = MatchOf(All<MatchCell>()[i]).HomeId;
        Do("click MatchCell#" + i + ".HomeFavToggle");
        Settle();
        // Starring the home team adds it next to league 1.
        Assert.Equal(new[] { "LEAGUE1", "TEAM" + team }, ServerFavs());
        Do("click MatchCell#" + i + ".HomeFavToggle");
        Assert.Equal("Are you sure you want to remove this team from your favourites?", Find<ConfirmationPopup>().Message.text);
        Do("tap ConfirmationPopup Close");
        Settle();
        Assert.True(All<MatchCell>()[i].HomeFavToggle.isOn);
        // Removing league 1 through its star, and confirming, leaves the team as the only
        // favourite.
        Do("click Accordion#0.header.extraToggle");
        Do("tap ConfirmationPopup Confirm");
        Settle();
        Assert.Equal(new[] { "TEAM" + team }, ServerFavs());
        // Removing the last favourite is refused: the toggle stays on and the server keeps the
        // team.
        Do("click MatchCell#" + i + ".HomeFavToggle");
        Settle();
        Assert.Equal("You must have at least one favourite team or league", Message);
        Assert.True(All<MatchCell>()[i].HomeFavToggle.isOn);
        Assert.Equal(new[] { "TEAM" + team }, ServerFavs());
    }

    string Coins => Find<HeaderPanel>().CoinsValue.text;
    static string Fmt(double v) => NumberUtils.FormatNumber(v);
    /// <summary>
    /// Returns the server's first uncollected bet on this match. First throws when there is none,
    /// which fails the test.
    /// </summary>
    System.Text.Json.Nodes.JsonNode ServerBet(string matchId) => ServerLogin()["uncollectedBets"].AsArray().First(b => (string)b["matchId"] == matchId);

    [Fact]
    public void J14PlaceBetTakesStakeAndShowsBet()
    {
        Main();
        Tab("MATCHES");
        Day(1);
        // Takes the first cell of tomorrow, a match whose odds button opens the popup.
        var m = MatchOf(Find<MatchCell>());
        Do("click MatchCellBetPanel#0.HomeOdd");
        var pop = Find<PlaceBetPopup>();
        Assert.Equal((m.HomeName, m.AwayName, NumberUtils.FormatOdd(m.HomeOdd), NumberUtils.FormatOdd(m.AwayOdd)), (pop.HomeTeamName.text, pop.AwayTeamName.text, pop.HomeOdd.text, pop.AwayOdd.text));
        // The popup opens with a stake of 5 on the clicked side. The return is stake times odd,
        // formatted the way the game formats numbers.
        Assert.Equal(("5", m.HomeName, Fmt(5 * m.HomeOdd)), (pop.SetBetPanel.BetInputValue.text, pop.SelectedMenuItem.text, pop.ReturnValue.text));
        // The selected side's button is disabled so it cannot be picked again.
        Assert.False(pop.HomeButton.interactable);
        Do("click SetValueComponent.PlusButton");
        Do("click SetValueComponent.PlusButton");
        Do("click SetValueComponent.MinusButton");
        // Plus, plus, minus takes the stake from 5 to 7 and back to 6.
        Assert.Equal(("6", Fmt(6 * m.HomeOdd)), (pop.SetBetPanel.BetInputValue.text, pop.ReturnValue.text));
        Do("set SetValueComponent.BetInputValue.text 100");
        Assert.Equal(Fmt(100 * m.HomeOdd), pop.ReturnValue.text);
        Do("click PlaceBetPopup.DrawButton");
        Assert.Equal(("Draw", Fmt(100 * m.DrawOdd)), (pop.SelectedMenuItem.text, pop.ReturnValue.text));
        Assert.False(pop.DrawButton.interactable);
        Do("tap PlaceBetPopup PlaceBet");
        Settle();
        // The 100 stake comes off the 1,000 start, leaving 900.
        Assert.Equal("900", Coins);
        var cell = Cell(m);
        Assert.Equal(("bet", "100", Fmt(100 * m.DrawOdd)), (BetState(cell), cell.BetPanel.BetValue.text, cell.BetPanel.ReturnValue.text));
        Assert.True(cell.BetPanel.BetPlacedText.gameObject.activeSelf);
        var bet = ServerBet(m.Id);
        // The server stores the stake and the pick, the pick named in capitals.
        Assert.Equal((100.0, "DRAW"), ((double)bet["betValue"], (string)bet["selectedOdd"]));
        Assert.Equal(900, ServerCoins);
    }

    [Fact]
    public void J15ChangeBetShowsOddMovesAndUpdatesIt()
    {
        Main();
        Tab("MATCHES");
        Day(1);
        var m = MatchOf(Find<MatchCell>());
        // Places the bet through PlayerManager directly, skipping the popup.
        PM.PlaceBet(m, 100, "HOME");
        Settle();
        var bet = PM.GetMatchBet(m.Id);
        int id = bet.Id;
        // Moves the client odds after the bet: home up 0.5, draw down 0.5, away unchanged.
        m.HomeOdd = bet.HomeOdd + 0.5;
        m.DrawOdd = bet.DrawOdd - 0.5;
        Do("click MatchCellBetPanel#0.BetStatusPanel");
        var p = Find<PlaceBetPopup>();
        // Expects a home up arrow, a draw down arrow and no away arrow. Return goes up because the
        // home pick now has a higher odd.
        Assert.Equal(new[] { true, false, false, true, false, false, true, false },
            new[] { p.HomeUpArrow, p.HomeDownArrow, p.DrawUpArrow, p.DrawDownArrow, p.AwayUpArrow, p.AwayDownArrow, p.ReturnUpArrow, p.ReturnDownArrow }.Select(a => a.activeSelf));
        // Editing an existing bet starts from its stake and pick, with the return at the current
        // odd.
        Assert.Equal(("100", m.HomeName, Fmt(100 * m.HomeOdd)), (p.SetBetPanel.BetInputValue.text, p.SelectedMenuItem.text, p.ReturnValue.text));
        Do("set SetValueComponent.BetInputValue.text 250");
        Do("click PlaceBetPopup.AwayButton");
        Do("tap PlaceBetPopup PlaceBet");
        Settle();
        // Raising the stake from 100 to 250 takes the 150 difference, leaving 1000 − 250 = 750.
        Assert.Equal("750", Coins);
        bet = PM.GetMatchBet(m.Id);
        // The update keeps the same bet id rather than making a new bet.
        Assert.Equal((id, 250.0, "AWAY"), (bet.Id, bet.BetValue, bet.SelectedOdd));
        Assert.Equal("250", Cell(m).BetPanel.BetValue.text);
        var sb = ServerBet(m.Id);
        Assert.Equal((id, 250.0, "AWAY"), ((int)sb["id"], (double)sb["betValue"], (string)sb["selectedOdd"]));
        Assert.Equal(750, ServerCoins);
    }

    /// <summary>
    /// Returns the first won bet among the player's bets; a new player is expected to hold one.
    /// </summary>
    Bet Gift => PM.Player.Bets.Values.First(b => b.Status == "WON");

    [Fact]
    public void J16BetsPageCollectsWonBetThroughPopup()
    {
        Main();
        var up = Upcoming;
        PM.PlaceBet(up, 100, "HOME");
        Settle();
        var gift = Gift;
        Tab("BETS");
        // The won bet is listed before the pending one.
        Assert.Equal(new[] { gift.MatchId, up.Id }, All<MatchCell>().Select(c => MatchOf(c).Id));
        Assert.True(Find<BetsPage>().CollectAllButton.interactable);
        Assert.True(Find<MatchCell>().BetPanel.CollectButton.gameObject.activeSelf);
        Do("click MatchCellBetPanel#0.CollectButton");
        var pop = Find<CollectPopup>();
        // The reward is the stake times the odd of the pick.
        Assert.Equal(Fmt(gift.BetValue * gift.GetOdd()), pop.RewardValue.text);
        Assert.Equal(gift.HomeScore.ToString(), pop.HomeScore.text);
        Do("tap CollectPopup Collect");
        Settle();
        Run(3);
        // Expected balance is the 1,000 start minus the 100 staked plus the reward, rounded to two
        // places. With a stake of 50 at odd 2, that is 900 + 100 = 1000.
        double coins = Math.Round(900 + gift.BetValue * gift.GetOdd(), 2);
        Assert.Equal(Fmt(coins), Coins);
        // The output shows that the collect sound played.
        Assert.Contains("[sound] CollectCoins", Output);
        Assert.Empty(All<CollectPopup>());
        Assert.Equal(new[] { up.Id }, All<MatchCell>().Select(c => MatchOf(c).Id));
        Assert.False(Find<BetsPage>().CollectAllButton.interactable);
        Assert.Equal(coins, ServerCoins);
        Assert.Equal(new[] { up.Id }, ServerOpenBets());
        var boards = File.ReadAllText(Path.Combine(Data, "play_games_leaderboards.json"));
        // The wins leaderboard in the local file records one win for the tester.
        Assert.Contains("\"YOUR_WINS_LEADERBOARD_ID\":{\"tester\":{\"name\":\"Tester\",\"score\":1}}", boards);
        // Another leaderboard records the profit, reward minus stake, rounded and cast to a whole
        // number.
        Assert.Contains("\"score\":" + (long)Math.Round(gift.BetValue * gift.GetOdd() - gift.BetValue, 2), boards);
    }

    [Fact]
    public void J18SearchOpensTeamMatchesThatRefresh()
    {
        Main();
        Tab("MATCHES");
        Do("tap MatchesPage Search");
        // Sets the search text and returns the labels of the listed result items.
        string[] Found(string text)
        {
            Do("set SearchComponent.SearchField.text " + text);
            return All<SearchItem>().Select(i => i.Label.text).ToArray();
        }
        // Only word starts match, ignoring case. Harbor City contains an r but has no word
        // starting with r, so it is absent, while "Real" in Vista Real counts.
        Assert.Equal(new[] { "Riverside Rovers", "Redcliff Town", "Vista Real" }, Found("r"));
        Assert.Equal(new[] { "Harbor City" }, Found("HAR"));
        Assert.Empty(Found("xyz"));
        // The separator hides when there are no results.
        Assert.False(Find<SearchComponent>().Separator.activeSelf);
        // Spaces around the search text are ignored.
        Assert.Equal(new[] { "Port Solana" }, Found(" sol "));
        Do("tap SearchItem ApplaySreach");
        Run(1);
        Assert.Empty(All<SearchComponent>());
        var page = Find<SearshResultPage>();
        var cells = Kids<MatchCell>(page.ScrollView.content).ToList();
        // The result page lists team 201's matches in the manager's order.
        Assert.Equal(MM.GetTeamMatches("201").Select(m => m.Id), cells.Select(c => MatchOf(c).Id));
        var cell = cells.First(c => MatchOf(c).MatchState == "NON_STARTED");
        var m = MatchOf(cell);
        // Takes the index among all active cells, because command paths count every MatchCell, not
        // only this page's.
        int i = Idx<MatchCell>(c => c == cell);
        Do("click MatchCellBetPanel#" + i + ".DrawButton");
        // Places the bet with the popup's default stake, which the cell then shows as "5".
        Do("tap PlaceBetPopup PlaceBet");
        Settle();
        Assert.Equal(("bet", "5"), (BetState(cell), cell.BetPanel.BetValue.text));
        var next = cells.First(c => MatchOf(c).MatchState == "NON_STARTED" && c != cell);
        MatchOf(next).AwayOdd = 9.5;
        // UPDATED_MATCH with the match id refreshes that cell alone, and the odd shows with two
        // decimals.
        GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCH, MatchOf(next).Id);
        Assert.Equal("9.50", next.BetPanel.AwayOdd.text);
        // A rival searched while these results show: the page lists the rival's matches only.
        Do("tap MatchesPage Search");
        Found("vis");
        Do("tap SearchItem ApplaySreach");
        // Applying a second search reuses the open result page and replaces its list.
        Assert.Equal(MM.GetTeamMatches("203").Select(m => m.Id), Kids<MatchCell>(page.ScrollView.content).Select(c => MatchOf(c).Id));
        Do("tap SearshResultPage GoBack");
        Assert.Empty(All<SearshResultPage>());
    }

    [Fact]
    public void J19MatchInfoShowsScoresBetAndFormation()
    {
        Main();
        Tab("MATCHES");
        var gift = Gift;
        var m = MM.GetMatch(gift.MatchId);
        // Turns the match date into a day offset from today for the strip; a match two days ago
        // gives -2.
        Day((m.MatchDate.Date - DateTime.Today).Days);
        Do("click MatchCell#" + CellOf(m));
        var info = Find<MatchInfoPage>();
        Assert.Equal((TeamUtils.GetLeagueName(m.LeagueId), "Ended", m.HomeName, m.HomeScore.ToString(), m.AwayScore.ToString()),
            (info.LeagueName.text, info.MatchStatus.text, info.HomeTeamName.text, info.HomeScore.text, info.AwayScore.text));
        // The won bet's stake is 50.
        Assert.Equal(("50", Fmt(gift.BetValue * gift.GetOdd())), (info.BetValue.text, info.ReturnValue.text));
        // A finished match shows its score instead of VS, plus a bet panel because a bet exists.
        Assert.True(info.BetValuePanel.activeSelf && info.ScorePanel.activeSelf && !info.VSText.activeSelf);
        var f = Find<FormationPage>();
        // Returns the starters' last names, sorted, with substitutes left out.
        string[] Players(List<FormationEntry> l) => l.Where(e => e.PlayerPosition != "SUB").Select(e => FormationUtils.GetLastName(e.PlayerName)).OrderBy(x => x).ToArray();
        Assert.Equal("4-3-3", f.FormationType.text);
        Assert.Equal(m.HomeName, f.CircularViewComponent.Label.text);
        var home = All<FormationItem>().Select(x => x.Name.text).OrderBy(x => x).ToArray();
        Assert.Equal(Players(m.HomeFormation), home);
        var subs = All<SubstitutionalItem>();
        // There are eight substitute slots, of which five carry names.
        Assert.Equal(8, subs.Count);
        Assert.Equal(5, subs.Count(x => x.Name.text != ""));
        // Switches to the away lineup; the wait lets the circular view finish turning.
        Do("click FormationPage.RightButton");
        Run(1.5);
        Assert.Equal(m.AwayName, f.CircularViewComponent.Label.text);
        Assert.Equal(Players(m.AwayFormation), All<FormationItem>().Select(x => x.Name.text).OrderBy(x => x));
        Assert.NotEqual(home, Players(m.AwayFormation));
        Do("click FormationPage.Arrow");
        Run(1);
        // The arrow scrolls to the bottom (0) and, clicked again, back to the top (1).
        Assert.Equal(0f, f.ScrollView.verticalNormalizedPosition);
        Do("click FormationPage.Arrow");
        Run(1);
        Assert.Equal(1f, f.ScrollView.verticalNormalizedPosition);
        Do("tap MatchInfoPage GoBack");
        Assert.Empty(All<MatchInfoPage>());
    }

    /// <summary>
    /// Looks the field up on the object's runtime type, so the same helper works for a match and
    /// for the manager.
    /// </summary>
    static void SetPrivate(object o, string field, object value) => o.GetType().GetField(field, Priv).SetValue(o, value);

    [Fact]
    public void J20UpdaterRefreshesFinishedMatchAndItsBet()
    {
        Main();
        var gift = Gift;
        var m = MM.GetMatch(gift.MatchId);
        (m.MatchState, m.HomeFTScore, m.AwayFTScore, gift.Status) = ("LIVE", -1, -1, "PENDING");
        // A last fetch one minute ago makes the live match due for an update.
        SetPrivate(m, "lastDate", DateTime.Now.AddMinutes(-1));
        Tab("MATCHES");
        Day((m.MatchDate.Date - DateTime.Today).Days);
        var cell = Cell(m);
        Assert.True(cell.LiveIndicator.activeSelf);
        // Running 16 gives the update loop time to fetch and apply the match, and the already
        // shown cell follows without being reopened.
        Run(16);
        Settle();
        Assert.Equal(("FINISHED", "WON"), (m.MatchState, gift.Status));
        Assert.False(cell.LiveIndicator.activeSelf);
        Assert.True(cell.BetPanel.CollectButton.gameObject.activeSelf);
    }

    // ---- Rules the jobs rest on ----

    static string Inv(FormattableString f) => FormattableString.Invariant(f);

    [Fact]
    public void BetOddAndRiskForEachPick()
    {
        // Builds a bet for each pick with the given odds and returns its odd and risk label,
        // formatted invariantly.
        string[] Risks(double h, double d, double a) => new[] { "HOME", "DRAW", "AWAY" }.Select(o =>
        {
            var b = new Bet(SimpleJSON.JSON.Parse(Inv($"{{\"matchId\":\"1$101$102\",\"homeOdd\":{h},\"drawOdd\":{d},\"awayOdd\":{a},\"selectedOdd\":\"{o}\"}}")));
            return Inv($"{b.GetOdd()} {b.GetOddRisk()}");
        }).ToArray();
        Assert.Equal(new[] { "1.5 Safe", "3.2 Middle", "5 Risky" }, Risks(1.5, 3.2, 5));
        // The risk label depends on the other two odds. Here 3 is Risky because it is the highest,
        // while 3.2 above is only Middle because 5 is higher. The two equal 2s are both Middle.
        Assert.Equal(new[] { "2 Middle", "3 Risky", "2 Middle" }, Risks(2, 3, 2));
    }

    /// <summary>
    /// Builds match JSON with the start written as UTC fields, so a local time passed in comes back
    /// after conversion. The extra text is spliced in before the closing brace, so it must begin
    /// with a comma.
    /// </summary>
    static string MatchJson(string status, DateTime start, int ft = -1, string extra = "")
    {
        var u = start.ToUniversalTime();
        return "{\"id\":\"1$101$102\",\"leagueId\":\"1\",\"status\":\"" + status + "\",\"homeId\":\"101\",\"awayId\":\"102\",\"homeName\":\"Harbor City\",\"awayName\":\"Riverside Rovers\"," +
            $"\"homeFTScore\":{ft},\"awayFTScore\":{ft},\"homeOdd\":2,\"drawOdd\":3,\"awayOdd\":4,\"startingDate\":{{\"year\":{u.Year},\"monthValue\":{u.Month},\"dayOfMonth\":{u.Day},\"hour\":{u.Hour},\"minute\":{u.Minute}}}" + extra + "}";
    }
    static Match NewMatch(string status, DateTime start, int ft = -1, string extra = "") => new Match(SimpleJSON.JSON.Parse(MatchJson(status, start, ft, extra)));

    [Fact]
    public void ShouldUpdateMatchFollowsLiveLineupAndOddTimeouts()
    {
        // Makes a match that starts startMin minutes from now (negative means the past). It marks
        // the match as last fetched seenMin minutes ago and asks whether it is due.
        bool Due(string status, double startMin, double seenMin, int ft = -1)
        {
            var m = NewMatch(status, DateTime.Now.AddMinutes(startMin), ft);
            SetPrivate(m, "lastDate", DateTime.Now.AddMinutes(-seenMin));
            return m.ShouldUpdateMatch();
        }
        // A live match seen 5 seconds ago is not due; one seen 11 seconds ago is.
        Assert.False(Due("LIVE", -60, 5 / 60.0));
        Assert.True(Due("LIVE", -60, 11 / 60.0));
        // A non-started match whose start time has passed is due as a live one would be. So is a
        // finished match whose full-time scores are still -1.
        Assert.True(Due("NON_STARTED", -20, 11 / 60.0));
        Assert.True(Due("FINISHED", -200, 11 / 60.0));
        // A finished match with scores is not due even a day later.
        Assert.False(Due("FINISHED", -200, 24 * 60, 2));
        // Ten minutes before kick-off, 6 minutes since the last fetch makes the match due; twenty
        // minutes before, it does not.
        Assert.True(Due("NON_STARTED", 10, 6));
        Assert.False(Due("NON_STARTED", 20, 6));
        // Five hours ahead, 30 minutes is not due and 40 minutes is.
        Assert.False(Due("NON_STARTED", 5 * 60, 30));
        Assert.True(Due("NON_STARTED", 5 * 60, 40));
        Assert.False(Due("NON_STARTED", 36 * 60, 60));
        // Ten days ahead, even two days since the last fetch is not due.
        Assert.False(Due("NON_STARTED", 10 * 24 * 60, 2 * 24 * 60));
        // A match 1.5 days ahead uses the 70-minute odds timeout, 3.5 days ahead the 730-minute one.
        Assert.True(Due("NON_STARTED", 36 * 60, 80));
        Assert.True(Due("NON_STARTED", 84 * 60, 13 * 60));
    }

    [Fact]
    public void UpdateLoopPicksDayChangeFullOrSingleFetch()
    {
        Launch("tester:Tester", 1);
        int days = 0, fulls = 0, calls = 0;
        var singles = new List<string>();
        // Counters track date changes, full list updates and callback calls, while single-match
        // updates record their ids.
        GlobalEventManager.AddListener(GlobalEvent.DATE_CHANGED, () => days++);
        GlobalEventManager.AddListener(GlobalEvent.UPDATED_MATCHES, () => fulls++);
        GlobalEventManager.AddListener<string>(GlobalEvent.UPDATED_MATCH, singles.Add);
        var live = MM.GetTodayMatches().First(m => m.MatchState == "LIVE");
        var later = Upcoming;
        double odd = later.HomeOdd;
        // Only the live match is made due. The upcoming odd is set to 99 locally to reveal whether
        // a full fetch overwrote it.
        SetPrivate(live, "lastDate", DateTime.Now.AddMinutes(-1));
        later.HomeOdd = 99;
        MM.UpdateLoop(() => calls++);
        Settle();
        // A normal pass fetches only the due live match: no full update, no callback, and the
        // local 99 stays.
        Assert.Equal((0, 0, 0, 99.0), (days, fulls, calls, later.HomeOdd));
        Assert.Equal(new[] { live.Id }, singles);
        // The third argument forces a full fetch, which restores the server odd and calls the
        // callback.
        MM.UpdateLoop(() => calls++, null, true);
        Settle();
        Assert.Equal((0, 1, 1, odd), (days, fulls, calls, later.HomeOdd));
        // A last full update dated yesterday makes the loop see a new day. DATE_CHANGED fires, a
        // full fetch follows, and the stamp moves to today.
        SetPrivate(MM, "latestMatchListUpdate", DateTime.Now.AddDays(-1));
        later.HomeOdd = 99;
        MM.UpdateLoop(() => calls++);
        Settle();
        Assert.Equal((1, 2, 2, odd), (days, fulls, calls, later.HomeOdd));
        Assert.Equal(DateTime.Today, ((DateTime)typeof(MatchesManager).GetField("latestMatchListUpdate", Priv).GetValue(MM)).Date);
    }

    /// <summary>
    /// The listener stays registered, so the list keeps collecting every message shown for the rest
    /// of the test.
    /// </summary>
    List<string> Messages()
    {
        var l = new List<string>();
        GlobalEventManager.AddListener<string>(GlobalEvent.SHOW_MESSAGE, l.Add);
        return l;
    }

    // Sends nothing: no request is in flight right after the call.
    static void Refused(Action a) { a(); Assert.Equal(0, EngineHost.PendingRequests); }

    [Fact]
    public void PlaceAndUpdateBetCheckStakeAndMatchState()
    {
        Main();
        var msgs = Messages();
        var up = MM.GetNextWeekMatches();
        var live = MM.GetTodayMatches().First(m => m.MatchState == "LIVE");
        var done = MM.GetPrevWeekMatches()[0];
        // Stakes of 0 and of more than the 1,000 balance are both refused with the coins message,
        // hence the Distinct below.
        foreach (var v in new[] { 0, 1000.5 }) Refused(() => PM.PlaceBet(up[0], v, "HOME"));
        Refused(() => PM.PlaceBet(done, 10, "HOME"));
        Refused(() => PM.PlaceBet(live, 10, "HOME"));
        Assert.Equal(new[] { "You don't have enough coins to place this bet", "Cannot place a bet on a finished match", "Cannot place a bet on a live match" }, msgs.Distinct());
        // This copy of the live match looks non-started with a future start, so it passes the
        // local checks and the server refuses it instead.
        var stale = new Match(SimpleJSON.JSON.Parse("{\"id\":\"" + live.Id + "\",\"status\":\"NON_STARTED\",\"startingDate\":{\"year\":2030,\"monthValue\":1,\"dayOfMonth\":1,\"hour\":0,\"minute\":0}}"));
        PM.PlaceBet(stale, 10, "HOME");
        Settle();
        Assert.Equal("Cannot place bet, match already started", msgs.Last());
        PM.Player.Coins = 5000; // the server holds 1,000: it refuses the stake
        PM.PlaceBet(up[3], 2000, "HOME");
        Settle();
        Assert.Equal("An error occurred, please try again later", msgs.Last());
        PM.Player.Coins = 1000;

        // Staking 400 leaves 600. An update may use those coins plus the 400 already staked, so
        // 1000 is allowed and 1001 is not.
        PM.PlaceBet(up[0], 400, "HOME");
        Settle();
        var bet = PM.GetMatchBet(up[0].Id);
        msgs.Clear();
        Refused(() => PM.UpdateBet(bet, 1001, "HOME"));
        Refused(() => PM.UpdateBet(bet, 0, "HOME"));
        Assert.Equal(2, msgs.Count(x => x == "You don't have enough coins to place this bet"));
        // Raising the stake to the full 1000 leaves 0 coins.
        PM.UpdateBet(bet, 1000, "DRAW");
        Settle();
        Assert.Equal((0.0, 1000.0, "DRAW"), (PM.Player.Coins, bet.BetValue, bet.SelectedOdd));
        // Lowering the stake to 700 returns 300, which the next 300 bet spends, leaving 0 on both
        // client and server.
        PM.UpdateBet(bet, 700, "DRAW");
        Settle();
        PM.PlaceBet(up[1], 300, "AWAY");
        Settle();
        Assert.Equal(0, PM.Player.Coins);
        Assert.Equal(0, ServerCoins);
        // Opening the place-bet popup with no coins shows a message instead.
        GlobalEventManager.Broadcast<Match, Bet, int>(GlobalEvent.SHOW_PLACE_BET_POPUP, up[2], null, 0);
        Assert.Equal("You don't have any coins to place a bet", msgs.Last());
    }

    [Fact]
    public void PlayerBetsFilterSortAndCollectOnlySettled()
    {
        // Describes five bets as tuples of id, status, matchDate and collected. Match ids follow
        // the bet id, so bet 1 gets "1$101$201".
        var bets = new[] { (1, "WON", 3000, false), (2, "LOST", 1000, false), (3, "PENDING", 2000, false), (4, "CANCELED", 500, false), (5, "WON", 100, true) }
            .Select(b => Inv($"{{\"id\":{b.Item1},\"matchId\":\"1$10{b.Item1}$20{b.Item1}\",\"status\":\"{b.Item2}\",\"collected\":{(b.Item4 ? "true" : "false")},\"matchDate\":{b.Item3}}}"));
        PM.CreatePlayer(SimpleJSON.JSON.Parse("{\"id\":1,\"pinchCoins\":10}"), null, SimpleJSON.JSON.Parse("[" + string.Join(",", bets) + "]").AsArray, null);
        // The listed bets leave out the canceled and the collected ones and run by matchDate.
        // Dates 1000, 2000 and 3000 give the order 2, 3, 1.
        Assert.Equal(new[] { 2, 3, 1 }, PM.GetPlayerBets().Select(b => b.Id));
        // Collectable means settled (won or lost) and not yet collected, in the same order.
        Assert.Equal(new[] { 2, 1 }, PM.GetPlayerCollectableBets().Select(b => b.Id));
        bool called = false;
        var pending = PM.Player.Bets.Values.Where(b => b.Id == 3 || b.Id == 5).ToList();
        // A pending bet and a collected bet give nothing to collect, so no request goes out and
        // the callback never runs.
        Refused(() => PM.CollectBets(pending, _ => called = true));
        Assert.False(called);
    }

    // The new player's won bet and a pending one, on the Bets tab.
    Bet BetsTab()
    {
        Main();
        PM.PlaceBet(Upcoming, 100, "HOME");
        Settle();
        Tab("BETS");
        return Gift;
    }

    /// <summary>
    /// Returns the match ids of the bets the server still holds as uncollected.
    /// </summary>
    string[] ServerOpenBets() => ServerLogin()["uncollectedBets"].AsArray().Select(b => (string)b["matchId"]).ToArray();

    [Fact]
    public void CollectPopupSwitchedOffCollectsDirectlyWithCoins()
    {
        var gift = BetsTab();
        Do("click MatchCellBetPanel#0.CollectButton");
        // The toggle starts off.
        Assert.False(Find<CollectPopup>().ShowPopupToggle.isOn);
        Do("click CollectPopup.ShowPopupToggle");
        // Switching it on stores 0 under this PlayerPrefs key; the 1 passed in is only the
        // fallback when the key is unset.
        Assert.Equal(0, PlayerPrefs.GetInt("me.quaridex.fvb.popup_status", 1));
        Do("tap CollectPopup Close");
        Run(0.5);
        // With the popup switched off, the collect button collects directly and opens no popup.
        Do("click MatchCellBetPanel#0.CollectButton");
        Assert.Empty(All<CollectPopup>());
        Settle();
        Run(3);
        Assert.Contains("[sound] CollectCoins", Output);
        Assert.Equal(Fmt(Math.Round(900 + gift.BetValue * gift.GetOdd(), 2)), Coins);
        Assert.Equal(new[] { Upcoming.Id }, ServerOpenBets());
    }

    [Fact]
    public void CollectAllTakesSettledBetsOnly()
    {
        var gift = BetsTab();
        // The won bet makes collect-all available.
        Assert.True(Find<BetsPage>().CollectAllButton.interactable);
        Do("click BetsPage.CollectAllButton");
        Settle();
        Run(3);
        Assert.Contains("[sound] CollectCoins", Output);
        Assert.Equal(new[] { Upcoming.Id }, All<MatchCell>().Select(c => MatchOf(c).Id));
        Assert.False(Find<BetsPage>().CollectAllButton.interactable);
        // With nothing left to collect, tapping collect-all sends no request.
        Refused(() => Do("tap BetsPage CollectAll"));
        Assert.Equal(new[] { Upcoming.Id }, ServerOpenBets());
        Assert.Equal(Math.Round(900 + gift.BetValue * gift.GetOdd(), 2), ServerCoins);
    }

    [Fact]
    public void LostBetIsDismissed()
    {
        var gift = BetsTab();
        gift.Status = "LOST"; // the server settles by real match time, so a lost bet is made on the client
        GlobalEventManager.Broadcast(GlobalEvent.PLAYER_BETS_UPDATED);
        var p = Find<MatchCell>().BetPanel;
        // A lost bet shows dismiss instead of collect, labelled "Lost" with its 50 stake as the
        // value.
        Assert.True(p.DismissButton.gameObject.activeSelf && !p.CollectButton.gameObject.activeSelf);
        Assert.Equal(("Lost", "50"), (p.ReturnLabel.text, p.ReturnValue.text));
        // Collect-all also counts the lost bet as something to clear.
        Assert.True(Find<BetsPage>().CollectAllButton.interactable);
        Do("click MatchCellBetPanel#0.DismissButton");
        Settle();
        Run(2);
        // Dismissing plays no coin sound, yet it removes the bet from the list and from the
        // server's open bets.
        Assert.DoesNotContain("[sound] CollectCoins", Output);
        Assert.Equal(new[] { Upcoming.Id }, All<MatchCell>().Select(c => MatchOf(c).Id));
        Assert.Equal(new[] { Upcoming.Id }, ServerOpenBets());
    }

    [Fact]
    public void FavouritesRefuseDuplicateMissingAndLast()
    {
        // Creates a player whose favourites are league 1 and team 101, with no bets.
        PM.CreatePlayer(SimpleJSON.JSON.Parse("{\"id\":1}"), null, null,
            SimpleJSON.JSON.Parse("[{\"id\":7,\"itemId\":\"1\",\"itemType\":\"LEAGUE\"},{\"id\":8,\"itemId\":\"101\",\"itemType\":\"TEAM\"}]").AsArray);
        var msgs = Messages();
        int fails = 0;
        var fm = FavouritesManager.Instance;
        // Duplicate adds, and removing a league that is not a favourite, are refused locally; each
        // calls the fail callback and shows a message.
        Refused(() => fm.AddFavourite("1", "LEAGUE", _ => { }, () => fails++));
        Refused(() => fm.AddFavourite("101", "TEAM", _ => { }, () => fails++));
        Refused(() => fm.RemoveFavourite("2", "LEAGUE", () => { }, () => fails++));
        string asked = null;
        // Answers every confirmation with its "no" action. Declining also ends in the fail
        // callback and is the fourth of the five fails.
        GlobalEventManager.AddListener<string, Action, Action>(GlobalEvent.SHOW_CONFIRMATION_POPUP, (m, yes, no) => { asked = m; no(); });
        Refused(() => fm.RemoveFavourite("101", "TEAM", () => { }, () => fails++));
        Assert.Equal("Are you sure you want to remove this team from your favourites?", asked);
        // Removing the team entry by its key leaves league 1 as the only favourite, so removing
        // league 1 is refused.
        PM.Player.Favourites.Remove("TEAM_101");
        Refused(() => fm.RemoveFavourite("1", "LEAGUE", () => { }, () => fails++));
        // There are five fails but only four messages, because the declined confirmation shows
        // none.
        Assert.Equal(5, fails);
        Assert.Equal(new[] { "This league is already in your favourites", "This team is already in your favourites",
            "Team/League is not in your favourites", "You must have at least one favourite team or league" }, msgs);
    }

    /// <summary>
    /// Each space-separated spot is "x,y" or "x,y,position", such as "0,0,Keeper". Players are
    /// named "Ann P" plus their index and numbered from 1, and one substitute is appended.
    /// </summary>
    static string Lineup(string spots) => "[" + string.Join(",", spots.Split(' ').Select((s, i) =>
    {
        var p = s.Split(',');
        return $"{{\"playerName\":\"Ann P{i}\",\"playerPosition\":\"{(p.Length > 2 ? p[2] : "")}\",\"shirtNumber\":{i + 1},\"posX\":{p[0]},\"posY\":{p[1]}}}";
    })) + ",{\"playerName\":\"Sub One\",\"playerPosition\":\"SUB\",\"shirtNumber\":12}]";

    [Fact]
    public void FormationPageFixesPositionsAndNamesFormation()
    {
        Main();
        var f = new List<FormationPage>();
        string Show(string spots)
        {
            var m = NewMatch("LIVE", DateTime.Now, -1, ",\"homeFormation\":" + Lineup(spots) + ",\"awayFormation\":" + Lineup(spots));
            if (f.Count == 0) { GlobalEventManager.Broadcast<Match, Bet>(GlobalEvent.SHOW_MATCH_INFO_PAGE, m, null); f.Add(Find<FormationPage>()); }
            else { MatchInfoPage.MatchInfo = m; Do("tap FormationPage OnShow"); }
            var items = All<FormationItem>();
            // Whatever the input, no two drawn players may share a position.
            Assert.Equal(items.Count, items.Select(x => x.transform.localPosition).Distinct().Count());
            // Returns "no data" when the page shows that view; otherwise it returns the formation
            // name and the player count.
            return f[0].NoDataAvailable.activeSelf ? "no data" : f[0].FormationType.text + " " + items.Count;
        }
        // Places four defenders in column 2 at rows 1, 2, 4 and 5; the trailing space lets the
        // next spot follow.
        const string D = "2,1 2,2 2,4 2,5 ";
        // Two players at 2,2 and no defender on row 3 still give a 4-4-2 with distinct positions.
        Assert.Equal("4-4-2 11", Show("1,3 2,1 2,2 2,2 2,5 3,2 3,3 3,4 3,5 5,2 5,4"));
        // The keeper and the CM, both sent at 0,0, are moved by their roles: the keeper to 1,3 and
        // the CM to 3,3.
        Assert.Equal("4-3-3 11", Show("0,0,Keeper " + D + "3,2 0,0,CM 3,4 5,1 5,3 5,5"));
        var cm = MatchInfoPage.MatchInfo.HomeFormation.First(e => e.PlayerPosition == "CM");
        Assert.Equal((3, 3), (cm.PosX, cm.PosY));
        Assert.Equal((1, 3), (MatchInfoPage.MatchInfo.HomeFormation[0].PosX, MatchInfoPage.MatchInfo.HomeFormation[0].PosY));
        // The lone forward at 5,1 is moved to 5,3, the middle of the front line.
        Assert.Equal("4-5-1 11", Show("1,3 " + D + "3,2 3,4 4,1 4,3 4,5 5,1"));
        Assert.Equal((5, 3), (MatchInfoPage.MatchInfo.HomeFormation[10].PosX, MatchInfoPage.MatchInfo.HomeFormation[10].PosY));
        // With two role-less players at 0,0 and one at 9,9, the page shows no data.
        Assert.Equal("no data", Show("1,3 " + D + "3,2 3,3 3,4 0,0 0,0 9,9"));
        // Two forwards side by side on the left, and lineups of twelve or thirteen starters.
        Assert.Equal("4-4-2 11", Show("1,3 " + D + "3,2 3,3 3,4 3,5 5,1 5,2"));
        string twelve = null;
        // The twelve-starter case runs on a pool thread with a 10-second limit, so a hang fails
        // the test instead of stopping the run.
        Assert.True(Task.Run(() => twelve = Show("1,3 " + D + "3,2 3,3 3,4 3,5 4,3 5,1 5,5")).Wait(10000), "twelve starters hang");
        Assert.Equal("4-5-2 11", twelve);
        // Thirteen starters, three of them at 3,3, also come out as 4-5-2 with 11 drawn.
        Assert.Equal("4-5-2 11", Show("1,3 " + D + "3,2 3,3 3,3 3,3 3,4 4,3 5,2 5,4"));
    }

    /// <summary>
    /// Player names end in the minute, so rows show a last name such as "Lee10".
    /// </summary>
    static string Ev(string type, int min, int extra = 0, bool home = true) =>
        $"{{\"type\":\"{type}\",\"minute\":{min},\"extraMinute\":{extra},\"player\":\"Ann Lee{min}\",\"homeEvent\":{(home ? "true" : "false")}}}";

    [Fact]
    public void LiveStreamRowsAndNewEvents()
    {
        Main();
        string evs = Ev("GOAL", 10) + "," + Ev("HALF_TIME_STARTED", 45, 2) + "," + Ev("YELLOW_CARD", 45, 3, false) + "," + Ev("FIRST_EXTRA_TIME", 90) + "," + Ev("OWN_GOAL", 95) + "," + Ev("SECOND_EXTRA_TIME", 105);
        var m = NewMatch("LIVE", DateTime.Now.AddMinutes(-100), -1, ",\"matchEvents\":[" + evs + "]");
        GlobalEventManager.Broadcast<Match, Bet>(GlobalEvent.SHOW_MATCH_INFO_PAGE, m, null);
        Tab("LIVESTREAM");
        var page = Find<LiveStreamPage>();
        string Rows() => string.Join("|", Kids<Component>(page.ScrollView.content).Select(c =>
            c.GetComponent<MatchEventItem>() is MatchEventItem e ? e.Label.text : c.GetComponent<LiveStreamEventItem>() is LiveStreamEventItem l ? l.EventTime.text + " " + l.EventType.text + " " + l.PlayerName.text : "?"));
        // Period events become plain label rows; the others show time, type and player. Extra
        // minutes read "45 +3'", and a yellow card is worded as a foul.
        Assert.Equal("10' Goal By: Lee10|Half Time|45 +3' Foul By: Lee45|First ET|95' Own Goal By: Lee95|Second ET", Rows());
        Assert.False(page.FullTimeLabel.activeSelf);
        // The same match gets a substitution and FULL_TIME added. FULL_TIME adds no row but turns
        // on the full-time label.
        m.UpdateMatchData(SimpleJSON.JSON.Parse(MatchJson("LIVE", m.MatchDate, -1, ",\"matchEvents\":[" + evs + "," + Ev("SUBSTITUTION", 110, 0, false) + "," + Ev("FULL_TIME", 120) + "]")));
        GlobalEventManager.Broadcast(GlobalEvent.UPDATED_MATCH, m.Id);
        Assert.Equal("10' Goal By: Lee10|Half Time|45 +3' Foul By: Lee45|First ET|95' Own Goal By: Lee95|Second ET|110' Substitution: Lee110", Rows());
        Assert.True(page.FullTimeLabel.activeSelf);
    }

    [Fact]
    public void StakeFieldClampsToOneAndBalance()
    {
        Main();
        PM.Player.Coins = 20.7;
        // Opens the popup for the next-week match with no existing bet.
        GlobalEventManager.Broadcast<Match, Bet, int>(GlobalEvent.SHOW_PLACE_BET_POPUP, Upcoming, null, 0);
        var v = Find<SetValueComponent>();
        // Shows the stake text followed by " -" and " +" for whichever buttons are enabled.
        string State() => v.BetInputValue.text + (v.MinusButton.interactable ? " -" : "") + (v.PlusButton.interactable ? " +" : "");
        string Type(string text) { Do("set SetValueComponent.BetInputValue.text " + text); return State(); }
        string Click(string b) { Do("click SetValueComponent." + b); return State(); }
        // With a balance of 20.7, the stake starts at 5 with both buttons enabled.
        Assert.Equal("5 - +", State());
        // Typing 0 clamps to 1 and disables minus. Minus at 1 stays at 1, and plus gives 2.
        Assert.Equal(new[] { "1 +", "1 +", "2 - +" }, new[] { Type("0"), Click("MinusButton"), Click("PlusButton") });
        // Typing 500 clamps to 20, the whole part of 20.7, and disables plus.
        Assert.Equal(new[] { "20 -", "20 -", "19 - +", "20 -" }, new[] { Type("500"), Click("PlusButton"), Click("MinusButton"), Type("20") });
        // Non-numeric text falls back to 1, and spaces around a number are trimmed.
        Assert.Equal(new[] { "1 +", "7 - +" }, new[] { Type("abc"), Type(" 7 ") });
        // The return follows the typed stake: 7 times the home odd.
        Assert.Equal(Fmt(7 * Upcoming.HomeOdd), Find<PlaceBetPopup>().ReturnValue.text);
    }
}
