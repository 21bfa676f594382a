// Stands in for DOTween (DG.Tweening): tweens, sequences, the DOTween static class, settings/control extensions,
// and TweenRunner, which the engine stand-in steps once a frame (Step) and clears on reset (Reset).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Eases are accepted; every tween interpolates linearly.
    public enum Ease { Unset, Linear, InOutQuad }
    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween
    {
        internal const double Eps = 1e-6;
        public TweenCallback onComplete;
        internal object target;
        internal int loops = 1;
        internal bool relative, nested, playing = true, alive = true;
        internal double elapsed;
        int loopsDone;

        internal abstract double Duration { get; }
        internal abstract void Render(double pos);   // pos: time inside the current loop, forward only
        internal virtual void Rewind() { }            // back to loop start without applying values
        internal double Span => Duration * Math.Max(loops, 1);
        internal void ResetRun() { loopsDone = 0; Rewind(); }

        // Moves forward to total time t; true when the last loop has finished.
        internal bool Goto(double t)
        {
            if (t < 0) return false;
            double d = Duration;
            int n = loops < 0 && !nested ? int.MaxValue : Math.Max(loops, 1);
            while (true)
            {
                double local = t - loopsDone * d;
                if (d > Eps && local < d - Eps) { Render(local); return false; }
                Render(d);
                if (!alive) return false;
                if (++loopsDone >= n || d <= Eps) return true;
                Rewind();
            }
        }

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;
    }

    // A property tween: init captures the start value when the tween first renders and returns the setter for a 0..1 fraction.
    public class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Tweener, Action<float>> init;
        Action<float> apply;
        internal Action onRewind;

        internal Tweener(object target, float duration, Func<Tweener, Action<float>> init)
        {
            this.target = target; this.duration = Math.Max(0f, duration); this.init = init;
            TweenRunner.Add(this);
        }

        internal override double Duration => duration;

        internal override void Render(double pos)
        {
            if (TargetDestroyed) { alive = false; return; }
            if (apply == null) apply = init(this);
            apply(duration > 0 ? (float)Math.Min(1.0, pos / duration) : 1f);
        }

        internal override void Rewind() => onRewind?.Invoke();
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public double at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();
        double duration;

        internal Sequence() { TweenRunner.Add(this); }

        internal override double Duration => duration;

        internal void Add(double at, Tween t, TweenCallback cb)
        {
            if (t != null) { TweenRunner.Remove(t); t.nested = true; }
            int i = items.FindLastIndex(x => x.at <= at) + 1;
            items.Insert(i, new Item { at = at, tween = t, callback = cb });
            duration = Math.Max(duration, at + (t != null ? t.Span : 0));
        }

        internal void AppendTween(Tween t) => Add(duration, t, null);
        internal void AddInterval(float interval) => duration += Math.Max(0f, interval);

        internal override void Render(double pos)
        {
            for (int i = 0; i < items.Count && alive; i++)
            {
                var it = items[i];
                if (it.done || pos < it.at - Eps) continue;
                if (it.callback != null) { it.done = true; TweenRunner.Call(it.callback); continue; }
                var t = it.tween;
                if (!t.alive) { it.done = true; continue; }
                if (t.Goto(pos - it.at)) { it.done = true; TweenRunner.Call(t.onComplete); }
            }
        }

        internal override void Rewind()
        {
            foreach (var it in items) { it.done = false; it.tween?.ResetRun(); }
        }
    }

    internal static class TweenRunner
    {
        static readonly List<Tween> active = new List<Tween>();

        internal static void Add(Tween t) => active.Add(t);
        internal static void Remove(Tween t) => active.Remove(t);
        internal static List<Tween> Active => active;

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        // Called by the engine once a frame. Tweens created during this step first run on the next one.
        internal static void Step(float deltaTime)
        {
            foreach (var t in active.ToArray())
            {
                if (!t.alive || !t.playing || t.nested) continue;
                t.elapsed += deltaTime;
                bool done;
                try { done = t.Goto(t.elapsed); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); t.alive = false; continue; }
                if (done && t.alive) { t.alive = false; Call(t.onComplete); }
            }
            active.RemoveAll(t => !t.alive || t.nested);
        }

        // Engine reset: everything is killed, no callbacks.
        internal static void Reset()
        {
            foreach (var t in active) t.alive = false;
            active.Clear();
        }

        internal static void Complete(Tween t)
        {
            if (!t.alive) return;
            if (t.loops >= 0)
            {
                bool done;
                try { done = t.Goto(t.Span); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); done = false; }
                if (done && t.alive) { t.alive = false; Call(t.onComplete); }
            }
            t.alive = false;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        // A Tween kills that tween; any other object kills the running tweens whose target it is.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            if (targetOrId is Tween tw) { if (!tw.alive) return 0; tw.Kill(complete); return 1; }
            int n = 0;
            foreach (var t in TweenRunner.Active.ToArray())
                if (t.alive && !t.nested && ReferenceEquals(t.target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int PauseAll()
        {
            int n = 0;
            foreach (var t in TweenRunner.Active) if (t.alive && !t.nested && t.playing) { t.playing = false; n++; }
            return n;
        }

        public static int PlayAll()
        {
            int n = 0;
            foreach (var t in TweenRunner.Active) if (t.alive && !t.nested && !t.playing) { t.playing = true; n++; }
            return n;
        }

        /// <summary>
        /// The destroy argument is ignored in this stub, so this only kills tweens. In DOTween,
        /// passing true also destroys DOTween's own object and resets its settings.
        /// </summary>
        public static void Clear(bool destroy = false) => TweenRunner.Reset();
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { if (t != null) s.AppendTween(t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.Duration, null, callback); return s; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.alive) return;
            if (complete) TweenRunner.Complete(t); else t.alive = false;
        }
    }
}
