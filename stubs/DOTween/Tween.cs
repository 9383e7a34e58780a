// Stand-in for DOTween: the tween core (Tween, Tweener, Sequence, eases, loops, callbacks), driven by the engine host's frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack = 26, OutBack = 27 }
    // Incremental plays as Restart here.
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    // A tween's position is the time since its delay ended, over loops of `duration` (loops -1 = endless).
    public abstract class Tween : ABSSequentiable
    {
        internal object target;
        internal float delay, duration, elapsedDelay, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onStart, onComplete;
        internal bool alive = true, started, sequenced;

        internal Tween(object target, float duration, Ease ease)
        {
            this.target = target; this.duration = duration; this.ease = ease;
            TweenManager.Add(this);
        }

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        internal abstract void Startup();
        internal abstract void Goto(float from, float to);
        internal virtual void Die() { alive = false; }

        internal void Begin() { started = true; Startup(); Fire(onStart); }

        internal void Tick(float dt)
        {
            if (TargetGone) { Die(); return; }
            if (!started)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                Begin();
            }
            if (!alive) return;
            float p0 = position;
            position = Math.Min(position + dt, Full);
            Goto(p0, position);
            if (alive && position >= Full) { Die(); Fire(onComplete); }
        }

        internal void Kill(bool complete)
        {
            // A dead or sequenced tween is skipped silently here; DOTween also refuses to kill a
            // tween nested in a sequence, but logs a warning.
            if (!alive || sequenced) return;
            if (complete && loops >= 0 && !TargetGone)
            {
                if (!started) Begin();
                float p0 = position;
                position = Full;
                Goto(p0, position);
                if (!alive) return;
                Die();
                Fire(onComplete);
                return;
            }
            Die();
        }

        // Like DOTween's safe mode, an error inside a callback is logged, not thrown into the frame.
        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        internal static float Eval(Ease e, float x)
        {
            if (x <= 0) return 0;
            if (x >= 1) return 1;
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1 - (float)Math.Cos(x * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * x) - 1));
                case Ease.InQuad: return x * x;
                case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : -1 + (4 - 2 * x) * x;
                case Ease.InBack: return x * x * ((s + 1) * x - s);
                case Ease.OutBack: x -= 1; return x * x * ((s + 1) * x + s) + 1;
                default: return x * (2 - x); // OutQuad, DOTween's default ease
            }
        }
    }

    // One value tween: setup runs when it starts (after its delay), captures the start value and returns the setter of an eased 0..1.
    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> setup) : base(target, duration, Ease.OutQuad) { this.setup = setup; }

        internal override void Startup() { apply = setup(); }

        internal override void Goto(float from, float p)
        {
            int n = loops < 0 ? int.MaxValue : loops, k;
            float x = 1;
            if (duration > 0)
            {
                k = (int)(p / duration);
                float f = p - k * duration;
                if (k >= n) { k = n - 1; f = duration; }
                x = f / duration;
            }
            else k = loops < 0 ? 0 : n - 1;
            if (loopType == LoopType.Yoyo && k % 2 == 1) x = 1 - x;
            apply(Eval(ease, x));
        }
    }

    // A timeline of tweeners and callbacks. Its ease (Linear by default) maps the time inside each loop.
    public sealed class Sequence : Tween
    {
        sealed class Item { internal float at, len; internal Tween tween; internal TweenCallback cb; }
        readonly List<Item> items = new List<Item>();
        internal float lastAt;
        int loop;
        bool swept;

        internal Sequence() : base(null, 0, Ease.Linear) { }

        internal void Insert(float at, Tween t, TweenCallback cb)
        {
            Item it = new Item { at = at, tween = t, cb = cb };
            if (t != null)
            {
                t.sequenced = true;
                if (t.loops < 0) t.loops = 1;
                it.len = t.delay + t.Full;
            }
            items.Add(it);
            lastAt = at;
            duration = Math.Max(duration, at + it.len);
        }

        internal override void Startup() { }

        internal override void Die()
        {
            base.Die();
            foreach (Item it in items) if (it.tween != null) it.tween.alive = false;
        }

        internal override void Goto(float p0, float p1)
        {
            bool fresh = !swept;
            swept = true;
            if (duration <= 0) { if (fresh) Sweep(-1, 0); return; }
            int n = loops < 0 ? int.MaxValue : loops, k = loop;
            float a = p0 - k * duration;
            while (alive)
            {
                float b = k == n - 1 && p1 >= Full ? duration : Math.Min(p1 - k * duration, duration);
                bool back = loopType == LoopType.Yoyo && k % 2 == 1;
                Sweep(fresh ? (back ? duration + 1 : -1) : Map(a, back), Map(b, back));
                if (k + 1 >= n || p1 - k * duration < duration) break;
                k++; a = 0; fresh = loopType != LoopType.Yoyo; // a yoyo turns at the point it just passed
            }
            loop = k;
        }

        float Map(float t, bool back)
        {
            float x = t / duration;
            return duration * Eval(ease, back ? 1 - x : x);
        }

        // Moves the timeline from `from` to `to` inside one loop: applies the tweeners whose span it meets
        // and fires the callbacks it passes (in either direction).
        void Sweep(float from, float to)
        {
            bool fwd = to >= from;
            for (int i = 0; i < items.Count && alive; i++)
            {
                Item it = items[fwd ? i : items.Count - 1 - i];
                float s = it.at, e = s + it.len;
                if (fwd ? (from >= e || to < s) : (to > e || from <= s)) continue;
                if (it.cb != null) { Fire(it.cb); continue; }
                Tween t = it.tween;
                if (t.TargetGone) { Die(); return; }
                float lp = Math.Min(Math.Max(to - s, 0), it.len) - t.delay;
                if (!t.started) { if (lp < 0) continue; t.Begin(); }
                t.Goto(0, Math.Max(lp, 0));
                if (fwd && to >= e) Fire(t.onComplete);
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }
        public static int Kill(object targetOrId, bool complete = false) { return TweenManager.Kill(targetOrId, complete); }
    }
}

namespace DG.Tweening.Core
{
    public abstract class ABSSequentiable { }

    // Plays every root tween once per engine frame; tweens made during a frame start on the next tween update.
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.TweenUpdate += Update;
            EngineHost.OnReset += () => { foreach (Tween t in tweens.ToArray()) t.Die(); tweens.Clear(); };
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray()) if (t.alive && !t.sequenced) t.Tick(dt);
            tweens.RemoveAll(t => !t.alive || t.sequenced);
        }

        internal static int Kill(object target, bool complete)
        {
            if (target == null) return 0;
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.alive && !t.sequenced && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    // What WaitForCompletion yields: the coroutine waits while the tween lives (a killed or completed tween ends it).
    internal sealed class TweenWait : YieldInstruction
    {
        readonly Tween tween;
        internal TweenWait(Tween t) { tween = t; }
        internal override bool KeepWaiting => tween.alive;
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
}
