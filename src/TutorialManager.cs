/*
 * Runs the first-run tutorial as a linear state machine over TutorialState, highlighting parts of
 * the UI and showing popup text for each step. If the player has already seen the tutorial, Awake
 * hides the object at once. Otherwise Awake subscribes to four global events, picks a match and a
 * bet to demonstrate with, and shows the first step. Each advance goes through PlayNextTutorial,
 * which asks SelectNextTutorial for the next state and then PlayTutorial to draw it;
 * ContinueTutorial or one of the subscribed events triggers it. FinishTutorial, reached at the end
 * or through SkipTutorial, marks the tutorial seen, hides the object and removes the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Declaration order is not the play order: SelectNextTutorial defines the sequence, and NONE
    /// means the tutorial is finished.
    /// </summary>
    public enum TutorialState { NONE, FAVS_PAGE, MATCHES_PAGE, ABOUT_MATCH_CELL, DESCRIBE_HOME_BUTTON, DESCRIBE_DRAW_BUTTON, DESCRIBE_AWAY_BUTTON, SELECT_ODD, ABOUT_PLACE_BET_POPUP,
                                PLACE_BET_RETURN, PLACE_A_BET_BUTTON, BETS_PAGE, DESCRIBE_COLLECT_BUTTON, COLLECT_BET_BUTTON };    
    public GameObject FilledBackground;
    public GameObject HighlightMatchCell;
    public RectTransform UpperBackground;
    public RectTransform HighlightedArea;
    public RectTransform HighlightedSelectOddsArea;
    public RectTransform HighlightedCollectButtonsArea;
    public RectTransform LowerBackground;
    public GameObject HighlightPlaceBetPopup;
    public GameObject HighlightReturn;
    public GameObject HighlightPlaceBetButton;
    public GameObject HighlightMatchesTab;
    public GameObject HighlightBetsTab;
    public TutorialPopup TutorialPopup;
    /// <summary>
    /// Holds the current step; PlayTutorial and SelectNextTutorial both switch on it, so it must be
    /// set before either is called.
    /// </summary>
    private TutorialState tutorialState;
    /// <summary>
    /// Holds the cell for the demonstrated match or bet, found by GetMatchCell after a tab change;
    /// the highlight steps place their overlays on it.
    /// </summary>
    private MatchCell matchCell;
    /// <summary>
    /// Holds the match used by the betting steps; it stays null when no suitable match is found,
    /// which makes FAVS_PAGE jump straight to BETS_PAGE. BETS_PAGE replaces it with the prepared
    /// bet's match.
    /// </summary>
    private Match preparedMatch;
    /// <summary>
    /// Holds the first bet from the player's list; BETS_PAGE and COLLECT_BET_BUTTON read it.
    /// </summary>
    private Bet preparedBet;
    /// <summary>
    /// Starts at 1 for FAVS_PAGE and grows by one on each advance; it is reported on skip, so
    /// skipping on ABOUT_MATCH_CELL sends 3.
    /// </summary>
    private int pageNumber = 1;
    /// <summary>
    /// Set when FAVS_PAGE is shown and used for the elapsed time in the finish event.
    /// </summary>
    private DateTime startTutorialTime;

    // Use this for initialization
    void Awake()
    {
        // A player who has seen the tutorial gets no listeners, and the object is deactivated
        // immediately.
        if (PlayerManager.Instance.Player.IsTutorialSeen())
        {
            tutorialState = TutorialState.NONE;
            Hide();
        } else
        {
            // These listener signatures, generic types included, must match the RemoveListener
            // calls in FinishTutorial exactly.
            GlobalEventManager.AddListener(GlobalEvent.MAIN_TAB_SELECTED, OnTabChanged);
            GlobalEventManager.AddListener<Match, Bet, int>(GlobalEvent.SHOW_PLACE_BET_POPUP, ShowPlaceBet);
            GlobalEventManager.AddListener(GlobalEvent.BET_PLACED, BetPlaced);
            GlobalEventManager.AddListener<Match, Bet, System.Action>(GlobalEvent.SHOW_COLLECT_POPUP, ShowCollectPopup);    
            // Both preparations run before the first step because SelectNextTutorial checks
            // preparedMatch right after FAVS_PAGE.
            PrepareForUpcomingMatch();
            PrepareForWonBet();
            tutorialState = TutorialState.FAVS_PAGE;
            RegisterEventTutorialStart();
            PlayTutorial();
        }
    }

    private void PlayTutorial()
    {
        // Each case switches off the previous step's overlays and switches on its own, so the
        // cases rely on the order that SelectNextTutorial produces.
        switch (tutorialState)
        {
            case TutorialState.FAVS_PAGE:
                startTutorialTime = DateTime.Now;
                FilledBackground.SetActive(true);
                TutorialPopup.UpdatePopupUI("The favourite tab lists all the upcoming matches for your favourite teams and leagues.", 200, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION);
                break;
            case TutorialState.MATCHES_PAGE:
                FilledBackground.SetActive(false);
                HighlightMatchesTab.SetActive(true);
                TutorialPopup.UpdatePopupUI("The matches tab lists all leagues matches for the coming two weeks.", 200, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, false, "Press the Matches tab");
                break;
            case TutorialState.ABOUT_MATCH_CELL:                
                HighlightMatchesTab.SetActive(false);
                HighlightMatchCell.SetActive(true);
                HighlightedSelectOddsArea.gameObject.SetActive(false);
                HighlightedCollectButtonsArea.gameObject.SetActive(false);
                // HighlightedArea is moved onto the cell so that its anchored y and height can
                // size the two backgrounds around it. With y -300 and height 120, the upper
                // background's bottom offset becomes 1280 - 300 + 60 = 1040, and the lower
                // background's top offset becomes -300 - 60 = -360.
                HighlightedArea.position = matchCell.transform.position;
                var cellPosition = HighlightedArea.anchoredPosition.y;
                var cellHeight = HighlightedArea.rect.height;
                UpperBackground.offsetMin = new Vector2(UpperBackground.offsetMin.x, 1280f + cellPosition + cellHeight / 2);
                LowerBackground.offsetMax = new Vector2(LowerBackground.offsetMax.x, cellPosition - cellHeight / 2);
                TutorialPopup.UpdatePopupUI("This is the match listing, the three buttons are for placing bets.", 165, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, true);
                break;
            case TutorialState.DESCRIBE_HOME_BUTTON:
                // preparedMatch is non-null here because SelectNextTutorial only reaches the match
                // steps when it was set.
                TutorialPopup.UpdatePopupUI("The left most button is for betting on a home win (90th minute), in this case " + preparedMatch.HomeName + ".", 200, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, true);
                break;
            case TutorialState.DESCRIBE_DRAW_BUTTON:
                TutorialPopup.UpdatePopupUI("The middle button is for betting on a draw (90th minute).", 165, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, true);
                break;
            case TutorialState.DESCRIBE_AWAY_BUTTON:
                TutorialPopup.UpdatePopupUI("The right button is for betting on an away win (90th minute), in this case " + preparedMatch.AwayName + ".", 200, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, true);
                break;
            case TutorialState.SELECT_ODD:
                // Swaps the full-cell highlight for the odds-buttons overlay, placed on the same
                // cell.
                HighlightedArea.gameObject.SetActive(false);
                HighlightedSelectOddsArea.gameObject.SetActive(true);
                HighlightedSelectOddsArea.position = matchCell.transform.position;
                TutorialPopup.UpdatePopupUI("Go ahead and make your first bet, its fun ;).", 120, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, true, "Press a button to place a bet");
                break;
            case TutorialState.ABOUT_PLACE_BET_POPUP:
                HighlightMatchCell.SetActive(false);
                HighlightPlaceBetPopup.SetActive(true);
                TutorialPopup.UpdatePopupUI("Here is your bet details, you can change the amount of credits to bet before placing your bet.", 200, TutorialPopup.TUTORIAL_POPUP_LOWER_POSITION);
                break;
            case TutorialState.PLACE_BET_RETURN:
                HighlightPlaceBetPopup.SetActive(false);
                HighlightReturn.SetActive(true);
                TutorialPopup.UpdatePopupUI("This field shows the amount of credits (total) you will make if you win the bet.", 200, TutorialPopup.TUTORIAL_POPUP_LOWER_POSITION, true);
                break;
            case TutorialState.PLACE_A_BET_BUTTON:
                HighlightReturn.SetActive(false);
                HighlightPlaceBetButton.SetActive(true);
                TutorialPopup.UpdatePopupUI("Go ahead and place your bet.", 120, TutorialPopup.TUTORIAL_POPUP_LOWER_POSITION, false, "Press the place bet button");
                break;
            case TutorialState.BETS_PAGE:
                // BETS_PAGE can follow either FAVS_PAGE or PLACE_A_BET_BUTTON, so it clears every
                // overlay that either path may have left on. It also restores HighlightedArea,
                // which SELECT_ODD hid.
                HighlightedCollectButtonsArea.gameObject.SetActive(false);
                FilledBackground.SetActive(false);
                HighlightPlaceBetButton.SetActive(false);
                HighlightedSelectOddsArea.gameObject.SetActive(false);
                HighlightedArea.gameObject.SetActive(true);
                HighlightBetsTab.SetActive(true);
                // Pointing preparedMatch at the bet's match makes the GetMatchCell lookup that
                // follows the Bets tab press find that bet's cell.
                preparedMatch = MatchesManager.Instance.GetMatch(preparedBet.MatchId);
                TutorialPopup.UpdatePopupUI("The bet tab lists all your bets.", 120, TutorialPopup.TUTORIAL_POPUP_LOWER_POSITION, false, "Press the Bets tab");
                break;
            case TutorialState.DESCRIBE_COLLECT_BUTTON:
                HighlightBetsTab.SetActive(false);
                HighlightMatchCell.SetActive(true);
                HighlightedArea.position = matchCell.transform.position;
                // Uses the same background sizing as ABOUT_MATCH_CELL, now around the bet's cell,
                // reusing the locals declared in that case.
                cellPosition = HighlightedArea.anchoredPosition.y;
                cellHeight = HighlightedArea.rect.height;
                UpperBackground.offsetMin = new Vector2(UpperBackground.offsetMin.x, 1280f + cellPosition + cellHeight / 2);
                LowerBackground.offsetMax = new Vector2(LowerBackground.offsetMax.x, cellPosition - cellHeight / 2);
                TutorialPopup.UpdatePopupUI("We knew you are comming so we already made a good bet for you ;) just to get you started.", 220, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, true);
                break;
            case TutorialState.COLLECT_BET_BUTTON:
                HighlightedCollectButtonsArea.gameObject.SetActive(true);
                HighlightedArea.gameObject.SetActive(false);
                HighlightedCollectButtonsArea.position = matchCell.transform.position;
                // The shown payout is the stake times the selected odd: a stake of 100 at 2.5
                // displays 250 after formatting.
                TutorialPopup.UpdatePopupUI("Great, you won the first bet. You get " + NumberUtils.FormatNumber(preparedBet.BetValue * preparedBet.GetOdd()) + 
                                            " coins, go ahead and press the collect button to cllect your winnings.", 240, TutorialPopup.TUTORIAL_POPUP_MIDDLE_POSITION, true,
                                            "Press the collect button");
                break;
        }
    }

    /// <summary>
    /// Advances exactly one step from whatever step is current, after playing the click sound.
    /// </summary>
    public void ContinueTutorial()
    {
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
        PlayNextTutorial();
    }

    private void PlayNextTutorial()
    {
        // Reaching NONE ends the tutorial and logs the finish; otherwise the page count grows
        // before the next step is drawn.
        tutorialState = SelectNextTutorial();
        if (tutorialState == TutorialState.NONE)
        {
            FinishTutorial();
            RegisterEventTutorialFinish();
        } else
        {
            pageNumber++;
            PlayTutorial();
        }
    }

    private TutorialState SelectNextTutorial()
    {
        // FAVS_PAGE is the only branching step: without a prepared match, the match and
        // bet-placing steps are skipped. COLLECT_BET_BUTTON and any unlisted state lead to NONE.
        switch (tutorialState)
        {
            case TutorialState.FAVS_PAGE:
                if (preparedMatch == null)
                {
                    return TutorialState.BETS_PAGE;
                } else
                {
                    return TutorialState.MATCHES_PAGE;
                }
            case TutorialState.MATCHES_PAGE:
                return TutorialState.ABOUT_MATCH_CELL;
            case TutorialState.ABOUT_MATCH_CELL:
                return TutorialState.DESCRIBE_HOME_BUTTON;
            case TutorialState.DESCRIBE_HOME_BUTTON:
                return TutorialState.DESCRIBE_DRAW_BUTTON;
            case TutorialState.DESCRIBE_DRAW_BUTTON:
                return TutorialState.DESCRIBE_AWAY_BUTTON;
            case TutorialState.DESCRIBE_AWAY_BUTTON:
                return TutorialState.SELECT_ODD;
            case TutorialState.SELECT_ODD:
                return TutorialState.ABOUT_PLACE_BET_POPUP;
            case TutorialState.ABOUT_PLACE_BET_POPUP:
                return TutorialState.PLACE_BET_RETURN;
            case TutorialState.PLACE_BET_RETURN:
                return TutorialState.PLACE_A_BET_BUTTON;
            case TutorialState.PLACE_A_BET_BUTTON:
                return TutorialState.BETS_PAGE;
            case TutorialState.BETS_PAGE:
                return TutorialState.DESCRIBE_COLLECT_BUTTON;
            case TutorialState.DESCRIBE_COLLECT_BUTTON:
                return TutorialState.COLLECT_BET_BUTTON;
            case TutorialState.COLLECT_BET_BUTTON:
                return TutorialState.NONE;
            default:
                return TutorialState.NONE;
        }
    }

    /// <summary>
    /// Scans 14 days starting tomorrow. On each day, the first favourite league with matches
    /// decides: its first match is taken if it has home and away odds, and otherwise the whole day
    /// is skipped. Other leagues are tried the same way only when no favourite league has matches
    /// that day.
    /// </summary>
    private void PrepareForUpcomingMatch()
    {
        var favLeagues = new List<League>();
        var othLeagues = new List<League>();
        var leagues = TeamUtils.GetLeagues();
        foreach (var league in leagues)
        {
            if (FavouritesManager.Instance.IsFavouriteLeague(league.Id))
            {
                favLeagues.Add(league);
            }
            else
            {
                othLeagues.Add(league);
            }
        }
        DateTime date = DateTime.Today.AddDays(1);
        for (int i = 0; i < 14; i++)
        {
            bool noHighlight = false;
            foreach (var league in favLeagues)
            {
                var matches = MatchesManager.Instance.GetLeagueMatches(league.Id, date);
                if (matches.Count > 0)
                {
                    if (matches[0].HomeOdd > 0 && matches[0].AwayOdd > 0) {
                        preparedMatch = matches[0];
                        // Setting MatchesPage.Date points the matches page at the chosen match's
                        // date; FinishTutorial clears it again.
                        MatchesPage.Date = matches[0].MatchDate;
                        return;
                    } else
                    {
                        noHighlight = true;
                        break;
                    }
                }
            }
            // Both branches move to the next day, so the loop covers exactly 14 dates; if none of
            // them yields a match, preparedMatch stays null.
            if (noHighlight)
            {
                date = date.AddDays(1);
            } else
            {
                foreach (var league in othLeagues)
                {
                    var matches = MatchesManager.Instance.GetLeagueMatches(league.Id, date);
                    if (matches.Count > 0)
                    {
                        if (matches[0].HomeOdd > 0 && matches[0].AwayOdd > 0)
                        {
                            preparedMatch = matches[0];
                            MatchesPage.Date = matches[0].MatchDate;
                            return;
                        } else
                        {
                            // A non-favourite league whose first match lacks odds also ends that
                            // day's search.
                            break;
                        }
                    }
                }
                date = date.AddDays(1);
            }
        }
    }

    /// <summary>
    /// Takes the first bet returned, if any; an empty list leaves preparedBet null.
    /// </summary>
    private void PrepareForWonBet()
    {
        var bets = PlayerManager.Instance.GetPlayerBets();
        if (bets.Count > 0)
        {
            preparedBet = bets[0];
        }
    }

    private void OnTabChanged()
    {
        // A tab selection advances the tutorial only during MATCHES_PAGE and BETS_PAGE, whichever
        // tab was chosen.
        switch (tutorialState)
        {
            case TutorialState.MATCHES_PAGE:
            case TutorialState.BETS_PAGE:
                // Clearing matchCell first keeps a cell from an earlier step from being reused.
                matchCell = null;
                StartCoroutine(GetMatchCell(null));
                break;
        }
    }
    
    /// <summary>
    /// Runs in two passes. Without a cell, it waits for the end of the frame and broadcasts
    /// GET_MATCH_CELL for preparedMatch's Id, with a callback that restarts this coroutine with the
    /// found cell. With a cell, it stores it, waits for another frame end and advances, so the
    /// tutorial moves on only if a listener calls the callback.
    /// </summary>
    private IEnumerator GetMatchCell(MatchCell cell)
    {
        yield return new WaitForEndOfFrame();
        if (cell == null)
        {
            GlobalEventManager.Broadcast(GlobalEvent.GET_MATCH_CELL, preparedMatch.Id, new Action<MatchCell>((foundCell) => {
                StartCoroutine(GetMatchCell(foundCell));
                return;
            }));
        } else
        {
            matchCell = cell;
            yield return new WaitForEndOfFrame();
            PlayNextTutorial();
        }
    }
    
    /// <summary>
    /// Returns true on the first non-started favourite match among today's matches, then among next
    /// week's.
    /// </summary>
    private bool CheckForUpcomingFavsMatches()
    {
        var matches = MatchesManager.Instance.GetTodayMatches();
        foreach (var match in matches)
        {
            if (FavouritesManager.Instance.IsFavouriteMatch(match) && match.MatchState == Match.NON_STARTED_STATE)
            {
                return true;
            }
        }
        matches = MatchesManager.Instance.GetNextWeekMatches();
        foreach (var match in matches)
        {
            if (FavouritesManager.Instance.IsFavouriteMatch(match) && match.MatchState == Match.NON_STARTED_STATE)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The three event handlers ignore their arguments and advance one step from whatever step is
    /// current; the steps they are expected to follow are SELECT_ODD, PLACE_A_BET_BUTTON and
    /// COLLECT_BET_BUTTON.
    /// </summary>
    private void ShowPlaceBet(Match match, Bet bet, int selectedOdd)
    {
        PlayNextTutorial();
    }

    private void BetPlaced()
    {
        PlayNextTutorial();
    }

    private void ShowCollectPopup(Match match, Bet bet, Action callback)
    {
        PlayNextTutorial();
    }

    /// <summary>
    /// Logs the skip with the current page number before finishing; no finish event is sent on this
    /// path.
    /// </summary>
    public void SkipTutorial()
    {
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
        RegisterEventTutorialSkip();
        FinishTutorial();
    }

    private void FinishTutorial()
    {
        SettingsManager.Instance.SetTutorialSeen();
        // Clears the MatchesPage date chosen by PrepareForUpcomingMatch, then removes the same
        // four listeners that Awake added.
        MatchesPage.Date = null;
        Hide();
        GlobalEventManager.RemoveListener(GlobalEvent.MAIN_TAB_SELECTED, OnTabChanged);
        GlobalEventManager.RemoveListener<Match, Bet, int>(GlobalEvent.SHOW_PLACE_BET_POPUP, ShowPlaceBet);
        GlobalEventManager.RemoveListener(GlobalEvent.BET_PLACED, BetPlaced);
        GlobalEventManager.RemoveListener<Match, Bet, System.Action>(GlobalEvent.SHOW_COLLECT_POPUP, ShowCollectPopup);
    }

    private void Hide()
    {
        // Deactivating the GameObject also stops any running GetMatchCell coroutine, because Unity
        // halts coroutines on inactive objects.
        gameObject.SetActive(false);
    }

    private void RegisterEventTutorialStart()
    {
        KPIManager.LogEvent(KPIManager.TUTORIAL_START);
    }
    
    private void RegisterEventTutorialSkip()
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("page_number", pageNumber);
        KPIManager.LogEvent(KPIManager.TUTORIAL_SKIP, eventParams);
    }
    
    private void RegisterEventTutorialFinish()
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("elapsed_time", (DateTime.Now - startTutorialTime).TotalSeconds);
        KPIManager.LogEvent(KPIManager.TUTORIAL_FINISHED, eventParams);
    }
}
