// Stand-in for Unity Ads (UnityEngine.Advertisements): every placement is ready, and a shown ad reports Finished
// to the options' resultCallback on the next frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options) =>
            EngineHost.Post(() => options?.resultCallback?.Invoke(ShowResult.Finished));
    }
}
