/*
 * Runs a WWW request as a coroutine on an object that survives scene loads and, once the request
 * finishes, hands it to an optional callback.
 */
using System.Collections;
using UnityEngine;

public class Communicator : MonoBehaviour
{
    public delegate void Callback(WWW www);

    void Start()
    {
        DontDestroyOnLoad(this);
    }

    public void ExecuteCall(WWW www, Callback callback = null)
    {
        StartCoroutine(RunWWWCall(www, callback));
    }

    IEnumerator RunWWWCall(WWW www, Callback callback)
    {
        yield return www;

        if (callback != null)
        {
            // The callback receives the WWW whether or not the request failed; no error check
            // happens here.
            callback(www);
        }
    }
}
