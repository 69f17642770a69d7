// Stand-in for small UnityEngine pieces: Time, Debug (to EngineHost.Print), Application (an Android player),
// Input (the host's clicks), attributes, CanvasGroup (alpha), AudioSource/AudioClip (Play prints the clip) and ParticleSystem
// (keeps the particles it is given; no simulation).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print("log", message?.ToString() ?? "Null");
        public static void LogWarning(object message) => EngineHost.Print("warning", message?.ToString() ?? "Null");
        public static void LogError(object message) => EngineHost.Print("error", message?.ToString() ?? "Null");
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static string persistentDataPath => EngineHost.DataPath;
        /// <summary>
        /// Fixed to Android in this stub whatever the host is, unlike Unity, which reports the
        /// platform running the player.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Input
    {
        internal static bool mouseUp;
        /// <summary>
        /// Only button 0 can report a release here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public class AudioClip : Object { AudioClip() { } }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float spatialBlend { get; set; }
        public float volume { get; set; } = 1;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;

        /// <summary>
        /// Instead of playing audio, this stub prints the clip name through EngineHost.Print.
        /// </summary>
        public void Play()
        {
            if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
            else if (clip != null) EngineHost.Print("sound", clip.name);
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle { public Vector3 position; public float remainingLifetime; }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public int maxParticles { get => ps.max; set => ps.max = value; }
        }

        [SerializeField] int max = 1000;
        Particle[] particles = new Particle[0];

        public MainModule main => new MainModule(this);
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets the flag; unlike Unity, playing emits and simulates no particles.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Length);
            Array.Copy(particles, buffer, n);
            return n;
        }

        public void SetParticles(Particle[] buffer, int size) =>
            particles = buffer.Take(Math.Min(size, max)).Where(p => p.remainingLifetime > 0).ToArray();
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute { public FormerlySerializedAs(string oldName) { } }
}

namespace UnityEngine.Assertions
{
    // The scripts import this namespace but call nothing in it.
    public static class Assert { }
}
