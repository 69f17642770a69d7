/*
 * Pages hide on Start, become active in Show, and GoBack plays a click, then closes and hides.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseMainPage : Closeable {
    protected BaseMainPage() {}
    void Start() {
        // Hide runs before ExtraStart, so subclass setup sees an inactive object.
        Hide();
        ExtraStart();
    }
    void OnDestroy() {        
        ExtraDestroy();
    }
    public virtual void GoBack() {
        GlobalEventManager.Broadcast(GlobalEvent.PLAY_CLICK_SOUND);
        Close();
    }
    public override void Close() {
        base.Close();
        Hide();
    }
    protected override void Show() {
        // The object is activated first, so base.Show runs on an active object.
        this.gameObject.SetActive(true);
        base.Show();
    }
    void Hide() {
        this.gameObject.SetActive(false);
    }
    protected virtual void ExtraStart() {}
    protected virtual void ExtraDestroy() {}
}
