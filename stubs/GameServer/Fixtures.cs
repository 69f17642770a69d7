// Game server stand-in: the fixture list (matches, odds, lineups, events) made from Teams.json, and its JSON.
using System.Text.Json;

namespace GameServer;

class Team { public string Id, Name, League; public int N; }

record Ev(string Type, int Min, int Extra, string Player, bool Home)
{
    // Minutes after kickoff at which the event happens: 45 min, 15 min half time, 45 min, FULL_TIME at 110.
    public double Real => Type == "FULL_TIME" ? Fixtures.Length : Min < 45 || Type == "HALF_TIME_STARTED" ? Min + Extra : Min + Extra + 15;
}

class M
{
    public string Id, League;
    public Team H, A;
    public DateTime Kick;
    public int HF, AF;
    public double HO, DO, AO;
    public List<Ev> Ev = new();
    public string State(DateTime now) { var e = (now - Kick).TotalMinutes; return e < 0 ? "NON_STARTED" : e < Fixtures.Length ? "LIVE" : "FINISHED"; }
    public string Result => HF > AF ? "HOME" : HF < AF ? "AWAY" : "DRAW";
}

class Fixtures
{
    public const double Length = 110;
    public readonly List<M> All = new();
    public readonly Dictionary<string, M> ById = new();
    public readonly Dictionary<string, Team> Teams = new();
    public readonly HashSet<string> Leagues = new();

    static readonly string[] First = { "Anton", "Bruno", "Carl", "Dario", "Emil", "Felix", "Goran", "Hugo", "Ivo", "Jonas", "Kai", "Lars", "Milo", "Nils", "Oskar", "Pavel", "Rafael", "Sven", "Tomas", "Viktor" };
    static readonly string[] Last = { "Brekke", "Castell", "Dorn", "Esposa", "Falk", "Gruber", "Holm", "Ivers", "Jansen", "Kessler", "Lund", "Moreau", "Novak", "Ortega", "Petrov", "Quist", "Rasmus", "Strand", "Torvik", "Ulrich", "Varga", "Wendt" };
    static readonly (int X, int Y, string L)[] Pos = { (1, 3, "Goalkeeper"), (2, 1, "LB"), (2, 2, "CD-L"), (2, 4, "CD-R"), (2, 5, "RB"), (3, 2, "CM-L"), (3, 3, "CM"), (3, 4, "CM-R"), (5, 1, "LF"), (5, 3, "Forward"), (5, 5, "RF") };

    // Today: kickoffs spread around now (minutes); other days: 13:00 for every day, 17:30 for days -3..7.
    // Each league's ordered pairings are used once, so no match id repeats.
    public Fixtures(string teamsPath, DateTime now)
    {
        var lg = new List<(string Id, List<Team> T)>();
        using (var doc = JsonDocument.Parse(File.ReadAllText(teamsPath)))
            foreach (var l in doc.RootElement.GetProperty("leagues").EnumerateArray())
            {
                var id = l.GetProperty("id").GetString();
                var ts = l.GetProperty("teams").EnumerateArray().Select((t, i) => new Team { Id = t.GetProperty("id").GetString(), Name = t.GetProperty("name").GetString(), League = id, N = Teams.Count + i }).ToList();
                foreach (var t in ts) Teams[t.Id] = t;
                Leagues.Add(id);
                lg.Add((id, ts));
            }
        int L = lg.Count;
        var used = new int[L];
        var today = now.Date;
        void Add(int li, DateTime local)
        {
            var ts = lg[li].T; int n = ts.Count, k = used[li];
            if (n < 2 || k >= n * (n - 1)) return;
            used[li]++;
            int g = 1 + k / n, i = k % n;
            i = i < (n + 1) / 2 ? 2 * i : 2 * (i - (n + 1) / 2) + 1;
            Make(lg[li].Id, ts[i], ts[(i + g) % n], local);
        }
        int[] offs = { -200, 45, -50, 150, -130, 300 };
        for (int li = 0; li < L; li++)
            for (int j = 0; j < 2; j++)
            {
                var t = now.AddMinutes(offs[(2 * li + j) % 6]);
                t = t < today ? today : t > today.AddMinutes(1439) ? today.AddMinutes(1439) : t;
                Add(li, t);
            }
        var days = Enumerable.Range(-7, 22).Where(d => d != 0).OrderBy(Math.Abs).ToList();
        foreach (var d in days) Add(((d % L) + L) % L, today.AddDays(d).AddHours(13));
        foreach (var d in days.Where(d => d >= -3 && d <= 7)) Add((((d + 1) % L) + L) % L, today.AddDays(d).AddHours(17.5));
        All.Sort((a, b) => a.Kick.CompareTo(b.Kick));
    }

    void Make(string league, Team h, Team a, DateTime local)
    {
        var m = new M { Id = league + "$" + h.Id + "$" + a.Id, League = league, H = h, A = a };
        m.Kick = new DateTime(local.Year, local.Month, local.Day, local.Hour, local.Minute, 0, DateTimeKind.Local).ToUniversalTime();
        var r = new Random(m.Id.Aggregate(17, (x, c) => x * 31 + c));
        m.HF = r.Next(4); m.AF = r.Next(3);
        double s = r.NextDouble();
        m.HO = Math.Round(1.3 + 3 * s, 2); m.AO = Math.Round(1.3 + 3 * (1 - s) + r.NextDouble(), 2); m.DO = Math.Round(2.8 + r.NextDouble(), 2);
        int Min() { int x = r.Next(1, 89); return x >= 45 ? x + 1 : x; }
        void Goals(int n, Team t, bool home) { for (int i = 0; i < n; i++) m.Ev.Add(new("GOAL", Min(), 0, Name(t, r.Next(5, 11)), home)); }
        Goals(m.HF, h, true); Goals(m.AF, a, false);
        for (int i = r.Next(1, 4); i > 0; i--) { bool home = r.Next(2) == 0; m.Ev.Add(new("YELLOW_CARD", Min(), 0, Name(home ? h : a, r.Next(1, 11)), home)); }
        for (int i = 0; i < 4; i++) m.Ev.Add(new("SUBSTITUTION", r.Next(55, 86), 0, Name(i < 2 ? h : a, 11 + i % 2), i < 2));
        m.Ev.Add(new("HALF_TIME_STARTED", 45, r.Next(3), "", false));
        m.Ev.Add(new("FULL_TIME", 90, r.Next(1, 5), "", false));
        m.Ev = m.Ev.OrderBy(e => e.Real).ToList();
        All.Add(m); ById[m.Id] = m;
    }

    static string Name(Team t, int i) => First[(t.N * 3 + i * 7) % First.Length] + " " + Last[(t.N * 5 + i) % Last.Length];

    static object Lineup(Team t) => Enumerable.Range(0, 16).Select(i => new { playerName = Name(t, i), playerPosition = i < 11 ? Pos[i].L : "SUB", shirtNumber = i + 1, posX = i < 11 ? Pos[i].X : 0, posY = i < 11 ? Pos[i].Y : 0 });

    string Form(Team t, DateTime before, DateTime now) => string.Concat(All.Where(x => (x.H == t || x.A == t) && x.Kick < before && x.State(now) == "FINISHED")
        .TakeLast(5).Select(x => x.HF == x.AF ? 'D' : (x.HF > x.AF) == (x.H == t) ? 'W' : 'L'));

    public object Json(M m, DateTime now, string baseUrl)
    {
        var st = m.State(now); double e = (now - m.Kick).TotalMinutes;
        var evs = st == "NON_STARTED" ? new List<Ev>() : m.Ev.Where(v => v.Real <= e).ToList();
        bool fin = st == "FINISHED", lineups = e > -60;
        var k = m.Kick;
        return new
        {
            id = m.Id, leagueId = m.League, status = st, homeId = m.H.Id, awayId = m.A.Id, homeName = m.H.Name, awayName = m.A.Name,
            homeImage = baseUrl + "/FVB/images/" + m.H.Id + ".png", awayImage = baseUrl + "/FVB/images/" + m.A.Id + ".png",
            homeScore = evs.Count(v => v.Type == "GOAL" && v.Home), awayScore = evs.Count(v => v.Type == "GOAL" && !v.Home),
            homeFTScore = fin ? m.HF : -1, awayFTScore = fin ? m.AF : -1, homeOdd = m.HO, drawOdd = m.DO, awayOdd = m.AO,
            homeForm = Form(m.H, m.Kick, now), awayForm = Form(m.A, m.Kick, now),
            startingDate = new { year = k.Year, monthValue = k.Month, dayOfMonth = k.Day, hour = k.Hour, minute = k.Minute },
            matchEvents = evs.Select(v => new { type = v.Type, minute = v.Min, extraMinute = v.Extra, player = v.Player, homeEvent = v.Home }),
            homeFormation = lineups ? Lineup(m.H) : Array.Empty<object>(), awayFormation = lineups ? Lineup(m.A) : Array.Empty<object>()
        };
    }
}
