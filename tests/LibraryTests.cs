/*
 * Tests of the game's shared libraries: the GlobalEventManager listener table, TweenAnimator and
 * its animation types, NumberUtils formatting, the PoolingSystem pools and the UI extension
 * controls. Most tests build their objects directly and advance frames with Run. The pooling and
 * UI tests first launch the game so that the scene's pools, pages and controls exist. The aliases
 * E and G shorten the event enum and the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using E = GlobalEvent;
using G = GlobalEventManager;

public class LibraryTests : GameTest
{
    /// <summary>
    /// Compares vectors by distance under 1e-4, so float rounding in tweens does not break exact
    /// equality; the failure message shows both values.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, expected + " != " + actual);

    /// <summary>
    /// The first listener added to an event fixes that event's signature. Adding, removing or
    /// broadcasting with another signature then throws, until every listener has been removed.
    /// Broadcasts that take yield instructions run from a coroutine after their waits.
    /// </summary>
    [Fact]
    public void J31GlobalEventsBroadcastCheckSignaturesDelayAndCleanUp()
    {
        string got = "";
        Action a0 = () => got += "0;";
        Action<int> a1 = x => got += x + ";";
        // a0 is added twice and runs twice per broadcast, so duplicate listeners are not merged.
        G.AddListener(E.DATE_CHANGED, a0);
        G.AddListener(E.DATE_CHANGED, a0);
        G.AddListener(E.UPDATED_MATCH, a1);
        G.AddListener<int, string>(E.UPDATED_MATCH_BET, (x, y) => got += x + y + ";");
        G.AddListener<int, string, bool>(E.SHOW_NOTIFICATION_POPUP, (x, y, z) => got += x + y + z + ";");
        G.AddListener<int, string, bool, double>(E.SHOW_LEADERBOARD, (x, y, z, w) => got += x + y + z + w + ";");
        G.Broadcast(E.DATE_CHANGED);
        G.Broadcast(E.UPDATED_MATCH, 1);
        G.Broadcast(E.UPDATED_MATCH_BET, 2, "b");
        G.Broadcast(E.SHOW_NOTIFICATION_POPUP, 3, "c", true);
        G.Broadcast(E.SHOW_LEADERBOARD, 4, "d", false, 0.5);
        Assert.Equal("0;0;1;2b;3cTrue;4dFalse0.5;", got);
        // Removing a0 takes out only one of its two entries, which is why DATE_CHANGED still
        // prints a single "0;" below. UPDATED_MATCH is left with no listener.
        G.RemoveListener(E.DATE_CHANGED, a0);
        G.RemoveListener(E.UPDATED_MATCH, a1);
        got = "";
        G.Broadcast(E.DATE_CHANGED);
        G.Broadcast(E.UPDATED_MATCH, 9);
        Assert.Equal("0;", got);

        // DATE_CHANGED still holds a0, a plain Action, so a string listener does not match it.
        Assert.Throws<G.ListenerException>(() => G.AddListener<string>(E.DATE_CHANGED, s => { }));
        // Removing a1 a second time throws.
        Assert.Throws<G.ListenerException>(() => G.RemoveListener(E.UPDATED_MATCH, a1));
        Assert.Throws<G.ListenerException>(() => G.RemoveListener<string>(E.DATE_CHANGED, s => { }));
        // Broadcasting with argument types that differ from the listeners' types throws
        // BroadcastException.
        Assert.Throws<G.BroadcastException>(() => G.Broadcast(E.UPDATED_MATCH_BET, 1));
        Assert.Throws<G.BroadcastException>(() => G.Broadcast(E.DATE_CHANGED, "x"));
        // UPDATED_MATCH has no listeners again, so it now accepts a string listener.
        G.AddListener<string>(E.UPDATED_MATCH, s => got += s + ";");

        got = "";
        var host = TweenAnimator.Instance;
        // Each of these overloads returns a coroutine that goes through its yield instructions in
        // order before broadcasting, so two 0.5-second waits amount to one 1-second wait.
        host.StartCoroutine(G.Broadcast(E.UPDATED_MATCH, "late", new YieldInstruction[] { new WaitForSeconds(1) }));
        host.StartCoroutine(G.Broadcast(E.DATE_CHANGED, new YieldInstruction[] { new WaitForSeconds(0.5f), new WaitForSeconds(0.5f) }));
        host.StartCoroutine(G.Broadcast(E.SHOW_LEADERBOARD, 5, "e", true, 1.5, new YieldInstruction[] { new WaitForSeconds(1) }));
        // This broadcast passes an int to DATE_CHANGED, whose listener takes no arguments. By 0.9
        // seconds a BroadcastException appears in the log rather than reaching the test, and no
        // listener has run yet.
        host.StartCoroutine(G.Broadcast(E.DATE_CHANGED, 5, new YieldInstruction[] { new WaitForSeconds(1) }));
        Run(0.9);
        Assert.Equal("", got);
        Assert.Contains("BroadcastException", Log);
        Run(0.2);
        // After 1.1 seconds the three valid broadcasts have fired, in the order they were started.
        Assert.Equal("late;0;5eTrue1.5;", got);

        // Cleanup removes the listeners of every event that is not marked permanent, so only
        // SHOW_LEADERBOARD keeps its listener. Unmarking it afterwards does not remove that
        // listener, and DATE_CHANGED's a0 is gone.
        G.MarkAsPermanent(E.SHOW_LEADERBOARD);
        G.Cleanup();
        G.permanentGlobalEvents.Remove((int)E.SHOW_LEADERBOARD);
        got = "";
        G.Broadcast(E.DATE_CHANGED);
        G.Broadcast(E.SHOW_LEADERBOARD, 6, "f", true, 2.0);
        Assert.Equal("6fTrue2;", got);
        G.AddListener(E.UPDATED_MATCH, a1);
        Output.Clear();
        // The printout has one "Event Name" line per event, giving the delegate type for events
        // with listeners and an empty type for the others.
        G.PrintGlobalEventTable();
        Assert.Equal(G.NumberOfGlobalEvents, Output.Count(l => l.StartsWith("[log] Event Name: ")));
        Assert.Contains("[log] Event Name: UPDATED_MATCH  ||  Delegate Type: System.Action`1[System.Int32]", Output);
        Assert.Contains("[log] Event Name: DATE_CHANGED  ||  Delegate Type: ", Output);
    }

    /// <summary>
    /// Nine tweens and one group run together on the shared TweenAnimator. Run(0.26), Run(0.34) and
    /// Run(0.6) make 8, 10 and 18 frames, so the checks fall at about 0.27, 0.6 and 1.2 seconds.
    /// </summary>
    [Fact]
    public void J32TweenAnimatorStepsEveryAnimationToItsEnd()
    {
        var go = new GameObject("t");
        var rect = (RectTransform)go.transform;
        var fade = go.AddComponent<CanvasGroup>();
        var layout = go.AddComponent<LayoutElement>();
        var text = new GameObject("n").AddComponent<Text>();
        var scroll = new GameObject("s").AddComponent<ScrollRect>();
        var yoyo = new GameObject("y").transform;
        var inGroup = new GameObject("g").AddComponent<CanvasGroup>();
        int done = 0;
        Action cb = () => done++;
        fade.alpha = 0;
        inGroup.alpha = 0;
        layout.minHeight = 0;
        var t = TweenAnimator.Instance;
        // cb counts completions, and ten animations carry it, including the group. At 0.6 seconds
        // done is 8: the seven 0.5-second tweens with no delay plus the group, whose longest child
        // ends at 0.3 + 0.2 = 0.5 seconds. At 1.2 seconds the anchors (0.2 + 0.5 = 0.7 seconds)
        // and the 1-second yoyo have also finished, giving 10.
        t.AddAnimation(new AlphaTweenAnimation(fade, 1, 0.5f, 0, cb));
        t.AddAnimation(new AnchorsTweenAnimation(rect, new Vector2(0.2f, 0.1f), new Vector2(0.8f, 0.9f), 0.5f, 0.2f, cb));
        t.AddAnimation(new ChangeNumberTweenAnimation(text, 100, 1234.5, 0.5f, 0, cb));
        t.AddAnimation(new LayoutMinHeightTweenAnimation(layout, 300, 0.5f, 0, cb));
        t.AddAnimation(new LocalPositionTweenAnimation(rect, new Vector2(10, 20), 0.5f, 0, cb));
        t.AddAnimation(new LocalRotationTweenAnimation(rect, 350, 10, 0.5f, 0, cb));
        t.AddAnimation(new ScaleTweenAnimation(rect, Vector3.one * 2, 0.5f, false, 0, cb));
        t.AddAnimation(new ScaleTweenAnimation(yoyo, Vector3.one * 3, 1, true, 0, cb));
        t.AddAnimation(new VerticalScrollTweenAnimation(scroll, 0, 0.5f, 0, cb));
        var group = new GroupAnimation(cb);
        group.AddAnimation(new AlphaTweenAnimation(inGroup, 1, 0.2f, 0.3f));
        group.AddAnimation(new LocalPositionTweenAnimation(yoyo, new Vector2(5, 5), 0.1f));
        t.AddAnimation(group);
        Run(0.26);
        Assert.Equal(0.52f, fade.alpha, 2);
        Assert.Equal(2.04f, yoyo.localScale.x, 1);
        // Going from 350 to 10 degrees, the rotation crosses 0 instead of turning back through
        // 180, so midway z is close to 0 or 360.
        float z = rect.localEulerAngles.z;
        Assert.True(z > 355 || z < 5, "rotation took the long way: " + z);
        Assert.InRange(rect.anchorMin.x, 0.4f, 0.5f);
        // The group's alpha tween is still inside its 0.3-second delay, while its 0.1-second
        // position tween has already finished.
        Assert.Equal(0, inGroup.alpha);
        Near(new Vector3(5, 5, 0), yoyo.localPosition);
        Assert.Equal(0, done);
        Run(0.34);
        Assert.Equal(1, fade.alpha);
        // ChangeNumber writes its final value in the thousands-separated format.
        Assert.Equal("1,234.5", text.text);
        Assert.Equal(300, layout.minHeight);
        Near(new Vector3(10, 20, 0), rect.localPosition);
        Assert.Equal(10, rect.localEulerAngles.z, 2);
        Near(Vector3.one * 2, rect.localScale);
        Assert.Equal(0, scroll.verticalNormalizedPosition);
        // The yoyo scale is past its midpoint and on its way back; by the end it has returned to
        // its starting scale of one.
        Assert.Equal(2.6f, yoyo.localScale.x, 1);
        Assert.Equal(1, inGroup.alpha);
        Assert.Equal(8, done);
        Run(0.6);
        // The anchors tween, delayed by 0.2 seconds, ends at 0.7 seconds on the given min and max.
        Near(new Vector2(0.2f, 0.1f), rect.anchorMin);
        Near(new Vector2(0.8f, 0.9f), rect.anchorMax);
        Near(Vector3.one, yoyo.localScale);
        Assert.Equal(10, done);
    }

    /// <summary>
    /// Time passed to RunAnimation first uses up the delay, and any extra time in that same step is
    /// dropped. Two steps of 0.3 cover the 0.5-second delay, and the extra 0.1 does not move the
    /// fade. The next 0.5 takes the 1-second fade to half, and the last 0.5 completes it, returns
    /// true and fires the callback once.
    /// </summary>
    [Fact]
    public void TweenAnimationDropsTimeLeftOverByTheDelayAndFinishesOnce()
    {
        var fade = new GameObject("t").AddComponent<CanvasGroup>();
        fade.alpha = 0;
        int done = 0;
        var anim = new AlphaTweenAnimation(fade, 1, 1, 0.5f, () => done++);
        Assert.False(anim.RunAnimation(0.3f));
        Assert.False(anim.RunAnimation(0.3f));
        Assert.Equal(0, fade.alpha);
        Assert.False(anim.RunAnimation(0.5f));
        Assert.Equal(0.5f, fade.alpha, 3);
        Assert.Equal(0, done);
        Assert.True(anim.RunAnimation(0.5f));
        Assert.Equal(1, fade.alpha);
        Assert.Equal(1, done);
        fade.alpha = 0;
        // Run(1) lasts ten times this tween's 0.1-second duration, yet done goes up by only one.
        TweenAnimator.Instance.AddAnimation(new AlphaTweenAnimation(fade, 1, 0.1f, 0, () => done++));
        Run(1);
        Assert.Equal(2, done);
        // A step equal to the duration finishes the tween in that same call.
        Assert.True(new ScaleTweenAnimation(fade.transform, Vector3.one, 0.2f).RunAnimation(0.2f));
        // A group steps its children by the time it is given.
        var group = new GroupAnimation();
        fade.alpha = 0;
        group.AddAnimation(new AlphaTweenAnimation(fade, 1, 1));
        // A group returns false while any child is still running.
        Assert.False(group.RunAnimation(0.5f));
        Assert.Equal(0.5f, fade.alpha, 3);
    }

    /// <summary>
    /// FormatNumber adds thousands separators and keeps up to two decimals without trailing zeros.
    /// FormatOdd always shows two decimals. FormatAsRank adds English ordinal suffixes, where 11,
    /// 12, 13 and 111 take "th".
    /// </summary>
    [Fact]
    public void NumberUtilsFormatsNumbersOddsAndRanks()
    {
        Assert.Equal("1,234,567.89", NumberUtils.FormatNumber(1234567.891));
        Assert.Equal("0", NumberUtils.FormatNumber(0));
        Assert.Equal("-1,050.5", NumberUtils.FormatNumber(-1050.5));
        Assert.Equal("2.50", NumberUtils.FormatOdd(2.5));
        Assert.Equal("1.00", NumberUtils.FormatOdd(1));
        Assert.Equal("3.46", NumberUtils.FormatOdd(3.456));
        var ranks = new[] { 1, 2, 3, 4, 11, 12, 13, 21, 22, 111 }.Select(NumberUtils.FormatAsRank);
        Assert.Equal("1st 2nd 3rd 4th 11th 12th 13th 21st 22nd 111th", string.Join(" ", ranks));
    }

    // Twelve spawns (more than the pool holds: it grows), all despawned back into the pool, then twelve again from it.
    static void Pool<T>(Func<T> spawn, Action<T> despawn) where T : Component
    {
        var pool = PoolingSystem.Instance.transform;
        var items = Enumerable.Range(0, 12).Select(_ => spawn()).ToList();
        // All twelve objects are distinct, so no object is handed out twice while still in use.
        Assert.Equal(12, items.Distinct().Count());
        Assert.All(items, i => Assert.True(i.gameObject.activeSelf, typeof(T) + " spawned inactive"));
        items.ForEach(despawn);
        Assert.All(items, i => Assert.False(i.gameObject.activeSelf));
        Assert.All(items, i => Assert.Same(pool, i.transform.parent));
        // pooled is a snapshot of the pool's children after the first despawn, so each of the
        // second twelve spawns must reuse one of them.
        var pooled = Enumerable.Range(0, pool.childCount).Select(n => pool.GetChild(n).GetComponent<T>()).Where(c => c != null).ToList();
        var again = Enumerable.Range(0, 12).Select(_ => spawn()).ToList();
        Assert.All(again, i => Assert.Contains(i, pooled));
        Assert.All(again, i => Assert.True(i.gameObject.activeSelf));
        again.ForEach(despawn);
    }

    /// <summary>
    /// Launching to the first scene (index 1) makes the PoolingSystem available, and each of its
    /// nine spawn and despawn pairs goes through Pool.
    /// </summary>
    [Fact]
    public void J34PoolingSystemSpawnsDespawnsAndGrowsAllNineKinds()
    {
        Launch("tester:Tester", 1);
        var p = PoolingSystem.Instance;
        Pool(p.SpawnMatchCell, p.DespawnMatchCell);
        Pool(p.SpawnSelectionMenuItem, p.DespawnSelectionMenuItems);
        Pool(p.SpawnSelectFavItem, p.DespawnSelectFavItem);
        Pool(p.SpawnAccordion, p.DespawnAccordion);
        Pool(p.SpawnFavListItem, p.DespawnFavListItem);
        Pool(p.SpawnSearchItem, p.DespawnSearchItem);
        Pool(p.SpawnLiveStreamEventItem, p.DespawnLiveStreamEventItem);
        Pool(p.SpawnMatchEventItem, p.DespawnMatchEventItem);
        Pool(p.SpawnLeaderBoardElement, p.DespawnLeaderBoardElement);
    }

    // Records the color a transition cross-fades to (the engine's canvas renderer tint, which nothing else shows).
    class Tint : Image
    {
        public Color Faded;
        public override void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) => Faded = target;
    }

    /// <summary>
    /// Buttons are matched by both Id and group, because more than one tab group can be active at
    /// once, such as the main panel and the match info page.
    /// </summary>
    void ClickTab(TabGroup group, string id) =>
        Do("click TabButton#" + Commands.Active(typeof(TabButton)).FindIndex(c => ((TabButton)c).Id == id && ((TabButton)c).group == group));

    /// <summary>
    /// Covers the accordion's animated open and close and the CircularView carousel. Also covers
    /// the match info tabs, the date chooser's snapping and scaling, and the team selection menu.
    /// Ends with CustomizedRawImage loading and reuse, ClickToggle, and DualTransitionButton's
    /// second graphic.
    /// </summary>
    [Fact]
    public void J33UiExtensionControlsWork()
    {
        Main();
        // The first accordion on the main page is the Previous Matches list, and its header count
        // equals its number of children.
        var acc = Find<Accordion>();
        Assert.Equal("Previous Matches", acc.header.label.text);
        Assert.Equal(acc.content.transform.childCount.ToString(), acc.header.itemsCount.text);
        Assert.NotEqual("0", acc.header.itemsCount.text);
        Assert.False(acc.content.gameObject.activeSelf);
        Do("click AccordionHeader#0");
        var child = acc.content.transform.GetChild(0).GetComponent<AccordionChild>();
        Assert.True(acc.content.gameObject.activeSelf);
        // Opening activates the content at once, but the children fade in from alpha 0 over the
        // next second.
        Assert.Equal(0, child.Group.alpha);
        Run(1);
        Assert.Equal(1, child.Group.alpha);
        // Once open, the content's minHeight equals the number of children times each child's
        // Height.
        Assert.True(acc.content.minHeight > 0 && acc.content.minHeight == acc.content.transform.childCount * child.Height);
        Near(new Vector2(1, 1), child.Container.anchorMax);
        // The header's arrow turns to 180 degrees when open and back to 0 when closed.
        Assert.Equal(180, acc.header.onOffGraphic.localEulerAngles.z, 1);
        // Closing keeps the content active while it animates, so 0.05 seconds in it is still
        // shown; it is deactivated only after the close has finished.
        Do("click AccordionHeader#0");
        Run(0.05);
        Assert.True(acc.content.gameObject.activeSelf);
        Run(1);
        Assert.False(acc.content.gameObject.activeSelf);
        Assert.Equal(0, child.Group.alpha);
        Assert.Equal(0, acc.header.onOffGraphic.localEulerAngles.z, 1);
        Do("click AccordionHeader#0");
        // After a click has opened the accordion, NotifyToggleHeader(false) leaves the arrow at
        // 180; Run(1) then lets the opening finish.
        acc.NotifyToggleHeader(false);
        Assert.Equal(180, acc.header.onOffGraphic.localEulerAngles.z, 1);
        Run(1);

        Do("click MatchCell#0");
        Settle();
        var info = Find<MatchInfoPage>();
        var cv = Find<CircularView>();
        string home = info.HomeTeamName.text, away = info.AwayTeamName.text;
        Assert.Equal(home, cv.Label.text);
        // The carousel switches between home and away and wraps around: two right clicks return to
        // home, and a left click from home shows away.
        Do("click FormationPage.RightButton");
        Run(2);
        Assert.Equal(away, cv.Label.text);
        Do("click FormationPage.RightButton");
        Run(2);
        Assert.Equal(home, cv.Label.text);
        Do("click FormationPage.LeftButton");
        Run(2);
        Assert.Equal(away, cv.Label.text);
        // Switching the match info page to the live stream tab replaces the formation page.
        ClickTab(info.TabGroup, MatchInfoPage.LIVESTRAM_TAB_ID);
        Assert.False(On<FormationPage>());
        Assert.True(On<LiveStreamPage>());
        Assert.Equal(MatchInfoPage.LIVESTRAM_TAB_ID, info.TabGroup.ActiveTab().Id);

        // Going back to the MATCHES tab closes the match info page.
        ClickTab(Find<MainTabPanel>().tabGroup, MainTabPanel.MATCHES_TAB_ID);
        Settle();
        Assert.False(On<MatchInfoPage>());
        var dc = Find<DateChooser>();
        // The date chooser shows 32 date items.
        Assert.Equal(32, Commands.Active(typeof(DateItem)).Count);
        Assert.Equal(DateTime.Today.ToString("MMMMM"), dc.Month.text);
        // DateItem#15 is today plus three days. After the click the strip snaps to screen 10 and
        // the month label follows that day. The clicked item is scaled to 1.2 while the others
        // stay at 1, and every listed match falls on that day.
        Do("click DateItem#15.ClickableArea");
        Run(3);
        var day = DateTime.Today.AddDays(3);
        Assert.Equal(10, dc.HorizontalScrollSnap.CurrentScreenIndex);
        Assert.Equal(day.ToString("MMMMM"), dc.Month.text);
        Near(Vector3.one * 1.2f, Find<DateItem>(15).transform.localScale);
        Near(Vector3.one, Find<DateItem>(12).transform.localScale);
        var dates = Commands.Active(typeof(MatchCell)).Select(c => ((MatchCell)c).MatchDate.text).ToList();
        Assert.NotEmpty(dates);
        Assert.All(dates, d => Assert.StartsWith(day.ToString("MMM dd"), d));

        Do("click MatchCellBetPanel#0.HomeOdd");
        Settle(0.5);
        var pop = Find<PlaceBetPopup>();
        home = pop.HomeTeamName.text;
        away = pop.AwayTeamName.text;

        Do("tap PlaceBetPopup SelectTeam");
        Run(0.5);
        var menu = Find<SelectionMenu>();
        var items = Commands.Active(typeof(global::MenuItem)).Cast<global::MenuItem>().ToList();
        // The menu holds seven items, but only three have visible titles: home, Draw and away.
        Assert.Equal(7, items.Count);
        Assert.Equal(home + "|Draw|" + away, string.Join("|", items.Where(m => m.ItemTitle.gameObject.activeSelf).Select(m => m.ItemTitle.text)));
        Assert.Equal(0, menu.VerticalScrollSnap.CurrentScreenIndex);
        // GoTo 2 scrolls to the third item, the away team. Hiding the menu selects it, which
        // disables the away button and leaves home enabled.
        Do("tap VerticalScrollSnap GoTo 2");
        Run(2);
        Assert.Equal(2, menu.VerticalScrollSnap.CurrentScreenIndex);
        Do("click SelectionMenu.HideButton");
        Run(0.5);
        Assert.False(On<SelectionMenu>());
        Assert.Equal(away, pop.SelectedMenuItem.text);
        Assert.False(pop.AwayButton.interactable);
        Assert.True(pop.HomeButton.interactable);

        // The raw image stays disabled until an image is set. With a 200x100 rect, the uvRect
        // crops the texture to a 2:1 shape, keeping the middle half vertically (y 0.25, height
        // 0.5).
        var raw = EngineHost.SceneRoots.First(g => g.name == "CustomizedRawImage").GetComponent<CustomizedRawImage>();
        Assert.False(raw.enabled);
        raw.rectTransform.sizeDelta = new Vector2(200, 100);
        string url = GameConstants.SERVER_URL + "/images/101.png";
        raw.SetImage(url);
        Assert.Equal(1, EngineHost.PendingRequests);
        Settle();
        Assert.True(raw.enabled);
        Assert.Equal(new Rect(0, 0.25f, 1, 0.5f), raw.uvRect);
        // Setting the same url again starts no request and assigns a texture at once, so a loaded
        // image is reused.
        raw.texture = null;
        raw.SetImage(url);
        Assert.Equal(0, EngineHost.PendingRequests);
        Assert.NotNull(raw.texture);

        // A ClickToggle flips isOn on every click and fires onClick on every click.
        var toggle = new GameObject("ct").AddComponent<ClickToggle>();
        int clicks = 0;
        toggle.onClick.AddListener(() => clicks++);
        EngineHost.Click(toggle.gameObject);
        Assert.True(toggle.isOn);
        EngineHost.Click(toggle.gameObject);
        Assert.False(toggle.isOn);
        Assert.Equal(2, clicks);

        // DualTransitionButton passes interactable changes on to secondTargetGraphic. With a color
        // tint it cross-fades to the disabled or normal color from secondColors, which Tint
        // records. With SpriteSwap it sets the disabled sprite from secondSpriteState.
        var dual = new GameObject("d").AddComponent<DualTransitionButton>();
        var tint = new GameObject("g").AddComponent<Tint>();
        dual.secondTargetGraphic = tint;
        dual.interactable = false;
        Assert.Equal(dual.secondColors.disabledColor, tint.Faded);
        dual.interactable = true;
        Assert.Equal(dual.secondColors.normalColor, tint.Faded);
        var image = tint.gameObject.AddComponent<Image>();
        var sprite = Resources.Load<Sprite>("TeamLogos/101");
        dual.secondTransition = Selectable.Transition.SpriteSwap;
        dual.secondTargetGraphic = image;
        dual.secondSpriteState = new SpriteState { disabledSprite = sprite };
        dual.interactable = false;
        Assert.Same(sprite, image.overrideSprite);
    }
}
