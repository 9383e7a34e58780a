// SpriteLayerInputManager: turns a tap on a sprite's collider into a TouchEvent sent to its listener ("OnClick").
using UnityEngine;

public class SpriteLayerInputManager : MonoBehaviour {
    /// <summary>
    /// What a tap hit: the GameObject of the topmost collider under the pointer.
    /// </summary>
    public class TouchEvent {
        public GameObject pointerOnObject;
    }

    /// <summary>
    /// Gets SendMessage("OnClick", TouchEvent); defaults to this GameObject.
    /// </summary>
    public GameObject listener;
    /// <summary>
    /// A release later than this many seconds after the press is not a tap.
    /// </summary>
    public float tapTime = 0.5f;

    private GameObject pressed;
    private float pressTime;

    void Awake() {
        if (!listener) listener = gameObject;
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            // A press over a uGUI element (a popup, the block layer, the menu) is not for the sprites.
            pressed = InputUtil.CheckMouseOnUI() ? null : ObjectUnderMouse();
            pressTime = Time.realtimeSinceStartup;
        } else if (Input.GetMouseButtonUp(0) && pressed) {
            GameObject go = pressed;
            pressed = null;
            if (Time.realtimeSinceStartup - pressTime <= tapTime && ObjectUnderMouse() == go && listener) {
                listener.SendMessage("OnClick", new TouchEvent { pointerOnObject = go }, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private GameObject ObjectUnderMouse() {
        Collider2D col = TopCollider(Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), ~0));
        return col ? col.gameObject : null;
    }

    /// <summary>
    /// The hit drawn on top: the one whose SpriteRenderer has the highest sortingOrder (no renderer counts lowest),
    /// the first on a tie; null when there is none.
    /// </summary>
    public static Collider2D TopCollider(Collider2D[] hits) {
        Collider2D top = null;
        int topOrder = int.MinValue;
        if (null == hits) return null;
        foreach (Collider2D col in hits) {
            SpriteRenderer sr = col.GetComponent<SpriteRenderer>();
            int order = sr ? sr.sortingOrder : int.MinValue;
            if (null == top || order > topOrder) {
                top = col;
                topOrder = order;
            }
        }
        return top;
    }
}
