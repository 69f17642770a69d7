// Stand-in for UnityEngine.Resources.Load and the assets it returns: Texture2D and Sprite from PNG files (size
// from the PNG header), TextAsset from .json/.txt files, all under EngineHost.ResourcesPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path, f = Path.Combine(EngineHost.ResourcesPath, path);
            if (cache.TryGetValue(key, out var o)) return (T)o;
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".json", ".txt" })
                    if (o == null && File.Exists(f + ext)) o = new TextAsset(File.ReadAllText(f + ext));
            }
            else if ((typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Sprite)) && File.Exists(f + ".png"))
            {
                var t = Texture2D.FromImage(File.ReadAllBytes(f + ".png"));
                t.name = Path.GetFileName(path);
                o = typeof(T) == typeof(Sprite) ? new Sprite { texture = t } : t;
            }
            // Any T other than TextAsset, Texture2D or Sprite gives null here, where Unity's
            // Resources.Load also loads prefabs, audio clips and other asset types.
            if (o == null) return null;
            o.name = Path.GetFileName(path);
            return (T)(cache[key] = o);
        }
    }

    public class Texture2D : Object
    {
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }

        // A PNG's size is in its IHDR chunk; anything else gives Unity's 8x8 "missing image" texture.
        internal static Texture2D FromImage(byte[] b) => b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'
            ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);

        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
    }

    public class TextAsset : Object
    {
        TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
