/*
 * End-to-end tests that play the game through the GameTest harness. Each test starts a fresh
 * player against the in-process server and sends text commands through Do. It advances frames with
 * Run or Settle and checks the rendered Screen text, the captured Log, PlayerPrefs and a fresh
 * server login. The challenge tests share ChallengeKey, the PlayerPrefs slot that holds the cached
 * challenge JSON, and the push tests build their notifications through Push. Within a test the
 * order of steps matters: a popup can only be clicked after Settle has let its requests finish,
 * and coin totals are read only after the header has had enough frames to show them.
 */
using UnityEngine;
using Xunit;

public class FeatureTests : GameTest
{
    /// <summary>
    /// Id of the tab that the main panel's tab group has active, used to check where a notification
    /// click led.
    /// </summary>
    string ActiveTab => Find<MainTabPanel>().tabGroup.ActiveTab().Id;

    /// <summary>
    /// Sends a push whose userdata always carries notType, plus one extra string field when key is
    /// given. For example, Push("BET_WON", "match", "42") sends {"title":"Note
    /// BET_WON","userdata":{"notType":"BET_WON","match":"42"}}. With key null the extra field is
    /// left out and id is ignored. The title is the text the notification bar shows.
    /// </summary>
    void Push(string type, string key = null, string id = null) =>
        Do("push {\"title\":\"Note " + type + "\",\"userdata\":{\"notType\":\"" + type + "\"" + (key == null ? "" : ",\"" + key + "\":\"" + id + "\"") + "}}");

    /// <summary>
    /// A new player who reaches the main scene is shown the daily challenge, and the first choice
    /// is the right answer. Answering opens the reward popup, and collecting the second gift's 50
    /// coins lifts the balance from 1,000 to 1,050, both on screen and on the server.
    /// </summary>
    [Fact]
    public void J21ChallengeAnsweredRightGivesRewardAndCoins()
    {
        LaunchToMain();
        // Screen is read once so that all the popup checks below use the same snapshot.
        string s = Screen;
        Assert.Contains("DailyChallengePopup/HostCountry: 1986 World Cup Sudmark", s);
        Assert.Contains("DailyChallengePopup/MatchDate: 14 June 1986", s);
        Assert.Contains("DailyChallengePopup/GroupName: Group matches - Group B", s);
        Assert.Contains("FirstChoice: 2 - 1", s);
        Assert.Contains("SecondChoice: 0 - 0", s);
        Assert.Contains("ThirdChoice: 1 - 3", s);
        var daily = Find<DailyChallengePopup>();
        // Each of the four flag images must have a sprite set through overrideSprite.
        Assert.All(new[] { daily.FirstFlag, daily.SecondFlag, daily.MixFirstFlag, daily.MixSecondFlag }, f => Assert.NotNull(f.overrideSprite));
        Do("click DailyChallengePopup.FirstChoice");
        Settle();
        Assert.False(On<DailyChallengePopup>());
        Assert.True(On<ChallengeRewardPopup>());
        Do("click ChallengeRewardPopup.SecondGift");
        // One second of frames (30 at the harness rate) lets the opened gift show its reward
        // before the text is read.
        Run(1);
        Assert.Contains("ChallengeRewardPopup/Description: Reward", Screen);
        Assert.Contains("CoinValues: 50", Screen);
        // The clicked gift hides itself once it has been opened.
        Assert.False(Find<ChallengeRewardPopup>().SecondGift.gameObject.activeSelf);
        Do("click ChallengeRewardPopup.CollectButton");
        Run(1);
        // The header does not yet show the new total one second after collecting; it does after
        // three more seconds.
        Assert.DoesNotContain("CoinsValue: 1,050", Screen);
        Run(3);
        Assert.Contains("CoinsValue: 1,050", Screen);
        // ServerCoins performs a fresh login, so this proves the reward was stored on the server
        // and not only shown.
        Assert.Equal(1050, ServerCoins);
        // Relaunching the same account straight into the main scene (index 2) must not offer the
        // answered challenge again, either as a daily or as a weekly challenge.
        Launch("tester:Tester", 2);
        Settle();
        Assert.False(On<DailyChallengePopup>());
        Assert.False(On<WeeklyChallengePopup>());
    }

    /// <summary>
    /// PlayerPrefs key where the client caches the challenge JSON. The tests write it or delete it
    /// to make a challenge pending or not pending.
    /// </summary>
    const string ChallengeKey = "me.quaridex.fvb.cached_challenge_json";

    /// <summary>
    /// Closing the daily challenge without answering makes the next launch into the main scene
    /// announce it in the notification bar instead of opening the popup. Clicking the bar brings
    /// back the same question.
    /// </summary>
    [Fact]
    public void J21PendingChallengeShowsPromptOnNextMainScene()
    {
        LaunchToMain();
        Do("tap DailyChallengePopup ClosePopup");
        Settle();
        Launch("tester:Tester", 2);
        Settle();
        Assert.Contains("NotificationMessage: Solve the pending challenge to get free coins!", Screen);
        Do("click NotificationBar");
        Settle();
        Assert.Contains("DailyChallengePopup/FirstChoice: 2 - 1", Screen);
    }

    /// <summary>
    /// HasPendingChallenge needs both a cached challenge and a next challenge date in the future.
    /// With both present, a scene load shows the bar instead of displaying the challenge, and a
    /// CHALLENGE push opens whatever type is cached.
    /// </summary>
    [Fact]
    public void ChallengeCacheIsNotRequestedAgainAndPendingNeedsCacheAndFutureDate()
    {
        LaunchToMain();
        Do("tap DailyChallengePopup ClosePopup");
        Settle();
        var cm = ChallengesManager.Instance;
        Assert.False(cm.HasPendingChallenge);
        // A WEEKLY question is written straight into the cache, so the client can display it from
        // there.
        PlayerPrefs.SetString(ChallengeKey, "{\"challenge\":{\"id\":3,\"challengeType\":\"WEEKLY\",\"option1\":\"Luka Varga\",\"option2\":\"Emil Dorn\",\"option3\":\"Anton Brekke\",\"year\":1990,\"month\":7,\"day\":11,\"scorerTeamId\":\"OST\",\"scorerTeam\":\"Ostria\",\"otherTeamId\":\"NOR\",\"otherTeam\":\"Norland\",\"time\":67,\"goalOrder\":2,\"hostCountry\":\"Valdoria\"}}");
        // The next challenge date is given as a SimpleJSON node holding Unix milliseconds five
        // hours from now; together with the cache above this makes the challenge pending.
        cm.SetNextChallengeDate(SimpleJSON.JSON.Parse("{\"t\":" + System.DateTimeOffset.UtcNow.AddHours(5).ToUnixTimeMilliseconds() + "}")["t"]);
        Assert.True(cm.HasPendingChallenge);
        // Output is cleared so that the log checks below see only what the scene load and the
        // later clicks produce.
        Output.Clear();
        UnityEngine.SceneManagement.SceneManager.LoadScene(2);
        Settle();
        // No challenge_seen event has been logged yet, because the cached challenge is not
        // displayed until the bar is clicked.
        Assert.DoesNotContain("challenge_seen", Log);
        Assert.False(On<DailyChallengePopup>());
        Assert.Contains("NotificationMessage: Solve the pending challenge to get free coins!", Screen);
        Do("click NotificationBar");
        Settle();
        string s = Screen;
        // The weekly popup is built from the cached fields: goalOrder 2 becomes "2nd", year and
        // hostCountry form the question, and year, month and day become the match date.
        Assert.Contains("WeeklyChallengePopup/QuestionContent: Who scored the 2nd goal in the final match of ", s);
        Assert.Contains("WeeklyChallengePopup/Question: 1990 World Cup Valdoria", s);
        Assert.Contains("WeeklyChallengePopup/MatchDate: 11 July 1990", s);
        Assert.Contains("WeeklyChallengePopup/SecondChoice: Emil Dorn", s);
        Assert.NotNull(Find<WeeklyChallengePopup>().FirstFlag.overrideSprite);
        Assert.NotNull(Find<WeeklyChallengePopup>().SecondFlag.overrideSprite);
        // Displaying the challenge logs challenge_seen with the challenge's type.
        Assert.Contains("challenge_seen {\"type\":\"WEEKLY\"}", Log);
        Do("click WeeklyChallengePopup.FirstChoice");
        Settle();
        // Answering this cached challenge gets the generic error message instead of a result.
        Assert.Contains("MessegeText: An error occurred, please try again later", Screen);
        Do("tap MessagePanel Close");
        // The cache is overwritten with a MONTHLY challenge, and a CHALLENGE push then opens the
        // monthly popup.
        PlayerPrefs.SetString(ChallengeKey, "{\"challenge\":{\"id\":6,\"challengeType\":\"MONTHLY\",\"option1\":\"9 September 2006\",\"option2\":\"2 April 2004\",\"option3\":\"17 November 2008\",\"countryName\":\"Sudmark\",\"firstName\":\"Rafael\",\"lastName\":\"Ortega\",\"nickName\":\"NA\",\"firstCap\":false}}");
        Push("CHALLENGE");
        Do("click NotificationBar");
        Settle();
        s = Screen;
        Assert.Contains("MonthlyChallengePopup/Description: When was the last international match for Sudmark's legend Rafael Ortega?", s);
        // With nickName set to NA, the nickname label shows lastName instead.
        Assert.Contains("MonthlyChallengePopup/LegendNickName: Ortega", s);
        Assert.Contains("MonthlyChallengePopup/LegendFullName: Rafael Ortega", s);
        Assert.Contains("MonthlyChallengePopup/ThirdChoice: 17 November 2008", s);
        Assert.NotNull(Find<MonthlyChallengePopup>().LegendImage.overrideSprite);
        // Deleting the cache alone makes HasPendingChallenge false, even though the next date is
        // still in the future.
        PlayerPrefs.DeleteKey(ChallengeKey);
        Assert.False(cm.HasPendingChallenge);
    }

    /// <summary>
    /// A wrong answer shows a message and pays nothing. It also removes the cached challenge and
    /// logs challenge_answered with correct false and reward 0.
    /// </summary>
    [Fact]
    public void ChallengeWrongAnswerShowsMessageAndKeepsCoins()
    {
        LaunchToMain();
        Do("click DailyChallengePopup.SecondChoice");
        Settle();
        Assert.Contains("MessegeText: Wrong answer... Try harder next time", Screen);
        Assert.False(On<ChallengeRewardPopup>());
        // Four seconds gives any balance change time to reach the header, so a header still at
        // 1,000 means no coins were paid.
        Run(4);
        Assert.Contains("CoinsValue: 1,000", Screen);
        Assert.Equal(1000, PlayerManager.Instance.Player.Coins);
        Assert.False(PlayerPrefs.HasKey(ChallengeKey));
        Assert.Contains("challenge_answered {\"type\":\"DAILY\",\"correct\":false,\"reward\":0}", Log);
    }

    /// <summary>
    /// Each push type shows the bar with its title and leads to its own target when clicked.
    /// BET_WON opens the collect popup, or the BETS tab once that popup is switched off.
    /// FAV_LEAGUE_GAME opens the FAVS tab, FAV_TEAM_GAME opens a bet popup for that team, and
    /// CHALLENGE opens the challenge popup.
    /// </summary>
    [Fact]
    public void J22PushNotificationsShowTheBarAndGoToTheirTarget()
    {
        Main();
        // At login the push service's HWID is saved as the player's pushToken on the server.
        Assert.Equal(Pushwoosh.Instance.HWID, (string)ServerLogin()["settings"]["pushToken"]);
        // The player's first bet supplies the match id that the BET_WON push carries.
        var won = PlayerManager.Instance.GetPlayerBets()[0];
        Push("BET_WON", "match", won.MatchId);
        Run(1);
        Assert.Contains("NotificationBar/NotificationMessage: Note BET_WON", Screen);
        Do("click NotificationBar");
        Settle();
        Assert.False(On<NotificationBar>());
        Assert.True(On<CollectPopup>());
        // The reward shown is BetValue times the bet's odd, formatted by NumberUtils.FormatNumber.
        Assert.Contains("CollectPopup/RewardValue: " + NumberUtils.FormatNumber(won.BetValue * won.GetOdd()), Screen);
        // Clicking the toggle switches the collect popup off, so the next BET_WON click goes to
        // the BETS tab instead.
        Do("click CollectPopup.ShowPopupToggle");
        Do("tap CollectPopup Close");
        Run(1);
        Push("BET_WON", "match", won.MatchId);
        Do("click NotificationBar");
        Settle();
        Assert.False(On<CollectPopup>());
        Assert.Equal("BETS", ActiveTab);
        Push("FAV_LEAGUE_GAME", "favId", "1");
        Do("click NotificationBar");
        Settle();
        Assert.Equal("FAVS", ActiveTab);
        // After this push the bet popup's match includes the favourite team, and that team is
        // already the selected item.
        Push("FAV_TEAM_GAME", "favId", "203");
        Do("click NotificationBar");
        Settle();
        Assert.True(On<PlaceBetPopup>());
        var popup = Find<PlaceBetPopup>();
        Assert.Contains("Vista Real", popup.HomeTeamName.text + "|" + popup.AwayTeamName.text);
        Assert.Equal("Vista Real", popup.SelectedMenuItem.text);
        Do("tap PlaceBetPopup Cancel");
        Run(1);
        // A CHALLENGE push still opens the daily challenge that Main closed.
        Push("CHALLENGE");
        Do("click NotificationBar");
        Settle();
        Assert.Contains("DailyChallengePopup/FirstChoice: 2 - 1", Screen);
    }

    /// <summary>
    /// The settings page shows the login button only when no game-services account is signed in.
    /// The notification toggles are saved on the server, while the collect-popup and sound toggles
    /// are saved in PlayerPrefs.
    /// </summary>
    [Fact]
    public void J23SettingsTabShowsNameTogglesAndGuestLogin()
    {
        // Main(null) launches without a signed-in account, so the login button is shown.
        Main(null);
        Tab("SETTINGS");
        var page = Find<SettingsPage>();
        Assert.True(page.LoginButton.gameObject.activeInHierarchy);
        Assert.Equal(PlayerManager.Instance.Player.UserName, page.PlayerUserName.text);
        // Clearing PlayerPrefs makes the next launch a new player, this time signed in.
        PlayerPrefs.DeleteAll();
        Main();
        Tab("SETTINGS");
        page = Find<SettingsPage>();
        Assert.False(page.LoginButton.gameObject.activeInHierarchy);
        Assert.Contains("SETTINGSBody/PlayerUserName: Tester", Screen);
        // Defaults for a new player: only the challenge and sound toggles start switched on.
        Assert.False(page.FavTeamToggle.isOn);
        Assert.False(page.FavLeagueToggle.isOn);
        Assert.True(page.ChallengeToggle.isOn);
        Assert.False(page.CollectPopupToggle.isOn);
        Assert.True(page.SoundToggle.isOn);
        Do("click SettingsPage.FavTeamToggle");
        Settle();
        Do("click SettingsPage.FavLeagueToggle");
        Settle();
        Do("click SettingsPage.ChallengeToggle");
        Settle();
        // A fresh login shows the three notification toggles saved on the server, with team and
        // league switched on and challenge switched off.
        var set = ServerLogin()["settings"];
        Assert.True((bool)set["teamNotificationEnabled"]);
        Assert.True((bool)set["leagueNotificationEnabled"]);
        Assert.False((bool)set["challengeNotificationEnabled"]);
        Assert.True(PlayerManager.Instance.Player.IsFavTeamNotificationEnabled());
        // The collect-popup toggle works in reverse: switching it on stores popup_status 0 and
        // makes IsShowPopup return false.
        Do("click SettingsPage.CollectPopupToggle");
        Assert.False(CollectPopup.IsShowPopup());
        // GetInt's default of 1 means a key that was never written would fail this check, so 0
        // proves the value was stored.
        Assert.Equal(0, PlayerPrefs.GetInt("me.quaridex.fvb.popup_status", 1));
        // Output is cleared so the check below shows that switching the sound off does not play a
        // sound itself.
        Output.Clear();
        Do("click SettingsPage.SoundToggle");
        Assert.False(SoundManager.GetSoundState());
        Assert.Equal(0, PlayerPrefs.GetInt("me.quaridex.fvb.sound_status", 1));
        Assert.DoesNotContain("[sound]", Log);
        // Leaving the tab and reopening it rebuilds the toggles from the stored state, and every
        // change has been kept.
        Tab("SHOP");
        Tab("SETTINGS");
        Assert.True(page.FavTeamToggle.isOn);
        Assert.False(page.ChallengeToggle.isOn);
        Assert.True(page.CollectPopupToggle.isOn);
        Assert.False(page.SoundToggle.isOn);
    }

    // The leaderboard's rows as "rank name earned", a * marking the top-rank icon, then the player's row.
    string Board()
    {
        var p = Find<LeaderBoardPage>();
        // Rows are listed in the order Commands.Active returns them. When the player's panel is
        // hidden, the right side reports whether the no-data label is shown, so an empty board
        // reads " | no data True".
        return string.Join(" ", Commands.Active(typeof(LeaderBoardElement)).Cast<LeaderBoardElement>().Select(e =>
            e.Rank.text + (e.RankIcon.overrideSprite == e.TopRankIcon ? "*" : "") + " " + e.PlayerName.text + " " + e.Earned.text))
            + " | " + (p.playerInfoPanel.activeSelf ? p.Rank.text + " " + p.PlayerName.text + " " + p.Earned.text : "no data " + p.noDataLabel.activeSelf);
    }

    /// <summary>
    /// The leaderboard reads the scores written to the data folder. The friends view shows the
    /// player alone, and the world view ranks both players by score. The wins board has no entry
    /// for the player, and an empty friends view shows the no-data label.
    /// </summary>
    [Fact]
    public void J24LeaderboardShowsFriendsOrWorldCoinsOrWins()
    {
        // Scores are keyed by board id, then by player id. The coins board holds 900 for rival and
        // 120 for tester, and the wins board holds only rival with 4.
        System.IO.File.WriteAllText(System.IO.Path.Combine(Data, "play_games_leaderboards.json"),
            "{\"YOUR_COINS_LEADERBOARD_ID\":{\"rival\":{\"name\":\"Rival\",\"score\":900},\"tester\":{\"name\":\"Tester\",\"score\":120}},\"YOUR_WINS_LEADERBOARD_ID\":{\"rival\":{\"name\":\"Rival\",\"score\":4}}}");
        Main();
        Tab("LEADERBOARD");
        var page = Find<LeaderBoardPage>();
        Assert.False(page.notLoggedInPage.activeInHierarchy);
        // In the friends view the player's own row is ranked 1 and gets the top-rank star.
        Assert.Equal("1* Tester 120 | 1 Tester 120", Board());
        Assert.Equal("Coins earned", page.EarnedLabel.text);
        Do("tap LeaderBoardPage ShowWorldAchievements");
        Settle();
        // The world view ranks by score, so 900 comes before 120 and the player drops to rank 2.
        Assert.Equal("1* Rival 900 2 Tester 120 | 2 Tester 120", Board());
        Do("tap LeaderBoardPage Switch true");
        Settle();
        Assert.Equal("Wins earned", page.EarnedLabel.text);
        // The player has no wins entry, so their own row shows rank 0 and a score of 0.
        Assert.Equal("1* Rival 4 | 0 Tester 0", Board());
        Do("tap LeaderBoardPage ShowFriendsAchievements");
        Settle();
        // The friends view of the wins board has no entries: the list is empty, the player panel
        // is hidden and the no-data label is shown.
        Assert.Equal(" | no data True", Board());
        // A view with entries after one without: the list and the player's row, no "no data".
        Do("tap LeaderBoardPage ShowWorldAchievements");
        Settle();
        Assert.Equal("1* Rival 4 | 0 Tester 0", Board());
        // Reopened after Wins: coins again.
        Tab("SHOP");
        Tab("LEADERBOARD");
        Assert.Equal("Coins earned", page.EarnedLabel.text);
        Assert.Equal("1* Tester 120 | 1 Tester 120", Board());
    }

    /// <summary>
    /// Every pack is listed with its price. A click whose payment is declined shows an error, logs
    /// purchase_fail and leaves the coins unchanged. A purchase delivered through ProcessPurchase
    /// adds 500 coins on the client and the server and shows a reward popup.
    /// </summary>
    [Fact]
    public void J25ShopSellsCoinPacksOnlyWhenPaid()
    {
        Main();
        Tab("SHOP");
        string s = Screen;
        // Each pack is found in the screen text by its prodNcoin id together with its price.
        foreach (var (pack, price) in new[] { (100, "0.99"), (500, "4.99"), (1000, "9.99"), (2000, "19.99"), (4000, "39.99"), (10000, "99.99") })
            Assert.Contains("/prod" + pack + "coin/Price: $ " + price, s);
        // Cells are addressed by their index among the active ShoppingCells, so the 500-coin
        // pack's index is looked up rather than assumed.
        int cell = Commands.Active(typeof(ShoppingCell)).FindIndex(c => ((ShoppingCell)c).ItemId == "prod500coin");
        Do("click ShoppingCell#" + cell);
        Settle();
        Assert.Contains("Buying product with id: me.quaridex.fvb.prod500coin", Log);
        // The declined payment reaches the player as a generic error message, while analytics gets
        // the reason, the pack id and the coin value.
        Assert.Contains("MessegeText: An error occurred while completing your purchase, please try again later ", Screen);
        Assert.Contains("[analytics] purchase_fail {\"msg\":\"PaymentDeclined\",\"id\":\"prod500coin\",\"value\":500}", Log);
        Assert.Equal(1000, PlayerManager.Instance.Player.Coins);
        Do("tap MessagePanel Close");
        Run(1);
        // A completed purchase is fed directly to ProcessPurchase. Its receipt Payload holds the
        // product id inside JSON that is encoded as a string twice.
        UnityPurchaseManager.Instance.ProcessPurchase(new UnityEngine.Purchasing.PurchaseEventArgs(new UnityEngine.Purchasing.Product("me.quaridex.fvb.prod500coin",
            """{"Payload": "{\"json\": \"{\\\"productId\\\":\\\"me.quaridex.fvb.prod500coin\\\"}\"}"}""")));
        Settle();
        // The player's coins and the server's coins are already 1,500, while the header shows
        // 1,000 until the reward popup is collected.
        Assert.Equal(1500, PlayerManager.Instance.Player.Coins);
        Assert.Equal(1500, ServerCoins);
        Assert.Contains("RewardCollectPopup/CoinsValue: 500", Screen);
        Assert.Contains("CoinsValue: 1,000", Screen);
        Do("click RewardCollectPopup.CollectButton");
        // Four seconds of frames let the header reach 1,500.
        Run(4);
        Assert.Contains("HeaderPanel/CoinsValue: 1,500", Screen);
        Assert.False(On<RewardCollectPopup>());
    }

    /// <summary>
    /// Clicking the video button disables it and starts an ad. The 25-coin reward comes only after
    /// the ad has finished, and skipped or failed results pay nothing.
    /// </summary>
    [Fact]
    public void J26RewardedVideoPaysOnlyWhenFinished()
    {
        Main();
        Tab("SHOP");
        var shop = Find<ShoppingPage>();
        Assert.True(shop.VideoButton.interactable);
        Do("click ShoppingPage.VideoButton");
        Assert.False(shop.VideoButton.interactable);
        Assert.Contains("Showing UnityAds Video", Log);
        // After 4.5 seconds of frames the ad has finished, but the reward popup and the coins have
        // not appeared yet.
        Run(4.5);
        Assert.Contains("UnityAd Finished", Log);
        Assert.False(On<RewardCollectPopup>());
        Assert.Equal(1000, PlayerManager.Instance.Player.Coins);
        // Settle(1) runs one more second and waits for the reward request, after which the popup
        // shows 25 and the server holds 1,025.
        Settle(1);
        Assert.Contains("RewardCollectPopup/CoinsValue: 25", Screen);
        Assert.Equal(1025, ServerCoins);
        Do("click RewardCollectPopup.CollectButton");
        Run(4);
        Assert.Contains("HeaderPanel/CoinsValue: 1,025", Screen);
        // The private ad callback is called through reflection so it can be given Skipped and
        // Failed results directly.
        var result = typeof(AdsManager).GetMethod("unityAdCallbackhandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        foreach (var r in new[] { UnityEngine.Advertisements.ShowResult.Skipped, UnityEngine.Advertisements.ShowResult.Failed })
            result.Invoke(Find<AdsManager>(), new object[] { r });
        // Settle(7) gives any delayed reward time to appear, and none must.
        Settle(7);
        Assert.Contains("Ad skipped", Log);
        Assert.False(On<RewardCollectPopup>());
        Assert.Equal(1025, PlayerManager.Instance.Player.Coins);
        Assert.Equal(1025, ServerCoins);
    }

    /// <summary>
    /// The popup's content, a "|", then the instruction text only while it is visible. A page
    /// ending in "|" therefore has no instruction and waits for Continue.
    /// </summary>
    string Tutorial => Find<TutorialPopup>().Content.text + "|" + (Find<TutorialPopup>().InstructionsText.gameObject.activeSelf ? Find<TutorialPopup>().InstructionsText.text : "");

    /// <summary>
    /// Presses Continue, runs 0.2 seconds of frames and checks only the start of the next page,
    /// since some pages end with team names or amounts.
    /// </summary>
    void Continue(string expected)
    {
        Do("click TutorialManager.TutorialPopup.ContinueButton");
        Settle(0.2);
        Assert.StartsWith(expected, Tutorial);
    }

    // Clicks a button of the match cell that the tutorial highlights.
    void ClickCell(string button)
    {
        // matchCell is private to TutorialManager, so it is read through reflection. Its BetPanel
        // is then found by index among the active panels to build the click command.
        var cell = (MatchCell)typeof(TutorialManager).GetField("matchCell", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Find<TutorialManager>());
        Do("click MatchCellBetPanel#" + Commands.Active(typeof(MatchCellBetPanel)).IndexOf(cell.BetPanel) + "." + button);
        Settle();
    }

    /// <summary>
    /// The tutorial walks through the favourites and matches tabs, a 5-coin bet, the bets tab and
    /// collecting a prepared winning bet. Finishing sets tutorialSeen on the server and logs
    /// tutorial_finish. A new player who skips on page 1 is also marked as having seen it.
    /// </summary>
    [Fact]
    public void J27TutorialWalksThroughABetAndACollectThenIsSeen()
    {
        LaunchToMain();
        Do("tap DailyChallengePopup ClosePopup");
        // The first page has no instruction and shows Continue; pages that ask for an action hide
        // Continue instead.
        Assert.Equal("The favourite tab lists all the upcoming matches for your favourite teams and leagues.|", Tutorial);
        Continue("The matches tab lists all leagues matches for the coming two weeks.|Press the Matches tab");
        Assert.False(Find<TutorialPopup>().ContinueButton.activeSelf);
        Tab("MATCHES");
        Assert.Equal("This is the match listing, the three buttons are for placing bets.|", Tutorial);
        Continue("The left most button is for betting on a home win (90th minute), in this case ");
        Continue("The middle button is for betting on a draw (90th minute).");
        Continue("The right button is for betting on an away win (90th minute), in this case ");
        Continue("Go ahead and make your first bet, its fun ;).|Press a button to place a bet");
        ClickCell("HomeOdd");
        Assert.True(On<PlaceBetPopup>());
        Assert.StartsWith("Here is your bet details", Tutorial);
        Continue("This field shows the amount of credits (total) you will make if you win the bet.|");
        Continue("Go ahead and place your bet.|Press the place bet button");
        Do("tap PlaceBetPopup PlaceBet");
        Settle();
        // The tutorial bet costs 5 of the starting 1,000 coins.
        Assert.Equal(995, PlayerManager.Instance.Player.Coins);
        Assert.Equal("The bet tab lists all your bets.|Press the Bets tab", Tutorial);
        Tab("BETS");
        Assert.StartsWith("We knew you are comming so we already made a good bet for you", Tutorial);
        // The first collectable bet is the prepared win whose payout the tutorial text quotes.
        var won = PlayerManager.Instance.GetPlayerCollectableBets()[0];
        Continue("Great, you won the first bet. You get " + NumberUtils.FormatNumber(won.BetValue * won.GetOdd()) + " coins");
        Assert.EndsWith("|Press the collect button", Tutorial);
        // tutorialSeen stays false until the final collect click.
        Assert.False((bool)ServerLogin()["settings"]["tutorialSeen"]);
        ClickCell("CollectButton");
        Assert.False(On<TutorialManager>());
        Assert.True(On<CollectPopup>());
        Assert.True((bool)ServerLogin()["settings"]["tutorialSeen"]);
        Assert.Contains("[analytics] tutorial_finish", Log);
        // Clearing PlayerPrefs lets a different account start as a new player.
        PlayerPrefs.DeleteAll();
        LaunchToMain("other:Other");
        Assert.True(On<TutorialManager>());
        Do("tap TutorialManager SkipTutorial");
        Settle();
        Assert.False(On<TutorialManager>());
        Assert.True((bool)ServerLogin()["settings"]["tutorialSeen"]);
        Assert.Contains("[analytics] tutorial_skip {\"page_number\":1}", Log);
    }

    /// <summary>
    /// UI actions log named sounds as "[sound]" lines while sound is on. After ToggleSoundState and
    /// a relaunch, the same kinds of actions log none.
    /// </summary>
    [Fact]
    public void J28SoundsPlayUnlessSoundIsOff()
    {
        Main();
        Output.Clear();
        Tab("MATCHES");
        // A tab click logs exactly one Click sound and nothing else.
        Assert.Equal("[sound] Click", Log);
        Do("click DateItem#15.ClickableArea");
        Run(2);
        Assert.Contains("[sound] TimelineTick", Log);
        Push("CHALLENGE");
        // The push's arrival alone slides the bar in with TogglePopupSlide.
        Assert.EndsWith("[sound] TogglePopupSlide", Log);
        Output.Clear();
        Do("click NotificationBar");
        Settle();
        Assert.Contains("[sound] TogglePopupFade", Log);
        Do("click DailyChallengePopup.FirstChoice");
        Settle();
        Do("click ChallengeRewardPopup.FirstGift");
        Run(1);
        Output.Clear();
        Do("click ChallengeRewardPopup.CollectButton");
        // Collecting the reward plays CollectCoins and no other sound.
        Assert.Equal("[sound] CollectCoins", Log);
        // The switched-off state survives the relaunch, as the final check confirms.
        SoundManager.ToggleSoundState();
        Launch("tester:Tester", 2);
        Output.Clear();
        Tab("MATCHES");
        Push("FAV_LEAGUE_GAME", "favId", "1");
        Do("click NotificationBar");
        Settle();
        Assert.DoesNotContain("[sound]", Log);
        Assert.False(SoundManager.GetSoundState());
    }

}
