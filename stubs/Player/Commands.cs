// Stand-in for a phone's screen and a person's taps: the Player's typed commands (screen, list, tap, click,
// set, push, wait, quit), each run between frames. Execute returns what the command prints.
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs one typed command between frames, splitting the line into words with quoted text kept whole
/// and choosing the action by the first word. Components are found through Active, which walks the
/// scene roots depth first, skipping inactive objects and disabled behaviours; "TYPE#N" picks the
/// N-th of these, and dotted paths follow fields, then indexer-free properties, up the base types.
/// Tap calls the first public method of that name whose argument count matches and whose arguments
/// all convert through Convert (string, enum, bool, primitive, decimal or "null"). Wait runs the
/// seconds times 30 frames, rounded. Failures return "error: ..." text, while an exception thrown
/// inside a reflected call is printed under "exception" and gives empty output.
/// </summary>
public static class Commands
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Frames follow the wall clock (30 a second); tests may turn this off to run game time faster.
    public static bool RealTime = true;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double next;

    class Error : Exception { public Error(string m) : base(m) { } }

    // One frame of 1/30 s, then a sleep until the frame's time has come.
    public static void Frame()
    {
        EngineHost.RunFrame(1 / 30f);
        if (!RealTime) return;
        double now = clock.Elapsed.TotalMilliseconds;
        next = Math.Max(next + 1000 / 30.0, now - 100);
        if (next > now) Thread.Sleep((int)(next - now));
    }

    public static string Execute(string line)
    {
        var w = Regex.Matches(line ?? "", "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        if (w.Length == 0) return "";
        string rest = Regex.Replace(line, @"^\s*\S+\s*", "").Trim();
        try
        {
            switch (w[0])
            {
                case "screen":
                    return string.Join("\n", Active(typeof(Text)).Cast<Text>().Where(t => t.text != "").Select(t => Path(t) + ": " + t.text.Replace("\n", "\\n")));
                case "list":
                    return string.Join("\n", Active(TypeOf(Arg(w, 1))).Select((c, i) => "#" + i + " " + Path(c)));
                case "tap":
                    return Tap(Pick(Arg(w, 1)), Arg(w, 2), w.Skip(3).ToArray());
                case "click":
                    var o = Resolve(Arg(w, 1));
                    var go = o as GameObject ?? (o as Component)?.gameObject;
                    if (go == null) throw new Error(w[1] + " is not an object");
                    EngineHost.Click(go);
                    return "";
                case "set":
                    string spec = Arg(w, 1), value = Regex.Replace(rest, @"^\S+\s?", "");
                    int dot = spec.LastIndexOf('.');
                    if (dot < 0) throw new Error("usage: set TYPE[#N].FIELD[.MEMBER] VALUE");
                    Set(Resolve(spec.Substring(0, dot)), spec.Substring(dot + 1), value);
                    return "";
                case "push":
                    Pushwoosh.Instance.DeliverPush(rest);
                    return "";
                case "wait":
                    double s = double.Parse(Arg(w, 1), CultureInfo.InvariantCulture);
                    for (long n = (long)Math.Round(s * 30); n > 0; n--) Frame();
                    return "";
                case "quit":
                    return "";
                default:
                    throw new Error("unknown command " + w[0] + " (screen, list, tap, click, set, push, wait, quit)");
            }
        }
        catch (TargetInvocationException e)
        {
            EngineHost.Print("exception", e.InnerException.ToString());
            return "";
        }
        catch (Exception e)
        {
            return "error: " + (e is Error ? "" : e.GetType().Name + ": ") + e.Message;
        }
    }

    static string Arg(string[] w, int i) => i < w.Length ? w[i] : throw new Error("missing argument to " + w[0]);

    // A class name of the game's assembly or the engine's; the global-namespace class wins a tie.
    static Type TypeOf(string name)
    {
        var t = new[] { typeof(GameConstants).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
            .Where(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x))
            .OrderBy(x => x.Namespace != null).FirstOrDefault();
        return t ?? throw new Error("no component type " + name);
    }

    // Active components of a type in hierarchy order.
    public static List<Component> Active(Type type)
    {
        var found = new List<Component>();
        void Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            found.AddRange(t.GetComponents<Component>().Where(c => type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)));
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i));
        }
        foreach (var g in EngineHost.SceneRoots) Walk(g.transform);
        return found;
    }

    public static string Path(Component c)
    {
        var names = new List<string>();
        for (var t = c.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
        return string.Join("/", names);
    }

    // "TYPE[#N]": the N-th active component of TYPE.
    static Component Pick(string spec)
    {
        var p = spec.Split('#');
        var list = Active(TypeOf(p[0]));
        int n = p.Length > 1 ? int.Parse(p[1]) : 0;
        return n < list.Count ? list[n] : throw new Error("no active " + spec + " (" + list.Count + " found)");
    }

    // "TYPE[#N][.MEMBER...]": the component, or what its members lead to.
    static object Resolve(string spec)
    {
        var p = spec.Split('.');
        object o = Pick(p[0]);
        foreach (var m in p.Skip(1)) o = Get(o, m);
        return o;
    }

    internal static object Get(object o, string name)
    {
        if (o == null) throw new Error("null before ." + name);
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, All);
            if (f != null) return f.GetValue(o);
            var p = t.GetProperty(name, All);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(o);
        }
        throw new Error(o.GetType().Name + " has no member " + name);
    }

    static void Set(object o, string name, string value)
    {
        if (o == null) throw new Error("null before ." + name);
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, All);
            if (f != null) { f.SetValue(o, Convert(value, f.FieldType)); return; }
            var p = t.GetProperty(name, All);
            if (p != null && p.CanWrite) { p.SetValue(o, Convert(value, p.PropertyType)); return; }
        }
        throw new Error(o.GetType().Name + " has no settable member " + name);
    }

    static string Tap(Component c, string method, string[] args)
    {
        foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method && m.GetParameters().Length == args.Length))
        {
            object[] a;
            try { a = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray(); }
            catch (Exception) { continue; }
            var r = m.Invoke(c, a);
            return m.ReturnType == typeof(void) ? "" : r?.ToString() ?? "null";
        }
        throw new Error(c.GetType().Name + " has no public method " + method + " taking " + args.Length + " argument(s) of those types");
    }

    static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(bool)) return bool.Parse(s);
        if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        if (s == "null" && !t.IsValueType) return null;
        throw new Error("cannot make a " + t.Name + " of " + s);
    }
}
