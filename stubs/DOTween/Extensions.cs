// Stand-in for DOTween: settings, sequence building and control extensions (TweenSettingsExtensions, TweenExtensions).
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t, null); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.lastAt, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Insert(s.duration, null, callback); return s; }
    }

    public static class TweenExtensions
    {
        // Tweens autoplay on the next tween update; Play only hands the tween back.
        public static T Play<T>(this T t) where T : Tween { return t; }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Kill(complete); }
        public static YieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t); }
    }
}
