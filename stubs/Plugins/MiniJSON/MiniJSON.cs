// Stand-in for the MiniJSON plugin: Json.Deserialize turns JSON text into Dictionary<string, object>,
// List<object>, string, long or double, bool and null (null also for text that is not JSON). Uses the SimpleJSON
// stand-in's parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { return Convert(JSON.Parse(json)); }
            catch (FormatException) { return null; }
        }

        static object Convert(JSONNode n)
        {
            if (n is JSONClass o) return o.items.ToDictionary(p => p.Key, p => Convert(p.Value));
            if (n is JSONArray a) return a.items.Select(Convert).ToList();
            if (!(n is JSONData d)) return null;
            string v = d.Value;
            if (d.quoted) return v;
            if (v == "true" || v == "false") return v == "true";
            if (long.TryParse(v, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l)) return l;
            return double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
