// Stand-in for the Amplitude analytics plugin: each call prints one "analytics" line; an event prints its name
// and its properties as JSON.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class Amplitude
{
    static Amplitude instance;
    public static Amplitude Instance => instance ?? (instance = new Amplitude());

    public bool logging;

    public void init(string apiKey) => EngineHost.Print("analytics", "init " + apiKey);
    public void setUserId(string userId) => EngineHost.Print("analytics", "setUserId " + userId);
    public void logEvent(string evt) => logEvent(evt, null);

    public void logEvent(string evt, IDictionary<string, object> properties) =>
        EngineHost.Print("analytics", evt + " " + JsonSerializer.Serialize(properties ?? new Dictionary<string, object>()));

    public void logRevenue(string productId, int quantity, double price) =>
        logEvent("revenue", new Dictionary<string, object> { ["productId"] = productId, ["quantity"] = quantity, ["price"] = price });
}
