/*
 * A yes/no dialog opened by SHOW_CONFIRMATION_POPUP with a message and two callbacks. Confirm runs
 * the confirm callback and clears the cancel callback before closing. Any other route through
 * Close runs the cancel callback when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopup : BasePopup
{
    public Text Message;

    private System.Action confirmCallback;
    private System.Action cancelCallback;

    private void Awake ()
    {
        Hide ();
        GlobalEventManager.AddListener <string, System.Action, System.Action> (GlobalEvent.SHOW_CONFIRMATION_POPUP, Show);
    }

    private void OnDestroy ()
    {
        GlobalEventManager.RemoveListener<string, System.Action, System.Action> (GlobalEvent.SHOW_CONFIRMATION_POPUP, Show);
    }

    public void Show (string message, System.Action confirmCallback, System.Action cancelCallback)
    {
        this.confirmCallback = confirmCallback;
        this.cancelCallback = cancelCallback;
        Message.text = message;
        ShowAnimated ();
    }

    public void Confirm ()
    {
        confirmCallback ();
        // Cleared before Close so that the overridden Close does not also run the cancel callback.
        cancelCallback = null;
        Close ();
    }

    public override void Close ()
    {
        base.Close ();
        // The cancel callback may be null, in which case closing does nothing more.
        if (cancelCallback != null)
        {
            cancelCallback ();
        }
    }
}
