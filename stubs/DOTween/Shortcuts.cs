// Stands in for DOTween's shortcut extensions (ShortcutExtensions for Transform/Camera/Material, DOTweenModuleUI for
// Image/Text/ScrollRect): each builds a Tweener that captures its start value when it starts.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    internal static class Tw
    {
        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float dur) =>
            new Tweener(target, dur, tw => { float s = get(), e = tw.relative ? s + end : end; return f => set(s + (e - s) * f); });

        internal static Tweener Vec(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float dur) =>
            new Tweener(target, dur, tw => { Vector3 s = get(), e = tw.relative ? s + end : end; return f => set(Vector3.LerpUnclamped(s, e, f)); });

        internal static Tweener Col(object target, Func<Color> get, Action<Color> set, Color end, float dur) =>
            new Tweener(target, dur, tw => { Color s = get(); return f => set(new Color(s.r + (end.r - s.r) * f, s.g + (end.g - s.g) * f, s.b + (end.b - s.b) * f, s.a + (end.a - s.a) * f)); });

        // Blendable: each render adds the change of its own interpolated offset, so several can stack on one value.
        internal static Tweener By(object target, Func<Vector3> get, Action<Vector3> set, Vector3 by, float dur) =>
            new Tweener(target, dur, tw =>
            {
                Vector3 prev = Vector3.zero;
                tw.onRewind = () => prev = Vector3.zero;
                return f => { Vector3 d = by * f; set(get() + d - prev); prev = d; };
            });

        internal static Tweener LocalAxis(Transform t, int axis, float end, float dur) =>
            Float(t, () => t.localPosition[axis], v => { var p = t.localPosition; p[axis] = v; t.localPosition = p; }, end, dur);

        internal static Tweener ScaleAxis(Transform t, int axis, float end, float dur) =>
            Float(t, () => t.localScale[axis], v => { var p = t.localScale; p[axis] = v; t.localScale = p; }, end, dur);

        internal static Tweener Alpha(Graphic g, float end, float dur) =>
            Float(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end, dur);
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here and in the other shortcuts; DOTween rounds the tweened values
        /// to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Tw.Vec(target, () => target.position, v => target.position = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) => Tw.LocalAxis(target, 0, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) => Tw.LocalAxis(target, 1, endValue, duration);
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) => Tw.LocalAxis(target, 2, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            Tw.Vec(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration) => Tw.ScaleAxis(target, 0, endValue, duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) => Tw.ScaleAxis(target, 1, endValue, duration);

        // Only RotateMode.LocalAxisAdd, the mode the game uses: turns by endValue about the local axes.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            new Tweener(target, duration, tw =>
            {
                // The mode argument is ignored; with RotateMode.Fast, DOTween rotates to endValue
                // rather than by it.
                Quaternion s = target.localRotation;
                return f => target.localRotation = s * Quaternion.Euler(endValue * f);
            });

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false) =>
            Tw.By(target, () => target.localPosition, v => target.localPosition = v, byValue, duration);

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, duration, tw =>
            {
                float prev = 0;
                tw.onRewind = () => prev = 0;
                return f => { target.localRotation = target.localRotation * Quaternion.Euler(byValue * (f - prev)); prev = f; };
            });

        // One tween inside a sequence: straight line to endValue plus numJumps arcs of height jumpPower.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = new Tweener(target, duration, tw =>
            {
                Vector3 s = target.position; int n = Math.Max(1, numJumps);
                return f => { float k = f * n - (float)Math.Floor(f * n); target.position = Vector3.LerpUnclamped(s, endValue, f) + Vector3.up * (jumpPower * Mathf.Sin(Mathf.PI * k)); };
            });
            var seq = DOTween.Sequence();
            seq.target = target;
            return seq.Append(jump);
        }

        // Random offsets around the start local position, shrinking when fadeOut; back at the start when done.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            new Tweener(target, duration, tw =>
            {
                // vibrato and randomness are ignored here, and a new random offset is drawn on
                // every update; DOTween uses them to set how often and how randomly it shakes.
                Vector3 s = target.localPosition;
                return f =>
                {
                    if (f >= 1f) { target.localPosition = s; return; }
                    float amp = strength * (fadeOut ? 1f - f : 1f);
                    target.localPosition = s + new Vector3(UnityEngine.Random.Range(-amp, amp), UnityEngine.Random.Range(-amp, amp), UnityEngine.Random.Range(-amp, amp));
                };
            });

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration) =>
            Tw.Float(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);

        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            Tw.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration) => Tw.Alpha(target, endValue, duration);
        public static Tweener DOFade(this Text target, float endValue, float duration) => Tw.Alpha(target, endValue, duration);
        public static Tweener DOColor(this Text target, Color endValue, float duration) =>
            Tw.Col(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            Tw.Float(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration);
    }
}
