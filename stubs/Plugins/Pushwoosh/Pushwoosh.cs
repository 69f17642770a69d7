// Stand-in for the Pushwoosh push-notification plugin: RegisterForPushNotifications answers on the next frame with
// the device's HWID (a GUID made once and kept in the data folder); the host delivers a push message (its JSON)
// with DeliverPush, which raises OnPushNotificationsReceived.
using System;
using System.IO;
using UnityEngine;

public class Pushwoosh : MonoBehaviour
{
    public static string ApplicationCode;
    public static string GcmProjectNumber;
    static Pushwoosh instance;

    public event Action<string> OnRegisteredForPushNotifications;
    public event Action<string> OnFailedToRegisteredForPushNotifications;
    public event Action<string> OnPushNotificationsReceived;

    public static Pushwoosh Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("Pushwoosh");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Pushwoosh>();
            }
            return instance;
        }
    }

    public string HWID
    {
        get
        {
            string path = Path.Combine(Application.persistentDataPath, "pushwoosh_hwid");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            }
            return File.ReadAllText(path).Trim();
        }
    }

    public void RegisterForPushNotifications() => EngineHost.Post(() =>
    {
        if (string.IsNullOrEmpty(ApplicationCode) || string.IsNullOrEmpty(GcmProjectNumber))
            OnFailedToRegisteredForPushNotifications?.Invoke("Pushwoosh application code or GCM project number not set");
        else
            OnRegisteredForPushNotifications?.Invoke(HWID);
    });

    public void DeliverPush(string json) => OnPushNotificationsReceived?.Invoke(json);
}
