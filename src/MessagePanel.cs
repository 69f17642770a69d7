/*
 * Shows a text message in a popup whenever a SHOW_MESSAGE event is broadcast.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePanel : BasePopup
{
    public Text MessegeText;

    private void Awake ()
    {
        Hide ();
        GlobalEventManager.AddListener<string> (GlobalEvent.SHOW_MESSAGE, Show);
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<string> (GlobalEvent.SHOW_MESSAGE, Show);
    }

    void Show (string message)
    {
        MessegeText.text = message;
        ShowAnimated ();
    }

}
