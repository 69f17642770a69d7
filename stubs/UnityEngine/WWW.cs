// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient, run in the background; the result
// is handed over at the start of a frame (isDone, error, text, bytes, texture, responseHeaders).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's WWW, this class is not IDisposable, so it cannot be put in a using block or
    /// disposed to abort the request.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false });

        public WWW(string url) : this(url, (byte[])null, false) { }
        public WWW(string url, WWWForm form) : this(url, form.data, true) { }
        public WWW(string url, byte[] postData) : this(url, postData, true) { }

        WWW(string url, byte[] body, bool post)
        {
            this.url = url;
            EngineHost.pending++;
            int gen = EngineHost.generation;
            Task.Run(async () =>
            {
                byte[] b = Array.Empty<byte>();
                string err = null;
                var h = new Dictionary<string, string>();
                try
                {
                    var req = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, url);
                    if (post)
                    {
                        req.Content = new ByteArrayContent(body ?? Array.Empty<byte>());
                        req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    using var r = await http.SendAsync(req);
                    b = await r.Content.ReadAsByteArrayAsync();
                    string status = (int)r.StatusCode + " " + r.ReasonPhrase;
                    h["STATUS"] = "HTTP/" + r.Version + " " + status;
                    foreach (var x in r.Headers.Concat(r.Content.Headers)) h[x.Key.ToUpperInvariant()] = string.Join(", ", x.Value);
                    if (!r.IsSuccessStatusCode) err = status;
                }
                catch (Exception e) { err = e.Message; }
                EngineHost.Post(() =>
                {
                    if (gen != EngineHost.generation) return;
                    bytes = b; error = err; responseHeaders = h; isDone = true;
                    EngineHost.pending--;
                });
            });
        }

        public string url { get; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture => Texture2D.FromImage(bytes);
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public override bool keepWaiting => !isDone;

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}
