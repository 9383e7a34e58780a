// SpriteTouch: a tap (press and release) on this object's 2D collider calls onTouchClick.
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Calls onTouchClick when the left button is both pressed and released over this object's enabled
/// 2D collider, as seen through Camera.main; there is no topmost-collider or uGUI check, so every
/// overlapping SpriteTouch fires.
/// </summary>
public class SpriteTouch : MonoBehaviour {
    public UnityEvent onTouchClick = new UnityEvent();

    private bool pressed;

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            // Each press resets the flag, so a release counts only after a press that began on
            // this collider, however long it was held.
            pressed = MouseOnSelf();
        } else if (pressed && Input.GetMouseButtonUp(0)) {
            pressed = false;
            if (MouseOnSelf()) onTouchClick.Invoke();
        }
    }

    private bool MouseOnSelf() {
        Collider2D col = GetComponent<Collider2D>();
        return col && col.enabled && col.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }
}
