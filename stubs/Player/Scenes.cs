// Stand-in for the build's three scene files: each builder makes the scene's root components, fills every
// empty serialized reference (a child object named after the field, or a parent's component of that type;
// blank sprites and clips; templates for prefab fields) and sets the values and wiring a scene file holds.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;

/// <summary>
/// Register gives each scene index a builder, and Build clears the shared done set and adds one
/// root object per listed type. Add keeps setting up any component on the object not yet in done,
/// in the order Pre hook, Fill, Post hook, Wire, so that components added by hooks or along the way
/// are set up as well. Fill goes from the concrete type up to Component, handling a type's panel
/// fields before its other fields so that the panel exists before fields listed under it are
/// parented to it. It sets each empty public or SerializeField UnityEngine.Object field to one of
/// four things. Pooling and listed prefab fields get an inactive template. GameObject and Transform
/// fields get a new child. Other component fields get one found on the object or a parent, or else
/// a new child holding one. Sprites, clips and textures get blank assets. Wire adds persistent
/// listeners from the Wiring table, using the object's onClick event or a new Button.
/// </summary>
public static class Scenes
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Left empty here: set below or by code.
    static readonly HashSet<string> Skip = new() { "TabGroup.m_MoreButton", "TabButton.bodyPrefab", "MoreTabsPanel.MoreButton" };

    // Prefab fields (besides the pools'): inactive templates outside the scene.
    static readonly HashSet<string> Prefabs = new() { "FormationPage.FormationItem", "FormationPage.SubstitutionalPrefab", "DateChooser.DateItemPrefab" };

    // What buttons, toggles and events call: TYPE[|TYPE] SOURCE METHOD [ARG]. SOURCE is a member path from the
    // component ("." for its own object); an object without a click event gets a Button. METHOD may be
    // MEMBER.METHOD to call a method of the component in that member.
    const string Wiring = @"
NotificationsSettingsPage FavTeamNotifications OnSettingChanged
NotificationsSettingsPage FavLeagueNotifications OnSettingChanged
SelectFavPage FavLeagueButton AddLeagueFavourite
SelectFavPage PickTeamPanel PickTeam
MatchCell HomeFavToggle ToggleHomeFavourite
MatchCell AwayFavToggle ToggleAwayFavourite
MatchCell . ShowMatchInfo
MatchCellBetPanel HomeOdd ShowPlaceBetPopup 0
MatchCellBetPanel DrawButton ShowPlaceBetPopup 1
MatchCellBetPanel AwayOdd ShowPlaceBetPopup 2
MatchCellBetPanel BetStatusPanel ShowPlaceBetPopup 0
MatchCellBetPanel CollectButton CollectBet
MatchCellBetPanel DismissButton DismissBet
FavouriteListItem FavToggle ToggleFavourite
SearchItem . ApplaySreach
MoreTabsButton . ToggleMoreTabsPanel
MainTabPanel tabGroup.onTabChanged OnTabChanged
MainTabPanel tabGroup.onTabClicked OnTabClicked
MatchesPage DateChooser.onBeginDrag OnDateBeginDrag
MatchesPage DateChooser.onValueChanged OnDateChanged
BetsPage CollectAllButton CollectAll
ShoppingPage VideoButton WatchVideo
SettingsPage FavTeamToggle ToggleFavTeamNotifications
SettingsPage FavLeagueToggle ToggleFavLeagueNotifications
SettingsPage ChallengeToggle ToggleChallegesNotifications
SettingsPage CollectPopupToggle ToggleCollectPopupState
SettingsPage SoundToggle ToggleSoundState
SettingsPage LoginButton SwitchLoggedInState
LeaderBoardPage notLoggedInPage Login
FormationPage Arrow ShowSubstitutes
FormationPage ScrollView.onValueChanged Scroll
FormationPage LeftButton CircularViewComponent.ScrollLeft
FormationPage RightButton CircularViewComponent.ScrollRight
PlaceBetPopup HomeButton SelectOdd 0
PlaceBetPopup DrawButton SelectOdd 1
PlaceBetPopup AwayButton SelectOdd 2
PlaceBetPopup SelectedMenuItem SelectTeam
PlaceBetPopup SetBetPanel.onValueChanged CalculateReturn
SetValueComponent PlusButton Plus
SetValueComponent MinusButton Minus
SetValueComponent BetInputValue.onValueChanged OnValueChanged
SelectionMenu HideButton Select
CollectPopup CollectButton Collect
CollectPopup ShowPopupToggle DontShow
RewardCollectPopup CollectButton Collect
ChallengeRewardPopup FirstGift SelectGift 1
ChallengeRewardPopup SecondGift SelectGift 2
ChallengeRewardPopup ThirdGift SelectGift 3
ChallengeRewardPopup CollectButton Collect
DailyChallengePopup|WeeklyChallengePopup|MonthlyChallengePopup FirstChoice CheckAnswer 0
DailyChallengePopup|WeeklyChallengePopup|MonthlyChallengePopup SecondChoice CheckAnswer 1
DailyChallengePopup|WeeklyChallengePopup|MonthlyChallengePopup ThirdChoice CheckAnswer 2
SearchComponent SearchField.onValueChanged Search
NotificationBar . Go
TutorialManager TutorialPopup.ContinueButton ContinueTutorial";

    static string[][] Table(string text) => text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(l => l.Split(' ')).ToArray();

    static readonly string[][] Rows = Table(Wiring);

    // Fields built inside a panel of the same component, as each script's UpdateUI shows and hides them: TYPE PANEL FIELD...
    const string Panels = @"
MatchCellBetPanel PlaceNewBetPanel HomeOdd DrawOdd AwayOdd DrawButton
MatchCellBetPanel BetStatusPanel BetPlacedText BetValue ReturnValue ReturnLabel CollectButton DismissButton HomeCircle DrawCircle AwayCircle
MatchCellBetPanel BetCollectedPanel CollectedBetValue CollectedReturnValue CollectedReturnLabel
MatchCell ScorePanel HomeTeamScore AwayTeamScore
MatchCell MatchDatePanel MatchDate HourMarker
MatchInfoPage BetValuePanel BetValue
MatchInfoPage ReturnPanel ReturnValue
MatchInfoPage FTScorePanel HomeFTScore AwayFTScore
MatchInfoPage ScorePanel HomeScore AwayScore
LeaderBoardPage playerInfoPanel Rank PlayerName Earned
Accordion m_EmptyContent m_EmptyView";

    static readonly string[][] PanelRows = Table(Panels);

    // Run before a component's empty fields are filled: scroll snaps share their ScrollView's object.
    static readonly Dictionary<string, Action<Component>> Pre = new()
    {
        ["DateChooser"] = c => Snap<HorizontalScrollSnap>(c),
        ["SelectionMenu"] = c => Snap<VerticalScrollSnap>(c),
    };

    // Run after: values a scene file holds.
    static readonly Dictionary<string, Action<Component>> Post = new()
    {
        ["PoolingSystem"] = c =>
        {
            foreach (var f in c.GetType().GetFields().Where(f => f.FieldType == typeof(int))) f.SetValue(c, f.Name == "InitialMatchCells" ? 10 : 5);
        },
        ["MainTabPanel"] = c =>
        {
            var g = ((MainTabPanel)c).tabGroup;
            Tab<FavsPage>(g, g, MainTabPanel.FAVS_TAB_ID, true);
            Tab<MatchesPage>(g, g, MainTabPanel.MATCHES_TAB_ID);
            Tab<BetsPage>(g, g, MainTabPanel.BETS_TAB_ID);
            Tab<ShoppingPage>(g, g, MainTabPanel.SHOP_TAB_ID);
            var more = g.moreButton = Add<MoreTabsButton>(Child(g, "MoreButton"));
            Tab<SettingsPage>(g, more.MoreTabsPanel, MainTabPanel.SETTINGS_TAB_ID, false, true);
            Tab<LeaderBoardPage>(g, more.MoreTabsPanel, "LEADERBOARD", false, true);
        },
        ["MatchCell"] = c => ((MatchCell)c).Height = 200,
        ["MoreTabsButton"] = c => ((MoreTabsButton)c).MoreTabsPanel.MoreButton = c.transform,
        ["MatchInfoPage"] = c =>
        {
            var g = ((MatchInfoPage)c).TabGroup;
            Tab<FormationPage>(g, g, MatchInfoPage.FORMATION_TAB_ID);
            Tab<LiveStreamPage>(g, g, MatchInfoPage.LIVESTRAM_TAB_ID);
        },
        ["ShoppingPage"] = c =>
        {
            foreach (var (n, coins) in new[] { (100, 100), (500, 500), (1000, 1050), (2000, 2200), (4000, 4600), (10000, 12000) })
            {
                var cell = Add<ShoppingCell>(Child(((ShoppingPage)c).ScrollView.content, "prod" + n + "coin"));
                cell.ItemId = cell.name;
                cell.CoinsValue.text = coins.ToString();
                ClickEvent(cell.gameObject).AddPersistentListener(cell, "Buy", cell.ItemId);
            }
        },
        ["ChallengeRewardPopup"] = c =>
        {
            var p = (ChallengeRewardPopup)c;
            p.Background.gameObject.AddComponent<CanvasGroup>();
            p.CollectButton.gameObject.AddComponent<CanvasGroup>();
        },
        ["TutorialManager"] = c =>
        {
            foreach (var f in c.GetType().GetFields().Where(f => f.Name.StartsWith("Highlight"))) (f.GetValue(c) as GameObject)?.SetActive(false);
        },
    };

    static readonly HashSet<Component> done = new();

    public static void Register()
    {
        EngineHost.RegisterScene(0, () => Build(typeof(MessagePanel), typeof(LoadingPanel)));
        EngineHost.RegisterScene(1, () => Build(typeof(PoolingSystem), typeof(SoundManager), typeof(InitalSettingsPanel),
            typeof(MessagePanel), typeof(ConfirmationPopup), typeof(LoadingView)));
        EngineHost.RegisterScene(2, () => Build(typeof(PoolingSystem), typeof(SoundManager), typeof(AdsManager), typeof(HeaderPanel),
            typeof(MainTabPanel), typeof(ManageFavsPage), typeof(SearshResultPage), typeof(MatchInfoPage), typeof(PlaceBetPopup),
            typeof(SelectionMenu), typeof(CollectPopup), typeof(RewardCollectPopup), typeof(ChallengeRewardPopup),
            typeof(DailyChallengePopup), typeof(WeeklyChallengePopup), typeof(MonthlyChallengePopup), typeof(SearchComponent),
            typeof(NotificationBar), typeof(TutorialManager), typeof(CollectCoinsAnimation), typeof(MessagePanel),
            typeof(ConfirmationPopup), typeof(LoadingView), typeof(CustomizedRawImage)));
    }

    static void Build(params Type[] roots)
    {
        done.Clear();
        foreach (var t in roots) Add(new GameObject(t.Name), t);
    }

    static GameObject Child(Component parent, string name)
    {
        var g = new GameObject(name.StartsWith("m_") ? name.Substring(2) : name);
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    static T Add<T>(GameObject g) where T : Component => (T)Add(g, typeof(T));

    // Adds the component (if missing), then sets up every component of the object not yet set up.
    static Component Add(GameObject g, Type t)
    {
        var c = g.GetComponent(t) ?? g.AddComponent(t);
        while (g.GetComponents<Component>().FirstOrDefault(y => !(y is Transform) && !done.Contains(y)) is Component x)
        {
            done.Add(x);
            if (Pre.TryGetValue(x.GetType().Name, out var pre)) pre(x);
            Fill(x);
            if (Post.TryGetValue(x.GetType().Name, out var post)) post(x);
            Wire(x);
        }
        return c;
    }

    static void Fill(Component c)
    {
        for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
            foreach (var f in t.GetFields(All).OrderBy(f => !PanelRows.Any(r => r[0] == t.Name && r[1] == f.Name)))
            {
                Type ft = f.FieldType;
                string key = t.Name + "." + f.Name;
                if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))
                    || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || (Object)f.GetValue(c) != null || Skip.Contains(key)) continue;
                var row = PanelRows.FirstOrDefault(r => r[0] == t.Name && r.Skip(2).Contains(f.Name));
                object panel = row == null ? c : t.GetField(row[1], All).GetValue(c);
                Component p = panel as Component ?? ((GameObject)panel).transform;
                f.SetValue(c, t == typeof(PoolingSystem) || Prefabs.Contains(key) ? Prefab(ft)
                    : ft == typeof(GameObject) ? Child(p, f.Name)
                    : typeof(Transform).IsAssignableFrom(ft) ? Child(p, f.Name).transform
                    : typeof(Component).IsAssignableFrom(ft) ? Near(c, ft) ?? Add(Child(p, f.Name), ft)
                    : Asset(ft, f.Name));
            }
    }

    // A component of that type on the object or a parent.
    static Component Near(Component c, Type t)
    {
        for (var x = c.transform; x != null; x = x.parent)
            if (x.GetComponent(t) is Component found) return found;
        return null;
    }

    static Component Prefab(Type t)
    {
        var g = new GameObject(t.Name);
        var c = Add(g, t);
        EngineHost.MarkPrefab(g);
        return c;
    }

    static Object Asset(Type t, string name)
    {
        if (t != typeof(Sprite) && t != typeof(AudioClip) && t != typeof(Texture2D)) return null;
        var a = t == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(t, true);
        a.name = name;
        return a;
    }

    static void Snap<T>(Component c) where T : Component
    {
        var view = Add<ScrollRect>(Child(c, "ScrollView"));
        view.content.gameObject.AddComponent<GridLayoutGroup>().cellSize = new Vector2(100, 100);
        c.GetType().GetField("ScrollView").SetValue(c, view);
        c.GetType().GetField(typeof(T).Name).SetValue(c, Add<T>(view.gameObject));
    }

    // A tab button under parent, its body (holding the page, onShow to the page's OnShow) under the group's content.
    static void Tab<T>(TabGroup g, Component parent, string id, bool on = false, bool more = false) where T : Component
    {
        var body = Child(g.content, id + "Body").AddComponent<TabBody>();
        body.onShow.AddPersistentListener(Add<T>(body.gameObject), "OnShow");
        var b = Child(parent, id).AddComponent<TabButton>();
        b.Id = id;
        b.m_body = body;
        b.m_MoreTabsGroup = more;
        typeof(TabButton).GetField("m_IsOn", All).SetValue(b, on);
        Child(b, "Label").AddComponent<Text>().text = id;
        Add<TabButton>(b.gameObject);
    }

    static UnityEventBase ClickEvent(GameObject g) =>
        g.GetComponents<Component>().Select(x => x.GetType().GetProperty("onClick")?.GetValue(x)).OfType<UnityEventBase>().FirstOrDefault()
        ?? g.AddComponent<Button>().onClick;

    static void Wire(Component c)
    {
        foreach (var r in Rows.Where(r => r[0].Split('|').Contains(c.GetType().Name)))
        {
            object src = r[1] == "." ? c : r[1].Split('.').Aggregate((object)c, Commands.Get);
            var e = src as UnityEventBase ?? ClickEvent(src as GameObject ?? ((Component)src).gameObject);
            int dot = r[2].LastIndexOf('.');
            var target = dot < 0 ? c : (Object)Commands.Get(c, r[2].Substring(0, dot));
            e.AddPersistentListener(target, r[2].Substring(dot + 1), r.Length < 4 ? null : int.TryParse(r[3], out int n) ? n : r[3]);
        }
    }
}
