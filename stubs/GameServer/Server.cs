// Game server stand-in: the game's HTTP API under /FVB (accounts, bets, favourites, settings, challenges, coins), state in memory.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer;

class Pl
{
    public int Id, Wins, Answered, Cur = -1;
    public string Name;
    public double Coins, Profit;
    public DateTime Due = DateTime.UtcNow;
    public Settings S;
    public List<BetR> Bets = new();
    public List<Fav> Favs = new();
}
class Settings { public int Id; public string Push; public bool Team, League, Chal = true, Tut; }
class BetR { public int Id; public string MatchId, Odd, Status = "PENDING"; public double Value, H, D, A; public bool Collected; }
class Fav { public int Id; public string ItemId, Type; }
class Acc { public string Pass; public Pl P; }
record Res(int Code, string Msg, object Data, string Token = null);
record Req(Dictionary<string, string> F, Pl P, string Base, DateTime Now) { public string this[string k] => F.TryGetValue(k, out var v) ? v : null; }
record Ch(string Type, string Answer, Dictionary<string, object> F);

public static class Server
{
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAEklEQVR42mP4//8/AzJmIF0AAHImL9Fd8LZHAAAAAElFTkSuQmCC");
    static readonly Dictionary<string, int> Packs = new() { ["prod100coin"] = 100, ["prod500coin"] = 500, ["prod1000coin"] = 1050, ["prod2000coin"] = 2200, ["prod4000coin"] = 4600, ["prod10000coin"] = 12000 };
    static readonly Dictionary<string, int> Rewards = new() { ["DAILY"] = 50, ["WEEKLY"] = 100, ["MONTHLY"] = 200 };
    static readonly Ch[] Challenges =
    {
        D(1, "2 - 1", "0 - 0", "1 - 3", 1986, 6, 14, "NOR", "Norland", "OST", "Ostria", "Sudmark", "Group B"),
        W(3, "Luka Varga", "Anton Brekke", "Emil Dorn", 1990, 7, 11, "OST", "Ostria", "NOR", "Norland", 67, 2, "Valdoria"),
        Mo(5, "3 May 1979", "12 October 1981", "21 June 1977", "Norland", "Henrik", "Solberg", "The Lighthouse", true),
        D(2, "3 - 2", "1 - 1", "0 - 1", 1998, 7, 2, "SUD", "Sudmark", "VAL", "Valdoria", "Norland", "Quarter-finals"),
        W(4, "Pavel Novak", "Sven Strand", "Oskar Holm", 2002, 6, 30, "VAL", "Valdoria", "SUD", "Sudmark", 81, 0, "Ostria"),
        Mo(6, "9 September 2006", "2 April 2004", "17 November 2008", "Sudmark", "Rafael", "Ortega", "NA", false),
    };

    static Ch C(int id, string type, string a, string b, string c, object[] kv)
    {
        var f = new Dictionary<string, object> { ["id"] = id, ["challengeType"] = type };
        var o = new[] { a, b, c }.OrderBy(x => (x.Length * 7 + id) % 5).ToArray();
        for (int i = 0; i < 3; i++) f["option" + (i + 1)] = o[i];
        for (int i = 0; i < kv.Length; i += 2) f[(string)kv[i]] = kv[i + 1];
        return new Ch(type, a, f);
    }
    static Ch D(int id, string a, string b, string c, int y, int mo, int d, string t1, string n1, string t2, string n2, string host, string grp) =>
        C(id, "DAILY", a, b, c, new object[] { "year", y, "month", mo, "day", d, "team1Id", t1, "team1Name", n1, "team2Id", t2, "team2Name", n2, "hostCountry", host, "group", grp });
    static Ch W(int id, string a, string b, string c, int y, int mo, int d, string st, string sn, string ot, string on, int time, int order, string host) =>
        C(id, "WEEKLY", a, b, c, new object[] { "year", y, "month", mo, "day", d, "scorerTeamId", st, "scorerTeam", sn, "otherTeamId", ot, "otherTeam", on, "time", time, "goalOrder", order, "hostCountry", host });
    static Ch Mo(int id, string a, string b, string c, string country, string first, string last, string nick, bool firstCap) =>
        C(id, "MONTHLY", a, b, c, new object[] { "countryName", country, "firstName", first, "lastName", last, "nickName", nick, "firstCap", firstCap });

    static long Ms(DateTime utc) => new DateTimeOffset(utc.ToUniversalTime()).ToUnixTimeMilliseconds();
    static Res Ok(object data, string msg = "OK") => new(200, msg, data);
    static Res No(int code, string msg) => new(code, msg, null);

    // The user names the server takes: letters, digits and _ . @ -
    static bool UserName(string name) => Regex.IsMatch(name ?? "", @"^[\w.@-]+$");

    public static WebApplication Start(string url, bool maintenance = false, string teamsPath = null)
    {
        var b = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        b.Logging.ClearProviders();
        b.WebHost.UseUrls(url);
        var app = b.Build();
        var fx = new Fixtures(teamsPath ?? Path.Combine(AppContext.BaseDirectory, "Teams.json"), DateTime.Now);
        var users = new Dictionary<string, Acc>();
        var tokens = new Dictionary<string, Pl>();
        int ids = 0;

        void R(string verb, string path, Func<Req, Res> h, bool auth = true) =>
            app.MapMethods("/FVB" + path, new[] { verb }, async (HttpContext c) =>
            {
                var f = c.Request.Query.ToDictionary(q => q.Key, q => (string)q.Value);
                if (c.Request.HasFormContentType) foreach (var q in await c.Request.ReadFormAsync()) f[q.Key] = q.Value;
                Res r;
                if (maintenance) r = No(503, "Server under maintenance");
                else lock (users)
                    {
                        Pl p = null;
                        r = auth && (!f.TryGetValue("ACCESS_TOKEN", out var t) || !tokens.TryGetValue(t, out p)) ? No(401, "Missing or unknown ACCESS_TOKEN")
                            : h(new Req(f, p, c.Request.Scheme + "://" + c.Request.Host, DateTime.UtcNow));
                    }
                if (r.Token != null) c.Response.Headers["ACCESS_TOKEN"] = r.Token;
                return Results.Json(new { resultCode = r.Code, inMaintenance = maintenance, message = r.Msg, data = r.Data });
            });

        M Match(BetR bt) => fx.ById[bt.MatchId];
        BetR Settle(BetR bt, DateTime now)
        {
            var m = Match(bt);
            if (bt.Status == "PENDING" && m.State(now) == "FINISHED") bt.Status = bt.Odd == m.Result ? "WON" : "LOST";
            return bt;
        }
        double OddOf(BetR bt) => bt.Odd == "HOME" ? bt.H : bt.Odd == "AWAY" ? bt.A : bt.D;
        object BetJson(BetR bt, Pl p, DateTime now)
        {
            Settle(bt, now); var m = Match(bt); bool fin = m.State(now) == "FINISHED";
            return new { id = bt.Id, playerId = p.Id, matchId = bt.MatchId, betValue = bt.Value, homeOdd = bt.H, drawOdd = bt.D, awayOdd = bt.A, selectedOdd = bt.Odd, status = bt.Status, collected = bt.Collected, homeFTScore = fin ? m.HF : -1, awayFTScore = fin ? m.AF : -1, matchDate = Ms(m.Kick) };
        }
        object Open(Pl p, DateTime now) => p.Bets.Where(x => !x.Collected).Select(x => BetJson(x, p, now)).ToList();
        object SetJson(Pl p) => new { id = p.S.Id, pushToken = p.S.Push ?? "", teamNotificationEnabled = p.S.Team, leagueNotificationEnabled = p.S.League, challengeNotificationEnabled = p.S.Chal, tutorialSeen = p.S.Tut, nextChallengeDate = Ms(p.Due) };
        object FavJson(Fav v, Pl p) => new { id = v.Id, playerId = p.Id, itemId = v.ItemId, itemType = v.Type };
        object Coins(Pl p) => new { pinchCoins = p.Coins };
        BetR NewBet(M m, string odd, double value) => new BetR { Id = ++ids, MatchId = m.Id, Odd = odd, Value = value, H = m.HO, D = m.DO, A = m.AO };
        Pl NewPlayer(string name)
        {
            var p = new Pl { Id = ++ids, Name = name, Coins = 1000 };
            var now = DateTime.UtcNow;
            var gift = fx.All.LastOrDefault(m => m.State(now) == "FINISHED");
            if (gift != null) p.Bets.Add(NewBet(gift, gift.Result, 50));
            return p;
        }
        bool Num(string s, out double v) => double.TryParse((s ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v) && v > 0;
        bool Flag(string s) => string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || s == "1";
        Res Credit(Pl p, double coins) { p.Coins += coins; return Ok(Coins(p)); }

        app.MapGet("/FVB/images/{name}.png", (string name) => Results.Bytes(Png, "image/png"));
        app.MapFallback(() => Results.Json(new { resultCode = 404, inMaintenance = maintenance, message = "Unknown route", data = (object)null }));

        R("POST", "/register/user", q =>
        {
            if (!UserName(q["username"]) || string.IsNullOrEmpty(q["password"])) return No(400, "A username of letters, digits, _ . @ - and a password required");
            if (users.ContainsKey(q["username"])) return No(403, "User already exists");
            users[q["username"]] = new Acc { Pass = q["password"], P = NewPlayer(q["username"]) };
            return Ok(null, "User registered");
        }, false);
        R("POST", "/register/guest", q =>
        {
            if (string.IsNullOrEmpty(q["deviceId"])) return No(400, "deviceId required");
            var hash = Guid.NewGuid().ToString("N");
            users[hash] = new Acc { Pass = q["deviceId"], P = NewPlayer(hash) };
            return Ok(null, hash);
        }, false);
        R("POST", "/login", q =>
        {
            if (q["username"] == null || !users.TryGetValue(q["username"], out var a) || a.Pass != q["password"]) return No(403, "Wrong username or password");
            var p = a.P; var t = Guid.NewGuid().ToString("N");
            tokens[t] = p;
            var d = new Dictionary<string, object> { ["player"] = new { id = p.Id, userName = p.Name, pinchCoins = p.Coins } };
            if (p.S != null) d["settings"] = SetJson(p);
            d["uncollectedBets"] = Open(p, q.Now);
            d["favourites"] = p.Favs.Select(v => FavJson(v, p)).ToList();
            d["matches"] = fx.All.Select(m => fx.Json(m, q.Now, q.Base)).ToList();
            return new Res(200, "OK", d, t);
        }, false);
        R("POST", "/register/auth/upgradeGuest", q =>
        {
            var name = q["authUsername"];
            if (!UserName(name) || string.IsNullOrEmpty(q["authPassword"])) return No(400, "An authUsername of letters, digits, _ . @ - and an authPassword required");
            if (users.ContainsKey(name)) return No(403, "User already exists");
            foreach (var k in users.Where(kv => kv.Value.P == q.P).Select(kv => kv.Key).ToList()) users.Remove(k);
            q.P.Name = name;
            users[name] = new Acc { Pass = q["authPassword"], P = q.P };
            return Ok(null, "Guest upgraded");
        });
        R("POST", "/logout", q => { if (q["ACCESS_TOKEN"] != null) tokens.Remove(q["ACCESS_TOKEN"]); return Ok(null); }, false);

        R("POST", "/match/getMatches", q => Ok(fx.All.Select(m => fx.Json(m, q.Now, q.Base)).ToList()));
        R("POST", "/match/getMatch", q => fx.ById.TryGetValue(q["matchId"] ?? "", out var m) ? Ok(fx.Json(m, q.Now, q.Base)) : No(404, "Unknown match"));

        Res PlaceOrUpdate(Req q, BetR old)
        {
            var p = q.P;
            if (!fx.ById.TryGetValue(q["matchId"] ?? "", out var m) || old != null && old.MatchId != m.Id) return No(404, "Unknown match");
            if (!Num(q["value"], out var v) || !new[] { "HOME", "DRAW", "AWAY" }.Contains(q["odd"])) return No(400, "Invalid value or odd");
            if (m.State(q.Now) != "NON_STARTED") return No(403, "Match already started");
            if (old == null && p.Bets.Any(x => x.MatchId == m.Id)) return No(400, "A bet on this match already exists");
            v = Math.Round(v, 2);
            double stake = old?.Value ?? 0;
            if (v > p.Coins + stake) return No(400, "Not enough coins");
            p.Coins = Math.Round(p.Coins + stake - v, 2);
            var bt = NewBet(m, q["odd"], v);
            if (old == null) p.Bets.Add(bt);
            else { bt.Id = old.Id; p.Bets[p.Bets.IndexOf(old)] = bt; }
            return Ok(new { player = Coins(p), bet = BetJson(bt, p, q.Now), update = old != null });
        }
        BetR Find(Req q) => int.TryParse(q["betId"], out var id) ? q.P.Bets.FirstOrDefault(x => x.Id == id) : null;
        R("POST", "/player/bet", q => PlaceOrUpdate(q, null));
        R("POST", "/player/updateBet", q =>
        {
            var old = Find(q);
            return old == null ? No(404, "Unknown bet") : old.Collected ? No(403, "Bet already collected") : PlaceOrUpdate(q, old);
        });
        R("POST", "/player/collectBets", q =>
        {
            var p = q.P;
            var wanted = (q["betsIds"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s, out var i) ? i : -1).ToHashSet();
            foreach (var bt in p.Bets.Where(x => wanted.Contains(x.Id) && !x.Collected))
            {
                Settle(bt, q.Now);
                if (bt.Status != "WON" && bt.Status != "LOST") continue;
                bt.Collected = true;
                if (bt.Status != "WON") continue;
                double pay = Math.Round(bt.Value * OddOf(bt), 2);
                p.Coins = Math.Round(p.Coins + pay, 2); p.Profit = Math.Round(p.Profit + pay - bt.Value, 2); p.Wins++;
            }
            return Ok(new { pinchCoins = p.Coins, totalProfit = p.Profit, totalWins = p.Wins });
        });
        R("GET", "/player/getBet", q => Find(q) is BetR bt ? Ok(BetJson(bt, q.P, q.Now)) : No(404, "Unknown bet"));
        R("GET", "/player/getBets", q => Ok(Open(q.P, q.Now)));

        R("POST", "/player/addFavourite", q =>
        {
            string type = q["favType"], item = q["itemId"];
            if (!(type == "TEAM" && item != null && fx.Teams.ContainsKey(item) || type == "LEAGUE" && item != null && fx.Leagues.Contains(item))) return No(404, "Unknown team or league");
            if (q.P.Favs.Any(v => v.Type == type && v.ItemId == item)) return No(403, "Already a favourite");
            var fav = new Fav { Id = ++ids, ItemId = item, Type = type };
            q.P.Favs.Add(fav);
            return Ok(FavJson(fav, q.P));
        });
        R("POST", "/player/removeFavourite", q => q.P.Favs.RemoveAll(v => v.Id.ToString() == q["favId"]) > 0 ? Ok(null) : No(404, "Unknown favourite"));

        R("POST", "/settings/create", q =>
        {
            q.P.S = new Settings { Id = q.P.S?.Id ?? ++ids, Push = q["pushToken"], Team = Flag(q["teamNotificationEnabled"]), League = Flag(q["leagueNotificationEnabled"]), Tut = q.P.S?.Tut ?? false };
            return Ok(SetJson(q.P));
        });
        R("POST", "/settings/updateNotifications", q =>
        {
            if (q.P.S == null) return No(403, "No settings yet");
            q.P.S.Team = Flag(q["teamNotificationEnabled"]); q.P.S.League = Flag(q["leagueNotificationEnabled"]); q.P.S.Chal = Flag(q["challengeNotificationEnabled"]);
            return Ok(SetJson(q.P));
        });
        R("POST", "/settings/tutorialSeen", q =>
        {
            if (q.P.S == null) return No(403, "No settings yet");
            q.P.S.Tut = true;
            return Ok(SetJson(q.P));
        });

        R("GET", "/challenges/getChallenge", q =>
        {
            var p = q.P;
            // A challenge handed out stays due until the next midnight: the game's pending prompt reads that date.
            if (p.Cur < 0 && q.Now >= p.Due) { p.Cur = p.Answered % Challenges.Length; p.Due = DateTime.Today.AddDays(1).ToUniversalTime(); }
            return p.Cur < 0 ? Ok(new { challengeTime = Ms(p.Due) }) : Ok(new { challenge = Challenges[p.Cur].F });
        });
        R("POST", "/challenges/submitAnswer", q =>
        {
            var p = q.P;
            if (p.Cur < 0 || Challenges[p.Cur].F["id"].ToString() != q["challengeId"]) return No(403, "No such pending challenge");
            var ch = Challenges[p.Cur];
            int reward = ch.Answer == q["answer"] ? Rewards[ch.Type] : 0;
            p.Coins += reward; p.Answered++; p.Cur = -1;
            p.Due = DateTime.Today.AddDays(1).ToUniversalTime();
            return Ok(new { reward, player = Coins(p) });
        });

        R("POST", "/purchase/google", q =>
        {
            string id = null;
            try { id = JsonDocument.Parse(JsonDocument.Parse(q["receipt"]).RootElement.GetProperty("signedData").GetString()).RootElement.GetProperty("productId").GetString(); } catch (Exception) { }
            return id != null && id.StartsWith("me.quaridex.fvb.") && Packs.TryGetValue(id[16..], out var n) ? Credit(q.P, n) : No(403, "Invalid receipt");
        });
        R("POST", "/purchase/ios", q =>
        {
            var mt = Regex.Match(q["receipt"] ?? "", @"prod\d+coin");
            return mt.Success && Packs.TryGetValue(mt.Value, out var n) ? Credit(q.P, n) : No(403, "Invalid receipt");
        });
        R("GET", "/ads/player/reward", q => Credit(q.P, 25));

        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}
