using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of pages and popups that a tab change closes: Show records it as open, Close forgets it.
/// </summary>
public class Closeable : MonoBehaviour
{
    private static List<Closeable> opened = new List<Closeable>();

    protected virtual void Show()
    {
        if (!opened.Contains(this))
        {
            opened.Add(this);
        }
    }

    public virtual void Close()
    {
        opened.Remove(this);
    }

    public static void CloseAll()
    {
        opened.RemoveAll(closeable => closeable == null);
        foreach (Closeable closeable in opened.ToArray())
        {
            closeable.Close();
        }
    }
}
