// UITouch: a uGUI tap component; calls onTouchDown and onTouchClick and gives a short scale bounce.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

[DisallowMultipleComponent]
public class UITouch : MonoBehaviour, IPointerDownHandler, IPointerClickHandler {
    public UnityEvent onTouchDown = new UnityEvent();
    public UnityEvent onTouchClick = new UnityEvent();
    /// <summary>
    /// When set, a click bounces the object's scale.
    /// </summary>
    public bool animable = true;

    private bool touchEnable = true;
    private Vector3 baseScale;
    private Sequence bounce;

    void Awake() {
        baseScale = transform.localScale;
    }

    /// <summary>
    /// Off: presses and clicks are ignored until it is turned on again.
    /// </summary>
    public void SetTouchEnable(bool enable) {
        touchEnable = enable;
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (!enabled || !touchEnable) return;
        onTouchDown.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (!enabled || !touchEnable) return;
        // A bench tool refuses (its prerequisite jumps) until the tool it needs is done.
        GalneTor.BenchTool tool = GetComponent<GalneTor.BenchTool>();
        if (tool && !tool.CheckPreDoneTool()) return;
        if (animable) Bounce();
        onTouchClick.Invoke();
    }

    private void Bounce() {
        if (null != bounce) bounce.Kill();
        transform.localScale = baseScale;
        bounce = DOTween.Sequence();
        bounce.Append(transform.DOScale(baseScale * 1.1f, 0.08f));
        bounce.Append(transform.DOScale(baseScale, 0.12f));
        bounce.Play();
    }
}
