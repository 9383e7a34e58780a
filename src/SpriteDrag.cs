// SpriteDrag: drags a world-space tool (sprite with a 2D collider) with the mouse and tweens it home on request.
using System;
using UnityEngine;
using DG.Tweening;

public class SpriteDrag : MonoBehaviour {
    /// <summary>
    /// The object moved; defaults to this transform.
    /// </summary>
    public Transform dragTarget;
    /// <summary>
    /// The tool's tip, read by the tools; may stay empty.
    /// </summary>
    public Transform triggerPos;
    /// <summary>
    /// Off: a press does not start a drag.
    /// </summary>
    public bool canDrag = true;
    /// <summary>
    /// Colliders are hit only with a z within -raycastDepth..raycastDepth.
    /// </summary>
    public float raycastDepth = 100f;
    /// <summary>
    /// The camera that turns the mouse into a world point; Camera.main when empty.
    /// </summary>
    public Camera rayCastCamera;
    public float backDuration = 0.3f;

    public event Action<SpriteDrag> OnBeginDragAction;
    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnEndDragAction;
    /// <summary>Raised when BackPosition's tween is over.</summary>
    public event Action<SpriteDrag> OnTweenBackAction;

    private bool dragging;
    private bool dragged;
    private Vector3 grabOffset;
    private Vector3 home;
    private Tween backTween;

    void Awake() {
        if (!dragTarget) dragTarget = transform;
        home = dragTarget.localPosition;
    }

    void Update() {
        Camera cam = rayCastCamera ? rayCastCamera : Camera.main;
        Vector3 world = cam.ScreenToWorldPoint(Input.mousePosition);
        world.z = dragTarget.position.z;
        if (!dragging) {
            if (canDrag && null == backTween && Input.GetMouseButtonDown(0) && MouseOnSelf(world)) {
                if (!dragged) {
                    // The first drag starts from the tool's resting place: that is home.
                    dragged = true;
                    home = dragTarget.localPosition;
                }
                dragging = true;
                grabOffset = dragTarget.position - world;
                if (null != OnBeginDragAction) OnBeginDragAction(this);
            }
            return;
        }
        dragTarget.position = world + grabOffset;
        if (Input.GetMouseButton(0)) {
            if (null != OnDragAction) OnDragAction(this);
        } else {
            dragging = false;
            if (null != OnEndDragAction) OnEndDragAction(this);
        }
    }

    /// <summary>
    /// The press is on this object's collider, and it is the topmost one there.
    /// </summary>
    private bool MouseOnSelf(Vector3 world) {
        Collider2D own = GetComponent<Collider2D>();
        if (!own || !own.enabled) return false;
        Collider2D[] hits = Physics2D.OverlapPointAll(world, ~0, -raycastDepth, raycastDepth);
        return SpriteLayerInputManager.TopCollider(hits) == own;
    }

    /// <summary>
    /// Ends any drag and tweens the tool back home, then raises OnTweenBackAction.
    /// </summary>
    public void BackPosition() {
        dragging = false;
        if (null != backTween) backTween.Kill();
        backTween = dragTarget.DOLocalMove(home, backDuration).OnComplete(() => {
            backTween = null;
            if (null != OnTweenBackAction) OnTweenBackAction(this);
        });
    }
}
