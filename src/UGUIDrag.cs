// UGUIDrag: drags a uGUI tool with the pointer and tweens it back to its cached place on release.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

[DisallowMultipleComponent]
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    /// <summary>
    /// The object moved; defaults to this object's RectTransform.
    /// </summary>
    public RectTransform dragTarget;
    /// <summary>
    /// The tool's tip that is tested against targets; defaults to dragTarget.
    /// </summary>
    public Transform triggerPos;
    /// <summary>
    /// triggerPos.position - dragTarget.position, taken at the start of each drag.
    /// </summary>
    [HideInInspector]
    public Vector3 orginToTriggerOffset;
    /// <summary>
    /// When set, a release tweens the tool back, unless a listener of OnEndDragAction kept it in place.
    /// </summary>
    public bool releaseAutoBack = true;
    /// <summary>
    /// While dragging, dragTarget is moved under this node; its own parent comes back on release.
    /// </summary>
    public Transform dragingParentNode;
    public float backDuration = 0.3f;

    public event Action<UGUIDrag> OnBeginDragAction;
    public event Action<UGUIDrag> OnDragAction;
    public event Action<UGUIDrag> OnEndDragAction;
    /// <summary>Raised when the tween back starts.</summary>
    public event Action<UGUIDrag> OnTweenBackAction;
    /// <summary>Raised when the tween back is over.</summary>
    public event Action<UGUIDrag> OnTweenOverAction;

    /// <summary>
    /// Set by a release handler (CollisionTriggerTool) so this release does not tween back.
    /// </summary>
    internal bool keepOnRelease;

    private bool touchEnable = true;
    private bool dragging;
    private bool dragged;
    private Vector3 cachePosition;
    private Vector3 defaultPosition;
    private Vector3 grabOffset;
    private Transform homeParent;
    private int homeSibling;
    private Tween backTween;

    void Awake() {
        if (!dragTarget) dragTarget = GetComponent<RectTransform>();
        if (!triggerPos) triggerPos = dragTarget;
        defaultPosition = dragTarget.localPosition;
        SetDefalutCachePosition();
    }

    /// <summary>
    /// Off: drags are ignored until it is turned on again.
    /// </summary>
    public void SetTouchEnable(bool enable) {
        touchEnable = enable;
    }

    /// <summary>
    /// Makes the default place (local to its parent) the place BackPosition returns to. The default
    /// is taken at the first drag, as the tool rests at home then.
    /// </summary>
    public void SetDefalutCachePosition() {
        cachePosition = defaultPosition;
    }

    /// <summary>
    /// Tweens the tool back to the cached place; OnTweenBackAction now, OnTweenOverAction at the end.
    /// </summary>
    public void BackPosition() {
        if (null != backTween) backTween.Kill();
        if (null != OnTweenBackAction) OnTweenBackAction(this);
        backTween = dragTarget.DOLocalMove(cachePosition, backDuration).OnComplete(() => {
            backTween = null;
            if (null != OnTweenOverAction) OnTweenOverAction(this);
        });
    }

    private Vector3 PointerWorld(PointerEventData eventData) {
        Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
        return new Vector3(p.x, p.y, dragTarget.position.z);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (!enabled || !touchEnable || dragging || null != backTween) return;
        GalneTor.BenchTool tool = GetComponent<GalneTor.BenchTool>();
        if (tool && !tool.CheckPreDoneTool()) return;
        if (!dragged) {
            dragged = true;
            defaultPosition = dragTarget.localPosition;
            SetDefalutCachePosition();
        }
        dragging = true;
        orginToTriggerOffset = triggerPos.position - dragTarget.position;
        grabOffset = dragTarget.position - PointerWorld(eventData);
        if (dragingParentNode) {
            homeParent = dragTarget.parent;
            homeSibling = dragTarget.GetSiblingIndex();
            dragTarget.SetParent(dragingParentNode, true);
        }
        if (null != OnBeginDragAction) OnBeginDragAction(this);
    }

    public void OnDrag(PointerEventData eventData) {
        if (!dragging) return;
        dragTarget.position = PointerWorld(eventData) + grabOffset;
        if (null != OnDragAction) OnDragAction(this);
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (!dragging) return;
        dragging = false;
        if (homeParent) {
            dragTarget.SetParent(homeParent, true);
            dragTarget.SetSiblingIndex(homeSibling);
            homeParent = null;
        }
        keepOnRelease = false;
        if (null != OnEndDragAction) OnEndDragAction(this);
        if (releaseAutoBack && !keepOnRelease && null == backTween) {
            BackPosition();
        }
        keepOnRelease = false;
    }
}
