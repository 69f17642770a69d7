using System.Collections.Generic;

public class UrlBuilder
{
    /// <summary>
    /// Builds the query string ("?a=1&b=2") that is appended to a GET request's URL.
    /// </summary>
    public static string GetBuiltUrl(Dictionary<string, string> parameters)
    {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> parameter in parameters)
        {
            pairs.Add(parameter.Key + "=" + parameter.Value);
        }

        return "?" + string.Join("&", pairs.ToArray());
    }
}
