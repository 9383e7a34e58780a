// Stand-in for DOTween: the shortcut tweens on Transform, RectTransform, Image, Text and ScrollRect, DOKill, and DOTweenPath.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    // The snapping flags are accepted and ignored.
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return TweenValues.V3(target, duration, () => target.position, v => target.position = v, endValue); }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return TweenValues.F(target, duration, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue); }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return TweenValues.F(target, duration, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue); }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return TweenValues.V3(target, duration, () => target.localPosition, v => target.localPosition = v, endValue); }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return TweenValues.F(target, duration, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue); }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        { return TweenValues.V3(target, duration, () => target.localScale, v => target.localScale = v, endValue); }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        { return target.DOScale(new Vector3(endValue, endValue, endValue), duration); }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        { return TweenValues.F(target, duration, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue); }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(target, false, endValue, duration, mode); }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(target, true, endValue, duration, mode); }

        // Euler angles are interpolated: Fast takes the shorter way on each axis, the Add modes add endValue to the
        // current angles (exact for rotations about one axis, which is what the game does).
        static Tweener Rotate(Transform t, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(t, duration, () =>
            {
                Vector3 s = local ? t.localEulerAngles : t.eulerAngles;
                bool add = mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd;
                Vector3 d = add ? endValue : endValue - s;
                if (mode == RotateMode.Fast) d = new Vector3(Shortest(d.x), Shortest(d.y), Shortest(d.z));
                Vector3 e = add ? s + endValue : endValue;
                return x =>
                {
                    Vector3 v = x == 1 ? e : s + d * x;
                    if (local) t.localEulerAngles = v; else t.eulerAngles = v;
                };
            });
        }

        static float Shortest(float a)
        {
            a %= 360f;
            return a > 180f ? a - 360f : a < -180f ? a + 360f : a;
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        { return TweenValues.Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration); }

        // Kills the root tweens whose target is this component (not those of its transform or game object).
        public static int DOKill(this Component target, bool complete = false)
        { return DOTween.Kill(target, complete); }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        { return TweenValues.V2(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue); }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        { return TweenValues.F(target, duration, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue); }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        { return TweenValues.F(target, duration, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue); }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        { return TweenValues.V2(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue); }

        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        { return TweenValues.Jump(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, jumpPower, numJumps, duration); }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        { return TweenValues.F(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue); }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        { return TweenValues.F(target, duration, () => target.fillAmount, f => target.fillAmount = f, endValue); }

        // Typewriter: the first n characters of endValue, followed by what is left of the text it started from.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                string s = target.text ?? "";
                return x =>
                {
                    int n = x == 1 ? endValue.Length : Math.Min(endValue.Length, Math.Max(0, (int)Math.Round(endValue.Length * x)));
                    target.text = endValue.Substring(0, n) + (n < s.Length ? s.Substring(n) : "");
                };
            });
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        { return TweenValues.F(target, duration, () => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v, endValue); }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        { return TweenValues.F(target, duration, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue); }
    }

    // Builders shared by the shortcuts: start value read when the tween starts; the end value is set exactly at the end.
    static class TweenValues
    {
        internal static Tweener F(object target, float d, Func<float> get, Action<float> set, float end)
        { return new Tweener(target, d, () => { float s = get(); return x => set(x == 1 ? end : s + (end - s) * x); }); }

        internal static Tweener V2(object target, float d, Func<Vector2> get, Action<Vector2> set, Vector2 end)
        { return new Tweener(target, d, () => { Vector2 s = get(); return x => set(x == 1 ? end : s + (end - s) * x); }); }

        internal static Tweener V3(object target, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        { return new Tweener(target, d, () => { Vector3 s = get(); return x => set(x == 1 ? end : s + (end - s) * x); }); }

        // A sequence (targeting the component) of one linear tweener: x and z move straight, y adds numJumps arcs of jumpPower.
        internal static Sequence Jump(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float power, int numJumps, float d)
        {
            int jumps = Math.Max(1, numJumps);
            Sequence seq = DOTween.Sequence();
            seq.target = target;
            seq.Append(new Tweener(target, d, () =>
            {
                Vector3 s = get();
                return x =>
                {
                    float f = x * jumps % 1f;
                    Vector3 v = x == 1 ? end : s + (end - s) * x;
                    v.y += power * 4f * f * (1f - f);
                    set(v);
                };
            }).SetEase(Ease.Linear));
            return seq;
        }
    }

    // DOTween Pro's path component: at Start (autoPlay) its transform moves linearly through the world points wps
    // over duration, raising onWaypointChange with each waypoint's index as it is reached (0 is the start).
    public class DOTweenPath : MonoBehaviour
    {
        public float duration = 1f;
        public bool autoPlay = true;
        public System.Collections.Generic.List<Vector3> wps = new System.Collections.Generic.List<Vector3>();
        public UnityEngine.Events.UnityEvent<int> onWaypointChange = new UnityEngine.Events.UnityEvent<int>();

        void Start()
        {
            if (!autoPlay || wps.Count == 0) return;
            Sequence s = DOTween.Sequence();
            for (int i = 0; i < wps.Count; i++)
            {
                int k = i + 1;
                // Each segment gets an equal share of duration whatever its length, so speed
                // changes between waypoints, while DOTween Pro's path spreads the time along the
                // whole path length.
                s.Append(transform.DOMove(wps[i], duration / wps.Count).SetEase(Ease.Linear));
                s.AppendCallback(() => onWaypointChange.Invoke(k));
            }
            s.Play();
        }
    }
}
