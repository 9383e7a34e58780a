// CollisionTriggerTool: a UGUIDrag tool that, released with its trigger point on a target collider, calls its hover listeners.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(UGUIDrag))]
public class CollisionTriggerTool : MonoBehaviour {
    /// <summary>
    /// The colliders this tool can be dropped on; destroyed, disabled or inactive ones are skipped.
    /// </summary>
    public List<Collider2D> targets = new List<Collider2D>();
    /// <summary>
    /// Called when the tool is released on a target (the scene wires the view's OnHoverXxx here).
    /// The tool then stays where it is; the listener moves it or calls drager.BackPosition.
    /// </summary>
    public UnityEvent<CollisionTriggerTool> onHover = new UnityEvent<CollisionTriggerTool>();
    /// <summary>Called when a drag of this tool starts (e.g. OnToolMeiMaoJiaStart).</summary>
    public UnityEvent onDragStart = new UnityEvent();
    /// <summary>Called when a drag of this tool ends, before the hover check (e.g. OnToolMeiMaoJiaEnd).</summary>
    public UnityEvent onDragEnd = new UnityEvent();

    /// <summary>
    /// The target hit by the last release, or null when it hit none.
    /// </summary>
    [HideInInspector]
    public Collider2D currentCollider;

    private UGUIDrag mDrager;

    public UGUIDrag drager {
        get {
            Hook();
            return mDrager;
        }
    }

    void Awake() {
        Hook();
    }

    private void Hook() {
        if (null != mDrager) return;
        mDrager = GetComponent<UGUIDrag>();
        mDrager.OnBeginDragAction += OnBeginDrag;
        mDrager.OnEndDragAction += OnEndDrag;
    }

    public void SetDragEnable(bool enable) {
        drager.SetTouchEnable(enable);
    }

    /// <summary>
    /// Turns dragging and the hover check on or off.
    /// </summary>
    public void SetTouchEnable(bool enable) {
        drager.SetTouchEnable(enable);
        enabled = enable;
    }

    private void OnBeginDrag(UGUIDrag d) {
        onDragStart.Invoke();
    }

    private void OnEndDrag(UGUIDrag d) {
        onDragEnd.Invoke();
        if (!enabled) return;
        currentCollider = FindTarget(d.triggerPos.position);
        if (null != currentCollider) {
            d.keepOnRelease = true;
            onHover.Invoke(this);
        }
    }

    private Collider2D FindTarget(Vector3 point) {
        foreach (Collider2D col in targets) {
            if (col && col.enabled && col.gameObject.activeInHierarchy && col.OverlapPoint(point)) {
                return col;
            }
        }
        return null;
    }
}
